/*
 * Adds e-invoice entries to SAP's right-click menu on the form types listed in the switch, then
 * removes them again. Both right-click handlers and the form load handler act only when
 * CALLAZA_m_EnabledAction finds the add-on active and loaded without error and the demo check
 * passes. Before the right-click is processed, four entries are added under menu 1280 for a form
 * in OK mode, and that form's UID is stored on the add-on object. After the right-click, the same
 * four entries are removed. When a form of type 228 loads from a CALLAZA_FDEFNAS caller, item
 * 540002022 is clicked once and the caller link is dropped.
 */
using System;
using SAPbouiCOM;
using SAPbobsCOM;
using CALLAZA.Base;
using CALLAZA.Base.Form;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.Record;
using CALLAZA.AB1A;


namespace CALLAZA.EFAKTURY
{
    /// <summary>
    /// CALLAZA_SAPFORM
    /// </summary>
    /// <description>Vstupni formulár doplnku,na ktorom sa zobrayuje menu položky k obsluhe aktivacie e-Faktúr</description>
    public class CALLAZA_SAPFORM : CALLAZA_Form
    {
        #region Declaration

        private CALLAZA_AddOn callaza_i_clsAddOn;                             // trieda AddOn
        /// <summary>
        /// Used as the form name when looking up the localized message in CALLAZA_m_EnabledAction,
        /// and in the error text of CALLAZA_m_CreateContextMenu.
        /// </summary>
        private string callaza_i_sFormName = "CALLAZA_SAPFORM";             // nazov formulara	
        private string callaza_i_sErrMsg = string.Empty;                // chybove hlasenie
        private int _iFormModeBeforeActionTRUE = -1;               // uchovava povodny formmode pred udalostou BeforeActionTRUE
        private string callaza_i_sSelectFPOSTAR = "";                   // strategia SELECT pre objekt Posty na sidle
        #endregion

        #region Constructor

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="callaza_a_clsAddOn">objekt, ktory obaluje a ovlada COM objekt SAP B1 Addonu</param>
        /// <param name="callaza_a_sFormName">nazev formulare</param>
        /// <param name="callaza_a_ParentObject">objekt z ktoreho bol volany</param>
        public CALLAZA_SAPFORM(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            this.callaza_i_clsAddOn = callaza_a_clsAddOn;
            // Reads the SQL definition with index 1 from this form's SQL source file.
            callaza_i_sSelectFPOSTAR = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 1);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Vlastnosti
        /// </summary>
        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return this.callaza_i_clsAddOn; }
        }

        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get
            {
                return this.callaza_i_clsAddOn.CALLAZA_p_Bussiness;
            }
        }
        #endregion

        #region Form Handling


        protected override void CALLAZA_m_FORM_LOAD_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // Receives the demo check's message, which this handler does not show.
            string callaza_sErrMsgDemo = "";

            try
            {
                // Passing false means no message box when the add-on is not ready; the event then
                // goes straight to the base handler.
                if (CALLAZA_m_EnabledAction(false))
                {
                    if (CALLAZA_DEMO.CALLAZA_m_CheckDemo(this, CALLAZA_p_Bussiness, out callaza_sErrMsgDemo))
                    {
                        // Only form type 228 gets extra handling; other types go straight to the
                        // base handler.
                        switch (pVal.FormTypeEx)
                        {
                            case "228":
                                {
                                    CALLAZA_m_HandleForm228_LoadF(pVal, CALLAZA_p_CallerForm);
                                    break;
                                }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error is rethrown with the form name prefix, and the base handler is then
                // not called.
                throw new Exception(CALLAZA_p_FormName + ".CALLAZA_m_FORM_LOAD_BeforeActionFALSE :: " + ex.Message);
            }
            base.CALLAZA_m_FORM_LOAD_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }


        /// <summary>
        /// RIGHT_CLICK - Before Action TRUE
        /// </summary>
        /// <param name="ContextMenuInfo">definice udalosti</param>
        /// <param name="BubbleEvent">indikator bublani udalosti</param>
        protected override void CALLAZA_m_RIGHT_CLICK_BeforeActionTRUE(ref ContextMenuInfo ContextMenuInfo, out bool BubbleEvent)
        {
            string callaza_sErrMsgDemo = "";

            try
            {
                if (CALLAZA_m_EnabledAction(false))
                {
                    if (CALLAZA_DEMO.CALLAZA_m_CheckDemo(this, CALLAZA_p_Bussiness, out callaza_sErrMsgDemo))
                    {
                        // Looks up the form that was right-clicked, not this add-on form.
                        Form callaza_oForm = CALLAZA_p_SboApplication.Forms.Item(ContextMenuInfo.FormUID);

                        // Only forms in OK mode get the entries; forms in any other mode get
                        // nothing.
                        if (callaza_oForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            switch (callaza_oForm.TypeEx)
                            {
                                case "133": // Typ formulára odpovídá Form - Sales - A/R Invoice
                                case "70008": // Form - Sales - Credit note
                                case "179": // Form - Sales - Delivery
                                case "65300": // Alert And Request Management Software - Alert
                                case "70012": // Form Sales - A/R Correction Invoice
                                    {
                                        // Cleared before the entries are built, so an exception
                                        // while adding them leaves no UID from an earlier click.
                                        CALLAZA_p_AddOn.CALLAZA_p_SAPFormUID = "";
                                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, base.CALLAZA_p_FormName, "CALLAZA_m_RIGHT_CLICK_BeforeActionTRUE_03");
                                        // Captions come from the language table by message key.
                                        // Positions 1 to 4 put the entries in the order STAV,
                                        // ODOS, VXML, GXML, while the key suffixes run 03, 02, 01,
                                        // 04.
                                        CALLAZA_m_CreateContextMenu("CALLAZA_EF_SAPFORM_STAV", callaza_i_sErrMsg, true, 1);

                                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, base.CALLAZA_p_FormName, "CALLAZA_m_RIGHT_CLICK_BeforeActionTRUE_02");
                                        CALLAZA_m_CreateContextMenu("CALLAZA_EF_SAPFORM_ODOS", callaza_i_sErrMsg, true, 2);

                                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, base.CALLAZA_p_FormName, "CALLAZA_m_RIGHT_CLICK_BeforeActionTRUE_01");
                                        CALLAZA_m_CreateContextMenu("CALLAZA_EF_SAPFORM_VXML", callaza_i_sErrMsg, true, 3);

                                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, base.CALLAZA_p_FormName, "CALLAZA_m_RIGHT_CLICK_BeforeActionTRUE_04");
                                        CALLAZA_m_CreateContextMenu("CALLAZA_EF_SAPFORM_GXML", callaza_i_sErrMsg, true, 4);

                                        // Stored only after all four entries exist.
                                        CALLAZA_p_AddOn.CALLAZA_p_SAPFormUID = ContextMenuInfo.FormUID;

                                        break;
                                    }
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are rethrown with the form name, and the base handler is then skipped.
                throw new Exception(CALLAZA_p_FormName + ".CALLAZA_m_RIGHT_CLICK_BeforeActionTRUE :: " + ex.Message);
            }
            base.CALLAZA_m_RIGHT_CLICK_BeforeActionTRUE(ref ContextMenuInfo, out BubbleEvent);
        }


        /// <summary>
        /// RIGHT_CLICK - Before Action False
        /// </summary>
        /// <param name="ContextMenuInfo">definice udalosti</param>
        /// <param name="BubbleEvent">indikator bublani udalosti</param>
        protected override void CALLAZA_m_RIGHT_CLICK_BeforeActionFALSE(ref ContextMenuInfo ContextMenuInfo, out bool BubbleEvent)
        {
            string callaza_sErrMsgDemo = "";

            // Runs the same checks as the before-action handler without a try block, so an
            // exception here propagates unwrapped.
            if (CALLAZA_m_EnabledAction(false))
            {
                if (CALLAZA_DEMO.CALLAZA_m_CheckDemo(this, CALLAZA_p_Bussiness, out callaza_sErrMsgDemo))
                {
                    Form callaza_oForm = CALLAZA_p_SboApplication.Forms.Item(ContextMenuInfo.FormUID);

                    // The entries are removed under the same mode and form type conditions under
                    // which they were added. Each entry is removed by its UID through the base
                    // class.
                    if (callaza_oForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        switch (callaza_oForm.TypeEx)
                        {
                            case "133": // Typ formulára odpovídá Form - Sales - A/R Invoice
                            case "70008": // Form - Sales - Credit note
                            case "179": // Form - Sales - Delivery
                            case "65300": // Alert And Request Management Software - Alert
                            case "70012": // Form Sales - A/R Correction Invoice
                                {
                                    base.CALLAZA_m_RemoveContextMenu("CALLAZA_EF_SAPFORM_VXML");
                                    base.CALLAZA_m_RemoveContextMenu("CALLAZA_EF_SAPFORM_ODOS");
                                    base.CALLAZA_m_RemoveContextMenu("CALLAZA_EF_SAPFORM_STAV");
                                    base.CALLAZA_m_RemoveContextMenu("CALLAZA_EF_SAPFORM_GXML");
                                    break;
                                }
                        }
                    }
                }
            }
            base.CALLAZA_m_RIGHT_CLICK_BeforeActionFALSE(ref ContextMenuInfo, out BubbleEvent);
        }

        #endregion

        #region User Methods - CALLAZA_SAPFORM

        /// <summary>
        /// Povoleni provedeni dane akce vzhledem ke stavu addonu
        /// </summary>
        /// <param name="callaza_a_bMessageBox">Pokud ma byt vypsan MessageBox</param>
        /// <returns>Povoleni provedeni dane akce vzhledem ke stavu addonu</returns>
        private bool CALLAZA_m_EnabledAction(bool callaza_a_bMessageBox)
        {
            // Returns true only when the add-on is active and loaded without error. An inactive
            // add-on returns false with no message.
            bool callaza_bResult = false;
            try
            {
                if ((CALLAZA_p_AddOn.CALLAZA_p_AddOnActive) && (CALLAZA_p_AddOn.CALLAZA_p_AddOnWasAllOK))
                {
                    callaza_bResult = true;
                }
                else if ((CALLAZA_p_AddOn.CALLAZA_p_AddOnActive) && (!CALLAZA_p_AddOn.CALLAZA_p_AddOnWasAllOK))
                {
                    // The message appears only on request; both callers in this class pass false,
                    // so here the check is silent.
                    if (callaza_a_bMessageBox)
                    {
                        // Do not perform this operation. Check that adds - on "{0}" is successfully loaded.
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_EnabledAction_01");
                        // %par1% in the localized text is replaced with the main add-on's name.
                        callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", CALLAZA_p_AddOn.CALLAZA_p_MainAddOn.CALLAZA_p_AddOnName);
                        CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return callaza_bResult;
        }




        /// <summary>
        /// CALLAZA_m_HandleForm228_LoadF
        /// </summary>
        private void CALLAZA_m_HandleForm228_LoadF(ItemEvent pVal, CALLAZA_Form callaza_a_clsCallerForm)
        {
            //
            // vykona sa len ak obsluhuje CALLAZA_SAPFORMPLUS a clsCallerForm existuje 
            //
            if (callaza_a_clsCallerForm != null)
            {
                try
                {
                    // The caller's form name selects the action. Any caller other than
                    // CALLAZA_FDEFNAS does nothing and keeps the link.
                    string callaza_sCallerFormName = callaza_a_clsCallerForm.CALLAZA_p_FormName;

                    switch (callaza_sCallerFormName)
                    {
                        // po volaní CALLAZA_SAPFORMPLUS z CALLAZA_FDEFNAS nastaví pozáložku old
                        case "CALLAZA_FDEFNAS":
                            {
                                // Clicks item 540002022 on the newly loaded form, then clears
                                // CALLAZA_p_CallerForm so later loads of type 228 do not repeat
                                // the click.
                                CALLAZA_p_SboApplication.Forms.Item(pVal.FormUID).Items.Item("540002022").Click(BoCellClickType.ct_Regular);
                                this.CALLAZA_p_CallerForm = null;
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(CALLAZA_p_FormName + ".CALLAZA_m_HandleForm228_LoadF :: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// CALLAZA_m_CreateContextMenu
        /// </summary>
        public void CALLAZA_m_CreateContextMenu(string callaza_a_sMenuUID, string callaza_a_sString, bool callaza_a_bEnabled, int callaza_a_iPosition)
        {
            try
            {
                // Entries are added to the submenus of menu 1280.
                SAPbouiCOM.Menus oMenus = CALLAZA_p_SboApplication.Menus.Item("1280").SubMenus;

                // An existing entry is kept unchanged, so repeated right-clicks add no duplicates,
                // and its caption, state and position are not updated.
                if (!(oMenus.Exists(callaza_a_sMenuUID)))
                {
                    SAPbouiCOM.MenuCreationParams oCreationPackage = (MenuCreationParams)CALLAZA_p_SboApplication.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                    oCreationPackage.Type = BoMenuType.mt_STRING;
                    oCreationPackage.UniqueID = callaza_a_sMenuUID;
                    oCreationPackage.String = callaza_a_sString;
                    oCreationPackage.Enabled = callaza_a_bEnabled;
                    oCreationPackage.Position = callaza_a_iPosition;

                    oMenus.AddEx(oCreationPackage);
                }
            }
            catch (Exception ex)
            {
                // Errors are rethrown with the form name and method name.
                throw new Exception(callaza_i_sFormName + " :: " + "CALLAZA_m_CreateContextMenu" + " :: " + ex.Message);
            }
        }


        #endregion




    }
}

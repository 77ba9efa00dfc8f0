/*
 * Runs the add-on's settings window on the CALLAZA_Form event framework. On load it fills combo
 * boxes from SQL statements read from the form's XML source. It then loads or creates the single
 * general-settings record in CALLAZA_FNAS and, when EPOST is permitted, the delivery record in
 * CALLAZA_FSERV, applies defaults and decrypts stored logins. Item events mark changed items,
 * toggle dependent fields through CALLAZA_m_HandleItem, switch panes and start STA threads for
 * folder and file dialogs; callaza_i_bThread blocks closing while a dialog runs. Pressing "1" in
 * mode 2 saves both records, and a record created only by the load is deleted if the form closes
 * before a successful save.
 */
namespace CALLAZA.EFAKTURY
{
    using CALLAZA.Base;
    using CALLAZA.Base.DataSupply;
    using CALLAZA.Base.Form;
    using CALLAZA.Base.Record;
    using CALLAZA.AB1A;
    using SAPbobsCOM;
    using SAPbouiCOM;
    using System;
    using System.Collections;
    using System.Data;
    using System.Globalization;
    using System.Threading;

    /// <summary>
    /// One instance serves one open settings window. The base class routes SAP item events into the
    /// overrides below, and each override passes on to the base handler afterwards. The
    /// before-action overrides pass on only while BubbleEvent is still true, so a cancelled event
    /// stops here.
    /// </summary>
    public class CALLAZA_FDEFNAS : CALLAZA_Form
    {
        /// <summary>
        /// Table of the general-settings record. It is used for establishing, updating and deleting
        /// that record, and it is the target table for the encrypted additive values written on
        /// save.
        /// </summary>
        private string callaza_i_sUserTableName = "CALLAZA_FNAS";
        private string callaza_i_sFormName = "CALLAZA_FDEFNAS";
        /// <summary>
        /// Shared message buffer that many methods overwrite before showing a box.
        /// CALLAZA_m_AktualizujNastavenie also passes it by ref to CALLAZA_m_ExecSQLCommand to
        /// receive the error text, so it never keeps a value between calls.
        /// </summary>
        private string callaza_i_sErrMsg = string.Empty;
        private string callaza_i_sUserTableNameFSERV = "CALLAZA_FSERV";
        /// <summary>
        /// Key of the CALLAZA_FSERV record. CALLAZA_m_LoadForm fills it either from item
        /// CALLAZA_ESERV@ or through the ref parameter of CALLAZA_m_RecordEstablish. The save and
        /// close handlers then use it to address that record.
        /// </summary>
        private string callaza_i_sUserTablePrimaryKeyFSERV = "";
        private CALLAZA_AddOn callaza_i_clsAddOn;
        private Hashtable callaza_i_htResize = new Hashtable();
        /// <summary>
        /// True from the moment CALLAZA_m_LoadForm creates an empty CALLAZA_FNAS record until the
        /// first successful save. If the form closes while it is still true, the close handler
        /// deletes that record, so an unsaved record does not remain.
        /// </summary>
        private bool callaza_i_bRecordOnlyEstablished;
        /// <summary>
        /// Same rule as callaza_i_bRecordOnlyEstablished, applied to the CALLAZA_FSERV record that
        /// is created with default values when none exists.
        /// </summary>
        private bool callaza_i_bRecordOnlyEstablishedFSERV;
        private bool callaza_i_bResize;
        /// <summary>
        /// Set by the dialog threads for as long as they run. While it is true,
        /// CALLAZA_m_FORM_CLOSE_BeforeActionTRUE refuses to close the form, so a thread never
        /// writes into a form that has already closed.
        /// </summary>
        private bool callaza_i_bThread;
        /// <summary>
        /// Stays true until CALLAZA_m_LoadForm reaches its end. CALLAZA_m_HandleItem checks it so
        /// that applying the stored CALLAZA_CRS value during load does not clear CALLAZA_CFAD,
        /// CALLAZA_ECAD1 and CALLAZA_ECAD2.
        /// </summary>
        private bool callaza_i_bLoad = true;
        /// <summary>
        /// UID of the button that started a dialog thread. The threads derive the target edit and
        /// the label by replacing the "CALLAZA_B" prefix: CALLAZA_BPATHO gives CALLAZA_EPATHO and
        /// CALLAZA_LPATHO. CALLAZA_m_LoadForm also reuses this field as a scratch variable for
        /// combo UIDs, but that happens before any button can be pressed.
        /// </summary>
        private string callaza_i_sItemUID = string.Empty;
        private string callaza_i_sItemIP = string.Empty;
        /// <summary>
        /// Lazy-load flags keyed by combo UID. A value of false means the combo's valid values have
        /// not been read yet, and the first click fills them and sets the flag to true.
        /// </summary>
        private Hashtable callaza_i_htItemComboLoad = new Hashtable();
        /// <summary>
        /// Default values for empty fields, taken from row 0 under a column named like the item
        /// UID. CALLAZA_m_LoadForm reads this table before it first calls CALLAZA_m_HandleItem,
        /// which also reads row 0.
        /// </summary>
        private DataTable callaza_i_dtDefault;
        private string callaza_i_sSelectDefault = "";
        private string callaza_i_sSelectNastaveniaVseobecne = "";
        private string callaza_i_sSelectNastaveniaSERV = "";
        private string callaza_i_sSelectHodnotyCIP = "";
        private string callaza_i_sSelectHodnotyItem = "";
        private string callaza_i_sUpdateFPOSTAR = "";
        private string callaza_i_sSelectOCRDchar = "";

        /// <summary>
        /// Reads seven SQL texts from the form's SQL source by position, 0 to 6. The position alone
        /// decides which field receives which statement, so reordering the source changes what
        /// every query does. Only the two combos registered at the end are filled lazily, on their
        /// first click.
        /// </summary>
        public CALLAZA_FDEFNAS(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject) : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            this.callaza_i_clsAddOn = callaza_a_clsAddOn;
            this.callaza_i_sSelectDefault = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(base.CALLAZA_p_SqlSourceFileName, 0);
            this.callaza_i_sSelectNastaveniaVseobecne = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(base.CALLAZA_p_SqlSourceFileName, 1);
            this.callaza_i_sSelectNastaveniaSERV = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(base.CALLAZA_p_SqlSourceFileName, 2);
            this.callaza_i_sSelectHodnotyCIP = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(base.CALLAZA_p_SqlSourceFileName, 3);
            this.callaza_i_sSelectHodnotyItem = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(base.CALLAZA_p_SqlSourceFileName, 4);
            this.callaza_i_sUpdateFPOSTAR = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(base.CALLAZA_p_SqlSourceFileName, 5);
            this.callaza_i_sSelectOCRDchar = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(base.CALLAZA_p_SqlSourceFileName, 6);
            this.callaza_i_htItemComboLoad.Add("CALLAZA_CPICOP", false);
            this.callaza_i_htItemComboLoad.Add("CALLAZA_CPDICP", false);
        }

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get
            {
                return this.callaza_i_clsAddOn;
            }
        }

        /// <summary>
        /// Shortcut to the add-on's shared business object, which provides database access,
        /// encryption and module permission checks for the whole form.
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get
            {
                return this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness;
            }
        }

        /// <summary>
        /// UID of the button, CALLAZA_BIPO or CALLAZA_BIPP, that last opened CALLAZA_FDPOSTAR. It
        /// is set just before that form is created.
        /// </summary>
        public string CALLAZA_p_ItemIP
        {
            get
            {
                return this.callaza_i_sItemIP;
            }
        }

        protected override void CALLAZA_m_FormLoadEvent()
        {
            // The form is filled before the base load processing runs.
            this.CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }

        protected override void CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (!this.callaza_i_bResize)
                {
                    this.callaza_i_bResize = true;
                }
            }
            catch
            {
            }
            base.CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// After a combo selection, an item whose value changed is flagged so that it lands in
        /// CALLAZA_p_ItemsChanged and is written on save. CALLAZA_m_HandleItem then updates the
        /// dependent fields, which here acts only for CALLAZA_CRS and CALLAZA_CFAD. Any error is
        /// rethrown with the form name as prefix, and in that case the base handler is skipped.
        /// </summary>
        protected override void CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (pVal.ItemChanged)
                {
                    // The lookup throws for a UID the item collection does not hold, which ends in
                    // the rethrow below.
                    base.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
                }
                this.CALLAZA_m_HandleItem(pVal.ItemUID);
            }
            catch (Exception exception)
            {
                throw new Exception(base.CALLAZA_p_FormName + ".CALLAZA_m_COMBO_SELECT_BeforeActionFALSE:: " + exception.Message);
            }
            base.CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// Flags an edited item as changed after validation. An error from the item lookup is
        /// swallowed, so the base handler always runs.
        /// </summary>
        protected override void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (pVal.ItemChanged)
                {
                    base.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
                }
            }
            catch
            {
            }
            base.CALLAZA_m_VALIDATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// Rejects a change to CALLAZA_ECAD1 or CALLAZA_ECAD2 unless the value is empty or parses
        /// exactly as "HH:mm". For example, "07:30" is accepted, while "7:30" fails because HH
        /// needs two digits and "24:00" fails because HH stops at 23. The null provider means the
        /// current culture supplies the time separator.
        /// </summary>
        protected override void CALLAZA_m_VALIDATE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                DateTime time;
                if (pVal.ItemChanged)
                {
                    if (((pVal.ItemUID == "CALLAZA_ECAD1") || (pVal.ItemUID == "CALLAZA_ECAD2")) && ((!string.IsNullOrEmpty(base.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted) && !DateTime.TryParseExact(base.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted, "HH:mm", null, DateTimeStyles.None, out time))))
                    {
                        this.callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, base.CALLAZA_p_FormName, "CALLAZA_m_VALIDATE_BeforeActionTRUE_01");
                        this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(this.callaza_i_sErrMsg, 1, this.CALLAZA_p_Bussiness.CALLAZA_p_MessageCancel, "", "");
                        // Setting BubbleEvent to false cancels the validation, and the base
                        // handler below is then skipped as well.
                        BubbleEvent = false;
                    }
                }
            }
            catch
            {
            }
            if (BubbleEvent)
            {
                base.CALLAZA_m_VALIDATE_BeforeActionTRUE(ref pVal, out BubbleEvent);
            }
        }

        /// <summary>
        /// Handles button presses before SAP acts on them. For "1", a mode-2 save is done by
        /// CALLAZA_m_AktualizujNastavenie and the event is cancelled. The other cases open related
        /// windows. An exception is shown in a message box and cancels the event.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                switch (pVal.ItemUID)
                {
                    case "1":
                        // Only in mode 2 does the custom save replace the default processing; in
                        // any other mode button "1" bubbles on to the framework unchanged.
                        if (pVal.FormMode == (int)BoFormMode.fm_UPDATE_MODE)
                        {
                            this.CALLAZA_m_AktualizujNastavenie();
                            BubbleEvent = false;
                        }
                        break;

                    case "CALLAZA_BIPO":
                    case "CALLAZA_BIPP":
                        switch (pVal.FormMode)
                        {
                            case (int)BoFormMode.fm_OK_MODE:
                                // Checks the combo paired with the button by replacing "CALLAZA_B"
                                // with "CALLAZA_C": CALLAZA_BIPO checks CALLAZA_CIPO and
                                // CALLAZA_BIPP checks CALLAZA_CIPP. CALLAZA_FDPOSTAR opens only
                                // when that combo has a value. Otherwise the "_02" message is
                                // shown with the caption of the matching label in place of %par1%.
                                if (base.CALLAZA_p_Items[pVal.ItemUID.Replace("CALLAZA_B", "CALLAZA_C")].CALLAZA_p_Value != "")
                                {
                                    this.callaza_i_sItemIP = pVal.ItemUID;
                                    this.CALLAZA_m_NastaveniePostara();
                                    break;
                                }
                                this.callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, base.CALLAZA_p_FormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_02");
                                this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(this.callaza_i_sErrMsg.Replace("%par1%", base.CALLAZA_p_Items[pVal.ItemUID.Replace("CALLAZA_B", "CALLAZA_L")].CALLAZA_p_SboStaticText.Caption), 1, "", "", "");
                                break;

                            // In modes 2 and 3 the "_01" message is shown and no form opens.
                            case (int)BoFormMode.fm_UPDATE_MODE:
                            case (int)BoFormMode.fm_ADD_MODE:
                                this.callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, base.CALLAZA_p_FormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_01");
                                this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(this.callaza_i_sErrMsg, 1, "", "", "");
                                break;
                        }
                        break;

                    case "CALLAZA_BKD":
                        // CALLAZA_p_CallerForm is set to this form before the menu item is
                        // activated. CALLAZA_BND below does the same, while the other buttons
                        // activate their menu without setting it.
                        base.CALLAZA_p_CallerForm = this;
                        base.CALLAZA_p_SboApplication.ActivateMenuItem("53246");
                        break;

                    case "CALLAZA_BMS":
                        // The mapping formats are registered before the window opens. Any problem
                        // there is reported by a message box inside CALLAZA_m_MapovacieSubory, so
                        // the menu item is activated anyway.
                        this.CALLAZA_m_MapovacieSubory();
                        base.CALLAZA_p_SboApplication.ActivateMenuItem("39702");
                        break;

                    case "CALLAZA_BNDS":
                        base.CALLAZA_p_SboApplication.ActivateMenuItem("8195");
                        break;

                    case "CALLAZA_BND":
                        base.CALLAZA_p_CallerForm = this;
                        base.CALLAZA_p_SboApplication.ActivateMenuItem("8196");
                        break;

                    case "CALLAZA_BDI":
                        base.CALLAZA_p_SboApplication.ActivateMenuItem("39725");
                        break;

                    case "CALLAZA_BKDS":
                        base.CALLAZA_p_SboApplication.ActivateMenuItem("8458");
                        break;

                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                BubbleEvent = false;
                base.CALLAZA_p_SboApplication.MessageBox(base.CALLAZA_p_FormName + ".CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE :: " + exception.Message, 1, this.CALLAZA_p_Bussiness.CALLAZA_p_MessageCancel, "", "");
            }
            if (BubbleEvent)
            {
                base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
            }
        }

        /// <summary>
        /// Runs after a press has taken effect. It flags changed items, switches the visible pane
        /// for the five folder tabs, re-evaluates the PDF options and starts folder or file
        /// dialogs. All errors are swallowed, so the base handler always runs.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Items whose UID starts with CALLAZA_H are flagged on every press, whatever
                // pVal.ItemChanged says. Other items are flagged only when pVal.ItemChanged is
                // set.
                if (pVal.ItemUID.StartsWith("CALLAZA_H") || pVal.ItemChanged)
                {
                    base.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
                }
                switch (pVal.ItemUID)
                {
                    case "CALLAZA_FV":
                        // Pane levels 1 to 5 follow the tab order. CALLAZA_m_AktualizujNastavenie
                        // relies on panes 3 and 5 to pick the items it saves to CALLAZA_FSERV, and
                        // CALLAZA_m_LoadForm hides tabs CALLAZA_FS and CALLAZA_FIMP when their
                        // modules are not permitted.
                        base.CALLAZA_p_SboForm.PaneLevel = 1;
                        break;

                    case "CALLAZA_FED":
                        base.CALLAZA_p_SboForm.PaneLevel = 2;
                        break;

                    case "CALLAZA_FS":
                        base.CALLAZA_p_SboForm.PaneLevel = 3;
                        break;

                    case "CALLAZA_FKM":
                        base.CALLAZA_p_SboForm.PaneLevel = 4;
                        break;

                    case "CALLAZA_FIMP":
                        base.CALLAZA_p_SboForm.PaneLevel = 5;
                        break;

                    case "CALLAZA_BPATHO":
                    case "CALLAZA_BPATHP":
                    case "CALLAZA_BPDFP":
                    case "CALLAZA_BLOGP1":
                    case "CALLAZA_BLOGP2":
                        // The UID is stored before the thread starts, because the thread reads
                        // this field to find its label and its target edit box.
                        this.callaza_i_sItemUID = pVal.ItemUID;
                        this.CALLAZA_m_SetFolder();
                        break;

                    case "CALLAZA_HPDF":
                        this.CALLAZA_m_HandleItem(pVal.ItemUID);
                        break;

                    case "CALLAZA_BSPPM":
                    case "CALLAZA_BSPPD":
                        this.callaza_i_sItemUID = pVal.ItemUID;
                        this.CALLAZA_m_SetFile();
                        break;

                    case "CALLAZA_BIMPDP":
                        this.CALLAZA_m_GetFolder();
                        break;

                    default:
                        break;
                }
            }
            catch
            {
            }
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// Refuses to close the form while a dialog thread is running, so the thread's later write
        /// still finds the form's items.
        /// </summary>
        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                if (this.callaza_i_bThread)
                {
                    BubbleEvent = false;
                }
            }
            catch
            {
            }
            if (BubbleEvent)
            {
                base.CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref pVal, out BubbleEvent);
            }
        }

        /// <summary>
        /// Runs once the close is certain. It removes any record that CALLAZA_m_LoadForm created
        /// but that was never saved, using the form's primary-key item for CALLAZA_FNAS and the
        /// stored key for CALLAZA_FSERV. Deletion errors are ignored, so the close always
        /// completes.
        /// </summary>
        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (this.callaza_i_bRecordOnlyEstablished)
                {
                    base.CALLAZA_p_FormDataProcess.CALLAZA_m_RecordDelete(this.callaza_i_sUserTableName, base.CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value);
                }
                if (this.callaza_i_bRecordOnlyEstablishedFSERV)
                {
                    base.CALLAZA_p_FormDataProcess.CALLAZA_m_RecordDelete(this.callaza_i_sUserTableNameFSERV, this.callaza_i_sUserTablePrimaryKeyFSERV);
                }
            }
            catch
            {
            }
            base.CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// Fills CALLAZA_CPICOP or CALLAZA_CPDICP with values from callaza_i_sSelectOCRDchar on its
        /// first click only. The flag set afterwards stops the query from running again for the
        /// rest of the form's life. Items not in the table are ignored, and errors are rethrown
        /// before the base handler.
        /// </summary>
        protected override void CALLAZA_m_CLICK_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (this.callaza_i_htItemComboLoad.ContainsKey(pVal.ItemUID) && !((bool)this.callaza_i_htItemComboLoad[pVal.ItemUID]))
                {
                    if ((pVal.ItemUID == "CALLAZA_CPICOP") || (pVal.ItemUID == "CALLAZA_CPDICP"))
                    {
                        base.CALLAZA_m_SetItemValidValuesDB((ComboBox)base.CALLAZA_p_SboForm.Items.Item(pVal.ItemUID).Specific, this.callaza_i_sSelectOCRDchar, false);
                        this.callaza_i_htItemComboLoad[pVal.ItemUID] = true;
                    }
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            base.CALLAZA_m_CLICK_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// Saves the settings when button "1" is pressed in mode 2. If the mandatory check fails,
        /// the returned text is shown and nothing is written. Otherwise the CALLAZA_FNAS record is
        /// updated from the changed items, and on success the add-on's cached settings are
        /// refreshed and callaza_i_sUpdateFPOSTAR is run. With EPOST, the CALLAZA_FSERV record is
        /// then updated. The method returns true exactly when the CALLAZA_FNAS update succeeded; a
        /// failing SQL command or CALLAZA_FSERV update only shows a message.
        /// </summary>
        private bool CALLAZA_m_AktualizujNastavenie()
        {
            bool callaza_bSuccess = false;
            try
            {
                string callaza_sErrMsg = "";
                if (base.CALLAZA_p_FormDataProcess.CALLAZA_m_TestMandatoryItems(out callaza_sErrMsg))
                {
                    if (!this.CALLAZA_m_ValidateNastavenie())
                    {
                        return callaza_bSuccess;
                    }
                    // Clears additive values left by a previous step, for example the
                    // CALLAZA_FSERV defaults added in CALLAZA_m_LoadForm, so they are not written
                    // into CALLAZA_FNAS.
                    base.CALLAZA_p_AdditiveValues.Clear();
                    // With CALLAZA_HCRIP set to "Y", the values of CALLAZA_EHMAP and CALLAZA_EHEDS
                    // are encrypted with key name "G". They are passed as extra values for columns
                    // U_CALLAZA_HESMAP and U_CALLAZA_HESEDS, alongside the changed items.
                    if (base.CALLAZA_p_Items["CALLAZA_HCRIP"].CALLAZA_p_ValueConverted == "Y")
                    {
                        string callaza_sSourceValue = base.CALLAZA_p_Items["CALLAZA_EHMAP"].CALLAZA_p_ValueConverted;
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("CALLAZA_HESMAP", this.callaza_i_sUserTableName, "U_CALLAZA_HESMAP", this.CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_EncryptDataG("G", callaza_sSourceValue));
                        callaza_sSourceValue = base.CALLAZA_p_Items["CALLAZA_EHEDS"].CALLAZA_p_ValueConverted;
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("CALLAZA_HESEDS", this.callaza_i_sUserTableName, "U_CALLAZA_HESEDS", this.CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_EncryptDataG("G", callaza_sSourceValue));
                    }
                    CALLAZA_RecordResult callaza_clsRecordResult = base.CALLAZA_p_FormDataProcess.CALLAZA_m_RecordUpdate(this.callaza_i_sUserTableName, base.CALLAZA_p_PrimaryKeyItem.CALLAZA_p_ValueConverted, base.CALLAZA_p_ItemsChanged, base.CALLAZA_p_AdditiveValues);
                    callaza_bSuccess = !callaza_clsRecordResult.CALLAZA_p_IsError;
                    if (!callaza_bSuccess)
                    {
                        this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_clsRecordResult.CALLAZA_p_ErrorDescription, 1, "", "", "");
                    }
                    else
                    {
                        // The record now exists in saved form, so closing the form no longer
                        // deletes it.
                        this.callaza_i_bRecordOnlyEstablished = false;
                        // The add-on keeps copies of these settings. They are re-read from the
                        // database right after the save so that the rest of the add-on sees the
                        // new values at once.
                        this.CALLAZA_p_AddOn.CALLAZA_p_PostarPreOdoslanie = this.CALLAZA_p_Bussiness.CALLAZA_m_GetNastaveniaAddonu("PostarPreOdoslanie");
                        this.CALLAZA_p_AddOn.CALLAZA_p_KontrolaOpravneni = this.CALLAZA_p_Bussiness.CALLAZA_m_GetNastaveniaAddonu("KontrolaOpravneni");
                        if (this.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(this.callaza_i_sUpdateFPOSTAR, ref this.callaza_i_sErrMsg))
                        {
                            callaza_bSuccess = true;
                        }
                        else
                        {
                            this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox("CALLAZA_m_AktualizujNastavenie:: UpdateFPOSTAR: " + this.callaza_i_sErrMsg, 1, "", "", "");
                        }
                        bool callaza_bSuccessFSERV = true;
                        // The CALLAZA_FSERV record is written only when the EPOST module is
                        // permitted, which matches CALLAZA_m_LoadForm loading that record only
                        // under the same check.
                        if (this.CALLAZA_p_Bussiness.CALLAZA_m_IsPermittedModul("EPOST", false, false))
                        {
                            base.CALLAZA_p_AdditiveValues.Clear();
                            // The same encryption rule as for CALLAZA_FNAS applies here.
                            // CALLAZA_EPUSR and CALLAZA_EPUSRS are stored encrypted in
                            // U_CALLAZA_PUSR and U_CALLAZA_PUSRS.
                            if (base.CALLAZA_p_Items["CALLAZA_HCRIP"].CALLAZA_p_ValueConverted == "Y")
                            {
                                string callaza_sSourceValue = base.CALLAZA_p_Items["CALLAZA_EPUSR"].CALLAZA_p_ValueConverted;
                                base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("CALLAZA_PUSR", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_PUSR", this.CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_EncryptDataG("G", callaza_sSourceValue));
                                callaza_sSourceValue = base.CALLAZA_p_Items["CALLAZA_EPUSRS"].CALLAZA_p_ValueConverted;
                                base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("CALLAZA_PUSRS", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_PUSRS", this.CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_EncryptDataG("G", callaza_sSourceValue));
                            }
                            CALLAZA_Items items = new CALLAZA_Items(this);
                            foreach (CALLAZA_Item item in base.CALLAZA_p_ItemsChanged)
                            {
                                // Keeps only the changed items that lie on a single pane, 3 or 5,
                                // plus CALLAZA_CKUMUL wherever it sits. For example, an item with
                                // FromPane 3 and ToPane 3 is written to CALLAZA_FSERV, while one
                                // with FromPane 1 and ToPane 5 is not.
                                if (((((item.CALLAZA_p_SboItem.FromPane == 3) && (item.CALLAZA_p_SboItem.ToPane == 3)) || ((item.CALLAZA_p_SboItem.FromPane == 5) && (item.CALLAZA_p_SboItem.ToPane == 5))) || (item.CALLAZA_p_ItemUID == "CALLAZA_CKUMUL")))
                                {
                                    items.CALLAZA_m_Add(item);
                                }
                            }
                            callaza_clsRecordResult = base.CALLAZA_p_FormDataProcess.CALLAZA_m_RecordUpdate(this.callaza_i_sUserTableNameFSERV, this.callaza_i_sUserTablePrimaryKeyFSERV, items, base.CALLAZA_p_AdditiveValues);
                            if (callaza_clsRecordResult.CALLAZA_p_IsError)
                            {
                                callaza_bSuccessFSERV = false;
                                this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_clsRecordResult.CALLAZA_p_ErrorDescription, 1, "", "", "");
                            }
                            else
                            {
                                // Only a successful CALLAZA_FSERV update clears its flag, so a
                                // failed one is still deleted on close if it was created during
                                // this load.
                                this.callaza_i_bRecordOnlyEstablishedFSERV = false;
                            }
                            base.CALLAZA_p_AdditiveValues.Clear();
                        }
                        // The form returns to OK mode only if the CALLAZA_FSERV step did not fail.
                        // After such a failure it stays in its current mode, so the user can press
                        // "1" again.
                        if (callaza_bSuccessFSERV)
                        {
                            base.CALLAZA_p_SboForm.Mode = BoFormMode.fm_OK_MODE;
                        }
                    }
                    // Whether the update succeeded or failed, once the mandatory check has passed,
                    // the form reloads its data and item values from row 0. Fields therefore show
                    // what the database now holds.
                    base.CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshDataSupply();
                    base.CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshItemsValues(0);
                    // The reloaded logins are decrypted for display as on load, so the next save
                    // does not encrypt the stored ciphertext again.
                    if (base.CALLAZA_p_Items["CALLAZA_HCRIP"].CALLAZA_p_ValueConverted == "Y")
                    {
                        base.CALLAZA_p_Items["CALLAZA_EHMAP"].CALLAZA_p_ValueConverted = this.CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("G", base.CALLAZA_p_Items["CALLAZA_EHMAP"].CALLAZA_p_ValueConverted);
                        base.CALLAZA_p_Items["CALLAZA_EHEDS"].CALLAZA_p_ValueConverted = this.CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("G", base.CALLAZA_p_Items["CALLAZA_EHEDS"].CALLAZA_p_ValueConverted);
                    }
                    this.CALLAZA_p_AddOn.CALLAZA_p_RezimSpracovania = this.CALLAZA_p_Bussiness.CALLAZA_m_GetNastaveniaAddonu("RezimSpracovania");
                }
                else
                {
                    this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_sErrMsg, 1, "", "", "");
                }
            }
            catch (Exception exception)
            {
                throw new Exception(base.CALLAZA_p_FormName + ".CALLAZA_m_AktualizujNastavenie :: " + exception.Message);
            }
            return callaza_bSuccess;
        }

        private bool CALLAZA_m_ValidateNastavenie()
        {
            bool callaza_bResult = false;
            try
            {
                callaza_bResult = true;
            }
            catch (Exception exception)
            {
                throw new Exception(base.CALLAZA_p_FormName + ".CALLAZA_m_ValidateNastavenie :: " + exception.Message);
            }
            return callaza_bResult;
        }

        private void CALLAZA_m_GetFolder()
        {
            try
            {
                Thread thread = new Thread(new ThreadStart(this.CALLAZA_m_ThreadGetFolder));
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Runs on its own STA thread. It shows a folder dialog titled with message "_01" and
        /// writes a non-empty result into CALLAZA_EIMPDP, then marks the form as modified.
        /// callaza_i_bThread is set for the whole run and cleared in finally, even after an error.
        /// </summary>
        private void CALLAZA_m_ThreadGetFolder()
        {
            try
            {
                this.callaza_i_bThread = true;
                this.callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_clsAddOn.CALLAZA_p_AddOnCode, this.callaza_i_sFormName, "CALLAZA_m_ThreadGetFolder_01");
                string callaza_sPath = this.CALLAZA_p_Bussiness.CALLAZA_p_AddOn.CALLAZA_m_FolderBrowserDialog(Environment.SpecialFolder.Desktop, this.callaza_i_sErrMsg);
                if (callaza_sPath != "")
                {
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(base.CALLAZA_p_SboForm, "CALLAZA_EIMPDP", callaza_sPath);
                    base.CALLAZA_m_ModeUpdate();
                }
            }
            catch (Exception exception)
            {
                base.CALLAZA_p_SboApplication.MessageBox(base.CALLAZA_p_FormName + ".CALLAZA_m_ThreadGetFolder :: " + exception.Message, 1, this.CALLAZA_p_Bussiness.CALLAZA_p_MessageCancel, "", "");
            }
            finally
            {
                this.callaza_i_bThread = false;
            }
        }

        /// <summary>
        /// Applies the rules that link fields to the current value of a controlling item. It acts
        /// only for CALLAZA_HPDF, CALLAZA_CRS and CALLAZA_CFAD and ignores any other UID. It is
        /// called on combo selection, on the CALLAZA_HPDF press, and once for each controlling item
        /// at the end of CALLAZA_m_LoadForm.
        /// </summary>
        private void CALLAZA_m_HandleItem(string callaza_a_sItemName)
        {
            try
            {
                string callaza_sValue;
                switch (callaza_a_sItemName)
                {
                    case "CALLAZA_HPDF":
                        callaza_sValue = base.CALLAZA_p_Items[callaza_a_sItemName].CALLAZA_p_ValueConverted;
                        // Any value other than "Y" turns off the PDF path, its browse button and
                        // the mask, and makes them optional. Their stored values are kept as they
                        // are.
                        if (callaza_sValue != "Y")
                        {
                            base.CALLAZA_p_Items["CALLAZA_EPDFP"].CALLAZA_p_Mandatory = false;
                            base.CALLAZA_m_SwitchItemEnable("CALLAZA_EPDFP", false);
                            base.CALLAZA_m_SwitchItemEnable("CALLAZA_BPDFP", false);
                            base.CALLAZA_p_Items["CALLAZA_EMASK"].CALLAZA_p_Mandatory = false;
                            base.CALLAZA_m_SwitchItemEnable("CALLAZA_EMASK", false);
                        }
                        else
                        {
                            // The mandatory error text is the label's caption followed by a colon.
                            // For example, a label "PDF path" yields "PDF path:" when the field is
                            // left empty on save.
                            base.CALLAZA_p_Items["CALLAZA_EPDFP"].CALLAZA_p_MandatoryErrMsg = base.CALLAZA_p_Items["CALLAZA_LPDFP"].CALLAZA_p_SboStaticText.Caption + ":";
                            base.CALLAZA_p_Items["CALLAZA_EPDFP"].CALLAZA_p_Mandatory = true;
                            base.CALLAZA_m_SwitchItemEnable("CALLAZA_EPDFP", true);
                            base.CALLAZA_m_SwitchItemEnable("CALLAZA_BPDFP", true);
                            base.CALLAZA_p_Items["CALLAZA_EMASK"].CALLAZA_p_MandatoryErrMsg = base.CALLAZA_p_Items["CALLAZA_LMASK"].CALLAZA_p_SboStaticText.Caption + ":";
                            base.CALLAZA_p_Items["CALLAZA_EMASK"].CALLAZA_p_Mandatory = true;
                            base.CALLAZA_m_SwitchItemEnable("CALLAZA_EMASK", true);
                            // Empty fields receive defaults from row 0 of callaza_i_dtDefault and
                            // are flagged as changed, so the save writes them. callaza_i_dtDefault
                            // must therefore already be loaded, and an empty table makes the row
                            // access throw, which is rethrown below.
                            if (base.CALLAZA_p_Items["CALLAZA_EMASK"].CALLAZA_p_Value == "")
                            {
                                base.CALLAZA_p_Items["CALLAZA_EMASK"].CALLAZA_p_Value = this.callaza_i_dtDefault.Rows[0]["CALLAZA_EMASK"].ToString();
                                base.CALLAZA_p_Items["CALLAZA_EMASK"].CALLAZA_p_ValueChanged = true;
                            }
                            if (base.CALLAZA_p_Items["CALLAZA_EPDFP"].CALLAZA_p_Value == "")
                            {
                                base.CALLAZA_p_Items["CALLAZA_EPDFP"].CALLAZA_p_Value = this.callaza_i_dtDefault.Rows[0]["CALLAZA_EPDFP"].ToString();
                                base.CALLAZA_p_Items["CALLAZA_EPDFP"].CALLAZA_p_ValueChanged = true;
                            }
                        }
                        break;

                    case "CALLAZA_CRS":
                        callaza_sValue = base.CALLAZA_p_Items[callaza_a_sItemName].CALLAZA_p_ValueConverted;
                        // Only the value "A" enables the delivery fields and makes CALLAZA_CFAD,
                        // CALLAZA_EUSR and CALLAZA_EPUSR mandatory. CALLAZA_ECAD1 and
                        // CALLAZA_ECAD2 are left alone in this branch and are enabled only when
                        // the CALLAZA_CFAD value is handled.
                        if (callaza_sValue == "A")
                        {
                            base.CALLAZA_p_Items["CALLAZA_CFAD"].CALLAZA_p_SboItem.Enabled = true;
                            base.CALLAZA_p_Items["CALLAZA_CFAD"].CALLAZA_p_Mandatory = true;
                            base.CALLAZA_p_Items["CALLAZA_EUSR"].CALLAZA_p_SboItem.Enabled = true;
                            base.CALLAZA_p_Items["CALLAZA_EUSR"].CALLAZA_p_Mandatory = true;
                            base.CALLAZA_p_Items["CALLAZA_EPUSR"].CALLAZA_p_SboItem.Enabled = true;
                            base.CALLAZA_p_Items["CALLAZA_EPUSR"].CALLAZA_p_Mandatory = true;
                            base.CALLAZA_p_Items["CALLAZA_HSEND"].CALLAZA_p_SboItem.Enabled = true;
                            base.CALLAZA_p_Items["CALLAZA_HSTAT"].CALLAZA_p_SboItem.Enabled = true;
                            base.CALLAZA_p_Items["CALLAZA_HREC"].CALLAZA_p_SboItem.Enabled = true;
                            base.CALLAZA_p_Items["CALLAZA_EDT"].CALLAZA_p_SboItem.Enabled = true;
                        }
                        else
                        {
                            // After loading has finished, leaving "A" also clears CALLAZA_CFAD,
                            // CALLAZA_ECAD1 and CALLAZA_ECAD2 and flags them for saving. During
                            // the load the stored values stay untouched and are only disabled.
                            if (!this.callaza_i_bLoad)
                            {
                                base.CALLAZA_p_Items["CALLAZA_CFAD"].CALLAZA_p_Value = "";
                                base.CALLAZA_p_Items["CALLAZA_CFAD"].CALLAZA_p_ValueChanged = true;
                                base.CALLAZA_p_Items["CALLAZA_ECAD1"].CALLAZA_p_Value = "";
                                base.CALLAZA_p_Items["CALLAZA_ECAD1"].CALLAZA_p_ValueChanged = true;
                                base.CALLAZA_p_Items["CALLAZA_ECAD2"].CALLAZA_p_Value = "";
                                base.CALLAZA_p_Items["CALLAZA_ECAD2"].CALLAZA_p_ValueChanged = true;
                            }
                            base.CALLAZA_m_SwitchItemEnable("CALLAZA_ECAD1", false);
                            base.CALLAZA_p_Items["CALLAZA_ECAD1"].CALLAZA_p_Mandatory = false;
                            base.CALLAZA_m_SwitchItemEnable("CALLAZA_ECAD2", false);
                            base.CALLAZA_p_Items["CALLAZA_ECAD2"].CALLAZA_p_Mandatory = false;
                            base.CALLAZA_p_Items["CALLAZA_CFAD"].CALLAZA_p_SboItem.Enabled = false;
                            base.CALLAZA_p_Items["CALLAZA_CFAD"].CALLAZA_p_Mandatory = false;
                            base.CALLAZA_p_Items["CALLAZA_EUSR"].CALLAZA_p_SboItem.Enabled = false;
                            base.CALLAZA_p_Items["CALLAZA_EUSR"].CALLAZA_p_Mandatory = false;
                            base.CALLAZA_p_Items["CALLAZA_EPUSR"].CALLAZA_p_SboItem.Enabled = false;
                            base.CALLAZA_p_Items["CALLAZA_EPUSR"].CALLAZA_p_Mandatory = false;
                            base.CALLAZA_p_Items["CALLAZA_HSEND"].CALLAZA_p_SboItem.Enabled = false;
                            base.CALLAZA_p_Items["CALLAZA_HSTAT"].CALLAZA_p_SboItem.Enabled = false;
                            base.CALLAZA_p_Items["CALLAZA_HREC"].CALLAZA_p_SboItem.Enabled = false;
                            base.CALLAZA_p_Items["CALLAZA_EDT"].CALLAZA_p_SboItem.Enabled = false;
                        }
                        break;

                    case "CALLAZA_CFAD":
                        callaza_sValue = base.CALLAZA_p_Items[callaza_a_sItemName].CALLAZA_p_ValueConverted;
                        // Value "1" enables CALLAZA_ECAD1 and clears and disables CALLAZA_ECAD2,
                        // while "2" does the reverse. Exactly one of the two time fields is then
                        // mandatory. Any other value, including empty, leaves both fields as they
                        // are.
                        if (!(callaza_sValue == "1"))
                        {
                            if (callaza_sValue == "2")
                            {
                                base.CALLAZA_p_Items["CALLAZA_ECAD1"].CALLAZA_p_Value = "";
                                base.CALLAZA_p_Items["CALLAZA_ECAD1"].CALLAZA_p_ValueChanged = true;
                                base.CALLAZA_m_SwitchItemEnable("CALLAZA_ECAD1", false);
                                base.CALLAZA_p_Items["CALLAZA_ECAD1"].CALLAZA_p_Mandatory = false;
                                base.CALLAZA_m_SwitchItemEnable("CALLAZA_ECAD2", true);
                                base.CALLAZA_p_Items["CALLAZA_ECAD2"].CALLAZA_p_Mandatory = true;
                            }
                        }
                        else
                        {
                            base.CALLAZA_m_SwitchItemEnable("CALLAZA_ECAD1", true);
                            base.CALLAZA_p_Items["CALLAZA_ECAD1"].CALLAZA_p_Mandatory = true;
                            base.CALLAZA_p_Items["CALLAZA_ECAD2"].CALLAZA_p_Value = "";
                            base.CALLAZA_p_Items["CALLAZA_ECAD2"].CALLAZA_p_ValueChanged = true;
                            base.CALLAZA_m_SwitchItemEnable("CALLAZA_ECAD2", false);
                            base.CALLAZA_p_Items["CALLAZA_ECAD2"].CALLAZA_p_Mandatory = false;
                        }
                        break;

                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                throw new Exception(base.CALLAZA_p_FormName + ".CALLAZA_m_HandleItem:: " + exception.Message);
            }
        }

        /// <summary>
        /// Prepares the form before it is shown, and the order of steps matters. First the delivery
        /// record and the module-dependent combos are set up, and callaza_i_dtDefault is read. Next
        /// the general record is loaded or created, the CIP combos are filled from the database
        /// name, and empty fields get defaults. Finally the dependency rules run and stored logins
        /// are decrypted. Any error is rethrown with the form name, and the data supply is disposed
        /// in finally.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            CALLAZA_DataSupply supply = null;
            try
            {
                ComboBox callaza_oCombo;
                string callaza_sSelect = "";
                // Turns all six toolbar icons off.
                base.CALLAZA_m_SwitchToolBarIcons(false, false, false, false, false, false);
                if (this.CALLAZA_p_Bussiness.CALLAZA_m_IsPermittedModul("EPOST", false, false))
                {
                    supply = this.CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(this.callaza_i_sSelectNastaveniaSERV);
                    // Uses an existing CALLAZA_FSERV row when there is one, and its key is read
                    // back from item CALLAZA_ESERV@ after the items are filled. Without a row, a
                    // new one is created with the fixed defaults listed below.
                    if (supply.CALLAZA_p_Rows.Count > 0)
                    {
                        base.CALLAZA_p_FormDataSupply.CALLAZA_m_SetItemsValuesFromRecord(this.callaza_i_sSelectNastaveniaSERV);
                        this.callaza_i_sUserTablePrimaryKeyFSERV = base.CALLAZA_p_Items["CALLAZA_ESERV@"].CALLAZA_p_Value;
                    }
                    else
                    {
                        base.CALLAZA_p_AdditiveValues.Clear();
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_CALLAZA_MOD", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_MOD", "PROD");
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_CALLAZA_SEND", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_SEND", "Y");
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_CALLAZA_STAT", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_STATUS", "Y");
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_CALLAZA_REC", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_REC", "Y");
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_NOTIFUSR", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_NOTIFUSR", "manager");
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_NOTG", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_NOTG", "E");
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_NOTV", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_NOTV", "E");
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_NOTS", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_NOTS", "E");
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_NOTR", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_NOTR", "E");
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_SAVEO", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_SAVEO", "N");
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_SAVEP", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_SAVEP", "N");
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_SATCH", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_SAVEATCH", "N");
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_SAFSP", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_SAVEAFSP", "N");
                        base.CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_LOGOP", this.callaza_i_sUserTableNameFSERV, "U_CALLAZA_LOGOP", "N");
                        // CALLAZA_m_RecordEstablish writes the new key into
                        // callaza_i_sUserTablePrimaryKeyFSERV through the ref parameter. The
                        // established flag then makes sure this record is removed again if the
                        // form closes without a successful save.
                        CALLAZA_RecordResult callaza_clsRecordResult = base.CALLAZA_p_FormDataProcess.CALLAZA_m_RecordEstablish(this.callaza_i_sUserTableNameFSERV, ref this.callaza_i_sUserTablePrimaryKeyFSERV, null, base.CALLAZA_p_AdditiveValues);
                        if (!callaza_clsRecordResult.CALLAZA_p_IsError)
                        {
                            this.callaza_i_bRecordOnlyEstablishedFSERV = true;
                            base.CALLAZA_p_FormDataSupply.CALLAZA_m_SetItemsValuesFromRecord(this.callaza_i_sSelectNastaveniaSERV);
                            // The form goes straight to update mode, so the newly created defaults
                            // count as pending changes.
                            base.CALLAZA_p_SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        else
                        {
                            this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_clsRecordResult.CALLAZA_p_ErrorDescription, 1, "", "", "");
                        }
                    }
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item("CALLAZA_CRS").Specific;
                    // callaza_i_sSelectHodnotyItem is a template with two placeholders:
                    // callaza_parameterLNG becomes the add-on's message language and
                    // callaza_parameterITEM becomes the item UID. For CALLAZA_CRS, the query
                    // therefore returns the value list stored under "CALLAZA_CRS" for that
                    // language.
                    callaza_sSelect = this.callaza_i_sSelectHodnotyItem.Replace("callaza_parameterLNG", this.CALLAZA_p_AddOn.CALLAZA_p_MessagesLng).Replace("callaza_parameterITEM", "CALLAZA_CRS");
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    // Description-only expansion makes each combo display the descriptions of its
                    // valid values rather than the values themselves.
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item("CALLAZA_CFAD").Specific;
                    callaza_sSelect = this.callaza_i_sSelectHodnotyItem.Replace("callaza_parameterLNG", this.CALLAZA_p_AddOn.CALLAZA_p_MessagesLng).Replace("callaza_parameterITEM", "CALLAZA_CFAD");
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    // One query built for the key "CALLAZA_CNOTx" serves all four notification
                    // combos, so they always offer the same list.
                    callaza_sSelect = this.callaza_i_sSelectHodnotyItem.Replace("callaza_parameterLNG", this.CALLAZA_p_AddOn.CALLAZA_p_MessagesLng).Replace("callaza_parameterITEM", "CALLAZA_CNOTx");
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item("CALLAZA_CNOTG").Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item("CALLAZA_CNOTV").Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item("CALLAZA_CNOTS").Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item("CALLAZA_CNOTR").Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                else
                {
                    // Without EPOST, the delivery tab is hidden and every item starting on pane 3
                    // becomes optional. The mandatory check on save therefore cannot block on
                    // fields the user cannot see.
                    base.CALLAZA_p_Items["CALLAZA_FS"].CALLAZA_p_SboItem.Visible = false;
                    foreach (CALLAZA_Item item in base.CALLAZA_p_Items)
                    {
                        if (item.CALLAZA_p_SboItem.FromPane == 3)
                        {
                            item.CALLAZA_p_Mandatory = false;
                        }
                    }
                }
                if (this.CALLAZA_p_Bussiness.CALLAZA_m_IsPermittedModul("ESAPD", false, false))
                {
                    this.callaza_i_sItemUID = "CALLAZA_CIUCEN";
                    callaza_sSelect = this.callaza_i_sSelectHodnotyItem.Replace("callaza_parameterLNG", this.CALLAZA_p_AddOn.CALLAZA_p_MessagesLng).Replace("callaza_parameterITEM", this.callaza_i_sItemUID);
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item(this.callaza_i_sItemUID).Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    this.callaza_i_sItemUID = "CALLAZA_CIKLUC";
                    callaza_sSelect = this.callaza_i_sSelectHodnotyItem.Replace("callaza_parameterLNG", this.CALLAZA_p_AddOn.CALLAZA_p_MessagesLng).Replace("callaza_parameterITEM", this.callaza_i_sItemUID);
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item(this.callaza_i_sItemUID).Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    this.callaza_i_sItemUID = "CALLAZA_CISKL";
                    callaza_sSelect = this.callaza_i_sSelectHodnotyItem.Replace("callaza_parameterLNG", this.CALLAZA_p_AddOn.CALLAZA_p_MessagesLng).Replace("callaza_parameterITEM", this.callaza_i_sItemUID);
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item(this.callaza_i_sItemUID).Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    this.callaza_i_sItemUID = "CALLAZA_CIRIAD";
                    callaza_sSelect = this.callaza_i_sSelectHodnotyItem.Replace("callaza_parameterLNG", this.CALLAZA_p_AddOn.CALLAZA_p_MessagesLng).Replace("callaza_parameterITEM", this.callaza_i_sItemUID);
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item(this.callaza_i_sItemUID).Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    this.callaza_i_sItemUID = "CALLAZA_CIDOKL";
                    callaza_sSelect = this.callaza_i_sSelectHodnotyItem.Replace("callaza_parameterLNG", this.CALLAZA_p_AddOn.CALLAZA_p_MessagesLng).Replace("callaza_parameterITEM", this.callaza_i_sItemUID);
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item(this.callaza_i_sItemUID).Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    this.callaza_i_sItemUID = "CALLAZA_CIPAR";
                    callaza_sSelect = this.callaza_i_sSelectHodnotyItem.Replace("callaza_parameterLNG", this.CALLAZA_p_AddOn.CALLAZA_p_MessagesLng).Replace("callaza_parameterITEM", this.callaza_i_sItemUID);
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item(this.callaza_i_sItemUID).Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    this.callaza_i_sItemUID = "CALLAZA_CIPARR";
                    callaza_sSelect = this.callaza_i_sSelectHodnotyItem.Replace("callaza_parameterLNG", this.CALLAZA_p_AddOn.CALLAZA_p_MessagesLng).Replace("callaza_parameterITEM", this.callaza_i_sItemUID);
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item(this.callaza_i_sItemUID).Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    this.callaza_i_sItemUID = "CALLAZA_CILOGR";
                    // Replaces the last character of the UID with "x": "CALLAZA_CILOGR" becomes
                    // "CALLAZA_CILOGx". The resulting query is reused unchanged for
                    // CALLAZA_CILOGP, CALLAZA_CILOGO and CALLAZA_CILOGV, so all four combos share
                    // one list.
                    callaza_sSelect = this.callaza_i_sSelectHodnotyItem.Replace("callaza_parameterLNG", this.CALLAZA_p_AddOn.CALLAZA_p_MessagesLng).Replace("callaza_parameterITEM", this.callaza_i_sItemUID.Substring(0, this.callaza_i_sItemUID.Length - 1) + "x");
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item(this.callaza_i_sItemUID).Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    this.callaza_i_sItemUID = "CALLAZA_CILOGP";
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item(this.callaza_i_sItemUID).Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    this.callaza_i_sItemUID = "CALLAZA_CILOGO";
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item(this.callaza_i_sItemUID).Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    this.callaza_i_sItemUID = "CALLAZA_CILOGV";
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item(this.callaza_i_sItemUID).Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                else
                {
                    // Without ESAPD, the import tab is hidden and pane-5 items lose their
                    // mandatory flag, following the same rule as the delivery tab above.
                    base.CALLAZA_p_Items["CALLAZA_FIMP"].CALLAZA_p_SboItem.Visible = false;
                    foreach (CALLAZA_Item item in base.CALLAZA_p_Items)
                    {
                        if (item.CALLAZA_p_SboItem.FromPane == 5)
                        {
                            item.CALLAZA_p_Mandatory = false;
                        }
                    }
                }
                callaza_sSelect = this.callaza_i_sSelectHodnotyItem.Replace("callaza_parameterLNG", this.CALLAZA_p_AddOn.CALLAZA_p_MessagesLng).Replace("callaza_parameterITEM", "CALLAZA_CKUMUL");
                callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item("CALLAZA_CKUMUL").Specific;
                base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                // The defaults table must be read before CALLAZA_m_HandleItem and the defaults
                // loop below, because both index its row 0.
                this.callaza_i_dtDefault = this.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(this.callaza_i_sSelectDefault);
                base.CALLAZA_p_FormDataSupply.CALLAZA_m_GetDataSupply(this.callaza_i_sSelectNastaveniaVseobecne);
                // With no general-settings row yet, an empty one is created and its new key is
                // placed into the form's primary-key item. The form switches to add mode, and the
                // established flag lets the close handler remove the row if it is never saved. If
                // the create fails, the message is shown and the form is set to OK mode.
                if (base.CALLAZA_p_FormDataSupply.CALLAZA_p_RecordCount == 0)
                {
                    string callaza_sPrimaryKeyValue = "";
                    base.CALLAZA_p_AdditiveValues.Clear();
                    CALLAZA_RecordResult callaza_clsRecordResult = base.CALLAZA_p_FormDataProcess.CALLAZA_m_RecordEstablish(this.callaza_i_sUserTableName, ref callaza_sPrimaryKeyValue, null, base.CALLAZA_p_AdditiveValues);
                    if (!callaza_clsRecordResult.CALLAZA_p_IsError)
                    {
                        base.CALLAZA_p_PrimaryKeyItem.CALLAZA_p_ValueConverted = callaza_sPrimaryKeyValue;
                        this.callaza_i_bRecordOnlyEstablished = true;
                        base.CALLAZA_p_SboForm.Mode = BoFormMode.fm_ADD_MODE;
                    }
                    else
                    {
                        this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_clsRecordResult.CALLAZA_p_ErrorDescription, 1, "", "", "");
                        base.CALLAZA_p_SboForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                else
                {
                    // Copies the values of the first record, index 0, into the items, since only
                    // one settings row is expected.
                    base.CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshItemsValues(0);
                }
                try
                {
                    // The database-name placeholder is replaced with the current value of
                    // CALLAZA_EDBN. Both CIP combos share this query. If it fails, both become
                    // optional so saving is still possible, and the message is shown only when
                    // EPOST or EMAP is permitted; otherwise the failure passes silently.
                    callaza_sSelect = this.callaza_i_sSelectHodnotyCIP.Replace("callaza_parameterDB", base.CALLAZA_p_Items["CALLAZA_EDBN"].CALLAZA_p_Value);
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item("CALLAZA_CIPO").Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item("CALLAZA_CIPP").Specific;
                    base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                    callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                catch (Exception exception)
                {
                    base.CALLAZA_p_Items["CALLAZA_CIPO"].CALLAZA_p_Mandatory = false;
                    base.CALLAZA_p_Items["CALLAZA_CIPP"].CALLAZA_p_Mandatory = false;
                    if (this.CALLAZA_p_Bussiness.CALLAZA_m_IsPermittedModul("EPOST", false, false) || this.CALLAZA_p_Bussiness.CALLAZA_m_IsPermittedModul("EMAP", false, false))
                    {
                        this.callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, base.CALLAZA_p_FormName, "CALLAZA_m_LoadForm_01");
                        this.callaza_i_sErrMsg = this.callaza_i_sErrMsg.Replace("%par1%", exception.Message);
                        this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(this.callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
                callaza_oCombo = (ComboBox)base.CALLAZA_p_SboForm.Items.Item("CALLAZA_CGXML").Specific;
                callaza_sSelect = this.callaza_i_sSelectHodnotyItem.Replace("callaza_parameterLNG", this.CALLAZA_p_AddOn.CALLAZA_p_MessagesLng).Replace("callaza_parameterITEM", "CALLAZA_CGXML");
                // Without EGXML permission, callaza_parameterNo in the CALLAZA_CGXML query is
                // replaced with "Y". With permission, the placeholder stays as it is.
                if (!this.CALLAZA_p_Bussiness.CALLAZA_m_IsPermittedModul("EGXML", false, false))
                {
                    callaza_sSelect = callaza_sSelect.Replace("callaza_parameterNo", "Y");
                }
                base.CALLAZA_m_SetItemValidValuesDB(callaza_oCombo, callaza_sSelect, false);
                callaza_oCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                // An empty CALLAZA_CGXML is set by selecting the default value from
                // callaza_i_dtDefault, searched by value. It is then flagged and the form put in
                // update mode, so the default is saved.
                if (base.CALLAZA_p_Items["CALLAZA_CGXML"].CALLAZA_p_Value == "")
                {
                    callaza_oCombo.Select(this.callaza_i_dtDefault.Rows[0]["CALLAZA_CGXML"].ToString(), BoSearchKey.psk_ByValue);
                    base.CALLAZA_p_Items["CALLAZA_CGXML"].CALLAZA_p_ValueChanged = true;
                    base.CALLAZA_p_SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                // Each listed item that is still empty takes the default from the column of the
                // same name in row 0 of callaza_i_dtDefault. It is then flagged as changed and the
                // form is switched to update mode. A missing column makes the lookup throw and
                // aborts the load.
                string[] callaza_stDefaultItems = new string[] { "CALLAZA_EICDPH", "CALLAZA_EDIC", "CALLAZA_EICO", "CALLAZA_EORSR", "CALLAZA_EDBN", "CALLAZA_CPDICP", "CALLAZA_CPICOP", "CALLAZA_EDT", "CALLAZA_ENXML" };
                string callaza_sItemUID = "";
                for (int i = 0; i < callaza_stDefaultItems.Length; i++)
                {
                    callaza_sItemUID = callaza_stDefaultItems[i];
                    if (base.CALLAZA_p_Items[callaza_sItemUID].CALLAZA_p_Value == "")
                    {
                        base.CALLAZA_p_Items[callaza_sItemUID].CALLAZA_p_ValueConverted = this.callaza_i_dtDefault.Rows[0][callaza_sItemUID].ToString();
                        base.CALLAZA_p_Items[callaza_sItemUID].CALLAZA_p_ValueChanged = true;
                        base.CALLAZA_p_SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                // The rules run after the values are in place so that enabling and mandatory flags
                // match the stored data. CALLAZA_CRS runs before CALLAZA_CFAD because it disables
                // both time fields, which CALLAZA_CFAD then re-enables one at a time. Because
                // callaza_i_bLoad is still true, the CALLAZA_CRS rule does not clear the stored
                // values.
                this.CALLAZA_m_HandleItem("CALLAZA_HPDF");
                if (this.CALLAZA_p_Bussiness.CALLAZA_m_IsPermittedModul("EPOST", false, false))
                {
                    this.CALLAZA_m_HandleItem("CALLAZA_CRS");
                    this.CALLAZA_m_HandleItem("CALLAZA_CFAD");
                }
                // With CALLAZA_HCRIP set to "Y", the four login fields are decrypted in place with
                // key name "G" so the edit boxes show plain text. CALLAZA_m_AktualizujNastavenie
                // encrypts them again when it saves.
                if (base.CALLAZA_p_Items["CALLAZA_HCRIP"].CALLAZA_p_ValueConverted == "Y")
                {
                    string callaza_sSourceValue = base.CALLAZA_p_Items["CALLAZA_EPUSR"].CALLAZA_p_ValueConverted;
                    base.CALLAZA_p_Items["CALLAZA_EPUSR"].CALLAZA_p_ValueConverted = this.CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("G", callaza_sSourceValue);
                    callaza_sSourceValue = base.CALLAZA_p_Items["CALLAZA_EPUSRS"].CALLAZA_p_ValueConverted;
                    base.CALLAZA_p_Items["CALLAZA_EPUSRS"].CALLAZA_p_ValueConverted = this.CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("G", callaza_sSourceValue);
                    callaza_sSourceValue = base.CALLAZA_p_Items["CALLAZA_EHMAP"].CALLAZA_p_ValueConverted;
                    base.CALLAZA_p_Items["CALLAZA_EHMAP"].CALLAZA_p_ValueConverted = this.CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("G", callaza_sSourceValue);
                    callaza_sSourceValue = base.CALLAZA_p_Items["CALLAZA_EHEDS"].CALLAZA_p_ValueConverted;
                    base.CALLAZA_p_Items["CALLAZA_EHEDS"].CALLAZA_p_ValueConverted = this.CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("G", callaza_sSourceValue);
                }
                if (!base.CALLAZA_p_SboForm.Selected)
                {
                    base.CALLAZA_p_SboForm.Select();
                }
                // Cleared only after every step has succeeded. From then on, changing CALLAZA_CRS
                // away from "A" clears the dependent fields.
                this.callaza_i_bLoad = false;
            }
            catch (Exception exception)
            {
                throw new Exception(base.CALLAZA_p_FormName + ".CALLAZA_m_LoadForm :: " + exception.Message);
            }
            finally
            {
                if (supply != null)
                {
                    supply.Dispose();
                }
            }
        }

        /// <summary>
        /// Makes sure the two electronic file formats named in CALLAZA_ESPPM and CALLAZA_ESPPD are
        /// registered in the company through the DI API ElectronicFileFormatsService. The
        /// registered list is scanned by Name, and any missing format is imported from the add-on's
        /// templates directory. A message reports what was added or failed, and only when something
        /// was missing. Errors are shown rather than rethrown, so the caller always goes on to open
        /// its window.
        /// </summary>
        private void CALLAZA_m_MapovacieSubory()
        {
            try
            {
                string callaza_sName = "";
                bool callaza_bFoundM = false;
                bool callaza_bFoundD = false;
                bool callaza_bAddedM = false;
                bool callaza_bAddedD = false;
                string callaza_sErrMsgM = "";
                string callaza_sErrMsgD = "";
                ElectronicFileFormatsService businessService = (ElectronicFileFormatsService)this.callaza_i_clsAddOn.CALLAZA_p_SboCompany.GetCompanyService().GetBusinessService(ServiceTypes.ElectronicFileFormatsService);
                ImportFileParam dataInterface = (ImportFileParam)businessService.GetDataInterface(0);
                ElectronicFileFormatsParams electronicFileFormatList = businessService.GetElectronicFileFormatList();
                string callaza_sNameM = base.CALLAZA_p_Items["CALLAZA_ESPPM"].CALLAZA_p_Value;
                string callaza_sNameD = base.CALLAZA_p_Items["CALLAZA_ESPPD"].CALLAZA_p_Value;
                // Because of the else-if, an entry whose name matches both fields sets only
                // callaza_bFoundM. When both fields hold the same name, the import for
                // CALLAZA_ESPPD is therefore still attempted.
                for (int i = 0; i < electronicFileFormatList.Count; i++)
                {
                    callaza_sName = electronicFileFormatList.Item(i).Name;
                    if (callaza_sName == callaza_sNameM)
                    {
                        callaza_bFoundM = true;
                    }
                    else if (callaza_sName == callaza_sNameD)
                    {
                        callaza_bFoundD = true;
                    }
                }
                if (!callaza_bFoundM)
                {
                    dataInterface = (ImportFileParam)businessService.GetDataInterface(0);
                    try
                    {
                        dataInterface = (ImportFileParam)businessService.GetDataInterface(0);
                        // The file path is the templates directory plus the name plus ".SPP". For
                        // example, the name "Invoice" resolves to the templates directory followed
                        // by "Invoice.SPP". A failure is kept in callaza_sErrMsgM instead of being
                        // thrown, so the second format is still tried.
                        dataInterface.FilePath = this.CALLAZA_p_AddOn.CALLAZA_p_TemplatesDirectoryPath + callaza_sNameM + ".SPP";
                        businessService.AddElectronicFileFormat(dataInterface);
                        callaza_bAddedM = true;
                    }
                    catch (Exception exception)
                    {
                        callaza_sErrMsgM = exception.Message;
                    }
                }
                if (!callaza_bFoundD)
                {
                    dataInterface = (ImportFileParam)businessService.GetDataInterface(0);
                    try
                    {
                        dataInterface = (ImportFileParam)businessService.GetDataInterface(0);
                        dataInterface.FilePath = this.CALLAZA_p_AddOn.CALLAZA_p_TemplatesDirectoryPath + callaza_sNameD + ".SPP";
                        businessService.AddElectronicFileFormat(dataInterface);
                        callaza_bAddedD = true;
                    }
                    catch (Exception exception)
                    {
                        callaza_sErrMsgD = exception.Message;
                    }
                }
                this.callaza_i_sErrMsg = "";
                if (!callaza_bFoundM || !callaza_bFoundD)
                {
                    // Message "_01" lists each imported name in quotes, with an empty part for a
                    // format that was not imported. When either import failed, message "_02"
                    // follows on a new line with each failing name and its exception text.
                    if (callaza_bAddedM | callaza_bAddedD)
                    {
                        this.callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, base.CALLAZA_p_FormName, "CALLAZA_m_MapovacieSubory_01");
                        this.callaza_i_sErrMsg = this.callaza_i_sErrMsg.Replace("%par1%", (callaza_bAddedM ? ("\"" + callaza_sNameM + "\"") : "") + " " + (callaza_bAddedD ? ("\"" + callaza_sNameD + "\"") : ""));
                    }
                    if ((callaza_sErrMsgM != "") || (callaza_sErrMsgD != ""))
                    {
                        this.callaza_i_sErrMsg = this.callaza_i_sErrMsg + ((this.callaza_i_sErrMsg.Length > 0) ? "\r\n" : "");
                        this.callaza_i_sErrMsg = this.callaza_i_sErrMsg + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, base.CALLAZA_p_FormName, "CALLAZA_m_MapovacieSubory_02");
                        this.callaza_i_sErrMsg = this.callaza_i_sErrMsg.Replace("%par1%", ((callaza_sErrMsgM != "") ? ("\"" + callaza_sNameM + "\":" + callaza_sErrMsgM) : "") + ((callaza_sErrMsgM != "") ? "\r\n" : "") + ((callaza_sErrMsgD != "") ? ("\"" + callaza_sNameD + "\"" + callaza_sErrMsgD) : ""));
                    }
                    this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(this.callaza_i_sErrMsg, 1, this.CALLAZA_p_Bussiness.CALLAZA_p_MessageOK, "", "");
                }
            }
            catch (Exception exception)
            {
                this.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(base.CALLAZA_p_FormName + ".CALLAZA_m_MapovacieSubory :: " + exception.Message, 1, this.CALLAZA_p_Bussiness.CALLAZA_p_MessageCancel, "", "");
            }
        }

        /// <summary>
        /// Opens CALLAZA_FDPOSTAR with this form passed to CALLAZA_m_CreateForm. It runs only after
        /// callaza_i_sItemIP has been set, so CALLAZA_p_ItemIP names the button that was pressed.
        /// Errors are rethrown with the form name as prefix.
        /// </summary>
        private void CALLAZA_m_NastaveniePostara()
        {
            try
            {
                this.CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDPOSTAR", this, true);
            }
            catch (Exception exception)
            {
                throw new Exception(base.CALLAZA_p_FormName + ".CALLAZA_m_NastaveniePostara :: " + exception.Message);
            }
        }

        /// <summary>
        /// Starts the file dialog on a new thread with a single-threaded apartment, which Windows
        /// common dialogs require. The event handler returns at once, and the thread later writes
        /// its result into the form by itself.
        /// </summary>
        private void CALLAZA_m_SetFile()
        {
            try
            {
                Thread thread = new Thread(new ThreadStart(this.CALLAZA_m_ThreadSetFile));
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            catch (Exception exception)
            {
                throw new Exception(base.CALLAZA_p_FormName + ".CALLAZA_m_SetFile :: " + exception.Message);
            }
        }

        /// <summary>
        /// Starts the folder dialog the same way, on a separate STA thread that outlives the event
        /// handler.
        /// </summary>
        private void CALLAZA_m_SetFolder()
        {
            try
            {
                Thread thread = new Thread(new ThreadStart(this.CALLAZA_m_ThreadSetFolder));
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Lets the user pick a .SPP template from the templates directory and keeps only the bare
        /// file name. For example, a selected "...\Templates\Invoice.SPP" becomes "Invoice". The
        /// result goes into CALLAZA_ESPPM or CALLAZA_ESPPD, matching the pressed button. A
        /// cancelled dialog yields an empty string, and nothing is written then.
        /// </summary>
        private void CALLAZA_m_ThreadSetFile()
        {
            string callaza_sFileName = string.Empty;
            try
            {
                this.callaza_i_bThread = true;
                string callaza_sItemUID = this.callaza_i_sItemUID;
                callaza_sFileName = this.CALLAZA_p_AddOn.CALLAZA_m_OpenFileDialog(this.CALLAZA_p_AddOn.CALLAZA_p_TemplatesDirectoryPath, CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(this.CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, "FileDialog", "CALLAZA_m_ThreadSetFile_01") + ".SPP", "SPP");
                if (callaza_sFileName.Length > 0)
                {
                    callaza_sFileName = callaza_sFileName.Substring(callaza_sFileName.LastIndexOf('\\') + 1);
                    // A name without a dot makes LastIndexOf return -1, so Substring throws. That
                    // error ends in the message box below.
                    callaza_sFileName = callaza_sFileName.Substring(0, callaza_sFileName.LastIndexOf('.'));
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(base.CALLAZA_p_SboForm, callaza_sItemUID.Replace("CALLAZA_B", "CALLAZA_E"), callaza_sFileName);
                }
            }
            catch (Exception exception)
            {
                base.CALLAZA_p_SboApplication.MessageBox(base.CALLAZA_p_FormName + ".CALLAZA_m_ThreadSetFile :: " + exception.Message, 1, this.CALLAZA_p_Bussiness.CALLAZA_p_MessageCancel, "", "");
            }
            finally
            {
                this.callaza_i_bThread = false;
            }
        }

        /// <summary>
        /// Shows a folder dialog titled with the caption of the label that matches the pressed
        /// button, then writes a non-empty result into the matching edit box. For example,
        /// CALLAZA_BLOGP1 uses CALLAZA_LLOGP1 as title and fills CALLAZA_ELOGP1. Errors are shown
        /// in a message box, and finally clears callaza_i_bThread so the form can close again.
        /// </summary>
        private void CALLAZA_m_ThreadSetFolder()
        {
            try
            {
                this.callaza_i_bThread = true;
                string callaza_sItemUID = this.callaza_i_sItemUID;
                string callaza_sPath = this.CALLAZA_p_AddOn.CALLAZA_m_FolderBrowserDialog(Environment.SpecialFolder.Desktop, base.CALLAZA_p_Items[callaza_sItemUID.Replace("CALLAZA_B", "CALLAZA_L")].CALLAZA_p_SboStaticText.Caption);
                if (callaza_sPath != "")
                {
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(base.CALLAZA_p_SboForm, callaza_sItemUID.Replace("CALLAZA_B", "CALLAZA_E"), callaza_sPath);
                }
            }
            catch (Exception exception)
            {
                base.CALLAZA_p_SboApplication.MessageBox(base.CALLAZA_p_FormName + ".CALLAZA_m_ThreadSetFolder :: " + exception.Message, 1, this.CALLAZA_p_Bussiness.CALLAZA_p_MessageCancel, "", "");
            }
            finally
            {
                this.callaza_i_bThread = false;
            }
        }
    }
}

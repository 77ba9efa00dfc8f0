/*
 * Edits one mailbox settings row in the user table CALLAZA_FPOSTAR, opened from a CALLAZA_FDEFNAS
 * form whose combos it reads through the parent object passed to the constructor. On load, the SQL
 * template is filled with the code picked in one of the parent's two combos, chosen by the
 * parent's CALLAZA_p_ItemIP. When no row matches, a new one is created with U_CALLAZA_SIFR set to
 * Y and its type fields are filled from the parent. A stored password is decrypted for display
 * when CALLAZA_HSIFR is Y, and pressing item 1 in update mode encrypts it again before the row is
 * updated. Item events set CALLAZA_p_ValueChanged on changed items, the update passes
 * CALLAZA_p_ItemsChanged on, and closing deletes a row still reported as only established.
 */
using System;
using System.Data;
using System.Collections;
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
    /// CALLAZA_FDPOSTAR
    /// </summary>
    /// <description>Formulár pre vstup a zmenu udajov o poste, ktoru zastupuje AddOn</description>
    public class CALLAZA_FDPOSTAR : CALLAZA_Form
    {
        #region Declaration

        private CALLAZA_AddOn                   callaza_i_clsAddOn;                          // trieda AddOn
        /// <summary>
        /// Set only when the parent object is a CALLAZA_FDEFNAS. CALLAZA_m_LoadForm and
        /// CALLAZA_m_LoadAktivacia read its combos and CALLAZA_p_ItemIP directly, so this form must
        /// be opened with such a parent, or the load throws.
        /// </summary>
        private CALLAZA_FDEFNAS                 _clsFDEFNAS;                               // trieda formu pre definiciu naich sidel
        /// <summary>
        /// Set to true by the first resize event and not reset in this class.
        /// </summary>
        private bool                        callaza_i_bResize;
        /// <summary>
        /// While true, CALLAZA_m_FORM_CLOSE_BeforeActionTRUE cancels closing the form.
        /// </summary>
        private bool                        callaza_i_bThread;

        /// <summary>
        /// The table used for record create, update and delete, and the table name given with each
        /// additive value.
        /// </summary>
        private string                      callaza_i_sUserTableName        = "CALLAZA_FPOSTAR";        // plny nazov UDT formulara
		private string                      callaza_i_sFormName             = "CALLAZA_FDPOSTAR";       // nazov formulara
        private string                      callaza_i_sErrMsg               = string.Empty;         // chybove hlasenie
        private Hashtable                   callaza_i_htResize              = new Hashtable();      // hashtable pre uchovavanie rozmerov objektov formulara pre realizaciu resize formulara
        /// <summary>
        /// Cleared at the end of CALLAZA_m_LoadForm.
        /// </summary>
        private bool                        callaza_i_bLoad                 = true;                 // priznak zaciatku nacitania formulara, reaguje na niektore definicie pred true
        private string                      callaza_i_sItemUID              = string.Empty;

        /// <summary>
        /// CALLAZA_m_LoadForm replaces the callaza_parameter1 placeholder in this field itself, so
        /// after loading it holds the finished query rather than the template.
        /// </summary>
        private string callaza_i_sSelectPostar = ""; // strategia SELECT pre objekt Posty na sidle


        #endregion

        #region Constructor

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="callaza_a_clsAddOn">objekt, ktory obaluje a ovlada COM objekt SAP B1 Addonu</param>
        /// <param name="callaza_a_sFormName">nazev formulare</param>
        /// <param name="callaza_a_ParentObject">objekt z ktoreho bol volany</param>
        public CALLAZA_FDPOSTAR(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
		{
            this.callaza_i_clsAddOn = callaza_a_clsAddOn;

            // naplneni prislusneho objektu !!!
            if (callaza_a_ParentObject != null)
            {
                // The parent is matched by its full type name, so only an exact CALLAZA_FDEFNAS is
                // kept; any other parent leaves _clsFDEFNAS null.
                if (this.CALLAZA_p_ParentObject.GetType().FullName == "CALLAZA.EFAKTURY.CALLAZA_FDEFNAS") { this._clsFDEFNAS = (CALLAZA_FDEFNAS)this.CALLAZA_p_ParentObject; }
            }


            // nacitani select definici
            callaza_i_sSelectPostar = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 1);                 // SELECT pre objekt Posty na sidle
        }

        #endregion

        #region Properties
        /// <summary>
        /// Vlastnosti - AddOn
        /// </summary>
        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return this.callaza_i_clsAddOn; }
        }

        /// <summary>
        /// Vlastnosti - Bussiness Logic
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get
            {
                return CALLAZA_p_AddOn.CALLAZA_p_Bussiness;
            }
        }

        #endregion

        #region Form Handling

        /// <summary>
        /// FORM_LOAD - Before Action True
        /// </summary>
        protected override void CALLAZA_m_FormLoadEvent()
        {
            // The items are filled and decrypted before the base load handling runs.
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }

        /// <summary>
        /// FORM_RESIZE - Before Action False
        /// </summary>
        /// <param name="pVal">Item Event parameter</param>
        /// <param name="BubbleEvent">Form Event parameter</param>
        protected override void CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Only records that a resize happened; any exception is ignored so the base
                // handler always runs.
                if (!callaza_i_bResize)
                    callaza_i_bResize = true;
            }
            catch (Exception) 
            {
            }
            base.CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// COMBO_SELECT - Before Action False
        /// </summary>
        /// <param name="pVal">ItemEvent Argument</param>
        /// <param name="BubbleEvent">neprebublana</param>
        protected override void CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Marks the item as changed for the next update. A failure here is rethrown with
                // the form name, and the base handler is then not called.
                if (pVal.ItemChanged)   CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
            }
            catch (Exception ex)
            {
                throw new Exception(CALLAZA_p_FormName + ".CALLAZA_m_COMBO_SELECT_BeforeActionFALSE:: " + ex.Message);
            }
            base.CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// VALIDATE - Before Action False
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Same marking as for a combo selection, but any exception, such as an unknown
                // item UID, is ignored so the base handler still runs.
                if (pVal.ItemChanged)  CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
            }
            catch (Exception) { }
            base.CALLAZA_m_VALIDATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// VALIDATE - Before Action True
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_VALIDATE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            if (BubbleEvent)    base.CALLAZA_m_VALIDATE_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// ITEM_PRESSED - Before Action True
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;

            try
            {
                // Item 1 in update mode saves the row first. A false result from
                // CALLAZA_m_AktualizujPostara cancels the event, so neither the base handler nor
                // SAP's own action for the button runs. An exception is shown and cancels the
                // event as well.
                if (pVal.ItemUID == "1" && pVal.FormMode == (int)BoFormMode.fm_UPDATE_MODE) BubbleEvent = CALLAZA_m_AktualizujPostara();
            }
            catch (Exception ex)
            {
                BubbleEvent = false;
                CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(CALLAZA_p_FormName + ".CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE :: " + ex.Message, 1, "", "", "");
            }

            if (BubbleEvent) base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// ITEM_PRESSED - Before Action False
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Items whose UID starts with CALLAZA_H, such as CALLAZA_HSIFR, are marked changed
                // on every press, even when SAP reports no change. An unknown UID throws and is
                // ignored.
                if (pVal.ItemUID.StartsWith("CALLAZA_H") || pVal.ItemChanged) CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
            }
            catch { }
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// FORM_CLOSE - Before Action True
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                // Closing is refused while this flag is set.
                if (callaza_i_bThread) BubbleEvent = false;
            }
            catch { }

            if (BubbleEvent) base.CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }  

        /// <summary>
        /// FORM_CLOSE - Before Action False
        /// </summary>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // A row that the process object still reports as only established, such as one
                // created in CALLAZA_m_LoadForm, is deleted by its primary key. Errors are
                // ignored.
                if (CALLAZA_p_FormDataProcess.CALLAZA_p_RecordOnlyEstablished) CALLAZA_p_FormDataProcess.CALLAZA_m_RecordDelete(callaza_i_sUserTableName, CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value);
            }
            catch { }
            base.CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        #endregion

        #region User Methods - CALLAZA_FDPOSTAR

        /// <summary>
        /// CALLAZA_m_LoadForm
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                this.CALLAZA_m_SwitchToolBarIcons(false, false, false, false, false, false);

                string callaza_sKodP = "";
                // The parent's CALLAZA_p_ItemIP picks the source of the code: CALLAZA_BIPO reads
                // combo CALLAZA_CIPO and CALLAZA_BIPP reads CALLAZA_CIPP. Any other value leaves
                // the code empty and the placeholder in place.
                switch (_clsFDEFNAS.CALLAZA_p_ItemIP)
                {
                    case "CALLAZA_BIPO":
                        callaza_sKodP = _clsFDEFNAS.CALLAZA_p_Items["CALLAZA_CIPO"].CALLAZA_p_Value;
                        // Single quotes are doubled before the code goes into the SQL text, so O'K
                        // becomes O''K. A null value becomes an empty string.
                        callaza_i_sSelectPostar = callaza_i_sSelectPostar.Replace("callaza_parameter1", (callaza_sKodP ?? "").Replace("'", "''"));
                        break;
                    case "CALLAZA_BIPP":
                        callaza_sKodP = _clsFDEFNAS.CALLAZA_p_Items["CALLAZA_CIPP"].CALLAZA_p_Value;
                        callaza_i_sSelectPostar = callaza_i_sSelectPostar.Replace("callaza_parameter1", (callaza_sKodP ?? "").Replace("'", "''"));
                        break;
                }


                // Runs the filled query. Its record count decides between creating a new row and
                // showing the one found.
                CALLAZA_p_FormDataSupply.CALLAZA_m_GetDataSupply(callaza_i_sSelectPostar);

                if (CALLAZA_p_FormDataSupply.CALLAZA_p_RecordCount == 0)
                {
                    // Starts empty; the record creation returns the new primary key through the
                    // ref argument.
                    string callaza_sPrimaryKeyValue = "";
                    // ak neexistuje, musi zalozit novu
                    CALLAZA_p_AdditiveValues.Clear();
                    CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_CALLAZA_KODP", callaza_i_sUserTableName, "U_CALLAZA_KODP", callaza_sKodP);
                    // New rows start with U_CALLAZA_SIFR set to Y, beside the code taken from the
                    // parent.
                    CALLAZA_p_AdditiveValues.CALLAZA_m_Add("S_CALLAZA_SIFR", callaza_i_sUserTableName, "U_CALLAZA_SIFR", "Y");
                    CALLAZA_RecordResult callaza_clsRecordResult = this.CALLAZA_p_FormDataProcess.CALLAZA_m_RecordEstablish(callaza_i_sUserTableName, ref callaza_sPrimaryKeyValue, null, CALLAZA_p_AdditiveValues);

                    if (!callaza_clsRecordResult.CALLAZA_p_IsError)
                    {
                        // The new key goes into the primary key item before the refresh, so the
                        // data supply reloads this row into the items. Only after that are the
                        // type fields filled from the parent.
                        CALLAZA_p_PrimaryKeyItem.CALLAZA_p_ValueConverted = callaza_sPrimaryKeyValue;
                        CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshDataSupply();
                        CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshItemsValues();
                        CALLAZA_m_LoadAktivacia();
                    }
                    else
                        CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_clsRecordResult.CALLAZA_p_ErrorDescription, 1, "", "", "");
                }
                else
                {
                    // An existing row is shown as stored; its type fields are not refilled from
                    // the parent.
                    CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshItemsValues();
                }


                // When CALLAZA_HSIFR is Y, CALLAZA_EPWD holds the stored ciphertext and is
                // decrypted with the argument G for display. An empty value is left unchanged.
                string heslo = CALLAZA_p_Items["CALLAZA_EPWD"].CALLAZA_p_ValueConverted;
   
                if (CALLAZA_p_Items["CALLAZA_HSIFR"].CALLAZA_p_ValueConverted == "Y")
                {
                    if (heslo != "") CALLAZA_p_Items["CALLAZA_EPWD"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("G", heslo);
                }

                // Brings the form to the front when it is not the selected form.
                if (!CALLAZA_p_SboForm.Selected) CALLAZA_p_SboForm.Select();

                // The form ends in OK mode, so item 1 triggers a save only after later edits
                // switch it to update mode.
                this.CALLAZA_m_ModeOk();

                this.callaza_i_bLoad = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// CALLAZA_m_LoadAktivacia()
        /// </summary>
        private void CALLAZA_m_LoadAktivacia()
        {
            try
            {
                switch (_clsFDEFNAS.CALLAZA_p_ItemIP)
                {
                    case "CALLAZA_BIPO":
                        CALLAZA_p_Items["CALLAZA_EKODP"].CALLAZA_p_Value = _clsFDEFNAS.CALLAZA_p_Items["CALLAZA_CIPO"].CALLAZA_p_Value;
                        CALLAZA_p_Items["CALLAZA_ENAZP"].CALLAZA_p_Value = _clsFDEFNAS.CALLAZA_p_Items["CALLAZA_CIPO"].CALLAZA_p_ComboDescription;
                        // ETOK gets O on the CIPO path and P on the CIPP path.
                        CALLAZA_p_Items["CALLAZA_ETOK"].CALLAZA_p_Value = "O";
                        break;
                    case "CALLAZA_BIPP":
                        CALLAZA_p_Items["CALLAZA_EKODP"].CALLAZA_p_Value = _clsFDEFNAS.CALLAZA_p_Items["CALLAZA_CIPP"].CALLAZA_p_Value;
                        CALLAZA_p_Items["CALLAZA_ENAZP"].CALLAZA_p_Value = _clsFDEFNAS.CALLAZA_p_Items["CALLAZA_CIPP"].CALLAZA_p_ComboDescription;
                        CALLAZA_p_Items["CALLAZA_ETOK"].CALLAZA_p_Value = "P";
                        break;
                }

                // When both parent combos hold the same value, ETOK becomes A whichever path was
                // taken. For example, CIPO = 5 and CIPP = 5 gives A.
                if (_clsFDEFNAS.CALLAZA_p_Items["CALLAZA_CIPO"].CALLAZA_p_Value == _clsFDEFNAS.CALLAZA_p_Items["CALLAZA_CIPP"].CALLAZA_p_Value)
                    CALLAZA_p_Items["CALLAZA_ETOK"].CALLAZA_p_Value = "A";
            }
            catch (Exception ex)
            {
                throw new Exception(this.CALLAZA_p_FormName + ".CALLAZA_m_LoadAktivacia :: " + ex.Message);
            }
        }

        /// <summary>
        /// CALLAZA_m_AktualizujPostara
        /// </summary>
        private bool CALLAZA_m_AktualizujPostara()
        {
            // Stays false unless the record update reports no error. A failed mandatory check also
            // returns false and cancels the button press.
            bool callaza_bSuccess = false;

            try 
            {
                string  callaza_sErrMsg = "";
				// If a mandatory item is empty, callaza_sErrMsg comes back filled and is shown
				// instead of saving.
				if (CALLAZA_p_FormDataProcess.CALLAZA_m_TestMandatoryItems(out callaza_sErrMsg))
				{
                    // UDT update
                    CALLAZA_p_AdditiveValues.Clear();

                    string heslo = CALLAZA_p_Items["CALLAZA_EPWD"].CALLAZA_p_ValueConverted;

                    CALLAZA_RecordResult callaza_clsRecordResult;
                    // The password is encrypted only when the flag is Y and the password is not
                    // empty. Otherwise it is written as typed, even when empty.
                    if (CALLAZA_p_Items["CALLAZA_HSIFR"].CALLAZA_p_ValueConverted == "Y" && heslo != "")
                    {
                        // The limit is the length of the user data source S_CALLAZA_PWD. It is
                        // checked against the encrypted text, which can be longer than the typed
                        // password.
                        int pwd_length = this.CALLAZA_p_SboForm.DataSources.UserDataSources.Item("S_CALLAZA_PWD").Length;

                        heslo = CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_EncryptDataG("G", heslo);
                        // Example: with a limit of 100, a 120-character ciphertext is not added.
                        // The message shows 100 in place of %par1%, and the update below still
                        // runs without a password additive value.
                        if (heslo.Length <= pwd_length)
                        {
                            CALLAZA_p_AdditiveValues.CALLAZA_m_Add("CALLAZA_PWD", callaza_i_sUserTableName, "U_CALLAZA_PWD", heslo);
                        }
                        else
                        {
                            // The password item's change flag is cleared when the encrypted text
                            // does not fit.
                            CALLAZA_p_Items["CALLAZA_EPWD"].CALLAZA_p_ValueChanged = false;

                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, CALLAZA_p_FormName, "CALLAZA_m_AktualizujPostara_01");
                            CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_i_sErrMsg.Replace("%par1%", pwd_length.ToString()), 1, "", "", "");
                         }
                    }
                    else
                        CALLAZA_p_AdditiveValues.CALLAZA_m_Add("CALLAZA_PWD", callaza_i_sUserTableName, "U_CALLAZA_PWD", heslo);
              
                    // Updates the row by primary key with the changed items plus the additive
                    // values collected above.
                    callaza_clsRecordResult = CALLAZA_p_FormDataProcess.CALLAZA_m_RecordUpdate(callaza_i_sUserTableName, this.CALLAZA_p_PrimaryKeyItem.CALLAZA_p_ValueConverted, this.CALLAZA_p_ItemsChanged, CALLAZA_p_AdditiveValues);
                    callaza_bSuccess = !callaza_clsRecordResult.CALLAZA_p_IsError;

                    if (!callaza_bSuccess)
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_clsRecordResult.CALLAZA_p_ErrorDescription, 1, "", "", "");
                    }

                    // The data supply and items are reloaded whether the update succeeded or not.
                    CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshDataSupply();
                    CALLAZA_p_FormDataSupply.CALLAZA_m_RefreshItemsValues();
                    // The reloaded password is decrypted for display as on load, so the next save
                    // does not encrypt the stored ciphertext again.
                    heslo = CALLAZA_p_Items["CALLAZA_EPWD"].CALLAZA_p_ValueConverted;
                    if (CALLAZA_p_Items["CALLAZA_HSIFR"].CALLAZA_p_ValueConverted == "Y" && heslo != "") CALLAZA_p_Items["CALLAZA_EPWD"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("G", heslo);
                }
				else // Mandatory Items are empty , show message to user
				{
                    CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_sErrMsg, 1, "", "", "");
				}
            }
            catch (Exception ex)
            {
                throw new Exception(CALLAZA_p_FormName + ".CALLAZA_m_AktualizujPostara :: " + ex.Message);
            }

            return callaza_bSuccess;
        }

        #endregion

    }
}

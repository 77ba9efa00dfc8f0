/*
 * Extends the base business class with add-on specific licence and maintenance logic. The
 * constructor loads four SQL texts from this form's XML source. Each licence check first creates
 * its stored procedure from one of those texts if the procedure is missing. It then builds a
 * semicolon-joined parameter string, runs the procedure, and turns an error row or a non-empty
 * result table into a localized message box and a false result. Standard button texts are cached
 * by CALLAZA_m_ReadStandardMessages and are empty until it runs. callaza_i_sErrMsg is scratch
 * state that several methods overwrite.
 */
using System;
using System.Data;
using System.Collections;
using System.Net.Mail;
using SAPbouiCOM;
using CALLAZA.Base;
using CALLAZA.Base.LIC;
using CALLAZA.Base.Bussiness;
using CALLAZA.Base.Events;
using CALLAZA.Base.StoredProcs;

namespace CALLAZA.AB1A
{
	/// <summary>
	/// Uses the same class name as its base, so references must be qualified by namespace to tell
	/// the two apart.
	/// </summary>
	public class CALLAZA_Bussiness : CALLAZA.Base.Bussiness.CALLAZA_Bussiness
	{
		/// <summary>
		/// Kept separately from the base's add-on reference so members of the derived add-on type
		/// are reachable without casting.
		/// </summary>
		private CALLAZA_AddOn callaza_i_clsAddOn;
		/// <summary>
		/// Serves as the XML source file name for the SQL texts and as the form key for localized
		/// messages, so renaming it changes both lookups.
		/// </summary>
		private string callaza_i_sFormName = "CALLAZA_Bussiness";
		/// <summary>
		/// Shared error buffer overwritten by the procedure creation, the licence checks, the mail
		/// sending and the licence update, so its content only reflects the latest call.
		/// </summary>
		private string callaza_i_sErrMsg = string.Empty;
		/// <summary>
		/// These message fields stay empty until CALLAZA_m_ReadStandardMessages fills them.
		/// </summary>
		private string callaza_i_sMessageBOF = "";
		private string callaza_i_sMessageEOF = "";
		private string callaza_i_sMessageYes = "";
		private string callaza_i_sMessageNo = "";
		private string callaza_i_sMessageOK = "";
		private string callaza_i_sMessageCancel = "";
		private string callaza_i_sMessageContinue = "";
		/// <summary>
		/// The SQL texts are read once in the constructor by entry index: 1 for the segment check,
		/// 3 for the ownership check, 2 for the country check and 4 for the licence update.
		/// </summary>
		private string callaza_i_sSelectSARI_SP = "";
		private string callaza_i_sSelectSARI_NS_SP = "";
		private string callaza_i_sSelectCLC_SP = "";
		private string callaza_i_sUpdateXXNAS = "";

		public CALLAZA_Bussiness(CALLAZA_AddOn callaza_a_clsAddOn) : base(callaza_a_clsAddOn)
		{
			callaza_i_clsAddOn = callaza_a_clsAddOn;

			// The path is directory plus form name plus extension, so all four texts come from one
			// file and differ only by the index argument.
			callaza_i_sSelectSARI_SP = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 1);
			callaza_i_sSelectSARI_NS_SP = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 3);
			callaza_i_sSelectCLC_SP = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 2);
			callaza_i_sUpdateXXNAS = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 4);
		}

		#region Properties

		/// <summary>
		/// The new modifier hides the base property and returns the derived add-on type; callers
		/// holding a base reference still reach the base property.
		/// </summary>
		public new CALLAZA_AddOn CALLAZA_p_AddOn
		{
			get { return callaza_i_clsAddOn; }
		}

		public string CALLAZA_p_MessageBOF
		{
			get { return callaza_i_sMessageBOF; }
		}

		public string CALLAZA_p_MessageEOF
		{
			get { return callaza_i_sMessageEOF; }
		}

		public string CALLAZA_p_MessageYes
		{
			get { return callaza_i_sMessageYes; }
		}

		public string CALLAZA_p_MessageNo
		{
			get { return callaza_i_sMessageNo; }
		}

		public string CALLAZA_p_MessageOK
		{
			get { return callaza_i_sMessageOK; }
		}

		public string CALLAZA_p_MessageCancel
		{
			// CALLAZA_m_CheckCLC uses this text as the third button caption, so it must be loaded
			// before that check runs.
			get { return callaza_i_sMessageCancel; }
		}

		public string CALLAZA_p_MessageContinue
		{
			get { return callaza_i_sMessageContinue; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Asks the base first and only falls back to the company service's AdminInfo when the base
		/// does not handle the code. Returns true for the three codes handled here and false with
		/// an empty value for any other code.
		/// </summary>
		public override bool CALLAZA_m_GetAdminInfo(string callaza_a_sCode, ref string callaza_a_sValue)
		{
			bool callaza_l_bReturn = true;

            if (!base.CALLAZA_m_GetAdminInfo(callaza_a_sCode, ref callaza_a_sValue))
            {
                try
                {
					SAPbobsCOM.AdminInfo callaza_l_oResult = CALLAZA_p_SboCompany.GetCompanyService().GetAdminInfo();
					switch (callaza_a_sCode)
                    {
						case "Address":
							callaza_a_sValue = callaza_l_oResult.Address;
							break;
						case "AccountSegmentsSeparator":
							callaza_a_sValue = callaza_l_oResult.AccountSegmentsSeparator;
							break;
						// The yes/no enum becomes Boolean.TrueString or Boolean.FalseString
						// ("True"/"False"), so callers can parse the result with bool.Parse.
						case "DisplayCurrencyontheRight":
							if (callaza_l_oResult.DisplayCurrencyontheRight == SAPbobsCOM.BoYesNoEnum.tYES)
							{
								callaza_a_sValue = Boolean.TrueString;
							}
							else
							{
								callaza_a_sValue = Boolean.FalseString;
							}
							break;
						// An unknown code yields an empty value and false instead of an exception.
						default:
							callaza_a_sValue = "";
							callaza_l_bReturn = false;
							break;
                    }
                }
                catch (Exception callaza_err)
                {
					// The value is cleared before the rethrow, so a caller that catches the
					// exception sees an empty ref value.
					callaza_a_sValue = "";
					callaza_l_bReturn = false;
                    throw callaza_err;
                }
            }

			return callaza_l_bReturn;
		}

		/// <summary>
		/// Each text is fetched under this form's name by the keys ending _01 to _07, in the order
		/// BOF, EOF, Yes, No, OK, Cancel and Continue.
		/// </summary>
		public override void CALLAZA_m_ReadStandardMessages()
		{
			callaza_i_sMessageBOF = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_01");
			callaza_i_sMessageEOF = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_02");
			callaza_i_sMessageYes = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_03");
			callaza_i_sMessageNo = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_04");
			callaza_i_sMessageOK = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_05");
			callaza_i_sMessageCancel = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_06");
			callaza_i_sMessageContinue = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_07");
		}

		/// <summary>
		/// Returns -1 unless the procedure succeeds and returns at least one row. In that case the
		/// row's CALLAZA_LogErrCode column is parsed and returned. Failures are reported through
		/// the out message rather than as exceptions.
		/// </summary>
		public int CALLAZA_m_CreateDbUser(string callaza_a_sUser, string callaza_a_sPassword, out string callaza_a_sErrorMessage)
		{
			int callaza_l_iResult = -1;
			callaza_a_sErrorMessage = "";

			try
			{
				ArrayList callaza_l_oParameterValues = new ArrayList();
				callaza_l_oParameterValues.Add(callaza_a_sUser);
				callaza_l_oParameterValues.Add(callaza_a_sPassword);
				// The procedure takes a third parameter, which is always passed as an empty
				// string.
				callaza_l_oParameterValues.Add("");

				// Procedure names follow the pattern "sp_" plus namespace prefix plus global table
				// prefix plus a suffix. The other checks use the same pattern, so the prefixes
				// must match whatever created the procedure.
				CALLAZA_ResultSP callaza_SP_Result = CALLAZA_m_RunStoredProcedure("sp_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + CALLAZA_p_AddOn.CALLAZA_p_GlobalTablePrefix + "_VerifyDbUser", callaza_l_oParameterValues, false);

				if (callaza_SP_Result.CALLAZA_p_IsError)
				{
					if (callaza_SP_Result.CALLAZA_p_ResultTable != null && callaza_SP_Result.CALLAZA_p_ResultTable.Rows.Count > 0)
					{
						// The error row's CALLAZA_LogErrMsg is a message key, which is looked up
						// under "CALLAZA_SP"; %par1% in the resulting text becomes a line break.
						callaza_a_sErrorMessage = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, "CALLAZA_SP", callaza_SP_Result.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrMsg"].ToString());
						callaza_a_sErrorMessage = callaza_a_sErrorMessage.Replace("%par1%", "\r\n");
					}
					else
					{
						callaza_a_sErrorMessage = callaza_SP_Result.CALLAZA_p_ErrorDescription;
					}
				}
				else
				{
					if (callaza_SP_Result.CALLAZA_p_ResultTable != null && callaza_SP_Result.CALLAZA_p_ResultTable.Rows.Count > 0)
					{
						callaza_l_iResult = base.CALLAZA_m_ParseInt(callaza_SP_Result.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrCode"].ToString());
					}
				}
			}
			catch (Exception callaza_err)
			{
				// An exception leaves the result at -1 and passes its message out.
				callaza_a_sErrorMessage = callaza_err.Message;
			}

			return callaza_l_iResult;
		}

		/// <summary>
		/// Returns true only when the procedure succeeds and returns an empty table. A procedure
		/// error shows a message and returns false, and so does any returned row, which is listed
		/// as "AName (PName)". A null table without an error returns false silently.
		/// </summary>
		public bool CALLAZA_m_CheckSARI(Hashtable callaza_a_htSegmentsInfo)
		{
			bool callaza_l_bReturn = false;
			string callaza_l_sErrMsg = "";

			try
			{
				// The procedure is created from SQL text 1 only if it does not exist yet. If
				// creation fails, the error is shown and false is returned without running
				// anything.
				if (!CALLAZA_m_CreateDBObject("P", "sp_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + CALLAZA_p_AddOn.CALLAZA_p_GlobalTablePrefix + "_CheckSARI", callaza_i_sSelectSARI_SP, "", out callaza_i_sErrMsg))
				{
					CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_i_sErrMsg, 1, "OK", "", "");
					return callaza_l_bReturn;
				}

				string[] callaza_Parts;
				string callaza_l_sParameters = "";
				string callaza_l_sParametersForMessage = "";
				// Keys must be the strings "1" to Count, and each value must hold at least one
				// ';'. For example, {"1":"A01;Sales","2":"B02;Stock"} builds "A01;B02" and "Sales"
				// padded to 20 characters, then ";", then "Stock" padded to 20.
				for (int i = 1; i <= callaza_a_htSegmentsInfo.Count; i++)
				{
					callaza_Parts = callaza_a_htSegmentsInfo[i.ToString()].ToString().Split(';');
					callaza_l_sParameters += callaza_Parts[0] + ";";
					callaza_l_sParametersForMessage += callaza_Parts[1].PadRight(20) + ";";
				}
				// Drops the trailing ';'. With an empty hashtable the string is empty and
				// Substring(0, -1) throws.
				callaza_l_sParameters = callaza_l_sParameters.Substring(0, callaza_l_sParameters.Length - 1);
				callaza_l_sParametersForMessage = callaza_l_sParametersForMessage.Substring(0, callaza_l_sParametersForMessage.Length - 1);

				ArrayList callaza_l_oParameterValues = new ArrayList();
				// The procedure receives the padded-names string, so each position is a fixed
				// 20-character name.
				callaza_l_oParameterValues.Add(callaza_l_sParametersForMessage);
				CALLAZA_ResultSP callaza_SP_Result = CALLAZA_m_RunStoredProcedure("sp_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + CALLAZA_p_AddOn.CALLAZA_p_GlobalTablePrefix + "_CheckSARI", callaza_l_oParameterValues, false);

				if (callaza_SP_Result.CALLAZA_p_IsError)
				{
					if (callaza_SP_Result.CALLAZA_p_ResultTable != null && callaza_SP_Result.CALLAZA_p_ResultTable.Rows.Count > 0)
					{
						callaza_l_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, "CALLAZA_SP", callaza_SP_Result.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrMsg"].ToString());
						int callaza_l_iError = base.CALLAZA_m_ParseInt(callaza_SP_Result.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrCode"].ToString());
						string[] callaza_l_stSegments = callaza_l_sParametersForMessage.Split(';');
						// The returned error code is the 1-based position of the offending
						// segment, so the code minus one indexes the name list. For example, code
						// 2 picks "Stock" in the example above. Trim removes the padding.
						callaza_l_sErrMsg = callaza_l_sErrMsg.Replace("%par1%", callaza_l_stSegments[callaza_l_iError - 1].Trim());
					}
					else
					{
						callaza_l_sErrMsg = callaza_SP_Result.CALLAZA_p_ErrorDescription;
					}
					CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_l_sErrMsg, 1, "OK", "", "");
				}
				else
				{
					if (callaza_SP_Result.CALLAZA_p_ResultTable != null)
					{
						if (callaza_SP_Result.CALLAZA_p_ResultTable.Rows.Count > 0)
						{
							callaza_l_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_CheckSARI_01");
							// Lines in this message are separated by "\n\r", and each returned row
							// adds one line.
							callaza_l_sErrMsg = callaza_l_sErrMsg.Replace("%par1%", CALLAZA_p_AddOn.CALLAZA_p_AddOnName) + "\n\r";

							foreach (DataRow callaza_l_oItem in callaza_SP_Result.CALLAZA_p_ResultTable.Rows)
							{
								callaza_l_sErrMsg = callaza_l_sErrMsg + callaza_l_oItem["AName"].ToString() + " (" + callaza_l_oItem["PName"].ToString() +")\n\r";
							}

							// The closing text is read into the shared error field before it is
							// appended.
							callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_CheckSARI_02");
							callaza_l_sErrMsg += callaza_i_sErrMsg.Replace("%par1%", CALLAZA_p_AddOn.CALLAZA_p_AddOnName);
							CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_l_sErrMsg, 1, "OK", "", "");
						}
						else
						{
							callaza_l_bReturn = true;
						}
					}
				}
			}
			catch (Exception callaza_err)
			{
				throw callaza_err;
			}

			return callaza_l_bReturn;
		}

		/// <summary>
		/// Checks that the add-on is registered to the given owner. It sends the add-on name and
		/// the owner, each padded to 20 characters and joined by ';'. For example, "ABC" and "XY"
		/// become "ABC" plus 17 spaces, ";", then "XY" plus 18 spaces. It returns true only on an
		/// empty result.
		/// </summary>
		public bool CALLAZA_m_CheckSARI_NS(string a_sAddOnOwner)
		{
			bool callaza_l_bReturn = false;
			string callaza_l_sErrMsg = "";

			try
			{
				// The procedure is created from SQL text 3 when it is missing.
				if (!CALLAZA_m_CreateDBObject("P", "sp_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + CALLAZA_p_AddOn.CALLAZA_p_GlobalTablePrefix + "_CheckSARI_NS", callaza_i_sSelectSARI_NS_SP, "", out callaza_i_sErrMsg))
				{
					CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_i_sErrMsg, 1, "OK", "", "");
					return callaza_l_bReturn;
				}

				string callaza_l_sParameters = "";
				callaza_l_sParameters = callaza_l_sParameters + callaza_i_clsAddOn.CALLAZA_p_AddOnName.PadRight(20) + ";";
				callaza_l_sParameters += a_sAddOnOwner.PadRight(20);

				ArrayList callaza_l_oParameterValues = new ArrayList();
				callaza_l_oParameterValues.Add(callaza_l_sParameters);
				CALLAZA_ResultSP callaza_SP_Result = CALLAZA_m_RunStoredProcedure("sp_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + CALLAZA_p_AddOn.CALLAZA_p_GlobalTablePrefix + "_CheckSARI_NS", callaza_l_oParameterValues, false);

				if (callaza_SP_Result.CALLAZA_p_IsError)
				{
					if (callaza_SP_Result.CALLAZA_p_ResultTable != null && callaza_SP_Result.CALLAZA_p_ResultTable.Rows.Count > 0)
					{
						callaza_l_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, "CALLAZA_SP", callaza_SP_Result.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrMsg"].ToString());
					}
					else
					{
						callaza_l_sErrMsg = callaza_SP_Result.CALLAZA_p_ErrorDescription;
					}
					CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_l_sErrMsg, 1, "OK", "", "");

				}
				else
				{
					if (callaza_SP_Result.CALLAZA_p_ResultTable != null)
					{
						if (callaza_SP_Result.CALLAZA_p_ResultTable.Rows.Count > 0)
						{
							callaza_l_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_CheckSARI_NS_01");
							callaza_l_sErrMsg = callaza_l_sErrMsg.Replace("%par1%", CALLAZA_p_AddOn.CALLAZA_p_AddOnName);
							// Only the first row's PName fills %par2%, even if more rows are
							// returned.
							callaza_l_sErrMsg = callaza_l_sErrMsg.Replace("%par2%", callaza_SP_Result.CALLAZA_p_ResultTable.Rows[0]["PName"].ToString()) + "\n\r";

							callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_CheckSARI_NS_02");
							callaza_l_sErrMsg += callaza_i_sErrMsg.Replace("%par1%", CALLAZA_p_AddOn.CALLAZA_p_AddOnName);
							CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_l_sErrMsg, 1, "OK", "", "");
						}
						else
						{
							callaza_l_bReturn = true;
						}
					}
				}
			}
			catch (Exception callaza_err)
			{
				throw callaza_err;
			}

			return callaza_l_bReturn;
		}

		/// <summary>
		/// Resolves the home country that the licence requires. Both ref strings are reset at the
		/// start and written only when the method returns true. The result is true when the
		/// procedure supplies a country or the user picks SK or CZ, and false on an error, a null
		/// table or a cancel.
		/// </summary>
		public bool CALLAZA_m_CheckCLC(Hashtable callaza_a_htSegmentsInfo, ref string callaza_a_sCLCEx, ref string callaza_a_sCLCReq)
		{
			bool callaza_l_bReturn = false;
			callaza_a_sCLCEx = "";
			callaza_a_sCLCReq = "";

			try
			{
				if (!CALLAZA_m_CreateDBObject("P", "sp_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + CALLAZA_p_AddOn.CALLAZA_p_GlobalTablePrefix + "_CheckCLC", callaza_i_sSelectCLC_SP, "", out callaza_i_sErrMsg))
				{
					CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_i_sErrMsg, 1, "OK", "", "");
					return callaza_l_bReturn;
				}

				bool callaza_l_bCorrectAnswer = false;
				string callaza_l_sErrMsg = "";
				string callaza_l_sCLCEx = "";
				string callaza_l_sHomeCountry = "";
				string[] callaza_Parts;
				// Position 0 of both strings holds the add-on itself, so segments occupy positions
				// 1 to n in both.
				string callaza_l_sParameters = callaza_i_clsAddOn.CALLAZA_p_AddOnCode + ";";
				string callaza_l_sParametersForMessage = callaza_i_clsAddOn.CALLAZA_p_AddOnName.PadRight(20) + ";";
				for (int i = 1; i <= callaza_a_htSegmentsInfo.Count; i++)
				{
					callaza_Parts = callaza_a_htSegmentsInfo[i.ToString()].ToString().Split(';');
					callaza_l_sParameters += callaza_Parts[0] + ";";
					callaza_l_sParametersForMessage += callaza_Parts[1].PadRight(20) + ";";
				}
				callaza_l_sParameters = callaza_l_sParameters.Substring(0, callaza_l_sParameters.Length - 1);
				callaza_l_sParametersForMessage = callaza_l_sParametersForMessage.Substring(0, callaza_l_sParametersForMessage.Length - 1);

				ArrayList callaza_l_oParameterValues = new ArrayList();
				callaza_l_oParameterValues.Add(callaza_l_sParameters);
				CALLAZA_ResultSP callaza_SP_Result = CALLAZA_m_RunStoredProcedure("sp_" + CALLAZA_p_AddOn.CALLAZA_p_PrefixNamespace + CALLAZA_p_AddOn.CALLAZA_p_GlobalTablePrefix + "_CheckCLC", callaza_l_oParameterValues, false);

				if (callaza_SP_Result.CALLAZA_p_IsError)
				{
					if (callaza_SP_Result.CALLAZA_p_ResultTable != null && callaza_SP_Result.CALLAZA_p_ResultTable.Rows.Count > 0)
					{
						callaza_l_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, "CALLAZA_SP", callaza_SP_Result.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrMsg"].ToString());
						int callaza_l_iError = base.CALLAZA_m_ParseInt(callaza_SP_Result.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrCode"].ToString());
						// Because position 0 holds the add-on name, codes 1 to 6 index the name
						// list directly without subtracting one; code 1 picks the first segment.
						// Codes outside that range leave %par1% unreplaced.
						if (callaza_l_iError >= 1 && callaza_l_iError <= 6)
						{
							string[] callaza_l_stSegments = callaza_l_sParametersForMessage.Split(';');
							callaza_l_sErrMsg = callaza_l_sErrMsg.Replace("%par1%", callaza_l_stSegments[callaza_l_iError].Trim());
						}
					}
					else
					{
						callaza_l_sErrMsg = callaza_SP_Result.CALLAZA_p_ErrorDescription;
					}
					CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_l_sErrMsg, 1, "OK", "", "");

				}
				else
				{
					if (callaza_SP_Result.CALLAZA_p_ResultTable != null)
					{
						if (callaza_SP_Result.CALLAZA_p_ResultTable.Rows.Count > 0)
						{
							// A successful result whose first row has code 10 carries a list to
							// show, and the user must then choose the country.
							if (base.CALLAZA_m_ParseInt(callaza_SP_Result.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrCode"].ToString()) == 10)
							{
								callaza_l_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_CheckCLC_01");
								callaza_l_sErrMsg = callaza_l_sErrMsg.Replace("%par1%", CALLAZA_p_AddOn.CALLAZA_p_AddOnName) + "\n\r";
	
								string[] callaza_l_stSegments;
								string[] callaza_l_stItem;
								// CALLAZA_LogErrMsg holds '|'-separated groups, and each group is
								// a three-character prefix followed by ';'-separated items. Every
								// item is written on its own line after its prefix. For example,
								// "ABCx;y|DEFz" gives the lines "ABCx", "ABCy" and "DEFz". A group
								// shorter than three characters throws.
								callaza_l_stSegments = callaza_SP_Result.CALLAZA_p_ResultTable.Rows[0]["CALLAZA_LogErrMsg"].ToString().Split('|');
								for(int i = 0; i < callaza_l_stSegments.Length; i++)
								{
									string callaza_l_sSegment = callaza_l_stSegments[i].Substring(0, 3);
									callaza_l_stItem = callaza_l_stSegments[i].Substring(3).Split(';');
									for (int j = 0; j < callaza_l_stItem.Length; j++)
									{
										callaza_l_sErrMsg += callaza_l_sSegment + callaza_l_stItem[j] + "\r\n";
									}
								}

								callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_CheckCLC_02");
								callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", CALLAZA_p_AddOn.CALLAZA_p_AddOnName);
								callaza_l_sErrMsg += callaza_i_sErrMsg;

								// Button 1 is SK, button 2 is CZ and button 3 shows the cancel
								// text. The default button is 2 when the current home country is
								// "CZ" and 1 otherwise. Any answer other than 1 or 2 leaves the
								// answer unaccepted, and the method returns false.
								int callaza_l_iAnswer = CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_l_sErrMsg, (CALLAZA_p_AddOn.CALLAZA_p_HomeCountry == "CZ" ? 2 : 1), "SK", "CZ", CALLAZA_p_MessageCancel);
								switch (callaza_l_iAnswer)
								{
									case 1:
										callaza_l_sHomeCountry = "SK";
										callaza_l_bCorrectAnswer = true;
										break;
									case 2:
										callaza_l_sHomeCountry = "CZ";
										callaza_l_bCorrectAnswer = true;
										break;
								}
							}
							else
							{
								callaza_l_bCorrectAnswer = true;

								// The CLCOK column is optional. Its value is used both as the
								// returned exception value and as the home country, and a missing
								// column counts as an empty country.
								if (callaza_SP_Result.CALLAZA_p_ResultTable.Columns.Contains("CLCOK"))
								{
									callaza_l_sCLCEx = callaza_SP_Result.CALLAZA_p_ResultTable.Rows[0]["CLCOK"].ToString();
								}
								else
								{
									callaza_l_sCLCEx = "";
								}
								callaza_l_sHomeCountry = callaza_l_sCLCEx;
							}
						}
						else
						{
							// An empty table counts as answered with no country, which leads to
							// the prompt further down.
							callaza_l_bCorrectAnswer = true;
							callaza_l_sCLCEx = "";
							callaza_l_sHomeCountry = callaza_l_sCLCEx;
						}
					}

					// This stays false only when the table was null or the user cancelled the
					// first prompt.
					if (callaza_l_bCorrectAnswer)
					{
						// An empty country at this point means neither the procedure nor the list
						// prompt supplied one, so the user is asked directly.
						if (callaza_l_sHomeCountry != "")
						{
							callaza_l_bReturn = true;
						}
						else
						{

							callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, callaza_i_sFormName, "CALLAZA_m_CheckCLC_02");
							callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", CALLAZA_p_AddOn.CALLAZA_p_AddOnName);
							// Uses the same button order and default as the earlier prompt;
							// cancelling leaves the return value false.
							int callaza_l_iAnswer = CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_i_sErrMsg, (CALLAZA_p_AddOn.CALLAZA_p_HomeCountry == "CZ" ? 2 : 1), "SK", "CZ", CALLAZA_p_MessageCancel);
							switch (callaza_l_iAnswer)
							{
								case 1:
									callaza_l_sHomeCountry = "SK";
									callaza_l_bReturn = true;
									break;
								case 2:
									callaza_l_sHomeCountry = "CZ";
									callaza_l_bReturn = true;
									break;
							}
						}

						// When the country came from a user prompt, the exception value written
						// out is empty and only the requested country is set.
						if (callaza_l_bReturn)
						{
							callaza_a_sCLCEx = callaza_l_sCLCEx;
							callaza_a_sCLCReq = callaza_l_sHomeCountry;
						}
					}
				}
			}
			catch (Exception callaza_err)
			{
				throw callaza_err;
			}

			return callaza_l_bReturn;
		}

		/// <summary>
		/// Walks a ';'-separated path of menu UIDs down from menu "43520". At each level the UID is
		/// tried as given, then with the prefix. For example, path "A;B" with prefix "P" finds "A"
		/// or "PA", then "B" or "PB" under it. The final item is removed only if every level was
		/// found; otherwise nothing changes.
		/// </summary>
		public void CALLAZA_m_DeleteMenuItem(string callaza_a_sPrefix, string callaza_a_sMenuUIDs)
		{
			try
			{
				bool callaza_l_bMenuFound = true;
				MenuItem callaza_l_oMenuItem = callaza_i_clsAddOn.CALLAZA_p_SboApplication.Menus.Item("43520");
				Menus callaza_l_oMenus = null;
				string[] callaza_l_sParts = callaza_a_sMenuUIDs.Split(';');

				if (callaza_l_sParts.Length > 0)
				{
					for (int i = 0; i < callaza_l_sParts.Length; i++)
					{
						if (callaza_l_bMenuFound)
						{
							callaza_l_bMenuFound = false;
							string callaza_l_sMenuUID = callaza_l_sParts[i];
							// The plain UID is preferred, and the prefixed form is only tried when
							// the plain one is absent at this level.
							if (!callaza_l_oMenuItem.SubMenus.Exists(callaza_l_sMenuUID))
							{
								callaza_l_sMenuUID = callaza_a_sPrefix + callaza_l_sParts[i];
							}
							if (callaza_l_oMenuItem.SubMenus.Exists(callaza_l_sMenuUID))
							{
								// Remembers the collection that holds the current item, so the
								// final Remove acts on the parent of the last item found.
								callaza_l_oMenus = callaza_l_oMenuItem.SubMenus;
								foreach (MenuItem callaza_l_oMenu in callaza_l_oMenus)
								{
									if (callaza_l_oMenu.UID == callaza_l_sMenuUID)
									{
										callaza_l_oMenuItem = callaza_l_oMenu;
										callaza_l_bMenuFound = true;
										break;
									}
								}
							}
						}
					}
				}
				else
				{
					callaza_l_bMenuFound = false;
				}

				if (callaza_l_bMenuFound)
				{
					// Removes the last item found, together with anything beneath it in the menu
					// tree.
					callaza_l_oMenus.Remove(callaza_l_oMenuItem);
				}
			}
			catch (Exception callaza_err)
			{
				throw callaza_err;
			}
		}

		/// <summary>
		/// Ensures a database object of the given type and name exists by running its SQL text when
		/// the base verification does not find it. Returns true when the object already exists or
		/// the statements ran without throwing. Otherwise it returns false with the exception
		/// message.
		/// </summary>
		private bool CALLAZA_m_CreateDBObject(string callaza_a_sType, string callaza_a_sName, string callaza_a_sContent, string callaza_a_sTableName, out string callaza_a_sErrMsg)
		{
			bool callaza_l_bReturn = false;
			callaza_a_sErrMsg = "";

			try
			{
				string callaza_l_sName = callaza_a_sName.Trim();
				string callaza_l_sContent = callaza_a_sContent.Trim();
				string callaza_l_sSQL = "";

				if (base.CALLAZA_m_VerifyDBObject(callaza_a_sType, callaza_l_sName))
				{
					callaza_l_bReturn = true;
				}
				else
				{
					// ANSI_NULLS is set before and again after creating the object.
					string callaza_l_sANSINullsON = "EXEC ('SET ANSI_NULLS ON')";
					callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sANSINullsON);

					// Single quotes are doubled so the text survives as a string literal inside
					// EXEC('...'). For example, WHERE x = 'A' becomes EXEC ('... WHERE x =
					// ''A''').
					callaza_l_sContent = callaza_l_sContent.Replace("'", "''");
					callaza_l_sContent = "('" + callaza_l_sContent + "')";

					callaza_l_sSQL = "EXEC " + callaza_l_sContent;

					callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sSQL);
					callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sANSINullsON);

					callaza_l_bReturn = true;
				}
			}
			catch (Exception callaza_err)
			{
				callaza_a_sErrMsg = callaza_err.Message;
			}

			return callaza_l_bReturn;
		}

		/// <summary>
		/// Appends key=value lines to the body. The add-on block is meant to come first, and each
		/// segment block after it starts with a blank line. Any exception is swallowed, and the
		/// body keeps whatever was appended before it.
		/// </summary>
		public void m_PrepareUpgradeMail(bool a_bAddon, ref CALLAZA.Base.AddOn.CALLAZA_AddOn a_clsAddSegm, ref string a_sBody) 
		{
			try
			{
				string callaza_l_sInfo = "";

				if (a_bAddon)
				{
					//addon
					callaza_l_sInfo = callaza_l_sInfo + "addon=" + a_clsAddSegm.CALLAZA_p_AddOnName + "\r\n";
					//version
					callaza_l_sInfo = callaza_l_sInfo + "version=" + a_clsAddSegm.CALLAZA_p_AddOnVersion + "\r\n";
					//companyid
					callaza_l_sInfo = callaza_l_sInfo + "companyid=" + a_clsAddSegm.CALLAZA_p_CompanyICO + "\r\n";
					//companyname
					callaza_l_sInfo = callaza_l_sInfo + "companyname=" + CALLAZA_p_SboCompany.CompanyName + "\r\n";
					//sapversion
					callaza_l_sInfo = callaza_l_sInfo + "sapversion=" + CALLAZA_p_SboCompany.Version + "\r\n";
					//sapplatform
					callaza_l_sInfo = callaza_l_sInfo + "sapplatform=" + "SQL" + "\r\n";
					//specific
					callaza_l_sInfo = callaza_l_sInfo + "specific=" + "\r\n";
					//date
					callaza_l_sInfo = callaza_l_sInfo + "date=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n";
				}
				else
				{
					// The leading empty line separates this segment block from the previous block.
					callaza_l_sInfo = callaza_l_sInfo + "\r\n";
					callaza_l_sInfo = callaza_l_sInfo + "segment=" + a_clsAddSegm.CALLAZA_p_AddOnName + "\r\n";
					callaza_l_sInfo = callaza_l_sInfo + "sversion=" + a_clsAddSegm.CALLAZA_p_AddOnVersion + "\r\n";
					callaza_l_sInfo = callaza_l_sInfo + "sspecific=" + "\r\n";
				}

				a_sBody += callaza_l_sInfo;
			}
			catch
			{
				;
			}
		}

		/// <summary>
		/// Removes one trailing CRLF left by the last block, then sends the body through the SMTP
		/// helper. Send errors land in the shared error field, and exceptions are swallowed, so
		/// callers never learn whether the mail went out.
		/// </summary>
		public void m_SendUpgradeMail(string a_sBody)
		{
			try
			{
				if (a_sBody.EndsWith("\r\n"))
				{
					a_sBody = a_sBody.Substring(0, a_sBody.Length - 2);
				}
				
				CALLAZA_EmailViaSMTP callaza_l_clsMail = new CALLAZA_EmailViaSMTP();
				callaza_l_clsMail.CALLAZA_p_From = "upgrader@vendor.example";
				callaza_l_clsMail.CALLAZA_p_To = "support@vendor.example";
				// The subject is the add-on name, then "_upgrade_", then the company name.
				callaza_l_clsMail.CALLAZA_p_Subject = CALLAZA_p_AddOn.CALLAZA_p_AddOnName + "_upgrade_" + CALLAZA_p_AddOn.CALLAZA_p_CompanyName;
				callaza_l_clsMail.CALLAZA_p_Body = a_sBody;
				callaza_l_clsMail.CALLAZA_p_Host = "mail.vendor.example";
				callaza_l_clsMail.CALLAZA_p_Port = 25;
				callaza_l_clsMail.CALLAZA_p_EnableSsl = true;
				callaza_l_clsMail.CALLAZA_p_UseDefaultCredentials = false;
				callaza_l_clsMail.CALLAZA_p_User = "mailuser";
				callaza_l_clsMail.CALLAZA_p_Password = CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("G", "<ENCRYPTED_MAIL_PASSWORD>");
				callaza_l_clsMail.CALLAZA_p_Domain = "";
				
				callaza_l_clsMail.CALLAZA_m_SendEmail(out callaza_i_sErrMsg);
			}
			catch
			{
				;
			}
		}
		
		/// <summary>
		/// Fills SQL text 4 by replacing the placeholders callaza_parameterCI, callaza_parameterCS
		/// and callaza_parameterHW with the installation, system and hardware key numbers. It then
		/// executes the command. Failures and exceptions are shown as a message box prefixed with
		/// the form name and method name, and nothing is thrown to the caller.
		/// </summary>
		public void m_UpdateXXNASSBOlicence()
		{
			try
			{
				string callaza_l_sSQLCommand = callaza_i_sUpdateXXNAS.Replace("callaza_parameterCI", CALLAZA_p_AddOn.CALLAZA_p_SBOInstallationNumber);
				callaza_l_sSQLCommand = callaza_l_sSQLCommand.Replace("callaza_parameterCS", CALLAZA_p_AddOn.CALLAZA_p_SBOSystemNumber);
				callaza_l_sSQLCommand = callaza_l_sSQLCommand.Replace("callaza_parameterHW", CALLAZA_p_AddOn.CALLAZA_p_SBOHardwareKeyNumber);
				if (!base.CALLAZA_m_ExecSQLCommand(callaza_l_sSQLCommand, ref callaza_i_sErrMsg))
				{
					CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_i_sFormName + "m_UpdateXXNASSBOlicence:: " + callaza_i_sErrMsg, 1, "", "", "");
				}
			}
			catch (Exception callaza_err)
			{
				CALLAZA_p_AddOn.CALLAZA_p_SboApplication.MessageBox(callaza_i_sFormName + "m_UpdateXXNASSBOlicence:: " + callaza_err.Message, 1, "", "", "");
			}
		}
		
		#endregion
	}
}

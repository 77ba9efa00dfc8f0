/*
 * Loads every text from one file into a static table, which the lookups then read by the composed
 * key "addoncode|form|key". A key that is absent comes back as itself, so a missing text shows its
 * key instead of failing.
 */
using System;
using System.Collections;
using System.IO;

namespace CALLAZA.Base
{
	/// <summary>
	/// Texts of the add-ons, read from one file: lines "addoncode|form|key=text".
	/// </summary>
	public static class CALLAZA_Lang
	{
		private static Hashtable callaza_i_htTexts = new Hashtable();

		public static void CALLAZA_m_Load(string callaza_a_sPath)
		{
			try
			{
				// The table is cleared first, so a failed read leaves it empty or partly filled.
				callaza_i_htTexts.Clear();
				foreach (string callaza_l_sLine in File.ReadAllLines(callaza_a_sPath))
				{
					int callaza_l_iPos = callaza_l_sLine.IndexOf('=');
					// Lines with no '=', with '=' first, or starting with '#' are skipped. Leading
					// spaces defeat the '#' test. A later duplicate key replaces the earlier one,
					// and a literal \n becomes a line break.
					if (callaza_l_iPos > 0 && !callaza_l_sLine.StartsWith("#"))
					{
						callaza_i_htTexts[callaza_l_sLine.Substring(0, callaza_l_iPos).Trim()] = callaza_l_sLine.Substring(callaza_l_iPos + 1).Replace("\\n", "\r\n");
					}
				}
			}
			catch (Exception callaza_err)
			{
				throw new Exception("CALLAZA_Lang.CALLAZA_m_Load :: " + callaza_err.Message);
			}
		}

		public static string CALLAZA_m_GetErrMsgForm(string callaza_a_sAddOnCode, string callaza_a_sFormName, string callaza_a_sKey)
		{
			string callaza_l_sKey = callaza_a_sAddOnCode + "|" + callaza_a_sFormName + "|" + callaza_a_sKey;
			// For example, a missing text yields "EFAKTURY|CALLAZA_Main|CALLAZA_m_Start_01".
			return callaza_i_htTexts.ContainsKey(callaza_l_sKey) ? (string)callaza_i_htTexts[callaza_l_sKey] : callaza_l_sKey;
		}

		public static string CALLAZA_m_GetErrMsgBusiness(string callaza_a_sAddOnCode, string callaza_a_sFormName, string callaza_a_sKey)
		{
			return CALLAZA_m_GetErrMsgForm(callaza_a_sAddOnCode, callaza_a_sFormName, callaza_a_sKey);
		}
	}
}

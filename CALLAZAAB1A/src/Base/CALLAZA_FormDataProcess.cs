/*
 * Writes a window's data into the user table named by "@" plus the given name, keyed by Code.
 * Values come from items bound to that table with U_ columns and then from additive values, which
 * overwrite items for the same column. Values travel as parameters, while table and column names
 * go into the SQL text. Each operation returns a result with an error flag and message instead of
 * throwing, and tracks whether the last action was a create.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using CALLAZA.Base.Form;

namespace CALLAZA.Base.Record
{
	/// <summary>
	/// Creates, updates and deletes the rows of the user tables (@TABLE, key column Code) from the
	/// window's items and additive values, and checks the mandatory items.
	/// </summary>
	public class CALLAZA_FormDataProcess
	{
		private CALLAZA_Form callaza_i_clsForm;

		public CALLAZA_FormDataProcess(CALLAZA_Form callaza_a_clsForm)
		{
			callaza_i_clsForm = callaza_a_clsForm;
		}

		/// <summary>True from a create until the row is updated or deleted.</summary>
		public bool CALLAZA_p_RecordOnlyEstablished { get; set; }

		/// <summary>
		/// True when every mandatory item has a value; otherwise the message lists the empty ones.
		/// </summary>
		public bool CALLAZA_m_TestMandatoryItems(out string callaza_a_sErrMsg)
		{
			callaza_a_sErrMsg = "";
			foreach (CALLAZA_Item callaza_l_clsItem in callaza_i_clsForm.CALLAZA_p_Items)
			{
				if (callaza_l_clsItem.CALLAZA_p_Mandatory && callaza_l_clsItem.CALLAZA_p_ValueConverted == "")
				{
					// The heading text comes once, before the first empty item. Each empty item
					// then adds a line with its message, or with its UID when the message is
					// empty, so two empty items give a heading and two lines.
					callaza_a_sErrMsg += (callaza_a_sErrMsg == "" ? CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_clsForm.CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, "CALLAZA_Form", "CALLAZA_m_TestMandatoryItems_01") : "") + "\r\n" + (callaza_l_clsItem.CALLAZA_p_MandatoryErrMsg != "" ? callaza_l_clsItem.CALLAZA_p_MandatoryErrMsg : callaza_l_clsItem.CALLAZA_p_ItemUID);
				}
			}
			// An empty message means no mandatory item was empty, and that includes a window
			// without mandatory items.
			return callaza_a_sErrMsg == "";
		}

		public CALLAZA_RecordResult CALLAZA_m_RecordEstablish(string callaza_a_sTableName, ref string callaza_a_sPrimaryKeyValue, CALLAZA_Items callaza_a_clsItems, CALLAZA_AdditiveValues callaza_a_clsAdditiveValues)
		{
			CALLAZA_RecordResult callaza_l_clsResult = new CALLAZA_RecordResult();
			try
			{
				string callaza_l_sCode = callaza_a_sPrimaryKeyValue;
				// With an empty key, the next code is the largest numeric Code plus one. Codes 1,
				// 2 and 10 give 11, and an empty table gives 1.
				if (callaza_l_sCode == "")
				{
					object callaza_l_oMax = CALLAZA_m_Command("SELECT COALESCE(MAX(CAST(Code AS UNSIGNED)), 0) + 1 FROM `@" + callaza_a_sTableName + "`", new Dictionary<string, string>()).ExecuteScalar();
					callaza_l_sCode = callaza_l_oMax.ToString();
				}
				Dictionary<string, string> callaza_l_dValues = CALLAZA_m_CollectValues(callaza_a_sTableName, callaza_a_clsItems, callaza_a_clsAdditiveValues);
				// Code and Name are set after collecting, so they overwrite any item or additive
				// value for those columns. Name gets the same value as Code.
				callaza_l_dValues["Code"] = callaza_l_sCode;
				callaza_l_dValues["Name"] = callaza_l_sCode;
				string callaza_l_sColumns = "", callaza_l_sValues = "";
				Dictionary<string, string> callaza_l_dParameters = new Dictionary<string, string>();
				int i = 0;
				// Columns and parameters come from the same pass, so each column pairs with its
				// own numbered parameter whatever the order. For example, U_A then U_B give `U_A`,
				// `U_B` with @p0, @p1.
				foreach (KeyValuePair<string, string> callaza_l_oPair in callaza_l_dValues)
				{
					callaza_l_sColumns += (i > 0 ? ", " : "") + "`" + callaza_l_oPair.Key + "`";
					callaza_l_sValues += (i > 0 ? ", " : "") + "@p" + i;
					callaza_l_dParameters["@p" + i++] = callaza_l_oPair.Value;
				}
				CALLAZA_m_Command("INSERT INTO `@" + callaza_a_sTableName + "` (" + callaza_l_sColumns + ") VALUES (" + callaza_l_sValues + ")", callaza_l_dParameters).ExecuteNonQuery();
				// The key goes back to the caller only after the insert succeeds; on error the ref
				// value keeps what it held.
				callaza_a_sPrimaryKeyValue = callaza_l_sCode;
				CALLAZA_p_RecordOnlyEstablished = true;
			}
			catch (Exception callaza_err)
			{
				callaza_l_clsResult.CALLAZA_p_IsError = true;
				callaza_l_clsResult.CALLAZA_p_ErrorDescription = callaza_err.Message;
			}
			return callaza_l_clsResult;
		}

		public CALLAZA_RecordResult CALLAZA_m_RecordUpdate(string callaza_a_sTableName, string callaza_a_sPrimaryKeyValue, CALLAZA_Items callaza_a_clsItems, CALLAZA_AdditiveValues callaza_a_clsAdditiveValues)
		{
			CALLAZA_RecordResult callaza_l_clsResult = new CALLAZA_RecordResult();
			try
			{
				Dictionary<string, string> callaza_l_dParameters = new Dictionary<string, string>();
				callaza_l_dParameters["@code"] = callaza_a_sPrimaryKeyValue;
				string callaza_l_sSet = "";
				int i = 0;
				foreach (KeyValuePair<string, string> callaza_l_oPair in CALLAZA_m_CollectValues(callaza_a_sTableName, callaza_a_clsItems, callaza_a_clsAdditiveValues))
				{
					callaza_l_sSet += (i > 0 ? ", " : "") + "`" + callaza_l_oPair.Key + "` = @p" + i;
					callaza_l_dParameters["@p" + i++] = callaza_l_oPair.Value;
				}
				// With no columns to set, no command runs, yet the flag and the changed marks are
				// still cleared.
				if (callaza_l_sSet != "")
				{
					// Zero affected rows is treated as a missing record and becomes an error
					// result naming the table and key.
					if (CALLAZA_m_Command("UPDATE `@" + callaza_a_sTableName + "` SET " + callaza_l_sSet + " WHERE Code = @code", callaza_l_dParameters).ExecuteNonQuery() == 0)
					{
						throw new Exception("@" + callaza_a_sTableName + " :: record " + callaza_a_sPrimaryKeyValue + " not found");
					}
				}
				CALLAZA_p_RecordOnlyEstablished = false;
				// Reached only on success, and it marks every item passed in as unchanged, not
				// only those written to this table.
				foreach (CALLAZA_Item callaza_l_clsItem in callaza_a_clsItems) callaza_l_clsItem.CALLAZA_p_ValueChanged = false;
			}
			catch (Exception callaza_err)
			{
				callaza_l_clsResult.CALLAZA_p_IsError = true;
				callaza_l_clsResult.CALLAZA_p_ErrorDescription = callaza_err.Message;
			}
			return callaza_l_clsResult;
		}

		public CALLAZA_RecordResult CALLAZA_m_RecordDelete(string callaza_a_sTableName, string callaza_a_sPrimaryKeyValue)
		{
			CALLAZA_RecordResult callaza_l_clsResult = new CALLAZA_RecordResult();
			try
			{
				Dictionary<string, string> callaza_l_dParameters = new Dictionary<string, string>();
				callaza_l_dParameters["@code"] = callaza_a_sPrimaryKeyValue;
				// The affected count is ignored, so deleting a key that does not exist still
				// returns no error.
				CALLAZA_m_Command("DELETE FROM `@" + callaza_a_sTableName + "` WHERE Code = @code", callaza_l_dParameters).ExecuteNonQuery();
				CALLAZA_p_RecordOnlyEstablished = false;
			}
			catch (Exception callaza_err)
			{
				callaza_l_clsResult.CALLAZA_p_IsError = true;
				callaza_l_clsResult.CALLAZA_p_ErrorDescription = callaza_err.Message;
			}
			return callaza_l_clsResult;
		}

		/// <summary>
		/// Columns of the table from the items bound to it, then from the additive values.
		/// </summary>
		private Dictionary<string, string> CALLAZA_m_CollectValues(string callaza_a_sTableName, CALLAZA_Items callaza_a_clsItems, CALLAZA_AdditiveValues callaza_a_clsAdditiveValues)
		{
			Dictionary<string, string> callaza_l_dValues = new Dictionary<string, string>();
			if (callaza_a_clsItems != null)
			{
				foreach (CALLAZA_Item callaza_l_clsItem in callaza_a_clsItems)
				{
					// An item counts only when it is bound to exactly this table name and to a
					// column starting with U_. A later item for the same column replaces an
					// earlier one.
					if (callaza_l_clsItem.CALLAZA_p_SboItem.TableName == callaza_a_sTableName && callaza_l_clsItem.CALLAZA_p_ColumnName.StartsWith("U_"))
					{
						callaza_l_dValues[callaza_l_clsItem.CALLAZA_p_ColumnName] = callaza_l_clsItem.CALLAZA_p_ValueConverted;
					}
				}
			}
			if (callaza_a_clsAdditiveValues != null)
			{
				foreach (CALLAZA_AdditiveValue callaza_l_clsValue in callaza_a_clsAdditiveValues)
				{
					// Additive values come after the items, so they win over an item bound to the
					// same column.
					if (callaza_l_clsValue.CALLAZA_p_TableName == callaza_a_sTableName) callaza_l_dValues[callaza_l_clsValue.CALLAZA_p_ColumnName] = callaza_l_clsValue.CALLAZA_p_Value;
				}
			}
			return callaza_l_dValues;
		}

		private MySqlCommand CALLAZA_m_Command(string callaza_a_sSQL, Dictionary<string, string> callaza_a_dParameters)
		{
			MySqlCommand callaza_l_oCommand = new MySqlCommand(callaza_a_sSQL, callaza_i_clsForm.CALLAZA_p_AddOn.CALLAZA_p_SboCompany.m_GetConnection());
			// Every value goes in as a string parameter under its own name, such as @p0 or @code.
			foreach (KeyValuePair<string, string> callaza_l_oPair in callaza_a_dParameters) callaza_l_oCommand.Parameters.AddWithValue(callaza_l_oPair.Key, callaza_l_oPair.Value);
			return callaza_l_oCommand;
		}
	}
}

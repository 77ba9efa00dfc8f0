using System;
using System.Collections;
using System.Data;
using System.Xml;
using MySqlConnector;
using CALLAZA.Base.StoredProcs;

namespace CALLAZA.Base.Bussiness
{
	/// <summary>
	/// Base business class: SQL sources, SQL commands, stored procedures and crypting on the
	/// company database of the add-on.
	/// </summary>
	public abstract class CALLAZA_Bussiness
	{
		private CALLAZA.Base.AddOn.CALLAZA_AddOn callaza_i_clsAddOn;
		private CALLAZA_Crypting callaza_i_clsGlobalCrypting;

		public CALLAZA_Bussiness(CALLAZA.Base.AddOn.CALLAZA_AddOn callaza_a_clsAddOn)
		{
			callaza_i_clsAddOn = callaza_a_clsAddOn;
			callaza_i_clsGlobalCrypting = new CALLAZA_Crypting(callaza_a_clsAddOn.CALLAZA_p_AddOnCode);
		}

		#region Properties

		public CALLAZA.Base.AddOn.CALLAZA_AddOn CALLAZA_p_AddOn
		{
			get { return callaza_i_clsAddOn; }
		}

		public SAPbobsCOM.Company CALLAZA_p_SboCompany
		{
			get { return callaza_i_clsAddOn.CALLAZA_p_SboCompany; }
		}

		public CALLAZA_Crypting CALLAZA_p_GlobalCrypting
		{
			get { return callaza_i_clsGlobalCrypting; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns the SQL text with the given index from an SQL source file
		/// (&lt;sql&gt;&lt;text index="n"&gt;...&lt;/text&gt;&lt;/sql&gt;).
		/// </summary>
		public string CALLAZA_m_GetSelectFromXml(string callaza_a_sPath, int callaza_a_iIndex)
		{
			try
			{
				XmlDocument callaza_l_oDoc = new XmlDocument();
				callaza_l_oDoc.Load(callaza_a_sPath);
				XmlNode callaza_l_oNode = callaza_l_oDoc.SelectSingleNode("/sql/text[@index='" + callaza_a_iIndex + "']");
				return callaza_l_oNode == null ? "" : callaza_l_oNode.InnerText.Trim();
			}
			catch (Exception callaza_err)
			{
				throw new Exception("CALLAZA_Bussiness.CALLAZA_m_GetSelectFromXml :: " + callaza_err.Message);
			}
		}

		/// <summary>
		/// Codes that the base answers itself: the company's name and database.
		/// </summary>
		public virtual bool CALLAZA_m_GetAdminInfo(string callaza_a_sCode, ref string callaza_a_sValue)
		{
			switch (callaza_a_sCode)
			{
				case "CompanyName":
					callaza_a_sValue = CALLAZA_p_SboCompany.CompanyName;
					return true;
				case "CompanyDB":
					callaza_a_sValue = CALLAZA_p_SboCompany.CompanyDB;
					return true;
			}
			return false;
		}

		public abstract void CALLAZA_m_ReadStandardMessages();

		/// <summary>
		/// True when the add-on's licence from the host's licence service holds the module.
		/// </summary>
		public bool CALLAZA_m_IsPermittedModul(string callaza_a_sModul, bool callaza_a_bMessageBox, bool callaza_a_bStatusBar)
		{
			bool callaza_l_bReturn = CALLAZA.Base.LIC.CALLAZA_Licence.CALLAZA_m_IsPermitted(callaza_i_clsAddOn, callaza_a_sModul);
			if (!callaza_l_bReturn && callaza_a_bMessageBox)
			{
				callaza_i_clsAddOn.CALLAZA_p_SboApplication.MessageBox(CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_clsAddOn.CALLAZA_p_AddOnCode, "CALLAZA_Licence", "CALLAZA_m_IsPermittedModul_01").Replace("%par1%", callaza_a_sModul), 1, "", "", "");
			}
			return callaza_l_bReturn;
		}

		/// <summary>
		/// One setting of the add-on from its settings row (@PREFIX_NAS, column U_NAME).
		/// </summary>
		public string CALLAZA_m_GetNastaveniaAddonu(string callaza_a_sName)
		{
			DataTable callaza_l_dtSettings = CALLAZA_m_GetDataTable("SELECT * FROM `@" + callaza_i_clsAddOn.CALLAZA_p_GlobalTablePrefix + "_FNAS` LIMIT 1");
			string callaza_l_sColumn = "U_" + callaza_a_sName;
			return callaza_l_dtSettings.Rows.Count > 0 && callaza_l_dtSettings.Columns.Contains(callaza_l_sColumn) ? callaza_l_dtSettings.Rows[0][callaza_l_sColumn].ToString() : "";
		}

		public CALLAZA.Base.DataSupply.CALLAZA_DataSupply CALLAZA_m_GetDataSupply(string callaza_a_sSelect)
		{
			CALLAZA.Base.DataSupply.CALLAZA_DataSupply callaza_l_clsSupply = new CALLAZA.Base.DataSupply.CALLAZA_DataSupply(this, null);
			callaza_l_clsSupply.CALLAZA_m_GetDataSupply(callaza_a_sSelect);
			return callaza_l_clsSupply;
		}

		/// <summary>
		/// Sets the item's value as the user would: in a window of the add-on the item counts as
		/// changed and the window goes from OK to update mode.
		/// </summary>
		public void CALLAZA_m_SetItemValue(SAPbouiCOM.Form callaza_a_oForm, string callaza_a_sItemUID, string callaza_a_sValue)
		{
			foreach (CALLAZA.Base.Form.CALLAZA_Form callaza_l_clsForm in ((CALLAZA.CALLAZA_AddOn)callaza_i_clsAddOn).CALLAZA_p_Forms)
			{
				if (callaza_l_clsForm.CALLAZA_p_SboForm != callaza_a_oForm) continue;
				callaza_l_clsForm.CALLAZA_p_Items[callaza_a_sItemUID].CALLAZA_p_Value = callaza_a_sValue;
				callaza_l_clsForm.CALLAZA_m_ModeUpdate();
				return;
			}
			((SAPbouiCOM.ItemSpecific)callaza_a_oForm.Items.Item(callaza_a_sItemUID).Specific).Value = callaza_a_sValue;
		}

		public int CALLAZA_m_ParseInt(string callaza_a_sValue)
		{
			int callaza_l_iResult;
			return int.TryParse(callaza_a_sValue, out callaza_l_iResult) ? callaza_l_iResult : 0;
		}

		public DataTable CALLAZA_m_GetDataTable(string callaza_a_sSQL)
		{
			SAPbobsCOM.Recordset callaza_l_oRecordset = new SAPbobsCOM.Recordset(CALLAZA_p_SboCompany);
			callaza_l_oRecordset.DoQuery(callaza_a_sSQL);
			return callaza_l_oRecordset.m_GetTable();
		}

		public void CALLAZA_m_ExecSQLCommand(string callaza_a_sSQL)
		{
			CALLAZA_m_GetDataTable(callaza_a_sSQL);
		}

		public bool CALLAZA_m_ExecSQLCommand(string callaza_a_sSQL, ref string callaza_a_sErrMsg)
		{
			try
			{
				CALLAZA_m_GetDataTable(callaza_a_sSQL);
				return true;
			}
			catch (Exception callaza_err)
			{
				callaza_a_sErrMsg = callaza_err.Message;
				return false;
			}
		}

		/// <summary>
		/// True when the database object exists: "P" a procedure, "U" a table.
		/// </summary>
		public bool CALLAZA_m_VerifyDBObject(string callaza_a_sType, string callaza_a_sName)
		{
			string callaza_l_sSQL = callaza_a_sType == "P"
				? "SELECT COUNT(*) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE() AND ROUTINE_NAME = @name"
				: "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @name";
			using (MySqlCommand callaza_l_oCommand = new MySqlCommand(callaza_l_sSQL, CALLAZA_p_SboCompany.m_GetConnection()))
			{
				callaza_l_oCommand.Parameters.AddWithValue("@name", callaza_a_sName);
				return Convert.ToInt32(callaza_l_oCommand.ExecuteScalar()) > 0;
			}
		}

		/// <summary>
		/// Calls a procedure with the values as its parameters. A database error, or a first row
		/// whose column CALLAZA_IsError is 1, makes the result an error.
		/// </summary>
		public CALLAZA_ResultSP CALLAZA_m_RunStoredProcedure(string callaza_a_sName, ArrayList callaza_a_alValues, bool callaza_a_bMessageBox)
		{
			CALLAZA_ResultSP callaza_l_clsResult = new CALLAZA_ResultSP();
			try
			{
				string callaza_l_sParameters = "";
				for (int i = 0; i < callaza_a_alValues.Count; i++) callaza_l_sParameters += (i > 0 ? ", " : "") + "@p" + i;
				using (MySqlCommand callaza_l_oCommand = new MySqlCommand("CALL `" + callaza_a_sName.Replace("`", "") + "`(" + callaza_l_sParameters + ")", CALLAZA_p_SboCompany.m_GetConnection()))
				{
					for (int i = 0; i < callaza_a_alValues.Count; i++) callaza_l_oCommand.Parameters.AddWithValue("@p" + i, callaza_a_alValues[i]);
					DataTable callaza_l_oTable = new DataTable();
					using (MySqlDataReader callaza_l_oReader = callaza_l_oCommand.ExecuteReader())
					{
						callaza_l_oTable.Load(callaza_l_oReader);
					}
					callaza_l_clsResult.CALLAZA_p_ResultTable = callaza_l_oTable;
					callaza_l_clsResult.CALLAZA_p_IsError = callaza_l_oTable.Columns.Contains("CALLAZA_IsError") && callaza_l_oTable.Rows.Count > 0 && callaza_l_oTable.Rows[0]["CALLAZA_IsError"].ToString() == "1";
				}
			}
			catch (Exception callaza_err)
			{
				callaza_l_clsResult.CALLAZA_p_IsError = true;
				callaza_l_clsResult.CALLAZA_p_ErrorDescription = callaza_err.Message;
				if (callaza_a_bMessageBox) callaza_i_clsAddOn.CALLAZA_p_SboApplication.MessageBox(callaza_err.Message, 1, "", "", "");
			}
			return callaza_l_clsResult;
		}

		#endregion
	}
}

/*
 * Holds the result of one SELECT as a table and copies a chosen row into the window's items whose
 * UID equals a column name. The SELECT is stored when loaded, so a refresh runs it again. Items
 * receive the values marked as unchanged, so only later edits count as changes.
 */
using System;
using System.Data;
using CALLAZA.Base.Form;

namespace CALLAZA.Base.DataSupply
{
	/// <summary>
	/// Rows of a SELECT whose columns are named after the window's item UIDs, and their transfer
	/// into the items.
	/// </summary>
	public class CALLAZA_DataSupply : IDisposable
	{
		private CALLAZA.Base.Bussiness.CALLAZA_Bussiness callaza_i_clsBussiness;
		private CALLAZA_Form callaza_i_clsForm;
		private string callaza_i_sSelect = "";
		/// <summary>
		/// Starts as an empty table, so counts and item refreshes before any load see zero rows
		/// instead of failing.
		/// </summary>
		private DataTable callaza_i_dtData = new DataTable();

		public CALLAZA_DataSupply(CALLAZA.Base.Bussiness.CALLAZA_Bussiness callaza_a_clsBussiness, CALLAZA_Form callaza_a_clsForm)
		{
			callaza_i_clsBussiness = callaza_a_clsBussiness;
			callaza_i_clsForm = callaza_a_clsForm;
		}

		public DataRowCollection CALLAZA_p_Rows { get { return callaza_i_dtData.Rows; } }
		public int CALLAZA_p_RecordCount { get { return callaza_i_dtData.Rows.Count; } }

		public void CALLAZA_m_GetDataSupply(string callaza_a_sSelect)
		{
			callaza_i_sSelect = callaza_a_sSelect;
			CALLAZA_m_RefreshDataSupply();
		}

		public void CALLAZA_m_RefreshDataSupply()
		{
			// Runs the stored SELECT again and replaces the whole table; before any load the
			// stored text is the empty string.
			callaza_i_dtData = callaza_i_clsBussiness.CALLAZA_m_GetDataTable(callaza_i_sSelect);
		}

		public void CALLAZA_m_RefreshItemsValues()
		{
			CALLAZA_m_RefreshItemsValues(0);
		}

		/// <summary>
		/// Puts the row's values into the items named by its columns; the items count as unchanged.
		/// </summary>
		public void CALLAZA_m_RefreshItemsValues(int callaza_a_iRow)
		{
			// A row past the end leaves the items untouched, and with an empty result that is any
			// row.
			if (callaza_a_iRow >= callaza_i_dtData.Rows.Count) return;
			foreach (DataColumn callaza_l_oColumn in callaza_i_dtData.Columns)
			{
				foreach (CALLAZA_Item callaza_l_clsItem in callaza_i_clsForm.CALLAZA_p_Items)
				{
					if (callaza_l_clsItem.CALLAZA_p_ItemUID == callaza_l_oColumn.ColumnName)
					{
						callaza_l_clsItem.CALLAZA_p_Value = callaza_i_dtData.Rows[callaza_a_iRow][callaza_l_oColumn].ToString();
						// Cleared after the value is set, so loaded data does not appear among the
						// window's changed items.
						callaza_l_clsItem.CALLAZA_p_ValueChanged = false;
					}
				}
			}
		}

		public void CALLAZA_m_SetItemsValuesFromRecord(string callaza_a_sSelect)
		{
			CALLAZA_m_GetDataSupply(callaza_a_sSelect);
			CALLAZA_m_RefreshItemsValues(0);
		}

		public void Dispose()
		{
			callaza_i_dtData.Dispose();
		}
	}
}

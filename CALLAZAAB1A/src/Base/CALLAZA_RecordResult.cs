using System.Collections;

namespace CALLAZA.Base.Record
{
	/// <summary>
	/// Result of a record operation on a user table.
	/// </summary>
	public class CALLAZA_RecordResult
	{
		public bool CALLAZA_p_IsError { get; set; }
		public string CALLAZA_p_ErrorDescription { get; set; } = "";
	}

	/// <summary>
	/// One value written beside the window's items: its data source, table, column and value.
	/// </summary>
	public class CALLAZA_AdditiveValue
	{
		public string CALLAZA_p_DataSource = "";
		public string CALLAZA_p_TableName = "";
		public string CALLAZA_p_ColumnName = "";
		public string CALLAZA_p_Value = "";
	}

	public class CALLAZA_AdditiveValues : IEnumerable
	{
		private ArrayList callaza_i_alValues = new ArrayList();

		public void Clear()
		{
			callaza_i_alValues.Clear();
		}

		public void CALLAZA_m_Add(string callaza_a_sDataSource, string callaza_a_sTableName, string callaza_a_sColumnName, string callaza_a_sValue)
		{
			callaza_i_alValues.Add(new CALLAZA_AdditiveValue { CALLAZA_p_DataSource = callaza_a_sDataSource, CALLAZA_p_TableName = callaza_a_sTableName, CALLAZA_p_ColumnName = callaza_a_sColumnName, CALLAZA_p_Value = callaza_a_sValue });
		}

		public IEnumerator GetEnumerator()
		{
			return callaza_i_alValues.GetEnumerator();
		}
	}
}

using System.Data;

namespace CALLAZA.Base.StoredProcs
{
	/// <summary>
	/// Result of a stored procedure: its table, or the error that it raised or returned.
	/// </summary>
	public class CALLAZA_ResultSP
	{
		public bool CALLAZA_p_IsError { get; set; }
		public DataTable CALLAZA_p_ResultTable { get; set; }
		public string CALLAZA_p_ErrorDescription { get; set; } = "";
	}
}

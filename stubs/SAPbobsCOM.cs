// Stand-in for SAP Business One's DI API (SAPbobsCOM): the company database is MariaDB, reached
// through MySqlConnector. Only the members that the add-on calls. Not the host itself.
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SAPbobsCOM
{
    public enum BoYesNoEnum { tNO = 0, tYES = 1 }
    public enum ServiceTypes { ElectronicFileFormatsService = 1 }

    public class Company
    {
        public string Server = "localhost", CompanyDB = "", DbUserName = "", DbPassword = "";
        public int Port = 3306;
        public string CompanyName = "";
        public int Version = 1000000;
        private MySqlConnection m_oConnection;

        public bool Connected { get { return m_oConnection != null; } }

        /// <summary>
        /// A failed connection throws here, whereas the DI API's Connect returns a non-zero error
        /// code that GetLastError explains. On success this stub always returns 0.
        /// </summary>
        public int Connect()
        {
            m_oConnection = new MySqlConnection(new MySqlConnectionStringBuilder { Server = Server, Port = (uint)Port, Database = CompanyDB, UserID = DbUserName, Password = DbPassword, AllowUserVariables = true }.ConnectionString);
            m_oConnection.Open();
            CompanyName = GetCompanyService().GetAdminInfo().CompanyName;
            return 0;
        }

        public void Disconnect() { if (m_oConnection != null) m_oConnection.Dispose(); m_oConnection = null; }

        public MySqlConnection m_GetConnection() { return m_oConnection; }

        public CompanyService GetCompanyService() { return new CompanyService(this); }

        /// <summary>Runs one statement: the text inside EXEC ('...') is unwrapped, SET ANSI_NULLS is skipped.</summary>
        public DataTable m_Execute(string sSQL)
        {
            Match oExec = Regex.Match(sSQL.Trim(), @"^EXEC\s*\(\s*'(.*)'\s*\)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (oExec.Success) sSQL = oExec.Groups[1].Value.Replace("''", "'");
            DataTable oTable = new DataTable();
            if (Regex.IsMatch(sSQL.Trim(), @"^SET\s+ANSI_NULLS", RegexOptions.IgnoreCase)) return oTable;
            using (MySqlCommand oCommand = new MySqlCommand(sSQL, m_oConnection))
            using (MySqlDataReader oReader = oCommand.ExecuteReader())
            {
                oTable.Load(oReader);
            }
            return oTable;
        }
    }

    public class Recordset
    {
        internal DataTable m_oTable = new DataTable();
        private readonly Company m_oCompany;
        public Recordset(Company oCompany) { m_oCompany = oCompany; }
        public void DoQuery(string sSQL) { m_oTable = m_oCompany.m_Execute(sSQL); }
        public DataTable m_GetTable() { return m_oTable; }
    }

    public class AdminInfo
    {
        public string CompanyName = "", Address = "", AccountSegmentsSeparator = "", FederalTaxID = "";
        public BoYesNoEnum DisplayCurrencyontheRight;
    }

    public class CompanyService
    {
        private readonly Company m_oCompany;
        internal CompanyService(Company oCompany) { m_oCompany = oCompany; }

        /// <summary>Reads the company row (host table OADM).</summary>
        public AdminInfo GetAdminInfo()
        {
            DataTable oTable = m_oCompany.m_Execute("SELECT CompnyName, CompnyAddr, SgmntSep, CurOnRight, TaxIdNum FROM OADM LIMIT 1");
            if (oTable.Rows.Count == 0) throw new Exception("No company data");
            DataRow oRow = oTable.Rows[0];
            return new AdminInfo { CompanyName = oRow[0].ToString(), Address = oRow[1].ToString(), AccountSegmentsSeparator = oRow[2].ToString(), DisplayCurrencyontheRight = oRow[3].ToString() == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO, FederalTaxID = oRow[4].ToString() };
        }

        /// <summary>
        /// The service type is ignored and the file-format service always comes back, whereas the
        /// DI API returns the requested service.
        /// </summary>
        public object GetBusinessService(ServiceTypes eType) { return new ElectronicFileFormatsService(m_oCompany); }
    }

    public class ElectronicFileFormat { public string Name = "", FormatID = ""; }

    public class ElectronicFileFormatsParams
    {
        private readonly DataTable m_oTable;
        internal ElectronicFileFormatsParams(DataTable oTable) { m_oTable = oTable; }
        public int Count { get { return m_oTable.Rows.Count; } }
        public ElectronicFileFormat Item(int i) { return new ElectronicFileFormat { FormatID = m_oTable.Rows[i][0].ToString(), Name = m_oTable.Rows[i][1].ToString() }; }
    }

    public class ImportFileParam { public string FilePath = ""; }

    /// <summary>Electronic file formats, stored in the host table OEFF.</summary>
    public class ElectronicFileFormatsService
    {
        private readonly Company m_oCompany;
        internal ElectronicFileFormatsService(Company oCompany) { m_oCompany = oCompany; }
        /// <summary>
        /// The type is ignored and an ImportFileParam always comes back, unlike the DI API, which
        /// returns the requested interface.
        /// </summary>
        public object GetDataInterface(int iType) { return new ImportFileParam(); }
        public ElectronicFileFormatsParams GetElectronicFileFormatList() { return new ElectronicFileFormatsParams(m_oCompany.m_Execute("SELECT FormatID, Name FROM OEFF ORDER BY FormatID")); }
        public void AddElectronicFileFormat(ImportFileParam oParam)
        {
            string sPath = oParam.FilePath.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(sPath)) throw new FileNotFoundException("File not found: " + oParam.FilePath);
            using (MySqlCommand oCommand = new MySqlCommand("INSERT INTO OEFF (Name, Content) VALUES (@name, @content)", m_oConnection()))
            {
                oCommand.Parameters.AddWithValue("@name", Path.GetFileNameWithoutExtension(sPath));
                oCommand.Parameters.AddWithValue("@content", File.ReadAllText(sPath));
                oCommand.ExecuteNonQuery();
            }
        }
        private MySqlConnection m_oConnection() { return m_oCompany.m_GetConnection(); }
    }
}

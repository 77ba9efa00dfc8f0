/*
 * Provides the runner the tests share. It empties the database tables, starts the add-on with a
 * command script as the application's input, runs it and returns what was written to the console.
 * The started add-on is kept in a static field so later calls can reach its application and forms,
 * and test parallelization is turned off for the assembly. A second runner feeds more commands to
 * that same application while one table is renamed away, and a helper runs SQL against the test
 * database.
 */
using System;
using System.Data;
using System.IO;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALLAZA.Tests
{
	/// <summary>
	/// Starts the add-on as its Main does, with the typed commands on the stand-in's input, and
	/// returns what the host printed.
	/// </summary>
	public static class CALLAZA_TestHost
	{
		/// <summary>
		/// Set by each CALLAZA_m_Run and held until the next run replaces it.
		/// </summary>
		public static CALLAZA.CALLAZA_AddOn CALLAZA_p_AddOn;

		public static string CALLAZA_m_Run(string callaza_a_sCommands, bool callaza_a_bEmptyTables = true)
		{
			// Clears the four tables in one multi-statement command, so each run starts from empty
			// data unless the caller passes false.
			if (callaza_a_bEmptyTables) CALLAZA_m_Sql("DELETE FROM `@CALLAZA_FNAS`; DELETE FROM `@CALLAZA_FSERV`; DELETE FROM `@CALLAZA_FPOSTAR`; DELETE FROM OEFF");
			TextWriter callaza_l_oOut = Console.Out;
			StringWriter callaza_l_oWriter = new StringWriter();
			// Console output is captured for the whole start and run, and the finally block
			// restores it even if start throws.
			Console.SetOut(callaza_l_oWriter);
			try
			{
				SAPbouiCOM.Application callaza_l_oApplication = new SAPbouiCOM.Application { In = new StringReader(callaza_a_sCommands) };
				CALLAZA_p_AddOn = CALLAZA.EFAKTURY.CALLAZA_Main.CALLAZA_m_Start(new[] { "0030002C" }, callaza_l_oApplication);
				// Processes the queued commands from the input.
				callaza_l_oApplication.Run();
			}
			finally
			{
				Console.SetOut(callaza_l_oOut);
			}
			return callaza_l_oWriter.ToString();
		}

		/// <summary>Runs more commands on the open windows while the table is away.</summary>
		public static string CALLAZA_m_RunWithoutTable(string callaza_a_sTable, string callaza_a_sCommands)
		{
			StringWriter callaza_l_oWriter = new StringWriter();
			Console.SetOut(callaza_l_oWriter);
			// Renaming the table with an X suffix makes it missing under its own name, and the
			// rename in finally puts it back even when the commands throw. This needs an earlier
			// run, because it uses the kept application.
			CALLAZA_m_Sql("RENAME TABLE `" + callaza_a_sTable + "` TO `" + callaza_a_sTable + "X`");
			try
			{
				CALLAZA_p_AddOn.CALLAZA_p_SboApplication.In = new StringReader(callaza_a_sCommands);
				CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Run();
			}
			finally
			{
				CALLAZA_m_Sql("RENAME TABLE `" + callaza_a_sTable + "X` TO `" + callaza_a_sTable + "`");
			}
			return callaza_l_oWriter.ToString();
		}

		public static string CALLAZA_m_TemplatesPath()
		{
			// The trailing separator lets callers append file names directly, and CreateDirectory
			// does nothing when the folder already exists.
			string callaza_l_sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Templates") + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(callaza_l_sPath);
			return callaza_l_sPath;
		}

		public static DataTable CALLAZA_m_Sql(string callaza_a_sSQL)
		{
			// A new connection is opened and disposed on each call, so no connection is shared
			// between statements.
			using (MySqlConnection callaza_l_oConnection = new MySqlConnection("Server=localhost;Database=CALLAZA_TEST;User ID=callaza;Password=callaza"))
			using (MySqlCommand callaza_l_oCommand = new MySqlCommand(callaza_a_sSQL, callaza_l_oConnection))
			{
				callaza_l_oConnection.Open();
				DataTable callaza_l_dtResult = new DataTable();
				// Statements that return no rows, such as the DELETEs, yield an empty table.
				using (MySqlDataReader callaza_l_oReader = callaza_l_oCommand.ExecuteReader()) callaza_l_dtResult.Load(callaza_l_oReader);
				return callaza_l_dtResult;
			}
		}
	}
}

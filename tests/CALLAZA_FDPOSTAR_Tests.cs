/*
 * Tests of the mailbox window, which opens from the settings window once settings exist and
 * mailbox codes are chosen in CALLAZA_CIPO and CALLAZA_CIPP. The tests assert on the "show" output
 * and on the @CALLAZA_FPOSTAR table. These include the refusals that show as messages, encrypted
 * storage of the password and deletion of a row that was never saved.
 */
using System;
using System.Data;
using Xunit;

namespace CALLAZA.Tests
{
	public class CALLAZA_FDPOSTAR_Tests
	{
		// Saves the settings once, so that the next open reads the mailbox codes of CALLAZA_EDBN.
		private const string callaza_c_sSaved = "menu CALLAZA_FDEFNAS\npress 1\nclose\nmenu CALLAZA_FDEFNAS\n";

		[Fact]
		public void Mailbox_OpensCreatesSavesEncryptedAndShowsIt()
		{
			// BIPO opens the receiving mailbox, stored with type O. The second save changes the
			// user of the same row, so one row remains, and the password reads back as typed while
			// stored differently.
			string callaza_l_sOut = CALLAZA_TestHost.CALLAZA_m_Run(callaza_c_sSaved + "select CALLAZA_CIPO E0000000001\nselect CALLAZA_CIPP E0000000002\npress 1\npress CALLAZA_BIPO\nshow\nset CALLAZA_EUSR jo\nset CALLAZA_EPWD pw1\npress 1\nset CALLAZA_EUSR joe\npress 1\nclose\npress CALLAZA_BIPO\nshow\n");
			Assert.Contains("CALLAZA_ENAZP=Company mailbox", callaza_l_sOut);
			Assert.Contains("CALLAZA_ETOK=O", callaza_l_sOut);
			Assert.Contains("CALLAZA_EPWD=pw1", callaza_l_sOut);
			DataTable callaza_l_dtRows = CALLAZA_TestHost.CALLAZA_m_Sql("SELECT * FROM `@CALLAZA_FPOSTAR`");
			Assert.Equal(1, callaza_l_dtRows.Rows.Count);
			Assert.Equal("joe", callaza_l_dtRows.Rows[0]["U_CALLAZA_USR"]);
			Assert.Equal("O", callaza_l_dtRows.Rows[0]["U_CALLAZA_TOK"]);
			Assert.NotEqual("pw1", callaza_l_dtRows.Rows[0]["U_CALLAZA_PWD"]);
		}

		[Fact]
		public void Mailbox_RefusesEmptyComboUpdateModeLongPasswordAndShowsAFailedSave()
		{
			// Each "1" answers one refusal: BIPP with CIPP empty, BIPP after a selection that is
			// not saved, and an 80-character password whose encrypted form exceeds 100 characters.
			// The row therefore keeps type P and no password.
			string callaza_l_sOut = CALLAZA_TestHost.CALLAZA_m_Run(callaza_c_sSaved + "press CALLAZA_BIPP\n1\nselect CALLAZA_CIPP E0000000002\npress CALLAZA_BIPP\n1\nselect CALLAZA_CIPO E0000000001\npress 1\npress CALLAZA_BIPP\nset CALLAZA_EUSR joe\nset CALLAZA_EPWD " + new string('x', 80) + "\npress 1\n1\n");
			Assert.Contains("message: Select a value in \"Mailbox for receiving\" first.", callaza_l_sOut);
			Assert.Contains("message: Save the settings first.", callaza_l_sOut);
			Assert.Contains("message: The encrypted password is longer than 100 characters", callaza_l_sOut);
			DataRow callaza_l_oRow = CALLAZA_TestHost.CALLAZA_m_Sql("SELECT * FROM `@CALLAZA_FPOSTAR`").Rows[0];
			Assert.Equal("P", callaza_l_oRow["U_CALLAZA_TOK"]);
			Assert.Equal(DBNull.Value, callaza_l_oRow["U_CALLAZA_PWD"]);

			// The table goes away while the window is open: the save's failure is shown and the
			// window stays in update mode.
			callaza_l_sOut = CALLAZA_TestHost.CALLAZA_m_RunWithoutTable("@CALLAZA_FPOSTAR", "set CALLAZA_EUSR ann\npress 1\n1\n1\nshow\n");
			Assert.Contains("message: CALLAZA_FDPOSTAR.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE :: ", callaza_l_sOut);
			Assert.Contains("mode=fm_UPDATE_MODE", callaza_l_sOut);
		}

		[Fact]
		public void Mailbox_CloseDeletesUnsavedNewRow()
		{
			// Closing right after the mailbox window has created its row, with no save, leaves the
			// table empty.
			CALLAZA_TestHost.CALLAZA_m_Run(callaza_c_sSaved + "select CALLAZA_CIPO E0000000001\nselect CALLAZA_CIPP E0000000001\npress 1\npress CALLAZA_BIPO\nclose\n");
			Assert.Equal(0, CALLAZA_TestHost.CALLAZA_m_Sql("SELECT * FROM `@CALLAZA_FPOSTAR`").Rows.Count);
		}
	}
}

/*
 * Tests of the settings window, driven by host scripts in which each line is a command (menu,
 * press, set, select, click, show, close) and a bare number answers a message box. "show" prints
 * the window's mode, pane and items as "UID=value" with hidden or disabled marks. The tests assert
 * on that output and on the @CALLAZA_FNAS table read through CALLAZA_m_Sql. The table can be taken
 * away for part of a script with CALLAZA_m_RunWithoutTable to show how a failed save is reported.
 */
using System;
using System.Data;
using Xunit;

namespace CALLAZA.Tests
{
	public class CALLAZA_FDEFNAS_Tests
	{
		/// <summary>
		/// This is the prefix that opens the settings window through its menu entry.
		/// </summary>
		private const string callaza_c_sOpen = "menu CALLAZA_FDEFNAS\n";

		[Fact]
		public void Start_AddsMenuEntryAndEndsWithInput()
		{
			string callaza_l_sOut = CALLAZA_TestHost.CALLAZA_m_Run("show\n");
			Assert.Contains("no window", callaza_l_sOut);
			Assert.True(CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Menus.Item("43520").SubMenus.Exists("CALLAZA_FDEFNAS"));
			Assert.Equal("Cancel", CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_p_MessageCancel);
			// Starting the add-on a second time with a fresh application object throws.
			Assert.Throws<Exception>(() => CALLAZA.EFAKTURY.CALLAZA_Main.CALLAZA_m_Start(new string[0], new SAPbouiCOM.Application()));
		}

		[Fact]
		public void Open_CreatesRowWithDefaultsAndHidesUnlicensedTabs()
		{
			string callaza_l_sOut = CALLAZA_TestHost.CALLAZA_m_Run(callaza_c_sOpen + "show\n");
			// Opening with no row creates one with defaults and leaves the window in update mode,
			// so the defaults count as unsaved changes.
			Assert.Contains("mode=fm_UPDATE_MODE", callaza_l_sOut);
			Assert.Contains("CALLAZA_EDBN=CALLAZA_TEST", callaza_l_sOut);
			Assert.Contains("CALLAZA_CGXML=ISDOC", callaza_l_sOut);
			Assert.Contains("CALLAZA_FS=Delivery [hidden]", callaza_l_sOut);
			Assert.Contains("CALLAZA_FIMP=Import [hidden]", callaza_l_sOut);
			Assert.Contains("CALLAZA_EPDFP= [disabled]", callaza_l_sOut);
			Assert.Equal(1, CALLAZA_TestHost.CALLAZA_m_Sql("SELECT * FROM `@CALLAZA_FNAS`").Rows.Count);
		}

		[Fact]
		public void Save_WritesChangedItemsEncryptsLoginsAndReloads()
		{
			// Saving twice, closing and reopening shows that the stored password differs from what
			// was typed, yet "show" prints it back as typed after the reload.
			string callaza_l_sOut = CALLAZA_TestHost.CALLAZA_m_Run(callaza_c_sOpen + "press CALLAZA_HCRIP\nset CALLAZA_EHMAP secret\npress 1\nset CALLAZA_EORSR x1\npress 1\nclose\n" + callaza_c_sOpen + "show\n");
			DataRow callaza_l_oRow = CALLAZA_TestHost.CALLAZA_m_Sql("SELECT * FROM `@CALLAZA_FNAS`").Rows[0];
			Assert.Equal("CALLAZA_TEST", callaza_l_oRow["U_CALLAZA_DBN"]);
			Assert.Equal("Y", callaza_l_oRow["U_CALLAZA_CRIP"]);
			Assert.NotEqual("secret", callaza_l_oRow["U_CALLAZA_HESMAP"]);
			Assert.Contains("mode=fm_OK_MODE", callaza_l_sOut);
			Assert.Contains("CALLAZA_EHMAP=secret", callaza_l_sOut);
		}

		[Fact]
		public void Save_RefusesEmptyMandatoryItemsAndShowsAFailedSave()
		{
			// HPDF enables the PDF items and EPDFP is then emptied, so the save is refused with
			// the mandatory-items message. "1" answers it, and the window stays in update mode
			// with nothing written.
			string callaza_l_sOut = CALLAZA_TestHost.CALLAZA_m_Run(callaza_c_sOpen + "press CALLAZA_HPDF\nset CALLAZA_EPDFP \npress 1\n1\nshow\n");
			Assert.Contains("message: Fill in the mandatory items:\r\nPDF folder:", callaza_l_sOut);
			Assert.Contains("mode=fm_UPDATE_MODE", callaza_l_sOut);
			Assert.Equal(DBNull.Value, CALLAZA_TestHost.CALLAZA_m_Sql("SELECT U_CALLAZA_DBN FROM `@CALLAZA_FNAS`").Rows[0][0]);

			// The table goes away while the window is open: the save's failure is shown and the
			// window stays in update mode.
			CALLAZA_TestHost.CALLAZA_m_Run(callaza_c_sOpen);
			callaza_l_sOut = CALLAZA_TestHost.CALLAZA_m_RunWithoutTable("@CALLAZA_FNAS", "press 1\n1\n1\nshow\n");
			Assert.Contains("message: CALLAZA_FDEFNAS.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE :: ", callaza_l_sOut);
			Assert.Contains("mode=fm_UPDATE_MODE", callaza_l_sOut);
		}

		[Fact]
		public void Rules_PanesPdfDefaultsTimesAndLazyCombo()
		{
			// "7:30" is refused because the hour needs two digits, and the item is cleared; "1"
			// answers the message. "07:30" is kept. Clicking CPICOP fills its combo only then,
			// with 64 values.
			string callaza_l_sOut = CALLAZA_TestHost.CALLAZA_m_Run(callaza_c_sOpen + "press CALLAZA_FED\npress CALLAZA_HPDF\nset CALLAZA_ECAD1 7:30\n1\nset CALLAZA_ECAD2 07:30\nclick CALLAZA_CPICOP\nshow\n");
			Assert.Contains("pane=2", callaza_l_sOut);
			// Line ends are normalised to CRLF so the value must be followed directly by the line
			// end, which proves EPDFP is exactly /tmp.
			Assert.Contains("CALLAZA_EPDFP=/tmp\r\n", callaza_l_sOut.Replace("\n", "\r\n").Replace("\r\r", "\r"));
			Assert.Contains("message: Enter the time as HH:mm", callaza_l_sOut);
			Assert.Contains("CALLAZA_ECAD1=\n", callaza_l_sOut.Replace("\r", ""));
			Assert.Contains("CALLAZA_ECAD2=07:30", callaza_l_sOut);
			SAPbouiCOM.Form callaza_l_oForm = CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.ActiveForm;
			Assert.Equal(64, ((SAPbouiCOM.ComboBox)callaza_l_oForm.Items.Item("CALLAZA_CPICOP").Specific).ValidValues.Count);
		}

		[Fact]
		public void Close_DeletesOnlyUnsavedRow()
		{
			// A row created by opening is deleted on close unless a save (press 1) came first.
			CALLAZA_TestHost.CALLAZA_m_Run(callaza_c_sOpen + "close\n");
			Assert.Equal(0, CALLAZA_TestHost.CALLAZA_m_Sql("SELECT * FROM `@CALLAZA_FNAS`").Rows.Count);
			CALLAZA_TestHost.CALLAZA_m_Run(callaza_c_sOpen + "press 1\nclose\n");
			Assert.Equal(1, CALLAZA_TestHost.CALLAZA_m_Sql("SELECT * FROM `@CALLAZA_FNAS`").Rows.Count);
		}

		[Fact]
		public void HostButtons_ActivateMenusSetCallerAndRegisterFormats()
		{
			string callaza_l_sTemplates = CALLAZA_TestHost.CALLAZA_m_TemplatesPath();
			System.IO.File.WriteAllText(callaza_l_sTemplates + "CALLAZA_TEST_M.SPP", "<mapping/>");
			// The mapping file is written into the templates folder before the script runs, so
			// pressing BMS imports it. "1" answers the import report, and each later button
			// activates a host menu.
			string callaza_l_sOut = CALLAZA_TestHost.CALLAZA_m_Run(callaza_c_sOpen + "set CALLAZA_ESPPM CALLAZA_TEST_M\nset CALLAZA_ESPPD CALLAZA_TEST_X\npress CALLAZA_BMS\n1\npress CALLAZA_BNDS\npress CALLAZA_BDI\npress CALLAZA_BKDS\npress CALLAZA_BND\n");
			Assert.Contains("message: Mapping files imported: \"CALLAZA_TEST_M\" \r\nMapping files not imported:", callaza_l_sOut);
			foreach (string callaza_l_sMenu in new[] { "39702", "8195", "39725", "8458", "8196" }) Assert.Contains("menu activated: " + callaza_l_sMenu + "\n", callaza_l_sOut.Replace("\r", ""));
			Assert.Equal("CALLAZA_TEST_M", CALLAZA_TestHost.CALLAZA_m_Sql("SELECT Name FROM OEFF").Rows[0][0]);
			Assert.Equal("CALLAZA_FDEFNAS", CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_CallerForm.CALLAZA_p_FormName);
		}
	}
}

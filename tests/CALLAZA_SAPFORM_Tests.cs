/*
 * Drives the form handler both through the host runner and by reflection on its private methods.
 * The tests check four things: menu and button commands do nothing right after start, context-menu
 * entries are added once and removed again, the window 228 load handler clicks its item only once,
 * and the enable check fails quietly when the add-on is inactive but with a message when loading
 * failed. Each test starts a fresh run first, so the add-on and the handler it yields belong to
 * that run.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace CALLAZA.Tests
{
	public class CALLAZA_SAPFORM_Tests
	{
		/// <summary>
		/// Returns the first form on the current add-on that is the handler type, or null when none
		/// is. Callers use the result directly, so a run must have happened first.
		/// </summary>
		private static CALLAZA.EFAKTURY.CALLAZA_SAPFORM CALLAZA_m_Handler()
		{
			foreach (CALLAZA.Base.Form.CALLAZA_Form callaza_l_clsForm in CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_Forms)
			{
				if (callaza_l_clsForm is CALLAZA.EFAKTURY.CALLAZA_SAPFORM) return (CALLAZA.EFAKTURY.CALLAZA_SAPFORM)callaza_l_clsForm;
			}
			return null;
		}

		[Fact]
		public void Start_KeepsTheLicenceGateClosed()
		{
			// The right-click, the menu command and the button press are typed before window 228
			// opens, and none of them may produce a click or set the form UID.
			string callaza_l_sOut = CALLAZA_TestHost.CALLAZA_m_Run("open 133\nrightclick\nmenu CALLAZA_FDEFNAS\npress CALLAZA_BND\nopen 228\n");
			// Carriage returns are dropped so the check holds whatever line ending the host
			// writes.
			Assert.Contains("context menu:\n", callaza_l_sOut.Replace("\r", ""));
			Assert.DoesNotContain("clicked", callaza_l_sOut);
			Assert.Equal("", CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_SAPFormUID);
		}

		[Fact]
		public void BehindTheGate_ContextMenuEntriesAndWindow228Click()
		{
			CALLAZA_TestHost.CALLAZA_m_Run("menu CALLAZA_FDEFNAS\npress CALLAZA_BND\n");
			CALLAZA.EFAKTURY.CALLAZA_SAPFORM callaza_l_clsHandler = CALLAZA_m_Handler();
			SAPbouiCOM.Menus callaza_l_oMenus = CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Menus.Item("1280").SubMenus;
			string[] callaza_l_stEntries = { "CALLAZA_EF_SAPFORM_STAV", "CALLAZA_EF_SAPFORM_ODOS", "CALLAZA_EF_SAPFORM_VXML", "CALLAZA_EF_SAPFORM_GXML" };
			// Positions 1 to 4 place each entry after the previous one, so the last one created
			// lands at index 3.
			for (int i = 0; i < 4; i++) callaza_l_clsHandler.CALLAZA_m_CreateContextMenu(callaza_l_stEntries[i], "E" + i, true, i + 1);
			// A second create with an existing UID must not add a fifth entry, which the count of
			// 4 below checks.
			callaza_l_clsHandler.CALLAZA_m_CreateContextMenu(callaza_l_stEntries[0], "again", true, 1);
			Assert.Equal(4, callaza_l_oMenus.Count);
			Assert.Equal("CALLAZA_EF_SAPFORM_GXML", callaza_l_oMenus.Item(3).UID);
			foreach (string callaza_l_sEntry in callaza_l_stEntries) callaza_l_clsHandler.CALLAZA_m_RemoveContextMenu(callaza_l_sEntry);
			Assert.Equal(0, callaza_l_oMenus.Count);

			// The handler is private, so it is reached by reflection, and Invoke passes the event
			// and the handler's caller form as its two arguments.
			MethodInfo callaza_l_oHandle = typeof(CALLAZA.EFAKTURY.CALLAZA_SAPFORM).GetMethod("CALLAZA_m_HandleForm228_LoadF", BindingFlags.NonPublic | BindingFlags.Instance);
			TextWriter callaza_l_oOut = Console.Out;
			StringWriter callaza_l_oWriter = new StringWriter();
			Console.SetOut(callaza_l_oWriter);
			try
			{
				SAPbouiCOM.Form callaza_l_oForm = CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.OpenForm("228");
				SAPbouiCOM.ItemEvent callaza_l_oEvent = new SAPbouiCOM.ItemEvent { FormUID = callaza_l_oForm.UniqueID, FormTypeEx = "228" };
				callaza_l_oHandle.Invoke(callaza_l_clsHandler, new object[] { callaza_l_oEvent, callaza_l_clsHandler.CALLAZA_p_CallerForm });
				// The first call clears the add-on's caller form, so the second call below gets a
				// null caller and must not click again.
				Assert.Null(CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_CallerForm);
				callaza_l_oHandle.Invoke(callaza_l_clsHandler, new object[] { callaza_l_oEvent, callaza_l_clsHandler.CALLAZA_p_CallerForm });
			}
			finally
			{
				Console.SetOut(callaza_l_oOut);
			}
			// Splitting on the click text and subtracting one counts its occurrences, and exactly
			// one means only the first call clicked.
			Assert.Equal(1, callaza_l_oWriter.ToString().Split(new[] { "clicked 228.540002022" }, StringSplitOptions.None).Length - 1);
		}

		[Fact]
		public void EnabledAction_NothingWhenInactiveMessageWhenLoadFailed()
		{
			CALLAZA_TestHost.CALLAZA_m_Run("");
			MethodInfo callaza_l_oEnabled = typeof(CALLAZA.EFAKTURY.CALLAZA_SAPFORM).GetMethod("CALLAZA_m_EnabledAction", BindingFlags.NonPublic | BindingFlags.Instance);
			CALLAZA.CALLAZA_AddOn callaza_l_clsAddOn = CALLAZA_TestHost.CALLAZA_p_AddOn;
			// Queues one input line on the application before the calls below run.
			callaza_l_clsAddOn.CALLAZA_p_SboApplication.In = new StringReader("1\n");
			TextWriter callaza_l_oOut = Console.Out;
			StringWriter callaza_l_oWriter = new StringWriter();
			Console.SetOut(callaza_l_oWriter);
			try
			{
				callaza_l_clsAddOn.CALLAZA_p_AddOnActive = false;
				Assert.False((bool)callaza_l_oEnabled.Invoke(CALLAZA_m_Handler(), new object[] { true }));
				// When the add-on is inactive, the check returns false without writing anything.
				Assert.Equal("", callaza_l_oWriter.ToString());
				callaza_l_clsAddOn.CALLAZA_p_AddOnActive = true;
				// When the add-on is active but loading failed, the check still returns false, and
				// it writes the message that is asserted after the console is restored.
				callaza_l_clsAddOn.CALLAZA_p_AddOnWasAllOK = false;
				Assert.False((bool)callaza_l_oEnabled.Invoke(CALLAZA_m_Handler(), new object[] { true }));
			}
			finally
			{
				Console.SetOut(callaza_l_oOut);
			}
			Assert.Contains("Check that add-on \"CALLAZA e-Faktury\" is successfully loaded.", callaza_l_oWriter.ToString());
		}
	}
}

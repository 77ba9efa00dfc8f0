/*
 * Tests of the folder picker, which BPATHO opens as a WinForms dialog while the host script has
 * already returned. The test therefore polls Application.OpenForms for the dialog and drives it
 * through Invoke on the dialog's own thread. It then polls the edit for the chosen path, and
 * checks that a cancelled dialog leaves the path unchanged.
 */
using System;
using System.Threading;
using Xunit;
using WinForms = System.Windows.Forms;

namespace CALLAZA.Tests
{
	public class CALLAZA_Pickers_Tests
	{
		[Fact]
		public void FolderPicker_BlocksCloseThenFillsTheEdit()
		{
			CALLAZA_TestHost.CALLAZA_m_Run("menu CALLAZA_FDEFNAS\npress 1\npress CALLAZA_BPATHO\n");
			SAPbouiCOM.Form callaza_l_oForm = CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.ActiveForm;
			WinForms.Form callaza_l_oDialog = CALLAZA_m_WaitForDialog();
			// While the dialog is open, closing the settings window is refused, so one form
			// remains.
			callaza_l_oForm.Close();
			Assert.Equal(1, CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Count);
			// The dialog's controls belong to its own thread, so the node selection and the OK
			// press run through Invoke.
			callaza_l_oDialog.Invoke(new Action(() =>
			{
				foreach (WinForms.Control callaza_l_oControl in callaza_l_oDialog.Controls)
				{
					if (callaza_l_oControl is WinForms.TreeView) ((WinForms.TreeView)callaza_l_oControl).SelectedNode = ((WinForms.TreeView)callaza_l_oControl).Nodes[0];
				}
				callaza_l_oDialog.AcceptButton.PerformClick();
			}));
			string callaza_l_sValue = "";
			// The edit is filled asynchronously, so it is polled for up to ten seconds, 100 times
			// at 100 ms.
			for (int i = 0; i < 100 && callaza_l_sValue == ""; i++)
			{
				Thread.Sleep(100);
				callaza_l_sValue = ((SAPbouiCOM.EditText)callaza_l_oForm.Items.Item("CALLAZA_EPATHO").Specific).Value;
			}
			Assert.NotEqual("", callaza_l_sValue);
			Assert.Equal(SAPbouiCOM.BoFormMode.fm_UPDATE_MODE, callaza_l_oForm.Mode);

			// A cancelled dialog keeps the folder in the edit.
			CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.In = new System.IO.StringReader("press CALLAZA_BPATHO\n");
			CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Run();
			callaza_l_oDialog = CALLAZA_m_WaitForDialog();
			callaza_l_oDialog.Invoke(new Action(() => callaza_l_oDialog.CancelButton.PerformClick()));
			for (int i = 0; i < 50 && WinForms.Application.OpenForms.Count > 0; i++) Thread.Sleep(100);
			// After the dialog is gone, a further half second gives any late write a chance to
			// show before the value is compared.
			Thread.Sleep(500);
			Assert.Equal(callaza_l_sValue, ((SAPbouiCOM.EditText)callaza_l_oForm.Items.Item("CALLAZA_EPATHO").Specific).Value);
		}

		private static WinForms.Form CALLAZA_m_WaitForDialog()
		{
			WinForms.Form callaza_l_oDialog = null;
			// The dialog is awaited for up to twenty seconds, 200 times at 100 ms, before the
			// assert fails.
			for (int i = 0; i < 200 && callaza_l_oDialog == null; i++)
			{
				Thread.Sleep(100);
				if (WinForms.Application.OpenForms.Count > 0) callaza_l_oDialog = WinForms.Application.OpenForms[0];
			}
			Assert.NotNull(callaza_l_oDialog);
			return callaza_l_oDialog;
		}
	}
}

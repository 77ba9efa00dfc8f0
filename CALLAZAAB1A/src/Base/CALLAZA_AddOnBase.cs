using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace CALLAZA.Base.AddOn
{
	/// <summary>
	/// Base add-on class: connection to the host, the add-on's settings and paths, and the dialogs
	/// and windows that the add-on opens.
	/// </summary>
	public class CALLAZA_AddOn
	{
		public SAPbouiCOM.Application CALLAZA_p_SboApplication { get; set; }
		public SAPbobsCOM.Company CALLAZA_p_SboCompany { get; set; }
		public string CALLAZA_p_AddOnCode { get; set; } = "";
		public string CALLAZA_p_AddOnName { get; set; } = "";
		public string CALLAZA_p_AddOnVersion { get; set; } = "";
		public string CALLAZA_p_PrefixNamespace { get; set; } = "";
		public string CALLAZA_p_GlobalTablePrefix { get; set; } = "";
		public string CALLAZA_p_MessagesLng { get; set; } = "EN";
		public string CALLAZA_p_CompanyICO { get; set; } = "";
		public string CALLAZA_p_CompanyName { get; set; } = "";
		public string CALLAZA_p_HomeCountry { get; set; } = "";
		public string CALLAZA_p_SBOInstallationNumber { get; set; } = "";
		public string CALLAZA_p_SBOSystemNumber { get; set; } = "";
		public string CALLAZA_p_SBOHardwareKeyNumber { get; set; } = "";
		public bool CALLAZA_p_AddOnActive { get; set; }
		public bool CALLAZA_p_AddOnWasAllOK { get; set; }
		public CALLAZA_AddOn CALLAZA_p_MainAddOn { get; set; }
		/// <summary>Folder of the add-on's files: Layouts, Sql, Templates, texts.</summary>
		public string CALLAZA_p_DataDirectoryPath { get; set; } = "";
		public string CALLAZA_p_SqlSourceExtension { get; set; } = ".xml";

		public string CALLAZA_p_SqlSourceDirectoryPath
		{
			get { return Path.Combine(CALLAZA_p_DataDirectoryPath, "Sql") + Path.DirectorySeparatorChar; }
		}

		public string CALLAZA_p_LayoutDirectoryPath
		{
			get { return Path.Combine(CALLAZA_p_DataDirectoryPath, "Layouts") + Path.DirectorySeparatorChar; }
		}

		public string CALLAZA_p_TemplatesDirectoryPath
		{
			get { return Path.Combine(CALLAZA_p_DataDirectoryPath, "Templates") + Path.DirectorySeparatorChar; }
		}

		/// <summary>
		/// Shows a folder dialog and returns the chosen folder, or "" when cancelled.
		/// </summary>
		public string CALLAZA_m_FolderBrowserDialog(Environment.SpecialFolder callaza_a_eRoot, string callaza_a_sDescription)
		{
			using (FolderBrowserDialog callaza_l_oDialog = new FolderBrowserDialog())
			{
				callaza_l_oDialog.RootFolder = callaza_a_eRoot;
				callaza_l_oDialog.Description = callaza_a_sDescription;
				return callaza_l_oDialog.ShowDialog() == DialogResult.OK ? callaza_l_oDialog.SelectedPath : "";
			}
		}

		/// <summary>
		/// Shows a file dialog in the folder and returns the chosen file, or "" when cancelled.
		/// </summary>
		public string CALLAZA_m_OpenFileDialog(string callaza_a_sDirectory, string callaza_a_sFilter, string callaza_a_sExtension)
		{
			using (OpenFileDialog callaza_l_oDialog = new OpenFileDialog())
			{
				callaza_l_oDialog.InitialDirectory = callaza_a_sDirectory;
				callaza_l_oDialog.Filter = callaza_a_sFilter + "|*." + callaza_a_sExtension;
				callaza_l_oDialog.DefaultExt = callaza_a_sExtension;
				return callaza_l_oDialog.ShowDialog() == DialogResult.OK ? callaza_l_oDialog.FileName : "";
			}
		}
	}
}

using System;
using System.Collections;
using CALLAZA.Base.Form;

namespace CALLAZA
{
	/// <summary>
	/// The add-on class that the windows and the business class take: its business object, the
	/// settings that the windows re-read, and the state shared between windows.
	/// </summary>
	public class CALLAZA_AddOn : CALLAZA.Base.AddOn.CALLAZA_AddOn
	{
		private CALLAZA.AB1A.CALLAZA_Bussiness callaza_i_clsBussiness;
		private ArrayList callaza_i_alForms = new ArrayList();

		#region Properties

		public CALLAZA.AB1A.CALLAZA_Bussiness CALLAZA_p_Bussiness
		{
			get { return callaza_i_clsBussiness; }
			set { callaza_i_clsBussiness = value; }
		}

		/// <summary>Window that asked for a host window, read by the handler of host windows.</summary>
		public CALLAZA_Form CALLAZA_p_CallerForm { get; set; }
		/// <summary>UID of the host window of the last right-click.</summary>
		public string CALLAZA_p_SAPFormUID { get; set; } = "";
		public string CALLAZA_p_PostarPreOdoslanie { get; set; } = "";
		public string CALLAZA_p_KontrolaOpravneni { get; set; } = "";
		public string CALLAZA_p_RezimSpracovania { get; set; } = "";

		/// <summary>Windows of the add-on that receive the host's events.</summary>
		public ArrayList CALLAZA_p_Forms
		{
			get { return callaza_i_alForms; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates the window class of that name (namespace CALLAZA.EFAKTURY) with its parent,
		/// loads its layout and shows it.
		/// </summary>
		public CALLAZA_Form CALLAZA_m_CreateForm(string callaza_a_sFormName, object callaza_a_ParentObject, bool callaza_a_bShow)
		{
			try
			{
				Type callaza_l_oType = null;
				foreach (System.Reflection.Assembly callaza_l_oAssembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					callaza_l_oType = callaza_l_oAssembly.GetType("CALLAZA.EFAKTURY." + callaza_a_sFormName) ?? callaza_l_oType;
				}
				CALLAZA_Form callaza_l_clsForm = (CALLAZA_Form)Activator.CreateInstance(callaza_l_oType, this, callaza_a_sFormName, callaza_a_ParentObject);
				callaza_l_clsForm.CALLAZA_m_LoadLayout(callaza_a_bShow);
				return callaza_l_clsForm;
			}
			catch (Exception callaza_err)
			{
				throw new Exception("CALLAZA_AddOn.CALLAZA_m_CreateForm :: " + (callaza_err.InnerException ?? callaza_err).Message);
			}
		}

		#endregion
	}
}

using System;

namespace CALLAZA.Base.LIC
{
	/// <summary>
	/// Licence state of the add-on, as the host's licence service answers it.
	/// </summary>
	public static class CALLAZA_Licence
	{
		public static bool CALLAZA_m_IsPermitted(CALLAZA.Base.AddOn.CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sModul)
		{
			return callaza_a_clsAddOn.CALLAZA_p_SboApplication.m_IsLicensed(callaza_a_clsAddOn.CALLAZA_p_AddOnCode, callaza_a_sModul);
		}
	}
}

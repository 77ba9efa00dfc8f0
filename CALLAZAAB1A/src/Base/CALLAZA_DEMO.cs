using System;
using CALLAZA.Base.Form;

namespace CALLAZA.Base
{
	/// <summary>
	/// Demo check: the add-on works only when its licence holds it.
	/// </summary>
	public static class CALLAZA_DEMO
	{
		public static bool CALLAZA_m_CheckDemo(CALLAZA_Form callaza_a_clsForm, CALLAZA.Base.Bussiness.CALLAZA_Bussiness callaza_a_clsBussiness, out string callaza_a_sErrMsg)
		{
			callaza_a_sErrMsg = "";
			if (CALLAZA.Base.LIC.CALLAZA_Licence.CALLAZA_m_IsPermitted(callaza_a_clsBussiness.CALLAZA_p_AddOn, "")) return true;
			callaza_a_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_a_clsBussiness.CALLAZA_p_AddOn.CALLAZA_p_AddOnCode, "CALLAZA_DEMO", "CALLAZA_m_CheckDemo_01");
			return false;
		}
	}
}

/*
 * Subscribes to the host application's item and right-click events at construction. Each event
 * goes to the add-on window whose host form has the event's form UID, and to the handler given for
 * host windows when none matches. Exceptions from a handler are shown in a message box and do not
 * reach the host.
 */
using System;
using SAPbouiCOM;
using CALLAZA.Base.Form;

namespace CALLAZA.Base.Events
{
	/// <summary>
	/// Takes the host's events and hands them to the add-on's windows: a window's own events to
	/// that window, the events of the host's windows to the handler of host windows.
	/// </summary>
	public class CALLAZA_Events
	{
		private CALLAZA.CALLAZA_AddOn callaza_i_clsAddOn;
		private CALLAZA_Form callaza_i_clsSapFormHandler;

		public CALLAZA_Events(CALLAZA.CALLAZA_AddOn callaza_a_clsAddOn, CALLAZA_Form callaza_a_clsSapFormHandler)
		{
			callaza_i_clsAddOn = callaza_a_clsAddOn;
			callaza_i_clsSapFormHandler = callaza_a_clsSapFormHandler;
			callaza_a_clsAddOn.CALLAZA_p_SboApplication.ItemEvent += CALLAZA_m_ItemEvent;
			callaza_a_clsAddOn.CALLAZA_p_SboApplication.RightClickEvent += CALLAZA_m_RightClickEvent;
		}

		private CALLAZA_Form CALLAZA_m_FindForm(string callaza_a_sFormUID)
		{
			foreach (CALLAZA_Form callaza_l_clsForm in callaza_i_clsAddOn.CALLAZA_p_Forms.ToArray())
			{
				// Windows without a loaded layout have no host form and are skipped; the first
				// window with a matching UID wins.
				if (callaza_l_clsForm.CALLAZA_p_SboForm != null && callaza_l_clsForm.CALLAZA_p_SboForm.UniqueID == callaza_a_sFormUID) return callaza_l_clsForm;
			}
			return callaza_i_clsSapFormHandler;
		}

		private void CALLAZA_m_ItemEvent(string FormUID, ref ItemEvent pVal, out bool BubbleEvent)
		{
			// Set before the call, so the event still passes on to the host when the handler
			// throws before assigning it.
			BubbleEvent = true;
			try
			{
				CALLAZA_m_FindForm(FormUID).CALLAZA_m_ItemEvent(ref pVal, out BubbleEvent);
			}
			catch (Exception callaza_err)
			{
				callaza_i_clsAddOn.CALLAZA_p_SboApplication.MessageBox(callaza_err.Message, 1, "", "", "");
			}
		}

		private void CALLAZA_m_RightClickEvent(ref ContextMenuInfo eventInfo, out bool BubbleEvent)
		{
			BubbleEvent = true;
			try
			{
				CALLAZA_m_FindForm(eventInfo.FormUID).CALLAZA_m_RightClickEvent(ref eventInfo, out BubbleEvent);
			}
			catch (Exception callaza_err)
			{
				callaza_i_clsAddOn.CALLAZA_p_SboApplication.MessageBox(callaza_err.Message, 1, "", "", "");
			}
		}
	}
}

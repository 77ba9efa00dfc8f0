/*
 * Base for the add-on's windows. The constructor registers the window in the add-on's list.
 * Loading the layout creates the host form, wraps its items, marks the mandatory ones from the
 * layout XML and then calls the form-load override. Host events enter through the item and
 * right-click entry points, which switch on event type and phase into virtual handlers for
 * subclasses to override. The default after-close handler takes the window out of the list again.
 */
using System;
using System.Data;
using System.Xml;
using SAPbouiCOM;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.Record;

namespace CALLAZA.Base.Form
{
	/// <summary>
	/// Window base: loads the window's layout, keeps its items and data, and routes the host's
	/// events into the overrides of the windows.
	/// </summary>
	public class CALLAZA_Form
	{
		private CALLAZA.CALLAZA_AddOn callaza_i_clsAddOn;
		private string callaza_i_sFormName;
		private object callaza_i_oParentObject;
		private SAPbouiCOM.Form callaza_i_oSboForm;
		private CALLAZA_Items callaza_i_clsItems;
		/// <summary>
		/// The first item whose alias is Code, set during layout load; it stays null when no item
		/// has that alias.
		/// </summary>
		private CALLAZA_Item callaza_i_clsPrimaryKeyItem;
		private CALLAZA_DataSupply callaza_i_clsFormDataSupply;
		private CALLAZA_FormDataProcess callaza_i_clsFormDataProcess;
		private CALLAZA_AdditiveValues callaza_i_clsAdditiveValues = new CALLAZA_AdditiveValues();

		/// <summary>
		/// Registers the window before any layout is loaded, so its host form stays null until the
		/// layout load and event routing skips it until then.
		/// </summary>
		public CALLAZA_Form(CALLAZA.CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
		{
			callaza_i_clsAddOn = callaza_a_clsAddOn;
			callaza_i_sFormName = callaza_a_sFormName;
			callaza_i_oParentObject = callaza_a_ParentObject;
			callaza_i_clsItems = new CALLAZA_Items(this);
			// Each window gets its own data supply bound to itself and to the add-on's business
			// object, so column names map onto this window's items.
			callaza_i_clsFormDataSupply = new CALLAZA_DataSupply(callaza_a_clsAddOn.CALLAZA_p_Bussiness, this);
			callaza_i_clsFormDataProcess = new CALLAZA_FormDataProcess(this);
			callaza_a_clsAddOn.CALLAZA_p_Forms.Add(this);
		}

		#region Properties

		internal CALLAZA.CALLAZA_AddOn CALLAZA_p_AddOn { get { return callaza_i_clsAddOn; } }
		public string CALLAZA_p_FormName { get { return callaza_i_sFormName; } }
		public object CALLAZA_p_ParentObject { get { return callaza_i_oParentObject; } }
		public SAPbouiCOM.Application CALLAZA_p_SboApplication { get { return callaza_i_clsAddOn.CALLAZA_p_SboApplication; } }
		public SAPbouiCOM.Form CALLAZA_p_SboForm { get { return callaza_i_oSboForm; } }
		public CALLAZA_Items CALLAZA_p_Items { get { return callaza_i_clsItems; } }
		public CALLAZA_Item CALLAZA_p_PrimaryKeyItem { get { return callaza_i_clsPrimaryKeyItem; } }
		public CALLAZA_DataSupply CALLAZA_p_FormDataSupply { get { return callaza_i_clsFormDataSupply; } }
		public CALLAZA_FormDataProcess CALLAZA_p_FormDataProcess { get { return callaza_i_clsFormDataProcess; } }
		public CALLAZA_AdditiveValues CALLAZA_p_AdditiveValues { get { return callaza_i_clsAdditiveValues; } }

		public string CALLAZA_p_SqlSourceFileName
		{
			get { return callaza_i_clsAddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + callaza_i_clsAddOn.CALLAZA_p_SqlSourceExtension; }
		}

		/// <summary>Shared through the add-on, so every window reads the same caller.</summary>
		public CALLAZA_Form CALLAZA_p_CallerForm
		{
			get { return callaza_i_clsAddOn.CALLAZA_p_CallerForm; }
			set { callaza_i_clsAddOn.CALLAZA_p_CallerForm = value; }
		}

		public CALLAZA_Items CALLAZA_p_ItemsChanged
		{
			get
			{
				// Builds a new collection on every read that holds only the items marked changed;
				// it is empty when none are.
				CALLAZA_Items callaza_l_clsItems = new CALLAZA_Items(this);
				foreach (CALLAZA_Item callaza_l_clsItem in callaza_i_clsItems)
				{
					if (callaza_l_clsItem.CALLAZA_p_ValueChanged) callaza_l_clsItems.CALLAZA_m_Add(callaza_l_clsItem);
				}
				return callaza_l_clsItems;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the layout (Layouts/FORMNAME.xml), its items and their mandatory flags (attribute
		/// mandatory="Y", message from the label named by attribute label), then the form load.
		/// </summary>
		public void CALLAZA_m_LoadLayout(bool callaza_a_bShow)
		{
			// The same file feeds the host's loader and the XML scan below, so uids in the XML
			// must match the items the host creates.
			string callaza_l_sPath = callaza_i_clsAddOn.CALLAZA_p_LayoutDirectoryPath + callaza_i_sFormName + ".xml";
			callaza_i_oSboForm = CALLAZA_p_SboApplication.LoadForm(callaza_l_sPath);
			callaza_i_oSboForm.Visible = callaza_a_bShow;
			XmlDocument callaza_l_oDoc = new XmlDocument();
			callaza_l_oDoc.Load(callaza_l_sPath);
			foreach (SAPbouiCOM.Item callaza_l_oItem in callaza_i_oSboForm.Items)
			{
				CALLAZA_Item callaza_l_clsItem = new CALLAZA_Item(callaza_l_oItem);
				callaza_i_clsItems.CALLAZA_m_Add(callaza_l_clsItem);
				// Only the first item with the Code alias becomes the key; later ones stay plain
				// items.
				if (callaza_i_clsPrimaryKeyItem == null && callaza_l_oItem.Alias == "Code") callaza_i_clsPrimaryKeyItem = callaza_l_clsItem;
			}
			foreach (XmlElement callaza_l_oNode in callaza_l_oDoc.SelectNodes("/form/item[@mandatory='Y']"))
			{
				// Each mandatory uid, and each label uid, must name an item of the loaded form,
				// because the lookups are used directly.
				CALLAZA_Item callaza_l_clsItem = callaza_i_clsItems[callaza_l_oNode.GetAttribute("uid")];
				callaza_l_clsItem.CALLAZA_p_Mandatory = true;
				// The message is the label's caption plus a colon, so caption Name gives "Name:".
				// While the message is empty, the mandatory check lists the item UID instead.
				if (callaza_l_oNode.HasAttribute("label")) callaza_l_clsItem.CALLAZA_p_MandatoryErrMsg = callaza_i_clsItems[callaza_l_oNode.GetAttribute("label")].CALLAZA_p_SboStaticText.Caption + ":";
			}
			// Runs after items and mandatory flags are in place, so overrides can rely on them.
			CALLAZA_m_FormLoadEvent();
		}

		public void CALLAZA_m_SwitchToolBarIcons(bool callaza_a_bFind, bool callaza_a_bAdd, bool callaza_a_bFirst, bool callaza_a_bPrevious, bool callaza_a_bNext, bool callaza_a_bLast)
		{
			// Each flag enables or disables one menu entry of this window, named by its host menu
			// ID.
			callaza_i_oSboForm.EnableMenu("1281", callaza_a_bFind);
			callaza_i_oSboForm.EnableMenu("1282", callaza_a_bAdd);
			callaza_i_oSboForm.EnableMenu("1290", callaza_a_bFirst);
			callaza_i_oSboForm.EnableMenu("1289", callaza_a_bPrevious);
			callaza_i_oSboForm.EnableMenu("1288", callaza_a_bNext);
			callaza_i_oSboForm.EnableMenu("1291", callaza_a_bLast);
		}

		public void CALLAZA_m_SwitchItemEnable(string callaza_a_sItemUID, bool callaza_a_bEnable)
		{
			callaza_i_oSboForm.Items.Item(callaza_a_sItemUID).Enabled = callaza_a_bEnable;
		}

		/// <summary>
		/// Fills the combo's valid values from a SELECT of value and description.
		/// </summary>
		public void CALLAZA_m_SetItemValidValuesDB(ComboBox callaza_a_oCombo, string callaza_a_sSelect, bool callaza_a_bEmptyValue)
		{
			while (callaza_a_oCombo.ValidValues.Count > 0) callaza_a_oCombo.ValidValues.Remove(0, BoSearchKey.psk_Index);
			// Added before the database rows, so the empty choice leads the list.
			if (callaza_a_bEmptyValue) callaza_a_oCombo.ValidValues.Add("", "");
			foreach (DataRow callaza_l_oRow in callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_a_sSelect).Rows)
			{
				// Column 0 is the value. Column 1 is the description, or column 0 again when the
				// SELECT returns only one column.
				callaza_a_oCombo.ValidValues.Add(callaza_l_oRow[0].ToString(), callaza_l_oRow[callaza_l_oRow.Table.Columns.Count > 1 ? 1 : 0].ToString());
			}
		}

		public void CALLAZA_m_ModeOk()
		{
			callaza_i_oSboForm.Mode = BoFormMode.fm_OK_MODE;
		}

		public void CALLAZA_m_ModeUpdate()
		{
			// Only OK mode moves to update mode; add and find modes stay as they are.
			if (callaza_i_oSboForm.Mode == BoFormMode.fm_OK_MODE) callaza_i_oSboForm.Mode = BoFormMode.fm_UPDATE_MODE;
		}

		public void CALLAZA_m_RemoveContextMenu(string callaza_a_sMenuUID)
		{
			Menus callaza_l_oMenus = CALLAZA_p_SboApplication.Menus.Item("1280").SubMenus;
			// The removal runs only when the entry exists under menu 1280, so repeated calls do
			// nothing.
			if (callaza_l_oMenus.Exists(callaza_a_sMenuUID)) callaza_l_oMenus.RemoveEx(callaza_a_sMenuUID);
		}

		/// <summary>
		/// Routes an item or form event of the host to the handler of its type and phase.
		/// </summary>
		public void CALLAZA_m_ItemEvent(ref ItemEvent pVal, out bool BubbleEvent)
		{
			// This default lets the event through for event types without a case and for phases a
			// case ignores.
			BubbleEvent = true;
			switch (pVal.EventType)
			{
				case BoEventTypes.et_ITEM_PRESSED:
					if (pVal.BeforeAction) CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent); else CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
					break;
				case BoEventTypes.et_VALIDATE:
					if (pVal.BeforeAction) CALLAZA_m_VALIDATE_BeforeActionTRUE(ref pVal, out BubbleEvent); else CALLAZA_m_VALIDATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
					break;
				case BoEventTypes.et_COMBO_SELECT:
					// Combo select, form load and resize reach only their after-phase handler, and
					// click only its before-phase handler.
					if (!pVal.BeforeAction) CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref pVal, out BubbleEvent);
					break;
				case BoEventTypes.et_CLICK:
					if (pVal.BeforeAction) CALLAZA_m_CLICK_BeforeActionTRUE(ref pVal, out BubbleEvent);
					break;
				case BoEventTypes.et_FORM_LOAD:
					if (!pVal.BeforeAction) CALLAZA_m_FORM_LOAD_BeforeActionFALSE(ref pVal, out BubbleEvent);
					break;
				case BoEventTypes.et_FORM_RESIZE:
					if (!pVal.BeforeAction) CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref pVal, out BubbleEvent);
					break;
				case BoEventTypes.et_FORM_CLOSE:
					if (pVal.BeforeAction) CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref pVal, out BubbleEvent); else CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref pVal, out BubbleEvent);
					break;
			}
		}

		public void CALLAZA_m_RightClickEvent(ref ContextMenuInfo ContextMenuInfo, out bool BubbleEvent)
		{
			// The before phase goes to the one handler and the after phase to the other; each
			// handler must assign BubbleEvent itself.
			if (ContextMenuInfo.BeforeAction) CALLAZA_m_RIGHT_CLICK_BeforeActionTRUE(ref ContextMenuInfo, out BubbleEvent); else CALLAZA_m_RIGHT_CLICK_BeforeActionFALSE(ref ContextMenuInfo, out BubbleEvent);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Called at the end of layout load, not by a host event.
		/// </summary>
		protected virtual void CALLAZA_m_FormLoadEvent() { }
		protected virtual void CALLAZA_m_FORM_LOAD_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
		protected virtual void CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
		protected virtual void CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
		protected virtual void CALLAZA_m_VALIDATE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
		protected virtual void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
		protected virtual void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
		protected virtual void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
		protected virtual void CALLAZA_m_CLICK_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }
		protected virtual void CALLAZA_m_FORM_CLOSE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent) { BubbleEvent = true; }

		/// <summary>
		/// An override that skips this base call must remove the window itself, or the window stays
		/// in the add-on's list.
		/// </summary>
		protected virtual void CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
		{
			BubbleEvent = true;
			callaza_i_clsAddOn.CALLAZA_p_Forms.Remove(this);
		}

		protected virtual void CALLAZA_m_RIGHT_CLICK_BeforeActionTRUE(ref ContextMenuInfo ContextMenuInfo, out bool BubbleEvent) { BubbleEvent = true; }
		protected virtual void CALLAZA_m_RIGHT_CLICK_BeforeActionFALSE(ref ContextMenuInfo ContextMenuInfo, out bool BubbleEvent) { BubbleEvent = true; }

		#endregion
	}
}

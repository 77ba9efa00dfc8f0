/*
 * Wraps host UI items so window code can read and write them as strings, and keeps a per-window
 * list that finds them by UID. The value setter marks an item as changed only when the new value
 * differs from the current one. The trimmed and combo-description views both go through that same
 * value. The list keeps items in the order they were added, and its indexer throws, naming the
 * window, when a UID is absent.
 */
using System;
using System.Collections;
using SAPbouiCOM;

namespace CALLAZA.Base.Form
{
	/// <summary>
	/// One item of a window: its value, its column, and its changed and mandatory state.
	/// </summary>
	public class CALLAZA_Item
	{
		private Item callaza_i_oSboItem;

		public CALLAZA_Item(Item callaza_a_oSboItem)
		{
			callaza_i_oSboItem = callaza_a_oSboItem;
		}

		public string CALLAZA_p_ItemUID { get { return callaza_i_oSboItem.UniqueID; } }
		public Item CALLAZA_p_SboItem { get { return callaza_i_oSboItem; } }
		public StaticText CALLAZA_p_SboStaticText { get { return (StaticText)callaza_i_oSboItem.Specific; } }
		/// <summary>Column of the item's table (U_... or Code), "" when the item is unbound.</summary>
		public string CALLAZA_p_ColumnName { get { return callaza_i_oSboItem.Alias; } }
		/// <summary>
		/// Only the value setter sets this to true, and nothing in this file sets it back to false.
		/// </summary>
		public bool CALLAZA_p_ValueChanged { get; set; }
		public bool CALLAZA_p_Mandatory { get; set; }
		public string CALLAZA_p_MandatoryErrMsg { get; set; } = "";

		public string CALLAZA_p_Value
		{
			get { return ((ItemSpecific)callaza_i_oSboItem.Specific).Value ?? ""; }
			set
			{
				// The comparison is exact after null becomes "". Setting null on an empty item
				// marks nothing, while current "A" set to "A " counts as a change.
				if (CALLAZA_p_Value != (value ?? "")) CALLAZA_p_ValueChanged = true;
				((ItemSpecific)callaza_i_oSboItem.Specific).Value = value ?? "";
			}
		}

		/// <summary>Value trimmed of the padding that database columns may add.</summary>
		public string CALLAZA_p_ValueConverted
		{
			get { return CALLAZA_p_Value.Trim(); }
			// The trimmed value is compared with the untrimmed current one. A column value "A  "
			// set to "A" therefore marks the item as changed.
			set { CALLAZA_p_Value = value == null ? "" : value.Trim(); }
		}

		public string CALLAZA_p_ComboDescription
		{
			get
			{
				// The key looked up is the raw, untrimmed value. A null result gives "".
				ValidValue callaza_l_oValue = ((ItemSpecific)callaza_i_oSboItem.Specific).ValidValues.Item(CALLAZA_p_Value);
				return callaza_l_oValue == null ? "" : callaza_l_oValue.Description;
			}
		}
	}

	/// <summary>
	/// Items of a window, by UID.
	/// </summary>
	public class CALLAZA_Items : IEnumerable
	{
		private ArrayList callaza_i_alItems = new ArrayList();
		private CALLAZA_Form callaza_i_clsForm;

		public CALLAZA_Items(CALLAZA_Form callaza_a_clsForm)
		{
			callaza_i_clsForm = callaza_a_clsForm;
		}

		public int Count { get { return callaza_i_alItems.Count; } }

		public CALLAZA_Item this[string callaza_a_sItemUID]
		{
			get
			{
				foreach (CALLAZA_Item callaza_l_clsItem in callaza_i_alItems)
				{
					// This is a linear search, so with duplicate UIDs the first item added wins.
					if (callaza_l_clsItem.CALLAZA_p_ItemUID == callaza_a_sItemUID) return callaza_l_clsItem;
				}
				throw new Exception(callaza_i_clsForm.CALLAZA_p_FormName + " :: item " + callaza_a_sItemUID + " not found");
			}
		}

		public void CALLAZA_m_Add(CALLAZA_Item callaza_a_clsItem)
		{
			callaza_i_alItems.Add(callaza_a_clsItem);
		}

		public IEnumerator GetEnumerator()
		{
			return callaza_i_alItems.GetEnumerator();
		}
	}
}

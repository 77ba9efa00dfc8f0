// Stand-in for SAP Business One's UI API (SAPbouiCOM): windows, items, data sources, menus and
// events kept in memory, with only the members that the add-on calls. Not the host itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace SAPbouiCOM
{
    public enum BoFormMode { fm_FIND_MODE = 0, fm_OK_MODE = 1, fm_UPDATE_MODE = 2, fm_ADD_MODE = 3 }
    public enum BoExpandType { et_ValueOnly = 0, et_DescriptionOnly = 1, et_ValueDescription = 2 }
    public enum BoSearchKey { psk_Index = 0, psk_ByValue = 1, psk_ByDescription = 2 }
    public enum BoMenuType { mt_STRING = 0, mt_POPUP = 2 }
    public enum BoCreatableObjectType { cot_MenuCreationParams = 0 }
    public enum BoCellClickType { ct_Regular = 0 }
    public enum BoEventTypes { et_ITEM_PRESSED = 1, et_VALIDATE = 10, et_COMBO_SELECT = 5, et_CLICK = 6, et_FORM_LOAD = 16, et_FORM_CLOSE = 17, et_FORM_RESIZE = 20, et_MENU_CLICK = 32, et_RIGHT_CLICK = 50 }

    public class ItemEvent
    {
        public string FormUID = "", ItemUID = "", FormTypeEx = "";
        public BoEventTypes EventType;
        public bool BeforeAction, ItemChanged;
        public int FormMode;
    }

    /// <summary>The running host's numbers, read from host.ini beside the stand-in.</summary>
    public class Company
    {
        public string InstallationId = "", SystemId = "", HardwareKey = "";

        public Company()
        {
            foreach (string sLine in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "host.ini")))
            {
                string[] stParts = sLine.Split(new[] { '=' }, 2);
                if (stParts.Length < 2) continue;
                switch (stParts[0].Trim())
                {
                    case "InstallationId": InstallationId = stParts[1].Trim(); break;
                    case "SystemId": SystemId = stParts[1].Trim(); break;
                    case "HardwareKey": HardwareKey = stParts[1].Trim(); break;
                }
            }
        }
    }

    public class ContextMenuInfo
    {
        public string FormUID = "", ItemUID = "";
        public BoEventTypes EventType = BoEventTypes.et_RIGHT_CLICK;
        public bool BeforeAction;
    }

    public class MenuEvent
    {
        public string MenuUID = "";
        public bool BeforeAction;
    }

    public delegate void _IApplicationEvents_ItemEventEventHandler(string FormUID, ref ItemEvent pVal, out bool BubbleEvent);
    public delegate void _IApplicationEvents_MenuEventEventHandler(ref MenuEvent pVal, out bool BubbleEvent);
    public delegate void _IApplicationEvents_RightClickEventEventHandler(ref ContextMenuInfo eventInfo, out bool BubbleEvent);

    public class MenuCreationParams
    {
        public BoMenuType Type;
        public string UniqueID = "", String = "";
        public bool Enabled = true;
        public int Position = -1;
    }

    public class MenuItem
    {
        public string UID = "", String = "";
        public bool Enabled = true;
        public Menus SubMenus = new Menus();
    }

    public class Menus : IEnumerable
    {
        private readonly List<MenuItem> m_lItems = new List<MenuItem>();
        public int Count { get { return m_lItems.Count; } }
        public bool Exists(string sUID) { return Find(sUID) != null; }
        public MenuItem Item(object oIndex)
        {
            MenuItem oItem = oIndex is int ? m_lItems[(int)oIndex] : Find(oIndex.ToString());
            if (oItem == null) throw new Exception("Menu " + oIndex + " not found");
            return oItem;
        }
        public MenuItem AddEx(MenuCreationParams oParams)
        {
            if (Exists(oParams.UniqueID)) throw new Exception("Menu " + oParams.UniqueID + " already exists");
            MenuItem oItem = new MenuItem { UID = oParams.UniqueID, String = oParams.String, Enabled = oParams.Enabled };
            int iPos = oParams.Position < 1 || oParams.Position > m_lItems.Count ? m_lItems.Count : oParams.Position - 1;
            m_lItems.Insert(iPos, oItem);
            return oItem;
        }
        public void Remove(MenuItem oItem) { m_lItems.Remove(oItem); }
        public void RemoveEx(string sUID) { m_lItems.Remove(Item(sUID)); }
        public MenuItem Find(string sUID)
        {
            foreach (MenuItem oItem in m_lItems)
            {
                if (oItem.UID == sUID) return oItem;
            }
            return null;
        }
        public IEnumerator GetEnumerator() { return new List<MenuItem>(m_lItems).GetEnumerator(); }
    }

    public class ValidValue { public string Value = "", Description = ""; }

    public class ValidValues : IEnumerable
    {
        private readonly List<ValidValue> m_lValues = new List<ValidValue>();
        public int Count { get { return m_lValues.Count; } }
        public ValidValue Item(object oIndex) { return oIndex is int ? m_lValues[(int)oIndex] : m_lValues.Find(v => v.Value == oIndex.ToString()); }
        public void Add(string sValue, string sDescription) { m_lValues.Add(new ValidValue { Value = sValue, Description = sDescription }); }
        /// <summary>
        /// This ignores eKey: an int removes by position and anything else by Value, so
        /// psk_ByDescription still matches on Value. SAP's ValidValues.Remove applies the search
        /// key it is given.
        /// </summary>
        public void Remove(object oIndex, BoSearchKey eKey) { m_lValues.Remove(Item(oIndex)); }
        public IEnumerator GetEnumerator() { return m_lValues.GetEnumerator(); }
    }

    public class UserDataSource
    {
        public string UID = "", ValueEx = "";
        public int Length = 254;
    }

    public class UserDataSources
    {
        private readonly Dictionary<string, UserDataSource> m_dSources = new Dictionary<string, UserDataSource>();
        public UserDataSource Add(string sUID, int iLength)
        {
            UserDataSource oSource = new UserDataSource { UID = sUID, Length = iLength };
            m_dSources[sUID] = oSource;
            return oSource;
        }
        public UserDataSource Item(object oUID)
        {
            UserDataSource oSource;
            if (!m_dSources.TryGetValue(oUID.ToString(), out oSource)) throw new Exception("Data source " + oUID + " not found");
            return oSource;
        }
    }

    public class DataSources { public UserDataSources UserDataSources = new UserDataSources(); }

    /// <summary>Value holder of an item: edit, combo, check box, static text, button or folder.</summary>
    public class ItemSpecific
    {
        internal Item m_oItem;
        public string Caption = "";
        public string ValOn = "Y", ValOff = "N";
        public BoExpandType ExpandType;
        public ValidValues ValidValues = new ValidValues();
        public string Value
        {
            get { return m_oItem.m_oUserDataSource != null ? m_oItem.m_oUserDataSource.ValueEx : m_oItem.m_sValue; }
            set
            {
                if (m_oItem.m_oUserDataSource != null) m_oItem.m_oUserDataSource.ValueEx = value; else m_oItem.m_sValue = value;
            }
        }
        public bool Checked { get { return Value == ValOn; } set { Value = value ? ValOn : ValOff; } }
        /// <summary>
        /// A psk_ByDescription key is matched against Value here, unlike SAP's Select, which
        /// matches the description.
        /// </summary>
        public void Select(object oValue, BoSearchKey eKey)
        {
            if (eKey == BoSearchKey.psk_Index) Value = ValidValues.Item((int)oValue).Value;
            else if (ValidValues.Item(oValue.ToString()) != null) Value = oValue.ToString();
            else throw new Exception("Value " + oValue + " is not in the list of " + m_oItem.UniqueID);
        }
    }

    public class EditText : ItemSpecific { }
    public class ComboBox : ItemSpecific { }
    public class StaticText : ItemSpecific { }
    public class CheckBox : ItemSpecific { }
    public class Button : ItemSpecific { }
    public class Folder : ItemSpecific { }

    public class Item
    {
        internal string m_sValue = "";
        internal UserDataSource m_oUserDataSource;
        internal Form m_oForm;
        public string UniqueID = "", Type = "", TableName = "", Alias = "";
        public bool Enabled = true, Visible = true;
        public int FromPane, ToPane;
        public object Specific;
        /// <summary>
        /// This writes a console line before raising et_CLICK, which SAP's Item.Click does not do.
        /// </summary>
        public void Click(BoCellClickType eType)
        {
            Console.WriteLine("clicked " + m_oForm.TypeEx + "." + UniqueID);
            m_oForm.m_oApplication.m_RaiseItemEvent(m_oForm, this, BoEventTypes.et_CLICK, false);
        }
    }

    public class Items : IEnumerable
    {
        internal readonly List<Item> m_lItems = new List<Item>();
        public int Count { get { return m_lItems.Count; } }
        public Item Item(object oIndex)
        {
            Item oItem = oIndex is int ? m_lItems[(int)oIndex] : m_lItems.Find(i => i.UniqueID == oIndex.ToString());
            if (oItem == null) throw new Exception("Item - The item " + oIndex + " not found");
            return oItem;
        }
        public IEnumerator GetEnumerator() { return m_lItems.GetEnumerator(); }
    }

    public class Form
    {
        internal Application m_oApplication;
        public string UniqueID = "", TypeEx = "", Title = "";
        public BoFormMode Mode = BoFormMode.fm_OK_MODE;
        public int PaneLevel = 1;
        public bool Visible = true, Selected;
        public Items Items = new Items();
        public DataSources DataSources = new DataSources();
        public void Select()
        {
            foreach (Form oForm in m_oApplication.Forms) oForm.Selected = false;
            Selected = true;
        }
        public void Close() { m_oApplication.m_CloseForm(this); }
        public Dictionary<string, bool> m_dMenusEnabled = new Dictionary<string, bool>();
        /// <summary>
        /// This only records the flag per form and changes no MenuItem. SAP's Form.EnableMenu
        /// changes whether the menu can be used while the form is active.
        /// </summary>
        public void EnableMenu(string sMenuUID, bool bEnable) { m_dMenusEnabled[sMenuUID] = bEnable; }
    }

    public class Forms : IEnumerable
    {
        internal readonly List<Form> m_lForms = new List<Form>();
        public int Count { get { return m_lForms.Count; } }
        public Form ActiveForm { get { return m_lForms.Find(f => f.Selected) ?? (m_lForms.Count > 0 ? m_lForms[m_lForms.Count - 1] : null); } }
        public Form Item(object oIndex)
        {
            Form oForm = oIndex is int ? m_lForms[(int)oIndex] : m_lForms.Find(f => f.UniqueID == oIndex.ToString());
            if (oForm == null) throw new Exception("Form - Invalid Form " + oIndex);
            return oForm;
        }
        public IEnumerator GetEnumerator() { return new List<Form>(m_lForms).GetEnumerator(); }
    }
}

// Stand-in for SAP Business One's client (SAPbouiCOM.Application): keeps windows and menus in
// memory, loads the add-on's layout files and takes a user's actions as typed commands, one a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SAPbouiCOM
{
    public partial class Application
    {
        public Forms Forms = new Forms();
        public Menus Menus = new Menus();
        public Company Company = new Company();
        public TextReader In = Console.In;
        private int m_iFormCount;

        public event _IApplicationEvents_ItemEventEventHandler ItemEvent;
        public event _IApplicationEvents_MenuEventEventHandler MenuEvent;
        public event _IApplicationEvents_RightClickEventEventHandler RightClickEvent;

        public Application()
        {
            foreach (string sUID in new[] { "43520", "1280" }) Menus.AddEx(new MenuCreationParams { Type = BoMenuType.mt_POPUP, UniqueID = sUID, String = sUID });
        }

        /// <summary>
        /// The requested type is ignored and a MenuCreationParams always comes back, whereas SAP
        /// Business One returns an object of the requested type.
        /// </summary>
        public object CreateObject(BoCreatableObjectType eType) { return new MenuCreationParams(); }

        /// <summary>
        /// Unlike the host's modal dialog, this prints the text and buttons and reads the answer
        /// from input. A blank first button shows as OK, and a non-number or the end of input
        /// returns the default button.
        /// </summary>
        public int MessageBox(string sText, int iDefaultBtn, string sBtn1, string sBtn2, string sBtn3)
        {
            Console.WriteLine("message: " + sText);
            string[] stButtons = { sBtn1 == "" ? "OK" : sBtn1, sBtn2, sBtn3 };
            for (int i = 0; i < 3; i++) if (stButtons[i] != "") Console.WriteLine("  [" + (i + 1) + "] " + stButtons[i]);
            string sAnswer = In.ReadLine();
            int iAnswer;
            return sAnswer != null && int.TryParse(sAnswer.Trim(), out iAnswer) ? iAnswer : iDefaultBtn;
        }

        public void ActivateMenuItem(string sMenuUID)
        {
            MenuEvent oEvent = new MenuEvent { MenuUID = sMenuUID, BeforeAction = true };
            bool bBubble = true;
            if (MenuEvent != null) MenuEvent(ref oEvent, out bBubble);
            if (!bBubble) return;
            Console.WriteLine("menu activated: " + sMenuUID);
            oEvent.BeforeAction = false;
            if (MenuEvent != null) MenuEvent(ref oEvent, out bBubble);
        }

        /// <summary>Creates a window from a layout file: form, user data sources and items.</summary>
        public Form LoadForm(string sLayoutPath)
        {
            XmlDocument oDoc = new XmlDocument();
            oDoc.Load(sLayoutPath);
            XmlElement oRoot = oDoc.DocumentElement;
            Form oForm = m_NewForm(oRoot.GetAttribute("type"));
            oForm.Title = oRoot.GetAttribute("title");
            foreach (XmlElement oSource in oRoot.SelectNodes("datasource")) oForm.DataSources.UserDataSources.Add(oSource.GetAttribute("uid"), int.Parse(oSource.GetAttribute("length")));
            foreach (XmlElement oNode in oRoot.SelectNodes("item"))
            {
                Item oItem = m_AddItem(oForm, oNode.GetAttribute("uid"), oNode.GetAttribute("type"));
                oItem.FromPane = oItem.ToPane = oNode.HasAttribute("pane") ? int.Parse(oNode.GetAttribute("pane")) : 0;
                oItem.TableName = oNode.GetAttribute("table");
                oItem.Alias = oNode.GetAttribute("alias");
                ((ItemSpecific)oItem.Specific).Caption = oNode.GetAttribute("caption");
                if (oNode.HasAttribute("datasource")) oItem.m_oUserDataSource = oForm.DataSources.UserDataSources.Item(oNode.GetAttribute("datasource"));
            }
            return oForm;
        }

        /// <summary>Opens one of the host's own windows, as the host does, in OK mode.</summary>
        public Form OpenForm(string sFormType)
        {
            Form oForm = m_NewForm(sFormType);
            if (sFormType == "228") m_AddItem(oForm, "540002022", "folder");
            m_RaiseFormEvent(oForm, BoEventTypes.et_FORM_LOAD);
            return oForm;
        }

        private Form m_NewForm(string sType)
        {
            Form oForm = new Form { m_oApplication = this, TypeEx = sType, UniqueID = "F_" + (++m_iFormCount) };
            Forms.m_lForms.Add(oForm);
            oForm.Select();
            return oForm;
        }

        private static Item m_AddItem(Form oForm, string sUID, string sType)
        {
            ItemSpecific oSpecific;
            switch (sType)
            {
                case "combo": oSpecific = new ComboBox(); break;
                case "static": oSpecific = new StaticText(); break;
                case "check": oSpecific = new CheckBox(); break;
                case "button": oSpecific = new Button(); break;
                case "folder": oSpecific = new Folder(); break;
                default: oSpecific = new EditText(); break;
            }
            Item oItem = new Item { UniqueID = sUID, Type = sType, Specific = oSpecific, m_oForm = oForm };
            oSpecific.m_oItem = oItem;
            oForm.Items.m_lItems.Add(oItem);
            return oItem;
        }

        internal bool m_RaiseItemEvent(Form oForm, Item oItem, BoEventTypes eType, bool bChanged)
        {
            ItemEvent oEvent = new ItemEvent { FormUID = oForm.UniqueID, ItemUID = oItem == null ? "" : oItem.UniqueID, FormTypeEx = oForm.TypeEx, EventType = eType, BeforeAction = true, ItemChanged = bChanged, FormMode = (int)oForm.Mode };
            bool bBubble = true;
            if (ItemEvent != null) ItemEvent(oForm.UniqueID, ref oEvent, out bBubble);
            if (!bBubble) return false;
            oEvent.BeforeAction = false;
            oEvent.FormMode = (int)oForm.Mode;
            if (ItemEvent != null) ItemEvent(oForm.UniqueID, ref oEvent, out bBubble);
            return true;
        }

        internal bool m_RaiseFormEvent(Form oForm, BoEventTypes eType) { return m_RaiseItemEvent(oForm, null, eType, false); }

        internal void m_CloseForm(Form oForm)
        {
            if (m_RaiseFormEvent(oForm, BoEventTypes.et_FORM_CLOSE)) Forms.m_lForms.Remove(oForm);
        }

        /// <summary>Reads typed commands until "quit" or the end of input.</summary>
        public void Run()
        {
            string sLine;
            while ((sLine = In.ReadLine()) != null)
            {
                string[] stParts = sLine.Trim().Split(new[] { ' ' }, 3);
                if (stParts[0] == "quit") break;
                try { m_Command(stParts[0], stParts.Length > 1 ? stParts[1] : "", stParts.Length > 2 ? stParts[2] : ""); }
                catch (Exception ex) { Console.WriteLine("error: " + ex.Message); }
            }
        }

        private void m_Command(string sCommand, string sArg, string sValue)
        {
            Form oForm = Forms.ActiveForm;
            if (oForm == null && sCommand != "" && sCommand != "menu" && sCommand != "open" && sCommand != "show") throw new Exception("no window");
            switch (sCommand)
            {
                case "": break;
                case "menu": ActivateMenuItem(sArg); break;
                case "open": OpenForm(sArg); break;
                case "close": oForm.Close(); break;
                case "show": m_Show(oForm); break;
                case "rightclick":
                    ContextMenuInfo oInfo = new ContextMenuInfo { FormUID = oForm.UniqueID, ItemUID = sArg, BeforeAction = true };
                    bool bBubble = true;
                    if (RightClickEvent != null) RightClickEvent(ref oInfo, out bBubble);
                    Console.Write("context menu:");
                    foreach (MenuItem oMenu in Menus.Item("1280").SubMenus) Console.Write(" " + oMenu.UID + "=" + oMenu.String);
                    Console.WriteLine();
                    oInfo.BeforeAction = false;
                    if (RightClickEvent != null) RightClickEvent(ref oInfo, out bBubble);
                    break;
                case "set":
                case "select":
                    Item oItem = oForm.Items.Item(sArg);
                    if (!oItem.Enabled) throw new Exception(sArg + " is disabled");
                    ItemSpecific oSpecific = (ItemSpecific)oItem.Specific;
                    string sOld = oSpecific.Value;
                    if (sCommand == "select") oSpecific.Select(sValue, BoSearchKey.psk_ByValue); else oSpecific.Value = sValue;
                    if (oForm.Mode == BoFormMode.fm_OK_MODE && sOld != sValue) oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    if (!m_RaiseItemEvent(oForm, oItem, sCommand == "select" ? BoEventTypes.et_COMBO_SELECT : BoEventTypes.et_VALIDATE, sOld != sValue)) oSpecific.Value = sOld;
                    break;
                case "click": m_RaiseItemEvent(oForm, oForm.Items.Item(sArg), BoEventTypes.et_CLICK, false); break;
                case "press":
                    Item oButton = oForm.Items.Item(sArg);
                    if (!oButton.Enabled) throw new Exception(sArg + " is disabled");
                    if (oButton.Specific is CheckBox) ((CheckBox)oButton.Specific).Checked = !((CheckBox)oButton.Specific).Checked;
                    BoFormMode eMode = oForm.Mode;
                    if (m_RaiseItemEvent(oForm, oButton, BoEventTypes.et_ITEM_PRESSED, oButton.Specific is CheckBox))
                    {
                        if (sArg == "2" || (sArg == "1" && eMode == BoFormMode.fm_OK_MODE)) oForm.Close();
                        else if (sArg == "1") oForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                    break;
                default: throw new Exception("unknown command " + sCommand);
            }
        }

        private void m_Show(Form oForm)
        {
            if (oForm == null) { Console.WriteLine("no window"); return; }
            Console.WriteLine("window " + oForm.TypeEx + " (" + oForm.UniqueID + ") mode=" + oForm.Mode + " pane=" + oForm.PaneLevel);
            foreach (Item oItem in oForm.Items)
            {
                ItemSpecific oSpecific = (ItemSpecific)oItem.Specific;
                string sValue = oItem.Type == "static" || oItem.Type == "button" || oItem.Type == "folder" ? oSpecific.Caption : oSpecific.Value;
                Console.WriteLine("  " + oItem.UniqueID + "=" + sValue + (oItem.Enabled ? "" : " [disabled]") + (oItem.Visible ? "" : " [hidden]"));
            }
        }
    }
}

/*
 * Start of the add-on: connects to the host through its UI API with the connection string given as
 * the first argument and to the company database with the settings of the file named by the second
 * argument (default data/company.ini), creates the add-on, its business object and the handler of
 * the host's windows, adds the menu entry of the settings window and runs until the host ends.
 */
using System;
using System.IO;
using SAPbouiCOM;
using CALLAZA.Base;
using CALLAZA.Base.Events;

namespace CALLAZA.EFAKTURY
{
    public static class CALLAZA_Main
    {
        /// <summary>
        /// Returns 0 once Run ends and the company disconnects. Any exception, including one from
        /// Run, prints its message to standard error and returns 1, and in that case Disconnect is
        /// skipped.
        /// </summary>
        public static int Main(string[] args)
        {
            try
            {
                CALLAZA_AddOn callaza_l_clsAddOn = CALLAZA_m_Start(args, new SAPbouiCOM.Application());
                callaza_l_clsAddOn.CALLAZA_p_SboApplication.Run();
                callaza_l_clsAddOn.CALLAZA_p_SboCompany.Disconnect();
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("CALLAZA_Main :: " + ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Connects, creates the add-on and registers its menu entry and window handlers.
        /// </summary>
        public static CALLAZA_AddOn CALLAZA_m_Start(string[] args, SAPbouiCOM.Application callaza_a_oApplication)
        {
            // The first argument must be present and non-empty. The UI application is created
            // before this check runs, because Main builds it as an argument.
            if (args.Length < 1 || args[0] == "") throw new Exception("the host's connection string is missing");
            string callaza_l_sDataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            SAPbobsCOM.Company callaza_l_oCompany = new SAPbobsCOM.Company();
            // The settings come from the file named by the second argument when one is given,
            // otherwise from data/company.ini beside the executable.
            foreach (string callaza_l_sLine in File.ReadAllLines(args.Length > 1 ? args[1] : Path.Combine(callaza_l_sDataPath, "company.ini")))
            {
                // The split stops at the first '=', so a password such as "a=b" keeps its '='.
                // Lines without '=' and unknown keys are ignored.
                string[] callaza_l_stParts = callaza_l_sLine.Split(new[] { '=' }, 2);
                if (callaza_l_stParts.Length < 2) continue;
                switch (callaza_l_stParts[0].Trim())
                {
                    case "Server": callaza_l_oCompany.Server = callaza_l_stParts[1].Trim(); break;
                    // int.Parse allows surrounding spaces, but a non-number throws and ends the
                    // start.
                    case "Port": callaza_l_oCompany.Port = int.Parse(callaza_l_stParts[1]); break;
                    case "CompanyDB": callaza_l_oCompany.CompanyDB = callaza_l_stParts[1].Trim(); break;
                    case "DbUserName": callaza_l_oCompany.DbUserName = callaza_l_stParts[1].Trim(); break;
                    case "DbPassword": callaza_l_oCompany.DbPassword = callaza_l_stParts[1].Trim(); break;
                }
            }
            // This must come before the company name and tax ID are read, since both are queried
            // over this connection.
            callaza_l_oCompany.Connect();

            CALLAZA_AddOn callaza_l_clsAddOn = new CALLAZA_AddOn();
            callaza_l_clsAddOn.CALLAZA_p_SboApplication = callaza_a_oApplication;
            callaza_l_clsAddOn.CALLAZA_p_SboCompany = callaza_l_oCompany;
            // The add-on serves as its own main add-on.
            callaza_l_clsAddOn.CALLAZA_p_MainAddOn = callaza_l_clsAddOn;
            callaza_l_clsAddOn.CALLAZA_p_AddOnCode = "EFAKTURY";
            callaza_l_clsAddOn.CALLAZA_p_AddOnName = "CALLAZA e-Faktury";
            callaza_l_clsAddOn.CALLAZA_p_AddOnVersion = "1.0";
            callaza_l_clsAddOn.CALLAZA_p_GlobalTablePrefix = "CALLAZA";
            callaza_l_clsAddOn.CALLAZA_p_CompanyName = callaza_l_oCompany.CompanyName;
            callaza_l_clsAddOn.CALLAZA_p_CompanyICO = callaza_l_oCompany.GetCompanyService().GetAdminInfo().FederalTaxID;
            callaza_l_clsAddOn.CALLAZA_p_SBOInstallationNumber = callaza_a_oApplication.Company.InstallationId;
            callaza_l_clsAddOn.CALLAZA_p_SBOSystemNumber = callaza_a_oApplication.Company.SystemId;
            callaza_l_clsAddOn.CALLAZA_p_SBOHardwareKeyNumber = callaza_a_oApplication.Company.HardwareKey;
            callaza_l_clsAddOn.CALLAZA_p_DataDirectoryPath = callaza_l_sDataPath;
            // The texts must be loaded before the menu entry, because its caption is looked up
            // here. If the key is missing, the caption is the key itself.
            CALLAZA_Lang.CALLAZA_m_Load(Path.Combine(callaza_l_sDataPath, "texts.txt"));

            callaza_l_clsAddOn.CALLAZA_p_Bussiness = new CALLAZA.AB1A.CALLAZA_Bussiness(callaza_l_clsAddOn);
            callaza_l_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ReadStandardMessages();

            Menus callaza_l_oMenus = callaza_a_oApplication.Menus.Item("43520").SubMenus;
            // The check keeps a second start from adding the entry twice.
            if (!callaza_l_oMenus.Exists("CALLAZA_FDEFNAS"))
            {
                MenuCreationParams callaza_l_oParams = (MenuCreationParams)callaza_a_oApplication.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                callaza_l_oParams.Type = BoMenuType.mt_STRING;
                callaza_l_oParams.UniqueID = "CALLAZA_FDEFNAS";
                callaza_l_oParams.String = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_l_clsAddOn.CALLAZA_p_AddOnCode, "CALLAZA_Main", "CALLAZA_m_Start_01");
                callaza_l_oMenus.AddEx(callaza_l_oParams);
            }
            // Every menu event keeps bubbling. Only the after-action event of this entry opens a
            // window, and reflection resolves it as type CALLAZA.EFAKTURY.CALLAZA_FDEFNAS, so each
            // activation creates a new one.
            callaza_a_oApplication.MenuEvent += delegate (ref MenuEvent pVal, out bool BubbleEvent)
            {
                BubbleEvent = true;
                if (!pVal.BeforeAction && pVal.MenuUID == "CALLAZA_FDEFNAS") callaza_l_clsAddOn.CALLAZA_m_CreateForm("CALLAZA_FDEFNAS", null, true);
            };

            new CALLAZA_Events(callaza_l_clsAddOn, new CALLAZA_SAPFORM(callaza_l_clsAddOn, "CALLAZA_SAPFORM", null));
            // Both flags are set last, so they are reached only when every earlier step succeeded.
            callaza_l_clsAddOn.CALLAZA_p_AddOnActive = true;
            callaza_l_clsAddOn.CALLAZA_p_AddOnWasAllOK = true;
            return callaza_l_clsAddOn;
        }
    }
}

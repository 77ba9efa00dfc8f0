// Stand-in for SAP Business One's licence service: it holds no licence and refuses every add-on
// and module.
namespace SAPbouiCOM
{
    public partial class Application
    {
        public bool m_IsLicensed(string sAddOnCode, string sModule)
        {
            return false;
        }
    }
}

using System.Linq;
using MyException.FW.Classe;
using VelmeRex.BI.Classe;
using VelmeRex.Server.Helper;

namespace MyServer.RPC.ServiceCenterAPI
{
    /// <summary>
    /// The extension information that the Center shows beside a dashboard, under the licences of the served project
    /// that holds it.
    /// </summary>
    internal static class ExtensionService
    {
        internal static RetourAvecErreur<CenterInfoExtension> GetCenterInfoExtension(DashboardBase dashboard)
        {
            var projet = ProjectServerCache.GetProjets().FirstOrDefault(p => p.Dashboards.EnumererDashboardBase().Any(d => d.Identifiant == dashboard.Identifiant));
            if (projet is null)
            {
                return new RetourAvecErreur<CenterInfoExtension>(string.Format(MyTranslation.FW.Traduction.rs_LeDashboardXpasRetrouve, dashboard.Identifiant, string.Empty));
            }
            return ProjetDashboardHelper.GenererInfoExtension(projet.Nom, dashboard);
        }
    }
}

/*
 * Flags a dashboard as holding obsolete content unless every tab of its construction view model
 * has its own obsolescence rule in its Regles collection.
 */
using MyKernel.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyPage.RUI.VueModele.Regles;
using System.Linq;
namespace MyPage.RUI.VueModele.Regles
{
    public sealed class RegleObsolescenceDashboardVM : RegleBase
    {
        private readonly MyPage.RUI.VueModele.MyDashboardVM.DashboardVM dashboardVM;
        internal RegleObsolescenceDashboardVM(MyPage.RUI.VueModele.MyDashboardVM.DashboardVM dashboardVM) => this.dashboardVM = dashboardVM;
        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;
            // A dashboard with no tabs passes, because All is true on an empty sequence.
            IsRespected = dashboardVM.GetConstructionDashboard().Onglets.All(o => o.Regles.Contains(o.RegleObsolescenceOngletVM));
            if (!IsRespected) Description = MyTranslation.FW.Traduction.rs_CeTableauDeBordContientElementsObsoletes;
        }
    }
}

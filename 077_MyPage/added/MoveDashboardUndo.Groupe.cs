using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.MyDashboardVM;

internal partial class MoveDashboardUndo
{
    /// <summary>
    /// The dashboard leaves the list that holds it for the group's (the project's top level when
    /// there is no group), and takes its place there by name.
    /// </summary>
    private void AjouterDashboardSelonGroupeVMActuel(DashboardGroupeVM groupe)
    {
        (DashboardPrecedentVM.Parent?.Liste ?? _editeurDashboardDC.Dashboards).Remove(DashboardPrecedentVM);
        MyObservableDashboardCollection cible = groupe?.Liste ?? _editeurDashboardDC.Dashboards;
        cible.Add(DashboardPrecedentVM);
        DashboardPrecedentVM.SetParent(groupe);
        cible.TrierDashboards();
    }
}

internal sealed partial class RenameDashboardUndoAction
{
    /// <summary>The renamed dashboard takes its place by name in its group, or among the project's dashboards.</summary>
    private void NotifierChangementNom() => (this.dashboard.Parent?.Liste ?? this.projet.Dashboards).TrierDashboards();
}

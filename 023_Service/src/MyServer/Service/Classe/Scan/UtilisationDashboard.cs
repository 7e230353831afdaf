/*
 * Records one dashboard's usage: a fixed identifier, a renamable name, two item lists and its
 * owners. The constructor starts both item lists empty. The owner list can be given only at
 * initialisation and has no default.
 */
namespace MyServer.Service.Classe.Scan;

public sealed class UtilisationDashboard
{
    private readonly GalroVik.FW.Diagnostics.EspionGC _gc;
    private readonly string _idDashboard;
    private string _nomDashboard;
    private List<DashboardUsageItem> _clausesBase;
    private List<DashboardLinkedItem> _clausesFiltres;
    private readonly List<UtilisationUtilisateurGroupe> _proprietairesDashboard;

    internal UtilisationDashboard()
    {
        _gc = GalroVik.FW.Diagnostics.EspionGC.Creer(this, GalroVik.FW.Helper.EnumLogHelper.IsActived(GalroVik.FW.Helper.EnumJournalDiagnostic.Memoire));
        // Both setters share the name SetDashboardItems and are told apart by element type: the
        // first call fills the usage items, the second the linked items.
        SetDashboardItems(new List<DashboardUsageItem>());
        SetDashboardItems(new List<DashboardLinkedItem>());
    }

    public string IdDashboard
    {
        get => _idDashboard;
        init => _idDashboard = value;
    }

    internal string GetName() => _nomDashboard;
    internal void SetName(string value) => _nomDashboard = value;
    internal List<DashboardUsageItem> GetDashboardItems() => _clausesBase;
    internal void SetDashboardItems(List<DashboardUsageItem> value) => _clausesBase = value;
    internal List<DashboardLinkedItem> GetLinkedItems() => _clausesFiltres;
    internal void SetDashboardItems(List<DashboardLinkedItem> value) => _clausesFiltres = value;
    /// <summary>
    /// ScanneurProjet reads these owners to build the audit users attached to each impacted
    /// dashboard.
    /// </summary>
    public List<UtilisationUtilisateurGroupe> ProprietairesDashboard
    {
        get => _proprietairesDashboard;
        init => _proprietairesDashboard = value;
    }
}

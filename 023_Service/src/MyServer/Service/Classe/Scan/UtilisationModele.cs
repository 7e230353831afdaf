/*
 * Holds, for one model or for one field of a model, the dashboards, diffusions and user/group
 * filters that use it. ScanneurProjet stores one instance per key. It removes an instance in
 * ClearAllFiltreUtilisateurGroupe only when the dashboard and diffusion lists are both empty.
 */
namespace MyServer.Service.Classe.Scan;

public sealed class UtilisationModele
{
    private readonly GalroVik.FW.Diagnostics.EspionGC _gc;
    private string _nomModele;

    // Utilisé par les dashboards
    private List<UtilisationDashboard> _dashboards;
    // Utilisé par les diffusions
    private List<UtilisationDiffusion> _diffusions;
    // Utilisé par les groupes utilisateurs
    private List<UtilisationUtilisateurGroupe> _utilisationsFiltresUtilisateursGroupes;

    internal UtilisationModele()
    {
        _gc = GalroVik.FW.Diagnostics.EspionGC.Creer(this, GalroVik.FW.Helper.EnumLogHelper.IsActived(GalroVik.FW.Helper.EnumJournalDiagnostic.Memoire));
        // All three setters are named SetDashboards but are picked by element type, so these calls
        // fill three different lists. Each list starts empty.
        SetDashboards(new List<UtilisationDashboard>());
        SetDashboards(new List<UtilisationDiffusion>());
        SetDashboards(new List<UtilisationUtilisateurGroupe>());
    }

    internal string GetName() => _nomModele;
    internal void SetName(string value) => _nomModele = value;
    public List<UtilisationDashboard> Dashboards => _dashboards;
    internal void SetDashboards(List<UtilisationDashboard> value) => _dashboards = value;
    public List<UtilisationDiffusion> Diffusions => _diffusions;
    internal void SetDashboards(List<UtilisationDiffusion> value) => _diffusions = value;
    /// <summary>
    /// Returns the live list, which ClearAllFiltreUtilisateurGroupe empties in place.
    /// </summary>
    internal List<UtilisationUtilisateurGroupe> GetProprietaires() => _utilisationsFiltresUtilisateursGroupes;
    internal void SetDashboards(List<UtilisationUtilisateurGroupe> value) => _utilisationsFiltresUtilisateursGroupes = value;
}

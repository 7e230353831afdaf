/*
 * Maintains the per-model and per-field usage entries taken from the project scanner, recording
 * which dashboards rely on each model and on each source field. ScanDashboard first removes the
 * dashboard everywhere through DeleteDashboard_. It then adds one UtilisationDashboard object to
 * the entry of each report's model and to the entry of each source field those reports use.
 * NouvelleUtilisation creates any entry that is missing. An entry is dropped only once IsInutilise
 * finds no dashboard, distribution or owner left in it.
 */
using MyKernel.BI.BI.Classe;
using System.Collections.Concurrent;
using MyServer.Service.Classe.Scan;

internal sealed class DashboardOperation
{
    private readonly GalroVik.FW.Diagnostics.EspionGC espion;
    private readonly ConcurrentDictionary<Modele, MyServer.Service.Classe.Scan.UtilisationModele> usagesModeles;
    private readonly ConcurrentDictionary<(Modele Modele, Champ Champ), MyServer.Service.Classe.Scan.UtilisationModele> usagesChamps;

    public DashboardOperation(ScanneurProjet scanneur)
    {
        espion = GalroVik.FW.Diagnostics.EspionGC.Creer(this, GalroVik.FW.Helper.EnumLogHelper.IsActived(GalroVik.FW.Helper.EnumJournalDiagnostic.Memoire));
        usagesModeles = scanneur.UsagesModeles;
        usagesChamps = scanneur.UsagesChamps;
    }

    /// <summary>
    /// Records the dashboard, with its owners, under each model that its reports query and under
    /// each model field that they use; a dashboard scanned again replaces its earlier record.
    /// </summary>
    public void ScanDashboard(VelmeRex.BI.Classe.Dashboard dashboard, GestionUtilisateurs gestionUtilisateurs)
    {
        // Clearing first makes a rescan replace the old record instead of adding to it, so a
        // report removed from the dashboard no longer leaves the dashboard listed under that
        // report's model.
        DeleteDashboard_(dashboard);
        // Owners are the rights entries marked Proprietaire, looked up as a group or a user by
        // identifier; identifiers that resolve to null are skipped.
        var utilisation = new UtilisationDashboard
        {
            IdDashboard = dashboard.Identifiant,
            ProprietairesDashboard = dashboard.Droit.DroitUtilisateursBase
                .Where(d => d.Droit == MyKernel.BI.BI.MyEnum.EnumDroit.Proprietaire)
                .Select(d => d.IsGroupe ? (MyKernel.BI.Securite.Classe.UtilisateurBase)gestionUtilisateurs.GetGroupeByIdentifiant(d.SidOuIdUtilisateurBase) : gestionUtilisateurs.GetUtilisateurByIdentifiant(d.SidOuIdUtilisateurBase))
                .Where(u => u != null)
                .Select(UserGroupFilterOperation.ToUtilisation)
                .ToList()
        };
        utilisation.SetName(dashboard.Nom);

        foreach (var report in dashboard.EnumererReports())
        {
            // Reports without a Modele are skipped and add no entries.
            if (report.Modele is not Modele modele) continue;
            Ajouter(usagesModeles.GetOrAdd(modele, _ => NouvelleUtilisation(modele)), utilisation);
            var champs = new List<Champ>();
            // Each report field is expanded into the source fields it relies on, all collected
            // into champs.
            foreach (Champ champ in report.GetChampsReport(true, true, true)) champ.RemplirChampSourceUtilise(champs, true);
            // Distinct keeps a source field reached through several report fields from being
            // processed twice.
            foreach (var champ in champs.Distinct())
            {
                Ajouter(usagesChamps.GetOrAdd((modele, champ), _ => NouvelleUtilisation(modele)), utilisation);
            }
        }
    }

    /// <summary>
    /// Removes the dashboard from every model and field it was recorded under; an entry that nothing
    /// uses any more is dropped.
    /// </summary>
    public void DeleteDashboard_(VelmeRex.BI.Classe.Dashboard dashboard)
    {
        // Removing from a ConcurrentDictionary while enumerating it does not throw. Only an entry
        // that actually lost this dashboard is tested for being unused.
        foreach (var (modele, u) in usagesModeles)
        {
            if (u.Dashboards.RemoveAll(d => d.IdDashboard == dashboard.Identifiant) > 0 && IsInutilise(u)) usagesModeles.TryRemove(modele, out _);
        }

        foreach (var (cle, u) in usagesChamps)
        {
            if (u.Dashboards.RemoveAll(d => d.IdDashboard == dashboard.Identifiant) > 0 && IsInutilise(u)) usagesChamps.TryRemove(cle, out _);
        }
    }

    /// <summary>
    /// Gives the recorded dashboard its new name.
    /// </summary>
    public void MiseAJourDashboard(VelmeRex.BI.Classe.Dashboard dashboard, string newName)
    {
        // Every entry holding this dashboard's identifier is renamed, across both model and field
        // entries.
        foreach (var utilisation in usagesModeles.Values.Concat(usagesChamps.Values).SelectMany(u => u.Dashboards).Where(d => d.IdDashboard == dashboard.Identifiant))
        {
            utilisation.SetName(newName);
        }
    }

    /// <summary>
    /// Field entries, keyed by model and field, are also named after the model.
    /// </summary>
    internal static MyServer.Service.Classe.Scan.UtilisationModele NouvelleUtilisation(Modele modele)
    {
        var utilisation = new MyServer.Service.Classe.Scan.UtilisationModele();
        utilisation.SetName(modele.Nom);
        return utilisation;
    }

    /// <summary>
    /// Owners added by UserGroupFilterOperation keep an entry alive even after its last dashboard
    /// and distribution are removed.
    /// </summary>
    internal static bool IsInutilise(MyServer.Service.Classe.Scan.UtilisationModele u) => !u.Dashboards.Any() && !u.Diffusions.Any() && !u.GetProprietaires().Any();

    private static void Ajouter(MyServer.Service.Classe.Scan.UtilisationModele u, UtilisationDashboard dashboard)
    {
        // The check stops a dashboard whose two reports share one model from being listed twice
        // under that model.
        if (!u.Dashboards.Contains(dashboard)) u.Dashboards.Add(dashboard);
    }
}

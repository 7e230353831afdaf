/*
 * Keeps an in-memory index, for one project, of which models and which (model, field) pairs are
 * used by dashboards, diffusions and user/group filters, and answers impact queries from it. Each
 * scan, delete or rename call builds a short-lived operation object around this instance, and that
 * object fills or edits the two shared concurrent dictionaries. ClearAllFiltreUtilisateurGroupe
 * empties only the filter owners. It drops entries that are left with no dashboard and no
 * diffusion. The two GetImpactEtDependance methods find entries by identifier string by scanning
 * the dictionary keys one by one. They flatten each usage into impacted items tagged by kind.
 */
using System.Collections.Concurrent;

namespace MyServer.Service.Classe.Scan;

public sealed class ScanneurProjet
{
    private readonly GalroVik.FW.Diagnostics.EspionGC _gc;
    /// <summary>
    /// Project identifier, only stored and returned through GetProjectName and SetProjectName; it
    /// stays null until set.
    /// </summary>
    private string _idSourceProjetWorking;
    /// <summary>
    /// Keyed by model instance, not by identifier string, so lookups by identifier must go through
    /// DefaultModele.
    /// </summary>
    private readonly ConcurrentDictionary<MyKernel.BI.BI.Classe.Modele, UtilisationModele> _usagesModeles;
    /// <summary>
    /// Keyed by a (model, field) value tuple; two keys are equal when both elements are equal by
    /// their own equality.
    /// </summary>
    private readonly ConcurrentDictionary<(MyKernel.BI.BI.Classe.Modele Modele, MyKernel.BI.BI.Classe.Champ Champ), UtilisationModele> _usagesChamps;

    internal ScanneurProjet()
    {
        _gc = GalroVik.FW.Diagnostics.EspionGC.Creer(this, GalroVik.FW.Helper.EnumLogHelper.IsActived(GalroVik.FW.Helper.EnumJournalDiagnostic.Memoire));
        _usagesChamps = new ConcurrentDictionary<(MyKernel.BI.BI.Classe.Modele Modele, MyKernel.BI.BI.Classe.Champ Champ), UtilisationModele>();
        _usagesModeles = new ConcurrentDictionary<MyKernel.BI.BI.Classe.Modele, UtilisationModele>();
    }

    internal string GetProjectName() => _idSourceProjetWorking;
    internal void SetProjectName(string value) => _idSourceProjetWorking = value;
    public ConcurrentDictionary<MyKernel.BI.BI.Classe.Modele, UtilisationModele> UsagesModeles => _usagesModeles;
    public ConcurrentDictionary<(MyKernel.BI.BI.Classe.Modele Modele, MyKernel.BI.BI.Classe.Champ Champ), UtilisationModele> UsagesChamps => _usagesChamps;
    /// <summary>
    /// A new operation object is built on every call, so nothing persists between calls except what
    /// it writes into this scanner's dictionaries.
    /// </summary>
    public void ScanDashboard(VelmeRex.BI.Classe.Dashboard dashBoard, MyKernel.BI.BI.Classe.GestionUtilisateurs gestionUtilisateurs) => new DashboardOperation(this).ScanDashboard(dashBoard, gestionUtilisateurs);
    public void DeleteDashboard(VelmeRex.BI.Classe.Dashboard dashboard) => new DashboardOperation(this).DeleteDashboard_(dashboard);
    public void RenameDashboard(VelmeRex.BI.Classe.Dashboard dashboard, string newName) => new DashboardOperation(this).MiseAJourDashboard(dashboard, newName);
    /// <summary>
    /// Only the scan passes the source project; delete and rename use the operation constructor
    /// that takes just the scanner.
    /// </summary>
    public void ScanDiffusion(MyMessenger.BI.BI.Classe.DiffusionLocal diffusion, MyKernel.BI.BI.Classe.SourceProjetServeur sourceProjet) => new DiffusionOperation(this, sourceProjet).ScanDiffusion_(diffusion);
    public void DeleteDiffusion(MyMessenger.BI.BI.Classe.DiffusionLocal diffusion) => new DiffusionOperation(this).DeleteDiffusion(diffusion);
    public void RenameDiffusion(MyMessenger.BI.BI.Classe.DiffusionLocal diffusion, string newName) => new DiffusionOperation(this).MiseAJourDiffusion(diffusion, newName);
    public void ScanFiltreUtilisateurGroupe(MyKernel.BI.BI.Classe.GestionUtilisateurs gestionUtilisateurs, MyKernel.BI.BI.Classe.SourceProjetServeur sourceProjet) => new UserGroupFilterOperation(this, sourceProjet).ScanGestionUtilisateursGroupes(gestionUtilisateurs);

    /// <summary>
    /// Filter owners are cleared in place on every entry. An entry is removed only when it also has
    /// no dashboard and no diffusion, so an entry still used elsewhere survives with an empty owner
    /// list. Keys are collected first and removed in a second loop instead of during the
    /// enumeration.
    /// </summary>
    public void ClearAllFiltreUtilisateurGroupe()
    {
        var idModelesASuppr = new List<MyKernel.BI.BI.Classe.Modele>();
        foreach (var (modele, u) in UsagesModeles)
        {
            u.GetProprietaires().Clear();
            if (!u.Dashboards.Any() && !u.Diffusions.Any()) idModelesASuppr.Add(modele);
        }

        foreach (var kvpModele in idModelesASuppr)
        {
            UsagesModeles.TryRemove(kvpModele, out _);
        }

        {
            var idChampsASuppr = new List<(MyKernel.BI.BI.Classe.Modele Modele, MyKernel.BI.BI.Classe.Champ Champ)>();
            foreach (var (tuple, u) in UsagesChamps)
            {
                u.GetProprietaires().Clear();
                if (!u.Dashboards.Any() && !u.Diffusions.Any()) idChampsASuppr.Add(tuple);
            }

            foreach (var kvpChamp in idChampsASuppr)
            {
                // Rebuilds a tuple equal to kvpChamp from its two parts, so it removes the same
                // key that was collected.
                UsagesChamps.TryRemove(new ValueTuple<MyKernel.BI.BI.Classe.Modele, MyKernel.BI.BI.Classe.Champ>(kvpChamp.Modele, kvpChamp.Champ), out _);
            }
        }
    }

    /// <summary>
    /// Returns the first model key whose Identifiant matches, or null. This is linear in the number
    /// of models. If two model instances share an identifier, which one wins depends on the
    /// enumeration order.
    /// </summary>
    private MyKernel.BI.BI.Classe.Modele DefaultModele(string idModele) => UsagesModeles.Keys.FirstOrDefault(p => p.Identifiant == idModele);
    /// <summary>
    /// With no match this yields the default tuple (null, null), which GetUtilisationChamp tests
    /// for. The static Equals also copes with null identifiers.
    /// </summary>
    private (MyKernel.BI.BI.Classe.Modele modele, MyKernel.BI.BI.Classe.Champ champ) GetModeleChamp(string idModele, string idChamp) => UsagesChamps.Keys.FirstOrDefault(p => Equals(p.Modele.Identifiant, idModele) && Equals(p.Champ.Identifiant, idChamp));

    public UtilisationModele? GetUtilisationModele(string idModele)
    {
        var modele = DefaultModele(idModele);
        return modele is null ? null : UsagesModeles[modele];
    }

    private UtilisationModele? GetUtilisationChamp(string idModele, string idChamp)
    {
        var tuple = GetModeleChamp(idModele, idChamp);
        return tuple.Equals(default) ? null : UsagesChamps[tuple];
    }

    /// <summary>
    /// For each requested pair that has a usage, one item is appended per dashboard, per diffusion
    /// and per filter owner. A pair with no usage is absent from the result, not mapped to an empty
    /// list. A pair listed twice appends to the same list again: a pair given twice with one
    /// dashboard yields a list of two items.
    /// </summary>
    public Dictionary<(string idModele, string idChamp), List<MyKernel.BI.BI.Classe.ImpactEtDependanceItemImpacted>> GetImpactEtDependanceItemImpacted(IEnumerable<(string idModele, string idChamp)> idChamps)
    {
        Dictionary<(string IdModele, string IdChamp), List<MyKernel.BI.BI.Classe.ImpactEtDependanceItemImpacted>> retour = [];
        foreach (var valueTuple in idChamps)
        {
            var utilisationChamp = GetUtilisationChamp(valueTuple.idModele, valueTuple.idChamp);
            if (utilisationChamp is not null)
            {
                List<MyKernel.BI.BI.Classe.ImpactEtDependanceItemImpacted> itemImpacteds;
                if (!retour.ContainsKey(valueTuple)) retour[valueTuple] = itemImpacteds = [];
                else itemImpacteds = retour[valueTuple];

                foreach (var dashboard in utilisationChamp.Dashboards)
                    itemImpacteds.Add(new MyKernel.BI.BI.Classe.ImpactEtDependanceItemImpacted(MyKernel.BI.BI.MyEnum.EnumImpactEtDependanceTypeItemImpacted.TableauDeBord,
                        dashboard.GetName(),
                        dashboard.IdDashboard,
                        dashboard.ProprietairesDashboard.Select(proprietaire => new MyKernel.BI.BI.Classe.AuditUtilisateur(proprietaire.Login, proprietaire.Prenom, proprietaire.Nom, proprietaire.Identifiant, proprietaire.IsGroupe)).ToList(),
                        []));
                // A diffusion has a single owner, reported with the group flag forced to false.
                foreach (var diffusion in utilisationChamp.Diffusions)
                    itemImpacteds.Add(new MyKernel.BI.BI.Classe.ImpactEtDependanceItemImpacted(MyKernel.BI.BI.MyEnum.EnumImpactEtDependanceTypeItemImpacted.Diffusion,
                        diffusion.GetDiffusionName(),
                        diffusion.IdDiffusion,
                        [new (diffusion.ProprietaireDiffusion.Login, diffusion.ProprietaireDiffusion.Prenom, diffusion.ProprietaireDiffusion.Nom, diffusion.ProprietaireDiffusion.Identifiant, false)],
                        []));
                // For filters, the owner's Nom serves as the item name and its Login as the item
                // identifier.
                foreach (var filtre in utilisationChamp.GetProprietaires())
                    itemImpacteds.Add(new MyKernel.BI.BI.Classe.ImpactEtDependanceItemImpacted(MyKernel.BI.BI.MyEnum.EnumImpactEtDependanceTypeItemImpacted.Filtre,
                        filtre.Nom,
                        filtre.Login,
                        [new (filtre.Login, filtre.Prenom, filtre.Nom, filtre.Identifiant, filtre.IsGroupe)],
                        []));
            }
        }

        return retour;
    }

    /// <summary>
    /// Works like the per-field method but keys on model identifiers and reports only dashboards
    /// and diffusions, even though a model usage also holds filter owners.
    /// </summary>
    public Dictionary<string, List<MyKernel.BI.BI.Classe.ImpactEtDependanceItemImpacted>> GetImpactEtDependanceModeles(IEnumerable<string> identifiantModeles)
    {
        Dictionary<string, List<MyKernel.BI.BI.Classe.ImpactEtDependanceItemImpacted>> retour = [];
        foreach (var id in identifiantModeles)
        {
            var utilisationModele = GetUtilisationModele(id);
            if (utilisationModele is not null)
            {
                List<MyKernel.BI.BI.Classe.ImpactEtDependanceItemImpacted> itemImpacteds;
                if (!retour.ContainsKey(id)) retour[id] = itemImpacteds = [];
                else itemImpacteds = retour[id];

                foreach (var dashboard in utilisationModele.Dashboards)
                    itemImpacteds.Add(new MyKernel.BI.BI.Classe.ImpactEtDependanceItemImpacted(MyKernel.BI.BI.MyEnum.EnumImpactEtDependanceTypeItemImpacted.TableauDeBord,
                        dashboard.GetName(),
                        dashboard.IdDashboard,
                        dashboard.ProprietairesDashboard.Select(proprietaire => new MyKernel.BI.BI.Classe.AuditUtilisateur(proprietaire.Login, proprietaire.Prenom, proprietaire.Nom, proprietaire.Identifiant, proprietaire.IsGroupe)).ToList(),
                        []));
                foreach (var diffusion in utilisationModele.Diffusions)
                    itemImpacteds.Add(new MyKernel.BI.BI.Classe.ImpactEtDependanceItemImpacted(MyKernel.BI.BI.MyEnum.EnumImpactEtDependanceTypeItemImpacted.Diffusion,
                        diffusion.GetDiffusionName(),
                        diffusion.IdDiffusion,
                        [new (diffusion.ProprietaireDiffusion.Login, diffusion.ProprietaireDiffusion.Prenom, diffusion.ProprietaireDiffusion.Nom, diffusion.ProprietaireDiffusion.Identifiant, false)],
                        []));
            }
        }

        return retour;
    }
}

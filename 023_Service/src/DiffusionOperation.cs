using System.Collections.Concurrent;
using MyKernel.BI.BI.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyServer.Service.Classe.Scan;

/// <summary>
/// Holds the scanner's usage tables by model and by (model, field) pair, with an optional server
/// project source.
/// </summary>
internal sealed class DiffusionOperation
{
    private readonly ConcurrentDictionary<Modele, UtilisationModele> usagesModeles;
    private readonly ConcurrentDictionary<(Modele Modele, Champ Champ), UtilisationModele> usagesChamps;
    private readonly SourceProjetServeur source;
    private readonly EspionGC espion;

    public DiffusionOperation(ScanneurProjet scanneur)
    {
        espion = EspionGC.Creer(this, EnumLogHelper.IsActived(EnumJournalDiagnostic.Memoire));
        usagesModeles = scanneur.UsagesModeles;
        usagesChamps = scanneur.UsagesChamps;
    }

    /// <summary>
    /// Source is only set through this overload; the other leaves it null.
    /// </summary>
    public DiffusionOperation(ScanneurProjet scanneur, SourceProjetServeur sourceProjet)
      : this(scanneur)
    {
        source = sourceProjet;
    }

    /// <summary>
    /// Records the distribution, with its creator as owner, under each model and field used by the
    /// dashboards that its files send (a file's source names the dashboard by its name or identifier);
    /// a distribution scanned again replaces its earlier record.
    /// </summary>
    public void ScanDiffusion_(MyMessenger.BI.BI.Classe.DiffusionLocal diffusion)
    {
        DeleteDiffusion(diffusion);
        var utilisation = new UtilisationDiffusion { IdDiffusion = diffusion.Identifiant };
        utilisation.SetDiffusionName(diffusion.Nom);
        utilisation.SetProprietaireDiffusion(diffusion.Createur == null ? new UtilisationUtilisateurGroupe() : UserGroupFilterOperation.ToUtilisation(diffusion.Createur));

        var sources = diffusion.ListeFichierDiffused.Where(f => !string.IsNullOrEmpty(f.Source)).Select(f => Path.GetFileNameWithoutExtension(f.Source)).ToHashSet();
        bool IsEnvoye(UtilisationModele u) => u.Dashboards.Any(d => sources.Contains(d.IdDashboard) || sources.Contains(d.GetName()));
        foreach (var u in usagesModeles.Values.Concat(usagesChamps.Values).Where(IsEnvoye))
        {
            u.Diffusions.Add(utilisation);
        }
    }

    /// <summary>
    /// Removes the distribution from every model and field it was recorded under; an entry that
    /// nothing uses any more is dropped.
    /// </summary>
    public void DeleteDiffusion(MyMessenger.BI.BI.Classe.DiffusionLocal diffusion)
    {
        foreach (var (modele, u) in usagesModeles)
        {
            if (u.Diffusions.RemoveAll(d => d.IdDiffusion == diffusion.Identifiant) > 0 && DashboardOperation.IsInutilise(u)) usagesModeles.TryRemove(modele, out _);
        }

        foreach (var (cle, u) in usagesChamps)
        {
            if (u.Diffusions.RemoveAll(d => d.IdDiffusion == diffusion.Identifiant) > 0 && DashboardOperation.IsInutilise(u)) usagesChamps.TryRemove(cle, out _);
        }
    }

    /// <summary>
    /// Gives the recorded distribution its new name.
    /// </summary>
    public void MiseAJourDiffusion(MyMessenger.BI.BI.Classe.DiffusionLocal diffusion, string newName)
    {
        foreach (var utilisation in usagesModeles.Values.Concat(usagesChamps.Values).SelectMany(u => u.Diffusions).Where(d => d.IdDiffusion == diffusion.Identifiant))
        {
            utilisation.SetDiffusionName(newName);
        }
    }
}

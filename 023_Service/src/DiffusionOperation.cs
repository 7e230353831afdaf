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
}

using System.Collections.Concurrent;
using MyKernel.BI.BI.Classe;
using MyServer.Service.Classe.Scan;

/// <summary>
/// Reads both usage tables, by model and by (model, field) pair, from the scanner once, at
/// construction.
/// </summary>
internal sealed class UserGroupFilterOperation
{
    private readonly ConcurrentDictionary<Modele, UtilisationModele> usagesModeles;
    private readonly ConcurrentDictionary<(Modele Modele, Champ Champ), UtilisationModele> usagesChamps;
    private readonly SourceProjetServeur source;

    public UserGroupFilterOperation(ScanneurProjet scanneur)
    {
        usagesModeles = scanneur.UsagesModeles;
        usagesChamps = scanneur.UsagesChamps;
    }

    /// <summary>
    /// Chains to the first constructor so the tables are set first; source stays null when only the
    /// scanner is given.
    /// </summary>
    public UserGroupFilterOperation(ScanneurProjet scanneur, SourceProjetServeur sourceProjet)
      : this(scanneur)
    {
        source = sourceProjet;
    }
}

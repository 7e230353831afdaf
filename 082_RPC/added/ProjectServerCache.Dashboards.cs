using System.Linq;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyPersistance.FW.Persistance.Classe;

internal static partial class ProjectServerCache
{
    /// <summary>
    /// A saved dashboard of a served project, read from the project's own storage.
    /// </summary>
    internal static Task<RetourAvecErreur<GroupePersistantBinaire>> ChargerDashboard(string nomProjet, string nom, string dossier, string identifiant)
    {
        SourceProjetServeur source = Manager.Sources.FirstOrDefault(s => s.Nom == nomProjet);
        if (source == null)
            return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>($"Le projet {nomProjet} n'est pas servi par ce serveur."));
        return Task.Run(() => FabriquePersistanceMySystem.Fabriquer(source.Configuration).ChargerDashboard(nom, dossier, 0, identifiant));
    }

    /// <summary>
    /// A served project's saved definition with its models, read from the project's own storage.
    /// </summary>
    internal static Task<RetourAvecErreur<GroupePersistantBinaire>> GroupePersistantBinaireProjetAsync(string nomProjet)
    {
        SourceProjetServeur source = Manager.Sources.FirstOrDefault(s => s.Nom == nomProjet);
        if (source == null)
            return Task.FromResult(new RetourAvecErreur<GroupePersistantBinaire>($"Le projet {nomProjet} n'est pas servi par ce serveur."));
        return Task.Run(() => FabriquePersistanceMySystem.Fabriquer(source.Configuration).ChargerProjet(source.Produit, true));
    }
}

using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyServer.Service.Classe;

namespace MyServer.RPC;

/// <summary>
/// A served project's impacts, as its scan of dashboards, diffusions and user filters records them.
/// </summary>
internal static class ProjetServeurImpacts
{
    internal static Dictionary<(string idModele, string idChamp), List<ImpactEtDependanceItemImpacted>> GetImpactEtDependanceItemImpacted(this ProjetServeur projet, List<(string, string)> clesChamp) =>
        projet.ScanProjet.GetImpactEtDependanceItemImpacted(clesChamp);

    internal static Dictionary<string, List<ImpactEtDependanceItemImpacted>> GetImpactEtDependanceModeles(this ProjetServeur projet, IEnumerable<string> identifiantModeles) =>
        projet.ScanProjet.GetImpactEtDependanceModeles(identifiantModeles);
}

/// <summary>
/// The impacts as the project persistence's client (065) reads them back: by field key or by model.
/// </summary>
internal static class ConverterImpactsServeur
{
    internal static TelbeZa.RPC.ItemsImpactedDUnChampProto ToProto(this KeyValuePair<(string idModele, string idChamp), List<ImpactEtDependanceItemImpacted>> kvp) => new()
    {
        CleChamp = new TelbeZa.RPC.CleChampProto { IdentifiantModele = kvp.Key.idModele ?? string.Empty, IdentifiantChamp = kvp.Key.idChamp ?? string.Empty },
        ItemsImpacted = { kvp.Value.Select(ToProto) }
    };

    internal static TelbeZa.RPC.ItemsImpactedDUnModeleProto ToProto(this KeyValuePair<string, List<ImpactEtDependanceItemImpacted>> kvp) => new()
    {
        IdentifiantModele = kvp.Key ?? string.Empty,
        ItemsImpacted = { kvp.Value.Select(ToProto) }
    };

    private static TelbeZa.RPC.ImpactEtDependanceItemImpactedProto ToProto(ImpactEtDependanceItemImpacted item) => new()
    {
        Type = MyKernel.RPC.Client.Converters.ConverterMyPersistanceMySystemHelper.ToProto(item.Type),
        Identifiant = item.Identifiant ?? string.Empty,
        Nom = item.Nom ?? string.Empty,
        Proprietaires = { item.Proprietaires.Select(x => MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(x)) },
        Lecteurs = { item.Lecteurs.Select(x => MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(x)) }
    };
}

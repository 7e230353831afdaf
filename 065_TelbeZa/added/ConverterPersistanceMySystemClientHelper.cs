using Google.Protobuf.WellKnownTypes;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using TelbeZa.RPC;

namespace MyKernel.RPC.Client.Converters;

/// <summary>
/// Les conversions que le client de la persistance MySystem (ServicePersistanceMySystemGRPC) appelle sous ses propres noms :
/// les journaux et les classeurs se convertissent par ConverterMyPersistanceMySystemHelper (ToObjet), les impacts et
/// dépendances sont écrits ici d'après leurs classes (063).
/// </summary>
public static class ConverterPersistanceMySystemClientHelper
{
    public static LogHistoriqueLancement ToLog(this LogHistoriqueLancementProto proto) => proto.ToObjet();

    public static LogDetail ToLog(this LogDetailProto proto) => proto.ToObjet();

    public static LogDetailErreur ToLog(this LogDetailErreurProto proto) => proto.ToObjet();

    public static ClasseurDTO ToDTO(this ClasseurDTOProto proto) => proto.ToObjet();

    /// <summary>
    /// Le champ (chemin complet, légende) voyage comme la clé d'un champ : ses deux textes dans l'ordre.
    /// </summary>
    public static CleChampProto ToCleChampProto(this (string, string) champ) => champ.ToProto();

    public static ImpactEtDependanceItemImpacted ToImpactEtDependanceItemImpacted(this ImpactEtDependanceItemImpactedProto proto)
        => new(proto.Type.ToEnum(), proto.Nom, proto.Identifiant,
            proto.Proprietaires.Select(p => p.ToObjet()!).ToList(), proto.Lecteurs.Select(p => p.ToObjet()!).ToList());

    public static ImpactEtDependanceItemImpacted ToProto(this ImpactEtDependanceItemImpactedProto proto) => proto.ToImpactEtDependanceItemImpacted();

    public static ImpactEtDependanceDetailTableauDeBord ToDetailTableauDeBord(this ImpactEtDependanceDetailTableauDeBordProto proto)
        => new(proto.TableauDeBordNom, proto.IdTableauDeBord, proto.IdentifiantModele, proto.Utilisateur.ToObjet()!,
            proto.Proprietaires.Select(p => p.ToObjet()!).ToList(), proto.NombreDeRafraichissement, ToDateTime(proto.DateDerniereUtilisation));

    public static ImpactEtDependanceDetailDiffusion ToImpactEtDependanceDetailDiffusion(this ImpactEtDependanceDetailDiffusionProto proto)
        => new(proto.DiffusionNom, proto.IdDiffusion, proto.UtilisateurExpediteur.ToObjet()!, proto.UtilisateurDestinataire.ToObjet()!,
            proto.NombreExpedition, ToDateTime(proto.DateDerniereUtilisation));

    public static ImpactEtDependanceDetailClasseur ToClasseurImpacteDetail(this ImpactEtDependanceDetailClasseurProto proto)
        => new(proto.ClasseurCheminComplet, proto.ClasseurNom, proto.Utilisateur.ToObjet()!, proto.NombreUtilisation,
            ToDateTime(proto.DateDerniereUtilisation));

    private static DateTime ToDateTime(Timestamp? date) => date?.ToDateTime() ?? default;
}

using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.Service.Converters;
using MyIdentityProvider.Service.Converters;
using TelbeZa.RPC;

namespace MyKernel.RPC.Client.Converters;

/// <summary>
/// Les extensions et les comptes tels que les lisent l'authentification (ConverterAuthentificationHelper) et
/// l'administration (017) ; ConverterSerialProtoHelper, hors de la construction (voir README), porte les mêmes
/// conversions avec les types de licence d'une autre énumération.
/// </summary>
public static class ConverterExtensionHelper
{
    public static ExtensionDTOProto ToProto(this ExtensionDTO objet)
    {
        var proto = new ExtensionDTOProto
        {
            Id = objet.Id,
            CleProduit = objet.CleProduit ?? string.Empty,
            CleLicence = objet.CleLicence ?? string.Empty,
            Commentaire = objet.Commentaire ?? string.Empty,
            Nom = objet.Nom ?? string.Empty,
            NomServeur = objet.NomServeur ?? string.Empty,
            NomProjet = objet.NomProjet ?? string.Empty,
            ProLicenceId = objet.ProLicenseId ?? string.Empty,
            IsInside = objet.IsInside,
            CleEditeurInside = objet.CleEditeurInside ?? string.Empty,
            NomEditeurInside = objet.NomEditeurInside ?? string.Empty,
            IsLocatif = objet.IsLocatif,
            DateFinLocation = objet.DateFinLocation.ToProto(),
            DateDerniereConnexionOK = objet.DateDerniereConnexionOK.ToProto(),
            DateDebutOffline = objet.DateDebutOffline.ToProto(),
            EtatLicence = objet.EtatLicence.ToProto(),
            ErreurLicence = objet.ErreurLicence ?? string.Empty,
            Version = objet.Version ?? string.Empty
        };
        proto.Options.AddRange((objet.Options ?? []).Select(o => (EnumOptionExtensionProto)o));
        return proto;
    }

    public static IEnumerable<ExtensionDTOProto> ToProto(this IEnumerable<ExtensionDTO> objets)
        => objets.Select(e => e.ToProto());

    /// <summary>
    /// L'identifiant de l'extension n'est pas sur le fil : ExtensionDTO le recalcule de la clé produit et de la version.
    /// </summary>
    public static ExtensionDTO ToDto(this ExtensionDTOProto proto)
        => new(proto.Id, null, proto.CleProduit, proto.CleLicence, proto.Commentaire, proto.Nom, proto.NomServeur, proto.NomProjet, proto.ProLicenceId,
            proto.IsInside, proto.CleEditeurInside, proto.NomEditeurInside, proto.IsLocatif,
            proto.DateFinLocation?.ToDto(), proto.DateDerniereConnexionOK?.ToDto(), proto.DateDebutOffline?.ToDto(), proto.Version,
            proto.Options.Select(o => (EnumOptionExtension)o).ToList())
        {
            EtatLicence = proto.EtatLicence.ToEnum(),
            ErreurLicence = proto.ErreurLicence
        };

    public static RetourAvecErreur<ExtensionDTO> ToRetour(this RetourExtensionDTOProto proto)
        => proto.RetourCase switch
        {
            RetourExtensionDTOProto.RetourOneofCase.Erreur => proto.Erreur.ToRetour<ExtensionDTO>(),
            RetourExtensionDTOProto.RetourOneofCase.Extension => new RetourAvecErreur<ExtensionDTO>(proto.Extension.ToDto(), true),
            _ => throw new InterneException($"{nameof(proto.RetourCase)}:{proto.RetourCase}")
        };

    public static RetourAvecErreur<List<ExtensionDTO>> ToRetourListExtensionDTO(this RetourListExtensionDTOProto proto)
    {
        switch (proto.RetourCase)
        {
            case RetourListExtensionDTOProto.RetourOneofCase.Erreur:
                return proto.Erreur.ToRetour<List<ExtensionDTO>>();
            case RetourListExtensionDTOProto.RetourOneofCase.Extensions:
                return new RetourAvecErreur<List<ExtensionDTO>>(proto.Extensions.Extension.Select(e => e.ToDto()).ToList(), true);
            default:
                throw new InterneException($"{nameof(proto.RetourCase)}:{proto.RetourCase}");
        }
    }

    public static InfoCompteDTO ToObject(this InfoCompteDTOProto proto)
        => new(proto.Nom, proto.Id, proto.CleLicence, proto.Edition.ToDto(), proto.ConfigurationIdentityProvider?.ToDto(), proto.IsSynchroAuto);

    /// <summary>
    /// Les deux énumérations de l'état d'une licence louée ont les mêmes membres dans le même ordre.
    /// </summary>
    public static EnumErreurLicenceLocatives ToEnum(this EnumErreurLicenceLocativesProto proto)
        => Enum.IsDefined((EnumErreurLicenceLocatives)proto) ? (EnumErreurLicenceLocatives)proto : throw new ArgumentOutOfRangeException(nameof(proto), proto, null);

    public static EnumErreurLicenceLocativesProto ToProto(this EnumErreurLicenceLocatives objet)
        => Enum.IsDefined((EnumErreurLicenceLocativesProto)objet) ? (EnumErreurLicenceLocativesProto)objet : throw new ArgumentOutOfRangeException(nameof(objet), objet, null);
}

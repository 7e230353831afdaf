using Google.Protobuf.Collections;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyIdentity.Service.Converters;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyIdentityProvider.Service.Converters;
using TelbeZa.RPC;

namespace MyKernel.RPC.Client.Converters;

/// <summary>
/// Two-way conversions for extensions, accounts, projects and their enums. The enum switches map
/// each member explicitly, so adding a member on either side makes the conversion throw until a
/// branch is added here.
/// </summary>
public static class ConverterSerialProtoHelper
{

    /// <summary>
    /// The second constructor argument is always null on this path, so whatever it holds is not
    /// carried over the wire. The three dates are message fields that may be absent. The
    /// null-conditional keeps a missing date null in the object rather than failing.
    /// </summary>
    public static ExtensionDTO ToObjet(this ExtensionDTOProto proto)
    {
        return new ExtensionDTO(proto.Id,
                                       null,
                                       proto.CleProduit,
                                       proto.CleLicence,
                                       proto.Commentaire,
                                       proto.Nom,
                                       proto.NomServeur,
                                       proto.NomProjet,
                                       proto.ProLicenceId,
                                       proto.IsInside,
                                       proto.CleEditeurInside,
                                       proto.NomEditeurInside,
                                       proto.IsLocatif,
                                       proto.DateFinLocation?.ToDto(),
                                       proto.DateDerniereConnexionOK?.ToDto(),
                                       proto.DateDebutOffline?.ToDto(),
                                       proto.Version,
                                       proto.Options.ToObject(),
                                       proto.EtatLicence.ToEnum())
        {
            ErreurLicence = proto.ErreurLicence
        };
    }

    /// <summary>
    /// Every element is converted eagerly into a new list, so an unknown enum value in any element
    /// throws here.
    /// </summary>
    public static List<ExtensionDTO> ToObjet(this RepeatedField<ExtensionDTOProto> listeProto)
    {
        return listeProto.Select(objet => objet.ToObjet()).ToList();
    }

    /// <summary>
    /// This is lazy: the items are converted only when enumerated, so conversion errors surface at
    /// enumeration time.
    /// </summary>
    public static IEnumerable<ExtensionDTOProto> ToProto(this IEnumerable<ExtensionDTO> dtos)
    {
        return dtos.Select(dto => dto.ToProto());
    }


    /// <summary>
    /// An unset oneof throws InterneException, and any other unexpected case throws
    /// ArgumentOutOfRangeException. Neither becomes an error result.
    /// </summary>
    public static RetourAvecErreur<ExtensionDTO> ToRetour(this RetourExtensionDTOProto retourExtensionDTOProto)
    {
        switch (retourExtensionDTOProto.RetourCase)
        {
            case RetourExtensionDTOProto.RetourOneofCase.Extension:
                // This relies on a conversion from ExtensionDTO to RetourAvecErreur<ExtensionDTO>
                // defined on that type.
                return (RetourAvecErreur<ExtensionDTO>)retourExtensionDTOProto.Extension.ToObjet();
            case RetourExtensionDTOProto.RetourOneofCase.Erreur:
                return retourExtensionDTOProto.Erreur.ToRetour<ExtensionDTO>();
            case RetourExtensionDTOProto.RetourOneofCase.None:
                throw new InterneException("Erreur recuperation retour");
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public static RetourExtensionDTOProto ToProto(this RetourAvecErreur<ExtensionDTO> objet)
    {
        // On failure only the error branch is filled and Retour is never read, so a failed result
        // may carry a null value.
        if (objet.IsOperationReussie == false)
        {
            RetourExtensionDTOProto errorRetour = new()
            {
                Erreur = ConverterIdentityHelper.ToProto(objet)
            };
            return errorRetour;

        }

        RetourExtensionDTOProto result = new()
        {
            Extension = objet.Retour.ToProto()
        };
        return result;
    }

    /// <summary>
    /// The date fields go through ToProto, which has to handle null dates, since the reverse
    /// conversion treats them as optional. Options is appended through a collection initializer
    /// because repeated fields on a message have no setter.
    /// </summary>
    public static ExtensionDTOProto ToProto(this ExtensionDTO extensionDTO)
    {
        ExtensionDTOProto proto = new()
        {
            CleEditeurInside = extensionDTO.CleEditeurInside,
            CleLicence = extensionDTO.CleLicence,
            CleProduit = extensionDTO.CleProduit,
            Commentaire = extensionDTO.Commentaire,
            Id = extensionDTO.Id,
            IsInside = extensionDTO.IsInside ,
            Nom = extensionDTO.Nom,
            NomEditeurInside = extensionDTO.NomEditeurInside,
            NomProjet = extensionDTO.NomProjet,
            NomServeur = extensionDTO.NomServeur,
            ProLicenceId = extensionDTO.ProLicenseId,
            IsLocatif = extensionDTO.IsLocatif,
            DateFinLocation = extensionDTO.DateFinLocation.ToProto(),
            DateDebutOffline = extensionDTO.DateDebutOffline.ToProto(),
            DateDerniereConnexionOK = extensionDTO.DateDerniereConnexionOK.ToProto(),
            Options = { extensionDTO.Options.ToProto() },
            EtatLicence = extensionDTO.EtatLicence.ToProto(),
            ErreurLicence = extensionDTO.ErreurLicence,
            Version = extensionDTO.Version
        };

        return proto;
    }

    /// <summary>
    /// The output keeps the input order, one message per item. An empty list gives an empty list.
    /// </summary>
    public static List<ExtensionDTOProto> ToProto(this List<ExtensionDTO> liste)
    {
        List < ExtensionDTOProto > retour = new();
        liste.ForEach(objet => retour.Add(objet.ToProto()));
        return retour;
    }


#if AUTRE_ENUM_LICENCE
    public static EnumLicence ToEnum(this EnumLicenceProto proto)
    {
        return proto switch
        {
            EnumLicenceProto.License => EnumLicence.License,
            EnumLicenceProto.Demo => EnumLicence.Demo,
            EnumLicenceProto.Location => EnumLicence.Location,
            EnumLicenceProto.ErreurLicense => EnumLicence.ErreurLicense,
            _ => throw new ArgumentOutOfRangeException(nameof(proto), proto, null)
        };
    }
#endif

#if AUTRE_ENUM_LICENCE
    public static EnumLicenceProto ToProto(this EnumLicence objet)
    {
        return objet switch
        {
            EnumLicence.License => EnumLicenceProto.License,
            EnumLicence.Demo => EnumLicenceProto.Demo,
            EnumLicence.Location => EnumLicenceProto.Location,
            EnumLicence.ErreurLicense => EnumLicenceProto.ErreurLicense,
            _ => throw new ArgumentOutOfRangeException(nameof(objet), objet, null)
        };
    }
#endif

#if AUTRE_ENUM_LICENCE
    public static EnumInside ToEnum(this EnumInsideProto proto)
    {
        return proto switch
        {
            EnumInsideProto.Inside => EnumInside.Inside,
            EnumInsideProto.OutSide => EnumInside.OutSide,
            EnumInsideProto.Interne => EnumInside.Interne,
            _ => throw new ArgumentOutOfRangeException(nameof(proto), proto, null)
        };
    }
#endif


#if AUTRE_ENUM_LICENCE
    public static EnumInsideProto ToProto(this EnumInside objet)
    {
        return objet switch
        {
            EnumInside.Inside => EnumInsideProto.Inside,
            EnumInside.OutSide => EnumInsideProto.OutSide,
            EnumInside.Interne => EnumInsideProto.Interne,
            _ => throw new ArgumentOutOfRangeException(nameof(objet), objet, null)
        };
    }
#endif



    /// <summary>
    /// The proto member Reussie maps to the lowercase enum member reussie. Both names have to stay
    /// in step if either is renamed.
    /// </summary>
    public static EnumErreurLicenceLocatives ToEnum(this EnumErreurLicenceLocativesProto proto)
    {
        return proto switch
        {
            EnumErreurLicenceLocativesProto.Reussie => EnumErreurLicenceLocatives.Reussie,
            EnumErreurLicenceLocativesProto.OfflinePlus10Jours => EnumErreurLicenceLocatives.OfflinePlus10Jours,
            EnumErreurLicenceLocativesProto.OfflineMoins10Jours => EnumErreurLicenceLocatives.OfflineMoins10Jours,
            EnumErreurLicenceLocativesProto.LocationTermined => EnumErreurLicenceLocatives.LocationTermined,
            EnumErreurLicenceLocativesProto.LocationMoins7Jours => EnumErreurLicenceLocatives.LocationMoins7Jours,
            EnumErreurLicenceLocativesProto.Ok => EnumErreurLicenceLocatives.Ok,
            EnumErreurLicenceLocativesProto.OkLocatif => EnumErreurLicenceLocatives.OkLocatif,
            EnumErreurLicenceLocativesProto.OfflineExpiree => EnumErreurLicenceLocatives.OfflineExpiree,
            EnumErreurLicenceLocativesProto.OfflineTerminee => EnumErreurLicenceLocatives.OfflineTerminee,
            EnumErreurLicenceLocativesProto.LocationExpire => EnumErreurLicenceLocatives.LocationExpire,
            _ => throw new ArgumentOutOfRangeException(nameof(proto), proto, null)
        };
    }


    public static EnumErreurLicenceLocativesProto ToProto(this EnumErreurLicenceLocatives objet)
    {
        return objet switch
        {
            EnumErreurLicenceLocatives.Reussie => EnumErreurLicenceLocativesProto.Reussie,
            EnumErreurLicenceLocatives.OfflinePlus10Jours => EnumErreurLicenceLocativesProto.OfflinePlus10Jours,
            EnumErreurLicenceLocatives.OfflineMoins10Jours => EnumErreurLicenceLocativesProto.OfflineMoins10Jours,
            EnumErreurLicenceLocatives.LocationTermined => EnumErreurLicenceLocativesProto.LocationTermined,
            EnumErreurLicenceLocatives.LocationMoins7Jours => EnumErreurLicenceLocativesProto.LocationMoins7Jours,
            EnumErreurLicenceLocatives.Ok => EnumErreurLicenceLocativesProto.Ok,
            EnumErreurLicenceLocatives.OkLocatif => EnumErreurLicenceLocativesProto.OkLocatif,
            EnumErreurLicenceLocatives.OfflineExpiree => EnumErreurLicenceLocativesProto.OfflineExpiree,
            EnumErreurLicenceLocatives.OfflineTerminee => EnumErreurLicenceLocativesProto.OfflineTerminee,
            EnumErreurLicenceLocatives.LocationExpire => EnumErreurLicenceLocativesProto.LocationExpire,
            _ => throw new ArgumentOutOfRangeException(nameof(objet), objet, null)
        };
    }

    #region ProjetDTO
    /// <summary>
    /// The constructor arguments are positional, so the flag order here must match the ProjetDTO
    /// constructor exactly.
    /// </summary>
    public static ProjetDTO ToObject(this ProjetDTOProto proto)
    {
        return new ProjetDTO(proto.Nom, proto.Chemin, proto.IsData, proto.IsCyritia, proto.IsBuilder,
            proto.IsMessenger, proto.IsAdministrator, proto.IsPage, proto.IsCenter, proto.IsEmbedded);
    }

    public static List<ProjetDTO> ToObject(this RepeatedField<ProjetDTOProto> protos)
    {
        List<ProjetDTO> result = new();
        protos.ForEach(proto => result.Add(proto.ToObject()));
        return result;
    }
    #endregion

    #region InfoCompte

    /// <summary>
    /// An account listed without its identity provider configuration (CompteSimple) comes back
    /// without one. Nom is passed first, matching the constructor's parameter order.
    /// </summary>
    public static InfoCompteDTO ToObject(this InfoCompteDTOProto proto)
    {
        return new InfoCompteDTO(proto.Nom,
                                 proto.Id,
                                 proto.CleLicence,
                                 proto.Edition.ToDto(),
                                 proto.ConfigurationIdentityProvider?.ToDto(),
                                 proto.IsSynchroAuto);

    }

    public static List<InfoCompteDTO> ToObject(this RepeatedField<InfoCompteDTOProto> protos)
    {
        List<InfoCompteDTO> result = new();
        protos.ForEach(proto => result.Add(proto.ToObject()));
        return result;
    }

    public static InfoCompteDTOProto ToProto(this InfoCompteDTO dto)
    {
        return new InfoCompteDTOProto
        {
            Id = dto.Id,
            CleLicence = dto.CleLicence ?? string.Empty,
            Edition = dto.Edition.ToProto(),
            ConfigurationIdentityProvider = dto.ConfigurationIdentityProvider?.ToProto(),
            IsSynchroAuto = dto.IsSynchroAuto,
            Nom = dto.Nom,
        };
    }


    public static RepeatedField<InfoCompteDTOProto> ToProto(this List<InfoCompteDTO> dtos)
    {
        RepeatedField<InfoCompteDTOProto> result = new();

        dtos.ForEach(dto => result.Add(dto.ToProto()));

        return result;
    }

    #endregion InfoCompte

    #region ListExtension

    /// <summary>
    /// When the call succeeded, Retour is assumed non-null. Its items are appended into the nested
    /// list message, so an empty list still sets the Extensions case rather than leaving the oneof
    /// unset.
    /// </summary>
    public static RetourListExtensionDTOProto ToRetourListExtensionDTOProto(this IRetourAvecErreur<List<ExtensionDTO>> dto)
    {
        if (dto.IsOperationReussie == false)
        {
            RetourListExtensionDTOProto errorRetour = new()
            {
                Erreur = dto.ToProto(),
            };
            return errorRetour;

        }

        RetourListExtensionDTOProto result = new()
        {
            Extensions = new ListExtensionDTOProto()
            {
                Extension = { dto.Retour.ToProto() }
            }
        };
        return result;
    }

    /// <summary>
    /// This relies on a conversion from List&lt;ExtensionDTO&gt; to the result type. An empty
    /// Extensions message gives a successful empty list.
    /// </summary>
    public static RetourAvecErreur<List<ExtensionDTO>> ToRetourListExtensionDTO(this RetourListExtensionDTOProto proto)
    {
        switch (proto.RetourCase)
        {
            case RetourListExtensionDTOProto.RetourOneofCase.Erreur:
                return proto.Erreur.ToRetour<List<ExtensionDTO>>();
            case RetourListExtensionDTOProto.RetourOneofCase.Extensions:
                return (RetourAvecErreur<List<ExtensionDTO>>)proto.Extensions.Extension.ToObjet();
            default:
                throw new InterneException($"{nameof(proto.RetourCase)}:{proto.RetourCase}");
        }
    }


    #endregion ListExtension

    #region RetourExtensionDTO

    public static RetourExtensionDTOProto ToRetourExtensionDTOProto(this IRetourAvecErreur<ExtensionDTO> dto)
    {
        if (dto.IsOperationReussie == false)
        {
            RetourExtensionDTOProto errorRetour = new()
            {
                Erreur = dto.ToProto(),
            };
            return errorRetour;
        }

        RetourExtensionDTOProto result = new()
        {
            Extension = dto.Retour.ToProto(),
        };

        return result;
    }

    #endregion RetourExtensionDTO

    #region RetourInfocompte

    /// <summary>
    /// On success the InfoCompte case is set from Retour. On failure only Erreur is set.
    /// </summary>
    public static RetourInfoCompteDTOProto ToRetourInfoCompteDTOProtoProto(this IRetourAvecErreur<InfoCompteDTO> dto)
    {
        if (dto.IsOperationReussie == false)
        {
            RetourInfoCompteDTOProto errorRetour = new()
            {
                Erreur = dto.ToProto(),
            };
            return errorRetour;
        }

        RetourInfoCompteDTOProto result = new()
        {
            InfoCompte = dto.Retour.ToProto(),

        };

        return result;

    }

    /// <summary>
    /// Despite the name, this converts the message back into a result object. Any case other than
    /// Erreur or InfoCompte throws.
    /// </summary>
    public static RetourAvecErreur<InfoCompteDTO> ToRetourInfoCompteDTOProto(this RetourInfoCompteDTOProto proto)
    {
        switch (proto.RetourCase)
        {
            case RetourInfoCompteDTOProto.RetourOneofCase.Erreur:
                return proto.Erreur.ToRetour<InfoCompteDTO>();
            case RetourInfoCompteDTOProto.RetourOneofCase.InfoCompte:
                return (RetourAvecErreur<InfoCompteDTO>)proto.InfoCompte.ToObject();
            default:
                throw new InterneException($"{nameof(proto.RetourCase)}:{proto.RetourCase}");
        }
    }



    #endregion RetourInfocompte

    #region EnumOptionExtension

    /// <summary>
    /// A null list yields an empty repeated field, so the caller can always add the result into a
    /// message.
    /// </summary>
    public static RepeatedField<EnumOptionExtensionProto> ToProto(this List<EnumOptionExtension>? enumOptionDto)
    {
        RepeatedField<EnumOptionExtensionProto> protos = new();

        enumOptionDto?.ForEach(enumOption => protos.Add(enumOption.ToProto()));

        return protos;
    }


    /// <summary>
    /// A null or empty field yields an empty list, never null.
    /// </summary>
    public static List<EnumOptionExtension> ToObject(this RepeatedField<EnumOptionExtensionProto>? proto)
    {
        List<EnumOptionExtension> dtos = new();
        if (proto != null)
        {
            proto.ForEach(enumOption => dtos.Add(enumOption.ToEnum()));
        }

        return dtos;
    }

    /// <summary>
    /// Only the two known options are accepted. An unrecognised wire value throws rather than being
    /// dropped.
    /// </summary>
    public static EnumOptionExtension ToEnum(this EnumOptionExtensionProto proto)
    {

        return proto switch
        {
            EnumOptionExtensionProto.AjouterModel => EnumOptionExtension.AjouterModele,
            EnumOptionExtensionProto.AjouterModelFichier => EnumOptionExtension.AjouterModeleFichier,
            _ => throw new ArgumentOutOfRangeException(nameof(proto), proto, null)
        };
    }


    public static EnumOptionExtensionProto ToProto(this EnumOptionExtension enumOption)
    {
        return enumOption switch
        {
            EnumOptionExtension.AjouterModele => EnumOptionExtensionProto.AjouterModel,
            EnumOptionExtension.AjouterModeleFichier => EnumOptionExtensionProto.AjouterModelFichier,
            _ => throw new ArgumentOutOfRangeException(nameof(enumOption), enumOption, null)
        };
    }
    #endregion EnumOptionExtension
}

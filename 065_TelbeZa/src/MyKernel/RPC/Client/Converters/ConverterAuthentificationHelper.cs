/*
 * Converts between the generated protobuf messages of the RPC layer and the identity DTOs used in
 * process, in both directions. Most response messages hold a oneof named Retour with an Erreur
 * branch and a payload branch. The proto-to-DTO ToRetour overloads switch on RetourCase, throw
 * InterneException when no branch is set, and pass the Erreur branch to a generic ToRetour<T> on
 * the error message. Otherwise they convert the payload and wrap it as a RetourAvecErreur<T>,
 * mostly through an explicit cast. Nested data is converted by chaining the ToDto/ToProto pairs
 * below. Dates go out as UTC Timestamps and come back in local time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using TelbeZa.RPC;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.Service.Converters;

// ReSharper disable once CheckNamespace
namespace MyKernel.RPC.Client.Converters
{
    /// <summary>
    /// Stateless extension methods, so they can be called as proto.ToRetour() or dto.ToProto() on
    /// either side of the channel. Overloads share the names ToRetour, ToDto and ToProto and are
    /// chosen by the static type of the receiver.
    /// </summary>
    public static class ConverterAuthentificationHelper
    {
        /// <summary>
        /// Unwraps a string list response. A populated list is copied into a new List&lt;string&gt;
        /// so the caller does not hold the generated repeated field.
        /// </summary>
        public static RetourAvecErreur<List<string>> ToRetour(this RetourAvecErreurDeListeStringProto proto)
        {
            switch (proto.RetourCase)
            {
                // A message with no branch set is treated as an internal fault rather than as an
                // empty success.
                case RetourAvecErreurDeListeStringProto.RetourOneofCase.None:
                    throw new InterneException("RetourCase.None");
                case RetourAvecErreurDeListeStringProto.RetourOneofCase.Erreur:
                    return proto.Erreur.ToRetour<List<string>>();
                case RetourAvecErreurDeListeStringProto.RetourOneofCase.ListeStringProto:
                    return (RetourAvecErreur<List<string>>)proto.ListeStringProto.Liste.ToList();
                default:
                    // Only reached if the generated oneof enum gains a case that this switch does
                    // not handle.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds the request that sets a project's administrators for an account. Admins keep
        /// their list order. The list must not be null, because ForEach is called on it directly.
        /// </summary>
        public static DefinirAdminsProjetRequest DefinirAdminsProjetRequest(string nomProjet, List<UserLicenceDTO> admins,
                                                                            int accountId)
        {
            var listUserLicenceDTO = new ListUserLicenceDTOProto();
            admins.ForEach(p => { listUserLicenceDTO.ListUserLicenceDTO.Add(p.ToProto()); });
            return new DefinirAdminsProjetRequest
            {
                   NomProjet = nomProjet,
                   ListUserLicenceDTO = listUserLicenceDTO,
                   IdCompte = accountId
            };
        }
        /// <summary>
        /// Same oneof pattern as above. The account payload is converted by ToObject rather than
        /// ToDto.
        /// </summary>
        public static RetourAvecErreur<InfoCompteDTO> ToRetour(this RetourInfoCompteDTOProto proto)
        {
            switch (proto.RetourCase)
            {
                case RetourInfoCompteDTOProto.RetourOneofCase.None:
                    throw new InterneException("RetourCase.None");
                case RetourInfoCompteDTOProto.RetourOneofCase.Erreur:
                    return proto.Erreur.ToRetour<InfoCompteDTO>();
                case RetourInfoCompteDTOProto.RetourOneofCase.InfoCompte:
                    return (RetourAvecErreur<InfoCompteDTO>)proto.InfoCompte.ToObject();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Same oneof pattern for a single user's licence information, converted by the ToDto
        /// overload further down.
        /// </summary>
        public static RetourAvecErreur<InfoUserLicenceDTO> ToRetour(this GetInfoUserLicenceResponse proto)
        {
            switch (proto.RetourCase)
            {
                case GetInfoUserLicenceResponse.RetourOneofCase.None:
                    throw new InterneException("RetourCase.None");
                case GetInfoUserLicenceResponse.RetourOneofCase.Erreur:
                    return proto.Erreur.ToRetour<InfoUserLicenceDTO>();
                case GetInfoUserLicenceResponse.RetourOneofCase.InfoUserLicence:
                    return (RetourAvecErreur<InfoUserLicenceDTO>)proto.InfoUserLicence.ToDto();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Authentication does not use the usual cast. The tuple branch always carries data, and
        /// the operation is marked successful only when its licence code is Reussie. For example,
        /// LoginMdpIncorrect still returns the tuple, but as a failure.
        /// </summary>
        public static RetourAvecErreur<Tuple<EnumErreurLicence, AuthUserDTO>> ToRetour(
                this AuthentifierResponse proto)
        {
            switch (proto.RetourCase)
            {
                case AuthentifierResponse.RetourOneofCase.None:
                    throw new InterneException("RetourCase.None");
                case AuthentifierResponse.RetourOneofCase.Erreur:
                    return proto.Erreur.ToRetour<Tuple<EnumErreurLicence, AuthUserDTO>>();
                case AuthentifierResponse.RetourOneofCase.TupleEnumErreurLicenceOld:
                    // The message text is taken from the nested Erreur when the sender attached
                    // one (see the optional erreur parameter of the tuple ToProto). Otherwise null
                    // is passed.
                    return new RetourAvecErreur<Tuple<EnumErreurLicence, AuthUserDTO>>(
                            proto.TupleEnumErreurLicenceOld.ToDto(),
                            proto.TupleEnumErreurLicenceOld.EnumErreurLicence
                            == EnumErreurLicenceProto.Reussie,
                            proto.TupleEnumErreurLicenceOld.Erreur?.MessageErreur);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Unwraps a project list through ListeProjetDTOProto.ToDto, which converts each
        /// ProjetDTOProto in order.
        /// </summary>
        public static RetourAvecErreur<List<ProjetDTO>> ToRetour(this RetourListProjetDTOProto proto)
        {
            switch (proto.RetourCase)
            {
                case RetourListProjetDTOProto.RetourOneofCase.None:
                    throw new InterneException("RetourCase.None");
                case RetourListProjetDTOProto.RetourOneofCase.Erreur:
                    return proto.Erreur.ToRetour<List<ProjetDTO>>();
                case RetourListProjetDTOProto.RetourOneofCase.Projets:
                    return (RetourAvecErreur<List<ProjetDTO>>)proto.Projets.ToDto();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Unwraps the three addresses of the center through InfosCenterDTOProto.ToDto.
        /// </summary>
        public static RetourAvecErreur<InfosCenterDTO> ToRetour(this GetInfosCenterResponse proto)
        {
            switch (proto.RetourCase)
            {
                case GetInfosCenterResponse.RetourOneofCase.None:
                    throw new InterneException("RetourCase.None");
                case GetInfosCenterResponse.RetourOneofCase.Erreur:
                    return proto.Erreur.ToRetour<InfosCenterDTO>();
                case GetInfosCenterResponse.RetourOneofCase.InfosCenter:
                    return (RetourAvecErreur<InfosCenterDTO>)proto.InfosCenter.ToDto();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// For the Extensions branch, the whole message is handed to ToRetourListExtensionDTO
        /// rather than just its payload. That helper builds the final RetourAvecErreur itself.
        /// </summary>
        public static RetourAvecErreur<List<ExtensionDTO>> ToRetour(this RetourListExtensionDTOProto proto)
        {
            switch (proto.RetourCase)
            {
                case RetourListExtensionDTOProto.RetourOneofCase.None:
                    throw new InterneException("RetourCase.None");
                case RetourListExtensionDTOProto.RetourOneofCase.Erreur:
                    return proto.Erreur.ToRetour<List<ExtensionDTO>>();
                case RetourListExtensionDTOProto.RetourOneofCase.Extensions:
                    return proto.ToRetourListExtensionDTO();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Unwraps a product-key check. The payload is itself a oneof (name or error code) and is
        /// decoded by SortieVerifCleProduitExtensionProto.ToDto.
        /// </summary>
        public static RetourAvecErreur<SortieVerifCleProduitExtensions> ToRetour(this VerifierCleProduitResponse proto)
        {
            switch (proto.RetourCase)
            {
                case VerifierCleProduitResponse.RetourOneofCase.None:
                    throw new InterneException("RetourCase.None");
                case VerifierCleProduitResponse.RetourOneofCase.Erreur:
                    return proto.Erreur.ToRetour<SortieVerifCleProduitExtensions>();
                case VerifierCleProduitResponse.RetourOneofCase.SortieVerifCleProduitExtension:
                    return (RetourAvecErreur<SortieVerifCleProduitExtensions>)proto.SortieVerifCleProduitExtension.ToDto();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// The UserLicences branch is converted by ToListUserLicenceDTOProtoResponse, which returns
        /// the RetourAvecErreur directly, so no cast is needed.
        /// </summary>
        public static RetourAvecErreur<List<UserLicenceDTO>> ToRetour(this GetUsersCompteEligiblesAdminResponse proto)
        {
            switch (proto.RetourCase)
            {
                case GetUsersCompteEligiblesAdminResponse.RetourOneofCase.None:
                    throw new InterneException("RetourCase.None");
                case GetUsersCompteEligiblesAdminResponse.RetourOneofCase.Erreur:
                    return proto.Erreur.ToRetour<List<UserLicenceDTO>>();
                case GetUsersCompteEligiblesAdminResponse.RetourOneofCase.UserLicences:
                    return proto.UserLicences.ToListUserLicenceDTOProtoResponse();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Client-side reading of an export check. It is the inverse of the DTO-to-message ToRetour
        /// just below.
        /// </summary>
        public static RetourAvecErreur<SortieCheckExtensionExport> ToRetour(this ExporterInfosExtensionResponse proto)
        {
            switch (proto.RetourCase)
            {
                case ExporterInfosExtensionResponse.RetourOneofCase.None:
                    throw new InterneException("RetourCase.None");
                case ExporterInfosExtensionResponse.RetourOneofCase.Erreur:
                    return proto.Erreur.ToRetour<SortieCheckExtensionExport>();
                case ExporterInfosExtensionResponse.RetourOneofCase.Sortie:
                    return (RetourAvecErreur<SortieCheckExtensionExport>)proto.Sortie.ToDto();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Builds the wire response from a result, setting exactly one oneof branch. On failure
        /// only the error is serialised and Retour is never read. On success Retour is expected to
        /// be non-null.
        /// </summary>
        public static ExporterInfosExtensionResponse ToRetour(this RetourAvecErreur<SortieCheckExtensionExport> dto)
        {
            if (!dto.IsOperationReussie)
                return new ExporterInfosExtensionResponse
                {
                    Erreur = dto.ToProto()
                };
            return new ExporterInfosExtensionResponse
            {
                Sortie = dto.Retour.ToProto()
            };
        }
        /// <summary>
        /// Converts an export tree node. The children are converted through ToProtos, which calls
        /// back into this method, so the recursion follows the whole subtree. The input must
        /// therefore be a finite tree.
        /// </summary>
        public static EntreeItemExportProto ToProto(this EntreeItemExport proto)
        {
            return new EntreeItemExportProto
            {
                   Identifiant = proto.Identifiant,
                   Nom = proto.Nom,
                   Type = proto.Type.ToProto(),
                   Enfants = { ToProtos(proto.Enfants) }
            };
        }

        /// <summary>
        /// Inverse of the method above, rebuilding the subtree recursively. The constructor takes
        /// Nom before Identifiant, the reverse of the initializer order in ToProto.
        /// </summary>
        public static EntreeItemExport ToDto(this EntreeItemExportProto dto)
        {
            return new EntreeItemExport(dto.Nom, dto.Identifiant, dto.Type.ToDto(), dto.Enfants.ToDtos());
        }

        /// <summary>
        /// A null child list gives an empty repeated field, so leaves with no children list
        /// serialise the same as leaves with an empty one.
        /// </summary>
        public static RepeatedField<EntreeItemExportProto> ToProtos(this List<EntreeItemExport> dtos)
        {
            var result = new RepeatedField<EntreeItemExportProto>();
            dtos?.ForEach(p =>
                          {
                              result.Add(p.ToProto());
                          });
            return result;
        }
        /// <summary>
        /// No null check is needed here, because repeated fields of a generated message are never
        /// null.
        /// </summary>
        public static List<EntreeItemExport> ToDtos(this RepeatedField<EntreeItemExportProto> protos)
        {
            var result = new List<EntreeItemExport>();
            protos.ForEach(a =>
            {
                result.Add(a.ToDto());
            });
            return result;
        }
        /// <summary>
        /// Maps the three item kinds one to one. Any other value, including an integer cast to the
        /// enum, falls through to the exception.
        /// </summary>
        public static EnumTypeItemProto ToProto(this EnumTypeItem dto)
        {
            switch (dto)
            {
                case EnumTypeItem.Connexion:
                    return EnumTypeItemProto.Connexion;
                case EnumTypeItem.Dossier:
                    return EnumTypeItemProto.Dossier;
                case EnumTypeItem.Modele:
                    return EnumTypeItemProto.Modele;
            }
            throw new ArgumentOutOfRangeException("dto", dto, null);
        }
        /// <summary>
        /// Mirror of the mapping above. A wire value that is not one of the three kinds, such as
        /// one sent by a peer with a larger enum, throws instead of being guessed.
        /// </summary>
        public static EnumTypeItem ToDto(this EnumTypeItemProto proto)
        {
            switch (proto)
            {
                case EnumTypeItemProto.Connexion:
                    return EnumTypeItem.Connexion;
                case EnumTypeItemProto.Dossier:
                    return EnumTypeItem.Dossier;
                case EnumTypeItemProto.Modele:
                    return EnumTypeItem.Modele;
            }
            throw new ArgumentOutOfRangeException("proto", proto, null);
        }
        /// <summary>
        /// Field-by-field copy. Erreur is assigned without conversion, so both types must declare
        /// it with the same type.
        /// </summary>
        public static SortieCheckExtensionExportProto ToProto(this SortieCheckExtensionExport dto)
        {
            var result = new SortieCheckExtensionExportProto
            {
                CleProduit = dto.CleProduit,
                NomExtension = dto.NomExtension,
                Erreur = dto.Erreur
            };
            return result;
        }

        /// <summary>
        /// Positional constructor: the order is product key, extension name, error.
        /// </summary>
        public static SortieCheckExtensionExport ToDto(this SortieCheckExtensionExportProto proto)
        {
            return new SortieCheckExtensionExport(proto.CleProduit, proto.NomExtension, proto.Erreur);
        }

        /// <summary>
        /// Only one of the two fields ends up set on the result, matching the branch received. A
        /// message with neither branch set is rejected like the None case of the response wrappers.
        /// </summary>
        public static SortieVerifCleProduitExtensions ToDto(this SortieVerifCleProduitExtensionProto proto)
        {
            switch (proto.RetourCase)
            {
                case SortieVerifCleProduitExtensionProto.RetourOneofCase.NomExtension:
                    return new SortieVerifCleProduitExtensions
                           {
                                  NomExtension = proto.NomExtension
                           };
                case SortieVerifCleProduitExtensionProto.RetourOneofCase.Erreur:
                    return new SortieVerifCleProduitExtensions
                           {
                                  Erreur = proto.Erreur
                           };
                default:
                    throw new InterneException("RetourCase.None");
            }
        }

        /// <summary>
        /// A non-zero Erreur wins. For example, Erreur = 3 with NomExtension also filled sends only
        /// the error, and the name is lost. A zero error sends the name branch. After a round trip,
        /// ToDto therefore yields an object with either a name or a non-zero error.
        /// </summary>
        public static SortieVerifCleProduitExtensionProto ToProto(this SortieVerifCleProduitExtensions objet)
        {
            if (objet.Erreur != 0)
                return new SortieVerifCleProduitExtensionProto
                {
                       Erreur = objet.Erreur
                };
            return new SortieVerifCleProduitExtensionProto
                   {
                          NomExtension = objet.NomExtension
                   };
        }
        /// <summary>
        /// Positional constructor: the order is center, API, authentication address. Swapping
        /// arguments would still compile if they share a type.
        /// </summary>
        public static InfosCenterDTO ToDto(this InfosCenterDTOProto proto)
        {
            return new InfosCenterDTO(proto.AdresseCenter, proto.AdresseApi, proto.AdresseAuthentification);
        }

        public static InfosCenterDTOProto ToProto(this InfosCenterDTO objet)
        {
            return new InfosCenterDTOProto
            {
                   AdresseApi = objet.AdresseApi,
                   AdresseAuthentification = objet.AdresseAuthentification,
                   AdresseCenter = objet.AdresseCenter
            };
        }
        /// <summary>
        /// Builds a new list, keeping the wire order of the projects.
        /// </summary>
        public static List<ProjetDTO> ToDto(this ListeProjetDTOProto proto)
        {
            var retour = new List<ProjetDTO>();
            proto.ListeProjetDTO.ForEach(p => { retour.Add(p.ToDto()); });
            return retour;
        }
        /// <summary>
        /// The list must not be null, since ForEach is called on it directly.
        /// </summary>
        public static ListeProjetDTOProto ToProto(this List<ProjetDTO> objet)
        {
            var retour = new ListeProjetDTOProto();
            objet.ForEach(p => { retour.ListeProjetDTO.Add(p.ToProto()); });
            return retour;
        }
        /// <summary>
        /// The ten values are passed by position. A new project field has to be added to this
        /// constructor call and to ToProto below, or it is silently dropped on the way through.
        /// </summary>
        public static ProjetDTO ToDto(this ProjetDTOProto proto)
        {
            return new ProjetDTO(proto.Nom, proto.Chemin, proto.IsData, proto.IsCyritia, proto.IsBuilder,
                                 proto.IsMessenger, proto.IsAdministrator, proto.IsPage, proto.IsCenter, proto.IsEmbedded);
        }
        public static ProjetDTOProto ToProto(this ProjetDTO objet)
        {
            return new ProjetDTOProto
                   {
                          Nom           = objet.Nom,
                          Chemin        = objet.Chemin,
                          IsData        = objet.IsData,
                          IsCyritia     = objet.IsCyritia,
                          IsBuilder     = objet.IsBuilder,
                          IsMessenger   = objet.IsMessenger,
                          IsAdministrator = objet.IsAdministrator,
                          IsPage        = objet.IsPage,
                          IsCenter      = objet.IsCenter,
                          IsEmbedded    = objet.IsEmbedded,
                   };
        }
        /// <summary>
        /// The AuthUser message may be absent, for instance alongside a failure code. In that case
        /// the null-conditional call leaves Item2 null instead of throwing. An unmapped licence
        /// code throws inside ToEnum.
        /// </summary>
        public static Tuple<EnumErreurLicence, AuthUserDTO> ToDto(
            this Tuple_EnumErreurLicenceProto_LicenceProErreurDTOProto proto)
        {
            var enumErreurLicence = proto.EnumErreurLicence.ToEnum();
            var licenceProDTO = proto.AuthUser?.ToDto();
            return Tuple.Create(enumErreurLicence, licenceProDTO);
        }
        /// <summary>
        /// AuthUser is set only when Item2 is present, so a null user stays absent on the wire and
        /// reads back as null in ToDto above. The optional erreur is serialised into the nested
        /// Erreur, which the AuthentifierResponse ToRetour reads for its message.
        /// </summary>
        public static Tuple_EnumErreurLicenceProto_LicenceProErreurDTOProto ToProto(
            this Tuple<EnumErreurLicence, AuthUserDTO> objet,
            RetourAvecErreur erreur = null)
        {
            var proto = new Tuple_EnumErreurLicenceProto_LicenceProErreurDTOProto
            {
                   EnumErreurLicence = objet.Item1.ToProto()
            };
            if (objet.Item2 != null)
                proto.AuthUser = objet.Item2.ToProto();
            if (erreur != null)
                proto.Erreur = erreur.ToProto();
            return proto;
        }
        /// <summary>
        /// Licences is dereferenced without a null check, so the message is expected to always
        /// carry the licence list, even when it is empty. The list is converted by the IEnumerable
        /// overload below.
        /// </summary>
        public static AuthUserDTO ToDto(this AuthUserDTOProto proto)
        {
            return new AuthUserDTO(proto.Id, proto.FirstName,
                                   proto.LastName, proto.IsAd, proto.AccountId, proto.Login, proto.Email,
                                   proto.SidUser,proto.Licences.ListeAuthLicence.ToDto());
        }
        /// <summary>
        /// Licences is converted by the IEnumerable overload below, so objet.Licences must not be
        /// null.
        /// </summary>
        public static AuthUserDTOProto ToProto(this AuthUserDTO objet)
        {
            return new AuthUserDTOProto
            {
                   Id        = objet.Id,
                   FirstName = objet.FirstName,
                   LastName  = objet.LastName,
                   IsAd      = objet.IsAd,
                   AccountId = objet.AccountId,
                   Login     = objet.Login,
                   Email     = objet.Email,
                   SidUser   = objet.SidUser,
                   Licences  = objet.Licences.ToProto(),
            };
        }
        /// <summary>
        /// Builds a new list by converting each licence in enumeration order.
        /// </summary>
        public static List<AuthLicenceDTO> ToDto(this IEnumerable<AuthLicenceDTOProto> proto)
        {
            List<AuthLicenceDTO> retour = new List<AuthLicenceDTO>();
            proto.ForEach(p => retour.Add(p.ToDto()));
            return retour;   
        }
        /// <summary>
        /// The Select projection is lazy. It runs once, when the collection initializer adds the
        /// converted licences to the repeated field.
        /// </summary>
        public static ListeAuthLicenceDTOProto ToProto(this IEnumerable<AuthLicenceDTO> objet)
        {
            return new ListeAuthLicenceDTOProto
            {
                    ListeAuthLicence = {objet.Select(p=>p.ToProto())}
            };   
        }    
        /// <summary>
        /// Each optional date is a Timestamp message that is null when absent, so the
        /// null-conditional chain gives a null DateTime?. Present values come back from ToDateTime
        /// as UTC and are shifted to the machine's zone. For example, 12:00 UTC read on a UTC+2
        /// host gives 14:00.
        /// </summary>
        public static AuthLicenceDTO ToDto(this AuthLicenceDTOProto proto)
        {
            int id = proto.Id;
            string idLicence = proto.IdLicence;
            var date = proto.DateActivation;
            DateTime? dateActivation = date?.ToDateTime().ToLocalTime();
            bool isLocatif = proto.IsLocatif;
            DateTime? dateFinLocation = proto.DateFinLocation?.ToDateTime().ToLocalTime();
            var dateDerniereConnexionOk = proto.DateDerniereConnexionOK?.ToDateTime().ToLocalTime();
            var dateDebutOffline = proto.DateDebutOffline?.ToDateTime().ToLocalTime();
            var type = proto.Type.ToEnum();
            var inside = proto.Inside.ToEnum();
            var cle = proto.CleEditeurInside;
            var nom = proto.NomEditeurInside;
            var retour = new AuthLicenceDTO(id, idLicence, dateActivation, isLocatif, dateFinLocation,
                                            dateDerniereConnexionOk, dateDebutOffline, type, inside, cle, nom)
                         {
                                EtatLicence   = proto.EtatLicence.ToEnum(),
                                ErreurLicence = proto.ErreurLicence,
                         };
            return retour;
        }
        /// <summary>
        /// Dates are sent only when present, so ToDto reads missing ones back as null.
        /// </summary>
        public static AuthLicenceDTOProto ToProto(this AuthLicenceDTO objet)
        {
            var retour = new AuthLicenceDTOProto
                         {
                                Id               = objet.Id,
                                IdLicence        = objet.IdLicence,
                                IsLocatif        = objet.IsLocatif,
                                Type             = objet.Type.ToProto(),
                                Inside           = objet.Inside.ToProto(),
                                CleEditeurInside = objet.CleEditeurInside,
                                NomEditeurInside = objet.NomEditeurInside,
                         };
            // Timestamp.FromDateTime accepts only UTC values, hence the ToUniversalTime call. A
            // value of unspecified kind is treated as local by that call before being converted.
            if (objet.DateActivation != null)
                retour.DateActivation = Timestamp.FromDateTime(objet.DateActivation.Value.ToUniversalTime());
            if (objet.DateFinLocation != null)
                retour.DateFinLocation = Timestamp.FromDateTime(objet.DateFinLocation.Value.ToUniversalTime());

            if (objet.DateDerniereConnexionOK != null)
                retour.DateDerniereConnexionOK = Timestamp.FromDateTime(objet.DateDerniereConnexionOK.Value.ToUniversalTime());

            if (objet.DateDebutOffline != null)
                retour.DateDebutOffline = Timestamp.FromDateTime(objet.DateDebutOffline.Value.ToUniversalTime());

            retour.EtatLicence   = objet.EtatLicence.ToProto();
            retour.ErreurLicence = objet.ErreurLicence;
            return retour;
        }
        /// <summary>
        /// Positional constructor with ten arguments. The order must follow the InfoUserLicenceDTO
        /// constructor, not the field order of the message.
        /// </summary>
        public static InfoUserLicenceDTO ToDto(this InfoUserLicenceDTOProto proto)
        {
            return new InfoUserLicenceDTO(proto.IdUtilisateurLicence, proto.Nom, proto.Prenom,
                                          proto.IsProjectCreator, proto.IsAD, proto.Sid, proto.Login,
                                          proto.Email, proto.IsActive, proto.IsLocked);
        }
        /// <summary>
        /// Field-by-field inverse of the conversion above.
        /// </summary>
        public static InfoUserLicenceDTOProto ToProto(this InfoUserLicenceDTO objet)
        {
            var retour = new InfoUserLicenceDTOProto
                         {
                                IdUtilisateurLicence = objet.IdUtilisateurLicence,
                                Nom = objet.Nom,
                                Prenom = objet.Prenom,
                                IsProjectCreator = objet.IsProjectCreator,
                                IsAD = objet.IsAD,
                                Sid = objet.Sid,
                                Login = objet.Login,
                                Email = objet.Email,
                                IsActive = objet.IsActive,
                                IsLocked = objet.IsLocked
            
                         };
            return retour;
        }
        /// <summary>
        /// Name-for-name mapping of each licence result code. A code added to the proto enum but
        /// not here throws, so both this switch and ToProto below must be extended together.
        /// </summary>
        public static EnumErreurLicence ToEnum(this EnumErreurLicenceProto proto)
        {
            switch (proto)
            {
                case EnumErreurLicenceProto.Reussie:
                    return EnumErreurLicence.Reussie;
                case EnumErreurLicenceProto.LoginMdpIncorrect:
                    return EnumErreurLicence.LoginMdpIncorrect;
                case EnumErreurLicenceProto.PasDeCleLicence:
                    return EnumErreurLicence.PasDeCleLicence;
                case EnumErreurLicenceProto.EmailPasRetrouve:
                    return EnumErreurLicence.EmailPasRetrouve;
                case EnumErreurLicenceProto.ServeurIndisponible:
                    return EnumErreurLicence.ServeurIndisponible;
                case EnumErreurLicenceProto.LicenceBloqued:
                    return EnumErreurLicence.LicenceBloqued;
                case EnumErreurLicenceProto.LicenceDejaUtilised:
                    return EnumErreurLicence.LicenceDejaUtilised;
                case EnumErreurLicenceProto.TouteSessionOccupe:
                    return EnumErreurLicence.TouteSessionOccupe;
                case EnumErreurLicenceProto.Exception:
                    return EnumErreurLicence.Exception;
                case EnumErreurLicenceProto.ProblemeVersion:
                    return EnumErreurLicence.ProblemeVersion;
                case EnumErreurLicenceProto.ErreurVersion:
                    return EnumErreurLicence.ErreurVersion;
                case EnumErreurLicenceProto.ErreurVersionServeur:
                    return EnumErreurLicence.ErreurVersionServeur;
                case EnumErreurLicenceProto.DroitProduit:
                    return EnumErreurLicence.DroitProduit;
                case EnumErreurLicenceProto.LicenceViewer:
                    return EnumErreurLicence.LicenceViewer;
                case EnumErreurLicenceProto.IdpNonAccessible:
                    return EnumErreurLicence.IdpNonAccessible;
                case EnumErreurLicenceProto.LoginInconnu:
                    return EnumErreurLicence.LoginInconnu;
                case EnumErreurLicenceProto.ServeurNfrQueLocalhost:
                    return EnumErreurLicence.ServeurNfrQueLocalhost;
                case EnumErreurLicenceProto.LicenceInactive:
                    return EnumErreurLicence.LicenceInactive;
                case EnumErreurLicenceProto.LimiteProjetsDepassee:
                    return EnumErreurLicence.LimiteProjetsDepassee;
                case EnumErreurLicenceProto.CompteIncorrect:
                    return EnumErreurLicence.CompteIncorrect;
                default:
                    throw new ArgumentOutOfRangeException("proto", proto, null);
            }
        }
        /// <summary>
        /// Mirror of ToEnum. An unmapped value throws rather than being sent as a default code.
        /// </summary>
        public static EnumErreurLicenceProto ToProto(this EnumErreurLicence objet)
        {
            switch (objet)
            {
                case EnumErreurLicence.Reussie:
                    return EnumErreurLicenceProto.Reussie;
                case EnumErreurLicence.LoginMdpIncorrect:
                    return EnumErreurLicenceProto.LoginMdpIncorrect;
                case EnumErreurLicence.PasDeCleLicence:
                    return EnumErreurLicenceProto.PasDeCleLicence;
                case EnumErreurLicence.EmailPasRetrouve:
                    return EnumErreurLicenceProto.EmailPasRetrouve;
                case EnumErreurLicence.ServeurIndisponible:
                    return EnumErreurLicenceProto.ServeurIndisponible;
                case EnumErreurLicence.LicenceBloqued:
                    return EnumErreurLicenceProto.LicenceBloqued;
                case EnumErreurLicence.LicenceDejaUtilised:
                    return EnumErreurLicenceProto.LicenceDejaUtilised;
                case EnumErreurLicence.TouteSessionOccupe:
                    return EnumErreurLicenceProto.TouteSessionOccupe;
                case EnumErreurLicence.Exception:
                    return EnumErreurLicenceProto.Exception;
                case EnumErreurLicence.ProblemeVersion:
                    return EnumErreurLicenceProto.ProblemeVersion;
                case EnumErreurLicence.ErreurVersion:
                    return EnumErreurLicenceProto.ErreurVersion;
                case EnumErreurLicence.ErreurVersionServeur:
                    return EnumErreurLicenceProto.ErreurVersionServeur;
                case EnumErreurLicence.DroitProduit:
                    return EnumErreurLicenceProto.DroitProduit;
                case EnumErreurLicence.LicenceViewer:
                    return EnumErreurLicenceProto.LicenceViewer;
                case EnumErreurLicence.IdpNonAccessible:
                    return EnumErreurLicenceProto.IdpNonAccessible;
                case EnumErreurLicence.LoginInconnu:
                    return EnumErreurLicenceProto.LoginInconnu;
                case EnumErreurLicence.ServeurNfrQueLocalhost:
                    return EnumErreurLicenceProto.ServeurNfrQueLocalhost;
                case EnumErreurLicence.LicenceInactive:
                    return EnumErreurLicenceProto.LicenceInactive;
                case EnumErreurLicence.LimiteProjetsDepassee:
                    return EnumErreurLicenceProto.LimiteProjetsDepassee;
                case EnumErreurLicence.CompteIncorrect:
                    return EnumErreurLicenceProto.CompteIncorrect;
                default:
                    throw new ArgumentOutOfRangeException("objet", objet, null);
            }
        }
        /// <summary>
        /// Server-side wrapping of a licence list result. It sets exactly one branch, and on
        /// success serialises the list through the IEnumerable overload above.
        /// </summary>
        public static RetourListAuthLicenceDTOProto ToRetourListAuthLicenceDTOProto(
                this IRetourAvecErreur<List<AuthLicenceDTO>> dto)
        {
            if (!dto.IsOperationReussie)
                return new RetourListAuthLicenceDTOProto
                       {
                              Erreur = dto.ToProto()
                       };
            return new RetourListAuthLicenceDTOProto
                   {
                          AuthLicences = dto.Retour.ToProto()
                   };
        }
        /// <summary>
        /// Inverse of the method above. Unlike the other wrappers, the None case is folded into the
        /// default branch, but the outcome is the same InterneException.
        /// </summary>
        public static RetourAvecErreur<List<AuthLicenceDTO>> ToRetourListAuthLicenceDTO(
                this RetourListAuthLicenceDTOProto proto)
        {
            switch (proto.RetourCase)
            {
                case RetourListAuthLicenceDTOProto.RetourOneofCase.Erreur:
                    return proto.Erreur.ToRetour<List<AuthLicenceDTO>>();
                case RetourListAuthLicenceDTOProto.RetourOneofCase.AuthLicences:
                    return (RetourAvecErreur<List<AuthLicenceDTO>>)proto.AuthLicences.ListeAuthLicence.ToDto();
                default:
                    throw new InterneException("RetourCase.None");
            }
        }
    }
}

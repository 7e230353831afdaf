/*
 * Extension methods that translate identity-provider data in both directions between the service's
 * domain objects and the gRPC/protobuf messages: results carrying an error, user and group records
 * and their lists, cache-loading state, provider configurations and the provider-type enum. Each
 * ToProto has a matching ToDto or ToDTOEnum, and the composite converters call the smaller ones,
 * so list converters delegate to the per-item converters and the cache-info converter delegates to
 * the enum converters. User and group links cross the wire only as SID strings, so the DTOs
 * rebuilt on the receiving side hold only a Sid for each linked object. Values outside the known
 * cases throw instead of being mapped to a default.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.Interface;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Interface;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.MyEnum;
using MyIdentityProvider.Service.Fabrique;
using MyIdentityProvider.Service.Interface;
using TelbeZa.RPC;

namespace MyIdentityProvider.Service.Converters
{
    /// <summary>
    /// Les conversions proto-dto
    /// </summary>
    public static class ConverterIdentityProviderHelper
    {
        /// <summary>
        /// Retourne true si une erreur et passe dans erreurProto
        /// </summary>
        public static bool TryGetErreurProto<T>(this RetourAvecErreurIdentityProvider<T> retour, out RetourAvecErreurIdentityProviderProto? erreurProto)
        {
            // The error message is built only on failure; on success the out value is null. The
            // return value is the failure flag, not success, so a caller writes "if
            // (r.TryGetErreurProto(out var e)) return e;".
            if (!retour.IsOperationReussie)
            {
                erreurProto = retour.ToProto();
            }
            else
            {
                erreurProto = null;
            }
            return !retour.IsOperationReussie;
        }


        /// <summary>
        /// The payload of type T is dropped; only the error part, via ToRetour().ToProto(), and the
        /// accessibility flag are sent.
        /// </summary>
        public static RetourAvecErreurIdentityProviderProto ToProto<T>(this RetourAvecErreurIdentityProvider<T> retour)
        {
            return new ()
            {
                Erreur = retour.ToRetour().ToProto(),
                IsIdentityProviderAccessible = retour.IsIdentityProviderAccessible
            };
        }
        /// <summary>
        /// The exception itself gives the error content, but whether the provider could be reached
        /// is not known from it and must be passed in by the caller.
        /// </summary>
        public static RetourAvecErreurIdentityProviderProto ToProto(this Exception ex, bool isAccesIdentityProvider)
        {
            return new()
            {
                Erreur = ex.ToProto(),
                IsIdentityProviderAccessible = isAccesIdentityProvider
            };
        }
        /// <summary>
        /// Rebuilds a result whose value is always default(T), null for a reference type or 0 for
        /// an int, so it only carries the error state, message, detail and accessibility flag read
        /// from the message.
        /// </summary>
        public static RetourAvecErreurIdentityProvider<T> ToErreur<T>(this RetourAvecErreurIdentityProviderProto proto)
        {
            return new RetourAvecErreurIdentityProvider<T>(default(T), proto.IsIdentityProviderAccessible, proto.Erreur.IsOperationReussie, proto.Erreur.MessageErreur, proto.Erreur.DetailErreur);
        }

        /// <summary>
        /// Only the group SIDs are sent; the collection initializer adds every entry of SidGroupes
        /// to the repeated field.
        /// </summary>
        public static InfoUtilisateurIdentityProviderProto ToProto(this InfoUtilisateurIdentityProvider info)
        {
            return new InfoUtilisateurIdentityProviderProto()
            {
                Login = info.Login,
                Nom = info.Nom,
                Prenom = info.Prenom,
                Email = info.Email,
                Sid = info.Sid, 
                IsActif = info.IsActif,
                SidGroupes = {info.SidGroupes}
            };
        }

        /// <summary>
        /// Each group SID becomes a group object with only Sid set, keyed by that SID; for example
        /// SidGroupes ["S-1","S-2"] gives two entries, "S-1" and "S-2", with empty names.
        /// ToDictionary throws ArgumentException if the same SID appears twice.
        /// </summary>
        public static InfoUtilisateurIdentityProvider ToDto(this InfoUtilisateurIdentityProviderProto proto)
        {
            var info = new InfoUtilisateurIdentityProvider()
            {
                Login = proto.Login,
                Nom = proto.Nom,
                Prenom = proto.Prenom,
                Sid = proto.Sid,
                Email = proto.Email,
                IsActif = proto.IsActif,
                Groupes = new ConcurrentDictionary<string, InfoGroupeIdentityProvider>(
                                    proto.SidGroupes.Select(x => new InfoGroupeIdentityProvider(){Sid = x})
                                            .ToDictionary(x => x.Sid))
            };
            return info;
        }
        /// <summary>
        /// The users are wrapped in Liste.Infos, converted one by one; an empty list gives a
        /// response with an empty Infos.
        /// </summary>
        public static ListeInfosUtilisateursIdentityProviderResponse ToProto(this List<InfoUtilisateurIdentityProvider> dto)
        {
            return new()
            {
                Liste = new ()
                {
                    Infos = {dto.Select(x => x.ToProto())}
                }

            };
        }
        /// <summary>
        /// Each user goes through the single-user ToDto, so a duplicate group SID in any one user
        /// makes the whole call throw.
        /// </summary>
        public static List<InfoUtilisateurIdentityProvider> ToDto(this ListeInfosUtilisateursIdentityProviderProto proto)
        {
            return proto.Infos.Select(x => x.ToDto()).ToList();
        }
        /// <summary>
        /// Mirrors the user conversion: each member SID becomes a user object with only Sid set,
        /// keyed by SID, and a duplicate SID throws ArgumentException.
        /// </summary>
        public static InfoGroupeIdentityProvider ToDto(this InfoGroupeIdentityProviderProto proto)
        {
            var info = new InfoGroupeIdentityProvider()
            {
                Nom = proto.Nom,
                Sid = proto.Sid,
                Utilisateurs = new ConcurrentDictionary<string, InfoUtilisateurIdentityProvider>(
                    proto.SidUtilisateurs.Select(x => new InfoUtilisateurIdentityProvider(){Sid = x
                    }).ToDictionary(x => x.Sid))

            };
            return info;
        }

        /// <summary>
        /// Only the member SIDs are sent, not the member details.
        /// </summary>
        public static InfoGroupeIdentityProviderProto ToProto(this InfoGroupeIdentityProvider dto)
        {
            return new InfoGroupeIdentityProviderProto()
            {
                Nom = dto.Nom,
                Sid = dto.Sid,
                SidUtilisateurs = { dto.SidUtilisateurs}
            };
        }
        /// <summary>
        /// Each group is converted by the single-group ToDto, in message order.
        /// </summary>
        public static List<InfoGroupeIdentityProvider> ToDto(this ListeInfosGroupesIdentityProviderProto proto)
        {
            return proto.Infos.Select(x => x.ToDto()).ToList();
        }
        /// <summary>
        /// Same wrapping as the user list: the groups go into Liste.Infos of the response.
        /// </summary>
        public static ListeInfosGroupesIdentityProviderResponse ToProto(this List<InfoGroupeIdentityProvider> dto)
        {
            return new()
            {
                Liste = new ()
                {
                    Infos = {dto.Select(x => x.ToProto())}
                }

            };
        }
        /// <summary>
        /// One-to-one by name; a value without an arm, such as an unknown integer held by the
        /// protobuf enum, throws ArgumentOutOfRangeException.
        /// </summary>
        public static EnumEtatCacheIdentityProvider ToDTOEnum(this EnumEtatCacheIdentityProviderProto etat)
        {
            return etat switch
            {
                EnumEtatCacheIdentityProviderProto.NonCharge => EnumEtatCacheIdentityProvider.NonCharge,
                EnumEtatCacheIdentityProviderProto.EnCoursDeChargement => EnumEtatCacheIdentityProvider
                    .EnCoursDeChargement,
                EnumEtatCacheIdentityProviderProto.Charge => EnumEtatCacheIdentityProvider.Charge,
                EnumEtatCacheIdentityProviderProto.EnErreur => EnumEtatCacheIdentityProvider.EnErreur,
                _ => throw new ArgumentOutOfRangeException(nameof(etat), etat, null)
            };
        }

        /// <summary>
        /// Inverse of the mapping above; the four arms must stay in step with it.
        /// </summary>
        public static EnumEtatCacheIdentityProviderProto ToProtoEnum(
            this EnumEtatCacheIdentityProvider etat)
        {
            return etat switch
            {
                EnumEtatCacheIdentityProvider.NonCharge => EnumEtatCacheIdentityProviderProto.NonCharge,
                EnumEtatCacheIdentityProvider.EnCoursDeChargement => EnumEtatCacheIdentityProviderProto.EnCoursDeChargement,
                EnumEtatCacheIdentityProvider.Charge => EnumEtatCacheIdentityProviderProto.Charge,
                EnumEtatCacheIdentityProvider.EnErreur => EnumEtatCacheIdentityProviderProto.EnErreur,
                _ => throw new ArgumentOutOfRangeException(nameof(etat), etat, null)
            };
        }

        /// <summary>
        /// Maps the loading step by name; any other value throws ArgumentOutOfRangeException.
        /// </summary>
        public static EnumProgressionChargementCacheIdP ToDTOEnum(this EnumProgressionChargementCacheIdPProto progression)
        {
            return progression switch
            {
                EnumProgressionChargementCacheIdPProto.Initialisation => EnumProgressionChargementCacheIdP.Initialisation,
                EnumProgressionChargementCacheIdPProto.ChargementUtilisateurs => EnumProgressionChargementCacheIdP
                    .ChargementUtilisateurs,
                EnumProgressionChargementCacheIdPProto.ChargementGroupes => EnumProgressionChargementCacheIdP
                    .ChargementGroupes,
                EnumProgressionChargementCacheIdPProto.Finalisation => EnumProgressionChargementCacheIdP.Finalisation,
                _ => throw new ArgumentOutOfRangeException(nameof(progression), progression, null)
            };
        }

        /// <summary>
        /// Inverse of the step mapping above.
        /// </summary>
        public static EnumProgressionChargementCacheIdPProto ToProtoEnum(
            this EnumProgressionChargementCacheIdP progression)
        {
            return progression switch
            {
                EnumProgressionChargementCacheIdP.Initialisation => EnumProgressionChargementCacheIdPProto.Initialisation,
                EnumProgressionChargementCacheIdP.ChargementUtilisateurs => EnumProgressionChargementCacheIdPProto
                    .ChargementUtilisateurs,
                EnumProgressionChargementCacheIdP.ChargementGroupes => EnumProgressionChargementCacheIdPProto
                    .ChargementGroupes,
                EnumProgressionChargementCacheIdP.Finalisation => EnumProgressionChargementCacheIdPProto.Finalisation,
                _ => throw new ArgumentOutOfRangeException(nameof(progression), progression, null)
            };
        }

        /// <summary>
        /// State and step enums go through ToProtoEnum, and the date and duration go through other
        /// ToProto overloads; the two counts are copied as they are.
        /// </summary>
        public static InfoChargementCacheIdentityProviderProto ToProto(
            this InfoChargementCacheIdentityProvider infoChargementCacheIdP)
        {
            return new InfoChargementCacheIdentityProviderProto()
            {
                Etat = infoChargementCacheIdP.Etat.ToProtoEnum(),
                DateDernierChargement = infoChargementCacheIdP.DateDernierChargement.ToProto(),
                TempsDernierChargement = infoChargementCacheIdP.TempsDernierChargement.ToProto(),
                NombreUtilisateursCharges = infoChargementCacheIdP.NombreUtilisateursCharges,
                NombreGroupesCharges = infoChargementCacheIdP.NombreGroupesCharges
            };

        }
        /// <summary>
        /// The constructor takes its values by position: state, last load date, last load duration,
        /// user count, then group count.
        /// </summary>
        public static InfoChargementCacheIdentityProvider ToDto(
            this InfoChargementCacheIdentityProviderProto proto)
        {
            return new InfoChargementCacheIdentityProvider(proto.Etat.ToDTOEnum(), proto.DateDernierChargement.ToDto(),
                proto.TempsDernierChargement.ToDto(),proto.NombreUtilisateursCharges, proto.NombreGroupesCharges);
        }

        public static ConfigurationIdentityProviderProto ToProto(this IConfigurationIdentityProvider configurationIdentityProvider)
        {
            // Chooses by runtime type and fills exactly one branch of the oneof. Credentials such
            // as MotDePasse and ClientSecret are copied into the message. IsOnlyFirstLevel is sent
            // as IsOnlyFirstLevelAD. A null argument matches no type arm and, like any unlisted
            // implementation, ends in the discard arm and throws ArgumentOutOfRangeException.
            return configurationIdentityProvider switch
            {
                ConfigurationIdPActiveDirectory activeDirectory => new ()
                {
                    ActiveDirectory = new ConfigurationActiveDirectoryProto()
                    {
                        Domaine = activeDirectory.Domaine,
                        Identifiant = activeDirectory.Identifiant,
                        MotDePasse = activeDirectory.MotDePasse,
                        IsOnlyFirstLevelAD = activeDirectory.IsOnlyFirstLevel
                    },
                },
                ConfigurationAzureActiveDirectory azureActiveDirectory => new ()
                {
                    AzureActiveDirectory = new ConfigurationAzureActiveDirectoryProto()
                    {
                        TenantName = azureActiveDirectory.TenantName,
                        TenantId = azureActiveDirectory.TenantId,
                        ClientId = azureActiveDirectory.ClientId,
                        ClientSecret = azureActiveDirectory.ClientSecret
                    },
                },
                ConfigurationAzureB2C azureB2C => new ()
                {
                    AzureB2C = new ConfigurationAzureB2CProto()
                    {
                        TenantName = azureB2C.TenantName,
                        TenantId = azureB2C.TenantId,
                        ClientId = azureB2C.ClientId,
                        ClientSecret = azureB2C.ClientSecret,
                        DomainName = azureB2C.DomainName,
                        LoginPolicy = azureB2C.LoginPolicy,
                        RopcPolicy = azureB2C.RopcPolicy,
                    }
                },
                ConfigurationIdentityProviderAucun => new ()
                {
                    Aucun = new Empty()
                },
                _ => throw new ArgumentOutOfRangeException(nameof(configurationIdentityProvider))
            };

        }
        public static IConfigurationIdentityProvider ToDto(this ConfigurationIdentityProviderProto configurationIdPProto)
        {
            // Chooses by which oneof field is set and passes its fields to the matching
            // constructor in the same order as ToProto reads them. None, meaning no field set, and
            // any other case throw ArgumentOutOfRangeException.
            return configurationIdPProto.RetourCase switch
            {
                ConfigurationIdentityProviderProto.RetourOneofCase.ActiveDirectory
                    => new ConfigurationIdPActiveDirectory(configurationIdPProto.ActiveDirectory.Domaine,
                                    configurationIdPProto.ActiveDirectory.Identifiant,
                                    configurationIdPProto.ActiveDirectory.MotDePasse,
                                    configurationIdPProto.ActiveDirectory.IsOnlyFirstLevelAD),
                ConfigurationIdentityProviderProto.RetourOneofCase.AzureActiveDirectory
                    => new ConfigurationAzureActiveDirectory(
                        configurationIdPProto.AzureActiveDirectory.TenantName,
                        configurationIdPProto.AzureActiveDirectory.TenantId,
                        configurationIdPProto.AzureActiveDirectory.ClientId,
                        configurationIdPProto.AzureActiveDirectory.ClientSecret
                        ),
                ConfigurationIdentityProviderProto.RetourOneofCase.AzureB2C
                    => new ConfigurationAzureB2C(
                        configurationIdPProto.AzureB2C.TenantName,
                        configurationIdPProto.AzureB2C.TenantId,
                        configurationIdPProto.AzureB2C.ClientId,
                        configurationIdPProto.AzureB2C.ClientSecret,
                        configurationIdPProto.AzureB2C.DomainName,
                        configurationIdPProto.AzureB2C.LoginPolicy,
                        configurationIdPProto.AzureB2C.RopcPolicy
                        ),
                ConfigurationIdentityProviderProto.RetourOneofCase.Aucun
                 => new ConfigurationIdentityProviderAucun(),
                ConfigurationIdentityProviderProto.RetourOneofCase.None
                    => throw new ArgumentOutOfRangeException(),
                _ => throw new ArgumentOutOfRangeException()
            };

        }

        /// <summary>
        /// Only the three listed values map; anything else throws InterneException naming the
        /// value.
        /// </summary>
        public static EnumIdentityProviderType ToDto(this EnumIdentityProviderTypeProto proto)
        {
            return proto switch
            {
                EnumIdentityProviderTypeProto.Aucun => EnumIdentityProviderType.Aucun,
                EnumIdentityProviderTypeProto.ActiveDirectory => EnumIdentityProviderType.ActiveDirectory,
                EnumIdentityProviderTypeProto.AzureActiveDirectory => EnumIdentityProviderType.AzureActiveDirectory,
                _ => throw new InterneException($"Valeur {proto} non prise en compte")
            };
        }

        /// <summary>
        /// Inverse of the mapping above, with the same three values and the same exception for any
        /// other.
        /// </summary>
        public static EnumIdentityProviderTypeProto ToProto(this EnumIdentityProviderType dto)
        {
            return dto switch
            {
                EnumIdentityProviderType.Aucun => EnumIdentityProviderTypeProto.Aucun,
                EnumIdentityProviderType.ActiveDirectory => EnumIdentityProviderTypeProto.ActiveDirectory,
                EnumIdentityProviderType.AzureActiveDirectory => EnumIdentityProviderTypeProto.AzureActiveDirectory,
                _ => throw new InterneException($"Valeur {dto} non prise en compte")
            };
        }

      
    }
}

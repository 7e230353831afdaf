/*
 * Converts licence-domain objects of the identity service to and from their protobuf messages, in
 * both directions. These include users, accounts, categories, proxy settings, embedded-licence
 * info and licence processing output. Each region pairs a ToDto extension that reads a message
 * with a ToProto or ToXxxProto method that builds one, plus list variants that convert element by
 * element by calling the single-item converter. The Retour regions wrap those converters in a
 * result envelope: a failed IRetourAvecErreur becomes the Erreur branch of a protobuf oneof, and a
 * successful one becomes the payload branch. Their decoders switch on RetourCase to rebuild a
 * RetourAvecErreur. Because envelopes and parent objects reuse the element converters, a change to
 * one mapping reaches every message that nests it, and the class keeps no state between calls.
 */
#region Usings

using System.Collections.Generic;
using System.Linq;
using MyKernel.RPC.Client.Converters;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Service;
using Google.Protobuf.Collections;
using TelbeZa.RPC;
using MyIdentity.BI.Service.Proxy;
using Google.Protobuf.WellKnownTypes;
using MyException.FW.Interface;
using MyException.FW.Classe;
using MyIdentity.Service.Converters;
using MyIdentity.BI;
using MyIdentity.BI.Classe;
using MyIdentityProvider.Service.Converters;
using MyKernel.RPC.Client;
using MyCore.FW.Helper;
using MyCore.FW.Classe;

#endregion


namespace MyIdentity.RPC.Server.Converters
{
    /// <summary>
    /// Most members are extension methods chosen by the static type of their receiver, so a
    /// RepeatedField, a List and an IEnumerable of the same element type each bind to a different
    /// overload of ToDto or ToProto.
    /// </summary>
    public static class ConverterPersistanceLicence
    {
        #region UserId

        /// <summary>
        /// Unwraps the single Id field; an unset Id reads as 0, so a missing id cannot be told
        /// apart from an id of 0 here, and a null receiver throws NullReferenceException on the
        /// property access.
        /// </summary>
        public static int ToDto(this UserIdProto proto)
        {
            return proto.Id;
        }

        /// <summary>
        /// A plain static method with a type-specific name: all five id builders take one int, so
        /// they could not be overloads of one name, and the two string builders below follow the
        /// same rule.
        /// </summary>
        public static UserIdProto ToUserIdProto(int value)
        {
            var proto = new UserIdProto { Id = value };
            return proto;
        }

        #endregion

        #region AccountId

        /// <summary>
        /// Reached from InfoAccountEmbedded.ToDto through proto.Id.ToDto(), where Id is the
        /// AccountIdProto built by ToAccountIdProto.
        /// </summary>
        public static int ToDto(this AccountIdProto proto)
        {
            return proto.Id;
        }

        /// <summary>
        /// Called by InfoAccountEmbedded.ToProto to wrap the plain AccountId int into the message
        /// the account id travels in.
        /// </summary>
        public static AccountIdProto ToAccountIdProto(int value)
        {
            var proto = new AccountIdProto { Id = value };
            return proto;
        }

        #endregion

        #region CompteId

        public static int ToDto(this CompteIdProto proto)
        {
            return proto.Id;
        }

        public static CompteIdProto ToCompteIdProto(int value)
        {
            var proto = new CompteIdProto { Id = value };
            return proto;
        }

        #endregion

        #region GroupeId

        public static int ToDto(this GroupeIdProto proto)
        {
            return proto.Id;
        }

        public static GroupeIdProto ToGroupeIdProto(int value)
        {
            var proto = new GroupeIdProto { Id = value };
            return proto;
        }

        #endregion

        #region ClientId

        public static int ToDto(this ClientIdProto proto)
        {
            return proto.Id;
        }

        public static ClientIdProto ToClientIdProto(int value)
        {
            var proto = new ClientIdProto { Id = value };
            return proto;
        }

        #endregion

        #region NomCompte

        /// <summary>
        /// Returns Nom as stored; an unset string field in a C# protobuf message reads as an empty
        /// string, not null.
        /// </summary>
        public static string ToDto(this NomCompteProto proto)
        {
            return proto.Nom;
        }

        /// <summary>
        /// Protobuf string setters reject null, so passing null here throws ArgumentNullException
        /// from the initializer instead of producing a message.
        /// </summary>
        public static NomCompteProto ToNomCompteProto(string value)
        {
            var proto = new NomCompteProto { Nom = value };
            return proto;
        }

        #endregion

        #region NomProjet

        public static string ToDto(this NomProjetProto proto)
        {
            return proto.Nom;
        }

        public static NomProjetProto ToNomProjetProto(string value)
        {
            var proto = new NomProjetProto { Nom = value };
            return proto;
        }

        #endregion

        #region UserDTO

        public static UserDTO ToDto(this UserDTOProto proto)
        {
            // Arguments are positional and must follow the UserDTO constructor order. The three
            // flags pass through ToBoolNullable here and ToBoolNullableProto in ToProto, so
            // changing their representation means changing both sides together. Categories is
            // converted by the RepeatedField overload in the Categorie region.
            return new UserDTO(proto.IdCompte
                , proto.Nom
                , proto.Prenom
                , proto.Email
                , proto.Login
                , proto.MotDePasseCrypted
                , proto.IsProjectCreator.ToBoolNullable()
                , proto.IsAD.ToBoolNullable()
                , proto.Sid
                , proto.IsActif.ToBoolNullable()
                , proto.Categories.ToDto());
        }

        /// <summary>
        /// Builds a new list by converting each element with the single-item ToDto above; an empty
        /// repeated field gives an empty list rather than null.
        /// </summary>
        public static List<UserDTO> ToDto(this RepeatedField<UserDTOProto> protos)
        {
            List<UserDTO> result = new List<UserDTO>();
            protos.ForEach(proto => { result.Add(proto.ToDto()); });
            return result;
        }

        public static UserDTOProto ToProto(this UserDTO dto)
        {
            // Repeated fields such as Categories have no setter in generated messages, so the
            // collection initializer calls RepeatedField.Add with the converted collection, which
            // appends every element. MotDePasseCrypted is copied as is, with no encryption or
            // decryption in this method.
            return new UserDTOProto()
            {
                IdCompte = dto.IdCompte,
                Nom = dto.Nom,
                Prenom = dto.Prenom,
                Email = dto.Email,
                Login = dto.Login,
                MotDePasseCrypted = dto.MotDePasseCrypted,
                IsProjectCreator = dto.IsProjectCreator.ToBoolNullableProto(),
                IsAD = dto.IsAD.ToBoolNullableProto(),
                Sid = dto.Sid,
                IsActif = dto.IsActif.ToBoolNullableProto(),
                Categories = { dto.Categories.ToProto() },
            };
        }

        /// <summary>
        /// Unlike the list overloads, this returns a deferred LINQ projection. Nothing is converted
        /// until it is enumerated, each enumeration converts the DTOs again, and changes made to
        /// the source before enumeration are seen.
        /// </summary>
        public static IEnumerable<UserDTOProto> ToProto(this IEnumerable<UserDTO> dtos)
        {
            return dtos.Select(t => t.ToProto());
        }

        #endregion

        #region Categorie

        public static CategorieUserDTO ToDto(this CategorieUserDTOProto proto)
        {
            // Type and Inside both go through ToEnum, each overload picked by the static type of
            // its proto field, while the editor key and name pass through unchanged.
            return new CategorieUserDTO(proto.IsEnabled
                , proto.Type.ToEnum()
                , proto.IsRent
                , proto.Inside.ToEnum()
                , proto.CleEditeurInside
                , proto.NomEditeurInside);
        }

        public static List<CategorieUserDTO> ToDto(this RepeatedField<CategorieUserDTOProto> protos)
        {
            List<CategorieUserDTO> result = new List<CategorieUserDTO>();
            protos.ForEach(proto => { result.Add(proto.ToDto()); });
            return result;
        }

        /// <summary>
        /// Initializer order does not matter for a message; only property names do, so this need
        /// not mirror the constructor order used in ToDto.
        /// </summary>
        public static CategorieUserDTOProto ToProto(this CategorieUserDTO dto)
        {
            return new CategorieUserDTOProto()
            {
                CleEditeurInside = dto.CleEditeurInside,
                Inside = dto.Inside.ToProto(),
                IsEnabled = dto.IsEnabled,
                IsRent = dto.IsRent,
                NomEditeurInside = dto.NomEditeurInside,
                Type = dto.Type.ToProto(),
            };
        }

        /// <summary>
        /// Builds a standalone RepeatedField; UserDTO.ToProto copies its items into the message's
        /// own Categories field through the collection initializer.
        /// </summary>
        public static RepeatedField<CategorieUserDTOProto> ToProto(this List<CategorieUserDTO> dtos)
        {
            RepeatedField<CategorieUserDTOProto> result = new RepeatedField<CategorieUserDTOProto>();
            dtos.ForEach(dto => { result.Add(dto.ToProto()); });
            return result;
        }

        #endregion

        #region LicenceProErreur

        public static LicenceProErreurDTO ToDto(this LicenceProErreurDTOProto proto)
        {
            // Only Type needs an enum conversion; IsEmbedded and the user's names and email are
            // copied unchanged.
            return new LicenceProErreurDTO(proto.IsEmbedded
                , proto.FirstNameUser
                , proto.LastNameUser
                , proto.EmailUser
                , proto.Type.ToEnum());
        }

        public static List<LicenceProErreurDTO> ToDto(this RepeatedField<LicenceProErreurDTOProto> protos)
        {
            List<LicenceProErreurDTO> result = new List<LicenceProErreurDTO>();
            protos.ForEach(proto => { result.Add(proto.ToDto()); });
            return result;
        }

        /// <summary>
        /// Inverse of the ToDto above, field for field, with Type mapped back through ToProto.
        /// </summary>
        public static LicenceProErreurDTOProto ToProto(this LicenceProErreurDTO dto)
        {
            return new LicenceProErreurDTOProto()
            {
                IsEmbedded = dto.IsEmbedded,
                EmailUser = dto.EmailUser,
                FirstNameUser = dto.FirstNameUser,
                Type = dto.Type.ToProto(),
                LastNameUser = dto.LastNameUser,
            };
        }

        public static RepeatedField<LicenceProErreurDTOProto> ToProto(this List<LicenceProErreurDTO> dtos)
        {
            RepeatedField<LicenceProErreurDTOProto> result = new RepeatedField<LicenceProErreurDTOProto>();
            dtos.ForEach(dto => { result.Add(dto.ToProto()); });
            return result;
        }

        #endregion

        #region CompteDTO

        public static CompteDTO ToDto(this InfoCompteDTOProto proto)
        {
            // The proto's Nom is passed where ToProto later reads NomCompte. Edition and
            // ConfigurationIdentityProvider are nested messages converted by their own ToDto, and
            // an unset message field reads as null in C# protobuf, so that converter receives
            // null.
            return new CompteDTO(proto.Id
                , proto.CleLicence
                , proto.Nom
                , proto.Edition.ToDto()
                , proto.ConfigurationIdentityProvider.ToDto()
                , proto.IsSynchroAuto);
        }

        public static List<CompteDTO> ToDto(this RepeatedField<InfoCompteDTOProto> protos)
        {
            List<CompteDTO> result = new List<CompteDTO>();
            protos.ForEach(proto => { result.Add(proto.ToDto()); });
            return result;
        }

        public static InfoCompteDTOProto ToProto(this CompteDTO dto)
        {
            // The message property is Nom while the DTO property is NomCompte, so renaming either
            // side must keep this pair aligned. CompteSystemeDTO.ToProto repeats these same six
            // assignments inline.
            return new InfoCompteDTOProto()
            {
                Id = dto.Id,
                Nom = dto.NomCompte,
                CleLicence = dto.CleLicence,
                Edition = dto.Edition.ToProto(),
                ConfigurationIdentityProvider = dto.ConfigurationIdentityProvider.ToProto(),
                IsSynchroAuto = dto.IsSynchroAuto,
            };
        }

        public static RepeatedField<InfoCompteDTOProto> ToProto(this List<CompteDTO> dtos)
        {
            RepeatedField<InfoCompteDTOProto> result = new RepeatedField<InfoCompteDTOProto>();
            dtos.ForEach(dto => { result.Add(dto.ToProto()); });
            return result;
        }

        #endregion

        #region ConfigurationProxy

        public static ConfigurationProxy ToDto(this ConfigurationProxyProto proto)
        {
            // Port is passed as stored with no range check, and PasswordCrypted travels unchanged
            // in both directions.
            return new ConfigurationProxy(proto.IsActif
                , proto.Adresse
                , proto.Port
                , proto.Username
                , proto.PasswordCrypted);
        }

        public static List<ConfigurationProxy> ToDto(this RepeatedField<ConfigurationProxyProto> protos)
        {
            List<ConfigurationProxy> result = new List<ConfigurationProxy>();
            protos.ForEach(proto => { result.Add(proto.ToDto()); });
            return result;
        }

        /// <summary>
        /// Mirrors the constructor above; the five properties map one to one with identical names.
        /// </summary>
        public static ConfigurationProxyProto ToProto(this ConfigurationProxy dto)
        {
            return new ConfigurationProxyProto()
            {
                IsActif = dto.IsActif,
                Adresse = dto.Adresse,
                PasswordCrypted = dto.PasswordCrypted,
                Port = dto.Port,
                Username = dto.Username,
            };
        }

        public static RepeatedField<ConfigurationProxyProto> ToProto(this List<ConfigurationProxy> dtos)
        {
            RepeatedField<ConfigurationProxyProto> result = new RepeatedField<ConfigurationProxyProto>();
            dtos.ForEach(dto => { result.Add(dto.ToProto()); });
            return result;
        }

        #endregion

        #region CompteSystemeDTO

        public static CompteSystemeDTO ToDto(this CompteSystemeDTOProto proto)
        {
            // Every constructor argument comes from the nested InfoCompte message, in the same
            // order as the CompteDTO mapping. InfoCompte is a message field, so if the sender left
            // it unset the getter returns null and the first access throws NullReferenceException.
            return new CompteSystemeDTO(proto.InfoCompte.Id
                , proto.InfoCompte.CleLicence
                , proto.InfoCompte.Nom
                , proto.InfoCompte.Edition.ToDto()
                , proto.InfoCompte.ConfigurationIdentityProvider.ToDto()
                , proto.InfoCompte.IsSynchroAuto);
        }

        public static List<CompteSystemeDTO> ToDto(this RepeatedField<CompteSystemeDTOProto> protos)
        {
            List<CompteSystemeDTO> result = new List<CompteSystemeDTO>();
            protos.ForEach(proto => { result.Add(proto.ToDto()); });
            return result;
        }

        public static CompteSystemeDTOProto ToProto(this CompteSystemeDTO dto)
        {
            // InfoCompte is rebuilt inline with the same six fields as CompteDTO.ToProto rather
            // than by calling it, so a field added to one mapping has to be added to the other.
            // Users, Embeddeds and Groups are repeated fields filled through collection
            // initializers, and Groups is converted with its flag argument set to true.
            return new CompteSystemeDTOProto()
            {
                InfoCompte = new InfoCompteDTOProto()
                {
                    Id = dto.Id,
                    Nom = dto.NomCompte,
                    CleLicence = dto.CleLicence,
                    Edition = dto.Edition.ToProto(),
                    ConfigurationIdentityProvider = dto.ConfigurationIdentityProvider.ToProto(),
                    IsSynchroAuto = dto.IsSynchroAuto,
                },
                Users = { dto.Users.ToProto() },
                Embeddeds = { dto.Embeddeds.ToProto() },
                Groups = { dto.Groups.ToProto(true) },
            };
        }

        public static RepeatedField<CompteSystemeDTOProto> ToProto(this List<CompteSystemeDTO> dtos)
        {
            RepeatedField<CompteSystemeDTOProto> result = new RepeatedField<CompteSystemeDTOProto>();
            dtos.ForEach(dto => { result.Add(dto.ToProto()); });
            return result;
        }

        #endregion

        #region SortieTraitementLicence

        public static SortieTraitementLicence ToDto(this SortieTraitementLicenceProto proto)
        {
            // Liberation is converted with ToListInt, DetailErreur with ToListString, and
            // Attribution with the SortieAttributionLicence list overload below. The other values,
            // including CleSecrete, are copied unchanged.
            return new SortieTraitementLicence(proto.CleLicence
                , proto.NumeroSeriesServeur
                , proto.NomServeur
                , proto.IsNFR
                , proto.Edition
                , proto.Attribution.ToDto()
                , proto.Liberation.ToListInt()
                , proto.Erreur
                , proto.DetailErreur.ToListString()
                , proto.CleSecrete);
        }

        public static List<SortieTraitementLicence> ToDto(this RepeatedField<SortieTraitementLicenceProto> protos)
        {
            List<SortieTraitementLicence> result = new List<SortieTraitementLicence>();
            protos.ForEach(proto => { result.Add(proto.ToDto()); });
            return result;
        }

        public static SortieTraitementLicenceProto ToProto(this SortieTraitementLicence dto)
        {
            // Liberation and DetailErreur are assigned directly, so they are single message
            // fields, while Attribution is a repeated field without a setter and must be filled by
            // the collection initializer.
            return new SortieTraitementLicenceProto()
            {
                CleLicence = dto.CleLicence,
                CleSecrete = dto.CleSecrete,
                DetailErreur = dto.DetailErreur.ToProto(),
                Edition = dto.Edition,
                Erreur = dto.Erreur,
                IsNFR = dto.IsNFR,
                Liberation = dto.Liberation.ToProto(),
                NomServeur = dto.NomServeur,
                NumeroSeriesServeur = dto.NumeroSeriesServeur,
                Attribution = { dto.Attribution.ToProto() },
            };
        }

        public static RepeatedField<SortieTraitementLicenceProto> ToProto(
            this List<SortieTraitementLicence> dtos)
        {
            RepeatedField<SortieTraitementLicenceProto> result = new RepeatedField<SortieTraitementLicenceProto>();
            dtos.ForEach(dto => { result.Add(dto.ToProto()); });
            return result;
        }

        #endregion

        #region SortieAttributionLicence

        public static SortieAttributionLicence ToDto(this SortieAttributionLicenceProto proto)
        {
            // DateFinLocation is passed with whatever type the message declares, with no date
            // conversion here; Type is the only enum that is mapped.
            return new SortieAttributionLicence(proto.Login
                , proto.LicenceId
                , proto.IsLocatif
                , proto.DateFinLocation
                , proto.Type.ToEnum()
                , proto.IsInside
                , proto.InsideEditorKey);
        }

        public static List<SortieAttributionLicence> ToDto(this RepeatedField<SortieAttributionLicenceProto> protos)
        {
            List<SortieAttributionLicence> result = new List<SortieAttributionLicence>();
            protos.ForEach(proto => { result.Add(proto.ToDto()); });
            return result;
        }

        public static SortieAttributionLicenceProto ToProto(this SortieAttributionLicence dto)
        {
            return new SortieAttributionLicenceProto()
            {
                Login = dto.Login,
                DateFinLocation = dto.DateFinLocation,
                InsideEditorKey = dto.InsideEditorKey,
                IsInside = dto.IsInside,
                IsLocatif = dto.IsLocatif,
                LicenceId = dto.LicenceId,
                Type = dto.Type.ToProto(),
            };
        }

        public static RepeatedField<SortieAttributionLicenceProto> ToProto(this List<SortieAttributionLicence> dtos)
        {
            RepeatedField<SortieAttributionLicenceProto> result = new RepeatedField<SortieAttributionLicenceProto>();
            dtos.ForEach(dto => { result.Add(dto.ToProto()); });
            return result;
        }

        #endregion

        #region ListUserLicence + ListGroupLicence

        /// <summary>
        /// Item1 comes from ListUserLicence.Users and Item2 from ListGroupLicence.Groupes. Both
        /// wrappers are message fields, so an unset one reads as null and makes this throw
        /// NullReferenceException.
        /// </summary>
        public static (List<UserLicenceDTO>, List<GroupeLicenceDTO>) ToDto(this TupleUserGroupLicenceProto proto)
        {
            return (proto.ListUserLicence.Users.ToDto(), proto.ListGroupLicence.Groupes.ToDto());
        }

        public static TupleUserGroupLicenceProto ToProto(
            this (List<UserLicenceDTO>, List<GroupeLicenceDTO>) dto)
        {
            // Each list is first wrapped in its own message, because a repeated field cannot hold
            // a tuple element. The group list is converted with avecUsers set to true, the same
            // argument the group-list envelope uses below.
            return new TupleUserGroupLicenceProto()
            {
                ListUserLicence = new ListUserLicenceDTOProto() { Users = { dto.Item1.ToProto() }, },
                ListGroupLicence = new ListGroupeLicenceDTOProto()
                    { Groupes = { dto.Item2.ToProto(avecUsers: true) }, },
            };
        }

        #endregion

        #region InfoAccountEmbedded

        public static InfoAccountEmbedded ToDto(this InfoAccountEmbeddedProto proto)
        {
            // proto.Id is an AccountIdProto unwrapped by the AccountId ToDto; if Id is unset it
            // reads as null and that extension throws when it reads Id.
            return new InfoAccountEmbedded(proto.AccountName
                , proto.Id.ToDto());
        }

        /// <summary>
        /// Takes IEnumerable rather than RepeatedField, so any sequence of InfoAccountEmbeddedProto
        /// binds here, including a message's repeated field since RepeatedField implements
        /// IEnumerable.
        /// </summary>
        public static List<InfoAccountEmbedded> ToDto(this IEnumerable<InfoAccountEmbeddedProto> protos)
        {
            List<InfoAccountEmbedded> result = new List<InfoAccountEmbedded>();
            protos.ForEach(proto => { result.Add(proto.ToDto()); });
            return result;
        }

        public static InfoAccountEmbeddedProto ToProto(this InfoAccountEmbedded dto)
        {
            // The message stores the account id as an AccountIdProto, not as a plain int, hence
            // the wrapping call.
            return new InfoAccountEmbeddedProto()
            {
                Id = ToAccountIdProto(dto.AccountId),
                AccountName = dto.AccountName,
            };
        }

        public static RepeatedField<InfoAccountEmbeddedProto> ToProto(this List<InfoAccountEmbedded> dtos)
        {
            RepeatedField<InfoAccountEmbeddedProto> result = new RepeatedField<InfoAccountEmbeddedProto>();
            dtos.ForEach(dto => { result.Add(dto.ToProto()); });
            return result;
        }

        #endregion

        #region InfoProjetEmbedded

        public static InfoProjetEmbedded ToDto(this InfoProjetEmbeddedProto proto)
        {
            // Constructor order is Nom, Id, ClientId, ClientSecret; all four values, the secret
            // included, are copied unchanged.
            return new InfoProjetEmbedded(proto.Nom, proto.Id, proto.ClientId, proto.ClientSecret);
        }

        public static List<InfoProjetEmbedded> ToDto(this RepeatedField<InfoProjetEmbeddedProto> protos)
        {
            List<InfoProjetEmbedded> result = new List<InfoProjetEmbedded>();
            protos.ForEach(proto => { result.Add(proto.ToDto()); });
            return result;
        }

        public static InfoProjetEmbeddedProto ToProto(this InfoProjetEmbedded dto)
        {
            return new InfoProjetEmbeddedProto()
            {
                Id = dto.Id,
                ClientId = dto.ClientId,
                ClientSecret = dto.ClientSecret,
                Nom = dto.Nom,
            };
        }

        public static RepeatedField<InfoProjetEmbeddedProto> ToProto(this List<InfoProjetEmbedded> dtos)
        {
            RepeatedField<InfoProjetEmbeddedProto> result = new RepeatedField<InfoProjetEmbeddedProto>();
            dtos.ForEach(dto => { result.Add(dto.ToProto()); });
            return result;
        }

        #endregion

        #region TupleUtilisateurLicenceMigrationProto

        public static (List<UtilisateurLicenceMigration>, bool) ToDto(this TupleUtilisateurLicenceMigrationProto proto)
        {
            // The AD flag sits beside the list rather than inside each element; Item2 maps to
            // IsCompteAD in both directions.
            return (proto.ListeUtilisateurLicenceMigration.Liste.ToDto(), proto.IsCompteAD);
        }

        public static TupleUtilisateurLicenceMigrationProto ToProto(
            this (List<UtilisateurLicenceMigration>, bool) dto)
        {
            // The list is wrapped in ListUtilisateurLicenceMigrationProto, whose Liste repeated
            // field receives the converted users through the collection initializer.
            return new TupleUtilisateurLicenceMigrationProto()
            {
                ListeUtilisateurLicenceMigration = new ListUtilisateurLicenceMigrationProto()
                    { Liste = { dto.Item1.ToProto() }, },
                IsCompteAD = dto.Item2,
            };
        }

        public static UtilisateurLicenceMigration ToDto(this UtilisateurLicenceMigrationProto proto)
        {
            // Id, Sid, IsAd, Login, Email and PasswordCrypted are all copied as they arrive;
            // PasswordCrypted is not transformed.
            return new UtilisateurLicenceMigration(proto.Id
                , proto.Sid
                , proto.IsAd
                , proto.Login
                , proto.Email
                , proto.PasswordCrypted);
        }

        public static List<UtilisateurLicenceMigration> ToDto(
            this RepeatedField<UtilisateurLicenceMigrationProto> protos)
        {
            List<UtilisateurLicenceMigration> result = new List<UtilisateurLicenceMigration>();
            protos.ForEach(proto => { result.Add(proto.ToDto()); });
            return result;
        }

        public static UtilisateurLicenceMigrationProto ToProto(this UtilisateurLicenceMigration dto)
        {
            return new UtilisateurLicenceMigrationProto()
            {
                Id = dto.Id,
                Email = dto.Email,
                IsAd = dto.IsAd,
                Login = dto.Login,
                PasswordCrypted = dto.PasswordCrypted,
                Sid = dto.Sid,
            };
        }

        /// <summary>
        /// Deferred LINQ projection like the UserDTO one; the tuple ToProto above consumes it once
        /// through the Liste collection initializer, which enumerates it immediately.
        /// </summary>
        public static IEnumerable<UtilisateurLicenceMigrationProto> ToProto(this IEnumerable<UtilisateurLicenceMigration> dtos)
        {
            return dtos.Select(t => t.ToProto());
        }

        #endregion

        #region CategorieDTO

        public static CategorieDTO ToDto(this CategorieDTOProto proto)
        {
            // This category has no IsEnabled flag and carries IsLocatif where the user category
            // carries IsRent, so the two category types are not interchangeable.
            return new CategorieDTO(proto.Type.ToEnum()
                , proto.IsLocatif
                , proto.Inside.ToEnum()
                , proto.CleEditeurInside
                , proto.NomEditeurInside);
        }

        public static List<CategorieDTO> ToDto(this RepeatedField<CategorieDTOProto> protos)
        {
            List<CategorieDTO> result = new List<CategorieDTO>();
            protos.ForEach(proto => { result.Add(proto.ToDto()); });
            return result;
        }

        public static CategorieDTOProto ToProto(this CategorieDTO dto)
        {
            return new CategorieDTOProto()
            {
                Type = dto.Type.ToProto(),
                CleEditeurInside = dto.CleEditeurInside,
                Inside = dto.Inside.ToProto(),
                NomEditeurInside = dto.NomEditeurInside,
                IsLocatif = dto.IsLocatif,
            };
        }

        public static RepeatedField<CategorieDTOProto> ToProto(this List<CategorieDTO> dtos)
        {
            RepeatedField<CategorieDTOProto> result = new RepeatedField<CategorieDTOProto>();
            dtos.ForEach(dto => { result.Add(dto.ToProto()); });
            return result;
        }

        #endregion

        #region NombreAccesAutorisedEmbedded

        public static NombreAccesAutorisedEmbedded ToDto(this NombreAccesAutorisedEmbeddedProto proto)
        {
            // The message's Nombre field feeds the constructor, and ToProto reads the same value
            // back from NombreAcces.
            return new NombreAccesAutorisedEmbedded(proto.Nombre);
        }

        public static List<NombreAccesAutorisedEmbedded> ToDto(this RepeatedField<NombreAccesAutorisedEmbeddedProto> protos)
        {
            List<NombreAccesAutorisedEmbedded> result = new List<NombreAccesAutorisedEmbedded>();
            protos.ForEach(proto => { result.Add(proto.ToDto()); });
            return result;
        }

        public static NombreAccesAutorisedEmbeddedProto ToProto(this NombreAccesAutorisedEmbedded dto)
        {
            // Nombre is the only field of the message.
            return new NombreAccesAutorisedEmbeddedProto()
            {
                Nombre = dto.NombreAcces,
            };
        }

        public static RepeatedField<NombreAccesAutorisedEmbeddedProto> ToProto(this List<NombreAccesAutorisedEmbedded> dtos)
        {
            RepeatedField<NombreAccesAutorisedEmbeddedProto> result = new RepeatedField<NombreAccesAutorisedEmbeddedProto>();
            dtos.ForEach(dto => { result.Add(dto.ToProto()); });
            return result;
        }

        #endregion

        #region RetourListGroupeLicenceDTO

        /// <summary>
        /// A failed result sets only the Erreur branch, built by converting the whole result
        /// wrapper (dto, not dto.Retour), and Retour is not read. A successful result sets
        /// ListeGroupes even when the list is empty, so an empty success still decodes as
        /// ListeGroupes rather than as no branch.
        /// </summary>
        public static RetourListGroupsLicenceProto ToRetourListGroupeLicenceDTOProto(this IRetourAvecErreur<List<GroupeLicenceDTO>> dto)
        {
            // Setting one member of a protobuf oneof clears the others, so each returned message
            // carries exactly one branch.
            if (!dto.IsOperationReussie)
            {
                return new RetourListGroupsLicenceProto()
                {
                    Erreur = dto.ToProto()
                };
            }
            else
            {
                // Groups are converted with avecUsers set to true, the same argument used by the
                // tuple converter above.
                return new RetourListGroupsLicenceProto()
                {
                    ListeGroupes = new ListGroupeLicenceDTOProto() { Groupes = { dto.Retour.ToProto(avecUsers: true) } }
                };
            }
        }

        public static RetourAvecErreur<List<GroupeLicenceDTO>> ToRetourListGroupeLicenceDTO(this RetourListGroupsLicenceProto proto)
        {
            RetourAvecErreur<List<GroupeLicenceDTO>> result;
            // RetourCase reports which oneof branch the sender filled; a message with neither
            // branch set reports None and falls to the default.
            switch (proto.RetourCase)
            {
                case RetourListGroupsLicenceProto.RetourOneofCase.Erreur:
                    // ToRetour rebuilds a failed RetourAvecErreur of the requested type from the
                    // error message.
                    result = proto.Erreur.ToRetour<List<GroupeLicenceDTO>>();
                    break;
                case RetourListGroupsLicenceProto.RetourOneofCase.ListeGroupes:
                    // ToGroupeLicenceDTO is used here instead of ToDto, and its result is assigned
                    // straight to result, so it yields or converts to the envelope type.
                    result = proto.ListeGroupes.Groupes.ToGroupeLicenceDTO();
                    break;
                default:
                    // Every decoder in this class answers a missing or unknown branch with this
                    // same InterneException and InvalideCaseProto message.
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }
            return result;
        }
        #endregion

        #region RetourListLicenceProErreurDTO

        /// <summary>
        /// Same envelope rule as the group list; the success branch is named LicenceOlds in the
        /// message.
        /// </summary>
        public static RetourListLicenceProErreurDTOProto ToRetourLicenceProErreurDTOProto(this IRetourAvecErreur<List<LicenceProErreurDTO>> dto)
        {
            if (!dto.IsOperationReussie)
            {
                return new RetourListLicenceProErreurDTOProto()
                {
                    Erreur = dto.ToProto()
                };
            }
            else
            {
                return new RetourListLicenceProErreurDTOProto()
                {
                    LicenceOlds = new ListLicenceProErreurDTOProto() { Liste = { dto.Retour.ToProto() } }
                };
            }
        }

        public static RetourAvecErreur<List<LicenceProErreurDTO>> ToRetourListLicenceProErreurDTO(this RetourListLicenceProErreurDTOProto proto)
        {
            RetourAvecErreur<List<LicenceProErreurDTO>> result;
            switch (proto.RetourCase)
            {
                case RetourListLicenceProErreurDTOProto.RetourOneofCase.Erreur:
                    result = proto.Erreur.ToRetour<List<LicenceProErreurDTO>>();
                    break;
                case RetourListLicenceProErreurDTOProto.RetourOneofCase.LicenceOlds:
                    // Assigning a plain List to a RetourAvecErreur variable compiles only through
                    // an implicit conversion from the value to the envelope type, and the other
                    // payload branches below rely on the same conversion.
                    result = proto.LicenceOlds.Liste.ToDto();
                    break;
                default:
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }
            return result;
        }

        #endregion

        #region RetourInfoCompteDTO

        public static RetourInfoCompteDTOProto ToRetourCompteDTOProto(this IRetourAvecErreur<CompteDTO> dto)
        {
            if (!dto.IsOperationReussie)
            {
                return new RetourInfoCompteDTOProto()
                {
                    Erreur = dto.ToProto()
                };
            }
            else
            {
                // Reuses CompteDTO.ToProto, so the payload carries the same six account fields as
                // any other account message.
                return new RetourInfoCompteDTOProto()
                {
                    InfoCompte = dto.Retour.ToProto()
                };
            }
        }

        public static RetourAvecErreur<CompteDTO> ToRetourCompteDTO(this RetourInfoCompteDTOProto proto)
        {
            RetourAvecErreur<CompteDTO> result;
            switch (proto.RetourCase)
            {
                case RetourInfoCompteDTOProto.RetourOneofCase.Erreur:
                    result = proto.Erreur.ToRetour<CompteDTO>();
                    break;
                case RetourInfoCompteDTOProto.RetourOneofCase.InfoCompte:
                    result = proto.InfoCompte.ToDto();
                    break;
                default:
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }
            return result;
        }
        #endregion

        #region RetourCompteSystemeDTO

        public static RetourCompteSystemeDTOProto ToRetourCompteSystemeDTOProto(this IRetourAvecErreur<CompteSystemeDTO> dto)
        {
            if (!dto.IsOperationReussie)
            {
                return new RetourCompteSystemeDTOProto()
                {
                    Erreur = dto.ToProto()
                };
            }

            // Written as an early return instead of an else, with the same outcome as the other
            // builders.
            return new RetourCompteSystemeDTOProto()
            {
                CompteSysteme = dto.Retour.ToProto()
            };
        }

        public static RetourAvecErreur<CompteSystemeDTO> ToRetourCompteSystemeDTO(this RetourCompteSystemeDTOProto proto)
        {
            RetourAvecErreur<CompteSystemeDTO> result;
            switch (proto.RetourCase)
            {
                case RetourCompteSystemeDTOProto.RetourOneofCase.Erreur:
                    result = proto.Erreur.ToRetour<CompteSystemeDTO>();
                    break;
                case RetourCompteSystemeDTOProto.RetourOneofCase.CompteSysteme:
                    // Decoded through CompteSystemeDTO.ToDto, which builds the object from the
                    // nested InfoCompte message.
                    result = proto.CompteSysteme.ToDto();
                    break;
                default:
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }
            return result;
        }
        #endregion

        #region RetourCategorieDTO

        public static RetourListeCategorieDTOProto ToRetourListCategorieDTOProto(this IRetourAvecErreur<List<CategorieDTO>> dto)
        {
            if (!dto.IsOperationReussie)
            {
                return new RetourListeCategorieDTOProto()
                {
                    Erreur = dto.ToProto()
                };
            }
            else
            {
                // Repeated fields cannot be members of a protobuf oneof, which is why each list
                // payload in this class is wrapped in its own list message.
                return new RetourListeCategorieDTOProto()
                {
                    Categories = new ListeCategorieDTOProto() { Liste = { dto.Retour.ToProto() } }
                };
            }
        }

        public static RetourAvecErreur<List<CategorieDTO>> ToRetourListCategorieDTO(this RetourListeCategorieDTOProto proto)
        {
            RetourAvecErreur<List<CategorieDTO>> result;
            switch (proto.RetourCase)
            {
                case RetourListeCategorieDTOProto.RetourOneofCase.Erreur:
                    result = proto.Erreur.ToRetour<List<CategorieDTO>>();
                    break;
                case RetourListeCategorieDTOProto.RetourOneofCase.Categories:
                    result = proto.Categories.Liste.ToDto();
                    break;
                default:
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }
            return result;
        }
        #endregion

        #region RetourEmbeddedLicenceDTO

        public static RetourEmbeddedLicenceDTOProto ToRetourEmbeddedLicenceDTOProto(this IRetourAvecErreur<EmbeddedLicenceDTO> dto)
        {
            if (!dto.IsOperationReussie)
            {
                return new RetourEmbeddedLicenceDTOProto()
                {
                    Erreur = dto.ToProto()
                };
            }
            else
            {
                return new RetourEmbeddedLicenceDTOProto()
                {
                    Embedded = dto.Retour.ToProto()
                };
            }
        }

        /// <summary>
        /// Decodes RetourEmbeddedLicenceDTOProto into a result holding an EmbeddedLicenceDTO.
        /// </summary>
        public static RetourAvecErreur<EmbeddedLicenceDTO> ToRetourAvecErreurCompteDTO(this RetourEmbeddedLicenceDTOProto proto)
        {
            RetourAvecErreur<EmbeddedLicenceDTO> result;
            switch (proto.RetourCase)
            {
                case RetourEmbeddedLicenceDTOProto.RetourOneofCase.Erreur:
                    result = proto.Erreur.ToRetour<EmbeddedLicenceDTO>();
                    break;
                case RetourEmbeddedLicenceDTOProto.RetourOneofCase.Embedded:
                    result = proto.Embedded.ToDto();
                    break;
                default:
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }
            return result;
        }

        #endregion

        #region RetourListEmbeddedLicenceDTO

        public static RetourListEmbeddedLicenceDTOProto ToRetourListEmbeddedLicenceDTOProto(this IRetourAvecErreur<List<EmbeddedLicenceDTO>> dto)
        {
            if (!dto.IsOperationReussie)
            {
                return new RetourListEmbeddedLicenceDTOProto
                {
                    Erreur = dto.ToProto()
                };
            }
            else
            {
                // The oneof branch and the repeated field inside its ListEmbeddedLicenceDTOProto
                // are both named Embeddeds.
                return new RetourListEmbeddedLicenceDTOProto
                {
                    Embeddeds = new ListEmbeddedLicenceDTOProto() { Embeddeds = { dto.Retour.ToProto() } }
                };
            }
        }

        public static RetourAvecErreur<List<EmbeddedLicenceDTO>> ToRetourListEmbeddedLicenceDTO(this RetourListEmbeddedLicenceDTOProto proto)
        {
            RetourAvecErreur<List<EmbeddedLicenceDTO>> result;
            switch (proto.RetourCase)
            {
                case RetourListEmbeddedLicenceDTOProto.RetourOneofCase.Erreur:
                    result = proto.Erreur.ToRetour<List<EmbeddedLicenceDTO>>();
                    break;
                case RetourListEmbeddedLicenceDTOProto.RetourOneofCase.Embeddeds:
                    // The outer Embeddeds selects the branch and the inner Embeddeds is the
                    // repeated field that is converted element by element.
                    result = proto.Embeddeds.Embeddeds.ToDto();
                    break;
                default:
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }
            return result;
        }
        #endregion

        #region RetourNombreLicenceEmbedded

        public static RetourNombreLicenceEmbeddedProto ToRetourNombreLicenceEmbeddedProto(this IRetourAvecErreur<NombreLicenceEmbedded> dto)
        {
            if (!dto.IsOperationReussie)
            {
                return new RetourNombreLicenceEmbeddedProto
                {
                    Erreur = dto.ToProto()
                };
            }
            else
            {
                return new RetourNombreLicenceEmbeddedProto
                {
                    Valeur = dto.Retour.ToProto()
                };
            }
        }

        public static RetourAvecErreur<NombreLicenceEmbedded> ToRetourNombreLicenceEmbedded(this RetourNombreLicenceEmbeddedProto proto)
        {
            RetourAvecErreur<NombreLicenceEmbedded> result;
            switch (proto.RetourCase)
            {
                case RetourNombreLicenceEmbeddedProto.RetourOneofCase.Erreur:
                    result = proto.Erreur.ToRetour<NombreLicenceEmbedded>();
                    break;
                case RetourNombreLicenceEmbeddedProto.RetourOneofCase.Valeur:
                    result = proto.Valeur.ToDto();
                    break;
                default:
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }
            return result;
        }
        #endregion

        #region RetourInfoAccountEmbedded

        public static RetourInfoAccountEmbeddedProto ToRetourInfoAccountEmbeddedProto(
            this IRetourAvecErreur<InfoAccountEmbedded> dto)
        {
            if (!dto.IsOperationReussie)
            {
                return new RetourInfoAccountEmbeddedProto()
                {
                    Erreur = dto.ToProto()
                };
            }

            // InfoAccountEmbedded.ToProto wraps the account id in an AccountIdProto, so the
            // receiver gets the nested id message.
            return new RetourInfoAccountEmbeddedProto()
            {
                InfoAccountEmbedded = dto.Retour.ToProto()
            };
        }

        public static RetourAvecErreur<InfoAccountEmbedded> ToRetourInfoAccountEmbedded(this RetourInfoAccountEmbeddedProto proto)
        {
            RetourAvecErreur<InfoAccountEmbedded> result;
            switch (proto.RetourCase)
            {
                case RetourInfoAccountEmbeddedProto.RetourOneofCase.Erreur:
                    result = proto.Erreur.ToRetour<InfoAccountEmbedded>();
                    break;
                case RetourInfoAccountEmbeddedProto.RetourOneofCase.InfoAccountEmbedded:
                    result = proto.InfoAccountEmbedded.ToDto();
                    break;
                default:
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }

            return result;
        }

        #endregion

        #region RetourNombreAccesAutorisedEmbedded

        public static RetourNombreAccesAutorisedEmbeddedProto ToRetourNombreAccesAutorisedEmbeddedProto(
            this IRetourAvecErreur<NombreAccesAutorisedEmbedded> dto)
        {
            if (!dto.IsOperationReussie)
            {
                return new RetourNombreAccesAutorisedEmbeddedProto()
                {
                    Erreur = dto.ToProto()
                };
            }

            return new RetourNombreAccesAutorisedEmbeddedProto()
            {
                NombreAccesAutorisedEmbedded = dto.Retour.ToProto()
            };
        }

        public static RetourAvecErreur<NombreAccesAutorisedEmbedded> ToRetourNombreAccesAutorisedEmbedded(this RetourNombreAccesAutorisedEmbeddedProto proto)
        {
            RetourAvecErreur<NombreAccesAutorisedEmbedded> result;
            switch (proto.RetourCase)
            {
                case RetourNombreAccesAutorisedEmbeddedProto.RetourOneofCase.Erreur:
                    result = proto.Erreur.ToRetour<NombreAccesAutorisedEmbedded>();
                    break;
                case RetourNombreAccesAutorisedEmbeddedProto.RetourOneofCase.NombreAccesAutorisedEmbedded:
                    // Goes through NombreAccesAutorisedEmbedded.ToDto, which maps Nombre back into
                    // the count.
                    result = proto.NombreAccesAutorisedEmbedded.ToDto();
                    break;
                default:
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }

            return result;
        }

        #endregion

        #region RetourInfoProjetEmbedded

        public static RetourInfoProjetEmbeddedProto ToRetourInfoProjetEmbeddedProto(this IRetourAvecErreur<InfoProjetEmbedded> dto)
        {
            if (!dto.IsOperationReussie)
            {
                return new RetourInfoProjetEmbeddedProto()
                {
                    Erreur = dto.ToProto()
                };
            }

            // InfoProjetEmbedded.ToProto puts ClientId and ClientSecret into the success payload.
            return new RetourInfoProjetEmbeddedProto()
            {
                InfoProjetEmbedded = dto.Retour.ToProto()
            };
        }

        public static RetourAvecErreur<InfoProjetEmbedded> ToRetourInfoProjetEmbedded(this RetourInfoProjetEmbeddedProto proto)
        {
            RetourAvecErreur<InfoProjetEmbedded> result;
            switch (proto.RetourCase)
            {
                case RetourInfoProjetEmbeddedProto.RetourOneofCase.Erreur:
                    result = proto.Erreur.ToRetour<InfoProjetEmbedded>();
                    break;
                case RetourInfoProjetEmbeddedProto.RetourOneofCase.InfoProjetEmbedded:
                    result = proto.InfoProjetEmbedded.ToDto();
                    break;
                default:
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }

            return result;
        }
        #endregion

        #region RetourCompteDTO

        public static RetourListeCompteDTOProto ToRetourListCompteDTOProto(this IRetourAvecErreur<List<CompteDTO>> dto)
        {
            if (!dto.IsOperationReussie)
            {
                return new RetourListeCompteDTOProto()
                {
                    Erreur = dto.ToProto()
                };
            }
            else
            {
                return new RetourListeCompteDTOProto()
                {
                    Comptes = new ListeCompteDTOProto() { Liste = { dto.Retour.ToProto() } }
                };
            }
        }

        public static RetourAvecErreur<List<CompteDTO>> ToRetourListCompteDTO(this RetourListeCompteDTOProto proto)
        {
            RetourAvecErreur<List<CompteDTO>> result;
            switch (proto.RetourCase)
            {
                case RetourListeCompteDTOProto.RetourOneofCase.Erreur:
                    result = proto.Erreur.ToRetour<List<CompteDTO>>();
                    break;
                case RetourListeCompteDTOProto.RetourOneofCase.Comptes:
                    // Each InfoCompteDTOProto is mapped back with the CompteDTO converter, giving
                    // one CompteDTO per element.
                    result = proto.Comptes.Liste.ToDto();
                    break;
                default:
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }
            return result;
        }
        #endregion

        #region RetourConfigurationProxy

        public static RetourConfigurationProxyProto ToRetourConfigurationProxyProto(
            this IRetourAvecErreur<ConfigurationProxy> dto)
        {
            if (!dto.IsOperationReussie)
            {
                return new RetourConfigurationProxyProto()
                {
                    Erreur = dto.ToProto()
                };
            }

            return new RetourConfigurationProxyProto()
            {
                ConfigurationProxy = dto.Retour.ToProto()
            };
        }

        public static RetourAvecErreur<ConfigurationProxy> ToRetourConfigurationProxy(this RetourConfigurationProxyProto proto)
        {
            RetourAvecErreur<ConfigurationProxy> result;
            switch (proto.RetourCase)
            {
                case RetourConfigurationProxyProto.RetourOneofCase.Erreur:
                    result = proto.Erreur.ToRetour<ConfigurationProxy>();
                    break;
                case RetourConfigurationProxyProto.RetourOneofCase.ConfigurationProxy:
                    result = proto.ConfigurationProxy.ToDto();
                    break;
                default:
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }

            return result;
        }
        #endregion

        #region MyOpenId

        /// <summary>
        /// Copies TenantId and ClientId unchanged; the message has no other fields set here.
        /// </summary>
        public static MyOpenIdProto ToMyOpenIdProto(this MyOpenId objet)
        {
            return new MyOpenIdProto()
            {
                TenantId = objet.TenantId,
                ClientId = objet.ClientId
            };
        }

        public static MyOpenId ToMyOpenId(this MyOpenIdProto proto)
        {
            // Constructor order is TenantId, then ClientId.
            return new MyOpenId(proto.TenantId, proto.ClientId);
        }

        /// <summary>
        /// Unlike the other envelope builders, this takes the concrete RetourAvecErreur and detects
        /// failure through TryGetErreurProto, which hands back the error message already built
        /// through its out parameter.
        /// </summary>
        public static GetOpenIdResponse ToRetourOpenIdProto(this RetourAvecErreur<MyOpenId> retour)
        {
            GetOpenIdResponse response;
            // When TryGetErreurProto returns false, Retour is read and converted as the success
            // branch.
            if (retour.TryGetErreurProto(out RetourAvecErreurProto erreurProto))
            {
                response = new GetOpenIdResponse()
                {
                    Erreur = erreurProto
                };
            }
            else
            {
                response = new GetOpenIdResponse()
                {
                    MyOpenId = retour.Retour.ToMyOpenIdProto()
                };
            }

            return response;
        }

        public static RetourAvecErreur<MyOpenId> ToRetourOpenId(this GetOpenIdResponse proto)
        {
            RetourAvecErreur<MyOpenId> result;
            switch (proto.RetourCase)
            {
                case GetOpenIdResponse.RetourOneofCase.Erreur:
                    result = proto.Erreur.ToRetour<MyOpenId>();
                    break;
                case GetOpenIdResponse.RetourOneofCase.MyOpenId:
                    // Converted by ToMyOpenId and wrapped as a success through the same implicit
                    // conversion the other decoders use.
                    result = proto.MyOpenId.ToMyOpenId();
                    break;
                default:
                    throw new InterneException(StringConstClasseIdentity.InvalideCaseProto);
            }

            return result;
        }

        #endregion
    }
}

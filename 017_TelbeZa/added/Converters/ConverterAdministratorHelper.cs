using Google.Protobuf.Collections;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.BI.Service.Proxy;
using MyIdentity.Service.Converters;
using MyIdentityProvider.Service.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;

namespace MyAdministrator.RPC.Client.Converters;

/// <summary>
/// Conversions du service de sérialisation (MyManagerRepository) : comptes, catégories, utilisateurs, licences,
/// licences embarquées, extensions, proxy et versions, vers leurs messages et retour.
/// Chaque réponse porte soit l'erreur, soit la valeur ; une réponse vide lève une InterneException.
/// </summary>
public static partial class ConverterAdministratorHelper
{
    #region Retours

    private static RetourAvecErreur<T> ToRetour<T>(RetourAvecErreurProto? erreur, bool isValeur, Func<T> valeur, string nomCas)
    {
        if (erreur is not null)
        {
            return erreur.ToRetour<T>();
        }

        if (isValeur)
        {
            return new RetourAvecErreur<T>(valeur(), true);
        }

        throw new InterneException(InterneException.Erreurs.TypeRetourInconnu, nomCas);
    }

    public static RetourAvecErreur<List<LicenceJetonsDTO>> ToRetour(this RetourListeLicenceJetonsDTOProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourListeLicenceJetonsDTOProto.RetourOneofCase.Valeur,
            () => proto.Valeur.Liste.Select(l => new LicenceJetonsDTO(l.IdUser, l.LastNameUser, l.FirstNameUser, l.EmailUser, l.Jetons.Select(j => j.ToJeton()))).ToList(),
            proto.RetourCase.ToString());

    public static RetourAvecErreur<SortieUpdateLicensesVersion> ToRetour(this RetourSortieUpdateLicensesVersionProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourSortieUpdateLicensesVersionProto.RetourOneofCase.Valeur,
            () => new SortieUpdateLicensesVersion
            {
                Version = proto.Valeur.Version,
                NumeroSeriesServeur = proto.Valeur.NumeroSeriesServeur,
                NomServeur = proto.Valeur.NomServeur,
                Erreur = proto.Valeur.Erreur,
                ErreurLicensesId = proto.Valeur.ErreurLicensesId.ToList()
            },
            proto.RetourCase.ToString());

    public static RetourAvecErreur<Tuple<bool, string>> ToRetour(this RetourTupleBoolStringProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourTupleBoolStringProto.RetourOneofCase.Valeur,
            () => new Tuple<bool, string>(proto.Valeur.Item1, proto.Valeur.Item2),
            proto.RetourCase.ToString());

    public static RetourAvecErreur<EmbeddedLicenceDTO> ToRetour(this RetourEmbeddedLicenceDTOProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourEmbeddedLicenceDTOProto.RetourOneofCase.Embedded,
            () => proto.Embedded.ToDto(),
            proto.RetourCase.ToString());

    public static RetourAvecErreur<List<EmbeddedLicenceDTO>> ToRetour(this RetourListeEmbeddedLicenceDTOProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourListeEmbeddedLicenceDTOProto.RetourOneofCase.Valeur,
            () => proto.Valeur.Embeddeds.ToDto(),
            proto.RetourCase.ToString());

    public static RetourAvecErreur<NombreLicenceEmbedded> ToRetour(this RetourNombreLicenceEmbeddedProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourNombreLicenceEmbeddedProto.RetourOneofCase.Valeur,
            () => proto.Valeur.ToDto(),
            proto.RetourCase.ToString());

    public static RetourAvecErreur<NombreConsultationEmbedded> ToRetour(this RetourNombreConsultationEmbeddedProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourNombreConsultationEmbeddedProto.RetourOneofCase.Valeur,
            () => new NombreConsultationEmbedded(proto.Valeur),
            proto.RetourCase.ToString());

    public static RetourAvecErreur<ConfigurationProxy> ToRetour(this RetourConfigurationProxyProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourConfigurationProxyProto.RetourOneofCase.ConfigurationProxy,
            () => new ConfigurationProxy(proto.ConfigurationProxy.IsActif, proto.ConfigurationProxy.Adresse, proto.ConfigurationProxy.Port,
                proto.ConfigurationProxy.Username, proto.ConfigurationProxy.PasswordCrypted),
            proto.RetourCase.ToString());

    public static RetourAvecErreur<List<UserLicenceDTO>> ToRetour(this RetourListUserLicenceDTOProto proto)
        => proto.ToRetourUserLicenceDTO();

    public static RetourAvecErreur<SortieActivateExtensions> ToRetour(this RetourSortieActivateExtensionsProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourSortieActivateExtensionsProto.RetourOneofCase.Valeur,
            () => new SortieActivateExtensions
            {
                NumeroSeriesServeur = proto.Valeur.NumeroSeriesServeur,
                NomServeur = proto.Valeur.NomServeur,
                NomProjet = proto.Valeur.NomProjet,
                Extensions = proto.Valeur.Extensions.Select(e => new SortieExtension
                {
                    CleLicence = e.CleLicence,
                    CleProduit = e.CleProduit,
                    LicenceId = e.LicenceId,
                    Nom = e.Nom,
                    IsLocatif = e.IsLocatif,
                    DateFinLocation = e.DateFinLocation,
                    IsInside = e.IsInside,
                    CleEditeurInside = e.CleEditeurInside,
                    NomEditeurInside = e.NomEditeurInside,
                    Options = e.Options.ToList()
                }).ToList(),
                Erreur = proto.Valeur.Erreur
            },
            proto.RetourCase.ToString());

    public static RetourAvecErreur<SortieDesactivateExtensions> ToRetour(this RetourSortieDesactivateExtensionsProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourSortieDesactivateExtensionsProto.RetourOneofCase.Valeur,
            () => new SortieDesactivateExtensions
            {
                Succes = proto.Valeur.Succes,
                Erreur = proto.Valeur.Erreur,
                LicencesId = proto.Valeur.LicencesId.ToList()
            },
            proto.RetourCase.ToString());

    public static RetourAvecErreur<SortieGetAccountInfoV2> ToRetour(this RetourSortieGetAccountInfoV2Proto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourSortieGetAccountInfoV2Proto.RetourOneofCase.Valeur,
            () => new SortieGetAccountInfoV2
            {
                CleLicence = proto.Valeur.CleLicence,
                NomCompte = proto.Valeur.NomCompte,
                Edition = proto.Valeur.Edition,
                NombreLicensesDispo = proto.Valeur.NombreLicensesDispo,
                Erreur = proto.Valeur.Erreur
            },
            proto.RetourCase.ToString());

    public static RetourAvecErreur<SortieGetAccountInfo> ToRetour(this RetourSortieGetAccountInfoProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourSortieGetAccountInfoProto.RetourOneofCase.Valeur,
            () => new SortieGetAccountInfo(proto.Valeur.CleLicence, proto.Valeur.NomCompte, proto.Valeur.Edition, proto.Valeur.Erreur,
                proto.Valeur.Licences.Select(l => new LicenceInfo(l.IsRent, l.IsNFR, l.Total, l.Used, l.Type.ToEnum(), l.Inside.ToEnum(), l.InsideEditorKey, l.InsideEditorName)).ToList()),
            proto.RetourCase.ToString());

    public static RetourAvecErreur<SortieTraitementLicence> ToRetour(this RetourSortieTraitementLicenceProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourSortieTraitementLicenceProto.RetourOneofCase.Valeur,
            () => proto.Valeur.ToDto(),
            proto.RetourCase.ToString());

    public static RetourAvecErreur<List<CompteDTO>> ToRetour(this RetourListeCompteDTOProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourListeCompteDTOProto.RetourOneofCase.Comptes,
            () => proto.Comptes.Liste.Select(c => c.ToCompteDTO()).ToList(),
            proto.RetourCase.ToString());

    public static RetourAvecErreur<CompteDTO> ToRetourCompteDTO(this RetourInfoCompteDTOProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourInfoCompteDTOProto.RetourOneofCase.InfoCompte,
            () => proto.InfoCompte.ToCompteDTO(),
            proto.RetourCase.ToString());

    /// <summary>
    /// Le compte système arrive avec ses utilisateurs, ses groupes et ses licences embarquées.
    /// </summary>
    public static RetourAvecErreur<CompteSystemeDTO> ToRetour(this RetourCompteSystemeDTOProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourCompteSystemeDTOProto.RetourOneofCase.CompteSysteme,
            () =>
            {
                var info = proto.CompteSysteme.InfoCompte;
                var compte = new CompteSystemeDTO(info.Id, info.CleLicence, info.Nom, info.Edition.ToDto(), info.ConfigurationIdentityProvider?.ToDto(), info.IsSynchroAuto);
                compte.Users.AddRange(proto.CompteSysteme.Users.ToDto());
                compte.Groups.AddRange(proto.CompteSysteme.Groups.ToDto());
                compte.Embeddeds.AddRange(proto.CompteSysteme.Embeddeds.ToDto());
                return compte;
            },
            proto.RetourCase.ToString());

    public static RetourAvecErreur<List<LicenceProErreurDTO>> ToRetour(this RetourListeLicenceProErreurDTOProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourListeLicenceProErreurDTOProto.RetourOneofCase.Valeur,
            () => proto.Valeur.Liste.Select(l => new LicenceProErreurDTO(l.IsEmbedded, l.FirstNameUser, l.LastNameUser, l.EmailUser, l.Type.ToEnum())).ToList(),
            proto.RetourCase.ToString());

    public static RetourAvecErreur<List<CategorieDTO>> ToRetour(this RetourListeCategorieDTOProto proto)
        => ToRetour(proto.Erreur, proto.RetourCase == RetourListeCategorieDTOProto.RetourOneofCase.Categories,
            () => proto.Categories.Liste.Select(c => new CategorieDTO(c.Type.ToEnum(), c.IsLocatif, c.Inside.ToEnum(), c.CleEditeurInside, c.NomEditeurInside)).ToList(),
            proto.RetourCase.ToString());

    /// <summary>
    /// Un résultat par utilisateur ajouté, dans l'ordre de la liste envoyée.
    /// </summary>
    public static List<RetourAvecErreur<UserLicenceDTO>> ToObjet(this ListeRetourUserLicenceDTOProto proto)
        => proto.Liste.Select(r => ToRetour(r.Erreur, r.RetourCase == RetourUserLicenceDTOProto.RetourOneofCase.Valeur,
            () => r.Valeur.ToUserLicenceDTO(), r.RetourCase.ToString())).ToList();

    #endregion

    #region Objets

    public static AuthUserDTO ToObjet(this LicenceProto proto)
        => new(proto.Id, proto.FirstName, proto.LastName, false, 0, null, proto.Email, null, new List<AuthLicenceDTO>());

    public static ConfigurationProxyProto ToProto(this ConfigurationProxy objet)
        => new()
        {
            IsActif = objet.IsActif,
            Adresse = objet.Adresse ?? string.Empty,
            Port = objet.Port ?? string.Empty,
            Username = objet.Username ?? string.Empty,
            PasswordCrypted = objet.PasswordCrypted ?? string.Empty
        };

    public static EntreeTraitementLicenceDTOProto ToProto(this EntreeTraitementLicenceDTO objet)
    {
        var proto = new EntreeTraitementLicenceDTOProto
        {
            CleLicence = objet.CleLicence ?? string.Empty,
            ActiverEmbedded = objet.ActiverEmbedded
        };
        proto.Attributions.AddRange((objet.Attributions ?? []).Select(a => new EntreeAttributionLicenceDTOProto
        {
            Login = a.Login ?? string.Empty,
            Nom = a.Nom ?? string.Empty,
            Prenom = a.Prenom ?? string.Empty,
            Email = a.Email ?? string.Empty,
            IsLocatif = a.IsLocatif,
            Type = a.Type.ToProto(),
            IsInside = a.IsInside,
            CleEditeurInside = a.CleEditeurInside ?? string.Empty
        }));
        proto.Liberations.AddRange((objet.Liberations ?? []).Select(l => new EntreeLiberationLicenceDTOProto
        {
            Login = l.Login ?? string.Empty,
            IsLocatif = l.IsLocatif,
            Type = l.Type.ToProto(),
            IdLicence = l.IdLicence ?? string.Empty
        }));
        return proto;
    }

    public static SortieTraitementLicenceProto ToProto(this SortieTraitementLicence objet)
    {
        var proto = new SortieTraitementLicenceProto
        {
            CleLicence = objet.CleLicence ?? string.Empty,
            CleSecrete = objet.CleSecrete ?? string.Empty,
            DetailErreur = (objet.DetailErreur ?? []).ToProto(),
            Edition = objet.Edition,
            Erreur = objet.Erreur,
            IsNFR = objet.IsNFR,
            Liberation = (objet.Liberation ?? []).ToProto(),
            NomServeur = objet.NomServeur ?? string.Empty,
            NumeroSeriesServeur = objet.NumeroSeriesServeur ?? string.Empty
        };
        proto.Attribution.AddRange((objet.Attribution ?? []).Select(a => new SortieAttributionLicenceProto
        {
            Login = a.Login ?? string.Empty,
            LicenceId = a.LicenceId,
            IsLocatif = a.IsLocatif,
            DateFinLocation = a.DateFinLocation ?? string.Empty,
            Type = a.Type.ToProto(),
            IsInside = a.IsInside,
            InsideEditorKey = a.InsideEditorKey ?? string.Empty
        }));
        return proto;
    }

    public static SortieTraitementLicence ToDto(this SortieTraitementLicenceProto proto)
        => new(proto.CleLicence, proto.NumeroSeriesServeur, proto.NomServeur, proto.IsNFR, proto.Edition,
            proto.Attribution.Select(a => new SortieAttributionLicence(a.Login, a.LicenceId, a.IsLocatif, a.DateFinLocation, a.Type.ToEnum(), a.IsInside, a.InsideEditorKey)).ToList(),
            proto.Liberation.ToListInt(), proto.Erreur, proto.DetailErreur.ToListString(), proto.CleSecrete);

    public static InfoCompteDTOProto ToProto(this CompteDTO objet)
        => new()
        {
            Id = objet.Id,
            Nom = objet.NomCompte ?? string.Empty,
            CleLicence = objet.CleLicence ?? string.Empty,
            Edition = objet.Edition.ToProto(),
            ConfigurationIdentityProvider = objet.ConfigurationIdentityProvider?.ToProto(),
            IsSynchroAuto = objet.IsSynchroAuto
        };

    public static CompteDTO ToCompteDTO(this InfoCompteDTOProto proto)
        => new(proto.Id, proto.CleLicence, proto.Nom, proto.Edition.ToDto(), proto.ConfigurationIdentityProvider?.ToDto(), proto.IsSynchroAuto);

    public static ListeCategorieDTOProto ToProto(this List<CategorieDTO> objets)
    {
        var proto = new ListeCategorieDTOProto();
        proto.Liste.AddRange(objets.Select(c => new CategorieDTOProto
        {
            Type = c.Type.ToProto(),
            IsLocatif = c.IsLocatif,
            Inside = c.Inside.ToProto(),
            CleEditeurInside = c.CleEditeurInside ?? string.Empty,
            NomEditeurInside = c.NomEditeurInside ?? string.Empty
        }));
        return proto;
    }

    public static UserDTOProto ToProto(this UserDTO objet)
    {
        var proto = new UserDTOProto
        {
            IdCompte = objet.IdCompte,
            Nom = objet.Nom ?? string.Empty,
            Prenom = objet.Prenom ?? string.Empty,
            Email = objet.Email ?? string.Empty,
            Login = objet.Login ?? string.Empty,
            MotDePasseCrypted = objet.MotDePasseCrypted ?? string.Empty,
            IsProjectCreator = objet.IsProjectCreator.ToBoolNullableProto(),
            IsAD = objet.IsAD.ToBoolNullableProto(),
            Sid = objet.Sid ?? string.Empty,
            IsActif = objet.IsActif.ToBoolNullableProto()
        };
        proto.Categories.AddRange((objet.Categories ?? []).Select(c => new CategorieUserDTOProto
        {
            IsEnabled = c.IsEnabled,
            Type = c.Type.ToProto(),
            IsRent = c.IsRent,
            Inside = c.Inside.ToProto(),
            CleEditeurInside = c.CleEditeurInside ?? string.Empty,
            NomEditeurInside = c.NomEditeurInside ?? string.Empty
        }));
        return proto;
    }

    public static ListeUserDTOProto ToProto(this IEnumerable<UserDTO> objets)
    {
        var proto = new ListeUserDTOProto();
        proto.Liste.AddRange(objets.Select(u => u.ToProto()));
        return proto;
    }

    #endregion
}

using MyException.FW.Classe;
using MyIdentity.BI;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Service;
using MyIdentity.BI.Service.Proxy;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;

namespace MyAdministrator.RPC.Client.Converters;

/// <summary>
/// The server's side of the serialisation service's conversions: each result as the reply that <see cref="ToRetour(RetourListeCompteDTOProto)"/>
/// and its siblings read (the error, else the value), and the requests' messages as the objects the service takes.
/// </summary>
public static partial class ConverterAdministratorHelper
{
    #region Retours

    private static RetourAvecErreurProto? Erreur(RetourAvecErreur retour) => retour.IsOperationReussie ? null : ConverterIdentityHelper.ToProto(retour);

    public static RetourListeCompteDTOProto ToProto(this RetourAvecErreur<List<CompteDTO>> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new() { Comptes = new ListeCompteDTOProto { Liste = { retour.Retour.Select(c => c.ToProto()) } } };

    public static RetourSortieUpdateLicensesVersionProto ToProto(this RetourAvecErreur<SortieUpdateLicensesVersion> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new()
        {
            Valeur = new SortieUpdateLicensesVersionProto
            {
                Version = retour.Retour.Version ?? string.Empty,
                NumeroSeriesServeur = retour.Retour.NumeroSeriesServeur ?? string.Empty,
                NomServeur = retour.Retour.NomServeur ?? string.Empty,
                Erreur = retour.Retour.Erreur,
                ErreurLicensesId = { retour.Retour.ErreurLicensesId ?? [] }
            }
        };

    public static RetourListeLicenceProErreurDTOProto ToProto(this RetourAvecErreur<List<LicenceProErreurDTO>> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new()
        {
            Valeur = new ListeLicenceProErreurDTOProto
            {
                Liste =
                {
                    retour.Retour.Select(l => new LicenceProErreurDTOProto
                    {
                        IsEmbedded = l.IsEmbedded,
                        FirstNameUser = l.FirstNameUser ?? string.Empty,
                        LastNameUser = l.LastNameUser ?? string.Empty,
                        EmailUser = l.EmailUser ?? string.Empty,
                        Type = l.Type.ToProto()
                    })
                }
            }
        };

    public static RetourConfigurationProxyProto ToProto(this RetourAvecErreur<ConfigurationProxy> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new() { ConfigurationProxy = retour.Retour.ToProto() };

    public static RetourTupleBoolStringProto ToProto(this RetourAvecErreur<Tuple<bool, string>> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new() { Valeur = new TupleBoolStringProto { Item1 = retour.Retour.Item1, Item2 = retour.Retour.Item2 ?? string.Empty } };

    public static RetourSortieTraitementLicenceProto ToProto(this RetourAvecErreur<SortieTraitementLicence> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new() { Valeur = retour.Retour.ToProto() };

    public static RetourCompteSystemeDTOProto ToProto(this RetourAvecErreur<CompteSystemeDTO> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new()
        {
            CompteSysteme = new CompteSystemeDTOProto
            {
                InfoCompte = new CompteDTO(retour.Retour.Id, retour.Retour.CleLicence, retour.Retour.NomCompte, retour.Retour.Edition, retour.Retour.ConfigurationIdentityProvider, retour.Retour.IsSynchroAuto).ToProto(),
                Users = { retour.Retour.Users.Select(u => u.ToProto()) },
                Groups = { retour.Retour.Groups.Select(g => g.ToProto()) },
                Embeddeds = { retour.Retour.Embeddeds.Select(x => x.ToProto()) }
            }
        };

    public static RetourListeCategorieDTOProto ToProto(this RetourAvecErreur<List<CategorieDTO>> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new() { Categories = retour.Retour.ToProto() };

    public static RetourSortieDesactivateExtensionsProto ToProto(this RetourAvecErreur<SortieDesactivateExtensions> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new()
        {
            Valeur = new SortieDesactivateExtensionsProto { Succes = retour.Retour.Succes, Erreur = retour.Retour.Erreur, LicencesId = { retour.Retour.LicencesId ?? [] } }
        };

    public static RetourNombreConsultationEmbeddedProto ToProto(this RetourAvecErreur<NombreConsultationEmbedded> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new() { Valeur = retour.Retour.NombreConsultation };

    public static RetourEmbeddedLicenceDTOProto ToProto(this RetourAvecErreur<EmbeddedLicenceDTO> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new() { Embedded = retour.Retour.ToProto() };

    public static RetourListeEmbeddedLicenceDTOProto ToProto(this RetourAvecErreur<List<EmbeddedLicenceDTO>> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new() { Valeur = new ListEmbeddedLicenceDTOProto { Embeddeds = { retour.Retour.Select(x => x.ToProto()) } } };

    public static RetourNombreLicenceEmbeddedProto ToProto(this RetourAvecErreur<NombreLicenceEmbedded> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new() { Valeur = retour.Retour.ToProto() };

    public static RetourSortieGetAccountInfoV2Proto ToProto(this RetourAvecErreur<SortieGetAccountInfoV2> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new()
        {
            Valeur = new SortieGetAccountInfoV2Proto
            {
                CleLicence = retour.Retour.CleLicence ?? string.Empty,
                NomCompte = retour.Retour.NomCompte ?? string.Empty,
                Edition = retour.Retour.Edition,
                NombreLicensesDispo = retour.Retour.NombreLicensesDispo,
                Erreur = retour.Retour.Erreur
            }
        };

    public static RetourSortieGetAccountInfoProto ToProto(this RetourAvecErreur<SortieGetAccountInfo> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new()
        {
            Valeur = new SortieGetAccountInfoProto
            {
                CleLicence = retour.Retour.CleLicence ?? string.Empty,
                NomCompte = retour.Retour.NomCompte ?? string.Empty,
                Edition = retour.Retour.Edition,
                Erreur = retour.Retour.Erreur,
                Licences =
                {
                    retour.Retour.Licences.Select(l => new LicenceInfoProto
                    {
                        IsRent = l.IsRent, IsNFR = l.IsNFR, Total = l.Total, Used = l.Used, Type = l.Type.ToProto(), Inside = l.Inside.ToProto(),
                        InsideEditorKey = l.InsideEditorKey ?? string.Empty, InsideEditorName = l.InsideEditorName ?? string.Empty
                    })
                }
            }
        };

    public static RetourSortieActivateExtensionsProto ToProto(this RetourAvecErreur<SortieActivateExtensions> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new()
        {
            Valeur = new SortieActivateExtensionsProto
            {
                NumeroSeriesServeur = retour.Retour.NumeroSeriesServeur ?? string.Empty,
                NomServeur = retour.Retour.NomServeur ?? string.Empty,
                NomProjet = retour.Retour.NomProjet ?? string.Empty,
                Erreur = retour.Retour.Erreur,
                Extensions =
                {
                    (retour.Retour.Extensions ?? []).Select(x => new SortieExtensionProto
                    {
                        CleLicence = x.CleLicence, CleProduit = x.CleProduit, LicenceId = x.LicenceId, Nom = x.Nom, IsLocatif = x.IsLocatif,
                        DateFinLocation = x.DateFinLocation, IsInside = x.IsInside, CleEditeurInside = x.CleEditeurInside,
                        NomEditeurInside = x.NomEditeurInside, Options = { x.Options ?? [] }
                    })
                }
            }
        };

    public static RetourListeLicenceJetonsDTOProto ToProto(this RetourAvecErreur<List<LicenceJetonsDTO>> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new()
        {
            Valeur = new ListeLicenceJetonsDTOProto
            {
                Liste =
                {
                    retour.Retour.Select(l => new LicenceJetonsDTOProto
                    {
                        IdUser = l.IdUser, LastNameUser = l.LastNameUser ?? string.Empty, FirstNameUser = l.FirstNameUser ?? string.Empty,
                        EmailUser = l.EmailUser ?? string.Empty, Jetons = { l.Jetons.Select(j => j.ToProto()) }
                    })
                }
            }
        };

    public static RetourListeLicenceJetonsDTOProto ToProtoRetourListeLicenceJetonsDTOProto(this RetourAvecErreur<List<LicenceJetonsDTO>> retour) => retour.ToProto();

    public static RetourListProjectDTOProto ToProto(this RetourAvecErreur<List<ProjectDTO>> retour)
        => Erreur(retour) is { } e ? new() { Erreur = e } : new() { Projects = new ListProjectDTOProto { Liste = { retour.Retour.ToProto() } } };

    /// <summary>
    /// One reply per user added, in the order of the list sent.
    /// </summary>
    public static ListeRetourUserLicenceDTOProto ToProto(this List<RetourAvecErreur<UserLicenceDTO>> retours)
        => new() { Liste = { retours.Select(r => Erreur(r) is { } e ? new RetourUserLicenceDTOProto { Erreur = e } : new RetourUserLicenceDTOProto { Valeur = r.Retour.ToProto() }) } };

    #endregion

    #region Objets

    public static UserDTO ToObjet(this UserDTOProto proto) => MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(proto);

    public static List<UserDTO> ToObjet(this ListeUserDTOProto proto) => proto.Liste.Select(u => u.ToObjet()).ToList();

    public static CompteDTO ToObjet(this InfoCompteDTOProto proto) => proto.ToCompteDTO();

    public static ConfigurationProxy ToObjet(this ConfigurationProxyProto proto) => MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(proto);

    public static SortieTraitementLicence ToObjet(this SortieTraitementLicenceProto proto) => proto.ToDto();

    public static List<CategorieDTO> ToObjet(this ListeCategorieDTOProto proto)
        => proto.Liste.Select(c => new CategorieDTO(c.Type.ToEnum(), c.IsLocatif, c.Inside.ToEnum(), c.CleEditeurInside, c.NomEditeurInside)).ToList();

    public static Version ToObjet(this VersionProto proto) => new(proto.Major, proto.Minor, proto.Build);

    public static EntreeTraitementLicenceDTO ToObjet(this EntreeTraitementLicenceDTOProto proto)
        => new()
        {
            CleLicence = proto.CleLicence,
            ActiverEmbedded = proto.ActiverEmbedded,
            Attributions = proto.Attributions.Select(a => new EntreeAttributionLicenceDTO
            {
                Login = a.Login, Nom = a.Nom, Prenom = a.Prenom, Email = a.Email, IsLocatif = a.IsLocatif, Type = a.Type.ToEnum(),
                IsInside = a.IsInside, CleEditeurInside = a.CleEditeurInside
            }).ToList(),
            Liberations = proto.Liberations.Select(l => new EntreeLiberationLicenceDTO { Login = l.Login, IsLocatif = l.IsLocatif, Type = l.Type.ToEnum(), IdLicence = l.IdLicence }).ToList()
        };

    #endregion
}

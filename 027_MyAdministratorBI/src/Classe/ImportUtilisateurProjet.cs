using MyAdministrator.BI.MyEnum;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.Service.Interface;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.MyEnum;
using MyIdentityProvider.Service.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyTranslation.FW;

namespace MyAdministrator.BI.Classe;

/// <summary>
/// Importateur d'utilisateur de projet.
/// </summary>
public sealed partial class ImportUtilisateurProjet : ImportCsvBase<StructureUtilisateurProjet, Utilisateur, UserProjectImport>
{
    private readonly PersistanceMySystemClientLectureEcriture _Persistance;

    private readonly Projet _Projet;

    private readonly Dictionary<string, InfoUtilisateurIdentityProvider> _CacheInfoUtilisateursParLogin = new();

    private readonly Dictionary<string, InfoUtilisateurIdentityProvider> _CacheInfoUtilisateursParEmail = new();

    private readonly IServiceSerialisationCallBack _ServiceSerialisationCallBack;

    private readonly InfoCompte _Compte;

    /// <summary>
    /// Constructeur.
    /// </summary>
    /// <param name="sourceProjet"></param>
    /// <param name="configurationServeur"></param>
    /// <param name="projet"></param>
    /// <param name="type"></param>
    /// <param name="serviceSerialisationCallBack"></param>
    public ImportUtilisateurProjet(SourceProjetClient sourceProjet, ConfigurationServeur configurationServeur, Projet projet, EnumTypeImport type, IServiceSerialisationCallBack serviceSerialisationCallBack)
        : base(type, configurationServeur)
    {
        // The project's persistence must be the read-write client type, otherwise this cast
        // throws.
        _Persistance = (PersistanceMySystemClientLectureEcriture)sourceProjet.PersistanceProjet.GetPersistance();
        _Structure = StructureUtilisateurProjet.Singleton;
        _Projet = projet;
        _ServiceSerialisationCallBack = serviceSerialisationCallBack;
        _Compte = sourceProjet.Serveur.Compte;
    }

    /// <summary>
    /// Constructeur.
    /// </summary>
    /// <param name="persistance"></param>
    /// <param name="compte"></param>
    /// <param name="configurationServeur"></param>
    /// <param name="projet"></param>
    /// <param name="type"></param>
    /// <param name="serviceSerialisationCallBack"></param>
    public ImportUtilisateurProjet(PersistanceMySystemClientLectureEcriture persistance, InfoCompte compte, ConfigurationServeur configurationServeur, Projet projet, EnumTypeImport type, IServiceSerialisationCallBack serviceSerialisationCallBack)
        : base(type, configurationServeur)
    {
        // This constructor takes the persistence and the account directly instead of reading them
        // from a project source.
        _Persistance = persistance;
        _Structure = StructureUtilisateurProjet.Singleton;
        _Projet = projet;
        _ServiceSerialisationCallBack = serviceSerialisationCallBack;
        _Compte = compte;
    }

    /// <summary>
    /// Effectue l'import.
    /// </summary>
    /// <returns></returns>
    public override RetourAvecErreurEtWarning<(List<Utilisateur>, List<Utilisateur>, List<Utilisateur>, List<Utilisateur>, Dictionary<(EnumLicence, bool), int>)> Importer()
    {
        List<Utilisateur> utilisateursConserves = new();
        List<Utilisateur> utilisateursImportes = new();
        // The licence list is memoised, so the licence service is called at most once per import.
        // It is called only if a licensed row reaches the licence check. Both caches come from the
        // rows already transformed.
        RetourAvecErreur<(IList<ImportRowBase>, IList<ImportRowBase>)> ret = GetUtilisateursAImporter(_ElementsImporteds,
                                                                                                    _Projet.GestionUtilisateurs.Utilisateurs,
                                                                                                    MemoiseurHelper.Memoiser(GetLicencesUtilisateurs),
                                                                                                    _CacheInfoUtilisateursParLogin,
                                                                                                    _CacheInfoUtilisateursParEmail);

        if (!ret.TryGetRetour(out (IList<ImportRowBase>, IList<ImportRowBase>) utilisateurs))
        {
            return new RetourAvecErreurEtWarning<(List<Utilisateur>, List<Utilisateur>, List<Utilisateur>, List<Utilisateur>, Dictionary<(EnumLicence, bool), int>)>(ret);
        }

        // Item1 holds the rows accepted for the project. Existing users among them are re-attached
        // to the user management and its base group.
        foreach (ImportRowBase utilisateur in utilisateurs.Item1)
        {
            if (utilisateur.FindUser(_Projet, _Projet.GestionUtilisateurs).TryGetRetour(out Utilisateur? utilisateurExistant))
            {
                _Projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(utilisateurExistant);
                utilisateursConserves.Add(utilisateurExistant);
            }
            else
            {
                utilisateursImportes.Add(utilisateurExistant!);
            }
        }

        {
            // Saving happens before the set-aside rows are converted. If the save fails, the error
            // is returned and none of them are converted.
            RetourAvecErreur retEnregistrement = _Persistance.EnregistrerUtilisateurs(_Projet.GestionUtilisateurs, true, false);
            if (!retEnregistrement.IsOperationReussie)
            {
                return new RetourAvecErreurEtWarning<(List<Utilisateur>, List<Utilisateur>, List<Utilisateur>, List<Utilisateur>, Dictionary<(EnumLicence, bool), int>)>(retEnregistrement);
            }
            // Set-aside rows (already present, duplicated, not found in the directory, or without
            // an active licence) are reported as imported after the save.
            utilisateursImportes.AddRange(utilisateurs.Item2.Select(GetUtilisateur));
            // The first and third lists and the licence count dictionary are always returned
            // empty.
            return RetourAvecErreurEtWarningHelper.Create((new List<Utilisateur>(), utilisateursConserves, new List<Utilisateur>(), utilisateursImportes, new Dictionary<(EnumLicence, bool), int>()));
        }
    }
    /// <summary>
    /// Méthode de transformation d'une ligne CSV en élément importé.
    /// </summary>
    /// <param name="ligne">La ligne en cours d'import.</param>
    /// <param name="indexLigne">L'index de la ligne courante.</param>
    /// <returns>Erreurs</returns>
    protected override RetourAvecListErreur<UserProjectImport> TransformerLigne(List<string> ligne, int indexLigne)
    {
        RetourAvecListErreurBuilder<UserProjectImport> retour = new();

        // A row shorter than the structure is rejected here, before any column is read by index.
        // This keeps every later index lookup within the row.
        if (ligne.Count < _Structure.GetStructure().Count)
        {
            return new RetourAvecListErreur<UserProjectImport>(new RetourAvecErreur(false, Traduction.rs_NombreElements, null, false, null));
        }

        IReadOnlyList<ColonneCsv> structure = _Structure.GetStructure();

        // Normalisation runs before the boolean parse and the required-field checks, so both see
        // the normalised text.
        _Structure.NormalizeValues(ligne);

        for (int i = 0; i < ligne.Count; i++)
        {
            if (structure[i].Type == EnumChamp.Booleen && !bool.TryParse(ligne[i], out _))
            {
                // The column number in the message is one-based: i = 0 is reported as column 1.
                string erreur = string.Format(Traduction.rs_ErreurLeChampXNAcceptePasLaValeurYDansSaPlageDeValeursCle, ligne[i], i + 1, indexLigne, string.Empty);
                retour.AddErreur(new RetourAvecErreur(false, erreur, null, false, null));
            }

            // Whether a field is required can depend on the other values in the row and on the
            // import type, not only on the column.
            if (_Structure.IsObligatoire(structure[i], ligne, _TypeImport) && string.IsNullOrEmpty(ligne[i]))
            {
                string erreur = string.Format(Traduction.rs_ChampXPeutPasEtreVideLigneY, structure[i].Libelle, indexLigne);
                retour.AddErreur(new RetourAvecErreur(false, erreur, null, false, null));
            }
        }

        string? email = ligne[StructureUtilisateurProjet.GetColonneEmail().GetIndex()];
        if (!string.IsNullOrEmpty(email) && !RegexHelper.IsEmailValide(email))
        {
            string erreur = string.Format(Traduction.rs_EmailXPasValideLigneY, email, indexLigne);
            retour.AddErreur(new RetourAvecErreur(false, erreur, null, false, null));
        }

        // The admin column is matched against one fixed lookup value, ignoring case. Any other
        // value, including an empty cell, makes the row a non-admin.
        bool isAdmin = ligne[StructureUtilisateurProjet.GetColonneIsAd().GetIndex()].Equals(LookupCache.ey(-1007016921), StringComparison.OrdinalIgnoreCase);
        string? licenceKey = ligne[StructureUtilisateurProjet.GetColonneIsActif().GetIndex()]?.ToUpper();

        bool? isActif;
        bool allowImportUseWithNullLicence;

        // The cell is upper-cased first, so each pair of lookup values is matched whatever the
        // case in the file. Two values mean active and two mean inactive.
        if (licenceKey == LookupCache.ey(-1007016478) || licenceKey == LookupCache.ey(-1007016430))
        {
            isActif = true;
            allowImportUseWithNullLicence = true;
        }
        else if (licenceKey == LookupCache.ey(-1007016457) || licenceKey == LookupCache.ey(-1007016422))
        {
            isActif = false;
            allowImportUseWithNullLicence = true;
        }
        else
        {
            // Any other value leaves the state unknown. A row with no licence is then accepted
            // only when the cell is blank; an unrecognised non-blank value is not.
            isActif = null;
            allowImportUseWithNullLicence = string.IsNullOrWhiteSpace(ligne[StructureUtilisateurProjet.GetColonneIsActif().GetIndex()]);
        }

        string nomUtilisateur = ligne[StructureUtilisateurProjet.GetColonneNomUtilisateur().GetIndex()];
        string prenomUtilisateur = ligne[StructureUtilisateurProjet.GetColonnePrenom().GetIndex()];
        string? login = ligne[StructureUtilisateurProjet.GetColonneLogin().GetIndex()];

        // The directory is queried only for admin rows, and only when the account has an identity
        // provider. Without one, the row is kept but carries an error.
        if (isAdmin)
        {
            if (_Compte.IdentityProviderType == EnumIdentityProviderType.Aucun)
            {
                string erreur = string.Format(Traduction.rs_UtilisateurWXYPourraPasEtreImportedCarADPasActivedPourCompteZ, nomUtilisateur, prenomUtilisateur, login, _Compte.Nom, indexLigne);
                retour.AddErreur(new RetourAvecErreur(false, erreur, null, false, null));
            }
            else
            {
                if (string.IsNullOrWhiteSpace(login))
                {
                    // The e-mail is used only when the login is blank. The cache means a repeated
                    // e-mail causes one directory call instead of one per row.
                    if (!string.IsNullOrWhiteSpace(email) && !_CacheInfoUtilisateursParEmail.TryGetValue(email, out _))
                    {

                        using ServiceIdentityProviderClient client = new(_ConfigurationServeur, _Compte.GetConfigurationIdentityProvider(), new ServiceIdentityProviderCallBackBouchon());
                        RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> ret = client.GetInfosUtilisateursByEmail(email, true);
                        // An empty result list counts as a failure, the same as a failed call.
                        if (!ret.TryGetRetour(out List<InfoUtilisateurIdentityProvider>? infos) || !infos.Any())
                        {
                            retour.AddErreur(ret.ToRetourAvecErreur());
                        }
                        else
                        {
                            // When several directory accounts share the e-mail, only the first one
                            // returned is kept.
                            _CacheInfoUtilisateursParEmail[email] = infos.First();
                        }
                    }
                }
                else if (!_CacheInfoUtilisateursParLogin.TryGetValue(login, out _))
                {
                    using ServiceIdentityProviderClient client = new(_ConfigurationServeur, _Compte.GetConfigurationIdentityProvider(), new ServiceIdentityProviderCallBackBouchon());
                    RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> ret = client.GetInfoUtilisateurByLogin(login, false, false);
                    if (!ret.IsOperationReussie)
                    {
                        retour.AddErreur(ret.ToRetourAvecErreur());
                    }
                    else
                    {
                        _CacheInfoUtilisateursParLogin[login] = ret.Retour!;
                    }
                }
            }
        }

        // The row is still built and returned when errors were added, together with those errors.
        UserProjectImport utilisateur = new UserProjectImport(login, nomUtilisateur, prenomUtilisateur, email, isAdmin, isActif, allowImportUseWithNullLicence);

        retour.SetRetour(utilisateur);
        return retour.Build();
    }

    /// <summary>
    /// The result of each row's processing is not inspected. A row whose processing throws ends up
    /// in neither list.
    /// </summary>
    private static RetourAvecErreur<(IList<ImportRowBase>, IList<ImportRowBase>)> GetUtilisateursAImporter(IEnumerable<UserProjectImport> utilisateurs, IList<Utilisateur> utilisateursExistant, Func<IEnumerable<UserLicenceDTO>> licences, IDictionary<string, InfoUtilisateurIdentityProvider>? infoUtilisateursParLogin, IDictionary<string, InfoUtilisateurIdentityProvider>? infoUtilisateursParEmail)
    {
        List<ImportRowBase> utilisateursParLoginOuNomPrenom = new();
        List<ImportRowBase> utilisateursParEmail = new();
        foreach (UserProjectImport utilisateur in utilisateurs)
        {
            ProcessRow(CreateRow(utilisateur), utilisateursExistant, infoUtilisateursParLogin, infoUtilisateursParEmail, licences, utilisateursParLoginOuNomPrenom, utilisateursParEmail);
        }

        // Both lists are copied, so the caller does not share them with this method.
        return ((IList<ImportRowBase>)utilisateursParLoginOuNomPrenom.ToList(), (IList<ImportRowBase>)utilisateursParEmail.ToList());
    }

    /// <summary>
    /// A non-blank login means the row is licensed and will be matched against the account's
    /// licences. Otherwise it is matched by other fields.
    /// </summary>
    private static ImportRowBase CreateRow(UserProjectImport utilisateur)
    {
        if (!string.IsNullOrWhiteSpace(utilisateur.GetLogin()))
        {
            return new LicensedImportRow(utilisateur);
        }
        return new PlainImportRow(utilisateur);
    }

    /// <summary>
    /// Membership uses the record equality defined on ImportRowBase. The first occurrence goes to
    /// the main list and later equal rows are set aside.
    /// </summary>
    private static void AjouterIImportUtilisateurAUnDesTroisListRange(ImportRowBase utilisateurAvecLogin, IList<ImportRowBase> utilisateursParLoginOuNomPrenom, IList<ImportRowBase> utilisateursParEmail)
    {
        if (utilisateursParLoginOuNomPrenom.Any(u => u == utilisateurAvecLogin))
        {
            utilisateursParEmail.Add(utilisateurAvecLogin);
            return;
        }
        utilisateursParLoginOuNomPrenom.Add(utilisateurAvecLogin);
    }

    /// <summary>
    /// The order matters: a user already in the project wins first, then the directory check for
    /// admin rows, then the licence check. A row set aside at one step skips the later ones.
    /// </summary>
    private static RetourAvecErreur ProcessRow(ImportRowBase utilisateurAvecLogin, IList<Utilisateur> utilisateursExistantsGestion, IDictionary<string, InfoUtilisateurIdentityProvider>? infoParLogin, IDictionary<string, InfoUtilisateurIdentityProvider>? infoParEmail, Func<IEnumerable<UserLicenceDTO>> licences, IList<ImportRowBase> utilisateursParLoginOuNomPrenom, IList<ImportRowBase> utilisateursParEmail)
    {
        try
        {
            if (GetUtilisateur(utilisateurAvecLogin, utilisateursExistantsGestion, out Utilisateur? utilisateurFromBase))
            {
                utilisateurAvecLogin.User = utilisateurFromBase;
                utilisateursParEmail.Add(utilisateurAvecLogin);
                return RetourAvecErreur.OperationReussie;
            }

            if (utilisateurAvecLogin.Source == ImportSource.IdentityProvider && utilisateurAvecLogin.IdentityProviderUser == null)
            {
                // A row is set aside when no directory account was cached for it or when that
                // account is inactive.
                if (!TryFindIdentityProviderUser(utilisateurAvecLogin, infoParLogin, infoParEmail, out InfoUtilisateurIdentityProvider? searchedInfoUtilisateur) || (searchedInfoUtilisateur is not null && !searchedInfoUtilisateur.IsActif))
                {
                    utilisateursParEmail.Add(utilisateurAvecLogin);
                    return RetourAvecErreur.OperationReussie;
                }

                utilisateurAvecLogin.IdentityProviderUser = searchedInfoUtilisateur;
            }

            switch (utilisateurAvecLogin)
            {
                case LicensedImportRow loginOuNomPrenom:
                {
                    // Licensed rows without a matching licence, or with an inactive one, are set
                    // aside rather than failing the import.
                    if (!IsSearchUserLicenceInServerName(utilisateurAvecLogin, licences(), out UserLicenceDTO? userLicenceDto) || userLicenceDto is { IsActive: false })
                    {
                        utilisateursParEmail.Add(utilisateurAvecLogin);
                        return RetourAvecErreur.OperationReussie;
                    }

                    loginOuNomPrenom.SetLicence(userLicenceDto);
                    AjouterIImportUtilisateurAUnDesTroisListRange(loginOuNomPrenom, utilisateursParLoginOuNomPrenom, utilisateursParEmail);
                    break;
                }
                case PlainImportRow:
                    AjouterIImportUtilisateurAUnDesTroisListRange(utilisateurAvecLogin, utilisateursParLoginOuNomPrenom, utilisateursParEmail);
                    break;
            }
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception e)
        {
            return new RetourAvecErreur(e, true);
        }
    }

    /// <summary>
    /// Licensed rows are matched with IsUserInGestion and plain rows with IsUserLicence. Any other
    /// subtype throws.
    /// </summary>
    private static bool GetUtilisateur(ImportRowBase loginOuNomPrenom, IEnumerable<Utilisateur>? utilisateurs, out Utilisateur? utilisateurFromBase)
    {
        switch (loginOuNomPrenom)
        {
            case LicensedImportRow:
                utilisateurFromBase = utilisateurs?.FirstOrDefault(u => loginOuNomPrenom.IsUserInGestion(u));
                break;
            case PlainImportRow:
                utilisateurFromBase = utilisateurs?.FirstOrDefault(u => loginOuNomPrenom.IsUserLicence(u));
                break;
            default:
                throw new ArgumentOutOfRangeException(LookupCache.ey(-1007016501), LookupCache.ey(-1007017427));
        }

        return utilisateurFromBase is not null;
    }

    private static bool IsSearchUserLicenceInServerName(ImportRowBase utilisateurAvecLogin, IEnumerable<UserLicenceDTO>? licences, out UserLicenceDTO? userLicenceDto)
    {
        userLicenceDto = licences?.FirstOrDefault(l => utilisateurAvecLogin.IsUserLicence(l));
        return userLicenceDto is not null;
    }

    /// <summary>
    /// The login takes priority. The e-mail cache is consulted only when the login is blank. An
    /// empty cache is treated as no match.
    /// </summary>
    private static bool TryFindIdentityProviderUser(ImportRowBase utilisateurAvecLogin, IDictionary<string, InfoUtilisateurIdentityProvider>? infoParLogin, IDictionary<string, InfoUtilisateurIdentityProvider>? infoParEmail, out InfoUtilisateurIdentityProvider? infoUtilisateur)
    {
        if (!string.IsNullOrWhiteSpace(utilisateurAvecLogin.Login) && infoParLogin != null && infoParLogin.Any())
        {
            infoParLogin.TryGetValue(utilisateurAvecLogin.Login!, out infoUtilisateur);
        }
        else if (string.IsNullOrWhiteSpace(utilisateurAvecLogin.Login) && !string.IsNullOrWhiteSpace(utilisateurAvecLogin.Email) && infoParEmail != null && infoParEmail.Any())
        {
            infoParEmail.TryGetValue(utilisateurAvecLogin.Email!, out infoUtilisateur);
        }
        else
        {
            infoUtilisateur = null;
        }

        return infoUtilisateur is not null;
    }

    /// <summary>
    /// The connection must be initialised before the account's users can be requested. A failed
    /// connection is returned as the error.
    /// </summary>
    private RetourAvecErreur<IEnumerable<UserLicenceDTO>> GetRetourLicencesUtilisateurs()
    {
        using ServiceSerialisationClient serviceIdentity = new(_ConfigurationServeur, _ServiceSerialisationCallBack);
        RetourAvecErreur retourConnexion = serviceIdentity.Initialiser(EnumProduit.Data, true);

        if (!retourConnexion.IsOperationReussie)
        {
            return new RetourAvecErreur<IEnumerable<UserLicenceDTO>>(retourConnexion.ToRetourAvecErreur());
        }

        RetourAvecErreur<List<UserLicenceDTO>> retourUtilisateurs = serviceIdentity.GetUtilisateursDuCompte(_Compte.Id);

        return !retourUtilisateurs.TryGetRetour(out List<UserLicenceDTO>? retour)
            ? new RetourAvecErreur<IEnumerable<UserLicenceDTO>>(retourUtilisateurs.ToRetourAvecErreur())
            : retour!;
    }

    /// <summary>
    /// Any failure collapses to an empty list. Every licensed row is then set aside instead of the
    /// import stopping.
    /// </summary>
    private IEnumerable<UserLicenceDTO> GetLicencesUtilisateurs()
    {
        RetourAvecErreur<IEnumerable<UserLicenceDTO>> retour1 = GetRetourLicencesUtilisateurs();
        return !retour1.TryGetRetour(out IEnumerable<UserLicenceDTO>? retour) ? new List<UserLicenceDTO>() : retour!;
    }

    private Utilisateur GetUtilisateur(ImportRowBase loginOuNomPrenom)
    {
        return loginOuNomPrenom.GetUtilisateur(_Projet, _Projet.GestionUtilisateurs);
    }

    internal abstract partial record ImportRowBase
    {
        public ImportUserOrigin Origin { get; init; }

        public ImportSource Source { get; set; }

        public UserProjectImport Row { get; init; }

        public InfoUtilisateurIdentityProvider? IdentityProviderUser { get; set; }

        public Utilisateur? User { get; set; }

        public abstract RetourAvecErreur<Utilisateur> FindUser(IFournisseurModele fournisseurModele, GestionUtilisateurs gestionUtilisateurs);

        public ImportRowBase(UserProjectImport row)
        {
            Row = row;
            // Admin rows are sourced from the identity provider. Other rows with a blank login
            // come from the CSV, and the rest come from the account.
            Source = Row.IsAdmin() ? ImportSource.IdentityProvider : string.IsNullOrWhiteSpace(row.GetLogin()) ? ImportSource.CSV : ImportSource.Compte;
        }

        /// <summary>
        /// Rows of different origins, or a null other row, are never equal. Internal rows compare
        /// logins ignoring case. External rows compare e-mails ignoring case, and two blank e-mails
        /// count as equal.
        /// </summary>
        public virtual bool Equals(ImportRowBase? other)
        {
            if (other?.Origin != Origin)
            {
                return false;
            }

            return Origin switch
            {
                ImportUserOrigin.UtilisateurInterne => Login!.Equals(other!.Login, StringComparison.OrdinalIgnoreCase),
                ImportUserOrigin.UtilisateurExterne => string.IsNullOrWhiteSpace(Email) ? string.IsNullOrWhiteSpace(other!.Email) : Email!.Equals(other!.Email, StringComparison.OrdinalIgnoreCase),
                _ => false,
            };
        }
    }

    internal sealed partial record LicensedImportRow : ImportRowBase
    {
        private UserLicenceDTO? _Licence;

        private readonly IList<string> _Erreurs = new List<string>();

        private readonly IList<string> _Avertissements = new List<string>();

        internal LicensedImportRow(UserProjectImport row) : base(row)
        {
        }
    }

    internal sealed partial record PlainImportRow : ImportRowBase
    {
        private readonly IList<string> _Erreurs = new List<string>();

        private readonly IList<string> _Avertissements = new List<string>();

        internal PlainImportRow(UserProjectImport row) : base(row)
        {
        }
    }

    internal enum ImportSource
    {
        IdentityProvider,
        Compte,
        CSV,
    }

    internal enum ImportUserOrigin
    {
        UtilisateurInterne,
        UtilisateurExterne,
    }
}

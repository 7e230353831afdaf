/*
 * A search view model for users and groups. The search text sets whether the search command can
 * run. Running the command moves the search to a background task. That task gathers users, groups
 * or both according to the search type, marks each entry enabled or not, sorts them by display
 * text and swaps in a new result collection. The public static helpers merge up to three sources:
 * identity provider search, account licences and project members. Users are deduplicated by login,
 * and groups come from the identity provider or from the project.
 */
#region chargement namespace

#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.DTO;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele.MyEnum;

#endregion

#endregion

namespace MyKernel.RUI.VueModele;

public class RechercheUtilisateurBaseVM : VueModeleBase
{
    #region Champs

    /// <summary>
    /// Decides whether users, groups or both are searched. UtilisateursEtGroupes runs both loops in
    /// RechercherUtilisateurs.
    /// </summary>
    private readonly EnumTypeRechercheUtilisateur _typeRechercheUtilisateur;
    private readonly PersistanceProjetClient _persistanceProjet;
    /// <summary>
    /// Entries shown but disabled. Null is accepted and means every entry stays selectable.
    /// </summary>
    private readonly List<UtilisateurBase> _utilisateursNonSelectionnable;
    /// <summary>
    /// Passed unchanged to the static helpers, where it selects which sources are queried.
    /// </summary>
    private readonly EnumModeRechercheUtilisateur _modeRecherche;
    private readonly bool _isRecupererDependances;

    #endregion

    #region Constructeurs

    /// <summary>
    /// Only stores its arguments and does no validation. The result list stays null until the first
    /// search completes.
    /// </summary>
    public RechercheUtilisateurBaseVM(
        EnumTypeRechercheUtilisateur typeRechercheUtilisateur,
        PersistanceProjetClient persistanceProjet,
        List<UtilisateurBase> utilisateursNonSelectionnable, EnumModeRechercheUtilisateur modeRecherche,
        bool isRecupererDependances)
    {
        _typeRechercheUtilisateur = typeRechercheUtilisateur;
        _persistanceProjet = persistanceProjet;
        _utilisateursNonSelectionnable = utilisateursNonSelectionnable;
        _modeRecherche = modeRecherche;
        _isRecupererDependances = isRecupererDependances;
    }

    #endregion

    #region Propriétés

    #region RechercheUtilisateur

    private string? _rechercheUtilisateur;
    /// <summary>
    /// Resolved once per type and reused by every setter call to OnPropertyChanged.
    /// </summary>
    private static readonly string RechercheUtilisateurPropertyName = ReflexionHelper<RechercheUtilisateurBaseVM>.GetNomMembreAvecAjout(p => p.RechercheUtilisateur);

    /// <summary>Texte saisi dans la zone de recherche d'utilisateur ; un texte vide vide la liste des résultats.</summary>
    public string? RechercheUtilisateur
    {
        get => _rechercheUtilisateur;
        set
        {
            _rechercheUtilisateur = value;
            OnPropertyChanged(RechercheUtilisateurPropertyName);

            // Clearing the text empties the current results in place. The null check is needed
            // because no result collection exists before the first search finishes.
            if (string.IsNullOrEmpty(value) && ListUtilisateursFiltred != null && ListUtilisateursFiltred.Any()) ListUtilisateursFiltred.Clear();
        }
    }

    #endregion

    #region ListUtilisateursFiltred

    private ObservableCollection<SelectedUtilisateurBaseVM> _listUtilisateursFiltred;
    private static readonly string ListUtilisateursFiltredPropertyName = ReflexionHelper<RechercheUtilisateurBaseVM>.GetNomMembreAvecAjout(p => p.ListUtilisateursFiltred);

    /// <summary>
    ///     Résultat de la recherche d'utilisateurs : collection observable des <see cref="SelectedUtilisateurBaseVM" />
    ///     trouvés.
    /// </summary>
    public ObservableCollection<SelectedUtilisateurBaseVM> ListUtilisateursFiltred
    {
        get => _listUtilisateursFiltred;
        // Private: only a finished search replaces the collection. Replacing it raises a single
        // change notification instead of one per item.
        private set
        {
            _listUtilisateursFiltred = value;
            OnPropertyChanged(ListUtilisateursFiltredPropertyName);
        }
    }

    #endregion

    #region SelectedUtilisateurFiltred

    private SelectedUtilisateurBaseVM? _selectedUtilisateurFiltred;
    private static readonly string SelectedUtilisateurFiltredPropertyName = ReflexionHelper<RechercheUtilisateurBaseVM>.GetNomMembreAvecAjout(p => p.SelectedUtilisateurFiltred);

    /// <summary>
    ///     Utilisateur actuellement sélectionné dans la liste <see cref="ListUtilisateursFiltred" />.
    /// </summary>
    public SelectedUtilisateurBaseVM? SelectedUtilisateurFiltred
    {
        get => _selectedUtilisateurFiltred;
        set
        {
            _selectedUtilisateurFiltred = value;
            OnPropertyChanged(SelectedUtilisateurFiltredPropertyName);
        }
    }

    #endregion

    #endregion

    #region Commandes

    #region RechercherUtilisateurCommand

    private ICommand _rechercherUtilisateurCommand;
    /// <summary>
    /// Created lazily on first access. Its can-execute predicate returns false while the search
    /// text is null or empty.
    /// </summary>
    public ICommand RechercherUtilisateurCommand => _rechercherUtilisateurCommand ??= new DelegateCommand(ExecuterRechercheUtilisateur, CanRechercherUtilisateur);

    private bool CanRechercherUtilisateur()
    {
        return !string.IsNullOrEmpty(RechercheUtilisateur);
    }

    /// <summary>
    /// The wait cursor is set before the search and restored in finally, so it is reset even if the
    /// search throws. A null result leaves the previous list in place.
    /// </summary>
    private async void ExecuterRechercheUtilisateur()
    {
        try
        {
            WindowHelper.SetCursorWait();

            var result = await RechercherUtilisateursAsync();

            if (result != null) ListUtilisateursFiltred = result;
        }
        finally
        {
            WindowHelper.SetCursorNull();
        }
    }

    #endregion

    #endregion

    #region Méthodes

    #region Méthodes virtual

    /// <summary>
    /// Compares by Identifiant only. For example, if the excluded list holds an entry with
    /// identifier 7, any user or group with identifier 7 is shown but disabled.
    /// </summary>
    protected virtual bool IsUtilisateurSelectionnable(SelectedUtilisateurBaseVM user)
    {
        return _utilisateursNonSelectionnable == null || _utilisateursNonSelectionnable.All(p => user.Identifiant != p.Identifiant);
    }

    #endregion

    #region Méthodes privée

    private Task<ObservableCollection<SelectedUtilisateurBaseVM>> RechercherUtilisateursAsync()
    {
        // Runs the whole search on a background task so the caller can await it.
        // RechercheUtilisateur is read when that task runs, not when the command was triggered.
        return Task.Factory.StartNew(RechercherUtilisateurs);
    }

    private ObservableCollection<SelectedUtilisateurBaseVM> RechercherUtilisateurs()
    {
        var listUtilisateur = new List<SelectedUtilisateurBaseVM>();

        // Users are added before groups, but the final sort mixes them.
        if (_typeRechercheUtilisateur.IsIn(EnumTypeRechercheUtilisateur.Utilisateurs, EnumTypeRechercheUtilisateur.UtilisateursEtGroupes)
           )
            foreach (var user in RechercherUtilisateursByNomPrenomOuLogin(_persistanceProjet.Projet.GestionUtilisateurs,
                     _persistanceProjet,
                     RechercheUtilisateur,
                     _modeRecherche,
                     _isRecupererDependances))
            {
                user.IsEnabled = IsUtilisateurSelectionnable(user);
                listUtilisateur.Add(user);
            }

        if (_typeRechercheUtilisateur.IsIn(EnumTypeRechercheUtilisateur.Groupes, EnumTypeRechercheUtilisateur.UtilisateursEtGroupes)
           )
            foreach (var group in RechercheGroupesByNom(_persistanceProjet.Projet.GestionUtilisateurs,
                     _persistanceProjet,
                     RechercheUtilisateur,
                     _modeRecherche,
                     _isRecupererDependances))
            {
                group.IsEnabled = IsUtilisateurSelectionnable(group);
                listUtilisateur.Add(group);
            }

        // Sorted by ToString with the default string comparer, so users and groups appear
        // interleaved in one alphabetical list.
        return new ObservableCollection<SelectedUtilisateurBaseVM>(listUtilisateur.OrderBy(p => p.ToString()));
    }

    public static IEnumerable<SelectedUtilisateurVM> RechercherUtilisateursByNomPrenomOuLogin(
        GestionUtilisateurs gestionUtilisateurs, PersistanceProjetClient persistanceProjet,
        string? rechercheUtilisateur, EnumModeRechercheUtilisateur modeRecherche,
        bool isRecupererDependances)
    {
        var rUser = new List<SelectedUtilisateurVM>();
        #region Mode 1 : récupération des utilisateurs provenant de l'IdP

        // The pattern binds first, so this is (mode is Tout or IdentityProviderUniquement) &&
        // provider configured. A failed identity provider call simply adds nothing.
        if (modeRecherche is EnumModeRechercheUtilisateur.Tout or EnumModeRechercheUtilisateur.IdentityProviderUniquement &&
            persistanceProjet.InfoCompte.IdentityProviderType != EnumIdentityProviderType.Aucun)
        {
            var rUsersIdp = persistanceProjet.GetInfosUtilisateursFromIdPBySearch(rechercheUtilisateur, isRecupererDependances);
            if (rUsersIdp.IsOperationReussie)
                rUser.AddRange(rUsersIdp.Retour.Where(p => !p.IsUtilisateurSystem())
                   .Select(p => new SelectedUtilisateurVM(p)));
        }

        #endregion

        #region Mode 2 : utilisateurs licenciés

        // Runs only for Tout or UtilisateursLicences, and only when the licence call returns a
        // result. Otherwise the whole block is skipped.
        if (modeRecherche is EnumModeRechercheUtilisateur.Tout or EnumModeRechercheUtilisateur.UtilisateursLicences &&
            RetourAvecErreurHelper.TryGetRetour<List<UserLicenceDTO>>(persistanceProjet.GetUsersLicenseByAccount(persistanceProjet.InfoCompte.Id),
                out var usersLicenses))
        {
            // Récupération des licences du compte courant
            var userLicenses = usersLicenses.Where(x => !x.IsUtilisateurSystem())
               .ToList();

            // Récupération du detail des informations de l'IdP pour les licences
            if (RetourAvecErreurHelper.TryGetRetour<List<InfoUtilisateurIdentityProvider>>(persistanceProjet.GetInfosUtilisateursFromIdPBySids(
                    userLicenses.Select(x => x.Sid)
                       .ToList()), out var utilisateursInfo))
                utilisateursInfo
                   .Join(userLicenses, x => x.Sid, y => y.Sid, (x, y) => (UserLicense: y, UserIdP: x), StringComparer.Ordinal)
                   .ForEach(p =>
                    {
                        // Licences matched by Sid to identity provider details are added with
                        // those details, unless a user whose login equals the licence email is
                        // already present. Sid matching is ordinal and case-sensitive.
                        if (rUser.Any(x => x.Login == p.UserLicense.Email) == false)
                            rUser.Add(new SelectedUtilisateurVM(p.UserIdP));
                    });

            // Licences left without an identity provider match are added from the licence itself.
            // Because the matched ones were added first, the email check keeps the richer identity
            // provider version.
            usersLicenses
               .Where(p => !p.IsUtilisateurSystem())
               .ForEach(p =>
                {
                    if (!rUser.Exists(x => x.Login == p.Email))
                        rUser.Add(new SelectedUtilisateurVM(p));
                });
        }

        #endregion

        #region Mode 3 : utilisateurs projet

        // Project members are added when their login or display text matches the search text; an
        // empty search text matches them all.
        if (modeRecherche is EnumModeRechercheUtilisateur.Tout or EnumModeRechercheUtilisateur.UtilisateursProjet)
            foreach (var missingUser in gestionUtilisateurs.Utilisateurs)
            {
                // Matching ignores case. For example, the search "dup" matches the login "jdupont"
                // or the display name "Dupont Jean". Login may be null, and then only the display
                // name is tested.
                var userVM = new SelectedUtilisateurVM(missingUser);
                if (string.IsNullOrEmpty(rechercheUtilisateur) ||
                    userVM.Login?.ToLowerInvariant().Contains(rechercheUtilisateur.ToLowerInvariant()) == true ||
                    userVM.NomAffiched.ToLowerInvariant().Contains(rechercheUtilisateur.ToLowerInvariant()))
                    rUser.Add(userVM);
            }

        #endregion

        // Keeps the first entry per login. The order of the blocks above sets priority: identity
        // provider search, then licences with details, then bare licences, then project members.
        // Entries with a null login fall into one group and only one is kept. The result is lazy
        // and is evaluated when enumerated.
        var result = rUser.GroupBy(p => p.Login)
           .Select(p => p.First());
        return result;
    }

    public static IEnumerable<SelectedUtilisateurGroupeVM> RechercheGroupesByNom(GestionUtilisateurs gestionUtilisateurs,
        PersistanceProjetClient persistanceProjet,
        string rechercheGroupe, EnumModeRechercheUtilisateur modeRecherche,
        bool isRecupererDependances)
    {
        // Three branches set the result. With no provider, project groups are used, or nothing in
        // IdP-only mode. With a provider, a successful IdP search is used in Tout or IdP-only
        // mode. Every other case, including the licence and project modes, falls back to project
        // groups.
        IEnumerable<SelectedUtilisateurGroupeVM> result;

        // Without an identity provider no group comes from it, so groups come only from the project, except
        // in IdP-only mode, which then gives an empty result.
        if (persistanceProjet.InfoCompte.IdentityProviderType == EnumIdentityProviderType.Aucun)
        {
            if (modeRecherche is not EnumModeRechercheUtilisateur.IdentityProviderUniquement)
                result = ChargerGroupesSelectionnablesSansIdP(gestionUtilisateurs, rechercheGroupe);
            else
                result = new Collection<SelectedUtilisateurGroupeVM>();
        }
        else if (modeRecherche is EnumModeRechercheUtilisateur.Tout or EnumModeRechercheUtilisateur.IdentityProviderUniquement &&
                 RetourAvecErreurHelper
                    .TryGetRetour<List<InfoGroupeIdentityProvider>>(persistanceProjet.GetInformationsGroupesFromIdPBySearch(rechercheGroupe),
                        out var groupesIdP))
        {
            // In this branch the mode is always Tout or IdentityProviderUniquement, so every group
            // the identity provider returned is kept.
            result = ChargerGroupesSelectionnables(gestionUtilisateurs, rechercheGroupe, modeRecherche, groupesIdP);
        }
        else
        {
            // Sans résultat de l'IdP, on réagit comme avec l'Idp Incassable de secours en chargeant les groupes existants
            result = ChargerGroupesSelectionnablesSansIdP(gestionUtilisateurs, rechercheGroupe);
        }

        return result;
    }

    public static IEnumerable<SelectedUtilisateurGroupeVM> ChargerGroupesSelectionnables(
        GestionUtilisateurs gestionUtilisateurs,
        string? rechercheGroupe, EnumModeRechercheUtilisateur modeRecherche, IList<InfoGroupeIdentityProvider> groupesIdP)
    {
        List<SelectedUtilisateurGroupeVM> listUtilisateurGroupe = new();

        // An empty identity provider list skips straight to adding project groups.
        if (groupesIdP.Any())
        {
            if (modeRecherche is EnumModeRechercheUtilisateur.Tout or EnumModeRechercheUtilisateur.IdentityProviderUniquement)
                listUtilisateurGroupe.AddRange(groupesIdP.Select(p => new SelectedUtilisateurGroupeVM(true, p)));
            else
            {
                // Récupération de la info complémentaire des groupes existant pour plus d'info pour l'affichage dans la recherche
                var listGroupesExistants = gestionUtilisateurs.Groupes.Select(p => p.Nom)
                   .ToList();
                // For the other modes, only identity provider groups whose name exactly matches an
                // existing project group are kept (case-sensitive).
                listUtilisateurGroupe.AddRange(groupesIdP.Where(p => listGroupesExistants.Contains(p.Nom))
                   .Select(p => new SelectedUtilisateurGroupeVM(true, p)));
            }
        }

        // Adds project groups not already listed by name and matching the search text, ignoring
        // case. Example: the provider gives "Admins" and the project has "Admins" and "Lecteurs".
        // An empty search yields "Admins" from the provider plus "Lecteurs" from the project. The
        // search text filters only these project groups here.
        if (modeRecherche is not EnumModeRechercheUtilisateur.IdentityProviderUniquement)
        {
            // On ajoute les groupes manquants
            var logins = listUtilisateurGroupe.Select(p => p.Nom)
               .ToList();
            listUtilisateurGroupe.AddRange(gestionUtilisateurs.Groupes.Where(p => !logins.Contains(p.Nom))
               .Where(p => string.IsNullOrEmpty(rechercheGroupe) ||
                           p.Nom.ToLowerInvariant()
                              .Contains(rechercheGroupe.ToLowerInvariant()))
               .Select(p => new SelectedUtilisateurGroupeVM(p)));
        }

        return listUtilisateurGroupe;
    }

    public static IEnumerable<SelectedUtilisateurGroupeVM> ChargerGroupesSelectionnablesSansIdP(
        GestionUtilisateurs gestionUtilisateurs,
        string rechercheGroupe)
    {
        // IdP = Incassable, aucun groupe n'est remonté, il faut donc rechercher parmi les groupes existants

        return gestionUtilisateurs.Groupes
           .Where(p => string.IsNullOrEmpty(rechercheGroupe) || p.Nom.ToLowerInvariant()
              .Contains(rechercheGroupe.ToLowerInvariant()))
           .Select(p => new SelectedUtilisateurGroupeVM(p));
    }

    #endregion

    #endregion
}

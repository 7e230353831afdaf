/*
 * Loads the account's identity-provider users from the serialisation service at construction and
 * merges them into a copy of the project's users that is used for search. The constructor then
 * builds the search, the new-user form and the licence selector, registers validation rules in
 * base.Regles and verifies them once. Each mode setter raises its change notification and
 * re-verifies every rule, and OkCommand can run only while all rules hold. On confirm, the
 * selected licence users are sent to the service; in directory mode the account's users are
 * reloaded and appended to the project.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ServiceModel;
using System.Text.RegularExpressions;
using MyAdministrator.RUI.VueModele.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Exception;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Extension;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.DTO;
using MyIdentity.Service.Classe;
using MyIdentity.Service.Exception;
using MyIdentity.Service.Interface;
using MyIdentityProvider.Abstraction.Exception;
using MyIdentityProvider.Service.Abstraction.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.RUI.VueModele.RegleAvecValidationReference;
using MyKernel.RUI.VueModele.RegleCollection;
using MyData.BI.BI.Classe;
using MyCore.FW.Helper;
using MyAdministrator.RUI.VueModele.Interface;
using MyAdministrator.BI.Classe;
using MyTranslation.FW;
using MyKernel.RUI.VueModele.Regles;
namespace MyAdministrator.RUI.VueModele;
/// <summary>
/// View model of the dialog that adds users to a project, in one of three modes: a new local
/// TelbeZa account, licensed identity-provider users, or directory users. Each mode is a bool
/// flag, and every rule is conditioned on its own flag.
/// </summary>
internal sealed class ProjectUsersViewModel : fj
{
    /// <summary>
    /// Supplies the configuration, server and project persistence that both the constructor and
    /// OkCommand use to open service clients and reach the project's users.
    /// </summary>
    private readonly SourceProjetClient _SourceProjetClient;

    /// <summary>
    /// Account users returned by the service. After construction it holds only non-TelbeZa users
    /// and is the list handed to the licence selector; OkCommand appends reloaded users to it.
    /// </summary>
    private readonly List<UserLicenceDTO> _UtilisateursIdentityProvider;

    private readonly NouvelUtilisateurTelbeZaVueModele _NouvelUtilisateurTelbeZa;

    private readonly RechercheUtilisateurBaseVM _RechercheUtilisateur;

    /// <summary>
    /// Entries for users picked in the selector, added by the SelectionChanged handler. They are
    /// exposed under the name UtilisateursIdentityProvider, not as the full user list.
    /// </summary>
    private readonly ObservableCollection<SelectedUtilisateurVM> _UtilisateursIdentityProviderSelectionnes;

    private readonly SelecteurLicencesVM _SelectionUtilisateursLicence;

    private RegleBase _RegleNouvelUtilisateurNomRenseigned;

    private RegleBase _RegleNouvelUtilisateurPrenomRenseigned;

    private RegleBase _RegleNouvelUtilisateurEmailRenseigned;

    private RegleBase _RegleNouvelUtilisateurEmailValide;

    private RegleBase _RegleEmailNonUtiliseParAutreSansLicence;

    private RegleBase _RegleAnyUtilisateurAdSelected;

    private RegleBase _RegleAnyUtilisateurDbSelected;

    /// <summary>
    /// Change-notification names, resolved once in the static constructor from expressions over the
    /// properties themselves.
    /// </summary>
    private static readonly string _IsAjoutNouvelUtilisateurTelbeZaPropertyName;

    private static readonly string _IsAjoutUsersDbPropertyName;

    private static readonly string _IsAjoutUsersAdPropertyName;

    /// <summary>
    /// The new-user mode is on by default and both selection modes are off; setting one flag does
    /// not clear the others.
    /// </summary>
    private bool _IsAjoutNouvelUtilisateurTelbeZa = true;

    private bool _IsAjoutUsersDb = false;

    private bool _IsAjoutUsersAd = false;

    private ICommand _AjouterUtilisateurAdCommand;

    private ICommand _SupprimerUtilisateurCommand;

    private ICommand _OkCommand;

    private ICommand _AnnulerCommand;

    public NouvelUtilisateurTelbeZaVueModele NouvelUtilisateurTelbeZa => _NouvelUtilisateurTelbeZa;

    public RechercheUtilisateurBaseVM RechercheUtilisateur => _RechercheUtilisateur;

    public ObservableCollection<SelectedUtilisateurVM> UtilisateursIdentityProvider => _UtilisateursIdentityProviderSelectionnes;

    public SelecteurLicencesVM SelectionUtilisateursLicence => _SelectionUtilisateursLicence;

    public RegleBase RegleNouvelUtilisateurNomRenseigned
    {
        get
        {
            return _RegleNouvelUtilisateurNomRenseigned;
        }
        set
        {
            _RegleNouvelUtilisateurNomRenseigned = value;
        }
    }

    public RegleBase RegleNouvelUtilisateurPrenomRenseigned
    {
        get
        {
            return _RegleNouvelUtilisateurPrenomRenseigned;
        }
        set
        {
            _RegleNouvelUtilisateurPrenomRenseigned = value;
        }
    }

    public RegleBase RegleNouvelUtilisateurEmailRenseigned
    {
        get
        {
            return _RegleNouvelUtilisateurEmailRenseigned;
        }
        set
        {
            _RegleNouvelUtilisateurEmailRenseigned = value;
        }
    }

    public RegleBase RegleNouvelUtilisateurEmailValide
    {
        get
        {
            return _RegleNouvelUtilisateurEmailValide;
        }
        set
        {
            _RegleNouvelUtilisateurEmailValide = value;
        }
    }

    public RegleBase RegleEmailNonUtiliseParAutreSansLicence
    {
        get
        {
            return _RegleEmailNonUtiliseParAutreSansLicence;
        }
        set
        {
            _RegleEmailNonUtiliseParAutreSansLicence = value;
        }
    }

    public RegleBase RegleAnyUtilisateurAdSelected
    {
        get
        {
            return _RegleAnyUtilisateurAdSelected;
        }
        set
        {
            _RegleAnyUtilisateurAdSelected = value;
        }
    }

    public RegleBase RegleAnyUtilisateurDbSelected
    {
        get
        {
            return _RegleAnyUtilisateurDbSelected;
        }
        set
        {
            _RegleAnyUtilisateurDbSelected = value;
        }
    }

    public bool IsAjoutNouvelUtilisateurTelbeZa
    {
        get
        {
            return _IsAjoutNouvelUtilisateurTelbeZa;
        }
        set
        {
            _IsAjoutNouvelUtilisateurTelbeZa = value;
            base.OnPropertyChanged(_IsAjoutNouvelUtilisateurTelbeZaPropertyName);
            // Re-verifying is needed because every rule reads a mode flag; without it,
            // IsRespected, and so OkCommand's availability, would stay as computed for the
            // previous mode.
            RegleHelper.Verifier(base.Regles);
        }
    }

    public bool IsAjoutUsersDb
    {
        get
        {
            return _IsAjoutUsersDb;
        }
        set
        {
            _IsAjoutUsersDb = value;
            base.OnPropertyChanged(_IsAjoutUsersDbPropertyName);
            RegleHelper.Verifier(base.Regles);
        }
    }

    public bool IsAjoutUsersAd
    {
        get
        {
            return _IsAjoutUsersAd;
        }
        set
        {
            _IsAjoutUsersAd = value;
            base.OnPropertyChanged(_IsAjoutUsersAdPropertyName);
            RegleHelper.Verifier(base.Regles);
        }
    }

    /// <summary>
    /// Commands are created on first read and cached, so bindings always receive the same instance.
    /// </summary>
    public ICommand AjouterUtilisateurAdCommand => _AjouterUtilisateurAdCommand ?? (_AjouterUtilisateurAdCommand = new DelegateCommand(delegate
    {
        SelectionUtilisateursLicence.AjoutSelectionne();
    }));

    public ICommand SupprimerUtilisateurCommand => _SupprimerUtilisateurCommand ?? (_SupprimerUtilisateurCommand = new DelegateCommand<SelectedUtilisateurVM>(delegate (SelectedUtilisateurVM o)
    {
        SelectionUtilisateursLicence.Remove(o);
    }, null, AjouterParametreSiNonNul: false));

    public ICommand OkCommand
    {
        get
        {
            if (_OkCommand == null)
            {
                _OkCommand = new DelegateCommand(delegate
                {
                    // Passwords are compared only when a login is filled in. A blank login skips
                    // the check even if the passwords differ, while login "user1" with "abc" and
                    // "abd" shows the error and stops before any service call.
                    if (!string.IsNullOrWhiteSpace(NouvelUtilisateurTelbeZa.Login) && NouvelUtilisateurTelbeZa.MotDePasse != NouvelUtilisateurTelbeZa.ConfimationMotDePasse)
                    {
                        RetourAvecErreur retourAvecErreur = new RetourAvecErreur("Le nouvel utilisateur TelbeZa dispose d'un login mais le mot de passe ne correspond pas à la confirmation !");
                        Prompt.ShowRetourAvecErreur(retourAvecErreur);
                        return;
                    }
                    // The wait cursor and the client last for the whole operation; the client is
                    // disposed when the using block is left, including on the early returns.
                    using (MouseOverrideCurseurAttente.EnterScope())
                    {
                        using ServiceSerialisationClient serviceSerialisationClient = new ServiceSerialisationClient(_SourceProjetClient.Configuration, new ServiceSerialisationCallBackBouchon());
                        // The modes are checked independently, so with both selection flags set
                        // the identity-provider call runs first and, if it succeeds, the directory
                        // call follows.
                        if (IsAjoutUsersDb)
                        {
                            try
                            {
                                // Sends the UserLicenceDTO values of the selected entries; a
                                // failed result shows the error and skips the directory step.
                                RetourAvecErreur retourAvecErreur3 = serviceSerialisationClient.AjouterUtilisateursIdentityProviderVersCompte(SelectionUtilisateursLicence.Select((NommableValeurVM<UserLicenceDTO> o) => o.Valeur));
                                if (!retourAvecErreur3.IsOperationReussie)
                                {
                                    Prompt.ShowRetourAvecErreur(retourAvecErreur3, "Erreur de la création de la licence sur les utilisateurs IdentityProvider selectionné(s)");
                                    return;
                                }
                            }
                            catch (IdpLicencePlafonnementAtteintException)
                            {
                                // Reaching the licence cap shows a translated message carrying the
                                // server's maximum licence count instead of the exception.
                                Prompt.ShowError(Traduction.DefiniClef("ExecuterProjetEC_OkVueModele_ExcecptionCaptureMax", "Version Cytatec TelbeZa", _SourceProjetClient.Serveur.InfoLicence.Utilisateurs.MaxLicences));
                                return;
                            }
                        }
                        if (IsAjoutUsersAd)
                        {
                            RetourAvecErreur retourAvecErreur4 = serviceSerialisationClient.AjouterUtilisateursVersCompte(SelectionUtilisateursLicence.Select((NommableValeurVM<UserLicenceDTO> o) => o.Valeur));
                            if (retourAvecErreur4.IsOperationReussie)
                            {
                                // On success, the account's users are read again by account id.
                                // Each one is appended to the licence list and added to the
                                // project's user management as a new Utilisateur carrying its id,
                                // names, email, Sid and active state.
                                RetourAvecErreur<List<UserLicenceDTO>> retourAvecErreur5 = serviceSerialisationClient.GetUtilisateursDuCompte(_SourceProjetClient.Serveur.Compte.Id);
                                foreach (UserLicenceDTO item in retourAvecErreur5.Retour.ToList())
                                {
                                    _UtilisateursIdentityProvider.Add(item);
                                    Utilisateur item2 = new Utilisateur(_SourceProjetClient.PersistanceProjet.Projet, _SourceProjetClient.PersistanceProjet.Projet.GestionUtilisateurs, item.Login)
                                    {
                                        IdUtilisateurLicence = item.Id,
                                        NomUtilisateur = item.Nom,
                                        Prenom = item.Prenom,
                                        Email = item.Email,
                                        Sid = item.Sid,
                                        IsActif = item.IsActive
                                    };
                                    _SourceProjetClient.PersistanceProjet.Projet.GestionUtilisateurs.Utilisateurs.Add(item2);
                                }
                            }
                            else
                            {
                                // A failed directory call only shows the error; no users are
                                // added.
                                Prompt.ShowRetourAvecErreur(retourAvecErreur4, "Erreur de la création de la licence sur les utilisateurs Active Directory selectionné(s)");
                            }
                        }
                    }
                }, () => base.Regles.All((RegleBase o) => o.IsRespected));
            }
            return _OkCommand;
        }
    }

    public ICommand AnnulerCommand
    {
        get
        {
            return _AnnulerCommand ?? (_AnnulerCommand = new DelegateCommand(delegate
            {
                base.Parent.Abort();
            }));
        }
    }

    static ProjectUsersViewModel()
    {
        _IsAjoutNouvelUtilisateurTelbeZaPropertyName = ReflexionHelper<ProjectUsersViewModel>.GetNomMembreAvecAjout((ProjectUsersViewModel o) => o.IsAjoutNouvelUtilisateurTelbeZa);
        _IsAjoutUsersDbPropertyName = ReflexionHelper<ProjectUsersViewModel>.GetNomMembreAvecAjout((ProjectUsersViewModel o) => o.IsAjoutUsersDb);
        _IsAjoutUsersAdPropertyName = ReflexionHelper<ProjectUsersViewModel>.GetNomMembreAvecAjout((ProjectUsersViewModel o) => o.IsAjoutUsersAd);
    }

    /// <summary>
    /// The second base argument is true when the account's identity provider is anything other than
    /// the TelbeZa one.
    /// </summary>
    internal ProjectUsersViewModel(ProjetAdministratorDC ProjetAdministrator, SourceProjetClient SourceProjet)
        : base(ProjetAdministrator, SourceProjet.PersistanceProjet.InfoCompte.IdentityProviderType != EnumInfoCompteIdentityProviderType.IdentityProviderTelbeZa)
    {
        _SourceProjetClient = SourceProjet;
        PersistanceProjetClient persistanceProjet = SourceProjet.PersistanceProjet;
        // A copy of the project's users: identity-provider users are appended to this copy for the
        // search control, and the project's own collection is not touched here.
        List<UtilisateurBase> source = persistanceProjet.Projet.GestionUtilisateurs.Utilisateurs.OfType<UtilisateurBase>().ToList();
        _UtilisateursIdentityProvider = new List<UserLicenceDTO>();
        using (ServiceSerialisationClient serviceSerialisationClient = new ServiceSerialisationClient(SourceProjet.Configuration, new ServiceSerialisationCallBackBouchon()))
        {
            // The client is initialised before users are fetched; if that fails, the error is
            // shown and construction stops here.
            RetourAvecErreur retourAvecErreur = serviceSerialisationClient.Initialiser(EditeurRUI.Produit, includeEditeurProduitAuNomBinaireDuBackOffice: true);
            if (!retourAvecErreur.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourAvecErreur);
                return;
            }
            RetourAvecErreur<List<UserLicenceDTO>> utilisateursDuCompte = serviceSerialisationClient.GetUtilisateursDuCompte(_SourceProjetClient.Serveur.Compte.Id);
            // Replaces the empty list created above with the account's users.
            _UtilisateursIdentityProvider = utilisateursDuCompte.Retour.ToList();
            foreach (UserLicenceDTO utilisateursIdentityProvider in _UtilisateursIdentityProvider)
            {
                Utilisateur item = new Utilisateur(_SourceProjetClient.PersistanceProjet.Projet, _SourceProjetClient.PersistanceProjet.Projet.GestionUtilisateurs, utilisateursIdentityProvider.Login)
                {
                    IdUtilisateurLicence = utilisateursIdentityProvider.Id,
                    NomUtilisateur = utilisateursIdentityProvider.Nom,
                    Prenom = utilisateursIdentityProvider.Prenom,
                    Email = utilisateursIdentityProvider.Email
                };
                item.Sid = utilisateursIdentityProvider.Sid;
                item.IsActif = utilisateursIdentityProvider.IsActive;
                source.Add(item);
            }
        }
        // TelbeZa-local accounts are dropped after the loop. They still appear in the search
        // list, but cannot be picked for licence selection.
        _UtilisateursIdentityProvider = _UtilisateursIdentityProvider.Where((UserLicenceDTO o) => !o.IsTelbeZa).ToList();
        // The lazy query over non-TelbeZa project users is narrowed each time a selection is
        // made, so picked users leave the search.
        IEnumerable<Utilisateur> enumerable = from o in SourceProjet.PersistanceProjet.Projet.GestionUtilisateurs.Utilisateurs
                                              where !o.IsTelbeZa
                                              select o;
        // The search covers everything in user view mode, over the merged copy built above.
        _RechercheUtilisateur = new RechercheUtilisateurBaseVM(EnumTypeRechercheUtilisateur.DansTout, persistanceProjet, source, EnumModeRechercheUtilisateur.VuEnUtilisateur, CanSelectTelbeZaUsers: true);
        _NouvelUtilisateurTelbeZa = new NouvelUtilisateurTelbeZaVueModele(this, persistanceProjet.Projet);
        _UtilisateursIdentityProviderSelectionnes = new ObservableCollection<SelectedUtilisateurVM>();
        // multi: true lets several licence users be selected at once.
        _SelectionUtilisateursLicence = new SelecteurLicencesVM(_UtilisateursIdentityProvider, multi: true);
        // The three blank-field rules apply only in new-user mode; in the other modes they pass
        // whatever the form holds.
        base.Regles.Add(RegleNouvelUtilisateurNomRenseigned = new RegleStringVide(() => NouvelUtilisateurTelbeZa.Nom, () => IsAjoutNouvelUtilisateurTelbeZa, Traduction.rs_LeNomNePeutPasEtreVide));
        base.Regles.Add(RegleNouvelUtilisateurPrenomRenseigned = new RegleStringVide(() => NouvelUtilisateurTelbeZa.Prenom, () => IsAjoutNouvelUtilisateurTelbeZa, Traduction.rs_LePrenomNePeutPasEtreVide));
        base.Regles.Add(RegleNouvelUtilisateurEmailRenseigned = new RegleStringVide(() => NouvelUtilisateurTelbeZa.Email, () => IsAjoutNouvelUtilisateurTelbeZa, Traduction.rs_LEmailNePeutPasEtreVide));
        base.Regles.Add(RegleNouvelUtilisateurEmailValide = new RegleLambda(() => (!IsAjoutNouvelUtilisateurTelbeZa || string.IsNullOrWhiteSpace(NouvelUtilisateurTelbeZa.Email) || Regex.IsMatch(NouvelUtilisateurTelbeZa.Email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) ? new RetourAvecErreur() : new RetourAvecErreur("Le nouvel utilisateur TelbeZa ne dispose pas d'un e-mail valide !")));
        // Each selection rule requires at least one selected licence user, but only in its own
        // mode; both rules read the same selector.
        base.Regles.Add(RegleAnyUtilisateurDbSelected = new RegleLambda(() => (!IsAjoutUsersDb || SelectionUtilisateursLicence.Any()) ? new RetourAvecErreur() : new RetourAvecErreur("Des utilisateurs Identity Provider existants doivent être selectionnés !")));
        base.Regles.Add(RegleAnyUtilisateurAdSelected = new RegleLambda(() => (!IsAjoutUsersAd || SelectionUtilisateursLicence.Any()) ? new RetourAvecErreur() : new RetourAvecErreur("Des utilisateurs Active Directory existants doivent être selectionnés !")));
        // Unlike the other rules, this one is not conditioned on IsAjoutNouvelUtilisateurTelbeZa.
        // It applies in every mode.
        base.Regles.Add(RegleEmailNonUtiliseParAutreSansLicence = new RegleLambda(delegate
        {
            return (from o in _SourceProjetClient.PersistanceProjet.Projet.GestionUtilisateurs.Utilisateurs
                    where o.Email == NouvelUtilisateurTelbeZa.Email && !o.IsTelbeZa
                    select o).Any() ? new RetourAvecErreur("L'adresse email de l'utilisateur est déjà utilisée par un utilisateur Active Directory ou Identity Provider, il n'est pas possible de le créer !") : new RetourAvecErreur();
        }));
        // This first verification makes the rule states, and OkCommand's availability, match the
        // default new-user mode.
        RegleHelper.Verifier(base.Regles);
        SelectionUtilisateursLicence.GetSelecteur().SelectionChanged += delegate
        {
            // Only the first entry of the current selection is taken, even though the selector
            // allows several.
            UserLicenceDTO item = SelectionUtilisateursLicence.Select().FirstOrDefault();
            _UtilisateursIdentityProviderSelectionnes.Add(new SelectedUtilisateurVM(SelectionUtilisateursLicence, item));
            // The captured query is reassigned, so the Where filters chain: after logins "a" and
            // then "b" are picked, the search sees users with neither login.
            enumerable = enumerable.Where((Utilisateur o) => o.Login != item.Login);
            _RechercheUtilisateur.UtilisateursProjet = enumerable;
        };
    }
}

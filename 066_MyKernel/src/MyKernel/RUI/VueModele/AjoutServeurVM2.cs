/*
 * Drives a step-by-step wizard that reaches a remote authentication server, identifies the account
 * and the user, and then writes the chosen server settings and account details into a
 * ServeurProjet. The current step is held in Etape. EtapeSuivanteCommand and
 * EtapePrecedenteCommand branch on Etape, and each forward handler opens a fresh
 * ServiceAuthentificationClient through TenterConnexionAsync, disposes it when done and changes
 * Etape only when its calls succeed. Server, port and SSL values are shared state read by every
 * connection attempt, and two validation rules on server and port gate the forward command.
 * InnerValider and InnerVerifierAuthentification override hooks of the inherited authentication
 * base used by the final step.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Classe.IdentityProvider;
using MyKernel.BI.Service.Authentification;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using GalroVik.FW.Helper;
using MyCore.FW.Helper;
using MyIdentity.BI.DTO;
using MyException.FW.Interface;
using MyException.FW.Classe;
using MyException.FW.Helper;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Vue permettant d'ajouter un serveur
    /// </summary>
    internal sealed partial class AjoutServeurVM2 : AuthentificationProjetBaseVM, Commun.ISpinner
    {
        #region Attributs privés

        /// <summary>
        /// Account details fetched from the server by name; set by Charger,
        /// TenterConnexionMultiCompteAsync and InnerValider, and read by InnerValider to fill
        /// _serveurProjet.Compte.
        /// </summary>
        private InfoCompte _infoCompte;
        private readonly ServeurProjet _serveurProjet;
        /// <summary>
        /// Set to true when Charger finds a multi-account server and reset when the user backs out
        /// of EtapeMultiCompte; the constructor always starts it at false.
        /// </summary>
        private bool _isMultiCompte;
        private readonly bool _isConfigurationServeur;
        private EnumEtapeAjoutServeur _etape;
        private string _port;
        private string _serveur;
        private bool _isSSL;
        private bool _isChargementEnCours;
        private string _libelleChargementEnCours;
        private ICommand _changerDeCompteCommand;
        private ICommand _annulerValidatingCommand;
        private IAsyncCommand _etapeSuivanteCommand;
        private ICommand _etapePrecedenteCommand;
        /// <summary>
        /// Snapshot of the credentials taken at the end of Charger, so TenterLoginAsync can give
        /// back the encrypted password when the login was not changed in between.
        /// </summary>
        private string _dernierLogin;
        private string _dernierPasswordCrypted;

        #endregion

        #region Attributs statiques

        /// <summary>
        /// Property-name strings computed once from lambda expressions and passed to
        /// OnPropertyChanged, so the notified names stay tied to the real properties.
        /// </summary>
        public static readonly string NomProprieteTitre = ReflexionHelper<AjoutServeurVM2>.GetNomMembreAvecAjout(y => y.Titre);
        public static readonly string NomProprieteEtape = ReflexionHelper<AjoutServeurVM2>.GetNomMembreAvecAjout(y => y.Etape);
        public static readonly string NomProprieteLibelleBoutonPrecedent = ReflexionHelper<AjoutServeurVM2>.GetNomMembreAvecAjout(y => y.LibelleBoutonPrecedent);
        public static readonly string NomProprieteLibelleBoutonSuivant = ReflexionHelper<AjoutServeurVM2>.GetNomMembreAvecAjout(y => y.LibelleBoutonSuivant);
        public static readonly string NomProprietePort = ReflexionHelper<AjoutServeurVM2>.GetNomMembreAvecAjout(y => y.Port);
        public static readonly string NomProprieteServeur = ReflexionHelper<AjoutServeurVM2>.GetNomMembreAvecAjout(y => y.Serveur);
        public static readonly string NomProprieteIsSSL = ReflexionHelper<AjoutServeurVM2>.GetNomMembreAvecAjout(y => y.IsSSL);

        #endregion

        #region Constructeurs

        /// <summary>
        /// Shared constructor used by both internal constructors; the flag isConfigurationServeur
        /// decides which step is treated as the first one for the Previous button and for going
        /// back.
        /// </summary>
        private AjoutServeurVM2(ServeurProjet serveurProjet, bool isMultiCompte, bool isConfigurationServeur)
        {
            _isConfigurationServeur = isConfigurationServeur;
            if (isMultiCompte)
            {
                _port = 9089.ToString();
                _serveur = "http://localhost";
                _isSSL = false;
            }
            else
            {
                _port = serveurProjet.ConfigurationServeur.Port.ToString();
                _serveur = serveurProjet.ConfigurationServeur.Serveur;
                _isSSL = serveurProjet.ConfigurationServeur.IsSSL;
                IsResterConnected = serveurProjet.ConfigurationServeur.IsResterConnected;
                Login = serveurProjet.ConfigurationServeur.Login;
                Compte = serveurProjet.Compte.Nom;
                if (serveurProjet.ConfigurationServeur.IsResterConnected)
                {
                    PasswordCrypted = serveurProjet.ConfigurationServeur.PasswordCrypted;
                }
            }
            _serveurProjet = serveurProjet;
            // Starts false whatever isMultiCompte was passed; that argument only picks the initial
            // endpoint values above.
            _isMultiCompte = false;
            // Each rule is checked at once so IsEnErreur already matches the starting values,
            // because the can-execute of EtapeSuivanteCommand reads it before the user edits
            // anything.
            RegleServeurExiste = new RegleLambda(CheckServeurExiste, EnumRegleIcone.Warning);            RegleServeurExiste.Verifier();
            ReglePortExiste = new RegleLambda(CheckPortExiste, EnumRegleIcone.Warning);            ReglePortExiste.Verifier();
        }

        /// <summary>
        /// Configuration mode: the wizard opens on the server step and the user walks forward from
        /// there.
        /// </summary>
        internal AjoutServeurVM2(ServeurProjet serveurProjet, bool isMultiCompte) : this(serveurProjet, isMultiCompte, true)
        {
            Etape = EnumEtapeAjoutServeur.EtapeServeur;
        }

        /// <summary>
        /// Blocks until ValiderEtapeMultiCompteAsync ends; on success the wizard opens on
        /// EtapeAuthentification, otherwise Etape keeps its default value and the error has been
        /// shown in a prompt or in TexteErreur.
        /// </summary>
        internal AjoutServeurVM2(ServeurProjet serveurProjet) : this(serveurProjet, false, false)
        {
            AsyncHelper.CallAndWait(ValiderEtapeMultiCompteAsync);
        }

        #endregion

        #region Propriétés

        public bool IsConfigurationServeur => _isConfigurationServeur;

        /// <summary>
        /// Computed from the current step, so it is only refreshed because the Etape setter raises
        /// its name; any step not listed gives null.
        /// </summary>
        public string Titre =>
            Etape switch
            {
                EnumEtapeAjoutServeur.EtapeServeur => Traduction.rs_SeConnecterAServeurADistance,
                EnumEtapeAjoutServeur.EtapeLogin => Traduction.rs_ConnexionUtilisateur,
                EnumEtapeAjoutServeur.EtapeMultiCompte => Traduction.rs_SelectionCompte,
                EnumEtapeAjoutServeur.EtapeAuthentification => Traduction.rs_Connexion,
                _ => null
            };

        public EnumEtapeAjoutServeur Etape
        {
            get => _etape;
            // Every dependent label is recomputed from _etape, so the setter re-announces all of
            // them, plus the base description, on every assignment, even when the value does not
            // change.
            private set
            {
                _etape = value;
                OnPropertyChanged(NomProprieteEtape);
                OnPropertyChanged(NomProprieteTitre);
                OnPropertyChanged(NomProprieteLibelleBoutonPrecedent);
                OnPropertyChanged(NomProprieteLibelleBoutonSuivant);
                OnPropertyChanged(AuthentificationProjetBaseVM.LibelleDescriptionNbComptePropertyName);
            }
        }

        public string LibelleBoutonPrecedent
        {
            get
            {
                // In configuration mode the server step comes first, so only it offers Cancel;
                // backing out of it calls CommandAnnuler in EtapePrecedenteInnerCommand.
                if (_isConfigurationServeur)
                {
                    return _etape switch
                    {
                        EnumEtapeAjoutServeur.EtapeServeur => Traduction.rs_Annuler,
                        _ => Traduction.rs_Precedent
                    };
                }

                // Outside configuration mode the server step is not shown, so login is the
                // earliest step and offers Cancel, matching the CommandAnnuler branch of
                // EtapePrecedenteInnerCommand.
                return _etape switch
                {
                    EnumEtapeAjoutServeur.EtapeLogin => Traduction.rs_Annuler,
                    _ => Traduction.rs_Precedent
                };
            }
        }

        /// <summary>
        /// The server step labels its button as signing in and the last step as validating; every
        /// other step, including EtapeMultiCompte, shows Next.
        /// </summary>
        public string LibelleBoutonSuivant => _etape switch 
        { 
            EnumEtapeAjoutServeur.EtapeServeur => Traduction.rs_SIdentifier, 
            EnumEtapeAjoutServeur.EtapeAuthentification => Traduction.rs_Valider, 
            _ => Traduction.rs_Suivant
        };

        /// <summary>
        /// Le port de connexion
        /// </summary>
        public string Port
        {
            get { return _port; }
            set
            {
                _port = value;
                // The rule is checked again before notifying, so bindings that read the rule state
                // see the result for the new value.
                ReglePortExiste.Verifier();
                OnPropertyChanged(NomProprietePort);
            }
        }

        /// <summary>
        /// Le serveur de connexion
        /// </summary>
        public string Serveur
        {
            get => _serveur;
            set
            {
                _serveur = value;
                // Same order as Port: the rule is checked again, then the change is raised.
                RegleServeurExiste.Verifier();
                OnPropertyChanged(NomProprieteServeur);
            }
        }

        public bool IsSSL
        {
            get => _isSSL;
            set
            {
                _isSSL = value;
                OnPropertyChanged(NomProprieteIsSSL);
            }
        }

        public bool IsChargementEnCours
        {
            get => _isChargementEnCours;
            set
            {
                // Unchanged values return early to avoid redundant change notifications.
                if (value == _isChargementEnCours) return;
                _isChargementEnCours = value;
                OnPropertyChanged(nameof(IsChargementEnCours));
            }
        }

        public string LibelleChargementEnCours
        {
            get => _libelleChargementEnCours;
            set
            {
                // Unchanged values return early, as for IsChargementEnCours.
                if (value == _libelleChargementEnCours) return;
                _libelleChargementEnCours = value;
                OnPropertyChanged(nameof(LibelleChargementEnCours));
            }
        }

        /// <summary>
        /// Drops the remembered login, password and stay-connected choice and returns to the login
        /// step, so the next forward action runs TenterLoginAsync with fresh credentials.
        /// </summary>
        public ICommand ChangerDeCompteCommand => _changerDeCompteCommand ??= new DelegateCommand(() =>
        {
            IsResterConnected = false;
            PasswordCrypted = string.Empty;
            Login = string.Empty;
            Etape = EnumEtapeAjoutServeur.EtapeLogin;
        });
        /// <summary>
        /// Commande d'annulation d'authentification
        /// </summary>
        public ICommand AnnulerValidatingCommand => _annulerValidatingCommand ??= new DelegateCommand(() =>
        {
            // Only clears the error text; the step and the credentials are left as they are.
            TexteErreur = null;
        });

        public RegleBase RegleServeurExiste { get; }
        public RegleBase ReglePortExiste { get; }

        #endregion

        #region Commandes

        /// <summary>
        /// Passe à l'étape suivante
        /// </summary>
        public IAsyncCommand EtapeSuivanteCommand => _etapeSuivanteCommand ??= 
            new DelegateCommandAsync(ct => EtapeSuivanteInnerCommand(ct), () => !RegleServeurExiste.IsEnErreur && !ReglePortExiste.IsEnErreur, null, false, true);
        /// <summary>
        /// Passe à l'étape précédente
        /// </summary>
        public ICommand EtapePrecedenteCommand => _etapePrecedenteCommand ??= new DelegateCommand(() => EtapePrecedenteInnerCommand());

        #endregion

        #region Méthodes privées

        /// <summary>
        /// Maps each step to its predecessor: server cancels the wizard, login goes back to server
        /// only in configuration mode and cancels otherwise, multi-account goes back to server, and
        /// authentication goes back to login.
        /// </summary>
        private async Task EtapePrecedenteInnerCommand()
        {
            // The old error is cleared first so a message from the step being left does not stay
            // shown on the step reached.
            TexteErreur = string.Empty;
            switch (Etape)
            {
                case EnumEtapeAjoutServeur.EtapeServeur:
                    await CommandAnnuler(CancellationToken.None);
                    break;
                case EnumEtapeAjoutServeur.EtapeLogin:
                    if (_isConfigurationServeur)
                    {
                        Etape = EnumEtapeAjoutServeur.EtapeServeur;
                    }
                    else
                    {
                        await CommandAnnuler(CancellationToken.None);
                    }

                    break;

                case EnumEtapeAjoutServeur.EtapeMultiCompte:
                    // Leaving the account choice forgets that the server is multi-account; Charger
                    // sets the flag again if the server step is run once more.
                    _isMultiCompte = false;
                    Etape = EnumEtapeAjoutServeur.EtapeServeur;
                    break;

                case EnumEtapeAjoutServeur.EtapeAuthentification:
                    Etape = EnumEtapeAjoutServeur.EtapeLogin;
                    break;
            }
        }

        /// <summary>
        /// Passe à l'étape suivante
        /// </summary>
        private async Task EtapeSuivanteInnerCommand(CancellationToken ct)
        {
            TexteErreur = string.Empty;
            // Each step has its own forward handler; every one of them opens its own connection
            // rather than reusing the one from the earlier step.
            switch (Etape)
            {
                case EnumEtapeAjoutServeur.EtapeServeur:
                    await Charger(ct);
                    break;
                
                case EnumEtapeAjoutServeur.EtapeLogin:
                    await TenterLoginAsync(ct);
                    break;

                case EnumEtapeAjoutServeur.EtapeMultiCompte:
                    await TenterConnexionMultiCompteAsync(ct);
                    break;

                case EnumEtapeAjoutServeur.EtapeAuthentification:
                    // The last step opens a new client and hands it to the inherited Valider; a
                    // cancelled connection returns silently, while any other connection error is
                    // shown in a prompt.
                    var retour = await TenterConnexionAsync(ct);
                    if (retour.Resultat == EnumRetour.Erreur)
                    {
                        if (!retour.IsAnnuled)
                        {
                            Prompt.ShowRetourAvecErreurEtWarning(retour);
                        }
                        return;
                    }

                    // The client is disposed only once Valider has completed, so the base flow can
                    // use it for the whole validation.
                    using (var client = retour.Retour)
                    {
                        await Valider(client, false, false, true);
                    }
                    break;

                default:
                    // Any step value not listed above just moves on to the next enum value.
                    Etape++;
                    break;
            }
        }

        /// <summary>
        /// Server step: connects, decides between the multi-account path and the single-account
        /// path, and on the single path loads the account details before moving on to the login
        /// step.
        /// </summary>
        private async Task Charger(CancellationToken ct)
        {
            var retour = await TenterConnexionAsync(ct);
            if (retour.Resultat == EnumRetour.Erreur)
            {
                if (!retour.IsAnnuled)
                {
                    Prompt.ShowRetourAvecErreurEtWarning(retour);
                }
                return;
            }

            using (var serviceAuthentification = retour.Retour)
            {
                // A warning from Initialiser is shown in TexteErreur and the flow goes on; an
                // error stops here, disposing the client through the using block.
                var connexionInit = serviceAuthentification.Initialiser(true);
                if (connexionInit.Resultat == EnumRetour.Warning)
                {
                    TexteErreur = connexionInit.Message;
                }
                else if (connexionInit.Resultat == EnumRetour.Erreur)
                {
                    Prompt.ShowRetourAvecErreurEtWarning(connexionInit);
                    return;
                }

                var retourMultiCompte = serviceAuthentification.IsMultiCompte();
                if (!retourMultiCompte.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourMultiCompte);
                    return;
                }

                // A multi-account server moves to the account choice, and the account is resolved
                // later in TenterConnexionMultiCompteAsync.
                if (retourMultiCompte.Retour)
                {
                    _isMultiCompte = true;
                    Etape = EnumEtapeAjoutServeur.EtapeMultiCompte;
                }
                else
                {
                    var retourNomCompte = serviceAuthentification.GetNomCompte();
                    if (!retourNomCompte.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retourNomCompte);
                        return;
                    }
                    else if (retourNomCompte.Retour == null)
                    {
                        TexteErreur = String.Format(Traduction.rs_LoginIntrouvable, Login);
                        return;
                    }
                    Compte = retourNomCompte.Retour;

                    // The name just stored in Compte is used to load the full account details that
                    // InnerValider later copies into the project.
                    var objInfoCompte = serviceAuthentification.GetInfoCompteByName(Compte);
                    if (objInfoCompte.TryGetRetour(out var infoCompte))
                    {
                        _infoCompte = infoCompte;
                        Etape = EnumEtapeAjoutServeur.EtapeLogin;
                    }
                    else
                    {
                        // When the lookup fails, the error is both set in TexteErreur and shown in
                        // a prompt, and the step does not change.
                        TexteErreur = string.Format(Traduction.rs_CompteIntrouvable0, Compte);
                        Prompt.ShowRetourAvecErreur(objInfoCompte);
                    }
                }

                // This snapshot is taken after the multi-account branch and after a failed account
                // lookup too, but not when one of the earlier returns is taken.
                _dernierLogin = Login;
                _dernierPasswordCrypted = PasswordCrypted;
            }
        }

        /// <summary>
        /// Login step: connects again, loads the account details through the inherited
        /// ChargerInfoCompte, then moves on to the password step.
        /// </summary>
        private async Task TenterLoginAsync(CancellationToken ct)
        {
            var retour = await TenterConnexionAsync(ct);
            if (retour.Resultat == EnumRetour.Erreur)
            {
                if (!retour.IsAnnuled)
                {
                    Prompt.ShowRetourAvecErreurEtWarning(retour);
                }
                return;
            }

            using (var serviceAuthentification = retour.Retour)
            {
                var connexionInit = serviceAuthentification.Initialiser(true);
                if (connexionInit.Resultat == EnumRetour.Warning)
                {
                    TexteErreur = connexionInit.Message;
                }
                else if (connexionInit.Resultat == EnumRetour.Erreur)
                {
                    Prompt.ShowRetourAvecErreurEtWarning(connexionInit);
                    return;
                }

                var retourInfoCompte = ChargerInfoCompte(serviceAuthentification);
                if (!retourInfoCompte.IsOperationReussie)
                {
                    if (retour.IsAnnuled)
                    {
                        return;
                    }
                    Prompt.ShowRetourAvecErreur(retourInfoCompte);
                    return;
                }

                // The password survives only if the login still matches the snapshot from Charger:
                // a snapshot of login "a" keeps the password while Login stays "a", and clears it
                // if the user typed "b".
                PasswordCrypted = Login == _dernierLogin ? _dernierPasswordCrypted : string.Empty;
                Etape = EnumEtapeAjoutServeur.EtapeAuthentification;
            }
        }

        /// <summary>
        /// Called synchronously from the constructor with CancellationToken.None, so it cannot be
        /// cancelled; unlike TenterLoginAsync it leaves PasswordCrypted as the constructor set it.
        /// </summary>
        private async Task ValiderEtapeMultiCompteAsync()
        {
            var retour = await TenterConnexionAsync(CancellationToken.None);
            if (retour.Resultat == EnumRetour.Erreur)
            {
                if (!retour.IsAnnuled)
                {
                    Prompt.ShowRetourAvecErreurEtWarning(retour);
                }
                return;
            }

            using (var serviceAuthentification = retour.Retour)
            {
                var connexionInit = serviceAuthentification.Initialiser(true);
                if (connexionInit.Resultat == EnumRetour.Warning)
                {
                    TexteErreur = connexionInit.Message;
                }
                if (connexionInit.Resultat == EnumRetour.Erreur)
                {
                    Prompt.ShowRetourAvecErreurEtWarning(connexionInit);
                    return;
                }

                var retourInfoCompte = ChargerInfoCompte(serviceAuthentification);
                if (!retourInfoCompte.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourInfoCompte);
                    return;
                }

                Etape = EnumEtapeAjoutServeur.EtapeAuthentification;
            }
        }

        /// <summary>
        /// Runs the final validation and returns a result instead of showing prompts; a cancelled
        /// connection becomes a failed result built with its second argument set to true, and other
        /// connection errors are converted as they are.
        /// </summary>
        private async Task<RetourAvecErreur> ValiderAuthentificationAsync()
        {
            var retour = await TenterConnexionAsync(CancellationToken.None);
            if (retour.Resultat == EnumRetour.Erreur)
            {
                if (retour.IsAnnuled)
                {
                    return new RetourAvecErreur(false, true, string.Empty, null, false, null);
                }
                return retour.ToRetourAvecErreur();
            }

            using (var client = retour.Retour)
            {
                var retourValiderProjet = await Valider(client, false, false, true);
                if (retourValiderProjet.IsOperationReussie)
                {
                    return RetourAvecErreur.OperationReussie;
                }
                // When Valider reports failure, the result carries the current TexteErreur as its
                // message.
                return new RetourAvecErreur(false, TexteErreur, null, false, null);
            }
        }

        /// <summary>
        /// Hook called with a connected client: it reloads the account by Compte, then copies the
        /// connection settings and every account field into _serveurProjet; if the lookup fails
        /// nothing is written.
        /// </summary>
        protected override async Task<IRetourAvecErreur> InnerValider(ServiceAuthentificationClient serviceAuthentification)
        {
            // The blocking lookup runs on the thread pool through Task.Run, so the calling thread
            // is not held while the server answers.
            var retourInfoCompte = await Task.Run(() => serviceAuthentification.GetInfoCompteByName(Compte));
            if (!retourInfoCompte.TryGetRetour(out var infoCompte))
            {
                return retourInfoCompte.ToRetourAvecErreur();
            }

            _infoCompte = infoCompte;
            _serveurProjet.ConfigurationServeur.Login = Login;
            _serveurProjet.ConfigurationServeur.IsResterConnected = IsResterConnected;
            _serveurProjet.ConfigurationServeur.IsSSL = IsSSL;
            _serveurProjet.ConfigurationServeur.Serveur = Serveur;
            _serveurProjet.ConfigurationServeur.PasswordCrypted = PasswordCrypted;
            // An unreadable port falls back to 9089: "8443" stores 8443, while "" or "abc" stores
            // 9089.
            if (int.TryParse(Port, out var port))
            {
                _serveurProjet.ConfigurationServeur.Port = port;
            }
            else
            {
                _serveurProjet.ConfigurationServeur.Port = 9089;
            }
            // The account is copied field by field from _infoCompte, which the line above has just
            // refreshed, so the project matches what the server returned for this validation.
            _serveurProjet.Compte.Edition = _infoCompte.Edition;
            _serveurProjet.Compte.CleLicence = _infoCompte.CleLicence;
            _serveurProjet.Compte.Id = _infoCompte.Id;
            _serveurProjet.Compte.Nom = _infoCompte.Nom;
            _serveurProjet.Compte.IdentityProviderType = _infoCompte.IdentityProviderType;
            _serveurProjet.Compte.IsSynchroAuto = _infoCompte.IsSynchroAuto;
            _serveurProjet.Compte.DomaineActiveDirectory = _infoCompte.DomaineActiveDirectory;
            _serveurProjet.Compte.IdentifiantActiveDirectory = _infoCompte.IdentifiantActiveDirectory;
            _serveurProjet.Compte.MotDePasseActiveDirectory = _infoCompte.MotDePasseActiveDirectory;
            _serveurProjet.Compte.IsOnlyFirstLevelActiveDirectory = _infoCompte.IsOnlyFirstLevelActiveDirectory;
            _serveurProjet.Compte.TenantName = _infoCompte.TenantName;
            _serveurProjet.Compte.TenantId = _infoCompte.TenantId;
            _serveurProjet.Compte.ClientId = _infoCompte.ClientId;
            _serveurProjet.Compte.ClientSecret = _infoCompte.ClientSecret;
            _serveurProjet.Compte.DomainName = _infoCompte.DomainName;
            _serveurProjet.Compte.LoginPolicy = _infoCompte.LoginPolicy;
            _serveurProjet.Compte.RopcPolicy = _infoCompte.RopcPolicy;

            return RetourAvecErreur.OperationReussie;
        }

        protected override async Task<RetourAvecErreurEtWarning> InnerVerifierAuthentification(ServiceAuthentificationClient serviceAuthentification, RetourAuthentificationClient retour)
        {
            // Lists the projects visible to the client with a filter on the current Login, run on
            // the thread pool, and wraps the result as a result with warnings.
            var task = Task.Run(async () => await serviceAuthentification.GetListeProjetAsync(a => a.Login == Login));
            var obj = new RetourAvecErreurEtWarning(await task);
            return obj;
        }

        /// <summary>
        /// Multi-account step: connects, resolves the chosen Compte on the server and moves to the
        /// login step; exceptions from these calls are caught here, logged and shown with the
        /// server name.
        /// </summary>
        private async Task TenterConnexionMultiCompteAsync(CancellationToken ct)
        {
            try
            {
                var retour = await TenterConnexionAsync(ct);
                if (retour.Resultat == EnumRetour.Erreur)
                {
                    // Unlike the other handlers, this one does not check IsAnnuled, so a cancelled
                    // connection also shows the error prompt.
                    Prompt.ShowRetourAvecErreurEtWarning(retour);
                    return;
                }

                using (var serviceAuthentification = retour.Retour)
                {
                    var connexionInit = serviceAuthentification.Initialiser(true);
                    if (connexionInit.Resultat == EnumRetour.Warning)
                    {
                        TexteErreur = connexionInit.Message;
                    }
                    if (connexionInit.Resultat == EnumRetour.Erreur)
                    {
                        Prompt.ShowRetourAvecErreurEtWarning(connexionInit);
                        return;
                    }

                    // If the account is not found, only TexteErreur is set and the user stays on
                    // the account choice.
                    if (serviceAuthentification.GetInfoCompteByName(Compte).TryGetRetour(out var infoCompte))
                    {
                        _infoCompte = infoCompte;
                        Etape = EnumEtapeAjoutServeur.EtapeLogin;
                    }
                    else
                    {
                        TexteErreur = string.Format(Traduction.rs_CompteIntrouvable0, Compte);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged first, then shown with a message naming the server that
                // could not be reached.
                Journal.EcrireException(ex);
                Prompt.ShowException(ex, false, string.Format(Traduction.rs_ConnexionServeurImpossible, Serveur));
            }
        }

        /// <summary>
        /// Opens and checks a client for the current server, port and SSL values with the spinner
        /// shown; it returns an error result (marked IsAnnuled on cancellation) or a result holding
        /// a connected client that the caller must dispose.
        /// </summary>
        private async Task<RetourAvecErreurEtWarning<ServiceAuthentificationClient>> TenterConnexionAsync(CancellationToken ct)
        {
            // The parse result is ignored: a port that cannot be parsed becomes 0 (for example ""
            // gives 0), unlike InnerValider, which falls back to 9089.
            int.TryParse(_port, out var port);
            var resultat = await SpinnerHelper.WaitAvecChargementAsync<(RetourAvecErreurEtWarning, ServiceAuthentificationClient)>(
                this,
                () =>
                {
                    // The delegate reads _serveur and _isSSL when it runs, so the values used are
                    // the ones current at that moment.
                    var serviceAuthentification = new ServiceAuthentificationClient(_serveur, port, _isSSL);
                    serviceAuthentification.Initialiser();
                    var valide = serviceAuthentification.VerifierInitialisation();
                    // Cancellation is checked only after the blocking setup and check have
                    // returned, and it gives back a result marked as cancelled with no client.
                    if (ct.IsCancellationRequested)
                    {
                        return (new RetourAvecErreurEtWarning(EnumRetour.Erreur) { IsAnnuled = true }, null);
                    }
                    if (valide.Resultat == EnumRetour.Erreur)
                    {
                        return (new RetourAvecErreurEtWarning(EnumRetour.Erreur) { Message = valide.Message }, null);
                    }

                    return (valide, serviceAuthentification);
                },
                500,
                null, 
                ct);

            // Checked again after the wait, so a cancellation that happens after the delegate has
            // finished still gives a cancelled result.
            if (ct.IsCancellationRequested)
            {
                return new RetourAvecErreurEtWarning<ServiceAuthentificationClient>(new RetourAvecErreurEtWarning(EnumRetour.Erreur, true, null, null));
            }

            if (resultat.Item1.Resultat == EnumRetour.Erreur)
            {
                return new RetourAvecErreurEtWarning<ServiceAuthentificationClient>(resultat.Item1);
            }

            // On success the client is returned through a conversion to the generic result type;
            // ownership passes to the caller, which disposes it with using.
            return resultat.Item2;
        }
        #endregion
        #region Checks

        /// <summary>
        /// Vérifie que le serveur est renseigné
        /// </summary>
        /// <returns></returns>
        private IRetourAvecErreur CheckServeurExiste()
        {
            // Passes the work to the shared check inherited from the base view model;
            // RegleServeurExiste calls this check when Serveur changes.
            return CheckServeurExisteCommun();
        }

        /// <summary>
        /// Vérifie que le port est renseigné
        /// </summary>
        /// <returns></returns>
        private IRetourAvecErreur CheckPortExiste()
        {
            // Passes the work to the shared inherited check; ReglePortExiste calls this check on
            // every Port change, and its result gates the forward command.
            return CheckPortExisteCommun();
        }
        #endregion //Checks
    }
}

/*
 * Base view model for a sign-in screen. It holds the account, login and encrypted password, and
 * checks through a rule that the login is not empty. Valider runs the whole sign-in:
 * InnerAuthentifier calls the service's Authentifier and then the subclass's
 * InnerVerifierAuthentification, and after that the subclass's InnerValider runs. On failure the
 * message goes into TexteErreur; on success the server configuration is updated and the window
 * closes. GetServiceAuthentification builds and initialises a client that can be passed to
 * Valider. IsValidating is true while Valider runs, and TexteErreur drives both IsErreurVisible
 * and the ErreurChanged event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.RUI;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Service.Interface;
using MyKernel.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using System.Threading;

namespace MyKernel.RUI.VueModele
{
    public abstract class AuthentificationProjetBaseVM : VueModeleBaseDC
    {
        #region Proriétés
        /// <summary>
        /// Passed to Authentifier on every sign-in. The constructor sets it to false, so a subclass
        /// has to set it before Valider if it wants true.
        /// </summary>
        protected bool _IsDroitProduitCreation;
        /// <summary>
        /// Project name put into the Jeton built by InnerAuthentifier. It starts as an empty
        /// string.
        /// </summary>
        protected string _NomProjet;

        private readonly RegleBase _RegleLoginExiste;
        public RegleBase RegleLoginExiste
        {
            get { return this._RegleLoginExiste; }
        }
        /// <summary>
        /// Returns the same list instance held in _ListeProjet, so a caller that changes the list
        /// changes the stored list.
        /// </summary>
        internal List<ProjetDTO> GetProjets()
        {
            return this._ListeProjet;
        }
        private readonly List<ProjetDTO> _ListeProjet;

        private string _Login;
        private static readonly string LoginPropertyName = ReflexionHelper<AuthentificationProjetBaseVM>.GetNomMembreAvecAjout(x => x.Login);
        public string Login
        {
            get { return this._Login; }
            // Each edit re-runs the rule so its state follows the current login. It also clears
            // TexteErreur, so the message from an earlier failed attempt disappears as soon as the
            // user types.
            set
            {
                this._Login = value;
                OnPropertyChanged(LoginPropertyName);
                RegleLoginExiste.Verifier();
                this.TexteErreur = String.Empty;
            }
        }

        private string _LibelleDescriptionNbCompte;
        internal static readonly string LibelleDescriptionNbComptePropertyName = ReflexionHelper<AuthentificationProjetBaseVM>.GetNomMembreAvecAjout(x => x.LibelleDescriptionNbCompte);
        public string LibelleDescriptionNbCompte
        {
            get { return this._LibelleDescriptionNbCompte; }
            set { this._LibelleDescriptionNbCompte = value; OnPropertyChanged(LibelleDescriptionNbComptePropertyName); }
        }

        private string _Compte;
        private static readonly string ComptePropertyName = ReflexionHelper<AuthentificationProjetBaseVM>.GetNomMembreAvecAjout(x => x.Compte);
        public string Compte
        {
            get { return this._Compte; }
            set { this._Compte = value; OnPropertyChanged(ComptePropertyName); }
        }

        private string _Nom;
        private static readonly string NomPropertyName = ReflexionHelper<AuthentificationProjetBaseVM>.GetNomMembreAvecAjout(x => x.Nom);
        public string Nom
        {
            get { return this._Nom; }
            set { this._Nom = value; OnPropertyChanged(NomPropertyName); }
        }

        private string _Prenom;
        private static readonly string PrenomPropertyName = ReflexionHelper<AuthentificationProjetBaseVM>.GetNomMembreAvecAjout(x => x.Prenom);
        public string Prenom
        {
            get { return this._Prenom; }
            set { this._Prenom = value; OnPropertyChanged(PrenomPropertyName); }
        }

        /// <summary>
        /// Holds text that is already encrypted. It is passed unchanged both to Authentifier and to
        /// MettreAJourConfigurationServeurApresConnected.
        /// </summary>
        private string _PasswordCrypted;
        private static readonly string PasswordCryptedPropertyName = ReflexionHelper<AuthentificationProjetBaseVM>.GetNomMembreAvecAjout(x => x.PasswordCrypted);
        public string PasswordCrypted
        {
            get { return this._PasswordCrypted; }
            set { this._PasswordCrypted = value; OnPropertyChanged(PasswordCryptedPropertyName); }
        }

        private bool _IsResterConnected;
        private static readonly string IsResterConnectedPropertyName = ReflexionHelper<AuthentificationProjetBaseVM>.GetNomMembreAvecAjout(x => x.IsResterConnected);
        public bool IsResterConnected
        {
            get { return this._IsResterConnected; }
            set { this._IsResterConnected = value; OnPropertyChanged(IsResterConnectedPropertyName); }
        }

        private string _TexteErreur = string.Empty;
        private static readonly string TexteErreurPropertyName = ReflexionHelper<AuthentificationProjetBaseVM>.GetNomMembreAvecAjout(x => x.TexteErreur);
        public string TexteErreur
        {
            get { return this._TexteErreur; }
            // IsErreurVisible has no field of its own, so both names are notified here.
            // ErreurChanged fires only for non-empty text: setting "x" raises it, setting
            // string.Empty does not.
            protected set
            {
                this._TexteErreur = value;
                OnPropertyChanged(TexteErreurPropertyName);
                OnPropertyChanged(IsErreurVisiblePropertyName);
                if (this.IsErreurVisible)
                    OnErreurChanged();
            }
        }
        public event EventHandler? ErreurChanged;
        private void OnErreurChanged()
        {
            ErreurChanged?.Invoke(this, EventArgs.Empty);
        }

        private static readonly string IsErreurVisiblePropertyName = ReflexionHelper<AuthentificationProjetBaseVM>.GetNomMembreAvecAjout(x => x.IsErreurVisible);
        public bool IsErreurVisible
        {
            get { return !string.IsNullOrEmpty(this._TexteErreur); }
        }

        private bool _IsValidating;
        private static readonly string IsValidatingPropertyName = ReflexionHelper<AuthentificationProjetBaseVM>.GetNomMembreAvecAjout(x => x.IsValidating);
        public bool IsValidating
        {
            get { return this._IsValidating; }
            protected set
            {
                this._IsValidating = value;
                OnPropertyChanged(IsValidatingPropertyName);
            }
        }

        #endregion

        #region constructeur
        protected AuthentificationProjetBaseVM()
        {
            _ListeProjet = new List<ProjetDTO>();
            _PasswordCrypted = MyDES.Crypter(string.Empty, string.Empty);

            // The rule wraps RegleLoginExisteVerifier. It is checked once here, while Login is
            // still null, so the rule starts in its failed state with the empty-login message.
            this._RegleLoginExiste = new RegleLambda(RegleLoginExisteVerifier, EnumRegleIcone.Warning);
            RegleLoginExiste.Verifier();

            _IsDroitProduitCreation = false;

            this._NomProjet = string.Empty;
        }

        /// <summary>
        /// Fails with the translated message when Login is null or empty. Any other value,
        /// including whitespace, passes.
        /// </summary>
        private RetourAvecErreur RegleLoginExisteVerifier()
        {
            if (String.IsNullOrEmpty(this.Login))
            {
                return new RetourAvecErreur(false, Traduction.rs_NoEmptyLogin);
            }

            return RetourAvecErreur.OperationReussie;
        }

        #endregion

        /// <summary>
        /// The service call runs on the thread pool. A failed Authentifier result is wrapped and
        /// returned at once. Only a successful result reaches the subclass's
        /// InnerVerifierAuthentification, whose answer becomes the result of this method.
        /// </summary>
        private async Task<RetourAvecErreurEtWarning> InnerAuthentifier(ServiceAuthentificationClient serviceAuth, bool isVerifierDroitProjet, bool isVerifierSession, bool isAuthorizedInViewer)
        {
            return await Task.Run(async () =>
            {
                RetourAuthentificationClient resultat = serviceAuth.Authentifier(Compte, this.Login, this.PasswordCrypted, _IsDroitProduitCreation, new MyKernel.BI.Classe.Jeton(_NomProjet, this.Login, EditeurRUI.Produit), true, false, isVerifierDroitProjet, isVerifierSession, isAuthorizedInViewer);

                if (resultat.IsOperationReussie == false)
                    return new RetourAvecErreurEtWarning(resultat);

                return await this.InnerVerifierAuthentification(serviceAuth, resultat);
            });
        }

        /// <summary>
        /// Called by Valider only after authentication did not end in OperationKo. A failed
        /// result's MessageErreur becomes TexteErreur and stops the sign-in.
        /// </summary>
        protected abstract Task<IRetourAvecErreur> InnerValider(ServiceAuthentificationClient serviceAuthentification);

        /// <summary>
        /// Receives only a successful Authentifier result. Valider reads the Resultat of its answer
        /// to choose between failure, a shown warning and continuing.
        /// </summary>
        protected abstract Task<RetourAvecErreurEtWarning> InnerVerifierAuthentification(ServiceAuthentificationClient serviceAuthentification, RetourAuthentificationClient resultat);

        protected virtual (RetourAvecErreurEtWarning retour, ServiceAuthentificationClient? serviceAuth) GetServiceAuthentification(ConfigurationServeur configuration, CancellationToken? cancelToken = null)
        {
            // A null token becomes CancellationToken.None, so the casts below never see null.
            cancelToken ??= CancellationToken.None;
            ServiceAuthentificationClient serviceAuth = new(configuration, new ServiceAuthentificationCallBackBouchon(), EditeurRUI.Produit);

            var retour = serviceAuth.Initialiser((CancellationToken)cancelToken, true);

            // If cancellation was requested, success is reported whatever Initialiser returned. A
            // caller must therefore check the token itself to tell a cancelled setup from a
            // finished one. The client is returned in every case.
            if (((CancellationToken)cancelToken).IsCancellationRequested)
                return (RetourAvecErreurEtWarning.OperationReussie, serviceAuth);

            return (retour, serviceAuth);
        }

        protected async Task<RetourAvecErreur> Valider(ServiceAuthentificationClient serviceAuth, bool isVerifierDroitProjet, bool isVerifierSession, bool isAuthorizedInViewer)
        {
            // Stays true for the whole run. Each of the three return paths sets it back to false
            // before returning.
            this.IsValidating = true;

            var retourAuthentification = await Task.Run(async () => await InnerAuthentifier(serviceAuth, isVerifierDroitProjet, isVerifierSession, isAuthorizedInViewer));

            // An OperationKo result shows its message and stops here, so InnerValider is never
            // called.
            if (retourAuthentification.Resultat == EnumRetour.OperationKo)
            {
                this.TexteErreur = retourAuthentification.Message;
                this.IsValidating = false;

                return retourAuthentification.ToRetourAvecErreur();
            }

            // A warning does not stop sign-in. It is shown through Prompt, and execution then
            // continues to InnerValider.
            if (retourAuthentification.Resultat == EnumRetour.OperationOkAvecWarning)
                Prompt.ShowRetourAvecErreurEtWarning(retourAuthentification);

            var retour = await InnerValider(serviceAuth);

            if (retour.IsOperationReussie == false)
            {
                this.TexteErreur = retour.MessageErreur;
                this.IsValidating = false;

                return new RetourAvecErreur(false, this.TexteErreur);
            }

            // Runs only after both authentication and InnerValider have succeeded, so the
            // configuration is updated only with a login and password that passed both steps.
            serviceAuth.MettreAJourConfigurationServeurApresConnected(this.Login, this.PasswordCrypted);

            // Clears any earlier message before the window closes.
            this.TexteErreur = string.Empty;
            this.IsValidating = false;

            WindowManager.CloseWindow(this, true, true);

            return RetourAvecErreur.OperationReussie;
        }

    }
}

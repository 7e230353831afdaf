/*
 * Backs the edit dialog for a web-service connection. The constructor copies the bound
 * ConnexionWebService into observable fields and wrapper lists, and validation rules re-run from
 * property setters to gate the OK and test commands. The three selection properties
 * (authentication type, OAuth method, HTTP method) write straight into the bound connection.
 * Names, URLs, credentials and timing stay in this view model, which is handed to the undo/redo
 * actions built by CreerUndoRedoPourCreation or CreerUndoRedoPourModification. A connection test
 * builds a separate ConnexionWebService from the current edits and runs it through a
 * RequeteurClientWebService asynchronously under a wait cursor; for OAuth 2.0 it may persist a
 * renewed refresh token into the project. CurrentMode switches the dialog between this property
 * view and the sharing view held in PartageItemDC.
 */
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Authentification;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Service.Requeteur;
using MyKernel.RUI.Commun.Helper;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MyTranslation.FW;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyCore.FW.Helper;
using MyKernel.BI.Persistance.Classe;
using GalroVik.RUI.Helper;

namespace App.Views
{
    /// <summary>
    /// Regles, _IsModeCreation, _UndoRedoManager and the OK, cancel and undo-factory hooks
    /// overridden below come from the ProprieteVueModeleDCBase chain.
    /// </summary>
    internal sealed class ConnexionWebServiceEditionVM : ProprieteVueModeleDCBase
    {
        #region Champs

        /// <summary>
        /// Item view model being edited. Its Nom is compared with the edited Nom to decide on a
        /// rename undo, and its rights and lock state decide IsDroitEcriture.
        /// </summary>
        private readonly ConnexionItemVM ConnexionVM;

        /// <summary>
        /// Folder that receives the new item in creation mode; it is passed to
        /// AddItemProjetUndoRedo.
        /// </summary>
        private readonly IDossierVM<Dossier> itsDossierParentVM;

        /// <summary>
        /// Rejects names already used by sibling items; it re-runs on every Nom change.
        /// </summary>
        private readonly NomInterdit RegleNomInterdit;

        private readonly NomFichierValide RegleNomFichierValide;

        /// <summary>
        /// Starts as the model passed in. In creation mode it is replaced by the item
        /// AddItemProjetUndoRedo actually adds, so the undo groups built afterwards mark that item
        /// as modified.
        /// </summary>
        private ConnexionItemVM itsModele;

        /// <summary>
        /// The bound object of ConnexionVM cast to ConnexionWebService; the cast throws if the item
        /// holds another kind of connection. The selection setters and the OAuth URL rules read and
        /// write it directly rather than going through the edit buffer.
        /// </summary>
        internal readonly ConnexionWebService Connexion;

        private readonly ConfigurationServeur itsConfigurationServeur;

        /// <summary>
        /// Created for each test run and kept after TesterConnexionFonctionNonAWaiter returns, so
        /// the caller can read the response with GetTexteRetour. The next test disposes it before
        /// creating a new one.
        /// </summary>
        private RequeteurClientWebService itsRequeteurClientWebService;

        private readonly ProjetDataDC ItsProjetDataDC;

        /// <summary>
        /// URL suffix entered at the last test. It is offered as the prompt's default and written
        /// into the test model's SuffixeURLDonnees. It stays null until a prompt is confirmed.
        /// </summary>
        private String itsComplementURLLienATester;

        #endregion

        #region Constructeur

        internal ConnexionWebServiceEditionVM(Boolean pIsModeCreation, ConnexionItemVM pConnexionVM, IDossierVM<Dossier> pDossierParentVM, ConnexionItemVM pModele, UndoRedoManager pUndoRedoManager, ProjetDataDC pProjetDC, ConfigurationServeur pConfigurationServeur)
            : base(pIsModeCreation, pUndoRedoManager, true)
        {
            // Assigned to the field, not the property, so no change notification fires and no user
            // management loads while the object is still being built. The dialog therefore starts
            // in the property view.
            mCurrentMode = this;

            ConnexionVM = pConnexionVM;

            // The item is cast through VueModeleBase<ConnexionBase> to reach ObjetBinded;
            // Description and TimeOut below are read through the same path.
            Connexion = (ConnexionWebService)((VueModeleBase<ConnexionBase>)pConnexionVM).ObjetBinded;
            itsDossierParentVM = pDossierParentVM;
            itsModele = pModele;

            ItsProjetDataDC = pProjetDC;
            itsConfigurationServeur = pConfigurationServeur;

            // Needs ConnexionVM, which is set above. It also refreshes CanExecute of the commands
            // so that OK reflects the computed right.
            SetIsDroitEcriture();

            // Must exist before HasAccesPartage is computed and before any modification undo is
            // built, because CreerUndoRedoPourModification always adds the sharing undo taken from
            // this object.
            PartageItemDC = new PartageItemDC((Projet)pProjetDC.ObjetBinded, pConnexionVM, pProjetDC.GetUtilisateurs(), _UndoRedoManager, true);
            HasAccesPartage = GetHasAccesPartage();

            // Start of the edit buffer: the scalar values below are copied from the connection,
            // and their setters only change these copies.
            mNom = pConnexionVM.Nom;
            mDescription = ((VueModeleBase<ConnexionBase>)pConnexionVM).ObjetBinded.Description; 
            mTimeOut = ((VueModeleBase<ConnexionBase>)pConnexionVM).ObjetBinded.TimeOut;

            mBaseUrlDonnees = Connexion.BaseURLDonnees.URL;
            mURLAuthentification = Connexion.URLAuthentification.URL;
            mURLToken = Connexion.URLToken.URL;

            IdTokenOAuth = Connexion.IdTokenOAuth;

            mURLRetour = Connexion.URLRetour;
            mRecurrence = Connexion.Recurrence;
            mLogin = Connexion.Login;
            mPasswordCrypted = Connexion.PasswordCrypted;
            mIsOAuth2AuthNavDefaut = Connexion.IsOAuth2AuthNavDefaut;
            
            // Each list wraps every enum value with a label evaluated on demand. The Selected*
            // getters pick the entry that matches the connection's current value from these lists.
            mTypeAuthentifications = new ObservableCollection<ItemListeVM<EnumTypeAuthentification>>(ConnexionWebService.GetTypeAuthentifications().Select(e => new ItemListeVM<EnumTypeAuthentification>(e, () => e.GetLibelle())));
            mMethodeWebServices = new ObservableCollection<ItemListeVM<EnumMethodeWebService>>(EnumMethodeWebServiceHelper.GetMethodes().Select(e => new ItemListeVM<EnumMethodeWebService>(e, () => e.GetLibelle())));
            mMethodeHttpUrlDonnee = new ObservableCollection<ItemListeVM<EnumMethodeHttp>>(EnumMethodeHttpHelper.GetMethodes().Select(e => new ItemListeVM<EnumMethodeHttp>(e, () => e.GetLibelle())));

            // Data parameters are built from clones and receive the AChangeMethodeEntrant
            // callback. Authentication and token parameters wrap the connection's own parameter
            // objects.
            mParametres = new ObservableCollection<ParametreWebServiceEditionVM>(Connexion.BaseURLDonnees.Parametres.Select(ChargerWebServiceParametre));
            mParametresAuthentification = new ObservableCollection<ParametreWebServiceEditionVM>(Connexion.URLAuthentification.Parametres.Select(e => new ParametreWebServiceEditionVM(e)));
            mParametresToken = new ObservableCollection<ParametreWebServiceEditionVM>(Connexion.URLToken.Parametres.Select(e => new ParametreWebServiceEditionVM(e)));

            // Multi-select list of weekdays with upper-case labels, built from
            // JourSemaineHelper.GetJours.
            MyObservableNommableValeurCollection<DayOfWeek> vListJourSemaine = new MyObservableNommableValeurCollection<DayOfWeek>(JourSemaineHelper.GetJours().ToList(), JourSemaineHelper.GetLibelleMaj, new SelecteurMultiple<NommableValeurVM<DayOfWeek>>(String.Empty));

            mListJourSemaine = vListJourSemaine;

            // Preselects the stored weekly days. First throws if a stored day is absent from
            // JourSemaineHelper.GetJours; a repeated day simply selects the same entry again.
            foreach (DayOfWeek vJourSemaine in Connexion.RecurrenceHebdomadaire)
            {
                vListJourSemaine.First(x => x.Valeur == vJourSemaine).IsSelected = true;
            }

            // Each rule wraps a Verifier* method that reads the current property values, so a rule
            // has to be re-verified whenever a value it depends on changes.
            RegleURLDonnees = new RegleLambda(VerifierURLDonnees);
            RegleLogin = new RegleLambda(VerifierLogin);
            ReglePasswordCrypted = new RegleLambda(VerifierPasswordCrypted);
            RegleOAuthURLAuthentification = new RegleLambda(VerifierOAuthURLAuthentification);
            RegleOAuthURLRetour = new RegleLambda(VerifierOAuthURLRetour);
            RegleOAuthURLToken = new RegleLambda(VerifierOAuthURLToken);

            // Each rule is verified once before registration so that Regles starts with a current
            // IsRespected state, which CanTesterConnexion and the test routine check.
            RegleURLDonnees.Verifier();
            Regles.Add(RegleURLDonnees);
            RegleLogin.Verifier();
            Regles.Add(RegleLogin);
            ReglePasswordCrypted.Verifier();
            Regles.Add(ReglePasswordCrypted);
            RegleOAuthURLAuthentification.Verifier();
            Regles.Add(RegleOAuthURLAuthentification);
            RegleOAuthURLRetour.Verifier();
            Regles.Add(RegleOAuthURLRetour);
            RegleOAuthURLToken.Verifier();
            Regles.Add(RegleOAuthURLToken);

            // Picks the sibling list. It uses the parent folder's Liste when the item has a parent
            // that is not the project DC (a reference comparison through Object), and the project
            // root's Liste otherwise. The query passes the list through Sauf with this connection
            // and keeps the names; it is handed to NomInterdit as built here.
            IEnumerable<String> vNomsInterdits = (ConnexionVM.Parent != null && (Object)ConnexionVM.Parent != pProjetDC ? ((IVueModeleBase<Dossier>)ConnexionVM.Parent).ObjetBinded.Liste : ((Dossier)pProjetDC.ObjetBinded).Liste).Sauf(Connexion).Select(e => e.Nom);

            // GetOldName returns the current Nom, so the rule checks the name being typed.
            RegleNomInterdit = new NomInterdit(GetOldName, vNomsInterdits, true);

            Regles.Add(RegleNomInterdit);

            //initialiser regle
            RegleNomFichierValide = new NomFichierValide(GetNomCourant, false);
            // Unlike the rules above, this one is registered before its first verification.
            Regles.Add(RegleNomFichierValide);
            RegleNomFichierValide.Verifier();
        }

        #endregion

        #region Règles

        public RegleBase RegleURLDonnees { get; }

        public RegleBase RegleLogin { get; }

        public RegleBase ReglePasswordCrypted { get; }

        public RegleBase RegleOAuthURLAuthentification { get; }

        public RegleBase RegleOAuthURLRetour { get; }

        public RegleBase RegleOAuthURLToken { get; }

        #endregion

        #region Properties de vue

        private Boolean mIsDroitEcriture;

        /// <summary>
        /// Property name key computed once per type and passed to OnPropertyChanged. The same
        /// pattern serves every notifying property below.
        /// </summary>
        private static readonly String mIsDroitEcriturePropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.IsDroitEcriture);
        /// <summary>
        /// Set only by SetIsDroitEcriture; OkCanExecute combines it with the base check.
        /// </summary>
        public Boolean IsDroitEcriture
        {
            get => mIsDroitEcriture;
            set
            {
                mIsDroitEcriture = value;
                OnPropertyChanged(mIsDroitEcriturePropertyName);
            }
        }

        private String mNom;

        private static readonly String mNomPropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.Nom);
        public String Nom
        {
            get => mNom;
            // Both name rules re-run on every change, before the notification is raised.
            set
            {
                mNom = value;

                RegleNomInterdit.Verifier();
                RegleNomFichierValide.Verifier();

                OnPropertyChanged(mNomPropertyName);
            }
        }

        private String mDescription;

        private static readonly String mDescriptionPropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.Description);

        public String Description
        {
            get => mDescription;
            set
            {
                mDescription = value;
                OnPropertyChanged(mDescriptionPropertyName);
            }
        }

        private TimeSpan mTimeOut;

        private static readonly String mTimeOutPropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.TimeOut);

        public TimeSpan TimeOut
        {
            get => mTimeOut;
            // The edited timeout goes into the test connection. The requeteur itself is created
            // with Connexion.GetTimeOut(), the bound connection's value.
            set
            {
                mTimeOut = value;
                OnPropertyChanged(mTimeOutPropertyName);
            }
        }

        private String mBaseUrlDonnees;

        private static readonly String mBaseUrlDonneesPropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.BaseUrlDonnees);

        public String BaseUrlDonnees
        {
            get => mBaseUrlDonnees;
            // A null or empty URL makes RegleURLDonnees fail, which disables the test command
            // through CanTesterConnexion.
            set
            {
                mBaseUrlDonnees = value;
                RegleURLDonnees.Verifier();
                OnPropertyChanged(mBaseUrlDonneesPropertyName);
            }
        }

        private String mLogin;

        private static readonly String mLoginPropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.Login);

        public String Login
        {
            get => mLogin;
            // Only RegleLogin re-runs here. ReglePasswordCrypted, which also reads Login as its
            // decryption key, re-runs on PasswordCrypted or authentication-type changes.
            set
            {
                mLogin = value;
                RegleLogin.Verifier();
                OnPropertyChanged(mLoginPropertyName);
            }
        }

        /// <summary>
        /// Holds the password in the encrypted form stored on the connection.
        /// VerifierPasswordCrypted decrypts it with Login to test whether it is empty.
        /// </summary>
        private String mPasswordCrypted;

        private static readonly String mPasswordCryptedPropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.PasswordCrypted);

        public String PasswordCrypted
        {
            get => mPasswordCrypted;
            set
            {
                mPasswordCrypted = value;
                ReglePasswordCrypted.Verifier();
                OnPropertyChanged(mPasswordCryptedPropertyName);
            }
        }

        private String mURLAuthentification;

        private static readonly String mURLAuthentificationPropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.URLAuthentification);

        public String URLAuthentification
        {
            get => mURLAuthentification;
            // Required only when the bound connection's type is OAuth20.
            set
            {
                mURLAuthentification = value;
                RegleOAuthURLAuthentification.Verifier();
                OnPropertyChanged(mURLAuthentificationPropertyName);
            }
        }
        private String mURLRetour;

        private static readonly String mURLRetourPropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.URLRetour);

        public String URLRetour
        {
            get => mURLRetour;
            // Required only for OAuth20, like the authentication URL.
            set
            {
                mURLRetour = value;
                RegleOAuthURLRetour.Verifier();
                OnPropertyChanged(mURLRetourPropertyName);
            }
        }

        private String mURLToken;

        private static readonly String mURLTokenPropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.URLToken);

        public String URLToken
        {
            get => mURLToken;
            // Required for both OAuth20 and ClientCredentials.
            set
            {
                mURLToken = value;
                RegleOAuthURLToken.Verifier();
                OnPropertyChanged(mURLTokenPropertyName);
            }
        }

        private Int32 mRecurrence;

        private static readonly String mRecurrencePropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.Recurrence);

        /// <summary>
        /// Copied into the test connection; no rule checks it.
        /// </summary>
        public Int32 Recurrence
        {
            get => mRecurrence;
            set
            {
                mRecurrence = value;
                OnPropertyChanged(mRecurrencePropertyName);
            }
        }

        private String mIdTokenOAuth;

        /// <summary>
        /// Private setter without change notification. Besides the constructor, it is updated only
        /// when a test obtains OAuth2 tokens.
        /// </summary>
        public String IdTokenOAuth
        {
            get => mIdTokenOAuth;
            private set => mIdTokenOAuth = value;
        }

        private VueModeleBase mCurrentMode;
        private static readonly String mCurrentModePropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.CurrentMode);
        /// <summary>
        /// Either this view model or PartageItemDC. IsModePartage is derived from it, so both
        /// properties are notified.
        /// </summary>
        public VueModeleBase CurrentMode
        {
            get => mCurrentMode;
            private set
            {
                mCurrentMode = value;
                
                OnPropertyChanged(mCurrentModePropertyName);
                OnPropertyChanged(mIsModePartagePropertyName);

                // Reference comparison. User management is loaded on every entry into sharing
                // mode, not just the first.
                if (mCurrentMode == PartageItemDC)
                {
                    PartageItemDC.ChargerGestionUtilisateurs();
                }
            }
        }

        private Boolean mIsOAuth2AuthNavDefaut;

        private static readonly String mIsOAuth2AuthNavDefautPropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.IsOAuth2AuthNavDefaut);

        public Boolean IsOAuth2AuthNavDefaut
        {
            get => mIsOAuth2AuthNavDefaut;
            set
            {
                mIsOAuth2AuthNavDefaut = value;
                OnPropertyChanged(mIsOAuth2AuthNavDefautPropertyName);
            }
        }

        public PartageItemDC PartageItemDC { get; }

        private static readonly String mIsModePartagePropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.IsModePartage);
        /// <summary>
        /// Recomputed on each read and notified by the CurrentMode setter.
        /// </summary>
        public Boolean IsModePartage => this.CurrentMode == PartageItemDC;

        /// <summary>
        /// Computed once in the constructor and never recomputed. Both mode commands use it as
        /// their CanExecute.
        /// </summary>
        public Boolean HasAccesPartage { get; }

        #endregion

        #region AccesWebServiceModele

        /// <summary>
        /// Data-URL parameters. Their required flags decide IsMethodeHttpUrlDonneeModifiable and
        /// whether removal is allowed.
        /// </summary>
        public ObservableCollection<ParametreWebServiceEditionVM> Parametres => this.mParametres;

        private readonly ObservableCollection<ParametreWebServiceEditionVM> mParametres;

        public ObservableCollection<ParametreWebServiceEditionVM> ParametresAuthentification => mParametresAuthentification;

        private readonly ObservableCollection<ParametreWebServiceEditionVM> mParametresAuthentification;

        public ObservableCollection<ParametreWebServiceEditionVM> ParametresToken => mParametresToken;

        private readonly ObservableCollection<ParametreWebServiceEditionVM> mParametresToken;

        #endregion

        #region Liste des jours de la semaine pour la récurrence

        public MyObservableNommableValeurCollection<DayOfWeek> ListJourSemaine => mListJourSemaine;

        private readonly MyObservableNommableValeurCollection<DayOfWeek> mListJourSemaine;

        #endregion

        private Boolean GetHasAccesPartage()
        {
            // Returns false without an item; otherwise it returns whether the current user can
            // edit it.
            if (ConnexionVM == null)
            {
                return false;
            }

            return ConnexionVM.CanCurrentUserEdit();
        }

        #region Type d'authentification des Webservices

        #region Get/Set

        public ObservableCollection<ItemListeVM<EnumTypeAuthentification>> TypeAuthentifications => this.mTypeAuthentifications;

        private readonly ObservableCollection<ItemListeVM<EnumTypeAuthentification>> mTypeAuthentifications;

        private static readonly String mSelectedTypeAuthentificationPropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.SelectedTypeAuthentification);

        public ItemListeVM<EnumTypeAuthentification> SelectedTypeAuthentification
        {
            // Derived from the bound connection, not stored. First throws
            // InvalidOperationException if the connection's type is not among
            // GetTypeAuthentifications.
            get => this.TypeAuthentifications.First(PreviousWS_CanTypeAuthentification);
            set
            {
                // Writes straight into the bound connection, outside the edit buffer, then adjusts
                // the parameter lists for the new type.
                Connexion.TypeAuthentification = value.Item;
                AChangeRole(Connexion.TypeAuthentification);

                OnPropertyChanged(mSelectedTypeAuthentificationPropertyName);

                // IsOAuth2 and IsLoginMotDePasse depend on the selected type, and the five rules
                // below read it, so all of them are refreshed. RegleURLDonnees does not depend on
                // the type and is left alone.
                OnPropertyChanged(mIsOAuth2PropertyName);
                OnPropertyChanged(mIsLoginMotDePassePropertyName);
                RegleLogin.Verifier();
                ReglePasswordCrypted.Verifier();
                RegleOAuthURLAuthentification.Verifier();
                RegleOAuthURLRetour.Verifier();
                RegleOAuthURLToken.Verifier();
            }
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Ajoute les paramètres oauth_token, oauth_token_secret et oauth_client_secret qui sont obligatoires
        /// dans le cas d'une authentification OAuth2 avec client secret
        /// </summary>
        private void AChangeRole(EnumTypeAuthentification pEnumTypeAuthentification)
        {
            // Each name is matched against a token parameter's Nom. A missing parameter is created
            // with this text as Libelle and GET as method.
            const String OAUTH_TOKEN = "oauth_token";
            const String OAUTH_TOKEN_SECRET = "oauth_token_secret";
            const String OAUTH_CLIENT_SECRET = "oauth_client_secret";

            // Only ClientCredentials changes anything. Any other type leaves both lists and their
            // required flags as they are, including parameters added by an earlier
            // ClientCredentials selection.
            switch (pEnumTypeAuthentification)
            {
                case EnumTypeAuthentification.ClientCredentials:

                    ParametreWebServiceEditionVM vAccesWebServiceParamOAuthToken;

                    // Authentication parameters lose their required flag, so
                    // PeutSupprimerParametre allows deleting them.
                    foreach (ParametreWebServiceEditionVM vvParametreWebServiceEditionVM in ParametresAuthentification)
                    {
                        vvParametreWebServiceEditionVM.IsRequis = false;
                    }

                    vAccesWebServiceParamOAuthToken = ParametresToken.FirstOrDefault(e => e.Nom == OAUTH_TOKEN);

                    if (vAccesWebServiceParamOAuthToken == null)
                    {
                        vAccesWebServiceParamOAuthToken = new ParametreWebServiceEditionVM(new ParametreWebService { Libelle = OAUTH_TOKEN, Methode = EnumMethodeWebService.GET });
                        ParametresToken.Add(vAccesWebServiceParamOAuthToken);
                    }

                    // A required flag blocks deletion through PeutSupprimerParametre. Example:
                    // when the token list already holds oauth_token, only its flag is set;
                    // otherwise a new entry is appended first and then flagged.
                    vAccesWebServiceParamOAuthToken.IsRequis = true;

                    ParametreWebServiceEditionVM vAccesWebServiceParamOAuthTokenSecret = ParametresToken.FirstOrDefault(e => e.Nom == OAUTH_TOKEN_SECRET);

                    if (vAccesWebServiceParamOAuthTokenSecret == null)
                    {
                        vAccesWebServiceParamOAuthTokenSecret = new ParametreWebServiceEditionVM(new ParametreWebService { Libelle = OAUTH_TOKEN_SECRET, Methode = EnumMethodeWebService.GET });
                        ParametresToken.Add(vAccesWebServiceParamOAuthTokenSecret);
                    }

                    vAccesWebServiceParamOAuthTokenSecret.IsRequis = true;
                    // The token secret is also flagged as a password.
                    vAccesWebServiceParamOAuthTokenSecret.IsPassword = true;

                    ParametreWebServiceEditionVM vAccesWebServiceParamOAuthClientSecret = ParametresToken.FirstOrDefault(e => e.Nom == OAUTH_CLIENT_SECRET);

                    if (vAccesWebServiceParamOAuthClientSecret == null)
                    {
                        vAccesWebServiceParamOAuthClientSecret = new ParametreWebServiceEditionVM(new ParametreWebService { Libelle = OAUTH_CLIENT_SECRET, Methode = EnumMethodeWebService.GET });
                        ParametresToken.Add(vAccesWebServiceParamOAuthClientSecret);
                    }

                    // The client secret is required but, unlike the token secret, not flagged as a
                    // password.
                    vAccesWebServiceParamOAuthClientSecret.IsRequis = true;

                    break;
            }
        }

        #endregion

        #region Commun Logins/MDP

        public Boolean IsOAuth2
        {
            get
            {
                // Each read goes through SelectedTypeAuthentification, so it throws the same way
                // when the connection's type is not listed. True for OAuth20 and
                // ClientCredentials.
                EnumTypeAuthentification vEnumTypeAuthentification = this.SelectedTypeAuthentification.Item;
                return vEnumTypeAuthentification == EnumTypeAuthentification.OAuth20 || vEnumTypeAuthentification == EnumTypeAuthentification.ClientCredentials;
            }
        }
        private static readonly String mIsOAuth2PropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.IsOAuth2);

        public Boolean IsLoginMotDePasse
        {
            get
            {
                EnumTypeAuthentification vEnumTypeAuthentification = this.SelectedTypeAuthentification.Item;
                // True for BasicAuth and LoginMdp and drives the login and password rules. With
                // OAuth20 or ClientCredentials it is false, so both rules pass.
                return vEnumTypeAuthentification == EnumTypeAuthentification.BasicAuth || vEnumTypeAuthentification == EnumTypeAuthentification.LoginMdp;
            }
        }
        private static readonly String mIsLoginMotDePassePropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.IsLoginMotDePasse);

        #endregion

        #endregion

        #region MethodeWebService

        public ObservableCollection<ItemListeVM<EnumMethodeWebService>> MethodeWebServices => this.mMethodeWebServices;

        private readonly ObservableCollection<ItemListeVM<EnumMethodeWebService>> mMethodeWebServices;

        private static readonly String mSelectedMethodeOAuthPropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.SelectedMethodeOAuth);

        public ItemListeVM<EnumMethodeWebService> SelectedMethodeOAuth
        {
            // Looks up Connexion.MethodeOAuth in the list. The setter writes the bound connection
            // directly and triggers no rule.
            get => this.MethodeWebServices.First(PreviousWS_CanSelectMethodeWebServiceOAuth);
            set
            {
                Connexion.MethodeOAuth = value.Item;
                OnPropertyChanged(mSelectedMethodeOAuthPropertyName);
            }
        }
        #endregion

        #region Webservice Url Donnee

        #region Get/Set

        public ObservableCollection<ItemListeVM<EnumMethodeHttp>> MethodeHttpUrlDonnee => this.mMethodeHttpUrlDonnee;

        private readonly ObservableCollection<ItemListeVM<EnumMethodeHttp>> mMethodeHttpUrlDonnee;

        private static readonly String mSelectedMethodeHttpUrlDonneePropertyName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.SelectedMethodeHttpUrlDonnee);

        public ItemListeVM<EnumMethodeHttp> SelectedMethodeHttpUrlDonnee
        {
            // Reads and writes Connexion.BaseURLDonnees.MethodeHttp directly.
            // AChangeMethodeEntrant forces GET through this setter.
            get => this.MethodeHttpUrlDonnee.First(PreviousWS_CanSelectMethodeHttpUrlDonnee);
            set
            {
                Connexion.BaseURLDonnees.MethodeHttp = value.Item;
                OnPropertyChanged(mSelectedMethodeHttpUrlDonneePropertyName);
            }
        }

        private static readonly String mIsMethodeHttpUrlDonneeModifiableName = MyCore.FW.Helper.ReflexionHelper<ConnexionWebServiceEditionVM>.GetNomMembreAvecAjout(x => x.IsMethodeHttpUrlDonneeModifiable);

        /// <summary>
        /// True when no data parameter is required, which includes an empty list. Only
        /// AChangeMethodeEntrant raises its change notification.
        /// </summary>
        public Boolean IsMethodeHttpUrlDonneeModifiable => Parametres.All(e => !e.ObjetBinded.IsRequis);

        #endregion

        #endregion

        #region Commandes

        #region Ajouter / Supprimer Parametre

        /// <summary>
        /// Commands are created on first access and cached in their fields.
        /// </summary>
        public System.Windows.Input.ICommand AjouterParametreCommand => this.mAjouterParametre ??= new DelegateCommand(AjouterParametre);
        private System.Windows.Input.ICommand mAjouterParametre = null;

        private void AjouterParametre()
        {
            // New data parameters get AChangeMethodeEntrant, so a method change on them can force
            // the HTTP method.
            ParametreWebServiceEditionVM vParam = new ParametreWebServiceEditionVM(new ParametreWebService(), null, AChangeMethodeEntrant);
            this.Parametres.Add(vParam);
        }

        private void AChangeMethodeEntrant(EnumMethodeWebService pEnumMethodeWebService)
        {
            // A data parameter switched to GET forces the data URL's HTTP method to GET. First
            // throws if GET is missing from the list. Example: switching a parameter to POST
            // leaves the HTTP method as it was but still refreshes the modifiable flag below.
            if (pEnumMethodeWebService == EnumMethodeWebService.GET)
            {
                this.SelectedMethodeHttpUrlDonnee = this.MethodeHttpUrlDonnee.First(e => e.Item == EnumMethodeHttp.GET);
            }

            OnPropertyChanged(mIsMethodeHttpUrlDonneeModifiableName);
        }

        public System.Windows.Input.ICommand AjouterParametreAuthentificationCommand => this.mAjouterParametreAuthentificationCommand ??= new DelegateCommand(AjouterAccesWebServiceParametreAuthentification);
        private System.Windows.Input.ICommand mAjouterParametreAuthentificationCommand = null;

        private void AjouterAccesWebServiceParametreAuthentification()
        {
            // Authentication parameters default to POST and get no method callback.
            ParametreWebServiceEditionVM vParam = new ParametreWebServiceEditionVM(new ParametreWebService { Methode = EnumMethodeWebService.POST });
            this.ParametresAuthentification.Add(vParam);
        }

        public System.Windows.Input.ICommand AjouterParametreTokensCommand => this.mAjouterParametreTokensCommand ??= new DelegateCommand(AjouterParametreTokens);
        private System.Windows.Input.ICommand mAjouterParametreTokensCommand = null;

        private void AjouterParametreTokens()
        {
            // Token parameters keep ParametreWebService's default values and get no method
            // callback.
            ParametreWebServiceEditionVM vParam = new ParametreWebServiceEditionVM(new ParametreWebService());
            ParametresToken.Add(vParam);
        }

        public System.Windows.Input.ICommand SupprimerParametreCommand => this.mSupprimerParametreCommand ??= new DelegateCommand<ParametreWebServiceEditionVM>(SupprimerParametre, PeutSupprimerParametre, false);
        private System.Windows.Input.ICommand mSupprimerParametreCommand = null;

        private Boolean PeutSupprimerParametre(ParametreWebServiceEditionVM pParam)
        {
            // A null argument yields true, so the command stays enabled when no parameter is
            // passed. A required parameter cannot be removed.
            return pParam == null || !pParam.ObjetBinded.IsRequis;
        }

        private void SupprimerParametre(ParametreWebServiceEditionVM pParam)
        {
            // Checks the three lists in order and removes the parameter from the first one that
            // holds it. A parameter found in no list is ignored.
            if (Parametres.Contains(pParam))
                Parametres.Remove(pParam);
            else if (ParametresAuthentification.Contains(pParam))
                ParametresAuthentification.Remove(pParam);
            else if (ParametresToken.Contains(pParam))
                ParametresToken.Remove(pParam);
        }
        #endregion

        #region Ajouter / Supprimer Method

        public System.Windows.Input.ICommand TesterConnexionCommand => this.mTesterConnexionCommand ??= new DelegateCommand(TesterConnexion, CanTesterConnexion);
        private System.Windows.Input.ICommand mTesterConnexionCommand = null;

        private Boolean CanTesterConnexion()
        {
            // The test is allowed only when every registered rule, including both name rules, is
            // respected.
            return this.Regles.All(x => x.IsRespected);
        }

        private void TesterConnexion()
        {
            String vLinkSaisi;
            Boolean vResultat;

            // The previous complement is offered as the default. On cancel it stays as it was, and
            // the test still runs with it.
            vResultat = Prompt.ShowInputDialog(Traduction.rs_ComplementURLAcceesDonnees, Traduction.rs_SaisieComplementURL, itsComplementURLLienATester, out vLinkSaisi);

            if (vResultat)
            {
                itsComplementURLLienATester = vLinkSaisi;
            }

            // Fire-and-forget async call; this method returns before the test finishes.
            TesterConnexionFonctionPourAttenteCurseur();
        }

        /// <summary>
        /// Tells the caller, through GetPrecedentDemande, whether the window was closed by
        /// Precedent (true) or by cancel (false).
        /// </summary>
        private Boolean mIsWebServicePrecedent;
        public Boolean IsCreationConnexion => this._IsModeCreation;

        internal Boolean GetPrecedentDemande() => this.mIsWebServicePrecedent;

        private void Set_IsWebServicePrecedent(Boolean pIsWebServicePrecedent)
        {
            mIsWebServicePrecedent = pIsWebServicePrecedent;
        }

        public System.Windows.Input.ICommand PrecedentCommand => this.mPrecedent ??= new DelegateCommand(Precedent);
        private System.Windows.Input.ICommand mPrecedent = null;

        private void Precedent()
        {
            // The flag is set before closing, so it can be read once the window is gone.
            Set_IsWebServicePrecedent(true);
            WindowManager.CloseWindow(this, false, true);
        }

        public System.Windows.Input.ICommand PasserModePartageCommand => this.mPasserModePartage ??= new DelegateCommand(PasserModePartage, CanPasserModePartage);
        private System.Windows.Input.ICommand mPasserModePartage = null;
        /// <summary>
        /// Both mode commands share the same condition.
        /// </summary>
        private Boolean CanPasserModePartage() => HasAccesPartage;
        private void PasserModePartage() => CurrentMode = PartageItemDC;

        public System.Windows.Input.ICommand PasserModeProprietesCommand => this.mPasserModeProprietes ??= new DelegateCommand(PasserModeProprietes, CanPasserModeProprietes);
        private System.Windows.Input.ICommand mPasserModeProprietes = null;
        private Boolean CanPasserModeProprietes() => HasAccesPartage;
        private void PasserModeProprietes() => CurrentMode = this;

        #endregion

        #endregion

        #region Méthodes

        #region Gestion droit en écriture

        private void SetIsDroitEcriture()
        {
            // Editing requires the user's right on the item and the item not being locked.
            IsDroitEcriture = DroitChecker.EstAutoriseEdition(ConnexionVM.DroitUtilisateurLogued, null) && !ConnexionVM.IsVerrouilled;

            //met à jour les boutons Ok si on modile la prop Droit utilisateur
            CommandHelper.MettreAJourCanExecute();
        }

        protected override Boolean OkCanExecute()
        {
            // OK needs the write right in addition to the base conditions.
            return IsDroitEcriture && base.OkCanExecute();
        }
        #endregion

        #region CancelExecute

        protected override void AnnulerExecute()
        {
            // Cancel clears the previous flag, resets any wait cursor left by a test, and closes
            // the window.
            Set_IsWebServicePrecedent(false);
            WindowHelper.SetCursorNull();
            WindowManager.CloseWindow(this, false, true);
        }

        #endregion

        #region CreerUndoRedoPourCreation

        public override MyKernel.RUI.UndoRedo.UndoRedoBase CreerUndoRedoPourCreation()
        {
            // The name is pushed into ConnexionVM before the item is added. As a result, the
            // nested modification undo finds Nom equal to ConnexionVM.Nom, so a creation never
            // produces a RenommageUndo.
            ConnexionVM.Nom = Nom;

            // Désélectionner les objets qui sont sélectionnés actuellement
            ItsProjetDataDC.GetSelecteurItemsProjet().Deselectionner(true);

            //création de la commande undoredo pour créer l'objet à partir du type zero (= selectedElement)
            AddItemProjetUndoRedo undoCreation = new(ItsProjetDataDC, ((VueModeleBase<ConnexionBase>)ConnexionVM).ObjetBinded, itsDossierParentVM, false, true);

            //associe à nouveau l'objetCréé avec l'ui (afin de pouvoir faire un undo sur la propriétés modifiées)
            itsModele = (ConnexionItemVM)undoCreation.GetItemAjoute();

            // On surcharge les propriétés orientées utilisateurs qui viennent du modèle mais qu'on souhaite voir appliquées à notre fichier
            itsModele.DroitUtilisateurLogued = EnumDroit.Proprietaire;
            // The creating user becomes owner of the item, and the item is made visible.
            itsModele.IsVisible = true;

            // The modification undo is built after itsModele is replaced, so it receives the added
            // item. It is attached as a sub-action of the creation undo.
            undoCreation.AddSousAction(CreerUndoRedoPourModification());

            // The group marks itsModele as the modifiable object concerned.
            return new ModifiableUndoGroup(undoCreation, true, new IModifiable[] { itsModele });
        }
        #endregion

        #region CreerUndoRedoPourModification

        public override MyKernel.RUI.UndoRedo.UndoRedoBase CreerUndoRedoPourModification()
        {
            // Builds up to three undos: a rename when the edited name differs, the connection
            // edit, and the sharing changes from PartageItemDC.
            List<MyKernel.RUI.UndoRedo.UndoRedoBase> vListUndosACreer = new List<MyKernel.RUI.UndoRedo.UndoRedoBase>();

            if (Nom != ConnexionVM.Nom)
            {
                vListUndosACreer.Add(new RenommageUndo(ConnexionVM, Nom, ItsProjetDataDC.GetSourceProjetClient(), ItsProjetDataDC, true));
            }

            // Receives this view model, which holds the edited values, together with itsModele.
            WebServiceConnectionEditUndo vUndoModification = new(ItsProjetDataDC, this, itsModele);

            vListUndosACreer.Add(vUndoModification);

            vListUndosACreer.Add(((ProprieteVueModeleDCBase)PartageItemDC).CreerUndoRedoPourModification());

            // The composite takes the edit undo's label, whether or not a rename is included.
            return new ModifiableUndoGroup(new MyKernel.RUI.UndoRedo.UndoRedoComposite(vListUndosACreer, vUndoModification.GetLibelle()), true, new IModifiable[] { itsModele });
        }
        #endregion

        private ParametreWebServiceEditionVM ChargerWebServiceParametre(ParametreWebService pAccesWebServiceParametre)
        {
            // The stored parameter is cloned, so edits in the dialog act on the copy rather than
            // on the connection's own parameter. The callback ties method changes to the HTTP
            // method.
            ParametreWebServiceEditionVM vParametreWebServiceEditionVM = new ParametreWebServiceEditionVM(Cloneur.Cloner(pAccesWebServiceParametre), null, AChangeMethodeEntrant, false);
            return vParametreWebServiceEditionVM;
        }

        private void ReconstituerFormule(ParametreWebService pPParametreWebService)
        {
            // A null or empty TexteOrigine leaves FormuleTelbeZa untouched. Otherwise the value is
            // interpreted with an empty field container; on failure the method returns silently
            // and the previous formula stays.
            if (!String.IsNullOrEmpty(pPParametreWebService.Valeur.TexteOrigine))
            {
                IRetourAvecErreur<FormuleBase> vRetourAvecErreur = Interpreteur.Interpreter(pPParametreWebService.Valeur, false, new ContainerGenerateurIdentifiantChamp(Array.Empty<IChampOwner>()), null, null, null, null);

                if (!vRetourAvecErreur.IsOperationReussie)
                {
                    return;
                }

                // Mutates the parameter object itself, which the test connection shares with the
                // dialog's lists.
                pPParametreWebService.FormuleTelbeZa = vRetourAvecErreur.Retour;
            }
        }

        #region TesterConnexion

        /// <summary>
        /// Fonction qui tente la connexion au webservice (Requete et Reponse => entete et corp)
        /// </summary>
        async private Task<IRetourAvecErreur> TesterConnexionFonctionNonAWaiter()
        {
            // Every exception becomes a failed RetourAvecErreur, so the caller only has to inspect
            // the result.
            try
            {
                // Each run starts with a fresh requeteur and disposes the one kept from the
                // previous test.
                if (itsRequeteurClientWebService != null) { itsRequeteurClientWebService.Dispose(); itsRequeteurClientWebService = null; }

                // If a rule fails, nothing is built and success is returned with no requeteur. The
                // caller then takes its error path because GetTexteRetour cannot be called.
                if (this.Regles.All(x => x.IsRespected))
                {
                    // The timeout comes from the bound connection, not from the edited TimeOut.
                    itsRequeteurClientWebService = new RequeteurClientWebService(itsConfigurationServeur, Connexion.GetTimeOut());

                    // Throwaway connection assembled from the edited values. The selections come
                    // from the Selected* properties, which mirror the bound connection, and the
                    // token object comes from the bound connection.
                    ConnexionWebService vConnexionWebService = new ConnexionWebService(Connexion.Nom, Connexion.Parent)
                    {
                        Nom = Nom,

                        Description = Description,
                        TimeOut = TimeOut,

                        IdTokenOAuth = IdTokenOAuth,

                        Recurrence = Recurrence,
                        Login = Login,
                        PasswordCrypted = PasswordCrypted,

                        TypeAuthentification = SelectedTypeAuthentification.Item,
                        MethodeOAuth = SelectedMethodeOAuth.Item,

                        TokenOAuth = Connexion.TokenOAuth,

                        BaseURLDonnees = new MyURL
                        {
                            URL = BaseUrlDonnees,
                            Parametres = new List<ParametreWebService>()
                        },

                        URLAuthentification = new MyURL
                        {
                            URL = URLAuthentification,
                            Parametres = new List<ParametreWebService>()
                        },

                        URLToken = new MyURL
                        {
                            URL = URLToken,
                            Parametres = new List<ParametreWebService>()
                        },

                        URLRetour = URLRetour,

                        IsOAuth2AuthNavDefaut = IsOAuth2AuthNavDefaut
                    };

                    // Parameter objects are added as they are, not copied, after their formula is
                    // rebuilt from TexteOrigine.
                    foreach (ParametreWebServiceEditionVM vAccesWebServiceVM in Parametres)
                    {
                        ReconstituerFormule(vAccesWebServiceVM.ObjetBinded);

                        vConnexionWebService.BaseURLDonnees.Parametres.Add(vAccesWebServiceVM.ObjetBinded);
                    }

                    vConnexionWebService.BaseURLDonnees.MethodeHttp = SelectedMethodeHttpUrlDonnee.Item;

                    foreach (ParametreWebServiceEditionVM vAccesWebServiceVM in ParametresAuthentification)
                    {
                        ReconstituerFormule(vAccesWebServiceVM.ObjetBinded);

                        vConnexionWebService.URLAuthentification.Parametres.Add(vAccesWebServiceVM.ObjetBinded);
                    }

                    foreach (ParametreWebServiceEditionVM vAccesWebServiceVM in ParametresToken)
                    {
                        ReconstituerFormule(vAccesWebServiceVM.ObjetBinded);

                        vConnexionWebService.URLToken.Parametres.Add(vAccesWebServiceVM.ObjetBinded);

                    }

                    // A text structure with web-service access wraps the test connection into a
                    // file model for the requeteur.
                    ConfigurationFichier vConfigurationFichier = new ConfigurationFichier(EnumStructure.Texte, EnumAcces.WebService);

                    ModeleFichier vModele = new ModeleFichier(MyTranslation.FW.Traduction.rs_NomDonneeParDefautFichierTexte, vConnexionWebService, vConfigurationFichier, EnumTypeModele.WebService);

                    ((AccesWebServiceModele)(Object)vModele.Configuration.AccesFichier).SuffixeURLDonnees.URL = itsComplementURLLienATester;

                    // Built with an empty field list.
                    ParametreRequeteurWebService vParamReq = new ParametreRequeteurWebService(vModele, new List<Champ>());

                    if (vConnexionWebService.TypeAuthentification == EnumTypeAuthentification.OAuth20)
                    {
                        //Dans la version sans client secret OAuth2, le serveur se charge de rafraichir les tokens
                        //MAIS il renvoi chaque fois la date d'expiration depuis le début du temps ce qui fait qu'il peut être considéré
                        //comme expiré (date d'expiration située dans le passé) => Il faut utiliser le refreshToken pour obtenir un nouveau token
                        RetourAvecErreur<TokenOAuth> vResRefreshToken = await OAuthRUIHelper.GetRefreshToken(vConnexionWebService);
                        // A refresh failure is returned as is. On success only the refresh token
                        // is copied onto the test connection.
                        if (!vResRefreshToken.IsOperationReussie)
                        {
                            return vResRefreshToken;
                        }

                        vConnexionWebService.TokenOAuth.RefreshToken = vResRefreshToken.Retour.RefreshToken;
                    }

                    //Initialiser le requeteur avec la configuration nécessaire
                    RetourAvecErreur vRetourAvecErreur = itsRequeteurClientWebService.InitialiserRequetePourConfiguration(vParamReq);

                    // An initialization failure ends the test here with that result.
                    if (!vRetourAvecErreur.IsOperationReussie)
                    {
                        return vRetourAvecErreur;
                    }

                    // Only OAuth20 fetches tokens here; ClientCredentials skips this branch.
                    if (vConnexionWebService.TypeAuthentification == EnumTypeAuthentification.OAuth20)
                    {
                        RetourAvecErreur<TokenOAuth> vRetourAvecErreur2 = itsRequeteurClientWebService.GetTokensOAuth2();

                        if (!vRetourAvecErreur2.IsOperationReussie)
                        {
                            return vRetourAvecErreur2.ToRetourAvecErreur();
                        }

                        // The token and its type are copied onto the test connection's token
                        // object, and its identifier is kept in IdTokenOAuth.
                        vConnexionWebService.TokenOAuth.Token = vRetourAvecErreur2.Retour.Token;
                        vConnexionWebService.TokenOAuth.TokenType = vRetourAvecErreur2.Retour.TokenType;

                        IdTokenOAuth = vConnexionWebService.TokenOAuth.Identifiant;

                        // Persistence is triggered only by a non-empty refresh token that differs
                        // from the one already held.
                        if (!String.IsNullOrEmpty(vRetourAvecErreur2.Retour.RefreshToken) && vConnexionWebService.TokenOAuth.RefreshToken != vRetourAvecErreur2.Retour.RefreshToken)
                        {
                            // Pour les connexions OAuth2, chaque RefreshToken n'est valide qu'une seule fois et après connexion on en récupère un nouveau
                            // Si on a encore accès à la connexion ci (cfr client programmation), on doit modifier le refreshToken et on en profite pour le persister

                            vConnexionWebService.TokenOAuth.RefreshToken = vRetourAvecErreur2.Retour.RefreshToken;

                            // The project's client persistence is cast to
                            // PersistanceMySystemClientProgramation. Any other type throws, and
                            // the catch turns that into a failed result.
                            PersistanceMySystemClientProgramation vPersistance = (PersistanceMySystemClientProgramation)this.ItsProjetDataDC.GetPersistanceClient();

                            TokenOAuth vTokenOAuth = (TokenOAuth)((Projet) ItsProjetDataDC.ObjetBinded).Tokens.GetByIdentifiant(vConnexionWebService.TokenOAuth.Identifiant);

                            // A token not yet in the project is stored as a clone. An existing one
                            // receives the new refresh token, token and type.
                            if (vTokenOAuth == null)
                            {
                                vTokenOAuth = Cloneur.Cloner(vConnexionWebService.TokenOAuth);
                                ((Projet) ItsProjetDataDC.ObjetBinded).Tokens.Add(vTokenOAuth);
                            }
                            else
                            {
                                vTokenOAuth.RefreshToken = vRetourAvecErreur2.Retour.RefreshToken;
                                vTokenOAuth.Token = vRetourAvecErreur2.Retour.Token;
                                vTokenOAuth.TokenType = vRetourAvecErreur2.Retour.TokenType;
                            }
                            // The persistence result becomes the test result, so a save failure is
                            // reported as a failed test.
                            return vPersistance.EnregistrerConfigsOAuth((Projet)ItsProjetDataDC.ObjetBinded);
                        }
                    }

                    vConnexionWebService = null;
                    vParamReq = null;
                }
                // Also reached when a rule fails, and for OAuth20 when no new refresh token
                // arrives.
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception vException)
            {
                return new RetourAvecErreur(vException);
            }
        }

        /// <summary>
        /// Fonction qui tente la connexion au webservice (Requete et Reponse => entete et corp)
        /// </summary>
        async private void TesterConnexionFonctionPourAttenteCurseur()
        {
            // async void: exceptions are caught here and shown, and the finally block always
            // restores the cursor.
            try
            {
                WindowHelper.SetCursorWait();
                IRetourAvecErreur resultatInitialisation = await TesterConnexionFonctionNonAWaiter();

                if (!resultatInitialisation.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(resultatInitialisation);
                    return;
                }

                // Null-conditional because there is no requeteur when the rules failed; that null
                // result goes to the error prompt.
                RetourAvecErreur<Tuple<String, Boolean>> vRetourAvecErreurRequete2 = itsRequeteurClientWebService?.GetTexteRetour();

                if (vRetourAvecErreurRequete2 == null || !vRetourAvecErreurRequete2.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(vRetourAvecErreurRequete2);
                    return;
                }

                // Shown only when both initialization and response text succeeded. The response
                // text itself is not displayed.
                Prompt.ShowInformation(Traduction.rs_ConnexionRealiseeAvecSucces);
            }
            catch (Exception vException)
            {
                Prompt.ShowException(vException);
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }
        }

        #endregion

        #region Verifier

        /// <summary>
        /// Both delegates read the current Nom, and the rules call them on every verification.
        /// </summary>
        private String GetOldName() => Nom;

        private String GetNomCourant() => Nom;

        /// <summary>
        /// Méthode qui vérifie si l'url de donnée a un contenu
        /// </summary>
        private IRetourAvecErreur VerifierURLDonnees()
        {
            // Null or empty fails.
            if (String.IsNullOrEmpty(BaseUrlDonnees))
            {
                return new RetourAvecErreur(false, Traduction.rs_VeuillezDefinirURLWebService);
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Méthode qui vérifie si le login a un contenu
        /// </summary>
        private IRetourAvecErreur VerifierLogin()
        {
            // Only BasicAuth and LoginMdp require a login.
            if (IsLoginMotDePasse)
            {
                if (String.IsNullOrEmpty(Login))
                    return new RetourAvecErreur(false, Traduction.rs_VeuillezRenseignerLogin);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Méthode qui vérifie si le mot de passe est remplit
        /// </summary>
        private IRetourAvecErreur VerifierPasswordCrypted()
        {
            if (IsLoginMotDePasse)
            {
                // The encrypted password is decrypted with Login as key, and the result must be
                // non-empty.
                if (String.IsNullOrEmpty(MyDES.DeCrypter(PasswordCrypted, Login)))
                    return new RetourAvecErreur(false, Traduction.rs_VeuillezRenseignerMdp);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Méthode qui vérifie si l'url d'authentification a un contenu (uniquement en OAuth2)
        /// </summary>
        private IRetourAvecErreur VerifierOAuthURLAuthentification()
        {
            // Reads the bound connection's type, which SelectedTypeAuthentification writes
            // immediately, so it follows the current selection.
            if (Connexion.TypeAuthentification == EnumTypeAuthentification.OAuth20 && String.IsNullOrEmpty(URLAuthentification))
                return new RetourAvecErreur(false, Traduction.rs_VeuillezRenseignerOAuthURLAuthentification);

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Méthode qui vérifie si l'URL de retour a un contenu (uniquement en OAuth2)
        /// </summary>
        private IRetourAvecErreur VerifierOAuthURLRetour()
        {
            // Same OAuth20-only condition as the authentication URL.
            if (Connexion.TypeAuthentification == EnumTypeAuthentification.OAuth20 && String.IsNullOrEmpty(URLRetour))
                return new RetourAvecErreur(false, Traduction.rs_VeuillezRenseignerOAuthURLRetour);

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Méthode qui vérifie si l'URL du token a un contenu (uniquement en OAuth2)
        /// </summary>
        private IRetourAvecErreur VerifierOAuthURLToken()
        {
            // Unlike the other two OAuth URLs, the token URL is also required for
            // ClientCredentials.
            if (Connexion.TypeAuthentification == EnumTypeAuthentification.OAuth20 || Connexion.TypeAuthentification == EnumTypeAuthentification.ClientCredentials)
            {
                if (String.IsNullOrEmpty(URLToken))
                    return new RetourAvecErreur(false, Traduction.rs_VeuillezRenseignerOAuthURLToken);
            }

            return RetourAvecErreur.OperationReussie;
        }
        #endregion

        #endregion

        #region Methodes Privees
        private Boolean PreviousWS_CanSelectMethodeHttpUrlDonnee(ItemListeVM<EnumMethodeHttp> pArgs)
        {
            // Predicates for the Selected* getters: each matches the list entry equal to the bound
            // connection's current value.
            return pArgs.Item == Connexion.BaseURLDonnees.MethodeHttp;
        }

        private Boolean PreviousWS_CanSelectMethodeWebServiceOAuth(ItemListeVM<EnumMethodeWebService> pArgs)
        {
            return pArgs.Item == Connexion.MethodeOAuth;
        }

        private Boolean PreviousWS_CanTypeAuthentification(ItemListeVM<EnumTypeAuthentification> pArgs)
        {
            return pArgs.Item == Connexion.TypeAuthentification;
        }

        #endregion

    }
}

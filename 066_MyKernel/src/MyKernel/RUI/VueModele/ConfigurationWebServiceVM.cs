using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Requeteur;
using MyKernel.BI.Service.Requeteur.Enumeration;
using MyKernel.BI.Service.Requeteur.Interface;
using MyKernel.RUI.Service.RPC.Client;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Vue modele de configuration de données d'un type service web
    /// </summary>
    public sealed partial class ConfigurationWebServiceVM : ConfigurationFichierBaseVM
    {
        #region Fields

        private readonly PersistanceMySystemClientLecture _persistance;
        private readonly ConfigurationFichier _configFichier;
        private readonly AccesWebServiceModele _accesWebService;
        private readonly ConnexionWebService _connexionWebService;
        private readonly TimeoutVM _timeOut;

        private CancellationTokenSource? _cancellationToken;
        private bool _accesDonneesEnJson = false;
        private string? _donneesRetourWs;

        private readonly RegleBase _regleSuffixeURL;
        private readonly ObservableCollection<ItemListeVM<EnumMethodeWebService>> _methodeWebServices;
        private readonly ObservableCollection<ItemWebServiceVM> _items;
        private readonly ObservableCollection<ParametreWebServiceEditionVM> _suffixeParams;
        private ItemWebServiceVM? _selectedItem;

        private readonly static string _selectedItemPropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.SelectedItem);
        private readonly static string _suffixeURLDonneesPropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.SuffixeURLDonnees)!;
        private readonly static string _selectedMethodePaginationPropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.SelectedMethodePagination);
        private readonly ObservableCollection<ItemListeVM<EnumTypePagination>> _typePaginations;
        private readonly static string _selectedTypePaginationPropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.SelectedTypePagination);
        private readonly static string _isPaginationNumeroOuNombreElementPropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.IsPaginationNumeroOuNombreElement);
        private readonly static string _isTypePaginationPagePropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.IsTypePaginationPage);
        private readonly static string _isTypePaginationUrlSuivantePropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.IsTypePaginationUrlSuivante);
        private readonly static string _urlSuivanteProprieteNomPropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.UrlSuivanteProprieteNom);
        private readonly static string _isTypePaginationNbEltPropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.IsTypePaginationNbElt);
        private readonly ObservableCollection<int> _valeurInitialeWebServices;
        private readonly static string _selectedValeurInitialeWebServicePropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.SelectedValeurInitialeWebService);
        private string? _texteAffiched;
        private readonly static string _texteAffichedPropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.TexteAffiched)!;
        private readonly static string _paginationNomOffsetPropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.PaginationNomOffset);
        private readonly static string _paginationValeurOffsetPropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.PaginationValeurOffset);
        private readonly static string _paginationIsUtiliserOffsetPremierAppelPropertyName = ReflexionHelper<ConfigurationWebServiceVM>.GetNomMembreAvecAjout(l => l.PaginationIsUtiliserOffsetPremierAppel);

        private ICommand? _actualiserDonneesCommand;
        private ICommand? _ajouterParametreCommand;
        private ICommand? _supprimerParametreCommand;

        #endregion

        #region Ctor

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="modele"></param>
        /// <param name="selecteurChampDestination"></param>
        /// <param name="selecteurChampSource"></param>
        /// <param name="persistance"></param>
        /// <param name="langueParDefaut"></param>
        /// <param name="configurationMySystem"></param>
        /// <param name="projet"></param>
        /// <param name="isCreation"></param>
        /// <param name="isVerrouilled"></param>
        public ConfigurationWebServiceVM(ModeleFichier modele, SelecteurMultiple<ChampBaseLocalBaseVM> selecteurChampDestination, SelecteurMultiple<ChampSourceVM> selecteurChampSource, PersistanceMySystemClientLecture persistance, EnumLangue langueParDefaut, ConfigurationServeur configurationMySystem, Projet projet, bool isCreation, bool isVerrouilled)
            : base(modele, selecteurChampDestination, selecteurChampSource, langueParDefaut, configurationMySystem, projet, isCreation, isVerrouilled)
        {
            _persistance = persistance;

            _configFichier = modele.Configuration;
            _accesWebService = (AccesWebServiceModele)_configFichier.AccesFichier;

            //connexion du service web
            _connexionWebService = modele.GetConnexionWebServiceParent();            

            _timeOut = new TimeoutVM(modele);
            _methodeWebServices = new ObservableCollection<ItemListeVM<EnumMethodeWebService>>((from m in EnumMethodeWebServiceHelper.GetMethodes() select new ItemListeVM<EnumMethodeWebService>(m, () => m.GetLibelle())));
            _typePaginations = new ObservableCollection<ItemListeVM<EnumTypePagination>>((from m in EnumTypePaginationHelper.GetTypePaginations() select new ItemListeVM<EnumTypePagination>(m, () => m.GetLibelle())));
            // Initial page values offered to the user: 0 or 1, matching the defaults set when the
            // pagination type changes.
            _valeurInitialeWebServices = [0, 1];

            // Each edition item wraps an existing parameter of the suffix URL. The add and delete
            // commands keep this collection and the model's parameter list in step.
            _suffixeParams = new ObservableCollection<ParametreWebServiceEditionVM>(from p in _accesWebService.SuffixeURLDonnees.Parametres select new ParametreWebServiceEditionVM(p, this, null, false));
            _items = [];
            _regleSuffixeURL = new RegleLambda(() =>
            {
                if (string.IsNullOrEmpty(SuffixeURLDonnees))
                    return new RetourAvecErreur(false, Traduction.rs_VeuillezDefinirSuffixeURLWebService, null, false, null);

                return RetourAvecErreur.OperationReussie;
            }, MyKernel.RUI.VueModele.MyEnum.EnumRegleIcone.Warning);
            //hasModif
            HasModifications = isCreation;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Token
        /// </summary>
        public TokenOAuth? Token
        {
            get
            {
                // The token is exposed only for OAuth2 connections. Every other authentication
                // type gets null, even when a token object exists.
                if (_connexionWebService.TypeAuthentification != GalroVik.FW.Authentification.EnumTypeAuthentification.OAUTH2)
                    return null;
                return _connexionWebService.TokenOAuth;
            }
        }

        /// <summary>
        /// Règle pour la propriété SuffixeURLDonnees
        /// </summary>
        public RegleBase RegleSuffixeURLDonnees
        {
            get { return _regleSuffixeURL; }
        }

        /// <summary>
        /// Liste des Methode Web Services
        /// </summary>
        public ObservableCollection<ItemListeVM<EnumMethodeWebService>> MethodeWebServices
        {
            get { return _methodeWebServices; }
        }

        /// <summary>
        /// Liste des Items de préselection
        /// </summary>
        public ObservableCollection<ItemWebServiceVM> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Listes des parametres
        /// </summary>
        public ObservableCollection<ParametreWebServiceEditionVM> Parametres
        {
            get { return _suffixeParams; }
        }

        public ItemWebServiceVM? SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                OnPropertyChanged(_selectedItemPropertyName);
                // The selection is written straight into the file structure's XPathSelected, which
                // drives both the preview and the data the requester extracts. A null selection
                // stores an empty path rather than null.
                if (value != null)
                    ((StructureXMLJson)_configFichier.StructureFichier).XPathSelected = _selectedItem!.Xpath;
                else
                    ((StructureXMLJson)_configFichier.StructureFichier).XPathSelected = string.Empty;
                HasModifications = true;
                IsApercuAJour = false;
                // During a reload the preview is not refreshed here, because ReinitialiserAsync
                // renders it once at the end. This avoids one render for each selection change.
                if (!IsTravailEnCours)
                    RafraichirTexteApercu();

                // Only the suffix rule is checked again, because it is the only rule this screen
                // model owns.
                RegleSuffixeURLDonnees.Verifier();
            }
        }

        public string NomConnexion
        {
            get { return _connexionWebService.Nom; }
        }

        public string UrlDonnees
        {
            get { return _connexionWebService.BaseURLDonnees.URL; }
        }

        public string SuffixeURLDonnees
        {
            get
            {
                return _accesWebService.SuffixeURLDonnees.URL;
            }
            set
            {
                _accesWebService.SuffixeURLDonnees.URL = value;
                OnPropertyChanged(_suffixeURLDonneesPropertyName);
                HasModifications = true;
                IsApercuAJour = false;
                RegleSuffixeURLDonnees.Verifier();
            }
        }

        public ItemListeVM<EnumMethodeWebService> SelectedMethodePagination
        {
            // First throws when the stored method is not in the list built from
            // EnumMethodeWebServiceHelper.GetMethodes. The same holds for the pagination type
            // below.
            get { return MethodeWebServices.First(m => m.Item == _accesWebService.MethodePagination); }
            set
            {
                _accesWebService.MethodePagination = value.Item;
                OnPropertyChanged(_selectedMethodePaginationPropertyName);
                HasModifications = true;
                IsApercuAJour = false;
            }
        }

        public ObservableCollection<ItemListeVM<EnumTypePagination>> TypePaginations
        {
            get { return _typePaginations; }
        }

        public ItemListeVM<EnumTypePagination> SelectedTypePagination
        {
            get { return TypePaginations.First(m => m.Item == _accesWebService.TypePagination); }
            set
            {
                _accesWebService.TypePagination = value.Item;
                OnPropertyChanged(_selectedTypePaginationPropertyName);
                // The derived Is* flags depend only on TypePagination, so they are raised here
                // because their own setters do not exist.
                OnPropertyChanged(_isTypePaginationPagePropertyName);
                OnPropertyChanged(_isTypePaginationNbEltPropertyName);
                OnPropertyChanged(_isPaginationNumeroOuNombreElementPropertyName);
                OnPropertyChanged(_isTypePaginationUrlSuivantePropertyName);
                HasModifications = true;
                // Changing the pagination type resets the offset settings. Numero starts at 1 with
                // the parameter name "skip" and offset 1. Every other type gets an empty name,
                // offset 1 and an initial value of 0.
                if (value.Item == EnumTypePagination.Numero)
                {
                    PaginationNomOffset = "skip";
                    PaginationValeurOffset = 1;
                    SelectedValeurInitialeWebService = 1;
                }
                else
                {
                    PaginationNomOffset = string.Empty;
                    PaginationValeurOffset = 1;
                    SelectedValeurInitialeWebService = 0;
                }
            }
        }

        public bool IsPaginationNumeroOuNombreElement
        {
            get { return _accesWebService.TypePagination.IsIn(EnumTypePagination.Numero, EnumTypePagination.NbElement); }
        }

        public bool IsTypePaginationPage
        {
            get { return _accesWebService.TypePagination == EnumTypePagination.Numero; }
        }

        public bool IsTypePaginationUrlSuivante
        {
            get { return _accesWebService.TypePagination == EnumTypePagination.UrlSuivante; }
        }

        public string UrlSuivanteProprieteNom
        {
            get
            {
                return _accesWebService.UrlSuivanteProprieteNom;
            }
            set
            {
                _accesWebService.UrlSuivanteProprieteNom = value;
                OnPropertyChanged(_urlSuivanteProprieteNomPropertyName);
                HasModifications = true;
                IsApercuAJour = false;
            }
        }

        public bool IsTypePaginationNbElt
        {
            get { return _accesWebService.TypePagination == EnumTypePagination.NbElement; }
        }

        public ObservableCollection<int> ValeurInitialeWebServices
        {
            get { return _valeurInitialeWebServices; }
        }

        public int SelectedValeurInitialeWebService
        {
            get { return _accesWebService.ValeurInitialeWebService.GetValueOrDefault(); }
            set
            {
                _accesWebService.ValeurInitialeWebService = value;
                OnPropertyChanged(_selectedValeurInitialeWebServicePropertyName);
                HasModifications = true;
            }
        }

        public string? TexteAffiched
        {
            get
            {
                return _texteAffiched;
            }
            private set
            {
                // Trim is called on the value without a null check, so a null value would throw.
                // All the callers in this class pass a non-null string.
                _texteAffiched = value.Trim();
                OnPropertyChanged(_texteAffichedPropertyName);
                IsApercuAJour = false;
            }
        }

        public string PaginationNomOffset
        {
            get
            {
                return _accesWebService.PaginationNomOffset;
            }
            set
            {
                _accesWebService.PaginationNomOffset = value;
                HasModifications = true;
                IsApercuAJour = false;
                OnPropertyChanged(_paginationNomOffsetPropertyName);
            }
        }

        public int PaginationValeurOffset
        {
            get { return _accesWebService.PaginationValeurOffset; }
            set
            {
                _accesWebService.PaginationValeurOffset = value;
                HasModifications = true;
                IsApercuAJour = false;
                OnPropertyChanged(_paginationValeurOffsetPropertyName);
            }
        }

        public bool PaginationIsUtiliserOffsetPremierAppel
        {
            get { return _accesWebService.PaginationIsUtiliserOffsetPremierAppel; }
            set
            {
                _accesWebService.PaginationIsUtiliserOffsetPremierAppel = value;
                HasModifications = true;
                IsApercuAJour = false;
                OnPropertyChanged(_paginationIsUtiliserOffsetPremierAppelPropertyName);
            }
        }

        #endregion

        #region IsEntete

        /// <summary>
        /// A web service source always has a header, and the setter ignores any value it is given.
        /// </summary>
        public override bool IsEntete { get { return true; } set { } }

        #endregion

        #region Commands

        /// <summary>
        /// Commande pour rafraichir les données
        /// </summary>
        public ICommand ActualiserDonneesCommand
        {
            get { return _actualiserDonneesCommand ??= new DelegateCommand(() => ActualiserEnFonctionDeDonnees(true)); }
        }

        /// <summary>
        /// Commande pour ajouter un parametre à l'url
        /// </summary>
        public ICommand AjouterParametreCommand
        {
            get
            {
                return _ajouterParametreCommand ??= new DelegateCommand(() =>
                {
                    ParametreWebServiceEditionVM parVm = new(new ParametreWebService(), this, null, false);
                    Parametres.Add(parVm);
                    // The same ParametreWebService instance is added both to the view list and to
                    // the model, so edits made in the view reach the model directly.
                    _accesWebService.SuffixeURLDonnees.Parametres.Add(parVm.ObjetBinded);
                    HasModifications = true;
                    IsApercuAJour = false;
                });
            }
        }

        /// <summary>
        /// Commande pour supprimer un parametre de l'url
        /// </summary>
        public ICommand SupprimerParametreCommand
        {
            get
            {
                return _supprimerParametreCommand ??= new DelegateCommand<ParametreWebServiceEditionVM>((p) =>
                {
                    Parametres.Remove(p);
                    _accesWebService.SuffixeURLDonnees.Parametres.Remove(p.ObjetBinded);
                    // Unlike adding a parameter, removing one leaves IsApercuAJour unchanged.
                    HasModifications = true;
                }, null, false);
            }
        }

        #endregion

        #region Public methods

        public override IRetourAvecErreur GenererDonnees(CancellationTokenSource cancellationToken)
        {
            var lRetourRegleValide = InitialiserConnexion();

            if (!lRetourRegleValide.IsOperationReussie)
                return lRetourRegleValide;

            int lNbRows;

            // A row count of zero or less falls back to 15 preview rows.
            if (_NbRowsToDisplay <= 0)
                lNbRows = 15;
            else
                lNbRows = _NbRowsToDisplay;
            RetourAvecErreur<InfoGetDonnees> lRetour = GetRequeteurWebService().GetTableDonnee(lNbRows);

            if (!lRetour.IsOperationReussie)
                return new RetourAvecErreur(false, Traduction.rs_LaConfigurationEstIncomplete, lRetour.MessageErreur + Environment.NewLine + lRetour.DetailErreur, false, null);

            var lDonnees = lRetour.Retour.Donnees;

            //création des visu
            SetDonnees([]);
            if (lDonnees.Length > 0)
            {
                foreach (var l in lDonnees)
                {
                    List<object> lRow = [];

                    int ll = l.Length;
                    for (int lIndex = 0; lIndex < ll; lIndex++)
                        lRow.Add(l[lIndex].ToSecureString(string.Empty).Trim());

                    GetDonnees()!.Add(lRow);
                }
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <inheritdoc />
        public override async void ActualiserEnFonctionDeDonnees(bool isReinitialiser)
        {
            try
            {
                IsTravailEnCours = true;
                LibelleTravauxEnCours = Traduction.rs_ActualisationEnCours;
                WindowHelper.SetCursorWait();
                ThreadingHelper.DoEvents();

                //rechargement 
                if (GetDonnees() is null || GetDonnees()!.Count == 0)
                {
                    SetDonnees(null);
                    // Any generation still running is cancelled before a new token source replaces
                    // it, so that only the latest request counts.
                    _cancellationToken?.Cancel();
                    _cancellationToken = new();

                    var lTaskDonnees = Task.Run(() => GenererDonnees(_cancellationToken), _cancellationToken.Token);
                    var lRetour = await lTaskDonnees;

                    //affichage du message
                    if (!lRetour.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(lRetour, string.Empty);
                        return;
                    }
                }

                //Vue
                Visualisation = [.. GetDonnees()!];
                //mise à jour des champs source
                MettreAJourChampSource();
            }
            finally
            {
                // The preview is flagged as up to date even when the generation failed and
                // returned early.
                IsApercuAJour = true;
                IsTravailEnCours = false;
                LibelleTravauxEnCours = string.Empty;
                WindowHelper.SetCursorNull();
            }
        }

        /// <summary>
        /// Initialise le requeteur du service web et récupère le token OAUTH2 si nécessaire
        /// </summary>        
        internal override IRetourAvecErreur InitialiserConnexion()
        {
            try
            {
                var lInfo = base.InitialiserConnexion();
                if (!lInfo.IsOperationReussie)
                    return lInfo;

                // When the suffix rule fails (empty suffix), no requester is built and the rule's
                // message is returned as the error.
                if (RegleSuffixeURLDonnees.IsRespected)
                {
                    _Requeteur = new RequeteurClientWebService(_ConfigurationMySystem, _timeOut.TimeOut);

                    var lRetour = _Requeteur.InitialiserRequetePourConfiguration(new ParametreRequeteurWebService(ModeleFichier, []));
                    if (!lRetour.IsOperationReussie)
                        return lRetour;

                    //cas spécifique pour les tokens OAUTH2
                    if (_connexionWebService.TypeAuthentification == GalroVik.FW.Authentification.EnumTypeAuthentification.OAUTH2)
                    {
                        var lTokenRefresh = ((RequeteurClientWebService)_Requeteur).GetTokensOAuth2();

                        if (!lTokenRefresh.IsOperationReussie)
                            return lTokenRefresh.ToRetourAvecErreur();

                        // Only the access token and its type are copied here; the refresh token is
                        // written back and saved only when the screen is on the data side and the
                        // server returned a different, non-empty refresh token.
                        _connexionWebService.TokenOAuth!.Token = lTokenRefresh.Retour!.Token;
                        _connexionWebService.TokenOAuth.TokenType = lTokenRefresh.Retour.TokenType;

                        if (IsZalralinData && !string.IsNullOrEmpty(lTokenRefresh.Retour.RefreshToken)
                             && _connexionWebService.TokenOAuth!.RefreshToken != lTokenRefresh.Retour.RefreshToken)
                        {
                            _connexionWebService.TokenOAuth.RefreshToken = lTokenRefresh.Retour.RefreshToken;

                            var lEnregistrement = (PersistanceMySystemClientProgramation)_persistance;
                            //tout mettre à jour
                            var lTokenNewOrUpdate = (TokenOAuth?)_Projet!.Tokens.GetByIdentifiant(_connexionWebService.TokenOAuth.Identifiant);
                            if (lTokenNewOrUpdate is null)
                            {
                                lTokenNewOrUpdate = _connexionWebService.TokenOAuth.Cloner();
                                _Projet.Tokens.Add(lTokenNewOrUpdate);
                            }
                            else
                            {
                                lTokenNewOrUpdate.RefreshToken = lTokenRefresh.Retour.RefreshToken;
                                lTokenNewOrUpdate.Token = lTokenRefresh.Retour.Token;
                                lTokenNewOrUpdate.TokenType = lTokenRefresh.Retour.TokenType;
                            }
                            // The persistence is cast to the programming variant only on this
                            // path, so a read-only persistence is reached only when a refresh
                            // token has to be saved. The save result becomes the result of the
                            // whole initialisation.
                            return lEnregistrement.EnregistrerConfigsOAuth(_Projet);
                        }

                    }
                }
                else
                    return new RetourAvecErreur(false, RegleSuffixeURLDonnees.Description);

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception lEx)
            {
                // Any exception, including a failed cast of the requester or the persistence, is
                // turned into an error result so that the callers, some on a worker thread, only
                // ever see a RetourAvecErreur.
                return new RetourAvecErreur(lEx, true, null);
            }
        }

        protected override void ViderLesApercus()
        {
            Visualisation?.Clear();
        }

        /// <summary>
        /// Ajoute les champs manquants à la liste des champs de destination du modèle de structuration du fichier
        /// </summary>
        public override void AjouterChampDestinationsManquants()
        {
            //avec les webservices l'héritage de champs n'est pas possible coté data
            if (IsZalralinData)
                return;

            //initialisation du requeteur
            InitialiserConnexion();
#if CHAMPS_SOURCE_PAR_POSITION
            _Requeteur!.CreerChampDestinationFromSourceAvecRecalculeDuType(true, ModeleFichier, Visualisation, _LangueParDefaut);
#endif
            //mise à jour des champs destinations
            MettreAJourChampsDestination();

            //le type a pu changé du aux préselections "items", donc recalcul des regles formules pour ceux qui en ont une
            foreach (var l in ChampsDestinations.EnumererArbreChamp().OfType<ChampLocalVM>())
                l.RegleFormuleValide.Verifier();
        }

        #endregion

        #region Private methods

        private RequeteurClientWebService GetRequeteurWebService()
        {
            return (RequeteurClientWebService)_Requeteur!;
        }

        /// <summary>
        /// Réinitialise les items de préselection et l'aperçu à partir du retour du service web
        /// </summary>
        internal override async void ReinitialiserAsync(bool isReinitialiser)
        {
            try
            {
                IsTravailEnCours = true;
                LibelleTravauxEnCours = Traduction.rs_ActualisationEnCours;
                WindowHelper.SetCursorWait();
                ThreadingHelper.DoEvents();

                //récupération du xpath de sélection car le requeteur va le changer lors de get data
                var lXpathSelected = ((StructureXMLJson)_configFichier.StructureFichier).XPathSelected;

                // The reload sets SelectedItem several times, and each set flags a modification.
                // The flag saved here is put back at the end so that a plain refresh does not mark
                // the configuration as changed. On an early return the flag stays set.
                var lModif = HasModifications;

                SelectedItem = null;
                Items.Clear();
                Visualisation?.Clear();
                _donneesRetourWs = string.Empty;
                TexteAffiched = string.Empty;

                //pour le token OAUTH2, récupération du refresh token s'il est absent
                if (_connexionWebService.TypeAuthentification == GalroVik.FW.Authentification.EnumTypeAuthentification.OAUTH2 && string.IsNullOrEmpty(_connexionWebService.TokenOAuth!.RefreshToken))
                {
                    var lTokenRefresh = await OAuthRUIHelper.GetRefreshToken(_connexionWebService);

                    if (!lTokenRefresh.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(lTokenRefresh, string.Empty);
                        return;
                    }

                    _connexionWebService.TokenOAuth!.RefreshToken = lTokenRefresh.Retour!.RefreshToken;
                    _connexionWebService.TokenOAuth.TokenType = lTokenRefresh.Retour.TokenType;
                }

                // The web service call and the initialisation run on a worker thread to keep the
                // UI responsive. The await brings the code back to the UI thread before the
                // collections and properties below are touched.
                var lResult = await Task.Run(new Func<RetourAvecErreur<Tuple<string, bool>>>(() =>
                {
                    return GetTexteRetour();
                }));

                //en cas d'échec, nouvelle tentative (avec rafraichissement du token OAUTH2 si nécessaire)
                if (!lResult.IsOperationReussie)
                {
                    if (_connexionWebService.TypeAuthentification == GalroVik.FW.Authentification.EnumTypeAuthentification.OAUTH2)
                    {
                        var lTokenRefresh = await OAuthRUIHelper.GetRefreshToken(_connexionWebService);

                        if (!lTokenRefresh.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(lTokenRefresh, string.Empty);
                            return;
                        }

                        _connexionWebService.TokenOAuth!.RefreshToken = lTokenRefresh.Retour!.RefreshToken;
                        _connexionWebService.TokenOAuth.TokenType = lTokenRefresh.Retour.TokenType;
                    }

                    lResult = await Task.Run(new Func<RetourAvecErreur<Tuple<string, bool>>>(() =>
                    {
                        return GetTexteRetour();
                    }));
                }

                if (!lResult.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(lResult, string.Empty);
                    return;
                }

                _donneesRetourWs = lResult.Retour!.Item1;
                // Item2 tells whether the response is JSON. It chooses both the item loader and
                // the preview renderer, so it has to be set before GetItemsAsync and
                // AffichageTexteApercu run.
                _accesDonneesEnJson = lResult.Retour.Item2;

                RetourAvecErreur lRByItems = await GetItemsAsync();

                if (!lRByItems.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(lRByItems, string.Empty);
                    return;
                }

                // When the previous path is no longer among the items, FirstOrDefault returns null
                // and the selection ends up cleared, replacing the first item that the loaders
                // selected.
                if (!string.IsNullOrEmpty(lXpathSelected))
                    SelectedItem = Items.FirstOrDefault(i => i.Xpath == lXpathSelected);

                await AffichageTexteApercu();

                HasModifications = lModif;
            }
            finally
            {
                IsTravailEnCours = false;
                LibelleTravauxEnCours = string.Empty;
                WindowHelper.SetCursorNull();
            }
        }

        private async void RafraichirTexteApercu()
        {
            try
            {
                IsTravailEnCours = true;
                LibelleTravauxEnCours = Traduction.rs_ActualisationEnCours;
                WindowHelper.SetCursorWait();
                ThreadingHelper.DoEvents();

                await AffichageTexteApercu();
            }
            finally
            {
                IsTravailEnCours = false;
                LibelleTravauxEnCours = string.Empty;
                WindowHelper.SetCursorNull();
            }
        }

        private async Task<RetourAvecErreur> GetItemsAsync()
        {
            if (_accesDonneesEnJson)
                return await ChargerItemsAsync();

            return await ReChargerItemsAsync();
        }

        private async Task<RetourAvecErreur> ChargerItemsAsync()
        {
            // The items are built on a worker thread into a local list and only then added on the
            // UI thread, because Items is bound to the view. The first item is then selected by
            // default.
            List<ItemWebServiceVM> lResult = [];

            //process count can be > seconds, so delegate
            RetourAvecErreur lTask = await Task.Run(() => GetItemsRetour(lResult));
            if (!lTask.IsOperationReussie)
                return lTask;
            //add in UI thread
            Items.AddRange(lResult);

            if (Items.Count > 0)
                SelectedItem = Items[0];

            return RetourAvecErreur.OperationReussie;
        }

        private async Task<RetourAvecErreur> ReChargerItemsAsync()
        {
            // This follows the same steps as ChargerItemsAsync and is used for XML responses.
            List<ItemWebServiceVM> lResult = [];

            //process count can be > seconds, so delegate
            RetourAvecErreur lTask = await Task.Run(() => GetItemsRetour(lResult));
            if (!lTask.IsOperationReussie)
                return lTask;
            //add in UI thread
            Items.AddRange(lResult);

            if (Items.Count > 0)
                SelectedItem = Items[0];

            return RetourAvecErreur.OperationReussie;
        }

        private async Task AffichageTexteApercu()
        {
            // An empty response clears the preview without parsing. This is what happens after a
            // reset or a failed call.
            if (string.IsNullOrEmpty(_donneesRetourWs))
            {
                TexteAffiched = string.Empty;
                return;
            }

            var lRenderString = await Task.Run(GetTexteApercu);

            TexteAffiched = lRenderString!;
        }

        private string? GetTexteApercu()
        {
            if (!_accesDonneesEnJson)
                return GetTextApercuWithXML();

            return GetTextApercuWithJSON();
        }

        private string? GetTextApercuWithXML()
        {
            //pour le calcul de la requete xml
            XElement? lNoeudSelected = TraitementXMLJson.GetNoeudSelectedXml(_donneesRetourWs!, ((StructureXMLJson)_configFichier.StructureFichier).XPathSelected);

            XmlWriterSettings lSettings = new() { OmitXmlDeclaration = true, Indent = true };
            StringBuilder lBuilder = new();
            using (XmlWriter lXmlWriter = XmlWriter.Create(lBuilder, lSettings))
            {
                // The null-forgiving operator assumes the selected path resolves to a node in the
                // XML. When it does not, Save throws, and the exception escapes the preview task.
                lNoeudSelected!.Save(lXmlWriter);
            }

            return lBuilder.ToString();
        }

        private string? GetTextApercuWithJSON()
        {
            JToken? lJtokenSelected = TraitementXMLJson.GetNoeudSelectedJson(_donneesRetourWs!, ((StructureXMLJson)_configFichier.StructureFichier).XPathSelected);

            // When the path does not resolve in the JSON, the whole response is shown as it was
            // received.
            if (lJtokenSelected is null)
                return _donneesRetourWs;
            else
                return lJtokenSelected.ToString(Newtonsoft.Json.Formatting.Indented);
        }

        private RetourAvecErreur<Tuple<string, bool>> GetTexteRetour()
        {
            // Connection setup, including the OAuth2 token exchange, is run again on every fetch,
            // so that each call uses a fresh requester.
            IRetourAvecErreur lRetourAll = InitialiserConnexion();

            if (!lRetourAll.IsOperationReussie)
                return lRetourAll.ToRetour<Tuple<string, bool>>();

            return GetRequeteurWebService().GetTexteRetour();
        }

        #endregion
    }
}

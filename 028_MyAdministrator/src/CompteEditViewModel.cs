/*
 * Edits or creates one account (licence key, name, edition, server, automatic synchronisation and
 * identity provider configuration) and shows the state of that identity provider's cache. Every
 * property setter writes its value through to the bound object _compte.ObjetBinded and reruns the
 * validation rules that depend on it. Identity provider callbacks replace InfoChargementCacheIdP
 * and ProgressionChargementCacheIdP, and their setters raise change notifications for the computed
 * display properties. OkExecute runs the checks in a fixed order: a licence test in creation mode,
 * then IsValide, then Appliquer, then it closes the window. Appliquer starts a cache reload when
 * the cache is not valid.
 */
using MyAdministrator.BI.Classe;
using MyAdministrator.RUI.VueModele;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.MyEnum;
using MyIdentity.Service.Classe;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.MyEnum;
using MyIdentityProvider.Service.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

internal sealed partial class CompteEditViewModel : ProprieteVueModeleDCBaseBase, IServiceIdentityProviderCallBack
{
    #region - Attributs - 
    private readonly ManagerConfigurationAdministratorVM _managerConfigurationAdministrator;
    /// <summary>
    /// May be null; the SelectedServeur setter then builds a temporary client from the chosen
    /// server's configuration instead of using this one.
    /// </summary>
    private readonly ServiceSerialisationClient? _serviceSerialisation;
    /// <summary>
    /// Every assignment to CleLicence resets this to false, so in creation mode OkExecute runs
    /// TesterCleLicence again whenever it is false.
    /// </summary>
    private bool _testCleFonctionne;
    private readonly ComptePresentationVM _compte;
    private readonly string _titre;
    private readonly AbonnementsServicesIdentityProvidersDC? _sscd;

    /// <summary>
    /// Starts empty; the two uniqueness rules read it lazily at each check, so its contents at
    /// verification time decide the result.
    /// </summary>
    private List<ComptePresentation> _comptesPresentation;
    private readonly bool _modeCreationConfigurationLicence;

    private readonly MyObservableServeurCompteCollection _serveurComptes;
    private ServeurCompteVM? _selectedServeur;
    #region Prop

    /// <summary>
    /// Notification names are computed once per type from property expressions, so each
    /// OnPropertyChanged call uses the same name as the property it refers to.
    /// </summary>
    private static readonly string s_SelectedServeur_Nm = ReflexionHelper<CompteEditViewModel>.GetNomMembreAvecAjout(cpvm => cpvm.SelectedServeur);
    private string _cleLicence = string.Empty;
    private static readonly string s_CleLicence_Nm = ReflexionHelper<CompteEditViewModel>.GetNomMembreAvecAjout(cpvm => cpvm.CleLicence);

    private string? _nom;

    private static readonly string s_Nom_Nm = ReflexionHelper<CompteEditViewModel>.GetNomMembreAvecAjout(cpvm => cpvm.NomCompte);

    private NommableValeurVM<EnumEditionProduit>? _edition;
    private static readonly string s_Edition_Nm = ReflexionHelper<CompteEditViewModel>.GetNomMembreAvecAjout(cpvm => cpvm.Edition);

    #region Gestion IdentityProvider
    private bool _synchroAuto;
    private static readonly string s_IsSynchroAuto_Nm = ReflexionHelper<CompteEditViewModel>.GetNomMembreAvecAjout(cpvm => cpvm.IsSynchroAuto);
    /// <summary>
    /// Stays null until a value is assigned; until then the InfoChargementCacheIdP getter reports a
    /// new Invalide info.
    /// </summary>
    private InfoChargementCacheIdentityProvider? _infoChargementCacheIdentityProvider;
    private static readonly string s_EtatCacheIdentityProvider_Nm = ReflexionHelper<CompteEditViewModel>.GetNomMembreAvecAjout(cpvm => cpvm.EtatCacheIdentityProvider);
    private static readonly string s_EtatCacheIdentityProviderFormatted_Nm = ReflexionHelper<CompteEditViewModel>.GetNomMembreAvecAjout(cpvm => cpvm.EtatCacheIdentityProviderFormattedLibelle);

    /// <summary>
    /// Null when no load progression is known; the formatted texts then omit the progression.
    /// </summary>
    private EnumProgressionChargementCacheIdP? _progressionChargementCache;
    private static readonly string s_ProgressionChargementCacheIdP_Nm = ReflexionHelper<CompteEditViewModel>.GetNomMembreAvecAjout(cpvm => cpvm.ProgressionChargementCacheIdP);
    private static readonly string s_ProgressionChargementCacheIdPFormatted_Nm = ReflexionHelper<CompteEditViewModel>.GetNomMembreAvecAjout(cpvm => cpvm.ProgressionChargementCacheIdPFormattedLibelle);

    private static readonly string s_TempsDernierChargementCacheIdP_Nm = ReflexionHelper<CompteEditViewModel>.GetNomMembreAvecAjout(cpvm => cpvm.TempsDernierChargementCacheIdP);
    private static readonly string s_DateDernierChargementCacheIdP_Nm = ReflexionHelper<CompteEditViewModel>.GetNomMembreAvecAjout(cpvm => cpvm.DateDernierChargementCacheIdP);
    private static readonly string s_InfoChargementCacheIdPFormatted_Nm = ReflexionHelper<CompteEditViewModel>.GetNomMembreAvecAjout(cpvm => cpvm.InfoChargementCacheIdPFormatted);
    #endregion
    #endregion

    #region - Commandes - 
    private ICommand? _testerCleCommand;

    private ICommand? _testerConnexionIdentityProviderCommand;

    private IAsyncCommand? _rechargerCacheIdPCommand;
    private ICommand? _afficherInformationsCacheIdPCommand;
    private ICommand? _actualiserInformationsCacheIdPCommand;
    #endregion

    #region Regle

    private readonly RegleRetourAvecErreur _regleCleLicenceUnique;

    private readonly RegleStringVide _regleNom;
    private readonly RegleStringVide _regleServeur;

    private readonly NomUniqueDansListeVariable _regleNomCompteUnique;

    private readonly NomUniqueDansListeVariable _regleLicenceUnique;
    #endregion Regle

    private bool _proprietesFinalisees;
    #endregion

    #region - Constructeur - 

    internal CompteEditViewModel(MyObservableServeurCompteCollection serveurComptes, ComptePresentationVM compte, bool modeCreation, ManagerConfigurationAdministratorVM managerConfigurationAdministrator, ServeurCompteVM? selectedServeur, ServiceSerialisationClient? serviceSerialisation, AbonnementsServicesIdentityProvidersDC? sscd)
    {
        _serveurComptes = serveurComptes;
        _managerConfigurationAdministrator = managerConfigurationAdministrator;
        _serviceSerialisation = serviceSerialisation;
        _modeCreationConfigurationLicence = modeCreation;

        // Must be set before the rules below are built, because their list lambdas read this field
        // at every check.
        _comptesPresentation = [];

        _compte = compte;
        _sscd = sscd;
        // Built before the mode branch, from whatever identity provider configuration the bound
        // account already holds.
        ConfigurationIdentityProviderVM = new(_compte.ObjetBinded.ConfigurationIdentityProvider);

        if (modeCreation)
        {
            _titre = Traduction.rs_CreerCompte;

            // Goes through the setter, so server initialisation runs; with no server given the
            // field stays null and the server rule sees an empty string.
            if (selectedServeur != null)
                SelectedServeur = selectedServeur;
        }
        else
        {
            // Edit mode fills the backing fields directly, bypassing the setters, so no
            // write-back, notifications or rule checks happen here.
            _cleLicence = _compte.ObjetBinded.CleLicence;
            _nom = _compte.ObjetBinded.NomCompte;

            // The edition wrapper is only built when the account already has a name; otherwise
            // _edition stays null.
            if (!string.IsNullOrEmpty(NomCompte))
                _edition = new NommableValeurVM<EnumEditionProduit>(_compte.ObjetBinded.Edition);

            _synchroAuto = _compte.ObjetBinded.IsSynchroAuto;

            // Assigned through the setter, so the parent server is initialised exactly as a user
            // selection would be.
            SelectedServeur = Compte.Parent;

            _titre = Traduction.rs_ModifierCompte;
        }

        // Built without a check function; exposed as RegleCle and read by OkExecute right after
        // TesterCleLicence.
        _regleCleLicenceUnique = new RegleRetourAvecErreur();

        _regleNom = new RegleStringVide(() => NomCompte, () => true, Traduction.rs_LeNomNePeutPasEtreVide);
        // Checked at once so the rule's state already matches the initial name, which is empty in
        // creation mode.
        _regleNom.Verifier();
        Regles.Add(RegleNomCompteVide);

        _regleServeur = new RegleStringVide(() => SelectedServeur?.Nom ?? string.Empty, () => true, Traduction.rs_LeNomNePeutPasEtreVide);
        _regleServeur.Verifier();
        Regles.Add(RegleServeurVide);

        // Compares against every presentation except the edited account, matched by reference.
        // Example: with X named Paris and Y named Lyon and X under edit, only Lyon is compared, so
        // Paris passes and Lyon fails.
        _regleNomCompteUnique = new NomUniqueDansListeVariable(() => NomCompte, () => _comptesPresentation.Where(c => c != _compte.ObjetBinded).Select(c => c.NomCompte), () => Traduction.rs_VeuillezSaisirCleLicenceValide);
        Regles.Add(RegleNomCompteUnique);

        // Same exclusion for licence keys; the CleLicence setter reruns this rule on each change.
        _regleLicenceUnique = new NomUniqueDansListeVariable(() => CleLicence, () => _comptesPresentation.Where(c => c != _compte.ObjetBinded).Select(c => c.CleLicence), () => Traduction.rs_CleIdentique);
        Regles.Add(RegleCleLicenceUnique);
    }

    #endregion

    /// <summary>
    /// The finalizer calls FinaliserProprietes, the same call the SelectedServeur setter makes
    /// before each change of server.
    /// </summary>
    ~CompteEditViewModel()
    {
        FinaliserProprietes();
    }

    #region - PreparationVue - 

    public ComptePresentationVM Compte => _compte;
    #endregion

    #region - Membres de VueModeleBase<ComptePresentationVM> - 

    public string TitleForm => _titre;
    #endregion

    #region - Propriétés Publiques Simples - 
    public ConfigurationIdentityProviderVM ConfigurationIdentityProviderVM { get; }

    public bool IsModeCreation => _modeCreationConfigurationLicence;

    public MyObservableServeurCompteCollection ServeurComptes => _serveurComptes;

    public ServeurCompteVM? SelectedServeur
    {
        get => _selectedServeur;

        set
        {
            // FinaliserProprietes runs before the new server is stored, on every assignment
            // including the one made by the constructor.
            FinaliserProprietes();
            _selectedServeur = value;

            //La configuration du serveur doit être valide pour créer la connexion
            if (_serviceSerialisation == null)
            {
                using ServiceSerialisationClient serviceSerialisationClient = new(SelectedServeur.GetConfigurationServeur(), new ServiceSerialisationCallBackBouchon());
                // If initialisation fails, the error is shown and the setter returns:
                // _selectedServeur already holds the new value, but the cache info update and the
                // AffecterServiceIdentityProvider call are skipped.
                RetourAvecErreur retour = serviceSerialisationClient.Initialiser(EditeurRUI.Produit, true);
                if (!retour.IsOperationReussie)
                {
                    _ = Prompt.ShowRetourAvecErreur(retour, string.Empty);
                    return;
                }

                // The temporary client is disposed when the using block ends, so
                // InitialiserServeur can only use it during this call.
                InitialiserServeur(serviceSerialisationClient);
            }
            else
                InitialiserServeur(_serviceSerialisation);

            // Reached by both branches once the server has been initialised.
            ModifierInfoChargementCacheManuellement();
            AffecterServiceIdentityProvider(null);
        }
    }

    public string CleLicence
        {
                get => _cleLicence;

                set
            {
                // Trimmed before anything else, so an input of " ABC " is stored, checked and
                // written back as "ABC".
                _cleLicence = value.Trim();
                base.OnPropertyChanged(s_CleLicence_Nm);

                // Any edit cancels an earlier successful test, so creation forces a new test at OK
                // time.
                _testCleFonctionne = false;

                // The rule reads CleLicence, which already holds the trimmed value, before the
                // bound object is updated.
                _ = RegleCleLicenceUnique.Verifier();
                _compte.ObjetBinded.CleLicence = _cleLicence;
            }
        }
        
    /// <summary>
    /// The setter stores the raw value, then checks uniqueness and emptiness, and then writes it to
    /// the bound account.
    /// </summary>
    public string NomCompte
        {
                get => _nom;

                set
        {
            _nom = value;
            base.OnPropertyChanged(s_Nom_Nm);

            _ = RegleNomCompteUnique.Verifier();
            _ = RegleNomCompteVide.Verifier();

            _compte.ObjetBinded.NomCompte = _nom;
        }
        }

    /// <summary>
    /// The setter is private; a null edition writes Identite to the bound account, and any other
    /// value writes its Valeur.
    /// </summary>
    public NommableValeurVM<EnumEditionProduit> Edition
    {
        get => _edition;
        private set
        {
            _edition = value;
            base.OnPropertyChanged(s_Edition_Nm);

            //On renseigne la Propriété Commune
            if (_edition != null)
                _compte.ObjetBinded.Edition = _edition.Valeur;
            else
                _compte.ObjetBinded.Edition = EnumEditionProduit.Identite;
        }
    }

    /// <summary>
    /// Writes straight through to the bound account with no rule attached.
    /// </summary>
    public bool IsSynchroAuto
        {
                get => _synchroAuto;

                set
        {
            _synchroAuto = value;
            base.OnPropertyChanged(s_IsSynchroAuto_Nm);

            _compte.ObjetBinded.IsSynchroAuto = _synchroAuto;
        }
        }

    /// <summary>
    /// The getter builds a new Invalide info on each read while the field is null. The setter
    /// raises five notifications because the state, label, time, date and summary properties are
    /// all computed from this value.
    /// </summary>
    public InfoChargementCacheIdentityProvider InfoChargementCacheIdP
    {
        get => _infoChargementCacheIdentityProvider ?? new(EnumEtatCacheIdentityProvider.Invalide);
        set
        {
            _infoChargementCacheIdentityProvider = value;
            base.OnPropertyChanged(s_EtatCacheIdentityProvider_Nm);
            base.OnPropertyChanged(s_EtatCacheIdentityProviderFormatted_Nm);
            base.OnPropertyChanged(s_TempsDernierChargementCacheIdP_Nm);
            base.OnPropertyChanged(s_DateDernierChargementCacheIdP_Nm);
            base.OnPropertyChanged(s_InfoChargementCacheIdPFormatted_Nm);
        }
    }

    public EnumEtatCacheIdentityProvider EtatCacheIdentityProvider => InfoChargementCacheIdP.Etat;
    public string EtatCacheIdentityProviderFormattedLibelle => EnumEtatCacheIdentityProviderHelper.GetFormattedLibelle(EtatCacheIdentityProvider);

    public EnumProgressionChargementCacheIdP? ProgressionChargementCacheIdP
    {
        get => _progressionChargementCache;
        set
        {
            _progressionChargementCache = value;
            base.OnPropertyChanged(s_ProgressionChargementCacheIdP_Nm);
            base.OnPropertyChanged(s_ProgressionChargementCacheIdPFormatted_Nm);
            base.OnPropertyChanged(s_InfoChargementCacheIdPFormatted_Nm);
        }
    }

    /// <summary>
    /// Empty when no progression is set, so the label vanishes once a load ends or fails.
    /// </summary>
    public string ProgressionChargementCacheIdPFormattedLibelle => ProgressionChargementCacheIdP.HasValue ? EnumProgressionChargementCacheIdPHelper.GetFormattedLibelle(ProgressionChargementCacheIdP.Value) : string.Empty;

    public TimeSpan? TempsDernierChargementCacheIdP => InfoChargementCacheIdP.TempsDernierChargement;

    public DateTime? DateDernierChargementCacheIdP => InfoChargementCacheIdP.DateDernierChargement;

    /// <summary>
    /// Builds the state label followed by a blank line, then a progression line if one exists, then
    /// the detail text only when a last load date is known. Example: a loaded cache with no
    /// progression gives the label, "\n\n", and the formatted date, duration, user count and group
    /// count.
    /// </summary>
    public string InfoChargementCacheIdPFormatted
    {
        get
        {
            string info = $"{EtatCacheIdentityProviderFormattedLibelle}\n\n";

            if (ProgressionChargementCacheIdP.HasValue)
                info += $"{Traduction.rs_ProgressionChargementCacheIdentityProvider} : {EnumProgressionChargementCacheIdPHelper.GetFormattedLibelle(ProgressionChargementCacheIdP.Value)}";

            if (DateDernierChargementCacheIdP.HasValue)
                info += string.Format(Traduction.rs_InfoChargementFormattedDetail0,
                    $"\n\n{string.Format(Traduction.rs_DateDernierChargementCacheIdentityProvider, DateDernierChargementCacheIdP)}",
                    $"{string.Format(Traduction.rs_TempsDernierChargementCacheIdentityProvider, TempsDernierChargementCacheIdP)}",
                    InfoChargementCacheIdP.NombreUtilisateursCharges,
                    InfoChargementCacheIdP.NombreGroupesCharges);

            return info;
        }
    }
    #endregion

    #region - Propriétés Publiques Dépendantes - 

    #region - Commandes - 
    /// <summary>
    /// Each command is created on first access and then reused; the key test is enabled only when
    /// the key is not blank.
    /// </summary>
    public ICommand TesterCleCommand => _testerCleCommand ??= new DelegateCommand(TesterCleLicence, () => !string.IsNullOrWhiteSpace(CleLicence));
    public ICommand TesterConnexionIdentityProviderCommand => _testerConnexionIdentityProviderCommand ??= new DelegateCommand(TesterConnexionIdentityProvider, TesterConnexionProvider);

    public IAsyncCommand RechargerCacheIdPCommand => _rechargerCacheIdPCommand ??= new DelegateCommandAsync(ForcerRechargementIdentityProviderAsync, CanExecuteForcerRechargementIdentityProvider, null, false, true);
    public ICommand AfficherInformationsCacheIdPCommand => _afficherInformationsCacheIdPCommand ??= new DelegateCommand(AfficherInformationsCacheIdentityProvider, CanExecuteAfficherInformationsCacheIdentityProvider);
    public ICommand ActualiserInformationsCacheIdPCommand => _actualiserInformationsCacheIdPCommand ??= new DelegateCommand(ActualiserInformationsCacheIdentityProvider, CanExecuteActualiserInformationsCacheIdentityProvider);
    #endregion
    #endregion

    #region - Propriétés Protected Dépendantes - 
    /// <summary>
    /// The rules are exposed so the view can bind to their state.
    /// </summary>
    public RegleRetourAvecErreur RegleCle => _regleCleLicenceUnique;
    public RegleStringVide RegleNomCompteVide => _regleNom;
    public RegleStringVide RegleServeurVide => _regleServeur;

    public NomUniqueDansListeVariable RegleNomCompteUnique => _regleNomCompteUnique;
    public NomUniqueDansListeVariable RegleCleLicenceUnique => _regleLicenceUnique;

    #endregion

    protected override void OkExecute()
        {
        // In edit mode this test is skipped; in creation mode a failed key test stops here and
        // leaves the window open.
        if (IsModeCreation && !_testCleFonctionne) // Avant toute création de compte on s'assure de la validité de celui ci
            {
            TesterCleLicence();
            if (!RegleCle.IsRespected)
                return;
            }

        //On vérifie que l'on ai rien saisi de bêtasse comme le serveur dont on à pas les droits etc..
        RetourAvecErreur retourIsValide = IsValide();
        if (!retourIsValide.IsOperationReussie)
            {
            _ = Prompt.ShowInformation(retourIsValide.MessageErreur);
            return;
            }

        // Appliquer is async void, so it returns at its first await and the window closes while
        // any cache reload is still running.
        Appliquer();
        _ = WindowManager.CloseWindow(this, true, true);
        }

    /// <summary>
    /// If the configuration in the text box is invalid, it returns without writing that
    /// configuration to the bound account.
    /// </summary>
    protected override async void Appliquer()
        {
        IConfigurationIdentityProvider configurationDansTexteBox = ConfigurationIdentityProviderVM.ConfigurationIdentityProvider;
        if (!configurationDansTexteBox.IsValide())
            return;

        _compte.ObjetBinded.ConfigurationIdentityProvider = ConfigurationIdentityProviderVM.ConfigurationIdentityProvider;

        using ServiceIdentityProviderClient serviceIdentityProviderClient = new(SelectedServeur.GetConfigurationServeur(), ConfigurationIdentityProviderVM.ConfigurationIdentityProvider, new ServiceIdentityProviderCallBackBouchon());

            //On vérifie si le cache idp est valide, si il ne l'est pas on le recharge
            RetourAvecErreur<InfoChargementCacheIdentityProvider?> retourCacheIsValide = IsCacheIdentityProviderValide(serviceIdentityProviderClient);
            // A reload runs when the validity check returns no result or reports Invalide; the
            // states EnChargement, Charge and EnErreur skip it. The token is default, so the
            // reload cannot be cancelled.
            if (!retourCacheIsValide.TryGetRetour(out InfoChargementCacheIdentityProvider? info)
                || info.Etat == EnumEtatCacheIdentityProvider.Invalide)
                await ForcerRechargementIdentityProviderAsync(serviceIdentityProviderClient, default);
        }

    #region - Méthodes Privées - 

    /// <summary>
    /// Handler for the reload command: it builds a client from the current server and
    /// configuration, calls ActualiserConfigurationInitiale, then calls the static overload.
    /// </summary>
    private async Task ForcerRechargementIdentityProviderAsync(CancellationToken token)
    {
        using ServiceIdentityProviderClient serviceIdP = new(SelectedServeur.GetConfigurationServeur(), ConfigurationIdentityProviderVM.ConfigurationIdentityProvider, new ServiceIdentityProviderCallBackBouchon());
        ConfigurationIdentityProviderVM.ActualiserConfigurationInitiale();
        await ForcerRechargementIdentityProviderAsync(serviceIdP, token);
    }

    /// <summary>
    /// Shows the wait cursor for the duration of the load, discards the load result, and clears the
    /// cursor once the await completes.
    /// </summary>
    private static async Task ForcerRechargementIdentityProviderAsync(ServiceIdentityProviderClient serviceIdP, CancellationToken token)
    {
        WindowHelper.SetCursorWait();
        _ = await serviceIdP.ChargerCacheIdentityProviderAsync(token);
        WindowHelper.SetCursorNull();
    }
    #endregion

    #region - Membres de IServiceIdentityProviderCallBack - 

    /// <summary>
    /// Only suppresses the unused-parameter warning; OnFaulted ignores the message.
    /// </summary>
    [SuppressMessage("Style", "IDE0060:Supprimer le paramètre inutilisé", Justification = "Méthode fixée par l'Interface IServiceIdentityProviderCallBack")]
    public void OnFaulted(string libelle)
        {
        }

    /// <summary>
    /// Each callback first calls TesterSiIdPNestPasEnChargement with the reported configuration
    /// and, when it returns false, leaves all state unchanged.
    /// </summary>
    public void CallBack_Chargement_Debut(string iD, IConfigurationIdentityProvider configurationIdentityProvider)
        {
        if (!TesterSiIdPNestPasEnChargement(configurationIdentityProvider))
            return;

        // The with expression copies the current info and changes only Etat, so the previous date,
        // duration and counts stay visible during the load.
        InfoChargementCacheIdP = InfoChargementCacheIdP with { Etat = EnumEtatCacheIdentityProvider.EnChargement };
        ProgressionChargementCacheIdP = EnumProgressionChargementCacheIdP.Debut;
        }

    public void CallBack_Chargement_EnCours(string iD, IConfigurationIdentityProvider configurationIdentityProvider, EnumProgressionChargementCacheIdP progression)
        {
        if (!TesterSiIdPNestPasEnChargement(configurationIdentityProvider))
            return;

        InfoChargementCacheIdP = InfoChargementCacheIdP with { Etat = EnumEtatCacheIdentityProvider.EnChargement };
        // Each progress step replaces the progression, which refreshes the formatted summary.
        ProgressionChargementCacheIdP = progression;
        }

    public void CallBack_Chargement_Termine(string iD, IConfigurationIdentityProvider configurationIdentityProvider, InfoChargementCacheIdentityProvider info)
        {
        if (!TesterSiIdPNestPasEnChargement(configurationIdentityProvider))
            return;

        // The final info replaces the whole object, and clearing the progression removes the
        // progression line from the summary.
        InfoChargementCacheIdP = info;
        ProgressionChargementCacheIdP = null;
        }

    public void CallBack_Chargement_EnErreur(string iD, IConfigurationIdentityProvider configurationIdentityProvider, string libelle)
        {
        if (!TesterSiIdPNestPasEnChargement(configurationIdentityProvider))
            return;

        // The progression is cleared in every error case.
        ProgressionChargementCacheIdP = null;

        // A cache already marked Charge keeps that state, so an error during a reload does not
        // hide a loaded cache; EnChargement becomes EnErreur.
        if (EtatCacheIdentityProvider != EnumEtatCacheIdentityProvider.Charge)
            InfoChargementCacheIdP = InfoChargementCacheIdP with { Etat = EnumEtatCacheIdentityProvider.EnErreur };
        }
    #endregion
    }

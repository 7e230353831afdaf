/*
 * Backs the server's administration console window. It loads the saved server configuration
 * through ManagerProjetServer and exposes it as bindable properties and commands. It also
 * installs, starts, stops and uninstalls the Windows service, or runs the service executable
 * directly as a process. Most setters send a change through ServiceConsoleClient when
 * IsCanArreterService is true, and otherwise write it to the local configuration through the
 * manager. RafraichirEtatServiceAsync polls the service state, recomputes the four action flags
 * and connects the console client once the service runs. Journal entries and provider changes are
 * posted through the dispatcher, so the service callbacks and worker tasks that trigger them may
 * run off the UI thread.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

using Dialogs;

using MyCore.FW.Helper;

using MyException.FW.Classe;
using MyException.FW.Interface;

using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;

using GalroVik.RUI.Helper;
using GalroVik.RUI.Traductions;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

using MyIdentity.BI.MyEditeur;
using MyIdentityProvider.Abstraction;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Server.MyEnum;
using MyIdentity.Server.ServicePersistanceLicence;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Service;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.Server;

using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

using MyServer.RPC;
using MyServer.RPC.Helper;
using MyServer.RPC.ServiceConsole;
using MyServer.RUI.Vue.Fenetres;
using MyServer.RUI.VueModele.MyEnum;
using MyServer.RUI.VueModele.Regles;
using MyServer.Service;

using MyTranslation.FW;
using MyTranslation.FW.MyEnum;

namespace MyServer.RUI.VueModele;

/// <summary>
/// View model for the administration console. It is also passed as the callback object to each
/// ServiceConsoleClient it creates, so the service's notifications arrive through the CallBack_
/// methods and OnFaulted below.
/// </summary>
public sealed class ServerVM : ProprieteVueModeleIsValideBaseDC, IServiceConsoleDeconnexionCallBack, IServiceConsoleCallBack
{
    #region Fields

    /// <summary>
    /// Holds the local configuration and the saved secondary server list. Settings changed while
    /// the service is not running are written here.
    /// </summary>
    private readonly ManagerProjetServer _manager;
    /// <summary>
    /// Licence persistence, used for the NFR flag, the active user count and the administration
    /// password whether or not a console client exists.
    /// </summary>
    private readonly IPersistanceLicenceSimple _licenceSimple;
    /// <summary>
    /// While true, each state refresh recomputes the install, uninstall, start and stop flags and
    /// connects to a running service. It is cleared when connecting fails and set again when the
    /// service is stopped from this window.
    /// </summary>
    private bool _isOnInitialisation = true;
    /// <summary>
    /// Process of the service executable, found by VerifierIsendPointActif or started by
    /// DemarrerGRPCAsync. ArreterGRPC kills it.
    /// </summary>
    private Process? _processService;
    private X509Certificate2? _selectedSslCertificat;
    private string _titleWithSujet = string.Empty;
    /// <summary>
    /// Entries shown in the activity journal. They are appended only through Journaliser, on the
    /// dispatcher.
    /// </summary>
    private readonly ObservableCollection<TimedViewModel> _journalItems;
    private readonly ObservableCollection<ServeurSecondaireVM> _serveursSecondairesComplet;
    /// <summary>
    /// Null whenever no connection to the service exists. Commands and CanExecute checks test it
    /// before calling the service.
    /// </summary>
    private ServiceConsoleClient? _serviceConsoleClient;

    private readonly NommableTraduisibleSimpleVM _commandDemarrerLibelle;
    private readonly NommableTraduisibleSimpleVM _commandArreterLibelle;
    private readonly NommableTraduisibleSimpleVM _commandInstallerLibelle;
    private readonly NommableTraduisibleSimpleVM _commandDesinstallerLibelle;
    private NommableTraduisibleSimpleVM? _titleFenetre;

    /// <summary>
    /// Listening port of the service. It is also used to open the console client and to start the
    /// Windows service.
    /// </summary>
    private int _port;
    private bool _isJournalActiviteActif;
    private string _cheminJournalActivite;
    private bool _isNbThreadParETLAutomatique;
    private int _nbThreadsPourETL;
    private int _maxAllowedMemory;
    private string _cheminReferenceMySystem;

    private bool _isSSL;
    /// <summary>
    /// Stores offered for the SSL certificate, each shown with its translated label.
    /// </summary>
    private readonly MyObservableNommableValeurCollection<StoreName> _magasinsSSL;
    /// <summary>
    /// Currently chosen certificate store. It is compared with the saved store to decide whether
    /// the certificate selection still applies.
    /// </summary>
    private StoreName _magasin;
    private X509Certificate2? _certificatSSL;

    /// <summary>
    /// Active licence users read by Initialiser. NFR can be switched on only when this is zero, and
    /// the NFR help message shows it.
    /// </summary>
    private int _countUsersActif;
    private bool _isNFR;
    private bool _isCanArreterService;

    /// <summary>
    /// The three server addresses start from the saved configuration and are then kept in step with
    /// every change made through their properties.
    /// </summary>
    private string _adresseServeurCenter;
    private string _adresseServeurAPI;
    private string _adresseServeurAuthentification;
    private string _serveurPourCenter;
    private int _portPourCenter;
    private bool _isSSLPourCenter;
    /// <summary>
    /// Backing value of IsServiceGRPCLanced. It is true while the service executable runs as a
    /// process of the current user.
    /// </summary>
    private bool _isServiceGRPCLanced;

    /// <summary>
    /// Each command below is created on first access and then reused.
    /// </summary>
    private ICommand? _definirCheminJournalActiviteCommand;
    private ICommand? _definirDossierReferenceCommand;
    private ICommand? _modifierMdpAdminServeurCommand;
    private ICommand? _motDePasseOublieCommand;
    private ICommand? _rechercherCertificatCommand;
    private ICommand? _afficherCertificatCommand;
    private IAsyncCommand? _installerServiceCommand;
    private IAsyncCommand? _desinstallerServiceCommand;
    private IAsyncCommand? _demarrerServiceCommand;
    private IAsyncCommand? _arreterServiceCommand;
    private ICommand? _testerServeurCenterCommand;
    private IAsyncCommand? _testerServeurApiCommand;
    private IAsyncCommand? _testerServeurAuthentificationCommand;
    private ICommand? _ajouterServeurSecondaireCommand;
    private ICommand? _manExCommand;
    private ICommand? _manuelAutoformationCommand;
    private IAsyncCommand? _demarrerGRPCCommand;
    private ICommand? _arreterGRPCCommand;
    private ICommand? _closeWindowCommand;

    #endregion

    /// <summary>
    /// Loads every setting from the saved configuration into the backing fields, builds the
    /// validation rules and starts the certificate lookup. Nothing here contacts the service; that
    /// happens later through RafraichirEtatServiceAsync and Initialiser.
    /// </summary>
    public ServerVM()
    {
        _journalItems = [];

        _manager = new ManagerProjetServer(EnumProduit.Server);
        _licenceSimple = FabriquePersistanceLicence.Fabriquer();

        // The UI language is switched to the saved language before any translated text below is
        // built.
        TraductionManager.ChangerLangue(_manager.ManagerLangue.LangueEnCours.GetCultureInfo());

        Toasters = new ToasterManagerVM();

        ManagerVM = new ManagerProjetServerVM(this, _manager);

        _adresseServeurCenter = _manager.ConfigurationServer.AdresseServeurCenter;
        _adresseServeurAPI = _manager.ConfigurationServer.AdresseServeurAPI;
        _adresseServeurAuthentification = _manager.ConfigurationServer.AdresseServeurAuthentification;

        _cheminReferenceMySystem = _manager.ConfigurationServer.CheminReferenceMySystem;
        _cheminJournalActivite = _manager.ConfigurationServer.CheminJournalActivite;
        _isJournalActiviteActif = _manager.ConfigurationServer.IsJournalActiviteActif;

        _serveurPourCenter = _manager.ConfigurationServer.ServeurPourCenter;
        _portPourCenter = _manager.ConfigurationServer.PortPourCenter;
        _isSSLPourCenter = _manager.ConfigurationServer.IsSSLPourCenter;

        _port = _manager.ConfigurationServer.Port;
        // A saved value of -1 means automatic; the field then shows the default of processor count
        // minus two, at least 1. With 8 processors it shows 6, and with 2 it shows Math.Max(1, 0)
        // = 1.
        _nbThreadsPourETL = _manager.ConfigurationServer.NbThreadsPourETL == -1? Math.Max(1, Environment.ProcessorCount - 2): _manager.ConfigurationServer.NbThreadsPourETL;
        _maxAllowedMemory = _manager.ConfigurationServer.MaxAllowedMemory;
        RegleMaxAllowedMemory = new RegleInformation(() => Traduction.rs_AideMaxAllowedMemory);
        // The automatic flag comes from the raw saved value, not from the adjusted field above.
        _isNbThreadParETLAutomatique = _manager.ConfigurationServer.NbThreadsPourETL == -1;

        _commandDemarrerLibelle = new NommableTraduisibleSimpleVM(() => Traduction.rs_Demarrer);
        _commandArreterLibelle = new NommableTraduisibleSimpleVM(() => Traduction.rs_Arreter);
        _commandInstallerLibelle = new NommableTraduisibleSimpleVM(() => Traduction.rs_Installer);
        _commandDesinstallerLibelle = new NommableTraduisibleSimpleVM(() => Traduction.rs_Desinstaller);
        // AProposDC gets the service version through ObterVersionServeur, which returns null until
        // a console client exists, so the version is refreshed after each connection change.
        APropos = new AProposDC(ObterVersionServeur, _manager.ManagerLangue);
        APropos.MettreAJourVersionServeur();

        LogsActivable = new MyObservableCollectionSimple<LogActivableVM>();

        // Each saved secondary server gets a view model that keeps a reference back to this object
        // for its edit, delete and test actions.
        IEnumerable<ServeurSecondaireVM> serveursSecondairesComplet = _manager.ServeursSecondaires.Select(p => new ServeurSecondaireVM(p, this));

        _serveursSecondairesComplet = new MyObservableCollectionSimple<ServeurSecondaireVM>(serveursSecondairesComplet);

        // The SSL rule reads the selected certificate and IsSSL through delegates, so each
        // Verifier call sees their current values. It is also added to Regles.
        RegleSsl = new RegleSSL(() => SelectedSSLCertificat, () => IsSSL);
        Regles.Add(RegleSsl);

        _magasinsSSL = new MyObservableNommableValeurCollection<StoreName>(EnumStoreNameHelper.GetMagasins().ToList(), p => p.GetLibelle());

        ConfigurationsServerSSL configurationsSSL = _manager.ConfigurationServer.ConfigurationsSSL;
        _isSSL = configurationsSSL.IsSSL;

        // Selects the saved store. If no listed store matches, the setter receives null and
        // returns at once, so _magasin keeps its default value.
        SelectedMagasinSSL = _magasinsSSL.FirstOrDefault(p => p.Valeur == configurationsSSL.Magasin);
        // The saved certificate is searched by subject in the saved store on a worker thread, so
        // the window opens without waiting. If it is found, the certificate property is set from
        // that thread; if not, it stays null.
        if (configurationsSSL.IsSSL)
            _ = Task.Run(() =>
                   {
                       if (_manager.ConfigurationServer.ConfigurationsSSL.Magasin.TryGetCertificateInMagasin(_manager.ConfigurationServer.ConfigurationsSSL.SujetCertificat, out X509Certificate2? cert))
                           SelectedSSLCertificat = cert;
                   });

        // nfr
        RegleIsNFR = new RegleInformation(() => string.Format(Traduction.rs_MessageExplicatifIsNFR, _countUsersActif));

        // If the NFR flag cannot be read, it starts unchecked.
        RetourAvecErreur<bool> retour = _licenceSimple.GetIsNFR();
        if (retour.IsOperationReussie)
            _isNFR = retour.Retour;

        // Lets WPF bindings follow changes to LogsActivable made from threads other than the UI
        // thread. The lock object is not kept in any field.
        BindingOperations.EnableCollectionSynchronization(LogsActivable, new object());
    }

    #region Properties

    internal ObservableCollection<TimedViewModel> GetJournalItems() => _journalItems;

    internal ServiceConsoleClient? GetServiceConsole() => _serviceConsoleClient;

    /// <summary>
    /// Every assignment of the console client goes through here, including clearing it to null on
    /// disconnection or loss of the connection.
    /// </summary>
    private void SetServiceConsole(ServiceConsoleClient? serviceConsole) => _serviceConsoleClient = serviceConsole;

    public ManagerProjetServerVM ManagerVM
    {
        get;
    }

    public AProposDC APropos
    {
        get;
    }

    public RegleBase RegleMaxAllowedMemory
    {
        get;
    }

    public RegleSSL RegleSsl
    {
        get;
    }

    public ToasterManagerVM Toasters
    {
        get;
    }

    public MyObservableCollectionSimple<LogActivableVM> LogsActivable
    {
        get; set;
    }

    public NommableTraduisibleSimpleVM LibelleDemarrer { get => _commandDemarrerLibelle; }
    public NommableTraduisibleSimpleVM LibelleArreter { get => _commandArreterLibelle; }
    public NommableTraduisibleSimpleVM LibelleInstaller { get => _commandInstallerLibelle; }
    public NommableTraduisibleSimpleVM LibelleDesinstaller { get => _commandDesinstallerLibelle; }

    #region VersionProduit

    public static string VersionProduit => Traduction.rs_Version + " " + Editeur.VersionComplete;

    #endregion

    #region OngletSelected

    public EnumServerManagerMenuItem OngletSelected
    {
        get;
        set
        {
            field = value;
            OnPropertyChanged(nameof(OngletSelected));
        }
    }

    #endregion

    #region NomService

    public string NomService => Editeur.GetLibelle(EditeurRUI.Produit);

    #endregion

    #region TitreFenetre

    /// <summary>
    /// Built once. IsServiceGRPCLanced calls UpdateLibelle on it when the gRPC state changes.
    /// </summary>
    public NommableTraduisibleSimpleVM TitreFenetre => _titleFenetre ??= new NommableTraduisibleSimpleVM(() => $"{NomService} - {Traduction.rs_ConsoleAdministration}");

    #endregion

    #region Port

    public string Port
    {
        get => _port.ToString();
        set
        {
            // conversion
            if (int.TryParse(value, out int port))
            {
                // A valid number is stored and saved at once, even while the service runs. The two
                // messages only warn that the authentication server configuration files, or a
                // running service, must follow the new port. Text such as "80a" leaves the port
                // unchanged and shows rs_PortInvalide.
                _port = port;
                _manager.ConfigurationServer.Port = port;
                _manager.EnregistrerConfiguration();

                if (!string.IsNullOrWhiteSpace(_manager.ConfigurationServer.AdresseServeurAuthentification))
                    Prompt.ShowInformation(Traduction.rs_ModifPortNecessiteChangementFichiersConfiguration);

                if (IsCanArreterService)
                    Prompt.ShowInformation(Traduction.rs_ModifPortNecessiteRedemarageService);
            }
            else
                Prompt.ShowInformation(Traduction.rs_PortInvalide);
            // Raised in both branches, so a rejected entry is replaced by the stored port in the
            // bound text.
            OnPropertyChanged(nameof(Port));
        }
    }

    #endregion

    #region ServeursSecondaires

    public ObservableCollection<ServeurSecondaireVM> ServeursSecondaires => _serveursSecondairesComplet;

    #endregion

    #endregion

    /// <summary>
    /// Reads the active user count from licence persistence. For example, 3 active users gives
    /// CanActiverNFR false and an NFR message built with 3. If the read fails, CanActiverNFR keeps
    /// its previous value and the rule is not checked again.
    /// </summary>
    public void Initialiser()
    {
        RetourAvecErreur<int> retour = _licenceSimple.GetCountUsersActif();

        if (retour.IsOperationReussie)
        {
            _countUsersActif = retour.Retour;
            CanActiverNFR = _countUsersActif == 0;

            RegleIsNFR.Verifier();
        }
    }

    /// <summary>
    /// Adds the entry on the dispatcher at ContextIdle priority, after pending UI work. This lets
    /// it be called from worker tasks, from service callbacks and as the progress delegate passed
    /// to DemarrerService.
    /// </summary>
    public void Journaliser(string message) => MyAppDispatcherHelper.BeginInvoquer(() => _journalItems.Add(new TimedViewModel(message)), DispatcherPriority.ContextIdle);

    /// <summary>
    /// Polls the service status until it is no longer transitional. The body runs at least once,
    /// and each pass waits one second after its check, including the last one.
    /// </summary>
    public async Task RafraichirEtatServiceAsync()
    {
        do
        {
            ServiceControllerStatus? status = await MyServiceHelper.GetServiceStatusAsync();
            await InitialiserEtatServiceAsync(status);
            await Task.Delay(1000);
        }
        while (IsEtatTransitoire);
    }

    private async Task InitialiserEtatServiceAsync(ServiceControllerStatus? status)
    {
        // While the status is transitional, EtatService keeps the text set earlier, such as the
        // transition text set by the command that started it.
        IsEtatTransitoire = MyServiceHelper.IsServiceEnTransition(status);

        if (!IsEtatTransitoire)
        {
            // A null status means no service is installed.
            if (!status.HasValue)
                EtatService = new NommableTraduisibleSimpleVM(() => Traduction.rs_AucunService);
            else
                EtatService = new NommableTraduisibleSimpleVM(status.Value.GetTraduction());
        }

        // The flags are recomputed only while _isOnInitialisation is true; otherwise they keep
        // their earlier values.
        if (_isOnInitialisation)
        {
            // No status enables only install. Stopped enables uninstall and start. Running enables
            // stop and connects the console client. A transitional status disables all four.
            IsCanInstallerService = !IsEtatTransitoire && !status.HasValue;
            IsCanDesinstallerService = !IsEtatTransitoire && (ServiceControllerStatus.Stopped == status);
            IsCanDemarrerService = !IsEtatTransitoire && (ServiceControllerStatus.Stopped == status);
            IsCanArreterService = !IsEtatTransitoire && (ServiceControllerStatus.Running == status);

            if (IsCanArreterService)
                await ConnecterAuServiceDistantAsync(true);
        }
    }

    /// <summary>
    /// Returns true at once when no console client exists. Otherwise it repeats
    /// IsAutoriserFermeture_ while that returns null. Null means users were just asked to
    /// disconnect, so the checks and the question run again with fresh data.
    /// </summary>
    public bool IsAutoriserFermeture()
    {
        if (GetServiceConsole() == null) return true;

        bool? result;

        do
        {
            result = IsAutoriserFermeture_();
        }
        while (result == null);

        return result.Value;
    }

    /// <summary>
    /// Returns true to allow closing or stopping, false to refuse, and null to ask again. If either
    /// query to the service fails, the error is shown and closing is allowed.
    /// </summary>
    private bool? IsAutoriserFermeture_()
    {
        string message = string.Empty;
        string messageDetail = string.Empty;

        // test des opérations serveur
        RetourAvecErreur<OperationsEnCours> retourOperationEnCours = GetServiceConsole()!.IsOperationsEnCours();

        if (!retourOperationEnCours.TryGetRetour(out OperationsEnCours? operationEnCours))
        {
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_ErreurGrpcPort9089, retourOperationEnCours.DetailErreur), string.Empty);
            return true;
        }

        if (operationEnCours.IsOperationEnCours)
        {
            message = Traduction.rs_DesOperationsSontEnCours;
            messageDetail = operationEnCours.Message;
        }

        // test connexion utilisateurs
        RetourAvecErreur<OperationsEnCours> retourConnexionUtilisateurs = GetServiceConsole()!.IsUtilisateurConnected();

        if (!retourConnexionUtilisateurs.TryGetRetour(out OperationsEnCours? connexionUtilisateurs))
        {
            Prompt.ShowRetourAvecErreur(retourConnexionUtilisateurs, string.Empty);
            return true;
        }

        if (connexionUtilisateurs.IsOperationEnCours)
        {
            if (message != string.Empty)
                message += Environment.NewLine;

            // Each user is counted once by name: tasks for users A, A and B give 2.
            int cpt = connexionUtilisateurs.TachesEnCours.Select(p => p.Jeton.NomUtilisateur).Distinct().Count();
            message += string.Format(Traduction.rs_DesUtilisateursConnecteds, cpt);

            if (messageDetail != string.Empty)
                messageDetail += Environment.NewLine;

            messageDetail += connexionUtilisateurs.Message;
        }

        // With no running operations and no connected users, closing is allowed without asking.
        if (!operationEnCours.IsOperationEnCours && !connexionUtilisateurs.IsOperationEnCours)
            return true;

        // The extra button, labelled with rs_PrevenirUtilisateurs, is offered only when users are
        // connected.
        EnumBoutonsDialog boutons = retourConnexionUtilisateurs.Retour.IsOperationEnCours ? EnumBoutonsDialog.OKCancelAutre : EnumBoutonsDialog.OKCancel;
        EnumDialogResult retour = Prompt.ShowMessage(message + Environment.NewLine
                                                     + string.Format(Traduction.rs_VoulezVousFermerServer, Editeur.GetLibelle(EnumProduit.Server)),
                                                     EnumCustomDialogIcons.Question,
                                                     boutons,
                                                     null,
                                                     messageDetail,
                                                     false,
                                                     false,
                                                     null,
                                                     Traduction.rs_PrevenirUtilisateurs);
        switch (retour)
        {
            // Accepting first asks the service to stop running operations, then allows closing.
            case EnumDialogResult.OK:
            case EnumDialogResult.Yes:

                // attente a I'arret
                if (retourOperationEnCours.Retour.IsOperationEnCours)
                    GetServiceConsole()!.ArreterOperations();

                return true;

            case EnumDialogResult.Cancel:
            case EnumDialogResult.No:
                return false;

            // prévenir
            case EnumDialogResult.Autre:
                // Asks connected users to disconnect, then returns null so IsAutoriserFermeture
                // repeats the checks and the question.
                GetServiceConsole()!.DemanderUtilisateurDeconnecter();
                Prompt.ShowInformation(Traduction.rs_UtilisateursPrevenuDeVotreSouhaitDArret);
                return null;
        }

        // Any other dialog result allows closing.
        return true;
    }

    /// <summary>
    /// Leaves an existing client untouched. If the Windows service is running, a client is opened
    /// on _port with the current IsSSL; otherwise the gRPC process check is used. At the end, the
    /// logs list is rebuilt whenever a client exists.
    /// </summary>
    public async Task ConnecterAuServiceDistantAsync(bool isEnvoyerDiagnostics)
    {
        if (GetServiceConsole() == null)
        {
            ServiceControllerStatus? status = await MyServiceHelper.GetServiceStatusAsync();

            if (status == ServiceControllerStatus.Running)
            {
                try
                {
                    SetServiceConsole(new ServiceConsoleClient(_port, IsSSL, this));
                    GetServiceConsole()!.Initialiser();
                }
                catch (Exception ex)
                {
                    // After a failed connection, later refreshes no longer recompute the action
                    // flags or reconnect until the service is stopped from this window.
                    _isOnInitialisation = false;
                    Prompt.ShowException(ex, true, Traduction.rs_LeServiceEstPasCorrectementLanceMerciRedemarrer);
                }

                APropos.MettreAJourVersionServeur();

                // Marks the secondary servers that the service reports as connected. This runs on
                // a worker thread.
                await BiderAuServiceInterneAsync();

                try
                {
                    // The local diagnostics settings are sent only when requested and only if a
                    // client exists. Errors while sending them are ignored.
                    if (isEnvoyerDiagnostics && GetServiceConsole() != null)
                    {
                        GetServiceConsole()!.SetIsDiagnosticsActif(Diagnostics.IsActif);
                        GetServiceConsole()!.SetIsInsererValeurDansETL(Diagnostics.IsInsererValeurDansETL);
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // If the Windows service is not running, this looks for the service executable
                // running as a process of the current user and connects to it when found.
                ConnecterSiServiceGRPCLance();
            }
        }

        if (GetServiceConsole() != null)
            OnServiceConsoleClientChange();
    }

    public void OnServiceConsoleClientChange()
    {
        // The list is cleared first, so it stays empty after a disconnection. Only log types that
        // the administrator may set, as reported by the service, are added back.
        LogsActivable.Clear();
        // reset
        if (GetServiceConsole() != null)
        {
            // contenu
            if (GetServiceConsole()!.GetListeDeLogActivable().TryGetRetour(out List<LogActivable>? listeDeLogActivable))
            {
                List<LogActivableVM> listeVM = listeDeLogActivable.Where(p => p.TypeJournal.IsParametrableParAdministrateur()).Select(CreerVueModeleAvecValeur).ToList();
                LogsActivable.AddRange(listeVM);
            }
        }

        APropos.MettreAJourVersionServeur();
    }

    private LogActivableVM CreerVueModeleAvecValeur(LogActivable logActivable) => new LogActivableVM(GetServiceConsole(), logActivable);

    /// <summary>
    /// Closes the connection, forgets the client and empties the logs list. Does nothing when no
    /// client exists.
    /// </summary>
    public void DeconnecterDuService()
    {
        if (GetServiceConsole() == null) return;

        GetServiceConsole()!.Deconnecter();
        SetServiceConsole(null);

        OnServiceConsoleClientChange();
    }

    /// <summary>
    /// Returns false when the service is not installed, is stopped, or has no client. With a
    /// client, it returns true when a query to the service fails or when operations are running or
    /// users are connected, and false otherwise.
    /// </summary>
    public bool CanStop()
    {
        ServiceControllerStatus? status = MyServiceHelper.GetServiceStatus();

        if (!status.HasValue) return false;
        if (status.Value == ServiceControllerStatus.Stopped) return false;
        if (GetServiceConsole() == null) return false;

        if (!GetServiceConsole()!.IsOperationsEnCours().TryGetRetour(out OperationsEnCours? operationEnCours)) return true;
        if (operationEnCours.IsOperationEnCours) return true;

        if (!GetServiceConsole()!.IsUtilisateurConnected().TryGetRetour(out OperationsEnCours? connexionUtilisateurs)) return true;
        if (connexionUtilisateurs.IsOperationEnCours) return true;

        return false;
    }

    #region JournalActivite

    public bool IsJournalActiviteActif
    {
        get => _isJournalActiviteActif;
        // Turning the journal on with no path first asks for a folder; cancelling leaves the
        // setting unchanged. While the service runs the change goes through the client, otherwise
        // to the local configuration. The field is updated in both cases.
        set
        {
            bool isValide = true;

            if (value && string.IsNullOrEmpty(CheminJournalActivite))
            {
                if (Prompt.ShowFolderBrowserDialog(Traduction.rs_CheminJournalActivite, out string chemin, CheminJournalActivite) == EnumDialogResult.OK)
                    SetCheminJournalActivite(chemin);
                else
                    isValide = false;
            }

            if (isValide)
            {
                if (IsCanArreterService)
                {
                    GetServiceConsole()?.SetIsJournalActiviteActif(value);
                }
                else _manager.SetIsJournalActiviteActif(value);

                _isJournalActiviteActif = value;
            }
            // Raised even when the change is refused, so the bound checkbox returns to the stored
            // value.
            OnPropertyChanged(nameof(IsJournalActiviteActif));
        }
    }

    public ICommand DefinirCheminJournalActiviteCommand => _definirCheminJournalActiviteCommand ??= new DelegateCommand(DefinirCheminJournalActivite);

    private void DefinirCheminJournalActivite()
    {
        if (Prompt.ShowFolderBrowserDialog(Traduction.rs_CheminJournalActivite, out string chemin, CheminJournalActivite) == EnumDialogResult.OK)
            CheminJournalActivite = chemin;
    }

    /// <summary>
    /// Same routing as the other settings: the running service through the client (skipped when no
    /// client exists), otherwise the manager. The path is stored and shown either way.
    /// </summary>
    private void SetCheminJournalActivite(string chemin)
    {
        if (IsCanArreterService)
        {
            GetServiceConsole()?.SetCheminJournalActivite(chemin);
        }
        else _manager.SetCheminJournalActivite(chemin);

        _cheminJournalActivite = chemin;
        OnPropertyChanged(nameof(CheminJournalActivite));
    }

    public string CheminJournalActivite
    {
        get => _cheminJournalActivite;
        set => SetCheminJournalActivite(value);
    }

    #endregion

    #region NbThreadsPourETL

    public bool IsNbThreadParETLAutomatique
    {
        get => _isNbThreadParETLAutomatique;
        // In both directions the thread count is reset to the default of processor count minus
        // two, at least 1. Checking saves -1, meaning automatic. Unchecking saves that default
        // explicitly, for example 6 on an 8-processor machine.
        set
        {
            _isNbThreadParETLAutomatique = value;
            OnPropertyChanged(nameof(IsNbThreadParETLAutomatique));

            _nbThreadsPourETL = Math.Max(1, Environment.ProcessorCount - 2);
            OnPropertyChanged(nameof(NbThreadsPourETL));

            if (value)
            {
                EnregistrerNbThreadsPourETL(-1);
                return;
            }
            EnregistrerNbThreadsPourETL(_nbThreadsPourETL);
        }
    }

    public int NbThreadsPourETL
    {
        get => _nbThreadsPourETL;
        set
        {
            // The value is sent or saved before the field changes. No range check is made here.
            EnregistrerNbThreadsPourETL(value);
            _nbThreadsPourETL = value;
            OnPropertyChanged(nameof(NbThreadsPourETL));
        }
    }

    /// <summary>
    /// Returns right after the client call, so the local configuration is not written while the
    /// service runs.
    /// </summary>
    private void EnregistrerNbThreadsPourETL(int nbThreads)
    {
        if (IsCanArreterService)
        {
            GetServiceConsole()?.SetNbThreadsPourETL(nbThreads);
            return;
        }
        _manager.SetNbThreadPourETL(nbThreads);
    }

    #endregion

    #region MaxAllowedMemory

    public int MaxAllowedMemory
    {
        get => _maxAllowedMemory;
        set
        {
            EnregistrerMaxAllowedMemory(value);
            _maxAllowedMemory = value;
            OnPropertyChanged(nameof(MaxAllowedMemory));
        }
    }

    /// <summary>
    /// Same routing as the thread count. The value is passed on as entered.
    /// </summary>
    private void EnregistrerMaxAllowedMemory(int maxAllowedMemory)
    {
        if (IsCanArreterService)
        {
            GetServiceConsole()?.SetMaxAllowedMemory(maxAllowedMemory);
            return;
        }
        _manager.SetMaxAllowedMemory(maxAllowedMemory);
    }

    #endregion

    #region CheminReferenceMySystem

    public ICommand DefinirDossierReferenceCommand => _definirDossierReferenceCommand ??= new DelegateCommand(DefinirDossierReference);

    private void DefinirDossierReference()
    {
        if (Prompt.ShowFolderBrowserDialog(Traduction.rs_CheminProjetLocal, out string chemin, CheminReferenceMySystem) == EnumDialogResult.OK)
            CheminReferenceMySystem = chemin;
    }

    /// <summary>
    /// Same routing as the journal path: a running service gets the folder through the client,
    /// otherwise the manager saves it.
    /// </summary>
    private void SetCheminReferenceMySystem(string chemin)
    {
        if (IsCanArreterService)
        {
            GetServiceConsole()?.SetCheminReferenceMySystem(chemin);
        }
        else _manager.SetCheminReferenceMySystem(chemin);

        _cheminReferenceMySystem = chemin;
        OnPropertyChanged(nameof(CheminReferenceMySystem));
    }

    public string CheminReferenceMySystem
    {
        get => _cheminReferenceMySystem;
        set => SetCheminReferenceMySystem(value);
    }

    #endregion

    #region MotDePasseAdminServeur

    public ICommand ModifierMdpAdminServeurCommand => _modifierMdpAdminServeurCommand ??= new DelegateCommand(ModifierMdpAdminServeur);

    /// <summary>
    /// Saves the encrypted password from the form only when the form closes successfully. A failure
    /// to save is shown to the user. The form gets true here and false in MotDePasseOublie.
    /// </summary>
    private void ModifierMdpAdminServeur()
    {
        FormMotDePasseAdminServeur form = new FormMotDePasseAdminServeur(true);

        if (WindowManager.ShowWindow(form, form))
        {
            RetourAvecErreur retour = _licenceSimple.SetPasswordAdministrationServeur(form.PasswordCrypted);
            if (!retour.IsOperationReussie)
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
        }
    }

    public ICommand MotDePasseOublieCommand => _motDePasseOublieCommand ??= new DelegateCommand(MotDePasseOublie);

    /// <summary>
    /// A typed temporary password is accepted when MyDES, keyed with today's date in invariant
    /// format, decrypts it to the default password from ConstanteSQLiteLicence. Any exception
    /// during decryption counts as a wrong password. Because the key is the current date, the same
    /// text decrypts differently on another day.
    /// </summary>
    private void MotDePasseOublie()
    {
        if (!Prompt.ShowInputDialog(Traduction.rs_MotDePasseProvisoire, Traduction.rs_MotDePasseProvisoireTitle, null, out string motDePasse, Traduction.rs_MotDePasseProvisoireExplication))
            return;

        bool isValide = false;
        try
        {
            isValide = MyDES.DeCrypter(motDePasse, DateTime.Today.ToString(CultureInfo.InvariantCulture)) == ConstanteSQLiteLicence.GetPasswordDefaut();
        }
        catch
        {
            isValide = false;
        }

        if (isValide)
        {
            FormMotDePasseAdminServeur form = new FormMotDePasseAdminServeur(false);

            if (WindowManager.ShowWindow(form, form))
            {
                RetourAvecErreur retour = _licenceSimple.SetPasswordAdministrationServeur(form.PasswordCrypted);
                if (!retour.IsOperationReussie)
                    Prompt.ShowRetourAvecErreur(retour, string.Empty);
            }
        }
        else
            Prompt.ShowWarning(Traduction.rs_MotDePasseFaux);
    }

    #endregion

    #region ConfigurationSSL

    #region IsSSL

    public bool IsSSL
    {
        get => _isSSL;
        set
        {
            // The rule is checked again before saving, because MettreConfigurationSSLDansManager
            // saves nothing while the rule fails.
            _isSSL = value;
            OnPropertyChanged(nameof(IsSSL));

            RegleSsl.Verifier();
            MettreConfigurationSSLDansManager();
        }
    }

    #endregion

    #region MagasinsSSL

    public MyObservableNommableValeurCollection<StoreName> MagasinsSSL => _magasinsSSL;

    #endregion

    #region SelectedMagasinSSL

    public NommableValeurVM<StoreName>? SelectedMagasinSSL
    {
        // The entry is looked up from _magasin on each read.
        get => MagasinsSSL.FirstOrDefault(p => p.Valeur == _magasin);
        set
        {
            if (value == null) return;
            _magasin = value.Valeur;
            OnPropertyChanged(nameof(SelectedMagasinSSL));

            RegleSsl.Verifier();

            // Choosing a store other than the saved one clears the certificate selection.
            if (_manager.ConfigurationServer.ConfigurationsSSL.Magasin == _magasin)
            {
                SelectedSSLCertificat = _selectedSslCertificat;
            }
            else SelectedSSLCertificat = null;
        }
    }

    #endregion

    #region SelectedSSLCertificat

    public X509Certificate2? SelectedSSLCertificat
    {
        get => _certificatSSL;
        // Set only by this class: from the background lookup, from a store change and from
        // RechercherCertificat. Null updates the display and the rule but is not saved, so the
        // saved subject stays until another certificate is chosen.
        private set
        {
            _certificatSSL = value;
            OnPropertyChanged(nameof(SelectedSSLCertificat));
            OnPropertyChanged(nameof(Sujet));
            OnPropertyChanged(nameof(ValiditeCertificat));

            RegleSsl.Verifier();

            if (value == null) return;

            MettreConfigurationSSLDansManager();
        }
    }

    #endregion

    #region Sujet

    public string Sujet
    {
        // Shows the certificate's friendly name when it has one, otherwise its subject without a
        // leading "CN=" in any case. "CN=host01" gives "host01"; "O=Org, CN=x" is shown unchanged.
        // With no certificate, the same prefix rule applies to _titleWithSujet.
        get
        {
            string sujet = _titleWithSujet;
            if (_certificatSSL != null)
            {
                string nomConvivial = _certificatSSL.FriendlyName;
                if (!string.IsNullOrEmpty(nomConvivial))
                    return nomConvivial;

                sujet = _certificatSSL.Subject;
            }

            if (!sujet.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
                return sujet;

            return sujet.Substring(3);
        }
        private set => _titleWithSujet = value;
    }

    #endregion

    #region ValiditeCertificat

    /// <summary>
    /// Validity start and end in the current culture's short date format; empty when no certificate
    /// is selected.
    /// </summary>
    public string ValiditeCertificat => _certificatSSL != null ? $"{_certificatSSL.NotBefore:d} - {_certificatSSL.NotAfter:d}" : string.Empty;

    #endregion

    #region Commands

    public ICommand RechercherCertificatCommand => _rechercherCertificatCommand ??= new DelegateCommand(RechercherCertificat);

    /// <summary>
    /// Lists every certificate of the selected store for the local machine, and warns when the
    /// store is empty. The current certificate is preselected if it is in the list, otherwise the
    /// first one.
    /// </summary>
    private void RechercherCertificat()
    {
        X509Store store = new X509Store(_magasin, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadOnly);

        X509Certificate2[] storeCertificates = store.Certificates.OfType<X509Certificate2>().ToArray();
        if (storeCertificates.Length == 0)
        {
            Prompt.ShowWarning(string.Format(Traduction.rs_AucunCertificatDansMagasin0, _magasin));
            return;
        }

        X509Certificate2 default_ = storeCertificates.FirstOrDefault(p => p.Equals(_certificatSSL)) ?? storeCertificates.First();

        if (Prompt.ShowSelectionBox(out X509Certificate2? result, Traduction.rs_RechercherCertificat, Traduction.rs_VeuillezSelectionnerUnCertificat, Traduction.rs_OK, 500, GetCertificatDisplayName, default_, storeCertificates) == EnumDialogResult.OK)
        {
            SelectedSSLCertificat = result;
        }
    }

    #region Methods

    /// <summary>
    /// A certificate with no friendly name and subject "CN=host01" gives "CN=host01 (from:
    /// &lt;start&gt; to: &lt;end&gt;) (&lt;thumbprint&gt;)", with dates in the current short date
    /// format.
    /// </summary>
    internal static string GetCertificatDisplayName(X509Certificate2 x509Certificate2)
    {
        string nom = string.Empty;
        if (!string.IsNullOrEmpty(x509Certificate2.FriendlyName))
        {
            nom += x509Certificate2.FriendlyName;
        }
        else nom += x509Certificate2.Subject;

        nom += $" (from: {x509Certificate2.NotBefore:d} to: {x509Certificate2.NotAfter:d})";
        nom += $" ({x509Certificate2.Thumbprint})";
        return nom;
    }

    #endregion

    public ICommand AfficherCertificatCommand => _afficherCertificatCommand ??= new DelegateCommand(AfficherCertificat);

    private void AfficherCertificat()
    {
        if (_certificatSSL == null)
        {
            Prompt.ShowMessage(Traduction.rs_CertificatSSLPasRetrouveSelectionnezDeNouveauPourAfficher, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.OK);
            return;
        }
        // The main window of the current process owns the certificate dialog.
        X509Certificate2UI.DisplayCertificate(_certificatSSL, Process.GetCurrentProcess().MainWindowHandle);
    }

    /// <summary>
    /// Saves nothing while the SSL rule fails. Otherwise it compares IsSSL, the subject (ignoring
    /// case) and the store with the saved values. With no selected certificate the saved subject is
    /// reused, so changing only IsSSL is still saved. Only an actual change is written, and a
    /// running service triggers a restart notice.
    /// </summary>
    private void MettreConfigurationSSLDansManager()
    {
        ConfigurationsServerSSL configurationsServerSsl = _manager.ConfigurationServer.ConfigurationsSSL;
        bool isSSL = configurationsServerSsl.IsSSL;

        if (!RegleSsl.IsRespected) return;

        string subject = configurationsServerSsl.SujetCertificat;
        StoreName storeName = configurationsServerSsl.Magasin;

        if (isSSL == IsSSL && string.Equals(subject, _certificatSSL?.Subject ?? subject, StringComparison.OrdinalIgnoreCase) && storeName == _magasin)
            return;

        configurationsServerSsl.IsSSL = IsSSL;
        configurationsServerSsl.SujetCertificat = _certificatSSL?.Subject ?? subject;
        configurationsServerSsl.Magasin = _magasin;

        _manager.EnregistrerConfiguration();

        if (IsCanArreterService)
            Prompt.ShowInformation(Traduction.rs_ModifSSLNecessiteRedemarageService);
    }

    #endregion

    #endregion

    #region IsNFR

    public bool CanActiverNFR { get; private set; }

    public RegleInformation RegleIsNFR { get; }

    public bool IsNFR
    {
        get => _isNFR;
        // While the service runs the change goes through the client, otherwise to licence
        // persistence. A failure shows the error and keeps the old value. If the service runs but
        // no client exists, the call yields null and the new value is kept.
        set
        {

            RetourAvecErreur? retour = IsCanArreterService ? GetServiceConsole()?.SetIsNFR(value) : _licenceSimple.SetIsNFR(value);

            if (retour != null && !retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
            }
            else
            {
                _isNFR = value;
                OnPropertyChanged(nameof(IsNFR));
            }
        }
    }

    #endregion

    #region Service

    #region IsCanInstallerService

    public bool IsCanInstallerService
    {
        get;
        set
        {
            field = value;
            OnPropertyChanged(nameof(IsCanInstallerService));
        }
    }

    #endregion

    #region IsCanDesinstallerService

    public bool IsCanDesinstallerService
    {
        get;
        set
        {
            field = value;
            OnPropertyChanged(nameof(IsCanDesinstallerService));
        }
    }

    #endregion

    #region IsCanDemarrerService

    public bool IsCanDemarrerService
    {
        get;
        set
        {
            field = value;
            OnPropertyChanged(nameof(IsCanDemarrerService));
        }
    }

    #endregion

    #region IsCanArreterService

    public bool IsCanArreterService
    {
        get => _isCanArreterService;
        // Setters in this class use this flag to choose between sending a change to the service
        // and writing the local configuration. It also drives IsBoutonsProjetActives, which
        // mirrors it; IsServiceGRPCLanced writes the backing field directly.
        set
        {
            _isCanArreterService = value;
            OnPropertyChanged(nameof(IsBoutonsProjetActives));
            OnPropertyChanged(nameof(IsCanArreterService));
        }
    }

    #endregion

    #region IsBoutonsActives

    public bool IsBoutonsProjetActives => IsCanArreterService;

    #endregion

    #region EtatService

    public NommableTraduisibleSimpleVM EtatService
    {
        get;
        private set
        {
            // Notification is skipped only when the same instance is assigned again.
            if (field == value) return;

            field = value;
            OnPropertyChanged(nameof(EtatService));
        }
    }

    #endregion

    #region IsEtatTransitoire

    public bool IsEtatTransitoire
    {
        get;
        // RafraichirEtatServiceAsync keeps polling while this is true.
        set
        {
            field = value;
            OnPropertyChanged(nameof(IsEtatTransitoire));
        }
    }

    #endregion

    #region InstallerServiceCommand

    public IAsyncCommand InstallerServiceCommand => _installerServiceCommand ??= new DelegateCommandAsync(InstallerServiceAsync);

    private async Task InstallerServiceAsync(CancellationToken cancellationToken)
    {
        Journaliser(Traduction.rs_InstallationService);

        // etat transition
        IsEtatTransitoire = true;
        // All four flags are cleared and a transition text is shown before the work starts.
        // DoEvents then lets the window repaint before the login window opens.
        IsCanInstallerService = false;
        IsCanDesinstallerService = false;
        IsCanDemarrerService = false;
        IsCanArreterService = false;
        EtatService = new NommableTraduisibleSimpleVM(() => Traduction.rs_TranstioninstallationService);

        ThreadingHelper.DoEvents();

        InstallerService();

        // Polling continues until the newly installed service leaves its transitional status.
        await RafraichirEtatServiceAsync();
    }

    public static void InstallerService()
    {
        // Installation runs from the login window, which gets MyServiceHelper.InstallationService
        // as its action and is shown through WindowManager.
        FormLogin form = new FormLogin(MyServiceHelper.InstallationService);
        WindowManager.ShowWindow(form, form);
    }

    #endregion

    #region DesinstallerServiceCommand

    public IAsyncCommand DesinstallerServiceCommand => _desinstallerServiceCommand ??= new DelegateCommandAsync(DesinstallerServiceAsync);

    private async Task DesinstallerServiceAsync(CancellationToken cancellationToken)
    {
        Journaliser(Traduction.rs_DesinstallationService);

        // etat transition
        IsEtatTransitoire = true;
        // Same transitional setup as installation, with the uninstall text.
        IsCanInstallerService = false;
        IsCanDesinstallerService = false;
        IsCanDemarrerService = false;
        IsCanArreterService = false;
        EtatService = new NommableTraduisibleSimpleVM(() => Traduction.rs_TransitionDesinstallationService);

        ThreadingHelper.DoEvents();

        // Uninstalling runs on a worker thread. A failure adds its message and detail to the
        // journal, and the state is still refreshed.
        IRetourAvecErreur retour = await Task.Run(() => MyServiceHelper.DesinstallerService());

        if (!retour.IsOperationReussie)
        {
            Journaliser($"{retour.MessageErreur}{Environment.NewLine}{retour.DetailErreur}");
        }

        await RafraichirEtatServiceAsync();
    }

    #endregion

    #region DemarrerServiceCommand

    public IAsyncCommand DemarrerServiceCommand => _demarrerServiceCommand ??= new DelegateCommandAsync(DemarrerServiceAsync);

    private async Task DemarrerServiceAsync(CancellationToken cancellationToken)
    {
        Journaliser(Traduction.rs_ServiceEnCoursDemarrage);
        // etat transition
        IsEtatTransitoire = true;
        // Same transitional setup as installation, with the start text.
        IsCanInstallerService = false;
        IsCanDesinstallerService = false;
        IsCanDemarrerService = false;
        IsCanArreterService = false;
        EtatService = new NommableTraduisibleSimpleVM(() => Traduction.rs_TransitioningDemarrageService);

        // With SSL on, a failing SSL rule stops the start early. The activity is logged for the
        // server product, the rule's description goes to the journal, and the refresh recomputes
        // the flags.
        if (IsSSL)
        {
            RegleSsl.Verifier();
            if (!RegleSsl.IsRespected)
            {
                ServiceProjetsServeur.JournaliserActivite(EnumTypeActivite.ConnexionSSLNotOperational, new Jeton(null, null, EnumProduit.Server), string.Empty);
                Journaliser(RegleSsl.Description!);
                await RafraichirEtatServiceAsync();
                return;
            }
        }

        ThreadingHelper.DoEvents();

        // Starting runs on a worker thread. Progress messages come back through Journaliser, which
        // posts them to the dispatcher.
        RetourAvecErreur retour = await Task.Run(DemarrerService);

        if (!retour.IsOperationReussie)
        {
            Journaliser($"{retour.MessageErreur}{Environment.NewLine}{retour.DetailErreur}");
        }
        else
            Journaliser(Traduction.rs_ServiceDemarre);

        await RafraichirEtatServiceAsync();
    }

    /// <summary>
    /// Passes the port as the text returned by the Port property.
    /// </summary>
    private RetourAvecErreur DemarrerService() => MyServiceHelper.DemarrerService(Port, Journaliser);

    #endregion

    #region ArreterServiceCommand

    public IAsyncCommand ArreterServiceCommand => _arreterServiceCommand ??= new DelegateCommandAsync(ArreterServiceAsync);

    private async Task ArreterServiceAsync(CancellationToken cancellationToken)
    {
        // Stopping needs the same confirmation as closing the window. Refusing leaves everything
        // unchanged.
        if (IsAutoriserFermeture())
        {
            Journaliser(Traduction.rs_ArretService);

            // etat transition
            IsEtatTransitoire = true;
            // All four flags are cleared and _isOnInitialisation is set back to true, so the final
            // refresh recomputes them even after an earlier failed connection.
            IsCanInstallerService = false;
            IsCanDesinstallerService = false;
            IsCanDemarrerService = false;
            IsCanArreterService = false;

            // arret etat initialisation
            _isOnInitialisation = true;

            EtatService = new NommableTraduisibleSimpleVM(() => Traduction.rs_TransitionArretService);

            // The connection is closed before the service stops, so the client is already null
            // when the refresh reads the new state.
            ThreadingHelper.DoEvents();

            // on deconnecte d'abord
            DeconnecterDuService();

            // arret du service
            RetourAvecErreur retour = await Task.Run(() => MyServiceHelper.ArreterService());

            // A failure to stop is added to the journal, and the state is refreshed anyway.
            if (!retour.IsOperationReussie)
            {
                Journaliser($"{retour.MessageErreur}{Environment.NewLine}{retour.DetailErreur}");
            }

            await RafraichirEtatServiceAsync();
        }
    }

    #endregion

    #endregion

    #region Connection serveur

    #region AdresseServeurCenter

    public string AdresseServeurCenter
    {
        get => _adresseServeurCenter;
        set
        {
            // Same routing as the other settings. The three address setters store the value
            // without any check.
            if (IsCanArreterService)
            {
                GetServiceConsole()?.SetAdresseServeurCenter(value);
            }
            else _manager.SetAdresseServeurCenter(value);

            _adresseServeurCenter = value;
            OnPropertyChanged(nameof(AdresseServeurCenter));
        }
    }

    #endregion

    #region AdresseServeurAPI

    public string AdresseServeurAPI
    {
        get => _adresseServeurAPI;
        set
        {
            if (IsCanArreterService)
            {
                GetServiceConsole()?.SetAdresseServeurAPI(value);
            }
            else _manager.SetAdresseServeurAPI(value);

            _adresseServeurAPI = value;
            OnPropertyChanged(nameof(AdresseServeurAPI));
        }
    }

    #endregion

    #region AdresseServeurAuthentification

    public string AdresseServeurAuthentification
    {
        get => _adresseServeurAuthentification;
        set
        {
            if (IsCanArreterService)
            {
                GetServiceConsole()?.SetAdresseServeurAuthentification(value);
            }
            else _manager.SetAdresseServeurAuthentification(value);
            _adresseServeurAuthentification = value;
            OnPropertyChanged(nameof(AdresseServeurAuthentification));
        }
    }

    #endregion

    #region TesterServeurCenterCommand

    public ICommand TesterServeurCenterCommand => _testerServeurCenterCommand ??= new DelegateCommand(TesterServeurCenter, PouvoirTesterServeurCenter);

    /// <summary>
    /// Opens the address through ProcessHelper.Start. The command is enabled only when a client
    /// exists and the address is not empty.
    /// </summary>
    private void TesterServeurCenter()
    {
        ProcessHelper.Start(AdresseServeurCenter, string.Empty, true, false, false);
    }

    private bool PouvoirTesterServeurCenter()
    {
        return GetServiceConsole() != null
               && !string.IsNullOrEmpty(AdresseServeurCenter);
    }

    #endregion

    #region TesterServeurApiCommand

    public IAsyncCommand TesterServeurApiCommand => _testerServeurApiCommand ??= new DelegateCommandAsync(TesterServeurApiAsync, PouvoirTesterServeurApi);

    private async Task TesterServeurApiAsync(CancellationToken cancellationToken)
    {
        // The wait cursor covers only the service call. The result is shown with a check or an
        // error icon. The client needs no null check here, because CanExecute requires it.
        Mouse.OverrideCursor = Cursors.Wait;
        RetourAvecErreur retour = await GetServiceConsole()!.TesterServeurAPI();
        Mouse.OverrideCursor = null;

        Prompt.ShowMessage(retour.MessageErreur, retour.IsOperationReussie ? EnumCustomDialogIcons.Check : EnumCustomDialogIcons.Erreur, EnumBoutonsDialog.OK, Traduction.rs_TestConnexion, retour.DetailErreur);
    }

    private bool PouvoirTesterServeurApi()
    {
        return GetServiceConsole() != null
               && !string.IsNullOrEmpty(AdresseServeurAPI);
    }

    #endregion

    #region TesterServeurAuthentificationCommand

    public IAsyncCommand TesterServeurAuthentificationCommand => _testerServeurAuthentificationCommand ??= new DelegateCommandAsync(TesterServeurAuthentificationAsync, PouvoirTesterServeurAuthentification);

    private async Task TesterServeurAuthentificationAsync(CancellationToken cancellationToken)
    {
        // Same pattern as the API test, for the authentication server address.
        Mouse.OverrideCursor = Cursors.Wait;
        RetourAvecErreur retour = await GetServiceConsole()!.TesterServeurAuthentification();
        Mouse.OverrideCursor = null;

        Prompt.ShowMessage(retour.MessageErreur, retour.IsOperationReussie ? EnumCustomDialogIcons.Check : EnumCustomDialogIcons.Erreur, EnumBoutonsDialog.OK, Traduction.rs_TestConnexion, retour.DetailErreur);
    }

    private bool PouvoirTesterServeurAuthentification()
    {
        return GetServiceConsole() != null
               && !string.IsNullOrEmpty(AdresseServeurAuthentification);
    }

    #endregion

    #endregion

    #region ServeurPourCenter

    public string ServeurPourCenter
    {
        get => _serveurPourCenter;
        set
        {
            string str = value.Remplacer("https://", string.Empty).Remplacer("http://", string.Empty);
            if (IsCanArreterService)
            {
                GetServiceConsole()?.SetServeurPourCenter(str);
            }
            else _manager.SetServeurPourCenter(str);

            _serveurPourCenter = value;
            OnPropertyChanged(nameof(ServeurPourCenter));
        }
    }

    #endregion

    #region PortPourCenter

    public string PortPourCenter
    {
        get => _portPourCenter.ToString();
        set
        {
            // conversion
            if (int.TryParse(value, out int port))
            {
                // A valid number is routed like the other settings. Invalid text shows
                // rs_PortInvalide, and the notification below puts the stored value back into the
                // bound text.
                if (IsCanArreterService)
                {
                    GetServiceConsole()?.SetPortPourCenter(port);
                }
                else _manager.SetPortPourCenter(port);

                _portPourCenter = port;
            }
            else
                Prompt.ShowInformation(Traduction.rs_PortInvalide);
            OnPropertyChanged(nameof(PortPourCenter));
        }
    }

    #endregion

    #region IsSSLPourCenter

    public bool IsSSLPourCenter
    {
        get => _isSSLPourCenter;
        set
        {
            // Same routing as the other connection settings.
            if (IsCanArreterService)
            {
                GetServiceConsole()?.SetIsSSLPourCenter(value);
            }
            else _manager.SetIsSSLPourCenter(value);

            _isSSLPourCenter = value;
            OnPropertyChanged(nameof(IsSSLPourCenter));
        }
    }

    #endregion

    #region AjouterServeurSecondaireCommand

    public ICommand AjouterServeurSecondaireCommand => _ajouterServeurSecondaireCommand ??= new DelegateCommand(AjouterServeurSecondaire);

    private void AjouterServeurSecondaire()
    {
        // The new entry is filled from the form only when the form succeeds. The form gets the
        // current list of secondary servers.
        ServeurSecondaireVM serveurSecondaireVM = new ServeurSecondaireVM(new ServeurSecondaire(), this);
        FormServeurSecondaire form = new FormServeurSecondaire(serveurSecondaireVM, _manager.ServeursSecondaires, GetServiceConsole());

        if (WindowManager.ShowWindow(form, form))
        {
            serveurSecondaireVM.Serveur = form.Serveur;
            serveurSecondaireVM.Port = form.Port;
            serveurSecondaireVM.IsSSL = form.IsSSL;

            AjouterServeurSecondaire(serveurSecondaireVM);
        }
    }

    /// <summary>
    /// The service must accept the server first. Only then is it added to both the displayed
    /// collection and the manager's list, keeping all three in step.
    /// </summary>
    private void AjouterServeurSecondaire(ServeurSecondaireVM serveurSecondaireVM)
    {
        if (GetServiceConsole() == null)
        {
            Prompt.ShowInformation(Traduction.rs_LeServiceLlancerTesterConnexionServeurSecondaire);
            return;
        }

        RetourAvecErreur retour = GetServiceConsole()!.AjouterServeur(serveurSecondaireVM.ObjetBinded);
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
            return;
        }
        ServeursSecondaires.Add(serveurSecondaireVM);
        _manager.ServeursSecondaires.Add(serveurSecondaireVM.ObjetBinded);
    }

    /// <summary>
    /// After confirmation, the server is removed on the service by its Serveur name, then from both
    /// lists. If the service refuses, both lists stay as they are.
    /// </summary>
    internal void SupprimerServeurSecondaire(ServeurSecondaireVM serveurSecondaireVM)
    {
        if (GetServiceConsole() == null)
        {
            Prompt.ShowInformation(Traduction.rs_LeServiceLlancerTesterConnexionServeurSecondaire);
            return;
        }

        if (Prompt.ShowQuestion(string.Format(Traduction.rs_VoulezVousSupprimerServeurX, serveurSecondaireVM.Serveur), Traduction.rs_Confirmation) == EnumDialogResult.Yes)
        {
            RetourAvecErreur retour = GetServiceConsole()!.RetirerServeur(serveurSecondaireVM.ObjetBinded.Serveur);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
                return;
            }
            ServeursSecondaires.Remove(serveurSecondaireVM);
            _manager.ServeursSecondaires.Remove(serveurSecondaireVM.ObjetBinded);
        }
    }

    internal void ModifierServeurSecondaire(ServeurSecondaireVM serveurSecondaireVM)
    {
        if (GetServiceConsole() == null)
        {
            Prompt.ShowInformation(Traduction.rs_LeServiceLlancerTesterConnexionServeurSecondaire);
            return;
        }

        // The form gets the other secondary servers, without the one being edited.
        FormServeurSecondaire form = new FormServeurSecondaire(serveurSecondaireVM, _manager.ServeursSecondaires.Sauf(serveurSecondaireVM.ObjetBinded).ToList(), GetServiceConsole());

        if (WindowManager.ShowWindow(form, form))
        {
            ServeurSecondaire nvo = new ServeurSecondaire
            { Serveur = form.Serveur, Port = form.Port, IsSSL = form.IsSSL };

            // sauver nouveau serveur
            if (!nvo.IsEgaleA(serveurSecondaireVM.ObjetBinded) && GetServiceConsole() != null)
            {
                // The old entry is removed on the service and the new one added. The view model is
                // updated only after both calls succeed; unchanged values do nothing.
                RetourAvecErreur retour = GetServiceConsole()!.RetirerServeur(serveurSecondaireVM.ObjetBinded.Serveur);
                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retour, string.Empty);
                    return;
                }
                retour = GetServiceConsole()!.AjouterServeur(nvo);
                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retour, string.Empty);
                    return;
                }
                serveurSecondaireVM.Serveur = form.Serveur;
                serveurSecondaireVM.Port = form.Port;
                serveurSecondaireVM.IsSSL = form.IsSSL;
            }
        }
    }

    /// <summary>
    /// Marks the server Connected or NonConnected from the result of a test run by the service.
    /// </summary>
    internal void TesterServeurSecondaire2(ServeurSecondaireVM serveurSecondaireVM)
    {
        if (GetServiceConsole() == null)
        {
            Prompt.ShowInformation(Traduction.rs_LeServiceLlancerTesterConnexionServeurSecondaire);
            return;
        }

        RetourAvecErreur retour = GetServiceConsole()!.TesterServeurSecondaire(serveurSecondaireVM.ObjetBinded);
        serveurSecondaireVM.EtatConnexion = retour.IsOperationReussie ? EnumEtatConnexion.Connected : EnumEtatConnexion.NonConnected;
    }

    #endregion

    #region ManExCommand

    public ICommand ManExCommand => _manExCommand ??= new DelegateCommand(ManEx);

    /// <summary>
    /// Opens in the language currently selected in the manager.
    /// </summary>
    private void ManEx() => ManExHelper.AfficherManEx(_manager.ManagerLangue.LangueEnCours);

    #endregion

    #region ManuelAutoformationCommand

    public ICommand ManuelAutoformationCommand => _manuelAutoformationCommand ??= new DelegateCommand(ManuelAutoformation);

    private void ManuelAutoformation() => ManExHelper.AfficherManuelAutoformation(_manager.ManagerLangue.LangueEnCours);

    #endregion

    #region IsSeviceGRPCLanced

    public bool IsServiceGRPCLanced
    {
        get => _isServiceGRPCLanced;
        set
        {
            // Assigning the same value does nothing. The stop flag's field is set along with it,
            // so the project buttons follow the gRPC process, and the window title is refreshed.
            if (value == _isServiceGRPCLanced) return;

            _isServiceGRPCLanced = value;
            _isCanArreterService = value;
            OnPropertyChanged(nameof(IsServiceGRPCLanced));
            OnPropertyChanged(nameof(NomService));
            OnPropertyChanged(nameof(IsBoutonsProjetActives));
            TitreFenetre.UpdateLibelle();
        }
    }

    #endregion

    #region DemarrerGRPCCommand

    public IAsyncCommand DemarrerGRPCCommand => _demarrerGRPCCommand ??= new DelegateCommandAsync(DemarrerGRPCAsync, PouvoirDemarrerGRPC);

    private void ConnecterSiServiceGRPCLance()
    {
        // Refreshes the process check; a client is created only when the process is found.
        VerifierIsendPointActif();
        if (!IsServiceGRPCLanced) return;

        ConnecterGRPC();
    }

    private void ConnecterGRPC()
    {
        SetServiceConsole(new ServiceConsoleClient(_port, IsSSL, this));
        GetServiceConsole()!.Initialiser();
    }

    private void VerifierIsendPointActif()
    {
        // Looks for a process of the current user named after the service executable without its
        // extension; a path ending in "Svc.exe" gives "Svc". A process that has exited counts as
        // not running.
        _processService = ProcessHelper.GetProcessByNameCurrentUser(Path.GetFileNameWithoutExtension(Editeur.GetCheminService()));
        Process? process = _processService;
        IsServiceGRPCLanced = process != null && !process.HasExited;
    }

    private bool PouvoirDemarrerGRPC()
    {
        // WPF calls this when it queries the command, so each query also refreshes
        // IsServiceGRPCLanced. Starting is allowed only when neither the process nor the Windows
        // service is running.
        VerifierIsendPointActif();
        return !IsServiceGRPCLanced && !IsCanArreterService;
    }

    private async Task DemarrerGRPCAsync(CancellationToken cancellationToken)
    {
        Journaliser(Traduction.rs_LancementDuServiceEnCours);
        // The executable is started before the SSL check. If the rule fails, the activity is
        // logged and no connection is opened.
        _processService = ProcessHelper.Start(Editeur.GetCheminService(), string.Empty, false, false, false);

        if (IsSSL)
        {
            RegleSsl.Verifier();
            if (!RegleSsl.IsRespected)
            {
                ServiceProjetsServeur.JournaliserActivite(EnumTypeActivite.ConnexionSSLNotOperational, new Jeton(null, null, EnumProduit.Server), string.Empty);
                return;
            }
        }

        // The client is created on a worker thread. The version and the connected secondary
        // servers are then refreshed.
        await Task.Run(ConnecterGRPC);

        APropos.MettreAJourVersionServeur();

        await BiderAuServiceInterneAsync();

        Journaliser(Traduction.rs_ServiceDemarre);
    }

    #endregion

    #region ArreterGRPCCommand

    public ICommand ArreterGRPCCommand => _arreterGRPCCommand ??= new DelegateCommand(ArreterGRPC, IsGRPCLanced);

    private void ArreterGRPC()
    {
        // This command runs only while IsServiceGRPCLanced is true. That flag is set only when the
        // process was found or started, so _processService is not null here. The connection is
        // closed before the process is killed.
        ServiceProjetsServeur.JournaliserActivite(EnumTypeActivite.ArretService, new Jeton(null, null, EnumProduit.Server), string.Empty);
        DeconnecterDuService();
        _processService!.Kill();
        IsServiceGRPCLanced = false;

        Journaliser(Traduction.rs_ServiceArrete);
    }

    internal bool IsGRPCLanced() => IsServiceGRPCLanced;

    #endregion

    #region CloseWindowCommand

    public ICommand CloseWindowCommand => _closeWindowCommand ??= new DelegateCommand(CloseWindow, PouvoirCloseWindow);

    private void CloseWindow()
    {
        // The window closes only when IsValide succeeds; otherwise its message is shown.
        // CanExecute uses the same check.
        RetourAvecErreur retour = IsValide();
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowInformation(retour.MessageErreur);
            return;
        }
        WindowManager.CloseWindow(this, true);
    }

    private bool PouvoirCloseWindow() => IsValide().IsOperationReussie;

    #endregion

    #region Methods

    /// <summary>
    /// Runs BiderAuServiceInterne on a worker thread so the caller can await it.
    /// </summary>
    private Task BiderAuServiceInterneAsync() => Task.Run(BiderAuServiceInterne);

    #region CallBack

    public void CallBack_Journaliser(string message) => Journaliser(message);

    /// <summary>
    /// Rebuilds the project configuration from the binary group sent by the service and adds the
    /// source to the manager at once. The matching UI provider is added later on the dispatcher.
    /// </summary>
    public void CallBack_AjoutProjet(GroupePersistantBinaire groupe, string nomProjet, string? nomFichierPersistance)
    {
        ConfigurationMySystemLocal configurationMySystemLocal = new ConfigurationMySystemLocal(string.Empty, EnumProduit.Server);

        configurationMySystemLocal.Charger(groupe, EnumEnregistrerArgs.IsFull, false);

        SourceProjetServeur source = new SourceProjetServeur(configurationMySystemLocal, nomProjet)
        { NomFichierPersistance = nomFichierPersistance };
        ManagerVM.GetProjetServerManager().Sources.Add(source);

        MyAppDispatcherHelper.BeginInvoquer(() => { ManagerVM.AjouterProvider(source); }, DispatcherPriority.Normal);
        Journaliser(string.Format(Traduction.rs_AjoutProjet0, source.Nom));
    }

    public void CallBack_SupprimerProjet(string nomProjet)
    {
        // Removes every source with that name. The matching provider is removed on the dispatcher.
        ManagerVM.GetProjetServerManager().Sources.RemoveAll(p => p.Nom == nomProjet);

        MyAppDispatcherHelper.BeginInvoquer(() => { ManagerVM.Providers.Remove(ManagerVM.Providers.FirstOrDefault(p => p.Valeur.Nom == nomProjet)); }, DispatcherPriority.Normal);
        Journaliser(string.Format(Traduction.rs_SuppressionProjet0, nomProjet));
    }

    public void CallBack_EtatServeurSecondaire(GroupePersistantBinaire serveurSecondaire, EnumEtatConnexion etatConnexion)
    {
        // The view model is found by server name. A state for an unknown server is ignored.
        ServeurSecondaire serveurSecondaire0 = new ServeurSecondaire();
        serveurSecondaire0.Charger(serveurSecondaire, EnumEnregistrerArgs.IsFull, false);

        ServeurSecondaireVM? serveurSecondaireVM = ServeursSecondaires.FirstOrDefault(p => p.Serveur == serveurSecondaire0.Serveur);

        if (serveurSecondaireVM != null)
        {
            serveurSecondaireVM.EtatConnexion = etatConnexion;
        }
    }

    #endregion

    /// <summary>
    /// Se produit lorsque le callback déclenche une exception.
    /// La connexion au service est interrompue.
    /// </summary>
    public async void OnFaulted()
    {
        // The client is cleared first, so ConnecterAuServiceDistantAsync, reached from the refresh
        // while _isOnInitialisation is true, can open a new connection. Errors go to
        // Journal.EcrireException instead of being shown.
        try
        {
            Journaliser(Traduction.rs_ConnexionServiceInterrompue);

            SetServiceConsole(null);
            await RafraichirEtatServiceAsync();
            APropos.MettreAJourVersionServeur();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <summary>
    /// Null when no client exists; AProposDC uses it for the displayed version.
    /// </summary>
    private string? ObterVersionServeur() => GetServiceConsole()?.GetVersion();

    /// <summary>
    /// Asks the service, through RetryHelper, for the secondary servers connected to it, and marks
    /// matching entries Connected. Entries that are not reported keep their state. Failures are
    /// shown to the user.
    /// </summary>
    private void BiderAuServiceInterne()
    {
        try
        {
            RetourAvecErreur<List<ServeurSecondaire>>? retour = RetryHelper.RetryRetourAvecErreur(ObterServeurConnectesAuService, 500, 5);

            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_ErreurGrpcPort9089, retour.DetailErreur), string.Empty);
                return;
            }

            foreach (ServeurSecondaire serveurSecondaire in retour.Retour)
            {
                ServeurSecondaireVM? serveurSecondaireVm = ServeursSecondaires.FirstOrDefault(p => p.Serveur == serveurSecondaire.Serveur);
                if (serveurSecondaireVm != null)
                {
                    serveurSecondaireVm.EtatConnexion = EnumEtatConnexion.Connected;
                }
            }
        }
        catch (Exception ex)
        {
            Prompt.ShowException(ex);
        }
    }
    /// <summary>
    /// Null when no client exists.
    /// </summary>
    private RetourAvecErreur<List<ServeurSecondaire>>? ObterServeurConnectesAuService() => GetServiceConsole()?.GetServeurConnected();

    #endregion
}

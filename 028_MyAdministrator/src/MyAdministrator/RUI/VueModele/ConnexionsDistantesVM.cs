/*
 * View model for the remote-connection settings of the bound project
 * (_projetAdministratorDC.ObjetBinded). It shows translated counts of FTP servers and personal
 * OneDrive drives, and routes four editable settings through undo/redo operations. It opens
 * sub-windows for SMTP, FTP, local network and OneDrive, then refreshes the matching count or rule
 * once ShowWindow returns. Two validation rules are built and checked in the constructor and
 * rechecked after related edits. It also holds a decrypted embedded client secret, which comes
 * from the constructor argument or is regenerated through the client source's authentication
 * persistence.
 */
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Regle;
using MyMessenger.RUI.VueModele.Regles;
using System;
using System.Linq;
using System.Windows.Input;
using App.Views;
using MyAdministrator.BI;
using MyCore.FW.Extensions;
using MyCore.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.MyEnum;
using GalroVik.RUI;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentityProvider.Abstraction.MyEnum;
using MyKernel.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI;
using MyKernel.RUI.VueModele;
using MyMessenger.BI;
using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele;

public sealed class ConnexionsDistantesVM : VueModeleBase
{
    /// <summary>
    /// Project data context. ObjetBinded is read and written by every property, and its
    /// AdministratorDC supplies the UndoRedoManager that the property setters use.
    /// </summary>
    private readonly ProjetAdministratorDC _projetAdministratorDC;
    private readonly SourceProjetClient _sourceProjetClient;
    private readonly InfoCompte _infoCompte;
    /// <summary>
    /// Only passed on to the sub-window view models; the undo/redo setters in this class go through
    /// _projetAdministratorDC.AdministratorDC.UndoRedoManager instead.
    /// </summary>
    private readonly UndoRedoManager _undoRedoManager;
    private readonly RegleSMTPValide _regleSMTPValide;
    private readonly RegleReseauLocalValide _regleReseauLocalValide;
    /// <summary>
    /// Computed once in the constructor and never updated; it is false when no client source is
    /// given.
    /// </summary>
    private readonly bool _isAfficherExplorateur;
    /// <summary>
    /// These static names are filled by the static constructor and passed to OnPropertyChanged, so
    /// bindings refresh without string literals.
    /// </summary>
    private static readonly string _nomNombresFTP;
    private static readonly string _nomNombresOneDrive;
    private static readonly string _nomIsAutorisedGoogleDrivePersoUndoRedo;
    private static readonly string _nomIsAutorisedOneDrivePersoUndoRedo;
    private static readonly string _nomCheminCenterUndoRedo;
    private static readonly string _nomDossierDestinationServeurUndoRedo;
    private static readonly string _nomLibelleBoutonClientSecret;
    /// <summary>
    /// Holds the decrypted secret. It stays null until the constructor or a regeneration sets it,
    /// which makes LibelleBoutonClientSecret offer generation.
    /// </summary>
    private string _clientSecret;
    private static readonly string _nomClientSecret;
    /// <summary>
    /// Command fields stay null until their property is first read, then that instance is reused.
    /// </summary>
    private ICommand _reinitialiserClientSecretCommand;
    private ICommand _serveurSMTPCommand;
    private ICommand _serveursFTPCommand;
    private ICommand _reseauLocalCommand;
    private ICommand _oneDriveCommand;
    private ICommand _explorateurCenterCommand;
    private ICommand _explorateurDossierDestinationDiffusionsCommand;

    internal ConnexionsDistantesVM(ProjetAdministratorDC projetAdministratorDC, SourceProjetClient sourceProjetClient, InfoCompte infoCompte, UndoRedoManager undoRedoManager, string argClientSecret)
    {
        _projetAdministratorDC = projetAdministratorDC;
        _sourceProjetClient = sourceProjetClient;
        _infoCompte = infoCompte;
        _undoRedoManager = undoRedoManager;
        // The delegate reads ExpediteurDefaut through _projetAdministratorDC on each call rather
        // than capturing the value, so later edits to the default sender are seen when the rule is
        // rechecked.
        _regleSMTPValide = new RegleSMTPValide(projetAdministratorDC.ObjetBinded.ServeurSMTP, () => HelperProjetMessenger.IsEmailValide(_projetAdministratorDC.ObjetBinded.ServeurSMTP.ExpediteurDefaut));
        // Rules are checked right away so their state matches the loaded project before any edit.
        RegleSMTPValide.Verifier();
        _regleReseauLocalValide = new RegleReseauLocalValide(projetAdministratorDC.ObjetBinded);
        RegleReseauLocalValide.Verifier();
        // A null sourceProjetClient is tolerated here and gives false.
        _isAfficherExplorateur = sourceProjetClient != null && sourceProjetClient.Configuration.IsConfigurationLocalhost();
        // With a null or empty argument, ClientSecret is not assigned and no change notification
        // is raised.
        if (string.IsNullOrEmpty(argClientSecret))
        {
            return;
        }

        // Assigning through the property raises change notifications for both the secret and the
        // button label.
        ClientSecret = MyDES.DeCrypter(argClientSecret);
    }

    /// <summary>
    /// Runs once before the first instance. Each call turns a property expression into the name
    /// used for change notifications.
    /// </summary>
    static ConnexionsDistantesVM()
    {
        _nomNombresFTP = ReflexionHelper<ConnexionsDistantesVM>.GetNomMembreAvecAjout(x => x.NombresFTP);
        _nomNombresOneDrive = ReflexionHelper<ConnexionsDistantesVM>.GetNomMembreAvecAjout(x => x.NombresOneDrive);
        _nomIsAutorisedGoogleDrivePersoUndoRedo = ReflexionHelper<ConnexionsDistantesVM>.GetNomMembreAvecAjout(x => x.IsAutorisedGoogleDrivePersoUndoRedo);
        _nomIsAutorisedOneDrivePersoUndoRedo = ReflexionHelper<ConnexionsDistantesVM>.GetNomMembreAvecAjout(x => x.IsAutorisedOneDrivePersoUndoRedo);
        _nomCheminCenterUndoRedo = ReflexionHelper<ConnexionsDistantesVM>.GetNomMembreAvecAjout(x => x.CheminCenterUndoRedo);
        _nomDossierDestinationServeurUndoRedo = ReflexionHelper<ConnexionsDistantesVM>.GetNomMembreAvecAjout(x => x.DossierDestinationServeurUndoRedo);
        _nomLibelleBoutonClientSecret = ReflexionHelper<ConnexionsDistantesVM>.GetNomMembreAvecAjout(x => x.LibelleBoutonClientSecret);
        _nomClientSecret = ReflexionHelper<ConnexionsDistantesVM>.GetNomMembreAvecAjout(x => x.ClientSecret);
    }

    public RegleSMTPValide RegleSMTPValide => _regleSMTPValide;

    public RegleReseauLocalValide RegleReseauLocalValide => _regleReseauLocalValide;

    public bool IsAfficherExplorateur => _isAfficherExplorateur;

    /// <summary>
    /// Recomputed on every read, so OuvrirServeursFTP must raise its change notification to refresh
    /// the display. For example, 0 servers gives rs_AucunFTPConfigured, and 3 servers formats
    /// rs_XFTPCreed with 3.
    /// </summary>
    public string NombresFTP
    {
        get
        {
            int count = _projetAdministratorDC.ObjetBinded.ProjetMessenger.ServeursFTP.Count;
            if (count == 0)
            {
                return Traduction.rs_AucunFTPConfigured;
            }

            return string.Format(Traduction.rs_XFTPCreed, count);
        }
    }

    public string NombresOneDrive
    {
        get
        {
            // Only drives whose type is OneDrivePersonnel are counted; other drive types never
            // affect the text.
            int num = _projetAdministratorDC.ObjetBinded.Drives.Count((Drive x) => x.Type == EnumTypeDrive.OneDrivePersonnel);
            if (num == 0)
            {
                return Traduction.rs_AucunOneDrivePro;
            }

            return string.Format(Traduction.rs_XAccesOneDrivePro, num);
        }
    }

    public bool IsAutorisedGoogleDrivePersoUndoRedo
    {
        get
        {
            return _projetAdministratorDC.ObjetBinded.IsAutorisedGoogleDrivePerso;
        }
        // Builds an undoable change from the current value to the new one, then adds and performs
        // it through the manager. The action applies to the instance passed as x, sets the flag,
        // marks the remote connections as modified and notifies the binding. Unlike the two path
        // setters, both boolean setters call DefinirConnexionsDistantesModifie(true).
        set
        {
            ChangerPropriete<ConnexionsDistantesVM, bool> undoRedo = new ChangerPropriete<ConnexionsDistantesVM, bool>(this, delegate (ConnexionsDistantesVM x, bool y)
            {
                x._projetAdministratorDC.ObjetBinded.IsAutorisedGoogleDrivePerso = y;
                x._projetAdministratorDC.DefinirConnexionsDistantesModifie(true);
                x.OnPropertyChanged(_nomIsAutorisedGoogleDrivePersoUndoRedo);
            }, IsAutorisedGoogleDrivePersoUndoRedo, value, Traduction.rs_AutorisationDesGoogleDrivePerso, doOperation: false);
            _projetAdministratorDC.AdministratorDC.UndoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    public bool IsAutorisedOneDrivePersoUndoRedo
    {
        get
        {
            return _projetAdministratorDC.ObjetBinded.IsAutorisedOneDrivePerso;
        }
        // Same pattern as the Google Drive flag, applied to IsAutorisedOneDrivePerso with its own
        // undo label.
        set
        {
            ChangerPropriete<ConnexionsDistantesVM, bool> undoRedo = new ChangerPropriete<ConnexionsDistantesVM, bool>(this, delegate (ConnexionsDistantesVM x, bool y)
            {
                x._projetAdministratorDC.ObjetBinded.IsAutorisedOneDrivePerso = y;
                x._projetAdministratorDC.DefinirConnexionsDistantesModifie(true);
                x.OnPropertyChanged(_nomIsAutorisedOneDrivePersoUndoRedo);
            }, IsAutorisedOneDrivePersoUndoRedo, value, Traduction.rs_AutorisationDesOneDrive, doOperation: false);
            _projetAdministratorDC.AdministratorDC.UndoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    public string CheminCenterUndoRedo
    {
        get
        {
            return _projetAdministratorDC.ObjetBinded.ProjetMessenger.CheminCenter;
        }
        // The action only writes the path and notifies; it does not call
        // DefinirConnexionsDistantesModifie. It is built with doOperation set to true, whereas the
        // boolean setters pass false.
        set
        {
            ChangerPropriete<ConnexionsDistantesVM, string> undoRedo = new ChangerPropriete<ConnexionsDistantesVM, string>(this, delegate (ConnexionsDistantesVM x, string y)
            {
                x._projetAdministratorDC.ObjetBinded.ProjetMessenger.CheminCenter = y;
                x.OnPropertyChanged(_nomCheminCenterUndoRedo);
            }, CheminCenterUndoRedo, value, Traduction.rs_ChangementCheminCenter, doOperation: true);
            _projetAdministratorDC.AdministratorDC.UndoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    public string DossierDestinationServeurUndoRedo
    {
        get
        {
            return _projetAdministratorDC.ObjetBinded.DossierDestinationServeur;
        }
        // Same pattern as CheminCenterUndoRedo, targeting DossierDestinationServeur with the
        // rs_SelectionDuDossier label.
        set
        {
            ChangerPropriete<ConnexionsDistantesVM, string> undoRedo = new ChangerPropriete<ConnexionsDistantesVM, string>(this, delegate (ConnexionsDistantesVM x, string y)
            {
                x._projetAdministratorDC.ObjetBinded.DossierDestinationServeur = y;
                x.OnPropertyChanged(_nomDossierDestinationServeurUndoRedo);
            }, DossierDestinationServeurUndoRedo, value, Traduction.rs_SelectionDuDossier, doOperation: true);
            _projetAdministratorDC.AdministratorDC.UndoRedoManager.AjouterEtDo(undoRedo);
        }
    }

    public bool HasIdentityProvider => _infoCompte.IdentityProviderType != EnumIdentityProviderType.Aucun;

    public string InfoConfigurationIdentityProvider
    {
        get
        {
            // When no identity provider is set, returns an empty string without calling
            // GetConfigurationIdentityProvider.
            if (_infoCompte.IdentityProviderType == EnumIdentityProviderType.Aucun)
            {
                return string.Empty;
            }

            return _infoCompte.GetConfigurationIdentityProvider().InfoConfiguration();
        }
    }

    public bool IsSynchroAuto => _infoCompte.IsSynchroAuto;

    public string LibelleCenterBusinessEvolution => string.Format(Traduction.rs_ApiXEmbedded, Editeur.GetNomProduit(EnumProduit.VelmeRex, isAvecPrecisionEdition: true, EnumGamme.BusinessEvolution));

    /// <summary>
    /// The product string value is appended directly to the translated prefix, with no separator
    /// added here.
    /// </summary>
    public string LibelleClientSecret => Traduction.rs_CleAuthentificationPourEmbedded + EnumProduit.VelmeRex.GetStringValue();

    public string LibelleBoutonClientSecret
    {
        get
        {
            // Shows rs_Generer when no secret exists and rs_Reinitialiser otherwise. It stays in
            // sync because the ClientSecret setter also notifies this label.
            if (string.IsNullOrEmpty(ClientSecret))
            {
                return Traduction.rs_Generer;
            }

            return Traduction.rs_Reinitialiser;
        }
    }

    public string ClientSecret
    {
        get
        {
            return _clientSecret;
        }
        // Assigned only by the constructor and ReinitialiserClientSecret.
        private set
        {
            _clientSecret = value;
            OnPropertyChanged(_nomClientSecret);
            OnPropertyChanged(_nomLibelleBoutonClientSecret);
        }
    }

    public ICommand ReinitialiserClientSecretCommand => _reinitialiserClientSecretCommand ?? (_reinitialiserClientSecretCommand = new DelegateCommand(ReinitialiserClientSecret));

    public ICommand ServeurSMTPCommand => _serveurSMTPCommand ?? (_serveurSMTPCommand = new DelegateCommand(OuvrirServeurSMTP));

    public ICommand ServeursFTPCommand => _serveursFTPCommand ?? (_serveursFTPCommand = new DelegateCommand(OuvrirServeursFTP));

    public ICommand ReseauLocalCommand => _reseauLocalCommand ?? (_reseauLocalCommand = new DelegateCommand(OuvrirReseauLocal));

    public ICommand OneDriveCommand => _oneDriveCommand ?? (_oneDriveCommand = new DelegateCommand(OuvrirOneDrive));

    public ICommand ExplorateurCenterCommand => _explorateurCenterCommand ?? (_explorateurCenterCommand = new DelegateCommand(ExplorerCenter));

    public ICommand ExplorateurDossierDestinationDiffusionsCommand => _explorateurDossierDestinationDiffusionsCommand ?? (_explorateurDossierDestinationDiffusionsCommand = new DelegateCommand(ExplorerDossierDestinationDiffusions));

    private void ReinitialiserClientSecret()
    {
        // Confirmation is asked only when a secret already exists; answering No leaves everything
        // unchanged. With no secret, generation proceeds without a prompt.
        if (!string.IsNullOrEmpty(ClientSecret) && Prompt.ShowQuestion(Traduction.rs_ClientSecretOperationPasReversibleVVContinuer) == EnumDialogResult.No)
        {
            return;
        }

        // Requests a new embedded secret for the account id and project name. The returned value
        // is encrypted and is decrypted before being stored.
        MyException.FW.Classe.RetourAvecErreur<string> retourAvecErreur = _sourceProjetClient.PersistanceProjet.GetAuthentification().GenererEtGetClientSecretEmbedded(_infoCompte.Id, _projetAdministratorDC.ObjetBinded.Nom, true);
        if (retourAvecErreur.IsOperationReussie)
        {
            ClientSecret = MyDES.DeCrypter(retourAvecErreur.Retour);
            return;
        }

        // On failure the error is shown and the previous secret is kept.
        Prompt.ShowRetourAvecErreur(retourAvecErreur);
    }

    private void OuvrirServeurSMTP()
    {
        // This view model is passed in, so the SMTP settings view model can call
        // RevalidateSmtpRule. No refresh happens here after the window returns.
        SmtpSettingsVM smtpSettingsVM = new(this, _projetAdministratorDC, _undoRedoManager);
        WindowManager.ShowWindow(new ServeurSMTPWindow(smtpSettingsVM), smtpSettingsVM, true, true);
    }

    private void OuvrirServeursFTP()
    {
        FtpServersVM ftpServersVM = new(_projetAdministratorDC, _undoRedoManager, _sourceProjetClient);
        WindowManager.ShowWindow(new FtpServersWindow(ftpServersVM), ftpServersVM, true, true);
        // The FTP count is re-read only after ShowWindow returns, so the text reflects servers
        // added or removed in the window.
        OnPropertyChanged(_nomNombresFTP);
    }

    private void OuvrirReseauLocal()
    {
        LocalNetworkVM localNetworkVM = new(_projetAdministratorDC, _undoRedoManager);
        WindowManager.ShowWindow(new LoginWindow(localNetworkVM), localNetworkVM, true, true);
        // The local-network rule is rechecked after the window so edits made there update its
        // validation state.
        _regleReseauLocalValide.Verifier();
    }

    private void OuvrirOneDrive()
    {
        DriveOwnerVM driveOwnerVM = new(_projetAdministratorDC, _undoRedoManager);
        WindowManager.ShowWindow(new HostWindow(driveOwnerVM), driveOwnerVM, true, true);
        // Refreshes the personal OneDrive count after the drive window returns.
        OnPropertyChanged(_nomNombresOneDrive);
    }

    private void ExplorerCenter()
    {
        // Only an Ok result assigns. It goes through the undo/redo setter, so the chosen folder
        // can be undone.
        if (Prompt.ShowFolderBrowserDialog(Traduction.rs_ChoixCheminCenter, out var folder) == EnumDialogResult.Ok)
        {
            CheminCenterUndoRedo = folder;
        }
    }

    private void ExplorerDossierDestinationDiffusions()
    {
        // Same flow as ExplorerCenter, writing the diffusion destination folder through its
        // undo/redo setter.
        if (Prompt.ShowFolderBrowserDialog(Traduction.rs_SelectionDuDossier, out var folder) == EnumDialogResult.Ok)
        {
            DossierDestinationServeurUndoRedo = folder;
        }
    }

    /// <summary>
    /// Lets other code in the assembly rerun the SMTP rule after it changes SMTP settings, since
    /// this class does not recheck that rule after its own SMTP window.
    /// </summary>
    internal void RevalidateSmtpRule()
    {
        RegleSMTPValide.Verifier();
    }
}

using System.Linq;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using Microsoft.Web.WebView2.Core;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyPage.RUI.VueModele.MyDashboardVM;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using VelmeRex.BI.Classe;

namespace MyPage.RUI.VueModele;

/// <summary>
/// The MyPage main window's view model: the project servers' sources (its configuration manager),
/// the project opened from one of them, the screen shown, the logged user, the notices, the web
/// environment that the dashboards' previews share and the workers that the window waits for on
/// closing.
/// </summary>
public sealed class PageDC : VueModeleBase
{
    private readonly ManagerProjetClient _manager;
    private ProjetPageDC? _selectedProjet;
    private EnumEtatVisualisationGeneral _etatVisualisation;
    private Utilisateur? _utilisateurLogged;
    private CoreWebView2Environment? _environnementWebView;

    public PageDC(ManagerProjetClient manager)
    {
        _manager = manager;
        _manager.ChargerPreference();
        ManagerConfigurationVM = new ManagerConfigurationPageVM(manager, this);
    }

    public ManagerConfigurationPageVM ManagerConfigurationVM { get; }

    public ToasterManagerVM Toasters { get; } = new ToasterManagerVM();

    private WorkerManager WorkerManager { get; set; } = new WorkerManager();

    public ProjetPageDC? SelectedProjet
    {
        get => _selectedProjet;
        set
        {
            _selectedProjet = value;
            OnPropertyChanged(nameof(SelectedProjet));
        }
    }

    public EnumEtatVisualisationGeneral EtatVisualisation
    {
        get => _etatVisualisation;
        set
        {
            _etatVisualisation = value;
            OnPropertyChanged(nameof(EtatVisualisation));
        }
    }

    public Utilisateur? UtilisateurLogged
    {
        get => _utilisateurLogged;
        private set
        {
            _utilisateurLogged = value;
            OnPropertyChanged(nameof(UtilisateurLogged));
        }
    }

    /// <summary>The workers that the main window waits for on closing.</summary>
    internal WorkerManager GetModuleMoteurLiaisonPbiEmbedded() => WorkerManager;

    internal void SetModuleMoteurLiaisonPbiEmbedded(WorkerManager workerManager) => WorkerManager = workerManager;

    /// <summary>
    /// The one WebView2 environment of the program, in the user's language: the main window, the
    /// preview and the embed settings share it.
    /// </summary>
    internal CoreWebView2Environment GetCoreWebView2Environment()
        => _environnementWebView ??= AsyncHelper.CallAndWait(() => WebViewHelper.CreateAsync(_manager.ManagerLangue.LangueEnCours.GetCultureInfo().Name));

    /// <summary>The user connected to the open project: the window shows the rights given to them.</summary>
    internal void Rafraichir(Utilisateur utilisateur) => UtilisateurLogged = utilisateur;

    /// <summary>
    /// The open project is closed (a change of its model on the server, a lost connection, a
    /// forced sign-out): unsaved dashboards are offered for saving unless the model changed, the
    /// server connection is dropped, forgotten on a forced sign-out, and the project choice comes
    /// back when asked.
    /// </summary>
    internal void Rafraichir(bool isModeleModified, bool isRetourAccueil, bool isDeconnexionForcee, bool isLibererProjet)
    {
        if (!isModeleModified && !CanclelCloseProject(false))
        {
            return;
        }

        SourceProjetClientVM? source = ManagerConfigurationVM.SelectedSourceProjet;
        if (source != null)
        {
            if (isDeconnexionForcee)
            {
                source.ObjetBinded.Configuration.IsResterConnected = false;
            }
            source.ObjetBinded.Deconnecter(isLibererProjet);
        }

        SelectedProjet = null;
        UtilisateurLogged = null;
        if (isRetourAccueil)
        {
            ManagerConfigurationVM.RetourSelectionProjet();
        }
    }

    /// <summary>
    /// Whether the project may be closed: the dashboards changed and not saved are saved, dropped
    /// or, where cancelling is allowed, the closing is cancelled, as the user answers.
    /// </summary>
    internal bool CanclelCloseProject(bool canCancelAutorised)
    {
        if (SelectedProjet == null || !DashboardBaseVMHelper.EnumererArbreVM<DashboardBase>(SelectedProjet.Dashboards).Any(d => d.IsModified))
        {
            return true;
        }

        EnumBoutonsDialog boutons = canCancelAutorised ? EnumBoutonsDialog.YesNoCancel : EnumBoutonsDialog.YesNo;
        switch (Prompt.ShowMessage(string.Format(Traduction.rs_VoulezVousEnregistrerLesMModificationsApporteesA, SelectedProjet.ObjetBinded.Nom), EnumCustomDialogIcons.Question, boutons))
        {
            case EnumDialogResult.Cancel:
                return false;
            case EnumDialogResult.Yes:
                SelectedProjet.EnregistrerProjetAsync();
                return true;
            default:
                return true;
        }
    }
}

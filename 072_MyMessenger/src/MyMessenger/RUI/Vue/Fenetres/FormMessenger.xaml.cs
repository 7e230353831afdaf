/*
 * Code-behind of the main messenger window. The view model is given at construction but bound only
 * on the first activation. After the first render, the window may open a diagnostics window and
 * starts a version check on a background thread. Closing depends on the view model's data-loss
 * check and the shutdown process, after which the project is saved and the provider disconnected.
 * A key sequence reveals a hidden banner button for disabled sources.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.BI.BI.Classe;
using MyMessenger.RUI.VueModele;

namespace MyMessenger.RUI.Vue.Fenetres;

/// <summary>
/// Description de FormMessenger.
/// </summary>
public sealed partial class FormMessenger
{
    /// <summary>
    /// This field is kept so that code can reach the view model before DataContext is set.
    /// </summary>
    private readonly MessengerDC _dc;

    public FormMessenger(MessengerDC messengerDC)
    {
        _dc = messengerDC;
        InitializeComponent();
        // This must follow InitializeComponent because it uses BandeauButton, which exists only
        // afterwards.
        HideSourcesDesactivees();
    }

    public override string NomUniquePourSizeForm { get; } = nameof(FormMessenger);

    protected override void OnContentRendered(EventArgs e)
    {
        base.OnContentRendered(e);

        if (Diagnostics.IsActif)
        {
            new FormDiagnostics(new DiagnosticsVM()).Show();
        }

        // The check runs on a thread-pool thread, and the window does not wait for it.
        Task.Run(VerifierUpdater);
    }

    protected override void OnActivated(EventArgs args)
    {
        base.OnActivated(args);
        // Later activations keep whatever DataContext is already set.
        if (DataContext == null)
            DataContext = _dc;
    }

    protected override void OnClosing(object sender, CancelEventArgs e)
    {
        // When the check returns false, the shutdown process, the save and the disconnect are all
        // skipped, and the close is cancelled below.
        bool test = _dc.VerifierNonPerteDonnee();
        if (test)
        {
            // The shutdown process runs first and receives the same event args; when it cancels,
            // nothing is saved or disconnected and the window stays open.
            _dc?.RuiConfig.LancerProcessusFermeture(e, this);
        }
        // Base closing handlers run only once both checks have let the close go ahead.
        if (test && !e.Cancel)
        {
            base.OnClosing(sender, e);
            // Order kept: save the project, then disconnect the provider.
            _dc?.SelectedProjet?.EnregistrerObjet();
            _dc?.ManagerConfigurationVM.SelectedProvider?.ObjetBinded.Deconnecter();
        }
        // Assigned last, keeping a cancel that the shutdown process asked for.
        e.Cancel |= !test;
    }

    private void CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = true;
    }

    private void CloseClick(object sender, ExecutedRoutedEventArgs e)
    {
        // Each window gets a handler that records its cancel flag. A cancel raised while one
        // window closes is seen on the next pass, which stops the loop before any further window
        // is closed.
        bool cancelRequested = false;
        foreach (Window window in Application.Current.Windows.OfType<Window>())
        {
            window.Closing += (_, args) => cancelRequested = args.Cancel;
            if (cancelRequested)
                return;
            window.Close();
        }
    }

    private void BandeauButtonClick(object sender, RoutedEventArgs e)
    {
        var button = (System.Windows.Controls.Button)sender;
        // The menu shares the button's data context so its bindings resolve against the same item.
        if (button.ContextMenu != null)
            button.ContextMenu.DataContext = button.DataContext;
        ActionsContextMenu.IsOpen = true;
    }

    private void HideSourcesDesactivees()
    {
        BandeauButton.Visibility = Visibility.Collapsed;
        BandeauButton.Content = "Afficher les sources désactivées";
        _dc.ManagerConfigurationVM.BandeauOscillant.EstVisible = false;
    }

    private void ShowSourcesDesactiveesClick(object sender, KeyEventArgs keyEventArgs)
    {
        // The banner appears only when this key completes the sequence tracked by _Sequence.
        if (_Sequence.IsCompletedBy(keyEventArgs.Key))
        {
            BandeauButton.Visibility = Visibility.Visible;
            _dc.ManagerConfigurationVM.BandeauOscillant.EstVisible = true;
        }
    }

    private void WizzOnClick(object sender, RoutedEventArgs e)
    {
    }

    private void AfficherDiagnosticOnClick(object sender, RoutedEventArgs e)
    {
        new FormDiagnostics(new DiagnosticsVM()).Show();
    }

    private void OuvrirDossierAppDataAppClick(object sender, RoutedEventArgs e)
    {
        ProcessHelper.Start(AppDataHelper.GetCheminAppData(false), String.Empty, true);
    }

    private void VerifierUpdater()
    {
        // This runs off the UI thread and receives the view model's banner.
        UpdaterManagerRUIHelper.VerifierNouvelleVersion(_dc.ManagerConfigurationVM.BandeauOscillant);
    }
}

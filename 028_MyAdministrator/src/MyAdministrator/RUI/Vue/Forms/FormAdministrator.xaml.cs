/*
 * Main ribbon window that hosts AdministratorDC. It binds that context on first activation, starts
 * diagnostics and a background version check once rendered, and guards closing behind the
 * context's save check and closing process before tearing down project, server, provider and
 * licence resources. Menu handlers open diagnostics or the logs folder, regenerate project IDs
 * through ServiceMaintenanceProjetClient, and close every application window. A hidden button and
 * banner appear after a key sequence is completed.
 */
using System.Windows;
using System.Windows.Input;
using MyAdministrator.RUI.VueModele;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.BI.Service.Maintenance;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyAdministrator.RUI.Vue.Forms
{
    /// <summary>
    /// Interaction logic for FormAdministrator.xaml
    /// </summary>
    public sealed partial class FormAdministrator : MyRibbonWindow
    {
        /// <summary>
        /// Kept from the constructor so handlers can use it before and regardless of what
        /// DataContext currently holds.
        /// </summary>
        private readonly AdministratorDC m_DataContext;

        /// <summary>
        /// Created again on each ID regeneration from the selected project's configuration, and
        /// kept in this field afterwards.
        /// </summary>
        private ServiceMaintenanceProjetClient? m_ServiceMaintenanceProjetClient;

        public override string NomUniquePourSizeForm => "survivor";

        public FormAdministrator(AdministratorDC administratorDC)
        {
            // mémorisation du DataContext a cause des events apres
            this.m_DataContext = administratorDC;

            // The callback is handed to the context before InitializeComponent, so the context can
            // ask the window to move focus off text boxes.
            this.m_DataContext.AppliquerPerteDeFocusAuxTextBoxPourLesBoutonNonFocusable = this.AppliquerPerteDeFocusAuxTextBoxPourLesBoutonNonFocusable;

            this.InitializeComponent();

            // -------------------------------------------------
            // init

            this.Wiz();
        }

        /// <summary>
        /// Runs after the first render, so the diagnostics window and the version check do not
        /// delay the main window appearing.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            if (Diagnostics.IsActif is true)
            {
                FormDiagnostics formDiagnostics = new FormDiagnostics(new DiagnosticsVM());
                formDiagnostics.Show();
            }

            // -------------------------------------------------
            // On lance la verification de la version 
            Task.Run(this.ShowUpdateWindows);
        }

        /// <summary>
        /// Binding only when DataContext is still null means the first activation sets it, and
        /// later activations keep whatever value is present.
        /// </summary>
        protected override void OnActivated(EventArgs args)
        {
            base.OnActivated(args);

            if (this.DataContext is null)
            {
                this.DataContext = this.m_DataContext;
            }
        }

        protected override void OnClosing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            // If the save check refuses, the closing process is skipped entirely and the cancel is
            // forced below.
            bool canClose = this.m_DataContext.VerifierEnregistrement();
            if (canClose is true)
            {
                // The closing process runs first and receives the same event args; when it cancels,
                // nothing below is released and the window stays open.
                this.m_DataContext.WorkerManager.LancerProcessusFermeture(e, this);
            }
            if (canClose is true && !e.Cancel)
            {
                base.OnClosing(sender, e);

                // Teardown order: licence event unsubscription, running jobs, provider
                // disconnection, then licence disposal.
                this.m_DataContext.SelectedProjet?.GestionProgrammation.UnsubscribeEventLicenceIsValid();
                this.m_DataContext.AdministrationServeur?.TravauxEnCoursDC?.Close();
                this.m_DataContext.ManagerConfigurationDataFriendsVM.SelectedProvider?.ObjetBinded.Deconnecter(true);
                this.m_DataContext.Licences?.Dispose();
            }

            // Combines both vetoes. The close is cancelled when either the closing process
            // cancelled it or the save check refused.
            e.Cancel |= !canClose;

            // The server is disconnected only when the window is really closing.
            if (!e.Cancel)
            {
                this.m_DataContext.AdministrationServeur?.Disconnect();
            }
        }

        private void CanExecuteCommandDefault(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ExecuteCommandDefault(object sender, ExecutedRoutedEventArgs e)
        {
            // Shared with every Closing handler added in the loop. A window whose Closing is
            // cancelled sets it, and the next iteration stops before closing further windows.
            bool wasCanceled = false;
            // Propagate event to children
            foreach (Window w in Application.Current.Windows.OfType<Window>())
            {
                w.Closing += (s, ev) =>
                {
                    if (ev.Cancel)
                        wasCanceled = true;
                };
                if (wasCanceled)
                    break;

                w.Close();
            }
        }

        private void ButtonMenu_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;
            // The button's item is pushed to its context menu so the menu's bindings resolve
            // against the clicked row.
            button.ContextMenu!.DataContext = button.DataContext;
            ButtonContextMenu.IsOpen = true;
        }

        /// <summary>
        /// The button starts hidden with its translated caption. Window_KeyUp reveals it.
        /// </summary>
        private void Wiz()
        {
            btnOky.Visibility = Visibility.Collapsed;
            btnOky.Content = Traduction.rs_WizWiz;
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Visibility is restored only when _Sequence reports that it is completed by the
            // released key.
            if (_Sequence.IsCompletedBy(e.Key))
            {
                btnOky.Visibility = Visibility.Visible;
                this.m_DataContext.ManagerConfigurationAdministratorVM.BandeauOscillant.EstVisible = true;
            }
        }

        private void MenuItemShowMessageErreur(object sender, RoutedEventArgs e)
        {
        }

        private void MenuItemDiagnostics(object sender, RoutedEventArgs e)
        {
            FormDiagnostics formDiagnostics = new FormDiagnostics(new DiagnosticsVM());
            formDiagnostics.Show();
        }

        private void MenuLogs(object sender, RoutedEventArgs e)
        {
            // Starts a process on the path returned by AppDataHelper.GetCheminAppData(false).
            ProcessHelper.Start(AppDataHelper.GetCheminAppData(false), string.Empty, true, false, false);
        }

        private void MenuItemSansAction_OnClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Because this handler is async void, every failure is caught here and shown. The finally
        /// block clears the loading indicator on every exit path, including the early returns.
        /// </summary>
        private async void MenuRegenIDsProjet_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Prompt.ShowQuestion(Traduction.rs_EtesVousSurRegenIDsProjet) != EnumDialogResult.Yes)
                {
                    return;
                }

                this.IsChargementEnCours = true;
                this.LibelleChargementEnCours = Traduction.rs_RegenrationEnCours;

                if (this.m_DataContext.SelectedProjet is not null)
                {
                    // A new client is built per click, using the selected project's connection
                    // configuration. The call passes the project's token.
                    this.m_ServiceMaintenanceProjetClient = new ServiceMaintenanceProjetClient(this.m_DataContext.SelectedProjet.CnxAdministrator.Configuration);
                    RetourAvecErreur<bool> result = await this.m_ServiceMaintenanceProjetClient.RegenerateIdsAsync(this.m_DataContext.SelectedProjet.Jeton);
                    if (result.IsOperationReussie is false)
                    {
                        Prompt.ShowRetourAvecErreur(result);
                        return;
                    }

                    Prompt.ShowWarning(Traduction.rs_RegenIdTerminer);
                    // After a successful regeneration, the context is sent back through
                    // InnerRetourAccueilExecute.
                    this.m_DataContext.InnerRetourAccueilExecute(false, true, true);
                }
                else
                {
                    Prompt.ShowWarning(Traduction.rs_VeuillezSelectionnerProjet);
                }
            }
            catch (Exception exception)
            {
                Prompt.ShowException(exception);
            }
            finally
            {
                this.IsChargementEnCours = false;
                this.LibelleChargementEnCours = string.Empty;
            }
        }

        private void AppliquerPerteDeFocusAuxTextBoxPourLesBoutonNonFocusable()
        {
            MyRibbonWindow.AppliquerPerteDeFocusAuxTextBoxPourLesBoutonsNonFocusable(this);
        }

        /// <summary>
        /// Runs on a thread-pool thread through Task.Run in OnContentRendered.
        /// </summary>
        private void ShowUpdateWindows()
        {
            UpdaterManagerRUIHelper.VerifierNouvelleVersion(this.m_DataContext.ManagerConfigurationAdministratorVM.BandeauOscillant);
        }
    }
}

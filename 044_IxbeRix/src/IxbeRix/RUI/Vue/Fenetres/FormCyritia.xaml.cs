using IxbeRix.RUI.VueModele;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using MyTranslation = MyTranslation.FW.Traduction;

using GalroVik.RUI.Commun;
using MyKernel.RUI.Helper;


namespace IxbeRix.RUI.Vue.Fenetres
{
    /// <summary>
    /// Logique d'interaction pour FormCyritia.xaml
    /// </summary>
    public sealed partial class FormCyritia : MyRibbonWindow
    {
        private readonly global::IxbeRix.RUI.VueModele.CyritiaDC cyritiaDC;

        public FormCyritia(global::IxbeRix.RUI.VueModele.CyritiaDC cyritiaDC)
        {
            this.cyritiaDC = cyritiaDC;
            this.InitializeComponent();
            // Must follow InitializeComponent, because it touches btn_ModeAdmin, which is only
            // created there. The admin button and the banner start hidden.
            this.InitialiserModeAdmin();
        }

        public override string NomUniquePourSizeForm => "EDB3157F-E817-4e6b-9026-E804E4241C09";

        #region Event

        /// <summary>
        /// Cette action permet de lancer le test de nouvelle version en tâche de fond apres l'affichage du formulaire.
        /// Cette tâche permet de contrôle la version du logiciel en cours et de vérifier si il ya une nouvelle version disponible sur internet
        /// </summary>
        /// <param name="e"></param>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            // When diagnostics are active, the diagnostics window opens together with the main
            // form.
            if (Diagnostics.IsActif)
            {
                var form = new FormDiagnostics(new DiagnosticsVM());
                form.Show();
            }

            // Runs on a thread-pool thread so the version check does not hold up the first
            // display. It is not awaited, so the window never waits for its result.
            Task.Run(() =>
            {
                UpdaterManagerRUIHelper.VerifierNouvelleVersion(cyritiaDC.ManagerConfigurationDataFriendsVM.BandeauOscillant);
            });
        }

        protected override void OnActivated(EventArgs args)
        {
            base.OnActivated(args);
            // DataContext is assigned on the first activation only; later activations keep it.
            if (ReferenceEquals(DataContext, null))
            {
                DataContext = this.cyritiaDC;
            }
        }

        protected override void OnClosing(object sender, CancelEventArgs e)
        {
            base.OnClosing(sender, e);
            // Teardown runs only when a provider is selected: disconnect, close ETL management,
            // then start the closing process, which receives the event args and this window.
            // Without a provider, nothing is disconnected and the closing process is not started.
            if (cyritiaDC?.ManagerConfigurationDataFriendsVM.SelectedProvider != null)
            {
                cyritiaDC.ManagerConfigurationDataFriendsVM.SelectedProvider.ObjetBinded.Deconnecter(true);
                cyritiaDC.SelectedProjet?.FermerGestionETL();
                cyritiaDC.WorkerManager.LancerProcessusFermeture(e, this);
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Close is always available.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var closeState = new CloseState();
            closeState.IsCancelled = false;
            foreach (Window window in Application.Current.Windows.OfType<Window>())
            {
                // One handler instance is created on the first window and reused for all. The loop
                // stops at the first check that finds IsCancelled set; windows not yet reached
                // stay open.
                window.Closing += closeState.ClosingHandler ?? (closeState.ClosingHandler = closeState.OnWindowClosing);
                if (closeState.IsCancelled)
                {
                    //The close operation was cancelled. Forget about closing the app and serve the form to the user
                    return;
                }

                //Close window
                window.Close();
            }
        }

        private void btnMenu_Click(object sender, RoutedEventArgs e)
        {
            ToolsContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Cet event permet de passer en mode admin avec une séquence de touches
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormBase_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (_Sequence.IsCompletedBy(e.Key))
            {
                // The admin button and the banner appear only once the full key sequence is
                // completed. Nothing in this window hides them again.
                this.btn_ModeAdmin.Visibility = Visibility.Visible;
                cyritiaDC.ManagerConfigurationDataFriendsVM.BandeauOscillant.EstVisible = true;
            }
        }

        private void InitialiserModeAdmin()
        {
            this.btn_ModeAdmin.Visibility = Visibility.Collapsed;
            this.btn_ModeAdmin.Content = global::MyTranslation.FW.Traduction.rs_ModeAdmin;
            this.cyritiaDC.ManagerConfigurationDataFriendsVM.BandeauOscillant.EstVisible = false;
        }

        private void Wizzz_Hit(object sender, RoutedEventArgs e)
        {
        }

        private void ReinitialiserEtatVisualisation(object sender, RoutedEventArgs e)
        {
            // Resets to the enum's default, the value 0.
            this.cyritiaDC.EtatVisualisation = default(MyKernel.RUI.VueModele.MyEnum.EnumEtatVisualisationGeneral);
        }

        private void FormDiagnostics(object sender, RoutedEventArgs e)
        {
            var form = new FormDiagnostics(new DiagnosticsVM());
            form.Show();
        }

        /// <summary>
        /// Lancement de l'explorateur à l'endroit du fichier de paramétrage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RechercherFichierConfigurationAppData(object sender, RoutedEventArgs e)
        {
            ProcessHelper.Start(AppDataHelper.GetCheminAppData());
        }
        #endregion

        private sealed partial class CloseState
        {
            public bool IsCancelled;
            public CancelEventHandler ClosingHandler;
        }
    }
}

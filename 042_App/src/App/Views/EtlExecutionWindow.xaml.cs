using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace App.Views {
    /// <summary>
    /// Logique d'interaction pour EtlExecutionWindow.xaml
    /// </summary>
    internal sealed partial class EtlExecutionWindow : GalroVik.RUI.Vue.Fenetres.MyWindow {
        #region VariablesMembres

        /// <summary>
        /// Variable membre pour la propriété ExecutionETLDC
        /// </summary>
        private readonly IxbeRix.RUI.VueModele.ExecutionETLDC executionEtl;

        /// <summary>
        /// Indique que la fermeture a déjà été validée après l'annulation de l'ETL
        /// </summary>
        private bool fermetureValidee;

        #endregion

        #region Constructeur

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="e">ExecutionETLDC</param>
        /// <param name="n">Est ce new window</param>
        internal EtlExecutionWindow(IxbeRix.RUI.VueModele.ExecutionETLDC e, bool n) : base() {
            executionEtl = e;
            this.InitializeComponent();
            // The flag passed by the caller decides whether the window shows in the taskbar.
            this.ShowInTaskbar = n;
            base.Title = (executionEtl.IsSimulation ? MyTranslation.FW.Traduction.rs_SimulationETL : MyTranslation.FW.Traduction.rs_ETLSurOrdre) + MyTranslation.FW.Traduction.rs_Treeview4 + executionEtl.NomExecution;
            // With models shown: columns are 1*, a 5-pixel splitter and 3.3*, so the grid gets
            // about 77% of the remaining width. Otherwise all three share one column.
            if (executionEtl.IsModelesVisible) {
                this.mainGrid.ColumnDefinitions.Add(new ColumnDefinition() {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                this.mainGrid.ColumnDefinitions.Add(new ColumnDefinition() {
                    Width = new GridLength(5, GridUnitType.Pixel)
                });
                this.mainGrid.ColumnDefinitions.Add(new ColumnDefinition() {
                    Width = new GridLength(3.3, GridUnitType.Star)
                });
                Grid.SetColumn(this.modelsPanel, 0);
                Grid.SetColumn(this.splitter, 1);
                Grid.SetColumn(this.executionGrid, 2);
            } else {
                this.mainGrid.ColumnDefinitions.Add(new ColumnDefinition() {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                Grid.SetColumn(this.modelsPanel, 0);
                Grid.SetColumn(this.splitter, 0);
                Grid.SetColumn(this.executionGrid, 0);
            }
        }

        #endregion

        #region Redefinition

        /// <summary>
        /// Récupérer le nom unique de la fenêtre
        /// </summary>
        public override string NomUniquePourSizeForm => "{1a0e3aa6b45a424f8bf5a8c80c930407_4ffd6ec9fd47430d98469e8e3abd0ce6}";

        #endregion

        #region Redefinition

        /// <summary>
        /// Se produit lorsque la fenêtre est activée.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e) {
            base.OnActivated(e);
            if (base.DataContext == null) {
                base.DataContext = executionEtl;
            }
        }

        /// <summary>
        /// Méthode déclenché lors de la fermeture de la fenêtre
        /// </summary>
        /// <param name="e"></param>
        protected override async void OnClosing(CancelEventArgs e) {
            if (fermetureValidee) {
                base.OnClosing(e);
                return;
            }
            // A queued job is cancelled on close so that its state goes back to not
            // started.
            bool annuler_etl = executionEtl.EtatTraitement == MyKernel.BI.BI.MyEnum.EnumEtatTraitement.EnAttente;
            if (executionEtl.EtatTraitement == MyKernel.BI.BI.MyEnum.EnumEtatTraitement.EnCours || executionEtl.EtatTraitement == MyKernel.BI.BI.MyEnum.EnumEtatTraitement.EnPause) {
                bool est_en_cours = executionEtl.EtatTraitement == MyKernel.BI.BI.MyEnum.EnumEtatTraitement.EnCours;
                if (est_en_cours) {
                    // A running job is paused while the question is shown and resumed if the user
                    // answers no; a suspended one stays suspended.
                    executionEtl.PauseExecute();
                }
                if (GalroVik.FW.Classe.Prompt.ShowMessage(MyTranslation.FW.Traduction.rs_FermerFenetreArreteETL, GalroVik.FW.MyEnum.EnumCustomDialogIcons.Interrogation, GalroVik.FW.MyEnum.EnumBoutonsDialog.OuiNon) == GalroVik.FW.MyEnum.EnumDialogResult.Oui) {
                    annuler_etl = true;
                } else if (est_en_cours) {
                    executionEtl.LancerExecute(false);
                }
            }
            if (annuler_etl) {
                // Closing is held until the cancellation has finished, then requested again.
                e.Cancel = true;
                try {
                    // Failures are only logged; the state check below then decides whether the
                    // window closes.
                    await executionEtl.AnnulerETL();
                } catch (Exception ex) {
                    GalroVik.FW.Helper.Journal.EcrireException(ex);
                }
                if (executionEtl.EtatTraitement == MyKernel.BI.BI.MyEnum.EnumEtatTraitement.PasLanced) {
                    executionEtl.Fermer();
                    fermetureValidee = true;
                    Dispatcher.BeginInvoke(new Action(this.Close));
                }
                return;
            }
            // The window closes only when the job is back to not started; otherwise closing is
            // cancelled.
            if (executionEtl.EtatTraitement == MyKernel.BI.BI.MyEnum.EnumEtatTraitement.PasLanced) {
                executionEtl.Fermer();
                // No await is reached on this path, so e.Cancel is read as set here.
                base.OnClosing(e);
            } else {
                e.Cancel = true;
            }
        }

        #endregion
    }
}

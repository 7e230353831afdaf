using System;

namespace App.Views {
    /// <summary>
    /// Logique d'interaction pour CloseOrCancelWindow.xaml
    /// </summary>
    internal sealed partial class CloseOrCancelWindow : GalroVik.RUI.Vue.Fenetres.MyWindow {
        #region VariablesMembres

        /// <summary>
        /// Variable membre pour le contexte de la fenêtre
        /// </summary>
        private readonly CloseDialogViewModel viewModel;

        #endregion

        #region Constructeur

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="e">Contexte de la fenêtre</param>
        public CloseOrCancelWindow(CloseDialogViewModel e) : base() {
            viewModel = e;
            this.InitializeComponent();
            // The button text depends on the mode: close or cancel.
            this.closeButton.Content = viewModel.IsCloseMode() ? MyTranslation.FW.Traduction.rs_Fermer : MyTranslation.FW.Traduction.rs_Annuler;
        }

        #endregion

        #region Redefinition

        /// <summary>
        /// Récupérer le nom unique de la fenêtre
        /// </summary>
        public override string NomUniquePourSizeForm => "{4da4ed73e4b24f1489a625f0be5fd355_20ce1196035b4a699b3db5d695fdb601}";

        #endregion

        #region Redefinition

        /// <summary>
        /// Se produit lorsque la fenêtre est activée.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e) {
            base.OnActivated(e);
            // Applied on activation only while empty, so a DataContext set by the caller is kept.
            if (base.DataContext == null) {
                base.DataContext = viewModel;
            }
        }

        #endregion
    }
}

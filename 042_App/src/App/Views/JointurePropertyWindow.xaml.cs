using System;

namespace App.Views {
    /// <summary>
    /// Logique d'interaction pour JointurePropertyWindow.xaml
    /// </summary>
    internal sealed partial class JointurePropertyWindow : GalroVik.RUI.Vue.Fenetres.MyWindow {
        #region VariablesMembres

        /// <summary>
        /// Variable membre pour la propriété ProprieteJointure
        /// </summary>
        private readonly MyData.RUI.VueModele.ProprieteJointureDC proprieteJointure;

        #endregion

        #region Constructeur

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="e">ProprieteJointure</param>
        internal JointurePropertyWindow(MyData.RUI.VueModele.ProprieteJointureDC e) : base() {
            proprieteJointure = e;
            this.InitializeComponent();
        }

        #endregion

        #region Redefinition

        /// <summary>
        /// Récupérer le nom unique de la fenêtre
        /// </summary>
        public override string NomUniquePourSizeForm => "{501e4c36633d474c87fa31e3e2c86a06_d213b7466aa542409484e118fdc14944}";

        #endregion

        #region Redefinition

        /// <summary>
        /// Se produit lorsque la fenêtre est activée.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e) {
            base.OnActivated(e);
            // Set on activation rather than in the constructor, and only while empty, so a
            // DataContext assigned by the caller is kept and repeated activations do not reset it.
            if (base.DataContext == null) {
                base.DataContext = proprieteJointure;
            }
        }

        #endregion
    }
}

using System;
using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
    /// <summary>
    /// Fenêtre affichant le vue modèle de la requête
    /// </summary>
    internal sealed partial class PrimaryDialogWindow : MyWindow
    {
        /// <summary>
        /// The view model is held here and only attached on first activation, so bindings resolve
        /// once the window is shown.
        /// </summary>
        private readonly RequeteEditVM vueModele;
        /// <summary>
        /// Nom permettant de mémoriser la dimension
        /// </summary>
        public override string NomUniquePourSizeForm
        {
            get
            {
                // Key under which this window's size is stored; changing it loses the saved size.
                return "DebogageFenetre";
            }
        }


        /// <summary>
        /// Constructeur
        /// </summary>
        public PrimaryDialogWindow(RequeteEditVM vueModele)
        {
            this.InitializeComponent();
            this.vueModele = vueModele;
        }

        /// <summary>
        /// Méthode exécuter lors de l'activation de la fenêtre
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Activation fires on every focus return; the null check keeps the first assignment
            // and avoids rebinding.
            if (this.DataContext == null)
                this.DataContext = vueModele;
        }
    }
}

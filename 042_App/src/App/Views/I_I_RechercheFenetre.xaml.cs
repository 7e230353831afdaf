using System;
using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
    /// <summary>
    /// Fenêtre dont la zone de saisie reçoit le focus à l'affichage
    /// </summary>
    internal sealed partial class FocusingWindow : MyWindow
    {
        private readonly CreateModelVM vueModele;

        /// <summary>
        /// Nom permettant de mémoriser la dimension
        /// </summary>
        public override string NomUniquePourSizeForm
        {
            get
            {
                // Key under which this window's size is stored; changing it loses the saved size.
                return "RechercheFenetre";
            }
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        public FocusingWindow(CreateModelVM vueModele
     )
        {
            this.vueModele = vueModele;
            this.InitializeComponent();
            // Focus is given after rendering, once the text box is laid out and able to receive
            // it.
            this.ContentRendered += this.FocusingWindow_ContentRendered;
        }

        /// <summary>
        /// on focus recherche
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FocusingWindow_ContentRendered(object? sender, EventArgs e)
        {
            GalroVik.RUI.Helper.FocusHelper.MyFocus(RechercherTextBox);
        }

        /// <summary>
        /// on close
        /// </summary>
        protected override void OnClosing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(sender, e);
            // Detaching the handler on closing lets the window stop holding the subscription.
            this.ContentRendered -= this.FocusingWindow_ContentRendered;
        }

        /// <summary>
        /// Méthode exécuter lors de l'activation de la fenêtre
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Activation fires on every focus return; the null check keeps the first assignment.
            if (this.DataContext == null)
                this.DataContext = vueModele;
        }
    }
}

/*
 * Hosts an editor window for a ChampCalculedBaseDC. The data context is attached on first
 * activation, and keyboard focus moves to champTextBox once the content has rendered.
 */
using MyKernel.RUI.VueModele;
using System;
using System.Windows;
using System.Windows.Controls;
using GalroVik.RUI.Vue.Fenetres;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Logique d'interaction pour FormChampCalculed.xaml
    /// </summary>
    public sealed partial class FormChampCalculed : MyWindow
    {
        #region Membres

        private readonly ChampCalculedBaseDC champCalculedDC;
        #endregion

        #region Constructeurs

        public FormChampCalculed(ChampCalculedBaseDC champCalculedDC)
        {
            this.champCalculedDC = champCalculedDC;

            InitializeComponent();

            // ContentRendered fires after the first render, when the text box can take focus. The
            // handler is removed again in OnClosing.
            ContentRendered += _ContentRendered;
        }
        #endregion

        #region Overrides

        // L'id du formulaire permettant de le reseizer
        public override String NomUniquePourSizeForm
        {
            get
            {
                return ExtensionsHelper.AutoToString();
            }
        }
        #endregion

        #region Fonctions private

        private void _ContentRendered(object sender, EventArgs e)
        {
            FocusHelper.MyFocus(champTextBox);
        }


        protected override void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(sender, e);

            ContentRendered -= _ContentRendered;
        }

        protected override void OnActivated(EventArgs args)
        {
            base.OnActivated(args);

            // A DataContext set by the caller before activation is kept; otherwise champCalculedDC
            // is used, and later activations leave it unchanged.
            if (DataContext == null)
                DataContext = champCalculedDC;
        }
        #endregion
    }
}

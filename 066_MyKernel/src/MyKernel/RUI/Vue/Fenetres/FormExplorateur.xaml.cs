/*
 * Explorer window driven by an ExplorateurBaseVM. The view model becomes the DataContext on
 * activation when none is set. A double-click on an item opens the selection, and a mouse click
 * clears the selection through Selecteur. Unlike the sibling windows, the context is assigned
 * before base.OnActivated runs, so base activation logic already sees it.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using MyKernel.RUI.VueModele;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using GalroVik.RUI.Vue.Fenetres;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Logique d'interaction pour FormExplorateur.xaml
    /// </summary>
    public sealed partial class FormExplorateur
    {
        private readonly ExplorateurBaseVM _explorateur;

        /// <summary>
        /// FormExplorateur
        /// </summary>
        /// <param name="explorateur"></param>
        public FormExplorateur(ExplorateurBaseVM explorateur)
        {
            _explorateur = explorateur;
            this.InitializeComponent();
        }

        public override string NomUniquePourSizeForm
        {
            get
            {
                return "FormExplorateur";
            }
        }

        /// <summary>
        /// OnActivated
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e)
        {
            // Only a null DataContext is replaced, so later activations keep the existing context.
            if (DataContext == null)
            {
                DataContext = _explorateur;
            }
            base.OnActivated(e);
        }

        private void OnMouseItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // All opening logic lives in the view model; the window only forwards the
            // double-click.
            _explorateur.OuvrirSelection();
        }

        private void OnMouseClick(object sender, MouseButtonEventArgs e)
        {
            // Clears the current selection on click, passing true through unchanged.
            _explorateur.Selecteur.Deselectionner(true);
        }
    }
}

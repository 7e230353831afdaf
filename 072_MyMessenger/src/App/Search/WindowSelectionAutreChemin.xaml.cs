/*
 * Window for a NouvelleDiffusionVM that puts keyboard focus in its watermarked text box once its
 * content has rendered. The view model is held from construction but becomes the DataContext only
 * on an activation where none is set. The render handler is detached when the window closes.
 */
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using System;
using System.ComponentModel;

namespace App.Search
{
    /// <summary>
    /// Logique d'interaction pour WindowSelectionAutreChemin.xaml
    /// </summary>
    internal sealed partial class FiligraneWindow : MyWindow
    {
        private readonly NouvelleDiffusionVM _context;

        public FiligraneWindow(NouvelleDiffusionVM context)
        {
            _context = context;
            InitializeComponent();
            ContentRendered += OnContentRendered;
        }

        #region Override

        public override string NomUniquePourSizeForm => nameof(FiligraneWindow);

        private void OnContentRendered(object sender, EventArgs e)
        {
            FocusHelper.MyFocus(FiligraneTextBox);
        }

        protected override void OnClosing(object sender, CancelEventArgs e)
        {
            base.OnClosing(sender, e);
            // Detached after the base closing logic has run, so a reopened render cannot refocus a
            // closing window.
            ContentRendered -= OnContentRendered;
        }

        #endregion Override

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Only fills an empty DataContext, so later activations keep whatever context is
            // already in place.
            if (DataContext == null)
            {
                DataContext = _context;
            }
        }
    }
}

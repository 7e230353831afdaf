/*
 * Shows an about window bound to an AProposDC, optionally centred on a given point after loading.
 * Escape or Enter closes it, while Ctrl+C asks the data context to copy its information.
 */
using MyKernel.RUI.VueModele;
using System;
using System.Windows;
using System.Windows.Input;
using GalroVik.RUI.Vue.Fenetres;
using MyCore.FW.Helper;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Interaction logic for FormAPropos.xaml
    /// </summary>
    public sealed partial class FormAPropos : MyWindow
    {
        private readonly AProposDC _aProposDC;

        private readonly Double? _x;
        private readonly Double? _y;

        public FormAPropos(AProposDC aProposDC, Double? pointCentralX = null, Double? pointCentralY = null)
        {
            InitializeComponent();

            _aProposDC = aProposDC;
            DataContext = _aProposDC;

            _x = pointCentralX;
            _y = pointCentralY;

            // The Loaded handler is attached only when both coordinates are given; a single
            // coordinate leaves the default placement.
            if (_x.HasValue && _y.HasValue)
            {
                Loaded += this._FormAPropos_Loaded;
            }
        }

        // L'id du formulaire permettant de le reseizer
        public override String NomUniquePourSizeForm => ExtensionsHelper.AutoToString();

        private void _FormAPropos_Loaded(Object e, System.EventArgs n)
        {
            if (_x.HasValue && _y.HasValue)
            {
                // Example: point (800, 500), Width 400 and ActualHeight 300 give Left 600 and Top
                // 350. The handler then detaches itself so it runs only once.
                Left = _x.Value - (Width / 2);
                Top = _y.Value - (ActualHeight / 2);
            }

            Loaded -= this._FormAPropos_Loaded;
        }

        private void _FormAPropos_KeyDown(Object e, KeyEventArgs n)
        {
            if (n.Key == Key.Escape || n.Key == Key.Enter)
            {
                Close();
            }
            else if (n.Key == Key.C && n.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                _aProposDC.CopierInformations();
            }
        }
    }
}

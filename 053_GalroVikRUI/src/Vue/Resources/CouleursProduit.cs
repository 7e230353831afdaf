/*
 * Derives brushes from one product color set at startup. Initialiser replaces the color, and
 * SolidColorBrushProduit converts it to a new WPF brush on every read. Each of the four tint
 * properties builds a brush through CreerTeinte on its first read and returns that cached instance
 * afterwards. The cache is never cleared, so Initialiser has to run before any tint property is
 * read, or the tints stay derived from the default gray.
 */
using System.Windows.Media;
using GalroVik.RUI.Vue.Helpers;

namespace GalroVik.RUI.Vue.Resources
{
    public static class CouleursProduit
    {
        #region Variables
        /// <summary>
        /// Opaque gray (80,80,80), used until Initialiser is called.
        /// </summary>
        private static System.Drawing.Color _couleurProduit = System.Drawing.Color.FromArgb(255, 80, 80, 80);
        private static SolidColorBrush? _ribbonComponentIsPressed;
        private static SolidColorBrush? _ribbonComponentIsMouseOver;
        private static SolidColorBrush? _selectionTabColorBrush;
        private static SolidColorBrush? _hoverColorBrush;
        #endregion

        public static void Initialiser(System.Drawing.Color couleurProduit)
        {
            _couleurProduit = couleurProduit;
        }

        /// <summary>
        /// Being expression-bodied, each read allocates a fresh brush from the current color, so
        /// two reads are never the same object.
        /// </summary>
        public static SolidColorBrush SolidColorBrushProduit => new(Color.FromArgb(_couleurProduit.A, _couleurProduit.R, _couleurProduit.G, _couleurProduit.B));

        public static SolidColorBrush RibbonComponentIsPressed
        {
            get
            {
                if (_ribbonComponentIsPressed is not null)
                    return _ribbonComponentIsPressed;

                // Only the factor passed to CreerTeinte differs between the tint properties: 0.8
                // here, 0.95 for mouse-over, 0.1 for the selected tab and 0.4 for hover.
                _ribbonComponentIsPressed = CreerTeinte(0.8f);

                return _ribbonComponentIsPressed;
            }
        }

        public static SolidColorBrush RibbonComponentIsMouseOver
        {
            get
            {
                if (_ribbonComponentIsMouseOver is not null)
                    return _ribbonComponentIsMouseOver;

                _ribbonComponentIsMouseOver = CreerTeinte(0.95f);

                return _ribbonComponentIsMouseOver;
            }
        }

        public static SolidColorBrush SelectionTabColorBrush
        {
            get
            {
                if (_selectionTabColorBrush is not null)
                    return _selectionTabColorBrush;

                _selectionTabColorBrush = CreerTeinte(0.1f);

                return _selectionTabColorBrush;
            }
        }

        public static SolidColorBrush HoverColorBrush
        {
            get
            {
                if (_hoverColorBrush is not null)
                    return _hoverColorBrush;

                _hoverColorBrush = CreerTeinte(0.4f);

                return _hoverColorBrush;
            }
        }

        private static SolidColorBrush CreerTeinte(float evaluation)
        {
            System.Drawing.Color solidColorBrushProduit = _couleurProduit;
            // Copies the System.Drawing A, R, G and B into a WPF Color, then chains three
            // ColorsHelper.Lerp calls: toward White with evaluation, toward Black with 0.04, and
            // toward White with 0.1. Only the first factor varies.
            return new(ColorsHelper.Lerp(ColorsHelper.Lerp(ColorsHelper.Lerp(Color.FromArgb(solidColorBrushProduit.A, solidColorBrushProduit.R, solidColorBrushProduit.G, solidColorBrushProduit.B), Colors.White, evaluation), Colors.Black, 0.04f), Colors.White, 0.1f));
        }
    }
}

/*
 * Holds one static array of two solid brushes that every caller shares.
 */
namespace App.Views
{
    internal static class BackgroundBrushes
    {
        /// <summary>
        /// Index 0 reuses a resource brush; index 1 is an opaque color built from ARGB bytes.
        /// </summary>
        public static readonly System.Windows.Media.SolidColorBrush[] Palette = [
            GalroVik.RUI.Vue.Resources.Couleurs.BlancPur,
            new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xff, 0xdf, 0xef)),
        ];
    }
}

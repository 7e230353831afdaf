/*
 * Shared numbers, flags, thicknesses, font families and small arrays for the view layer. They are
 * held as static readonly fields that the static initializer sets in declaration order.
 */
using System.Windows;
using System.Windows.Media;

namespace GalroVik.RUI.Vue.Resources
{
    public static class Valeurs
    {
        public static readonly int ZeroInt = 0;
        public static readonly int UnInt = 1;
        public static readonly int DeuxInt = 2;
        public static readonly int TroisInt = 3;

        public static readonly double ZeroDouble = 0;
        public static readonly double UnDouble = 1;
        public static readonly double DeuxDouble = 2;
        public static readonly double DeuxVirguleCinqDouble = 2.5;
        public static readonly double QuatreDouble = 4;
        public static readonly double QuatreVingtCinqDouble = 85;
        public static readonly double CinquanteDouble = 50;
        public static readonly double DeuxCentDouble = 200;

        public static readonly bool TrueBool = true;
        public static readonly bool FalseBool = false;

        public static readonly double HauteurConteneursDeTexte = 26;

        /// <summary>
        /// Thickness takes left, top, right and bottom: 10 horizontal and 1 vertical here, 8
        /// horizontal for editable containers and 2 for the numeric up-down.
        /// </summary>
        public static readonly Thickness PaddingConteneursNonEditables = new(10, 1, 10, 1);
        public static readonly Thickness PaddingConteneursEditables = new(8, 1, 8, 1);
        public static readonly Thickness PaddingNumericUpDown = new(2, 1, 2, 1);

        public static readonly double LargeurOptimaleRibbonWindows = 1280;
        public static readonly double HauteurOptimaleRibbonWindows = 720;
        /// <summary>
        /// These are computed from the optimal sizes, so they must stay below them: 1280 - 2.0 * 20
        /// = 1240 and 720 - 40 = 680. Moved above, they would read 0 and give -40.
        /// </summary>
        public static readonly double LargeurMiniRibbonWindows = LargeurOptimaleRibbonWindows - 2.0 * 20;
        public static readonly double HauteurMiniRibbonWindows = HauteurOptimaleRibbonWindows - 2.0 * 20;

        public static readonly FontFamily FontFamily = new("Inter");
        public static readonly FontFamily FontFamilyCenter = new("Inter Zero");
        public static readonly FontFamily FontFamilyConsolas = new("Consolas");

        /// <summary>
        /// These are fractions in the 0 to 1 range that Opacity accepts.
        /// </summary>
        public static readonly double IsEnabledOpacity = 0.5;
        public static readonly double IsMouseOverOpacity = 0.8;
        public static readonly double IsPressedOpacity = 0.7;

        public static readonly double EpaisseurScrollBar = 11;

        public static readonly double HauteurBoutonsScrollBar = 6;

        public static readonly double RatioLargeurFlecheCombo = 2.5;

        /// <summary>
        /// readonly fixes only the array references. Elements can still be reassigned, which
        /// changes the values for every user.
        /// </summary>
        public static readonly int[] Array12 = new[] { 1, 2 };
        public static readonly int[] Array10 = new[] { 1, 0 };
        public static readonly int[] Array14727 = new[] { 147, 27 };

        /// <summary>
        /// Element 0 has a bottom margin of 10, and element 1 is zero on all sides.
        /// </summary>
        public static readonly Thickness[] Thicknesses10Bot0 = new Thickness[] { new(0, 0, 0, 10), new(0, 0, 0, 0) };

        public static readonly string Empty = string.Empty;
    }
}

/*
 * Fixed colour lists: seven palette colours and three trend colours, built as fully opaque RGB
 * values anew on each enumeration. PaletteTelbeZa takes its palette colours from here.
 */
using System.Collections.Generic;
using System.Drawing;

namespace VelmeRex.BI.Classe.Theme
{
    public static partial class PaletteTelbeZaV5
    {
        /// <summary>
        /// Order matters: PaletteTelbeZa numbers these by position, so the first is palette index 0
        /// and the seventh is index 6.
        /// </summary>
        public static IEnumerable<Color> GetCouleurs()
        {
            yield return Color.FromArgb(87, 99, 169);
            yield return Color.FromArgb(235, 183, 47);
            yield return Color.FromArgb(103, 194, 64);
            yield return Color.FromArgb(250, 100, 81);
            yield return Color.FromArgb(207, 70, 182);
            yield return Color.FromArgb(255, 158, 84);
            yield return Color.FromArgb(37, 213, 243);
        }
        /// <summary>
        /// Three trend colours. Their order matches how PaletteTelbeZaV5 lists positive, neutral
        /// and negative.
        /// </summary>
        public static IEnumerable<Color> GetTendances()
        {
            yield return Color.FromArgb(127, 189, 0);
            yield return Color.FromArgb(253, 188, 1);
            yield return Color.FromArgb(218, 1, 3);
        }
    }
}

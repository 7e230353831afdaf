using System.Drawing;

namespace MyKernel.BI.Resources
{
    /// <summary>
    /// Les couleurs par défaut des thèmes (used by 035's palettes, themes and swatches). The trend
    /// colours are those of 035's PaletteTelbeZaV5.CouleursTendances (positive, negative, neutral); the others' values are
    /// not in the snapshot: Color.Empty (no colour).
    /// </summary>
    public static partial class CouleursTheme
    {
        public static Color DefaultCouleurPalette => Color.Empty;

        public static Color DefaultCouleurTendance1 => Color.FromArgb(255, 92, 184, 92);

        public static Color DefaultCouleurTendance2 => Color.FromArgb(255, 217, 83, 79);

        public static Color DefaultCouleurTendance3 => Color.FromArgb(255, 254, 165, 67);
    }
}

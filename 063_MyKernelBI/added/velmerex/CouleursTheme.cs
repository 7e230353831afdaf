using System.Drawing;

namespace MyKernel.BI.Resources
{
    /// <summary>
    /// Les couleurs par défaut des thèmes (written from their callers: 035's palettes, themes and swatches). Their values
    /// are not in the snapshot: each is Color.Empty (no colour).
    /// </summary>
    public static partial class CouleursTheme
    {
        public static Color DefaultCouleurPalette => Color.Empty;

        public static Color DefaultCouleurTendance1 => Color.Empty;

        public static Color DefaultCouleurTendance2 => Color.Empty;

        public static Color DefaultCouleurTendance3 => Color.Empty;
    }
}

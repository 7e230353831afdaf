using System.Drawing;

namespace MyKernel.BI.Resources
{
    /// <summary>
    /// The greys of the themes' complementary colours (the target-value swatch), the same greys as the screens' (GalroVik.RUI Couleurs).
    /// </summary>
    public static partial class CouleursTheme
    {
        public static Color Gris3 => Color.FromArgb(191, 199, 209);

        public static Color Gris4 => Color.FromArgb(123, 138, 160);

        public static Color Gris5 => Color.FromArgb(54, 60, 79);
    }
}

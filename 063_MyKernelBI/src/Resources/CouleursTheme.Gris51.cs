using System.Drawing;

namespace MyKernel.BI.Resources
{
    /// <summary>
    /// The dark grey behind a dashboard's text block (MyPage's report text editor picks its text colour against it):
    /// the colour of GalroVik.RUI's Couleurs.Gris51.
    /// </summary>
    public static partial class CouleursTheme
    {
        public static Color Gris51 => Color.FromArgb(46, 51, 67);
    }
}

using System.Drawing;

namespace MyKernel.BI.Resources
{
    /// <summary>
    /// The default colour of a dashboard's action button (ThemeDashboard.DefaultCouleurBoutonAction); like the other
    /// default theme colours, its value is not in the snapshot: Color.Empty (no colour).
    /// </summary>
    public static partial class CouleursTheme
    {
        public static Color DefaultCouleurBoutonAction => Color.Empty;
    }
}

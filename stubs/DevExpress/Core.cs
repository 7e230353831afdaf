// Stand-in for DevExpress.Xpf.Core's theme helper, which no registry serves: it holds the theme
// name and the SVG image choice that the programs set at start; nothing is drawn from them.
namespace DevExpress.Xpf.Core
{
    public static class ApplicationThemeHelper
    {
        /// <summary>Name of the theme that the application's windows take.</summary>
        public static string ApplicationThemeName { get; set; }

        /// <summary>Whether the controls take the default SVG images.</summary>
        public static bool UseDefaultSvgImages { get; set; }
    }
}

namespace DevExpress.Xpf.Core.Native
{
    public static class ConvertExtensions
    {
        public static System.Drawing.Color ToDrawingColor(this System.Windows.Media.Color color)
            => System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
    }
}

using System.Collections.Generic;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Interface.Theme;

namespace VelmeRex.BI.Interface.Theme
{
    /// <summary>A palette's trend colours (positive, neutral, negative), which Palette and PaletteTelbeZa give and the themes read.</summary>
    public partial interface IPalette
    {
        IEnumerable<CouleurTheme> GetCouleursTendances();
    }

    /// <summary>A theme whose palette the user picks (ThemeProjet; the Page's palette choice sets it).</summary>
    public interface IThemeSelectionnable
    {
        void SetPaletteSelectionned(IPalette palette);
    }
}

namespace VelmeRex.BI.Entities.Theme
{
    /// <summary>The key of the built-in palette, its class key.</summary>
    internal static class PaletteTelbeZa
    {
        public const string CLE = nameof(PaletteTelbeZa);
    }

    /// <summary>The key of a palette manager's list of palettes ("Palettes", the key of its list).</summary>
    internal static class PaletteBuild
    {
        public const string CLE = "Palettes";
    }

    /// <summary>The key of the project theme, its class key (older dashboards kept their title alignment under it).</summary>
    internal static class ThemeProjet
    {
        public const string CLE = "ThemeProject";
    }
}

namespace VelmeRex.BI.Classe.Theme
{
    /// <summary>The keys of ThemeDashboard: its class key and those of its properties.</summary>
    internal static class ThemeDashboardBuild
    {
        public const string CLE = "ThemeDashboard";
        public const string CLE_COULEURACTION = "ActionButtonColor";
        public const string CLE_ICONETABLEAUDEBORD = "Partial.DashboardIconColor";
        public const string CLE_INFOEXTENSION = "InfoExtension";
    }

    /// <summary>A dashboard's theme is saved and copied with its dashboard.</summary>
    public sealed partial class ThemeDashboard : ICopyable, IEnregistrable, IThemeSelectionnable
    {
    }

    /// <summary>The key of the palette class (Palette.Cle), by which a palette manager makes a saved palette again.</summary>
    public sealed partial class Palette
    {
        public const string CLE = nameof(Palette);
    }

    /// <summary>The number of a colour in its kind (CouleurTheme takes it from the identifier).</summary>
    public partial class IdentifiantCouleur
    {
        internal int Numero => _Numero;
    }

    /// <summary>The keys of ThemeCarte's colours (its properties' keys).</summary>
    internal static class PALETTE
    {
        public const string CLE_COULEURPRINCIPALE = "MainColor";
        public const string CLE_COULEURMARQUEUR = "MarkerColor";
        public const string CLE_COULEURSEUIL = "ThresholdColor";
    }

    /// <summary>The class key of ThemeCarte.</summary>
    internal static class ThemeCarteBuild
    {
        public const string CLE = "MapTheme";
    }

    /// <summary>The class key of PalettesManager.</summary>
    internal static class PalettesManagerBuild
    {
        public const string CLE = "PalettesManager";
    }
}

namespace VelmeRex.BI.Static
{
    /// <summary>
    /// The prefix of the Center's internal error messages (the themes' and palette manager's copy and load errors put
    /// their number after it); its text is not in the snapshot: it reads as its own name.
    /// </summary>
    internal static class IdentificationInterne
    {
        public const string IdentificationsCenter = nameof(IdentificationsCenter);
    }
}

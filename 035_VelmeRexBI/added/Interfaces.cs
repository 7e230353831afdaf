using MyTableur.FW.FW.MyEnum;

namespace VelmeRex.BI.Interface
{
    /// <summary>An object whose legend can be placed (ProprieteCarte, ProprieteGraphiqueCenter).</summary>
    public interface IPositionLegende
    {
        EnumPositionLegendeGraphique PositionLegende { get; set; }
    }

    /// <summary>The trend formatting of a KPI (MiseEnFormeTendance); its callers use no member through it.</summary>
    public interface IMiseEnFormeTendance
    {
    }
}

namespace VelmeRex.BI.Interface.Theme
{
    using VelmeRex.BI.Classe.Theme;
    using VelmeRex.BI.MyEnum.Theme;

    /// <summary>A colour theme (the palettes): its colours (Palette compares two palettes by them).</summary>
    public interface ITheme
    {
        IEnumerable<CouleurTheme> GetCouleurs();
    }

    /// <summary>The theme of a dashboard as the swatches (Nuancier*) read it; ThemeDashboard implements it.</summary>
    public interface IThemeDashboard
    {
        CouleurTheme CouleurBoutonAction { get; }
        IEnumerable<CouleurTheme> GetCouleurs();
        IEnumerable<CouleurTheme> GetCouleursTendances();
        IPalette GetPaletteSelectionned();
        EnumAlignementHorizontal PositionHorizontaleTitre => EnumAlignementHorizontal.Gauche;

        /// <summary>A complementary colour of the theme (the greys of the target-value swatch), numbered by its place in its group.</summary>
        CouleurTheme GetCouleurComplementaire(EnumCouleurComplementaire couleur) => new CouleurTheme(EnumTypeCouleur.Complementaire, couleur.GetNumero(), couleur switch
        {
            EnumCouleurComplementaire.ValueTarget0 => MyKernel.BI.Resources.CouleursTheme.Gris5,
            EnumCouleurComplementaire.ValueTarget1 => MyKernel.BI.Resources.CouleursTheme.Gris4,
            _ => MyKernel.BI.Resources.CouleursTheme.Gris3,
        });
    }
}

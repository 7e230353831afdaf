using System.Drawing;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>The swatches: the colours a dashboard offers for an element, taken from its theme.</summary>
    public class NuancierTests
    {
        /// <summary>A theme of three trend colours and two palette colours.</summary>
        private sealed class Theme : IThemeDashboard
        {
            public CouleurTheme CouleurBoutonAction { get; } = new(EnumTypeCouleur.Independante, 0, Color.Black);

            public IEnumerable<CouleurTheme> GetCouleurs() => [new(EnumTypeCouleur.Palette, 0, Color.Navy), new(EnumTypeCouleur.Palette, 1, Color.Orange)];

            public IEnumerable<CouleurTheme> GetCouleursTendances() => [new(EnumTypeCouleur.Tendance, 0, Color.Green), new(EnumTypeCouleur.Tendance, 1, Color.Gold), new(EnumTypeCouleur.Tendance, 2, Color.Red)];

            public IPalette GetPaletteSelectionned() => null!;
        }

        [Fact]
        public void LeNuancierDesTendancesKpiOffreLesTendancesPuisLaPalette()
        {
            var nuancier = new NuancierTendanceKPI(new Theme());

            Assert.Equal(
                [new CouleurNuancier(EnumTypeCouleur.Tendance, 0), new CouleurNuancier(EnumTypeCouleur.Tendance, 1), new CouleurNuancier(EnumTypeCouleur.Tendance, 2),
                 new CouleurNuancier(EnumTypeCouleur.Palette, 0), new CouleurNuancier(EnumTypeCouleur.Palette, 1)],
                nuancier.GetCouleursNuanciers());
        }

        [Fact]
        public void UneCouleurAuDelaDesCouleursDuThemeReprendDepuisLaPremiere()
        {
            var nuancier = new NuancierTendanceKPI(new Theme());

            Assert.Equal(Color.Gold.ToArgb(), nuancier.GetCouleur(new CouleurNuancier(EnumTypeCouleur.Tendance, 4)).ToArgb());
            Assert.Equal(Color.Navy.ToArgb(), nuancier.GetCouleur(new CouleurNuancier(EnumTypeCouleur.Palette, 2)).ToArgb());
        }

        [Fact]
        public void LeNuancierValeurCibleOffreLesGrisComplementairesDuTheme()
        {
            var nuancier = new NuancierValeurCible(new Theme());

            Assert.Equal(
                [new CouleurNuancier(EnumTypeCouleur.Complementaire, 0), new CouleurNuancier(EnumTypeCouleur.Complementaire, 1), new CouleurNuancier(EnumTypeCouleur.Complementaire, 2),
                 new CouleurNuancier(EnumTypeCouleur.Independante, 0), new CouleurNuancier(EnumTypeCouleur.Palette, 0), new CouleurNuancier(EnumTypeCouleur.Palette, 1),
                 new CouleurNuancier(EnumTypeCouleur.Tendance, 0), new CouleurNuancier(EnumTypeCouleur.Tendance, 1), new CouleurNuancier(EnumTypeCouleur.Tendance, 2)],
                nuancier.GetCouleursNuanciers());
            Assert.Equal(Color.FromArgb(123, 138, 160).ToArgb(), nuancier.GetCouleur(new CouleurNuancier(EnumTypeCouleur.Complementaire, 1)).ToArgb());
        }
    }
}

using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum.Theme;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>The colours of a waterfall chart (ThemeWaterfall): saved and read back, the total never a complementary colour.</summary>
    public class ThemeWaterfallTests
    {
        private static ThemeWaterfall Relire(ThemeWaterfall theme)
        {
            var groupe = new GroupePersistantDico(theme.Cle);
            theme.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            var relu = new ThemeWaterfall();
            Assert.True(relu.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            return relu;
        }

        [Fact]
        public void CouleursDuWaterfallRelues()
        {
            var theme = new ThemeWaterfall();
            theme.CouleurHausse = new CouleurNuancier(EnumTypeCouleur.Palette, 3, 60);

            ThemeWaterfall relu = Relire(theme);

            Assert.Equal(new CouleurNuancier(EnumTypeCouleur.Palette, 3, 60), relu.CouleurHausse);
            Assert.Equal(ThemeWaterfall.CouleurTotalDefaut, relu.CouleurTotal);
            Assert.Equal(ThemeWaterfall.CouleurBaisseDefaut, relu.CouleurBaisse);
        }

        [Fact]
        public void TotalComplementaireReluCommePremiereCouleurDeLaPalette()
        {
            var theme = new ThemeWaterfall();
            theme.CouleurTotal = new CouleurNuancier(EnumTypeCouleur.Complementaire, 2, 80);

            ThemeWaterfall relu = Relire(theme);

            // The colour becomes palette colour 0 and keeps its opacity.
            Assert.Equal(new CouleurNuancier(EnumTypeCouleur.Palette, 0, 80), relu.CouleurTotal);
        }
    }
}

using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum.Theme;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>The colours of a waterfall chart (ThemeWaterfall): the total never read back as a complementary colour.</summary>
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

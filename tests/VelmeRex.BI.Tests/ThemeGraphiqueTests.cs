using System.Drawing;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>The colours of a chart (ThemeGraphique): its complementary colours, its colour order and its palette variation saved and read back.</summary>
    public class ThemeGraphiqueTests
    {
        [Fact]
        public void ThemeDuGraphiqueRelu()
        {
            var theme = new ThemeGraphique { VariationPalette = EnumVariationPalette.Chaud };
            theme.CouleursComplementaires.Add(new CouleurTheme(EnumTypeCouleur.Complementaire, 0, Color.White));
            theme.CouleursComplementaires.Add(new CouleurTheme(EnumTypeCouleur.Complementaire, 1, Color.Black));
            theme.Ordre.Add(new IdentifiantCouleur(EnumTypeCouleur.Palette, 2));
            theme.Ordre.Add(new IdentifiantCouleur(EnumTypeCouleur.Complementaire, 1));
            var groupe = new GroupePersistantDico(theme.Cle);
            theme.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            var relu = new ThemeGraphique();
            Assert.True(relu.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);

            Assert.Equal(theme.CouleursComplementaires, relu.CouleursComplementaires);
            Assert.Equal(theme.Ordre, relu.Ordre);
            Assert.Equal(EnumVariationPalette.Chaud, relu.VariationPalette);
        }
    }
}

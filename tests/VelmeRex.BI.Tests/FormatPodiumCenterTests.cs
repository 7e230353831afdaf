using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum.Theme;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>The colours of a podium (FormatPodiumCenter): only a colour that is not its default is saved; both are read back.</summary>
    public class FormatPodiumCenterTests
    {
        [Fact]
        public void SeuleLaCouleurChangeeEstEnregistreePuisRelue()
        {
            var format = new FormatPodiumCenter();
            format.CouleurTexte = new CouleurNuancier(EnumTypeCouleur.Palette, 2, 70);
            var groupe = new GroupePersistantDico(format.Cle);

            format.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            Assert.False(groupe.Contains("FillColorPodium"));
            Assert.True(groupe.Contains("TextColorPodium"));

            var relu = new FormatPodiumCenter();
            Assert.True(relu.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            Assert.Equal(new CouleurNuancier(EnumTypeCouleur.Palette, 2, 70), relu.CouleurTexte);
            Assert.Equal(new CouleurNuancier(EnumTypeCouleur.Complementaire, 0), relu.CouleurRemplissage);
        }
    }
}

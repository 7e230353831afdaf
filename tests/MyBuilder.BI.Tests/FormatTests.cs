using System.Text;
using MyBuilder.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using Xunit;

namespace MyBuilder.BI.Tests
{
    public class FormatTests
    {
        private static GroupePersistantDico Relire(GroupePersistantDico groupe) => ProprieteJaugeTests.Relire(groupe);

        [Fact]
        public void Format_LuDeSesAnciennesCles_GardePoliceBordureEtOrientation()
        {
            var groupe = new GroupePersistantDico("Format");
            groupe.AjouterValeur("Arial", "PNom");
            groupe.AjouterValeur(true, "PBold");
            groupe.AjouterValeur("eebFine", "BordH");
            groupe.AjouterValeur("eebNone", "BordB");
            groupe.AjouterValeur("oVertical", "Orientation");

            var format = new Format();
            var retour = format.Charger(Relire(groupe), EnumEnregistrerArgs.Defaut, true);

            Assert.True(retour.IsOperationReussie);
            Assert.Equal("Arial", format.FontName);
            Assert.True(format.IsGras);
            Assert.Equal(EnumEpaisseurBordure.Ligne, format.BordH);
            Assert.Equal(EnumEpaisseurBordure.None, format.BordB);
            Assert.Equal(90, format.Degre);
        }

        [Fact]
        public void Format_BorduresNonHomogenes_PerdSesBordures()
        {
            var format = new Format { BordH = EnumEpaisseurBordure.Ligne, BordG = EnumEpaisseurBordure.Ligne, IsItalic = true };
            var groupe = new GroupePersistantDico("Format");
            format.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            groupe.AjouterValeur(false, "BorderHomogenius");

            var relu = new Format();
            relu.Charger(Relire(groupe), EnumEnregistrerArgs.Defaut, false);

            Assert.Null(relu.BordH);
            Assert.Null(relu.BordG);
            Assert.True(relu.IsItalic);
        }
    }
}

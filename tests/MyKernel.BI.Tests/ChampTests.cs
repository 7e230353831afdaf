using MyKernel.BI.BI.Classe;
using MyTranslation.FW.MyEnum;
using Xunit;

namespace MyKernel.BI.Tests
{
    public class ChampTests
    {
        [Fact]
        public void UneZoneDUneFormuleGrayDevientUnAppelDeZoneAutourDeSonNom()
        {
            // Déclaration de la zone Ville, puis son emploi entre guillemets dans la formule.
            string texte = Champ.RemplacerFormulesZoneGray("  as Texte, Ville\n\"Ville\"", EnumLangue.Sql);

            Assert.EndsWith("(Ville)", texte);
        }
    }
}

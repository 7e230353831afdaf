using Irony.Parsing;
using MyKernel.BI.Execution.Classe;
using Xunit;

namespace MyKernel.BI.Tests
{
    public class GrammaireFormuleTests
    {
        [Fact]
        public void LaGrammaireSeConstruitEtLitDeuxIdentifiantsJointsParOr()
        {
            var langage = new LanguageData(new GrammaireFormule());

            Assert.True(langage.CanParse(), string.Join("; ", langage.Errors));
            var arbre = new Parser(langage).Parse("ventes or achats");
            Assert.Empty(arbre.ParserMessages);
            Assert.NotNull(arbre.Root);
        }
    }
}

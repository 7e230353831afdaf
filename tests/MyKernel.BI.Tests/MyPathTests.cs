using MyKernel.BI.BI.Classe;
using Xunit;

namespace MyKernel.BI.Tests
{
    public class MyPathTests
    {
        [Fact]
        public void UnCheminReseauRestePartage()
        {
            Assert.Equal(@"\\serveur\partage\ventes.xlsx", new MyPath(@"\\serveur\partage\ventes.xlsx").GetPath());
        }
    }
}

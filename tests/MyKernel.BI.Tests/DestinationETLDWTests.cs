using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using Xunit;

namespace MyKernel.BI.Tests
{
    public sealed class DestinationETLDWTests
    {
        [Fact]
        public void ModifierLaCopieLaisseLaSourceTelleQuelle()
        {
            var source = new DestinationETLDW();
            source.NomTableSQL.Valeur = "VENTES";
            var copie = new DestinationETLDW();
            copie.Copy(source, new CopyArgs());

            copie.NomTableSQL.Valeur = "ACHATS";
            copie.IsConserverIndex.Heritage.AugmenterHeritage();

            Assert.Equal("VENTES", source.NomTableSQL.Valeur);
            Assert.Equal(-1, source.IsConserverIndex.Heritage.GetNiveauHeritage());
        }
    }
}

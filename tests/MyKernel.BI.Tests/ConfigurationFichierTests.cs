using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using Xunit;

namespace MyKernel.BI.Tests
{
    public sealed class ConfigurationFichierTests
    {
        [Fact]
        public void UneConfigurationDriveSansCheminEstRefuseeSansPlanter()
        {
            var configuration = new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Drive);

            Assert.False(configuration.IsValide().IsOperationReussie);
        }
    }
}

using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using Xunit;

namespace MyBuilder.BI.Tests
{
    public class SourceLocaleTests
    {
        [Fact]
        public void SourceLocale_SonModeleFichierPrendLeTypeDeSaStructure()
        {
            var texte = new SourceLocale(new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier), "Ventes");
            var web = new SourceLocale(new ConfigurationFichier(EnumStructure.XmlJson, EnumAcces.WebService), "Api");

            Assert.Equal(EnumTypeModele.Texte, texte.ModeleFichier.GetTypeModele());
            Assert.Same(texte.ModeleFichier, texte.ComplementModele.Modele);
            Assert.Equal(EnumTypeModele.WebService, web.ModeleFichier.GetTypeModele());
        }
    }
}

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

        [Fact]
        public void SourceLocale_Copiee_AUnModeleDeSaStructureEtSonComplement()
        {
            var source = new SourceLocale(new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier), "Ventes");

            var copie = (SourceLocale)source.CreerInstance();
            copie.Copy(source, MyKernel.BI.BI.Interface.CopyArgs.Defaut);

            Assert.Equal(EnumTypeModele.Texte, copie.ModeleFichier.GetTypeModele());
            Assert.Same(copie.ModeleFichier, copie.ComplementModele.Modele);
        }
    }
}

using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>The export of an extension's configuration file and its import back.</summary>
    public class FichierConfigExtensionTests
    {
        private static string EcrireFichier(GroupePersistantDico groupe)
        {
            string dossier = Path.Combine(Path.GetTempPath(), "MyAdministrator.BI.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dossier);
            string chemin = Path.Combine(dossier, "extension.xml");
            File.WriteAllText(chemin, ConvertisseurToXML.ToStringXML(groupe));
            return chemin;
        }

        private static FichierConfigExtension LireFichier(string chemin)
        {
            GroupePersistantDico groupe;
            using (FileStream flux = File.OpenRead(chemin))
                groupe = ConvertisseurFromXML.GroupeFromXML(flux, null, false);
            Directory.Delete(Path.GetDirectoryName(chemin), true);
            var config = new FichierConfigExtension();
            Assert.True(config.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);
            return config;
        }

        [Fact]
        public void ConfigurationExporteeSeReimporteALIdentique()
        {
            var config = new FichierConfigExtension("Ventes", "Connecteur des ventes", "CLE-42", "support@exemple.test", true, EnumTypeExportExtension.Commercial, "2.1");
            var groupe = new GroupePersistantDico("ConnectorInformations");
            config.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);

            FichierConfigExtension relu = LireFichier(EcrireFichier(groupe));

            Assert.Equal("Ventes", relu.Nom);
            Assert.Equal("Connecteur des ventes", relu.Description);
            Assert.Equal("CLE-42", relu.CleProduit);
            Assert.Equal("support@exemple.test", relu.CoordonneesContactExtension);
            Assert.True(relu.IsExporterParamsConnexion);
            Assert.Equal(EnumTypeExportExtension.Commercial, relu.Type);
            Assert.Equal("2.1", relu.Version);
        }

        [Fact]
        public void AncienneCleDeCoordonneesEstReprise()
        {
            var groupe = new GroupePersistantDico("ConnectorInformations");
            groupe.AjouterValeur("Ventes", nameof(FichierConfigExtension.Nom));
            groupe.AjouterValeur("ancien@exemple.test", "MaCoordoneeExt");

            FichierConfigExtension relu = LireFichier(EcrireFichier(groupe));

            Assert.Equal("ancien@exemple.test", relu.CoordonneesContactExtension);
            Assert.Equal(EnumTypeExportExtension.Libre, relu.Type);
        }

        [Fact]
        public void CopieDepuisUnAutreTypeEstRefusee()
        {
            var config = new FichierConfigExtension();

            Assert.Throws<MyCore.FW.Classe.InterneException>(() => config.Copy(new ComptePresentationFictif(), default));
        }

        [Fact]
        public void ExtensionCommercialeOuVerrouilleeEstVerrouillee()
        {
            var libre = new ProjetExtension { Type = EnumTypeExportExtension.Libre };
            var commerciale = new ProjetExtension { Type = EnumTypeExportExtension.Commercial, CleProduit = "CLE-42" };
            var sansCle = new ProjetExtension();

            Assert.False(libre.IsVerrouilled);
            Assert.False(libre.IsCommercial);
            Assert.True(commerciale.IsVerrouilled);
            Assert.True(commerciale.IsCommercial);
            Assert.True(sansCle.IsVerrouilled);
            Assert.False(sansCle.IsCommercial);
        }

        private sealed class ComptePresentationFictif : MyKernel.BI.BI.Interface.ICopyable
        {
            public MyKernel.BI.BI.Interface.ICopyable CreerInstance() => new ComptePresentationFictif();
            public void Copy(MyKernel.BI.BI.Interface.ICopyable elementACopier, MyKernel.BI.BI.Interface.CopyArgs copyArgs) { }
        }
    }
}

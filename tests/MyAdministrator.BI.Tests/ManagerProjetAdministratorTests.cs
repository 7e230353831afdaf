using System;
using System.IO;
using System.Linq;
using GalroVik.FW.Helper;
using MyAdministrator.BI.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.PersistanceConfiguration.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>The "shadow" mode is a process-wide setting (Editeur reads it too): these tests run alone.</summary>
    [CollectionDefinition(nameof(ModeShadow), DisableParallelization = true)]
    public sealed class ModeShadow
    {
    }

    /// <summary>
    /// The administrator's project manager over a configuration folder (the "shadow" AppData, a temporary
    /// folder): its account servers and project servers read back, and a project loaded from its folder.
    /// </summary>
    [Collection(nameof(ModeShadow))]
    public sealed class ManagerProjetAdministratorTests : IDisposable
    {
        private readonly string _dossierShadowPrecedent = TelbeZaShadowGlobalHelper.DossierShadow;
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "admin-manager-" + Guid.NewGuid().ToString("N"));

        public ManagerProjetAdministratorTests()
        {
            Directory.CreateDirectory(_dossier);
            TelbeZaShadowGlobalHelper.DossierShadow = _dossier;
        }

        public void Dispose()
        {
            TelbeZaShadowGlobalHelper.DossierShadow = _dossierShadowPrecedent;
            Directory.Delete(_dossier, true);
        }

        private static SourceProjetClient NouvelleSource(ServeurProjet serveur) => new(EnumProduit.MyRecordCli, serveur, "Ventes") { NomFichierPersistance = "ProjetVentes" };

        /// <summary>Writes the project file of the source in its folder of the projects' folder.</summary>
        private void EcrireProjet(SourceProjetClient source)
        {
            var persistance = new PersistanceConfigurationFichier(EnumProduit.MyRecordCli);
            Assert.True(persistance.EnregistrerComplementModele(new GroupePersistantDico("Complement"), source.NomFichierPersistance, "Ventes").IsOperationReussie);
            var dossierProjet = Directory.GetDirectories(_dossier, source.NomFichierPersistance, SearchOption.AllDirectories).Single();
            var groupe = new GroupePersistantDico(source.Cle);
            source.Enregistrer(groupe, EnumEnregistrerArgs.InterneEtPersistant);
            File.WriteAllText(Path.Combine(dossierProjet, "Ventes.mkd"), ConvertisseurToXML.ToXML(groupe));
        }

        [Fact]
        public void ProjetChargeDepuisLeDossierDuServeur()
        {
            var premier = new ManagerProjetAdministrator(false, EnumProduit.Administrator);
            premier.ServeursProjets.Add(new ServeurProjet(new ConfigurationServeur("serveur-ventes") { Port = 9100 }));
            Assert.True(premier.EnregistrerServeursProjets().IsOperationReussie);
            var serveurComptes = new ServeurCompte(new ConfigurationServeur("serveur-comptes"));
            serveurComptes.ComptePresentation.Add(new ComptePresentation { Id = 4, NomCompte = "Ventes" });
            Assert.True(premier.EnregistrerServeursComptes([serveurComptes]).IsOperationReussie);
            var ecrite = NouvelleSource(premier.ServeursProjets[0]);
            ecrite.IsBuilder = true;
            ecrite.Langue = "fr";
            EcrireProjet(ecrite);

            var manager = new ManagerProjetAdministrator(true, EnumProduit.Administrator);

            // In shadow mode every server read back is this machine's, at the shadow port.
            var comptes = Assert.Single(manager.ServeurComptes);
            Assert.Equal(("localhost", TelbeZaShadowGlobalHelper.PortShadow), (comptes.ConfigurationServeur.Serveur, comptes.ConfigurationServeur.Port));
            Assert.Equal("Ventes", Assert.Single(comptes.ComptePresentation).NomCompte);
            var serveur = Assert.Single(manager.ServeursProjets);
            Assert.Equal(("localhost", TelbeZaShadowGlobalHelper.PortShadow), (serveur.Nom, serveur.ConfigurationServeur.Port));
            var source = NouvelleSource(serveur);
            Assert.True(manager.ChargerSource(source, true).IsOperationReussie);
            Assert.True(source.IsBuilder);
            Assert.Equal(("Ventes", "fr"), (source.Nom, source.Langue));
            Assert.Same(serveur, manager.GetServeurProjet(source));
        }

        [Fact]
        public void ProjetSansFichierDansSonDossierNEstPasCharge()
        {
            var manager = new ManagerProjetAdministrator(false, EnumProduit.Administrator);
            var source = NouvelleSource(new ServeurProjet(new ConfigurationServeur("serveur-ventes")));
            new PersistanceConfigurationFichier(EnumProduit.MyRecordCli).EnregistrerComplementModele(new GroupePersistantDico("Complement"), source.NomFichierPersistance, "Ventes");

            Assert.False(manager.ChargerSource(source, true).IsOperationReussie);
            Assert.False(source.IsBuilder);
            Assert.True(manager.ChargerSource(source).IsOperationReussie);
            Assert.False(source.IsBuilder);
        }
    }
}

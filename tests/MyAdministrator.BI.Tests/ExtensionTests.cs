using System;
using System.IO;
using System.Threading.Tasks;
using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using MyAdministrator.BI.Persistance;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>
    /// An extension exported by the administrator's persistence client into an archive, then read back from that archive
    /// by the same client, opened on it as the extension import opens it.
    /// </summary>
    public sealed class ExtensionTests : IDisposable
    {
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "admin-extension-" + Guid.NewGuid().ToString("N"));

        public ExtensionTests()
        {
            Directory.CreateDirectory(_dossier);
            FabriquePersistanceMySystemClient.Add(EnumProduit.Administrator, PersistanceMySystemClientAdministrator.InstancierAdministrator);
        }

        public void Dispose() => Directory.Delete(_dossier, true);

        [Fact]
        public async Task ExtensionExporteeEstRelueDepuisSonArchive()
        {
            string destination = Path.Combine(_dossier, "Ventes.ext");
            var attribut = new Attribut("Region");
            var extension = new ProjetExtension
            {
                Nom = "Ventes", Description = "Suivi des ventes", CleProduit = "VENTES-1", Contact = "ventes@exemple.fr", Version = "2",
                Type = EnumTypeExportExtension.Verrouilled, ListeAttributs = [attribut], ListeTablesCorrespondances = [],
            };

            var export = await PersistanceMySystemClientAdministrator.ExporterProjetExtension(destination, extension, [], true, EnumProduit.Administrator, null!, null!, "admin");
            Assert.True(export.IsOperationReussie, export.MessageErreur + export.DetailErreur);
            Assert.True(File.Exists(destination));

            var configuration = new ConfigurationMySystemLocal(destination, EnumProduit.Administrator) { StockageMySystem = EnumStockageMySystem.Zip };
            using var initialisation = FabriquePersistanceMySystemClient.FabriquerEtInitialiser(null, configuration, EnumProduit.Administrator, "admin", configuration.NomProjet);
            Assert.True(initialisation.IsOperationReussie, initialisation.MessageErreur);
            var client = (PersistanceMySystemClientAdministrator)initialisation.Retour!;
            Assert.True(client.InitialiserFichier(destination, true).IsOperationReussie);

            var entete = client.GetFichierConfigExport();
            Assert.True(entete.IsOperationReussie, entete.MessageErreur);
            var fichierConfig = new FichierConfigExtension();
            fichierConfig.Charger(entete.Retour.ToGroupePersistantDico(), EnumEnregistrerArgs.ChargementLocal, false);
            Assert.Equal(("Ventes", "VENTES-1", "ventes@exemple.fr", "2"), (fichierConfig.Nom, fichierConfig.CleProduit, fichierConfig.CoordonneesContactExtension, fichierConfig.Version));
            var noms = client.ServicePersistanceMySystem.RecupererNomsAttributs();
            // In an archive an attribute is named by its entry.
            string entree = Assert.Single(noms.Retour);
            var groupe = client.ServicePersistanceMySystem.ChargerAttribut(entree, 0);
            Assert.True(groupe.IsOperationReussie, groupe.MessageErreur);
            var relu = new Attribut();
            relu.Charger(groupe.Retour.ToGroupePersistantDico(), EnumEnregistrerArgs.ChargementLocal, false);
            // The export locks every element and names it after the extension.
            Assert.Equal("Region", relu.Nom);
            Assert.True(relu.InfoExtension.IsVerrouilled);
            Assert.Equal("Ventes", relu.InfoExtension.NomExtension);
        }
    }
}

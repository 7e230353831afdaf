using System;
using System.IO;
using System.Threading.Tasks;
using GalroVik.FW.Helper;
using MyAdministrator.BI.Classe;
using MyAdministrator.BI.Helpers;
using MyAdministrator.BI.MyEnum;
using MyAdministrator.BI.Persistance;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.MyPreference;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>
    /// An extension exported by the administrator's persistence client into an archive, then read back from that archive
    /// by the same client, opened on it as the extension import opens it; and an extension's elements removed from a project.
    /// </summary>
    [Collection(nameof(ModeShadow))]
    public sealed class ExtensionTests : IDisposable
    {
        private readonly string _dossierShadowPrecedent = TelbeZaShadowGlobalHelper.DossierShadow;
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "admin-extension-" + Guid.NewGuid().ToString("N"));

        public ExtensionTests()
        {
            Directory.CreateDirectory(_dossier);
            // The configuration folders (the Center's preferences read with the dashboards) stay in the test's folder.
            TelbeZaShadowGlobalHelper.DossierShadow = _dossier;
            FabriquePersistanceMySystemClient.Add(EnumProduit.Administrator, PersistanceMySystemClientAdministrator.InstancierAdministrator);
            FabriquePreference.Initialiser(() => new PreferenceAdministrateur());
        }

        /// <summary>The Administrator's preferences, as its start registers them: the ones every program shares.</summary>
        private sealed class PreferenceAdministrateur : PreferenceBase
        {
            public override ICopyable CreerInstance() => new PreferenceAdministrateur();
        }

        public void Dispose()
        {
            TelbeZaShadowGlobalHelper.DossierShadow = _dossierShadowPrecedent;
            Directory.Delete(_dossier, true);
        }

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

            // The import reads the whole extension back, its dashboards through the Center's configuration.
            var source = new SourceProjetClient(EnumProduit.Administrator, new ServeurProjet(new ConfigurationServeur("serveur-ventes")), "Ventes");
            var lecture = client.ChargerProjetExtension(source, out var relue, out _);
            Assert.True(lecture.IsOperationReussie, lecture.MessageErreur + lecture.DetailErreur);
            Assert.Equal(("Ventes", "VENTES-1", EnumTypeExportExtension.Verrouilled), (relue.Nom, relue.CleProduit, relue.Type));
            Assert.Equal("Region", Assert.Single(relue.ListeAttributs).Nom);
        }

        [Fact]
        public void ExtensionRetireeDuProjet()
        {
            var configuration = new ConfigurationMySystemLocal(_dossier, EnumProduit.Administrator) { StockageMySystem = EnumStockageMySystem.Dossier };
            using var initialisation = FabriquePersistanceMySystemClient.FabriquerEtInitialiser(null, configuration, EnumProduit.Administrator, "admin", "Ventes");
            Assert.True(initialisation.IsOperationReussie, initialisation.MessageErreur);
            var client = (PersistanceMySystemClientAdministrator)initialisation.Retour!;
            var projet = new ProjetAdministrator(EnumProduit.Administrator);
            var groupeExtension = new UtilisateurGroupe(projet, projet.GestionUtilisateurs, "Commerciaux");
            groupeExtension.InfoExtension.CleProduit = "VENTES-1";
            var groupeClient = new UtilisateurGroupe(projet, projet.GestionUtilisateurs, "Direction");
            projet.GestionUtilisateurs.Groupes.AddRange([groupeExtension, groupeClient]);
            var etl = new ProgrammeEtl("Chargement des ventes");
            etl.InfoExtension.CleProduit = "VENTES-1";
            projet.ProgrammesETLs.Add(etl);
            var extension = new ExtensionASupprimer { CleProduit = "VENTES-1" };
            extension.RecupererElementsASupprimer(projet, "VENTES-1");

            var retour = client.SupprimerElementsPlusImported(extension, projet, null!, false);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            Assert.Equal(groupeClient, Assert.Single(projet.GestionUtilisateurs.Groupes));
            Assert.Empty(projet.ProgrammesETLs);
        }
    }
}

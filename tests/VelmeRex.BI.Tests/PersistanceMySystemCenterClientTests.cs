using System;
using System.IO;
using System.Threading.Tasks;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Securite.Classe;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Persistance.Classe;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>
    /// The Center client persistence (PersistanceMySystemCenterClient), made and initialised by the client persistence factory over a project folder: a dashboard saved there
    /// (locally, at its inheritance level) is found again by name, folder and identifier.
    /// </summary>
    public sealed class PersistanceMySystemCenterClientTests : IDisposable
    {
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "velmerex-center-" + Guid.NewGuid().ToString("N"));

        public PersistanceMySystemCenterClientTests() => Directory.CreateDirectory(_dossier);

        public void Dispose() => Directory.Delete(_dossier, true);

        [Fact]
        public void TableauDeBordEnregistreDansLeDossierDuProjetEstRetrouve()
        {
            var configuration = new ConfigurationMySystemLocal(_dossier, EnumProduit.Center) { StockageMySystem = EnumStockageMySystem.Dossier };
            FabriquePersistanceMySystemClient.Add(EnumProduit.Center, PersistanceMySystemCenterClient.InstancierLectureEcriture);
            using var initialisation = FabriquePersistanceMySystemClient.FabriquerEtInitialiser(null, configuration, EnumProduit.Center, "admin", "Ventes");
            Assert.True(initialisation.IsOperationReussie, initialisation.MessageErreur);
            var client = (PersistanceMySystemCenterClient)initialisation.Retour;
            var palettes = new PalettesManager();
            var dashboard = new Dashboard("Synthese", null, null, palettes, new ThemeProjet(palettes)) { Description = "Chiffre d'affaires" };

            var enregistrement = client.EnregistrerDashboard(dashboard, false);
            Assert.True(enregistrement.IsOperationReussie, enregistrement.MessageErreur);

            var relu = client.GetGroupePersistantDicoDashboard(dashboard);
            Assert.True(relu.IsOperationReussie, relu.MessageErreur);
            Assert.NotNull(relu.Retour);
        }

        [Fact]
        public async Task AutorisationRefuseeSansRoleSurLeProjet()
        {
            var configuration = new ConfigurationMySystemLocal(_dossier, EnumProduit.Center) { StockageMySystem = EnumStockageMySystem.Dossier };
            FabriquePersistanceMySystemClient.Add(EnumProduit.Center, PersistanceMySystemCenterClient.InstancierLectureEcriture);
            using var initialisation = FabriquePersistanceMySystemClient.FabriquerEtInitialiser(null, configuration, EnumProduit.Center, "admin", "Ventes");
            var client = (PersistanceMySystemCenterClient)initialisation.Retour;
            var projet = new ProjetPage(EnumProduit.Center);
            var lecteur = new Utilisateur(projet, projet.GestionUtilisateurs, "lecteur") { IsCenterVisualisation = true };
            var autre = new Utilisateur(projet, projet.GestionUtilisateurs, "autre");
            projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(lecteur);
            projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(autre);

            Assert.Same(lecteur, (await client.GetAuthorizationAsync(lecteur, EnumRole.LectureProjet, EnumRole.EcritureProjet)).Retour);
            Assert.False((await client.GetAuthorizationAsync(lecteur, EnumRole.EcritureProjet)).IsOperationReussie);
            Assert.False((await client.GetAuthorizationAsync(autre, EnumRole.LectureProjet, EnumRole.EcritureProjet)).IsOperationReussie);
        }
    }
}

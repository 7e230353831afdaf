using MyAdministrator.BI.Classe;
using MyData.BI.Persistance.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Securite.Classe;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>
    /// The lines of a project groups' CSV (login; e-mail; group) read by their importer (ImportUtilisateurGroupeProjet)
    /// before it adds the users to the groups: a project user named by login or by e-mail and a project group pass;
    /// an unknown user or group, or a line with neither login nor e-mail, is refused. The import adds the user to the
    /// group and saves the project's users through the project's persistence (here its folder).
    /// </summary>
    public sealed class ImportUtilisateurGroupeProjetTests : IDisposable
    {
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "admin-groupes-" + Guid.NewGuid().ToString("N"));

        public ImportUtilisateurGroupeProjetTests() => Directory.CreateDirectory(_dossier);

        public void Dispose() => Directory.Delete(_dossier, true);

        private static Projet CreerProjet()
        {
            var projet = new Projet(EnumProduit.Data);
            var utilisateur = new Utilisateur(projet, projet.GestionUtilisateurs, "durand") { Email = "ana@exemple.test" };
            projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(utilisateur);
            projet.GestionUtilisateurs.Groupes.Add(new UtilisateurGroupe(projet, projet.GestionUtilisateurs, "Commerciaux"));
            return projet;
        }

        private static ImportUtilisateurGroupeProjet Importateur() => new(null!, new ConfigurationServeur("serveur-ventes"), CreerProjet());

        [Fact]
        public void LUtilisateurEstAjouteAuGroupeEtEnregistre()
        {
            var configuration = new ConfigurationMySystemLocal(_dossier, EnumProduit.Data) { StockageMySystem = EnumStockageMySystem.Dossier };
            var persistance = PersistanceMySystemClientLectureEcriture.InstancierLectureEcriture(null, configuration, new Jeton("Ventes", "admin", EnumProduit.Data), true);
            var projet = CreerProjet();
            var importateur = new ImportUtilisateurGroupeProjet(persistance, new ConfigurationServeur("serveur-ventes"), projet);
            Assert.True(importateur.VerifierEtTransformerLignes([Entete(), ["", "ana@exemple.test", "Commerciaux"]]).IsOperationReussie);

            var retour = importateur.Importer();

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            var (utilisateur, groupe) = Assert.Single(retour.Retour.Item3);
            Assert.Equal(("durand", "Commerciaux"), (utilisateur.Login, groupe.Nom));
            var relus = new GestionUtilisateurs(new Projet(EnumProduit.Data));
            Assert.True(persistance.ChargerUtilisateurs(relus).IsOperationReussie);
            Assert.Contains(relus.Groupes.Single(g => g.Nom == "Commerciaux").Utilisateurs, u => u.Login == "durand");
        }

        private static List<string> Entete() => ["Login", "Email", "Groupe"];

        [Theory]
        [InlineData("durand", "")]
        [InlineData("", "ana@exemple.test")]
        public void UnUtilisateurEtUnGroupeDuProjetSontAcceptes(string login, string email)
        {
            Assert.True(Importateur().VerifierEtTransformerLignes([Entete(), [login, email, "Commerciaux"]]).IsOperationReussie);
        }

        [Theory]
        [InlineData("martin", "", "Commerciaux")]
        [InlineData("durand", "", "Direction")]
        [InlineData("", "", "Commerciaux")]
        public void UneLigneFautiveEstRefusee(string login, string email, string groupe)
        {
            Assert.False(Importateur().VerifierEtTransformerLignes([Entete(), [login, email, groupe]]).IsOperationReussie);
        }
    }
}

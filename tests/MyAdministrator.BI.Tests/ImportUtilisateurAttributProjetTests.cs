using MyAdministrator.BI.Classe;
using MyData.BI.Persistance.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Securite.Classe;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>
    /// The lines of a project users' attribute CSV (login; e-mail; one column per attribute of the unique-id type) read
    /// by their importer (ImportUtilisateurAttributProjet): the values of a project user's cell, split on ';', become the
    /// user's attribute values and the users are saved through the project's persistence (here its folder); a user
    /// that the project does not hold is refused.
    /// </summary>
    public sealed class ImportUtilisateurAttributProjetTests : IDisposable
    {
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "admin-attributs-" + Guid.NewGuid().ToString("N"));

        public ImportUtilisateurAttributProjetTests() => Directory.CreateDirectory(_dossier);

        public void Dispose() => Directory.Delete(_dossier, true);

        private static Projet CreerProjet()
        {
            var projet = new Projet(EnumProduit.Data);
            projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(new Utilisateur(projet, projet.GestionUtilisateurs, "durand") { Email = "ana@exemple.test" });
            projet.Attributs.Add(new Attribut("Region") { Type = EnumChamp.UNIQUEID });
            projet.Attributs.Add(new Attribut("Commentaire"));
            return projet;
        }

        private static List<string> Entete() => ["Login", "Email", "Region"];

        private ImportUtilisateurAttributProjet Importateur(Projet projet)
        {
            var configuration = new ConfigurationMySystemLocal(_dossier, EnumProduit.Data) { StockageMySystem = EnumStockageMySystem.Dossier };
            var persistance = PersistanceMySystemClientLectureEcriture.InstancierLectureEcriture(null, configuration, new Jeton("Ventes", "admin", EnumProduit.Data), true);
            return new ImportUtilisateurAttributProjet(persistance, new ConfigurationServeur("serveur-ventes"), projet);
        }

        [Fact]
        public void LesValeursDeLaCelluleDeviennentLesValeursDeLAttribut()
        {
            var projet = CreerProjet();
            var importateur = Importateur(projet);
            Assert.True(importateur.VerifierEtTransformerLignes([Entete(), ["durand", "", "Nord;Sud"]]).IsOperationReussie);

            var retour = importateur.Importer();

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            var utilisateur = Assert.Single(retour.Retour.Item3);
            Assert.Equal(["Nord", "Sud"], utilisateur.Attributs[new Attribut("Region")].Select(v => v.Valeur));
        }

        [Fact]
        public void UnUtilisateurHorsDuProjetEstRefuse()
        {
            Assert.False(Importateur(CreerProjet()).VerifierEtTransformerLignes([Entete(), ["martin", "", "Nord"]]).IsOperationReussie);
        }
    }
}

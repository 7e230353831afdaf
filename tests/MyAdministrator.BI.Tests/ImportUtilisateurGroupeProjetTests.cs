using MyAdministrator.BI.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>
    /// The lines of a project groups' CSV (login; e-mail; group) read by their importer (ImportUtilisateurGroupeProjet)
    /// before it adds the users to the groups: a project user named by login or by e-mail and a project group pass;
    /// an unknown user or group, or a line with neither login nor e-mail, is refused.
    /// </summary>
    public class ImportUtilisateurGroupeProjetTests
    {
        private static ImportUtilisateurGroupeProjet Importateur()
        {
            var projet = new Projet(EnumProduit.Data);
            var utilisateur = new Utilisateur(projet, projet.GestionUtilisateurs, "durand") { Email = "ana@exemple.test" };
            projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(utilisateur);
            projet.GestionUtilisateurs.Groupes.Add(new UtilisateurGroupe(projet, projet.GestionUtilisateurs, "Commerciaux"));
            return new ImportUtilisateurGroupeProjet(null!, new ConfigurationServeur("serveur-ventes"), projet);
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

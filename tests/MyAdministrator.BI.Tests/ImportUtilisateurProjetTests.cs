using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using MyIdentity.Service.Classe;
using MyIdentityProvider.Abstraction.MyEnum;
using MyKernel.BI.BI.Classe;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>
    /// The lines of a project users' CSV read by their importer (ImportUtilisateurProjet) before it imports them: a
    /// line with a login and a valid e-mail passes; a bad e-mail, or a line with neither login nor e-mail, is refused.
    /// </summary>
    public class ImportUtilisateurProjetTests
    {
        private static ImportUtilisateurProjet Importateur()
        {
            var compte = new InfoCompte { IdentityProviderType = EnumIdentityProviderType.Aucun };
            return new ImportUtilisateurProjet(null!, compte, new ConfigurationServeur("serveur-ventes"), null!, EnumTypeImport.Ajout, new ServiceSerialisationCallBackBouchon());
        }

        private static List<string> Entete() => ["Login", "Nom", "Prénom", "Email", "AD", "Actif"];

        [Fact]
        public void UneLigneCompleteEstAcceptee()
        {
            Assert.True(Importateur().VerifierEtTransformerLignes([Entete(), ["durand", "Durand", "Ana", "ana@exemple.test", "false", ""]]).IsOperationReussie);
        }

        [Theory]
        [InlineData("durand", "pas-un-email")]
        [InlineData("", "")]
        public void UneLigneFautiveEstRefusee(string login, string email)
        {
            Assert.False(Importateur().VerifierEtTransformerLignes([Entete(), [login, "Durand", "Ana", email, "false", ""]]).IsOperationReussie);
        }
    }
}

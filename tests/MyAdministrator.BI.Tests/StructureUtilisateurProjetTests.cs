using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using Xunit;

namespace MyAdministrator.BI.Tests
{
    /// <summary>The required columns of a project user's CSV line: a login or an e-mail.</summary>
    public class StructureUtilisateurProjetTests
    {
        private static bool[] ColonnesManquantes(List<string> ligne)
        {
            StructureUtilisateurProjet structure = StructureUtilisateurProjet.Singleton;
            return structure.GetStructure().Select(c => structure.IsObligatoire(c, ligne, EnumTypeImport.Ajout) && string.IsNullOrWhiteSpace(ligne[c.GetIndex()])).ToArray();
        }

        [Fact]
        public void LigneAvecSeulementUnEmailSuffit()
        {
            Assert.All(ColonnesManquantes(["", "", "", "ana@exemple.test", "Non", ""]), manque => Assert.False(manque));
        }

        [Fact]
        public void LigneSansLoginNiEmailManqueLesDeux()
        {
            // Without a login, an AD user ("Oui") also needs the user name and the first name.
            Assert.Equal([true, true, true, true, false, false], ColonnesManquantes(["", "", "", " ", "oui", ""]));
        }
    }
}

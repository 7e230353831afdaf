using MyData.BI.Helper;
using Xunit;

namespace MyData.BI.Tests
{
    /// <summary>
    /// Le nom d'un projet à créer : un nom simple est accepté ; un nom vide, un nom de fichier réservé ou un nom avec un
    /// caractère interdit dans un nom de fichier est refusé.
    /// </summary>
    public sealed class CreerProjetHelperTests
    {
        [Fact]
        public void NomSimpleEstAccepte()
        {
            Assert.True(CreerProjetHelper.VerifierNom("Ventes2026").IsOperationReussie);
        }

        [Theory]
        [InlineData("   ")]
        [InlineData("con")]
        [InlineData("Ventes/2026")]
        public void NomVideReserveOuAvecCaractereInterditEstRefuse(string nom)
        {
            Assert.False(CreerProjetHelper.VerifierNom(nom).IsOperationReussie);
        }
    }
}

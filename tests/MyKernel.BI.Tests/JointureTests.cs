using MyKernel.BI.BI.Classe;
using Xunit;

namespace MyKernel.BI.Tests
{
    public class JointureTests
    {
        [Fact]
        public void UneJointureInverseeGardeAChaqueCoteLaFormuleDeSonChamp()
        {
            var modele = new Modele();
            Table vente = modele.CreerTable(false, "Vente", modele.Identifiant, true, "Vente");
            Table client = modele.CreerTable(false, "Client", modele.Identifiant, true, "Client");
            var jointure = new Jointure(new Champ("idclient", "IdClient", "IdClient", null, vente), new Champ("id", "Id", "Id", null, client));

            jointure.SwapSides();

            Assert.Equal("id", jointure.Champ1.Identifiant);
            Assert.Equal("[id]", jointure.FormulePersonnalised1.TexteOrigine);
            Assert.Equal("[idclient]", jointure.FormulePersonnalised2.TexteOrigine);
        }
    }
}

using MyDatabase.Interface.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using Xunit;

namespace MyKernel.BI.Tests
{
    public sealed class ConnexionBaseDeDonneeTests
    {
        [Fact]
        public void LaVariableDUnNomDeTableMisEnMajusculesEstRemplacee()
        {
            var connexion = new ConnexionBaseDeDonnee("Ventes", null) { CasseChampsTables = EnumCasseTablesChamps.Majuscule };
            var baseDeDonnee = new BaseDeDonnee("Base", EnumConnexion.SQLServerOLEDB);
            baseDeDonnee.Variables["an"] = "2024";

            Assert.Equal("T_2024", connexion.FormaterNomTableAvecVariables("t_{var:an}", baseDeDonnee, false));
        }
    }
}

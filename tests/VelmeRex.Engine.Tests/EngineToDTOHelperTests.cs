using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.Engine.Helper;
using VelmeRex.Engine.Result;
using Xunit;

namespace VelmeRex.Engine.Tests
{
    /// <summary>
    /// A KPI tile's result as the dashboard engine sends it back to the Center (EngineToDTOHelper.ToDTO): the main value
    /// and each comparison part that is there, under the caller's request id; the DTO is what the Center reads back.
    /// </summary>
    public class EngineToDTOHelperTests
    {
        private static ResultValue Valeur(decimal valeur) => new ResultValue(valeur, EnumChamp.Decimal, "# ##0.00");

        [Fact]
        public void KpiEnvoyeAuCenterAvecSaComparaisonPresente()
        {
            var secondaire = new ValeurEtTendanceKPI(Valeur(100m), Valeur(0.2m), Valeur(20m), Valeur(1.2m));
            var kpi = new ResultEngineKPI(Valeur(120m), secondaire, null, null, null, null, null, "Chiffre d'affaires");

            ResultEngineKPIDTO dto = kpi.ToDTO("req-7");
            var groupe = new GroupePersistantDico(dto.Cle);
            dto.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
            var relu = new ResultEngineKPIDTO();
            Assert.True(relu.Charger(groupe, EnumEnregistrerArgs.Defaut, false).IsOperationReussie);

            Assert.Equal(("req-7", "Chiffre d'affaires"), (relu.RequestId, relu.Titre));
            Assert.Equal((object)120m, relu.ValeurPrincipale.Valeur);
            Assert.Equal("# ##0.00", relu.ValeurPrincipale.Masque);
            Assert.Equal((object)100m, relu.Comparaison1Valeur.Valeur);
            Assert.Equal((object)0.2m, relu.Comparaison1Variation.Valeur);
            Assert.Equal((object)20m, relu.Comparaison1Ecart.Valeur);
            Assert.Equal((object)1.2m, relu.Comparaison1Completion.Valeur);
            Assert.Null(dto.Comparaison2Valeur);
            Assert.Null(dto.Comparaison2Completion);
        }
    }
}

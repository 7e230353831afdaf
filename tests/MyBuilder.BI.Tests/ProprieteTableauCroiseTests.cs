using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyBuilder.BI.Tests
{
    // The report factory is registered once per process: the classes that register it do not run in parallel.
    [Collection("FabriqueReport")]
    public class ProprieteTableauCroiseTests
    {
        [Fact]
        public void Charger_SparklinesEnregistreesSousLesAnciennesPositions_GardentLeurPlace()
        {
            ReportBuilder.InitialiserFabrique();
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            var groupe = new GroupePersistantDico("Pivot");
            groupe.AjouterValeur("Pink_Bottom", "SparklinePositionColonne");
            groupe.AjouterValeur("Pink_Left", "SparklinePositionLigne");

            var retour = report.ProprieteTableauCroise.Charger(ProprieteJaugeTests.Relire(groupe), EnumEnregistrerArgs.Defaut, true);

            Assert.True(retour.IsOperationReussie);
            Assert.Equal(EnumPositionElement.Pied, report.ProprieteTableauCroise.SparklineLigne);
            Assert.Equal(EnumPositionElement.Tete, report.ProprieteTableauCroise.SparklineColonne);
        }
    }
}

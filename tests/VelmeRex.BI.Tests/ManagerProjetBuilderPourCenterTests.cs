using MyBuilder.BI.BI.Classe;
using VelmeRex.BI.Classe;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>
    /// The Center's report manager (ManagerProjetBuilderPourCenter): the report that the report factory makes for a
    /// chart key through it is a Center report, whatever the chart.
    /// </summary>
    public class ManagerProjetBuilderPourCenterTests
    {
        [Fact]
        public void UnRapportFabriqueParLeGestionnaireDuCenterEstUnRapportCenter()
        {
            ReportCenter.InitialiserFabriqueReportCenterEtDerivees();
            var manager = new ManagerProjetBuilderPourCenter(null);

            Assert.IsType<ReportCenter>(FabriqueReportAndCo.Fabriquer<ReportBase>(manager, string.Empty, "PieChart"));
            Assert.IsType<ReportCenter>(FabriqueReportAndCo.Fabriquer<ReportBase>(manager, string.Empty, "Histogram"));
        }
    }
}

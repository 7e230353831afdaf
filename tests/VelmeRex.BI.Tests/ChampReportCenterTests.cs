using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>The Center field (ChampReportCenter), made by the report-field factory: its copy takes the chart-indicator position.</summary>
    public class ChampReportCenterTests
    {
        [Fact]
        public void LaCopieReprendLaPositionDeLIndicateur()
        {
            ChampReportCenter.InitialiserFabriqueCenter();
            var champ = FabriqueChampReport.Fabriquer<ChampReportCenter>(EnumCategorieChampReport.ChampReportCenter);
            champ.PositionIndicateurGraphiqueCenter = EnumPositionIndicateurGraphique.Secondaire;

            var copie = FabriqueChampReport.Fabriquer<ChampReportCenter>(EnumCategorieChampReport.ChampReportCenter);
            copie.Copy(champ, new CopyArgs());

            Assert.Equal(EnumPositionIndicateurGraphique.Secondaire, copie.PositionIndicateurGraphiqueCenter);
        }
    }
}

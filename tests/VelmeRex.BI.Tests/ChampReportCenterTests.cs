using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Classe;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>The Center field (ChampReportCenter), made by the report-field factory: its copy takes the chart-indicator position; a text mask on a date takes the date's mask.</summary>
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

        [Fact]
        public void UnMasqueTexteSurUneDatePrendLeMasqueDeLaDate()
        {
            ChampReportCenter.InitialiserFabriqueCenter();
            var champ = FabriqueChampReport.Fabriquer<ChampReportCenter>(EnumCategorieChampReport.ChampReportCenter);
            champ.Type = MyKernel.BI.BI.MyEnum.EnumChamp.Date;
            champ.Masque = MyKernel.BI.BI.Classe.FabriqueMasqueAffichage.CreerMasque(MyKernel.BI.BI.Classe.EnumMasqueAffichage.MasqueTexte);

            ReportCenter.AdapterMasqueAffichage(champ);

            Assert.Equal(MyKernel.BI.BI.Classe.EnumMasqueAffichage.MasqueDateCourte, champ.Masque.TypeMasque);
        }
    }
}

using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Classe;
using Xunit;

namespace MyBuilder.BI.Tests
{
    public class ReportExecutableBaseChampsTests
    {
        [Fact]
        public void CreerChampReport_LeMemeChampAjouteDeuxFois_PrendUnSecondNom()
        {
            ReportBuilder.InitialiserFabrique();
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            var champ = new Champ("C1", "MONTANT", "Montant", null, null);

            var ligne = report.CreerChampReport(champ, EnumFonction.Ligne);
            report.ChampLignes.Add(ligne);
            var indicateur = report.CreerChampReport(champ, EnumFonction.Indicateur);

            Assert.Equal("Montant", ligne.Nom);
            Assert.Equal("Montant2", indicateur.Nom);
            Assert.Equal(EnumFonction.Indicateur, indicateur.Fonction);
        }
    }
}

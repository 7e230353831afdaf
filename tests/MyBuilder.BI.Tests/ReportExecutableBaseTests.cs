using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using Xunit;

namespace MyBuilder.BI.Tests
{
    // The report factory is registered once per process: the classes that register it do not run in parallel.
    [Collection("FabriqueReport")]
    public class ReportExecutableBaseTests
    {
        [Fact]
        public void IsGroupeMultiReport_LeBooleenEnregistreDecide_SinonLaSeulePresenceDeLaCle()
        {
            var avecBooleenFaux = new GroupePersistantDico("Report");
            avecBooleenFaux.Add(new ProprietePersistante<bool>(ConstantePersistance.CLE_MULTI_REPORTS, false));
            var avecTexte = new GroupePersistantDico("Report");
            avecTexte.AjouterValeur("0", ConstantePersistance.CLE_MULTI_REPORTS);

            Assert.False(ReportExecutableBase.IsGroupeMultiReport(avecBooleenFaux));
            Assert.True(ReportExecutableBase.IsGroupeMultiReport(avecTexte));
            Assert.False(ReportExecutableBase.IsGroupeMultiReport(new GroupePersistantDico("Report")));
        }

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

using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using Xunit;

namespace MyBuilder.BI.Tests
{
    /// <summary>
    /// A report's formulas name its model's fields by their identifiers: the report, as the generator of their
    /// fields, finds them among its own fields and then its model's.
    /// </summary>
    [Collection("FabriqueReport")]
    public class ReportFormuleChampModeleTests
    {
        private static ReportBuilder Report()
        {
            ReportBuilder.InitialiserFabrique();
            var modele = new Modele();
            modele.ChampDestinations.Add(new Champ("region", "Region", "Region", null, modele) { Type = EnumChamp.Texte });
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            report.Modele = modele;
            return report;
        }

        [Fact]
        public void LeTitreDuReportLitUnChampDeSonModele()
        {
            var report = Report();
            var titre = new TexteFormule();
            titre.SetTexteOrigine("[region]", MyTranslation.FW.MyEnum.EnumLangue.Sql);

            var formule = new LibelleFormule(report, titre);
            formule.GenererFormule(null);

            Assert.NotNull(formule.FormuleTelbeZa);
            Assert.Equal(EnumChamp.Texte, formule.Type);
        }

        [Fact]
        public void UnChampInconnuDuReportEtDeSonModeleNeDonnePasDeFormule()
        {
            var titre = new TexteFormule();
            titre.SetTexteOrigine("[absent]", MyTranslation.FW.MyEnum.EnumLangue.Sql);

            var formule = new LibelleFormule(Report(), titre);
            formule.GenererFormule(null);

            Assert.Null(formule.FormuleTelbeZa);
        }
    }
}

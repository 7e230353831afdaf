using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyTranslation.FW;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Helper;
using Xunit;

namespace VelmeRex.BI.Tests
{
    /// <summary>
    /// The check of a master-detail link between two dashboard reports (MaitreDetailHelper.IsMaitreDetailOk): a multi-report cannot be a detail; a condition whose report has no
    /// condition field cannot filter; a link is refused when the detail is the master or reaches it through its links.
    /// </summary>
    public class MaitreDetailHelperTests
    {
        private static ReportCenter Creer(EnumTypeReport type)
        {
            ReportCenter.InitialiserFabriqueCenter();
            var report = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, string.Empty);
            report.TypeReport = type;
            return report;
        }

        [Fact]
        public void UnMultiRapportNePeutEtreDetailNiUneConditionSansChamp()
        {
            var multi = Creer(EnumTypeReport.Listing);
            multi.IsMultiReport = true;

            var erreurs = MaitreDetailHelper.IsMaitreDetailOk(Creer(EnumTypeReport.Listing), multi).ToList();
            Assert.Equal([Traduction.rs_MultiReportPeutPasEtreDetail], erreurs.Select(e => e.MessageErreur));
            Assert.False(erreurs[0].IsOperationReussie);

            var condition = MaitreDetailHelper.IsMaitreDetailOk(Creer(EnumTypeReport.ListeDeroulante), Creer(EnumTypeReport.Listing)).ToList();
            Assert.Equal([Traduction.rs_ImpossibleAppliquerConditionBaseeChampCalculed], condition.Select(e => e.MessageErreur));
        }

        [Fact]
        public void UnLienQuiBoucleEstRefuse()
        {
            var maitre = Creer(EnumTypeReport.Listing);
            var detail = Creer(EnumTypeReport.Listing);

            maitre.AjouterReportAssocie(detail);
            detail.AjouterReportAssocie(maitre);
            maitre.AjouterReportAssocie(maitre);

            Assert.Equal([detail], maitre.GetReportsAssocies());
            Assert.Empty(detail.GetReportsAssocies());
        }
    }
}

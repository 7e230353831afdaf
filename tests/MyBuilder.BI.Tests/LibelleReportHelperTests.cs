using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;
using Xunit;

namespace MyBuilder.BI.Tests
{
    public class LibelleReportHelperTests
    {
        [Fact]
        public void UnMultiReportEnCelluleSeDecritParSesSousReports()
        {
            var groupe = new GroupePersistantDico("Report");
            groupe.AjouterValeur("1", ConstantePersistance.CLE_MULTI_REPORTS);
            foreach (var (index, id) in new[] { (0, "Ventes"), (1, "Achats") })
            {
                var sousReport = new GroupePersistantDico(ConstantePersistance.CLE_SUB_REPORT + index);
                sousReport.AjouterValeur(id, "Id");
                groupe.Add(sousReport);
            }
            var cellule = new ReportExecutionCellule(Tuple.Create(groupe, false), null);

            string libelle = LibelleReportHelper.GetSousLibelleReport(null, cellule, null, null, null);

            // Each sub-report by its identifier, with its own label (none here: no source, no model), one per line.
            Assert.Equal(Traduction.rs_MultiReport + " , Ventes : \r\nAchats : ", libelle);
            // Describing the cell leaves its sub-reports in its group.
            Assert.NotNull(groupe.GetDonnee(ConstantePersistance.CLE_SUB_REPORT + 1));
        }
    }
}

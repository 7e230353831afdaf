using System.Linq;
using IxteTroExpressDS.FW.FW.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.Persistance.Classe;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using Xunit;

namespace MyBuilder.BI.Tests
{
    /// <summary>
    /// The reports that the batch edit lists (ReportsFilterVM over ModificationParLotHelper.InitialiserReports): each
    /// report cell of the workbook gives its report, a multi-report cell each of its sub-reports.
    /// </summary>
    public sealed class ModificationParLotReportsTests
    {
        [Fact]
        public void UnReportDonneUneLigneEtUnMultiReportChacunDeSesSousReports()
        {
            TableurDEDS.Initialiser(true, EnumTableur.DevExpress_Spreadsheet);
            using var tableur = FabriqueTableur.SeConnecter(EnumTableur.DevExpress_Spreadsheet, EnumFiger.NeRienFaire, false, false).Retour;
            var feuille = tableur.GetFeuilleActive().Nom;
            var persistance = new PersistanceReport();
            var report = new GroupePersistantDico("Report");
            report.AjouterValeur("Achats", "Source");
            var multi = new GroupePersistantDico("Report");
            multi.AjouterValeur(true, ConstantePersistance.CLE_MULTI_REPORTS);
            multi.AjouterGroupe("Report0").AjouterValeur("Ventes", "Source");
            multi.AjouterGroupe("Report1").AjouterValeur("Stocks", "Source");
            tableur.GetRange(feuille, "B2").Commentaire = persistance.GenererCommentaire(report);
            tableur.GetRange(feuille, "D2").Commentaire = persistance.GenererCommentaire(multi);

            var lignes = ModificationParLotHelper.InitialiserReports(tableur).OrderBy(l => l.Source).ToList();

            Assert.Equal(new[] { ("Achats", false), ("Stocks", true), ("Ventes", true) }, lignes.Select(l => (l.Source, l.IsSousReport)));
        }
    }
}

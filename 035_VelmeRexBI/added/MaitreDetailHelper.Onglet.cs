using VelmeRex.BI.Classe;

namespace VelmeRex.BI.Helper
{
    /// <summary>
    /// A dashboard page's master and detail links: a master holds its details among its associated reports, and
    /// both stand on the same page.
    /// </summary>
    public static partial class MaitreDetailHelper
    {
        /// <summary>
        /// Each report or sub-report of the page that holds the report, or one of its sub-reports, as a detail,
        /// paired with that detail (master first).
        /// </summary>
        public static IEnumerable<(ReportCenter rapportAssocie, ReportCenter maitre)> GetMaitresDuReport(Onglet onglet, ReportCenter report)
        {
            List<ReportCenter> details = report.GetReportEtSousReports().OfType<ReportCenter>().ToList();
            foreach (ReportCenter maitre in GetReportsOnglet(onglet).Where(x => !details.Contains(x)))
            {
                foreach (ReportCenter detail in details.Where(maitre.IsReportAssocie))
                    yield return (maitre, detail);
            }
        }

        /// <summary>
        /// Every master and detail link of the page's reports (master first).
        /// </summary>
        public static IEnumerable<(ReportCenter, ReportCenter)> GetAllRelationsMaitreDetailsOnglet(Onglet onglet)
            => onglet.Blocs.Select(x => x.Report).OfType<ReportCenter>().SelectMany(GetAllMaitreDetail);

        private static IEnumerable<ReportCenter> GetReportsOnglet(Onglet onglet)
            => onglet.Blocs.Select(x => x.Report).OfType<ReportCenter>().SelectMany(x => x.GetReportEtSousReports().OfType<ReportCenter>());
    }
}

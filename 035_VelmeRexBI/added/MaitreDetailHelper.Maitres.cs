using VelmeRex.BI.Classe;

namespace VelmeRex.BI.Helper
{
    public static partial class MaitreDetailHelper
    {
        /// <summary>
        /// The masters of a report: the reports of its tab and the dashboard's conditions (or one of
        /// their sub-reports) that hold it among their associated reports, each paired with the report.
        /// </summary>
        public static IEnumerable<(ReportCenter maitre, ReportCenter detail)> GetMaitresEtConditionsDuReport(Onglet onglet, ReportCenter report, Dashboard dashboard)
        {
            foreach (ReportCenter maitre in onglet.Blocs.Select(b => b.Report).OfType<ReportCenter>().Concat(dashboard.Conditions).Where(r => r != report))
            {
                foreach (ReportCenter maitreSub in maitre.GetReportEtSousReports().OfType<ReportCenter>())
                {
                    if (maitreSub.IsReportAssocie(report))
                        yield return (maitreSub, report);
                }
            }
        }
    }
}

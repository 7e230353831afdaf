using MyBuilder.BI.BI.Classe;

namespace VelmeRex.BI.Classe
{
    /// <summary>
    /// The links that hold a dashboard's report (its conditions and masters hold it among their associated reports),
    /// and the dashboard's model error.
    /// </summary>
    public sealed partial class Dashboard
    {
        /// <summary>
        /// The report, or each of its sub-reports, with the dashboard's other reports and conditions that hold it;
        /// Dashboard.RetirerReportAssocies cuts these links and AjouterReportAssocies gives them back. A text report
        /// has none.
        /// </summary>
        public IEnumerable<(ReportCenter, IReadOnlyList<ReportCenter>)> GetConditionsOfReport(ReportBase report)
        {
            if (report is not ReportCenter reportCenter)
            {
                yield break;
            }

            List<ReportCenter> siens = reportCenter.GetReportEtSousReports().OfType<ReportCenter>().ToList();
            List<ReportCenter> autres = EnumererReportsEtConditions().SelectMany(x => x.GetReportEtSousReports().OfType<ReportCenter>()).Where(x => !siens.Contains(x)).ToList();
            foreach (ReportCenter detail in siens)
            {
                List<ReportCenter> porteurs = autres.Where(x => x.IsReportAssocie(detail)).ToList();
                if (porteurs.Count > 0)
                {
                    yield return (detail, porteurs);
                }
            }
        }

        /// <summary>
        /// A report or a condition of the dashboard lost its model (a KPI through its main report), as the Center
        /// shows it.
        /// </summary>
        public bool IsEnErreurModele => EnumererReportsEtConditions().Any(x => (x is ReportKPI reportKPI ? reportKPI.ReportPrincipal : x).IsEnErreurModele);
    }
}

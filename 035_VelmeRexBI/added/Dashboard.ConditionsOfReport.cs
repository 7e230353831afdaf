#if !AUTRE_VERSION_DASHBOARD
namespace VelmeRex.BI.Classe
{
    public sealed partial class Dashboard
    {
        /// <summary>
        /// One pair for each other report or condition of the dashboard: that report and the reports of
        /// reportCenter (itself or a sub-report) that hold it among their associated reports, the links
        /// that RetirerReportAssocies removes and AjouterReportAssocies gives back.
        /// </summary>
        public IEnumerable<(ReportCenter, IReadOnlyList<ReportCenter>)> GetConditionsOfReport(ReportCenter reportCenter)
        {
            foreach (ReportCenter it in EnumererReportsEtConditions().Where(x => x != reportCenter))
            {
                yield return (it, reportCenter.GetReportEtSousReports().OfType<ReportCenter>().Where(x => x.IsReportAssocie(it)).ToList());
            }
        }
    }
}
#endif

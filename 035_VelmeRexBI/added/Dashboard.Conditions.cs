using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;

namespace VelmeRex.BI.Classe
{
    /// <summary>
    /// The links of the dashboard's conditions that a report takes part in (a condition, a report of a condition type,
    /// holds the reports it filters among its associated reports, as SetConditionsDuReport reads them), and the
    /// dashboard's model error.
    /// </summary>
    public sealed partial class Dashboard
    {
        /// <summary>
        /// Each filtered report paired with the conditions that hold it: the report or one of its sub-reports with the
        /// dashboard's conditions that filter it, and, when the report is itself a condition, each report it filters
        /// with it. Masters and details, which stand on one page, are not among them: callers take them through
        /// MaitreDetailHelper. AjouterReportAssocies puts the pairs back, RetirerReportAssocies cuts them; the pairs
        /// are read at once, so that the links can change while they are gone through. A text takes part in none.
        /// </summary>
        public IEnumerable<(ReportCenter, IReadOnlyList<ReportCenter>)> GetConditionsOfReport(ReportBase report)
        {
            if (report is not ReportCenter reportCenter)
            {
                return [];
            }
            List<ReportCenter> conditions = EnumererReportsEtConditions().Where(x => x.TypeReport.IsCondition()).ToList();
            List<(ReportCenter, IReadOnlyList<ReportCenter>)> liens = reportCenter.GetReportEtSousReports().OfType<ReportCenter>()
                .Select(r => (r, (IReadOnlyList<ReportCenter>)conditions.Where(c => c != r && c.IsReportAssocie(r)).ToList()))
                .Where(x => x.Item2.Count > 0).ToList();
            if (reportCenter.TypeReport.IsCondition())
            {
                liens.AddRange(reportCenter.GetReportsAssocies().Select(r => (r, (IReadOnlyList<ReportCenter>)new[] { reportCenter })));
            }
            return liens;
        }

        /// <summary>
        /// A report or a condition of the dashboard lost its model (a KPI through its main report), as the Center
        /// shows it.
        /// </summary>
        public bool IsEnErreurModele => EnumererReportsEtConditions().Any(x => (x is ReportKPI reportKPI ? reportKPI.ReportPrincipal : x).IsEnErreurModele);
    }
}

using System.Collections.Generic;
using System.Linq;
using MyBuilder.Engine.MyEnum;

namespace VelmeRex.BI.Classe
{
    /// <summary>
    /// The links of the dashboard's conditions that a report takes part in. A condition (a report of a condition
    /// type) holds the reports it filters among its associated reports, as SetConditionsDuReport reads them.
    /// </summary>
    public sealed partial class Dashboard
    {
        /// <summary>
        /// Each filtered report paired with the conditions that hold it: the report or one of its sub-reports with the
        /// dashboard's conditions that filter it, and, when the report is itself a condition, each report it filters
        /// with it. AjouterReportAssocies puts the pairs back, RetirerReportAssocies cuts them; the pairs are read at
        /// once, so that the links can change while they are gone through.
        /// </summary>
        public IEnumerable<(ReportCenter, IReadOnlyList<ReportCenter>)> GetConditionsOfReport(ReportCenter reportCenter)
        {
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
    }
}

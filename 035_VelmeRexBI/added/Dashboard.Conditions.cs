using MyBuilder.BI.BI.Classe;

namespace VelmeRex.BI.Classe
{
    public sealed partial class Dashboard
    {
        /// <summary>
        /// The condition links of a block's report (GetConditionsOfReport); a text report has none.
        /// </summary>
        public IEnumerable<(ReportCenter, IReadOnlyList<ReportCenter>)> GetConditionsOfReport(ReportBase report)
        {
            return report is ReportCenter reportCenter ? GetConditionsOfReport(reportCenter) : [];
        }
    }
}

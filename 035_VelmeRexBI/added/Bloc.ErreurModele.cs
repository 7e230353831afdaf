using System.Linq;

namespace VelmeRex.BI.Classe
{
    public sealed partial class Bloc
    {
        /// <summary>
        /// Whether the block's report, or one of its sub-reports, reads a model that it no longer finds
        /// (ReportCenter.IsEnErreurModele); a block without a report or with a text holds none.
        /// </summary>
        public bool IsEnErreurModele => Report is ReportCenter report && report.GetReportEtSousReports().OfType<ReportCenter>().Any(x => x.IsEnErreurModele);
    }
}

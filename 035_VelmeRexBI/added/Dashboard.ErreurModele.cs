using System.Linq;

namespace VelmeRex.BI.Classe
{
    public sealed partial class Dashboard
    {
        /// <summary>
        /// Whether a report of the dashboard (a condition, or a block's report or one of its sub-reports) reads a model
        /// that it no longer finds (ReportCenter.IsEnErreurModele).
        /// </summary>
        public bool IsEnErreurModele => Conditions.Any(c => c.GetReportEtSousReports().OfType<ReportCenter>().Any(x => x.IsEnErreurModele))
            || Onglets.SelectMany(o => o.Blocs).Any(b => b.IsEnErreurModele);
    }
}

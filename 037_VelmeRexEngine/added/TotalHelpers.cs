using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Moteur;
using MyKernel.BI.Execution.Classe;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.Engine.Result;

namespace VelmeRex.Engine.Moteur
{
    /// <summary>
    /// Turns the cells that the builder engine computed for a dashboard report into the rows handed to the Center.
    /// </summary>
    internal static class TotalHelpers
    {
        /// <summary>
        /// The report's fields and one record per cell: the cell's record for the demanded total when one is asked
        /// and the cell holds it, else the cell's own record. Cells without a record give no row.
        /// </summary>
        internal static ResultEngineData PreparerResultEngineData(IReportTotal report, IEnumerable<Cellule> cellules, IThemeDashboard theme, IReadOnlyTotal total, bool isCroise)
        {
            var champs = ((ReportExecutableBase)report).GetChampsReport(true, isCroise, true);
            var enregistrements = cellules
                .Select(c => total != null && c.EnregistrementsAgregationTotalSsTotal != null && c.EnregistrementsAgregationTotalSsTotal.TryGetValue(total, out var e) ? e : c.Enregistrement)
                .Where(e => e != null)
                .ToList();
            return new ResultEngineData(champs, enregistrements);
        }
    }

    public sealed partial class MoteurDashboard
    {
        /// <summary>
        /// A cell belongs to a totals aggregation when it stands at the aggregation's row and column depths and carries its total.
        /// </summary>
        private static bool IsCelluleDansAgregation(Cellule cellule, AgregationTotalContainer agregation)
        {
            return cellule.ProfondeurLigne == agregation.ProfondeurLigne
                   && cellule.ProfondeurColonne == agregation.ProfondeurColonne
                   && (cellule.ReadOnlyTotauxLigne ?? []).Concat(cellule.ReadOnlyTotauxColonne ?? []).Contains(agregation.TotalDemanded, EqualityComparerTotal.Instance);
        }
    }
}

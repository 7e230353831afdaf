// RowLimitChecker, what StatementBase asks before it adds the MaxRows limit to a SELECT (W(): the limit may be
// added); its readable twin is 088's CacheabilityChecker at the same place of 088's statement: a query
// that reads a cache or temporary table, or aggregates, takes no limit. RowHelper.OOr, the statement's
// behaviour flag that skips the binding of its parameter values, is 088's FlagTests.HasFlag2 at the same call.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class RowLimitChecker : SqlModifier {
        private bool usesCacheTable;
        private bool hasAggregation;

        public bool W() {
            return !usesCacheTable && !hasAggregation;
        }

        protected override SqlTable Visit(SqlTable table) {
            if (table != null && !table.IsNestedQueryTable() && !table.IsNestedJoinTable()) {
                string name = table.GetName();
                if (EvdeFen.Sql.SqlUtilities.IsCacheTable(name) || EvdeFen.Sql.SqlUtilities.IsTempTable(name)) {
                    usesCacheTable = true;
                    return table;
                }
            }
            return base.Visit(table);
        }

        protected override SqlColumn Visit(SqlColumn column) {
            if (column is SqlFormulaColumn && EvdeFen.Sql.SqlUtilities.IsKnownAggragation(((SqlFormulaColumn)column).GetColumnName())) {
                hasAggregation = true;
                return column;
            }
            return base.Visit(column);
        }
    }

    internal static class RowHelper {
        public static bool OOr(int flags) {
            return (flags & 2) > 0;
        }

        /// <summary>OOV, a depth whose flag 8 is set: the join reads one row (ODataProvider.JoinQueryBuilder; 088's
        /// FormulaColumnWrapper tests FlagTests.HasFlag8 of the depth at the same place).</summary>
        public static bool OOV(int flags) {
            return (flags & 8) > 0;
        }
    }
}

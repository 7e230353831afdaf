using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>Checks on a statement's parts that the rewriters make.</summary>
    internal static partial class CollectionUtils {
        /// <summary>Whether a column of the select list folds rows (an aggregate anywhere in its expression).</summary>
        public static bool j(SqlCollection<SqlColumn> columns) {
            return columns != null && columns.Exists(c => HasAggregate(c));
        }

        /// <summary>Whether a table has no join to flatten (InnerJoinFlattener2 then leaves the statement as it is).</summary>
        public static bool g(SqlJoin join) {
            return join == null;
        }

        /// <summary>Whether the FROM clause lists more than one table, which JoinTypeNormalizer joins.</summary>
        public static bool H(SqlSelectStatement select) {
            return select.GetTables().Count > 1;
        }

        private static bool HasAggregate(SqlExpression e) {
            if (e is SqlFormulaColumn f) {
                return f.IsAggregate() || f.GetParameters().Exists(p => HasAggregate(p));
            }
            if (e is SqlOperationExpression o) {
                return HasAggregate(o.GetLeft()) || HasAggregate(o.GetRight());
            }
            return e is SqlColumn c && c.GetExpr() != null && c.GetExpr() != c && HasAggregate(c.GetExpr());
        }
    }
}

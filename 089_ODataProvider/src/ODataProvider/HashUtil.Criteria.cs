// HashUtil.m(criteria, column, allowPattern): the value a WHERE sets a column to (=, and LIKE too when a pattern is allowed),
// a parameter or literal, found by l; LogMinerSourceBase binds its start SCN from it, where 087's twin calls
// QueryRewriter.m(criteria, column, false) at the same place.
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class HashUtil {
        public static SqlValueExpression m(SqlConditionNode criteria, string column, bool allowPattern) {
            ComparisonType[] operators = allowPattern ? new[] { ComparisonType.EQUAL, ComparisonType.LIKE } : new[] { ComparisonType.EQUAL };
            return l(criteria, column, operators) as SqlValueExpression;
        }
    }
}

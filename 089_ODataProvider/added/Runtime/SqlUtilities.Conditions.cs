// The conditions that AdoConnection puts on the system tables of its schema collections: one
// column compared to a text, one column in a list of texts, and several conditions joined.
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class SqlUtilities {
        public static SqlCriteria CreateColumnCondition(string column, ComparisonType op, string value) {
            return EvdeFen.Sql.SqlUtilities.CreateColumnCondition(column, op, value);
        }

        /// <summary>column IN ('value', ...), the values as string literals.</summary>
        public static SqlCriteria CreateInCondition(string column, string[] values) {
            SqlCollection<SqlExpression> list = new SqlCollection<SqlExpression>();
            foreach (string value in values)
                list.Add(new SqlValueExpression(SqlValueType.STRING, value));
            return new SqlCriteria(new SqlGeneralColumn(column), ComparisonType.IN, list);
        }

        public static SqlConditionNode JoinConditions(System.Collections.Generic.IEnumerable<SqlConditionNode> conditions, SqlLogicalOperator op) {
            return EvdeFen.Sql.SqlUtilities.JoinConditions(conditions, op);
        }
    }
}

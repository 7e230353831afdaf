// ExpressionChecker.C, whether an expression is a bound parameter (a value expression that names a
// parameter): the sys_* tables read a parameter's value from the collection by the name it gives, and
// InsertCommand tells a parameter from a literal by it; and P, a table name read from tokens (the
// connection's table patterns, the tables a replication skips).
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class ExpressionChecker {
        public static bool C(SqlExpression expression) {
            return expression is SqlValueExpression && ((SqlValueExpression)expression).IsParameter();
        }
    }
}

namespace ODataProvider {
    internal static partial class ExpressionChecker {
        /// <summary>A table name read from tokens: table, schema.table or catalog.schema.table (the engine's ParseTableName).</summary>
        public static SqlTable P(EvdeFen.Sql.SqlTokenizer tokenizer) {
            return SqlFunctions.AliasHelper.ParseTableName(tokenizer, null);
        }

        /// <summary>The same from the driver's own tokenizer (ReplicateStatementExecutor's skipped tables): its dotted names.</summary>
        public static SqlTable P(SqlTokenizer tokenizer) {
            return ToTable(ReadIdentifiers(tokenizer));
        }
    }
}

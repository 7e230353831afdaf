// HashUtil's statement helpers, like 088's ProviderHelpers (their readable twin): N, the parameter of a
// name in a collection (a leading @ ignored on both sides, names compared ignoring case); X, the
// parameter a parameter expression names (its leading @ skipped when something follows it); E, the text
// of a statement for the log (the original SQL, else the statement written out); u, an environment
// variable (its default when it cannot be read; the logger is kept for the warning 088 writes, which no
// caller here passes); l, the value that a WHERE compares a column to with one of the operators (any
// operator when none are given), the first met walking the conditions.
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class HashUtil {
        public static QueryParameter N(QueryParameterCollection parameters, string name) {
            if (parameters == null || name == null) return null;
            for (int i = 0; i < parameters.Size(); i++) {
                QueryParameter parameter = parameters.Get(i);
                if (parameter == null) continue;
                string parameterName = parameter.GetName();
                if (StringUtil.RegionMatches(name, name.StartsWith("@") ? 1 : 0, parameterName, parameterName.StartsWith("@") ? 1 : 0)) return parameter;
            }
            return null;
        }

        public static QueryParameter X(QueryParameterCollection parameters, SqlValueExpression expression) {
            int count = parameters == null ? 0 : parameters.Size();
            for (int i = 0; i < count; i++) {
                QueryParameter parameter = parameters.Get(i);
                string name = expression.GetParameterName();
                int offset = name.Length > 1 && name[0] == '@' ? 1 : 0;
                if (StringUtil.RegionMatches(name, offset, parameter.GetName(), 0)) return parameter;
            }
            return null;
        }

        public static string E(SqlParser parser) {
            string text = parser.GetOriginal();
            if (string.IsNullOrEmpty(text) && parser.GetStatement() != null) text = parser.GetStatement().ToString();
            return text;
        }

        public static string u(string name, string defaultValue, EvdeFen.Sql.ILogger logger) {
            try {
                return System.Environment.GetEnvironmentVariable(name);
            } catch (System.Security.SecurityException) {
                return defaultValue;
            }
        }

        public static SqlExpression l(SqlConditionNode condition, string columnName, ComparisonType[] operators) {
            if (condition == null) return null;
            var pending = new System.Collections.Generic.Queue<SqlExpression>();
            pending.Enqueue(condition);
            while (pending.Count > 0) {
                SqlExpression expr = pending.Dequeue();
                SqlCriteria criteria = expr as SqlCriteria;
                if (criteria != null) {
                    if (criteria.GetLeft() is SqlGeneralColumn && ((SqlColumn)criteria.GetLeft()).Equals(columnName)) {
                        if (operators == null || System.Array.IndexOf(operators, criteria.GetOperator()) >= 0) return criteria.GetRight();
                    }
                } else if (expr is SqlCondition) {
                    pending.Enqueue(((SqlCondition)expr).GetLeft());
                    pending.Enqueue(((SqlCondition)expr).GetRight());
                }
            }
            return null;
        }
    }
}

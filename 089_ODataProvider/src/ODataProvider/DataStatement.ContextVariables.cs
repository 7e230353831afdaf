// The context variables of a statement (the later IDataStatement of 089's src/EvdeFen/Sql, which the
// engine's does not hold): names and text values that live on the statement's current SQLQuery, so a
// statement given another query sees that query's variables; GetContextVariableNames lists them (an
// empty array when there are none), GetContextVariableValue gives one (null when it is not set).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace ODataProvider {
    internal static class DataStatementContext {
        private static readonly ConditionalWeakTable<SQLQuery, Dictionary<string, string>> variables = new ConditionalWeakTable<SQLQuery, Dictionary<string, string>>();

        private static Dictionary<string, string> Of(IDataStatement statement) {
            SQLQuery query = statement.GetQuery();
            return query == null ? null : variables.GetValue(query, q => new Dictionary<string, string>());
        }

        public static void SetContextVariable(this IDataStatement statement, string name, string value) {
            Dictionary<string, string> map = Of(statement);
            if (map != null) lock (map) map[name] = value;
        }

        public static string[] GetContextVariableNames(this IDataStatement statement) {
            Dictionary<string, string> map = Of(statement);
            if (map == null) return new string[0];
            lock (map) return new List<string>(map.Keys).ToArray();
        }

        public static string GetContextVariableValue(this IDataStatement statement, string name) {
            Dictionary<string, string> map = Of(statement);
            if (map == null) return null;
            lock (map) return map.TryGetValue(name, out string value) ? value : null;
        }
    }
}

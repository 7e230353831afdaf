// The query trace of a statement (StatementBase, QueryNormalization); its readable
// twin is 088's ProviderHelpers.LogExecutingQuery/LogExecutedQuery: o(session, query,
// behavior) logs "Executing query: [text]", m(session, parser, behavior, count, start) "Executed
// query: [text]" with the rows of a SELECT (count >= 0) and the milliseconds since start, both at
// level 2 in the execution module (K, as ReplicateStatementExecutor logs the same line) and with the
// schema-only mode noted (behavior 2, CommandBehavior.SchemaOnly); 089's LogMessages holds that mode
// alone of the twin's three.
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class HashUtil {
        public static void o(IDataConnection2 session, string query, int behavior) {
            string message = LogMessages.Format("Executing query: [{0}]", query) + Mode(behavior);
            session.ExecuteWithArgs(2, LogModules.K, "{0}", message);
        }

        public static void m(IDataConnection2 session, SqlParser parser, int behavior, long count, long start) {
            string message = LogMessages.Format("Executed query: [{0}]", E(parser)) + Mode(behavior);
            if (parser.GetSelect() != null && count >= 0) {
                message += " " + LogMessages.Format("Success: {0} results ({1} ms)", count, Clock.t() - start);
            }
            else {
                message += " " + LogMessages.Format("Success: ({0} ms)", Clock.t() - start);
            }
            session.ExecuteWithArgs(2, LogModules.K, "{0}", message);
        }

        private static string Mode(int behavior) {
            return (behavior & 2) != 0 ? LogMessages.Format("Mode: [Schema Only]") : "";
        }
    }
}

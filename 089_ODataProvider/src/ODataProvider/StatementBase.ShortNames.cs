// The short names that the user-view code of ODataProvider_sjccb.cs calls a query by, each the
// StatementBase member that BatchOperationManager calls at the same step of the same sequence: S
// (SetConnection), OOa (SetParser), u (SetOptions), Oab (ResolveTable), g (SetAttemptCount, the command
// behavior: 2, schema only, "the query runs only to read its metadata"), OOr (ExecuteQuery2) and OaO
// (CloseStatement, in the finally that releases the query).
using EvdeFen.Sql;

namespace ODataProvider {
    internal static class StatementBaseNames {
        public static void S(this StatementBase statement, ODataConnection2 connection) { statement.SetConnection(connection); }

        public static void OOa(this StatementBase statement, SqlParser parser) { statement.SetParser(parser); }

        public static void u(this StatementBase statement, int options) { statement.SetOptions(options); }

        public static void Oab(this StatementBase statement) { statement.ResolveTable(); }

        public static void g(this StatementBase statement, int behavior) { statement.SetAttemptCount(behavior); }

        public static IResultSet OOr(this StatementBase statement, QueryParameterCollection parameters) { return statement.ExecuteQuery2(parameters); }

        public static void OaO(this StatementBase statement) { statement.CloseStatement(); }
    }
}

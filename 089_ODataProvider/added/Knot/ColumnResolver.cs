// Helpers of the query expressions, written from their callers: ColumnResolver.B, whether a function
// name is an aggregate (the aggregates that the driver's FunctionResolver makes: SUM, AVG, MIN, MAX,
// COUNT, COUNT_BIG, STRING_AGG; EvdeFen.ADO.NET.OData.cs calls it IsAggregateFunction), and
// ReferenceMarker, the mark of a column reference that QueryExpressionBase tests for (no member is
// called on it); BracketEscaper, an identifier as it stands between brackets, its closing bracket doubled
// (mZ for [ ], S for the given pair; the callers add the brackets), the engine's QuoteHelper uV/d; Unescape/j a name without the
// quotes of the rebuild options (QuoteHelper.Unquote, where 087's OracleConnector calls it at the same places).
namespace ODataProvider {
    internal static class ColumnResolver {
        internal interface ReferenceMarker { }

        private static readonly string[] Aggregates = { "SUM", "AVG", "MIN", "MAX", "COUNT", "COUNT_BIG", "STRING_AGG" };

        public static bool B(string functionName) {
            return functionName != null && System.Array.IndexOf(Aggregates, functionName.ToUpperInvariant()) >= 0;
        }
    }

    internal static class BracketEscaper {
        public static string mZ(string name) { return SqlFunctions.QuoteHelper.uV(name); }

        public static string S(string name, string open, string close) { return SqlFunctions.QuoteHelper.d(name, open, close); }

        public static string Unescape(string name, EvdeFen.Sql.RebuildOptions options) { return SqlFunctions.QuoteHelper.Unquote(name, options); }

        public static string j(string name, EvdeFen.Sql.RebuildOptions options) { return Unescape(name, options); }
    }
}

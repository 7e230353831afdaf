// Helpers of the query expressions: ColumnResolver.B, whether a function
// name is an aggregate (the aggregates that the driver's FunctionResolver makes: SUM, AVG, MIN, MAX,
// COUNT, COUNT_BIG, STRING_AGG; EvdeFen.ADO.NET.OData.cs calls it IsAggregateFunction), the planner's helpers of 087's
// SelectPlanner (Ox/ReportDuplicateColumn, u/IsPassThroughFunction, g, l: see each), and
// ReferenceMarker, the mark of a column reference that QueryExpressionBase tests for (no member is
// called on it); BracketEscaper, an identifier as it stands between brackets, its closing bracket doubled
// (mZ for [ ], S for the given pair; the callers add the brackets), the engine's QuoteHelper uV/d; Unescape/j a name without the
// quotes of the rebuild options (QuoteHelper.Unquote, where 087's OracleConnector calls it at the same places).
namespace ODataProvider {
    internal partial class ColumnResolver {
        internal interface ReferenceMarker { }

        private static readonly string[] Aggregates = { "SUM", "AVG", "MIN", "MAX", "COUNT", "COUNT_BIG", "STRING_AGG" };

        public static bool B(string functionName) {
            return functionName != null && System.Array.IndexOf(Aggregates, functionName.ToUpperInvariant()) >= 0;
        }

        public static bool IsAggregateFunction(string functionName) { return B(functionName); }

        /// <summary>A column name two sources give, an error (087's SelectPlanner.ThrowAmbiguousColumn; Ox and
        /// ReportDuplicateColumn as the callers name it).</summary>
        public static void Ox(string name, EvdeFen.Sql.SqlTable table) {
            throw new System.Exception("Ambiguous column name '" + name + "' " + (table == null || table.GetFullName() == null ? "" : " for '" + table.GetFullName() + "'"));
        }

        public static void ReportDuplicateColumn(string name, EvdeFen.Sql.SqlTable table) { Ox(name, table); }

        /// <summary>The NativeQuery table-valued function, whose one text argument is sent as it is (087's IsNativeQueryTable; u, and
        /// IsPassThroughFunction where the pushed request is then marked pass-through).</summary>
        public static bool u(EvdeFen.Sql.SqlTable table) { return table.IsFunctionValueTable() && string.Equals(table.GetName(), "NativeQuery", System.StringComparison.OrdinalIgnoreCase); }

        public static bool IsPassThroughFunction(EvdeFen.Sql.SqlTable table) { return u(table); }

        /// <summary>The tables a table stands for (087's GetTableSources): the leaf tables of its nested join (deepest join first,
        /// a sub-query table one leaf), else the table, then the pseudo-table of each CROSS APPLY.</summary>
        public static ItemList2<EvdeFen.Sql.SqlTable> g(EvdeFen.Sql.SqlTable table) {
            ItemList2<EvdeFen.Sql.SqlTable> sources = new ItemList2<EvdeFen.Sql.SqlTable>();
            if (table.GetNestedJoin() != null) {
                CollectJoinTables(sources, table.GetNestedJoin());
            } else {
                sources.Add(table);
            }
            for (EvdeFen.Sql.SqlCrossApply crossApply = table.GetCrossApply(); crossApply != null; crossApply = crossApply.GetCrossApply()) {
                sources.Add(crossApply.GetPseudoTable());
            }
            return sources;
        }

        private static void CollectJoinTables(ItemList2<EvdeFen.Sql.SqlTable> tables, EvdeFen.Sql.SqlTable table) {
            if (table.HasJoin()) {
                CollectJoinTables(tables, table.GetJoin().GetTable());
            }
            if (table.GetNestedJoin() == null) {
                tables.Add(table);
                return;
            }
            CollectJoinTables(tables, table.GetNestedJoin());
        }

        /// <summary>The first part of an expression that none of the group's nodes matches, null when all of it is grouped (087's
        /// SelectPlanner.FindUngroupedNode: a part under a sub-query counts as grouped; the children walked are those that are
        /// neither a value nor an aggregate, IsLeaf and HasParent where 087's ChildNode tests HasExpression and HasWhere: see the planner).</summary>
        public static IRowNode l(IRowNode node, System.Collections.Generic.HashSet<IJoinNode> groups, IQueryContext context) {
            foreach (IJoinNode group in groups) {
                if (node.Matches(group, context)) {
                    return null;
                }
            }
            if (node.GetParent() is SubQueryExpressionBase) {
                return null;
            }
            ItemList2<IJoinNode> children = node.GetChildren();
            if (children == null) {
                return node;
            }
            foreach (IJoinNode child in children) {
                if (!child.IsLeaf() && !child.HasParent()) {
                    IRowNode found = l(child, groups, context);
                    if (found != null) {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    internal static class BracketEscaper {
        public static string mZ(string name) { return SqlFunctions.QuoteHelper.uV(name); }

        public static string S(string name, string open, string close) { return SqlFunctions.QuoteHelper.d(name, open, close); }

        public static string Unescape(string name, EvdeFen.Sql.RebuildOptions options) { return SqlFunctions.QuoteHelper.Unquote(name, options); }

        public static string j(string name, EvdeFen.Sql.RebuildOptions options) { return Unescape(name, options); }
    }
}

// JoinContext2, the join context of a query that the row sources, the join executors and the pushed joins read and
// fill: 087's IQueryContext (ssl.cs), which 087's QueryPlanner implements as 089's SqlQueryRewriter implements this
// one. Its members are SqlQueryRewriter's, matched with QueryPlanner's in the same order (SetFlag SetNativeEnabled,
// Clear ReleaseAllNodes, Configure BindResolvedItems, GetOptions GetContext, AddTable ResolveSingleTable, GetColumns
// ResolveRootItems, GetDepth GetUniqueItemCount, GetIndexes GetAncestorItems, GetKeys GetSiblingItems,
// GetTables/SetTables GetTableGroup/SetTableGroup, SetLimit InitializeResolver, HasTable ContainsTable, AddAlias
// SetTableAlias, IsJoined IsTableMapped, CreateNode FindTableKey, BuildParsers CompileQuery, GetAliases
// CollectResultColumns, ApplyJoins RewritePivotQuery, SetColumns SetExcludedColumns, CreateWriter
// GetSubqueryContext); the names the callers give them (087's PushdownReader and JoinCursor call QueryPlanner's at the
// same places) lead to them in one line each. CountJoinsOfType (rO) has no twin in 087; rL, the one call without
// arguments left, made before a nested join's first cursor opens, is LoadPreserveCase, the one such member left.
// IRewriteResult, what CompileQuery gives (its implementer is SqlQueryRewriter's RewriteResult): the parsed queries,
// whether they need evaluation and the row limit, which the pushed joins call GetStatements, NeedsEvaluation and
// GetPageSize (one member of each type).
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal partial interface JoinContext2 {
        IQueryContext GetContext();

        void SetNativeEnabled(bool flag);

        ItemList2<SqlTable> GetTableGroup(int index);

        void SetTableGroup(int index, ItemList2<SqlTable> tables);

        IRewriteResult CompileQuery(bool distinct, bool isSort, SqlTable table);

        SqlQueryStatement RewritePivotQuery(SqlQueryStatement statement, SqlTable table, string[] columnNames);

        void ResolveSingleTable(SqlTable table);

        bool ContainsTable(SqlTable table);

        bool IsTableMapped(SqlTable table);

        ItemList2<IRowSource2> CollectResultColumns(string alias);

        ConditionVisitor GetSubqueryContext(SqlQueryStatement statement);

        void InitializeResolver(int primaryOption, int secondaryOption);

        ItemList2<IRowNode> ResolveRootItems();

        int GetUniqueItemCount();

        ItemList2<IRowNode> GetAncestorItems();

        ItemList2<IRowNode> GetSiblingItems();

        ItemList2<ItemList2<IRowNode>> GetGroupedItems();

        JoinPlan FindTableKey(SqlTable table, int index);

        void LoadPreserveCase();

        int CountJoinsOfType(JoinType type);

        void SetTableAlias(SqlTable table, string source);

        void ReleaseAllNodes();

        void BindResolvedItems(bool applyAlias, bool matchTableAlias, ItemList2<SqlTable> tables, KeyValueMap<string, ItemList2<ColumnInfo>> columnsByName, ColumnInfo[] columns, int offset);

        void SetExcludedColumns(SqlCollection<SqlColumn> columns);
    }

    internal interface IRewriteResult {
        SqlParser[] GetParsers();

        bool NeedsNormalization();

        int GetRowLimit();
    }

    internal static class JoinContext2Names {
        public static SqlParser[] GetStatements(this IRewriteResult r) { return r.GetParsers(); }
        public static bool NeedsEvaluation(this IRewriteResult r) { return r.NeedsNormalization(); }
        public static int GetPageSize(this IRewriteResult r) { return r.GetRowLimit(); }
        public static IQueryContext rh(this JoinContext2 c) { return c.GetContext(); }
        public static IQueryContext GetQueryContext(this JoinContext2 c) { return c.GetContext(); }
        public static IRewriteResult Rewrite(this JoinContext2 c, bool distinct, bool isSort, SqlTable table) { return c.CompileQuery(distinct, isSort, table); }
        public static SqlQueryStatement BuildPivotQuery(this JoinContext2 c, SqlQueryStatement statement, SqlTable table, string[] columnNames) { return c.RewritePivotQuery(statement, table, columnNames); }
        public static void RegisterTable(this JoinContext2 c, SqlTable table) { c.ResolveSingleTable(table); }
        public static bool IsSchemaOnly(this JoinContext2 c, SqlTable table) { return c.ContainsTable(table); }
        public static bool RequiresEvaluation(this JoinContext2 c, SqlTable table) { return c.IsTableMapped(table); }
        public static ItemList2<IRowSource2> GetSources(this JoinContext2 c, string alias) { return c.CollectResultColumns(alias); }
        public static ConditionVisitor GetConditionVisitor(this JoinContext2 c, SqlQueryStatement statement) { return c.GetSubqueryContext(statement); }
        public static void I(this JoinContext2 c, int limit, int offset) { c.InitializeResolver(limit, offset); }
        public static ItemList2<IRowNode> rI(this JoinContext2 c) { return c.ResolveRootItems(); }
        public static int rY(this JoinContext2 c) { return c.GetUniqueItemCount(); }
        public static ItemList2<IRowNode> rw(this JoinContext2 c) { return c.GetAncestorItems(); }
        public static ItemList2<IRowNode> rs(this JoinContext2 c) { return c.GetSiblingItems(); }
        public static ItemList2<ItemList2<IRowNode>> rx(this JoinContext2 c) { return c.GetGroupedItems(); }
        public static JoinPlan n(this JoinContext2 c, SqlTable table, int index) { return c.FindTableKey(table, index); }
        public static void rL(this JoinContext2 c) { c.LoadPreserveCase(); }
        public static int rO(this JoinContext2 c, JoinType type) { return c.CountJoinsOfType(type); }
        public static void Y(this JoinContext2 c, SqlTable table, string source) { c.SetTableAlias(table, source); }
        public static void re(this JoinContext2 c) { c.ReleaseAllNodes(); }
        public static void O(this JoinContext2 c, bool applyAlias, bool matchTableAlias, ItemList2<SqlTable> tables, KeyValueMap<string, ItemList2<ColumnInfo>> columnsByName, ColumnInfo[] columns, int offset) { c.BindResolvedItems(applyAlias, matchTableAlias, tables, columnsByName, columns, offset); }
        public static void OD(this JoinContext2 c, SqlCollection<SqlColumn> columns) { c.SetExcludedColumns(columns); }
    }
}

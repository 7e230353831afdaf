using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The join engine's context as the join cursor, the data access and the union readers call it; its one implementer is
	/// SelectRewriter2 (declared `: JoinExecutionContext`). Each member is one that the callers call and SelectRewriter2 has
	/// with the same signature; the short names map onto it where one member alone has their signature and place (j
	/// GetJoinInfo, L InitializeJoinPlanner, r BuildSelectStatement, s SetTableAlias, v RewritePivot, Ny GetPivot, NG
	/// GetNodeGroups, Nv ReleaseNodes, Xm AddTable, X and RegisterTableColumns ExpandFromRoot), or where the caller's names
	/// tell it: Ne the query context (SelectRewriter2's GetQueryContext), Nu the select items (the root nodes) and NW their
	/// count (the visible column count). Not paired, for want of a caller that tells them apart: Ns/Nj (the having and order
	/// chains: primary or secondary), Xd/XZ (CanSkipTable or RemoveTableAlias), NO (GetUniqueColumns, whose callers read
	/// another element type), and SetLimit/SetOffset, which SelectRewriter2 does not hold.
	/// </summary>
	internal partial interface JoinExecutionContext
	{
		IQueryContext GetQueryContext();
		ItemList2<BoundarySpec> GetUniqueColumns(string a);
		void RegisterPivot(SqlQueryStatement a, ConditionBatch d);
		ConditionBatch GetPivot(SqlQueryStatement a);
		void SetColumnOffset(int a);
		void SetExtraSources(ItemList2<IJoinCondition> a);
		void SetNestingLevel(int a);
		void SetSources(GroupedDictionary<string, IRowCounter> a, bool d);
		PredicateMap GetJoinInfo(SqlTable a, int d);
		void InitializeJoinPlanner(int a, int d);
		IPushedSelectStatements BuildSelectStatement(bool a, bool d, SqlTable e);
		void SetTableAlias(SqlTable a, string d);
		SqlQueryStatement RewritePivot(SqlQueryStatement a, SqlTable d, string[] e);
		void ExpandFromRoot(bool a, bool d, ItemList2<SqlTable> e, KeyValueMap<string, ItemList2<ColumnInfo>> g, ColumnInfo[] k, int l);
		ItemList2<ItemList2<BoundaryEvaluator>> GetNodeGroups();
		ItemList2<BoundaryEvaluator> GetRootNodes();
		int GetVisibleColumnCount();
		void ReleaseNodes();
		void AddTable(SqlTable a);

		IQueryContext Ne() { return GetQueryContext(); }
		PredicateMap j(SqlTable a, int d) { return GetJoinInfo(a, d); }
		void L(int a, int d) { InitializeJoinPlanner(a, d); }
		IPushedSelectStatements r(bool a, bool d, SqlTable e) { return BuildSelectStatement(a, d, e); }
		void s(SqlTable a, string d) { SetTableAlias(a, d); }
		SqlQueryStatement v(SqlQueryStatement a, SqlTable d, string[] e) { return RewritePivot(a, d, e); }
		ConditionBatch Ny(SqlQueryStatement a) { return GetPivot(a); }
		ItemList2<ItemList2<BoundaryEvaluator>> NG() { return GetNodeGroups(); }
		ItemList2<BoundaryEvaluator> Nu() { return GetRootNodes(); }
		int NW() { return GetVisibleColumnCount(); }
		void Nv() { ReleaseNodes(); }
		void Xm(SqlTable a) { AddTable(a); }
		void X(bool a, bool d, ItemList2<SqlTable> e, KeyValueMap<string, ItemList2<ColumnInfo>> g, ColumnInfo[] k, int l) { ExpandFromRoot(a, d, e, g, k, l); }
		void RegisterTableColumns(bool a, bool d, ItemList2<SqlTable> e, KeyValueMap<string, ItemList2<ColumnInfo>> g, ColumnInfo[] k, int l) { ExpandFromRoot(a, d, e, g, k, l); }
	}
}

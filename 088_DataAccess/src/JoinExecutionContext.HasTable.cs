using EvdeFen.Sql;

namespace DataAccess
{
	internal partial interface JoinExecutionContext
	{
		bool CanSkipTable(SqlTable a);
		bool RemoveTableAlias(SqlTable a);
		ItemList2<BoundaryEvaluator> GetPrimaryChain();
		ItemList2<BoundaryEvaluator> GetSecondaryChain();

		// 087's PushdownReader at DataAccess.cs's place: HasTable (the schema-only test, SelectRewriter2's CanSkipTable).
		bool Xd(SqlTable a) { return CanSkipTable(a); }
		// 087's PushdownReader: IsJoined (true once per aliased table, SelectRewriter2's RemoveTableAlias).
		bool XZ(SqlTable a) { return RemoveTableAlias(a); }
		// The dummy table's columns by alias: the one member of that shape (ColumnSource is BoundarySpec, ExpressionNodeAliases.cs).
		ItemList2<BoundarySpec> NO(string a) { return GetUniqueColumns(a); }
		// JoinCursorBase's having chain: the primary one (SelectRewriter2 takes the secondary by the order-by flag XF).
		ItemList2<BoundaryEvaluator> Ns() { return GetPrimaryChain(); }
		// JoinCursorBase's order chain: the secondary one, collected from the node with the order-by flag (XF).
		ItemList2<BoundaryEvaluator> Nj() { return GetSecondaryChain(); }
	}
}

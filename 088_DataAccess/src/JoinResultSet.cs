namespace DataAccess
{
	/// <summary>RowCursor, ColumnKey's one implementer, is an ExpressionList of row items: RowCursor.ApplyPlan walks a key's items.</summary>
	internal partial interface ColumnKey : System.Collections.Generic.IEnumerable<IRowItem>
	{
		// RowCursor.Advance: the key itself, or with indexed items the key of each index in turn (restart from the first), then null
		ColumnKey Advance(bool restart);
	}

	internal static class JoinResultSetNames
	{
		// RowCursor.ApplyPlan's names of the join result's keys and of a key's row (ExpressionMap's GetKeys and GetValueOrNull)
		public static System.Collections.Generic.ICollection<ColumnKey> tv(this JoinResultSet resultSet) { return resultSet.GetKeys(); }

		public static ColumnItem yj(this JoinResultSet resultSet, ColumnKey key) { return resultSet.GetValueOrNull(key); }

		// RowCursor.ApplyPlan: a row whose key holds a closed window's item (IIndexedRowItem.IsIndexed) is let out: Unlock
		public static void tW(this ColumnItem item) { item.Unlock(); }
	}
}

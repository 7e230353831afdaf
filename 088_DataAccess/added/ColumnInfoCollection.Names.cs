namespace DataAccess
{
	internal partial class ColumnInfoCollection
	{
		/// <summary>The position of the column of that name (and alias, when given), -1 when none: IndexOfColumn under the name DataAccess.ReplicateStatus.cs calls.</summary>
		public int FindIndex(string columnName, string columnAlias) { return IndexOfColumn(columnName, columnAlias); }
		// The names AliasColumnResolver and CacheTableSynchronizer call, one line each: 087's AliasColumnResolver
		// calls IndexOfColumn(name, alias), IsKeyAt, GetColumnAlias2 and GetColumnName2 at the same places;
		// the synchronizer adds, removes, finds and replaces the columns of a table's list.
		public int b(string columnName, string columnAlias) { return IndexOfColumn(columnName, columnAlias); }
		public bool z(int index) { return IsKey(index); }
		public string g(int index) { return GetColumnAlias(index); }
		public string E(int index) { return GetColumnName(index); }
		public void R(EvdeFen.Sql.ColumnInfo column) { RemoveItem(column); }
		public int i(EvdeFen.Sql.ColumnInfo column) { return IndexOf(column); }
		public void w(int index, EvdeFen.Sql.ColumnInfo column) { SetItem(index, column); }
		// The column tests of the pseudo-column check, the flashback reader and the literal rewriter: whether a column of
		// that name is there, its position, its type code (the literal rewriter reformats the numbers of two codes), the name
		// at a position.
		public bool HasColumn(string columnName) { return ContainsKey(columnName); }
		public bool g(string columnName) { return ContainsKey(columnName); }
		public int GetColumnOrdinal(string columnName, string columnAlias) { return IndexOfColumn(columnName, columnAlias); }
		public int h(string columnName) { return GetDataType(columnName); }
		public string GetNameAt(int index) { return GetColumnName(index); }
	}
}

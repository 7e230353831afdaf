namespace DataAccess
{
	internal partial class ColumnInfoCollection
	{
		/// <summary>The position of the column of that name or alias, -1 when none: IndexOfColumn under the name TableColumnMetadataProvider calls.</summary>
		public int IndexOf(string columnName, string columnAlias) { return IndexOfColumn(columnName, columnAlias); }

		// The type code of the column at a position (the key clause writes the codes of numbers unquoted), and whether the
		// column of a name is read-only (the UPDATE checks), under the names their callers use: GetDataType and IsReadonly.
		public int C(int index) { return GetDataType(index); }
		public bool l(string columnName) { return IsReadonly(columnName); }
		public bool IsReadOnly(string columnName) { return IsReadonly(columnName); }
	}
}

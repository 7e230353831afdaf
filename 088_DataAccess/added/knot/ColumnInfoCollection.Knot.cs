namespace DataAccess
{
	internal partial class ColumnInfoCollection
	{
		/// <summary>The position of the column of that name or alias, -1 when none: IndexOfColumn under the name TableColumnMetadataProvider calls.</summary>
		public int IndexOf(string columnName, string columnAlias) { return IndexOfColumn(columnName, columnAlias); }
	}
}

namespace DataAccess
{
	internal partial class ColumnInfoCollection
	{
		/// <summary>The position of the column of that name (and alias, when given), -1 when none: IndexOfColumn under the name DataAccess.9.cs calls.</summary>
		public int FindIndex(string columnName, string columnAlias) { return IndexOfColumn(columnName, columnAlias); }
	}
}

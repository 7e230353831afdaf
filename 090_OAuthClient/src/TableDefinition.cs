/*
 * Holds a table's name, its column definitions and a column count.
 */
namespace OAuthClient
{
	internal sealed class TableDefinition
	{
		public string Name;

		public int ColumnCount;

		public ColumnDefinition[] Columns;

		public TableDefinition(string name, ColumnDefinition[] columns)
		{
			Name = name;
			Columns = columns;
			ColumnCount = Columns.Length;
		}

		/// <summary>
		/// Here the count is taken as given and need not match the array length.
		/// </summary>
		public TableDefinition(string name, ColumnDefinition[] columns, int columnCount)
		{
			Name = name;
			Columns = columns;
			ColumnCount = columnCount;
		}
	}
}

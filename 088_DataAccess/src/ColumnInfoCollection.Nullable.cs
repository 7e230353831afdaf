namespace DataAccess
{
	internal partial class ColumnInfoCollection
	{
		// UpdateCommand2's null check (089's UpdateCommand reads ColumnSet.o there): whether the named column is nullable.
		public bool w(string columnName) { return IsNullable(columnName); }
	}
}

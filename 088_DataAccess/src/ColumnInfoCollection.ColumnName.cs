namespace DataAccess
{
	internal partial class ColumnInfoCollection
	{
		// CacheReplicator's StatementReplicateSource takes the key column's name as the table holds it: GetColumnName(name).
		public string Y(string name) => GetColumnName(name);
		// SchemaAwareResultSet lists the rows without a table schema when the operation's source columns are none: SearchableCollection.IsEmpty.
		public bool V() => IsEmpty();
	}
}

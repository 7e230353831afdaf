namespace DataAccess
{
	internal partial class ColumnInfoCollection
	{
		// CacheReplicator's StatementReplicateSource takes the key column's name as the table holds it: GetColumnName(name).
		public string Y(string name) => GetColumnName(name);
	}
}

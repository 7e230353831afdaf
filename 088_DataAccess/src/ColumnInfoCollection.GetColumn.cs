namespace DataAccess
{
	internal partial class ColumnInfoCollection
	{
		// GetColumn(name): AnalyticsQueryRewriter looks a criterion's column up by its name, GetColumnByName.
		public EvdeFen.Sql.ColumnInfo GetColumn(string name) { return GetColumnByName(name); }
	}
}

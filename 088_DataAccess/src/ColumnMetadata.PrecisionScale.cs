namespace DataAccess
{
	partial class ColumnMetadata
	{
		// precision and scale: AnalyticsMetadataReader.PopulateColumnInfo keeps a column's info:precision and info:scale here, as text defaulting to "" like the other text fields.
		public string precision = "";
		public string scale = "";
	}
}

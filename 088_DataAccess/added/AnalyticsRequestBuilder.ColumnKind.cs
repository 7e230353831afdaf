namespace DataAccess
{
	internal partial class AnalyticsRequestBuilder
	{
		/// <summary>
		/// What a requested report column is: a dimension or a metric of the API, a measure of a
		/// report schema, the calendar or time columns, or "*".
		/// </summary>
		public enum ColumnKind
		{
			None,
			Dimension,
			Metric,
			Measure,
			Calendar,
			Time,
			Wildcard
		}
	}
}

/*
 * Bundles three source format strings, for datetime, date and time values, fixed at construction.
 */
namespace EvdeFen.Sql {
	public partial class SourceDataTimeFormats {
		public readonly string DateTimeFormat;
		public readonly string DateFormat;
		public readonly string TimeFormat;


		public SourceDataTimeFormats(string dateTimeFormat, string dateFormat, string timeFormat)
		{
			DateTimeFormat = dateTimeFormat;
			DateFormat = dateFormat;
			TimeFormat = timeFormat;
		}
	}
}

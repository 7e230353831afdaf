namespace DataAccess
{
	internal static partial class StringUtil
	{
		// RowWriterBase's parameter log line formats a date-time value in it; 089's Manager uses StringUtil.Q, the
		// date-time parameter log format, at the same line: DateTimeFormat.
		public const string iof = DateTimeFormat;
	}
}

namespace DataAccess
{
	internal static partial class TypeNames
	{
		// EpochTicks and MinDateTimeOffsetBasedOnTimeZone: GoogleAnalyticsCommand and GoogleAnalyticsBatchCommand send a TimeSpan as a time
		// on the base date, where 087's ConnectCommand adds UnixEpochTicks and 090's RESTBatchCommand TimeZeroTicks (the same 1970 ticks, BaseTimeTicks).
		public static long EpochTicks = BaseTimeTicks;
		public static long MinDateTimeOffsetBasedOnTimeZone = BaseTimeTicks;
	}
}

namespace DataAccess
{
	partial class ProviderConnection
	{
		protected internal sealed partial class MetadataSettings
		{
			// GoogleAnalyticsBatchCommand and GoogleAnalyticsCommand (their comments): set, a DateTime parameter is sent as UTC,
			// else a UTC one as local time; the setting that says so is "convertdatetimetogmt".
			public bool UseLocalTime => convertDateTimeToGmt;

			public bool ReadStringBasedTimestampsKind => convertDateTimeToGmt;

			// VersionChecker skips the usage report where Q is true: of the three optional flags, the disabled telemetry.
			public bool? Q => disableTelemetry;
		}
	}
}

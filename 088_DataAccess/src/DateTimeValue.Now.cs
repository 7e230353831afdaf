namespace DataAccess
{
	internal partial class DateTimeValue
	{
		// VersionChecker's report time (seconds of q's ticks): its twin 087 TelemetryReporter takes DateValue.UtcNow() there.
		public static DateTimeValue q() { return UtcNow(); }
	}
}

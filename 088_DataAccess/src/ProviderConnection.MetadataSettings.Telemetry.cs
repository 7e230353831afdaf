namespace DataAccess
{
	partial class ProviderConnection
	{
		protected internal sealed partial class MetadataSettings
		{
			// VersionChecker skips the usage report where Q is true: of the three optional flags, the disabled telemetry.
			public bool? Q => disableTelemetry;
		}
	}
}

namespace DataAccess
{
	partial class ProviderConnection
	{
		// IsConnected: GoogleAnalyticsConnection.State and GoogleAnalyticsCommand read it as the connection being open (087's twin tests IsOpen there).
		public bool IsConnected() => IsOpen();

		// Validate: ConnectionPool checks an idle connection before it hands it out; 087's twin pool calls VerifyConnection there, 088's TestConnection.
		public void Validate() => TestConnection();

		// yt and NZ: BatchDataAdapter logs a failed batch (message, level: ReportMessage's shape) and reads its "BatchSize" setting
		// (087's twin BatchingDataAdapter reads it by GetIntOption there, 088's name GetIntSetting).
		public void yt(string message, int level) => ReportMessage(message, level);

		public int NZ(string name, int defaultValue) => GetIntSetting(name, defaultValue);
	}
}

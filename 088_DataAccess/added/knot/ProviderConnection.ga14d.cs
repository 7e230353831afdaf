namespace DataAccess
{
	partial class ProviderConnection
	{
		// IsConnected: GoogleAnalyticsConnection.State and GoogleAnalyticsCommand read it as the connection being open (087's twin tests IsOpen there).
		public bool IsConnected() => IsOpen();

		// Validate: ConnectionPool checks an idle connection before it hands it out; 087's twin pool calls VerifyConnection there, 088's TestConnection.
		public void Validate() => TestConnection();
	}
}

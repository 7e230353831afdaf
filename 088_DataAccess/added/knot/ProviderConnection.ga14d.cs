namespace DataAccess
{
	partial class ProviderConnection
	{
		// IsConnected: GoogleAnalyticsConnection.State and GoogleAnalyticsCommand read it as the connection being open (087's twin tests IsOpen there).
		public bool IsConnected() => IsOpen();
	}
}

namespace DataAccess
{
	internal partial class LogEntry2
	{
		// MySqlDataAccess's and SqliteDataAccess's "column data type alteration is disabled" entry: the SqlCache module that PostgreSqlDataAccess and DriverDataAccess log it under
		public static LogEntry2 LogManager { get { return SqlCache; } }

		// that entry for the user's channel (PostgreSqlDataAccess's WithChannel(GetUserName()))
		public LogEntry2 GetModule(string channel) { return WithChannel(channel); }

		public LogEntry2 b(string channel) { return WithChannel(channel); }
	}

	internal partial class ProviderCapabilities
	{
		// MySqlDataAccess's GetCache: how the back-end compares identifiers (nothing reads it; 0 as given by default)
		public int CaseMode;

		public const int CaseInsensitive = 1;
	}
}

// The log levels that 088's ObjectStoreConnector and SyncBlockParser name, on ILogger's int scale, read off
// their twins in 089's CloudStorageStore.cs, which log at the same places under readable names: ERROR its Basic (1), NORMAL its Normal
// (2), DEBUG its Verbose (3: the second "Closing the user defined view failed." line), TRACE its Debug (5: LogInfo, LogMessage).
namespace EvdeFen.Sql
{
	public static class LoggingLevel
	{
		public const int ERROR = 1;
		public const int NORMAL = 2;
		public const int DEBUG = 3;
		public const int TRACE = 5;
	}
}

namespace DataAccess
{
	// EncodedContentStream's log calls on ILogger2 under MessageCryptoProcessor's names (IsLoggingEnabled, WriteLogEntry;
	// GetLogLevel is Logger2Names'), on ILogger2's members as ILogger2.cs gives them (GI, Bt).
	internal static class ILogger2Names
	{
		public static bool IsLoggingEnabled(this ILogger2 logger) { return logger.GI(); }

		public static void WriteLogEntry(this ILogger2 logger, int level, string message, string category) { logger.Bt(level, message, category); }
	}
}

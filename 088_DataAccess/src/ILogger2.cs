namespace DataAccess
{
	// ILogger2's members as its two implementers give them (MessageCryptoProcessor: GetLogLevel, IsLoggingEnabled, WriteLogEntry,
	// WriteLogFile; LogFileWriter: GetQueueLength, GetEnabled, NotifyEvent, WriteFile) and SmimeMessageBuilder and CmsDecryptor call them
	internal partial interface ILogger2
	{
		// the log level (SmimeMessageBuilder: level-2 messages are dropped when Gm() is 1)
		int Gm();
		// whether the log is on
		bool GI();
		// a log line of a level, text and category ("INFO")
		void Bt(int level, string message, string category);
		// logged data under a file suffix (SmimeMessageBuilder's LoggingStream: headers, then the body bytes)
		void yN(string suffix, byte[] data, int offset, int count);
	}

	internal sealed partial class LogFileWriter
	{
		int ILogger2.Gm() { return GetQueueLength(); }
		bool ILogger2.GI() { return GetEnabled(); }
		void ILogger2.Bt(int level, string message, string category) { NotifyEvent(level, message, category); }
		void ILogger2.yN(string suffix, byte[] data, int offset, int count) { WriteFile(suffix, data, offset, count); }
	}

	internal static class Logger2Names
	{
		// SignedDataStream's names for Gm, GI and Bt (the level, whether the log is on, a log line)
		public static int GetLogLevel(this ILogger2 log) { return log.Gm(); }
		public static bool IsEnabled(this ILogger2 log) { return log.GI(); }
		public static void Log(this ILogger2 log, int level, string message, string category) { log.Bt(level, message, category); }
	}
}

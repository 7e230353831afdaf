namespace DataAccess
{
	internal sealed partial class MessageCryptoProcessor
	{
		// the log sink's entry (OnLog) and its four-text event (OnStringEvent)
		void IProtocolContext.yv(int code, string description) { OnLog(code, description); }
		void IProtocolContext.NA(string issuer, string serialNumber, string keyId, string algorithm) { OnStringEvent(issuer, serialNumber, keyId, algorithm); }

		// ILogger2: the log level, whether logging is on, a log line, logged data
		int ILogger2.Gm() { return GetLogLevel(); }
		bool ILogger2.GI() { return IsLoggingEnabled(); }
		void ILogger2.Bt(int level, string message, string category) { WriteLogEntry(level, message, category); }
		void ILogger2.yN(string suffix, byte[] data, int offset, int count) { WriteLogFile(suffix, data, offset, count); }
	}
}

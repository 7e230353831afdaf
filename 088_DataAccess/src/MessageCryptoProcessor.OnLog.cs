namespace DataAccess
{
	internal partial interface ILogSink
	{
		// MessageCryptoProcessor's OnLog (level, message): the caller settles it
		void eB(int level, string message);
		// MessageCryptoProcessor's OnStringEvent (checkpoint OID, text, location, user data): the caller settles it
		void ts(string checkpointOid, string text, string location, string userData);
		// MessageCryptoProcessor's OnBinaryEvent (checkpoint OID, text, location, binary user data): the caller settles it
		void tj(string checkpointOid, string text, string location, byte[] userData);
		// MessageCryptoProcessor's WriteLogEntry (level, info, location): the caller settles it
		void KI(int level, string info, string location);
	}

	internal partial class EmptyBytes
	{
		// sets what V() reads (UseInternalSecurityAPI; MessageCryptoProcessor's UseCryptoAPI stores its opposite): the caller settles it
		public void n(bool value) { useInternalSecurityApi = value; }
	}

	internal sealed partial class ByteBuffer2
	{
		// the printf-formatted text ("[%s] [%d] [%s] %s\r\n"), by l(format, args): MessageCryptoProcessor's log file line
		public static string va(string format, params object[] args)
		{
			ByteBuffer2 text = new ByteBuffer2();
			text.l(format, args);
			return text.f();
		}
	}
}

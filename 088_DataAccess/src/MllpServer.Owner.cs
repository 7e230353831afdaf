namespace DataAccess
{
	/// <summary>
	/// The owner MllpServer raises its events on (the component that made it), each with the client connection's name first:
	/// MllpServer's calls give each event's shape, as MllpClientComponent is the client's (the same events).
	/// </summary>
	internal interface MllpServerComponent
	{
		void FireConnected(string clientName, int code, string message);
		void FireConnectionRequest(string clientName, int code, bool[] accept);
		void FireDisconnected(string clientName, int code, string message);
		void FireEndTransfer(string clientName);
		void FireStartTransfer(string clientName);
		void FireTransfer(string clientName, long position, byte[] data);
		void FireLog(string clientName, int logLevel, string logMessage, string logType);
		void FireWarning(string clientName, int code, string message);
		void FireAcknowledgement(string clientName, bool positive);
		void FireCommit(string clientName, bool[] commit);
	}

	internal static partial class DictionaryUtil
	{
		// MllpServer's receive-timeout sweep over the connection table: its keys (h) and the value of a key (Y).
		public static System.Collections.IEnumerator GetKeyEnumerator(System.Collections.IDictionary table) { return h(table); }

		public static object GetValue(System.Collections.IDictionary table, object key) { return Y(table, key); }
	}
}

namespace DataAccess
{
	/// <summary>
	/// ServerEventListener: SshServer's listener, the owner that takes its events (SshServer's constructor keeps the
	/// owner when it implements it). Its members are SshServer's 17 calls; each comment names the Notify/On method that makes the
	/// call, with SftpSubsystemServer's names for the arguments where it overrides that method.
	/// </summary>
	internal interface ServerEventListener
	{
		// OnAccepting(remote host, remote port, accept)
		void r(string remoteHost, int remotePort, bool[] accept);
		// NotifyChannelClose: a channel's end of data
		void Q(string connectionId, string channelId);
		// NotifyAuthRequest: a user-authentication request
		void n(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string keyAlgorithm);
		// NotifySignatureData: a channel open request
		void B(string connectionId, string channelId, string channelType, byte[] data, bool[] accept);
		// NotifyBinaryData: a channel's data
		void p(string connectionId, string channelId, byte[] data);
		// NotifySignedData: a channel request
		void C(string connectionId, string channelId, string requestType, byte[] data, bool[] success);
		// NotifyHostKeyData: an accepted channel request
		void w(string connectionId, string channelId, string requestType, byte[] data);
		// NotifyChannelFlags: a service request
		void i(string connectionId, string service, bool[] accept);
		// NotifyChannelRequest
		void M(string connectionId, string channelId);
		// NotifyChannelStatus: a status line
		void i(string connectionId, string message);
		// NotifyChannelExtended: a log line
		void s(string connectionId, int level, string message, string logType);
		// NotifyChannelRemoved
		void h(string connectionId, string channelId);
		// NotifyChannelAdded
		void b(string connectionId, string channelId);
		// NotifyRequestData: the connect result, with the in/out host-key store
		void R(string connectionId, int code, string description, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
		// OnDisconnected
		void Y(string connectionId, int code, string description);
		// NotifyChannelData
		void k(string connectionId, int code, string description, int[] values, bool[] accept);
		// NotifyChannelCode
		void O(string connectionId, string channelId, int code);
	}

	/// <summary>
	/// TerminalOutputSink: TerminalShellChannel's owner, when it implements it; its members are the channel's five calls
	/// (its OnStatusChanged, OnDisconnected, ReportError, WriteErrorBytes and WriteOutputBytes).
	/// </summary>
	internal interface TerminalOutputSink
	{
		void uy(int code, string description);
		void ut(int code, string description);
		void uB(int code, string description);
		void Fc(byte[] data);
		void FL(byte[] data);
	}

	internal static partial class DictionaryUtil
	{
		// Removes a key and returns its value (SshServer drops a channel from its channel table): the callers settle it.
		public static object p(System.Collections.IDictionary table, object key)
		{
			object value = table[key];
			table.Remove(key);
			return value;
		}
	}

	internal partial class SshServer
	{
		// SftpSubsystemServer hands "LogDebug=" + iV() to each session, where SshServer hands IsLogDebug().
		public bool iV() { return IsLogDebug(); }

		// SftpSubsystemServer's session.iG(iG()) stands where SshServer's connNew.SetRekeyThreshold(GetRekeyThreshold()) does.
		public long iG() { return GetRekeyThreshold(); }
	}
}

namespace DataAccess
{
	// The data connection's events on its session under DataConnection's calls, joined to ResponseSink2's readable handlers of
	// the same signatures, in the same order (DataConnection's OnError, OnStateChanged, OnMessage, OnLog, NotifyTransferStarted,
	// NotifyDataTransferred and NotifyTransferFinished).
	internal static class ResponseSink2DataConnection
	{
		public static void i(this ResponseSink2 session, DataConnection connection, int code, string message) { session.LogDataInfo(connection, code, message); }

		public static void E(this ResponseSink2 session, DataConnection connection, int state) { session.OnDataProgress(connection, state); }

		public static void x(this ResponseSink2 session, DataConnection connection, string message) { session.LogDataText(connection, message); }

		public static void Y(this ResponseSink2 session, DataConnection connection, int level, string message, string category) { session.LogDataMessage(connection, level, message, category); }

		public static void D(this ResponseSink2 session, int status) { session.ReportDataStatus(status); }

		public static void U(this ResponseSink2 session, int direction, long count, byte[] data) { session.ReportDataBytes(direction, count, data); }

		public static void q(this ResponseSink2 session, int direction, int code, string message) { session.CompleteTransfer(direction, code, message); }
	}

	// The FTP server's calls on its connections, joined to ResponseSink2's readable members (FtpServer's DisconnectClient,
	// DisconnectIdle, Authenticate, CreateConnection, OnClosing, OnDisconnected and ConfigureParameter).
	internal static class ResponseSink2ServerCalls
	{
		public static void oV(this ResponseSink2 connection) { connection.HandleDisconnect(); }

		public static long z(this ResponseSink2 connection) { return connection.GetLastActivityTicks(); }

		public static void q(this ResponseSink2 connection, FileEntry user) { connection.AttachUser(user); }

		// The connection id CreateConnection was given: the session key GetSessionKey reports.
		public static void J(this ResponseSink2 connection, string connectionId) { connection.SetSessionKey(connectionId); }

		public static void C(this ResponseSink2 connection, bool reuseSslSession) { connection.SetSslReuseRequired(reuseSslSession); }

		// The server's in and out buffer sizes: the data connection's receive buffer (vy) and chunk size (vt).
		public static void U(this ResponseSink2 connection, int inBufferSize) { connection.SetBufferSize(inBufferSize); }

		public static void S(this ResponseSink2 connection, int outBufferSize) { connection.SetChunkSize(outBufferSize); }

		// The accepted client's address and port, as DataConnection's HandleAccepted takes the same DictionaryUtil.J/f values
		// with vX and WW.
		public static void w(this ResponseSink2 connection, string address) { connection.vX(address); }

		public static void p(this ResponseSink2 connection, int port) { connection.WW(port); }

		// A reply line (the welcome: code -1 sends the multi-line text as it is).
		public static void Y(this ResponseSink2 connection, int code, string text) { connection.SendReply(code, text); }

		// The logged-on user (null before a logon).
		public static FileEntry T(this ResponseSink2 connection) { return connection.GetUserAccount(); }
	}
}

namespace DataAccess
{
	internal sealed partial class ResponseSink2
	{
		// The reply line ending FtpServer gives each connection (its LineEnding, "\r\n" as NewLine's default): NewLine.
		public string G { get { return NewLine; } set { NewLine = value; } }
	}
}

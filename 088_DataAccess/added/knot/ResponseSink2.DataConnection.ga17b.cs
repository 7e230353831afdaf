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
}

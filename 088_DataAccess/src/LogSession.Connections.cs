namespace DataAccess
{
	/// <summary>
	/// LogSession's two connections (declared by no part): O the TCP syslog server, a SecureServer (the calls
	/// O.D(id) give the ChannelBase of a connection id, as SecureServer.GetConnection; O.vK switches it on and off, as
	/// SetActive; it is cast to ChannelBase for its local host and port), dov the client connection that sends (its remote
	/// host and port, cm/Vr and VX, name each line logged without a connection id; ResetServer connects it, vB).
	/// </summary>
	internal sealed partial class LogSession
	{
		private ChannelBase dov;

		private SecureServer O;
	}

	internal partial class SecureServer
	{
		/// <summary>A connection by its id (LogSession's lookups by the ids of its events): GetConnection.</summary>
		public ChannelBase D(object connectionId) { return GetConnection(connectionId); }

		/// <summary>Listening on or off (LogSession.SetActive(value) passes its value): SetActive.</summary>
		public void vK(bool value) { SetActive(value); }
	}

	internal partial class ChannelBase
	{
		private bool authenticateClients;

		/// <summary>Dispose (DavRequest's rH disposes its parser, then its base; SyslogClient disposes its TCP session by
		/// LogSession.Release, which calls rH on both connections).</summary>
		public void rH(bool disposing) { Dispose(disposing); }

		/// <summary>SSLAuthenticateClients: LogSession.SetTracing passes SyslogClient.SetAuthenticateClients' flag to its
		/// server; ResponseSink2 copies its own WX() to its data connection by rI beside the certificate (nZ(KY())).</summary>
		public void rI(bool value) { authenticateClients = value; }

		public bool WX() { return authenticateClients; }
	}

	internal static partial class StringUtil2
	{
		/// <summary>Single-byte text of count bytes from offset (LogSession's invalid-message line quotes the received bytes), as GetString.</summary>
		public static string z(byte[] data, int offset, int count) { return GetString(data, offset, count); }
	}
}

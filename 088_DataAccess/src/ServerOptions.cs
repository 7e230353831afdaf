namespace DataAccess
{
	/// <summary>
	/// The TLS session cache of a server, held by no part: SecureServer makes one (setup) and hands it to each
	/// connection it accepts (CreateConnection's setOptions), TlsHandshake takes it as its session store (SetSessionStore)
	/// and keeps a new session in it (StoreSession: f) and looks a client's session id up in it (FindSession: V), so the
	/// connections of one server resume each other's sessions. A session is kept under its id (TlsSession.J(), the id a
	/// resumed handshake sends).
	/// </summary>
	internal sealed class ServerOptions
	{
		private readonly System.Collections.Hashtable sessions = new System.Collections.Hashtable();

		public void f(TlsSession session)
		{
			lock (sessions)
			{
				sessions[System.Convert.ToHexString(session.J())] = session;
			}
		}

		public TlsSession V(byte[] sessionId)
		{
			lock (sessions)
			{
				return (TlsSession)sessions[System.Convert.ToHexString(sessionId)];
			}
		}
	}

	internal partial class ChannelBase
	{
		private ServerOptions serverOptions;

		/// <summary>The session cache of the server that accepted the connection (SecureServer's CreateConnection), kept only,
		/// as ChannelBase.Server.cs keeps the other server settings: the TLS layer (SslStream) keeps its own.</summary>
		public void setOptions(ServerOptions options) { serverOptions = options; }
	}
}

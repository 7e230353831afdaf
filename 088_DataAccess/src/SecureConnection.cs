namespace DataAccess
{
	/// <summary>
	/// SecureConnection (held by no part): a connection SecureServer accepted. CreateConnection makes it with the
	/// server, the accepted socket, the server's lock and the connection id; StartConnection starts it under its lock
	/// (getSyncObject) with process(true, false); OftpSession, the FTP server's ResponseSink2 and MllpConnection derive
	/// from it. It tells the server its events under the server's entry points, whose shapes match the connection's events
	/// one to one: its connect result CloseConnection(id, code, description) (a code 0 is queued for CloseAllConnections,
	/// which waits for every connection's, another code removes the connection), the data it receives SendData(id, data,
	/// complete), its close RemoveConnection(id, code, description), its log lines LogMessage(id, level, text) (OftpSession takes data and log lines under ReceiveData and NotifyHostLog) and its
	/// ready-to-send NotifyClosed(id). The cipher suites are kept per connection (SecureServer's "SSLEnabledCipherSuites"
	/// with a connection alias).
	/// </summary>
	internal partial class SecureConnection : ChannelBase
	{
		private readonly SecureServer owningServer;
		private string cipherSuites = "";

		public string ConnectionId;

		public SecureConnection(SecureServer server, System.Net.Sockets.Socket socket, object parentLock, string connectionId)
			: base(server, socket, parentLock)
		{
			owningServer = server;
			ConnectionId = connectionId;
		}

		public object getSyncObject() { return syncRoot; }

		/// <summary>The connection id (MllpConnection tells its server its events with GetConnectionId()).</summary>
		public string GetConnectionId() { return ConnectionId; }

		public string getCipherSuites() { return cipherSuites; }

		public void setCipherSuites(string value) { cipherSuites = value ?? ""; }

		public override void yF(int code, string description)
		{
			base.yF(code, description);
			if (owningServer != null)
			{
				owningServer.CloseConnection(ConnectionId, code, description);
			}
			if (code == 0)
			{
				SendGreeting();
			}
		}

		/// <summary>What a connection sends first once it is up (OftpSession's override sends its ready command).</summary>
		public virtual void SendGreeting() { }

		public override void yA(int code, string description)
		{
			base.yA(code, description);
			if (owningServer != null)
			{
				owningServer.RemoveConnection(ConnectionId, code, description);
			}
		}

		/// <summary>The data received, under OftpSession's name ReceiveData (which reads its packets there).</summary>
		public override void OnDataReceived(byte[] data, bool complete) { ReceiveData(data, complete); }

		public virtual void ReceiveData(byte[] data, bool complete)
		{
			if (owningServer != null)
			{
				owningServer.SendData(ConnectionId, data, complete);
			}
		}

		/// <summary>A log line, under OftpSession's name NotifyHostLog (which raises its server's own event).</summary>
		public override void OnLog(int level, string message, string type)
		{
			base.OnLog(level, message, type);
			NotifyHostLog(level, message, type);
		}

		public virtual void NotifyHostLog(int level, string message, string type)
		{
			if (owningServer != null)
			{
				owningServer.LogMessage(ConnectionId, level, message);
			}
		}

		public override void OnWriteReady()
		{
			base.OnWriteReady();
			if (owningServer != null)
			{
				owningServer.NotifyClosed(ConnectionId);
			}
		}
	}
}

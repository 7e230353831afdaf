namespace DataAccess
{
	/// <summary>
	/// ChannelBase (held by no part): the socket-component base of the protocol classes (StreamConnection, TcpListenerBase,
	/// ...), an EmptyBytes component made with its owner, its socket (none, as StreamConnection's
	/// two-argument constructor passes, until it connects) and its lock; Qj reads or sets
	/// a setting through ReadProperty, the name XmppClient overrides. It holds the remote
	/// host (vX sets, GetRemoteHost and cm read) and port (SetRemotePort and WW set, GetRemotePort and VX read: XmppClient's
	/// SetHost and SetPort, MailSession's and Pop3Client's default ports, Http3Connection's connect), the timeout in seconds
	/// (setTimeout, StreamConnection's name, and rc, set to 60 by the same constructors; SecureServer gives a new connection
	/// setTimeout(GetThrottleLevel()) where FTPServer gives rc(GetThrottleLevel())), the synchronous mode, the send buffer
	/// size (0: StreamConnection's 65536), whether local streams close after a transfer (autoClose), the log level and the
	/// waiting flag of a response wait (SecureServer copies the first three onto each connection), the TLS start
	/// mode (nP sets, LP and GetSslStartMode read: 0 automatic by port, 1 implicit, 2 explicit, 3 none, as ImapClient,
	/// XmppClient, FtpClient and MailSession branch on it) and the TLS certificate (es sets, KS reads: FtpClient hands its
	/// own to its data channel). Its other members (nu, whose meaning no caller shows, the socket work, the events) are not defined here.
	/// </summary>
	internal partial class ChannelBase : ConnectionBase
	{
		protected object owner;
		protected System.Net.Sockets.Socket socket;

		/// <summary>The component's error: the first while a connect waits (BufferedSocketConnection keeps only that one), a
		/// resolve's (TcpSocket), or the one an action keeps with vQ until J throws it (OftpSession2 tests O after vQ where its
		/// readable twin OftpSession tests LastError after SetLastError).</summary>
		public EdiException O;

		/// <summary>The length of the data in the connection's direct buffer, which can be longer than the data.</summary>
		public int cmk;
		private string remoteHost = "";
		private int remotePort;
		private bool synchronous;
		private int sendBufferSize;
		private bool autoClose;
		private volatile bool waiting;
		private int sslStartMode;
		private CertificateHandle sslCert;

		internal ChannelBase(object userref, object parentLock) : this(userref, null, parentLock)
		{
		}

		internal ChannelBase(object userref, System.Net.Sockets.Socket tcpSocket, object parentLock) : base(parentLock)
		{
			owner = userref;
			socket = tcpSocket;
		}

		public string GetRemoteHost() { return remoteHost; }
		public string cm() { return GetRemoteHost(); }
		public void vX(string host) { remoteHost = host; }

		public int GetRemotePort() { return remotePort; }
		public int VX() { return GetRemotePort(); }
		public void SetRemotePort(int port) { remotePort = port; }
		public void WW(int port) { SetRemotePort(port); }

		public void setTimeout(int seconds) { u = seconds; }
		public void rc(int seconds) { setTimeout(seconds); }

		public void setSynchronous(bool value) { synchronous = value; }

		public int getSendBufferSize() { return sendBufferSize; }
		public void setSendBufferSize(int size) { sendBufferSize = size; }

		public bool getAutoClose() { return autoClose; }
		public void setAutoClose(bool value) { autoClose = value; }


		public bool isWaiting() { return waiting; }
		public void setWaiting(bool value) { waiting = value; }

		public int GetSslStartMode() { return sslStartMode; }
		public int LP() { return GetSslStartMode(); }
		public void nP(int mode) { sslStartMode = mode; }

		/// <summary>Events a subclass may take (StreamConnection, OftpSession2, ScpTransferClient): a coded status or warning
		/// message, and bytes sent; the base does nothing with them, as EmptyBytes with its error event yv.</summary>
		public virtual void OnStatusMessage(int code, string message) { OnWarning(code, message); }

		/// <summary>The same warning under MllpClient's name (it raises OnWarning(671, ...) itself and hands it to its owner).</summary>
		public virtual void OnWarning(int code, string message) { }
		public virtual void onBytesSent(int count, byte[] data) { }

		public CertificateHandle KS() { return sslCert; }
		public void es(CertificateHandle certificate) { sslCert = certificate; }
	}
}

namespace DataAccess
{
	/// <summary>
	/// ChannelBase's socket engine, which the socket layer calls back (BufferedSocketConnection and
	/// TcpSocket, whose readable names say what each call is), as do the protocol classes (StreamConnection and
	/// MailSession use readable names at the same places). The connection is a TcpSocket made at the first connect (U);
	/// its receive, connect and poll threads call back here: f(data, complete) hands received data to OnDataReceived,
	/// Wj the connect result (null: connected), Wi the close, Wr an I/O error, rw "ready to send" (after the connect, and
	/// after a write that would block), tH the bytes a send wrote (not for mode 1, as StreamConnection's WriteChunk counts
	/// them), rs the byte count of the last transfer (cF reads it), XA a log line. uA is one wait cycle: it gives up the
	/// component's lock for up to 20 ms (FtpClient's own wait loop waits so), runs the timer hooks and ends the wait with
	/// the interrupting error (uI: 301 "Interrupted.") or, after Timeout (u, seconds) without traffic, 201 "Timeout."
	/// (MailSession closes the connection on 201). Each event has several names among the subclasses; the base's body of
	/// each hands on to the next name, so a subclass that overrides one name takes the event there.
	/// </summary>
	internal partial class ChannelBase
	{
		/// <summary>Milliseconds per second (FtpClient: base.u * bvh).</summary>
		protected internal const int bvh = 1000;

		/// <summary>The timeout in seconds (FtpClient reads base.u; 0: no timeout).</summary>
		protected internal int u;

		/// <summary>Whether the socket reads into a buffer of its own (TcpSocket's DirectBuffer).</summary>
		public bool iV;

		/// <summary>The error that ends the current wait (StreamConnection throws it when its wait is cleared).</summary>
		protected internal EdiException interrupting;

		/// <summary>The connection's mode state (StreamConnection's SetConnectionModeState; Pop3Client and XmppClient name it clz).</summary>
		protected internal int connectionState;

		protected internal int clz { get { return connectionState; } set { connectionState = value; } }

		/// <summary>The TLS state of the connection (LocalFileUpload moves 0 to 2 for explicit TLS, FtpClient stops TLS
		/// before disconnecting when it is 3).</summary>
		protected internal int clx;

		/// <summary>The transfer state an action starts with (StreamConnection.EnsureIdle sets 1).</summary>
		protected internal int transferState;

		private TcpSocket connection;
		private bool connected;
		private volatile bool connecting;
		private bool clientMode = true;
		private bool autoReceive = true;
		private byte[] lineTerminator = EmptyBytes.hmj;
		private bool lineMode;
		private int maxReadLength;
		private int chunkSize;
		private long rateLimit;
		private int lastCount;
		private long lastActivity = ArrayUtil.o();

		private TcpSocket Connection()
		{
			if (connection == null)
			{
				connection = new TcpSocket(this, socket, syncRoot);
				connection.SetAutoReceive(autoReceive);
				connection.SetDelimiter(lineTerminator);
				connection.SetLineMode(lineMode);
				connection.SetMaxReadLength(maxReadLength);
				connection.SetRateLimit(rateLimit);
				if (chunkSize > 0)
				{
					connection.SetReadChunkSize(chunkSize);
				}
			}
			return connection;
		}

		/// <summary>Opens (true) or closes the connection, waiting for it when wait is set (DnsClient's TCP transport:
		/// U(true, true) to connect, U(false, true) to close; XmppClient's login) with the settings kept (local address, IPv6,
		/// buffer sizes, linger); a failed connect throws the first error.</summary>
		public void U(bool open, bool wait)
		{
			if (!open)
			{
				if (connection != null)
				{
					connection.Connect(false, wait);
				}
				return;
			}
			interrupting = null;
			uG();
			lastActivity = ArrayUtil.o();
			TcpSocket tcp = Connection();
			tcp.SetPreferIPv6(LY());
			if (cjz.Length > 0)
			{
				tcp.SetLocalHost(cjz);
			}
			tcp.SetLocalPort(GetIdleTimeout());
			if (receiveBufferSize > 0)
			{
				tcp.SetReceiveBufferSize(receiveBufferSize);
			}
			if (getSendBufferSize() > 0)
			{
				tcp.SetSendBufferSize(getSendBufferSize());
			}
			tcp.SetLingerEnabled(linger);
			if (tcp.GetSocket() == null && socket != null && socket.RemoteEndPoint is System.Net.IPEndPoint accepted && GetRemoteHost().Length == 0)
			{
				// An accepted socket (SecureServer's connections): the socket layer takes it once its address is known.
				vX(accepted.Address.ToString());
				SetRemotePort(accepted.Port);
			}
			tcp.SetRemoteHost(GetRemoteHost());
			tcp.SetRemotePort(GetRemotePort());
			SetConnectionModeState();
			connecting = true;
			try
			{
				tcp.Connect(true, wait);
			}
			catch (EdiException error)
			{
				connecting = false;
				throw O ?? error;
			}
		}

		/// <summary>Starts (true) or stops the connection's processing: SecureServer starts each accepted connection with
		/// process(true, false) and stops them all with process(false, false) when it shuts down; StreamConnection's
		/// FinishTransfer calls process(true, true) on a live connection, which goes on processing the input buffered meanwhile.</summary>
		public void process(bool start, bool wait)
		{
			if (!start)
			{
				U(false, wait);
			}
			else if (!connected)
			{
				U(true, wait);
			}
			else
			{
				connection.SetAutoProcess(true);
			}
		}

		/// <summary>Sends are written through to the socket at once (TcpSocket's WriteBytes), so nothing waits to be
		/// flushed before a response is awaited (StreamConnection flushes first).</summary>
		internal void flush() { }

		/// <summary>Takes an accepted socket as the connection's own (DataConnection's HandleAccepted: Shutdown(false),
		/// yD(socket), U(true, false)).</summary>
		public void yD(System.Net.Sockets.Socket accepted)
		{
			socket = accepted;
			if (connection != null)
			{
				connection.ReplaceSocket(accepted);
			}
		}

		/// <summary>Whether a connect is under way (BufferedChannel queues data while Wd() || VN(); FtpClient waits while its
		/// data channel's VN() after a 4xx/5xx reply).</summary>
		public bool VN() { return connecting; }

		/// <summary>Whether the connection is up (XmppClient: "Cannot change User while connected").</summary>
		public bool Wd() { return connected; }

		public bool IsConnected() { return Wd(); }

		/// <summary>Connected set to true or false (XmppClient's override logs in on true, closes on false).</summary>
		public virtual void vB(bool value) { SetConnected(value); }

		/// <summary>Connected set under FtpClient's name (its override connects its control channel); Connect and
		/// Disconnect set it (FtpClient and MailSession override them with their protocols' logins).</summary>
		public virtual void SetConnected(bool value) { U(value, true); }

		public virtual void Connect() { vB(true); }

		public virtual void Disconnect() { vB(false); }

		/// <summary>Closes the socket; the flag is read as U's wait (MailSession passes false right after its QUIT).</summary>
		public virtual void CloseConnection(bool wait) { U(false, wait); }

		/// <summary>Closes at once (ImapClient's override logs out first).</summary>
		public virtual void ForceDisconnect() { CloseConnection(false); }

		/// <summary>Closes once the subclass's sends are done (SshTransport waits for them first).</summary>
		internal virtual void CloseGracefully() { U(false, true); }

		/// <summary>Interrupts the current action (HtmlMailBuilder's Abort is its action 0, the interrupt; FtpClient's
		/// StopTransfer its action 0 too; StopAll stops the transfer).</summary>
		public virtual void Abort() { uI(); }

		internal virtual void StopTransfer() { uI(); }

		public virtual void StopAll() { StopTransfer(); }

		/// <summary>Closes the connection (XmppClient's logout calls it, then waits while Wd()).</summary>
		public virtual void cK() { U(false, false); }

		/// <summary>Closes the connection at once (XmppClient: "immediately, without sending unavailable presence").</summary>
		public virtual void vs() { U(false, false); }

		/// <summary>Sets the owner that takes the component's events, under each subclass's name in turn (XmppClient,
		/// Pop3Client, ImapClient, OftpSession2 and SshServer: vO, LdapSession: AttachHandler, FtpClient: AttachEventSink, the
		/// SFTP server: SetEventSink, HtmlMailBuilder: SetOwner), each keeping it as its event sink before its base does.</summary>
		public virtual void vO(object value) { AttachHandler(value); }

		public virtual void AttachHandler(object value) { AttachEventSink(value); }

		public virtual void AttachEventSink(object value) { SetEventSink(value); }

		public virtual void SetEventSink(object value) { SetOwner(value); }

		public virtual void SetOwner(object value) { owner = value; }

		/// <summary>Interrupts the current action (MailSession's Interrupt at the same place of RunAction(0)).</summary>
		internal virtual void uI()
		{
			interrupting = new EdiException(301, "Interrupted.");
			setWaiting(false);
			OnInterrupt();
		}

		/// <summary>The interrupt told to the subclass (OftpSession moves its session to its interrupted state).</summary>
		internal virtual void OnInterrupt() { }

		/// <summary>Ends the current wait with the given error (StreamConnection's sendSockConnInterrupt, Pop3Client's sF at the same place).</summary>
		public void sF(EdiException error)
		{
			interrupting = error;
			setWaiting(false);
		}

		internal void sendSockConnInterrupt(EdiException error) { sF(error); }

		/// <summary>Before an action: the last one's errors are forgotten and its time starts (Pop3Client, LdapSession and StreamConnection extend it).</summary>
		internal virtual void EnsureIdle()
		{
			interrupting = null;
			O = null;
			lastActivity = ArrayUtil.o();
		}

		/// <summary>After an action (MailSession's CompleteAction at the same place of RunAction's finally): no wait stays pending.</summary>
		public void us()
		{
			setWaiting(false);
			interrupting = null;
		}

		/// <summary>The connection's mode state before a connect (Pop3Client and XmppClient set clz = 3; the FTP server's
		/// connection does so in ResolveTlsMode by its TLS mode and port, the same assignments).</summary>
		internal virtual void SetConnectionModeState() { ResolveTlsMode(); }

		internal virtual void ResolveTlsMode() { }

		/// <summary>A copy of the component (the FTP server's connection copies its own state into a new one).</summary>
		public virtual object Clone() { return MemberwiseClone(); }

		/// <summary>The component's first state (OftpSession2's constructor calls vr; XmppClient's vr is its ResetState,
		/// ImapClient's its Reset); Reset() puts the component back there.</summary>
		public virtual void vr() { ResetState(); }

		public virtual void ResetState()
		{
			interrupting = null;
			setWaiting(false);
			lastCount = 0;
		}

		public virtual void Reset() { vr(); }

		public int getState() { return connected ? 1 : 0; }

		/// <summary>Whether the component is the client side of its connection (SshTransport picks the client's or the
		/// server's algorithms by it; SecureServer gives each accepted connection false).</summary>
		public bool f() { return clientMode; }

		public void setClientMode(bool value) { clientMode = value; }

		/// <summary>One wait cycle (the socket layer waits for a connect, a resolve or a write this way).</summary>
		public void uA()
		{
			rj(20);
		}

		internal void doEvents() { uA(); }

		/// <summary>Waits up to the given milliseconds on the component's lock (which the socket shares), then runs the timer hooks and ends the
		/// wait with the interrupting error or the timeout.</summary>
		public void rj(int milliseconds)
		{
			ProcessEvents(milliseconds);
			if (interrupting != null)
			{
				throw interrupting;
			}
			if (u > 0 && ArrayUtil.o() - lastActivity > (long)u * bvh)
			{
				lastActivity = ArrayUtil.o();
				interrupting = new EdiException(201, "Timeout.");
				setWaiting(false);
				throw interrupting;
			}
		}

		/// <summary>The events of one wait cycle: the wait on the lock and the timer hooks (FtpClient's override runs its
		/// pending action after them).</summary>
		internal virtual void ProcessEvents(int milliseconds)
		{
			LockHelper.f(syncRoot, milliseconds);
			CheckReceiveTimeouts(milliseconds);
		}

		/// <summary>Wakes the waiters of uA at once (the socket shares the component's lock: TcpSocket is made with syncRoot).</summary>
		private void Wake() { LockHelper.f(syncRoot); }

		/// <summary>Forgets the first connect error before a new wait (TcpSocket's resolves).</summary>
		public void uG() { O = null; }

		/// <summary>The timer hooks a wait cycle runs, under each subclass's name (SecureServer checks its connections'
		/// idle timeouts, MllpClient its receive deadline, BufferedChannel flushes its queues, SshTransport its keep-alive).</summary>
		internal virtual void CheckReceiveTimeouts(int time) { CheckReceiveTimeout(time); }

		internal virtual void CheckReceiveTimeout(int tick) { OnTimer(tick); }

		internal virtual void OnTimer(int tick) { OnIdleTick(tick); }

		internal virtual void OnIdleTick(int elapsed) { }

		/// <summary>Whether the socket passes received data on (BufferedChannel pauses it when its queue is full).</summary>
		public void eF(bool value)
		{
			autoReceive = value;
			if (connection != null)
			{
				connection.SetAutoReceive(value);
			}
		}

		public bool Vj() { return autoReceive; }

		/// <summary>The line terminator the socket splits received data at (none: data as it comes; Pop3Client sets CRLF).</summary>
		public void WK(byte[] terminator)
		{
			lineTerminator = terminator ?? EmptyBytes.hmj;
			if (connection != null)
			{
				connection.SetDelimiter(lineTerminator);
			}
		}

		internal byte[] getLineTerminator() { return lineTerminator; }

		/// <summary>MailSession's name for WK (its defaults set EmptyBytes.Terminator where Pop3Client's set WK(CRLF)).</summary>
		public void SetTerminator(byte[] terminator) { WK(terminator); }

		/// <summary>The terminator set by WK (Pop3Client subtracts its length from the header progress; the FTP server copies WK(VO())).</summary>
		public byte[] VO() { return lineTerminator; }

		public bool Lj() { return lineMode; }

		/// <summary>The chunk size of deliveries (the FTP server's dataConnection.vt(chunkSize); FtpClient's
		/// SetProgressInterval hands its value to its data channel's vt) and the receive buffer size (vy(bufferSize);
		/// FtpClient's SetBufferSize hands it to vy); Va reads the send buffer size where StreamConnection's pumpData reads
		/// getSendBufferSize() (DataConnection and LocalFileUpload: a 65536-byte buffer when it is 0).</summary>
		public void vt(int size)
		{
			chunkSize = size;
			if (connection != null)
			{
				connection.SetReadChunkSize(size);
			}
		}

		public virtual void SetProgressInterval(int size) { vt(size); }

		public void vy(int size) { setReceiveBufferSize(size); }

		public virtual void SetBufferSize(int size) { vy(size); }

		public int Va() { return getSendBufferSize(); }

		/// <summary>The most bytes per second read (FtpClient's "MaxTransferRate" setting reads Vi() and sets WS).</summary>
		public void WS(long bytesPerSecond)
		{
			rateLimit = bytesPerSecond;
			if (connection != null)
			{
				connection.SetRateLimit(bytesPerSecond);
			}
		}

		public long Vi() { return rateLimit; }

		/// <summary>Sends a range (StreamTransport sends its length-prefixed DNS message with NF(message, 0, length)).</summary>
		public void NF(byte[] data, int offset, int count)
		{
			Connection().SendRange(data, offset, count);
			lastActivity = ArrayUtil.o();
		}

		/// <summary>Whether received data is delivered line by line (SshTransport turns it off with no terminator).</summary>
		public void nA(bool value)
		{
			lineMode = value;
			if (connection != null)
			{
				connection.SetLineMode(value);
			}
		}

		/// <summary>The most bytes one delivery holds (OftpSession2 reads its 4-byte header with Wt(4), then the rest of
		/// the packet; SshTransport takes 65536).</summary>
		public void Wt(int length)
		{
			maxReadLength = length;
			if (connection != null)
			{
				connection.SetMaxReadLength(length);
			}
		}

		/// <summary>Sends data; a write that would block throws 135 (BufferedChannel catches it and reads cF).</summary>
		public void WH(byte[] data)
		{
			Connection().Send(data);
			lastActivity = ArrayUtil.o();
		}

		/// <summary>Sends a range in the given mode (StreamConnection's WriteChunk; mode 1 raises no bytes-sent event).</summary>
		internal void sendToClientNB(byte[] data, int offset, int length, int sendMode)
		{
			Connection().SendBuffered(data, offset, length, sendMode);
			lastActivity = ArrayUtil.o();
		}

		internal virtual void send(byte[] data, int sendMode)
		{
			sendToClientNB(data, 0, data.Length, sendMode);
		}

		/// <summary>The byte count of the last transfer (set by the socket before each delivery and after each send).</summary>
		public void rs(int count) { lastCount = count; }

		public int cF() { return lastCount; }

		/// <summary>Received data (complete: it ended with the terminator).</summary>
		public void f(byte[] data, bool complete)
		{
			lastActivity = ArrayUtil.o();
			if (TakeLine(data)) { Wake(); return; }
			OnDataReceived(data, complete);
			Wake();
		}

		/// <summary>Data on its way out (0) or in (1), before it is sent or processed; the base keeps nothing of it.</summary>
		public virtual void f(int direction, byte[] data, int offset, int length) { }

		public virtual void OnDataReceived(byte[] data, bool complete) { OnData(data, complete); }

		public virtual void OnData(byte[] data, bool endOfMessage) { }

		/// <summary>The connect result: null when connected (TcpSocket's CompleteClose), else the error.</summary>
		public void Wj(EdiException error)
		{
			connected = error == null;
			connecting = false;
			lastActivity = ArrayUtil.o();
			yF(error == null ? 0 : error.n(), error == null ? "OK" : error.Message);
			Wake();
		}

		public virtual void yF(int code, string description) { OnConnectResult(code, description); }

		public virtual void OnConnectResult(int code, string description) { OnTimeoutReset(code, description); }

		public virtual void OnConnected(int code, string description) { OnRemoteConnected(code, description); }

		public virtual void OnRemoteConnected(int code, string description)
		{
			if (code == 0)
			{
				OnConnected();
			}
		}

		public virtual void OnConnected() { }

		/// <summary>The connection closed (null: by a close without error).</summary>
		public void Wi(EdiException error)
		{
			connected = false;
			yA(error == null ? 0 : error.n(), error == null ? "OK" : error.Message);
			Wake();
		}

		public virtual void yA(int code, string description) { OnDisconnected(code, description); }

		public virtual void OnDisconnected(int code, string description) { OnDisconnectResult(code, description); }

		public virtual void OnDisconnectResult(int code, string description) { OnRemoteDisconnected(code, description); }

		public virtual void OnRemoteDisconnected(int code, string description) { OnClose(code, description); }

		public virtual void OnClose(int code, string description) { NotifyDisconnected(code, description); }

		public virtual void NotifyDisconnected(int code, string description) { }

		/// <summary>An error of the connection's reads or writes.</summary>
		public void Wr(EdiException error)
		{
			OnError(error.n(), error.Message);
			Wake();
		}

		/// <summary>Ready to send: after the connect, and once a write that would block (rD) can go on.</summary>
		public void rw() { OnWriteReady(); }

		public void rD() { }

		public virtual void OnWriteReady() { OnSessionClosing(); }

		/// <summary>Wy(): the ready-to-send event under the protocol classes' name (XmppClient tells it to its owner as
		/// its ready event sc, WebSocketClient sends its queued bytes on it).</summary>
		public virtual void Wy() { }

		/// <summary>WW(): the component's connect (XmppClient overrides it with its login, WebSocketClient with a
		/// connect to its URL; here the plain connect).</summary>
		public virtual void WW() { Connect(); }

		/// <summary>Bytes a send wrote (TcpSocket, for a mode other than 1).</summary>
		public void tH(int count, byte[] data)
		{
			lastActivity = ArrayUtil.o();
			onBytesSent(count, data);
		}

		/// <summary>A log line of the given level (TcpSocket's "Info" lines are level 3), told when the log level reaches it.</summary>
		public virtual void XA(int level, string message, string type)
		{
			if (level <= getLogLevel())
			{
				OnLog(level, message, type);
			}
		}

		public virtual void OnLog(int level, string message, string type) { OnMessage(message); }

		public virtual void OnMessage(string message) { }

		/// <summary>Dispose under HtmlMailBuilder's name DisposeResources (which disposes its parser first): the connection
		/// is closed and released.</summary>
		public override void Dispose(bool disposing) { DisposeResources(disposing); }

		public virtual void DisposeResources(bool disposing)
		{
			if (connection != null)
			{
				try
				{
					connection.Connect(false, false);
				}
				catch (EdiException)
				{
				}
				connection.Dispose();
				connection = null;
			}
			base.Dispose(disposing);
		}
	}
}

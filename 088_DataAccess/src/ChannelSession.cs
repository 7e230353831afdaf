namespace DataAccess
{
	/// <summary>
	/// ChannelSession: the SSH client base of SftpFileSystem, ScpTransferClient, SshTunnelSession, TerminalChannel and
	/// MultiplexedChannel over SshTransport, following 089's SshClient (its readable twin over 089's SSH transport). It keeps
	/// the key exchange's values where SshTransport reads them (the abstract setters are 089's SetLocalDhKey, SetRemoteDhKey,
	/// SetLocalPublicKeyBytes, ..., ComputeSharedSecret, SendNewKeys and ReceiveNewKeys), logs on (connect, handshake, user
	/// authentication) and hands the transport's channel events to the hooks under the names each subclass overrides.
	/// </summary>
	internal abstract partial class ChannelSession : SshTransport
	{
		/// <summary>The subclasses' two-argument constructor (owner, lock), as 089's SshClient(owner, context).</summary>
		public ChannelSession(object owner, object context) : base(owner, null, context)
		{
		}

		// The key exchange's values, stored where SshTransport's exchange hash reads them (089's SshClient setters).
		/// <summary>e, the client's DH value (BeginDhExchange; 089's SetLocalDhKey).</summary>
		public override void SendDhInit(BigNumber value) { localExchangeValue = value; }
		/// <summary>f, the server's DH value (089's SetRemoteDhKey).</summary>
		public override void SendDhReply(BigNumber value) { remoteExchangeValue = value; }
		/// <summary>Q_C, the client's ECDH key, hashed as gssClientToken by ComputeExchangeHash (089's SetLocalPublicKeyBytes).</summary>
		public override void SendKexPayload(byte[] payload) { gssClientToken = payload; }
		/// <summary>Q_S, the server's ECDH key, hashed as gssServerToken (089's SetRemoteDhKeyBytes).</summary>
		public override void ReceiveKexReply(byte[] payload) { gssServerToken = payload; }
		/// <summary>V_C (ExchangeVersions; 089's SetLocalSshVersion).</summary>
		public override void SendVersionString(string version) { localIdentification = version; }
		/// <summary>V_S (ExchangeVersions; 089's SetRemoteSshVersion).</summary>
		public override void ReceiveVersionString(string version) { remoteIdentification = version; }
		/// <summary>The server's version line (089's GetRemoteSshVersion).</summary>
		public override string ReadLine() { return remoteIdentification; }
		/// <summary>I_C, the client's KEXINIT payload (SendKexInit; 089's SetClientKexInit).</summary>
		public override void SendRawBytes(byte[] data) { clientKexPayload = data; }
		/// <summary>I_S, the server's KEXINIT payload (ReadAlgorithmList; 089's SetServerKexInit).</summary>
		public override void ReceiveKexInitPayload(byte[] payload) { serverKexPayload = payload; }

		/// <summary>K = f^x mod p, the client's shared secret (ComputeExchangeHash's own fallback for the client side; 089's ComputeSharedSecret).</summary>
		public override void GenerateKexKeys()
		{
			sharedSecret = remoteExchangeValue.a(dhPrivate, dhPrime);
		}

		/// <summary>SSH_MSG_NEWKEYS out, then the client-to-server keys (089's SendNewKeys).</summary>
		protected internal override void OnLocalKeysReady()
		{
			LogInfo("Sending new key packet to server. Setting client keys.");
			SendPacketWait(CreatePacket(21), true);
			SetupOutboundKeys(clientEncryptionAlgorithm, clientIv, clientEncryptionKey, clientMacAlgorithm, clientMacKey, clientCompressionAlgorithm);
		}

		/// <summary>The server-to-client keys once its SSH_MSG_NEWKEYS came (089's ReceiveNewKeys).</summary>
		protected internal override void OnNewKeysReceived()
		{
			LogInfo("Received new key packet from server. Setting server keys.");
			SetupInboundKeys(serverEncryptionAlgorithm, serverIv, serverEncryptionKey, serverMacAlgorithm, serverMacKey, serverCompressionAlgorithm);
		}

		/// <summary>The client's first choice the server also has (RFC 4253 7.1; 089's NegotiateAlgorithm).</summary>
		protected internal override string NegotiateAlgorithm(string[] localAlgorithms, string[] remoteAlgorithms)
		{
			return FindFirstCommon(localAlgorithms, remoteAlgorithms);
		}

		/// <summary>WriteLog has already raised the log event (XA); the client keeps no other log sink.</summary>
		protected internal override void LogMessage(string message)
		{
		}

		/// <summary>A client opens the channels it wants; one the server offers is refused unless a subclass takes it
		/// (SshTunnelSession takes forwarded ones in OpenForwardedChannel).</summary>
		protected internal override void OnChannelOpenRequest(string channelId, string channelType, byte[] extraData, bool[] accepted)
		{
		}

		/// <summary>A server's channel open goes to OpenForwardedChannel (SshTunnelSession's override reads the same fields).</summary>
		protected internal override void HandleChannelOpen(PacketBuffer3 packet) { OpenForwardedChannel(packet); }
		/// <summary>SshTunnelSession's name for HandleChannelOpen.</summary>
		protected internal virtual void OpenForwardedChannel(PacketBuffer3 packet) { base.HandleChannelOpen(packet); }

		/// <summary>The channel object for a new channel (SshTunnelSession's CreateChannel(transport, type, id) makes a ForwardedChannel).</summary>
		protected internal override SshChannel CreateChannelInstance(SshTransport transport, string channelType, string channelId) { return CreateChannel(transport, channelType, channelId); }
		/// <summary>SshTunnelSession's name for CreateChannelInstance.</summary>
		protected internal virtual SshChannel CreateChannel(SshTransport transport, string channelType, string channelId) { return base.CreateChannelInstance(transport, channelType, channelId); }

		// The channel events (089's OnChannelOpened, OnChannelClosed, OnChannelEof, OnChannelData, OnChannelRequest,
		// OnChannelMessage), under the names the subclasses override; each base hands on to the next name.
		/// <summary>A channel opened: SshTunnelSession's ActivateChannel.</summary>
		protected internal override void OnChannelOpened(SshChannel channel) { ActivateChannel(channel); }
		/// <summary>SshTunnelSession's name for OnChannelOpened.</summary>
		protected internal virtual void ActivateChannel(SshChannel channel) { }

		/// <summary>A channel closed: SshTunnelSession's OnChannelClose, ScpTransferClient's mr.</summary>
		protected internal override void OnChannelClosed(SshChannel channel) { OnChannelClose(channel); }
		/// <summary>SshTunnelSession's name for OnChannelClosed.</summary>
		protected internal virtual void OnChannelClose(SshChannel channel) { mr(channel); }
		/// <summary>ScpTransferClient's name for OnChannelClosed.</summary>
		protected internal virtual void mr(SshChannel channel) { }

		/// <summary>The end of a channel's data: SshTunnelSession's OnChannelClosing, ScpTransferClient's mv.</summary>
		protected internal override void OnChannelEof(SshChannel channel) { OnChannelClosing(channel); }
		/// <summary>SshTunnelSession's name for OnChannelEof.</summary>
		protected internal virtual void OnChannelClosing(SshChannel channel) { mv(channel); }
		/// <summary>ScpTransferClient's name for OnChannelEof.</summary>
		protected internal virtual void mv(SshChannel channel) { }

		/// <summary>A channel's data: SftpFileSystem's ProcessIncomingData, ScpTransferClient's eK, MultiplexedChannel's
		/// OnDataReceived, TerminalChannel's OnStdOutData (SshTunnelSession overrides OnChannelData itself).</summary>
		protected internal override void OnChannelData(SshChannel channel, PacketBuffer3 packet) { ProcessIncomingData(channel, packet); }
		/// <summary>SftpFileSystem's name for OnChannelData.</summary>
		protected internal virtual void ProcessIncomingData(SshChannel channel, PacketBuffer3 packet) { eK(channel, packet); }
		/// <summary>ScpTransferClient's name for OnChannelData.</summary>
		protected internal virtual void eK(SshChannel channel, PacketBuffer3 packet) { OnDataReceived(channel, packet); }
		/// <summary>MultiplexedChannel's name for OnChannelData.</summary>
		protected internal virtual void OnDataReceived(SshChannel channel, PacketBuffer3 packet) { OnStdOutData(channel, packet); }
		/// <summary>TerminalChannel's name for OnChannelData (its stdout).</summary>
		protected internal virtual void OnStdOutData(SshChannel channel, PacketBuffer3 packet) { }

		/// <summary>A channel's extended data (stderr): MultiplexedChannel's OnChannelEvent, TerminalChannel's OnStdErrData.</summary>
		protected internal override void OnChannelExtendedData(SshChannel channel, PacketBuffer3 packet) { OnChannelEvent(channel, packet); }
		/// <summary>MultiplexedChannel's name for OnChannelExtendedData.</summary>
		protected internal virtual void OnChannelEvent(SshChannel channel, PacketBuffer3 packet) { OnStdErrData(channel, packet); }
		/// <summary>TerminalChannel's name for OnChannelExtendedData (its stderr).</summary>
		protected internal virtual void OnStdErrData(SshChannel channel, PacketBuffer3 packet) { }

		/// <summary>A channel request from the server; the base answers none (089's OnChannelRequest only fires its event).</summary>
		protected internal override void OnChannelRequest(SshChannel channel, string requestType, PacketBuffer3 packet, bool[] accepted) { }

		/// <summary>An accepted channel request: SshTunnelSession's OnChannelMessage (089's OnChannelMessage, same shape).</summary>
		protected internal override void OnChannelRequestReply(SshChannel channel, string requestType, PacketBuffer3 packet) { OnChannelMessage(channel, requestType, packet); }
		/// <summary>SshTunnelSession's name for OnChannelRequestReply.</summary>
		protected internal virtual void OnChannelMessage(SshChannel channel, string requestType, PacketBuffer3 packet) { }

		// Settings: MultiplexedChannel's and TerminalChannel's HandleRequest and SshTunnelSession's HandleChannelRequest join
		// ConnectionBase's chain of setting hooks at HandleProperty (SftpFileSystem's name; ScpTransferClient's GetSetting follows).
		/// <summary>HandleProperty goes through the SSH clients' names first.</summary>
		protected internal override string HandleProperty(SettingRequest request) { return HandleRequest(request); }
		/// <summary>MultiplexedChannel's and TerminalChannel's name for HandleProperty.</summary>
		protected internal virtual string HandleRequest(SettingRequest request) { return HandleChannelRequest(request); }
		/// <summary>SshTunnelSession's name for HandleProperty; the reconnect settings that M(), a() and n() read (089's
		/// ApplyOption: AutoReconnect, MaxRetryCount, RetryInterval).</summary>
		protected internal virtual string HandleChannelRequest(SettingRequest request)
		{
			if (request.a("AutoReconnect")) {
				if (request.S()) {
					return autoReconnect + "";
				}
				autoReconnect = request.J();
			} else if (request.a("MaxRetryCount")) {
				if (request.S()) {
					return maxRetryCount + "";
				}
				maxRetryCount = request.J();
			} else if (request.a("RetryInterval")) {
				if (request.S()) {
					return retryInterval + "";
				}
				retryInterval = request.J();
			} else {
				return base.HandleProperty(request);
			}
			return "";
		}

		private int autoReconnect;
		private int maxRetryCount;
		private int retryInterval = 5;
		/// <summary>The retry limit, 0 for none (SshTunnelSession's M(); 089's GetMaxRetryCount).</summary>
		public int M() { return maxRetryCount; }
		/// <summary>The seconds between retries (SshTunnelSession's a(), beside M() in TryReestablish; 089's GetRetryInterval).</summary>
		public int a() { return retryInterval; }
		/// <summary>Whether to reconnect (SshTunnelSession keeps its tunnels for it when n() is positive; 089's GetAutoReconnect).</summary>
		public int n() { return autoReconnect; }

		// The listener: ChannelBase's vO -> AttachHandler -> AttachEventSink -> SetEventSink -> SetOwner, through the subclasses' names.
		/// <summary>The owner as listener: SftpFileSystem's AttachListener, SshTunnelSession's BindHost, ExecChannel2's AttachSink.</summary>
		public override void SetEventSink(object value) { AttachListener(value); }
		/// <summary>SftpFileSystem's name for SetEventSink.</summary>
		public virtual void AttachListener(object owner) { BindHost(owner); }
		/// <summary>SshTunnelSession's name for SetEventSink.</summary>
		public virtual void BindHost(object owner) { AttachSink(owner); }
		/// <summary>ExecChannel2's name for SetEventSink.</summary>
		public virtual void AttachSink(object owner) { base.SetEventSink(owner); }
		/// <summary>Drops the listener (ExecChannel2 clears its sink, then the base; 089's ClearCallbackTargets).</summary>
		public virtual void Release() { cu(); }
		/// <summary>TerminalShellChannel's name for Release (it clears its sink, then the base).</summary>
		public virtual void cu() { SetOwner(null); }

		// The session's own work (089's SshClient: OpenSession, Disconnect, the keep-alive).
		/// <summary>Logs on: the socket, the version exchange and key exchange (SshTransport's ResetCryptoState, the server's
		/// start in SshServer), then the user authentication of "ssh-connection" (089's OpenSession). SftpFileSystem calls it
		/// before opening its "session" channel.</summary>
		protected internal virtual void StartSftpSession()
		{
			U(true, true);
			ResetCryptoState();
			AuthenticateUser("ssh-connection");
		}

		/// <summary>RFC 4252's password method for the user set on the component (getUser, getPassword), or "none" without
		/// a password (089's AuthenticateUser, its password branch).</summary>
		protected internal void AuthenticateUser(string service)
		{
			RequestService("ssh-userauth");
			string method = StringUtil2.TQ(getPassword()) ? "none" : "password";
			PacketBuffer3 request = CreatePacket(50);
			request.WriteString(getUser());
			request.WriteString(service);
			request.WriteString(method);
			if (method == "password") {
				request.WriteBool(false);
				request.WriteString(getPassword());
			}
			LogInfo("Attempting " + method + " authentication.");
			PacketBuffer3 reply = SendAndReadUntilBytes(request, new byte[]{51, 52});
			if (GetMessageType(reply) == 51) {
				throw new EdiException(1018, "SSH authentication failed. Server allows: " + reply.ReadString());
			}
			LogInfo("User authentication successful.");
		}

		/// <summary>ScpTransferClient's disconnect (its action 1 closes the channel, then base.md()); 089's Disconnect.</summary>
		protected internal virtual void md() { Disconnect(); }

		/// <summary>A keep-alive that asks for a reply (SftpFileSystem's action 26; SshTransport's SendKeepAlive(bool)).</summary>
		public virtual void SendKeepAlive() { SendKeepAlive(true); }

		/// <summary>Whether a packet can go out now: connected (SftpFileSystem adds "no rekey running" and waits on it).</summary>
		protected internal virtual bool CanSend() { return Wd(); }

		/// <summary>SftpFileSystem's name for Abort (its action 0, as ScpTransferClient's Abort).</summary>
		public virtual void CloseConnection() { Abort(); }

		/// <summary>TerminalChannel's Close (its Shutdown); the base closes the session.</summary>
		public virtual void Close() { Disconnect(); }

		/// <summary>TerminalChannel writes to its own channel; the base session has no data channel to write to.</summary>
		public virtual void Write(byte[] data) { }

		/// <summary>TerminalChannel's Close; the session ends (089's Disconnect).</summary>
		public void Shutdown() { Disconnect(); }

		/// <summary>The session's timeout in seconds as ExecChannel2 reads it (Timeout > 0: wait for the command's exit).</summary>
		protected internal int Timeout { get { return GetTimeout(); } }

		/// <summary>The error kept while an action runs (TerminalChannel stops sending its StdInFile on it): ChannelBase's pendingError.</summary>
		protected internal EdiException PendingError { get { return pendingError; } }

		/// <summary>A warning (TerminalChannel's failed stream writes): ChannelBase's OnWarning.</summary>
		public void ReportWarning(int code, string message) { OnWarning(code, message); }

		/// <summary>Whether an SFTP transfer closes the local stream it was given (IChannelContext.cL, SftpChannel's request.gox):
		/// ChannelBase's autoClose, "whether local streams close after a transfer".</summary>
		public bool cL() { return getAutoClose(); }

		// The channel work under the subclasses' short names (089's SshClient and SshTransport's own members).
		/// <summary>Opens a channel (ScpTransferClient's Uc("session")): SshTransport's OpenChannel.</summary>
		protected internal SshChannel Uc(string channelType) { return OpenChannel(channelType); }
		/// <summary>A log line (ScpTransferClient, SftpChannel, MultiplexedChannel call Ut as SftpFileSystem calls LogInfo on the same text).</summary>
		public void Ut(string message) { LogInfo(message); }
		/// <summary>Sends bytes on a channel, waiting for window (ScpTransferClient's n(channel, bytes)): SshTransport's SendChannelBytes.</summary>
		protected internal void n(SshChannel channel, byte[] data) { SendChannelBytes(channel, data); }
		/// <summary>Sends part of a buffer on a channel (ScpTransferClient's BX(channel, buffer, 0, count)): SendChannelDataWindowed.</summary>
		protected internal void BX(SshChannel channel, byte[] data, int offset, int length) { SendChannelDataWindowed(channel, data, offset, length); }
		/// <summary>Closes a channel (ScpTransferClient's UP(channel)): SshTransport's CloseChannel.</summary>
		protected internal void UP(SshChannel channel) { CloseChannel(channel); }
		/// <summary>SftpFileSystem's, SftpChannel's and ScpTransferClient's Y(channel, "exec"/"subsystem"/"shell", parameter).</summary>
		public void Y(SshChannel channel, string service, string parameter) { SendChannelRequest(channel, service, parameter); }

		/// <summary>Starts a service on a channel and waits for its answer (ExecChannel2's "exec"; 089's StartChannelService).</summary>
		protected internal void SendChannelRequest(SshChannel channel, string service, string parameter)
		{
			string description = "";
			if (StringUtil2.Gd(service, "subsystem") && parameter != null && parameter.Length > 0) {
				description = parameter + " ";
			}
			description += service;
			LogInfo("Attempting to start service \"" + description + "\" on channel [" + channel.GetChannelName() + "].");
			PacketBuffer3 request = CreatePacket(98);
			request.WriteInt32(channel.GetChannelNumber());
			request.WriteString(service);
			request.WriteBool(true);
			if (parameter != null && parameter.Length > 0) {
				request.WriteString(parameter);
			}
			if (GetMessageType(SendAndReadUntilBytes(request, new byte[]{99, 100})) == 100) {
				throw new EdiException(1033, "Channel request failed: could not start \"" + description + "\".");
			}
			LogInfo("Successfully started service \"" + description + "\" on channel [" + channel.GetChannelName() + "].");
		}

		/// <summary>Connects to host and port and logs on (TerminalShellChannel's f(GetRemoteBanner(), GetReadTimeout()), the host and
		/// port SshTransport keeps under those names; 089's ConnectAndRun).</summary>
		public void f(string host, int port)
		{
			vX(host);
			SetRemotePort(port);
			StartSftpSession();
		}

		/// <summary>TerminalShellChannel's x(channel, type, width, height, pixels, modes): RequestPty.</summary>
		protected internal void x(SshChannel channel, string terminalType, int width, int height, bool usePixels, string modes) { RequestPty(channel, terminalType, width, height, usePixels, modes); }

		/// <summary>A new terminal size, no reply wanted (TerminalShellChannel's Y(channel, width, height, pixels); 089's ChangeTerminalSize).</summary>
		protected internal void Y(SshChannel channel, int width, int height, bool usePixels)
		{
			LogInfo("Attempting to update terminal size for channel [" + channel.GetChannelName() + "].");
			PacketBuffer3 request = CreatePacket(98);
			request.WriteInt32(channel.GetChannelNumber());
			request.WriteString("window-change");
			request.WriteBool(false);
			request.WriteInt32(usePixels ? 0 : width);
			request.WriteInt32(usePixels ? 0 : height);
			request.WriteInt32(usePixels ? width : 0);
			request.WriteInt32(usePixels ? height : 0);
			SendPacket(request);
			LogInfo("Successfully updated terminal size for channel [" + channel.GetChannelName() + "].");
		}

		/// <summary>Asks for a pseudo-terminal on a channel (ExecChannel2's RequestPty with UseTerminal; 089's OpenPseudoTerminal).</summary>
		protected internal void RequestPty(SshChannel channel, string terminalType, int width, int height, bool usePixels, string modes)
		{
			LogInfo("Attempting to open " + terminalType + " terminal for channel [" + channel.GetChannelName() + "].");
			PacketBuffer3 request = CreatePacket(98);
			request.WriteInt32(channel.GetChannelNumber());
			request.WriteString("pty-req");
			request.WriteBool(true);
			request.WriteString(terminalType);
			request.WriteInt32(usePixels ? 0 : width);
			request.WriteInt32(usePixels ? 0 : height);
			request.WriteInt32(usePixels ? width : 0);
			request.WriteInt32(usePixels ? height : 0);
			request.WriteBlock(StringUtil2.xu(modes));
			if (GetMessageType(SendAndReadUntilBytes(request, new byte[]{99, 100})) == 100) {
				throw new EdiException(1033, "Could not open " + terminalType + " terminal for channel [" + channel.GetChannelName() + "].");
			}
			LogInfo("Successfully opened " + terminalType + " terminal for channel [" + channel.GetChannelName() + "].");
		}

		// The session's events (089's OnServerStatus, OnHostKeyInfo, OnDisconnected, RaiseError, OnReconnecting, OnReconnected):
		// the base fires nothing, as ChannelBase's own events; each subclass hands them to its listener.
		/// <summary>A disconnect, after the transport's own handling: SshTunnelSession's OnSessionEnded (089's OnDisconnected).</summary>
		public override void OnDisconnected(int code, string description)
		{
			base.OnDisconnected(code, description);
			OnSessionEnded(code, description);
		}
		/// <summary>SshTunnelSession's name for OnDisconnected.</summary>
		public virtual void OnSessionEnded(int code, string message) { }
		/// <summary>A coded status: SftpFileSystem's OnProtocolMessage, MultiplexedChannel's OnStatusChanged (089's OnServerStatus).</summary>
		public virtual void OnProtocolMessage(int code, string message) { OnStatusChanged(code, message); }
		/// <summary>MultiplexedChannel's name for OnProtocolMessage.</summary>
		public virtual void OnStatusChanged(int code, string message) { }
		/// <summary>A coded message (ExecChannel2's OnMessage, beside OnStatus and OnError).</summary>
		public virtual void OnMessage(int code, string message) { }
		/// <summary>The host and key information: SshTunnelSession's NotifyStatus, SftpFileSystem's OnPrompt, MultiplexedChannel's
		/// ReportFileInfo (089's OnHostKeyInfo(host, port, description, extra), the same shape).</summary>
		public virtual void NotifyStatus(string source, int code, string description, string detail) { OnPrompt(source, code, description, detail); }
		/// <summary>SftpFileSystem's name for NotifyStatus.</summary>
		public virtual void OnPrompt(string source, int code, string description, string detail) { ReportFileInfo(source, code, description, detail); }
		/// <summary>MultiplexedChannel's name for NotifyStatus.</summary>
		public virtual void ReportFileInfo(string source, int code, string description, string detail) { }
		/// <summary>An error: SshTunnelSession's NotifyError, MultiplexedChannel's ReportError (089's RaiseError).</summary>
		public virtual void NotifyError(int code, string message) { ReportError(code, message); }
		/// <summary>MultiplexedChannel's name for NotifyError; then the component's error event OnError (SftpFileSystem's and ExecChannel2's).</summary>
		public virtual void ReportError(int code, string message) { OnError(code, message); }
		/// <summary>The transport's error event (SshTransport's yv on a keep-alive failure) as the session's (089's RaiseError).</summary>
		public override void yv(int code, string message) { NotifyError(code, message); }
		/// <summary>An error as the error event (ExecChannel2's failed command): NotifyError with its code and text.</summary>
		public void RaiseError(EdiException error) { NotifyError(error.n(), error.q()); }
		/// <summary>A reconnect attempt (SshTunnelSession's TryReestablish; 089's OnReconnecting, same nine arguments).</summary>
		protected internal virtual void TryReestablish(string remoteHost, int remotePort, int attempt, int remaining, int maxRetries, int interval, int kind, int port, bool[] skip) { }
		/// <summary>After a reconnect (SshTunnelSession's ReestablishTunnels; 089's OnReconnected).</summary>
		protected internal virtual void ReestablishTunnels() { }
		/// <summary>Before a reconnect (SshTunnelSession keeps its tunnels for ReestablishTunnels).</summary>
		protected internal virtual void MarkTunnelsForRetry() { }

		// MultiplexedChannel's channel bookkeeping around the base's channel table.
		/// <summary>The session's state anew (MultiplexedChannel restarts its four channels after it).</summary>
		public virtual void ResetChannels() { ResetSession(); }
		/// <summary>The channels to register (MultiplexedChannel adds its four to its table after it); the base's channels
		/// enter SshTransport's table as they open.</summary>
		protected internal virtual void RegisterChannels() { }
		/// <summary>Closed channels to clear (MultiplexedChannel); the base's table loses each on SSH_MSG_CHANNEL_CLOSE.</summary>
		public virtual void CleanupChannels() { }
		/// <summary>Pending operations to cancel (MultiplexedChannel cancels its own, then the base): the base stops its action.</summary>
		public virtual void CancelPending(bool force) { if (force) Abort(); }
	}
}

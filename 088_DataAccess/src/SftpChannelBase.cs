namespace DataAccess
{
	/// <summary>
	/// SftpChannelBase: one connection of SshServer, the server side of SshTransport
	/// (SshServer.CreateConnection makes it with (server, accepted socket, connection id) and sets it up with the
	/// transport's setters; SftpSession derives from it). Its connection events reach the server as SecureConnection's do
	/// (connect result, close, log line); the key exchange, service and user-authentication requests that
	/// SshTransport.DispatchPacket leaves to a subclass (messages 5, 30-34 and 50) are answered in DispatchPacket.
	/// </summary>
	internal partial class SftpChannelBase : SshTransport
	{
		private readonly SecureServer owningServer;
		// The connection id SshServer keys it by (SecureConnection's ConnectionId).
		public string ConnectionId;

		// SshServer.CreateConnection's and SftpSession's (server, socket, id); the server's lock, as SecureConnection's.
		public SftpChannelBase(object owner, System.Net.Sockets.Socket socket, string connectionId)
			: base(owner, socket, owner is ChannelBase ? ((ChannelBase)owner).syncRoot : new object())
		{
			owningServer = owner as SecureServer;
			ConnectionId = connectionId;
		}

		// The transport's exchange hash reads V_C/V_S, I_C/I_S, e/f and Q_C/Q_S from the client's point of view, so the
		// server stores each value on the other side from ChannelSession (the client's setters).
		// The server's DH value f (BeginDhExchange hands over g^y).
		public override void SendDhInit(BigNumber value) { remoteExchangeValue = value; }
		// The client's DH value e.
		public override void SendDhReply(BigNumber value) { localExchangeValue = value; }
		// Q_S, the server's ECDH key.
		public override void SendKexPayload(byte[] payload) { gssServerToken = payload; }
		// Q_C, the client's ECDH key.
		public override void ReceiveKexReply(byte[] payload) { gssClientToken = payload; }
		// V_S (ExchangeVersions sends the local version). The accepted socket starts here, after ResetCryptoState's resets
		// (SshServer.StartConnection calls only ResetCryptoState where SecureServer's starts the socket with process(true, false));
		// the client's version line may come before yi waits for it, so it is kept until then (OnDataReceived).
		public override void SendVersionString(string version)
		{
			remoteIdentification = version;
			if (!Wd())
			{
				versionBuffer = new System.IO.MemoryStream();
				process(true, false);
			}
		}
		private static bool StartsWithVersion(byte[] data)
		{
			byte[] prefix = { 83, 83, 72, 45 };
			for (int i = 0; i < prefix.Length && i < data.Length; i++)
				if (data[i] != prefix[i]) return false;
			return true;
		}

		// V_C (ExchangeVersions' received line).
		public override void ReceiveVersionString(string version) { localIdentification = version; versionBuffer = null; }

		private System.IO.MemoryStream versionBuffer;

		// Until the client's version line (RFC 4253 4.2: the client sends it first and nothing before it) is whole, the bytes are
		// kept; the line goes to yi, what follows it (the client's KEXINIT) to the packet reader.
		public override void OnDataReceived(byte[] data, bool complete)
		{
			System.IO.MemoryStream buffer = versionBuffer;
			if (buffer == null)
			{
				base.OnDataReceived(data, complete);
				return;
			}
			buffer.Write(data, 0, data.Length);
			byte[] all = buffer.ToArray();
			if (!StartsWithVersion(all))
			{
				// yi read the line itself (it was waiting in line mode when the line came): the rest is packets.
				versionBuffer = null;
				base.OnDataReceived(all, false);
				return;
			}
			int end = System.Array.IndexOf(all, (byte)10);
			if (end < 0) return;
			versionBuffer = null;
			HoldLine(StringUtil2.a(all, 0, end + 1));
			if (end + 1 < all.Length) base.OnDataReceived(StringUtil2.a(all, end + 1, all.Length - end - 1), false);
		}
		// The client's version line (SshServer's per-connection "ClientSSHVersionString").
		public override string ReadLine() { return localIdentification; }
		// I_S, the server's KEXINIT payload (SendKexInit).
		public override void SendRawBytes(byte[] data) { serverKexPayload = data; }
		// I_C, the client's KEXINIT payload (ReadAlgorithmList).
		public override void ReceiveKexInitPayload(byte[] payload) { clientKexPayload = payload; }
		// K: e^y mod p for the DH groups, the ECDH agreement for the NIST curves (ComputeExchangeHash calls it).
		public override void GenerateKexKeys()
		{
			if (ecdhKey != null)
			{
				sharedSecret = new BigNumber(1, AgreeEcdh(gssClientToken));
				return;
			}
			if (x25519Private != null)
			{
				// RFC 8731 3: the 32-byte X25519 output read as an unsigned big-endian number.
				byte[] secret = new byte[32];
				if (!Org.BouncyCastle.Math.EC.Rfc7748.X25519.CalculateAgreement(x25519Private, 0, gssClientToken, 0, secret, 0))
					throw new EdiException(1011, "Invalid curve25519 public key from the client.");
				sharedSecret = new BigNumber(1, secret);
				return;
			}
			sharedSecret = localExchangeValue.a(dhPrivate, dhPrime);
		}

		// The server sends its SSH_MSG_NEWKEYS right after its reply, then takes the server-to-client keys (ChannelSession's mirror).
		protected internal override void OnLocalKeysReady()
		{
			LogInfo("Sending new key packet to client. Setting server keys.");
			SendPacketWait(CreatePacket(21), true);
			SetupOutboundKeys(serverEncryptionAlgorithm, serverIv, serverEncryptionKey, serverMacAlgorithm, serverMacKey, serverCompressionAlgorithm);
			// RFC 8308 2.4: after the first SSH_MSG_NEWKEYS, a client that sent ext-info-c gets SSH_MSG_EXT_INFO with the
			// public key signature algorithms it may use (SshServer's SSHPubKeyAuthSigAlgorithms; SetReexchangeAllowed carries
			// its IsSendExtInfoCReply).
			if (remoteExtInfo && reexchangeAllowed && !extInfoSent)
			{
				extInfoSent = true;
				PacketBuffer3 info = CreatePacket(7);
				info.WriteInt32(1);
				info.WriteString("server-sig-algs");
				info.WriteString(GetSignatureAlgorithmList());
				SendPacketWait(info, true);
			}
		}
		private bool extInfoSent;

		// The client-to-server keys once its SSH_MSG_NEWKEYS came.
		protected internal override void OnNewKeysReceived()
		{
			LogInfo("Received new key packet from client. Setting client keys.");
			SetupInboundKeys(clientEncryptionAlgorithm, clientIv, clientEncryptionKey, clientMacAlgorithm, clientMacKey, clientCompressionAlgorithm);
		}

		// The client's first choice the server also has (RFC 4253 7.1: the client's list decides).
		protected internal override string NegotiateAlgorithm(string[] localAlgorithms, string[] remoteAlgorithms)
		{
			foreach (string name in remoteAlgorithms)
				foreach (string local in localAlgorithms)
					if (StringUtil2.Gd(name, local)) return local;
			return null;
		}

		// WriteLog has raised the log event (XA, relayed by OnLog); no other sink.
		protected internal override void LogMessage(string message) { }

		// The channel events go to SshServer under the Notify names SftpSubsystemServer overrides with these meanings.
		// A channel open request (SftpSubsystemServer.NotifySignatureData takes "session").
		protected internal override void OnChannelOpenRequest(string channelId, string channelType, byte[] extraData, bool[] accepted)
		{
			if (Server != null) Server.NotifySignatureData(ConnectionId, channelId, channelType, extraData, accepted);
		}
		// A channel opened: SshServer.NotifyChannelAdded keeps its channel table.
		protected internal override void OnChannelOpened(SshChannel channel)
		{
			if (Server != null) Server.NotifyChannelAdded(ConnectionId, channel);
		}
		// A channel closed: SshServer.NotifyChannelRemoved.
		protected internal override void OnChannelClosed(SshChannel channel)
		{
			if (Server != null) Server.NotifyChannelRemoved(ConnectionId, channel);
		}
		// A channel's end of data: SshServer.NotifyChannelClose (it closes the channel when ShutdownChannelOnEOF is set).
		protected internal override void OnChannelEof(SshChannel channel)
		{
			if (Server != null) Server.NotifyChannelClose(ConnectionId, channel.GetChannelName());
		}
		// A channel's data: SshServer.NotifyBinaryData (SftpSession takes its subsystem channel's data itself).
		protected internal override void OnChannelData(SshChannel channel, PacketBuffer3 packet)
		{
			if (Server != null) Server.NotifyBinaryData(ConnectionId, channel.GetChannelName(), packet.ReadBlock());
		}
		// A channel request, the whole message (SftpSubsystemServer.NotifySignedData reads type, channel, name, want-reply, subsystem).
		protected internal override void OnChannelRequest(SshChannel channel, string requestType, PacketBuffer3 packet, bool[] accepted)
		{
			if (Server != null) Server.NotifySignedData(ConnectionId, channel.GetChannelName(), requestType, packet.ToArray(), accepted);
		}
		// An accepted channel request: SshServer.NotifyHostKeyData.
		protected internal override void OnChannelRequestReply(SshChannel channel, string requestType, PacketBuffer3 packet)
		{
			if (Server != null) Server.NotifyHostKeyData(ConnectionId, channel.GetChannelName(), requestType, packet.ToArray());
		}

		// The connection's events reach the server as SecureConnection's do: its connect result, its close, its log lines.
		public override void yF(int code, string description)
		{
			base.yF(code, description);
			if (owningServer != null) owningServer.CloseConnection(ConnectionId, code, description);
		}
		public override void yA(int code, string description)
		{
			base.yA(code, description);
			if (owningServer != null) owningServer.RemoveConnection(ConnectionId, code, description);
		}
		public override void OnLog(int level, string message, string type)
		{
			base.OnLog(level, message, type);
			if (owningServer != null) owningServer.LogMessage(ConnectionId, level, message);
		}

		private SshServer Server { get { return owningServer as SshServer; } }

		// The connection id (SftpSession passes base.a() with each event it forwards).
		public string a() { return ConnectionId; }

		// An error during a request (SftpSession overrides it to raise its server's log event): logged with its code.
		public virtual void OnError(EdiException error)
		{
			if (owningServer != null) owningServer.LogMessage(ConnectionId, error.n(), error.q());
		}

		// Whether the connection can take requests (SftpSession overrides it with its server's state): the keys are in use.
		public virtual bool IsReady() { return IsKeyExchangeComplete(); }

		// The authentication request (SftpSession overrides it to keep the home directory): SshServer.NotifyAuthRequest.
		protected internal virtual void ResolvePathRequest(string user, string service, string authMethod, string authParam,
			bool[] accept, bool[] partialSuccess, string[] availableMethods, string keyAlgorithm)
		{
			if (Server != null) Server.NotifyAuthRequest(ConnectionId, user, service, authMethod, authParam, accept, partialSuccess, availableMethods, keyAlgorithm);
		}

		// The per-connection settings SshServer and SftpSubsystemServer copy onto each new connection.
		private int gssapiMechanisms;
		private string kerberosSpn = "";
		private string authBanner = "";
		private string keyboardPrompts = "";
		private string authMethods = "password,publickey";
		private int maxAuthAttempts = 3;
		private int authAttempts;
		private bool bannerSent;
		private int pairFirst, pairSecond;

		// SshServer's connNew.J(GetGssapiMechanisms()); kept only: no GSSAPI key exchange or user authentication is served here.
		public void J(int mechanisms) { gssapiMechanisms = mechanisms; }
		// SshServer's connNew.g(cs()), its Kerberos SPN; kept only, as J.
		public void g(string spn) { kerberosSpn = spn ?? ""; }
		// The per-connection "UserAuthBanner" setting (get g(), set b(value)); sent before the first authentication reply.
		public new string g() { return authBanner; }
		public void b(string banner) { authBanner = banner ?? ""; }
		// The per-connection "KeyboardInteractivePrompts" setting (get b(), set l(value)); kept only: keyboard-interactive is
		// not served (HandleUserAuth refuses it).
		public string b() { return keyboardPrompts; }
		public void l(string prompts) { keyboardPrompts = prompts ?? ""; }
		// SshServer's connNew.E(GetAuthenticationMethods()); the connection's name is ((ConnectionBase)conn).E, as SshServer casts for it.
		public new void E(string methods) { authMethods = methods ?? ""; }
		// connNew.q(maxAuthAttempts).
		public void q(int attempts) { maxAuthAttempts = attempts; }
		// SftpSession's constructor Y(100, 1): no caller reads the pair and no twin holds it; kept only (the callers settle the type).
		public void Y(int first, int second) { pairFirst = first; pairSecond = second; }

		// SftpSubsystemServer's short names, matched to SshServer.CreateConnection's long ones by argument.
		public void iE(CertificateHandle certificate) { SetHostKey(certificate); }
		public void iN(ObjectList3 keys) { SetAdditionalKeys(keys); }
		public void iU(string[] list) { SetCompressionList(list); }
		public void iq(string[] list) { SetEncryptionList(list); }
		public void ic(string[] list) { SetKexList(list); }
		public new void iV(string[] list) { SetMacList(list); }
		public void iH(string[] list) { SetPublicKeyList(list); }
		public void ii(string list) { SetSignatureAlgorithms(list); }
		public void im(bool value) { SetReexchangeAllowed(value); }
		public void iW(string version) { SetLocalVersion(version); }
		public void rW(int level) { SetLogLevel(level); }
		public void iG(long threshold) { SetRekeyThreshold(threshold); }
		public void i(int interval) { SetKeepAliveInterval(interval); }
		public void U(int count) { SetKeepAliveCountMax(count); }
		public void Y(int size) { SetMaxPacketSize(size); }
		public void x(bool value) { SetSuppressReplies(value); }

		// The server's half of the transport (RFC 4253 7-8, 10; RFC 4252 5-7; RFC 5656 4): the messages
		// SshTransport.DispatchPacket leaves unhandled.
		private System.Security.Cryptography.ECDiffieHellman ecdhKey;
		private byte[] x25519Private;

		protected internal override bool DispatchPacket(PacketBuffer3 packet)
		{
			switch (GetMessageType(packet))
			{
				case 5:
					HandleServiceRequest(packet);
					return true;
				case 30:
				case 32:
				case 34:
					HandleKexRequest(GetMessageType(packet), packet);
					return true;
				case 50:
					HandleUserAuth(packet);
					return true;
			}
			return base.DispatchPacket(packet);
		}

		// SSH_MSG_SERVICE_REQUEST: the server's NotifyChannelFlags decides (SftpSubsystemServer takes "ssh-userauth").
		private void HandleServiceRequest(PacketBuffer3 packet)
		{
			string service = packet.ReadString();
			bool[] accept = new bool[] { StringUtil2.Gd(service, "ssh-userauth") };
			if (Server != null) Server.NotifyChannelFlags(ConnectionId, service, accept);
			if (!accept[0])
			{
				DisconnectWithReason(7, "Service not available: " + service);
				return;
			}
			PacketBuffer3 reply = CreatePacket(6);
			reply.WriteString(service);
			SendPacket(reply);
		}

		// KEXDH_INIT / KEX_ECDH_INIT (30), and for group exchange its request (34, or 30 in the old form) and init (32).
		private void HandleKexRequest(int type, PacketBuffer3 packet)
		{
			if (AlgorithmNames.IsGroupExchange(kexAlgorithm) && type != 32)
			{
				if (type == 34) { dhMinGroupBits = packet.ReadInt32(); dhPreferredGroupBits = packet.ReadInt32(); dhMaxGroupBits = packet.ReadInt32(); }
				else { dhPreferredGroupBits = packet.ReadInt32(); skipGroupSizes = true; }
				GenerateDhGroup();
				PacketBuffer3 group = CreatePacket(31);
				group.WriteBlock(dhPrime.k());
				group.WriteBlock(dhGenerator.k());
				SendPacketWait(group, true);
				return;
			}
			byte[] hostKeyBlob = SelectHostKey(serverHostKeyAlgorithm);
			SetKexExtraData(hostKeyBlob);
			byte[] serverValue;
			if (AlgorithmNames.IsEcdhOrCurve25519(kexAlgorithm))
			{
				ReceiveKexReply(packet.ReadBlock());
				serverValue = StartEcdh(kexAlgorithm);
				SendKexPayload(serverValue);
			}
			else
			{
				ecdhKey = null;
				if (!AlgorithmNames.IsGroupExchange(kexAlgorithm)) GenerateDhGroup();
				SendDhReply(new BigNumber(1, packet.ReadBlock()));
				serverValue = remoteExchangeValue.k();
			}
			ComputeExchangeHash();
			PacketBuffer3 reply = CreatePacket((byte)(type == 32 ? 33 : 31));
			reply.WriteBlock(hostKeyBlob);
			reply.WriteBlock(serverValue);
			CreateSignature(reply, exchangeHash, serverHostKeyAlgorithm);
			SendPacketWait(reply, true);
			DeriveKeys();
			kexState = 3;
			OnLocalKeysReady();
			if (ecdhKey != null) { ecdhKey.Dispose(); ecdhKey = null; }
			x25519Private = null;
		}

		// The server's ephemeral key for the kex algorithm's curve and its public value (RFC 5656 4: 04 || X || Y on the
		// NIST curves; RFC 8731 3: 32 bytes for curve25519, on BouncyCastle's X25519, which .NET lacks).
		private byte[] StartEcdh(string algorithm)
		{
			string bits = algorithm.StartsWith("ecdh-sha2-nistp", System.StringComparison.Ordinal) ? algorithm.Substring(15) : "";
			if (bits.Length == 0)
			{
				kexHashAlgorithm = CryptoFactory.i("SHA256");
				x25519Private = new byte[32];
				System.Security.Cryptography.RandomNumberGenerator.Fill(x25519Private);
				byte[] publicValue = new byte[32];
				Org.BouncyCastle.Math.EC.Rfc7748.X25519.GeneratePublicKey(x25519Private, 0, publicValue, 0);
				return publicValue;
			}
			kexHashAlgorithm = CryptoFactory.i(bits == "256" ? "SHA256" : bits == "384" ? "SHA384" : "SHA512");
			ecdhKey = System.Security.Cryptography.ECDiffieHellman.Create(bits == "256" ? System.Security.Cryptography.ECCurve.NamedCurves.nistP256
				: bits == "384" ? System.Security.Cryptography.ECCurve.NamedCurves.nistP384 : System.Security.Cryptography.ECCurve.NamedCurves.nistP521);
			System.Security.Cryptography.ECPoint q = ecdhKey.ExportParameters(false).Q;
			byte[] point = new byte[1 + q.X.Length + q.Y.Length];
			point[0] = 4;
			System.Array.Copy(q.X, 0, point, 1, q.X.Length);
			System.Array.Copy(q.Y, 0, point, 1 + q.X.Length, q.Y.Length);
			return point;
		}

		// The shared x coordinate with the client's uncompressed point 04 || X || Y.
		private byte[] AgreeEcdh(byte[] point)
		{
			int half = (point.Length - 1) / 2;
			System.Security.Cryptography.ECParameters parameters = new System.Security.Cryptography.ECParameters();
			parameters.Curve = ecdhKey.ExportParameters(false).Curve;
			parameters.Q.X = StringUtil2.a(point, 1, half);
			parameters.Q.Y = StringUtil2.a(point, 1 + half, half);
			using (System.Security.Cryptography.ECDiffieHellman peer = System.Security.Cryptography.ECDiffieHellman.Create(parameters))
				return ecdhKey.DeriveRawSecretAgreement(peer.PublicKey);
		}

		// SSH_MSG_USERAUTH_REQUEST: "none", "password" and "publickey" (RSA keys checked here) go to the server's
		// NotifyAuthRequest through ResolvePathRequest; the configured methods are offered on failure.
		private void HandleUserAuth(PacketBuffer3 packet)
		{
			int start = packet.GetPosition();
			string user = packet.ReadString();
			string service = packet.ReadString();
			string method = packet.ReadString();
			bool[] accept = new bool[1];
			bool[] partial = new bool[1];
			string[] methods = new string[] { authMethods };
			if (!bannerSent && authBanner.Length > 0)
			{
				PacketBuffer3 banner = CreatePacket(53);
				banner.WriteString(authBanner);
				banner.WriteString("");
				SendPacket(banner);
			}
			bannerSent = true;
			if (StringUtil2.Gd(method, "password") && MethodAllowed(method))
			{
				packet.ReadBool();
				string password = packet.ReadString();
				ResolvePathRequest(user, service, method, password, accept, partial, methods, "");
			}
			else if (StringUtil2.Gd(method, "publickey") && MethodAllowed(method))
			{
				bool signed = packet.ReadBool();
				string algorithm = packet.ReadString();
				byte[] keyBlob = packet.ReadBlock();
				int signatureStart = packet.GetPosition();
				ResolvePathRequest(user, service, method, System.Convert.ToBase64String(keyBlob), accept, partial, methods, algorithm);
				if (accept[0] && !signed)
				{
					PacketBuffer3 ok = CreatePacket(60);
					ok.WriteString(algorithm);
					ok.WriteBlock(keyBlob);
					SendPacket(ok);
					return;
				}
				if (accept[0])
				{
					PacketBuffer3 data = new PacketBuffer3();
					data.WriteBlock(sessionId);
					data.WriteInt8(50);
					data.WriteBytes(StringUtil2.a(packet.ToArray(), start, signatureStart - start));
					accept[0] = VerifyUserSignature(keyBlob, packet.ReadBlock(), data.ToArray());
				}
			}
			else
			{
				ResolvePathRequest(user, service, method, "", accept, partial, methods, "");
				accept[0] = accept[0] && StringUtil2.Gd(method, "none");
			}
			if (accept[0] && !partial[0])
			{
				SendPacket(CreatePacket(52));
				channelOpenAllowed = true;
				return;
			}
			if (!StringUtil2.Gd(method, "none") && ++authAttempts >= maxAuthAttempts)
			{
				DisconnectWithReason(14, "Too many authentication failures for " + user + ".");
				return;
			}
			PacketBuffer3 failure = CreatePacket(51);
			failure.WriteString(methods[0] ?? "");
			failure.WriteBool(partial[0]);
			SendPacket(failure);
		}

		private bool MethodAllowed(string method)
		{
			return StringUtil2.Gw(StringUtil2.Gx(authMethods, ","), method);
		}

		// A publickey signature over session id || request (RFC 4252 7): ssh-rsa, rsa-sha2-256 and rsa-sha2-512 keys;
		// other key types are refused.
		private static bool VerifyUserSignature(byte[] keyBlob, byte[] signatureBlob, byte[] data)
		{
			PacketBuffer3 key = new PacketBuffer3(keyBlob);
			if (!StringUtil2.Gd(key.ReadString(), "ssh-rsa")) return false;
			System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters();
			parameters.Exponent = new BigNumber(1, key.ReadBlock()).k();
			parameters.Modulus = new BigNumber(1, key.ReadBlock()).k();
			PacketBuffer3 signature = new PacketBuffer3(signatureBlob);
			string name = signature.ReadString();
			System.Security.Cryptography.HashAlgorithmName hash =
				StringUtil2.Gd(name, "rsa-sha2-256") ? System.Security.Cryptography.HashAlgorithmName.SHA256 :
				StringUtil2.Gd(name, "rsa-sha2-512") ? System.Security.Cryptography.HashAlgorithmName.SHA512 :
				System.Security.Cryptography.HashAlgorithmName.SHA1;
			using (System.Security.Cryptography.RSA rsa = System.Security.Cryptography.RSA.Create())
			{
				rsa.ImportParameters(parameters);
				return rsa.VerifyData(data, signature.ReadBlock(), hash, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
			}
		}
	}
}

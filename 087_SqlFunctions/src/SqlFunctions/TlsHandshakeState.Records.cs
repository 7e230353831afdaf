namespace SqlFunctions
{
	/// <summary>
	/// One direction of a TLS connection's record protection (TlsHandshakeState's ReadState and WriteState), like 088's
	/// CipherContext (HandshakeContext's PrimaryCipher and SecondaryCipher): its suite state D and the keys the
	/// handshake gives it. The switch to the new keys and the record cipher come with TlsHandshake.cs (out).
	/// </summary>
	internal sealed partial class CipherContext
	{
		// 088's CipherContext.dnq: the suite this direction runs
		public CipherSuite D;

		private bool active;

		// 088's CipherContext.l: whether records in this direction are protected
		public bool u() { return active; }

		// 088's CipherContext.w: the bulk key and IV
		public void c(byte[] key, byte[] iv) { D.SetKey(key, iv); }

		// 088's CipherContext.b: the MAC key (TLS 1.0-1.2) or the Finished key (TLS 1.3)
		public void f(byte[] key) { D.SetMacKey(key); }

		// 088's CipherContext.o(byte[]): the implicit IV (TLS 1.2 GCM's 4 bytes, TLS 1.3's write IV)
		public void j(byte[] iv) { D.SetImplicitIv(iv); }
	}

	/// <summary>
	/// A TLS cipher suite's state, like 088's CipherState, cut to what TlsHandshakeState calls: its id, its
	/// MAC/PRF hash id (2 SHA-1, 3 SHA-256, 4 SHA-384), its flags (1 an export suite) and the keys CipherContext sets.
	/// </summary>
	internal sealed partial class CipherSuite
	{
		private readonly int id;
		private readonly int hashId;
		private readonly int flags;
		private byte[] key = ChannelBase.N;
		private byte[] iv = ChannelBase.N;
		private byte[] macKey = ChannelBase.N;
		private byte[] implicitIv = ChannelBase.N;

		// 088's CipherState constructor (id, hash id, flags)
		public CipherSuite(int id, int hashId, int flags)
		{
			this.id = id;
			this.hashId = hashId;
			this.flags = flags;
		}

		// 088's CipherState.T: the handshake hash, 0 MD5+SHA-1 before TLS 1.2, 1 SHA-256, 2 SHA-384
		public int d(int protocolVersion) { return protocolVersion < 771 ? 0 : hashId == 4 ? 2 : 1; }

		// 088's CipherState.Ys: an export suite (a temporary 512-bit RSA key)
		public bool Na() { return (flags & 1) != 0; }

		// 088's CipherState.h: the bulk key and IV
		public void SetKey(byte[] key, byte[] iv)
		{
			this.key = key;
			this.iv = iv;
		}

		// 088's CipherState.SetMacKey
		public void SetMacKey(byte[] value) { macKey = value; }

		// 088's CipherState.SetImplicitIv
		public void SetImplicitIv(byte[] value) { implicitIv = value; }
	}

	/// <summary>A session kept for resumption (TlsHandshakeState.CreateConnectionSecrets), like 088's TlsSession.</summary>
	internal sealed partial class ConnectionSecrets
	{
		private readonly byte[] sessionId;
		private readonly byte[] secret;

		// 088's TlsSession(sessionId, secret)
		public ConnectionSecrets(byte[] sessionId, byte[] secret)
		{
			this.sessionId = sessionId ?? ChannelBase.N;
			this.secret = secret ?? ChannelBase.N;
		}
	}

	/// <summary>A handshake message being written (TlsHandshakeState.EncryptPreMasterSecret), like 088's PacketBuffer3.</summary>
	internal sealed partial class DataBuffer
	{
		private readonly ParameterSet2 data = new ParameterSet2();

		// 088's PacketBuffer3.WriteUInt16: a big-endian 16-bit length
		public void P(int value) { data.Append(new byte[] { (byte)(value >> 8), (byte)value }); }

		// 088's PacketBuffer3.WriteRange
		public void a(byte[] bytes, int offset, int count) { data.Append(bytes, offset, count); }
	}

	/// <summary>A TLS key exchange (TlsHandshakeState.ExternalKeyProvider), like 088's KeyExchange: its group's prime.</summary>
	internal partial class KeyAgreement
	{
		protected PositiveInteger prime;

		// 088's KeyExchange.V: the key length in bits
		public virtual int a() { return prime == null ? 0 : prime.H(); }
	}
}

using System;
using System.Text;

namespace DataAccess {
	internal class QuicPacket {
		//
		// Attributes
		//

		/// <summary>
		/// The flags bits in the first byte of the packet header
		/// </summary>
		protected internal int HeaderByte = 0x80;

		/// <summary>
		/// The packet number
		/// </summary>
		protected internal long PacketNumber;

		/// <summary>
		/// The offset after reading the packet header
		/// </summary>
		protected internal int EncodedLength = -1;

		/// <summary>
		/// The list of frames
		/// </summary>
		protected internal ObjectList3 Frames;

		//
		// Properties
		//

		/// <summary>
		/// Gets the flags bits in the first byte.
		/// </summary>
		public int GetHeaderByte() {
			return HeaderByte;
		}

		/// <summary>
		/// Gets the packet number
		/// </summary>
		public long GetPacketNumber() {
			return PacketNumber;
		}

		/// <summary>
		/// Sets the packet number.
		/// </summary>
		/// <param name="d">the packet number</param>
		public void SetPacketNumber(long d) {
			PacketNumber = d;
		}

		/// <summary>
		/// Gets the number of frames
		/// </summary>
		public int GetFrameCount() {
			if (Frames == null) {
				return 0;
			}
			return Frames.Count;
		}

		/// <summary>
		/// Gets the offset after reading the packet header.
		/// </summary>
		public int GetEncodedLength() {
			return EncodedLength;
		}

		/// <summary>
		/// Gets the list of frames
		/// </summary>
		public ObjectList3 GetFrames() {
			return Frames;
		}

		/// <summary>
		/// Determines if the packet uses a long header.
		/// </summary>
		public bool IsLongHeader() {
			return (HeaderByte & 0x80) == 0x80;
		}

		/// <summary>
		/// Adds a frame to the packet.
		/// </summary>
		public void AddFrame(Frame d) {
			if (Frames == null) {
				Frames = new ObjectList3();
			}
			Frames.Add(d);
		}

		/// <summary>
		/// Gets the packet number space of the packet.
		/// </summary>
		public virtual int GetPacketSpace() {
			return -1;
		}

		/// <summary>
		/// Determines if any is an ACK-eliciting
		/// </summary>
		public bool ContainsAckEliciting() {
			for (int d = 0; Frames != null && d < Frames.Count; d++) {
				if (((Frame)Frames[d]).IsAckEliciting()) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines if any frame is other than ACK and CONNECTION_CLOSE frames.
		/// </summary>
		public virtual bool CarriesNonStreamFrames() {
			for (int d = 0; Frames != null && d < Frames.Count; d++) {
				Frame e = (Frame)Frames[d];
				if (e is AckFrame) {
					continue;
				}
				if (e is ConnectionCloseFrame) {
					continue;
				}
				return true;
			}
			return false;
		}


		//
		// Public Methods
		//

		/// <summary>
		/// Determines the packet type by checking the first byte of the header. Assumes the buffer has
		/// only packet that is only either VERSION_NEG, INITIAL, RETRY, HANDSHAKE, 0-RTT or 1-RTT
		/// </summary>
		public static int PeekHeaderType(PacketBuffer2 d) {
			int e = ((PacketBuffer3)d).GetPosition();
			int byte0 = d.GetByte(e) & 0xFF;
			if ((byte0 & 0x80) == 0x80) {
				if ((d.GetInt32(e + 1)) == 0) {
					return 0x80;
				}
				switch (byte0 & 0xF0) {
					case 0xC0: return 0xC0;
					case 0xD0: return 0xD0;
					case 0xE0: return 0xE0;
					case 0xF0: return 0xF0;
				}
			}
			else {
				return 0x40;
			}
			return -1;
		}

		/// <summary>
		/// Parses and instantiates the packet from the buffer based on the determined packet type <see cref="PeekHeaderType"/>
		/// Assumes the buffer has only one packet only.
		/// </summary>
		public static QuicPacket ParsePacket(PacketBuffer2 d, TlsHandshake2 e) {
			int g = ((PacketBuffer3)d).GetPosition();
			int byte0 = d.GetByte(g) & 0xFF;
			if ((byte0 & 0x80) == 0x80) {
				if ((d.GetInt32(g + 1)) == 0) {
					VersionNegotiationPacket p = new VersionNegotiationPacket();
					p.ParsePayload(d, e);
					return p;
				}
				switch (byte0 & 0xF0) {
					case 0xC0: {
						InitialPacket p = new InitialPacket();
						p.ParsePayload(d, e);
						return p;
					}
					case 0xD0: {
						ZeroRttPacket p = new ZeroRttPacket();
						p.ParsePayload(d, e);
						return p;
					}
					case 0xE0: {
						HandshakePacket p = new HandshakePacket();
						p.ParsePayload(d, e);
						return p;
					}
					case 0xF0: {
						RetryPacket p = new RetryPacket();
						p.ParsePayload(d, e);
						return p;
					}
				}
			}
			else {
				ShortHeaderPacket p = new ShortHeaderPacket();
				p.ParsePayload(d, e);
				return p;
			}
			return null;
		}

		/// <summary>
		/// Reads the packet information from the <paramref name="d"/> that is encrypted by the <paramref name="e"/>
		/// </summary>
		public virtual void ParsePayload(PacketBuffer2 d, TlsHandshake2 e) {
			return;
		}

		/// <summary>
		/// Writes the packet information into the <paramref name="d"/> that is encrypted by the <paramref name="e"/>
		/// </summary>
		public virtual void WritePayload(PacketBuffer2 d, TlsHandshake2 e) {
			return;
		}

		/// <summary>
		/// Reads the packet protected by given <paramref name="g"/> and unprotected from the <paramref name="d"/> 
		/// </summary>
		protected internal void ParseProtected(PacketBuffer2 d, int e, PacketProtectionKeys g) {
			long len = d.GetDataLength();
			if (len < 0 || len > d.GetRemaining()) {
				throw new EdiException("Invalid packet length: " + len);
			}
			int i = (int)len;
			try {
				ReadProtectedPayload(d, e, i, g);
			} catch (Exception j) {
				throw new EdiException("Failed to parse payload: " + EdiException.GetMessage(j));
			}
		}

		/// <summary>
		/// Reads and unprotects packet number from the <paramref name="d"/> using the header protection encrypted by the <paramref name="g"/>.
		/// </summary>
		protected internal void ParseProtectedHeader(PacketBuffer2 d, int e, PacketProtectionKeys g) {
			PacketNumber = ReadPacketNumber(d, e, g);
		}

		/// <summary>
		/// Decrypts packet information read from the <paramref name="d"/> and <paramref name="g"/> using the packet protection encrypted by the <paramref name="i"/>.
		/// </summary>
		protected internal void DecryptPayloadBody(PacketBuffer2 d, int e, int g, PacketProtectionKeys i) {
			int j = (HeaderByte & 0x03) + 1;
			if (g - j - 16 < 0 || g - j > d.GetRemaining()) {
				throw new EdiException("Invalid packet length: " + g);
			}
			byte[] m = d.GetSlice(e, ((PacketBuffer3)d).GetPosition() - e);
			byte[] o = BuildNonce(i.iv, PacketNumber);
			byte[] q = d.ReadBytes(g - j - 16);
			byte[] r = d.ReadBytes(16);
			byte[] s = i.EncryptWithAad(q, m, o, r);
			Frames = Frame.ParseFrames(s);
		}

		/// <summary>
		/// Writes packet number and payload to the <paramref name="d"/> protected by the <paramref name="g"/>
		/// </summary>
		protected internal void SerializeEncrypted(PacketBuffer2 d, int e, PacketProtectionKeys g) {
			byte[] i = EncodeFrames();
			int j = i.Length + GetPacketNumberLength(PacketNumber, g) + 16;
			d.WriteVarInt(j);
			try {
				WriteProtectedPayload(d, e, i, g);
			} catch (Exception m) {
				throw new EdiException(m);
			}
		}

		/// <summary>
		/// Writes packet number and payload to the <paramref name="d"/> protected by the <paramref name="g"/>
		/// </summary>
		protected internal void SerializeShortHeader(PacketBuffer2 d, int e, PacketProtectionKeys g) {
			byte[] i = EncodeFrames();
			try {
				WriteProtectedPayload(d, e, i, g);
			} catch (Exception o) {
				throw new EdiException(o);
			}
		}

		/// <summary>
		/// Appends the description of each frame.
		/// </summary>
		protected internal void AppendFrames(StringBuilder d) {
			if (Frames != null && Frames.Count > 0) {
				for (int e = 0; e < Frames.Count; e++) {
					Frame g = (Frame)Frames[e];
					d.Append(" " + g.ToString());
				}
			}
		}

		//
		// Protected Methods
		//

		/// <summary>
		/// Constructs a packet by reading the contents of the buffer protected by the <paramref name="i"/>
		/// </summary>
		private void ReadProtectedPayload(PacketBuffer2 d, int e, int g, PacketProtectionKeys i) {
			this.PacketNumber = ReadPacketNumber(d, e, i);

			int j = (HeaderByte & 0x03) + 1;
			if (g - j - 16 < 0 || g - j > d.GetRemaining()) {
				throw new EdiException("Invalid packet length: " + g);
			}
			byte[] m = d.GetSlice(e, ((PacketBuffer3)d).GetPosition() - e);
			byte[] o = BuildNonce(i.iv, this.PacketNumber);

			byte[] payload = d.ReadBytes(g - j - 16);
			byte[] tag = d.ReadBytes(16);
			byte[] plaintext = i.EncryptWithAad(payload, m, o, tag);

			Frames = Frame.ParseFrames(plaintext);
		}

		private void WriteProtectedPayload(PacketBuffer2 d, int e, byte[] g, PacketProtectionKeys i) {
			int j = ((PacketBuffer3)d).GetPosition();
			int m = GetPacketNumberLength(PacketNumber, i);
			if (m == 1) {
				d.WriteInt8((int)(PacketNumber & 0xff));
			}
			else if (m == 2) {
				d.WriteUInt16((int)(PacketNumber & 0xffff));
			}
			else if (m == 3) {
				d.WriteUInt24((int)(PacketNumber & 0xffffff));
			}
			else if (m == 4) {
				d.WriteUInt32(PacketNumber);
			}
			int o = this.HeaderByte | (byte)(m - 1);
			d.SetByte(e, (byte)(o & 0xff));

			byte[] q = d.GetSlice(e, ((PacketBuffer3)d).GetPosition() - e);
			byte[] r = BuildNonce(i.iv, this.PacketNumber);
			byte[] s = i.SealPayload(g, q, r);
			d.WriteBytes(s);

			ProtectHeader(d, e, j, i);
		}

		/// <summary>
		/// Reads and unprotects a QUIC variable-length packet number from the <paramref name="d"/> using the header protection encrypted by the <paramref name="g"/>.
		/// </summary>
		private long ReadPacketNumber(PacketBuffer2 d, int e, PacketProtectionKeys g) {
			int i = ((PacketBuffer3)d).GetPosition();
			byte[] j = d.GetSlice(i + 4, 16);
			byte[] m = g.ApplyHeaderProtection(j);

			if (IsLongHeader()) { // Unprotects only 4 bits for Long Header
				this.HeaderByte ^= m[0] & 0x0f;
			}
			else { // Unprotects 5 bits for Short Header
				this.HeaderByte ^= m[0] & 0x1f;
			}
			d.SetByte(e, (byte)(this.HeaderByte & 0xff));

			// unprotect packet number
			int o = this.HeaderByte & 0x03;
			i = ((PacketBuffer3)d).GetPosition();
			int r;
			for (r = 0; r <= o; r++) {
				d.SetByte(i + r, (byte)((d.GetByte(i + r) ^ m[1 + r]) & 0xff));
			}

			long q = 0;
			if (o == 0) {
				q = d.ReadByte() & 0x000000ff;
			}
			else if (o == 1) {
				q = d.ReadInt16() & 0x0000ffff;
			}
			else if (o == 2) {
				q = d.ReadInt24();
			}
			else if (o == 3) {
				q = d.ReadInt32();
			}

			return DecodePacketNumber(q, o + 1, g);
		}

		/// <summary>
		/// Protects the packet number written in the <paramref name="d"/> using the header protection encrypted by the <paramref name="i"/>.
		/// </summary>
		private void ProtectHeader(PacketBuffer2 d, int e, int g, PacketProtectionKeys i) {
			int byte0 = d.GetByte(e);
			int j = byte0 & 3;
			byte[] m = d.GetSlice(g + 4, 16);
			byte[] o = i.ApplyHeaderProtection(m);

			if (IsLongHeader()) { // Protects only 4 bits for Long Header
				byte0 ^= o[0] & 0x0F;
			}
			else { // Protects 5 bits for Short Header
				byte0 ^= o[0] & 0x1F;
			}
			d.SetByte(e, (byte)(byte0 & 0xFF));
			for (int k = 0; k <= j; k++) {
				d.SetByte(g + k, (byte)((d.GetByte(g + k) ^ o[1 + k]) & 0xff));
			}
		}

		// truncate the packet number
		private int GetPacketNumberLength(long d, PacketProtectionKeys e) {
			long g = (e.packetNumber >= 0
				? (d - e.packetNumber)
				: d + 1) * 2;

			int i = 1;
			while (g > 1) {
				g >>= 1;
				i++;
			}
			return ((i + 7) / 8);
		}

		// find the full packet number
		private long DecodePacketNumber(long d, int e, PacketProtectionKeys g) {
			int i = e * 8;
			long j = g.packetNumber + 1;
			long m = 1L << i;
			long o = m / 2;
			long q = m - 1;

			long r = (j & ~q) | d;
			if ((r <= (j - o)) && (r < (0x4000000000000000L - m)))
				return (r + m);
			if (r > (j + o))
				return (r - m);
			return r;
		}

		private byte[] BuildNonce(byte[] d, long e) {
			byte[] g = new byte[d.Length];

			StringUtil2.PutLong(e, g, g.Length - 8, 8);
			for (int i = 0; i < g.Length; i++) {
				g[i] ^= d[i];
			}
			return g;
		}

		// writes all the frames
		private byte[] EncodeFrames() {
			PacketBuffer2 buf = new PacketBuffer2();
			for (int i = 0; i < Frames.Count; i++) {
				((Frame)Frames[i]).WriteTo(buf);
			}
			return buf.ToArray();
		}
	}

	internal class LongHeaderPacket : QuicPacket {
		/// <summary>
		/// The selected QUIC version
		/// </summary>
		protected internal long Version;

		/// <summary>
		/// The destination Connection Id written by sender of the packet
		/// </summary>
		protected internal byte[] DestinationConnectionId = EmptyBytes.Empty;

		/// <summary>
		/// The source Connection Id written by sender of the packet
		/// </summary>
		protected internal byte[] SourceConnectionId = EmptyBytes.Empty;

		//
		// Properties
		//

		/// <summary>
		/// Gets the source connection id.
		/// </summary>
		public byte[] GetSourceConnectionId() {
			return SourceConnectionId;
		}

		/// <summary>
		/// Gets the destination connection id.
		/// </summary>
		public byte[] GetDestinationConnectionId() {
			return this.DestinationConnectionId;
		}

		/// <summary>
		/// Sets the version number.
		/// </summary>
		public void SetVersion(long d) {
			Version = d;
		}

		/// <summary>
		/// Sets the source connection id.
		/// </summary>
		public void SetSourceConnectionId(byte[] d) {
			SourceConnectionId = d;
		}

		/// <summary>
		/// Sets the destination connection id.
		/// </summary>
		public void SetDestinationConnectionId(byte[] d) {
			this.DestinationConnectionId = d;
		}


		//
		// Protected Methods
		//
		protected internal void ParseHeader(PacketBuffer2 d) {
			HeaderByte = d.ReadByte() & 0xff;
			Version = d.ReadInt32() & 0xffffffffL;

			int e = d.ReadByte() & 0xff;
			if (e == 0) {
				this.DestinationConnectionId = EmptyBytes.Empty;
			}
			else {
				this.DestinationConnectionId = d.ReadBytes(e);
			}

			e = d.ReadByte() & 0xff;
			if (e == 0) {
				this.SourceConnectionId = EmptyBytes.Empty;
			}
			else {
				this.SourceConnectionId = d.ReadBytes(e);
			}
		}

		protected internal void WriteHeader(PacketBuffer2 d) {
			d.WriteInt8(HeaderByte);
			d.WriteUInt32(Version);
			d.WriteInt8(this.DestinationConnectionId.Length);
			d.WriteBytes(this.DestinationConnectionId);
			d.WriteInt8(this.SourceConnectionId.Length);
			d.WriteBytes(this.SourceConnectionId);
		}

		protected internal void AppendHeader(StringBuilder d) {
			d.Append("Ver(0x"
				+ StringUtil2.ToHex(Version, 4) + "), Src(" + RandomHex.ToHex(this.SourceConnectionId) + "), Dest("
				+ RandomHex.ToHex(this.DestinationConnectionId) + ")");
		}
	}

	internal sealed class VersionNegotiationPacket : LongHeaderPacket {
		private long[] supportedVersions;

		public VersionNegotiationPacket() : base() {
		}

		public override void WritePayload(PacketBuffer2 d, TlsHandshake2 e) {
			this.WriteHeader(d);
			for (int g = 0; g < this.supportedVersions.Length; g++) {
				d.WriteUInt32(this.supportedVersions[g]);
			}
			EncodedLength = ((PacketBuffer3)d).GetPosition();
		}

		public override void ParsePayload(PacketBuffer2 d, TlsHandshake2 e) {
			this.ParseHeader(d);
			this.supportedVersions = new long[d.GetRemaining() / 4];
			for (int g = 0; g < this.supportedVersions.Length; g++) {
				this.supportedVersions[g] = d.ReadInt32() & 0xffffffffL;
			}
			EncodedLength = ((PacketBuffer3)d).GetPosition();
		}

		public override string ToString() {
			StringBuilder d = new StringBuilder();
			d.Append("[VERSION_NEG] ");
			AppendHeader(d);
			d.Append(", SupportedVers(");
			for (int g = 0; g < this.supportedVersions.Length; g++) {
				d.Append(g > 0
					? ", "
					: "");
				d.Append(StringUtil2.ToHex(this.supportedVersions[g], 4));
			}
			d.Append(")");
			return d.ToString();
		}
	}

	internal sealed class InitialPacket : LongHeaderPacket {
		//
		// Attributes
		//

		private byte[] token = EmptyBytes.Empty;

		//
		// Constructors
		//

		public InitialPacket() : base() {
			HeaderByte = 0xC0;
		}

		//
		// Properties
		//

		public void SetToken(byte[] d) {
			token = d;
		}


		//
		// Overrides
		//

		public override int GetPacketSpace() {
			return 0;
		}

		public override void WritePayload(PacketBuffer2 d, TlsHandshake2 e) {
			int g = ((PacketBuffer3)d).GetPosition();

			WriteHeader(d);

			d.WriteBytes2(this.token);

			SerializeEncrypted(d, g, e.GetClientInKeys());
			EncodedLength = ((PacketBuffer3)d).GetPosition() - g;
		}

		public override void ParsePayload(PacketBuffer2 d, TlsHandshake2 e) {
			int g = ((PacketBuffer3)d).GetPosition();

			ParseHeader(d);

			long i = d.GetDataLength();
			if (i < 0 || i > d.GetRemaining()) {
				throw new EdiException("Invalid token length: " + i);
			}
			this.token = d.ReadBytes((int)i);

			ParseProtected(d, g, e.GetServerInKeys());
			EncodedLength = ((PacketBuffer3)d).GetPosition() - g;
		}

		public override string ToString() {
			StringBuilder d = new StringBuilder();
			d.Append("[INITIAL    ] ");
			base.AppendHeader(d);
			d.Append(", Token(" + RandomHex.ToHex(this.token) + ")");
			d.Append(", PkNum(" + this.PacketNumber + ")");
			AppendFrames(d);
			return d.ToString();
		}
	}

	internal sealed class RetryPacket : LongHeaderPacket {

		//
		// Attributes
		//
		private byte[] retryHeader = EmptyBytes.Empty;

		private byte[] token = EmptyBytes.Empty;

		private byte[] integrityTag = EmptyBytes.Empty;

		//
		// Constructors
		//

		public RetryPacket() : base() {
			HeaderByte = 0xF0;
		}

		//
		// Propeties
		//

		public byte[] GetRetryHeader() {
			return retryHeader;
		}

		public byte[] GetToken() {
			return token;
		}

		public byte[] GetIntegrityTag() {
			return this.integrityTag;
		}


		//
		// Overrides
		//

		public override void WritePayload(PacketBuffer2 d, TlsHandshake2 e) {
			this.WriteHeader(d);

			d.WriteBytes(token);
			d.WriteBytes(this.integrityTag);

			EncodedLength = ((PacketBuffer3)d).GetPosition();
		}

		public override void ParsePayload(PacketBuffer2 d, TlsHandshake2 e) {
			int g = ((PacketBuffer3)d).GetPosition();

			this.ParseHeader(d);

			this.token = d.ReadBytes(d.GetRemaining() - 16);
			this.retryHeader = d.GetSlice(g, ((PacketBuffer3)d).GetPosition() - g);
			this.integrityTag = d.ReadRemaining();

			EncodedLength = ((PacketBuffer3)d).GetPosition() - g;
		}

		public override string ToString() {
			StringBuilder d = new StringBuilder();
			d.Append("[RETRY      ] ");
			base.AppendHeader(d);
			d.Append(", Token(" + RandomHex.ToHex(this.token) + ")");
			return d.ToString();
		}
	}

	internal sealed class HandshakePacket : LongHeaderPacket {
		//
		// Constructors
		//
		public HandshakePacket() {
			HeaderByte = 0xE0;
		}


		//
		// Overrides
		//
		public override int GetPacketSpace() {
			return 1;
		}

		public override void WritePayload(PacketBuffer2 d, TlsHandshake2 e) {
			int g = ((PacketBuffer3)d).GetPosition();

			this.WriteHeader(d);

			SerializeEncrypted(d, g, e.GetLocalHandshakeKeys());

			EncodedLength = ((PacketBuffer3)d).GetPosition() - g;
		}

		public override void ParsePayload(PacketBuffer2 d, TlsHandshake2 e) {
			int g = ((PacketBuffer3)d).GetPosition();

			this.ParseHeader(d);

			try {
				e.DeriveHandshakeKeys();
			} catch (Exception i) {
				throw new EdiException("Failed to compute handshake keys: " + EdiException.GetMessage(i));
			}
			ParseProtected(d, g, e.GetRemoteHandshakeKeys());

			EncodedLength = ((PacketBuffer3)d).GetPosition() - g;
		}

		public override string ToString() {
			StringBuilder d = new StringBuilder();
			d.Append("[HANDSHAKE  ] ");
			AppendHeader(d);
			d.Append(", PkNum(" + PacketNumber + ")");
			AppendFrames(d);
			return d.ToString();
		}
	}

	internal sealed class ZeroRttPacket : LongHeaderPacket {
		public ZeroRttPacket() : base() {
			HeaderByte = 0xD0;
		}

		public override int GetPacketSpace() {
			return 2;
		}

		public override void WritePayload(PacketBuffer2 d, TlsHandshake2 e) {
			int g = ((PacketBuffer3)d).GetPosition();

			this.WriteHeader(d);

			SerializeEncrypted(d, g, e.GetInitialKeys());

			EncodedLength = ((PacketBuffer3)d).GetPosition() - g;
		}

		public override void ParsePayload(PacketBuffer2 d, TlsHandshake2 e) {
			int g = ((PacketBuffer3)d).GetPosition();

			this.ParseHeader(d);

			ParseProtected(d, g, e.GetInitialKeysSnapshot());

			EncodedLength = ((PacketBuffer3)d).GetPosition() - g;
		}

		public override string ToString() {
			StringBuilder d = new StringBuilder();
			d.Append("[0-RTT      ] ");
			AppendHeader(d);
			d.Append(", PkNum(" + PacketNumber + ")");
			AppendFrames(d);
			return d.ToString();
		}

	}

	internal sealed class ShortHeaderPacket : QuicPacket {
		//
		// Attributes
		//

		/// <summary>
		/// The destination connection id written by sender of the packet
		/// </summary>
		protected internal byte[] DestinationConnectionId = EmptyBytes.Empty;

		//
		// Constructors
		//

		public ShortHeaderPacket() : base() {
			HeaderByte = 0x40;
		}

		public override int GetPacketSpace() {
			return 2;
		}


		//
		// Properties
		//

		public void SetDestinationConnectionId(byte[] d) {
			this.DestinationConnectionId = d;
		}


		//
		// Overrides
		//

		public override void WritePayload(PacketBuffer2 d, TlsHandshake2 e) {
			int g = ((PacketBuffer3)d).GetPosition();

			HeaderByte |= e.GetKeyPhase() << 2;
			d.WriteInt8(HeaderByte);
			d.WriteBytes(this.DestinationConnectionId);

			try {
				e.DeriveAppKeys();
			} catch (Exception) { }

			SerializeShortHeader(d, g, e.GetLocalAppKeys());

			EncodedLength = ((PacketBuffer3)d).GetPosition() - g;
		}

		public override void ParsePayload(PacketBuffer2 d, TlsHandshake2 e) {
			int g = ((PacketBuffer3)d).GetPosition();

			HeaderByte = d.ReadByte() & 0xff;
			this.DestinationConnectionId = d.ReadBytes(8);

			PacketProtectionKeys payloadKeySet;

			try {
				e.DeriveAppKeys();
			} catch (Exception cause) {
				throw new EdiException("Failed to compute app keys: " + EdiException.GetMessage(cause));
			}
			payloadKeySet = e.GetRemoteAppKeys();

			int i = d.GetRemaining();
			try {
				this.ParseProtectedHeader(d, g, payloadKeySet);
				if (e.IsKeyUpdating()) { //client received first APP packet
					if (ArrayUtil.CurrentTimeMillis() >= e.GetKeyUpdateDeadline()) { //threshold to update after next key update
						e.EndKeyUpdate();//so that it can update the base key phase bit too
					}
					else {
						//use the previous key set for packets sent before the key update
						payloadKeySet = PacketNumber < e.GetKeyUpdatePacketNumber() ? e.GetPreviousKeys() : payloadKeySet;
					}
				}
				else {
					//if current key phase bit upon received message does not match key phase bit
					//then update key set to synch
					if (((HeaderByte & 0x04) >> 2) != e.GetKeyPhase()) {
						e.RotateKeys();
						e.StartKeyUpdate(PacketNumber, (HeaderByte & 0x04) >> 2);
						payloadKeySet = e.GetRemoteAppKeys();
					}
				}
				this.DecryptPayloadBody(d, g, i, payloadKeySet);
			} catch (Exception cause) {
				throw new EdiException(cause);
			}
			EncodedLength = ((PacketBuffer3)d).GetPosition() - g;
		}

		public override string ToString() {
			StringBuilder d = new StringBuilder();
			d.Append("[APP        ] ");
			d.Append("PkNum(" + PacketNumber + ") ");
			d.Append("KeyPhaseBit(" + ((HeaderByte & 0x04) >> 2) + ")");
			AppendFrames(d);
			return d.ToString();
		}
	}
}

/*
 * Base for packets and subpackets that keep their encoded bytes in body. A state code decides
 * whether body has to be rebuilt from fields through EncodeBody or fields parsed from body through
 * DecodeBody. Subclasses override those two, call EnsureDecoded in getters and MarkDirty in
 * setters, so each conversion runs only once per change. The Read* helpers walk body with the
 * Position cursor, and EnsureAvailable bounds-checks each step with error 105. The static Write*
 * helpers append fields, with error 106 for bad arguments. Static helpers also read and write
 * length headers and build the text description.
 */
namespace DataAccess
{
	internal class ContainedPacket : BaseCommand
	{
		/// <summary>
		/// Read cursor into body shared by every Read* helper and EnsureAvailable; EnsureDecoded
		/// and ClearBody set it back to 0.
		/// </summary>
		protected internal int Position;
		private bool newFormat;
		private int tag;
		/// <summary>
		/// 0 means body and fields agree, 1 means fields changed and EncodeBody must rebuild body,
		/// 2 means raw bytes were appended and DecodeBody must parse them.
		/// </summary>
		private int state;
		private bool subpacket;
		private bool critical;
		/// <summary>
		/// Shared by Describe and the ToString overrides of subclasses, which append to it after
		/// calling base.ToString, so Describe must fill it first.
		/// </summary>
		protected internal ByteBuffer2 DescriptionBuffer = new ByteBuffer2();
		private ByteBuffer2 body = new ByteBuffer2();
		public ContainedPacket()
		{
			newFormat = true;
			tag = 0;
			this.body.l();
			this.state = 0;
			this.Position = 0;
			subpacket = false;
			critical = false;
		}
		/// <summary>
		/// Setting the tag also sets state 1, so the next GetEncoded runs EncodeBody even if no
		/// field changed.
		/// </summary>
		public void SetTag(int value)
		{
			tag = value;
			this.state = 1;
		}
		public void SetSubpacketTag(int value, bool isCritical)
		{
			critical = isCritical;
			subpacket = true;
			SetTag(value);
		}
		/// <summary>
		/// Only state 1 triggers EncodeBody; in state 2 the appended raw bytes are returned without
		/// being parsed.
		/// </summary>
		public byte[] GetEncoded()
		{
			if (NeedsEncoding())
			{
				this.body.l();
				EncodeBody(this.body);
				this.MarkClean();
			}
			return this.body.M();
		}
		public int GetEncodedLength()
		{
			GetEncoded();
			return this.body.k();
		}
		/// <summary>
		/// State 2 makes the next EnsureDecoded parse these bytes; a later SetTag or MarkDirty
		/// switches to state 1 and EncodeBody takes over instead.
		/// </summary>
		public void AppendBody(byte[] data, int length)
		{
			this.body.a(data, length);
			MarkNeedsDecoding();
		}
		public bool IsNewFormat()
		{
			return newFormat;
		}
		public void SetNewFormat(bool value)
		{
			newFormat = value;
		}
		public int GetTag()
		{
			return tag;
		}
		public bool IsSubpacket()
		{
			return subpacket;
		}
		public bool IsCritical()
		{
			return critical;
		}
		public virtual bool IsPartial()
		{
			return false;
		}
		public void ClearBody()
		{
			this.body.l();
			this.MarkClean();
			ResetPosition();
		}
		protected internal virtual void DecodeBody()
		{
		}
		protected internal virtual void EncodeBody(ByteBuffer2 output)
		{
		}
		/// <summary>
		/// Position goes back to 0 so DecodeBody starts at the first byte, and state returns to 0
		/// so parsing happens once per appended body.
		/// </summary>
		protected internal void EnsureDecoded()
		{
			if (NeedsDecoding())
			{
				ResetPosition();
				DecodeBody();
				this.MarkClean();
			}
		}
		/// <summary>
		/// Subclass setters call this only when a value actually changes, which keeps unchanged
		/// packets from being re-encoded.
		/// </summary>
		protected internal void MarkDirty()
		{
			this.body.l();
			this.state = 1;
		}
		protected internal void MarkNeedsDecoding()
		{
			this.state = 2;
		}
		protected internal void MarkClean()
		{
			this.state = 0;
		}
		protected internal bool NeedsEncoding()
		{
			return this.state == 1;
		}
		protected internal bool NeedsDecoding()
		{
			return this.state == 2;
		}
		protected internal int GetPosition()
		{
			return this.Position;
		}
		protected internal void ResetPosition()
		{
			this.Position = 0;
		}
		protected internal bool HasMoreData()
		{
			return this.Position < this.body.k();
		}
		/// <summary>
		/// The single-byte path masks to 0..255, so a stored 0xFF reads as 255 and not as -1.
		/// </summary>
		protected internal int ReadUnsignedInt(int size)
		{
			if (size < 1 || size > 4)
			{
				throw new EdiException(105, OpenPgpUtil.GetErrorMessage(105));
			}
			EnsureAvailable(size);
			int value = size == 1 ? this.body.M()[this.Position] & 255 : OpenPgpUtil.ReadBigEndianInt(this.body.M(), this.Position, size);
			this.Position += size;
			return value;
		}
		/// <summary>
		/// Size 1 keeps only the low 8 bits, so 300 is written as 44.
		/// </summary>
		protected internal static void WriteUnsignedInt(ByteBuffer2 output, int value, int size)
		{
			if (size < 1 || size > 4)
			{
				throw new EdiException(106, OpenPgpUtil.GetErrorMessage(106));
			}
			if (size == 1)
			{
				output.g((byte)(value & 255));
				return ;
			}
			OpenPgpUtil.AppendLongValue(output, (long)value, size);
		}
		/// <summary>
		/// The stored four-byte value is in seconds, so 60 becomes 60000.
		/// </summary>
		protected internal long ReadTimestampMillis()
		{
			EnsureAvailable(4);
			long timestamp = OpenPgpUtil.ReadBigEndianInt(this.body.M(), this.Position, 4);
			this.Position += 4;
			return timestamp * 1000L; // seconds
		}
		protected internal static void WriteTimestamp(ByteBuffer2 output, long millis)
		{
			// Integer division truncates, so 1999 ms is stored as 1 and the sub-second part is
			// lost on a round trip.
			WriteUnsignedInt(output, (int)(millis / 1000L), 4); // seconds
		}
		/// <summary>
		/// The one-byte prefix bounds the field at 0..255 bytes, and both the prefix and the bytes
		/// are bounds-checked.
		/// </summary>
		protected internal void ReadLengthPrefixed(ByteBuffer2 output)
		{
			EnsureAvailable(1);
			int length = this.ReadUnsignedInt(1);
			EnsureAvailable(length);
			output.n(this.body.qx(this.Position), length);
			this.Position += length;
		}
		protected internal static void WriteLengthPrefixed(ByteBuffer2 output, byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				throw new EdiException(106, OpenPgpUtil.GetErrorMessage(106));
			}
			int length = data.Length;
			ContainedPacket.WriteUnsignedInt(output, length, 1);
			output.n(data, length);
		}
		protected internal void ReadMpi(ByteBuffer2 output)
		{
			this.ReadMpiWithFlag(output, true);
		}
		/// <summary>
		/// The two-byte prefix is a bit count that is rounded up to whole bytes: 9 bits read 2
		/// bytes and 1024 bits read 128.
		/// </summary>
		protected internal void ReadMpiWithFlag(ByteBuffer2 output, bool stripLeadingZeros)
		{
			EnsureAvailable(2);
			int length = (this.ReadUnsignedInt(2) + 7) / 8;
			EnsureAvailable(length);
			ByteBuffer2 value = new ByteBuffer2();
			value.a(this.body.qx(this.Position), length);
			// With the flag set, qR(1) is applied while the first byte is zero, but Position still
			// advances by the full declared length, so the next field stays aligned.
			while (stripLeadingZeros && value.k() > 0 && value.M()[0] == 0)
			{
				value.qR(1);
			}
			output.n(value.M(), value.k());
			this.Position += length;
		}
		/// <summary>
		/// Starts from length*8 and subtracts one for each clear bit before the first set one; for
		/// {0x00, 0x05} it drops 8 bits, then 5 more before bit 2, and writes 3.
		/// </summary>
		protected internal static void WriteMpiBitCount(ByteBuffer2 output, byte[] data, int length)
		{
			if (data == null)
			{
				throw new EdiException(106, OpenPgpUtil.GetErrorMessage(106));
			}
			int bits = length * 8;
			for (int index = 0, bit = -1; bit < 0 && index < length; index++)
			{
				bit = 7;
				while (bit >= 0)
				{
					if (OpenPgpUtil.IsBitSet(data[index], bit))
					{
						break;
					}
					bit--;
					bits--;
				}
			}
			ContainedPacket.WriteUnsignedInt(output, bits, 2);
		}
		protected internal static void WriteMpi(ByteBuffer2 output, byte[] data, int length)
		{
			if (data == null)
			{
				throw new EdiException(106, OpenPgpUtil.GetErrorMessage(106));
			}
			// The bit count is computed the same way as in WriteMpiBitCount.
			int bits = length * 8;
			int index = 0;
			for (int bit = -1; bit < 0 && index < length; index++)
			{
				bit = 7;
				while (bit >= 0)
				{
					if (OpenPgpUtil.IsBitSet(data[index], bit))
					{
						break;
					}
					bit--;
					bits--;
				}
			}
			ContainedPacket.WriteUnsignedInt(output, bits, 2);
			// The loop leaves index one past the byte holding the first set bit, so stepping back
			// selects from that byte to the end; for {0x00, 0x05}, index 1 and count 1.
			index--;
			output.q(StringUtil2.a(data, index, length - index));
		}
		/// <summary>
		/// A negative length means the rest of body: with 20 bytes and Position 12, it reads 8.
		/// </summary>
		protected internal void ReadRawBytes(ByteBuffer2 output, int length)
		{
			if (length < 0)
			{
				length = this.body.k() - this.Position;
			}
			EnsureAvailable(length);
			output.n(this.body.qx(this.Position), length);
			this.Position += length;
		}
		protected internal void ReadBodyBytes(ByteBuffer2 output, int length)
		{
			if (length < 0)
			{
				length = this.body.k() - this.Position;
			}
			EnsureAvailable(length);
			OpenPgpUtil.AppendSubArray(output, this.body.M(), this.Position, length);
			this.Position += length;
		}
		protected internal static void WriteString(ByteBuffer2 output, string value)
		{
			OpenPgpUtil.AppendDecodedString(output, value);
		}
		protected internal void ReadKeyId(ByteBuffer2 output)
		{
			ReadRawBytes(output, 8);
		}
		protected internal static void WriteKeyId(ByteBuffer2 output, byte[] keyId, int length)
		{
			if (keyId == null || length != 8)
			{
				throw new EdiException(106, OpenPgpUtil.GetErrorMessage(106));
			}
			output.n(keyId, length);
		}
		/// <summary>
		/// Only two bytes are checked up front; ParseHeader returns how many bytes it consumed, and
		/// Position advances by that count.
		/// </summary>
		protected internal void ReadElement(S2kSpecifier specifier)
		{
			EnsureAvailable(2);
			this.Position += specifier.ParseHeader(this.body.M(), this.Position);
		}
		protected internal static void WriteElement(ByteBuffer2 output, S2kSpecifier specifier)
		{
			if (specifier == null)
			{
				throw new EdiException(106, OpenPgpUtil.GetErrorMessage(106));
			}
			specifier.WriteHeader(output);
		}
		protected internal void EnsureAvailable(int count)
		{
			if (this.Position + count > this.body.k())
			{
				throw new EdiException(105, OpenPgpUtil.GetErrorMessage(105));
			}
		}
		/// <summary>
		/// Writes one line per packet; detailed uses the virtual ToString, so subclass fields are
		/// shown, and a null list writes nothing.
		/// </summary>
		public static void WritePackets(ByteBuffer2 output, ObjectList3 packets, bool detailed)
		{
			for (int index = 0; packets != null && index < packets.Count; index++)
			{
				ContainedPacket packet = (ContainedPacket)packets[index];
				output.x(detailed ? packet.ToString() : packet.Describe());
				output.x("\r\n");
			}
		}
		/// <summary>
		/// First octets 224..254 mark partial lengths; 255 is excluded because it introduces a
		/// five-octet length.
		/// </summary>
		public static bool IsPartialLength(byte value)
		{
			int octet = value & 255;
			return octet > 223 && octet < 255;
		}
		/// <summary>
		/// With countOnly, it returns how many length bytes follow header[0] (0, 1 or 4 in new
		/// format), so a streaming reader knows how many more bytes to fetch before decoding.
		/// </summary>
		public static int DecodeLength(byte[] header, bool isNewFormat, bool countOnly)
		{
			int first = header[0] & 255;
			if (isNewFormat)
			{
				if (IsPartialLength(header[0]))
				{
					// Partial body length
					if (!countOnly)
					{
						// 241 has low five bits 17, giving 1 << 17 = 131072.
						return 1 << (first & 31);
					}
					return 0;
				}
				else
				{
					if (first >= 192 && first <= 223)
					{
						// 2-octet length
						if (!countOnly)
						{
							// First octet 193 and second octet 16 give (1 << 8) + 16 + 192 = 464.
							return ((first - 192) << 8) + (header[1] & 255) + 192;
						}
						return 1;
					}
					else if (first == 255)
					{
						// 5-octet length
						if (!countOnly)
						{
							return OpenPgpUtil.ReadBigEndianInt(header, 1, 4);
						}
						return 4;
					}
					else
					{
						// 1-octet length
						if (!countOnly)
						{
							return first;
						}
						return 0;
					}
				}
			}
			else
			{
				// In old format, the low two bits of header[0] pick 1, 2 or 4 length bytes, which
				// start at header[1].
				int size = header[0] & 0x3;
				if (size < 3)
				{
					size += (size == 2 ? 2 : 1);
					if (!countOnly)
					{
						return OpenPgpUtil.ReadBigEndianInt(header, 1, size);
					}
					return size;
				}
			}
			// Old-format size code 3 has no length bytes and yields -1.
			return -1;
		}
		public static void EncodeLength(ByteBuffer2 output, int length, bool partial)
		{
			// A partial header is always the single byte 241 for exactly 131072 bytes, so the
			// caller must follow it with that many bytes, as WriteData does; shorter partial
			// requests fall through to a definite length.
			if (partial && length >= 131072)
			{
				output.g((byte)241); //2^17
				return ;
			}
			else if (length > 8383)
			{
				// <2^32
				output.g((byte)255);
				OpenPgpUtil.AppendLongValue(output, (long)length, 4);
				return ;
			}
			if (length >= 192)
			{
				// 1000 gives rest 808, written as 195 then 40, which DecodeLength turns back into
				// 768 + 40 + 192.
				int rest = length - 192;
				output.g((byte)((rest >> 8) + 192));
				output.g((byte)(rest & 255));
				return ;
			}
			output.g((byte)(length & 255));
		}
		protected internal static void WriteSubpacketList(string title, ObjectList3 packets, ByteBuffer2 output)
		{
			if (packets != null && packets.Count > 0)
			{
				output.x("\r\n\t");
				output.x(title);
				output.x(": ");
				for (int index = 0; index < packets.Count; index++)
				{
					ContainedPacket packet = (ContainedPacket)packets[index];
					output.x("\r\n\t\t");
					output.x(packet.ToString());
				}
			}
		}
		/// <summary>
		/// GetEncoded runs first, so a dirty packet is re-encoded and len reflects its current
		/// fields.
		/// </summary>
		public string Describe()
		{
			ByteBuffer2 encoded = new ByteBuffer2();
			encoded.a(GetEncoded(), this.GetEncodedLength());
			DescriptionBuffer.l();
			DescriptionBuffer.M(subpacket ? "subpacket type:\t" : "packet tag:\t");
			DescriptionBuffer.R(tag);
			DescriptionBuffer.x(",\t");
			if (subpacket)
			{
				DescriptionBuffer.x("critical:\t");
				DescriptionBuffer.x(critical ? "True" : "False");
				DescriptionBuffer.x(",\t");
			}
			DescriptionBuffer.x(subpacket ? OpenPgpUtil.DescribeSubpacketType(tag) : OpenPgpUtil.DescribePacketType(tag));
			DescriptionBuffer.x(",\tlen: ");
			DescriptionBuffer.R(encoded.k());
			return DescriptionBuffer.f();
		}
		public override string ToString()
		{
			return Describe();
		}
		/// <summary>
		/// A positive offset sets Position to that offset; unlike CopyFrom, tag and
		/// DescriptionBuffer are not copied.
		/// </summary>
		internal void CopyState(ContainedPacket source, int offset)
		{
			if (offset > 0)
			{
				this.body.E(source.body.f(), offset);
				this.Position = offset;
			}
			else
			{
				this.Position = source.Position;
				this.body.ub(source.body);
			}
			newFormat = source.newFormat;
			this.state = source.state;
			subpacket = source.subpacket;
			critical = source.critical;
		}
		public void CopyFrom(ContainedPacket source)
		{
			this.body.ub(source.body);
			DescriptionBuffer.ub(source.DescriptionBuffer);
			newFormat = source.newFormat;
			tag = source.tag;
			this.state = source.state;
			this.Position = source.Position;
			subpacket = source.subpacket;
			critical = source.critical;
		}
	}
}

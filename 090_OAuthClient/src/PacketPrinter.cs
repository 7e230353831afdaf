using System;

namespace OAuthClient
{
	/// <summary>
	/// The base of the OpenPGP packets (PublicKeyPacket, PublicSubkeyPacket), 088's ContainedPacket under the names 090's
	/// packets call: the encoded body and its state (0 clean, 1 to be encoded, 2 to be decoded), the read position in the
	/// body, the tag, and the readers and writers of the packet fields (big-endian numbers, times in seconds held as
	/// milliseconds, MPIs, one-octet length-prefixed data). e is the text ToString builds.
	/// </summary>
	internal partial class PacketPrinter : PgpOperationBase
	{
		private int position;
		private int tag;
		private int state;
		private ByteBuffer body = new ByteBuffer();

		// 088's ContainedPacket.DescriptionBuffer
		protected internal ByteBuffer e = new ByteBuffer();

		// 088's ContainedPacket.SetTag
		public void Y(int value)
		{
			this.tag = value;
			this.state = 1;
		}

		// 088's ContainedPacket.GetTag
		public int D() { return this.tag; }

		// 088's ContainedPacket.GetEncoded
		public byte[] l()
		{
			if (this.state == 1)
			{
				this.body.o();
				this.WriteBody(this.body);
				this.state = 0;
			}
			return this.body.u();
		}

		// 088's ContainedPacket.GetEncodedLength
		public int S()
		{
			this.l();
			return this.body.N();
		}

		// 088's ContainedPacket.NeedsEncoding
		protected internal bool lw() { return this.state == 1; }

		// 088's ContainedPacket.EncodeBody
		protected internal virtual void WriteBody(ByteBuffer output) { }

		// 088's ContainedPacket.DecodeBody
		protected internal virtual void ReadBody() { }

		// 088's ContainedPacket.EnsureDecoded
		protected internal void E()
		{
			if (this.state == 2)
			{
				this.position = 0;
				this.ReadBody();
				this.state = 0;
			}
		}

		// 088's ContainedPacket.MarkDirty
		protected internal void P()
		{
			this.body.o();
			this.state = 1;
		}

		private void Require(int count)
		{
			if (this.position + count > this.body.N())
			{
				throw new CryptoException(105, "Packet data is truncated.");
			}
		}

		// 088's ContainedPacket.ReadUnsignedInt (1 to 4 octets, big-endian)
		protected internal int P(int size)
		{
			if (size < 1 || size > 4)
			{
				throw new CryptoException(105, "Invalid field size.");
			}
			this.Require(size);
			byte[] data = this.body.u();
			int value = 0;
			for (int i = 0; i < size; i++)
			{
				value = (value << 8) | data[this.position + i];
			}
			this.position += size;
			return value;
		}

		private static byte[] Range(byte[] data, int offset, int count)
		{
			byte[] result = new byte[count];
			Array.Copy(data, offset, result, 0, count);
			return result;
		}

		// 088's ContainedPacket.ReadTimestampMillis (seconds on the wire)
		protected internal long lr() { return (this.P(4) & 0xFFFFFFFFL) * 1000L; }

		// 088's ContainedPacket.ReadMpi: the value without its leading zero octets
		protected internal void E(ByteBuffer output)
		{
			int length = (this.P(2) + 7) / 8;
			this.Require(length);
			byte[] data = this.body.u();
			int start = this.position;
			while (start < this.position + length && data[start] == 0)
			{
				start++;
			}
			output.r(Range(data, start, this.position + length - start), this.position + length - start);
			this.position += length;
		}

		// 088's ContainedPacket.ReadRawBytes (a negative length reads to the end of the body)
		protected internal void E(ByteBuffer output, int length)
		{
			if (length < 0)
			{
				length = this.body.N() - this.position;
			}
			this.Require(length);
			output.r(Range(this.body.u(), this.position, length), length);
			this.position += length;
		}

		// 088's ContainedPacket.ReadLengthPrefixed
		protected internal void t(ByteBuffer output) { this.E(output, this.P(1)); }

		// 088's ContainedPacket.WriteUnsignedInt
		protected internal static void H(ByteBuffer output, int value, int size)
		{
			if (size < 1 || size > 4)
			{
				throw new CryptoException(106, "Invalid field size.");
			}
			for (int i = size - 1; i >= 0; i--)
			{
				output.F((byte)(value >> (8 * i)));
			}
		}

		// 088's ContainedPacket.WriteTimestamp
		protected internal static void a(ByteBuffer output, long millis) { H(output, (int)(millis / 1000L), 4); }

		// 088's ContainedPacket.WriteLengthPrefixed
		protected internal static void H(ByteBuffer output, byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				throw new CryptoException(106, "Invalid field data.");
			}
			H(output, data.Length, 1);
			output.H(data);
		}

		// 088's ContainedPacket.WriteMpi: the bit count, then the value from its first nonzero octet
		protected internal static void S(ByteBuffer output, byte[] data, int length)
		{
			if (data == null)
			{
				throw new CryptoException(106, "Invalid field data.");
			}
			int start = 0;
			while (start < length && data[start] == 0)
			{
				start++;
			}
			int bits = (length - start) * 8;
			if (start < length)
			{
				for (int bit = 7; bit >= 0 && (data[start] & (1 << bit)) == 0; bit--)
				{
					bits--;
				}
			}
			H(output, bits, 2);
			output.r(Range(data, start, length - start), length - start);
		}

		// 088's ContainedPacket.Describe
		public override string ToString()
		{
			int length = this.S();
			this.e.o();
			this.e.S("packet tag:\t");
			this.e.S(this.tag.ToString());
			this.e.S(",\t");
			this.e.S(PgpUtilities.Describe(this.tag));
			this.e.S(",\tlen: ");
			this.e.S(length.ToString());
			return this.e.P();
		}

		// 088's ContainedPacket.CopyState: with a positive length only that much of the body, read up to it
		protected internal void W(PacketPrinter source, int length)
		{
			this.body.o();
			if (length > 0)
			{
				this.body.r(source.body.u(), length);
				this.position = length;
			}
			else
			{
				this.body.SL(source.body);
				this.position = source.position;
			}
			this.state = source.state;
		}

		// 088's ContainedPacket.CopyFrom
		protected internal void H(PacketPrinter source)
		{
			this.body.o();
			this.body.SL(source.body);
			this.e.o();
			this.e.SL(source.e);
			this.tag = source.tag;
			this.state = source.state;
			this.position = source.position;
		}
	}
}

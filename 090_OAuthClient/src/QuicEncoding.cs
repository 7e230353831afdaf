using System;
using System.IO;

namespace OAuthClient
{
	/// <summary>
	/// The bytes of the QUIC transport parameters (src/TransportParameters.cs calls it; its twin is 088's PacketBuffer2,
	/// 088_DataAccess/src/QuicLossDetectionAndFrames.cs, over the variable-length integers of RFC 9000, section 16: two high bits give a length of 1, 2, 4 or 8 bytes).
	/// Written: M a variable-length integer, xx raw bytes, i bytes after their length, S(id, value) an integer parameter
	/// (its id, the length of its value, the value), q the bytes written. Read: x the bytes left, S a variable-length
	/// integer, r an integer parameter's value after its length, xv a number of bytes.
	/// </summary>
	internal sealed class BinaryBuffer
	{
		private readonly MemoryStream output;
		private readonly byte[] input;
		private int position;

		public BinaryBuffer()
		{
			this.output = new MemoryStream();
		}

		public BinaryBuffer(byte[] data)
		{
			this.input = data;
		}

		public void M(long value)
		{
			byte[] bytes = VarIntCodec.Encode(value);
			this.output.Write(bytes, 0, bytes.Length);
		}

		public void xx(byte[] bytes)
		{
			this.output.Write(bytes, 0, bytes.Length);
		}

		public void i(byte[] bytes)
		{
			this.M(bytes.Length);
			this.xx(bytes);
		}

		public void S(int id, long value)
		{
			byte[] bytes = VarIntCodec.Encode(value);
			this.M(id);
			this.M(bytes.Length);
			this.xx(bytes);
		}

		public byte[] q()
		{
			return this.output.ToArray();
		}

		public int x()
		{
			return this.input.Length - this.position;
		}

		public long S()
		{
			if (this.position >= this.input.Length)
			{
				throw new CryptoException(-1, "unexpected end of the transport parameters");
			}
			int length = 1 << (this.input[this.position] >> 6);
			byte[] bytes = this.xv(length);
			long value = bytes[0] & 0x3f;
			for (int index = 1; index < length; index++)
			{
				value = (value << 8) | bytes[index];
			}
			return value;
		}

		public long r()
		{
			int length = (int)this.S();
			int start = this.position;
			long value = this.S();
			if (this.position - start != length)
			{
				throw new CryptoException(-1, "wrong length for an integer transport parameter");
			}
			return value;
		}

		public byte[] xv(int count)
		{
			if (count < 0 || count > this.x())
			{
				throw new CryptoException(-1, "unexpected end of the transport parameters");
			}
			byte[] bytes = new byte[count];
			Array.Copy(this.input, this.position, bytes, 0, count);
			this.position += count;
			return bytes;
		}
	}

	/// <summary>The variable-length integers of QUIC (RFC 9000, section 16), with q a random number below a bound (the greasing parameter's id and length) and Y the hexadecimal text of bytes (a connection id in ToString).</summary>
	internal static class VarIntCodec
	{
		internal static byte[] Encode(long value)
		{
			if (value < 0 || value > 0x3FFFFFFFFFFFFFFFL) throw new CryptoException(-1, "Failed to write variable length integer.");
			int length = value < 0x40 ? 1 : value < 0x4000 ? 2 : value < 0x40000000 ? 4 : 8;
			byte[] bytes = new byte[length];
			for (int index = length - 1; index >= 0; index--)
			{
				bytes[index] = (byte)value;
				value >>= 8;
			}
			bytes[0] |= (byte)((length == 1 ? 0 : length == 2 ? 1 : length == 4 ? 2 : 3) << 6);
			return bytes;
		}

		internal static int q(int bound) { return StringUtil2.jT(bound); }

		internal static string Y(byte[] bytes) { return StringUtil2.byteArrayToHex(bytes); }
	}
}

namespace OAuthClient
{
	/// <summary>
	/// A sequential reader of bytes with a mark (ByteBufferReader), and the readers of integers stored in a byte
	/// array: little-endian as a MySQL binary log writes them (s, b, r), big-endian as its DECIMAL digit groups (g, P, d).
	/// </summary>
	internal abstract partial class ByteReader2
	{
		public abstract void Mark();
		public abstract void Reset();
		public abstract void SetPosition(int index);
		public abstract int Remaining();
		public abstract bool HasRemaining();
		public abstract void Skip(int count);
		public abstract int ReadByte();
		public abstract int ReadBytes(byte[] destination, int offset, int length);

		/// <summary>The unsigned byte at the offset.</summary>
		public static int m(byte[] bytes, int offset)
		{
			return bytes[offset] & 255;
		}

		/// <summary>The little-endian unsigned 16-bit value at the offset.</summary>
		public static int b(byte[] bytes, int offset)
		{
			return (bytes[offset] & 255) | ((bytes[offset + 1] & 255) << 8);
		}

		/// <summary>The little-endian 32-bit value at the offset.</summary>
		public static int s(byte[] bytes, int offset)
		{
			return (bytes[offset] & 255) | ((bytes[offset + 1] & 255) << 8) | ((bytes[offset + 2] & 255) << 16) | ((bytes[offset + 3] & 255) << 24);
		}

		/// <summary>The little-endian 64-bit value at the offset.</summary>
		public static long r(byte[] bytes, int offset)
		{
			return (s(bytes, offset) & 0xFFFFFFFFL) | ((long)s(bytes, offset + 4) << 32);
		}

		/// <summary>The big-endian 16-bit value at the offset, sign kept.</summary>
		public static int g(byte[] bytes, int offset)
		{
			return (short)(((bytes[offset] & 255) << 8) | (bytes[offset + 1] & 255));
		}

		/// <summary>The big-endian 24-bit value at the offset, sign kept.</summary>
		public static int P(byte[] bytes, int offset)
		{
			int value = ((bytes[offset] & 255) << 16) | ((bytes[offset + 1] & 255) << 8) | (bytes[offset + 2] & 255);
			return (value & 0x800000) != 0 ? value | unchecked((int)0xFF000000) : value;
		}

		/// <summary>The big-endian 32-bit value at the offset.</summary>
		public static int d(byte[] bytes, int offset)
		{
			return ((bytes[offset] & 255) << 24) | ((bytes[offset + 1] & 255) << 16) | ((bytes[offset + 2] & 255) << 8) | (bytes[offset + 3] & 255);
		}
	}
}

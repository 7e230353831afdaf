/*
 * Holds a char array addressed by absolute positions that start at BaseOffset, so every access
 * subtracts BaseOffset to get the array index. Multi-char values are stored low byte first, one
 * byte per char, and both pointer factories start inside the 24 extra slots past the caller's
 * size.
 */
namespace SqlFunctions
{
	internal sealed class ByteBuffer3
	{
		private char[] data = null;

		private int size = 0;

		public static int BaseOffset = 5439552;

		public ByteBuffer3(int size)
		{
			// The entry pointer starts at index size and the buffer pointer at index size + 12,
			// each within these 24 extra slots.
			data = new char[size + 12 + 12];
			this.size = size;
		}

		public EntryPointer CreateEntryPointer()
		{
			return new EntryPointer(this, size + BaseOffset);
		}

		public BufferPointer CreateBufferPointer()
		{
			return new BufferPointer(this, size + BaseOffset + 12);
		}

		public char[] ReadBytes(int position, int count)
		{
			char[] array = new char[count];
			for (int i = 0; i < count; i++)
			{
				// A position below BaseOffset, or a range running past the array, throws
				// IndexOutOfRangeException.
				array[i] = data[position + i - BaseOffset];
			}
			return array;
		}

		public void WriteBytes(int position, char[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				data[position + i - BaseOffset] = values[i];
			}
		}

		public char ReadChar(int position)
		{
			return data[position - BaseOffset];
		}

		public void WriteChar(int position, char value)
		{
			data[position - BaseOffset] = value;
		}

		public long ReadUInt32(int position)
		{
			char c = ReadChar(position);
			char c2 = ReadChar(position + 1);
			char c3 = ReadChar(position + 2);
			char c4 = ReadChar(position + 3);
			// Chars combine low byte first, so 0x78, 0x56, 0x34, 0x12 give 0x12345678; the mask
			// turns a negative int sum back into its unsigned 32-bit value.
			return uint.MaxValue & ((c4 << 24) + (c3 << 16) + (c2 << 8) + c);
		}

		public void WriteUInt32(int position, long value)
		{
			char c2 = (char)((value >> 24) & 0xFF);
			char c3 = (char)((value >> 16) & 0xFF);
			char c4 = (char)((value >> 8) & 0xFF);
			char low = (char)(value & 0xFF);
			WriteChar(position, low);
			WriteChar(position + 1, c4);
			WriteChar(position + 2, c3);
			WriteChar(position + 3, c2);
		}

		public int ReadUInt16(int position)
		{
			char c = ReadChar(position);
			char c2 = ReadChar(position + 1);
			return 65535 & ((c2 << 8) + c);
		}

		public void WriteUInt16(int position, int value)
		{
			char c2 = (char)((value >> 8) & 0xFF);
			char low = (char)(value & 0xFF);
			WriteChar(position, low);
			WriteChar(position + 1, c2);
		}
	}
}

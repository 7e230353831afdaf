/*
 * Extends BufferPointerBase with a 32-bit value stored 8 positions past K in G, kept in a private
 * field when G is null, and steps in units of 12 positions.
 */
namespace SqlFunctions
{
	internal sealed class EntryPointer : BufferPointerBase
	{
		private long localValue = 0L;

		public EntryPointer(ByteBuffer3 store, int position)
			: base(store, position)
		{
		}

		public EntryPointer()
		{
		}

		public long GetRecordValue()
		{
			if (G == null)
			{
				return localValue;
			}
			return G.ReadUInt32(K + 8);
		}

		public void SetRecordValue(long value)
		{
			if (G == null)
			{
				localValue = value;
			}
			else
			{
				G.WriteUInt32(K + 8, value);
			}
		}

		public static BufferPointer ToBufferPointer(EntryPointer pointer)
		{
			return new BufferPointer(pointer.G, pointer.K);
		}

		public int Advance(int count)
		{
			// For example, Advance(2) from K = 100 moves K to 124 and returns 124.
			K += count * 12;
			return K;
		}
	}
}

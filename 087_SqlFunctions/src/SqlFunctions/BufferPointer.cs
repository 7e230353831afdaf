/*
 * Pairs a ByteBuffer3 with an absolute position for char reads, writes and stepping. Clone and the
 * static conversions make new pointer objects over the same store and position, so writes through
 * any of them are visible to all, while each keeps its own position.
 */
namespace SqlFunctions
{
	internal class BufferPointer
	{
		public ByteBuffer3 Store = null;

		public int Position = 0;

		public BufferPointer(ByteBuffer3 store, int position)
		{
			Store = store;
			Position = position;
		}

		public int GetPosition()
		{
			return Position;
		}

		public void SetPosition(int position)
		{
			Position = position;
		}

		public virtual void Advance(int count)
		{
			Position += count;
		}

		public char ReadChar()
		{
			return Store.ReadChar(Position);
		}

		public void WriteChar(char value)
		{
			Store.WriteChar(Position, value);
		}

		public BufferPointer Clone()
		{
			return new BufferPointer(Store, Position);
		}

		public static EntryPointer ToEntryPointer(BufferPointer pointer)
		{
			return new EntryPointer(pointer.Store, pointer.Position);
		}

		public static BufferSlice ToBufferSlice(BufferPointer pointer)
		{
			// Unlike the other two conversions, a null pointer maps to null here instead of
			// throwing.
			if (pointer == null)
			{
				return null;
			}
			return new BufferSlice(pointer.Store, pointer.Position);
		}

		public static BufferPointerBase ToBasePointer(BufferPointer pointer)
		{
			return new BufferPointerBase(pointer.Store, pointer.Position);
		}
	}
}

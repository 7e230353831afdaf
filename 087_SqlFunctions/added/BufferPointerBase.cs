namespace SqlFunctions
{
	/// <summary>A position in a ByteBuffer3 that a record view (EntryPointer) reads its fields from: G is the buffer, K the offset.</summary>
	internal class BufferPointerBase
	{
		internal ByteBuffer3 G;

		internal int K;

		/// <summary>A pointer not placed yet (G null).</summary>
		public BufferPointerBase()
		{
		}

		public BufferPointerBase(ByteBuffer3 store, int position)
		{
			G = store;
			K = position;
		}
	}

	/// <summary>A buffer and the offset where its slice starts.</summary>
	internal sealed class BufferSlice
	{
		internal readonly ByteBuffer3 Store;

		internal readonly int Offset;

		public BufferSlice(ByteBuffer3 store, int offset)
		{
			Store = store;
			Offset = offset;
		}
	}
}

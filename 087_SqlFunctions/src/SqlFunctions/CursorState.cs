/*
 * Bundles a BufferPointer with two short values, filled from an ArchiveHeaderReader by calling f,
 * a and j in that order, or copied from another state.
 */
namespace SqlFunctions
{
	internal sealed class CursorState
	{
		public BufferPointer Pointer = null;

		public short Attributes = 0;

		public short Offset = 0;

		public CursorState()
		{
		}

		public CursorState(ArchiveHeaderReader reader)
		{
			Pointer = reader.f();
			Attributes = reader.a();
			Offset = reader.j();
		}

		public CursorState Clone()
		{
			CursorState copy = new CursorState();
			copy.Attributes = Attributes;
			copy.Offset = Offset;
			// Pointer must be set; the copy gets its own pointer, so advancing it leaves this
			// state's position alone.
			copy.Pointer = Pointer.Clone();
			return copy;
		}
	}
}

/*
 * Pairs a byte count and a buffer type with a raw byte pointer. Reading pvBuffer needs an unsafe
 * context.
 */
using System.ComponentModel;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct SecBuffer
	{
		public int cbBuffer;

		public uint BufferType;

		public unsafe byte* pvBuffer;
	}
}

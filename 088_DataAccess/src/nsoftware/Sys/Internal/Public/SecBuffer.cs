/*
 * One buffer: its length in bytes, a type code and an unsafe pointer to its bytes.
 */
namespace nsoftware.Sys.Internal.Public;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal struct SecBuffer
{
	public int cbBuffer;

	public uint BufferType;

	public unsafe byte* pvBuffer;
}

/*
 * Describes a buffer array with a version, the element count and a pointer to the first SecBuffer.
 */
namespace nsoftware.Sys.Internal.Public;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal struct SecBufferDesc
{
	public uint ulVersion;

	public uint cBuffers;

	public unsafe SecBuffer* pBuffers;
}

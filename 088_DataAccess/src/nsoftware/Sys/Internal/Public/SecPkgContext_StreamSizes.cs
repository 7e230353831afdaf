/*
 * Holds five int sizes: header, trailer and maximum message lengths, a buffer count and a block
 * size.
 */
namespace nsoftware.Sys.Internal.Public;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal struct SecPkgContext_StreamSizes
{
	public int cbHeader;

	public int cbTrailer;

	public int cbMaximumMessage;

	public int cBuffers;

	public int cbBlockSize;
}

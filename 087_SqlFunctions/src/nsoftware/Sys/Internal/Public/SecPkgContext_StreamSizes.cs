/*
 * Holds five 32-bit integers for header, trailer, maximum message, buffer count and block size, 20
 * bytes when marshalled.
 */
using System.ComponentModel;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct SecPkgContext_StreamSizes
	{
		public int cbHeader;

		public int cbTrailer;

		public int cbMaximumMessage;

		public int cBuffers;

		public int cbBlockSize;
	}
}

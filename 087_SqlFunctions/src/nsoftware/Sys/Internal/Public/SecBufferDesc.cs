/*
 * Points at SecBuffer entries through pBuffers, alongside a version and a cBuffers count.
 * Following the pointer needs unsafe code.
 */
using System.ComponentModel;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct SecBufferDesc
	{
		public uint ulVersion;

		public uint cBuffers;

		public unsafe SecBuffer* pBuffers;
	}
}

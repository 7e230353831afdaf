/*
 * Pairs a length with a raw pointer to a SEC_CHANNEL_BINDINGS header, which is read through unsafe
 * code.
 */
using System.ComponentModel;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct SecPkgContext_Bindings
	{
		public uint BindingsLength;

		public unsafe SEC_CHANNEL_BINDINGS* Bindings;
	}
}

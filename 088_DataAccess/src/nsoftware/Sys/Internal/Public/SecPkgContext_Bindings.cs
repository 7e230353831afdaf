/*
 * Pairs a length with an unsafe pointer to a SEC_CHANNEL_BINDINGS header.
 */
namespace nsoftware.Sys.Internal.Public;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal struct SecPkgContext_Bindings
{
	public uint BindingsLength;

	public unsafe SEC_CHANNEL_BINDINGS* Bindings;
}

/*
 * Holds flags, the byte count of the session id and a native pointer to the session id held as
 * IntPtr.
 */
namespace nsoftware.Sys.Internal.Public;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal struct SecPkgContext_SessionInfo
{
	public uint dwFlags;

	public uint cbSessionId;

	public System.IntPtr rgbSessionid;
}

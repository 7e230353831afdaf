/*
 * Holds a byte-packed IPv6 address with port, flow info, the address bytes and scope id.
 */
using System.Runtime.InteropServices;
namespace nsoftware.Sys.Internal.Public;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct ipv6_address_ex
{
	public short Port;

	public int FlowInfo;

	/// <summary>
	/// Marshalled inline as exactly 16 bytes, not as a pointer to an array.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
	public byte[] Address;

	public uint ScopeID;
}

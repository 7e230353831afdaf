/*
 * Pack = 1 keeps the fields contiguous: Port takes 2 bytes, FlowInfo 4, the inline address 16 and
 * ScopeID 4, 26 bytes in all.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ipv6_address_ex
	{
		public short Port;

		public int FlowInfo;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] Address;

		public uint ScopeID;
	}
}

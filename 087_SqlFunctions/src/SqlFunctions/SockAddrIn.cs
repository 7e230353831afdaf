/*
 * Views an IPv4 socket address: a 2-byte family, 2-byte port, 4-byte address and 8 bytes of
 * padding, 16 bytes in all.
 */
using System;
using System.Net.Sockets;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class SockAddrIn:NativeStructBase
{
internal static int FamilyOffset = 0;
internal static int PortOffset = SockAddrIn.FamilyOffset + 2;
internal static int AddressOffset = SockAddrIn.PortOffset + 2;
internal static int ZeroOffset = SockAddrIn.AddressOffset + 4;
internal static int StructSize = SockAddrIn.ZeroOffset + 8;

protected override int Size
{
	get{ return SockAddrIn.StructSize;}
}

internal SockAddrIn(System.IntPtr pointer) : base(false, pointer) {
}
[System.Runtime.CompilerServices.SpecialName]
internal void SetAddress(System.Net.IPAddress address)
{
	byte[] addrbytes = address.GetAddressBytes();
	// Only the address field is written, and at most 4 bytes of it. The family is set by
	// SockAddrInet.SetAddress, and the port and padding are left as they are.
	this.WriteBString(SockAddrIn.AddressOffset, addrbytes, Math.Min(addrbytes.Length, 4));
}

};
}

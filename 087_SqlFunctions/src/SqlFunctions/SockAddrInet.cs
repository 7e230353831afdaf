/*
 * Treats one native region as either an IPv4 or an IPv6 socket address. The family field and both
 * views start at offset 0, and the region is sized for the larger IPv6 form. SetAddress writes the
 * family and then hands off to the matching view.
 */
using System;
using System.Net;
using System.Net.Sockets;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class SockAddrInet:NativeStructBase
{
internal static int FamilyOffset = 0;
internal static int IPv4Offset = 0;
internal static int IPv6Offset = 0;
/// <summary>
/// This is 28 bytes, so the 16-byte IPv4 view fits inside it as well.
/// </summary>
internal static int StructSize = SockAddrIn6.StructSize;

protected override int Size
{
	get{ return SockAddrInet.StructSize;}
}

internal SockAddrInet(System.IntPtr pointer) : base(false, pointer) {
}

[System.Runtime.CompilerServices.SpecialName]
internal SockAddrIn IPv4()
{
	return new SockAddrIn(ReadStruct(SockAddrInet.IPv4Offset, SockAddrIn.StructSize));
}
[System.Runtime.CompilerServices.SpecialName]
internal SockAddrIn6 IPv6()
{
	return new SockAddrIn6(ReadStruct(SockAddrInet.IPv6Offset, SockAddrIn6.StructSize));
}
[System.Runtime.CompilerServices.SpecialName]
internal void SetAddress(System.Net.IPAddress address)
{
	// The family is written first, as a 16-bit value. For any family other than IPv4 or IPv6, only
	// this field changes.
	this.WriteInt16(SockAddrInet.FamilyOffset, (short)address.AddressFamily);
	switch(address.AddressFamily) {
		case System.Net.Sockets.AddressFamily.InterNetwork:
			IPv4().SetAddress(address);
			break;
		case System.Net.Sockets.AddressFamily.InterNetworkV6:
			IPv6().SetAddress(address);
			break;
	}
}

};
}

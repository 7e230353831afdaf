/*
 * Views an IPv6 socket address: family, port, flow info, a 16-byte address and a 4-byte scope ID,
 * 28 bytes in all. SockAddrInet takes its size from this struct.
 */
using System;
using System.Net.Sockets;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class SockAddrIn6:NativeStructBase
{
internal static int FamilyOffset = 0;
internal static int PortOffset = SockAddrIn6.FamilyOffset + 2;
internal static int FlowInfoOffset = SockAddrIn6.PortOffset + 2;
internal static int AddressOffset = SockAddrIn6.FlowInfoOffset + 4;
internal static int ScopeIdOffset = SockAddrIn6.AddressOffset + 16;
internal static int StructSize = SockAddrIn6.ScopeIdOffset + 4;

protected override int Size
{
	get{ return SockAddrIn6.StructSize;}
}

internal SockAddrIn6(System.IntPtr pointer) : base(false, pointer) {
}
[System.Runtime.CompilerServices.SpecialName]
internal void SetAddress(System.Net.IPAddress address)
{
	byte[] addrbytes = address.GetAddressBytes();
	// Writes at most 16 address bytes, then the address's ScopeId cast to int. Family, port and
	// flow info are not touched here.
	this.WriteBString(SockAddrIn6.AddressOffset, addrbytes, Math.Min(addrbytes.Length, 16));
	this.WriteInt32(SockAddrIn6.ScopeIdOffset, (int)address.ScopeId);
}

};
}

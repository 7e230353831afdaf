/*
 * Views one node of a native IP address list. Next follows the stored next pointer, and IpAddress
 * decodes the address at AddressOffset. AdapterAddresses returns these nodes for its anycast, DNS
 * server and gateway lists.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class IpAddressEntry:NativeStructBase
{

protected override int Size
{
	get{ return IpAddressEntry.StructSize;}
}

internal static int LengthOffset = 0;
internal static int FlagsOffset = IpAddressEntry.LengthOffset + 4;
internal static int NextOffset = IpAddressEntry.FlagsOffset + 4;
internal static int AddressOffset = IpAddressEntry.NextOffset + StructBase.PTR_SIZE;
/// <summary>
/// Length and flags take 4 bytes each, so with PTR_SIZE 8, AddressOffset is 16 and StructSize is
/// 32.
/// </summary>
internal static int StructSize = IpAddressEntry.AddressOffset + (2 * StructBase.PTR_SIZE);

internal IpAddressEntry(bool ownsMemory, System.IntPtr pointer) : base(ownsMemory, pointer) {
}
[System.Runtime.CompilerServices.SpecialName]
internal IpAddressEntry Next()
{
	return f(this.ReadIntPtr(IpAddressEntry.NextOffset));
}
[System.Runtime.CompilerServices.SpecialName]
internal IPAddress IpAddress()
{
	return v(AddressOffset);
}

};
}

/*
 * Lays out the record that IpHelper.GetMacAddress passes to ResolveIpNetEntry2: a destination
 * socket address, the interface index, a 32-byte physical address and its length. The caller fills
 * in the index and destination, and after a zero return the accessors read back the physical
 * address.
 */
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class ArpRequest:NativeStructBase
{
internal static int DestinationOffset = 0;
/// <summary>
/// SockAddrInet.StructSize is 28, so the offsets are InterfaceIndex 28, PhysicalAddress 40,
/// PhysicalAddressLength 72 and Flags 80, with StructSize 86.
/// </summary>
internal static int InterfaceIndexOffset = ArpRequest.DestinationOffset + SockAddrInet.StructSize;
internal static int ReservedOffset = ArpRequest.InterfaceIndexOffset + 4;
internal static int PhysicalAddressOffset = ArpRequest.ReservedOffset + 8;
internal static int PhysicalAddressLengthOffset = ArpRequest.PhysicalAddressOffset + 32;
internal static int AdapterIndexOffset = ArpRequest.PhysicalAddressLengthOffset + 4;
internal static int FlagsOffset = ArpRequest.AdapterIndexOffset + 4;
internal static int PadOffset = ArpRequest.FlagsOffset + 2;
internal static int StructSize = ArpRequest.PadOffset + 4/*structure size*/;

protected override int Size
{
	get{ return ArpRequest.StructSize;}
}
[System.Runtime.CompilerServices.SpecialName]
internal SockAddrInet DestinationAddress()
{
	return new SockAddrInet(ReadStruct(ArpRequest.DestinationOffset, SockAddrInet.StructSize));
}
[System.Runtime.CompilerServices.SpecialName]
internal void SetDestinationAddress(System.Net.IPAddress address)
{
	// The write goes through a SockAddrInet wrapper, which sets the family before the address
	// bytes.
	this.DestinationAddress().SetAddress(address);
}
[System.Runtime.CompilerServices.SpecialName]
internal void SetInterfaceIndex(int index)
{
	this.WriteInt32(ArpRequest.InterfaceIndexOffset, index);
}
[System.Runtime.CompilerServices.SpecialName]
internal byte[] PhysicalAddressBytes()
{
	// The byte count comes from the length field, so this is meaningful only after that field is
	// set. GetMacAddress reads it only after a zero return.
	return this.ReadBString(ArpRequest.PhysicalAddressOffset, this.PhysicalAddressLength());
}
[System.Runtime.CompilerServices.SpecialName]
internal int PhysicalAddressLength()
{
	return this.ReadInt32(ArpRequest.PhysicalAddressLengthOffset);
}

};
}

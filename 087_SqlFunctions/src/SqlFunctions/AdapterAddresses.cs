/*
 * Fetches the adapter address list from GetAdaptersAddresses into one native buffer and reads
 * fields of a list entry at fixed byte offsets. Each static offset is the previous one plus that
 * field's width, using StructBase.PTR_SIZE for pointer fields, so the layout follows the process's
 * pointer size. Pointer-valued accessors hand the raw pointer to helper members, which is how
 * callers reach the next adapter and its address lists. Several later fields are read only when
 * extendedFieldsAvailable is true.
 */
using System;
using nsoftware.Sys.Internal.Public;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class AdapterAddresses:NativeStructBase
{

protected override int Size
{
	get{ return AdapterAddresses.TotalSize;}
}

/// <summary>
/// The offsets chain from zero: with PTR_SIZE 8, NextOffset is 8, AdapterNameOffset 16 and
/// PhysicalAddressOffset 80; with PTR_SIZE 4 they are 8, 12 and 44. Changing any one width shifts
/// every offset after it.
/// </summary>
internal static int LengthOffset = 0;
internal static int IfIndexOffset = AdapterAddresses.LengthOffset + 4;
internal static int NextOffset = AdapterAddresses.IfIndexOffset + 4;/* IntPtr Next */
internal static int AdapterNameOffset = AdapterAddresses.NextOffset + StructBase.PTR_SIZE;/* IntPtr AdapterName */
internal static int FirstUnicastOffset = AdapterAddresses.AdapterNameOffset + StructBase.PTR_SIZE;
internal static int FirstAnycastOffset = AdapterAddresses.FirstUnicastOffset + StructBase.PTR_SIZE;
internal static int FirstMulticastOffset = AdapterAddresses.FirstAnycastOffset + StructBase.PTR_SIZE;
internal static int DnsSuffixOffset = AdapterAddresses.FirstMulticastOffset + StructBase.PTR_SIZE;
internal static int FirstDnsSuffixOffset = AdapterAddresses.DnsSuffixOffset + StructBase.PTR_SIZE;
internal static int DescriptionOffset = AdapterAddresses.FirstDnsSuffixOffset + StructBase.PTR_SIZE;
internal static int FriendlyNameOffset = AdapterAddresses.DescriptionOffset + StructBase.PTR_SIZE;
internal static int PhysicalAddressOffset = AdapterAddresses.FriendlyNameOffset + StructBase.PTR_SIZE;
/// <summary>
/// The physical address field takes 8 bytes whatever the pointer size is.
/// </summary>
internal static int PhysicalAddressLengthOffset = AdapterAddresses.PhysicalAddressOffset + 8;
internal static int FlagsOffset = AdapterAddresses.PhysicalAddressLengthOffset + 4;
internal static int MtuOffset = AdapterAddresses.FlagsOffset + 4;
internal static int IfTypeOffset = AdapterAddresses.MtuOffset + 4;
internal static int OperStatusOffset = AdapterAddresses.IfTypeOffset + 4;
internal static int ZoneIndicesOffset = AdapterAddresses.OperStatusOffset + 4;
internal static int ReservedOffset = AdapterAddresses.ZoneIndicesOffset + 4;
internal static int DhcpOffset = AdapterAddresses.ReservedOffset + (4 * 16);
internal static int FirstPrefixOffset = AdapterAddresses.DhcpOffset + StructBase.PTR_SIZE;
internal static int MulticastListOffset = AdapterAddresses.FirstPrefixOffset + 8;
internal static int FirstDnsServerOffset = AdapterAddresses.MulticastListOffset + 8;
internal static int FirstGatewayOffset = AdapterAddresses.FirstDnsServerOffset + StructBase.PTR_SIZE;
internal static int ZoneIdOffset = AdapterAddresses.FirstGatewayOffset + StructBase.PTR_SIZE;
internal static int LuidOffset = AdapterAddresses.ZoneIdOffset + 4;
internal static int Ipv4MetricOffset = AdapterAddresses.LuidOffset + 4;
internal static int DhcpServerOffset = AdapterAddresses.Ipv4MetricOffset + 8;
internal static int DhcpV6ServerOffset = AdapterAddresses.DhcpServerOffset + (2 * StructBase.PTR_SIZE);
internal static int Ipv6GatewayOffset = AdapterAddresses.DhcpV6ServerOffset + StructBase.PTR_SIZE;
internal static int DnsSearchOffset = AdapterAddresses.Ipv6GatewayOffset + StructBase.PTR_SIZE;
internal static int ConnectionSuffixOffset = AdapterAddresses.DnsSearchOffset + 4;
internal static int Dhcpv6DuidOffset = AdapterAddresses.ConnectionSuffixOffset + StructBase.PTR_SIZE;
internal static int DnsSuffixListOffset = AdapterAddresses.Dhcpv6DuidOffset + 4;
internal static int DnsSuffixBufferOffset = AdapterAddresses.DnsSuffixListOffset + StructBase.PTR_SIZE + 4;
internal static int LeaseObtainedOffset = AdapterAddresses.DnsSuffixBufferOffset + 130;
internal static int LeaseExpiresOffset = AdapterAddresses.LeaseObtainedOffset + 4;
internal static int ReservedTrailerOffset = AdapterAddresses.LeaseExpiresOffset + 4;

/// <summary>
/// TotalSize is both the size Size reports and the buffer length first offered to
/// GetAdaptersAddresses.
/// </summary>
internal static int TotalSize = AdapterAddresses.ReservedTrailerOffset + StructBase.PTR_SIZE;

/// <summary>
/// True only when the OS major version is above 5 and the platform is not Windows CE. When false,
/// the DNS server, gateway, IPv4 metric and DHCP server accessors return null or 0 without reading
/// their offsets.
/// </summary>
private bool extendedFieldsAvailable = System.Environment.OSVersion.Version.Major > 5 && !(System.Environment.OSVersion.Platform == System.PlatformID.WinCE);

internal AdapterAddresses()
{
	// The code treats return 111 as a buffer that is too small: it reallocates to the size written
	// back into size and calls once more with the same arguments.
	uint size=(uint)AdapterAddresses.TotalSize;
	int rc = (int)IpHelper.GetAdaptersAddresses(0, 0x00D0, System.IntPtr.Zero, this.p, ref size);
	if(rc == 111) {
		ReAlloc((int)size);
		rc = (int)IpHelper.GetAdaptersAddresses(0, 0x00D0, System.IntPtr.Zero, this.p, ref size);
	}

	// Any other non-zero code, including 111 returned again by the retry, is raised as
	// CSystemException.
	if (rc != 0)
	{
		throw new CSystemException(rc);
	}
}

internal AdapterAddresses(bool ownsMemory, System.IntPtr pointer) : base(false, pointer) {
}
[System.Runtime.CompilerServices.SpecialName]
internal int Length()
{
	return this.ReadInt32(LengthOffset);
}
[System.Runtime.CompilerServices.SpecialName]
internal int IfIndex()
{
	return this.ReadInt32(IfIndexOffset);
}
[System.Runtime.CompilerServices.SpecialName]
internal AdapterAddresses Next()
{
	// The pointer stored at NextOffset goes to n; LoadAdapters walks the adapters by calling Next
	// until it returns null.
	return n(this.ReadIntPtr(NextOffset));
}
[System.Runtime.CompilerServices.SpecialName]
internal string AdapterName()
{
	return this.ReadPCHARString(AdapterNameOffset);
}
[System.Runtime.CompilerServices.SpecialName]
internal UnicastAddress FirstUnicastAddress()
{
	// The pointer stored at FirstUnicastOffset goes to e, the same helper that UnicastAddress.Next
	// uses to continue the list.
	return e(this.ReadIntPtr(FirstUnicastOffset));
}
[System.Runtime.CompilerServices.SpecialName]
internal IpAddressEntry FirstAnycastAddress()
{
	// This reads the pointer stored at FirstAnycastOffset.
	return f(this.ReadIntPtr(FirstAnycastOffset));
}
[System.Runtime.CompilerServices.SpecialName]
internal string Description()
{
	return this.ReadPWCHARString(DescriptionOffset);
}
[System.Runtime.CompilerServices.SpecialName]
internal byte[] PhysicalAddress()
{
	// This always returns 8 bytes. Callers that need the exact length take it from
	// PhysicalAddressLength().
	return this.ReadBString(PhysicalAddressOffset, 8);
}
[System.Runtime.CompilerServices.SpecialName]
internal int PhysicalAddressLength()
{
	return this.ReadInt32(PhysicalAddressLengthOffset);
}
[System.Runtime.CompilerServices.SpecialName]
internal int Flags()
{
	return this.ReadInt32(FlagsOffset);
}
[System.Runtime.CompilerServices.SpecialName]
internal int IfType()
{
	return this.ReadInt32(IfTypeOffset);
}
[System.Runtime.CompilerServices.SpecialName]
internal IfOperStatus OperStatus()
{
	// The 32-bit value is cast straight to IfOperStatus, so a value the enum does not define comes
	// back as is and does not throw.
	return (IfOperStatus)this.ReadInt32(OperStatusOffset);
}
[System.Runtime.CompilerServices.SpecialName]
internal int[] ZoneIndices()
{
	// Entry i is read from ZoneIndicesOffset + 4 * i; for example, i = 3 is read 12 bytes past
	// ZoneIndicesOffset.
	int[] rc = new int[16];
	for (int i = 0; i < 16; i++)
	{
		rc[i] = this.ReadInt32(ZoneIndicesOffset + (i * 4));
	}
	return rc;
}
[System.Runtime.CompilerServices.SpecialName]
internal IpAddressEntry FirstDnsServerAddress()
{
	// On older systems this returns null without reading the pointer. FirstGatewayAddress,
	// Ipv4Metric and DhcpServerAddress use the same guard.
	if (this.extendedFieldsAvailable) {
		return f(this.ReadIntPtr(FirstDnsServerOffset));
	}
	return null;
}
[System.Runtime.CompilerServices.SpecialName]
internal IpAddressEntry FirstGatewayAddress()
{
	if (this.extendedFieldsAvailable) {
		return f(this.ReadIntPtr(FirstGatewayOffset));
	}
	return null;
}
[System.Runtime.CompilerServices.SpecialName]
internal int Ipv4Metric()
{
	if (this.extendedFieldsAvailable) {
		return this.ReadInt32(Ipv4MetricOffset);
	}
	// Callers cannot tell this 0 apart from a stored metric of 0.
	return 0;
}
[System.Runtime.CompilerServices.SpecialName]
internal System.Net.IPAddress DhcpServerAddress()
{
	if (this.extendedFieldsAvailable) {
		// The address is decoded by v at DhcpServerOffset itself; no pointer is read first.
		return v(DhcpServerOffset);
	}
	return null;
}

};
}

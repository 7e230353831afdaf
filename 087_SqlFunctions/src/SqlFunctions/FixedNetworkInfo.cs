/*
 * Fetches host-wide network parameters from GetNetworkParams into a native buffer and reads its
 * fields by offset. Each text field is a fixed-width region, and its maximum read length is the
 * distance to the next offset. DNS entries come back as IpAddressNode values, and the three flags
 * read true when non-zero. IpHelper creates one instance per query and reads from it.
 */
using nsoftware.Sys.Internal.Public;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class FixedNetworkInfo:NativeStructBase
{

protected override int Size
{
	get{ return FixedNetworkInfo.StructSize;}
}
internal static int HostNameOffset = 0;
/// <summary>
/// Host and domain names each take 128 + 4 = 132 bytes, which puts DomainNameOffset at 132 and
/// DnsServerOffset at 264.
/// </summary>
internal static int DomainNameOffset = FixedNetworkInfo.HostNameOffset + 128 + 4;
internal static int DnsServerOffset = FixedNetworkInfo.DomainNameOffset + 128 + 4;
internal static int FallbackDnsServerOffset = FixedNetworkInfo.DnsServerOffset + StructBase.PTR_SIZE;
internal static int NodeTypeOffset = FixedNetworkInfo.FallbackDnsServerOffset + IpAddressNode.F;
internal static int ScopeIdOffset = FixedNetworkInfo.NodeTypeOffset + 4;
/// <summary>
/// The scope ID region is 256 + 4 = 260 bytes, the maximum length that ScopeId passes.
/// </summary>
internal static int RoutingEnabledOffset = FixedNetworkInfo.ScopeIdOffset + 256 + 4;
internal static int ProxyEnabledOffset = FixedNetworkInfo.RoutingEnabledOffset + 4;
internal static int DnsEnabledOffset = FixedNetworkInfo.ProxyEnabledOffset + 4;
internal static int StructSize = FixedNetworkInfo.DnsEnabledOffset + 4;

internal FixedNetworkInfo()
{
	int size = FixedNetworkInfo.StructSize;
	int rc = IpHelper.GetNetworkParams(this.p, ref size);
	// Return 111 is treated as a buffer that is too small: the buffer is resized to the size
	// written back and queried once more. Other non-zero codes throw.
	if(rc == 111) {
		ReAlloc(size);
		rc = IpHelper.GetNetworkParams(this.p, ref size);
	}
	if(rc != 0) {
		throw new CSystemException(rc);
	}
}

[System.Runtime.CompilerServices.SpecialName]
internal string HostName(){
	return this.ReadCString(FixedNetworkInfo.HostNameOffset, FixedNetworkInfo.DomainNameOffset - FixedNetworkInfo.HostNameOffset);
}

[System.Runtime.CompilerServices.SpecialName]
internal string DomainName(){
	return this.ReadCString(FixedNetworkInfo.DomainNameOffset, FixedNetworkInfo.DnsServerOffset - FixedNetworkInfo.DomainNameOffset);
}

[System.Runtime.CompilerServices.SpecialName]
internal IpAddressNode DnsServerAddress(){
	// The primary entry is reached through the pointer stored at DnsServerOffset.
	return u(this.ReadIntPtr(DnsServerOffset));
}

[System.Runtime.CompilerServices.SpecialName]
internal IpAddressNode FallbackDnsServerAddress(){
	// Unlike DnsServerAddress, this passes the offset itself to r, not a pointer read from it.
	return r(FixedNetworkInfo.FallbackDnsServerOffset);
}

[System.Runtime.CompilerServices.SpecialName]
internal int NodeType(){
	return this.ReadInt32(FixedNetworkInfo.NodeTypeOffset);
}

[System.Runtime.CompilerServices.SpecialName]
internal string ScopeId(){
	return this.ReadCString(FixedNetworkInfo.ScopeIdOffset, FixedNetworkInfo.RoutingEnabledOffset - FixedNetworkInfo.ScopeIdOffset);
}

[System.Runtime.CompilerServices.SpecialName]
internal bool RoutingEnabled(){
	// Any non-zero value counts as enabled, so 1 and 2 both give true.
	return this.ReadInt32(FixedNetworkInfo.RoutingEnabledOffset) != 0;
}

[System.Runtime.CompilerServices.SpecialName]
internal bool ProxyEnabled(){
	return this.ReadInt32(FixedNetworkInfo.ProxyEnabledOffset) != 0;
}

[System.Runtime.CompilerServices.SpecialName]
internal bool DnsEnabled(){
	return this.ReadInt32(FixedNetworkInfo.DnsEnabledOffset) != 0;
}

};
}

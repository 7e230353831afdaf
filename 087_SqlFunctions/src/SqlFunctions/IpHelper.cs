/*
 * Combines IP Helper API calls with the native structure views to release or renew an adapter's
 * address, resolve a host's MAC address, report DNS settings and load adapter lists. Each query
 * builds fresh native views, whose constructors throw CSystemException on a failing return code.
 * The results are turned into strings, NetworkParameters fields or list entries. GetMacAddress
 * relies on LoadAdapters to pick the interface used for neighbor resolution.
 */
using System;
using System.Collections;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using nsoftware.Sys.Internal.Public;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class IpHelper
{
/// <summary>
/// The ref size arguments work both ways: the buffer length goes in, and when the buffer is too
/// small the required length comes back. The AdapterAddresses, AdapterNameTable and
/// FixedNetworkInfo constructors use that returned length to retry once.
/// </summary>
[System.Runtime.InteropServices.DllImport("IPHlpAPI.dll", EntryPoint = "GetNetworkParams", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal static extern int GetNetworkParams(IntPtr p0, ref int p1);
[System.Runtime.InteropServices.DllImport("IPHlpAPI.dll", EntryPoint = "GetAdaptersInfo", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal static extern int GetAdaptersInfo(IntPtr p0, ref int p1);
[System.Runtime.InteropServices.DllImport("IPHlpAPI.dll", EntryPoint = "GetAdaptersAddresses", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal static extern  uint GetAdaptersAddresses(uint p0, uint p1, System.IntPtr p2, System.IntPtr p3, ref uint p4);
[System.Runtime.InteropServices.DllImport("IPHlpAPI.dll", EntryPoint = "IpReleaseAddress", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal static extern  int IpReleaseAddress(System.IntPtr p0);

[System.Runtime.InteropServices.DllImport("IPHlpAPI.dll", EntryPoint = "GetPerAdapterInfo", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal static extern  int GetPerAdapterInfo(int p0, System.IntPtr p1, ref int p2);

[System.Runtime.InteropServices.DllImport("IPHlpAPI.dll", EntryPoint = "IpRenewAddress", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal static extern  int IpRenewAddress(System.IntPtr p0);

[System.Runtime.InteropServices.DllImport("IPHlpAPI.dll", EntryPoint = "SendARP", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal static extern  int SendARP(int p0, int p1, byte[] p2, ref int p3);

[System.Runtime.InteropServices.DllImport("IPHlpAPI.dll", EntryPoint = "ResolveIpNetEntry2", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal static extern  int ResolveIpNetEntry2(System.IntPtr p0, System.IntPtr p1);

[System.Runtime.InteropServices.DllImport("IPHlpAPI.dll", EntryPoint = "GetInterfaceInfo", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal static extern  int GetInterfaceInfo(System.IntPtr p0, ref int p1);



/// <summary>
/// Matching is case-insensitive and by substring. A name that matches at the very start of the
/// entry name is also counted as a match.
/// </summary>
internal static void ReleaseOrRenewAdapter(System.String adapterName, bool release){
	int nRet=0;
	AdapterNameTable ifTable = new AdapterNameTable();
	// A null adapterName throws NullReferenceException here, after the table query but before any
	// release or renew.
	adapterName = adapterName.ToUpper();
	for(int i = 0; i < ifTable.Count(); i++) {
		// Only the first matching entry is acted on. Success returns, a non-zero code throws, and
		// leaving the loop means no name matched.
		if(ifTable.Entries()[i].Name().ToUpper().IndexOf(adapterName, System.StringComparison.Ordinal) >= 0) {
			if(release) {
				nRet = IpHelper.IpReleaseAddress((System.IntPtr)ifTable.Entries()[i]);
			}
			else {
				nRet = IpHelper.IpRenewAddress((System.IntPtr)ifTable.Entries()[i]);
			}
			if(nRet != 0) {
				throw new CSystemException(nRet);
			}
			else {
				return;
			}
		}
	}
	throw new System.Exception("Could not find an adapter matching the given name.");
}
internal static System.String GetMacAddress(System.String host, System.String sourceAddress){
	System.Net.IPAddress ip;
	if(!System.Net.IPAddress.TryParse(host, out ip)) {
		ip = null;
	}
	System.Net.IPAddress ipSrc;
	// A null, empty or unparsable source gives ipSrc null. That means no adapter filtering, and a
	// zero source is passed to the native call.
	if(sourceAddress == null || sourceAddress.Length == 0 || !System.Net.IPAddress.TryParse(sourceAddress, out ipSrc)) {
		ipSrc = null;
	}
	// A host that is not an IP literal is resolved through DNS and the first address returned is
	// used. An empty result throws.
	if(ip == null) {
		IPHostEntry h = Dns.Resolve(host);
		if(h.AddressList.Length == 0) {
			throw new System.Exception("Cannot resolve IP address \"" + host + "\".");
		}
		ip = h.AddressList[0];
	}
	int bufLen = 32;
	byte[] pMacAddr = new byte[bufLen];
	int nRet = 0;
	// On OS major version above 5, the lookup goes through ResolveIpNetEntry2 for either address
	// family. Older systems use SendARP, and only for IPv4.
	if(System.Environment.OSVersion.Version.Major > 5) {
		 ArpRequest sender = new ArpRequest();

		ArrayList adapters = new ArrayList();
		IpHelper.LoadAdapters(adapters, false);
		// With ipSrc null, the first adapter is taken. Otherwise adapters are skipped until the
		// IPv4 or IPv6 address string matching ipSrc's family equals ipSrc's text.
		foreach(AdapterInfo ad in adapters) {
			if(ipSrc != null && ((ipSrc.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !ad.IpAddress.Equals(ipSrc.ToString())) || (ipSrc.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 && !ad.IpV6Address.Equals(ipSrc.ToString())))){
				continue;
			}
			sender.SetInterfaceIndex(unchecked((short) ad.Index));
			break;
		}
		sender.SetDestinationAddress(ip);
		System.IntPtr ptrSrc = System.IntPtr.Zero;
		if(ipSrc != null) {
			ptrSrc = NativeStructBase.m(ipSrc);
		}
		nRet = IpHelper.ResolveIpNetEntry2(sender.p, ptrSrc);

		// The source buffer is freed right after the call and before nRet is checked, so it is
		// released on failure as well.
		if(ptrSrc != System.IntPtr.Zero) {
			Marshal.FreeHGlobal(ptrSrc);
		}
		if(nRet == 0) {
			// On success, bufLen becomes the reported length and that many bytes are copied into
			// pMacAddr.
			bufLen = sender.PhysicalAddressLength();
			System.Array.Copy(sender.PhysicalAddressBytes(),pMacAddr,bufLen);
		}
	}
	else if(ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
		// IPAddress.Address returns the IPv4 address as a long, which is cast to int for SendARP.
		// SendARP fills pMacAddr and updates bufLen through the ref argument.
		int haddr = (int)ip.Address;
		int hsrcaddr = 0;
		if(ipSrc != null) {
			hsrcaddr = (int)ipSrc.Address;
		}
		nRet = IpHelper.SendARP(haddr, hsrcaddr, pMacAddr, ref bufLen);
	}else{
		throw new System.Exception("IPv6 MAC address resolution is only supported in Windows 6 (Vista) and higher.");
	}
	if(nRet != 0) {
		throw new CSystemException(nRet);
	}
	System.Text.StringBuilder macAddress = new System.Text.StringBuilder();
	// Each byte becomes two uppercase hex digits, with a leading 0 for values below 16, and the
	// bytes are joined by hyphens. Bytes 0x00, 0x1A, 0x2B give 00-1A-2B, and a bufLen of 0 gives
	// an empty string.
	if(bufLen > 0) {
		macAddress.Append(string.Format("{0}{1:X}", (pMacAddr[0] < 16 ? "0" : ""), pMacAddr[0]));
		for(int i = 1; i < bufLen; i++) {
			macAddress.Append(string.Format("-{0}{1:X}", (pMacAddr[i] < 16 ? "0" : ""), pMacAddr[i]));
		}
	}
	return macAddress.ToString();
}
internal static System.String GetDnsServerAddress(){
	FixedNetworkInfo networkParams = new FixedNetworkInfo();
	if(networkParams.DnsServerAddress() != null) {
		return networkParams.DnsServerAddress().O().c();
	}
	else if(networkParams.FallbackDnsServerAddress() != null) {
		return networkParams.FallbackDnsServerAddress().O().c();
	}
	return null;
}
internal static NetworkParameters GetNetworkParameters(){
	FixedNetworkInfo networkParams = new FixedNetworkInfo();
	NetworkParameters result = new NetworkParameters();
	result.hostName = networkParams.HostName();
	result.domainName = networkParams.DomainName();
	result.nodeType = networkParams.NodeType();
	IpAddressNode wa = networkParams.DnsServerAddress();
	// With a primary entry, dnsServer comes from it and the join starts at the fallback node
	// itself. Without one, dnsServer comes from the fallback and the join starts at the fallback's
	// L(), so the fallback node is left out.
	if(wa != null) {
		result.dnsServer = wa.O().c();
		wa = networkParams.FallbackDnsServerAddress();
	}else{
		wa = networkParams.FallbackDnsServerAddress();
		if(wa != null) {
			result.dnsServer = wa.O().c();
		}
		wa = wa != null ? wa.L() : null;
	}
	result.otherDNSServers = IpHelper.GetOtherDnsServers(wa);
	result.scopeId = networkParams.ScopeId();
	result.routingEnabled = networkParams.RoutingEnabled();
	result.proxyEnabled = networkParams.ProxyEnabled();
	result.dnsEnabled = networkParams.DnsEnabled();
	return result;
}

internal static void LoadAdapters(System.Collections.IList adapters, bool legacy){
	// The AdapterAddresses path runs when the OS major version is above 4 and legacy is false. In
	// both branches, the list is cleared only after the native query returns, so a query that
	// throws leaves the list unchanged.
	if(System.Environment.OSVersion.Version.Major > 4 && !legacy) {
		AdapterAddresses ai = new AdapterAddresses();
		adapters.Clear();
		for(AdapterAddresses ai2 = ai; ai2 != null; ai2 = ai2.Next()) {
			adapters.Add(AdapterInfoConverter.X(ai2));
		}
	}else{
		AdapterInfoNode y = new AdapterInfoNode();
		adapters.Clear();
		for(AdapterInfoNode y2 = y; y2 != null; y2 = y2.a()) {
			adapters.Add(AdapterInfoConverter.X(y2));
		}
	}
}
internal static System.String GetOtherDnsServers(IpAddressNode node){
	return IpHelper.JoinAddressList(node, true);
}
internal static System.String JoinAddressList(IpAddressNode node, bool includeFirst){
	// A null node, or one with a zero pointer, gives an empty string.
	if(node == null || node.p == System.IntPtr.Zero) {
		return "";
	}
	System.Text.StringBuilder sa = new System.Text.StringBuilder();
	if(includeFirst && node.O() != null) {
		sa.Append(node.O().c());
	}
	// The walk stops when L() is null or when L() points at the current node's memory. Nodes whose
	// O() is null are skipped, and the others are separated by spaces. For nodes A, B, C this
	// gives "A B C" with includeFirst true and "B C" with false.
	while(node.L() != null && node.L().p != node.p) {
		node = node.L();
		if(node.O() != null) {
			if(sa.Length > 0) {
				sa.Append(" ");
			}
			sa.Append(node.O().c());
		}
	}
	return sa.ToString();
}

};
}

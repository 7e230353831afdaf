// Stand-in for nsoftware.Sys.Internal.Public.CDNSAPIDLL (the Windows DnsQuery API), written on
// System.Net.Dns. Only the members that the drivers call; .NET resolves addresses only, so A and
// AAAA records are answered and other record types raise NotSupportedException.
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

namespace nsoftware.Sys.Internal.Public
{
	public static class CDNSAPIDLL
	{
		public delegate void DNSEntryCallback(string name, int type, int ttl, int size, string section, string extra1, string extra2, ArrayList fields);

		private const int TypeA = 1;
		private const int TypeAAAA = 28;

		/// <summary>Reports each record of the answer section to the callback.</summary>
		public static void GetDNSRecords(string name, int recordType, DNSEntryCallback callback)
		{
			if (recordType != TypeA && recordType != TypeAAAA)
			{
				throw new NotSupportedException("DNS record type " + recordType + " cannot be queried on this system.");
			}
			AddressFamily family = recordType == TypeA ? AddressFamily.InterNetwork : AddressFamily.InterNetworkV6;
			foreach (IPAddress address in Dns.GetHostAddresses(name))
			{
				if (address.AddressFamily != family)
				{
					continue;
				}
				byte[] bytes = address.GetAddressBytes();
				callback(name, recordType, 0, bytes.Length, "answer", null, null, new ArrayList { address.ToString() });
			}
		}
	}
}

/*
 * Static wrapper that hands a hostname, record type and callback to CDNSAPIDLL.GetDNSRecords.
 */
using nsoftware.Sys.Internal.Public;

namespace ODataProvider
{
	internal sealed class DnsLookup
	{
		public static void LookupRecords(string hostname, int type, CDNSAPIDLL.DNSEntryCallback callback)
		{
			CDNSAPIDLL.GetDNSRecords(hostname, type, callback);
		}
	}
}

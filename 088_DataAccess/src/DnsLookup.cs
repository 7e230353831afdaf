/*
 * Hands a DNS query for a name and record type, with its callback, to CDNSAPIDLL.GetDNSRecords.
 */
using nsoftware.Sys.Internal.Public;

namespace DataAccess
{
	internal sealed class DnsLookup
	{
		public static void QueryRecords(string name, int recordType, CDNSAPIDLL.DNSEntryCallback callback)
		{
			CDNSAPIDLL.GetDNSRecords(name, recordType, callback);
		}
	}
}

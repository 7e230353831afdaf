namespace DataAccess
{
	internal static partial class StringUtil2
	{
		// The two arrays one after the other: StreamTransport's two-byte length before a DNS message (090's twin TcpDnsChannel
		// calls bD(hA(length, 2), data) there) and TlsHandshake's renegotiation_info, the client's verify data then the server's.
		public static byte[] GS(byte[] first, byte[] second)
		{
			byte[] result = new byte[first.Length + second.Length];
			System.Buffer.BlockCopy(first, 0, result, 0, first.Length);
			System.Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
			return result;
		}
	}
}

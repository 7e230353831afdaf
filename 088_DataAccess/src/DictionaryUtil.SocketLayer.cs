namespace DataAccess
{
	/// <summary>
	/// DictionaryUtil's names for the socket layer and the protocol classes' waits: V(lock, ms) waits up to so many
	/// milliseconds on the lock ("polls for 1 ms and then waits on syncRoot for up to 10 ms", TcpSocket; FtpClient,
	/// TcpListenerBase and OAuthAuthorizer wait 20 ms in their loops), n() the running thread (TcpSocket's WorkerThread;
	/// FtpClient and OAuthAuthorizer compare it with their event thread), b(host, ipv6) a host's address of the IPv6 or IPv4
	/// family (TcpSocket's dual-stack trial binds and connects to them; a literal address is taken as it is, a host without
	/// one of that family fails, and the trial falls back).
	/// </summary>
	internal static partial class DictionaryUtil
	{
		public static void V(object syncRoot, int milliseconds) { LockHelper.f(syncRoot, milliseconds); }

		public static System.Threading.Thread n() { return System.Threading.Thread.CurrentThread; }

		public static System.Net.IPAddress b(string host, bool ipv6)
		{
			System.Net.IPAddress address;
			if (System.Net.IPAddress.TryParse(host, out address))
			{
				return address;
			}
			System.Net.Sockets.AddressFamily family = ipv6 ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork;
			foreach (System.Net.IPAddress candidate in System.Net.Dns.GetHostAddresses(host))
			{
				if (candidate.AddressFamily == family)
				{
					return candidate;
				}
			}
			throw new EdiException(102, "No " + (ipv6 ? "IPv6" : "IPv4") + " address for " + host + ".");
		}
	}
}

namespace DataAccess
{
	/// <summary>
	/// The helpers' Java-style names that SecureServer calls, one line each over their own: a table's count, its
	/// keys (CloseAllConnections reads each connection by key) and put (a new connection under its id), a host name's
	/// addresses (the allowed and blocked client lists compare them with the client's address), a list split at a
	/// separator (the client lists at ","), a text's bytes in an encoding (SendEncodedText), the time in milliseconds (a
	/// connection id), a list item's removal (pendingRemovals) and a copy of a setting request (a negotiated-cipher setting
	/// handed on to the connection its alias names).
	/// </summary>
	internal static partial class DictionaryUtil
	{
		public static int count(System.Collections.ICollection table) { return k(table); }

		public static System.Collections.IEnumerator iterator(System.Collections.IDictionary table) { return h(table); }

		public static void put(System.Collections.IDictionary table, object key, object value) { h(table, key, value); }

		public static System.Net.IPAddress[] getResolvedHostAddresses(string host) { return System.Net.Dns.GetHostAddresses(host); }

		/// <summary>TcpListenerBase's local address and port of its listening socket (GetConnectionTimeout and GetIdleTimeout
		/// read the local host and port; while listening, from the bound socket), as getHostAddress/getPort the remote.</summary>
		public static string D(System.Net.Sockets.Socket socket) { return ((System.Net.IPEndPoint)socket.LocalEndPoint).Address.ToString(); }

		public static int T(System.Net.Sockets.Socket socket) { return ((System.Net.IPEndPoint)socket.LocalEndPoint).Port; }

		/// <summary>TcpListenerBase's default host (FallbackToHost, no host set): this machine's name (GetLocalHostName, the SMTP client's default HELO name), which its bind resolves.</summary>
		public static string R() { return GetLocalHostName(); }
	}

	internal partial class ChannelBase
	{
		/// <summary>The enabled cipher suites: TcpListenerBase.SetActive checks b(V(), Ki()) where SecureServer's SetActive checks
		/// checkSSLSettings(getSslContext(), getSSLEnabledCipherSuites()); ResponseSink2 copies Ki() to its data connection.</summary>
		public string Ki() { return getSSLEnabledCipherSuites(); }
	}

	internal static partial class StringUtil2
	{
		public static string[] tokenize(string text, string separators) { return M(text, separators, true); }

		public static byte[] encode(string text, string charset) { return EncodeString(text, charset); }
	}

	internal static partial class ArrayUtil
	{
		public static long currentTimeMillis() { return o(); }
	}

	internal partial class ObjectList2
	{
		public void removeItem(object item) { Remove(item); }
	}

	internal sealed partial class SettingRequest
	{
		public SettingRequest fetchClone() { return (SettingRequest)MemberwiseClone(); }
	}
}

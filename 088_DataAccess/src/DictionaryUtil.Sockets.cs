namespace DataAccess
{
	/// <summary>
	/// DictionaryUtil's names of the servers and the SSH/FTP components, each as its callers use it: the remote
	/// address and port of an accepted socket (SecureServer's getHostAddress/getPort before OnAccepting, the FTP data
	/// connections' J/f), get a table's value (SecureServer's connections by id, as Y), PulseAll waking a lock's waiters.
	/// </summary>
	internal static partial class DictionaryUtil
	{
		public static string getHostAddress(System.Net.Sockets.Socket socket) { return ((System.Net.IPEndPoint)socket.RemoteEndPoint).Address.ToString(); }

		public static int getPort(System.Net.Sockets.Socket socket) { return ((System.Net.IPEndPoint)socket.RemoteEndPoint).Port; }

		public static string J(System.Net.Sockets.Socket socket) { return getHostAddress(socket); }

		public static int f(System.Net.Sockets.Socket socket) { return getPort(socket); }

		public static object get(System.Collections.IDictionary table, object key) { return Y(table, key); }

		public static void PulseAll(object syncRoot) { LockHelper.f(syncRoot); }
	}

	internal static partial class StringUtil2
	{
		/// <summary>A number's four big-endian bytes (XmppClient's iq ids are the hex of its counter's, as Tx).</summary>
		public static byte[] xM(int value) { return Tx(value); }

		/// <summary>The big-endian number in count bytes at an offset (the DNS TCP length, OFTP's 3-byte length), as C.</summary>
		public static int k(byte[] data, int offset, int count) { return C(data, offset, count); }

		/// <summary>Whether a list holds a value (SshTransport's peer KEX names hold "ext-info-c"; FtpClient's ignorable reply codes).</summary>
		public static bool Gw(object[] items, object value)
		{
			foreach (object item in items ?? new object[0])
			{
				if (object.Equals(item, value)) return true;
			}
			return false;
		}

		/// <summary>A length rounded up to a multiple of the block size (SshTransport's packet length before padding).</summary>
		public static int GG(int length, int blockSize) { return blockSize <= 0 ? length : (length + blockSize - 1) / blockSize * blockSize; }
	}

	internal partial class EmptyBytes
	{
		/// <summary>The local line end as bytes (SftpFileSystem's text-mode transfers turn the remote line ends into it).</summary>
		public static readonly byte[] r = System.Text.Encoding.ASCII.GetBytes(System.Environment.NewLine);
	}
}

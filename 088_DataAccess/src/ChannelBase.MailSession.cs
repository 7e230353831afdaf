namespace DataAccess
{
	/// <summary>
	/// ChannelBase under MailSession's readable names, at the places where its short-named twins call the engine:
	/// StoreError keeps an error for the action's end as OftpSession's SetLastError does (vQ; MailSession keeps a refused
	/// recipient's error and goes on, and reads it back as pendingError in RunAction's finally, where OftpSession2 tests O),
	/// CompleteAction is us and Interrupt uI (at the same places of RunAction).
	/// </summary>
	internal partial class ChannelBase
	{
		public void StoreError(System.Exception error) { vQ(error); }

		protected internal EdiException pendingError { get { return O; } }

		public void CompleteAction() { us(); }

		public void Interrupt() { uI(); }

		/// <summary>A coded status (TcpTransport, the DNS client's TCP transport, overrides it with nothing; StreamConnection
		/// declares and raises its own for its subclasses); the socket layer raises none.</summary>
		public virtual void OnStatus(int code, string message) { }
	}

	internal static partial class DictionaryUtil
	{
		/// <summary>The local host's name (the SMTP client's HELO name when none is set), as 087's UdpSocketChannel reads it.</summary>
		public static string GetLocalHostName() { return System.Net.Dns.GetHostName(); }
	}

	/// <summary>The store settings a certificate names (CertificateHandle: the keys StoreType, Store, StorePassword and
	/// Subject, and whether they are given); implemented by it alone, read by no caller here.</summary>
	internal interface IStoreKeys
	{
		string[] f();

		bool L();
	}

	/// <summary>A result that pages by a next-page token (PageProvider, QueryFailoverReader, ClientPagingCursor). Each of them
	/// takes the token as IErrorNotifier.NotifyError (QueryFailoverReader names its parameter rNextToken and hands it to the
	/// two paging kinds), so SetNextPage, AnalyticsRequestHandler's call, is that.</summary>
	internal interface IKeyTracked
	{
	}

	internal static class KeyTrackedNames
	{
		public static void SetNextPage(this IKeyTracked result, string token) { ((IErrorNotifier)result).NotifyError(token); }
	}
}

namespace DataAccess
{
	/// <summary>The owner of a SyslogClient (its events): y a message received (facility and severity with their names,
	/// the timestamp, host name and text, whether it parsed, the raw bytes and the sender), and LogSession's lines of its TCP
	/// part: NW a line at a level, Nc a coded line, tG and tI a line of a host, u and e the bytes of a host (LogSession's
	/// LogBytes and LogBytesTagged), Kd a line at a level with no host. Its one caller each; no class implements it here.</summary>
	internal interface ILogSink2
	{
		void y(int facility, string facilityName, int severity, string severityName, string timestamp, string hostname, string message, bool parsed, byte[] data, string address, int port);

		void NW(string host, int port, int level, string message);

		void Nc(string host, int port, int code, string message);

		void tG(string host, int port, string message);

		void tI(string host, int port, string message);

		void u(string host, int port, byte[] data, string tag, string note, string extra, bool[] flags);

		void e(string host, int port, byte[] data, string tag, string note, string extra, bool[] flags);

		void Kd(int level, string message);
	}
}

namespace DataAccess
{
	/// <summary>
	/// ChannelBase's members that TcpListenerBase, SecureServer and XmppClient call: the component's socket under the
	/// name its callers use (087's bdr and 089's BlockingPolicy at the same places: the local host handed on as it is set,
	/// and, in 087's HttpClientCore, the read length as in ImapClient's TraceSwitch.sr), the TLS settings check that both
	/// listeners run before they bind, and an int setting that XmppClient and FTPServer set.
	/// </summary>
	internal partial class ChannelBase
	{
		// 087's bdr / 089's BlockingPolicy: the component's socket (TcpListenerBase.eI hands it the local host, SecureServer's
		// DefaultTimeout its blocking mode), made as ChannelBase's connect makes it.
		protected internal TcpSocket TraceSwitch { get { return Connection(); } }

		// SecureServer.SetActive's name for TcpListenerBase's ((EmptyBytes)this).V(): whether the internal TLS engine is used.
		public bool getSslContext() { return V(); }

		// TcpListenerBase.SetActive's b(V(), Ki()) where SecureServer.SetActive calls checkSSLSettings (087's ConnectionHost.k
		// and 089's ProtocolEngine.TJ are not written; the callers settle it).
		public static void b(bool useInternalApi, string cipherSuites) { checkSSLSettings(useInternalApi, cipherSuites); }

		// The check before a TLS listener binds (the callers settle it): a restricted list of enabled cipher suites (not "" or
		// "*") needs the internal engine, as the platform's (ChannelBase's SslStream layer) applies no list.
		public static void checkSSLSettings(bool useInternalApi, string cipherSuites)
		{
			string suites = cipherSuites == null ? "" : cipherSuites.Trim();
			if (!useInternalApi && suites.Length > 0 && suites != "*")
			{
				throw new EdiException(278, "SSLEnabledCipherSuites requires UseInternalSecurityAPI.");
			}
		}

		// An int setting that XmppClient's Initialize and FTPServer's constructor set to 2 (089's XmppAgent sets its cfa there);
		// the callers show only its type, and nothing reads it.
		protected internal int H;
	}
}

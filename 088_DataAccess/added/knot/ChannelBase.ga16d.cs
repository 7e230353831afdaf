namespace DataAccess
{
	/// <summary>
	/// ChannelBase's members that TcpListenerBase, SecureServer and XmppClient call (ga16d): the component's socket under the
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

		// The check before a TLS listener binds (the callers settle it): the enabled cipher suites, a comma-separated list of
		// TLS cipher suite names ("" or "*": all), must each name a suite (System.Net.Security.TlsCipherSuite); both engines
		// take the same names, so the engine flag changes nothing here.
		public static void checkSSLSettings(bool useInternalApi, string cipherSuites)
		{
			if (cipherSuites == null || cipherSuites.Trim().Length == 0 || cipherSuites.Trim() == "*")
			{
				return;
			}
			foreach (string name in cipherSuites.Split(','))
			{
				string suite = name.Trim();
				if (suite.Length > 0 && !System.Enum.TryParse<System.Net.Security.TlsCipherSuite>(suite, true, out _))
				{
					throw new EdiException(278, "Unsupported cipher suite: " + suite);
				}
			}
		}

		// An int setting that XmppClient's Initialize and FTPServer's constructor set to 2 (089's XmppAgent sets its cfa there);
		// the callers settle only its type, and nothing reads it yet.
		protected internal int H;
	}
}

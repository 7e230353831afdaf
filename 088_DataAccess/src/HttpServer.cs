namespace DataAccess
{
	/// <summary>
	/// The local callback server of OAuthRedirectHandler, held by no part: a SecureServer, as HttpGetHandler, the
	/// callback listener of OAuthAuthorizer, is one, and as 087's OAuthCallbackListener (SqlFunctions.OAuthCallback.cs) drives its own
	/// in the same steps. Its names as OAuthRedirectHandler calls them: Y the TLS start mode (3 none, 1 implicit before the
	/// certificate of an https callback URL is loaded; ChannelBase's nP), l the most bytes one delivery holds and C line
	/// mode (HttpGetHandler's constructor sets Wt(65536) and nA(true)), D listening on or off, h stop listening, b one wait
	/// cycle (OAuthFlow pumps it while the handler waits for the browser, as OAuthAuthorizer pumps uA), x(port) and a() the
	/// local port (the callback URL is http://127.0.0.1:port/; read as ChannelBase's, as OAuthAuthorizer reads its server's,
	/// since SecureServer's GetIdleTimeout and GetConnectionTimeout are its time-outs), T and M the local host, x() whether it listens, x(type,
	/// store, password, subject) the TLS certificate, R a setting ("Name" reads, "Name=value" sets) and f the text sent to a
	/// connection. The server's events reach its owner's IHttpServerEvents.
	/// </summary>
	internal sealed class HttpServer : SecureServer
	{
		private readonly IHttpServerEvents events;

		public HttpServer(object owner) : base(owner, null)
		{
			events = owner as IHttpServerEvents;
		}

		public void Y(int mode) { nP(mode); }
		public void l(int length) { Wt(length); }
		public void C(bool value) { nA(value); }
		public void D(bool active) { SetActive(active); }
		public void h() { SetActive(false); }
		public void b() { uA(); }
		public void x(int port) { em(port); }
		public int a() { return ((ChannelBase)this).GetIdleTimeout(); }
		public void T(string host) { eI(host); }
		public string M() { return ((ChannelBase)this).GetConnectionTimeout(); }
		public bool x() { return IsListening(); }
		public void x(int type, byte[] store, string password, string subject) { setSSLCertificate(new CertificateHandle(type, store, password, subject)); }
		public string R(string setting) { return Qj(setting); }
		public void f(string connectionId, string text) { SendText(connectionId, text); }

		protected internal override void OnAccepting(string clientIpAddress, int clientPort, bool[] accept)
		{
			if (events != null)
			{
				events.OnStatusReceived(clientIpAddress, clientPort, accept);
			}
		}

		protected internal override void OnClosing(string id, int code, string description)
		{
			if (events != null)
			{
				events.OnConnectionOpened(id, code, description);
			}
		}

		protected internal override void OnDataSent(string id, byte[] data, bool complete)
		{
			if (events != null)
			{
				events.OnDataReceived(id, data, complete);
			}
		}

		protected internal override void OnDisconnected(string id, int code, string description)
		{
			if (events != null)
			{
				events.OnConnectionClosed(id, code, description);
			}
		}

		public override void OnClosed(string id)
		{
			if (events != null)
			{
				events.OnRequestStarted(id);
			}
		}
	}
}

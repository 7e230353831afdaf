using System;
using System.Net;
using System.Net.Http;

namespace DataAccess
{
	/// <summary>
	/// The proxy, firewall, timeout and retry options and the plain GET that VersionChecker's CheckRequest sets and sends on a
	/// ProxyRequestBuilder, under the short names it calls: the same options in the same order as 087's HttpRequestBuilder
	/// (Host.cs), which its twin reporter calls (XB/XX/d/XQ/XP/XF/s/i/z/XN/a/m/Xz/cX).
	/// </summary>
	internal partial class HttpDownloader
	{
		private int timeoutSeconds = 60, retries, proxyPort, proxyScheme, proxyCredentials, firewallPort, firewallType;
		private string proxyServer = "", proxyUser = "", proxyPassword = "", firewallHost = "", firewallUser = "", firewallPassword = "";

		// CheckRequest: timeout (seconds), retries, proxy server and port, proxy auth scheme (3 "none"), user then password.
		public void pl(int seconds) { timeoutSeconds = seconds; }
		public void o(int count) { retries = count; }
		public void f(string server, int port) { proxyServer = server ?? ""; proxyPort = port; }
		public void pB(int scheme) { proxyScheme = scheme; }
		public void pn(string value) { if (proxyCredentials++ == 0) { proxyUser = value ?? ""; } else { proxyPassword = value ?? ""; } }
		// CheckRequest's proxy SSL type: HttpClient negotiates TLS through the proxy itself (087's XF keeps nothing either).
		public void pt(int sslType) { }
		// CheckRequest's firewall: reset, host, port, user, password, type (1 tunnel, 2 SOCKS4, 3 SOCKS5).
		public void l() { firewallHost = firewallUser = firewallPassword = ""; firewallPort = 0; firewallType = 0; }
		public void l(string host) { firewallHost = host ?? ""; }
		public void C(int port) { firewallPort = port; }
		public void h(string user) { firewallUser = user ?? ""; }
		public void D(string password) { firewallPassword = password ?? ""; }
		public void g(int type) { firewallType = type; }

		// CheckRequest's send: a GET of the check URL through the proxy or firewall, retried as set (087's cX).
		public void pv(string address)
		{
			for (int attempt = 0; ; attempt++)
			{
				try
				{
					IWebProxy proxy = Proxy();
					using (HttpClient http = new HttpClient(new SocketsHttpHandler { Proxy = proxy, UseProxy = proxy != null }) { Timeout = TimeSpan.FromSeconds(timeoutSeconds > 0 ? timeoutSeconds : 60) })
					using (HttpResponseMessage response = http.GetAsync(address).GetAwaiter().GetResult())
					{
						response.EnsureSuccessStatusCode();
						return;
					}
				}
				catch (Exception) when (attempt < retries)
				{
				}
			}
		}

		// 087's HttpRequestBuilder.Proxy and HttpClientSession.Firewall; the bypass list is the "ProxyExceptionsList" setting (pa).
		private IWebProxy Proxy()
		{
			WebProxy firewall = HttpFirewall.Proxy(firewallHost, firewallType, firewallPort, firewallUser, firewallPassword);
			if (firewall != null)
				return firewall;
			if (proxyServer.Length == 0)
				return null;
			string exceptions;
			settings.TryGetValue("ProxyExceptionsList", out exceptions);
			WebProxy proxy = new WebProxy(proxyServer, proxyPort > 0 ? proxyPort : 80) { BypassList = (exceptions ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries) };
			if (proxyUser.Length > 0 && proxyScheme != 3)
				proxy.Credentials = new NetworkCredential(proxyUser, proxyPassword);
			return proxy;
		}
	}

	// 087's HttpClientSession.Firewall, shared by HttpDownloader, CredentialRetriever and LegacyBase's storage client: the
	// firewall of that type (1 tunnel, 2 SOCKS4, 3 SOCKS5) at host and port (80 for a tunnel, else 1080, when 0) with its
	// credentials when a user is set; null when no host or type is set
	internal static class HttpFirewall
	{
		internal static WebProxy Proxy(string host, int type, int port, string user, string password)
		{
			if (host.Length == 0 || type <= 0)
				return null;
			string kind = type == 2 ? "socks4" : type == 3 ? "socks5" : "http";
			WebProxy firewall = new WebProxy(new Uri(kind + "://" + host + ":" + (port > 0 ? port : type == 1 ? 80 : 1080)));
			if (user.Length > 0)
				firewall.Credentials = new NetworkCredential(user, password);
			return firewall;
		}
	}
}

using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;

namespace SqlFunctions
{
	// Members as the callers named on each member call them.

	internal partial class AppConstants
	{
		/// <summary>The provider's name that the script log is tagged with (ErrorLogger.LogTag), as 090's ErrorLogger.defaultCategory
		/// reads ProviderSettings.DefaultProviderName, AppConstants' twin; the product's name, which ConnectionDefaults holds.</summary>
		public static string R = ConnectionDefaults.eln;

		/// <summary>The built-in default of a host setting that the profile file does not give (RequestHost): none, as 090's
		/// twin ProviderSettings.ResolveName gives null for any name.</summary>
		public static string O(string name) { return null; }
	}

	/// <summary>The process-wide settings of the security layer (RequestHost: new SecurityLogger().b("UseManagedSecurityAPI=x")):
	/// b applies one "Name=value" setting through ProviderCore.ApplyConfigString, whose UseManagedSecurityAPI sets the static
	/// usePlatformSecurity, as 088's and 089's request configs hand the same text to their components.</summary>
	internal sealed class SecurityLogger : ProviderCore
	{
		public SecurityLogger() : base(new object()) { }

		public string b(string setting) { return this.ApplyConfigString(setting); }
	}

	/// <summary>
	/// The HTTP request of the usage report (TelemetryReporter.ProxyCheckSender), over HttpClient, like 088's twin
	/// ProxyRequestBuilder (an HttpDownloader) that VersionChecker calls in the same steps: XB the time-out in seconds, XX the
	/// retries, d the proxy server and port, XQ its scheme (0 basic, 1 digest, 2 proprietary, 3 none, 4 NTLM, 5 negotiate;
	/// .NET answers the challenge with the credentials, none for 3), XP the proxy user on its first call and its password on a second (both twins pass the user, then the password), XF the proxy's SSL type (.NET tunnels https through the proxy itself), Xz a "Name=value" setting
	/// (ProxyExceptionsList: hosts that bypass the proxy, ';' or ',' separated), s a new firewall, i/z/XN/a its host, port,
	/// user and password, m its type (0 none, 1 tunnel, 2 SOCKS4, 3 SOCKS5; a firewall is the connection's way out, in place
	/// of the proxy), cX a GET of the URL, a failure thrown to the caller.
	/// </summary>
	internal sealed class HttpRequestBuilder
	{
		private int timeoutSeconds = 60, retries, proxyPort, proxyScheme, proxyCredentials, firewallPort, firewallType;
		private string proxyServer = "", proxyUser = "", proxyPassword = "", firewallHost = "", firewallUser = "", firewallPassword = "";
		private string[] bypass = new string[0];

		public void XB(int seconds) { timeoutSeconds = seconds; }
		public void XX(int count) { retries = count; }
		public void d(string server, int port) { proxyServer = server ?? ""; proxyPort = port; }
		public void XQ(int scheme) { proxyScheme = scheme; }
		public void XP(string value) { if (proxyCredentials++ == 0) { proxyUser = value ?? ""; } else { proxyPassword = value ?? ""; } }
		public void XF(int sslType) { }
		public void s() { firewallHost = firewallUser = firewallPassword = ""; firewallPort = 0; firewallType = 0; }
		public void i(string host) { firewallHost = host ?? ""; }
		public void z(int port) { firewallPort = port; }
		public void XN(string user) { firewallUser = user ?? ""; }
		public void a(string password) { firewallPassword = password ?? ""; }
		public void m(int type) { firewallType = type; }

		public string Xz(string setting)
		{
			int eq = setting == null ? -1 : setting.IndexOf('=');
			if (eq > 0 && setting.Substring(0, eq).Trim().Equals("ProxyExceptionsList", StringComparison.OrdinalIgnoreCase))
			{
				bypass = setting.Substring(eq + 1).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
			}
			return "";
		}

		public void cX(string url)
		{
			for (int attempt = 0; ; attempt++)
			{
				try
				{
					IWebProxy proxy = Proxy();
					using (HttpClient client = new HttpClient(new SocketsHttpHandler { Proxy = proxy, UseProxy = proxy != null }) { Timeout = TimeSpan.FromSeconds(timeoutSeconds > 0 ? timeoutSeconds : 60) })
					using (HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult())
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

		private IWebProxy Proxy()
		{
			if (firewallHost.Length > 0 && firewallType > 0)
			{
				return HttpClientSession.Firewall(firewallType, firewallHost, firewallPort, firewallUser, firewallPassword);
			}
			if (proxyServer.Length == 0)
			{
				return null;
			}
			WebProxy proxy = new WebProxy(proxyServer, proxyPort > 0 ? proxyPort : 80) { BypassList = bypass };
			if (proxyUser.Length > 0 && proxyScheme != 3)
			{
				proxy.Credentials = new NetworkCredential(proxyUser, proxyPassword);
			}
			return proxy;
		}
	}

	internal partial class CacheManager
	{
		/// <summary>The folder of the connection's files (the sync status file: SqlFunctions.SyncStatus.cs), its connection's working
		/// directory (Location, else the process's), as 089's StatusTable reads connection.GetWorkingDirectoryPath() at the same place.</summary>
		public string GetWorkingDirectory() { return this.connection.GetWorkingDirectoryPath(); }
	}

	internal partial class ProviderConnection2
	{
		internal string GetWorkingDirectoryPath() { return this.GetWorkingDirectory(); }
	}

	internal abstract partial class ByteWriterBase
	{
		/// <summary>A failure of a write, thrown as the writer's I/O error (ByteArrayWriter.Write hands its buffer's exception
		/// here, as a stream's write reports it).</summary>
		protected void ReportError(Exception error) { throw new IOException(error.Message, error); }
	}
}

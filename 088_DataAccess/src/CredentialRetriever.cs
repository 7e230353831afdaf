using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

namespace DataAccess
{
	/// <summary>
	/// The S3 client of S3ObjectDownloader, held by no part, following 087's HttpClientSession (087_SqlFunctions/src/SqlFunctions/HttpClientSession.cs, the
	/// client of 087's S3TokenStore, S3ObjectDownloader's twin, which sets it in the same steps) over the AWS SDK, under
	/// 088's names: D/r the bucket, E/j https, h/X, b/s, i/f, f/G, T/H the firewall, DD/L the proxy's auto-detection,
	/// Du/O the proxy's auth scheme (set at the place where 087 sets ProxyAuthScheme), DG/rt the proxy's SSL type, Dx/rr,
	/// Db/rv, Dy/m, DK/rW the proxy, Dh/rX the time-out, DP/rp the service, Df/rq a setting, q/j the instance's region,
	/// Dc/rs the region, Di/rH a download and o/e its bytes. The credentials are the EC2 instance role's as the SDK gives
	/// them (UseEC2RoleCreds, the only credentials the caller sets); a missing object is error 600, as 087's callers read it.
	/// </summary>
	internal sealed class CredentialRetriever
	{
		private readonly ITransferEvents owner;
		private readonly Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private string bucket = "", region = "", service = "AMAZON_S3";
		private string firewallHost = "", firewallUser = "", firewallPassword = "";
		private int firewallPort, firewallType;
		private string proxyServer = "", proxyAuthScheme = "", proxyUser = "", proxyPassword = "";
		private int proxyPort;
		private bool proxyAutoDetect;
		private int timeout = 60000;
		private bool useSsl = true;
		private byte[] received = new byte[0];
		private AmazonS3Client client;

		public CredentialRetriever(object owner)
		{
			this.owner = owner as ITransferEvents;
		}

		public void D(string value) { bucket = value ?? ""; }
		public void E(bool ssl) { useSsl = ssl; }
		public void h(string host) { firewallHost = host ?? ""; }
		/// <summary>The firewall's type: TUNNEL, SOCKS4 or SOCKS5 (the FirewallType values besides NONE).</summary>
		public void b(string type) { firewallType = Array.IndexOf(new[] { "NONE", "TUNNEL", "SOCKS4", "SOCKS5" }, (type ?? "").ToUpperInvariant()); }
		public void i(string user) { firewallUser = user ?? ""; }
		public void f(string password) { firewallPassword = password ?? ""; }
		public void T(int port) { firewallPort = port; }
		public void DD(bool autoDetect) { proxyAutoDetect = autoDetect; }
		public void Du(string scheme) { proxyAuthScheme = scheme ?? ""; }
		/// <summary>The proxy's SSL type: .NET's proxy tunnels https requests itself, so it changes nothing.</summary>
		public void DG(string type) { }
		public void Dx(string server) { proxyServer = server ?? ""; }
		public void Db(string user) { proxyUser = user ?? ""; }
		public void Dy(string password) { proxyPassword = password ?? ""; }
		public void DK(int port) { proxyPort = port; }
		public void Dh(int milliseconds) { timeout = milliseconds; }
		public void DP(string value) { service = value ?? ""; }
		public void Dc(string value) { region = value ?? ""; }

		/// <summary>A setting "Name=value" kept (a name alone reads its value back).</summary>
		public string Df(string setting)
		{
			string text = setting ?? "";
			int eq = text.IndexOf('=');
			if (eq < 0)
			{
				string value;
				return options.TryGetValue(text.Trim(), out value) ? value : "";
			}
			options[text.Substring(0, eq).Trim()] = text.Substring(eq + 1);
			return "";
		}

		/// <summary>The region of the EC2 instance the client runs on, as the SDK reads it from the instance metadata.</summary>
		public string q()
		{
			Amazon.RegionEndpoint endpoint = Amazon.Util.EC2InstanceMetadata.Region;
			return endpoint == null ? "" : endpoint.SystemName;
		}

		/// <summary>The bytes of the last download.</summary>
		public byte[] o() { return received; }

		/// <summary>Downloads an object of the bucket.</summary>
		public void Di(string path)
		{
			try
			{
				using (GetObjectResponse response = Client().GetObjectAsync(bucket, path).GetAwaiter().GetResult())
				using (MemoryStream bytes = new MemoryStream())
				{
					response.ResponseStream.CopyTo(bytes);
					received = bytes.ToArray();
					if (owner != null)
					{
						owner.OnInfo((int)response.HttpStatusCode, (int)response.HttpStatusCode + " OK");
					}
				}
			}
			catch (AmazonS3Exception ex)
			{
				int status = (int)ex.StatusCode;
				if (owner != null)
				{
					owner.OnWarning(status, status + " " + ex.Message, ex.Message);
				}
				throw new EdiException(status == 404 ? 600 : status, "HTTP protocol error. " + status + " " + ex.Message);
			}
		}

		/// <summary>The SDK's S3 client: the EC2 instance role's credentials (through the firewall when asked), the region set.</summary>
		private AmazonS3Client Client()
		{
			if (client != null)
			{
				return client;
			}
			AmazonS3Config config = new AmazonS3Config();
			if (region.Length > 0)
			{
				config.RegionEndpoint = Amazon.RegionEndpoint.GetBySystemName(region);
			}
			config.UseHttp = !useSsl;
			config.Timeout = TimeSpan.FromMilliseconds(timeout <= 0 ? 60000 : timeout);
			config.HttpClientFactory = new HandlerFactory(this);
			bool throughFirewall = string.Equals(Df("UseFirewallForEC2CredsRetrieval"), "true", StringComparison.OrdinalIgnoreCase);
			AWSCredentials credentials = throughFirewall ? new InstanceProfileAWSCredentials(Proxy()) : new InstanceProfileAWSCredentials();
			client = new AmazonS3Client(credentials, config);
			return client;
		}

		private sealed class HandlerFactory : HttpClientFactory
		{
			private readonly CredentialRetriever owner;
			public HandlerFactory(CredentialRetriever owner) { this.owner = owner; }
			public override HttpClient CreateHttpClient(IClientConfig clientConfig) { return new HttpClient(owner.Handler()); }
		}

		/// <summary>The firewall when one is set (tunnel, SOCKS4, SOCKS5), else the proxy server, else the system's when asked.</summary>
		private IWebProxy Proxy()
		{
			WebProxy firewall = HttpFirewall.Proxy(firewallHost, firewallType, firewallPort, firewallUser, firewallPassword);
			if (firewall != null)
			{
				return firewall;
			}
			if (proxyServer.Length == 0)
			{
				return proxyAutoDetect ? WebRequest.DefaultWebProxy : null;
			}
			WebProxy proxy = new WebProxy(proxyServer, proxyPort == 0 ? 80 : proxyPort);
			if (proxyUser.Length > 0 && !string.Equals(proxyAuthScheme, "NONE", StringComparison.OrdinalIgnoreCase))
			{
				proxy.Credentials = new NetworkCredential(proxyUser, proxyPassword);
			}
			return proxy;
		}

		private SocketsHttpHandler Handler()
		{
			IWebProxy proxy = Proxy();
			return new SocketsHttpHandler { UseProxy = proxy != null, Proxy = proxy };
		}
	}
}

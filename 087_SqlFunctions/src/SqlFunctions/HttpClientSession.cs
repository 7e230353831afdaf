using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

namespace SqlFunctions
{
	/// <summary>
	/// The object-storage client of the cloud token stores (S3TokenStore, GoogleStorageTokenStore), held by no part, following
	/// 090's S3ConnectionBase and ProtocolClientBase (src/S3ConnectionBase.cs, src/ProtocolClients.cs) over the AWS SDK, under the names 087's
	/// callers use: 090's Xor.cs (S3TokenStore's twin) calls the same client in the same steps (r/o the bucket, X/dv, s/i,
	/// f/df, G/dA, H/ds the firewall, L/dh, O/dG, rt/rP, rr/ro, rv/dp, m/dX, rW/rH the proxy, rX/rV the time-out, rp/rm
	/// the service, rq/dd a setting, j/hD the instance's region, rs the region, rH/rU and e/u a download, b/c and rG/ri an
	/// upload). Amazon S3 uses the EC2 instance role's credentials as the SDK gives them (UseEC2RoleCreds, the only
	/// credentials the callers set); Google Cloud Storage is read and written over HttpClient with the callers'
	/// OAuthAuthorization header. A missing object is error 600, as the callers read it; other failures carry their status.
	/// </summary>
	internal class HttpClientSession
	{
		private readonly IHttpCallbacks owner;
		private readonly Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private string bucket = "", region = "", service = "AMAZON_S3";
		private string firewallHost = "", firewallUser = "", firewallPassword = "";
		private int firewallPort, firewallType;
		private string proxyServer = "", proxyAuthScheme = "", proxyUser = "", proxyPassword = "";
		private int proxyPort;
		private bool proxyAutoDetect;
		private int timeout = 60000;
		private bool useSsl = true;
		private byte[] received = new byte[0], content = new byte[0];

		public HttpClientSession(IHttpCallbacks owner) { this.owner = owner; }

		public void r(string value) { bucket = value ?? ""; }
		public void X(string host) { firewallHost = host ?? ""; }
		/// <summary>The firewall's type: TUNNEL, SOCKS4 or SOCKS5 (the FirewallType values besides NONE).</summary>
		public void s(string type) { firewallType = Array.IndexOf(new[] { "NONE", "TUNNEL", "SOCKS4", "SOCKS5" }, (type ?? "").ToUpperInvariant()); }
		public void f(string user) { firewallUser = user ?? ""; }
		public void G(string password) { firewallPassword = password ?? ""; }
		public void H(int port) { firewallPort = port; }
		public void L(bool autoDetect) { proxyAutoDetect = autoDetect; }
		public void O(string scheme) { proxyAuthScheme = scheme ?? ""; }
		/// <summary>The proxy's SSL type: .NET's proxy tunnels https requests itself, so it changes nothing.</summary>
		public void rt(string type) { }
		public void rr(string server) { proxyServer = server ?? ""; }
		public void rv(string user) { proxyUser = user ?? ""; }
		public void m(string password) { proxyPassword = password ?? ""; }
		public void rW(int port) { proxyPort = port; }
		public void rX(int milliseconds) { timeout = milliseconds; }
		public void rp(string value) { service = value ?? ""; }
		public void rs(string value) { region = value ?? ""; }
		/// <summary>Whether the requests go over https (S3TokenStore sets it right after the bucket, as 090's S3 client takes
		/// rG(ssl)).</summary>
		public void j(bool ssl) { useSsl = ssl; }

		/// <summary>A setting "Name=value" kept (a name alone reads its value back).</summary>
		public string rq(string setting)
		{
			string text = setting ?? "";
			int eq = text.IndexOf('=');
			if (eq < 0)
			{
				return Option(text.Trim());
			}
			options[text.Substring(0, eq).Trim()] = text.Substring(eq + 1);
			return "";
		}

		private string Option(string name)
		{
			string value;
			return options.TryGetValue(name, out value) ? value : "";
		}

		private bool Flag(string name) { return string.Equals(Option(name), "true", StringComparison.OrdinalIgnoreCase); }

		/// <summary>The region of the EC2 instance the client runs on, as the SDK reads it from the instance metadata.</summary>
		public string j()
		{
			Amazon.RegionEndpoint endpoint = Amazon.Util.EC2InstanceMetadata.Region;
			return endpoint == null ? "" : endpoint.SystemName;
		}

		/// <summary>The bytes of the last download.</summary>
		public byte[] e() { return received; }

		/// <summary>The bytes the next upload sends.</summary>
		public void b(byte[] data) { content = data ?? new byte[0]; }

		/// <summary>Downloads an object of the bucket.</summary>
		public void rH(string path)
		{
			if (Google())
			{
				received = Send(HttpMethod.Get, path, null);
				return;
			}
			try
			{
				using (GetObjectResponse response = Client().GetObjectAsync(bucket, path).GetAwaiter().GetResult())
				using (MemoryStream bytes = new MemoryStream())
				{
					response.ResponseStream.CopyTo(bytes);
					received = bytes.ToArray();
					Answered((int)response.HttpStatusCode, "OK");
				}
			}
			catch (AmazonS3Exception ex)
			{
				throw Failed((int)ex.StatusCode, ex.Message);
			}
		}

		/// <summary>Uploads the bytes set by b to an object of the bucket.</summary>
		public void rG(string path)
		{
			if (Google())
			{
				Send(HttpMethod.Put, path, content);
				return;
			}
			try
			{
				PutObjectRequest request = new PutObjectRequest { BucketName = bucket, Key = path, InputStream = new MemoryStream(content) };
				PutObjectResponse response = Client().PutObjectAsync(request).GetAwaiter().GetResult();
				Answered((int)response.HttpStatusCode, "OK");
			}
			catch (AmazonS3Exception ex)
			{
				throw Failed((int)ex.StatusCode, ex.Message);
			}
		}

		private bool Google() { return string.Equals(service, "GOOGLE_STORAGE", StringComparison.OrdinalIgnoreCase); }

		private void Answered(int status, string line)
		{
			if (owner != null)
			{
				owner.OnInfo(status, status + " " + line);
			}
		}

		/// <summary>A failed request as the callers read it: a missing object is 600, the rest their HTTP status.</summary>
		private HttpStatusException Failed(int status, string message)
		{
			if (owner != null)
			{
				owner.OnError(status, status + " " + message, message);
			}
			return new HttpStatusException(status == 404 ? 600 : status, "HTTP protocol error. " + status + " " + message);
		}

		/// <summary>A Google Cloud Storage request (its XML API) with the OAuthAuthorization header.</summary>
		private byte[] Send(HttpMethod method, string path, byte[] body)
		{
			using (HttpClient http = new HttpClient(Handler()) { Timeout = TimeSpan.FromMilliseconds(timeout <= 0 ? 60000 : timeout) })
			using (HttpRequestMessage request = new HttpRequestMessage(method, (useSsl ? "https" : "http") + "://storage.googleapis.com/" + bucket + "/" + Uri.EscapeDataString(path).Replace("%2F", "/")))
			{
				request.Headers.TryAddWithoutValidation("Authorization", Option("OAuthAuthorization"));
				if (body != null)
				{
					request.Content = new ByteArrayContent(body);
				}
				using (HttpResponseMessage response = http.SendAsync(request).GetAwaiter().GetResult())
				{
					byte[] answer = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode)
					{
						throw Failed((int)response.StatusCode, response.ReasonPhrase);
					}
					Answered((int)response.StatusCode, response.ReasonPhrase);
					return answer;
				}
			}
		}

		private AmazonS3Client client;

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
			AWSCredentials credentials = Flag("UseFirewallForEC2CredsRetrieval") ? new InstanceProfileAWSCredentials(Proxy()) : new InstanceProfileAWSCredentials();
			client = new AmazonS3Client(credentials, config);
			return client;
		}

		private sealed class HandlerFactory : HttpClientFactory
		{
			private readonly HttpClientSession owner;
			public HandlerFactory(HttpClientSession owner) { this.owner = owner; }
			public override HttpClient CreateHttpClient(IClientConfig clientConfig) { return new HttpClient(owner.Handler()); }
		}

		/// <summary>The firewall when one is set (tunnel, SOCKS4, SOCKS5), else the proxy server, else the system's when asked.</summary>
		private IWebProxy Proxy()
		{
			if (firewallHost.Length > 0 && firewallType > 0)
			{
				return Firewall(firewallType, firewallHost, firewallPort, firewallUser, firewallPassword);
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

		/// <summary>The firewall as a proxy: type 1 a tunnel (an HTTP proxy), 2 SOCKS4, 3 SOCKS5 (HttpRequestBuilder's too).</summary>
		internal static WebProxy Firewall(int type, string host, int port, string user, string password)
		{
			string kind = type == 2 ? "socks4" : type == 3 ? "socks5" : "http";
			WebProxy firewall = new WebProxy(new Uri(kind + "://" + host + ":" + (port > 0 ? port : type == 1 ? 80 : 1080)));
			if (user.Length > 0)
			{
				firewall.Credentials = new NetworkCredential(user, password);
			}
			return firewall;
		}

		private SocketsHttpHandler Handler()
		{
			IWebProxy proxy = Proxy();
			return new SocketsHttpHandler { UseProxy = proxy != null, Proxy = proxy };
		}
	}

	/// <summary>The log levels of S3TokenStore's status lines, at the places where its twin 090's Xor.cs logs at 0 (OnInfo)
	/// and 5 (OnWarning, OnMessage).</summary>
	internal static class LogLevel
	{
		public const int NORMAL = 0;

		public const int WARN = 5;
	}
}

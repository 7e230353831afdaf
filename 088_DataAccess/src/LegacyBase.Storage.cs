using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

namespace DataAccess
{
	/// <summary>
	/// The listener's check of a server certificate: ObjectStoreConnector.OnBytes(certificate, subject, issuer,
	/// status, accept), as 089's IStorageCallbacks.WriteContent that its twin CloudStorageStore answers.
	/// </summary>
	internal partial interface ILegacyOptions
	{
		void OnBytes(byte[] raw, string from, string to, string partOf, bool[] exclude);
	}

	/// <summary>
	/// The settings and object calls of the storage component, under the names ObjectStoreConnector and
	/// GoogleStorageConnector call, following 089's twin (src/ODataProvider/LegacyBase.Storage.cs, over AWSSDK.S3) at the same
	/// steps of 087's S3TokenStore (HttpClientSession): D the bucket, E https, h/b/i/f/T the firewall (TUNNEL, SOCKS4,
	/// SOCKS5), DD/Du/DG/Dx/Db/Dy/DK the proxy (its SSL type is .NET's own), Dh the time-out in milliseconds, DP the
	/// service (AMAZON_S3 or GOOGLE_STORAGE), Df a setting "Name=value" (a name alone reads it back), q the EC2 instance's
	/// region, Dc the region, Di a download read by o(), l the bytes DT uploads. A missing object is error 600, as
	/// ObjectStoreConnector reads it; each server certificate goes to the listener's OnBytes with the system's verdict.
	/// </summary>
	internal partial class LegacyBase
	{
		private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private string bucket = "", region = "", service = "AMAZON_S3";
		private string firewallHost = "", firewallUser = "", firewallPassword = "";
		private int firewallPort, firewallType;
		private string proxyServer = "", proxyAuthScheme = "", proxyUser = "", proxyPassword = "";
		private int proxyPort, timeout = 60000;
		private bool proxyAutoDetect, useSsl = true;
		private byte[] received = new byte[0], content = new byte[0];
		private AmazonS3Client client;

		public void D(string value) { bucket = value ?? ""; }
		public void E(bool ssl) { useSsl = ssl; }
		public void h(string host) { firewallHost = host ?? ""; }
		public void b(string type) { firewallType = Array.IndexOf(new[] { "NONE", "TUNNEL", "SOCKS4", "SOCKS5" }, (type ?? "").ToUpperInvariant()); }
		public void i(string user) { firewallUser = user ?? ""; }
		public void f(string password) { firewallPassword = password ?? ""; }
		public void T(int port) { firewallPort = port; }
		public void DD(bool autoDetect) { proxyAutoDetect = autoDetect; }
		public void Du(string scheme) { proxyAuthScheme = scheme ?? ""; }
		public void DG(string type) { }
		public void Dx(string server) { proxyServer = server ?? ""; }
		public void Db(string user) { proxyUser = user ?? ""; }
		public void Dy(string password) { proxyPassword = password ?? ""; }
		public void DK(int port) { proxyPort = port; }
		public void Dh(int milliseconds) { timeout = milliseconds; }
		public void DP(string name) { service = name ?? ""; }
		public void Dc(string value) { region = value ?? ""; client = null; }
		public byte[] o() { return received; }
		public void l(byte[] data) { content = data ?? new byte[0]; }

		public string Df(string setting)
		{
			string text = setting ?? "";
			int eq = text.IndexOf('=');
			if (eq < 0)
			{
				string value;
				return settings.TryGetValue(text.Trim(), out value) ? value : "";
			}
			settings[text.Substring(0, eq).Trim()] = text.Substring(eq + 1);
			return "";
		}

		private bool Google() { return service.Equals("GOOGLE_STORAGE", StringComparison.OrdinalIgnoreCase); }

		private bool Flag(string name) { return Df(name).Equals("true", StringComparison.OrdinalIgnoreCase); }

		/// <summary>The region of the EC2 instance the client runs on, as the SDK reads it from the instance metadata.</summary>
		public string q()
		{
			Amazon.RegionEndpoint endpoint = Amazon.Util.EC2InstanceMetadata.Region;
			return endpoint == null ? "" : endpoint.SystemName;
		}

		/// <summary>Reads an object into o().</summary>
		public void Di(string path)
		{
			if (Google())
			{
				received = Send(HttpMethod.Get, path, null);
				return;
			}
			try
			{
				using (GetObjectResponse response = Client().GetObjectAsync(bucket, path).GetAwaiter().GetResult())
				using (MemoryStream body = new MemoryStream())
				{
					response.ResponseStream.CopyTo(body);
					received = body.ToArray();
				}
			}
			catch (AmazonS3Exception ex)
			{
				throw Failure((int)ex.StatusCode, ex.Message, ex);
			}
		}

		/// <summary>Writes the bytes set by l to an object.</summary>
		public void DT(string path)
		{
			if (Google())
			{
				Send(HttpMethod.Put, path, content);
				return;
			}
			try
			{
				using (MemoryStream body = new MemoryStream(content))
				{
					Client().PutObjectAsync(new PutObjectRequest { BucketName = bucket, Key = path, InputStream = body, AutoCloseStream = false }).GetAwaiter().GetResult();
				}
			}
			catch (AmazonS3Exception ex)
			{
				throw Failure((int)ex.StatusCode, ex.Message, ex);
			}
		}

		private static Exception Failure(int status, string message, Exception inner)
		{
			return new ConnectionRefusedException(message, new EdiException(inner, status == 404 ? 600 : status, "HTTP protocol error. " + status + " " + message));
		}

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
			private readonly LegacyBase owner;
			public HandlerFactory(LegacyBase owner) { this.owner = owner; }
			public override HttpClient CreateHttpClient(IClientConfig clientConfig) { return new HttpClient(owner.Handler()); }
		}

		/// <summary>A Google Cloud Storage call over its XML API with the OAuthAuthorization header and project.</summary>
		private byte[] Send(HttpMethod method, string path, byte[] body)
		{
			using (HttpClient http = new HttpClient(Handler()) { Timeout = TimeSpan.FromMilliseconds(timeout <= 0 ? 60000 : timeout) })
			using (HttpRequestMessage request = new HttpRequestMessage(method, (useSsl ? "https" : "http") + "://storage.googleapis.com/" + bucket + "/" + Uri.EscapeDataString(path).Replace("%2F", "/")))
			{
				request.Headers.TryAddWithoutValidation("Authorization", Df("OAuthAuthorization"));
				if (Df("GoogleProjectId").Length > 0)
				{
					request.Headers.TryAddWithoutValidation("x-goog-project-id", Df("GoogleProjectId"));
				}
				if (body != null)
				{
					request.Content = new ByteArrayContent(body);
				}
				using (HttpResponseMessage response = http.Send(request))
				{
					byte[] answer = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode)
					{
						throw Failure((int)response.StatusCode, response.ReasonPhrase, null);
					}
					return answer;
				}
			}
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

		/// <summary>The HTTP handler over the proxy; the listener decides on each server certificate (OnBytes).</summary>
		private SocketsHttpHandler Handler()
		{
			IWebProxy proxy = Proxy();
			SocketsHttpHandler handler = new SocketsHttpHandler { UseProxy = proxy != null, Proxy = proxy };
			handler.SslOptions.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) =>
			{
				if (certificate == null)
				{
					return false;
				}
				bool[] accept = new bool[] { errors == SslPolicyErrors.None };
				if (listener != null)
				{
					listener.OnBytes(certificate.GetRawCertData(), certificate.Subject, certificate.Issuer, errors.ToString(), accept);
				}
				return accept[0];
			};
			return handler;
		}
	}
}

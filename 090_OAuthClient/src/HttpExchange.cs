// HttpRequestProcessor names its engine HttpEngine, RequestSession, ValidationRecorder and AwsSigner name it HttpExchange:
// one class under two names.
global using HttpEngine = OAuthClient.HttpExchange;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace OAuthClient
{
	/// <summary>
	/// The HTTP engine of the driver (held by no part; its callers are HttpRequestProcessor, RequestSession,
	/// ValidationRecorder, AwsSigner and SslConfigurator) over .NET's HttpClient: one request/response exchange at a
	/// time. The request is set member by member (URL rc, method Z, user rT, password rs, auth scheme o, authorization
	/// H, accept r, content type V, referer ri, If-Modified-Since rr, cookies S, other header lines ro, body rQ or the
	/// upload stream wo, the download stream wH or the local file rw, redirects F, time-out rU, transfer limit ra,
	/// proxy g/rd/rJ/rV/rG, firewall N/x/c/k/a/i, local host rH, client certificate B, accepted server certificate
	/// x/rx) and sent by rF (GET), rZ (HEAD), wr (PUT), rk (DELETE) or wN (the method set, else POST); the listener
	/// (N) hears the exchange as the processor's EventBridge reads it: AT connected, UJ status line, Ab each header,
	/// ne each cookie, AR a redirect (accepted or not), dK/wv/dL start, data and end of the request (0) and response
	/// (1) bodies, mp the server certificate, AK disconnected, Am an error. A status outside 2xx after the redirects
	/// ends in an AdapterException "HTTP protocol error. code reason". Config settings (re) "Name=value" are kept;
	/// re("Name") reads one back, SentHeaders and BytesTransferred from the last exchange.
	/// </summary>
	internal sealed class HttpExchange
	{
		private IOutputStream listener;
		private string url = "";
		private string method = "";
		private string user = "";
		private string password = "";
		private string authorization = "";
		private int authScheme;
		private string accept = "";
		private string contentType = "";
		private string referer = "";
		private string ifModifiedSince = "";
		private string otherHeaders = "";
		private string httpVersion = "1.1";
		private string urlServer = "";
		private string urlScheme = "";
		private string localFile;
		private string localHost;
		private byte[] postData;
		private Stream uploadStream;
		private Stream downloadStream;
		private int followRedirects;
		private int timeout = 60;
		private long transferLimit;
		private readonly List<KeyValuePair<string, string>> cookies = new List<KeyValuePair<string, string>>();
		private string proxyServer;
		private int proxyPort = 80;
		private int proxyAuthScheme;
		private string proxyUser;
		private string proxyPassword;
		private int proxySsl;
		private string firewallHost;
		private int firewallPort;
		private string firewallUser;
		private string firewallPassword;
		private int firewallType;
		private X509Certificate2 clientCertificate;
		private byte[] acceptedServerCertificate;
		private readonly Dictionary<string, string> config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private string statusLine = "";
		private string receivedHeaders = "";
		private string sentHeaders = "";
		private readonly List<KeyValuePair<string, string>> parsedHeaders = new List<KeyValuePair<string, string>>();
		private long bytesTransferred;
		private int lastChunk;
		private HttpClient client;
		private bool busy;
		private CancellationTokenSource cancel;
		private bool interrupted;

		public HttpExchange()
		{
		}

		public HttpExchange(IOutputStream output)
		{
			listener = output;
		}

		/// <summary>The listener of the exchange's events (null: none).</summary>
		public void N(IOutputStream output) { listener = output; }

		/// <summary>A config setting "Name=value" (kept; ResetTransferredData forgets the last exchange's texts), or the value of "Name".</summary>
		public string re(string setting)
		{
			if (setting == null)
			{
				return "";
			}
			int eq = setting.IndexOf('=');
			if (eq < 0)
			{
				string name = setting.Trim();
				if (name.Equals("SentHeaders", StringComparison.OrdinalIgnoreCase)) { return sentHeaders; }
				if (name.Equals("BytesTransferred", StringComparison.OrdinalIgnoreCase)) { return bytesTransferred.ToString(); }
				if (name.Equals("ResetTransferredData", StringComparison.OrdinalIgnoreCase))
				{
					sentHeaders = "";
					receivedHeaders = "";
					bytesTransferred = 0;
					return "";
				}
				string value;
				return config.TryGetValue(name, out value) ? value : "";
			}
			string key = setting.Substring(0, eq).Trim();
			string val = setting.Substring(eq + 1).Trim();
			if (val.Length > 1 && val.StartsWith("\"") && val.EndsWith("\""))
			{
				val = val.Substring(1, val.Length - 2);
			}
			config[key] = val;
			if (key.Equals("HTTPVersion", StringComparison.OrdinalIgnoreCase)) { httpVersion = val; }
			return "";
		}

		private bool ConfigFlag(string name)
		{
			string value;
			return config.TryGetValue(name, out value) && value.Equals("true", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The auth scheme: basic 0, digest 1, proprietary 2, none 3, ntlm 4, negotiate 5.</summary>
		public void o(int scheme) { authScheme = scheme; }

		public int E() { return authScheme; }

		/// <summary>The Authorization header sent as given.</summary>
		public void H(string value) { authorization = value ?? ""; }

		public string c() { return authorization; }

		public void rT(string value) { user = value ?? ""; }

		public string Et() { return user; }

		public void rs(string value) { password = value ?? ""; }

		public string Z() { return password; }

		/// <summary>The proxy server and port.</summary>
		public void g(string server, int port)
		{
			proxyServer = server;
			proxyPort = port > 0 ? port : 80;
			ResetClient();
		}

		/// <summary>The proxy's auth scheme (codes as o).</summary>
		public void rd(int scheme) { proxyAuthScheme = scheme; }

		public void rJ(string value) { proxyUser = value; ResetClient(); }

		public void rV(string value) { proxyPassword = value; ResetClient(); }

		/// <summary>The proxy's SSL use: auto 0, always 1, never 2, tunnel 3.</summary>
		public void rG(int value) { proxySsl = value; }

		/// <summary>Clears the firewall settings.</summary>
		public void N()
		{
			firewallHost = null;
			firewallPort = 0;
			firewallUser = null;
			firewallPassword = null;
			firewallType = 0;
			ResetClient();
		}

		public void x(string host) { firewallHost = host; ResetClient(); }

		public void c(int port) { firewallPort = port; ResetClient(); }

		public void k(string value) { firewallUser = value; ResetClient(); }

		public void a(string value) { firewallPassword = value; ResetClient(); }

		/// <summary>The firewall type: none 0, tunnel 1, socks4 2, socks5 3.</summary>
		public void i(int type) { firewallType = type; ResetClient(); }

		/// <summary>The local address the connection is made from.</summary>
		public void rH(string host) { localHost = host; ResetClient(); }

		/// <summary>
		/// The client certificate: a PFX file (2) or blob (3, base64 or bytes as text), a PEM file (6) or text (7), the
		/// user (0) or machine (1) store searched by subject; 99 takes a file if one exists, else a blob.
		/// </summary>
		public void B(int storeType, string store, string storePassword, string subject)
		{
			clientCertificate = LoadCertificate(storeType, store, storePassword, subject);
			ResetClient();
		}

		/// <summary>The server certificate accepted besides the system's trust: a public key or certificate blob (9) or file.</summary>
		public void x(int storeType, string store, string storePassword, string subject)
		{
			acceptedServerCertificate = LoadCertificate(storeType == 9 ? 3 : storeType, store, storePassword, subject).RawData;
			ResetClient();
		}

		/// <summary>The server certificate accepted besides the system's trust, read from a file.</summary>
		public void rx(string file)
		{
			acceptedServerCertificate = X509CertificateLoader.LoadCertificateFromFile(file).RawData;
			ResetClient();
		}

		internal static X509Certificate2 LoadCertificate(int storeType, string store, string storePassword, string subject)
		{
			if (storeType == 99)
			{
				storeType = File.Exists(store) ? 2 : 3;
			}
			switch (storeType)
			{
				case 0:
				case 1:
					using (X509Store certificates = new X509Store(StoreName.My, storeType == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine))
					{
						certificates.Open(OpenFlags.ReadOnly);
						foreach (X509Certificate2 certificate in certificates.Certificates)
						{
							if (subject == "*" || certificate.Subject.IndexOf(subject ?? "", StringComparison.OrdinalIgnoreCase) >= 0)
							{
								return certificate;
							}
						}
					}
					throw new AdapterException("No certificate with the subject " + subject + " was found.", null);
				case 2:
					return X509CertificateLoader.LoadPkcs12FromFile(store, storePassword);
				case 3:
					return LoadBlob(store, storePassword);
				case 6:
					return X509Certificate2.CreateFromPemFile(store);
				case 7:
					return X509Certificate2.CreateFromPem(store);
				default:
					throw new AdapterException("The certificate store type " + storeType + " is not supported.", null);
			}
		}

		private static X509Certificate2 LoadBlob(string store, string storePassword)
		{
			if (store.Contains("-----BEGIN"))
			{
				return X509Certificate2.CreateFromPem(store);
			}
			byte[] data;
			try
			{
				data = Convert.FromBase64String(store);
			}
			catch (FormatException)
			{
				data = Encoding.GetEncoding("ISO-8859-1").GetBytes(store);
			}
			return X509Certificate2.GetCertContentType(data) == X509ContentType.Pfx
				? X509CertificateLoader.LoadPkcs12(data, storePassword)
				: X509CertificateLoader.LoadCertificate(data);
		}

		/// <summary>The most bytes of a response read (0: all).</summary>
		public void ra(long limit) { transferLimit = limit; }

		/// <summary>Redirects: never 0, always 1, same scheme 2.</summary>
		public void F(int value) { followRedirects = value; }

		public int k() { return followRedirects; }

		/// <summary>The time-out in seconds (0: none).</summary>
		public void rU(int seconds) { timeout = seconds; }

		public void rc(string value) { url = value ?? ""; }

		public string ED() { return url; }

		/// <summary>The URL's path with its query.</summary>
		public string EG()
		{
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				return uri.PathAndQuery;
			}
			int start = url.IndexOf("://", StringComparison.Ordinal);
			int slash = start < 0 ? url.IndexOf('/') : url.IndexOf('/', start + 3);
			return slash < 0 ? "/" : url.Substring(slash);
		}

		public void ry(string host) { urlServer = host; }

		public void rL(string scheme) { urlScheme = scheme; }

		public void rN(string version) { httpVersion = string.IsNullOrEmpty(version) ? "1.1" : version; }

		public void rr(string value) { ifModifiedSince = value ?? ""; }

		public void ri(string value) { referer = value ?? ""; }

		public void r(string value) { accept = value ?? ""; }

		public void V(string value) { contentType = value ?? ""; }

		public string t() { return contentType; }

		/// <summary>Adds a cookie sent with the request.</summary>
		public void S(string name, string value) { cookies.Add(new KeyValuePair<string, string>(name, value)); }

		/// <summary>Further header lines "Name: value", separated by CRLF.</summary>
		public void ro(string value) { otherHeaders = value ?? ""; }

		/// <summary>The method sent by wN (empty: POST).</summary>
		public void Z(string value) { method = value ?? ""; }

		public string F() { return string.IsNullOrEmpty(method) ? "GET" : method; }

		public void rQ(byte[] data) { postData = data; }

		public byte[] Ec() { return postData ?? new byte[0]; }

		/// <summary>The body sent from a stream (before rQ's bytes).</summary>
		public void wo(Stream stream) { uploadStream = stream; }

		/// <summary>The stream the response body is written to.</summary>
		public void wH(Stream stream) { downloadStream = stream; }

		/// <summary>The file the response body is written to.</summary>
		public void rw(string file) { localFile = file; }

		/// <summary>The response's headers as received, the status line, and the last chunk's length.</summary>
		public string EX() { return receivedHeaders; }

		public string EE() { return statusLine; }

		public int EJ() { return lastChunk; }

		/// <summary>The parsed response headers: count, name, value.</summary>
		public int S() { return parsedHeaders.Count; }

		public string rP(int index) { return parsedHeaders[index].Key; }

		public string rb(int index) { return parsedHeaders[index].Value; }

		/// <summary>Whether a connection is open (kept alive after an exchange).</summary>
		public bool D() { return client != null; }

		/// <summary>Whether no exchange is running.</summary>
		public bool o() { return !busy; }

		/// <summary>Opens (true: nothing to do before a request) or closes (false) the connection.</summary>
		public void P(bool connected)
		{
			if (!connected)
			{
				ResetClient();
			}
		}

		/// <summary>Forgets the request: URL, method, headers, cookies, bodies and streams.</summary>
		public void q()
		{
			url = "";
			method = "";
			accept = "";
			contentType = "";
			referer = "";
			ifModifiedSince = "";
			otherHeaders = "";
			postData = null;
			uploadStream = null;
			downloadStream = null;
			localFile = null;
			cookies.Clear();
		}

		/// <summary>Forgets the last response: status line, headers and count.</summary>
		public void Eq()
		{
			statusLine = "";
			receivedHeaders = "";
			parsedHeaders.Clear();
			lastChunk = 0;
		}

		/// <summary>Stops a running exchange.</summary>
		public void EI()
		{
			CancellationTokenSource running = cancel;
			if (running != null)
			{
				interrupted = true;
				try
				{
					running.Cancel();
				}
				catch (ObjectDisposedException)
				{
				}
			}
		}

		public void rF(string target) { Send("GET", target); }

		public void rZ(string target) { Send("HEAD", target); }

		public void wr(string target) { Send("PUT", target); }

		public void rk(string target) { Send("DELETE", target); }

		public void wN(string target) { Send(string.IsNullOrEmpty(method) ? "POST" : method.ToUpperInvariant(), target); }

		private void ResetClient()
		{
			if (client != null)
			{
				client.Dispose();
				client = null;
			}
		}

		private HttpClient GetClient()
		{
			if (client != null)
			{
				return client;
			}
			SocketsHttpHandler handler = new SocketsHttpHandler();
			handler.AllowAutoRedirect = false;
			handler.UseCookies = false;
			handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			handler.PreAuthenticate = ConfigFlag("PreAuthenticate");
			if (authScheme == 1 || authScheme == 4 || authScheme == 5)
			{
				CredentialCache credentials = new CredentialCache();
				string scheme = authScheme == 1 ? "Digest" : authScheme == 4 ? "NTLM" : "Negotiate";
				credentials.Add(new Uri(new Uri(url).GetLeftPart(UriPartial.Authority)), scheme, MakeCredential(user, password));
				handler.Credentials = credentials;
			}
			WebProxy proxy = null;
			if (!string.IsNullOrEmpty(proxyServer))
			{
				proxy = new WebProxy(new Uri((proxySsl == 1 ? "https://" : "http://") + proxyServer + ":" + proxyPort));
				if (!string.IsNullOrEmpty(proxyUser))
				{
					proxy.Credentials = MakeCredential(proxyUser, proxyPassword);
				}
				string exceptions;
				if (config.TryGetValue("ProxyExceptionsList", out exceptions) && exceptions.Length > 0)
				{
					proxy.BypassList = exceptions.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(h => Uri.EscapeDataString(h.Trim()).Replace("%2A", ".*")).ToArray();
				}
			}
			SetHandler(handler, firewallType, firewallHost, firewallPort, firewallUser, firewallPassword, proxy, clientCertificate, ValidateServerCertificate, localHost);
			client = new HttpClient(handler, true);
			client.Timeout = Timeout.InfiniteTimeSpan;
			if (listener != null)
			{
				listener.AT(0, "OK");
			}
			return client;
		}

		/// <summary>
		/// A handler's proxy (the firewall when one is set: a tunnel as an HTTP proxy, SOCKS4 or SOCKS5; else the given proxy),
		/// client certificate, server certificate check and local address: HttpExchange's and the protocol clients' (src/ProtocolClients.cs).
		/// </summary>
		internal static void SetHandler(SocketsHttpHandler handler, int firewallType, string firewallHost, int firewallPort, string firewallUser, string firewallPassword, IWebProxy proxy, X509Certificate2 clientCertificate, RemoteCertificateValidationCallback validate, string localHost)
		{
			if (!string.IsNullOrEmpty(firewallHost) && firewallType != 0)
			{
				string kind = firewallType == 2 ? "socks4" : firewallType == 3 ? "socks5" : "http";
				WebProxy firewall = new WebProxy(new Uri(kind + "://" + firewallHost + ":" + (firewallPort > 0 ? firewallPort : firewallType == 1 ? 80 : 1080)));
				if (!string.IsNullOrEmpty(firewallUser))
				{
					firewall.Credentials = new NetworkCredential(firewallUser, firewallPassword);
				}
				proxy = firewall;
			}
			handler.UseProxy = proxy != null;
			handler.Proxy = proxy;
			if (clientCertificate != null)
			{
				handler.SslOptions.ClientCertificates = new X509CertificateCollection { clientCertificate };
			}
			handler.SslOptions.RemoteCertificateValidationCallback = validate;
			if (!string.IsNullOrEmpty(localHost))
			{
				string local = localHost;
				handler.ConnectCallback = async (context, token) =>
				{
					Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
					try
					{
						socket.Bind(new IPEndPoint(IPAddress.Parse(local), 0));
						await socket.ConnectAsync(context.DnsEndPoint, token).ConfigureAwait(false);
						return new NetworkStream(socket, true);
					}
					catch
					{
						socket.Dispose();
						throw;
					}
				};
			}
		}

		private static NetworkCredential MakeCredential(string name, string secret)
		{
			int slash = name == null ? -1 : name.IndexOf('\\');
			return slash > 0 ? new NetworkCredential(name.Substring(slash + 1), secret, name.Substring(0, slash)) : new NetworkCredential(name ?? "", secret ?? "");
		}

		/// <summary>The listener judges the server certificate: accept[0] comes in as the system's verdict (or the accepted certificate's match).</summary>
		private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			if (certificate == null)
			{
				return false;
			}
			byte[] raw = certificate.GetRawCertData();
			bool[] accept = new bool[] { errors == SslPolicyErrors.None || acceptedServerCertificate != null && raw.SequenceEqual(acceptedServerCertificate) };
			if (listener != null)
			{
				string status = errors == SslPolicyErrors.None ? "OK" : errors.ToString();
				listener.mp(raw, certificate.Subject, certificate.Issuer, status, accept);
			}
			return accept[0];
		}

		private void Send(string verb, string target)
		{
			if (!string.IsNullOrEmpty(target))
			{
				url = target;
			}
			busy = true;
			interrupted = false;
			cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
			try
			{
				Exchange(verb);
			}
			catch (OperationCanceledException ex)
			{
				ResetClient();
				string message = interrupted ? "Interrupted" : "Timeout";
				if (listener != null)
				{
					listener.Am(301, message);
				}
				throw new AdapterException(message, ex);
			}
			catch (HttpRequestException ex)
			{
				ResetClient();
				string message = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
				if (listener != null)
				{
					listener.Am(ex.StatusCode.HasValue ? (int)ex.StatusCode.Value : 0, message);
				}
				throw new AdapterException(message, ex);
			}
			finally
			{
				busy = false;
				cancel.Dispose();
				cancel = null;
			}
		}

		private void Exchange(string verb)
		{
			string target = url;
			HashSet<string> seen = new HashSet<string>();
			for (int redirects = 0; ; redirects++)
			{
				using (HttpRequestMessage request = BuildRequest(verb, target))
				{
					HttpClient http = GetClient();
					sentHeaders = DescribeRequest(request);
					byte[] body = request.Content == null ? null : request.Content.ReadAsByteArrayAsync(cancel.Token).GetAwaiter().GetResult();
					if (body != null)
					{
						ByteArrayContent sent = new ByteArrayContent(body);
						foreach (KeyValuePair<string, IEnumerable<string>> header in request.Content.Headers)
						{
							sent.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
						request.Content = sent;
					}
					Notify(0, body);
					using (HttpResponseMessage response = http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token).GetAwaiter().GetResult())
					{
						int code = (int)response.StatusCode;
						string reason = response.ReasonPhrase ?? "";
						string version = response.Version.Major + "." + response.Version.Minor;
						ReadHeaders(response, version, code, reason);
						Uri location = response.Headers.Location;
						if (code >= 300 && code < 400 && location != null && redirects < 20)
						{
							Uri next = location.IsAbsoluteUri ? location : new Uri(new Uri(target), location);
							bool[] follow = new bool[] { followRedirects == 1 || followRedirects == 2 && next.Scheme == new Uri(target).Scheme };
							if (listener != null)
							{
								listener.AR(next.ToString(), follow);
							}
							if (follow[0] && (seen.Add(next.ToString()) || ConfigFlag("AllowIdenticalRedirectURL")))
							{
								if (code == 303 || (code == 301 || code == 302) && verb == "POST")
								{
									verb = "GET";
									postData = null;
									uploadStream = null;
								}
								target = next.ToString();
								url = target;
								continue;
							}
						}
						ReadBody(response, verb);
						if (listener != null && !ConfigFlag("KeepAlive") && response.Headers.ConnectionClose == true)
						{
							listener.AK(0, "Connection closed");
						}
						if (code < 200 || code > 299)
						{
							throw new AdapterException("HTTP protocol error. " + code + " " + reason, null);
						}
						return;
					}
				}
			}
		}

		private HttpRequestMessage BuildRequest(string verb, string target)
		{
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(verb), target);
			request.Version = httpVersion == "2.0" || httpVersion == "2" ? HttpVersion.Version20 : httpVersion == "1.0" ? HttpVersion.Version10 : HttpVersion.Version11;
			HttpContent content = null;
			if (uploadStream != null)
			{
				content = new StreamContent(uploadStream);
			}
			else if (postData != null && (postData.Length > 0 || verb != "GET" && verb != "HEAD"))
			{
				content = new ByteArrayContent(postData);
			}
			string agent;
			if (config.TryGetValue("UserAgent", out agent) && agent.Length > 0)
			{
				request.Headers.TryAddWithoutValidation("User-Agent", agent);
			}
			if (accept.Length > 0)
			{
				request.Headers.TryAddWithoutValidation("Accept", accept);
			}
			if (referer.Length > 0)
			{
				request.Headers.TryAddWithoutValidation("Referer", referer);
			}
			if (ifModifiedSince.Length > 0)
			{
				request.Headers.TryAddWithoutValidation("If-Modified-Since", ifModifiedSince);
			}
			if (authorization.Length > 0)
			{
				request.Headers.TryAddWithoutValidation("Authorization", authorization);
			}
			else if (authScheme == 0 && user.Length > 0)
			{
				request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
			}
			if (!string.IsNullOrEmpty(proxyServer) && proxyAuthScheme == 0 && !string.IsNullOrEmpty(proxyUser))
			{
				request.Headers.TryAddWithoutValidation("Proxy-Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(proxyUser + ":" + proxyPassword)));
			}
			string proxyToken;
			if (config.TryGetValue("ProxyAuthorization", out proxyToken) && proxyToken.Length > 0)
			{
				request.Headers.TryAddWithoutValidation("Proxy-Authorization", proxyToken);
			}
			if (cookies.Count > 0)
			{
				request.Headers.TryAddWithoutValidation("Cookie", string.Join("; ", cookies.Select(cookie => cookie.Key + "=" + cookie.Value)));
			}
			if (config.ContainsKey("KeepAlive"))
			{
				request.Headers.ConnectionClose = !ConfigFlag("KeepAlive");
			}
			if (ConfigFlag("UseChunkedEncoding"))
			{
				request.Headers.TransferEncodingChunked = true;
			}
			foreach (string line in otherHeaders.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				int colon = line.IndexOf(':');
				if (colon <= 0)
				{
					continue;
				}
				string name = line.Substring(0, colon).Trim();
				string value = line.Substring(colon + 1).Trim();
				if (!request.Headers.TryAddWithoutValidation(name, value))
				{
					if (content == null)
					{
						content = new ByteArrayContent(new byte[0]);
					}
					content.Headers.Remove(name);
					content.Headers.TryAddWithoutValidation(name, value);
				}
			}
			if (content != null)
			{
				if (contentType.Length > 0)
				{
					content.Headers.Remove("Content-Type");
					content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				request.Content = content;
			}
			return request;
		}

		private static string DescribeRequest(HttpRequestMessage request)
		{
			StringBuilder text = new StringBuilder();
			text.Append(request.Method.Method).Append(' ').Append(request.RequestUri.PathAndQuery).Append(" HTTP/").Append(request.Version.Major).Append('.').Append(request.Version.Minor).Append("\r\n");
			text.Append("Host: ").Append(request.RequestUri.Authority).Append("\r\n");
			foreach (KeyValuePair<string, IEnumerable<string>> header in request.Headers)
			{
				text.Append(header.Key).Append(": ").Append(string.Join(", ", header.Value)).Append("\r\n");
			}
			if (request.Content != null)
			{
				foreach (KeyValuePair<string, IEnumerable<string>> header in request.Content.Headers)
				{
					text.Append(header.Key).Append(": ").Append(string.Join(", ", header.Value)).Append("\r\n");
				}
			}
			return text.ToString();
		}

		/// <summary>Tells the listener of the request body: start, the bytes, end.</summary>
		private void Notify(int direction, byte[] body)
		{
			if (listener == null)
			{
				return;
			}
			listener.dK(direction);
			if (body != null && body.Length > 0)
			{
				lastChunk = body.Length;
				listener.wv(direction, body.Length, 100, body);
			}
			listener.dL(direction);
		}

		private void ReadHeaders(HttpResponseMessage response, string version, int code, string reason)
		{
			statusLine = "HTTP/" + version + " " + code + " " + reason;
			parsedHeaders.Clear();
			StringBuilder text = new StringBuilder();
			IEnumerable<KeyValuePair<string, IEnumerable<string>>> headers = response.Headers;
			if (response.Content != null)
			{
				headers = headers.Concat(response.Content.Headers);
			}
			foreach (KeyValuePair<string, IEnumerable<string>> header in headers)
			{
				foreach (string value in header.Value)
				{
					parsedHeaders.Add(new KeyValuePair<string, string>(header.Key, value));
					text.Append(header.Key).Append(": ").Append(value).Append("\r\n");
				}
			}
			receivedHeaders = text.ToString();
			if (listener == null)
			{
				return;
			}
			listener.UJ(version, code, reason);
			foreach (KeyValuePair<string, string> header in parsedHeaders)
			{
				listener.Ab(header.Key, header.Value);
				if (header.Key.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase))
				{
					NotifyCookie(header.Value);
				}
			}
		}

		/// <summary>A Set-Cookie value told as name, value, expires, domain, path and secure.</summary>
		private void NotifyCookie(string header)
		{
			string[] parts = header.Split(';');
			int eq = parts[0].IndexOf('=');
			string name = eq < 0 ? parts[0].Trim() : parts[0].Substring(0, eq).Trim();
			string value = eq < 0 ? "" : parts[0].Substring(eq + 1).Trim();
			string expires = "", domain = "", path = "";
			bool secure = false;
			for (int n = 1; n < parts.Length; n++)
			{
				string part = parts[n].Trim();
				int at = part.IndexOf('=');
				string key = at < 0 ? part : part.Substring(0, at).Trim();
				string data = at < 0 ? "" : part.Substring(at + 1).Trim();
				if (key.Equals("expires", StringComparison.OrdinalIgnoreCase)) { expires = data; }
				else if (key.Equals("domain", StringComparison.OrdinalIgnoreCase)) { domain = data; }
				else if (key.Equals("path", StringComparison.OrdinalIgnoreCase)) { path = data; }
				else if (key.Equals("secure", StringComparison.OrdinalIgnoreCase)) { secure = true; }
			}
			listener.ne(name, value, expires, domain, path, secure);
		}

		/// <summary>Reads the response body in chunks told to the listener and written to the local file or download stream, up to the transfer limit.</summary>
		private void ReadBody(HttpResponseMessage response, string verb)
		{
			bytesTransferred = 0;
			lastChunk = 0;
			if (listener != null)
			{
				listener.dK(1);
			}
			Stream file = null;
			try
			{
				if (verb != "HEAD" && response.Content != null)
				{
					if (!string.IsNullOrEmpty(localFile))
					{
						file = new FileStream(localFile, ConfigFlag("Append") ? FileMode.Append : FileMode.Create, FileAccess.Write);
					}
					Stream target = file ?? downloadStream;
					long? length = response.Content.Headers.ContentLength;
					int size = 16384;
					string configured;
					if (config.TryGetValue("InBufferSize", out configured))
					{
						int.TryParse(configured, out size);
						size = size > 0 ? size : 16384;
					}
					using (Stream body = response.Content.ReadAsStream(cancel.Token))
					{
						byte[] buffer = new byte[size];
						int read;
						while ((read = body.ReadAsync(buffer, 0, buffer.Length, cancel.Token).GetAwaiter().GetResult()) > 0)
						{
							if (transferLimit > 0 && bytesTransferred + read > transferLimit)
							{
								read = (int)(transferLimit - bytesTransferred);
							}
							if (read <= 0)
							{
								break;
							}
							bytesTransferred += read;
							lastChunk = read;
							byte[] chunk = new byte[read];
							Buffer.BlockCopy(buffer, 0, chunk, 0, read);
							if (target != null)
							{
								target.Write(chunk, 0, read);
							}
							if (listener != null)
							{
								listener.wv(1, bytesTransferred, length.HasValue && length.Value > 0 ? (int)(bytesTransferred * 100 / length.Value) : -1, chunk);
							}
							if (transferLimit > 0 && bytesTransferred >= transferLimit)
							{
								break;
							}
						}
					}
				}
			}
			finally
			{
				if (file != null)
				{
					file.Dispose();
				}
			}
			if (listener != null)
			{
				listener.dL(1);
			}
		}
	}
}

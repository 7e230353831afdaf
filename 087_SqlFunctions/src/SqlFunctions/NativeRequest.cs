using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace SqlFunctions
{
	/// <summary>
	/// The HTTP request of the DB2 test session (db2.cs's TestSession), the request log (ytz.cs's HandleResponse) and the
	/// licence download (EvdeFen.Connect.jar.cs), held by no part, over .NET's HttpClient, like 090's HttpExchange
	/// (src/HttpExchange.cs), which 090's RequestSession calls in the same steps as TestSession calls this one (Xz/re, v and m/D
	/// and o, JP/ED, JG/Et, e/Z, XR/rc, Xa/rT, XJ/rs, X/N, u/S, XE/rP, XV/rb, G/q, Jn/Eq, P/P, XK/ry, Xi/rL). What each
	/// value is follows 087's code where its readable names disagree: ConnectionBucket hands a pooled session's GetHeaders
	/// (JP) back to SetBody (XR, which reads it as a URI) as its base URL, GetBody (JG) to AddHeader (Xa) as its token and
	/// GetErrors (e) to AddParameter (XJ) as its authentication: each pair is one value of the session, given back as set;
	/// the token is a header line of the requests. ytz.cs reads the sent headers (config SentHeaders), the received ones
	/// (Jv), the request's content type (P), the response body (r), the method (c) and the status line (d). Config
	/// settings (Xz, SetConfig) "Name=value" are kept; Xz("Name") reads one back; ResetTransferredData forgets the last
	/// exchange's texts. Get sends a GET (EncodeURL=true escapes the URL's spaces); an answer outside 2xx is an
	/// HttpStatusException. The listener (X) is kept for the caller; ResultListener declares no member to tell it.
	/// </summary>
	internal class NativeRequest
	{
		private readonly Dictionary<string, string> config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly List<KeyValuePair<string, string>> parsedHeaders = new List<KeyValuePair<string, string>>();
		private ResultListener listener;
		private string url = "", token = "", authentication = "", host = "", scheme = "", method = "";
		private string sentHeaders = "", receivedHeaders = "", statusLine = "";
		private byte[] body = new byte[0];
		private HttpClient client;
		private bool busy;

		public NativeRequest(ResultListener listener) { this.listener = listener; }

		public NativeRequest(object owner, object listener) { this.listener = listener as ResultListener; }

		/// <summary>A config setting "Name=value", or the value of "Name" (SentHeaders the last request's headers).</summary>
		public string Xz(string setting)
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
				if (name.Equals("ResetTransferredData", StringComparison.OrdinalIgnoreCase))
				{
					sentHeaders = receivedHeaders = "";
					return "";
				}
				string value;
				return config.TryGetValue(name, out value) ? value : "";
			}
			config[setting.Substring(0, eq).Trim()] = setting.Substring(eq + 1).Trim();
			return "";
		}

		public string SetConfig(string setting) { return Xz(setting); }

		public void X(ResultListener value) { listener = value; }

		/// <summary>Whether a connection is open and no exchange is running (TestSession.IsReady).</summary>
		public bool v() { return client != null; }

		public bool m() { return !busy; }

		public void XR(string value) { url = value ?? ""; }

		public string JP() { return url; }

		public void Xa(string value) { token = value ?? ""; }

		public string JG() { return token; }

		public void XJ(string value) { authentication = value ?? ""; }

		public string e() { return authentication; }

		public void XK(string value) { host = value ?? ""; }

		public void Xi(string value) { scheme = value ?? ""; }

		/// <summary>The last response's headers: count, name, value; as received; the status line.</summary>
		public int u() { return parsedHeaders.Count; }

		public string XE(int index) { return parsedHeaders[index].Key; }

		public string XV(int index) { return parsedHeaders[index].Value; }

		public string Jv() { return receivedHeaders; }

		public string d() { return statusLine; }

		public string c() { return method; }

		public byte[] r() { return body; }

		public byte[] GetResponseBody() { return body; }

		/// <summary>The request's content type, as its header lines give it.</summary>
		public string P()
		{
			foreach (string line in sentHeaders.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (line.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase))
				{
					return line.Substring(13).Trim();
				}
			}
			return "";
		}

		/// <summary>Forgets the request (URL, method) and the last response (G/q, Jn/Eq of HttpExchange).</summary>
		public void G() { url = method = ""; body = new byte[0]; }

		public void Jn() { statusLine = receivedHeaders = ""; parsedHeaders.Clear(); }

		/// <summary>Opens (true: nothing to do before a request) or closes (false) the connection.</summary>
		public void P(bool connected)
		{
			if (!connected && client != null)
			{
				client.Dispose();
				client = null;
			}
		}

		/// <summary>Sends a GET of the URL: the token's header line with it; the answer's status, headers and body kept.</summary>
		public void Get(string address)
		{
			url = address ?? "";
			method = "GET";
			string target = string.Equals(Xz("EncodeURL"), "true", StringComparison.OrdinalIgnoreCase) ? url.Replace(" ", "%20") : url;
			if (client == null)
			{
				client = new HttpClient();
			}
			busy = true;
			try
			{
				using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, target))
				{
					int colon = token.IndexOf(':');
					if (colon > 0)
					{
						request.Headers.TryAddWithoutValidation(token.Substring(0, colon).Trim(), token.Substring(colon + 1).Trim());
					}
					sentHeaders = "GET " + request.RequestUri.PathAndQuery + " HTTP/1.1\r\nHost: " + request.RequestUri.Authority + "\r\n" + request.Headers.ToString().Replace(Environment.NewLine, "\r\n");
					using (HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult())
					{
						statusLine = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						parsedHeaders.Clear();
						StringBuilder text = new StringBuilder(statusLine + "\r\n");
						foreach (KeyValuePair<string, IEnumerable<string>> header in System.Linq.Enumerable.Concat(response.Headers, response.Content.Headers))
						{
							foreach (string value in header.Value)
							{
								parsedHeaders.Add(new KeyValuePair<string, string>(header.Key, value));
								text.Append(header.Key).Append(": ").Append(value).Append("\r\n");
							}
						}
						receivedHeaders = text.ToString();
						body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						if (!response.IsSuccessStatusCode)
						{
							throw new HttpStatusException((int)response.StatusCode, "HTTP protocol error. " + (int)response.StatusCode + " " + response.ReasonPhrase);
						}
					}
				}
			}
			finally
			{
				busy = false;
			}
		}
	}
}

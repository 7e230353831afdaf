using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace DataAccess
{
	/// <summary>The options a ProxyRequestBuilder is made with: its constructor gives them to HttpDownloader as the listener (none by default).</summary>
	internal interface ICodecOptions
	{
	}

	/// <summary>
	/// The HTTP client component (over System.Net.Http), as its callers use it: settings given as
	/// "Name=value" texts (Config/pa: KeepAlive, PreserveConnection, EncodeURL, ...; "ResetTransferredData" clears
	/// the data received), the URL, extra request headers (SetOtherHeaders, pr, one "Name: value" per line), GET and
	/// POST with the events of IHttpContext raised on the listener, the data received (GetTransferredData, aO) and
	/// the response headers (C count, pI name, pw value).
	/// </summary>
	internal partial class HttpDownloader
	{
		private static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true });
		private IHttpContext events;
		private readonly object owner;
		private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly StringBuilder otherHeaders = new StringBuilder();
		private readonly List<string> options = new List<string>();
		private readonly List<KeyValuePair<string, string>> responseHeaders = new List<KeyValuePair<string, string>>();
		private int transferMode;
		private string url;
		private string host;
		private string scheme;
		private string requestLine;
		private string statusLine;
		private byte[] transferred = new byte[0];

		public HttpDownloader(IHttpContext events) : this(events, null)
		{
		}

		public HttpDownloader(IHttpContext events, object owner)
		{
			this.events = events;
			this.owner = owner;
		}

		/// <summary>Sets a "Name=value" setting and returns its value; a bare name returns the value set.</summary>
		public string Config(string setting)
		{
			if (setting == null)
				return "";
			int eq = setting.IndexOf('=');
			if (eq < 0)
			{
				if (string.Equals(setting.Trim(), "ResetTransferredData", StringComparison.OrdinalIgnoreCase))
				{
					transferred = new byte[0];
					return "";
				}
				string value;
				return settings.TryGetValue(setting.Trim(), out value) ? value : "";
			}
			settings[setting.Substring(0, eq).Trim()] = setting.Substring(eq + 1).Trim();
			return setting.Substring(eq + 1).Trim();
		}

		public void SetTransferMode(int mode)
		{
			transferMode = mode;
		}

		public void SetOtherHeaders(string headers)
		{
			otherHeaders.Clear();
			AddHeaderLines(headers);
		}

		public void Get(string address)
		{
			Send("GET", address, null);
		}

		public void Post(string address, byte[] body)
		{
			Send("POST", address, body);
		}

		public byte[] GetTransferredData()
		{
			return transferred;
		}

		private void AddHeaderLines(string headers)
		{
			if (string.IsNullOrEmpty(headers))
				return;
			if (otherHeaders.Length > 0 && !headers.StartsWith("\r\n"))
				otherHeaders.Append("\r\n");
			otherHeaders.Append(headers.TrimEnd('\r', '\n'));
		}

		private bool IsSet(string name)
		{
			string value;
			return settings.TryGetValue(name, out value) && (value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Sends the request and reads the whole response; a status of 400 or more is an error.</summary>
		private void Send(string method, string address, byte[] body)
		{
			if (address != null)
				url = address;
			string target = IsSet("EncodeURL") ? Uri.EscapeUriString(url) : url;
			using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), target))
			{
				if (body != null)
					request.Content = new ByteArrayContent(body);
				foreach (string line in otherHeaders.ToString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
				{
					int colon = line.IndexOf(':');
					if (colon > 0 && !request.Headers.TryAddWithoutValidation(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()) && request.Content != null)
						request.Content.Headers.TryAddWithoutValidation(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
				}
				if (IsSet("KeepAlive"))
					request.Headers.ConnectionClose = false;
				requestLine = method + " " + request.RequestUri.PathAndQuery + " HTTP/1.1";
				responseHeaders.Clear();
				if (events != null)
				{
					events.PW(0);
					if (body != null)
						events.BW(0, body.Length, body.Length, body);
					events.Pe(0);
				}
				using (HttpResponseMessage response = client.Send(request))
				{
					int code = (int)response.StatusCode;
					string version = "HTTP/" + response.Version.ToString(2);
					statusLine = version + " " + code + " " + response.ReasonPhrase;
					if (events != null)
						events.HX(version, code, response.ReasonPhrase);
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
						AddResponseHeader(header.Key, string.Join(", ", header.Value));
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
						AddResponseHeader(header.Key, string.Join(", ", header.Value));
					byte[] data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					transferred = data;
					if (events != null)
					{
						events.PW(1);
						events.BW(1, data.Length, data.Length, data);
						events.Pe(1);
					}
					if (code >= 400)
						throw new HttpRequestException(code + " " + response.ReasonPhrase, null, response.StatusCode);
				}
			}
		}

		private void AddResponseHeader(string name, string value)
		{
			responseHeaders.Add(new KeyValuePair<string, string>(name, value));
			if (events != null)
				events.WN(name, value);
		}

		// The names under which the connection session and the SSL settings reach the same members.
		public string pa(string setting) { return Config(setting); }
		public void pC(string address) { url = address; }
		public void pf(string option) { options.Add(option); }
		public void pr(string header) { AddHeaderLines(header); }
		public void Y(IHttpContext listener) { events = listener; }
		public string aO() { return Encoding.UTF8.GetString(transferred); }
		public string ab() { return requestLine; }
		public string p() { return statusLine; }
		public int C() { return responseHeaders.Count; }
		public string pI(int index) { return responseHeaders[index].Key; }
		public string pw(int index) { return responseHeaders[index].Value; }
		public void po(string value) { host = value; }
		public void ph(string value) { scheme = value; }
	}
}

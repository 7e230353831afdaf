using System.Collections;
using System.Text;

namespace DataAccess
{
	/// <summary>
	/// One HTTP request of the driver, made from its HttpRequestConfig (URL, the headers of BuildHeaders) and
	/// sent by an HttpDownloader whose events TimeoutLogSink hands back to the request's On* methods; these
	/// keep the response's content type and pass each event on to the primary sink. A status of 400 or more
	/// is a ProviderException whose details are the status ("404 Not Found."), after the sink has received
	/// the error body.
	/// </summary>
	internal partial class HttpRequest
	{
		private readonly HttpRequestConfig config;
		private readonly bool direct;
		private IHttpContext primary;
		private string body;
		private string contentType;
		private HttpDownloader downloader;

		public HttpRequest(HttpRequestConfig config) : this(config, false)
		{
		}

		public HttpRequest(HttpRequestConfig config, bool direct)
		{
			this.config = config;
			this.direct = direct;
		}

		public void SetPrimarySink(IHttpContext sink)
		{
			primary = sink;
		}

		public void SetBody(string text)
		{
			body = text;
		}

		public string GetContentType()
		{
			return contentType;
		}

		public void Get()
		{
			Send("GET");
		}

		public void Post()
		{
			Send("POST");
		}

		/// <summary>Forgets the body and the response of the last request.</summary>
		public void Reset()
		{
			body = null;
			contentType = null;
			downloader = null;
		}

		/// <summary>Stops listening to the request under way (its deadline has passed).</summary>
		public void ReleaseResources()
		{
			if (downloader != null)
				downloader.Y(null);
		}

		internal void Send(string method)
		{
			downloader = new HttpDownloader(new TimeoutLogSink(this));
			StringBuilder headers = new StringBuilder();
			foreach (DictionaryEntry header in (IDictionary)config.BuildHeaders())
				headers.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
			downloader.SetOtherHeaders(headers.ToString());
			contentType = null;
			try
			{
				if (method == "POST")
					downloader.Post(config.GetUrl(), Encoding.UTF8.GetBytes(body ?? ""));
				else
					downloader.Get(config.GetUrl());
			}
			catch (System.Net.Http.HttpRequestException e)
			{
				throw new ProviderException(e.StatusCode == null ? "" : ((int)e.StatusCode).ToString(), "HTTP protocol error. " + e.Message + ".", e.Message + ".");
			}
		}

		public void OnStatus(int code, string text) { if (primary != null) primary.uZ(code, text); }
		public void OnLogEvent(string connectionEvent, int code, string text) { if (primary != null) primary.QZ(connectionEvent, code, text); }
		public void OnMessage(int code, string text) { if (primary != null) primary.WO(code, text); }
		public void OnPhaseFinished(int direction) { if (primary != null) primary.Pe(direction); }
		public void OnProgress(int code, string text) { if (primary != null) primary.WX(code, text); }
		public void LogKerberosMessage(int level, string text, string kind) { if (primary != null) primary.HO(level, text, kind); }
		public void OnRedirect(string location, bool[] accept) { if (primary != null) primary.Wy(location, accept); }
		public void OnCookie(string name, string value, string expires, string domain, string path, bool secure) { if (primary != null) primary.XF(name, value, expires, domain, path, secure); }
		public void OnBodySent(byte[] certificate, string subject, string issuer, string status, bool[] accept) { if (primary != null) primary.NI(certificate, subject, issuer, status, accept); }
		public void OnUrlChanged(string text) { if (primary != null) primary.Pu(text); }
		public void OnPhaseStarted(int direction) { if (primary != null) primary.PW(direction); }
		public void OnResponseStatus(string version, int code, string description) { if (primary != null) primary.HX(version, code, description); }
		public void OnDataReceived(int direction, long total, int length, byte[] data) { if (primary != null) primary.BW(direction, total, length, data); }

		public void OnResponseHeader(string name, string value)
		{
			if (string.Equals(name, "Content-Type", System.StringComparison.OrdinalIgnoreCase))
				contentType = value;
			if (primary != null)
				primary.WN(name, value);
		}
	}

	/// <summary>
	/// Sends a request and gives back its response body as text (x with the method, Y and Send a GET,
	/// Execute like x): it is the request's primary sink and keeps the bytes received.
	/// </summary>
	internal class ResponseSink : IHttpContext
	{
		private readonly System.IO.MemoryStream received = new System.IO.MemoryStream();

		public string x(HttpRequest request, string method)
		{
			received.SetLength(0);
			request.SetPrimarySink(this);
			request.Send(method);
			return Encoding.UTF8.GetString(received.ToArray());
		}

		public string Y(HttpRequest request) { return x(request, "GET"); }
		public string Send(HttpRequest request) { return x(request, "GET"); }
		public string Execute(HttpRequest request, string method) { return x(request, method); }

		/// <summary>The text received so far (after a failed request: the error body).</summary>
		public string i() { return Encoding.UTF8.GetString(received.ToArray()); }

		// The response's data blocks are kept; the other events pass.
		public void uZ(int code, string text) { }
		public void QZ(string connectionEvent, int code, string text) { }
		public void WO(int code, string text) { }
		public void Pe(int direction) { }
		public void WX(int code, string text) { }
		public void WN(string name, string value) { }
		public void HO(int level, string text, string kind) { }
		public void Wy(string location, bool[] accept) { }
		public void XF(string name, string value, string expires, string domain, string path, bool secure) { }
		public void NI(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }
		public void Pu(string text) { }
		public void PW(int direction) { }
		public void HX(string version, int code, string description) { }
		public void BW(int direction, long total, int length, byte[] data)
		{
			if (direction == 1 && data != null)
				received.Write(data, 0, length);
		}
	}

	/// <summary>The same sink under the name that the metadata, storage and OAuth requests use.</summary>
	internal class RequestSubscriber : ResponseSink
	{
	}
}

using System;

namespace DataAccess
{
	// ComponentBase's members that Http3Connection (its HTTP/3 transport) calls (090's twin
	// Http3Connection.cs is out on the same ClientBase members): the URL's host and port, the request's header text, the log, and
	// the response as it comes in (o), kept as eX keeps an HTTP/1.1 response.
	internal partial class ComponentBase
	{
		// the body bytes of the response received so far (Http3Connection compares them with Content-Length)
		protected internal long receivedBodyBytes;

		private Uri RequestUri() { return new Uri(uc()); }

		// the host and port to connect to and the :authority's host and port (the request URL's)
		public string cm() { return RequestUri().Host; }

		public int VX() { return RequestUri().Port; }

		public string bb() { return cm(); }

		public int bM() { return VX(); }

		// the QUIC connection timeout in seconds (the component's timeout, as uj)
		public int cW() { return uj(); }

		// the object the QUIC connection shares as its context (the component's lock)
		public object q() { return syncRoot; }

		// the log level, a log line and a logged data dump (at level 3)
		public int uL() { return GetLogLevel(); }

		public void iU(string message, string type) { g(1, message, type); }

		public void ii(string text, string type) { g(3, text, type); }

		// the request's header lines, with the request line or without it (HTTP/3 carries method and path as pseudo-headers)
		public string Y(string method, bool withRequestLine)
		{
			string text = BuildRequestHeaderText(method);
			return withRequestLine ? text : text.Substring(text.IndexOf("\r\n", StringComparison.Ordinal) + 2);
		}

		// the application protocol the TLS handshake selected (ALPN, "h3")
		protected internal string negotiatedProtocol = "";

		public void aO(string protocol) { negotiatedProtocol = protocol ?? ""; }

		// the server certificate's check: the accept flag stays as the validation set it (no listener in the base)
		public virtual void f(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }

		// the response's parts: 0 a header (name, value; ":status" gives the status line), 1 the end of the headers, 2 body
		// bytes, 3 the end of the response
		public void o(int part, object data)
		{
			switch (part)
			{
				case 0:
					ObjectList3 pair = (ObjectList3)data;
					string name = (string)pair[0], value = (string)pair[1];
					if (name == ":status")
					{
						int code = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
						statusLine = "HTTP/3 " + value;
						responseBody = hmj;
						receivedBodyBytes = 0;
						transferredHeaders = "";
						NK("HTTP/3", code, "");
						return;
					}
					transferredHeaders += name + ": " + value + "\r\n";
					if (name.Equals("content-type", StringComparison.OrdinalIgnoreCase))
					{
						returnedContentType = value;
					}
					ye(name, value);
					return;
				case 1:
					QZ(1);
					return;
				case 2:
					byte[] bytes = (byte[])data;
					receivedBodyBytes += bytes.Length;
					byte[] body = new byte[responseBody.Length + bytes.Length];
					Array.Copy(responseBody, body, responseBody.Length);
					Array.Copy(bytes, 0, body, responseBody.Length, bytes.Length);
					responseBody = body;
					if (responseStream != null)
					{
						responseStream.Write(bytes, 0, bytes.Length);
					}
					NB(1, receivedBodyBytes, bytes);
					return;
				default:
					QP(1);
					return;
			}
		}

		public long Mb() { return receivedBodyBytes; }
	}

	internal static partial class StringUtil2
	{
		// a range's coded form (M: 8 lowercase hex; M writes one line whatever the flag): Http3Connection logs the request body so
		public static byte[] f(int format, byte[] data, int offset, int count, bool flag) { return M(format, a(data, offset, count)); }
	}
}

namespace DataAccess
{
	// The HTTP client component's members that DavRequest and WebSocketClient override or call (twin: 087's HttpClientCore,
	// a ConnectionBase too). The events are hooks that each component raises to its own listener; the base has none.
	internal partial class ComponentBase
	{
		// the request URL (087's HttpClientCore.GetUrl/SetUrl; DavRequest keeps it as its location)
		protected internal string url = "";

		public virtual string uc() { return url; }

		public virtual void rv(string value) { url = value ?? ""; }

		// two text settings that DavRequest keeps in its own fields (get cX/set eN, get cN/set ey) and the href of the response
		// (get cr/set vN); the base keeps them for the components that don't override them
		protected internal string option1 = "", option2 = "", href = "";

		public virtual string cX() { return option1; }

		public virtual void eN(string value) { option1 = value ?? ""; }

		public virtual string cN() { return option2; }

		public virtual void ey(string value) { option2 = value ?? ""; }

		public virtual string cr() { return href; }

		public virtual void vN(string value) { href = value ?? ""; }

		// the stream the response body goes to (TransferClient sets its DownloadStream with vd; DavRequest clears its href after it)
		protected internal DataStream responseStream;

		public virtual void vd(DataStream stream) { responseStream = stream; }

		// the stream the request body is read from (TransferClient sets its UploadStream with vP; DavRequest reads cjj after
		// base.vP) and whether it is closed once sent (cL(): TransferClient closes its input so)
		protected internal DataStream cjj;

		protected internal bool closeRequestStream;

		public virtual void vP(DataStream stream) { cjj = stream; }

		// the rest of the request stream's bytes (none without one), read in blocks of the buffer size: eX's body when none is
		// given, and the blob, bucket, file share and WebDAV clients' upload (signed, hashed or wrapped before it is sent)
		protected internal byte[] RequestStreamBytes()
		{
			return cjj == null ? System.Array.Empty<byte>() : cjj.ReadToEndBytes(bufferSize > 0 ? bufferSize : 8192);
		}

		public bool cL() { return closeRequestStream; }

		// WebSocketClient's eP (the stream received data goes to) and tL (sends a stream, closed at the end or not)
		public virtual void eP(DataStream stream) { vd(stream); }

		public virtual void tL(DataStream stream, bool closeStream) { vP(stream); closeRequestStream = closeStream; }

		// DavRequest's rH disposes its parser, then the base: the component's dispose (ConnectionBase.Dispose)
		public virtual void rH(bool disposing) { Dispose(disposing); }

		// the component's reset (DavRequest's vr = its ResetState over base.WZ; WebSocketClient's vr calls base.vr first)
		public virtual void vr() { WZ(); }

		// puts the request state back: URL, texts, streams, the last response and its error, then the component's fields
		protected internal virtual void WZ()
		{
			url = option1 = option2 = href = transferredHeaders = statusLine = authorization = otherHeaders = contentType = returnedContentType = "";
			ces = null;
			responseBody = hmj;
			O = null;
			responseStream = cjj = null;
			closeRequestStream = false;
			ResetFields();
		}

		// adds the component's own headers to the request (087's HttpClientCore.AppendCustomHeaders); the base adds none
		protected internal virtual void vZ(TextBuffer2 request) { }

		// whether the component is connected (WebSocketClient's Wd adds its own open state to base.Wd); set by vB
		protected internal bool connected;

		public virtual bool Wd() { return connected; }

		// connects (true) or disconnects (false); WebSocketClient's runs its handshakes
		public virtual void vB(bool connect) { connected = connect; }

		// connect to the URL / disconnect (WebSocketClient's WW and cK; its cK is vB(false))
		public virtual void WW() { vB(true); }

		public virtual void cK() { vB(false); }

		// the ready-to-send event (WebSocketClient's Wy flushes its queued bytes); the base has nothing queued
		public virtual void Wy() { }

		// events (087's HttpClientCore raises them to its sink: RaiseTransferData NB, RaiseHeader ye, RaiseRedirect yP,
		// NotifyCookie v, RaiseLog XA); DavRequest and WebSocketClient pass them to their listeners
		public virtual void NB(int direction, long transferred, byte[] data) { }

		public virtual void yF(int code, string text) { }

		// the disconnected event (WebSocketClient's yA reports the close code and reason; DavRequest calls base first)
		public virtual void yA(int code, string text) { }

		public virtual void ye(string name, string value) { }

		public virtual void yP(string location, bool[] accept) { }

		public virtual void NK(string version, int code, string reason) { }

		// the log event: the base writes it as a log line of the component (g)
		public virtual void XA(int level, string message, string source) { g(level, message, source); }

		// the start and end of a transfer (087's HttpClientCore.RaiseStartTransfer/RaiseEndTransfer)
		public virtual void QZ(int direction) { }

		public virtual void QP(int direction) { }

		public virtual void v(string name, string value, string expires, string domain, string path, bool secure) { }

		// the error that ended the request (087's HttpClientCore.coo, thrown when the wait ends): while it is set, the header and
		// cookie events stay quiet (DavRequest's ye and v test O == null)
		protected internal EdiException O;

		// ends the current wait with the given error (ChannelBase.sF's twin; DavRequest reports its parser's error so)
		public void sF(EdiException error)
		{
			lock (syncRoot)
			{
				O = error;
				System.Threading.Monitor.PulseAll(syncRoot);
			}
		}

		// the status line and the body of the last response (GisbSender and TransferClient log bT(), Mh() and bZ() so),
		// set by the component that reads the response
		protected internal string statusLine = "";

		protected internal byte[] responseBody = hmj;

		public string bT() { return statusLine; }

		public byte[] bZ() { return responseBody; }

		// the code of a status line ("HTTP/1.1 207 Multi-Status" -> "207"): DavRequest tests it for "2", WebSocketClient parses it
		public string ab(string line)
		{
			string[] parts = (line ?? "").Split(' ', 3);
			return parts.Length > 1 ? parts[1] : "";
		}

		// the reason of a status line (the text after the code): WebSocketClient reports it when the upgrade fails
		public string am(string line)
		{
			string[] parts = (line ?? "").Split(' ', 3);
			return parts.Length > 2 ? parts[2] : "";
		}

		// the URL read and set by name (WebSocketClient answers its "URL" setting with bh() and its Connect(url) sets it with ad)
		public string bh() { return url; }

		public void ad(string value) { url = value ?? ""; }

		// the timeout in seconds, 0 for none (WebSocketClient reads it with uj() and sets its DisconnectTimeout for the close
		// handshake with rc, then puts the old one back)
		protected internal int timeout;

		public int uj() { return timeout; }

		public void rc(int seconds) { timeout = seconds; }

		// a log line of the given type ("Info": WebSocketClient's connect and close messages), at the info level of g
		public void iY(string message, string type) { g(1, message, type); }

		// the request body (087's HttpClientCore.SetPostData): IdcrlClaimsProvider sets it and logs ces as the request it sent
		protected internal byte[] ces;

		public void aS(byte[] data) { ces = data; }

		// the Authorization header's value (IdcrlClaimsProvider sets "<type> <token>" before its request)
		protected internal string authorization = "";

		public void QA(string value) { authorization = value ?? ""; }

		// the URL schemes the component takes: WebSocketClient sets the plain ones (W, XB) to "WS" and the secure one (Xl) to "WSS"
		protected internal string W = "HTTP", XB = "HTTP", Xl = "HTTPS";

		// 087's HttpClientCore.GetUrl (AS2Sender logs and posts to it)
		public virtual string GetUrl() { return url; }

		// 087's HttpClientCore.GetOtherHeaders/SetOtherHeaders: extra header lines sent with the request (AS2Sender's Content-Length
		// and outgoing headers)
		protected internal string otherHeaders = "";

		public virtual string GetOtherHeaders() { return otherHeaders; }

		public virtual void SetOtherHeaders(string value) { otherHeaders = value ?? ""; }

		// 087's HttpClientCore.SetPostData (AS2Sender clears it with null): the request body, as aS
		public void SetPostData(byte[] value) { aS(value); }

		// the stream the request body is read from (AS2Sender sets its payload and clears it with null), as vP
		public void SetPostStream(DataStream stream) { vP(stream); }

		// 087's HttpClientCore.SetUserAgent and the From header (AS2Sender's settings)
		protected internal string userAgent = "", from = "";

		public void SetUserAgent(string value) { userAgent = value ?? ""; }

		public void SetFrom(string value) { from = value ?? ""; }

		// 087's HttpClientCore.SetKeepAlive: whether the connection stays open after the response (AS2Sender turns it off for
		// its HEAD request and back after it)
		protected internal bool keepAlive;

		public virtual void SetKeepAlive(bool value) { keepAlive = value; }

		// the headers of the last response (AS2Sender parses them and makes its receipt of them and the body), as Mh
		public string GetResponseHeaders() { return transferredHeaders; }

		public byte[] GetResponseBody() { return bZ(); }

		// the error that ended the last request (AS2Sender reports it in place of its own), as O
		public EdiException PendingError { get { return O; } }

		// OAuthAuthorizer's log line (the browser it launches, the token cache it reads and writes), at the info level of g
		public void Ol(string message) { g(1, message, "Info"); }

		// the settings chain of the components ("Name" read, "Name=value" written): ConnectionBase's last step comes here, and
		// each component's own hook (AS2Sender's and AsyncSessionConnector's ProcessSetting, SoapClient's GetProperty,
		// EbmsEdiComponent's ConfigureProperty, GisbSender's GetOrSetProperty) handles its settings and hands the rest on
		protected internal override string ApplySetting(SettingRequest request) { return ProcessSetting(request); }

		protected internal virtual string ProcessSetting(SettingRequest request) { return GetProperty(request); }

		protected internal virtual string GetProperty(SettingRequest request) { return ConfigureProperty(request); }

		protected internal virtual string ConfigureProperty(SettingRequest request) { return GetOrSetProperty(request); }

		protected internal virtual string GetOrSetProperty(SettingRequest request) { return base.ApplySetting(request); }

		// the component's reset (AS2Sender and GisbSender reset their own fields, then the base): the request state, as vr
		public virtual void Reset() { vr(); }

		// the reset of the request state that TransferClient, SoapClient, OAuthAuthorizer and EbmsEdiComponent extend, as WZ
		public virtual void ResetState() { WZ(); }

		// the session's reset (EbmsEdiComponent's): the request state too
		public virtual void ResetSession() { ResetState(); }

		// the client certificate (AS2Sender keeps its own for signing and hands the rest to the base)
		protected internal CertificateHandle certificate;

		public virtual void SetCertificate(CertificateHandle value) { certificate = value; }

		public virtual CertificateHandle GetCertificate() { return certificate; }

		// the action the component is at (087's HttpClientCore.GetPendingAction/PerformAction): SoapClient performs its POST with
		// ProcessState(2) and its reset with (4), as eX; EndRequest puts it back to 0
		protected internal int currentAction;

		public virtual int GetCurrentState() { return currentAction; }

		public virtual void ProcessState(int action) { eX(action); }

		public virtual void EndRequest() { currentAction = 0; }

		// wakes the wait of the component (TransferClient's Interrupt stops its transfer, then the base's)
		public virtual void Interrupt()
		{
			lock (syncRoot)
			{
				System.Threading.Monitor.PulseAll(syncRoot);
			}
		}

		// SoapClient's SOAPAction header, added with the component's own headers (vZ)
		protected internal virtual void WriteSoapActionHeader(TextBuffer2 headerBuffer) { vZ(headerBuffer); }

		// OAuthAuthorizer's hooks: the end of a request (vs) and the check of its receive timeouts while it waits
		public virtual void vs() { }

		internal virtual void CheckReceiveTimeouts(int value) { }

		// the events each component raises to its own listener under its own names (AS2Sender's Forward*, SoapClient's XML
		// parse events, GisbSender's and TransferClient's request, response and transfer events, OAuthAuthorizer's transfer
		// progress Xt: 087's HttpClientCore.RaiseTransferData); the base raises none to a listener
		public virtual void ForwardError(int code, string message) { }

		public virtual void ForwardNotice(int code, string message) { }

		public virtual void ForwardWarning(int code, string message) { }

		public virtual void ForwardSignal(string name, string message) { }

		public virtual void ForwardProgressStart(int value) { }

		public virtual void ForwardProgressEnd(int value) { }

		public virtual void ForwardBlockRead(int value, long position, int length, byte[] data) { }

		public virtual void LogSslParameters(string message) { }

		public virtual void ForwardResponseHeaders(byte[] data, bool addTerminator) { }

		public virtual void ForwardResponseBody(int length, byte[] data) { }

		public virtual void OnNodeStart(int kind, string text) { }

		public virtual void OnAttribute(string name, int index, string value, string uri) { }

		public virtual void OnFlagsRead(string name, bool[] flags) { }

		public virtual void OnIndexedText(int index, string text) { }

		public virtual void OnNameValue(string name, string value) { }

		public virtual void OnFullElement(string name, string prefix, string uri, string localName, string text, bool flag) { }

		public virtual void OnBinaryStart(int index) { }

		public virtual void OnBinaryChunk(int index, long length, byte[] data) { }

		public virtual void OnBinaryEnd(int index) { }

		public virtual void OnTextInt(int kind, string text) { }

		public virtual void OnTextPair(int kind, string first, string second) { }

		public virtual void OnRequestLine(int connectionId, string message) { }

		public virtual void OnResponseStatus(int connectionId, string message) { }

		public virtual void OnResponseHeader(int connectionId, string text) { }

		public virtual void OnHeaderPair(string name, string value) { }

		public virtual void OnStatusMessage(string message) { }

		public virtual void OnBodyPart(byte[] data, string headers, string output, string url, bool[] flags) { }

		public virtual void OnBeginRequest(int phase) { }

		public virtual void OnEndResponse(int phase) { }

		public virtual void OnDataTransfer(int direction, long transferred, int percentDone, byte[] data) { }

		public virtual void OnDataSent(byte[] data, bool flag) { }

		public virtual void OnDataReceived(int direction, byte[] data) { }

		public virtual void Xt(int direction, long transferred, int percentDone, byte[] data) { }

		public virtual void OnStatusChanged(int direction) { }

		public virtual void OnStatusText(int code, string text) { }

		public virtual void OnHeader(string name, string value) { }

		public virtual void OnError(int code, string message, string details) { }

		public virtual void OnDataRead(int direction) { }

		public virtual void OnData(int direction, long position, int length, byte[] data) { }

		// AS2Sender's settings read back (087's HttpClientCore.GetUserAgent, GetUserName/SetUserName, GetPassword/SetPassword)
		public string GetUserAgent() { return userAgent; }

		public string GetFrom() { return from; }

		public bool GetKeepAlive() { return keepAlive; }

		protected internal string user = "", password = "";

		public virtual string GetUser() { return user; }

		public virtual void SetUser(string value) { user = value ?? ""; }

		public virtual string GetPassword() { return password; }

		public virtual void SetPassword(string value) { password = value ?? ""; }

		// AS2Sender's FollowRedirects and AuthScheme settings (numbers, read and written by its ProcessSetting)
		protected internal int followRedirects, authScheme;

		public int GetFollowRedirects() { return followRedirects; }

		public void SetFollowRedirects(int value) { followRedirects = value; }

		public int GetAuthScheme() { return authScheme; }

		public void SetAuthScheme(int value) { authScheme = value; }

		// whether the body is sent chunked (087's HttpClientCore.useChunkedEncoding; AS2Sender streams its payload so)
		protected internal bool useChunkedEncoding;

		public bool IsChunkedTransfer() { return useChunkedEncoding; }

		// the method that replaces the action's own (TransferClient's OE("PATCH") and OE("MOVE") before eX, OE("") after)
		protected internal string customMethod = "";

		public void OE(string method) { customMethod = method ?? ""; }

		// the most response bytes kept, 0 for all (TransferClient's ON(TransferredDataLimit) when it limits them, ON(0) else)
		protected internal long transferredDataLimit;

		public void ON(long limit) { transferredDataLimit = limit; }

		// the progress of the request's (0) and the response's (1) transfer, as StreamConnection's progressTrackers (DavRequest
		// reports the percent of its transfer events with cjm[direction].V(bytes), TransferClient reads the total cjm[1].l)
		protected internal ProgressTracker[] cjm = { new ProgressTracker(), new ProgressTracker() };

		// 087's HttpClientCore.PerformAction: 0 disconnects, 4 resets the last response, 1 GET, 2 POST, 3 HEAD, 5 PUT and 6 DELETE
		// (or the custom method) send the request to the URL (uc(): DavRequest keeps its own) over .NET's HttpClient, with the
		// other headers, user agent, From, authorization, keep-alive, redirects and timeout set, and keep the response's
		// status line, headers (raised as ye) and body (also written to the response stream set with vd), raising the status
		// line (NK), headers (ye) and the response's transfer (QZ, NB, QP) as 087's does
		public virtual void eX(int action)
		{
			if (action == 0) { vB(false); return; }
			statusLine = transferredHeaders = returnedContentType = "";
			responseBody = hmj;
			if (action == 4) return;
			string[] methods = { null, "GET", "POST", "HEAD", null, "PUT", "DELETE" };
			string method = customMethod.Length > 0 ? customMethod : action > 0 && action < methods.Length ? methods[action] : null;
			if (method == null) throw new System.ArgumentOutOfRangeException(nameof(action));
			if (currentAction != 0) throw new EdiException(143, "Busy performing other action.");
			currentAction = action;
			O = null;
			try
			{
				var request = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod(method), uc());
				byte[] body = ces;
				if ((body == null || body.Length == 0) && cjj != null)
				{
					body = RequestStreamBytes();
					if (closeRequestStream) cjj.Close();
				}
				if (body != null && (body.Length > 0 || action == 2 || action == 5)) request.Content = new System.Net.Http.ByteArrayContent(body);
				cjm[0].l = body != null ? body.Length : 0;
				foreach (string line in otherHeaders.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries))
				{
					int colon = line.IndexOf(':');
					if (colon <= 0) continue;
					string name = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
					if (!request.Headers.TryAddWithoutValidation(name, value) && request.Content != null)
						request.Content.Headers.TryAddWithoutValidation(name, value);
				}
				if (userAgent.Length > 0) request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
				if (from.Length > 0) request.Headers.TryAddWithoutValidation("From", from);
				if (authorization.Length > 0) request.Headers.TryAddWithoutValidation("Authorization", authorization);
				else if (user.Length > 0)
					request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
						System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(user + ":" + password)));
				if (contentType.Length > 0 && request.Content != null) request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				if (accept.Length > 0) request.Headers.TryAddWithoutValidation("Accept", accept);
				if (referer.Length > 0) request.Headers.TryAddWithoutValidation("Referer", referer);
				if (pragma.Length > 0) request.Headers.TryAddWithoutValidation("Pragma", pragma);
				if (startByte > 0) request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(startByte, null);
				if (System.Version.TryParse(httpVersion, out System.Version version)) request.Version = version;
				request.Headers.ConnectionClose = !keepAlive;
				if (cet != null)
				{
					cet.Clear();
					cet.C(BuildRequestHeaders(method));
				}
				using var handler = new System.Net.Http.HttpClientHandler { AllowAutoRedirect = followRedirects != 0 };
				using var client = new System.Net.Http.HttpClient(handler);
				if (timeout > 0) client.Timeout = System.TimeSpan.FromSeconds(timeout);
				using var response = client.Send(request, System.Net.Http.HttpCompletionOption.ResponseHeadersRead);
				statusLine = "HTTP/" + response.Version + " " + (int) response.StatusCode + " " + response.ReasonPhrase;
				NK("HTTP/" + response.Version, (int) response.StatusCode, response.ReasonPhrase ?? "");
				var headers = new System.Text.StringBuilder();
				foreach (var header in System.Linq.Enumerable.Concat(response.Headers, response.Content.Headers))
				{
					foreach (string value in header.Value)
					{
						headers.Append(header.Key).Append(": ").Append(value).Append("\r\n");
						ye(header.Key, value);
					}
				}
				transferredHeaders = headers.ToString();
				byte[] data = method == "HEAD" ? hmj : response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				cjm[1].l = data.Length;
				QZ(1);
				if (data.Length > 0) NB(1, data.Length, data);
				QP(1);
				if (responseStream != null) responseStream.Write(data, 0, data.Length);
				if (transferredDataLimit > 0 && data.Length > transferredDataLimit) System.Array.Resize(ref data, (int) transferredDataLimit);
				responseBody = data;
				returnedContentType = response.Content.Headers.ContentType?.ToString() ?? "";
				// an error status ends the request with 151 (SoapClient catches it and reads the fault from the body; 087's
				// HttpClientCore's "HTTP protocol error. <code> <reason>")
				if (!response.IsSuccessStatusCode)
					throw new EdiException(151, "HTTP protocol error. " + ab(statusLine) + " " + am(statusLine));
			}
			finally
			{
				currentAction = 0;
			}
		}

		// the request's Content-Type (OAuthAuthorizer's form posts, SoapClient's rr(GetContentType())) and the response's (bN():
		// SoapClient reads a fault from an error response when it is xml)
		protected internal string contentType = "", returnedContentType = "";

		public void rr(string value) { contentType = value ?? ""; }

		public string bN() { return returnedContentType; }

		// the request body as sent (SoapClient's GetRequestXml, and its response text when no response came)
		public byte[] bs() { return ces ?? hmj; }

		// 087's HttpClientCore.SetUrl, Post and Head (AS2Sender posts its message and sends a HEAD request first)
		public virtual void SetUrl(string value) { url = value ?? ""; }

		public virtual void Post(string targetUrl) { SetUrl(targetUrl); eX(2); }

		public virtual void SendHeadRequest(string targetUrl) { SetUrl(targetUrl); eX(3); }

		// 087's HttpClientCore.SetContentType, as rr (AS2Sender clears it with null)
		public virtual void SetContentType(string value) { rr(value); }

		// the request's Accept, Referer and Pragma headers, HTTP version ("1.1"), first byte (a Range from it when > 0) and the
		// buffer size its body is read with (AS2Sender's settings and the headers it takes from its outgoing headers)
		protected internal string accept = "", referer = "", pragma = "", httpVersion = "1.1";

		protected internal long startByte;

		protected internal int bufferSize;

		public void SetAccept(string value) { accept = value ?? ""; }

		public void SetReferer(string value) { referer = value ?? ""; }

		public void SetPragma(string value) { pragma = value ?? ""; }

		public void SetHttpVersion(string value) { httpVersion = value ?? ""; }

		public void SetStartByte(long value) { startByte = value; }

		public void SetBufferSize(int value) { bufferSize = value; }

		// AS2Sender's Reset resets the base's properties so: the request state, as vr
		public virtual void ResetProperties() { vr(); }

		// GisbSender's names for SetHttpVersion ("1.1") and SetUserAgent, set in its constructor as AS2Sender's are
		public void Of(string value) { SetHttpVersion(value); }

		public void OH(string value) { SetUserAgent(value); }

		// TransferClient's buffer size (1 MB at its reset), as SetBufferSize
		public void vt(int value) { SetBufferSize(value); }

		// the Authorization header's value set with QA (OAuthAuthorizer keeps it before its own request)
		public string vc() { return authorization; }

		// the reset of the request (GisbSender's Reset, OAuthAuthorizer's before its own request), as vr
		public virtual void WP() { vr(); }

		// GisbSender's names for Get/SetAuthScheme (its AuthScheme setting; OAuthAuthorizer sets 0) and for SetAccept, SetFrom,
		// SetReferer, SetPragma (it takes them from its outgoing headers as AS2Sender does)
		public int bC() { return GetAuthScheme(); }

		public void aq(int value) { SetAuthScheme(value); }

		public void aX(string value) { SetAccept(value); }

		public void az(string value) { SetFrom(value); }

		public void OO(string value) { SetReferer(value); }

		public void Ob(string value) { SetPragma(value); }

		// 087's HttpClientCore.BuildRequest: the request line and headers the request carries, ending in an empty line
		// (AS2Sender and GisbSender write them before the body when they save the message with its headers)
		public virtual string BuildRequestHeaderText(string method)
		{
			var text = new System.Text.StringBuilder();
			System.Uri.TryCreate(url, System.UriKind.Absolute, out System.Uri uri);
			text.Append(method).Append(' ').Append(uri != null ? uri.PathAndQuery : url).Append(" HTTP/").Append(httpVersion).Append("\r\n");
			if (uri != null) text.Append("Host: ").Append(uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port).Append("\r\n");
			string[,] headers = { { "Accept", accept }, { "Referer", referer }, { "Pragma", pragma }, { "User-Agent", userAgent },
				{ "From", from }, { "Content-Type", contentType }, { "Authorization", authorization } };
			for (int index = 0; index < headers.GetLength(0); index++)
			{
				if (headers[index, 1].Length > 0) text.Append(headers[index, 0]).Append(": ").Append(headers[index, 1]).Append("\r\n");
			}
			if (otherHeaders.Length > 0) text.Append(otherHeaders.EndsWith("\n") ? otherHeaders : otherHeaders + "\r\n");
			return text.Append("\r\n").ToString();
		}

		public byte[] BuildRequestHeaders(string method) { return System.Text.Encoding.UTF8.GetBytes(BuildRequestHeaderText(method)); }

		// GisbSender's names for them
		public string z(string method) { return BuildRequestHeaderText(method); }

		public byte[] aa(string method) { return BuildRequestHeaders(method); }

		// the line terminator appended after a line that ends one (CRLF, EmptyBytes.hml, as WebSocketClient's yZ appends it):
		// AS2Sender's ForwardResponseHeaders and GisbSender's OnDataSent add it to what they capture and log
		public byte[] GetLineTerminator() { return hml; }

		public byte[] VO() { return hml; }
	}
}

using System.IO;

namespace OAuthClient
{
	/// <summary>
	/// The listener of an HTTP exchange (held by no part; its members are the names HttpRequestProcessor calls on its
	/// listener and HttpRequestHandler implements): AT connected (code, text), Uw connection status (event, code, text),
	/// AK disconnected, Am an error, Ab a response header, Ub a log line (level, message, type), AR a redirect
	/// (location, accept), ne a cookie (name, value, expires, domain, path, secure), UJ the status line (version,
	/// code, text), dK/dL the start and end of a body (0 request, 1 response), wv its data (direction, bytes so far,
	/// percent, chunk), dT an SSL status, mp the server certificate (encoded, subject, issuer, status, accept).
	/// </summary>
	internal interface IOutputStream
	{
		void AT(int code, string text);

		void Uw(string name, int code, string text);

		void AK(int code, string text);

		void Am(int code, string text);

		void Ab(string name, string value);

		void Ub(int level, string message, string type);

		void AR(string location, bool[] accept);

		void ne(string name, string value, string expires, string domain, string path, bool secure);

		void UJ(string version, int code, string text);

		void dK(int direction);

		void dL(int direction);

		void wv(int direction, long bytesTransferred, int percentDone, byte[] data);

		void dT(string message);

		void mp(byte[] certificate, string subject, string issuer, string status, bool[] accept);
	}

	/// <summary>
	/// What an HTTP request's callback is taken as (DataLakeRequest.Send, the storages): no member is called through
	/// it; its implementers are also IOutputStream listeners.
	/// </summary>
	internal interface IResponseCallback
	{
	}

	/// <summary>
	/// The engine's listener inside HttpRequestProcessor: each event of the exchange goes to the processor's Notify
	/// member of the same moment (its logs, status checks, cookies, headers and its own listeners). k sets the retry
	/// deadline (milliseconds of BufferCopy.V) and Y tells whether it has passed, when the processor gives up the
	/// connection after a failure.
	/// </summary>
	internal sealed class EventBridge : IOutputStream
	{
		private readonly HttpRequestProcessor processor;
		private long deadline;

		public EventBridge(HttpRequestProcessor processor)
		{
			this.processor = processor;
		}

		public void k(long value) { deadline = value; }

		public bool Y() { return deadline > 0 && BufferCopy.V() > deadline; }

		public void AT(int code, string text) { processor.NotifyStatusReceived(code, text); }

		public void Uw(string name, int code, string text) { processor.NotifyResponseStart(name, code, text); }

		public void AK(int code, string text) { processor.NotifyStatusError(code, text); }

		public void Am(int code, string text) { processor.NotifyFailure(code, text); }

		public void Ab(string name, string value) { processor.NotifyHeader(name, value); }

		public void Ub(int level, string message, string type) { processor.LogKerberos(level, message, type); }

		public void AR(string location, bool[] accept) { processor.NotifyRedirect(location, accept); }

		public void ne(string name, string value, string expires, string domain, string path, bool secure) { processor.NotifyCookie(name, value, expires, domain, path, secure); }

		public void UJ(string version, int code, string text) { processor.NotifyResponseReceived(version, code, text); }

		public void dK(int direction) { processor.NotifyRequestStage(direction); }

		public void dL(int direction) { processor.NotifyResponseEnd(direction); }

		public void wv(int direction, long bytesTransferred, int percentDone, byte[] data) { processor.NotifyData(direction, bytesTransferred, percentDone, data); }

		public void dT(string message) { processor.NotifyAction(message); }

		public void mp(byte[] certificate, string subject, string issuer, string status, bool[] accept) { processor.ProcessResponse(certificate, subject, issuer, status, accept); }
	}

	/// <summary>
	/// The base of EventAdapter and ReceiverAdapter (held by no part): a request run on an
	/// HttpRequestProcessor with the handler attached as its listener, the response body gathered and given back as
	/// text in the response's charset (UTF-8 if it names none), or as bytes by D. Y posts, x gets, c, D and Send run the method named; H and g
	/// give the body received so far as text and bytes (a handler set as a processor's listener gathers it too).
	/// Each listener event is one overridable member under both the IDataCommands and the IOutputStream names; only
	/// DataChunk keeps anything (the response's bytes).
	/// </summary>
	internal abstract partial class ProtocolHandler : IDataCommands, IOutputStream
	{
		private MemoryStream body = new MemoryStream();

		protected internal abstract void Attach(HttpRequestProcessor processor);

		protected internal abstract void Detach(HttpRequestProcessor processor);

		public string Y(HttpRequestProcessor processor) { return this.c(processor, "POST"); }

		public string x(HttpRequestProcessor processor) { return this.c(processor, "GET"); }

		public string Send(HttpRequestProcessor processor, string method) { return this.c(processor, method); }

		/// <summary>The body of a request of the method as bytes (DownloadFileOperation's file data).</summary>
		public byte[] D(HttpRequestProcessor processor, string method)
		{
			this.c(processor, method);
			return this.g();
		}

		/// <summary>The body received so far as text, in the last response's charset (UTF-8 if none is known).</summary>
		public string H()
		{
			try
			{
				return StringUtil2.uy(body.ToArray(), charset);
			}
			catch (System.ArgumentException)
			{
				return StringUtil2.uy(body.ToArray(), "utf-8");
			}
		}

		/// <summary>The body received so far as bytes.</summary>
		public byte[] g() { return body.ToArray(); }

		private string charset = "utf-8";

		public string c(HttpRequestProcessor processor, string method)
		{
			this.Run(processor, method);
			return this.H();
		}

		/// <summary>Sends the request, keeping its body and the charset its content type names.</summary>
		internal void Run(HttpRequestProcessor processor, string method)
		{
			body = new MemoryStream();
			this.Attach(processor);
			try
			{
				processor.SendRequest(method.ToLowerInvariant());
			}
			finally
			{
				this.Detach(processor);
			}
			charset = "utf-8";
			string type = processor.GetContentType();
			int at = type == null ? -1 : type.ToLowerInvariant().IndexOf("charset=");
			if (at >= 0)
			{
				charset = type.Substring(at + 8).Split(';')[0].Trim().Trim('"');
			}
		}

		public virtual void DataChunk(int direction, byte[] data, int offset, int count)
		{
			if (direction == 1)
			{
				body.Write(data, offset, count);
			}
		}

		public virtual void DataStatus(int code, string description) { }

		public virtual void DataScheduleAt(string name, int code, string value) { }

		public virtual void DataNote(int code, string description) { }

		public virtual void DataState(int code, string description) { }

		public virtual void DataPair(string name, string value) { }

		public virtual void DataTriple(int code, string name, string value) { }

		public virtual void DataFlags(string name, bool[] flags) { }

		public virtual void DataRecord(string name, string path, string type, string owner, string value, bool flag) { }

		public virtual void DataBlock(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }

		public virtual void DataRemove(string name) { }

		public virtual void DataRetry(int code) { }

		public virtual void DataCancel(int code) { }

		public virtual void DataLookup(string name, int code, string value) { }

		public void AT(int code, string text) { this.DataStatus(code, text); }

		public void Uw(string name, int code, string text) { this.DataScheduleAt(name, code, text); }

		public void AK(int code, string text) { this.DataNote(code, text); }

		public void Am(int code, string text) { this.DataState(code, text); }

		public void Ab(string name, string value) { this.DataPair(name, value); }

		public void Ub(int level, string message, string type) { this.DataTriple(level, message, type); }

		public void AR(string location, bool[] accept) { this.DataFlags(location, accept); }

		public void ne(string name, string value, string expires, string domain, string path, bool secure) { this.DataRecord(name, value, expires, domain, path, secure); }

		public void UJ(string version, int code, string text) { this.DataLookup(version, code, text); }

		public void dK(int direction) { this.DataRetry(direction); }

		public void dL(int direction) { this.DataCancel(direction); }

		public virtual void wv(int direction, long bytesTransferred, int percentDone, byte[] data) { this.DataChunk(direction, data, 0, data.Length); }

		public void dT(string message) { this.DataRemove(message); }

		public void mp(byte[] certificate, string subject, string issuer, string status, bool[] accept) { this.DataBlock(certificate, subject, issuer, status, accept); }
	}
}

namespace OAuthClient
{
	/// <summary>A sign-in service's client (Okta, AD FS, PingFederate, OneLogin, CyberArk, Crowd, the SAML builder): the authorization value (an assertion or token) it obtains.</summary>
	internal interface AuthenticatorBase
	{
		string GetAuthorizationValue(MelmeTro.MIRORELContext context);
	}
}

namespace OAuthClient
{
	/// <summary>HttpRequestHandler's names for three of the listener's events (header, status line, data), one line each.</summary>
	internal partial class HttpRequestHandler
	{
		public void Ab(string name, string value) { this.OnHeader(name, value); }

		public void UJ(string version, int code, string text) { this.OnStatus(version, code, text); }

		public void wv(int direction, long bytesTransferred, int percentDone, byte[] data) { this.OnData(direction, bytesTransferred, percentDone, data); }
	}
}

namespace OAuthClient
{
	/// <summary>
	/// ResponseCollector's names for the listener's events, one line each. Its implementers list the events in the
	/// same order as HttpRequestHandler (connected, connection status, disconnected, end of a body, error, header,
	/// log, redirect, cookie, ...), and RequestBase's bodies tell the two one-number events apart: OnStateChanged(1)
	/// finishes the response (the end of a body, dL), OnFinish resets the response buffer (its start, dK).
	/// </summary>
	partial class ResponseCollector
	{
		public void AT(int code, string text) { this.OnStatusLine(code, text); }

		public void Uw(string name, int code, string text) { this.OnStartElement(name, code, text); }

		public void AK(int code, string text) { this.OnInfo(code, text); }

		public void dL(int direction) { this.OnStateChanged(direction); }

		public void Am(int code, string text) { this.OnWarning(code, text); }

		public void Ab(string name, string value) { this.OnHeader(name, value); }

		public void Ub(int level, string message, string type) { this.OnNotify(level, message, type); }

		public void AR(string location, bool[] accept) { this.OnValues(location, accept); }

		public void ne(string name, string value, string expires, string domain, string path, bool secure) { this.OnFieldData(name, value, expires, domain, path, secure); }

		public void mp(byte[] certificate, string subject, string issuer, string status, bool[] accept) { this.OnBinaryPart(certificate, subject, issuer, status, accept); }

		public void dT(string message) { this.OnText(message); }

		public void dK(int direction) { this.OnFinish(direction); }

		public void UJ(string version, int code, string text) { this.OnProgress(version, code, text); }

		public void wv(int direction, long bytesTransferred, int percentDone, byte[] data) { this.OnData(direction, bytesTransferred, percentDone, data); }
	}
}

namespace OAuthClient
{
	/// <summary>PagedQueryOperation's names for the listener's events (in the order ResponseCollector lists them), one line each.</summary>
	internal partial class PagedQueryOperation
	{
		public void AT(int code, string text) { this.OnStatusMessage(code, text); }

		public void Uw(string name, int code, string text) { this.OnInfoLine(name, code, text); }

		public void AK(int code, string text) { this.OnWarning(code, text); }

		public void dL(int direction) { this.OnStatusCode(direction); }

		public void Am(int code, string text) { this.OnErrorMessage(code, text); }

		public void Ab(string name, string value) { this.OnHeaderReceived(name, value); }

		public void Ub(int level, string message, string type) { this.OnNotice(level, message, type); }

		public void AR(string location, bool[] accept) { this.OnFlags(location, accept); }

		public void ne(string name, string value, string expires, string domain, string path, bool secure) { this.OnRecordField(name, value, expires, domain, path, secure); }

		public void mp(byte[] certificate, string subject, string issuer, string status, bool[] accept) { this.OnBinaryChunk(certificate, subject, issuer, status, accept); }

		public void dT(string message) { this.OnText(message); }

		public void dK(int direction) { this.OnCount(direction); }

		public void UJ(string version, int code, string text) { this.OnNamedValue(version, code, text); }

		public void wv(int direction, long bytesTransferred, int percentDone, byte[] data) { this.OnDataChunk(direction, bytesTransferred, percentDone, data); }
	}
}

namespace OAuthClient
{
	/// <summary>CyberArk's name for the sign-in's authorization value (Authenticate).</summary>
	internal partial class CyberArkAuthenticator
	{
		public string GetAuthorizationValue(MelmeTro.MIRORELContext context) { return this.Authenticate(context); }
	}
}

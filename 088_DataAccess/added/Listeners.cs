namespace DataAccess
{
	/// <summary>Receives the validation errors of an EDI segment or element.</summary>
	internal interface ErrorReporter
	{
		void Report(int code, string message, int segmentIndex, string segmentText, string group, string errorCode, string elementCode, int elementPosition, int line, int column);
	}

	/// <summary>Receives the log lines of the Kerberos component.</summary>
	internal interface LogHandlerBase
	{
		void LogError(int code, string message);
		void LogWithLevel(int level, string message, string detail);
		void LogMessage(int code, string message);
	}

	/// <summary>The callbacks of a secure connection that files and certificate hashes are handed to. TlsHandshake calls
	/// them: Qd a log line, v the peer's certificate (encoded, two names, the validation status, the verdict in place);
	/// the implementers name them OnMessage/ForwardMessage/OnProtocolSelected/OnError and OnTlsVerify/DispatchCertificates/
	/// ValidateCertificate/OnMdnReceived (Http3Connection, TlsOptionsHandler, TlsHandshake2, StatusClient).</summary>
	internal interface ICallbackSink
	{
		void Qd(string message);

		void v(byte[] certificate, string subject, string issuer, string status, bool[] accept);
	}

	/// <summary>
	/// Receives the events of an XML document as a parser reads them (ConnectionWrapper hands them on under these names):
	/// Pm text, PF comment, BG end of element, PA end of a namespace prefix, Wj error, WG entity (its replacement text in
	/// the array), PP whitespace, Pd doctype, PZ processing instruction, WI marked section (keyword, text), BI start of
	/// element, Wm namespace prefix (prefix, URI). The wrapper lists them in alphabetical order of their event names
	/// (characters, comment, end element, end prefix, error, entity, whitespace, meta, PI, section, start element, start prefix):
	/// the argument shapes of its list fit that order only.
	/// </summary>
	internal interface IXmlHandler
	{
		void Pm(string text);
		void PF(string text);
		void BG(string uri, string localName, string qualifiedName, bool isEmpty);
		void PA(string prefix);
		void Wj(int code, string message);
		void WG(string name, string[] replacement);
		void PP(string text);
		void Pd(string text);
		void PZ(string text);
		void WI(string keyword, string text);
		void BI(string uri, string localName, string qualifiedName, bool isEmpty);
		void Wm(string prefix, string uri);
	}

	/// <summary>
	/// The receiver of an XML parser's events (XmlTextParser calls them): vL text, vI comment, XF end of element, vs end
	/// of a namespace prefix, yv error, tB entity (the handler may replace values[0]), vj whitespace, vm doctype,
	/// vG processing instruction, tK marked section, Xm start of element, tt namespace prefix (prefix, URI).
	/// </summary>
	internal interface IEdiWriter
	{
		void vL(string text);
		void vI(string text);
		void XF(string uri, string localName, string qualifiedName, bool isEmpty);
		void vs(string uri);
		void yv(int code, string message);
		void tB(string name, string[] values);
		void vj(string text);
		void vm(string text);
		void vG(string text);
		void tK(string keyword, string text);
		void Xm(string uri, string localName, string qualifiedName, bool isEmpty);
		void tt(string prefix, string uri);
	}

	/// <summary>Tells whether two tables of a statement are the same (by name or alias).</summary>
	internal interface ITableMatcher
	{
		bool TablesMatch(EvdeFen.Sql.SqlTable a, EvdeFen.Sql.SqlTable b);
	}

	/// <summary>Tells whether two columns of a statement are the same (by table and name or alias).</summary>
	internal interface ColumnMatcherBase
	{
		bool ColumnsMatch(EvdeFen.Sql.SqlColumn a, EvdeFen.Sql.SqlColumn b);
	}

	/// <summary>Rewrites a column of a SELECT (a function the source does not know) into an expression it knows.</summary>
	internal interface IColumnRewriter
	{
		bool CanRewrite(EvdeFen.Sql.SqlColumn column);
		EvdeFen.Sql.SqlExpression Rewrite(EvdeFen.Sql.SqlColumn column);
	}

	/// <summary>The side of an HTTP request listener that receives the body.</summary>
	internal interface IWriteSink
	{
	}

	/// <summary>
	/// The events of an HTTP request (HttpDownloader raises them), in the order in which its listeners list them:
	/// connected (code, text), connection status (event, code, text), disconnected (code, text), end of a
	/// transfer (direction: 0 the request, 1 the response), error (code, text), a response header (name, value),
	/// a log line (level, text, kind), a redirect (location, accept flag), a cookie (name, value, expires,
	/// domain, path, secure), the server certificate (certificate, subject, issuer, status, accept flag), the
	/// TLS status (text), start of a transfer (direction), the response status line (version, code,
	/// description) and a block of data (direction, bytes so far, length, data).
	/// </summary>
	internal interface IHttpContext
	{
		void uZ(int code, string text);
		void QZ(string connectionEvent, int code, string text);
		void WO(int code, string text);
		void Pe(int direction);
		void WX(int code, string text);
		void WN(string name, string value);
		void HO(int level, string text, string kind);
		void Wy(string location, bool[] accept);
		void XF(string name, string value, string expires, string domain, string path, bool secure);
		void NI(byte[] certificate, string subject, string issuer, string status, bool[] accept);
		void Pu(string text);
		void PW(int direction);
		void HX(string version, int code, string description);
		void BW(int direction, long total, int length, byte[] data);
	}
}

namespace DataAccess
{
	/// <summary>A data channel of a transfer session: my() sends a block, mN() reads the next block into the buffer.</summary>
	internal interface IDataChannel
	{
		void my(ByteBuffer2 block);
		void mN(ByteBuffer2 block);
	}
}

namespace DataAccess
{
	/// <summary>
	/// The settings and file store of a messaging component that its log writer uses: QP() appends the value of a
	/// named pattern field (false when it has none), Qd() hands a finished log entry (by extension) to the component.
	/// </summary>
	internal interface IEbmsSettings
	{
		bool QP(TextBuffer2 output, string name);
		void Qd(string key, byte[] data);
	}

	/// <summary>A log of a component's messages and data (its members are not named by a compiled caller).</summary>
	internal partial interface ILogger2
	{
	}
}

namespace DataAccess
{
	/// <summary>Turns the bytes of a whole body (or multipart body) into its text.</summary>
	internal partial interface TextDecoder
	{
		string i(byte[] data);
	}
}

namespace DataAccess
{
	/// <summary>A bit reader of a compressed stream: w() tells that it needs more input, k(n) reads n bits.</summary>
	internal interface PacketReader2
	{
		bool w();
		int k(int bits);
	}

	/// <summary>Flushes the pending output of a compressor (o()).</summary>
	internal interface CompressionFlusher
	{
		void o();
	}
}

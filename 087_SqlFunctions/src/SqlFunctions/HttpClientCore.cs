/*
 * Runs HTTP/1.0, 1.1 and 2.0 requests over the inherited connection layer. It can go through
 * proxies, supports Basic, Digest, NTLM, Negotiate and Kerberos authentication, stores cookies and
 * follows redirects. A verb method sets the URL and calls PerformAction, whose retry loop computes
 * Authorization headers and calls SendHttp, which picks the raw HTTP/1 path, System.Net.Http, or
 * the HTTP/2 engine; the loop then turns the stored error into a redirect or an authentication
 * retry. Responses arrive through OnReceiveData or HandleProtocolEvent, which advance
 * ResponseState and lengthMode while ProcessHeader records challenges, cookies, redirect targets
 * and framing. Only one action runs at a time, guarded by currentAction, and GetOrSetConfig
 * exposes the settings by name.
 */
namespace SqlFunctions
{
	#pragma warning disable

	internal class HttpClientCore : ConnectionBase
	{
	/// <summary>
	/// Action code of the request in progress, 0 when idle; the verb methods and PerformActionCore
	/// use 1 GET, 2 POST, 3 HEAD, 4 abort, 5 PUT and 6 DELETE. A non-zero value makes a second
	/// PerformActionCore call fail with error 143, and BuildRequestHeaders and CheckResponseStatus
	/// branch on it.
	/// </summary>
	private int currentAction;
	/// <summary>
	/// Response parser state: 0 waiting for a status line, 1 reading headers, 2 reading the body, 3
	/// body complete for HTTP/1, 4 stream finished for HTTP/2. ReceiveResponse and SendHttp2 pump
	/// ProcessPending until OnReceiveData, UpdateReceiveState or HandleProtocolEvent move it
	/// forward.
	/// </summary>
	protected internal int ResponseState;
	/// <summary>
	/// Body framing: 0 not yet known (read until close), 1 Content-Length, 2 chunked and expecting
	/// a size line, 3 inside chunk data, 4 reading trailers after the zero-size chunk, 5 expecting
	/// the two terminator bytes after chunk data. The first Content-Length wins, but a later
	/// chunked Transfer-Encoding still switches to mode 2.
	/// </summary>
	private int lengthMode;
	/// <summary>
	/// Where body bytes go: 1 buffered in transferredData, 2 passed to Y(...) instead, and 0 after
	/// a write through Y(...) failed, so later blocks are dropped while still being counted.
	/// </summary>
	protected internal int BodyMode;

// Received transfer length remaining (based on hdrs)
	private long bytesRemaining;
	/// <summary>
	/// Body bytes taken from the wire in the current attempt, before decompression; it feeds
	/// transfer events and the BytesTransferred setting.
	/// </summary>
	private long bytesReceived;

// Total transferred (sending and receiving) during current request
	private long bytesTransferred;

// KeepAlive
	private bool keepAlive;
	/// <summary>
	/// True when the auth scheme is 4 or 5, or once any authentication challenge was parsed; while
	/// set, BuildRequestHeaders does not send Connection: close, so the follow-up request of a
	/// handshake can use the same connection.
	/// </summary>
	private bool connectionAuth;

// Data must be sent as "Transfer-Encoding: chunked".
	private bool useChunkedEncoding;
	/// <summary>
	/// When set, AssignHost converts host names for which ByteUtility.vY is false through
	/// ByteUtility.u.
	/// </summary>
	private bool useIdns;

// Physical connection must not be closed when request is complete.
	private bool preserveConnection;
	/// <summary>
	/// Forces start and end transfer events even when no body is uploaded or a redirect is pending.
	/// </summary>
	private bool alwaysFireStartTransfer;
	/// <summary>
	/// When false, 401 and 407 responses set authErrorResponse, which stops transfer events for
	/// their bodies.
	/// </summary>
	private bool fireTransferForProxyAuthErrors;
	/// <summary>
	/// Handed to ByteUtility.D by ParseUrl; ResetSession recreates it with options P(3) and
	/// L('&amp;', true).
	/// </summary>
	private Asn1Writer urlEncoder;

// Whether or not to auto-encode URLs
	private bool encodeUrl;
	private bool encodeRedirectLocation;
	/// <summary>
	/// When true, a 302 is handled like a 303: CheckResponseStatus switches the action to GET and
	/// drops the request body before the redirect is followed.
	/// </summary>
	private bool getOn302Redirect;
	/// <summary>
	/// Redirect policy read by HandleRedirect: 0 never follow, 1 always, 2 only when the Location
	/// keeps the current scheme; ProcessHeader stores a Location only when it is non-zero.
	/// </summary>
	private int followRedirects;
	/// <summary>
	/// Sends HTTP/1 requests through System.Net.Http.HttpClient in SendWithPlatformClient instead
	/// of writing the request on the inherited connection.
	/// </summary>
	private bool usePlatformHttpClient;
	private bool interrupted;
	/// <summary>
	/// Set per response for 401 or 407 unless fireTransferForProxyAuthErrors is on; it suppresses
	/// RaiseTransfer for the body of the challenge response.
	/// </summary>
	private bool authErrorResponse;
	private bool append;
	/// <summary>
	/// Authentication retries within one PerformAction call. PerformActionCore increments it per
	/// retry, redirects and ApplyUrl reset it, and PerformAction zeroes it when done. Digest only
	/// retries while it is 0, and ShouldSendBody sends a Digest body once it is above 0.
	/// </summary>
	private int authAttempts;
	/// <summary>
	/// Builds NTLM or Negotiate Authorization before any challenge arrives; the
	/// AuthenticateAfterHeader setting stores its inverse. Together with kerberos.m() it also keeps
	/// user name and password across ResetRequestState.
	/// </summary>
	private bool preAuthenticate;
	/// <summary>
	/// Stops RemoveExpiredCookies from pruning when the host or port changes.
	/// </summary>
	private bool keepCookiesOnUrlChange;
	/// <summary>
	/// Proxy counterpart of preAuthenticate for NTLM and Negotiate proxy authorization;
	/// ProxyAuthenticateAfterHeader stores its inverse.
	/// </summary>
	private bool proxyPreAuthenticate;
	/// <summary>
	/// Keeps Digest state across URL changes to the same endpoint, and lets Digest authorization be
	/// built and the body sent without a fresh challenge.
	/// </summary>
	private bool reuseDigest;
	/// <summary>
	/// HTTP/2 framing engine; created once in ResetSession and kept by later resets, so
	/// ResetRequestState can always call it.
	/// </summary>
	private Http2Engine http2;
	/// <summary>
	/// Upper bound on bytes kept in transferredData; 0 means no limit, and SetTransferredDataLimit
	/// turns negatives into 0.
	/// </summary>
	private long transferredDataLimit;
	/// <summary>
	/// Bytes of the last request head, reported through the SentHeaders setting after masking with
	/// secureHeaderFields.
	/// </summary>
	protected internal byte[] SentRequestBytes;
	/// <summary>
	/// Copy of every sent request byte, kept only while capture is on (non-null); OnSendChunk and
	/// the platform path append to it.
	/// </summary>
	protected internal ParameterSet2 TransferredRequestBuffer;
	/// <summary>
	/// When no https proxy entry exists, ConfigureFirewall takes the http entry instead.
	/// </summary>
	private bool fallBackToHttpProxy;
	/// <summary>
	/// Receiver of all Raise* and NotifyCookie events; null when the owner is not an HttpEventSink,
	/// which makes every event a no-op.
	/// </summary>
	private HttpEventSink eventSink;
	/// <summary>
	/// Puts the whole url in the request line and in :path, and suppresses the generated Host
	/// header.
	/// </summary>
	private bool absoluteUri;
	/// <summary>
	/// Allows a redirect whose Location equals the current url; otherwise ApplyUrl drops the
	/// connection and throws 151.
	/// </summary>
	private bool allowIdenticalRedirectUrl;
	/// <summary>
	/// Set by CalculateAuthorization when NtlmMessageBuilder.T reports the Negotiate token as NTLM;
	/// ShouldSendBody then sends the body at once.
	/// </summary>
	private bool negotiateUsesNtlm;
	/// <summary>
	/// Lets a Negotiate client (scheme 5) answer an NTLM challenge with NTLM, both in ProcessHeader
	/// and in CalculateAuthorization.
	/// </summary>
	private bool allowNtlmFallback;
	private bool assumeHttp2WithoutAlpn;
	/// <summary>
	/// Forces the KerberosAuthenticator path for Negotiate even when kerberos.H() is empty.
	/// </summary>
	private bool useInternalKerberos;
	private KerberosAuthenticator kerberos;
	/// <summary>
	/// Length of the last body block buffered while bfx is true.
	/// </summary>
	private int chunkBytes;
	/// <summary>
	/// Controls both the Accept-Encoding header and whether a Content-Encoding response header
	/// selects a decompressor.
	/// </summary>
	private bool allowHttpCompression = true;
	/// <summary>
	/// When false, CalculateAuthorization and CalculateProxyAuthorization return at once and leave
	/// the current header values untouched.
	/// </summary>
	private bool calculateAuthorization = true;
	private string url = "";
	private string scheme = "";
	private string host = "";
	private string path = "";
	/// <summary>
	/// Passed to URL parsing to decide whether the query string is encoded.
	/// </summary>
	private bool encodeQueryString = true;
	private string redirectLocation = "";
	private string userName = "";
	private string password = "";

// Value of HTTP Authorization Request Header
	private string authorization = "";

// Accepts
	private string accept = "";
	/// <summary>
	/// Sent only while allowHttpCompression is true; the response Content-Encoding then picks gzip
	/// or deflate decoding.
	/// </summary>
	private string acceptEncoding = "gzip, deflate";
	private string fromHeader = "";

// 'If-Modified-Since' date/time indicator
	private string ifModifiedSince = "";
	private string referer = "";
	private string pragma = "";

// Other headers, or multi-value headers; CRLF separated lines of format 'name: value'
	private string otherHeaders = "";
	/// <summary>
	/// Last response status line; ReceiveResponse, the platform path and the HTTP/2 :status header
	/// set it, and GetStatusCode parses it.
	/// </summary>
	protected internal string StatusLine = "";
	/// <summary>
	/// Requested protocol version, one of 1.0, 1.1 or 2.0 as ValidateHttpVersion enforces.
	/// </summary>
	private string httpVersion = "1.1";

// UserAgent
	private string userAgent = "Lastcoder-3.0";

// The underlying HTTP version negotiated with the server, when HTTP/2 fallback occurs
	private string negotiatedHttpVersion = "";

// Value of all received 'WWW-Authenticate' headers.
	private string wwwAuthenticate = "";

// Value of all received 'Proxy-Authenticate' headers.
	private string proxyAuthenticate = "";
	/// <summary>
	/// First token of the last NTLM or Negotiate challenge; used as the Authorization prefix for
	/// scheme 4 and for proxy scheme 4.
	/// </summary>
	private string authSchemeName = "NTLM";
	/// <summary>
	/// Second token of the last NTLM or Negotiate challenge, empty on the first round; whether it
	/// is empty decides handshake retries and whether the body is sent.
	/// </summary>
	private string authChallenge = "";
	/// <summary>
	/// When false, ShouldSendBody always sends the body, even on the first leg of an authentication
	/// handshake.
	/// </summary>
	private bool postDataAfterNegotiate = true;
	/// <summary>
	/// Server Digest state; ApplyUrl and ResetRequestState call n() on it, as they do on
	/// proxyDigest.
	/// </summary>
	private DigestAuthenticator digest = new DigestAuthenticator();
	private DigestAuthenticator proxyDigest = new DigestAuthenticator();
	/// <summary>
	/// Target port; defaultPort is the port implied by the URL's scheme, 80 or 443 as set in
	/// ApplyUrl.
	/// </summary>
	private int port = 80;
	private int defaultPort = 80;
	protected internal string DefaultScheme = "http";

// Post Data to be sent with PUT or POST request
	private byte[] postData = ChannelBase.N;
	/// <summary>
	/// Byte range without the bytes= prefix. When non-empty, any status but 206 becomes error 151,
	/// and a non-200 body may still go to the target.
	/// </summary>
	private string range = "";
	private string contentType = "";
	/// <summary>
	/// Media type of the response without parameters: the Content-Type value up to the first ';'.
	/// </summary>
	private string returnedContentType = "";
	/// <summary>
	/// Protocol last passed to ConfigureFirewall; clearing it after it was set triggers
	/// OnRedirectReset.
	/// </summary>
	private string firewallProtocol = "";
	/// <summary>
	/// When non-empty, replaces the method string just before sending, in both SendHttp1 and
	/// SendHttp2.
	/// </summary>
	private string requestOverride = "";
	/// <summary>
	/// Method of the last built request; Digest responses are computed over it.
	/// </summary>
	private string lastMethod = "";

// Received Cookies.
	private PathSegmentList cookies = new PathSegmentList();
	/// <summary>
	/// One-shot Cookie header from the HttpCookies setting; it is used instead of the stored
	/// cookies for one request and then cleared.
	/// </summary>
	private string cookieHeader = "";
	/// <summary>
	/// Raw received header bytes, each line followed by ChannelBase.X.
	/// </summary>
	private ParameterSet2 transferredHeaders = new ParameterSet2();
	/// <summary>
	/// Buffered response body for BodyMode 1.
	/// </summary>
	private ParameterSet2 transferredData = new ParameterSet2();
	/// <summary>
	/// The two bytes read after each chunk's data, compared with ChannelBase.X in
	/// UpdateReceiveState.
	/// </summary>
	private byte[] chunkTerminator = new byte[2];
	/// <summary>
	/// Proxy server, port, credentials and schemes; its V property holds the computed
	/// Proxy-Authorization value.
	/// </summary>
	protected internal ProxyConfig ProxySettings = new ProxyConfig();
	/// <summary>
	/// Caps on stored cookies and received headers; -1 means no cap.
	/// </summary>
	private int maxCookies = -1;
	private int maxHeaders = -1;
	/// <summary>
	/// Headers of the current response, added by AddHeader and searched for Connection and
	/// Proxy-Connection after each attempt.
	/// </summary>
	protected internal PathSegmentList RequestHeaders = new PathSegmentList();

// Structure to handle Compression.
	private DeflateCodec compression = new DeflateCodec();

// The max number of redirects
	private int maxRedirectAttempts = 20;
	/// <summary>
	/// Read size for chunked uploads in SendBody; the ChunkSize setting also hands it to the HTTP/2
	/// engine.
	/// </summary>
	private int chunkSize = 16384;
	/// <summary>
	/// Uppercase scheme names compared against scheme and URL prefixes; ApplyUrl uppercases the URL
	/// before comparing.
	/// </summary>
	protected internal string HttpScheme = "HTTP";
	protected internal string HttpsScheme = "HTTPS";
	/// <summary>
	/// Comma-separated header names whose values MaskHeaders replaces in the SentHeaders output.
	/// </summary>
	private string secureHeaderFields = "";
	/// <summary>
	/// Allows SendHttp2 to fall back to HTTP/1.1, and enables the retryErrorCodes switch to NTLM.
	/// </summary>
	private bool allowHttpFallback = true;
	/// <summary>
	/// Status codes that, with Negotiate and allowHttpFallback, make PerformActionCore prepare an
	/// NTLM attempt; matched by substring.
	/// </summary>
	private string retryErrorCodes = "";
	/// <summary>
	/// 1 info, 2 verbose, 3 debug. WriteLog drops messages above it, and level 3 also logs headers
	/// and bodies.
	/// </summary>
	private int logLevel = 1;

	/// <summary>
	/// Uses the owner as the event sink only when it implements HttpEventSink; ResetSession then
	/// sets every field and creates the HTTP/2 engine on this first call.
	/// </summary>
	public HttpClientCore(object owner, object context) : base(owner, context)
	{
		if (owner is HttpEventSink)
		{
			eventSink = (HttpEventSink)owner;
		}
		ResetSession();
	}
	
	/// <summary>
	/// Returns every setting to its default and replaces helper objects. The order matters:
	/// urlEncoder and http2 must exist before ResetRequestState runs, because it calls http2.hu()
	/// when preserveConnection is false. kerberos is rebuilt afterwards, so on the first call
	/// ResetRequestState sees kerberos as null and clears the credentials.
	/// </summary>
	public void ResetSession()
	{
		currentAction = 0;
		ResponseState = 0;
		lengthMode = 0;
		BodyMode = 0;
		bytesRemaining = 0;
		bytesReceived = 0;
		bytesTransferred = 0;
		this.keepAlive = false;
		this.connectionAuth = false;
		allowHttpCompression = true;
		this.useChunkedEncoding = false;
		this.useIdns = false;
		preserveConnection = false;
		fireTransferForProxyAuthErrors = false;
		url = "";
		scheme = "";
		host = "";
		path = "";
		urlEncoder = null;
		encodeUrl = false;
		encodeQueryString = true;
		encodeRedirectLocation = false;
		getOn302Redirect = false;
		followRedirects = 0;
		redirectLocation = "";
		userName = "";
		password = "";
		authorization = "";
		accept = "";
		this.acceptEncoding = "gzip, deflate";
		fromHeader = "";
		ifModifiedSince = "";
		referer = "";
		pragma = "";
		otherHeaders = "";
		StatusLine = "";
		httpVersion = "1.1";
		userAgent = "Lastcoder-3.0";
		usePlatformHttpClient = false;
		interrupted = false;
		authErrorResponse = false;
		append = false;
		this.authAttempts = 0;
		wwwAuthenticate = "";
		proxyAuthenticate = "";
		authSchemeName = "NTLM";
		authChallenge = "";
		this.preAuthenticate = false;
		postDataAfterNegotiate = true;
		keepCookiesOnUrlChange = false;
		proxyPreAuthenticate = false;
		reuseDigest = false;
		digest = new DigestAuthenticator();
		proxyDigest = new DigestAuthenticator();
		port = 80;
		defaultPort = 80;
		DefaultScheme = "http";
		postData = ChannelBase.N;
		range = "";
		contentType = "";
		this.returnedContentType = "";
		this.firewallProtocol = "";
		requestOverride = "";
		lastMethod = "";
		transferredDataLimit = 0;
		SentRequestBytes = null;
		TransferredRequestBuffer = null;
		cookies = new PathSegmentList();
		this.cookieHeader = "";
		transferredHeaders = new ParameterSet2();
		this.transferredData = new ParameterSet2();
		ProxySettings = new ProxyConfig();
		maxCookies = -1;
		maxHeaders = -1;
		RequestHeaders = new PathSegmentList();
		compression.Dl();
		absoluteUri = false;
		maxRedirectAttempts = 20;
		chunkSize = 16384;
		this.mf(16384);
		HttpScheme = "HTTP";
		this.HttpsScheme = "HTTPS";
		allowIdenticalRedirectUrl = false;
		negotiateUsesNtlm = false;
		this.secureHeaderFields = "";
		urlEncoder = new Asn1Writer(null, ((ChannelBase)this).B);
		urlEncoder.P(3);
		urlEncoder.L('&', true);
		
		// Only the first call creates the engine; later resets keep the same instance.
		if (http2 == null)
		{
			http2 = new Http2Engine(this);
		}
		mm(false);
		bdh = 80;
		// Clears per-request state; it calls http2.hu() unless preserveConnection is set, which is
		// why http2 is created first.
		ResetRequestState();
		kerberos = new KerberosAuthenticator(eventSink, ((ChannelBase)this).B, this);
		logLevel = 1;
		chunkBytes = 0;
	}

	public override void Reset()
	{
		ResetSession();
	}
	
	/// <summary>
	/// Gives the HTTP/2 engine a turn through hv() when its he() check holds, then runs the base
	/// b() step. The wait loops in ReceiveResponse, SendHttp2, HandleRedirect and PerformActionCore
	/// call this repeatedly until the state they wait on changes.
	/// </summary>
	public void ProcessPending()
	{
		if (http2.he())
		{
			http2.hv();
		}
		((JsonReaderBase)this).b();
	}

	/// <summary>
	/// Releases the URL encoder, the Kerberos helper (after its f() call) and the HTTP/2 engine
	/// before the base class.
	/// </summary>
	public override void Dispose(bool disposing)
	{
		if (urlEncoder != null)
		{
			urlEncoder.Dispose();
		}
		if (kerberos != null)
		{
			kerberos.f();
			kerberos.Dispose();
		}
		if (http2 != null)
		{
			http2.hn();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Turning keep-alive off while Db() is true also calls DF() right away.
	/// </summary>
	public override void SetKeepAlive(bool value)
	{
		this.keepAlive = value;
		if (!value && Db())
		{
			this.DF();
		}
	}

	public override bool IsKeepAlive()
	{
		return this.keepAlive;
	}

	/// <summary>
	/// Null becomes an empty string, which disables both the Range header and the 206 check in
	/// CheckResponseStatus.
	/// </summary>
	public void SetRangeHeader(string value)
	{
		range = value != null ? value : "";
	}

	public string GetAuthorizationString()
	{
		return authorization;
	}

	public void SetAuthorizationString(string value)
	{
		authorization = value;
	}

	public void SetAppend(bool value)
	{
		append = value;
	}

	public long GetBytesTransferred()
	{
		return bytesTransferred;
	}

	/// <summary>
	/// Each verb method replaces the URL with SetUrl, which parses it and may drop the connection
	/// or cookies, then runs the matching action code through PerformAction.
	/// </summary>
	public virtual void Delete(string targetUrl)
	{
		SetUrl(targetUrl);
		PerformAction(6);
	}
	
	public virtual void Get(string targetUrl)
	{
		SetUrl(targetUrl);
		PerformAction(1);
	}
	
	public virtual void Head(string targetUrl)
	{
		SetUrl(targetUrl);
		PerformAction(3);
	}
	
	public override void MarkInterrupted()
	{
		interrupted = true;
		base.MarkInterrupted();
	}

	public virtual void Post(string targetUrl)
	{
		SetUrl(targetUrl);
		PerformAction(2);
	}
	
	public virtual void Put(string targetUrl)
	{
		SetUrl(targetUrl);
		PerformAction(5);
	}
	
	/// <summary>
	/// Action 4 skips authorization and sending; PerformActionCore only calls OnRedirectReset. Like
	/// any action, it fails with 143 while currentAction is non-zero.
	/// </summary>
	public void Abort()
	{
		PerformAction(4);
	}
	
	/// <summary>
	/// Linear search using Cookie.Equals; -1 when no stored cookie matches, in which case SetCookie
	/// appends.
	/// </summary>
	public int FindCookieIndex(Cookie cookie)
	{
		for (int index = 0; index < cookies.Y(); index++)
		{
			if (cookie.Equals(cookies.k(index)))
			{
				return index;
			}
		}
		return -1;
	}
	
	/// <summary>Deletes all stored cookies that are no longer kept.</summary>
	public void RemoveExpiredCookies()
	{
		// ApplyUrl and SetHost call this after a host or port change; the
		// DontClearCookiesOnUrlChange setting turns pruning off.
		if (keepCookiesOnUrlChange)
		{
			return ;
		}
		if (cookies.Y() == 0)
		{
			return ;
		}
		// Builds a new list holding only the cookies whose j() is true and swaps it in, so indexes
		// of kept cookies can shift.
		PathSegmentList kept = new PathSegmentList();

		for (int index = 0; index < cookies.Y(); index++)
		{
			Cookie cookie = (Cookie)cookies.s(index);
			if (cookie.j())
			{
				kept.T((object) cookie);
			}
		}
		cookies = kept;
	}

	/// <summary>
	/// The stream goes to b(); a non-null stream clears bdc, the attached-file path that the send
	/// paths would otherwise open.
	/// </summary>
	public virtual void DeleteWithBody(IDataStream stream)
	{
		b(stream);
		if (stream != null)
		{
// since there is content, the file should not upload
			bdc = "";
		}
	}
	
	/// <summary>
	/// The stream goes to G(); a non-null stream clears base.t, which the receive paths check
	/// before calling j(GetAppendOffset()).
	/// </summary>
	public virtual void SetRequestBody(IDataStream stream)
	{
		G(stream);
		if (stream != null)
		{
// since there is content, the file should not be downloaded
			base.t = "";
		}
	}

	/// <summary>
	/// Loads the proxy entry for protocol into bdw and sets bdw's type with c(int): 7 for http, 1
	/// for https, 3 for socks, and 0 when no host or port was found or the protocol is unknown.
	/// With fallBackToHttpProxy, a missing https entry is replaced by the http entry, which then
	/// gets type 7.
	/// </summary>
	private void ConfigureFirewall(string protocol)
	{
		if (this.firewallProtocol.Length != 0 && protocol.Length == 0)
		{
// Reset the *Secured properties if the ProxyAddress property has been reset.
			OnRedirectReset();
		}
		this.firewallProtocol = protocol;
		
		// bdw is created lazily here; PrepareConnection and PerformActionCore read it later.
		if (bdw == null)
		{
			bdw = new ProxyRoute();
		}
		string proxyHost = GetProxyHost(protocol);
		if (fallBackToHttpProxy && ByteUtility.vp(proxyHost) && protocol.Equals("https"))
		{
			protocol = "http";
			proxyHost = GetProxyHost(protocol);
		}

		bdw.e(proxyHost);
		bdw.u(GetProxyPort(protocol));
		string routeHost = bdw.c();
		int routePort = bdw.Q();
		if (routeHost.Length == 0 || routePort == 0)
		{
			bdw.c(0);
			return ;
		}
		if (protocol.Equals("http"))
		{
			bdw.c(7);
			return ;
		}
		if (protocol.Equals("https"))
		{
			bdw.c(1);
			return ;
		}
		if (protocol.Equals("socks"))
		{
			bdw.c(3);
			return ;
		}
		bdw.c(0);
	}
	
	private string GetProxyHost(string protocol)
	{
		if (!ProxyConfig.m(this.tt))
		{
			return "";
		}
		PathTokenizer tokenizer = new PathTokenizer(ProxyConfig.Lr(this.tt), ";");
		while (tokenizer.T())
		{
			string entry = tokenizer.Y();
			int separator = entry.IndexOf("=", System.StringComparison.Ordinal);
			if (separator < 0)
			{
				separator = entry.IndexOf("://", System.StringComparison.Ordinal);
				if (separator >= 0)
				{
					separator += 2;
				}
			}
			int colon = entry.LastIndexOf(":", System.StringComparison.Ordinal);
			if (separator < 0 && colon > - 1 && !protocol.Equals("socks"))
			{
				return ByteUtility.RR(entry, 0, colon);
			}
			if (colon > - 1 && entry.StartsWith(protocol + "=", System.StringComparison.Ordinal))
			{
				return ByteUtility.RR(entry, separator + 1, colon);
			}
			if (colon > 0 && entry.StartsWith(protocol + "://", System.StringComparison.Ordinal))
			{
				return ByteUtility.RR(entry, separator + 1, colon);
			}
		}
		return "";
	}
	
	/// <summary>
	/// Finds the port in the same list, from a bare host:port entry (not for socks) or a
	/// protocol=host:port entry. ByteUtility.Qs(entry, colon + 1), trimmed, is parsed with
	/// Int32.Parse, which throws on non-numeric text. Returns 0 when nothing matches, which makes
	/// ConfigureFirewall set type 0.
	/// </summary>
	private int GetProxyPort(string protocol)
	{
		if (!ProxyConfig.m(this.tt))
		{
			return 0;
		}
		PathTokenizer tokenizer = new PathTokenizer(ProxyConfig.Lr(this.tt), ";");
		int result = 0;
		while (tokenizer.T())
		{
			string entry = tokenizer.Y();
			int separator = entry.IndexOf("=", System.StringComparison.Ordinal);
			int colon = entry.LastIndexOf(":", System.StringComparison.Ordinal);
			
			if ((colon > - 1))
			{
				if ((separator < 0 && !protocol.Equals("socks")) || (entry.StartsWith(protocol + "=", System.StringComparison.Ordinal)))
				{
					return (System.Int32.Parse(ByteUtility.Qs(entry, colon + 1).Trim()));
				}
			}
		}
		return result;
	}

	/// <summary>
	/// If the protocol's entry leaves bdw.P() at 0, the socks entry is tried instead. For http and
	/// https, the found host and port are copied into ProxySettings and bdw's type is reset to 0,
	/// so PrepareConnection handles them as a regular proxy server.
	/// </summary>
	public void UseProxy(string protocol)
	{
		ConfigureFirewall(protocol);
		if (bdw.P() == 0)
		{
			ConfigureFirewall("socks");
			return ;
		}
		if (protocol.Equals("http") || protocol.Equals("https"))
		{
			ProxySettings.Y(bdw.c());
			ProxySettings.e(bdw.Q());
			bdw.c(0);
		}
	}

	public int GetChunkBytes()
	{
		return chunkBytes;
	}
	
	/// <summary>
	/// Chooses where the socket connects and logs the request. Host and scheme are checked first
	/// (errors 152 and 153). When ProxySettings.i() holds, the system proxy is applied unless
	/// ProxyConfig.c reports the target as local, in which case proxy settings are cleared. A
	/// ProxySettings server whose r() type is not 3 makes WH and WZ point at the proxy, matching
	/// the absolute request line built in BuildRequestHeaders; type 3 configures bdw instead.
	/// Passwords appear in the log only masked.
	/// </summary>
	private void PrepareConnection(string method)
	{
		if (host.Length == 0)
		{
			throw new CngException(152, "No server specified in URL.");
		}
		if (!ByteUtility.QK(scheme, HttpScheme) && !ByteUtility.QK(scheme, HttpsScheme))
		{
			throw new CngException(153, "Specified URLScheme (" + scheme + ") is invalid.");
		}
		string message = "Sending Request: " + method + " (HTTP " + httpVersion + ") to " + GetUrl();
		string proxyMessage = "";

// If BypassFirewallOnLocalAddress = true, then we set the proxy server to empty string
		if (ProxySettings.i())
		{
			if (!ProxyConfig.c(host, port, scheme))
			{
				UseProxy(scheme);
			}
			else
			{
// reinitialize firewall prop if it is a local address
				if (bdw != null)
				{
					bdw.c(0);
				}
				if (ProxySettings.Q().Length > 0)
				{
					ProxySettings.Y("");
				}
			}
		}

		// The bypass decision from ProxyConfig.m is pushed into both bdw and ProxySettings, and
		// BuildRequestHeaders recomputes the same check for the request line.
		bool bypassProxy = ProxyConfig.m(QU(), host, port, scheme);
		if (bdw != null)
		{
			bdw.L(!bypassProxy);
		}
		if (ProxySettings != null)
		{
			ProxySettings.X(!bypassProxy);
		}

		if (ProxySettings.Q().Length > 0 && ProxySettings.r(ByteUtility.QK(scheme, HttpsScheme)) != 3 && !bypassProxy)
		{
			bdw.c(0);

			WH(ProxySettings.Q());
			WZ(ProxySettings.H());
			proxyMessage = " via proxy server '" + ProxySettings.Q() + ":" + ProxySettings.H() + "' with credentials '" + ProxySettings.G() + "\\" + MaskPassword(ProxySettings.m()) + "' (" + ProxySettings.c() + ")";
		}
		else
		{
			WH(host);
			WZ(port);
		}

		if (!ByteUtility.vp(userAgent))
		{
			bdw.f(userAgent);
		}

		// WU gets 3 for plain HTTP and 1 for HTTPS; the proxy type below may override it.
		if (ByteUtility.QK(scheme, HttpScheme))
		{
			WU(3);
		}
		else if (ByteUtility.QK(scheme, HttpsScheme))
		{
			WU(1);
		}
		else
		{
			throw new CngException(153, "Specified URLScheme is invalid.");
		}
		if (ProxySettings.Q().Length > 0 && !bypassProxy)
		{
			// Proxy type from r(): 1 and 2 override WU. Type 3 sets bdw's type from the proxy auth
			// scheme u() (0 and 3 give 1, 1 gives 8 plus the path, 4 gives 4, 5 gives 5) and
			// copies the proxy server, port, user and password.
			switch (ProxySettings.r(ByteUtility.QK(scheme, HttpsScheme)))
			{
				case 1: 
					WU(1); break;
				
				case 2: 
					WU(3); break;
				
				case 3:
					switch (ProxySettings.u())
					{
						case 0:
						case 3: 
							bdw.c(1); break;
						
						case 1: 
							bdw.c(8);
							bdw.m(GetPath());
							break;
						
						case 4: 
							bdw.c(4); break;
						
						case 5: 
							bdw.c(5); break;
						}

						bdw.e(ProxySettings.Q());
						bdw.u(ProxySettings.H());
						bdw.r(ProxySettings.G());
						bdw.i(ProxySettings.m());
						break;
				}
			}
		if (bdw.P() != 0 && !bypassProxy)
		{
			proxyMessage = " via proxy server '" + bdw.c() + ":" + bdw.Q() + "' with credentials '" + bdw.u() + "\\" + MaskPassword(bdw.L()) + "' (" + ProxySettings.c() + ")";
		}

		LogInfo(message + proxyMessage);
	}

	/// <summary>
	/// Full request head: request line, headers and the final blank line.
	/// </summary>
	public virtual string BuildRequest(string method)
	{
		return BuildRequestHeaders(method, true);
	}
	
	/// <summary>Same as BuildRequest(), but allows the caller to decide whether to include the first line of the headers.</summary>
	public virtual string BuildRequestHeaders(string method, bool includeRequestLine)
	{
		// lastMethod feeds later Digest computations in CalculateAuthorization and
		// CalculateProxyAuthorization.
		lastMethod = method;
		
		// Decides whether the port may be left out of the Host header and the absolute URL. The
		// port is compared with 80 when Qb() is 3, else with 443, so https on port 8443 gives
		// Host: host:8443.
		bool defaultPortUsed = port == 80;
		if (Qb() != 3)
		{
			defaultPortUsed = port == 443;
		}
		BlobWriter writer = new BlobWriter();
		if (includeRequestLine)
		{
			writer.NJ(method + " ");

// If the proxy server is being used only for requests to a specific domain,
// we don't want to send the full url if we are not communicating with the proxy.
			bool bypassProxy = ProxyConfig.m(QU(), host, port, scheme);
			if (ProxySettings.Q().Length > 0 && ProxySettings.r(ByteUtility.QK(scheme, HttpsScheme)) != 3 && !bypassProxy)
			{
				writer.NJ(scheme + "://" + host);
				if (!defaultPortUsed)
				{
					writer.NJ(":" + port);
				}
			}
			// absoluteUri writes the whole url; otherwise the parsed path is written, and it
			// already includes the query.
			if (absoluteUri)
			{
				writer.NJ(url);
			}
			else
			{
				writer.NJ(path);
			}
			// The request line uses negotiatedHttpVersion when it is set, so an HTTP/2 fallback
			// sends HTTP/1.1 while httpVersion stays 2.0.
			writer.NJ(" HTTP/" + (ByteUtility.vp(negotiatedHttpVersion)?httpVersion:negotiatedHttpVersion) + "\r\n");
		}

		// No Host line is generated when absoluteUri is on, or when the first five characters of
		// otherHeaders match host: under ByteUtility.QK, so a Host given there is not duplicated.
		if (!ByteUtility.QK(otherHeaders.Length > 4?ByteUtility.RR(otherHeaders, 0, 5):"", "host:") && !absoluteUri)
		{
			writer.NJ("Host: "+host);
			if (!defaultPortUsed)
			{
				writer.NJ(":" + port);
			}
			writer.NJ("\r\n");
		}

		if (authorization.Length > 0)
		{
			writer.NJ("Authorization: " + authorization + "\r\n");
		}

		// ProxySettings.T() supplies the Proxy-Authorization value, which is sent whenever it is
		// non-empty.
		if (ProxySettings.T().Length > 0)
		{
			writer.NJ("Proxy-Authorization: " + ProxySettings.T() + "\r\n");
		}

		if (accept.Length > 0)
		{
			writer.NJ("Accept: " + accept + "\r\n");
		}

		if (allowHttpCompression && this.acceptEncoding.Length > 0)
		{
			writer.NJ("Accept-Encoding: " + this.acceptEncoding + "\r\n");
		}

		if (fromHeader.Length > 0)
		{
			writer.NJ("From: " + fromHeader + "\r\n");
		}

		if (userAgent.Length > 0)
		{
			writer.NJ("User-Agent: " + userAgent + "\r\n");
		}

		if (ifModifiedSince.Length > 0)
		{
			writer.NJ("If-Modified-Since: " + ifModifiedSince + "\r\n");
		}

		if (referer.Length > 0)
		{
			writer.NJ("Referer: " + referer + "\r\n");
		}

		if (pragma.Length > 0)
		{
			writer.NJ("Pragma: " + pragma + "\r\n");
		}

		// Range and Connection: close are written only for 1.1 and 2.0, while 1.0 gets Connection:
		// Keep-Alive when keep-alive is on. Connection: close is left out during connection-bound
		// authentication and whenever a proxy server is configured.
		if (httpVersion.Equals("1.1") || httpVersion.Equals("2.0"))
		{
			if (range.Length > 0)
			{
				writer.NJ("Range: bytes=" + range + "\r\n");
			}

			if (!this.keepAlive && !this.connectionAuth && ProxySettings.Q().Length == 0) 
			{
				writer.NJ("Connection: close\r\n");
			}
		}
		else if (httpVersion.Equals("1.0") && this.keepAlive)
		{
			writer.NJ("Connection: Keep-Alive\r\n");
		}
		// A one-shot cookieHeader wins over stored cookies and is cleared once written; otherwise
		// every stored cookie is joined with '; ' on one Cookie line. GetCookie fills empty slots
		// with a new Cookie first.
		if (this.cookieHeader.Length > 0)
		{
			writer.NJ("Cookie: " + this.cookieHeader);
			writer.NJ("\r\n");
			this.cookieHeader = "";
		}
		else if (cookies.Y() > 0)
		{
			writer.NJ("Cookie: ").NJ(GetCookie(0).ToString());
			for (int count = cookies.Y(), index = 1; index < count; index++)
			{
				writer.NJ("; ").NJ(GetCookie(index).ToString());
			}
			writer.NJ("\r\n");
		}

		// Subclass headers go after the standard ones and before the body headers and
		// otherHeaders.
		AppendCustomHeaders(writer);

		// Body headers are considered when there is post data, an upload stream or an attached
		// file, or the action is POST or PUT, but never for GET, HEAD or DELETE. When
		// ShouldSendBody withholds the body on this handshake leg, Content-Length: 0 matches what
		// SendHttp1 sends. Otherwise the length is the compressed size, or the post data plus a(),
		// and it is left out for chunked transfer.
		if ((postData != null && postData.Length != 0) || (base.C != null || (bdc != null && bdc.Length > 0)) || (currentAction == 2 || currentAction == 5))
		{
			if (currentAction != 1 && currentAction != 3 && currentAction != 6)
			{
				if (!ShouldSendBody())
				{
					writer.NJ("Content-Length: 0\r\n");
				}
				else
				{
					if (contentType.Length > 0)
					{
						writer.NJ("Content-Type: " + contentType + "\r\n");
					}

					if (useChunkedEncoding)
					{
						writer.NJ("Transfer-Encoding: chunked\r\n");
					}
					else if (compression.tJ())
					{
						writer.NJ("Content-encoding: gzip\r\n");
						writer.NJ("Content-Length: " + GetCompressedLength() + "\r\n");
					}
					else
					{
						writer.NJ("Content-Length: " + (postData.Length + a()) + "\r\n");
					}
				}
			}
		}
		
		// otherHeaders is appended verbatim, so it must already end with CRLF for the blank line
		// below to close the head; SetOtherHeaders passes it through ConnectionBase.O.
		if (otherHeaders.Length > 0)
		{
			writer.NJ(otherHeaders);
		}
		writer.NJ("\r\n");
		return writer.e();
	}
	
	/// <summary>
	/// Decides whether the request body goes out on this attempt. With postDataAfterNegotiate off,
	/// or with the platform client, it always does. Digest (1) waits until an auth retry happened,
	/// or for reuseDigest with an existing authorization. NTLM and Negotiate (4 and 5) wait for the
	/// server's challenge token in authChallenge, so the first leg sends Content-Length: 0; a
	/// Negotiate token that is really NTLM sends at once. Other schemes always send.
	/// </summary>
	private bool ShouldSendBody()
	{
		if (!postDataAfterNegotiate)
		{
			return true;
		}
		if (usePlatformHttpClient)
		{
			return true;
		}
		switch (base.F)
		{
			case 1: 
				if (authAttempts > 0)
				{
					return true;
				}
				return reuseDigest && authorization.Length > 0;
			
			case 4: 
			case 5: 
				if (base.F == 5 && negotiateUsesNtlm)
				{
					return true;
				}
				if (authChallenge != null)
				{
					return authChallenge.Length > 0;
				}
				return false;
			}
		return true;
	}

	/// <summary>
	/// Produces the SentHeaders text with chosen values hidden. The request line is split off when
	/// the first CRLF comes before the first colon. The rest is parsed into HeaderEntry items, and
	/// each entry for which entry.n(field) holds gets ******. The head is then rebuilt with CRLF
	/// line ends and a closing blank line. If nothing matched or anything throws, the input is
	/// returned unchanged.
	/// </summary>
	private string MaskHeaders(string headers, string secureFields)
	{
		if (ByteUtility.vp(secureFields))
		{
			return headers;
		}
		try {
			string[] fields = ByteUtility.v(secureFields, ",", true);
			if (fields.Length == 0)
			{
				return headers;
			}
			int lineEnd = headers.IndexOf("\r\n", System.StringComparison.Ordinal);
			int colon = headers.IndexOf(":", System.StringComparison.Ordinal);
			string requestLine = "";
			string headerLines = headers;
			if (lineEnd < colon)
			{
				requestLine = ByteUtility.RR(headers, 0, lineEnd + "\r\n".Length);
				headerLines = ByteUtility.Qs(headers, lineEnd + "\r\n".Length);
			}
			PathSegmentList entries = new PathSegmentList();
			HeaderLineParser.m( entries, headerLines);
			bool masked = false;
			for (int index = 0; index < entries.Y(); index++)
			{
				HeaderEntry entry = (HeaderEntry) entries.s(index);
				for (int fieldIndex = 0; fieldIndex < fields.Length; fieldIndex++)
				{
					if (entry.n(fields[fieldIndex]))
					{
						entry.c( "******");
						masked = true;
						break;
					}
				}
			}
			if (!masked)
			{
				return headers;
			}
			BlobWriter writer = new BlobWriter();
			writer.NJ(requestLine);
			for (int index = 0; index < entries.Y(); index++)
			{
				HeaderEntry entry = (HeaderEntry) entries.s(index);
				writer.NJ(entry.m());
				writer.NJ(": ");
				writer.NJ(entry.s());
				writer.NJ("\r\n");
			}
			writer.NJ("\r\n");
			return writer.e();
		}
		catch (System.Exception) {
		}
		return headers;
	}

	/// <summary>
	/// Builds the HTTP/2 header list as alternating name and value entries, pseudo-headers first.
	/// The other headers come from BuildRequestHeaders without the request line, split at each
	/// line's first colon; Host is dropped because :authority carries it. The port is added to
	/// :authority unless it is 80, so port 8443 gives host:8443. SentRequestBytes is filled from
	/// the HTTP/1 form first and then replaced by name: value lines built from the list.
	/// </summary>
	private PathSegmentList BuildHttp2Headers(string method)
	{
		PathSegmentList headers = new PathSegmentList();
		headers.Add(":method");
		headers.Add(method.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
		headers.Add(":scheme");
		headers.Add(scheme);
		headers.Add(":path");
		if (absoluteUri)
		{
			headers.Add(url);
		}
		else
		{
			headers.Add(path);
		}
		headers.Add(":authority");
		if (port == 80)
		{
			headers.Add(host);
		}
		else
		{
			headers.Add(host + ":" + port);
		}

		SentRequestBytes = GetRequestBytes(method);
		foreach (string line in ByteUtility.Qf(BuildRequestHeaders(method, false), "\r\n"))
		{
			int colon = line.IndexOf(":", System.StringComparison.Ordinal);
			if (colon >= 0)
			{
				string name = ByteUtility.RR(line, 0, colon).Trim();
				string value = ByteUtility.Qs(line, colon + 1).Trim();
				if (!ByteUtility.QK(name, "Host"))
				{ // omit Host (already sent as :authority)
					headers.Add(name);
					headers.Add(value);
				}
			}
		}

		string sent = "";
		for (int index = 0; index < headers.Y(); index += 2)
		{
			sent = sent + (string) headers.s(index) + ": " + (string) headers.s(index + 1) + "\r\n";
		}

		SentRequestBytes = Config.P(sent);
		return headers;
	}

	protected internal byte[] GetRequestBytes(string method)
	{
		return Config.P(BuildRequest(method));
	}

	/// <summary>
	/// Hook for subclasses to add header lines; each line must end with CRLF because the writer
	/// concatenates raw text. The base adds nothing.
	/// </summary>
	protected internal virtual void AppendCustomHeaders(BlobWriter writer)
	{
	}

	/// <summary>
	/// Sends one request through System.Net.Http and maps the result back into the same fields and
	/// events as the raw path: StatusLine, ProcessHeader for each header value, BodyMode, the
	/// transferred-data buffer and CheckResponseStatus. The timeout in milliseconds is u() * axx
	/// and applies both to SendAsync and to opening the content stream. Client, handler and request
	/// are disposed in the outer finally.
	/// </summary>
	private void SendWithPlatformClient(string method, bool hasBody)
	{
		int timeout = u() * axx;
		string requestUrl = scheme + "://" + host + ":" + port + path;
		System.Net.Http.HttpClientHandler handler = new System.Net.Http.HttpClientHandler();
		System.Net.Http.HttpClient client = new System.Net.Http.HttpClient(handler);
		System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod(method), requestUrl);
		bool sendAuthorizationHeader = false;
		try {
			// Credentials: scheme 2 parses the prepared authorization into the typed header;
			// otherwise a user name becomes a NetworkCredential with bds as its domain argument;
			// NTLM or Negotiate without a name uses the handler's default credentials.
			if (base.F == 2)
			{
				System.Net.Http.Headers.AuthenticationHeaderValue headerValue = null;
				if (System.Net.Http.Headers.AuthenticationHeaderValue.TryParse(authorization, out headerValue))
				{
					request.Headers.Authorization = headerValue;
				}
			}
			else if (!ByteUtility.vp(GetUserName()))
			{
				System.Net.NetworkCredential credential = new System.Net.NetworkCredential(GetUserName(), GetPassword(), bds);
				handler.Credentials = credential;
			}
			else if (base.F == 4 || base.F == 5)
			{
				handler.UseDefaultCredentials = true;
			}
			// Redirects, chunking, keep-alive, pre-authentication and decompression are set on the
			// handler and request flags instead of being written as header lines.
			handler.AllowAutoRedirect = followRedirects != 0;
			request.Headers.TransferEncodingChunked = useChunkedEncoding;
			request.Headers.ConnectionClose = !keepAlive;
			handler.PreAuthenticate = preAuthenticate;
			if (allowHttpCompression)
			{
				handler.AutomaticDecompression = System.Net.DecompressionMethods.Deflate | System.Net.DecompressionMethods.GZip;
			}
			client.Timeout = System.TimeSpan.FromMilliseconds(timeout);
			long contentLength = 0;
			SentRequestBytes = GetRequestBytes(method);
			PathSegmentList headers = new PathSegmentList();
			// Headers are rebuilt with BuildRequestHeaders and copied one by one. Lines the
			// handler owns are skipped; Accept, If-Modified-Since and Referer go into typed
			// properties; Content-Type and Content-Length are kept for the content object. The
			// Authorization line is skipped while sendAuthorizationHeader is false, since the
			// typed header or the credentials carry it.
			HeaderLineParser.m(headers, BuildRequestHeaders(method, false));
			foreach (HeaderEntry header in headers)
			{
				string name = header.m();
				switch (name)
				{
					case "Authorization": 
						if (!sendAuthorizationHeader)
						{
							continue ;
						}
						break;
					
					case "Accept": 
						string acceptValue = header.s().Trim();
						if (acceptValue != null && acceptValue != "")
						{
							// Each comma-separated media type is parsed on its own; Parse throws
							// on a malformed entry, which ends the request.
							string[] mediaTypes = acceptValue.Split(new char[]{',' });
							for (int index = 0; index < mediaTypes.Length; ++index)
							{
								request.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse(mediaTypes[index].Trim()));
							}
						}
						continue ;
					
					case "Content-Type": 
						contentType = header.s();
						continue ;
					
					case "Content-Length": 
						contentLength = System.Int64.Parse(header.s());
						continue ;
					
					case "If-Modified-Since": 
						request.Headers.IfModifiedSince = new System.DateTimeOffset(System.DateTime.Parse(header.s()));
						continue ;
					
					case "Referer": 
						request.Headers.Referrer = new System.Uri(header.s());
						continue ;
					
					case "User-Agent": 
						request.Headers.Add(header.m(), "Lastcoder-3.0");
						continue ;
					
					case "Connection": 
						continue ;
					
					case "Host": 
						continue ;
					
					case "Proxy-Authorization": 
						continue ;
					
					case "Transfer-Encoding": 
						continue ;
					}
				request.Headers.Add(header.m(), header.s());
			}

			// beg decides whether the upload stream is disposed afterwards; an attached file
			// opened here is always disposed.
			bool disposeUpload = beg;

			System.IO.Stream upload = null;
			string uploadName = "";
			ChainedStream body = new ChainedStream();
			System.Net.Http.StreamContent content = null;
			if (hasBody)
			{
				upload = (System.IO.Stream) base.C;
				uploadName = "UploadStream";
				if (upload == null && bdc != null && bdc.Length > 0)
				{
					try
					{
						upload = JsonDocument.H(bdc, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
						uploadName = "AttachedFile";
						disposeUpload = true;
					}
					catch (System.IO.IOException ex)
					{
						throw new CngException( ex, 151, "Cannot open AttachedFile: " + CngException.v(ex));
					}
				}
				// bdg and H[0].D are reset for this upload: H[0].D becomes the post data length
				// plus the upload stream length, the total RaiseTransfer reads through H[0] for
				// direction 0.
				bdg = 0;
				base.H[0].D = 0;
				if (postData != null)
				{
					base.H[0].D += postData.Length;
				}
				if (upload != null)
				{
					base.H[0].D += upload.Length;
				}
				
				// The body is the post data followed by the upload stream or the attached file,
				// chained in one ChainedStream.
				if (postData != null)
				{
					body.H(new System.IO.MemoryStream(postData));
					bdg += postData.Length;
					
					if (TransferredRequestBuffer != null)
					{
						TransferredRequestBuffer.i(postData, 0, postData.Length);
					}
				}

				if (upload != null)
				{
					// When capturing, the upload is read once into TransferredRequestBuffer and
					// into a MemoryStream copy. The copy replaces the consumed original, which is
					// disposed here if this method owns it; the copy itself is not marked for
					// disposal.
					if (TransferredRequestBuffer != null)
					{
						System.IO.MemoryStream copy = new System.IO.MemoryStream();
						
						byte[] buffer = new byte[4096];
						int read = 0;
						while ((read = upload.Read(buffer, 0, buffer.Length)) > 0)
						{
							TransferredRequestBuffer.i(buffer, 0, read);
							copy.Write(buffer, 0, read);
						}
						
						if (disposeUpload)
						{
							upload.Dispose();
						}
						upload = copy;
						disposeUpload = false;
					}

					body.H(upload);
					bdg += upload.Length;
				}

				content = new System.Net.Http.StreamContent(body);
				if (contentType != null && contentType != "")
				{
					content.Headers.Add("Content-Type", contentType);
				}
				// Content-Length comes from the Content-Length line of BuildRequestHeaders, or 0
				// if there was none.
				content.Headers.Add("Content-Length", contentLength.ToString());
				request.Content = content;
			}
			
			try {
				System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> sendTask = client.SendAsync(request);
				try {
					// Wait wraps failures in an AggregateException; rethrowing its InnerException
					// hands the real cause to the IOException handler below.
					sendTask.Wait(timeout);
				}
				catch (System.Exception ex) {
					throw ex.InnerException;
				}
				System.Net.Http.HttpResponseMessage response = sendTask.Result;
				int statusCode = 0;
				string reason = "";

				using (response)
				{
					statusCode = (int) response.StatusCode;
					reason = response.ReasonPhrase;
					RaiseStatusLine(GetHttpVersion(), statusCode, reason);
					StatusLine = "HTTP/" + GetHttpVersion() + " " + statusCode + " " + reason;

					// headers is reused; transferredHeaders receives each response header as a
					// name: value line.
					headers.Clear();
					transferredHeaders.d();
					
					foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.IEnumerable<string>> responseHeader in response.Headers)
					{
						string headerName = responseHeader.Key;

						foreach (string headerValue in responseHeader.Value)
						{
							transferredHeaders.X(ByteUtility.Qm(headerName + ": " + headerValue + "\r\n", Config.T()));
							ProcessHeader(headerName, headerValue);
						}
					}

					try
					{
						try
						{
							System.Threading.Tasks.Task<System.IO.Stream> readTask = response.Content.ReadAsStreamAsync();
							readTask.Wait(timeout);

							using (System.IO.Stream responseStream = readTask.Result)
							{
								// After Y() and transferredData.P(), base.b() picks BodyMode 2,
								// with j(GetAppendOffset()) when base.t is set; otherwise BodyMode
								// 1 is used.
								Y();
								this.transferredData.P();

								if (base.b())
								{
									BodyMode = 2;
									if (base.t != null && base.t.Length > 0)
									{
										j(GetAppendOffset());
									}
								}
								else
								{
									BodyMode = 1;
								}

								int read = 0;
								byte[] buffer = new byte[4096];
								while ((read = responseStream.Read(buffer, 0, buffer.Length)) > 0)
								{
									bytesReceived += read;
									bytesTransferred += read;
									if (BodyMode == 1)
									{
										// With a limit, the block is cut to transferredDataLimit
										// minus bytesReceived before buffering.
										if (transferredDataLimit > 0)
										{
											read = System.Math.Min(read, (int)(transferredDataLimit - bytesReceived));
										}
										if (read > 0)
										{
											this.transferredData.i(buffer, 0, read);
										}
										RaiseTransfer(1, bytesReceived, ByteUtility.H(buffer, 0, read));
									}
									else if (BodyMode == 2)
									{
										// A failure in Y(...) switches BodyMode to 0 so later
										// blocks are dropped, and the error goes to f(...) and
										// Fp(...).
										try
										{
											Y(buffer, 0, read, ChannelBase.N);
											RaiseTransfer(1, bytesReceived, ChannelBase.N);
										}
										catch (CngException ex)
										{
											BodyMode = 0;
											f((System.Exception) ex);
											Fp(ex);
										}
									}
								}
							}
						}
						catch (System.Exception ex)
						{
							throw new CngException(ex, 151, "HTTP protocol error. Cannot read reply: " + CngException.v(ex));
						}
					}
					finally
					{
						// Runs even when reading failed, so non-2xx statuses and auth-required
						// cases still raise their own errors.
						CheckResponseStatus();
					}
				}
				return ;
			}
			catch (System.IO.IOException ex) {
				throw new CngException(ex, 151, "Cannot upload " + uploadName + ": " + CngException.v(ex));
			}
			finally {
				// Only streams this method owns are disposed; a caller's upload stream stays open
				// unless beg asked otherwise.
				if (disposeUpload && upload != null)
				{
					upload.Dispose();
				}
				if (content != null)
				{
					content.Dispose();
				}
			}
		}
		finally
		{
			client.Dispose();
			handler.Dispose();
			request.Dispose();
		}
	}

	/// <summary>
	/// Entry point for every send. It validates the version, resets negotiatedHttpVersion to the
	/// requested one (SendHttp2 may lower it) and calls G with an empty string while Db() is false.
	/// Version 2.0 goes to SendHttp2, anything else to SendHttp1.
	/// </summary>
	protected internal void SendHttp(string method, bool hasBody)
	{
		ValidateHttpVersion(httpVersion);
		LogVerbose("HTTP Method: " + method, "Info");
		LogVerbose("HTTP Version: " + httpVersion, "Info");
		negotiatedHttpVersion = httpVersion;
		if (!Db())
		{
			G("");
		}
		LogDebug("UsePlatformHTTPClient: " + usePlatformHttpClient, "Info");
		LogDebug("UseInternalSecurityAPI: " + ((ChannelBase)this).k(), "Info");
		if (httpVersion.Equals("2.0"))
		{
			SendHttp2(method, hasBody);
		}
		else
		{
			SendHttp1(method, hasBody);
		}
	}
	
	/// <summary>
	/// Sends one HTTP/1.x request on the raw connection and reads its response. Response fields are
	/// cleared first, and PrepareConnection runs only while Db() is false. requestOverride may
	/// replace the method, and the platform client takes over entirely when enabled. Headers go
	/// first, then the body when ShouldSendBody allows, then a zero chunk for chunked uploads.
	/// ReceiveResponse runs in finally even after a send failure, so a response the server wrote
	/// early is still read; the failure is rethrown wrapped afterwards.
	/// </summary>
	protected internal void SendHttp1(string method, bool hasBody)
	{
		base.H[1].D = 0;
		StatusLine = "";
		wwwAuthenticate = "";
		proxyAuthenticate = "";
		RequestHeaders.Clear();
		transferredHeaders.d();
		if (!Db())
		{
			PrepareConnection(method);
		}
		else
		{
			LogInfo("Already Connected. Sending Request: " + method + " (HTTP " + httpVersion + ") to " + GetUrl());
		}
		if (requestOverride.Length > 0)
		{
			method = requestOverride;
		}
		if (usePlatformHttpClient)
		{
			interrupted = false;
			SendWithPlatformClient(method, hasBody);
			return ;
		}
		if (!Db())
		{
			((ConnectionBase)this).G();
			LogDebug("Remote Host IP: " + DQ(), "Info");
		}

		string requestHeaders = BuildRequest(method);
		// The bytes actually sent are kept for SentHeaders; the TransformHeaders result below only
		// feeds the log.
		SentRequestBytes = Config.P(requestHeaders);
		LogDebug("Sending Headers", "Info");
		if (logLevel >= 3)
		{
			requestHeaders = TransformHeaders(requestHeaders);
			LogDebug(requestHeaders, "RequestHeaders");
		}
		System.Exception failure = null;
		try
		{
			hg(SentRequestBytes, 1);
			if (useChunkedEncoding)
			{
				mW(true);
			}
			// uploadSize must equal the Content-Length written by BuildRequestHeaders: the
			// compressed size, or a() plus the post data length. With 10 bytes of post data and
			// a() returning 0 it is 10; a withheld body leaves it at 0.
			long uploadSize = 0;
			if (hasBody && ShouldSendBody())
			{
				if (compression.tJ())
				{
					uploadSize = GetCompressedLength();
				}
				else
				{
					uploadSize = (a() + postData.Length);
				}
			}
			if (uploadSize > 0 || (useChunkedEncoding && requestHeaders.Contains("Transfer-Encoding: chunked")))
			{
				LogVerbose("Upload Size: " + uploadSize, "Info");
				base.H[0].D = uploadSize;
				bdg = 0;
				// Start and end events are skipped while redirectLocation is set, unless
				// alwaysFireStartTransfer is on.
				if (redirectLocation.Length == 0 || alwaysFireStartTransfer)
				{
					RaiseStartTransfer(0);
				}
				if (compression.tJ())
				{
					SendBody(GetCompressedBody(), "DeflateStream", true);
				}
				else
				{
					// Without compression the post data goes first, then either the upload stream
					// or the attached file, never both; the file path in bdc is opened here and
					// closed by SendBody.
					if (postData.Length != 0)
					{
						LogVerbose("Preparing PostData", "Info");
						SendBody( new MemoryReadStream(postData), "PostData", true);
					}
					if (base.C != null)
					{
						SendBody(base.C, "UploadStream", beg);
						// When beg is true, SendBody was told to close the stream, so base.C is
						// cleared to keep a retry from sending it again.
						if (beg)
						{
							base.C = null;
						}
					}
					else if (bdc != null && bdc.Length > 0)
					{
						try
						{
							SendBody( new ReadStream( new FileReadStream(bdc)), "AttachedFile", true);
						}
						catch (System.IO.IOException ex)
						{
							throw new CngException( ex, 151, "Cannot open AttachedFile: " + CngException.v(ex));
						}
					}
				}
				if (useChunkedEncoding)
				{
					// The zero-size chunk and its blank line end a chunked upload.
					j("0\r\n\r\n", 1);
					LogVerbose("Sending Chunk: 0\r\n\r\n", "Info");
				}
				if (redirectLocation.Length == 0 || alwaysFireStartTransfer)
				{
					RaiseEndTransfer(0);
				}
			}
			else if (alwaysFireStartTransfer)
			{
				RaiseStartTransfer(0);
				RaiseEndTransfer(0);
			}
			LogVerbose("Request Sent", "Info");
		}
		catch (System.Exception ex) {
			failure = ex;
		}
		finally {
			ReceiveResponse(failure);
			mW(false);
		}
		if (failure != null)
		{
			throw new CngException( failure);
		}
	}

	/// <summary>
	/// Sends one request over HTTP/2, falling back to HTTP/1.1 when h2 is not offered. While
	/// connecting, flag 4 is set in W and cleared in finally. h2 support comes from the
	/// comma-separated list returned by ConnectionHost.G(), or from assumeHttp2WithoutAlpn when
	/// QE() is false. After headers and body are handed to the engine, ProcessPending is pumped
	/// until HandleProtocolEvent sets ResponseState to 4; CheckResponseStatus then raises any HTTP
	/// error.
	/// </summary>
	protected internal void SendHttp2(string method, bool hasBody)
	{
		RequestHeaders.Clear();
		transferredHeaders.d();
		if (!Db())
		{
			PrepareConnection(method);
		}
		else
		{
			LogInfo("Already Connected. Sending Request: " + method + " (HTTP " + httpVersion + ") to " + GetUrl());
		}

		if (requestOverride.Length > 0)
		{
			method = requestOverride;
		}
		if (!Db())
		{
			((ChannelBase)this).W = ((ChannelBase)this).W | 4;

			try
			{
				((ConnectionBase)this).G();
				LogDebug("Remote Host IP: " + DQ(), "Info");
				if (keepAlive)
				{
					http2.TK();
				}
			}
			finally
			{
				((ChannelBase)this).W = ((ChannelBase)this).W & ( ~ 4);
			}
		}

		bool http2Supported = false;
		if (((ConnectionHost)this).G().Length > 0)
		{
			LogVerbose("Received ALPN: " + ((ConnectionHost)this).G(), "Info");
			foreach (string protocol in ByteUtility.Qf(((ConnectionHost)this).G(), ","))
			{
				if (protocol.Equals("h2"))
				{
					http2Supported = true;
					break;
				}
			}
		}
		else if (assumeHttp2WithoutAlpn && !QE())
		{
			http2Supported = true;
		}
		// Fallback needs allowHttpFallback and QE() to be true; otherwise error 161 is thrown. On
		// fallback negotiatedHttpVersion becomes 1.1, so the request line says HTTP/1.1, and
		// SendHttp1 resets the response fields itself.
		if (!http2Supported)
		{
			if (!allowHttpFallback)
			{
				throw new CngException(161, "Server does not support HTTP/2 and AllowHTTPFallback is False.");
			}

			if (QE())
			{
				Ml("Server does not support ALPN protocol h2. Falling back to HTTP/1.1");
			}
			else
			{
				throw new CngException(161, "Plaintext URLs are not supported over HTTP/2.");
			}

// Fall back to a lower protocol version.
			negotiatedHttpVersion = "1.1";
			SendHttp1(method, hasBody);
			return ;
		}

		// The same receive mode SetReceiveState(false, ...) sets: WG(false) and mi(ChannelBase.N).
		WG(false);
		mi(ChannelBase.N);

		bool uploading = false;
		try
		{
			// The engine's ha() runs only while its he() check is false.
			if (!http2.he())
			{
				http2.ha();
			}
			if (useChunkedEncoding)
			{
				mW(true);
			}

			// uploadSize counts a() plus the post data; the compressed body is not used on this
			// path.
			long uploadSize = 0;
			if (hasBody && ShouldSendBody())
			{
				uploadSize = a() + postData.Length;
			}

			PathSegmentList headers = BuildHttp2Headers(method);

			// The second argument tells the engine whether no body follows, which is the case when
			// uploadSize is 0.
			http2.T(headers, (uploadSize == 0));

			// A chunked upload with a stream but an unknown size still counts as uploading.
			uploading = uploadSize > 0 || (useChunkedEncoding && base.C != null);
			if (uploading)
			{
				LogVerbose("Upload Size: " + uploadSize, "Info");
				base.H[0].D = uploadSize;
				bdg = 0;
				if (redirectLocation.Length == 0 || alwaysFireStartTransfer)
				{
					RaiseStartTransfer(0);
				}
				if (postData.Length != 0)
				{
					LogVerbose("Preparing PostData", "Info");
					SendHttp2Body( new MemoryReadStream(postData), "PostData", true);
				}
				if (base.C != null)
				{
					SendHttp2Body(base.C, "UploadStream", beg);
					if (beg)
					{
						base.C = null;
					}
				}
				else if (bdc != null && bdc.Length > 0)
				{
					try
					{
						SendHttp2Body( new ReadStream( new FileReadStream(bdc)), "AttachedFile", true);
					}
					catch (System.IO.IOException ex)
					{
						throw new CngException( ex, 151, "Cannot open AttachedFile: " + CngException.v(ex));
					}
				}
				// An empty final call with the last flag true closes the body, after all parts
				// were sent with false.
				http2.P((byte[]) null, 0, 0, true);
			}
			else if (alwaysFireStartTransfer)
			{
				RaiseStartTransfer(0);
			}
			LogVerbose("Request Sent", "Info");

// wait for response:
			mm(true);

			while (Db() && ResponseState != 4)
			{
// process event queue, which could mean another request or exception
				ProcessPending();
			}
		}
		catch (System.Exception ex) {
			// Any failure during send or wait calls http2.hu() before being wrapped as a
			// CngException.
			http2.hu();
			throw new CngException(ex);
		}
		try
		{
			http2.hw();
			// Without keep-alive, TK() is called after the response; with keep-alive it was
			// already called right after connecting.
			if (!keepAlive)
			{
				http2.TK();
			}

			CheckResponseStatus();
		}
		finally {
			if (uploading && redirectLocation.Length == 0 || alwaysFireStartTransfer)
			{
				RaiseEndTransfer(0);
			}
		}
	}

	/// <summary>
	/// Writes one body source to the connection, reading chunkSize bytes at a time for chunked
	/// uploads (8192 otherwise). In chunked mode each block is framed by the ByteUtility.vr length
	/// line, then the data, then ChannelBase.X. Any failure becomes error 151 naming the source.
	/// The stream is closed in finally when closeStream is true, and an IOException from closing is
	/// ignored.
	/// </summary>
	private void SendBody(IDataStream stream, string name, bool closeStream)
	{
		try
		{
			int read = 0;
			byte[] buffer = null;
			if (useChunkedEncoding && chunkSize > 0)
			{
				buffer = new byte[chunkSize];
			}
			else
			{
				buffer = new byte[8192];
			}
			LogVerbose("Sending Body", "Info");
			while ((read = stream.yS(buffer, 0, buffer.Length)) > 0)
			{
				if (useChunkedEncoding)
				{
					if (logLevel >= 3)
					{
						LogDebug( ByteUtility.vr(read) + "\r\n", "RequestBody");
					}
					j(ByteUtility.vr(read) + "\r\n", 1);
				}
				if (logLevel >= 3)
				{
					LogDebug( ByteUtility.Rf(buffer, 0, read), "RequestBody");
				}
				n(buffer, 0, read, 2);
				if (useChunkedEncoding)
				{
					if (logLevel >= 3)
					{
						LogDebug( "\r\n", "RequestBody");
					}
					hg(ChannelBase.X, 1);
				}
			}
			return ;
		}
		catch (System.Exception ex) {
			string message = "Cannot upload " + name + ": " + CngException.v(ex);
			throw new CngException( ex, 151, message);
		}
		finally {
			if (closeStream)
			{
				try
				{
					stream.tF();
				}
				catch (System.IO.IOException)
				{
// ignore
				}
			}
		}
	}

	/// <summary>
	/// HTTP/2 body writer: reads blocks sized by http2.w() and passes each to the engine with the
	/// last flag false, leaving the closing empty block to SendHttp2. Errors and stream closing
	/// work as in SendBody.
	/// </summary>
	private void SendHttp2Body(IDataStream stream, string name, bool closeStream)
	{
		try
		{
			LogVerbose("Sending Body", "Info");
			int read = 0;
			byte[] buffer = null;
			buffer = new byte[http2.w()];
			while ((read = stream.yS(buffer, 0, buffer.Length)) > 0)
			{
				if (logLevel >= 3)
				{
					LogDebug( ByteUtility.vn( ByteUtility.X(8, buffer, 0, read, true)), "RequestBody");
				}
				http2.P(buffer, 0, read, false);
			}
			return ;
		}
		catch (System.Exception ex) {
			string message = "Cannot upload " + name + ": " + CngException.v(ex);
			throw new CngException( ex, 151, message);
		}
		finally {
			if (closeStream)
			{
				try
				{
					stream.tF();
				}
				catch (System.IO.IOException)
				{
// ignore
				}
			}
		}
	}

	/// <summary>
	/// Returns the second token PathTokenizer yields, so HTTP/1.1 404 Not Found gives 404. A null
	/// or too short line makes the tokenizer fail, which is reported as error 163 quoting the line.
	/// </summary>
	protected internal string GetStatusCode(string statusLine)
	{
		try
		{
			PathTokenizer tokenizer = new PathTokenizer(statusLine);
			tokenizer.Y();
			return tokenizer.Y();
		}
		catch (System.Exception) {
			string message = "Http protocol error. Cannot parse status line";
			if (statusLine != null)
			{
				message = message + " \"" + statusLine + "\"";
			}
			message += ".";
			throw new CngException( 163, message);
		}
	}

	/// <summary>
	/// The reason is everything after the code and one more character. For HTTP/1.1 404 Not Found,
	/// 404 starts at 9, so the text from 13 on, Not Found, is returned. Any failure gives an empty
	/// string.
	/// </summary>
	protected internal string GetStatusReason(string statusLine)
	{
		try
		{
			PathTokenizer tokenizer = new PathTokenizer(statusLine);
			tokenizer.Y();
			string code = tokenizer.Y();
			return ByteUtility.Qs(statusLine, statusLine.IndexOf(code, System.StringComparison.Ordinal) + code.Length + 1);
		}
		catch (System.Exception) {
			return "";
		}
	}

	protected internal int GetResponseState()
	{
		return ResponseState;
	}

	/// <summary>
	/// Returns lengthMode, the framing state described on that field.
	/// </summary>
	protected internal int GetBodyMode()
	{
		return lengthMode;
	}

	/// <summary>
	/// Hook applied to request headers and authorization text before they are logged; the default
	/// returns the input.
	/// </summary>
	protected internal virtual string TransformHeaders(string headers)
	{
		return headers;
	}
	
	/// <summary>
	/// Reads one response after the request was sent. A parsable status line moves the state to 1,
	/// and ProcessPending is pumped while headers arrive. OnReceiveData drops back to state 0 for
	/// 1xx interim responses, so the outer loop reads the next status line. An unparsable status
	/// line is fed to OnReceiveData as body data, the body is drained and error 163 is thrown.
	/// After the headers, the body is pumped to completion and checked for truncation.
	/// </summary>
	private void ReceiveResponse(System.Exception failure)
	{
		try
		{
			bdr.tl(true);
			ResponseState = 0;
			SetReceiveState(true, 0);
			while (Db() && ResponseState == 0)
			{
				LogVerbose("Response Received", "Info");
				StatusLine = r(0, QS());
				try
				{
					string code = GetStatusCode(StatusLine);
					string reason = GetStatusReason(StatusLine);
					RaiseStatusLine(GetHttpVersion(), System.Int32.Parse(code.Trim()), reason);
					LogVerbose("Status Line: " + StatusLine, "Info");
				}
				catch (System.Exception) {
					ResponseState = 2;
					BodyMode = 1;
					WG(false);
					OnReceiveData(ByteUtility.Qm(StatusLine + "\r\n", QS()), false);
					mi(ChannelBase.N);
					mm(true);
					
					while (Db() && ResponseState == 2)
					{
						// process event queue, which could mean another request or exception
						ProcessPending();
					}
					throw new CngException( 163, "Http protocol error. Cannot parse response code in \"" + bfu + "\".");
				}
				
				StatusLine = bfu;
				transferredHeaders.d();
				RequestHeaders.Clear();
				ResponseState = 1;
				mm(true);
				while (Db() && ResponseState == 1)
				{
					// process event queue, which could mean another request or exception
					ProcessPending();
				}
			}
			// When sending did not fail, a non-null coo is thrown here, before the body is read.
			if (failure == null && coo != null)
			{
				throw coo;
			}
			
			// HEAD responses may stop in state 2, because their headers can announce a body that
			// is never sent.
			while (Db())
			{
				if (ResponseState == 3 || (currentAction == 3 && ResponseState == 2))
				{
					break; //end of content
				}
				ProcessPending();
			}
			
			// Truncation checks, skipped for HEAD in state 2: chunked modes 2 or 3 give 164, and
			// Content-Length with bytes still due gives 165. For Content-Length 100 with 60 bytes
			// received before close, bytesRemaining is 40 and 165 is thrown. Mode 0 bodies end at
			// close and are never treated as short.
			if (ResponseState != 3)
			{
				if (currentAction != 3 || ResponseState != 2)
				{
					if (lengthMode == 3 || lengthMode == 2)
					{
						throw new CngException( 164, "Connection was closed before all chunked data was received. Chunked data is incomplete.");
					}
					if (lengthMode == 1 && bytesRemaining > 0)
					{
						throw new CngException( 165, "Connection was closed before all data was received. Http response data is incomplete.");
					}
				}
			}
			LogVerbose("Transfer Complete", "Info");
			LogInfo("Response: " + StatusLine + ", " + bytesReceived + " Bytes Transferred");
			// A send failure is rethrown only when no status line arrived; with a status line,
			// CheckResponseStatus decides.
			if (failure != null && ByteUtility.vp(StatusLine))
			{
				throw new CngException( failure);
			}
			CheckResponseStatus();
		}
		finally {
			mm(false);
			bdr.tl(false);
			int statusCode = -1;
			try
			{
				statusCode = System.Int32.Parse(GetStatusCode(StatusLine).Trim());
			}
			catch (System.Exception)
			{
			}
			
			// For 401 and 407 without a redirect, the end event for direction 1 is raised here
			// even when an exception is leaving the method.
			if (statusCode == 401 || statusCode == 407)
			{
				if (redirectLocation.Length == 0)
				{
					RaiseEndTransfer(1);
				}
			}
		}
		// Reached only on normal completion; the end event is skipped while a redirect is pending.
		if (redirectLocation.Length == 0)
		{
			RaiseEndTransfer(1);
		}
	}
	
	/// <summary>
	/// Turns the final status into exceptions for PerformActionCore to act on. In order: a server
	/// or proxy challenge while the matching scheme is 3 gives 160; a Range request not answered
	/// with 206 gives 151; any status outside 2xx and 101 gives 157 for 407, or 151 otherwise.
	/// Codes 151 and 157 are the ones PerformActionCore passes on to HandleRedirect and
	/// HandleAuthChallenge.
	/// </summary>
	private void CheckResponseStatus()
	{
		string code = GetStatusCode(StatusLine);
		if (wwwAuthenticate.Length > 0 && base.F == 3)
		{
			throw new CngException( 160, "Server requires authentication and AuthScheme was set to authNone.");
		}
		if (proxyAuthenticate.Length > 0 && ProxySettings.u() == 3)
		{
			throw new CngException( 160, "Server requires proxy authentication and proxy AuthScheme was set to authNone.");
		}
		if (range.Length > 0 && !code.Equals("206"))
		{
			string message = "HTTP protocol error. " + code + " " + GetStatusReason(StatusLine);
			throw new CngException( 151, message);
		}
		if (!code.StartsWith("2", System.StringComparison.Ordinal) && !code.Equals("101"))
		{
			if (currentAction == 1 || currentAction == 3)
			{
				// For GET and HEAD, 304 and 305 clear the redirect target, so they are not
				// followed.
				if (code.Equals("304") || code.Equals("305"))
				{
					redirectLocation = "";
				}
			}
			// A 303, or a 302 with getOn302Redirect, turns the next attempt into a GET with no
			// post data; an owned upload stream is closed first, and the stream reference is
			// dropped either way.
			if (code.Equals("303") || (code.Equals("302") && getOn302Redirect))
			{
				currentAction = 1;
				postData = ChannelBase.N; // redirects assume a container of 0 bytes
				if (beg && base.C != null)
				{
					try
					{
						base.C.tF();
					}
					catch (System.IO.IOException)
					{
					}
				}
				base.C = null;
			}
			
			// The message quotes the status line after its first space, e.g. 404 Not Found.
			string message = "HTTP protocol error. " + ByteUtility.Qs(StatusLine, StatusLine.IndexOf(' ') + 1) + ".";
			if (code.Equals("407"))
			{
				throw new CngException( 157, "Proxy error: " + message);
			}
			throw new CngException( 151, message);
		}
	}

	/// <summary>
	/// Parses a Content-Length (radix 10) or a chunk size (radix 16); 1A in radix 16 gives 26.
	/// Negative or unparsable values become error 151 quoting the value.
	/// </summary>
	private long ParseLength(string value, int radix)
	{
		string message = "";
		try
		{
			long length = radix != 10?(System.Convert.ToInt64(value, radix)):(System.Int64.Parse(value));
			if (length >= 0)
			{
				return length;
			}
		}
		catch (System.Exception)
		{
		}
		message = "HTTP protocol error. Value " + value + " not valid.";
		throw new CngException( 151, message);
	}

	/// <summary>
	/// Any non-empty challenge marks the connection as authenticated. For NTLM or Negotiate the
	/// first token becomes authSchemeName and the second, if present, authChallenge. Negotiate abc
	/// gives Negotiate and abc, while a bare NTLM leaves authChallenge empty, which marks the first
	/// handshake round.
	/// </summary>
	private void ParseAuthChallenge(string challenge)
	{
		if (challenge.Length == 0)
		{
			return ;
		}
		this.connectionAuth = true;
		string lower = challenge.ToLower(System.Globalization.CultureInfo.InvariantCulture);
		if (lower.StartsWith("ntlm", System.StringComparison.Ordinal) || lower.StartsWith("negotiate", System.StringComparison.Ordinal))
		{
			PathTokenizer tokenizer = new PathTokenizer(challenge);
			authSchemeName = tokenizer.Y(); // NTLM or Negotiate
			if (tokenizer.T())
			{
				authChallenge = tokenizer.Y();
			}
			else
			{
				authChallenge = "";
			}
		}
	}

	/// <summary>
	/// Applies one received header. Each header is first recorded through AddHeader; the name is
	/// then lowercased and matched by prefix. An HTTP/2 :status builds StatusLine from the code and
	/// HttpStatusTexts.a. Later headers of the same kind overwrite earlier values.
	/// </summary>
	private void ProcessHeader(string name, string value)
	{
		AddHeader(name, value);
		name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
		if (name.Equals(":status"))
		{
			int statusCode = System.Int32.Parse(value.Trim());
			string reason = HttpStatusTexts.a(statusCode);
			StatusLine = "HTTP/" + GetHttpVersion() + " " + value + " " + reason;
			RaiseStatusLine(GetHttpVersion(), statusCode, reason);
		}
		else if (name.StartsWith("location", System.StringComparison.Ordinal))
		{
			// A Location is kept only when redirects are followed and the status already read
			// starts with 3; parse failures are ignored.
			if (followRedirects != 0)
			{
				try
				{
					if (GetStatusCode(StatusLine).StartsWith("3", System.StringComparison.Ordinal))
					{
						redirectLocation = value;
					}
				}
				catch (CngException)
				{
				}
			}
		}
		else if (name.StartsWith("www-authenticate", System.StringComparison.Ordinal))
		{
			// A challenge is taken only if the auth scheme allows it: 7 accepts any, 0 Basic, 1
			// Digest, 4 NTLM, 5 Negotiate. Each accepted header overwrites wwwAuthenticate, so
			// with scheme 7 and the headers Negotiate then NTLM the value ends as NTLM. Digest
			// challenges go to the digest helper, the others to ParseAuthChallenge.
			string lower = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (base.F == 7 || base.F == 0)
			{
				if (lower.IndexOf("basic", System.StringComparison.Ordinal) > - 1)
				{
					wwwAuthenticate = value;
					ParseAuthChallenge(wwwAuthenticate);
					return ;
				}
			}
			if (base.F == 7 || base.F == 1)
			{
				if (lower.IndexOf("digest", System.StringComparison.Ordinal) > - 1)
				{
					wwwAuthenticate = value;
					digest.Y(wwwAuthenticate);
					return ;
				}
			}
			if (base.F == 7 || base.F == 4)
			{
				if (lower.IndexOf("ntlm", System.StringComparison.Ordinal) > - 1)
				{
					wwwAuthenticate = value;
					ParseAuthChallenge(wwwAuthenticate);
					return ;
				}
			}
			if (base.F == 7 || base.F == 5)
			{
				if (lower.IndexOf("negotiate", System.StringComparison.Ordinal) > - 1)
				{
					wwwAuthenticate = value;
					ParseAuthChallenge(wwwAuthenticate);
					return ;
				}
			}
			// With allowNtlmFallback, a Negotiate client (5) takes an NTLM challenge only when no
			// challenge was accepted earlier in this response.
			if (allowNtlmFallback && base.F == 5)
			{
				if (ByteUtility.vp(wwwAuthenticate))
				{
					if (lower.IndexOf("ntlm", System.StringComparison.Ordinal) > - 1)
					{
						wwwAuthenticate = value;
// only need to clear out the authorization if we've tried negotiate, which will use that same token
						if (authorization.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("negotiate", System.StringComparison.Ordinal))
						{
							authorization = "";
						}
						ParseAuthChallenge(wwwAuthenticate);
						return ;
					}
				}
			}
		}
		else if (name.StartsWith("proxy-authenticate", System.StringComparison.Ordinal))
		{
			// Proxy challenges follow the proxy auth scheme from ProxySettings.u(): 6 accepts any,
			// 0 Basic, 1 Digest, and 4 either NTLM or Negotiate.
			int proxyScheme = ProxySettings.u();
			string lower = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (proxyScheme == 6 || proxyScheme == 0)
			{
				if (lower.IndexOf("basic", System.StringComparison.Ordinal) > - 1)
				{
					proxyAuthenticate = value;
					ParseAuthChallenge(proxyAuthenticate);
					return ;
				}
			}
			if (proxyScheme == 6 || proxyScheme == 1)
			{
				if (lower.IndexOf("digest", System.StringComparison.Ordinal) > - 1)
				{
					proxyAuthenticate = value;
					proxyDigest.Y(proxyAuthenticate);
					return ;
				}
			}
			if ((proxyScheme == 6 || proxyScheme == 4) && ((lower.IndexOf("ntlm", System.StringComparison.Ordinal) > - 1) || (lower.IndexOf("negotiate", System.StringComparison.Ordinal) > - 1)))
			{
				proxyAuthenticate = value;
				ParseAuthChallenge(proxyAuthenticate);
				return ;
			}
		}
		else if (allowHttpCompression && name.StartsWith("content-encoding", System.StringComparison.Ordinal))
		{
			string lower = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (lower.IndexOf("gzip", System.StringComparison.Ordinal) > - 1)
			{
				compression.i("gzip");
			}
			else if (lower.IndexOf("deflate", System.StringComparison.Ordinal) > - 1)
			{
				compression.i("deflate");
			}
		}
		else if (name.StartsWith("content-length", System.StringComparison.Ordinal) && lengthMode == 0)
		{
			//content-length: can appear multiple times if value the same
			try
			{
				// Only the first Content-Length counts (lengthMode 0); its value also becomes
				// H[1].D, the download total for direction 1. A bad value is reported through Fp,
				// my(false) and f(...) instead of being thrown.
				bytesRemaining = ParseLength(value.Trim(), 10);
				base.H[1].D = bytesRemaining;
				lengthMode = 1;
			}
			catch (CngException ex)
			{
				Fp(ex);
				try
				{
					my(false);
				}
				catch (CngException)
				{
				}
				f((System.Exception) ex);
			}
		}
		else if (name.StartsWith("transfer-encoding", System.StringComparison.Ordinal))
		{
			// Chunked overrides an earlier Content-Length by setting mode 2.
			if (ByteUtility.QK(value.Trim(), "chunked"))
			{
				lengthMode = 2;
				return ;
			}
		}
		else if (name.StartsWith("content-type", System.StringComparison.Ordinal))
		{
			int separator = value.IndexOf(";", System.StringComparison.Ordinal);
			if (separator == -1)
			{
				separator = value.Length;
			}
			this.returnedContentType = ByteUtility.RR(value, 0, separator);
			return ;
		}
		else if (name.StartsWith("set-cookie", System.StringComparison.Ordinal))
		{
			// A null result from Cookie.O is ignored.
			Cookie cookie = Cookie.O(value);
			if (cookie != null)
			{
				SetCookie(cookie);
			}
		}
	}

	/// <summary>
	/// Receives each line or block from the connection and drives parsing. When bfx is true the
	/// valid length is bfy instead of data.Length. When 2.0 is both requested and negotiated, all
	/// data goes to the HTTP/2 engine instead. State 1 handles header lines and the blank line
	/// after them; state 2 handles chunk size lines, trailers, chunk terminators and body data.
	/// </summary>
	public override void OnReceiveData(byte[] data, bool isLine)
	{
		int length = bfx?bfy:data.Length;
		if (httpVersion.Equals("2.0") && negotiatedHttpVersion.Equals("2.0"))
		{
			http2.P(data, length, isLine);
			return ;
		}

		int state = ResponseState;
		switch (state)
		{
			case 1: 
				// retrieve headers first
				if (length > 0)
				{
					// A non-empty line is a header: its raw bytes go to transferredHeaders and the
					// parsed name and value to ProcessHeader.
					transferredHeaders.i(data, 0, length).k(ChannelBase.X);
					string line = ByteUtility.Ro(data, 0, length);
					string headerName = HeaderLineParser.i(line);
					string headerValue = HeaderLineParser.G(line);
					
					LogDebug(line, "ResponseHeaders");
					ProcessHeader(headerName, headerValue);
				}
				else
				{
					// When the status code is 1xx, another response is expected,
					// so the state goes back to waiting for the status line.
					int statusCode;
					try
					{
						// The blank line ends the headers. A 1xx status other than 101, or no
						// status at all, means another status line follows: framing resets, the
						// state goes back to 0 and the timer stops, so ReceiveResponse loops.
						if (StatusLine.Length == 0 || GetStatusCode(StatusLine).StartsWith("1", System.StringComparison.Ordinal) && !GetStatusCode(StatusLine).StartsWith("101", System.StringComparison.Ordinal))
						{
							lengthMode = 0;
							ResponseState = 0;
							
							//await next response...
							mm(false); // kill timer
							return ;
						}
					}
					catch (CngException ex)
					{
						Fp(ex);
					}
					//done with header, now receiving content
					statusCode = System.Int32.Parse(GetStatusCode(StatusLine).Trim());
					
					// No body is expected for Content-Length 0, 204, 304 or 101; those go straight
					// to state 3.
					authErrorResponse = (statusCode == 401 || statusCode == 407) && !fireTransferForProxyAuthErrors;
					if ((lengthMode == 1 && bytesRemaining == 0) || statusCode == 204 || statusCode == 304 || statusCode == 101)
					{
						if (lengthMode == 1 && bytesRemaining == 0 && alwaysFireStartTransfer)
						{
							RaiseStartTransfer(1);
						}
						
						// set state to content received
						ResponseState = 3;
						SetReceiveState(true, 0);
					}
					else
					{
						// Otherwise the body starts. With no redirect pending, only 200, 201 and
						// 206 keep the base.b() choice of the target; other statuses are buffered
						// unless a Range was requested. A non-empty base.t also passes
						// GetAppendOffset() to j.
						ResponseState = 2;
						
// open content target now
						if (redirectLocation.Length == 0)
						{
							bool toTarget = base.b();
							switch (statusCode)
							{
								
								case 200: 
									break;
								
								case 201: 
									break;
								
								case 206: 
									break;
								
								default: 
									if (range.Length == 0)
									{
										toTarget = false;
									}
										break;
							}
							
							if (toTarget)
							{
								BodyMode = 2;
								
								if (base.t.Length != 0)
								{
									try
									{
										j(GetAppendOffset());
									}
									catch (CngException ex)
									{
										f((System.Exception) ex);
										Fp(ex);
									}
								}
							}
							else
							{
								BodyMode = 1;
							}
							RaiseStartTransfer(1);
						}
						// First read size: chunked waits for a size line, and Content-Length reads
						// exactly the remaining bytes when they are fewer than DY(), else DY()
						// bytes.
						if (lengthMode == 2)
						{
// wait for chunks
						}
						else if (lengthMode == 1 && bytesRemaining < DY())
						{
							SetReceiveState(false, (int) bytesRemaining);
						}
						else
						{
							SetReceiveState(false, DY());
						}
					}
				}
				break;
			
			case 2:
				// more content or chunk
				if (lengthMode == 2 & isLine)
				{
// get chunk size
					if (length > 0)
					{
						try
						{
							// Chunk extensions after ';' are cut off and the rest is parsed as
							// hex, so 1A;x=1 gives 26 and mode 3 with a 26-byte read. Size 0
							// switches to trailer mode 4.
							string sizeLine = ByteUtility.Ro(data, 0, length).Trim();
							if (logLevel >= 3)
							{
								LogDebug( sizeLine, "ResponseBody");
							}
							int separator = sizeLine.IndexOf(";", System.StringComparison.Ordinal);
							if (separator > 0)
							{
								sizeLine = ByteUtility.RR(sizeLine, 0, separator);
							}
							bytesRemaining = ParseLength(sizeLine, 16);
							if (bytesRemaining == 0)
							{
								lengthMode = 4;
							}
							else
							{
								lengthMode = 3;
								SetReceiveState(false, bytesRemaining);
							}
						}
// invalid chunk header, disconnect. invalid chunk headers could hang ws calls
						catch (CngException ex)
						{
							// An unparsable size calls j(false, false) and reports the error
							// through f(...).
							try
							{
								j(false, false);
							}
							catch (CngException)
							{
							}
							f((System.Exception) ex);
						}
					}
					else
					{
						// An empty line where a size was due is error 164, raised as an event and
						// passed to f(...).
						CngException error = new CngException( 164, "Illegal or missing hexadecimal sequence in chunked-encoding.");
						RaiseError(error.f(), error.Q());
						f((System.Exception) error);
						return ;
					}
				}
				else if (lengthMode == 4)
				{
// get chunk trailers, read up to final blank line
					if (length > 0)
					{
						// Trailer lines are stored like headers but added to the header list only
						// when no redirect is pending; the blank line finishes the body.
						transferredHeaders.i(data, 0, length).k(ChannelBase.X);
						string line = ByteUtility.Ro(data, 0, length);
						string headerName = HeaderLineParser.i(line);
						string headerValue = HeaderLineParser.G(line);
						LogDebug("Header: " + line, "ResponseHeaders");
						if (redirectLocation.Length == 0)
						{
							AddHeader(headerName, headerValue);
						}
					}
					else
					{
						ResponseState = 3;
					}
				}
				else if (lengthMode == 5)
				{
// get chunk terminator (CRLF)
					bytesRemaining -= (int) System.Math.Min((long) length, bytesRemaining);
					// Terminator bytes may arrive one at a time: with 2 expected, the first byte
					// lowers bytesRemaining to 1 and lands at index 0, and the second lowers it to
					// 0 and lands at index 1.
					if (length == 1)
					{
						chunkTerminator[1 - (int) bytesRemaining] = data[0];
					}
					if (length > 1)
					{
						chunkTerminator[0] = data[0];
						chunkTerminator[1] = data[1];
					}
					UpdateReceiveState();
				}
				else
				{
					if (redirectLocation.Length == 0)
					{
						// For Content-Length and chunk data only the bytes still due are counted,
						// so bytes past the end do not count.
						int consumed = length;
						if (lengthMode == 3 || lengthMode == 1)
						{
							consumed = (int) System.Math.Min((long) consumed, bytesRemaining);
							bytesRemaining -= consumed;
						}
						int received = consumed;

						// With a decompressor, L(...) returning false means no output yet, and the
						// block only advances framing; otherwise data and length are replaced by
						// the decompressed output.
						if (compression.DV() != null)
						{
							if (!compression.L(data, 0, length))
							{
								UpdateReceiveState();
								return ;
							}

							data = compression.DA();
							length = compression.DZ();
							if (!bfx && data.Length != length)
							{ // always throw away remainder
								data = compression.tR();
							}
						}

						// bytesReceived counts wire bytes, while bytesTransferred counts the bytes
						// after decompression.
						bytesReceived += received;
						bytesTransferred += data.Length;
						
						if (logLevel >= 3)
						{
							LogDebug( ByteUtility.Qp(data, length), "ResponseBody");
						}
						
						if (BodyMode == 1)
						{
							// With a limit, only up to transferredDataLimit minus
							// transferredData.k() bytes are buffered, while the transfer event
							// still gets the whole block.
							consumed = length;
							if (transferredDataLimit > 0)
							{
								consumed = System.Math.Min(consumed, (int)(transferredDataLimit - this.transferredData.k()));
							}
							
							if (consumed > 0)
							{
								this.transferredData.i(data, 0, consumed);
							}

							if (bfx)
							{
								chunkBytes = length;
							}
							
// omit subsequent data received on a 407
							if (!authErrorResponse && length > 0)
							{
								RaiseTransfer(1, bytesReceived, data);
							}
						}
						else if (BodyMode == 2)
						{
							try
							{
								Y(data, 0, length, ChannelBase.N);

								if (!authErrorResponse && length > 0)
								{
									RaiseTransfer(1, bytesReceived, ChannelBase.N);
								}
							}
							catch (CngException ex)
							{
								BodyMode = 0;
								f((System.Exception) ex);
								Fp(ex);
							}
						}
					}
					else
					{
						// While a redirect is pending the body is counted and logged but neither
						// stored nor reported.
						if (lengthMode == 3 || lengthMode == 1)
						{
							bytesRemaining -= (int) System.Math.Min((long) length, bytesRemaining);
						}
						
						bytesReceived += length;
						bytesTransferred += length;
						
						if (logLevel >= 3)
						{
							LogDebug( ByteUtility.Qp(data, length), "ResponseBody");
						}
					}
					// Each body block ends by letting UpdateReceiveState choose the next read.
					UpdateReceiveState();
				}
				break;
			}
	}
	
	/// <summary>This event is fired when a protocol-specific event occurs during the transfer.</summary>
	public void HandleProtocolEvent(int eventId, object value)
	{
		// Event 0 carries a two-item list, header name then value, which is recorded like an
		// HTTP/1 header line.
		if (eventId == 0)
		{
			string headerName = (string) ((PathSegmentList) value).s(0);
			string headerValue = (string) ((PathSegmentList) value).s(1);
			byte[] headerBytes = ByteUtility.vd(headerName + ":" + headerValue);
			transferredHeaders.X(headerBytes).k(ChannelBase.X);
			if (logLevel >= 3)
			{
				LogDebug( ByteUtility.vn(headerBytes), "ResponseHeaders");
			}
			ProcessHeader(headerName, headerValue);
		}
		else if (eventId == 1)
		{
			// Event 1 ends the headers: the same no-body rule as in OnReceiveData applies, then
			// BodyMode is chosen, here with only 200 and 206 going to the target, and the start
			// event fires when no redirect is pending.
			LogVerbose("Response: " + StatusLine, "Info");
			int statusCode = System.Int32.Parse(GetStatusCode(StatusLine).Trim());
			authErrorResponse = (statusCode == 401 || statusCode == 407) && !fireTransferForProxyAuthErrors;
			if ((lengthMode == 1 && bytesRemaining == 0) || statusCode == 204 || statusCode == 304 || statusCode == 101)
			{
				if (lengthMode == 1 && bytesRemaining == 0 && alwaysFireStartTransfer)
				{
					RaiseStartTransfer(1);
				}
				
				// set state to content received
				ResponseState = 3;
			}

// open content target now
			if (redirectLocation.Length == 0)
			{
				bool toTarget = base.b();
				switch (statusCode)
				{
					
					case 200: 
						
					case 206: 
						
						break;
					
					default: 
						
						if (range.Length == 0)
						{
							toTarget = false;
						}
							
						break;
				}
				
				if (toTarget)
				{
					BodyMode = 2;
					
					if (base.t.Length != 0)
					{
						try
						{
							j(GetAppendOffset());
						}
						catch (CngException ex)
						{
							f((System.Exception) ex);
							Fp(ex);
						}
					}
				}
				else
				{
					BodyMode = 1;
				}
				RaiseStartTransfer(1);
				return ;
			}
		}
		else if (eventId == 2)
		{
			// Event 2 is a data block: decompressed when a decoder is active, counted, then
			// buffered or passed to Y(...) as in HTTP/1.
			byte[] data = (byte[]) value;
			if (redirectLocation.Length == 0)
			{
				int receivedLength = data.Length;
				int length = data.Length;
				if (compression.DV() != null)
				{
					compression.L(data, 0, data.Length);
					data = compression.DA();
					length = compression.DZ();
					if (!bfx && data.Length != length)
					{ // always throw away remainder
						data = compression.tR();
					}
				}

				if (logLevel >= 3)
				{
					LogDebug( ByteUtility.Qp(data, length), "ResponseBody");
				}
				bytesReceived += receivedLength;
				// bytesTransferred adds the decompressed length when a decoder produced output,
				// otherwise the raw length.
				bytesTransferred += (compression.DV() != null && length > 0 ? length : receivedLength);
				if (BodyMode == 1)
				{
					int kept = length;
					if (transferredDataLimit > 0)
					{
						kept = System.Math.Min(kept, (int)(transferredDataLimit - this.transferredData.k()));
					}
					if (kept > 0)
					{
						this.transferredData.i(data, 0, kept);
					}
					if (bfx)
					{
						chunkBytes = length;
					}
					// omit subsequent data received on a 407
					if (!authErrorResponse && length > 0)
					{
						RaiseTransfer(1, bytesReceived, data);
					}
				}
				else if (BodyMode == 2)
				{
					try
					{
						Y(data, 0, length, ChannelBase.N);

						if (!authErrorResponse && length>0)
						{
							RaiseTransfer(1, bytesReceived, ChannelBase.N);
						}
					}
					catch (CngException ex)
					{
						BodyMode = 0;
						f((System.Exception) ex);
						Fp(ex);
					}
				}
				return ;
			}
			else
			{
				bytesReceived += data.Length;
				bytesTransferred += data.Length;
				return ;
			}
		}
		else if (eventId == 3)
		{
			// Event 3 ends the stream; state 4 releases the wait loop in SendHttp2.
			ResponseState = 4;
			LogVerbose("Response Received", "Info");
			LogInfo("Response:" + StatusLine + ", " + this.GetTransferredData().Length + " Bytes Transferred");
			RaiseEndTransfer(1);
		}
		return ;
	}
	
	/// <summary>
	/// After each body block, picks the next read for the framing mode. Finished chunk data
	/// switches to mode 5, expecting 2 terminator bytes. A finished Content-Length body sets state
	/// 3 and line mode. Finished terminator bytes are compared with ChannelBase.X: a mismatch is
	/// raised as error 164 through RaiseError and f(...), and mode 2 is set in either case.
	/// Otherwise a shorter read is requested when fewer than DY() bytes remain. Modes 0, 2 and 4
	/// need nothing.
	/// </summary>
	private void UpdateReceiveState()
	{
		switch (lengthMode)
		{
			default: 
				return ;
			
			case 3: 
				if (bytesRemaining == 0)
				{
					lengthMode = 5; // need to get CRLF terminator before chunk size
					bytesRemaining = 2;
					chunkTerminator = new byte[2];
					SetReceiveState(false, 2);
				}
				else if (bytesRemaining < DY())
				{
					SetReceiveState(false, (int) bytesRemaining);
				}
				break;
			
			case 1: 
				if (bytesRemaining == 0)
				{
					ResponseState = 3;
					SetReceiveState(true, 0);
				}
				else if (bytesRemaining < DY())
				{
					SetReceiveState(false, (int) bytesRemaining);
				}
				break;
			
			case 5: 
				if (bytesRemaining == 0)
				{
					if (!ParameterSet2.II(chunkTerminator, ChannelBase.X))
					{
						CngException error = new CngException( 164, "Malformed encoding found in chunked-encoding.");
						RaiseError(error.f(), error.Q());
						f((System.Exception) error);
					}
					lengthMode = 2;
					SetReceiveState(true, 0);
				}
				else if (bytesRemaining < DY())
				{
					SetReceiveState(false, (int) bytesRemaining);
				}
				break;
			}
	}
	
	/// <summary>
	/// Switches between line reads delimited by ChannelBase.X and counted reads of length bytes.
	/// The timer state from Dk() is saved, the timer is stopped for the switch and then restored.
	/// </summary>
	protected internal void SetReceiveState(bool lineMode, long length)
	{
		bool timerRunning = Dk();
		mm(false); // kill timer, we'll restart if we need to
		WG(lineMode);
		mi(lineMode?ChannelBase.X:ChannelBase.N);
		bdr.to((int) length);
		mm(timerRunning);
	}

	/// <summary>
	/// Hook run on abort and when a proxy protocol is cleared; the default clears all per-request
	/// state.
	/// </summary>
	protected internal virtual void OnRedirectReset()
	{
		ResetRequestState();
	}

	/// <summary>
	/// Only with append set: returns JsonDocument(base.t).P() when u() holds, and 0 otherwise or on
	/// any error.
	/// </summary>
	private long GetAppendOffset()
	{
		if (append)
		{
			JsonDocument file;
			long offset;
			try
			{
				file = new JsonDocument(base.t);
				offset = (file.u()) ? file.P() : 0;
			}
			catch (System.Exception)
			{
				offset = 0;
			}
			return offset;
		}
		return 0;
	}

	/// <summary>
	/// Clears everything tied to one request. With preserveConnection the endpoint and the HTTP/2
	/// session are kept. User name and password survive only when kerberos exists, kerberos.m() is
	/// true and preAuthenticate is set. connectionAuth is reset from the scheme (4 or 5).
	/// </summary>
	private void ResetRequestState()
	{
		if (!preserveConnection)
		{
			port = defaultPort;
			scheme = DefaultScheme;
			host = "";
		}
		postData = ChannelBase.N;
		url = path = contentType = this.returnedContentType = accept = fromHeader = ifModifiedSince = referer = pragma = otherHeaders = StatusLine = bdc = base.t = requestOverride = redirectLocation = range = lastMethod = "";
		digest.n();
		proxyDigest.n();
		this.connectionAuth = base.F == 4 || base.F == 5;
		authChallenge = wwwAuthenticate = proxyAuthenticate = "";
		this.authAttempts = 0;
		ProxySettings.f("");
		ProxySettings.G("");
		ProxySettings.V = "";
		if ((kerberos == null || !kerberos.m()) || !preAuthenticate)
		{
			userName = password = "";
		}
		authorization = "";
		cookies.Clear();
		RequestHeaders.Clear();
		if (!preserveConnection)
		{
			http2.hu();
		}
		compression.Dl();
	}

	/// <summary>
	/// Builds the compressed body once, from the post data plus the upload stream or the attached
	/// file, and caches it in the compression object; later calls return the cache. A source this
	/// method opened, or one with beg set, is closed afterwards. A failure raises error 305 and
	/// returns null.
	/// </summary>
	private IDataStream GetCompressedBody()
	{
		if (compression.ty() == null)
		{
			try
			{
				IDataStream source = base.C;
				bool closeSource = beg;
				if (source == null && !ByteUtility.vp(bdc))
				{
					source = new ReadStream( new FileReadStream(bdc));
					closeSource = true;
				}
				try
				{
					compression.hg(postData, source);
				}
				finally
				{
					if (closeSource)
					{
						try
						{
							source.tF();
						}
						catch (System.Exception)
						{
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				RaiseError(305, "Faield to compress the post data: " + CngException.v(ex));
				return null;
			}
		}
		return compression.ty();
	}

	/// <summary>
	/// Length of the compressed body from tB(); 0 when it cannot be built, so the announced
	/// Content-Length is then 0.
	/// </summary>
	private int GetCompressedLength()
	{
		try
		{
			IDataStream body = GetCompressedBody();
			return body == null?0:body.tB();
		}
		catch (System.Exception)
		{
			return 0;
		}
	}
	
	/// <summary>Returns the most recently processed request type.</summary>
	public virtual int GetPendingAction()
	{
		// currentAction is cleared to 0 when PerformActionCore finishes, so outside a running
		// action this returns 0.
		return currentAction;
	}

	/// <summary>
	/// Clears the counters, framing and captured request bytes before a new attempt.
	/// </summary>
	internal override void ResetTransferState()
	{
		base.ResetTransferState();
		bytesRemaining = 0;
		bytesReceived = 0;
		bytesTransferred = 0;
		lengthMode = 0;
		BodyMode = 0;
		if (TransferredRequestBuffer != null)
		{
			TransferredRequestBuffer.P();
		}
	}

	/// <summary>
	/// True when no action is running.
	/// </summary>
	public bool IsIdle()
	{
		return currentAction == 0;
	}

	/// <summary>
	/// Decides whether the stored error of this attempt becomes a redirect. With a Location stored,
	/// followRedirects 1 always follows and 2 only when the parsed Location keeps the scheme. A
	/// followed redirect asks RaiseRedirect, which may veto; an accepted one clears the error,
	/// applies the URL in redirect mode and returns true. When redirectsLeft is 0 the error becomes
	/// 310, so with the default 20 the 21st redirect fails. A 3xx without Location, except 304 and
	/// 305, becomes 151 for GET, HEAD or POST while following.
	/// </summary>
	private bool HandleRedirect(int redirectsLeft)
	{
		if (redirectLocation.Length != 0)
		{
			bool follow = false;
			switch (followRedirects)
			{
				
				case 1: 
					follow = true;
					break;
				
				case 2: 
					string[] newScheme = new string[]{scheme};
					string[] newHost = new string[]{host};
					int[] newPort = new int[]{port};
					string[] newPath = new string[]{path};
					string[] newUser = new string[]{userName};
					string[] newPassword = new string[]{password};
					ParseUrl(redirectLocation, newScheme, newHost, newPath, newUser, newPassword, newPort, true);
					follow = ByteUtility.QK(scheme, newScheme[0]);
					break;
				
				default: 
					follow = false;
					break;
				}
			if (follow)
			{
				if (redirectsLeft > 0)
				{
					bool[] accepted = new bool[]{true};
					RaiseRedirect(redirectLocation, accepted);
					
					if (accepted[0])
					{
						f((System.Exception) null);
						ApplyUrl(redirectLocation, true);
						ProcessPending();
					}
					return accepted[0];
				}
				f((System.Exception) null); // to cancel
				f((System.Exception) (new CngException( 310, "There were too many redirects.")));
			}
			return false;
		}
		string statusCode = "";
		try
		{
			statusCode = GetStatusCode(StatusLine);
		}
		catch (System.Exception)
		{
		}
		
		if (followRedirects != 0)
		{
			if (currentAction == 1 || currentAction == 3 || currentAction == 2)
			{
				if (statusCode.StartsWith("3", System.StringComparison.Ordinal) && !statusCode.Equals("304") && !statusCode.Equals("305"))
				{
					f((System.Exception) null); // to cancel
					f((System.Exception) (new CngException( 151, "HTTP protocol error. Expected header 'redirectlocation' was not found.")));
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Decides whether to retry after a challenge, using the server one when present, else the
	/// proxy one, with the matching scheme. Schemes 0, 6 and 7 never retry here, and Digest retries
	/// only on the first attempt. NTLM and Negotiate retry while no authorization was sent yet or a
	/// challenge token arrived. A proxy retry disconnects if the proxy sent Proxy-Connection:
	/// close, while a server retry keeps the connection. A retry clears the stored error with
	/// f(null).
	/// </summary>
	private bool HandleAuthChallenge(bool[] disconnect)
	{
		bool retry = false;
		if (wwwAuthenticate.Length != 0 || proxyAuthenticate.Length != 0)
		{
			bool fromProxy = wwwAuthenticate.Length == 0;
			string challenge = fromProxy ? proxyAuthenticate.ToLower(System.Globalization.CultureInfo.InvariantCulture) : wwwAuthenticate.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			switch (fromProxy ? ProxySettings.u() : base.F)
			{
				
				case 0:
					
					case 6:
					
					case 7:
					
					break;
				
				case 1: 
					if (!challenge.StartsWith("digest", System.StringComparison.Ordinal) || authAttempts != 0)
					{
						break;
					}
					f((System.Exception) null);
					retry = true;
					break;
				
				case 4: 
					
					case 5: 
					if (challenge.StartsWith("ntlm", System.StringComparison.Ordinal) || challenge.StartsWith("negotiate", System.StringComparison.Ordinal))
					{
						if (fromProxy)
						{
							if (ProxySettings.V.Length == 0 || authChallenge.Length != 0)
							{
								f((System.Exception) null);
								retry = true;
							}
							HeaderEntry connectionHeader = HeaderLineParser.i(RequestHeaders, "Proxy-Connection");
							disconnect[0] = connectionHeader != null && ByteUtility.QK(connectionHeader.s(), "close");
						}
						else if (authorization.Length == 0 || authChallenge.Length != 0)
						{
							f((System.Exception) null);
							retry = true;
							disconnect[0] = false;
						}
					}
					break;
				}
		}
		return retry;
	}
	
	/// <summary>Sends a request of a specified request type.</summary>
	public virtual void PerformAction(int action)
	{
		// The try/finally leaves authAttempts at zero for the next call, even when the action
		// throws.
		try
		{
			PerformActionCore(action);
		}
		finally
		{
			authAttempts = 0;
		}
	}

	/// <summary>
	/// Runs one action to completion, looping over redirects and authentication retries. Each pass
	/// resets the transfer state, computes authorization, sends through SendHttp and hands any
	/// CngException to f(...) instead of throwing. Afterwards coo is inspected: codes 151, 157 and
	/// 32000 may lead to a redirect or an auth retry, and 201 forces a disconnect. The finally
	/// block clears the per-action state whether or not an error escapes.
	/// </summary>
	public void PerformActionCore(int action)
	{
		// Action 0 only calls DF() and never marks the client busy.
		if (action == 0)
		{
			this.DF();
			return ;
		}
		if (currentAction != 0)
		{
			throw new CngException(143, "Busy performing other action.");
		}
		LogVerbose("URL: " + GetUrl(), "Info");
		LogDebug("UseFIPSComplaintAPI: " + ChannelBase.e.ToString(), "Info");
		currentAction = action;
		int redirectsLeft = maxRedirectAttempts;
		bool closeConnection = false;
		try
		{
			bool retry;
			do
			{
				ResetTransferState();
				RequestHeaders.Clear();
				compression.Dl();
				StatusLine = "";
				redirectLocation = "";
				this.returnedContentType = "";
				ResponseState = 0;
				transferredHeaders.d();
				ResetTransferredData();
				try
				{
					if (currentAction != 4)
					{
						CalculateAuthorization(true);
						CalculateProxyAuthorization();
					}
					// A challenge left without credentials after computing authorization is stored
					// as error 160 instead of sending another request.
					if (currentAction != 4 && wwwAuthenticate.Length > 0 && authorization.Length == 0)
					{
						string message = "Server requires authentication but valid authorization credentials could not be found.";
						f((System.Exception) new CngException(160, message));
					}
					else if (currentAction != 4 && proxyAuthenticate.Length > 0 && ProxySettings.V.Length == 0)
					{
						string message = "Server requires proxy authentication but valid proxy authorization credentials could not be found.";
						f((System.Exception) new CngException(160, message));
					}
					else
					{
						switch (currentAction)
						{
							case 1:
								SendHttp("GET", false);
								break;
							case 2:
								SendHttp("POST", true);
								break;
							case 5:
								SendHttp("PUT", true);
								break;
							case 3:
								SendHttp("HEAD", false);
								break;
							case 6:
								SendHttp("DELETE", false);
								break;
							// Abort only resets the request state and leaves the loop.
							case 4:
								OnRedirectReset();
								return ;
						}
					}
				}
				catch (CngException ex)
				{
					f((System.Exception) new CngException(ex));
				}
				// retryErrorCodes is matched by substring against the status code. With Negotiate
				// and allowHttpFallback, a match drops a Negotiate authorization and sets the
				// challenge to NTLM, which CalculateAuthorization uses on a later pass when
				// allowNtlmFallback is on; it does not set retry by itself.
				if (this.retryErrorCodes.Length > 0 && this.retryErrorCodes.Contains(GetStatusCode(StatusLine)) && this.allowHttpFallback && GetAuthScheme() == 5)
				{
					if (authorization.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("negotiate", System.StringComparison.Ordinal))
					{
						authorization = "";
					}
					wwwAuthenticate = "NTLM";
				}
				// The connection is kept only with keep-alive and no Connection: close in the
				// response.
				bool keepConnection = this.keepAlive;
				if (keepConnection)
				{
					HeaderEntry connectionHeader = HeaderLineParser.i(RequestHeaders, "Connection");
					keepConnection = connectionHeader == null || !ByteUtility.QK(connectionHeader.s(), "close");
				}
				bool[] disconnect = new bool[]{!keepConnection};
				retry = false;
				bool authRetry = false;
				if (coo != null)
				{
					switch (coo.f())
					{
						case 151:
						case 157:
						case 32000:
							if (HandleRedirect(redirectsLeft))
							{
								redirectsLeft--;
								this.authAttempts = 0;
								retry = true;
							}
							else if (HandleAuthChallenge(disconnect))
							{
								this.authAttempts++;
								retry = true;
								authRetry = true;
							}
							break;
						case 201:
							disconnect[0] = true;
							break;
					}
				}
				// closeConnection holds unless the connection is kept, a disconnect was requested
				// or an auth retry is pending; a requested disconnect calls j(false, false) and
				// also closes. Closing pumps ProcessPending until both Db() and bdw.m() are false.
				closeConnection = !(keepConnection || disconnect[0] || authRetry);
				if (disconnect[0])
				{
					j(false, false);
					closeConnection = true;
				}
				if (closeConnection)
				{
					while (Db() || bdw != null && bdw.m())
					{
						ProcessPending();
					}
				}
			} while (retry);
		}
		finally
		{
			// Cleanup runs on every exit: Qx() when closing, then currentAction back to 0, and the
			// challenges, redirect target and compression are cleared.
			if (closeConnection)
			{
				Qx();
			}
			currentAction = 0;
			this.DK();
			redirectLocation = "";
			wwwAuthenticate = "";
			proxyAuthenticate = "";
			compression.Dl();
			Y();
		}
		((ChannelBase)this).T();
	}

	public virtual string GetUrl()
	{
		return url;
	}

	/// <summary>
	/// A caller's URL; redirect targets go through ApplyUrl with redirect mode instead.
	/// </summary>
	public virtual void SetUrl(string newUrl)
	{
		ApplyUrl(newUrl, false);
	}

	/// <summary>
	/// Parses a URL into scheme, host, port, path and optional credentials; an empty URL resets the
	/// endpoint. For redirects the current endpoint seeds the parse, and an identical URL is
	/// refused unless allowIdenticalRedirectUrl is set. Otherwise the default port comes from the
	/// scheme prefix, HTTPS: giving 443. An endpoint change drops the connection. A host or port
	/// change clears challenges and, outside redirects, prunes cookies. Authorization is recomputed
	/// at the end.
	/// </summary>
	private void ApplyUrl(string newUrl, bool redirecting)
	{
		int[] newPort = new int[1];
		string[] newScheme = new string[]{""};
		string[] newHost = new string[]{""};
		string[] newPath = new string[]{""};
		string[] newUser = new string[]{""};
		string[] newPassword = new string[]{""};
		string oldHost = host;
		int oldPort = port;
		if (newUrl.Length == 0)
		{
			url = "";
			scheme = DefaultScheme;
			host = "";
			port = defaultPort;
			path = "";
			userName = "";
			password = "";
			return ;
		}
		bool endpointChanged;
		if (redirecting)
		{
			if (!allowIdenticalRedirectUrl && newUrl.Equals(url))
			{
				j(false, false);
				string message = "Attempting to redirect to identical URL.  Aborting connection.";
				throw new CngException(151, message);
			}
			newScheme[0] = scheme;
			newHost[0] = host;
			newPort[0] = port;
			newPath[0] = path;
		}
		else
		{
			string upper = newUrl.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			if (upper.StartsWith(HttpScheme + ":", System.StringComparison.Ordinal))
			{
				defaultPort = 80;
			}
			else if (upper.StartsWith(this.HttpsScheme + ":", System.StringComparison.Ordinal))
			{
				defaultPort = 443;
			}
			newPort[0] = defaultPort;
			newScheme[0] = DefaultScheme;
		}
		url = newUrl;
		ParseUrl(newUrl, newScheme, newHost, newPath, newUser, newPassword, newPort, redirecting);
		path = newPath[0];
		endpointChanged = false;
		if (!ByteUtility.QK(scheme, newScheme[0]) || !ByteUtility.QK(host, newHost[0]) || port != newPort[0])
		{
			j(false, false);
			endpointChanged = true;
		}
		if (newScheme[0].Length > 0)
		{
			scheme = newScheme[0];
		}
		if (newHost[0].Length > 0)
		{
			AssignHost(newHost[0]);
		}
		if (newPort[0] != 0)
		{
			port = newPort[0];
		}
		// Digest state is discarded on an endpoint change, and always when reuseDigest is off.
		if (endpointChanged || !reuseDigest)
		{
			digest.n();
		}
		proxyDigest.n();
		scheme = newScheme[0];
		AssignHost(newHost[0]);
		port = newPort[0];
		// Credentials are replaced when the URL carries any, and on redirects unless
		// followRedirects is 1, where a Location without credentials clears them.
		if (redirecting && followRedirects != 1 || (newUser[0].Length > 0 || newPassword[0].Length > 0))
		{
			userName = newUser[0];
			password = newPassword[0];
		}
		if (!redirecting)
		{
			if (port != oldPort || !ByteUtility.QK(host, oldHost))
			{
				RemoveExpiredCookies();
			}
		}
		if (port != oldPort || !ByteUtility.QK(host, oldHost))
		{
			authChallenge = wwwAuthenticate = proxyAuthenticate = "";
		}
		CalculateAuthorization(false);
		this.authAttempts = 0;
	}

	/// <summary>
	/// Delegates parsing and encoding to ByteUtility.D with the encoding options and the 80 and 443
	/// defaults; a set flag calls Wy(true). A non-empty query is appended to the path, so /a with
	/// x=1 becomes /a?x=1.
	/// </summary>
	private void ParseUrl(string target, string[] schemeOut, string[] hostOut, string[] pathOut, string[] userOut, string[] passwordOut, int[] portOut, bool redirecting)
	{
		bool[] flag = new bool[1];
		string[] query = new string[]{""};
		ByteUtility.D(target, schemeOut, hostOut, pathOut, query, userOut, passwordOut, portOut, flag, redirecting, encodeQueryString, encodeRedirectLocation, encodeUrl, HttpScheme, 80, this.HttpsScheme, 443, j(), urlEncoder);
		if (flag[0])
		{
			this.Wy(true);
		}
		if (query[0].Length > 0)
		{
			pathOut[0] = pathOut[0] + "?" + query[0];
		}
	}

	public void SetScheme(string value)
	{
		scheme = ByteUtility.v(value);
	}

	/// <summary>
	/// Changing the host prunes cookies the same way a URL change does.
	/// </summary>
	public void SetHost(string value)
	{
		string previousHost = host;
		AssignHost(value != null ? value : "");
		if (!ByteUtility.QK(previousHost, host))
		{
			RemoveExpiredCookies();
		}
	}

	/// <summary>
	/// useIdns converts the host through ByteUtility.u unless ByteUtility.vY holds for it.
	/// </summary>
	private void AssignHost(string value)
	{
		if (this.useIdns && !ByteUtility.vY(value))
		{
			host = ByteUtility.u(value);
			return ;
		}
		host = value;
	}

	public string GetPath()
	{
		return path;
	}

	public ProxyConfig GetProxySettings()
	{
		return ProxySettings;
	}

	public void SetProxySettings(ProxyConfig value)
	{
		ProxySettings = value;
	}

	public byte[] GetPostData()
	{
		return postData;
	}

	/// <summary>
	/// Stored through ByteUtility.T; the post data length feeds Content-Length and uploadSize.
	/// </summary>
	public void SetPostData(byte[] value)
	{
		postData = ByteUtility.T(value);
	}

	public virtual string GetContentType()
	{
		return contentType;
	}

	public virtual void SetContentType(string value)
	{
		contentType = value != null ? value : "";
	}

	public string GetReturnedContentType()
	{
		return this.returnedContentType;
	}

	public bool HasTransferredCapture()
	{
		return TransferredRequestBuffer != null;
	}

	/// <summary>
	/// Capture is on while the buffer exists; turning it off discards what was captured.
	/// </summary>
	public void SetCaptureTransferredRequest(bool capture)
	{
		if (capture)
		{
			TransferredRequestBuffer = new ParameterSet2();
			return ;
		}
		TransferredRequestBuffer = null;
	}

	/// <summary>
	/// Captured bytes as text through ByteUtility.vK, or empty when capture is off.
	/// </summary>
	public string GetTransferredRequest()
	{
		if (TransferredRequestBuffer == null)
		{
			return "";
		}
		return ByteUtility.vK(TransferredRequestBuffer.e());
	}

	public bool GetAllowHttpCompression()
	{
		return allowHttpCompression;
	}

	public void SetAllowHttpCompression(bool value)
	{
		allowHttpCompression = value;
	}

	public bool GetUseChunkedEncoding()
	{
		return this.useChunkedEncoding;
	}

	public void SetUseChunkedEncoding(bool value)
	{
		this.useChunkedEncoding = value;
	}

	/// <summary>
	/// Recomputes the value before returning, so reading it can change authorization and Digest
	/// state.
	/// </summary>
	public string GetAuthorization()
	{
		CalculateAuthorization(false);
		return authorization;
	}

	/// <summary>
	/// Builds a logging mask from value.Length and 'x', so no character of the secret appears in
	/// the log.
	/// </summary>
	private string MaskPassword(string value)
	{
		ByteBuffer buffer = new ByteBuffer();
		buffer.e(value.Length, 'x');
		return buffer.s();
	}

	/// <summary>
	/// Computes ProxySettings.V, the Proxy-Authorization value, from the proxy auth scheme. Basic
	/// (0) is built whenever a proxy user or password is set, and Digest (1) only after a proxy
	/// challenge. NTLM (4) is built when proxyPreAuthenticate is set and no token was received, or
	/// after a proxy challenge. Negotiate (5) uses the SPN from ProxySettings.Y() or HTTP/ plus the
	/// host. Each handled scheme clears V first, so failed conditions send none.
	/// </summary>
	private void CalculateProxyAuthorization()
	{
		if (!calculateAuthorization)
		{
			return ;
		}
		string schemeName = "";
		switch (ProxySettings.u())
		{
			case 0:
				ProxySettings.V = "";
				if (ProxySettings.G().Length != 0 || ProxySettings.m().Length != 0)
				{
					schemeName = ProxySettings.c();
					LogVerbose("Proxy AuthScheme: " + schemeName, "Info");
					ProxySettings.V = "Basic " + ByteUtility.v(1, ProxySettings.G() + ":" + ProxySettings.m());
				}
				break;
			case 1:
				ProxySettings.V = "";
				if (ProxySettings.G().Length != 0 || ProxySettings.m().Length != 0)
				{
					if (proxyAuthenticate.Length > 0)
					{
						schemeName = ProxySettings.c();
						LogVerbose("Proxy AuthScheme: " + schemeName, "Info");
						proxyDigest.e(ProxySettings.G(), ProxySettings.m());
						proxyDigest.s(lastMethod, GetPath(), GetPostData());
						ProxySettings.V = proxyDigest.s();
					}
				}
				break;
			case 4:
				ProxySettings.V = "";
				if (proxyPreAuthenticate && authChallenge.Length == 0 || proxyAuthenticate.Length != 0)
				{
					schemeName = ProxySettings.c();
					LogVerbose("Proxy AuthScheme: " + schemeName, "Info");
					ProxySettings.V = authSchemeName + " " + r(authSchemeName, ProxySettings.G(), ProxySettings.m(), host, authChallenge);
					LogVerbose(((ConnectionHost)this).b(), "ProxyRequest");
				}
				break;
			case 5:
				ProxySettings.V = "";
				if (proxyPreAuthenticate || proxyAuthenticate.Length != 0)
				{
					schemeName = ProxySettings.c();
					LogVerbose("Proxy AuthScheme: " + schemeName, "Info");
					string spn = ProxySettings.Y();
					if (ByteUtility.vp(spn))
					{
						spn = "HTTP/" + host;
					}
					ProxySettings.V = "Negotiate " + r("Negotiate", ProxySettings.G(), ProxySettings.m(), spn, authChallenge);
					LogVerbose(((ConnectionHost)this).b(), "ProxyRequest");
				}
				break;
		}
		if (!ByteUtility.vp(schemeName))
		{
			LogVerbose("Proxy Authorization: " + MaskPassword(ProxySettings.V), "Info");
			string message = "Authenticating to Proxy: Server '" + ProxySettings.Q() + "' on port " + ProxySettings.H() + " with AuthScheme " + schemeName + ". User:'" + ProxySettings.G() + "', Password:'" + MaskPassword(ProxySettings.m()) + "'";
			LogVerbose(message, "Info");
		}
	}

	/// <summary>
	/// Computes the server authorization from the auth scheme, switching Negotiate to NTLM when
	/// allowNtlmFallback is on and the challenge mentions ntlm. Schemes without a case here, such
	/// as 2, 3 and 7, leave authorization untouched, which keeps a value given through
	/// SetAuthorization. Basic needs a user name or password; Digest also needs a challenge unless
	/// reuseDigest is set.
	/// </summary>
	private void CalculateAuthorization(bool logDetails)
	{
		if (!calculateAuthorization)
		{
			return ;
		}
		negotiateUsesNtlm = false;
		// check for degraded authentication
		int authScheme = base.F;
		if (allowNtlmFallback && authScheme == 5 && wwwAuthenticate.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("ntlm", System.StringComparison.Ordinal) > - 1)
		{
			authScheme = 4;
		}
		switch (authScheme)
		{
			
			case 0: 
				authorization = "";
				if (userName.Length == 0 && password.Length == 0)
				{
					break;
				}
				if (logDetails)
				{
					LogVerbose("AuthScheme: Basic", "Info");
				}
				authorization = "Basic " + ByteUtility.v(1, userName + ":" + password);
				break;
			
			case 1: 
				authorization = "";
				if (userName.Length == 0 && password.Length == 0)
				{
					break;
				}
				if (wwwAuthenticate.Length <= 0 && !reuseDigest)
				{
					break;
				}
				if (logDetails)
				{
					LogVerbose("AuthScheme: Digest", "Info");
				}
				digest.e(userName, password);
				digest.s(lastMethod, GetPath(), GetPostData());
				authorization = digest.s();
				break;
			
			case 4: 
				authorization = "";
				// NTLM builds a header when preAuthenticate is set and no challenge token is known
				// yet, or once a challenge header exists. Without preAuthenticate the first
				// request goes out bare, and the server's NTLM challenge then leads to a retry
				// carrying the first message.
				if (!preAuthenticate || authChallenge.Length != 0)
				{
					if (wwwAuthenticate.Length <= 0)
					{
						break;
					}
				}
				if (logDetails)
				{
					LogVerbose("AuthScheme: NTLM", "Info");
				}
				authorization = authSchemeName + " " + r(authSchemeName, userName, password, host, authChallenge);
				if (logDetails)
				{
					LogVerbose(((ConnectionHost)this).b(), "Info");
				}
				break;
			
			case 5: 
				authorization = "";
				// Negotiate is built when preAuthenticate is set or a challenge exists; the SPN is
				// QJ(), or HTTP/ plus the host.
				if ((!preAuthenticate) && wwwAuthenticate.Length == 0)
				{
					break;
				}
				else
				{
					if (logDetails)
					{
						LogVerbose("AuthScheme: Negotiate", "Info");
					}
					string spn = QJ();
					if (spn == null || spn.Length == 0)
					{
						spn = "HTTP/" + host;
					}
					// The KerberosAuthenticator path is used when useInternalKerberos is on or
					// kerberos.H() is set, targeting bfz when set, else the host. Otherwise r(...)
					// builds the token from user name, password, SPN and challenge.
					// NtlmMessageBuilder.T then records whether the token is NTLM, before the
					// Negotiate prefix is added.
					if (useInternalKerberos || !ByteUtility.vp(kerberos.H()))
					{
						if (ByteUtility.vp(kerberos.H()) && ByteUtility.vp(kerberos.r()))
						{
							kerberos.n(password);
						}
						kerberos.Y(spn);
						kerberos.m(userName);
						if (!ByteUtility.vp(bfz))
						{
							kerberos.P(bfz);
						}
						else
						{
							kerberos.P(host);
						}
						kerberos.f(true);
						kerberos.gg();
						authorization = ByteUtility.vT(kerberos.a());
					}
					else
					{
						authorization = r("Negotiate", userName, password, spn, authChallenge);
						if (logDetails)
						{
							LogVerbose(((ConnectionHost)this).b(), "Info");
						}
					}
					negotiateUsesNtlm = NtlmMessageBuilder.T(authorization);
					
					authorization = "Negotiate " + authorization;
				}
				
				break;
			}
		// The logged value passes through TransformHeaders and MaskPassword, so only its length
		// shows.
		if (logDetails)
		{
			string logged = MaskPassword(TransformHeaders(authorization));
			LogVerbose("Authorization: " + logged, "Info");
		}
	}
	
// URLEncode _only_ the response Location Header
	public bool GetEncodeUrl()
	{
		return encodeUrl;
	}

// URLEncode _only_ the response Location Header
	public void SetEncodeUrl(bool value)
	{
		encodeUrl = value;
	}

	public virtual string GetUserName()
	{
		return userName;
	}

	public virtual void SetUserName(string value)
	{
		userName = ByteUtility.v(value);
	}

	public virtual string GetPassword()
	{
		return password;
	}

	public virtual void SetPassword(string value)
	{
		password = ByteUtility.v(value);
	}

	/// <summary>
	/// Switching to scheme 2, unless the scheme is already 2 or 6, keeps CalculateAuthorization
	/// from overwriting the given value.
	/// </summary>
	public void SetAuthorization(string value)
	{
		authorization = ByteUtility.v(value);
		if (base.F != 2 && base.F != 6)
		{
			base.F = 2;
		}
	}

	public int GetAuthScheme()
	{
		return base.F;
	}

	/// <summary>
	/// A real scheme change clears user name, password and authorization; connectionAuth follows
	/// the scheme either way.
	/// </summary>
	public void SetAuthScheme(int value)
	{
		if (base.F != value)
		{
			base.F = value;
			userName = password = authorization = ""; //clear this out, so a bad username/password combo isn't re-cached
		}
		this.connectionAuth = base.F == 4 || base.F == 5;
	}

	public void SetAccept(string value)
	{
		accept = value != null?value:"";
	}

	public string GetUserAgent()
	{
		return userAgent;
	}

	public void SetUserAgent(string value)
	{
		userAgent = value != null?value:"";
	}

	public string GetIfModifiedSince()
	{
		return ifModifiedSince;
	}

	public void SetIfModifiedSince(string value)
	{
		ifModifiedSince = value != null?value:"";
	}

	public void SetReferer(string value)
	{
		referer = value != null?value:"";
	}

	public virtual string GetOtherHeaders()
	{
		return otherHeaders;
	}

	public virtual void SetOtherHeaders(string value)
	{
		otherHeaders = ConnectionBase.O(value);
	}

	public string GetStatusLine()
	{
		return StatusLine;
	}

	public bool GetUsePlatformHttpClient()
	{
		return usePlatformHttpClient;
	}

	public void SetUsePlatformHttpClient(bool value)
	{
		usePlatformHttpClient = value;
	}

	public string GetHttpVersion()
	{
		return httpVersion;
	}

	/// <summary>
	/// Accepts exactly 1.0, 1.1 or 2.0; anything else, empty included, is error 202.
	/// </summary>
	public void ValidateHttpVersion(string version)
	{
		if (ByteUtility.vp(version) || (!"1.0".Equals(version) && !"1.1".Equals(version) && !"2.0".Equals(version)))
		{
			throw new CngException( 202, "Invalid HTTP version. Please use a supported HTTP version (1.0, 1.1, 2.0).");
		}
	}

	/// <summary>
	/// Choosing 2.0 also sets ALPNExtension=h2 through O(...), the protocol SendHttp2 later looks
	/// for.
	/// </summary>
	public void SetHttpVersion(string version)
	{
		httpVersion = version != null?version:"";
		ValidateHttpVersion(version);
		if(httpVersion.Equals("2.0"))
		{
			((ChannelBase)this).O("ALPNExtension=h2");
		}
	}

	public int GetFollowRedirects()
	{
		return followRedirects;
	}

	public void SetFollowRedirects(int value)
	{
		followRedirects = value;
	}

	/// <summary>
	/// Negative limits become 0, which means unlimited.
	/// </summary>
	public void SetTransferredDataLimit(long value)
	{
		transferredDataLimit = value >= 0?value:0;
	}

	public PathSegmentList GetCookies()
	{
		return cookies;
	}

	/// <summary>
	/// Throws 156 for an index outside the list, and an empty slot gets a new Cookie.
	/// </summary>
	public Cookie GetCookie(int index)
	{
		EnsureCookie(index);
		return (Cookie)cookies.k(index);
	}

	internal void EnsureCookie(int index)
	{
		if (index < 0 || index >= cookies.Y())
		{
			throw new CngException( 156, "Invalid cookie index.");
		}
		if (cookies.k(index) == null)
		{
			cookies.s( new Cookie(), index);
		}
	}

	public PathSegmentList GetRequestHeaders()
	{
		return RequestHeaders;
	}

	public string GetRequestUrlOverride()
	{
		return requestOverride;
	}

	public void SetRequestUrlOverride(string value)
	{
		requestOverride = ByteUtility.v(value);
	}
	
	/// <summary> The contents of the transferred data received in the last request.</summary>
	public byte[] GetTransferredData()
	{
		return transferredData.e();
	}

	public string GetTransferredHeaders()
	{
		return transferredHeaders.H();
	}

	public override int GetLogLevel()
	{
		return logLevel;
	}
	
	/// <summary>Sets or returns the level of detail that is logged.</summary>
	public override void SetLogLevel(int level)
	{
		logLevel = level;
		if (logLevel >= 2)
		{
			((ChannelBase)kerberos).O( "LogKerberosPackets=true");
		}
		else
		{
			((ChannelBase)kerberos).O( "LogKerberosPackets=false");
		}
	}
	
	/// <summary>
	/// bfx chooses between d() and P() for clearing the buffer.
	/// </summary>
	protected internal void ResetTransferredData()
	{
		if (bfx)
		{
			transferredData.d();
		}
		else
		{
			transferredData.P();
		}
	}

	/// <summary>
	/// Unwraps a server token: error 202 when the value at nested path 0/0/0 is not 0; otherwise
	/// the element at 0/2/0 is parsed again and its element 2 is returned as bytes.
	/// </summary>
	private byte[] ParseNegTokenResponse(byte[] token)
	{
		AsnEncoder response = new AsnEncoder(token);
		
		response.YY();
		if (response.fq(0).fq(0).fq(0).d() != 0)
		{ // This is an implementation of negTokenTarg from 'RFC 4178'
			throw new CngException( 202, "The target dosen't accept the preferred security mechanism.");
		}

// Get the mechToken within the negTokenTarg
		AsnEncoder mechToken = response.fq(0).fq(2).fq(0).r();
		mechToken.YY();
		return mechToken.fq(2).s();
	}

	/// <summary>
	/// Wraps a mechanism token in a nested ASN.1 structure built from two object identifiers; the
	/// call sequence defines the nesting and must stay in this order.
	/// </summary>
	private byte[] WrapSpnegoToken(byte[] token)
	{
		AsnEncoder encoder = new AsnEncoder();
		encoder.fH(96);
		encoder.L("1.3.6.1.5.5.2");
		encoder.fH(160);
		encoder.YG();
		encoder.fH(160);
		encoder.YG();
		encoder.L("1.2.840.113554.1.2.2");
		encoder.Yl();
		encoder.YP();
		encoder.fH(162);
		encoder.Y(token);
		encoder.YP();
		encoder.Yl();
		encoder.YP();
		encoder.YP();
		return encoder.Jz();
	}

	/// <summary>
	/// Runs a Kerberos SPNEGO exchange over a SOAP trust request. It returns key, token id,
	/// identifier, expiry and a response attribute, joined with ';'. A separate IConnectionInfo,
	/// configured from this client's Kerberos settings, builds the token. The envelope is sent as a
	/// full POST through PerformAction, so contentType and postData are overwritten and redirects
	/// and authentication run as usual. The reply is read through XPath; ParseAPRep and
	/// DecryptIssuedKey go to the helper through O(...).
	/// </summary>
	private string GetKerberosSecurityData()
	{
		MarkupParser parser = new MarkupParser(null, ((ChannelBase)this).B);
		parser.SetBuildDom(true);
		contentType = " application/soap+xml; charset=utf-8";
		
		IConnectionInfo connection = new IConnectionInfo(null, new System.Object());
		string spn = QJ();
		if (ByteUtility.vp(spn))
		{
			spn = "HTTP/" + host;
		}
		connection.Y(spn);
		if (!ByteUtility.vp(bfz))
		{
			connection.P(bfz);
		}
		else
		{
			connection.P(host);
		}
		connection.m(userName);
		connection.n(password);
		if (!ByteUtility.vp(kerberos.H()))
		{
			connection.u(kerberos.H());
		}
		if (!ByteUtility.vp(kerberos.r()))
		{
			connection.j(kerberos.r());
		}
		if (!ByteUtility.vp(kerberos.n()))
		{
			connection.L(kerberos.n());
		}
		if (kerberos.i() != 0)
		{
			connection.i(kerberos.i());
		}
		if (!ByteUtility.vp(kerberos.O()))
		{
			connection.k(kerberos.O());
		}
		if (!ByteUtility.vp(((ChannelBase)kerberos).O("GSSChecksum")))
		{
			((ChannelBase)connection).O("GSSChecksum=" + ((ChannelBase)kerberos).O("GSSChecksum") + "");
		}
		((ChannelBase)connection).O("KerberosEncryptionTypes=" + ((ChannelBase)kerberos).O("KerberosEncryptionTypes") + "");
		connection.a(kerberos.L());
		connection.s(kerberos.w());
		// 24-byte checksum: the first four bytes are written with 16 and bytes 20 to 23 with the
		// flag set, 2|4|8|16|32 = 62.
		byte[] checksum = new byte[24];
		ByteUtility.i(16L, checksum, 0, 4);
		int mutualFlag = 0x0002;
		int replayFlag = 0x0004;
		int sequenceFlag = 0x0008;
		int confidentialityFlag = 0x0010;
		int integrityFlag = 0x0020;
		ByteUtility.i((mutualFlag | replayFlag | sequenceFlag | confidentialityFlag | integrityFlag), checksum, 20, 4);
		((ChannelBase)connection).O("GSSChecksum=" + ByteUtility.vv(checksum) + "");
		connection.gg();
		string token = ByteUtility.vK(ByteUtility.f(WrapSpnegoToken(connection.a()), false));
		string messageId = ByteUtility.a();
		string contextId = ByteUtility.a();
		string envelope = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" + "  <s:Header>" + "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>" + "    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>" + "    <a:ReplyTo>" + "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" + "    </a:ReplyTo>" + "    <a:To s:mustUnderstand=\"1\">" + GetUrl() + "</a:To>" + "  </s:Header>" + "  <s:Body>" + "    <t:RequestSecurityToken Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">" + "      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>" + "      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>" + "      <t:KeySize>256</t:KeySize>" + "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + token + "</t:BinaryExchange>" + "    </t:RequestSecurityToken>" + "  </s:Body>" + "</s:Envelope>";

//don't log!
		SetPostData(Config.P(envelope));
		PerformAction(2);

		string response = Config.r(GetTransferredData());
		parser.AppendTextRaw(response);
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse" + "/BinaryExchange");
		byte[] exchange = ByteUtility.f(parser.GetCurrentNodeContent());
		((ChannelBase)connection).O("ParseAPRep=" + ByteUtility.vK(ByteUtility.f(ParseNegTokenResponse(exchange), false)) + "");
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse" + "/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
		string key = ((ChannelBase)connection).O("DecryptIssuedKey=" + parser.GetCurrentNodeContent()) + "";
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection" + "/RequestSecurityTokenResponse" + "/RequestedSecurityToken/SecurityContextToken");
		string withToken = key + ";" + ((AttributeNode) parser.GetAttributeList().s(0)).P();
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection" + "/RequestSecurityTokenResponse" + "/RequestedSecurityToken" + "/SecurityContextToken" + "/Identifier");
		string withIdentifier = withToken + ";" + parser.GetCurrentNodeContent();
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
		string withExpiry = withIdentifier + ";" + parser.GetCurrentNodeContent();
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
		return withExpiry + ";" + ((AttributeNode) parser.GetAttributeList().s(0)).P();
	}

	/// <summary>
	/// Runs an NTLM handshake over the same SOAP trust exchange with two POSTs. The first sends the
	/// negotiate token and reads the server challenge from BinaryExchange; the second sends the
	/// authenticate token built from that challenge. The final reply's encrypted key is decoded by
	/// the builder, with the secure flag set for HTTPS. The result is joined with ';' as in the
	/// Kerberos variant, and postData is overwritten each time.
	/// </summary>
	private string GetNtlmSecurityData()
	{
		NtlmMessageBuilder builder = new NtlmMessageBuilder(false, false, false);
		builder.X(QD());
		builder.k(true);
		MarkupParser parser = new MarkupParser(null, ((ChannelBase)this).B);
		parser.SetBuildDom(true);
		string negotiateToken = ByteUtility.d(builder.o("NTLM", userName, "", password, "", ChannelBase.N, null));
		string messageId = ByteUtility.a();
		string contextId = ByteUtility.a();
		string envelope = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" + "  <s:Header>" + "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>" + "    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>" + "    <a:ReplyTo>" + "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" + "    </a:ReplyTo>" + "    <a:To s:mustUnderstand=\"1\">" + GetUrl() + "</a:To>" + "  </s:Header>" + "  <s:Body>" + "    <t:RequestSecurityToken Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">" + "      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>" + "      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>" + "      <t:KeySize>256</t:KeySize>" + "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + negotiateToken + "</t:BinaryExchange>" + "    </t:RequestSecurityToken>" + "  </s:Body>" + "</s:Envelope>";

//don't log!
		SetPostData(Config.P(envelope));
		PerformAction(2);
		string challengeResponse = Config.r(GetTransferredData());
		parser.AppendTextRaw(challengeResponse);
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponse/BinaryExchange");
		byte[] challenge = ByteUtility.f(parser.GetCurrentNodeContent());
		string authenticateToken = ByteUtility.d(builder.o("NTLM", userName, "", password, "", challenge, null));
		messageId = ByteUtility.a();
		string responseEnvelope = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" + "  <s:Header>" + "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RSTR/Issue</a:Action>" + "    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>" + "    <a:ReplyTo>" + "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" + "    </a:ReplyTo>" + "    <a:To s:mustUnderstand=\"1\">" + GetUrl() + "</a:To>" + "  </s:Header>" + "  <s:Body>" + "    <t:RequestSecurityTokenResponse Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"" + "  xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" + "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + authenticateToken + "</t:BinaryExchange>" + "    </t:RequestSecurityTokenResponse>" + "  </s:Body>" + "</s:Envelope>";

//don't log!
		SetPostData(Config.P(responseEnvelope));
		PerformAction(2);
		string finalResponse = Config.r(GetTransferredData());
		parser.ResetReaderState();
		parser.AppendTextRaw(finalResponse);
		bool[] secure = new bool[]{ByteUtility.QK(scheme, HttpsScheme)};
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse" + "/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
		byte[] encryptedKey = ByteUtility.f(parser.GetCurrentNodeContent());
		string key = ByteUtility.d(builder.b(encryptedKey, 0, secure));
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse" + "/RequestedSecurityToken/SecurityContextToken");
		string withToken = key + ";" + ((AttributeNode) parser.GetAttributeList().s(0)).P();
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse" + "/RequestedSecurityToken/SecurityContextToken/Identifier");
		string withIdentifier = withToken + ";" + parser.GetCurrentNodeContent();
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
		string withExpiry = withIdentifier + ";" + parser.GetCurrentNodeContent();
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
		return withExpiry + ";" + ((AttributeNode) parser.GetAttributeList().s(0)).P();
	}

	/// <summary>
	/// Level-1 message; WriteLog drops any level above logLevel, so with logLevel 2 info and
	/// verbose pass and debug is dropped.
	/// </summary>
	public void LogInfo(string message)
	{
// for user log
		LogNotice(message, "Info");
	}

	public void LogNotice(string message, string logType)
	{
		WriteLog(1, message, logType);
	}

	public void LogDebug(string message, string logType)
	{
		WriteLog(3, message, logType);
	}

	public void LogVerbose(string message, string logType)
	{
		WriteLog(2, message, logType);
	}

	public void WriteLog(int level, string message, string logType)
	{
		if (level > logLevel)
		{
			return ;
		}
		RaiseLog(level, message, logType);
	}

	/// <summary>
	/// Proxy handshake bytes are logged at level 1 or higher, and logging errors are swallowed so
	/// they cannot break the connection.
	/// </summary>
	protected internal override void OnFirewallResponseBytes(byte[] data)
	{
		base.OnFirewallResponseBytes(data);
		try
		{
			if (logLevel >= 1)
			{
				LogNotice( FormatBytes(data), "FirewallResponse");
			}
		}
		catch (System.Exception)
		{
		}
	}

	protected internal override void OnFirewallRequestBytes(byte[] data)
	{
		base.OnFirewallRequestBytes(data);
		try
		{
			if (logLevel >= 1)
			{
				LogNotice( FormatBytes(data), "FirewallRequest");
			}
		}
		catch (System.Exception)
		{
		}
	}

	/// <summary>
	/// Renders bytes as characters for logging; bytes below 32 other than CR and LF are written as
	/// 0x followed by ByteUtility.QI(value, 1).
	/// </summary>
	private string FormatBytes(byte[] data)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		for (int index = 0; index < data.Length; index++)
		{
			byte value = data[index];
			if (value < 32 && value != 13 && value != 10)
			{
				builder.Append("0x" + ByteUtility.QI(value, 1));
			}
			else
			{
				builder.Append((char) value);
			}
		}
		return builder.ToString();
	}

	/// <summary>
	/// Named settings: each branch returns the value when item.f() is true and otherwise applies
	/// the item's value and returns an empty string. Some names only read, and ResetTransferredData
	/// and SpnegoSecurityData perform actions. Side effects: ChunkSize also reaches the HTTP/2
	/// engine, InBufferSize also resizes transferredData, KerberosIncludePAC turns on internal
	/// Kerberos, and KerberosToken switches to scheme 2 with a Negotiate prefix.
	/// </summary>
	protected internal override string GetOrSetConfig(ConfigItem item)
	{
		if (item.e("UsePlatformHTTPClient"))
		{
			if (item.f())
			{
				return "" + GetUsePlatformHttpClient();
			}
			SetUsePlatformHttpClient(item.b());
		}
		else if (item.e("HttpVersion"))
		{
			if (item.f())
			{
				return GetHttpVersion();
			}
			SetHttpVersion(item.a());
		}
		else if (item.e("UseChunkedEncoding"))
		{
			if (item.f())
			{
				return "" + GetUseChunkedEncoding();
			}
			SetUseChunkedEncoding(item.b());
		}
		else if (item.e("IgnoreInvalidChunkHeaders"))
		{
		}
		else if (item.e("AllowHTTPCompression"))
		{
			if (item.f())
			{
				return "" + GetAllowHttpCompression();
			}
			SetAllowHttpCompression(item.b());
		}
		else if (item.e("UserAgent"))
		{
			if (item.f())
			{
				return GetUserAgent();
			}
			SetUserAgent(item.a());
		}
		else if (item.e("Authorization"))
		{
			if (item.f())
			{
				return GetAuthorization();
			}
			SetAuthorization(item.a());
		}
		else if (item.e("AuthorizationString"))
		{
			if (item.f())
			{
				return GetAuthorizationString();
			}
			SetAuthorizationString(item.a());
		}
		else if (item.e("TransferredDataLimit") || item.e("MaxTransferredData"))
		{
			if (item.f())
			{
				return "" + transferredDataLimit;
			}
			transferredDataLimit = item.xn();
		}
		else if (item.e("TransferredData") && item.f())
		{
			return ByteUtility.vK(GetTransferredData());
		}
		else if (item.e("ResetTransferredData") && item.f())
		{
			ResetTransferredData();
		}
		else if (item.e("TransferredHeaders") && item.f())
		{
			return GetTransferredHeaders();
		}
		else if (item.e("StatusLine") && item.f())
		{
			return GetStatusLine();
		}
		else if (item.e("TransferredRequest"))
		{
			if (item.f())
			{
				return GetTransferredRequest();
			}
			// Capture turns on only when the value equals On under ByteUtility.QK.
			SetCaptureTransferredRequest(ByteUtility.QK(item.u(), "On"));
		}
		else if (item.e("SentHeaders") && item.f())
		{
			if (SentRequestBytes != null)
			{
				return MaskHeaders(ByteUtility.vK(SentRequestBytes), this.secureHeaderFields);
			}
			return "";
		}
		else if (item.e("SecureHeaderFields"))
		{
			if (item.f())
			{
				return this.secureHeaderFields;
			}
			this.secureHeaderFields = item.u();
		}
		else if (item.e("ReturnedContentType") && item.f())
		{
			return GetReturnedContentType();
		}
		else if (item.e("KeepAlive"))
		{
			if (item.f())
			{
				return "" + IsKeepAlive();
			}
			SetKeepAlive(item.b());
		}
		else if (item.e("ProxyAuthScheme"))
		{
			if (item.f())
			{
				return "" + ProxySettings.u();
			}
			ProxySettings.L(item.z());
		}
		else if (item.e("ProxyAuthorization"))
		{
			if (item.f())
			{
				return ProxySettings.T();
			}
			ProxySettings.u(item.a());
		}
		else if (item.e("ProxyPassword"))
		{
			if (item.f())
			{
				return ProxySettings.m();
			}
			ProxySettings.G(item.a());
		}
		else if (item.e("ProxyUser"))
		{
			if (item.f())
			{
				return ProxySettings.G();
			}
			ProxySettings.f(item.a());
		}
		else if (item.e("ProxyServer"))
		{
			if (item.f())
			{
				return ProxySettings.Q();
			}
			ProxySettings.Y(item.a());
		}
		else if (item.e("ProxyPort"))
		{
			if (item.f())
			{
				return "" + ProxySettings.H();
			}
			ProxySettings.e(item.z());
		}
		else if (item.e("ProxySSL"))
		{
			if (item.f())
			{
				return "" + ProxySettings.s();
			}
			ProxySettings.v(item.z());
		}
		else if (item.e("ProxyKerberosSPN"))
		{
			if (item.f())
			{
				return ProxySettings.Y();
			}
			ProxySettings.P(item.a());
		}
		else if (item.e("IfModifiedSince"))
		{
			if (item.f())
			{
				return GetIfModifiedSince();
			}
			SetIfModifiedSince(item.u());
		}
		else if (item.e("LocalFile"))
		{
			if (item.f())
			{
				return ((ConnectionBase)this).T();
			}
			((ConnectionBase)this).i(item.u());
		}
		else if (item.e("MaxHTTPCookies"))
		{
			if (item.f())
			{
				return "" + maxCookies;
			}
			maxCookies = item.z();
		}
		else if (item.e("MaxHeaders"))
		{
			if (item.f())
			{
				return "" + maxHeaders;
			}
			maxHeaders = item.z();
		}
		else if (item.e("AcceptEncoding"))
		{
			if (item.f())
			{
				return acceptEncoding;
			}
			this.acceptEncoding = item.a();
		}
		else if (item.e("EncodeURL"))
		{
			if (item.f())
			{
				return "" + GetEncodeUrl();
			}
			SetEncodeUrl(item.b());
		}
		else if (item.e("EncodeQueryString"))
		{
			if (item.f())
			{
				return "" + encodeQueryString;
			}
			encodeQueryString = item.b();
		}
		else if (item.e("EncodeRedirectLocation"))
		{
			if (item.f())
			{
				return "" + encodeRedirectLocation;
			}
			encodeRedirectLocation = item.b();
		}
		else if (item.e("GetOn302Redirect"))
		{
			if (item.f())
			{
				return "" + getOn302Redirect;
			}
			getOn302Redirect = item.b();
		}
		else if (item.e("AbsoluteURI"))
		{
			if (item.f())
			{
				return "" + absoluteUri;
			}
			absoluteUri = item.b();
		}
		else if (item.e("AuthenticateAfterHeader"))
		{
			if (item.f())
			{
				return "" + (!preAuthenticate);
			}
			// AuthenticateAfterHeader is the inverse of preAuthenticate.
			preAuthenticate = !item.b();
		}
		else if (item.e("PreAuthenticate"))
		{
			if (item.f())
			{
				return "" + preAuthenticate;
			}
			preAuthenticate = item.b();
		}
		else if (item.e("Append"))
		{
			if (item.f())
			{
				return "" + append;
			}
			append = item.b();
		}
		else if (item.e("PostDataAfterNegotiate"))
		{
			if (item.f())
			{
				return "" + postDataAfterNegotiate;
			}
			postDataAfterNegotiate = item.b();
		}
		else if (item.e("DontClearCookiesOnUrlChange"))
		{
			if (item.f())
			{
				return "" + keepCookiesOnUrlChange;
			}
			keepCookiesOnUrlChange = item.b();
		}
		else if (item.e("FollowRedirects"))
		{
			if (item.f())
			{
				return "" + GetFollowRedirects();
			}
			SetFollowRedirects(item.z());
		}
		else if (item.e("MaxRedirectAttempts"))
		{
			if (item.f())
			{
				return "" + maxRedirectAttempts;
			}
			maxRedirectAttempts = item.z();
		}
		else if (item.e("HttpCookies"))
		{
			if (item.f())
			{
				return this.cookieHeader;
			}
			this.cookieHeader = item.a();
		}
		else if (item.e("BytesTransferred") && item.f())
		{
			// BytesTransferred reports bytesReceived, the wire count.
			return "" + bytesReceived;
		}
		else if (item.e("ChunkSize"))
		{
			if (item.f())
			{
				return "" + chunkSize;
			}
			chunkSize = item.z();
			http2.xx(chunkSize);
		}
		else if (item.e("AllowIdenticalRedirectURL"))
		{
			if (item.f())
			{
				return "" + allowIdenticalRedirectUrl;
			}
			allowIdenticalRedirectUrl = item.b();
		}
		else if (item.e("ProxyAuthenticateAfterHeader"))
		{
			if (item.f())
			{
				return "" + (!proxyPreAuthenticate);
			}
			proxyPreAuthenticate = !item.b();
		}
		else if (item.e("SpnegoSecurityData"))
		{
			// Kerberos runs only for a set whose value is kerberos; every other use runs the NTLM
			// exchange.
			if (!item.f() && ByteUtility.QK(item.a(), "kerberos"))
			{
				return GetKerberosSecurityData();
			}
			return GetNtlmSecurityData();
		}
		else if (item.e("OtherHeaders"))
		{
			if (item.f())
			{
				return this.GetOtherHeaders();
			}
			SetOtherHeaders(item.a());
		}
		else if (item.e("KerberosToken") && !item.f())
		{
			SetAuthScheme(2);
			SetAuthorization("Negotiate " + item.u());
		}
		else if (item.e("NegotiatedHTTPVersion") && item.f())
		{
			return negotiatedHttpVersion;
		}
		else if (item.e("LogLevel"))
		{
			if (item.f())
			{
				return "" + GetLogLevel();
			}
			SetLogLevel(item.z());
		}
		else if (item.e("AllowNTLMFallback"))
		{
			if (item.f())
			{
				return "" + allowNtlmFallback;
			}
			allowNtlmFallback = item.b();
		}
		else if (item.e("AllowHTTPFallback"))
		{
			if (item.f())
			{
				return "" + allowHttpFallback;
			}
			allowHttpFallback = item.b();
		}
		else if (item.e("HTTP2HeadersWithoutIndexing"))
		{
			if (item.f())
			{
				return http2.hT();
			}
			http2.xD(item.a());
		}
		else if (item.e("UseInternalKerberos"))
		{
			if (item.f())
			{
				return "" + useInternalKerberos;
			}
			useInternalKerberos = item.b();
		}
		else if (item.e("KerberosKeytabFile"))
		{
			return kerberos.MB(item);
		}
		else if (item.e("KerberosEncryptionTypes"))
		{
			return kerberos.MB(item);
		}
		else if (item.e("KerberosUseTCP"))
		{
			if (item.f())
			{
				return "" + kerberos.L();
			}
			kerberos.a(item.b());
		}
		else if (item.e("KerberosCredentialsCacheFile"))
		{
			if (item.f())
			{
				return kerberos.r();
			}
			kerberos.j(item.a());
		}
		else if (item.e("KerberosPrincipalPassword"))
		{
			if (item.f())
			{
				return kerberos.n();
			}
			kerberos.L(item.a());
		}
		else if (item.e("KerberosPrincipalName"))
		{
			if (item.f())
			{
				return "" + kerberos.i();
			}
			kerberos.i(item.z());
		}
		else if (item.e("KerberosTGSRealm") || item.e("KerberosServiceRealm"))
		{
			if (item.f())
			{
				return kerberos.O();
			}
			kerberos.k(item.a());
		}
		else if (item.e("KerberosKDCPort"))
		{
			if (item.f())
			{
				return "" + kerberos.w();
			}
			kerberos.s(item.z());
		}
		else if (item.e("KerberosAutoRefreshToken"))
		{
			if (item.f())
			{
				return "" + kerberos.m();
			}
			kerberos.r(item.b());
		}
		else if (item.e("KerberosMaxAuthRetryCount"))
		{
			if (item.f())
			{
				return "" + kerberos.gP();
			}
			kerberos.d(item.z());
		}
		else if (item.e("KerberosGSSChecksum"))
		{
			if (item.f())
			{
				return ((ChannelBase)kerberos).O("GSSChecksum");
			}
			((ChannelBase)kerberos).O("GSSChecksum=" + item.a());
		}
		else if (item.e("KerberosIncludePAC"))
		{
			if (item.f())
			{
				return ((ChannelBase)kerberos).O("IncludePAC");
			}
			useInternalKerberos = true;
			kerberos.a(true); // kerb options can be set _before_ selecting an AuthScheme
			((ChannelBase)kerberos).O("IncludePAC=" + System.Convert.ToString(item.b()));
		}
		else if (item.e("KerberosIntermediateTGSCount"))
		{
			if (item.f())
			{
				return ((ChannelBase)kerberos).O("IntermediateTGSCount");
			}
			((ChannelBase)kerberos).O("IntermediateTGSCount=" + item.z());
		}
		else if (item.e("KerberosIntermediateTGSKDCHosts"))
		{
			if (item.f())
			{
				return ((ChannelBase)kerberos).O("IntermediateTGSKDCHosts");
			}
			((ChannelBase)kerberos).O("IntermediateTGSKDCHosts=" + item.a());
		}
		else if (item.e("KerberosIntermediateTGSKDCPorts"))
		{
			if (item.f())
			{
				return ((ChannelBase)kerberos).O("IntermediateTGSKDCPorts");
			}
			((ChannelBase)kerberos).O("IntermediateTGSKDCPorts=" + item.z());
		}
		else if (item.e("KerberosIntermediateTGSRealms"))
		{
			if (item.f())
			{
				return ((ChannelBase)kerberos).O("IntermediateTGSRealms");
			}
			((ChannelBase)kerberos).O("IntermediateTGSRealms=" + item.a());
		}
		else if (item.e("RetryErrorCodes"))
		{
			if (item.f())
			{
				return this.retryErrorCodes;
			}
			this.retryErrorCodes = item.u();
		}
		else if (item.e("UseIDNs"))
		{
			if (item.f())
			{
				return "" + useIdns;
			}
			useIdns = item.b();
		}
		else if (item.e("PreserveConnection"))
		{
			if (item.f())
			{
				return "" + preserveConnection;
			}
			preserveConnection = item.b();
		}
		else if (item.e("FireTransferForProxyAuthErrors"))
		{
			if (item.f())
			{
				return "" + fireTransferForProxyAuthErrors;
			}
			fireTransferForProxyAuthErrors = item.b();
		}
		else if (item.e("AlwaysFireStartTransfer"))
		{
			if (item.f())
			{
				return "" + alwaysFireStartTransfer;
			}
			alwaysFireStartTransfer = item.b();
		}
		else if (item.e("UsePlatformDeflate"))
		{
			if (item.f())
			{
				return "" + compression.DE();
			}
			compression.j(item.b());
		}
		else if (item.e("CompressHTTPRequest"))
		{
			if (item.f())
			{
				return "" + compression.tJ();
			}
			compression.Y(item.b());
		}
		else if (item.e("CalculateAuthorization"))
		{
			if (item.f())
			{
				return "" + calculateAuthorization;
			}
			calculateAuthorization = item.b();
		}
		else if (item.e("InBufferSize"))
		{
			if (item.f())
			{
				return base.GetOrSetConfig(item);
			}
			transferredData.u(item.z());
			return base.GetOrSetConfig(item);
		}
		else if (item.e("HTTP2LocalWindowSize"))
		{
			if (item.f())
			{
				return "" + http2.a();
			}
			http2.xp(item.z());
		}
		else if (item.e("ReuseDigest"))
		{
			if (item.f())
			{
				return "" + reuseDigest;
			}
			reuseDigest = item.b();
		}
		else if (item.e("HTTP2KeepaliveInterval"))
		{
			if (item.f())
			{
				return "" + http2.hY();
			}
			http2.xt(item.z());
		}
		else if (item.e("FallBackToHttpProxy"))
		{
			if (item.f())
			{
				return "" + fallBackToHttpProxy;
			}
			fallBackToHttpProxy = item.b();
		}
		else
		{
			// Unknown names go to the base class.
			return base.GetOrSetConfig(item);
		}
		return "";
	}

	/// <summary>
	/// Event forwarders like this one do nothing when there is no event sink.
	/// </summary>
	public override void RaiseStatus(int code, string message)
	{
		if (eventSink != null)
		{
			eventSink.CJ(code, message);
		}
	}

	public override void RaiseHeaderReceived(string version, int code, string reason, string extra)
	{
		if (eventSink != null)
		{
			eventSink.yF(version, code, reason);
		}
	}

	public override void RaiseMessage(int code, string message)
	{
		if (eventSink != null)
		{
			eventSink.Cy(code, message);
		}
	}

	public override void RaiseStartTransfer(int direction)
	{
		if (eventSink != null)
		{
			eventSink.Dh(direction);
		}
	}
	
	/// <summary>This event is fired to provide status information for a transfer.</summary>
	public override void RaiseTransfer(int direction, long transferred, byte[] data)
	{
		// The percentage comes from H[direction].a(transferred); H[0].D and H[1].D are set to the
		// upload and Content-Length totals by the send and header code.
		RaiseTransferData(direction, transferred, base.H[direction].a(transferred), data);
	}
	
	public virtual void RaiseTransferData(int direction, long transferred, int percentDone, byte[] data)
	{
		if (eventSink != null)
		{
			eventSink.Jp(direction, transferred, percentDone, data);
		}
	}

	/// <summary>
	/// Each sent block is captured when enabled and counted in bytesTransferred before the base
	/// class handles it.
	/// </summary>
	public override void OnSendChunk(int length, byte[] data)
	{
		if (TransferredRequestBuffer != null)
		{
			TransferredRequestBuffer.i(data, 0, data.Length);
		}
		bytesTransferred += length;
		base.OnSendChunk(length, data);
	}

	public override void RaiseEndTransfer(int direction)
	{
		if (eventSink != null)
		{
			eventSink.Dy(direction);
		}
	}

	public override void RaiseError(int code, string message)
	{
		if (eventSink != null)
		{
			eventSink.Ch(code, message);
		}
	}

	/// <summary>
	/// An empty name marks a continuation line, appended to the previous header while the list is
	/// within maxHeaders. New headers are stored only below maxHeaders, but the header event fires
	/// for every line.
	/// </summary>
	public void AddHeader(string name, string value)
	{
		if (name.Length == 0)
		{
			if (maxHeaders == -1 || RequestHeaders.Y() <= maxHeaders)
			{
// a continuation line is appended to the last header received
				((HeaderEntry) RequestHeaders.v()).a(value);
			}
		}
		else if (maxHeaders == -1 || RequestHeaders.Y() < maxHeaders)
		{
			RequestHeaders.T(new HeaderEntry(name, value));
		}
		RaiseHeader(name, value);
	}

	public virtual void RaiseHeader(string name, string value)
	{
		// Header and cookie events are held back while coo is set.
		if (eventSink != null && coo == null)
		{
			eventSink.CC(name, value);
		}
	}

	public virtual void RaiseStatusLine(string version, int code, string reason)
	{
		if (eventSink != null)
		{
			eventSink.yU(version, code, reason);
		}
	}

	public override void RaiseLog(int level, string message, string logType)
	{
		if (eventSink != null)
		{
			eventSink.yN(level, message, logType);
		}
	}

	/// <summary>
	/// A cookie equal to a stored one replaces it in place, and a new one is appended only below
	/// maxCookies. The cookie event fires even when the cookie was not stored.
	/// </summary>
	public void SetCookie(Cookie cookie)
	{
		int index = FindCookieIndex(cookie);
		if (index != -1)
		{
			cookies.s(cookie, index);
		}
		else if (maxCookies == -1 || cookies.Y() < maxCookies)
		{
			cookies.T(cookie);
		}
		
		NotifyCookie(cookie.i(), cookie.O(), cookie.k(), cookie.v(), cookie.G(), cookie.w());
	}

	public virtual void NotifyCookie(string name, string value, string expires, string domain, string cookiePath, bool secure)
	{
		if (eventSink != null && coo == null)
		{
			eventSink.p(name, value, expires, domain, cookiePath, secure);
		}
	}

	/// <summary>
	/// The sink may clear accept[0] to veto the redirect, and HandleRedirect then stops.
	/// </summary>
	public virtual void RaiseRedirect(string location, bool[] accept)
	{
		if (eventSink != null)
		{
			eventSink.CS(location, accept);
		}
	}
	}

	#pragma warning restore
}

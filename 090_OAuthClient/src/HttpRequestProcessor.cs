using System;
using System.Collections.Generic;
using System.Text;

namespace OAuthClient
{
internal	partial class HttpRequestProcessor	{
	/// <summary>
	/// Created only when the settings name a generated test file. It receives every non-empty data
	/// chunk in OnTransferData and checks each finished exchange in OnTransferEnd.
	/// </summary>
	private ValidationRecorder recorder;
	/// <summary>
	/// Set only when there is no recorder and the constructor's GetTestFile check passes. While it
	/// is non-null, ExecuteCore sends through offlineTransport.x instead of the engine's send
	/// calls, and NotifyHeader strips the offline header prefixes.
	/// </summary>
	private OfflineTransport offlineTransport;
	/// <summary>
	/// Request content type kept for the offline path, so RedactContent can pick a content type
	/// without asking engine.t().
	/// </summary>
	private string offlineContentType;
	/// <summary>
	/// Pooled session held from AcquireSession until ReleaseConnection. It is null between
	/// requests.
	/// </summary>
	private RequestSession session;
	/// <summary>
	/// Comes from session.ApplyContext. Both ReleaseConnection and Reset null it, so the next live
	/// request rebuilds it through EnsureEngine.
	/// </summary>
	private HttpEngine engine;
	private EventBridge eventBridge;
	/// <summary>
	/// At most one of the two listeners is set, because SetListener and SetAlternateListener each
	/// clear the other. Execute clears both when a request ends, so a listener must be set again
	/// before every request.
	/// </summary>
	private IOutputStream listener;
	private IDataCommands alternateListener;
	/// <summary>
	/// When the live path picks the data to send, bodyBytes takes precedence and requestBody is
	/// used only while bodyBytes is null.
	/// </summary>
	private string requestBody;
	private byte[] bodyBytes;
	/// <summary>
	/// Copied from the settings in ConfigureSsl. When set, they make the logging code pass text
	/// bodies through RedactContent before the bodies are written to the log.
	/// </summary>
	private bool encodeSensitivePostData;
	private bool encodeSensitiveAttributes;
	/// <summary>
	/// Built again in every ConfigureLogging. The request redactor handles URLs, sent headers and
	/// request bodies; the response redactor handles received headers and response bodies.
	/// </summary>
	private Redactor requestRedactor;
	private Redactor responseRedactor;
	/// <summary>
	/// Compared in OnTransferData against StringUtil2.TE(statusCode). A match logs the response
	/// body even when hideResponse is true.
	/// </summary>
	private ItemList<string> excludedAttributes;
	private EvdeFen.Sql.ILogger logger;
	/// <summary>
	/// A null or false value lets that direction's content be logged; only an explicit true hides
	/// it.
	/// </summary>
	private bool? hideRequest;
	private bool? hideResponse;
	/// <summary>
	/// These mirror the LogBuffers' format. A true value skips content redaction for that
	/// direction, because binary content is dumped as hex instead.
	/// </summary>
	private bool requestIsBinary;
	private bool responseIsBinary;
	/// <summary>
	/// Drawn from the static counter once per instance. It tags every request and response log line
	/// this processor writes.
	/// </summary>
	private string requestId;
	/// <summary>
	/// Assigned in ConfigureLogging only when HTTP logging is enabled, so it stays null in log
	/// labels otherwise.
	/// </summary>
	private string connectionId;
	/// <summary>
	/// Created only when level 3 HTTP logging is enabled. While these are null, AppendLog returns
	/// at once and nothing is buffered.
	/// </summary>
	private LogBuffer requestLog;
	private LogBuffer responseLog;
	/// <summary>
	/// When true, AcquireSession refuses to run without a pool key, and the listener kind becomes
	/// part of the session key.
	/// </summary>
	private bool usePool;
	private HttpRequestSettings settings;
	/// <summary>
	/// Written by NotifyResponseReceived, NotifyStatusReceived and NotifyFailure. A value of 0
	/// together with an empty statusText is treated by CheckResponseStatus as no response read.
	/// </summary>
	private int statusCode;
	private byte[] serverCertificate;
	/// <summary>
	/// Filled from errorHandler.F() at each OnTransferEnd, or on the offline path with the protocol
	/// error text. ThrowError passes it through StringUtil2.kq together with the formatted message.
	/// </summary>
	private string errorMessage;
	/// <summary>
	/// Created by CheckResponseStatus for status codes of 400 and above. hasErrorHandler then makes
	/// OnTransferData feed response chunks to errorHandler.r and makes OnTransferEnd read
	/// errorHandler.F.
	/// </summary>
	private ErrorHandler errorHandler;
	private bool hasErrorHandler;
	/// <summary>
	/// The invalid-response and retry-code branches of CheckResponseStatus overwrite this value.
	/// The error-handler branches set it only while it is still null, and ExecuteCore throws it
	/// before notFoundError.
	/// </summary>
	private FilterCondition pendingError;
	/// <summary>
	/// Set when the status matches one of the settings' key-not-found codes. The message is built
	/// as code, colon and status text, for example "404: Not Found".
	/// </summary>
	private InternalException notFoundError;
	/// <summary>
	/// Set by OnTransferStart when the request side starts. If it is still false when the send
	/// throws, ExecuteCore logs the method and redacted URL together with the error.
	/// </summary>
	private bool requestLogged;
	/// <summary>
	/// Makes CheckResponseStatus run once per response. Codes 301 and 302 leave it false so the
	/// redirected response is checked too, and NTLM or Kerberos rounds clear it again in
	/// OnTransferStart.
	/// </summary>
	private bool statusChecked;
	/// <summary>
	/// Reset at the start of every Execute. When true, ReleaseConnection hands the session to
	/// pool.g instead of pool.S.
	/// </summary>
	private bool discardConnection;
	/// <summary>
	/// Prevents OnTransferEnd from logging the response headers a second time after OnTransferStart
	/// has already logged them.
	/// </summary>
	private bool responseHeadersLogged;
	/// <summary>
	/// Counts 401 responses. NotifyStatusReceived and NotifyStatusError reset it to 0, and its
	/// value decides whether listeners see the responses of an authentication handshake.
	/// </summary>
	private int authAttempts;
	/// <summary>
	/// Derives usePool from the settings' keep-alive flag, so keep-alive settings make
	/// AcquireSession require a pool key.
	/// </summary>
	public HttpRequestProcessor(HttpRequestSettings settings) : this(settings, settings.GetUseKeepAlive()) {
	}
	/// <summary>
	/// Replaced by the trust store in ConfigureSsl. ProcessResponse uses its IsLogOpen result to
	/// choose between validating the certificate and only logging it.
	/// </summary>
	private ILogWriter sslValidator = NoOpSslValidator.Instance;
	/// <summary>
	/// Encodes requestBody, form text and multipart headers. ConfigureCharset and EnsureEngine
	/// overwrite it from the settings.
	/// </summary>
	private string charset = "utf-8";
	/// <summary>
	/// Holds every part added by AddFilePart, each one already framed and ending with the boundary.
	/// BuildUploadBody places it after the form fields.
	/// </summary>
	private byte[] fileParts = new byte[0];
	private IList<FormPart> formFields = new ItemList<FormPart>();
	private string statusText = "";
	private string httpVersion = "1.1";
	/// <summary>
	/// Both collections are replaced with empty ones at the start of each live request and cleared
	/// when a redirect is accepted, so their values belong to the last response only.
	/// </summary>
	private HeaderCollection cookies = new HeaderCollection();
	private HeaderCollection responseHeaders = new HeaderCollection();
	/// <summary>
	/// NotifyResponseReceived clears this flag during the first 401 rounds of a handshake, which
	/// keeps those intermediate responses from the listeners. Every Notify method checks it before
	/// forwarding.
	/// </summary>
	private bool fireEvents = true;
	/// <summary>
	/// Filled by ProcessResponse from the certificate notification of the latest TLS handshake.
	/// </summary>
	private string certificateIssuer = "";
	private string certificateSubject = "";
	/// <summary>
	/// On the offline path, NotifyHeader collects the prefixed header lines here. The logging code
	/// falls back to them when the engine reports no headers.
	/// </summary>
	private TextBuilder2 offlineResponseHeaders = new TextBuilder2();
	private TextBuilder2 offlineRequestHeaders = new TextBuilder2();
	/// <summary>
	/// A generated test file takes precedence over a plain test file, so recorder and
	/// offlineTransport are never both set. The logger is read once here and cached for all later
	/// log calls.
	/// </summary>
	public HttpRequestProcessor(HttpRequestSettings settings, bool usePool) {
		eventBridge = new EventBridge(this);
		this.settings = settings;
		this.usePool = usePool;
		// Every instance draws a new id, even one that never sends a request.
		requestId = NextRequestId();
		if (settings.GetGeneratedTestFile() != null) {
			recorder = new ValidationRecorder(settings.GetGeneratedTestFile());
		} else if (!StringUtil2.Tk(settings.GetTestFile())) {
			offlineTransport = new OfflineTransport(settings);
		}
		logger = settings.GetLogger();
	}
	/// <summary>
	/// Only the engine, offlineTransport and recorder are closed here; the pooled session is left
	/// to ReleaseConnection.
	/// </summary>
	public void CloseResources() {
		if (engine != null) {
			engine.EI();
		}
		if (offlineTransport != null) {
			offlineTransport.S();
		}
		if (recorder != null) {
			recorder.Interrupt();
		}
	}
	/// <summary>
	/// Get, Post, Put, Patch, Delete and SendRequest all go through Execute, which owns the session
	/// for the duration of the call.
	/// </summary>
	public void Get() {
		this.Execute("get");
	}
	public void Post() {
		this.Execute("post");
	}
	public void Put() {
		this.Execute("put");
	}
	public void Patch() {
		this.Execute("patch");
	}
	public void Delete() {
		this.Execute("delete");
	}
	/// <summary>
	/// Any verb name is accepted here. A name that matches none of ExecuteCore's preparation
	/// branches, such as head, gets no engine.Z call. At send time head uses engine.rZ, and any
	/// other unmatched name uses engine.wN.
	/// </summary>
	public void SendRequest(string method) {
		this.Execute(method);
	}
	/// <summary>
	/// Any failure while opening, reading or framing the file becomes a TimeParseException with a
	/// fixed message, and the original exception is dropped. The stream is closed with nyK in
	/// finally, and errors from closing are ignored.
	/// </summary>
	public void AddFile(string name, string path) {
		FileStreamWrapper stream = null;
		try {
			stream = new FileStreamWrapper(path);
			byte[] data = StringUtil2.k((BinaryValue)stream);
			AddFilePart(name, path, data);
			return;
		} catch (Exception) {
			throw new TimeParseException("Unable to open the file.");
		} finally {
			try {
				if (stream != null) {
					stream.nyK();
				}
			} catch (Exception) {
			}
		}
	}
	/// <summary>
	/// Appends CRLF, the part header, the raw bytes, CRLF and the boundary to fileParts. The part
	/// needs no leading boundary because BuildUploadBody writes one first and every form part also
	/// ends with it. For example, a 3-byte file adds 2 bytes, the header length, 3 bytes, 2 bytes
	/// and the boundary length.
	/// </summary>
	public void AddFilePart(string name, string fileName, byte[] data) {
		string fieldName = name;
		string partHeader = "Content-Disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n";
		int offset = fileParts.Length;
		byte[] headerBytes = StringUtil2.uC(partHeader, charset);
		// Resize allocates a new array and copies the old bytes into it, so every append copies
		// everything built so far; CopyInto then fills the new tail.
		fileParts = Resize(fileParts, fileParts.Length + headerBytes.Length + 2);
		fileParts[offset] = 13;
		fileParts[offset + 1] = 10;
		CopyInto(headerBytes, fileParts, offset + 2);
		byte[] content = data;
		offset = fileParts.Length;
		fileParts = Resize(fileParts, fileParts.Length + content.Length);
		CopyInto(content, fileParts, offset);
		offset = fileParts.Length;
		// Closes the part with CRLF and the boundary, so the next part, or BuildUploadBody's
		// closing "--", follows directly.
		fileParts = Resize(fileParts, fileParts.Length + BoundaryBytes.Length + 2);
		fileParts[offset] = 13;
		fileParts[offset + 1] = 10;
		CopyInto(BoundaryBytes, fileParts, offset + 2);
	}
	public void AddFormField(string name, string value) {
		formFields.Add(new FormPart(name, value));
	}
	public void AddFormBytes(string name, byte[] value) {
		formFields.Add(new FormPart(name, value));
	}
	/// <summary>
	/// The engine is dropped here even when no session is held, so the next live request always
	/// goes through InitializeEngine again.
	/// </summary>
	public void Reset() {
		listener = null;
		this.alternateListener = null;
		engine = null;
		ReleaseConnection();
	}
	public HeaderCollection GetCookies() {
		return cookies;
	}
	public HeaderCollection GetResponseHeaders() {
		return responseHeaders;
	}
	public string GetResponseUrl() {
		return certificateIssuer;
	}
	public string GetResponseCharset() {
		return this.certificateSubject;
	}
	/// <summary>
	/// responseHeaders stores names in lower case, so the lowercase key is used here. A repeated
	/// header comes back comma-joined, and a missing or non-string value gives null.
	/// </summary>
	public string GetContentType() {
		object value = responseHeaders.k("content-type");
		if (value is string) {
			return (string)value;
		}
		return null;
	}
	/// <summary>
	/// The line is built from the last response, for example version 1.1, code 404 and text Not
	/// Found give "HTTP/1.1 404 Not Found". httpVersion stays "1.1" until a response is received.
	/// </summary>
	public string GetStatusLine() {
		int code = 999;
		TextBuilder2 line = new TextBuilder2();
		line.nwd("HTTP/");
		line.nwd(this.httpVersion);
		line.nwd(" ");
		code = statusCode;
		line.nwd((object)code);
		line.nwd(" ");
		line.nwd(statusText);
		return line.ToString();
	}
	public int GetStatusCode() {
		return statusCode;
	}
	/// <summary>
	/// A null or empty body falls back to the form fields, URL-encoded through BuildQueryString:
	/// fields a=1 and b=x give "a=1&amp;b=x". With no fields, the original null or empty string is
	/// returned.
	/// </summary>
	public string GetRequestBody() {
		if (requestBody == null || requestBody.Equals("")) {
			if (formFields.Count > 0) {
				return BuildQueryString(formFields);
			}
		}
		return requestBody;
	}
	public void SetRequestBody(string body) {
		requestBody = body;
		if (!StringUtil2.Tk(body) && body.StartsWith("file://")) {
			try {
				SetBodyBytes(StringUtil2.k((BinaryValue)new FileStreamWrapper(StringHelper.S(body, "file://".Length))));
				return;
			} catch (Exception ex) {
				throw new TimeParseException(ex);
			} finally {
				requestBody = "";
			}
		}
	}
	public void SetBodyBytes(byte[] data) {
		bodyBytes = data;
	}
	/// <summary>
	/// Setting a listener clears the alternate one; the choice lasts only until the current Execute
	/// ends.
	/// </summary>
	public void SetListener(IOutputStream output) {
		listener = output;
		this.alternateListener = null;
	}
	public void SetAlternateListener(IDataCommands commands) {
		listener = null;
		this.alternateListener = commands;
	}
	public void ClearState() {
		Reset();
	}
	/// <summary>
	/// Maps the auth scheme to an engine.o code: basic 0, digest 1, none 3, ntlm 4, and negotiate
	/// or kerberos 5. An unknown scheme sets no code. For Kerberos, realm and KDC come from
	/// explicit settings first and from KerberosConfig otherwise. The SPN, token, cache, keytab,
	/// user and password settings after the scheme block apply whatever the scheme is.
	/// </summary>
	private void ConfigureAuthentication(HttpRequestSettings config) {
		bool hasSpn = false;
		string user = config.GetUser();
		// The NTLMv2 flag is the inverse of the NTLMv1 setting and is sent for every scheme.
		bool useNtlmV2 = !config.GetUseNtlmV1();
		engine.re("UseNTLMv2=" + useNtlmV2);
		if (!StringUtil2.Tk(config.GetAuthScheme())) {
			if (StringUtil2.kC(config.GetAuthScheme(), "basic")) {
				engine.o(0);
			} else if (StringUtil2.kC(config.GetAuthScheme(), "digest")) {
				engine.o(1);
			} else if (StringUtil2.kC(config.GetAuthScheme(), "none")) {
				engine.o(3);
			} else if (StringUtil2.kC(config.GetAuthScheme(), "ntlm")) {
				// On a persistent session that is ready, with PreAuthenticate=true configured and
				// engine.c() passing the Tk check as false, engine.H gets an empty string and
				// pre-authentication is switched off before NTLM is selected.
				if (session.IsPersistentReady() && config.HasInternalConfig("PreAuthenticate=true") && !StringUtil2.Tk(engine.c())) {
					engine.H("");
					engine.re("PreAuthenticate=false");
				}
				engine.o(4);
			} else if (StringUtil2.kC(config.GetAuthScheme(), "negotiate") || StringUtil2.kC(config.GetAuthScheme(), "kerberos")) {
				engine.o(5);
				if (!StringUtil2.Tk(config.GetKerberosSpn())) {
					hasSpn = true;
				}
				KerberosConfig kerberosConfig = new KerberosConfig();
				string realm = null;
				// An explicit realm wins. Otherwise the default realm is read from KerberosConfig;
				// a parse failure is only logged and leaves realm null, which skips the user
				// suffix below.
				if (!StringUtil2.Tk(config.GetKerberosRealm())) {
					realm = config.GetKerberosRealm();
				} else {
					try {
						realm = kerberosConfig.GetDefaultRealm();
					} catch (Exception ex) {
						if (logger != null) {
							logger.Log(1, LogCategory.HttpKerberos.WithLabel(connectionId), "Parse krb5conf Realm failed. Exception: {0}", StringUtil2.wZ(ex));
						}
					}
				}
				if (!StringUtil2.Tk(realm)) {
					if (hasSpn && !StringUtil2.Tk(user) && user.IndexOf('@') < 0) {
						user = user + "@" + realm;
					}
				}
				string kdc = null;
				if (!StringUtil2.Tk(config.GetKerberosKdc())) {
					kdc = config.GetKerberosKdc();
				} else {
					// kdcs starts as an empty list, so a failed lookup still leaves something to
					// count. Only the first KDC returned is used.
					ItemList<string> kdcs = new ItemList<string>();
					try {
						kdcs = kerberosConfig.GetKdcs(realm);
					} catch (Exception ex) {
						if (logger != null) {
							logger.Log(1, LogCategory.HttpKerberos.WithLabel(connectionId), "Parse krb5conf KDC failed. Exception: {0}", StringUtil2.wZ(ex));
						}
					}
					if (kdcs.yC() > 0) {
						kdc = kdcs.bf(0);
					}
				}
				if (!StringUtil2.Tk(kdc)) {
					if (logger != null) {
						logger.Log(2, LogCategory.HttpKerberos.WithLabel(connectionId), "KDC for Realm {0}: {1}", realm, kdc);
					}
					string kdcHost;
					int kdcPort = 88;
					// When LN returns two pieces, for example for "kdc1:8888", the trimmed first
					// piece is the host and kW parses the second with 88 as its fallback argument.
					// Any other piece count uses the first piece as host and keeps port 88.
					string[] kdcParts = StringUtil2.LN(kdc, ":");
					if (kdcParts.Length == 2) {
						kdcHost = kdcParts[0].Trim();
						kdcPort = StringUtil2.kW(kdcParts[1].Trim(), 88);
					} else {
						kdcHost = kdcParts[0].Trim();
					}
					engine.re("KerberosKDC=" + kdcHost);
					engine.re("KerberosKDCPort=" + kdcPort);
				}
				if (!StringUtil2.Tk(config.GetKerberosServiceRealm())) {
					engine.re("KerberosServiceRealm=" + config.GetKerberosServiceRealm());
				}
				if (!StringUtil2.Tk(config.GetKerberosServiceKdc())) {
					if (logger != null) {
						logger.Log(2, LogCategory.HttpKerberos.WithLabel(connectionId), "KDC for Realm {0}: {1}", config.GetKerberosServiceRealm(), config.GetKerberosServiceKdc());
					}
					// The service KDC uses the same host and port format and defaults as the
					// client KDC. It is sent as the TGS host and port.
					string[] tgsParts = StringUtil2.LN(config.GetKerberosServiceKdc(), ":");
					string tgsHost;
					int tgsPort = 88;
					if (tgsParts.Length == 2) {
						tgsHost = tgsParts[0].Trim();
						tgsPort = StringUtil2.kW(tgsParts[1].Trim(), 88);
					} else {
						tgsHost = tgsParts[0].Trim();
					}
					engine.re("KerberosTGSKDCHost=" + tgsHost);
					engine.re("KerberosTGSKDCPort=" + tgsPort);
				}
				if (!StringUtil2.Tk(config.GetKerberosEncryptionTypes())) {
					engine.re("KerberosEncryptionTypes=" + config.GetKerberosEncryptionTypes());
				}
				if (config.GetKerberosUseTcp()) {
					engine.re("KerberosUseTCP=True");
				}
				// The summary line is built only when an SPN is set and level 2 Kerberos logging
				// is on. It lists the user, the credential files the checks find, the service SPN
				// with the service realm or else the client realm, and the encryption types.
				if (hasSpn && logger != null && logger.IsEnabled(2, LogCategory.HttpKerberos)) {
					TextBuilder2 kerberosLog = new TextBuilder2();
					kerberosLog.nwd("[Kerberos Log] ");
					kerberosLog.nwd("KerberosUser: ").nwd(user).nwd(", ").nwd("Kerberos AuthType: ");
					bool usedEnvironmentCache = false;
					string environmentCache;
					try {
						// Reading the environment variable may throw. Its exception text then goes
						// into the log line, and the variable is treated as absent.
						environmentCache = System.Environment.GetEnvironmentVariable("KRB5CCNAME");
					} catch (Exception ex) {
						kerberosLog.nwd(StringUtil2.wZ(ex));
						environmentCache = null;
					}
					// KRB5CCNAME is reported only when it passes the kC check against the
					// configured ticket cache and cT holds for it. Otherwise a note about a
					// missing file is logged.
					if (!StringUtil2.Tk(environmentCache) && StringUtil2.kC(environmentCache, config.GetKerberosTicketCache())) {
						if (StringUtil2.cT(environmentCache)) {
							kerberosLog.nwd("Credentials Cache File [").nwd(environmentCache).nwd("], ");
							usedEnvironmentCache = true;
						} else {
							logger.Log(2, LogCategory.HttpKerberos.WithLabel(connectionId), "The credentials cache file specified by the KRB5CCNAME environment variable does not exist.");
						}
					}
					if (!usedEnvironmentCache) {
						bool usedTicketCache = false;
						if (!StringUtil2.Tk(config.GetKerberosTicketCache())) {
							if (StringUtil2.cT(config.GetKerberosTicketCache())) {
								kerberosLog.nwd("Credentials Cache File [").nwd(config.GetKerberosTicketCache()).nwd("], ");
								usedTicketCache = true;
							} else {
								logger.Log(2, LogCategory.HttpKerberos.WithLabel(connectionId), "The credentials cache file specified by the KerberosTicketCache property does not exist.");
							}
						}
						if (!usedTicketCache && !StringUtil2.Tk(config.GetKerberosKeytabFile())) {
							kerberosLog.nwd("Keytab File [").nwd(config.GetKerberosKeytabFile()).nwd("], ");
						} else {
							kerberosLog.nwd("Password").nwd(" ");
						}
					}
					if (!StringUtil2.Tk(config.GetKerberosServiceRealm())) {
						kerberosLog.nwd("KerberosServiceSPN: ").nwd(config.GetKerberosSpn() + "@" + config.GetKerberosServiceRealm()).nwd(", ");
					} else {
						kerberosLog.nwd("KerberosServiceSPN: ").nwd(config.GetKerberosSpn() + "@" + realm).nwd(", ");
					}
					if (!StringUtil2.Tk(config.GetKerberosEncryptionTypes())) {
						kerberosLog.nwd("Kerberos encryption types: " + config.GetKerberosEncryptionTypes());
					}
					logger.Log(2, LogCategory.HttpKerberos.WithLabel(connectionId), kerberosLog.ToString());
				}
				// With ForceNewConnection set, a 24-byte buffer with Ef writes at offsets 0 and 20
				// is encoded and passed as KerberosGSSChecksum. The automatic token refresh and
				// internal Kerberos settings are switched on along with it.
				if (config.GetForceNewConnection()) {
					TextBuilder2 checksum = new TextBuilder2();
					byte[] checksumBytes = new byte[24];
					StringUtil2.Ef(16L, checksumBytes, 0, 4);
					StringUtil2.Ef(62L, checksumBytes, 20, 4);
					checksum.nwd(StringUtil2.uy(StringUtil2.uL(checksumBytes, false), "utf-8"));
					engine.re("KerberosGSSChecksum=" + checksum.ToString());
					engine.re("KerberosAutoRefreshToken=true");
					engine.re("useInternalKerberos=true");
				}
				// Every negotiate or kerberos setup ends with pre-authentication switched on and a
				// retry count of three.
				engine.re("PreAuthenticate=true");
				engine.re("KerberosMaxAuthRetryCount=3");
			}
		}
		// Any realm suffix is cut from the SPN, so "HTTP/host@REALM" is sent as
		// KerberosSPN="HTTP/host". Only an '@' at a positive index counts, so a leading '@' is
		// kept.
		if (!StringUtil2.Tk(config.GetKerberosSpn())) {
			string spn = config.GetKerberosSpn();
			string spnName;
			if (spn.IndexOf('@') > 0) {
				spnName = StringHelper.S(spn, 0, spn.IndexOf('@'));
			} else {
				spnName = spn;
			}
			spn = spnName;
			engine.re("KerberosSPN=\"" + spn + "\"");
		}
		if (!StringUtil2.Tk(config.GetKerberosToken())) {
			engine.re("KerberosToken=\"" + config.GetKerberosToken() + "\"");
		}
		if (!StringUtil2.Tk(config.GetKerberosTicketCache())) {
			engine.re("KerberosCredentialsCacheFile=\"" + config.GetKerberosTicketCache() + "\"");
		}
		if (!StringUtil2.Tk(config.GetKerberosKeytabFile())) {
			engine.re("KerberosKeytabFile=\"" + config.GetKerberosKeytabFile() + "\"");
		}
		// The user passed here may carry the realm suffix added in the Kerberos branch.
		if (!StringUtil2.Tk(user)) {
			engine.rT(user);
		}
		if (!StringUtil2.Tk(config.GetPassword())) {
			engine.rs(config.GetPassword());
		}
	}
	/// <summary>
	/// Builds both redactors on every engine setup. Only when the logger enables level 0 HTTP
	/// logging does it read connectionId, set the engine's log level and copy the hide flags. At
	/// level 3 it also creates the two LogBuffers and picks the request log format.
	/// </summary>
	private void ConfigureLogging(HttpRequestSettings config) {
		requestRedactor = new Redactor();
		requestRedactor.AddKeys(config.GetSensitiveUrlParams());
		ItemList<string> ignored = config.GetIgnoredAttributes();
		ItemList<string> preserved;
		// The ignored and preserved lists hold flat pairs: items 0 and 1 form the first rule,
		// items 2 and 3 the next, and so on.
		for (int i = 0; i < ignored.yC(); i += 2) {
			requestRedactor.AddRule(ignored.bf(i), ignored.bf(i + 1));
		}
		responseRedactor = new Redactor();
		responseRedactor.AddKeys(config.GetSensitiveResponseAttributes());
		preserved = config.GetPreservedAttributes();
		for (int i = 0; i < preserved.yC(); i += 2) {
			responseRedactor.AddRule(preserved.bf(i), preserved.bf(i + 1));
		}
		excludedAttributes = config.GetExcludedAttributes();
		if (config.GetLogger() != null && config.GetLogger().IsEnabled(0, LogCategory.Http)) {
			connectionId = config.GetConnectionId();
			// The logger is cast to LogLevelSource, and the result of B() goes through
			// MapLogLevel.
			engine.re("LogLevel=" + MapLogLevel(((LogLevelSource)(object)logger).B()));
			if (redactedNotice == null) {
				redactedNotice = StringUtil2.wk("Request may contain sensitive data and has been redacted.");
			}
			hideRequest = config.GetHideRequest();
			hideResponse = config.GetHideResponse();
			if (config.GetLogger().IsEnabled(3, LogCategory.Http)) {
				requestLog = new LogBuffer();
				requestLog.logModule = LogCategory.HttpRequest.WithLabel(connectionId).WithDetail(requestId);
				responseLog = new LogBuffer();
				responseLog.logModule = LogCategory.HttpResponse.WithLabel(connectionId).WithDetail(requestId);
				// The request log switches to hex (format 1) when the accepted or sent content
				// encoding is gzip, compress or deflate, or when the configured content type or
				// Content-Type header fails IsTextContentType. The response log starts as text and
				// is decided in OnTransferStart.
				if (IsCompressed(config.GetAcceptEncoding())) {
					requestLog.format = 1;
				} else if (IsCompressed(config.GetHeader("Content-encoding"))) {
					requestLog.format = 1;
				} else if (!config.IsTextContentType(config.GetContentType())) {
					requestLog.format = 1;
				} else if (!config.IsTextContentType(config.GetHeader("Content-Type"))) {
					requestLog.format = 1;
				}
				requestIsBinary = requestLog.format != 0;
				responseIsBinary = responseLog.format != 0;
				responseHeadersLogged = false;
			}
		}
	}
	/// <summary>
	/// Passes every internal setting to the engine except the three switches that ApplySecurityApi
	/// handles. The platform client switch instead forces KeepAlive=True here.
	/// </summary>
	private void ApplyInternalSettings(HttpRequestSettings config) {
		bool usePlatformClient = false;
		if (config.GetInternalConfig() != null) {
			foreach (string setting in config.GetInternalConfig()) {
				if (StringUtil2.kC(setting, "UsePlatformHTTPClient=true")) {
					usePlatformClient = true;
				} else if (!StringUtil2.kC(setting, "UseInternalSecurityAPI=true") && !StringUtil2.kC(setting, "UseManagedSecurityAPI=true")) {
					engine.re(setting);
				}
			}
		}
		if (usePlatformClient) {
			engine.re("KeepAlive=True");
		}
	}
	/// <summary>
	/// Does nothing without a session. Otherwise it returns the session to the pool singleton
	/// through g when discardConnection is set and through S otherwise, then drops both references
	/// so the next live request builds a new engine.
	/// </summary>
	private void ReleaseConnection() {
		if (session != null) {
			ConnectionPool3 pool = ConnectionPool3.S();
			if (discardConnection) {
				pool.g(session);
			} else {
				pool.S(session);
			}
			engine = null;
			session = null;
		}
	}
	/// <summary>
	/// A proxy is applied only when a proxy server is set and ProxyAuto is not "true". The value is
	/// lower-cased first, and a value that passes the Tk check counts as "false".
	/// </summary>
	private void ConfigureProxy(HttpRequestSettings config) {
		string proxyAuto = config.GetProxyAuto();
		if (StringUtil2.Tk(proxyAuto)) {
			proxyAuto = "false";
		} else {
			proxyAuto = proxyAuto.ToLower();
		}
		if (!StringUtil2.Tk(config.GetProxyServer()) && !proxyAuto.Equals("true")) {
			engine.g(config.GetProxyServer(), config.GetProxyPort());
			if (!StringUtil2.Tk(config.GetProxyAuthScheme())) {
				// Proxy auth schemes map to codes basic 0, digest 1, proprietary 2, none 3, ntlm 4
				// and negotiate 5; an unknown name sends nothing.
				if (StringUtil2.kC(config.GetProxyAuthScheme(), "basic")) {
					engine.rd(0);
				} else if (StringUtil2.kC(config.GetProxyAuthScheme(), "digest")) {
					engine.rd(1);
				} else if (StringUtil2.kC(config.GetProxyAuthScheme(), "proprietary")) {
					engine.rd(2);
				} else if (StringUtil2.kC(config.GetProxyAuthScheme(), "none")) {
					engine.rd(3);
				} else if (StringUtil2.kC(config.GetProxyAuthScheme(), "ntlm")) {
					engine.rd(4);
				} else if (StringUtil2.kC(config.GetProxyAuthScheme(), "negotiate")) {
					engine.rd(5);
				}
			}
			if (!StringUtil2.Tk(config.GetProxyUser())) {
				engine.rJ(config.GetProxyUser());
			}
			if (!StringUtil2.Tk(config.GetProxyPassword())) {
				engine.rV(config.GetProxyPassword());
			}
			if (!StringUtil2.Tk(config.GetProxyAuthToken())) {
				engine.re("ProxyAuthorization=" + config.GetProxyAuthToken());
			}
			// Proxy SSL types map to auto 0, always 1, never 2 and tunnel 3 through engine.rG; any
			// other value leaves the engine unchanged.
			if (StringUtil2.kC(config.GetProxySslType(), "auto")) {
				engine.rG(0);
			} else if (StringUtil2.kC(config.GetProxySslType(), "always")) {
				engine.rG(1);
			} else if (StringUtil2.kC(config.GetProxySslType(), "never")) {
				engine.rG(2);
			} else if (StringUtil2.kC(config.GetProxySslType(), "tunnel")) {
				engine.rG(3);
			}
			if (!StringUtil2.Tk(config.GetProxyExceptions())) {
				engine.re("ProxyExceptionsList=" + config.GetProxyExceptions());
			}
		}
	}
	/// <summary>
	/// Firewall types none, tunnel, socks4 and socks5 map to codes 0 to 3 through engine.i, and the
	/// early returns stop at the first match. A password is passed only when a user is set.
	/// </summary>
	private void ConfigureFirewall(HttpRequestSettings config) {
		if (!StringUtil2.Tk(config.GetFirewallServer())) {
			engine.N();
			engine.x(config.GetFirewallServer());
			engine.c(config.GetFirewallPort());
			if (!StringUtil2.Tk(config.GetFirewallUser())) {
				engine.k(config.GetFirewallUser());
				engine.a(config.GetFirewallPassword());
			}
			if (StringUtil2.kC(config.GetFirewallType(), "none")) {
				engine.i(0);
				return;
			}
			if (StringUtil2.kC(config.GetFirewallType(), "tunnel")) {
				engine.i(1);
				return;
			}
			if (StringUtil2.kC(config.GetFirewallType(), "socks4")) {
				engine.i(2);
				return;
			}
			if (StringUtil2.kC(config.GetFirewallType(), "socks5")) {
				engine.i(3);
			}
		}
	}
	/// <summary>
	/// Runs offlineTransport.j when offline, then copies the settings' charset even if that value
	/// is empty. EnsureEngine writes the charset again only when Tk is false for it.
	/// </summary>
	private void ConfigureCharset(HttpRequestSettings config) {
		if (offlineTransport != null) {
			offlineTransport.j();
		}
		charset = config.GetCharset();
	}
	/// <summary>
	/// A client certificate is attached only when one is configured. A chosen type code of -1
	/// throws before any engine call. A password that passes the Tk check becomes "", and a subject
	/// that passes it becomes "*".
	/// </summary>
	private void ConfigureSsl(HttpRequestSettings config) {
		if (config.GetLocalHost() != null) {
			engine.rH(config.GetLocalHost());
		}
		if (!StringUtil2.Tk(config.GetSslClientCertificate())) {
			int certificateType = config.GetDebugLevel() == -1 ? StringUtil2.Ix(config.GetSslClientCertificateType()) : config.GetDebugLevel();
			string certificate = config.GetSslClientCertificate();
			string password = StringUtil2.Tk(config.GetSslClientCertificatePassword()) ? "" : config.GetSslClientCertificatePassword();
			string subject = StringUtil2.Tk(config.GetSslClientCertificateSubject()) ? "*" : config.GetSslClientCertificateSubject();
			if (certificateType == -1) {
				throw new TimeParseException("The SSLClientCertType value '" + config.GetSslClientCertificateType() + "' is invalid.");
			}
			engine.B(certificateType, certificate, password, subject);
		}
		if (!StringUtil2.Tk(config.GetSslCertificate())) {
			SslConfigurator.SetSslServerCert(engine, config.GetSslCertificate(), logger);
		}
		// The trust store and both redaction flags are refreshed on every engine setup.
		sslValidator = config.GetTrustStore();
		encodeSensitivePostData = config.GetEncodeSensitivePostData();
		this.encodeSensitiveAttributes = config.GetEncodeSensitiveAttributes();
	}
	/// <summary>
	/// The session key combines the URL, pool key, client certificate, subject and security API
	/// flag, so requests that differ in any of these get different pooled sessions. Pooling without
	/// a pool key fails with a "500" exception.
	/// </summary>
	private RequestSession AcquireSession(HttpRequestSettings config) {
		string poolKey = config.GetConnectionPoolKey();
		string certificate = config.GetSslClientCertificate();
		string subject = config.GetSslClientCertificateSubject();
		string sessionKey = ConnectionPool3.S(config.GetUrl(), poolKey, certificate, subject, config.HasSecurityApiSetting());
		if (usePool && StringUtil2.Tk(poolKey)) {
			throw new MelmeTro.MIRORELException("500", "Unable to retrieve a connection from the pool. The connection pool key is not set.");
		}
		// Sessions used with an alternate listener get their own key suffix "-en", which matches
		// the ReduceMemoryAllocation value that ApplyDefaults derives from the same listener.
		if (usePool && this.alternateListener != null) {
			sessionKey += "-en";
		}
		return ConnectionPool3.S().H(sessionKey, usePool);
	}
	/// <summary>
	/// Applied on every engine setup before the per-request values. engine.rU and engine.F get
	/// their values again later, from the timeout in InitializeEngine and the follow-redirect
	/// setting in ExecuteCore.
	/// </summary>
	private void ApplyDefaults(HttpRequestSettings config) {
		engine.ra(0L);
		engine.re("FireTransferForProxyAuthErrors=true");
		engine.re("SynchronizeEvents=false");
		engine.re("InBufferSize=" + config.GetHttpInBufferSize());
		engine.re("SSLIncludeCertChain=True");
		// Without a configured user agent, a fixed product string is sent.
		if (StringUtil2.Tk(config.GetUserAgent())) {
			engine.re("UserAgent=EvdeFen Data Provider Engine - www.dataprovider.example - gzip");
		} else {
			engine.re("UserAgent=" + config.GetUserAgent());
		}
		engine.re("HTTPVersion=1.1");
		engine.F(1);
		engine.rU(60);
		engine.re("AllowNTLMFallback=True");
		engine.re("ReduceMemoryAllocation=" + (this.alternateListener != null));
	}
	/// <summary>
	/// Called only while session.IsReady() is false. Passes on the platform client and security API
	/// switches and any setting that Ef matches against the HTTP2HeadersWithoutIndexing= prefix.
	/// </summary>
	private void ApplySecurityApi(HttpRequestSettings config) {
		foreach (string setting in config.GetInternalConfig()) {
			if (StringUtil2.kC(setting, "UsePlatformHTTPClient=true")) {
				engine.re("UsePlatformHTTPClient=true");
			} else if (StringUtil2.kC(setting, "UseInternalSecurityAPI=true")) {
				engine.re("UseInternalSecurityAPI=true");
			} else if (StringUtil2.kC(setting, "UseManagedSecurityAPI=true")) {
				engine.re("UseManagedSecurityAPI=true");
			} else if (StringUtil2.Ef(setting, "HTTP2HeadersWithoutIndexing=", true)) {
				engine.re(setting);
			}
		}
	}
	/// <summary>
	/// The engine must come from the session before any setting is applied, and the defaults go
	/// before the SSL, auth and logging setup. Proxy, firewall and internal settings, like the
	/// security API ones, are skipped for a session reporting IsReady. Any failure is rethrown as
	/// TimeParseException carrying the wZ text.
	/// </summary>
	private void InitializeEngine(HttpRequestSettings config) {
		try {
			session = AcquireSession(config);
			engine = session.ApplyContext(eventBridge);
			if (!session.IsReady()) {
				this.ApplySecurityApi(config);
			}
			ApplyDefaults(config);
			ConfigureSsl(config);
			this.ConfigureAuthentication(config);
			ConfigureLogging(config);
			ConfigureCharset(config);
			engine.rU(config.GetTimeoutSeconds());
			if (!session.IsReady()) {
				ConfigureProxy(config);
				ConfigureFirewall(config);
				this.ApplyInternalSettings(config);
			}
		} catch (Exception ex) {
			throw new TimeParseException(StringUtil2.wZ(ex));
		}
	}
	/// <summary>
	/// Builds the engine only when none is held. The charset and hide flags are read before
	/// InitializeEngine and applied again afterwards, so settings values take effect even when
	/// ConfigureLogging skipped them because HTTP logging was off.
	/// </summary>
	private void EnsureEngine() {
		if (engine == null) {
			string configuredCharset = this.settings.GetCharset();
			bool? requestHidden = this.settings.GetHideRequest();
			bool? responseHidden = this.settings.GetHideResponse();
			InitializeEngine(this.settings);
			if (!StringUtil2.Tk(configuredCharset)) {
				charset = configuredCharset;
			}
			if (requestHidden.HasValue) {
				hideRequest = requestHidden;
			}
			if (responseHidden.HasValue) {
				hideResponse = responseHidden;
			}
		}
	}
	/// <summary>
	/// Every send goes through here. The finally block always clears both listeners and releases
	/// the session, so a listener covers one request and no session stays checked out. The elapsed
	/// time, the difference of two BufferCopy.V readings, is logged only when ExecuteCore returns
	/// normally.
	/// </summary>
	private void Execute(string method) {
		try {
			long start = BufferCopy.V();
			discardConnection = false;
			ExecuteCore(method);
			long end = BufferCopy.V();
			if (logger != null) {
				logger.Log(2, LogCategory.HttpResponse.WithLabel(connectionId).WithDetail(requestId), "Request completed in {0} ms.", end - start);
			}
		} finally {
			listener = null;
			this.alternateListener = null;
			ReleaseConnection();
		}
	}
	/// <summary>
	/// Has two paths. The offline path builds the engine, picks a body and lets offlineTransport.x
	/// run the exchange. The live path resets response state, applies the per-request settings,
	/// prepares the verb and body, sends, then checks the status and throws any error in finally.
	/// </summary>
	private void ExecuteCore(string method) {
		if (offlineTransport != null) {
			try {
				// The offline path calls InitializeEngine directly rather than EnsureEngine, so
				// engine setup runs again for every offline request.
				InitializeEngine(this.settings);
				engine.rc(this.settings.GetUrl());
				// "upload" is replaced by the configured HTTP method, and the multipart body,
				// which also sets the content type, goes into bodyBytes.
				if (StringHelper.i(method, "upload")) {
					method = this.settings.GetHttpMethod();
					SetBodyBytes(this.BuildUploadBody());
				}
				requestLogged = false;
				statusChecked = false;
				object body;
				// Choosing the offline body: when both exist, bodyBytes is followed by the
				// settings body, joined in a ByteSink that ignores write errors. Otherwise the
				// settings body is used, and failing that GetRequestBody, which bodyBytes replaces
				// when set.
				if (this.settings.GetRequestBody() != null && bodyBytes != null) {
					ByteSink sink = new ByteSink();
					try {
						sink.nyO(bodyBytes);
						sink.nyO(StringUtil2.k(this.settings.GetRequestBody()));
					} catch (Exception) {
					}
					body = sink.P();
				} else if (this.settings.GetRequestBody() != null) {
					body = StringUtil2.k(this.settings.GetRequestBody());
				} else {
					body = this.GetRequestBody();
					if (bodyBytes != null) {
						body = bodyBytes;
					}
				}
				if (!StringUtil2.Tk(this.settings.GetContentType())) {
					offlineContentType = this.settings.GetContentType();
				}
				offlineTransport.x(eventBridge, method, body);
				if (pendingError != null) {
					throw pendingError;
				}
				if (notFoundError != null) {
					throw notFoundError;
				}
				// A status outside 2xx other than 101, with no error message, is sent once more
				// when engine.E() is 4 or 5 and fewer than two 401s were counted. Otherwise it
				// becomes the message "HTTP protocol error. 500" for status 500.
				if (StringUtil2.Tk(errorMessage) && statusCode > 0 && statusCode / 100 != 2 && statusCode != 101) {
					if ((engine.E() == 4 || engine.E() == 5) && authAttempts < 2) {
						offlineTransport.x(eventBridge, method, body);
					} else {
						errorMessage = "HTTP protocol error. " + statusCode;
					}
				}
				if (!StringUtil2.Tk(errorMessage)) {
					ThrowError(new MelmeTro.MIRORELException("CoreException", errorMessage));
				}
			} finally {
				// OnTransferEnd(1) runs in finally, so response logs are flushed and the recorder
				// validates even when an error is thrown.
				OnTransferEnd(1);
			}
		} else {
			// Live path: new cookie and header collections for every request keep values from the
			// previous response out of this one.
			cookies = new HeaderCollection();
			responseHeaders = new HeaderCollection();
			requestLogged = false;
			statusChecked = false;
			this.EnsureEngine();
			// SetHostAndScheme parses the URL with System.Uri, which throws on a relative or
			// malformed URL before the engine gets any other setting.
			SetHostAndScheme(this.settings.GetUrl());
			engine.rc(this.settings.GetUrl());
			engine.rN(this.settings.GetHttpVersion());
			engine.ra(this.settings.GetTransferDataLimit());
			if (!StringUtil2.Tk(this.settings.GetIfModifiedSince())) {
				engine.rr(this.settings.GetIfModifiedSince());
			}
			if (this.settings.GetRequestBody() != null) {
				engine.wo(this.settings.GetRequestBody());
			}
			if (this.settings.HasBody2()) {
				engine.re("UseChunkedEncoding=true");
			}
			engine.F(this.settings.GetFollowRedirects());
			if (!StringUtil2.Tk(this.settings.GetAuthorization())) {
				engine.H(this.settings.GetAuthorization());
			}
			if (!StringUtil2.Tk(this.settings.GetReferer())) {
				engine.ri(this.settings.GetReferer());
			}
			if (!StringUtil2.Tk(this.settings.GetAccept())) {
				engine.r(this.settings.GetAccept());
			}
			if (!StringUtil2.Tk(this.settings.GetContentType())) {
				engine.V(this.settings.GetContentType());
			}
			if (this.settings.GetCookies() != null) {
				AttributeEnumerator cookieNames = this.settings.GetCookies().W();
				while (cookieNames.nwb()) {
					string cookieName = (string)cookieNames.nwm();
					engine.S(cookieName, this.settings.GetCookies().N(cookieName));
				}
			}
			// Custom headers are joined as "Name: value\r\n" lines, and the last two characters
			// are cut: "A: 1\r\nB: 2\r\n" is sent as "A: 1\r\nB: 2". With no headers, an empty
			// string is passed instead.
			if (this.settings.GetHeaders() != null && this.settings.GetHeaders().c() > 0) {
				string otherHeaders = this.BuildOtherHeaders();
				engine.ro(StringHelper.S(otherHeaders, 0, otherHeaders.Length - 2));
			} else {
				engine.ro("");
			}
			// bodyBytes wins; otherwise requestBody is encoded with the current charset.
			byte[] data = bodyBytes;
			if (data == null) {
				data = StringUtil2.uC(requestBody, charset);
			}
			// PATCH, PUT and DELETE send the upper-cased verb with data, building a form body from
			// the fields when the data is empty. The post type is taken from kq over the
			// accept-encoding setting and "URL".
			if (StringUtil2.kC(method, "patch") || StringUtil2.kC(method, "put") || StringUtil2.kC(method, "delete")) {
				engine.Z(method.ToUpper());
				string postType = StringUtil2.kq(this.settings.GetAcceptEncoding(), "URL");
				if (data == null || data.Length == 0) {
					data = BuildPostBody(postType);
				}
				engine.rQ(data);
			} else if (StringUtil2.kC(method, "get")) {
				// GET may be directed to a local file or a fallback stream. With
				// AllowGetWithPostData set and data present, the body is attached and the method
				// becomes "POST", so the send step leaves the get branch.
				if (!StringUtil2.Tk(this.settings.GetLocalFile())) {
					engine.rw(this.settings.GetLocalFile());
				}
				if (this.settings.GetFallbackBody() != null) {
					engine.wH(this.settings.GetFallbackBody());
				}
				engine.Z("GET");
				if (this.settings.GetAllowGetWithPostData() && data != null) {
					engine.rQ(data);
					method = "POST";
				}
			} else if (StringHelper.i(method, "post")) {
				string postType = StringUtil2.kq(this.settings.GetAcceptEncoding(), "URL");
				// The form fields are appended to the URL for this request only, so "/p" becomes
				// "/p?a=1" and "/p?x=2" becomes "/p?x=2&a=1".
				if (StringHelper.i(postType, "querystring")) {
					string baseUrl = this.settings.GetUrl();
					string queryUrl = baseUrl + (baseUrl.IndexOf('?') >= 0 ? "&" : "?") + BuildQueryString(formFields);
					engine.rc(queryUrl);
					engine.Z("GET");
				} else {
					// Other post types build the body only when no data was set:
					// "multipartformdata" gives a multipart body, and any other type gives the
					// URL-encoded fields.
					if (data == null || data.Length == 0) {
						data = BuildPostBody(postType);
					}
					engine.Z("POST");
					engine.rQ(data);
				}
			} else if (StringHelper.i(method, "upload")) {
				// Upload always rebuilds the multipart body from the fields and file parts, and
				// bodyBytes or requestBody are ignored here.
				data = this.BuildUploadBody();
				engine.Z(this.settings.GetHttpMethod());
				engine.rQ(data);
			}
			// The retry count is treated as seconds and turned into a deadline: a count of 3 gives
			// the current BufferCopy.V reading plus 3000, which is handed to eventBridge.k.
			if (this.settings.GetRetryCount() > 0) {
				long deadline = BufferCopy.V() + this.settings.GetRetryCount() * 1000L;
				eventBridge.k(deadline);
			}
			// error carries a send failure into finally, which runs the status check, the cancel
			// notices and the throwing. The return statements end the try, but finally still runs.
			System.Exception error = null;
			try {
				if (StringHelper.i(method, "get")) {
					engine.rF(engine.ED());
				} else if (StringHelper.i(method, "head")) {
					engine.rZ(engine.ED());
				} else if (StringHelper.i(method, "put")) {
					engine.wr(engine.ED());
				} else if (StringHelper.i(method, "delete")) {
					// A DELETE without data uses engine.rk. With data, the verb is set again and
					// engine.wN sends it with the body.
					if (data == null || data.Length == 0) {
						engine.rk(engine.ED());
					} else {
						engine.Z("DELETE");
						engine.wN(engine.ED());
					}
				} else {
					engine.wN(engine.ED());
				}
				return;
			} catch (Exception ex) {
				// An AdapterException or a true eventBridge.Y() sets discardConnection, so
				// ReleaseConnection takes the pool.g branch.
				if (ex is AdapterException || eventBridge.Y()) {
					discardConnection = true;
				}
				if (!requestLogged && logger != null) {
					string redactedUrl = RedactRequest(engine.ED());
					logger.Log(2, LogCategory.HttpRequest.WithLabel(connectionId).WithDetail(requestId), "{0} {1}. Error: {2}", engine.F().ToUpper(), redactedUrl, StringUtil2.wZ(ex));
				}
				error = ex;
				return;
			} finally {
				// The status is checked even when the send failed. A transport error with no
				// status gives a pendingError of "Invalid HTTP response from host! message."
				// unless the message mentions an unknown host or an interrupt.
				if (!statusChecked) {
					CheckResponseStatus(error);
				}
				if (error != null) {
					if (listener != null) {
						listener.dL(1);
					} else if (this.alternateListener != null) {
						this.alternateListener.DataCancel(1);
					}
					// For 401 and 407, a failed send skips the end-of-transfer step here.
					if (statusCode != 401 && statusCode != 407) {
						OnTransferEnd(1);
					}
				}
				// Errors are thrown in this order: pendingError, then notFoundError, then the send
				// exception through ThrowError. A pendingError set by a status code is therefore
				// thrown even after a send that did not fail.
				if (pendingError != null) {
					throw pendingError;
				}
				if (notFoundError != null) {
					throw notFoundError;
				}
				if (error != null) {
					ThrowError(error);
				}
			}
		}
	}
	private void SetHostAndScheme(string url) {
		Uri uri = new Uri(url);
		engine.ry(uri.Host);
		engine.rL(uri.Scheme);
	}
	/// <summary>
	/// Needs an engine, which exists only while a request is running or after the offline setup.
	/// Before the first request, engine is null.
	/// </summary>
	public void WriteStream(BinaryValue stream) {
		engine.wH(stream);
	}
	/// <summary>
	/// URL and header text go through the request redactor with SensitiveHeaders and no content
	/// type.
	/// </summary>
	private string RedactRequest(string text) {
		return requestRedactor.RedactWith(text, null, Redactor.SensitiveHeaders);
	}
	/// <summary>
	/// Direction 0 uses the request redactor and the request content type, either the offline value
	/// or engine.t(). Direction 1 uses the response redactor and the response Content-Type. Any
	/// other direction returns the content unchanged.
	/// </summary>
	private string RedactContent(int direction, string content, bool encode) {
		string contentType = "";
		Redactor redactor = null;
		if (direction == 0) {
			redactor = requestRedactor;
			contentType = offlineTransport != null ? offlineContentType : engine.t();
		} else if (direction == 1) {
			redactor = responseRedactor;
			contentType = this.GetContentType();
		}
		if (redactor != null) {
			string[] headers = null;
			// Header mode, when encode is false: the content type is dropped and SensitiveHeaders
			// are passed, the form used for the header blocks in the logging code.
			if (!encode) {
				contentType = null;
				headers = Redactor.SensitiveHeaders;
			}
			content = redactor.RedactWith(content, contentType, headers);
		}
		return content;
	}
	/// <summary>
	/// Each field becomes CRLF, a Content-Disposition header, a base64 transfer header for byte
	/// values, a blank line, the value, CRLF and the boundary. For field a=1 that is
	/// "\r\nContent-Disposition: form-data; name=\"a\"\r\n\r\n1\r\n" followed by the boundary.
	/// </summary>
	private string BuildMultipartFields(IList<FormPart> fields) {
		TextBuilder2 text = new TextBuilder2();
		foreach (FormPart field in fields) {
			string partHeader = "Content-Disposition: form-data; name=\"" + field.name + "\"\r\n" + (field.value is byte[] ? "Content-Transfer-Encoding: base64\r\n" : "") + "\r\n";
			text.nwd("\r\n");
			text.nwd(partHeader);
			text.nwd(field.value is byte[] ? StringUtil2.EL((byte[])field.value) : field.value);
			text.nwd("\r\n");
			text.nwd(StringUtil2.uy(BoundaryBytes, charset));
		}
		return text.ToString();
	}
	/// <summary>
	/// The multipart body is the boundary, then the fields, then "--", so the last boundary becomes
	/// the closing one. It also sets a Content-Type with the same boundary text minus its leading
	/// dashes. Any other post type gives the URL-encoded fields in the charset, which may be empty.
	/// </summary>
	private byte[] BuildPostBody(string postType) {
		byte[] body = null;
		if (StringUtil2.kC(postType, "multipartformdata")) {
			body = new byte[0];
			int offset = BoundaryBytes.Length;
			body = Resize(body, offset);
			CopyInto(BoundaryBytes, body, 0);
			if (formFields != null && formFields.Count > 0) {
				byte[] fieldBytes = StringUtil2.uC(BuildMultipartFields(formFields), charset);
				offset = body.Length;
				body = Resize(body, body.Length + fieldBytes.Length);
				CopyInto(fieldBytes, body, offset);
			}
			offset = body.Length;
			body = Resize(body, offset + 2);
			CopyInto(new byte[] {
				45, 45
			}, body, offset);
			SetContentTypeHeader("multipart/form-data; boundary=\"####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####\"");
		} else {
			body = StringUtil2.uC(BuildQueryString(formFields), charset);
		}
		return body;
	}
	/// <summary>
	/// Uses the same framing as the multipart post body, with fileParts inserted before the closing
	/// "--". With no fields and no files it is just the boundary plus "--". It sets the content
	/// type first, so an engine must already exist.
	/// </summary>
	private byte[] BuildUploadBody() {
		SetContentTypeHeader("multipart/form-data; boundary=\"####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####\"");
		byte[] body = new byte[0];
		int offset = BoundaryBytes.Length;
		body = Resize(body, offset);
		CopyInto(BoundaryBytes, body, 0);
		if (formFields != null && formFields.Count > 0) {
			byte[] fieldBytes = StringUtil2.uC(BuildMultipartFields(formFields), charset);
			offset = body.Length;
			body = Resize(body, body.Length + fieldBytes.Length);
			CopyInto(fieldBytes, body, offset);
		}
		if (fileParts != null && fileParts.Length != 0) {
			offset = body.Length;
			body = Resize(body, body.Length + fileParts.Length);
			CopyInto(fileParts, body, offset);
		}
		offset = body.Length;
		body = Resize(body, offset + 2);
		CopyInto(new byte[] {
			45, 45
		}, body, offset);
		return body;
	}
	/// <summary>
	/// Writes to both the engine and the settings, so a later request built from the same settings
	/// sends the multipart type through engine.V.
	/// </summary>
	private void SetContentTypeHeader(string contentType) {
		engine.V(contentType);
		this.settings.SetContentType(contentType);
	}
	/// <summary>
	/// An empty value is written as two double quotes, so header X-A with an empty value becomes
	/// the line X-A: "".
	/// </summary>
	private string BuildOtherHeaders() {
		TextBuilder2 text = new TextBuilder2();
		AttributeEnumerator names = this.settings.GetHeaders().E();
		while (names.nwb()) {
			string name = (string)names.nwm();
			string value = (string)this.settings.GetHeaders().k(name);
			text.nwd(name);
			text.nwd(": ");
			if (StringUtil2.Tk(value)) {
				text.nwd("\"\"");
			} else {
				text.nwd(value);
			}
			text.nwd("\r\n");
		}
		return text.ToString();
	}
	/// <summary>
	/// Text-format logs are always buffered; hex logs keep the caller's choice. A null log makes
	/// every append a no-op.
	/// </summary>
	private void AppendLog(LogBuffer log, byte[] data, bool buffered) {
		if (log == null) {
			return;
		}
		if (log.format == 0) {
			buffered = true;
		}
		AppendLog(log, data, 0, data.Length, buffered);
	}
	/// <summary>
	/// Buffered data that fits is copied in and position advances. Otherwise the held bytes are
	/// flushed and a fresh buffer of the same size is started. Unbuffered data is then logged at
	/// once as text, smaller data is copied in, and larger data is logged directly with LogBytes.
	/// With 8000 of 8192 bytes held, a 500-byte chunk flushes the 8000 and is stored at position 0.
	/// </summary>
	private void AppendLog(LogBuffer log, byte[] data, int offset, int count, bool buffered) {
		if (log == null) {
			return;
		}
		if (log.buffer.Length - log.position < count || !buffered) {
			if (log.position > 0) {
				log.FlushLog(3, logger);
			}
			log.position = 0;
			log.buffer = new byte[log.buffer.Length];
			if (!buffered) {
				log.AppendRawLog(3, logger, data, offset, count);
				return;
			}
			if (count < log.buffer.Length) {
				BufferCopy.a(data, offset, log.buffer, 0, count);
				log.position += count;
				return;
			}
			log.LogBytes(3, logger, data, offset, count);
			return;
		}
		BufferCopy.a(data, offset, log.buffer, log.position, count);
		log.position += count;
	}
	/// <summary>
	/// Request start resets the request log, logs the method and redacted URL, and at level 3 dumps
	/// auth details and the sent headers. Response start resets the response log and switches it to
	/// hex when the response content type is not text. Both then run the status and flag steps at
	/// the end.
	/// </summary>
	private void OnTransferStart(int direction) {
		if (logger != null) {
			if (direction == 0) {
				if (requestLog != null) {
					requestLog.position = 0;
				}
				string redactedUrl = RedactRequest(engine.ED());
				logger.Log(2, LogCategory.HttpRequest.WithLabel(connectionId).WithDetail(requestId), "{0} {1}", engine.F().ToUpper(), redactedUrl);
			} else {
				if (responseLog != null) {
					responseLog.position = 0;
					if (!this.settings.IsTextContentType(this.GetContentType())) {
						responseLog.format = 1;
						responseIsBinary = true;
					}
				}
				responseHeadersLogged = false;
			}
			if (direction == 0) {
				if (logger.IsEnabled(3, LogCategory.HttpRequest)) {
					TextBuilder2 text = new TextBuilder2();
					text.nwd("[");
					if (session.IsFinished()) {
						text.nwd("Reused");
					} else {
						text.nwd("New");
					}
					text.nwd("]\r\n[HTTP Headers]\r\n");
					text.nwd("HTTP Auth Scheme: ").nwd(engine.E());
					text.nwd("\r\nUser: ").nwd(engine.Et());
					text.nwd("\r\nPassword: ").nwd(StringUtil2.EL(engine.Z(), ".", "*")).nwd("\r\n");
					if (engine.E() == 4 && StringUtil2.Tk(engine.Et()) && StringUtil2.Tk(engine.Z())) {
						text.nwd("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
						if (statusCode == 401) {
							text.nwd("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
						}
					}
					if (engine.E() == 5) {
						text.nwd("\r\nKerberos: ").nwd(engine.re("KerberosLog")).nwd("\r\n");
					}
					// When the engine reports no sent headers, the offline request header lines
					// are logged instead.
					string sentHeaders = engine.re("SentHeaders");
					if (StringUtil2.Tk(sentHeaders)) {
						sentHeaders = offlineRequestHeaders.ToString();
					}
					text.nwd(RedactRequest(StringUtil2.Uj(sentHeaders)));
					text.nwd("\r\n");
					logger.Log(3, LogCategory.HttpRequest.WithLabel(connectionId).WithDetail(requestId), RedactRequest(text.ToString()));
				}
			} else if (logger.IsEnabled(3, LogCategory.HttpResponse)) {
				TextBuilder2 text = new TextBuilder2();
				text.nwd("\r\n[HTTP Headers]");
				string receivedHeaders = engine.EX();
				if (StringUtil2.Tk(receivedHeaders)) {
					receivedHeaders = offlineResponseHeaders.ToString();
				}
				// The status line from engine.EE() precedes the received headers, which are
				// redacted in header mode.
				text.nwd("\r\n").nwd(engine.EE()).nwd("\r\n").nwd(RedactContent(1, StringUtil2.Uj(receivedHeaders), false));
				logger.Log(3, LogCategory.HttpResponse.WithLabel(connectionId).WithDetail(requestId), text.ToString());
				responseHeadersLogged = true;
			}
		}
		// During NTLM or Kerberos, with engine.E() at 4 or 5 and at least one 401 counted,
		// statusChecked is cleared so the next response is checked again.
		if (engine.E() == 4 || engine.E() == 5) {
			if (authAttempts >= 1) {
				statusChecked = false;
			}
		}
		// Response start runs the status check once. Only request start marks the request as
		// logged.
		if (direction == 1 && !statusChecked) {
			CheckResponseStatus(null);
			return;
		}
		if (direction == 0) {
			requestLogged = true;
		}
	}
	/// <summary>
	/// Marks the status as checked, except for 301 and 302. It reports a missing response as a
	/// "500" pendingError, applies the retry and key-not-found code lists, and for codes of 400 and
	/// above creates the ErrorHandler that reads the response body.
	/// </summary>
	private void CheckResponseStatus(System.Exception error) {
		if (statusCode != 301 && statusCode != 302) {
			statusChecked = true;
		}
		if (statusCode == 0 && StringUtil2.Tk(statusText)) {
			string message = null;
			if (error != null) {
				message = error.Message;
			}
			bool reportInvalid;
			if (message != null) {
				// Without a message, for example when there was no exception, nothing is reported.
				// Messages about an unknown host or an interrupted thread are left to the original
				// exception.
				reportInvalid = !message.Contains("No such host is known") && !message.Contains("Thread was interrupted");
			} else {
				reportInvalid = false;
			}
			if (reportInvalid) {
				TextBuilder2 text = new TextBuilder2();
				string host = ErrorFormatter.t(this.settings.GetUrl());
				text.nwd("Invalid HTTP response");
				if (!StringUtil2.Tk(host)) {
					text.nwd(" from " + host);
				}
				text.nwd("!");
				if (message != null) {
					text.nwd(" ").nwd(message).nwd(".");
				}
				string errorText = text.ToString();
				if (error != null && logger != null) {
					logger.Log(2, LogCategory.HttpResponse.WithLabel(connectionId).WithDetail(requestId), "Error: " + errorText + " Stack: {0}", StringUtil2.Ic(error));
				}
				pendingError = new FilterCondition("500", errorText);
				pendingError.SetRowLimit(0);
			}
		}
		// A matching retry code overwrites any earlier pendingError. Status 503 with text Service
		// Unavailable gives code "503" and message "Code: 503, Status: Service Unavailable.".
		if (this.settings.GetRetryStatusCodes() != null && this.settings.GetRetryStatusCodes().Length != 0) {
			for (int i = 0; i < this.settings.GetRetryStatusCodes().Length; i++) {
				if (statusCode == this.settings.GetRetryStatusCodes()[i]) {
					TextBuilder2 text = new TextBuilder2();
					text.nwd("Code: ").nwd(statusCode).nwd(", Status: ").nwd(statusText).nwd(".");
					string errorText = text.ToString();
					if (error != null && logger != null) {
						logger.Log(2, LogCategory.HttpResponse.WithLabel(connectionId).WithDetail(requestId), "Error: " + errorText + " Stack: {0}", StringUtil2.Ic(error));
					}
					pendingError = new FilterCondition(statusCode + "", errorText);
				}
			}
		}
		if (this.settings.GetKeyNotFoundStatusCodes() != null && this.settings.GetKeyNotFoundStatusCodes().Length != 0) {
			for (int i = 0; i < this.settings.GetKeyNotFoundStatusCodes().Length; i++) {
				if (statusCode == this.settings.GetKeyNotFoundStatusCodes()[i]) {
					notFoundError = new InternalException(statusCode + ": " + statusText);
				}
			}
		}
		// For codes of 400 and above, the error decoding uses ErrorMessageEncoding when it is set
		// and the response content type otherwise. A failure while creating the handler is written
		// into the response log and not thrown.
		if (statusCode >= 400) {
			try {
				string encoding = null;
				if (!StringUtil2.Tk(this.settings.GetErrorMessageEncoding())) {
					encoding = this.settings.GetErrorMessageEncoding();
				} else {
					encoding = this.GetContentType();
				}
				errorHandler = new ErrorHandler(encoding, this.settings);
				hasErrorHandler = true;
				if (pendingError == null) {
					pendingError = errorHandler.a(statusCode);
				}
			} catch (MelmeTro.MIRORELException ex) {
				if (logger != null) {
					AppendLog(responseLog, FormatLogException(ex), false);
				}
			}
		}
	}
	/// <summary>
	/// Runs the recorder's check, then flushes the request log, or for the response any headers not
	/// yet logged plus the body and a byte-count summary line. Last, it refreshes errorMessage from
	/// the error handler.
	/// </summary>
	private void OnTransferEnd(int direction) {
		if (recorder != null) {
			recorder.ValidateExchange(engine, this.settings, charset, direction, (string)responseHeaders.k("content-type"));
		}
		if (logger != null) {
			if (direction == 0) {
				if (logger.IsEnabled(3, null) && requestLog != null && requestLog.position > 0) {
					// With redaction on for a text request, the whole buffered content is redacted
					// and rewritten before the flush, so redaction sees everything held in the
					// buffer at once.
					if (encodeSensitivePostData && !requestIsBinary) {
						ReplaceLogContent(direction, StringUtil2.JS(requestLog.buffer, 0, requestLog.position));
					}
					requestLog.FlushLog(3, logger);
				}
			} else if (direction == 1) {
				if (logger.IsEnabled(3, LogCategory.HttpResponse)) {
					if (!responseHeadersLogged) {
						string receivedHeaders = engine.EX();
						if (StringUtil2.Tk(receivedHeaders)) {
							receivedHeaders = offlineResponseHeaders.ToString();
						}
						TextBuilder2 text = new TextBuilder2();
						text.nwd("\r\n[HTTP Headers]");
						text.nwd("\r\n").nwd(engine.EE()).nwd("\r\n").nwd(RedactContent(1, StringUtil2.Uj(receivedHeaders), false));
						logger.Log(3, LogCategory.HttpResponse.WithLabel(connectionId).WithDetail(requestId), text.ToString());
						responseHeadersLogged = true;
					}
					if (responseLog != null && responseLog.position > 0) {
						if (this.encodeSensitiveAttributes && !responseIsBinary) {
							ReplaceLogContent(direction, StringUtil2.JS(responseLog.buffer, 0, responseLog.position));
						}
						responseLog.FlushLog(3, logger);
					}
				}
				// Logged at level 2 for every response end, whether or not content logging is on:
				// the status line and the engine's BytesTransferred value.
				logger.Log(2, LogCategory.HttpResponse.WithLabel(connectionId).WithDetail(requestId), "{0}, {1} Bytes Transferred", engine.EE(), engine.re("BytesTransferred"));
			}
		}
		// errorMessage is refreshed after every transfer end, request side included, once a
		// handler exists.
		if (hasErrorHandler) {
			errorMessage = errorHandler.F();
		}
	}
	/// <summary>
	/// Clears the log buffer, then writes the redacted text back through AppendLog with buffering
	/// on, so text larger than the buffer is logged at once through LogBytes.
	/// </summary>
	private void ReplaceLogContent(int direction, string content) {
		string redacted = RedactContent(direction, content, true);
		if (direction == 0) {
			if (requestLog != null) {
				requestLog.position = 0;
				requestLog.buffer = new byte[requestLog.buffer.Length];
				try {
					AppendLog(requestLog, StringUtil2.wk(redacted), true);
				} catch (MelmeTro.MIRORELException ex) {
					AppendLog(requestLog, FormatLogException(ex), false);
				}
			}
		} else if (responseLog != null) {
			responseLog.position = 0;
			responseLog.buffer = new byte[responseLog.buffer.Length];
			try {
				AppendLog(responseLog, StringUtil2.wk(redacted), true);
			} catch (MelmeTro.MIRORELException ex) {
				AppendLog(responseLog, FormatLogException(ex), false);
			}
		}
	}
	/// <summary>
	/// Empty chunks are ignored completely, including by the recorder and the error handler.
	/// </summary>
	private void OnTransferData(int direction, byte[] data, int offset, int count) {
		if (count == 0) {
			return;
		}
		if (recorder != null) {
			recorder.ForwardData(direction, data, offset, count);
		}
		if (logger != null && logger.IsEnabled(3, null)) {
			// Request content is logged unless hideRequest is explicitly true.
			if (direction == 0 && (!hideRequest.HasValue || !hideRequest.Value)) {
				if (encodeSensitivePostData && !requestIsBinary) {
					try {
						data = StringUtil2.wk(RedactContent(direction, StringUtil2.JS(data, offset, count), true));
					} catch (MelmeTro.MIRORELException ex) {
						AppendLog(requestLog, FormatLogException(ex), false);
					}
					count = data.Length;
				}
				AppendLog(requestLog, data, offset, count, true);
			} else if (direction == 1) {
				// Response content is logged unless hideResponse is explicitly true, or when the
				// status passes the excludedAttributes check.
				if (!hideResponse.HasValue || !hideResponse.Value || excludedAttributes.Contains(StringUtil2.TE(statusCode))) {
					if (this.encodeSensitiveAttributes && !responseIsBinary) {
						try {
							data = StringUtil2.wk(RedactContent(direction, StringUtil2.JS(data, offset, count), true));
						} catch (MelmeTro.MIRORELException ex) {
							AppendLog(responseLog, FormatLogException(ex), false);
						}
						count = data.Length;
					}
					AppendLog(responseLog, data, offset, count, true);
				}
			}
		}
		// Response chunks feed the error handler until it produces an error; request chunks never
		// reach it.
		if (direction == 1 && hasErrorHandler && pendingError == null) {
			pendingError = errorHandler.r(data, offset, count);
		}
	}
	/// <summary>
	/// On a redirect, the headers of the next response are logged afresh and the request log
	/// position is reset to 0.
	/// </summary>
	private void LogRedirect(string location, bool[] accept) {
		if (logger != null && logger.IsEnabled(2, LogCategory.HttpRequest)) {
			logger.Log(2, LogCategory.HttpRequest.WithLabel(connectionId).WithDetail(requestId), "Redirecting to {0}", location);
		}
		responseHeadersLogged = false;
		if (requestLog != null) {
			requestLog.position = 0;
		}
	}
	/// <summary>
	/// Returns an empty array when level 2 request logging is off or when encoding the text fails.
	/// </summary>
	private byte[] FormatLogException(MelmeTro.MIRORELException exception) {
		byte[] result = new byte[0];
		if (logger != null && logger.IsEnabled(2, LogCategory.HttpRequest)) {
			StringBuilder text = new StringBuilder();
			LogCategory.HttpRequest.WithLabel(connectionId).WithDetail(requestId).Build(text);
			text.Append("Exception: ").Append(StringUtil2.wZ(exception));
			try {
				result = StringUtil2.wk(text.ToString());
			} catch (MelmeTro.MIRORELException) {
			}
		}
		return result;
	}
	/// <summary>
	/// Always throws. Status 401 gives UnauthorizedException, other statuses from 100 to 600 give
	/// MIRORELException with the status as its code, and anything else, such as 0 for no response,
	/// gives TimeParseException. ErrorFormatter.H receives the URL, status and retry settings
	/// before the message is logged.
	/// </summary>
	private void ThrowError(System.Exception error) {
		string handlerMessage = errorHandler == null ? null : errorHandler.F();
		string message = ErrorFormatter.V(error, handlerMessage, statusText, statusCode);
		ErrorFormatter.H(error, message, this.settings.GetUrl(), statusCode, statusText, this.settings.GetRetryOnCommonError(), this.settings.GetPlatformErrors());
		message = StringUtil2.kq(errorMessage, message);
		if (logger != null) {
			logger.Log(2, LogCategory.HttpResponse.WithLabel(connectionId).WithDetail(requestId), "Error: {0} Stack: {1}", message, StringUtil2.Ic(error));
		}
		if (statusCode >= 100 && statusCode <= 600) {
			if (statusCode == 401) {
				throw new UnauthorizedException("401", StringUtil2.kq(message, "Error"));
			}
			throw new MelmeTro.MIRORELException(statusCode + "", StringUtil2.kq(message, "Error"));
		}
		throw new TimeParseException(StringUtil2.kq(message, "Error"));
	}
	/// <summary>
	/// Attributes are appended in order, so value "v" with path "/" and secure gives "v; path=/;
	/// secure". A second cookie with the same name turns the entry into an ItemList2 holding both
	/// strings, and further cookies are added to that list.
	/// </summary>
	private void AddCookie(string name, string value, string expires, string domain, string path, bool secure) {
		string cookie = value;
		if (!StringUtil2.Tk(expires)) {
			cookie = cookie + "; expires=" + expires;
		}
		if (!StringUtil2.Tk(domain)) {
			cookie = cookie + "; domain=" + domain;
		}
		if (!StringUtil2.Tk(path)) {
			cookie = cookie + "; path=" + path;
		}
		if (secure) {
			cookie += "; secure";
		}
		if (cookies.ContainsKey(name)) {
			if (cookies.k(name) is ItemList2) {
				((ItemList2)cookies.k(name)).Add(cookie);
				return;
			}
			ItemList2 values = new ItemList2();
			values.Add((string)cookies.k(name));
			values.Add(cookie);
			cookies.Remove(name);
			cookies.t(name, values);
			return;
		}
		cookies.t(name, cookie);
	}
	/// <summary>
	/// Fields are joined with "&amp;" in insertion order. Byte values go through EL and strings
	/// through Tq. A TimeParseException from either leaves "name=" with no value.
	/// </summary>
	private static string BuildQueryString(IList<FormPart> fields) {
		TextBuilder2 text = new TextBuilder2();
		foreach (FormPart field in fields) {
			if (text.t() > 0) {
				text.nwd("&");
			}
			text.nwd(field.name);
			text.nwd("=");
			try {
				text.nwd(field.value is byte[] ? StringUtil2.EL((byte[])field.value) : StringUtil2.Tq((string)field.value));
			} catch (TimeParseException) {
			}
		}
		return text.ToString();
	}
	/// <summary>
	/// Copies the smaller of size and the old length into a new array, so growing leaves a
	/// zero-filled tail and shrinking drops the end.
	/// </summary>
	private static byte[] Resize(byte[] source, int size) {
		byte[] result = new byte[size];
		for (int count = size < source.Length ? size : source.Length, i = 0; i < count; i++) {
			result[i] = source[i];
		}
		return result;
	}
	/// <summary>
	/// Copies as much of source as fits after offset and drops the rest without error.
	/// </summary>
	private static void CopyInto(byte[] source, byte[] target, int offset) {
		int count = target.Length - offset;
		count = count < source.Length ? count : source.Length;
		for (int i = 0; i < count; i++) {
			target[offset + i] = source[i];
		}
	}
	/// <summary>
	/// Folds logger levels into engine levels: 0 or 1 give 0, 2 gives 1, 3 gives 2, and anything
	/// higher gives 3.
	/// </summary>
	private static int MapLogLevel(int level) {
		if (level <= 1) {
			return 0;
		}
		if (level == 2) {
			return 1;
		}
		if (level == 3) {
			return 2;
		}
		return 3;
	}
	/// <summary>
	/// Shifts engine Kerberos levels up by one: 0 or below give 1, 1 gives 2, 2 gives 3, and higher
	/// values give 4.
	/// </summary>
	private static int MapKerberosLogLevel(int level) {
		if (level <= 0) {
			return 1;
		}
		if (level == 1) {
			return 2;
		}
		if (level == 2) {
			return 3;
		}
		return 4;
	}
	private static object counterLock = new object();
	private static int requestCounter = 0;
	/// <summary>
	/// The lock makes each id unique across threads within a cycle. Ids run 0, 1, up to 32767; the
	/// call that returns 32767 resets the counter and increments it, so the next cycle starts at 1.
	/// </summary>
	private static string NextRequestId() {
		lock (counterLock) {
			int id = requestCounter;
			if (requestCounter >= 32767) {
				requestCounter = 0;
			}
			requestCounter++;
			return id + "";
		}
	}
	/// <summary>
	/// True when kC matches the encoding against gzip, compress or deflate.
	/// </summary>
	private static bool IsCompressed(string encoding) {
		if (StringUtil2.kC(encoding, "gzip") || StringUtil2.kC(encoding, "compress") || StringUtil2.kC(encoding, "deflate")) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Forwards the status to the listeners, then records it and resets authAttempts.
	/// </summary>
	internal void NotifyStatusReceived(int code, string text) {
		if (fireEvents) {
			if (listener != null) {
				listener.AT(code, text);
			}
			if (alternateListener != null) {
				alternateListener.DataStatus(code, text);
			}
		}
		statusCode = code;
		statusText = text;
		authAttempts = 0;
	}
	internal void NotifyResponseStart(string version, int code, string text) {
		if (fireEvents) {
			if (listener != null) {
				listener.Uw(version, code, text);
			}
			if (alternateListener != null) {
				alternateListener.DataScheduleAt(version, code, text);
			}
		}
	}
	internal void NotifyStatusError(int code, string text) {
		if (fireEvents) {
			if (listener != null) {
				listener.AK(code, text);
			}
			if (alternateListener != null) {
				alternateListener.DataNote(code, text);
			}
		}
		authAttempts = 0;
	}
	internal void NotifyFailure(int code, string text) {
		if (fireEvents) {
			if (listener != null) {
				listener.Am(code, text);
			}
			if (alternateListener != null) {
				alternateListener.DataState(code, text);
			}
		}
		// StringUtil2.V() decides whether a failure's code and text replace the recorded status.
		if (!StringUtil2.V()) {
			statusCode = code;
			statusText = text;
		}
	}
	/// <summary>
	/// Offline exchanges deliver headers under prefixed names. The prefix is stripped and the line
	/// collected for logging, and request header lines are kept out of responseHeaders. Set-Cookie
	/// is never stored as a header. A repeated name is joined with a comma under its lowercase key,
	/// so Vary: A then Vary: B gives "A,B" under "vary".
	/// </summary>
	internal void NotifyHeader(string name, string value) {
		bool storeHeader = true;
		if (offlineTransport != null) {
			if (name.StartsWith("HttpOfflineTestResponseHeaders:")) {
				name = StringHelper.S(name, "HttpOfflineTestResponseHeaders:".Length);
				offlineResponseHeaders.nwd(name).nwd(": ").nwd(value).nwd("\r\n");
			} else if (name.StartsWith("HttpOfflineTestRequestHeaders:")) {
				storeHeader = false;
				name = StringHelper.S(name, "HttpOfflineTestRequestHeaders:".Length);
				offlineRequestHeaders.nwd(name).nwd(": ").nwd(value).nwd("\r\n");
			}
		}
		if (fireEvents) {
			if (listener != null) {
				listener.Ab(name, value);
			}
			if (alternateListener != null) {
				alternateListener.DataPair(name, value);
			}
		}
		if (!StringUtil2.kC(name, "Set-Cookie")) {
			if (storeHeader) {
				if (responseHeaders.ContainsKey(name.ToLower())) {
					value = responseHeaders.k(name.ToLower()) + "," + value;
				}
				responseHeaders.t(name.ToLower(), value);
			}
		}
	}
	/// <summary>
	/// When engine.k() is 1, the redirect is accepted here, and the headers and cookies of the
	/// redirecting response are cleared. With automatic decompression on, the connection is marked
	/// for discard.
	/// </summary>
	internal void NotifyRedirect(string location, bool[] accept) {
		if (fireEvents) {
			if (listener != null) {
				listener.AR(location, accept);
			}
			if (alternateListener != null) {
				alternateListener.DataFlags(location, accept);
			}
		}
		if (engine.k() == 1) {
			accept[0] = true;
			responseHeaders.Clear();
			cookies.Clear();
		}
		LogRedirect(location, accept);
		if (this.settings.GetAutoDecompress()) {
			discardConnection = true;
		}
	}
	/// <summary>
	/// Listeners see each cookie as it arrives; it is then merged into cookies by AddCookie.
	/// </summary>
	internal void NotifyCookie(string name, string value, string expires, string domain, string path, bool secure) {
		if (fireEvents) {
			if (listener != null) {
				listener.ne(name, value, expires, domain, path, secure);
			}
			if (alternateListener != null) {
				alternateListener.DataRecord(name, value, expires, domain, path, secure);
			}
		}
		AddCookie(name, value, expires, domain, path, secure);
	}
	/// <summary>
	/// Hides intermediate 401s from listeners. With engine.E() at 1 (the digest code) the first 401
	/// is hidden and the second shown. At 4 or 5 (NTLM, negotiate) the first two are hidden and the
	/// third shown. Any other response is always shown, and the version, code and text are recorded
	/// either way.
	/// </summary>
	internal void NotifyResponseReceived(string version, int code, string text) {
		if (code == 401) {
			authAttempts++;
			if (engine.E() == 1) {
				if (authAttempts > 1) {
					fireEvents = true;
				} else {
					fireEvents = false;
				}
			} else if (engine.E() == 4 || engine.E() == 5) {
				if (authAttempts > 2) {
					fireEvents = true;
				} else {
					fireEvents = false;
				}
			} else {
				fireEvents = true;
			}
		} else {
			fireEvents = true;
		}
		if (fireEvents) {
			if (listener != null) {
				listener.UJ(version, code, text);
			}
			if (alternateListener != null) {
				alternateListener.DataLookup(version, code, text);
			}
		}
		this.httpVersion = version;
		statusCode = code;
		statusText = text;
	}
	/// <summary>
	/// Listener notice first, then logging and status checks for that direction.
	/// </summary>
	internal void NotifyRequestStage(int direction) {
		if (fireEvents) {
			if (listener != null) {
				listener.dK(direction);
			}
			if (alternateListener != null) {
				alternateListener.DataRetry(direction);
			}
		}
		OnTransferStart(direction);
	}
	/// <summary>
	/// Listener notice first, then the log flush and error message refresh in OnTransferEnd.
	/// </summary>
	internal void NotifyResponseEnd(int direction) {
		if (fireEvents) {
			if (listener != null) {
				listener.dL(direction);
			}
			if (alternateListener != null) {
				alternateListener.DataCancel(direction);
			}
		}
		OnTransferEnd(direction);
	}
	/// <summary>
	/// For the alternate listener's response chunks, the count comes from engine.EJ(). When that is
	/// 0 and a test file is configured, bytesTransferred is used instead. That same count then
	/// bounds what OnTransferData logs and passes to the error handler.
	/// </summary>
	internal void NotifyData(int direction, long bytesTransferred, int percentDone, byte[] data) {
		int count = data.Length;
		if (fireEvents && data.Length != 0) {
			if (listener != null) {
				listener.wv(direction, bytesTransferred, percentDone, data);
			}
			if (alternateListener != null) {
				if (direction == 1) {
					count = engine.EJ();
					if (count == 0 && !StringUtil2.Tk(this.settings.GetTestFile())) {
						count = (int)bytesTransferred;
					}
				}
				alternateListener.DataChunk(direction, data, 0, count);
			}
		}
		OnTransferData(direction, data, 0, count);
	}
	internal void NotifyAction(string action) {
		if (fireEvents) {
			if (listener != null) {
				listener.dT(action);
			}
			if (alternateListener != null) {
				alternateListener.DataRemove(action);
			}
		}
	}
	/// <summary>
	/// Unless the trust store's IsLogOpen holds or the certificate is already accepted,
	/// CertificateValidator decides accept[0], and an exception from it leaves accept[0] unchanged.
	/// Otherwise the existing decision is only logged. The trust store and the listeners then
	/// receive the same accept array.
	/// </summary>
	internal void ProcessResponse(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
		if (!sslValidator.IsLogOpen() && !accept[0]) {
			try {
				accept[0] = CertificateValidator.ValidateServerCertificate(this.settings.GetConnectionId(), this.settings.GetSslCertificate(), logger, certificate, accept[0]);
			} catch (Exception) {
			}
		} else {
			CertificateValidator.LogUserAuthorization(this.settings.GetConnectionId(), logger, this.settings.GetSslCertificate(), certificate, accept[0]);
		}
		sslValidator.WriteLog(logger, certificate, engine, accept);
		if (fireEvents) {
			if (listener != null) {
				listener.mp(certificate, subject, issuer, status, accept);
			}
			if (alternateListener != null) {
				alternateListener.DataBlock(certificate, subject, issuer, status, accept);
			}
		}
		this.serverCertificate = certificate;
		certificateIssuer = issuer;
		this.certificateSubject = subject;
	}
	/// <summary>
	/// Only messages whose source passes StringHelper.i against "Kerberos" are logged, at the level
	/// given by MapKerberosLogLevel.
	/// </summary>
	internal void LogKerberos(int level, string message, string source) {
		if (logger != null && source != null && StringHelper.i(source, "Kerberos")) {
			logger.Log(MapKerberosLogLevel(level), LogCategory.HttpKerberos.WithLabel(connectionId), message);
		}
	}
	/// <summary>
	/// The full boundary line including its leading "--". The Content-Type headers carry the same
	/// text without the dashes.
	/// </summary>
	private static byte[] BoundaryBytes = Encoding.ASCII.GetBytes("--####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####");
	/// <summary>
	/// Holds one direction's logged content in a fixed buffer. Format 1 dumps hex; otherwise the
	/// bytes are decoded with JS and logged as text.
	/// </summary>
	internal sealed class LogBuffer	{
		public int position;
		public int format;
		public LogCategory logModule;
		public void FlushLog(int level, EvdeFen.Sql.ILogger logger) {
			if (logger != null && logger.IsEnabled(level, logModule)) {
				TextBuilder2 text = new TextBuilder2();
				if (format == 1) {
					text.nwd(ToHex(buffer, 0, this.position));
				} else {
					text.nwd(StringUtil2.JS(buffer, 0, this.position));
				}
				logger.Log(level, logModule, text.ToString());
			}
		}
		public void LogBytes(int level, EvdeFen.Sql.ILogger logger, byte[] data, int offset, int count) {
			if (logger != null && logger.IsEnabled(level, logModule)) {
				TextBuilder2 text = new TextBuilder2();
				if (format == 1) {
					text.nwd(ToHex(data, offset, count));
				} else {
					text.nwd(StringUtil2.JS(data, offset, count));
				}
				logger.Log(level, logModule, text.ToString());
			}
		}
		public void AppendRawLog(int level, EvdeFen.Sql.ILogger logger, byte[] data, int offset, int count) {
			if (logger != null && logger.IsEnabled(level, logModule)) {
				TextBuilder2 text = new TextBuilder2();
				text.nwd(StringUtil2.JS(data, offset, count));
				logger.Log(level, logModule, text.ToString());
			}
		}
		/// <summary>
		/// Starts with CRLF, prints each byte as two uppercase hex digits and a space, and breaks
		/// the line after every 16 bytes: bytes 0x0A and 0xFF give "\r\n0A FF ". The third
		/// parameter is an end index, not a count.
		/// </summary>
		private string ToHex(byte[] data, int start, int end) {
			TextBuilder2 text = new TextBuilder2("\r\n");
			int index = start;
			int column = 0;
			for (; index < end; index++) {
				if (column >= 16) {
					text.nwd("\r\n");
					column = 0;
				}
				text.nwd(data[index].ToString("X02")).nwd(" ");
				column++;
			}
			return text.ToString();
		}
		/// <summary>
		/// 8192 bytes. Every reset replaces it with a new array of the same length.
		/// </summary>
		public byte[] buffer = new byte[8192];
	}
	private static byte[] redactedNotice = null;
	/// <summary>
	/// value is either a string or a byte array. Multipart parts mark byte values as base64, and
	/// both body builders pass them through EL.
	/// </summary>
	internal sealed class FormPart	{
		public string name;
		public object value;
		public FormPart(string name, object value) {
			this.name = name;
			this.value = value;
		}
	}
	}}

/*
 * Fills one mutable HttpRequestConfig from a ConnectionProperties2 bag and defines three helper
 * types used with it. Configure runs a fixed sequence of private Read steps, each calling the
 * public setters, so a later step can read fields an earlier step set, and any exception raised
 * anywhere in that sequence reaches the caller as a TimeParseException. Callers then read the
 * values through getters; BuildHeaders copies the custom headers and adds the standard ones to a
 * fresh ColumnIndex. ResponseValidationOptions converts a comma list of option names to flags and
 * back, PersistentConnectionSession drives one HttpDownloader across repeated transfers, and
 * NullTrustStore is the do-nothing IByteLogger that SetTrustStore substitutes for null.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DataAccess {

	/// <summary>
	/// An instance is filled either by the constructor that calls Configure or by the empty
	/// constructor followed by setters; any field no step touches keeps its initializer below. The
	/// collection fields are created once and their getters return the same objects, so a caller
	/// that changes a returned list or map changes this configuration.
	/// </summary>
	internal class HttpRequestConfig {

		private StreamWrapper stream;
		private StreamWrapper requestStream;
		private EvdeFen.Sql.ILogger logger;
		private IByteLogger trustStore;
		private string accept;
		private string authHeader;
		private string authType;
		private string acceptEncoding;
		private string connectionPoolKey;
		private string connectionId;
		private string protocolVersion;
		private string ifModifiedSince;
		private string kerberosSpn;
		private string kerberosRealm;
		private string kerberosKdc;
		private string kerberosServiceRealm;
		private string kerberosServiceKdc;
		private string kerberosToken;
		private string kerberosTicketCache;
		private string kerberosKeytabFile;
		private bool keepAlive;
		private string localHost;
		private string localFile;
		private string password;
		private string referer;
		private string sslCert;
		private string sslClientCert;
		private string sslClientCertPassword;
		private string sslClientCertSubject;
		private string sslClientCertType;
		/// <summary>
		/// Configure assigns this only while it is still null, so a URL set through SetUrl or a
		/// subclass before Configure runs is kept.
		/// </summary>
		protected internal string url;
		/// <summary>
		/// Set to true only by SetStream when it gets a non-null stream, and never set back to
		/// false in this class.
		/// </summary>
		private bool hasStream;
		private string user;
		private string userAgent;
		private bool encodeSensitivePostData;
		private bool encodeSensitiveAttributes;
		private bool hideRequest;
		private bool hideResponse;
		private bool basicAuthentication;
		private bool allowGetWithPostData;
		private string logFile;
		private string testFilePath;
		private bool testFileByteData;
		private ResponseValidationOptions responseValidation;
		private string errorMessageEncoding;
		private string proxyServer;
		private string proxyUser;
		private string proxyPassword;
		private string proxyAuthDomain;
		private string proxyAuthToken;
		private string proxyExceptions;
		private string firewallPassword;
		private int firewallPort;
		private string firewallServer;
		private string firewallType;
		private string firewallUser;
		/// <summary>
		/// Holds plain "Name=value" strings appended by ReadInternalConfig and AddInternalConfig.
		/// Nothing here clears it, so running Configure a second time on the same instance appends
		/// a second set of entries.
		/// </summary>
		private System.Collections.Generic.IList<string> internalConfig = new ItemList2<string>();
		private ItemList2<string> sensitiveUrlParams = new ItemList2<string>();
		private ItemList2<string> sensitiveResponseAttributes = new ItemList2<string>();
		private ItemList2<string> sensitiveHeaders = new ItemList2<string>();
		/// <summary>
		/// Holds only the custom headers from AddHeader; BuildHeaders adds Authorization,
		/// User-Agent and the other standard headers to a clone, so those never land in this index.
		/// </summary>
		private ColumnIndex requestHeaders = new ColumnIndex();
		private KeyValueMap<string, string> cookies = new KeyValueMap<string, string>();
		/// <summary>
		/// Maps a lowercased content type to a kind string. This class writes only "binary", and
		/// IsTextContentType treats any type missing from the map as text.
		/// </summary>
		private KeyValueMap<string, string> contentTypeKinds = new KeyValueMap<string, string>();
		private string charset = "utf-8";
		private string contentType = "application/x-www-form-urlencoded";
		/// <summary>
		/// The same literal is passed as the second argument in ReadAuthentication, so a change
		/// here needs the matching change there.
		/// </summary>
		private string kerberosEncryptionTypes = "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5";
		private bool kerberosUseTcp = true;
		private int defaultRedirectLimit = -1;
		private string httpMethod = "POST";
		/// <summary>
		/// ParseFollowRedirects maps "True" to 1 and "False" to 0; any other text goes through
		/// StringUtil.Kh with this field as the second argument.
		/// </summary>
		private int followRedirects = 1;
		private bool allowCompression = true;
		private bool allowRedirectCookies = true;
		private int timeout = 60;
		private int maxRetries = -1;
		private int transferDataLimit = 102400;
		private int inBufferSize = 262144;
		private int verbosity = -1;
		private ItemList<string> errorCodePaths = new ItemList<string>();
		private ItemList<string> errorMessagePaths = new ItemList<string>();
		private ItemList<FilterException> errorRetryRules = new ItemList<FilterException>();
		private string[] platformErrors = new string[0];
		private bool retryOnCommonError = true;
		private int[] retryStatusCodes = new int[0];
		private int[] keyNotFoundStatusCodes = new int[0];
		/// <summary>
		/// ReadProxySettings overwrites this with the result of v.dL for "proxy_auto" whatever that
		/// result is, null included, whereas proxySslType below keeps its "auto" initializer unless
		/// the lookup gives a non-null value.
		/// </summary>
		private string proxyAuto = "false";
		private int proxyPort = -1;
		private string proxySslType = "auto";

		/// <summary>
		/// Because this calls Configure, a bad setting makes the constructor itself throw
		/// TimeParseException, and no half-filled instance reaches the caller.
		/// </summary>
		public HttpRequestConfig(ConnectionProperties2 v, EvdeFen.Sql.ILogger u)
		{
			Configure(v, u);
		}

		/// <summary>
		/// Leaves every field at its initializer; trustStore stays null until SetTrustStore is
		/// called, since only Configure calls it indirectly.
		/// </summary>
		public HttpRequestConfig()
		{
		}

		/// <summary>
		/// Reads every setting from a and stores b as the logger. The order matters:
		/// ReadAuthentication must run before ReadLogging, which checks authType.
		/// ReadSslAndContentSettings must also run before anything that needs the trust store.
		/// </summary>
		public void Configure(ConnectionProperties2 a, EvdeFen.Sql.ILogger b)
		{
			// Every exception from the steps below is caught and rethrown as a TimeParseException
			// built from StringUtil.sw. This includes the UrlValidator results from ReadUrl and
			// SetProxyServer and the TimeParseExceptions the steps throw themselves, so callers
			// only ever see that one type from Configure.
			try {
				allowCompression = StringUtil.Id(a.dL(""), true);
				// The URL step is skipped when url is already set. A null or empty result from
				// ReadUrl also leaves url unchanged.
				if (this.url == null) {
					string e = ReadUrl(a);
					if (e != null && e.Length > 0) {
						SetUrl(e);
					}
				}
				connectionPoolKey = a.dL("connectionpoolkey");
				SetUserAgent(a.dL("useragent"));
				ReadHeadersAndCookies(a);
				ReadSslAndContentSettings(a);
				ReadAuthentication(a);
				SetLogger(b);
				ReadLogging(a);
				ReadRequestOptions(a);
				// The current timeout is passed as the second argument to StringUtil.Kh, so on a
				// first Configure that is the initializer value 60.
				SetTimeout(StringUtil.Kh(a.dL("timeout"), timeout));
				ReadProxySettings(a);
				ReadFirewallSettings(a);
				ReadInternalConfig(a);
			} catch (System.Exception i) {
				throw new TimeParseException(StringUtil.sw(i));
			}
		}

		/// <summary>
		/// Pairs header names with values and cookie names with values by index. The same index is
		/// used in both lists of a pair.
		/// </summary>
		private void ReadHeadersAndCookies(ConnectionProperties2 a)
		{
			if (a.ds("header:name") > 0) {
				int b = a.ds("header:name");
				int e = a.ds("header:value");
				// The bound is the smaller of the two a.ds results, so a name without a matching
				// value, or a value without a name, is dropped. For example, 3 names and 2 values
				// add only headers 0 and 1.
				for (int i = System.Math.Min(b, e), ho = 0; ho < i; ho++) {
					AddHeader(a.cQ("header:name", ho), a.cQ("header:value", ho));
				}
			}
			int j = a.ds("cookiename");
			// Unlike the header loop, this uses the larger of the two a.ds results. With 2 cookie
			// names and 3 values the loop runs for k = 0, 1, 2, and the cQ call for name index 2
			// is made on the shorter list.
			j = System.Math.Max(j, a.ds("cookievalue"));

			for (int k = 0; k < j; k++) {
				AddCookie(a.cQ("cookiename", k), a.cQ("cookievalue", k));
			}
		}

		/// <summary>
		/// Stores the TLS fields, asks SslComponentAccessor for a trust store, then sets the
		/// content and transfer options. It finishes by registering the fixed binary content types
		/// in contentTypeKinds.
		/// </summary>
		private void ReadSslAndContentSettings(ConnectionProperties2 a)
		{
			SetSslCert(a.dL("sslcert"));
			SetLocalHost(a.dL("localhost"));
			SetSslClientCert(a.dL("SSLClientCert"));
			SetSslClientCertPassword(a.dL("SSLClientCertPassword"));
			// An empty or missing SSLClientCertSubject becomes "*"; any other value is stored as
			// given.
			SetSslClientCertSubject(StringUtil.IsNullOrEmpty(a.dL("SSLClientCertSubject")) ? "*" : a.dL("SSLClientCertSubject"));
			SetSslClientCertType(a.dL("SSLClientCertType"));
			// A failure to build the trust store is rethrown with its own message first; Configure
			// then wraps that TimeParseException once more.
			try {
				SetTrustStore(SslComponentAccessor.ValidatorFor(a));
			} catch (System.Exception e) {
				throw new TimeParseException("Could not initialize platform trust store. Error: " + StringUtil.sw(e));
			}

			// The content type is only replaced when the setting is non-empty, so the
			// form-urlencoded initializer stays otherwise.
			if (!StringUtil.IsNullOrEmpty(a.dL("contenttype"))) {
				SetContentType(a.dL("contenttype"));
			}
			SetProtocolVersion(a.dL(""));
			SetTransferDataLimitText(a.dL("TransferDataLimit"));
			SetIfModifiedSince(a.dL("ifmodifiedsince"));
			// ParseFollowRedirects handles the "True"/"False" words before any numeric parsing, so
			// both spellings and numbers are accepted for this key.
			SetFollowRedirects(ParseFollowRedirects(a.dL("followredirects")));
			SetAccept(a.dL("accept"));
			SetReferer(a.dL("referer"));
			SetLocalFile(a.dL("localfile"));
			SetAcceptEncoding(a.dL("contentencoding"));
			// Both this line and the next pass the current field value as the second argument, so
			// on a first Configure these are the 262144 initializer and false.
			SetInBufferSize(StringUtil.Kh(a.dL("HttpInBufferSize"), inBufferSize));
			SetAllowGetWithPostData(StringUtil.Id(a.dL("AllowGETwithPostData"), allowGetWithPostData));
			// AddBinaryContentType lowercases each entry, so lookups through IsTextContentType
			// match whatever case a response uses. Each Configure call re-registers the same keys.
			string[] c = new string[]{"application/x-protobuf", "application/grpc", "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "application/vnd.openxmlformats-officedocument.spreadsheetml.document", "application/vnd.openxmlformats-officedocument.presentationml.document", "application/octet-stream", "application/x-thrift", "application/zip", "application/x-zip-compressed", "application/x-gzip", "application/x-tar"};
			for (int j = 0; j < c.Length; j++) {
				AddBinaryContentType(c[j]);
			}
		}

		/// <summary>
		/// Stores the user, password and authentication strings, then the Kerberos settings. When
		/// the "kerberosEncryptionTypes" setting is missing, StringUtil.II gets the same default
		/// list as the field initializer.
		/// </summary>
		private void ReadAuthentication(ConnectionProperties2 a)
		{
			SetUser(a.dL("user"));
			SetPassword(a.dL("password"));
			SetAuthType(a.dL(""));
			SetBasicAuthentication(StringUtil.Id(a.dL(""), false));
			if (!StringUtil.IsNullOrEmpty(a.dL(""))) {
				SetAuthHeader("Basic " + StringUtil.Mw(a.dL("user") + ":" + a.dL("password")));
			}
			else {
				SetAuthHeader(a.dL("authentication"));
			}
			SetKerberosSpn(a.dL("kerberosspn"));
			SetKerberosRealm(a.dL("kerberosrealm"));
			SetKerberosKdc(a.dL("kerberoskdc"));
			SetKerberosServiceRealm(a.dL("kerberosservicerealm"));
			SetKerberosServiceKdc(a.dL("kerberosservicekdc"));
			SetKerberosToken(a.dL("kerberostoken"));
			SetKerberosTicketCache(a.dL("kerberosTicketCache"));
			SetKerberosKeytabFile(a.dL("kerberosKeytabFile"));
			SetKerberosEncryptionTypes(StringUtil.II(a.dL("kerberosEncryptionTypes"), "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5"));
			SetKerberosUseTcp(StringUtil.KT(a.dL("kerberosUseTCP"), true));
		}

		/// <summary>
		/// Nothing in this block runs unless the "verbosity" setting is non-empty. Without it, the
		/// log file, hide flags, connection id and sensitive lists keep whatever they held before.
		/// </summary>
		private void ReadLogging(ConnectionProperties2 a)
		{
			if (!StringUtil.IsNullOrEmpty(a.dL("verbosity"))) {
				SetLogFile(a.dL("logfile"));
				SetVerbosity(a.dL("verbosity"));
				SetHideRequest(StringUtil.Id(a.dL("hidingrequest"), false));
				SetHideResponse(StringUtil.Id(a.dL("hidingresponse"), false));
				SetConnectionId(a.dL("connectionid"));
				string str = a.dL("sensitiveurlparams");
				if (!StringUtil.IsNullOrEmpty(str)) {
					SetSensitiveUrlParams(str);
					// This relies on authType having been set by ReadAuthentication earlier in
					// Configure; called before it, authType would still be null and the test would
					// be skipped.
					if (this.authType != null && StringUtil.Iq(this.authType, "basic")) {
						// The add comes after SetSensitiveUrlParams because that setter replaces
						// the whole list object; adding first would lose the entry.
						sensitiveUrlParams.Add("Authorization");
					}
				}
				string str2 = a.dL("sensitiveresponseattributes");
				if (!StringUtil.IsNullOrEmpty(str2)) {
					SetSensitiveResponseAttributes(str2);
				}
			}
		}

		/// <summary>
		/// Applies request-level options. When "attachfile" is set, a file is opened, so a missing
		/// file ends Configure with a TimeParseException.
		/// </summary>
		private void ReadRequestOptions(ConnectionProperties2 a) {
			if (!StringUtil.IsNullOrEmpty(a.dL("attachfile"))) {
				OpenLocalFile(a.dL("attachfile"));
			}
			if (!StringUtil.IsNullOrEmpty(a.dL("charset"))) {
				SetCharset(a.dL("charset"));
			}
			// These keys are applied only when non-empty, so an absent key leaves
			// retryOnCommonError at its current value (true by default) instead of resetting it.
			if (!StringUtil.IsNullOrEmpty(a.dL("retryoncommonerror"))) {
				SetRetryOnCommonError(StringUtil.Id(a.dL("retryoncommonerror"), true));
			}

			if (!StringUtil.IsNullOrEmpty(a.dL("platformerrors"))) {
				// The StringUtil.YI result is copied element by element into a new array of the
				// same length, replacing the empty array the field starts with.
				string[] array = StringUtil.YI(a.dL("platformerrors"), true);
				this.platformErrors = new string[array.Length];
				for (int i = 0; i < this.platformErrors.Length; i++) {
					this.platformErrors[i] = array[i];
				}
			}
			// Retry status codes, error paths and retry rules are read here. ReadRetryOptions is
			// public, so it can also be called on its own later, and its list fields then grow.
			ReadRetryOptions(a);
			if (!StringUtil.IsNullOrEmpty(a.dL("encodingsensitiveattributes"))) {
				SetEncodeSensitiveAttributes(StringUtil.Id(a.dL("encodingsensitiveattributes"), false));
			}
			if (!StringUtil.IsNullOrEmpty(a.dL("encodingsensitivepostdata"))) {
				SetEncodeSensitivePostData(StringUtil.Id(a.dL("encodingsensitivepostdata"), false));
			}

			testFilePath = a.dL("");
			// The current testFileByteData is passed as the second argument, so without a value
			// for the key it stays false on first Configure.
			testFileByteData = StringUtil.Id(a.dL("__httpTestFileIsByteData"), testFileByteData);

			string str = a.dL("");
			string str2 = a.dL("");
			string str3 = a.dL("");
			if (!StringUtil.IsNullOrEmpty(str)) {
				this.responseValidation = ResponseValidationOptions.Parse(str, str3, str2);
			}
		}

		/// <summary>
		/// SetProxyServer validates its value and can throw; every other proxy field is assigned
		/// directly.
		/// </summary>
		private void ReadProxySettings(ConnectionProperties2 v) {
			SetProxyServer(v.dL("proxy_server"));
			proxyAuto = v.dL("proxy_auto");
			// StringUtil.Kh gets 0 here, not the field's -1 initializer, so after Configure the
			// port holds whatever Kh returns for that pair.
			proxyPort = StringUtil.Kh(v.dL("proxy_port"), 0);
			proxyUser = v.dL("proxy_user");
			proxyPassword = v.dL("proxy_password");
			// proxySslType is only replaced when the lookup gives non-null, so "auto" survives a
			// missing key.
			if (v.dL("proxy_ssltype") != null) {
				proxySslType = v.dL("proxy_ssltype");
			}
			proxyAuthToken = v.dL("proxy_authtoken");
			proxyAuthDomain = v.dL("");
			proxyExceptions = v.dL("proxy_exceptions");
		}

		/// <summary>
		/// Every firewall field is overwritten on each call; for firewall_type StringUtil.II is
		/// given the empty string as its second argument.
		/// </summary>
		private void ReadFirewallSettings(ConnectionProperties2 a) {
			firewallServer = a.dL("firewall_server");
			firewallPort = StringUtil.Kh(a.dL("firewall_port"), 0);
			firewallUser = a.dL("firewall_user");
			firewallPassword = a.dL("firewall_password");
			firewallType = StringUtil.II(a.dL("firewall_type"), "");
		}

		/// <summary>
		/// Appends internal-config entries: first the raw "internalconfig" list in index order,
		/// then flag-style entries built from the named settings. The strings written here are the
		/// ones HasSecurityApiFlag and HasInternalConfig later test for.
		/// </summary>
		private void ReadInternalConfig(ConnectionProperties2 a) {
			if (a.ds("internalconfig") > 0) {
				for (int i = a.ds("internalconfig"), ho = 0; ho < i; ho++) {
					AddInternalConfig(a.cQ("internalconfig", ho));
				}
			}
			string recordToFile = a.dL("recordtofile");
			if (!StringUtil.IsNullOrEmpty(recordToFile)) {
				AddInternalConfig("RecordToFile=\"" + recordToFile + "\"");
			}
			// Internal and managed security are exclusive: when both settings are true, only
			// "UseInternalSecurityAPI=true" is added.
			if (StringUtil.Id(a.dL("UseInternalSecurityAPI"), false)) {
				AddInternalConfig("UseInternalSecurityAPI=true");
			} else if (StringUtil.Id(a.dL("UseManagedSecurityAPI"), false)) {
				AddInternalConfig("UseManagedSecurityAPI=true");
			}
			if (StringUtil.Id(a.dL("UsePlatformHTTP"), false)) {
				AddInternalConfig("UsePlatformHTTPClient=true");
			}
			if (!StringUtil.IsNullOrEmpty(a.dL("SSLEnabledProtocols"))) {
				AddInternalConfig("SSLEnabledProtocols=" + a.dL("SSLEnabledProtocols"));
			}
			if (StringUtil.Id(a.dL("PreAuthenticate"), false)) {
				AddInternalConfig("PreAuthenticate=true");
			}
			if (!StringUtil.IsNullOrEmpty(a.dL("PostDataAfterNegotiate"))) {
				// bool.ToString yields "True" or "False", so the entry reads, for example,
				// "PostDataAfterNegotiate=True", with a capital letter.
				AddInternalConfig("PostDataAfterNegotiate=" + StringUtil.Id(a.dL("PostDataAfterNegotiate"), true).ToString());
			}
			// This entry is added on every call, so after Configure internalConfig is never empty
			// and ends with "AlwaysFireStartTransfer=True" or "AlwaysFireStartTransfer=False".
			AddInternalConfig("AlwaysFireStartTransfer=" + StringUtil.Id(a.dL("AlwaysFireStartTransfer"), true).ToString());
		}

		public string GetAccept() {
			return accept;
		}

		public void SetAccept(string value) {
			accept = value;
		}

		public StreamWrapper GetResponseStream() {
			return this.stream;
		}

		/// <summary>
		/// Any exception from opening the file is replaced by a TimeParseException with a fixed
		/// message, so the path and the original cause do not reach the caller.
		/// </summary>
		public void OpenLocalFile(string str) {
			try {
				SetStream(new FileReadStream(str));
			}
			catch (System.Exception) {
				throw new TimeParseException("Unable to open the file.");
			}
		}

		/// <summary>
		/// A null argument is ignored, keeping any earlier stream and hasStream as they were.
		/// </summary>
		public void SetStream(System.IO.Stream str) {
			if (str != null) {
				// The argument is cast to StreamWrapper, so a plain Stream of another type throws
				// InvalidCastException and leaves the fields unchanged.
				this.stream = (StreamWrapper)str;
				this.hasStream = true;
			}
		}

		public string GetAuthType() {
			return authType;
		}

		public void SetAuthType(string value) {
			authType = value;
		}

		public string GetAuthHeader() {
			return authHeader;
		}

		public void SetAuthHeader(string value) {
			authHeader = value;
		}

		public string GetCharset() {
			return charset;
		}

		public void SetCharset(string value) {
			charset = value;
		}

		public KeyValueMap<string, string> GetCookies() {
			return cookies;
		}

		public void AddCookie(string name, string value) {
			cookies.x(name, value);
		}

		/// <summary>
		/// The type is lowercased before being stored, so a null argument throws
		/// NullReferenceException.
		/// </summary>
		public void AddBinaryContentType(string str) {
			contentTypeKinds.x(str.ToLower(), "binary");
		}

		/// <summary>
		/// Returns true for null or empty input. Otherwise it lowercases the type and takes element
		/// 0 of StringUtil.Cr with ";" as the key. It returns true unless the map holds that key
		/// with a value other than "text", so a type registered by AddBinaryContentType yields
		/// false and an unknown type yields true.
		/// </summary>
		public bool IsTextContentType(string str) {
			if (StringUtil.IsNullOrEmpty(str)) {
				return true;
			}
			str = StringUtil.Cr(str.ToLower(), true, ";")[0];
			return !contentTypeKinds.ContainsKey(str) || contentTypeKinds.J(str).Equals("text");
		}

		public System.Collections.Generic.IList<string> GetInternalConfig() {
			return internalConfig;
		}

		public void AddInternalConfig(string str) {
			internalConfig.Add(str);
		}

		/// <summary>
		/// Checks every entry and returns true on the first one matching either security flag
		/// string that ReadInternalConfig writes; an empty list gives false.
		/// </summary>
		public bool HasSecurityApiFlag() {
			for (int i = 0; i < internalConfig.Count; i++) {
				string str = internalConfig[i];
				if (StringUtil.Iq(str, "UseInternalSecurityAPI=true")) {
					return true;
				}
				if (StringUtil.Iq(str, "UseManagedSecurityAPI=true")) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Each whole entry is compared with a through StringUtil.Iq, so for flag entries the
		/// caller passes the full text, such as "PreAuthenticate=true", not just the name.
		/// </summary>
		public bool HasInternalConfig(string a) {
			for (int i = 0; i < internalConfig.Count; i++) {
				if (StringUtil.Iq(internalConfig[i], a)) {
					return true;
				}
			}
			return false;
		}

		public string GetConnectionId() {
			return this.connectionId;
		}

		public void SetConnectionId(string value) {
			this.connectionId = value;
		}

		public string GetConnectionPoolKey() {
			return this.connectionPoolKey;
		}

		public void SetConnectionPoolKey(string value) {
			this.connectionPoolKey = value;
		}

		public string GetAcceptEncoding() {
			return acceptEncoding;
		}

		public void SetAcceptEncoding(string value) {
			acceptEncoding = value;
		}

		public string GetContentType() {
			return contentType;
		}

		public void SetContentType(string value) {
			contentType = value;
		}

		public string GetHttpMethod() {
			return httpMethod;
		}

		public bool IsEncodeSensitivePostData() {
			return encodeSensitivePostData;
		}

		public void SetEncodeSensitivePostData(bool value) {
			encodeSensitivePostData = value;
		}

		public void SetEncodeSensitiveAttributes(bool value) {
			encodeSensitiveAttributes = value;
		}

		public bool IsEncodeSensitiveAttributes() {
			return encodeSensitiveAttributes;
		}

		/// <summary>
		/// Reads the status-code lists, the error-message encoding and the error path lists, then
		/// builds one FilterException rule per "errorretrypath" entry. The code arrays are replaced
		/// when their key is non-empty, but the three lists are only appended to.
		/// </summary>
		public void ReadRetryOptions(ConnectionProperties2 a) {
			if (!StringUtil.IsNullOrEmpty(a.dL("retrystatuscodes"))) {
				string[] codes = StringUtil.YI(a.dL("retrystatuscodes"), true);
				retryStatusCodes = new int[codes.Length];
				for (int i = 0; i < codes.Length; i++) {
					// Each element of the comma list goes through StringUtil.aM, and the new array
					// has exactly as many slots as the list has elements.
					retryStatusCodes[i] = StringUtil.aM(codes[i]);
				}
			}
			if (!StringUtil.IsNullOrEmpty(a.dL("keynotfoundstatuscodes"))) {
				string[] codes = StringUtil.YI(a.dL("keynotfoundstatuscodes"), true);
				keyNotFoundStatusCodes = new int[codes.Length];
				for (int i = 0; i < codes.Length; i++) {
					keyNotFoundStatusCodes[i] = StringUtil.aM(codes[i]);
				}
			}
			if (!StringUtil.IsNullOrEmpty(a.dL("errormessageencoding"))) {
				SetErrorMessageEncoding(a.dL("errormessageencoding"));
			}
			// A result of zero or less skips the loop, leaving errorCodePaths as it was.
			int count = a.ds("errorcodepath");
			if (count > 0) {
				for (int i = 0; i < count; i++) {
					errorCodePaths.Add(a.cQ("errorcodepath", i));
				}
			}
			count = a.ds("errormessagepath");
			if (count > 0) {
				for (int i = 0; i < count; i++) {
					errorMessagePaths.Add(a.cQ("errormessagepath", i));
				}
			}
			count = a.ds("errorretrypath");
			if (count > 0) {
				string match = "EQUALS";
				// A single match mode is chosen for all rules: "CONTAINS" only when "retrymatch"
				// passes the StringUtil.Iq test against it, otherwise "EQUALS".
				if (!StringUtil.IsNullOrEmpty(a.dL("retrymatch")) && StringUtil.Iq(a.dL("retrymatch"), "CONTAINS")) {
					match = "CONTAINS";
				}
				for (int i = 0; i < count; i++) {
					FilterException rule = new FilterException("");
					rule.SetValue(a.cQ("errorretrypath", i));
					rule.SetColumnName(a.cQ("errorretryvalue", i));
					// The optional per-rule lists are bounds-checked against i, so they may be
					// shorter than the path list. For example, with 3 paths and 1 max-retries
					// value, only rule 0 gets SetCode and rules 1 and 2 keep FilterException's own
					// value.
					if (a.ds("errormaxreqretries") > i) {
						rule.SetCode(StringUtil.Kh(a.cQ("errormaxreqretries", i), -1));
					}
					if (a.ds("errorretrywaittime") > i) {
						rule.SetPosition(StringUtil.Kh(a.cQ("errorretrywaittime", i), -1));
					}
					rule.SetOperator(match);
					errorRetryRules.Add(rule);
				}
			}
		}

		public ItemList<string> GetErrorCodePaths() {
			return errorCodePaths;
		}

		public string GetErrorMessageEncoding() {
			return errorMessageEncoding;
		}

		public void SetErrorMessageEncoding(string value) {
			errorMessageEncoding = value;
		}

		public ItemList<string> GetErrorMessagePaths() {
			return errorMessagePaths;
		}

		public string GetFirewallPassword() {
			return firewallPassword;
		}

		public void SetFirewallPassword(string value) {
			firewallPassword = value;
		}

		public int GetFirewallPort() {
			return firewallPort;
		}

		public void SetFirewallPort(int value) {
			firewallPort = value;
		}

		public string GetFirewallServer() {
			return firewallServer;
		}

		public void SetFirewallServer(string value) {
			firewallServer = value;
		}

		public string GetFirewallType() {
			return firewallType;
		}

		public void SetFirewallType(string value) {
			firewallType = value;
		}

		public string GetFirewallUser() {
			return firewallUser;
		}

		public void SetFirewallUser(string value) {
			firewallUser = value;
		}

		public ColumnIndex GetRequestHeaders() {
			return requestHeaders;
		}

		/// <summary>
		/// Returns a new ColumnIndex on each call: a clone of requestHeaders plus each standard
		/// header whose source value is non-empty. The stored custom headers are never changed by
		/// this.
		/// </summary>
		public ColumnIndex BuildHeaders() {
			// Cloning means repeated calls do not pile standard headers into requestHeaders. When
			// a custom header has the same name as a standard one, ColumnIndex.Y decides which
			// value stays, because the standard value is written after the clone.
			ColumnIndex headers = (ColumnIndex)requestHeaders.Clone();
			if (!StringUtil.IsNullOrEmpty(GetAuthHeader())) {
				headers.Y("Authorization", GetAuthHeader());
			}
			if (!StringUtil.IsNullOrEmpty(GetUserAgent())) {
				headers.Y("User-Agent", GetUserAgent());
			}
			if (!StringUtil.IsNullOrEmpty(GetAccept())) {
				headers.Y("Accept", GetAccept());
			}
			if (!StringUtil.IsNullOrEmpty(GetAcceptEncoding())) {
				headers.Y("Accept-Encoding", GetAcceptEncoding());
			}
			if (!StringUtil.IsNullOrEmpty(GetContentType())) {
				headers.Y("Content-Type", GetContentType());
			}
			if (!StringUtil.IsNullOrEmpty(GetIfModifiedSince())) {
				headers.Y("If-Modified-Since", GetIfModifiedSince());
			}
			if (!StringUtil.IsNullOrEmpty(GetReferer())) {
				headers.Y("Referer", GetReferer());
			}
			return headers;
		}

		/// <summary>
		/// Looks only at the custom headers, not the standard ones BuildHeaders adds, and returns
		/// null for a name that is not present.
		/// </summary>
		public string GetHeader(string name) {
			if (requestHeaders.ContainsKey(name)) {
				return (string)requestHeaders.T(name);
			}
			return null;
		}

		public void AddHeader(string name, string value) {
			requestHeaders.Y(name, value);
		}

		public int GetFollowRedirects() {
			return followRedirects;
		}

		public void SetFollowRedirects(int value) {
			followRedirects = value;
		}

		public bool IsHideRequest() {
			return hideRequest;
		}

		public void SetHideRequest(bool value) {
			hideRequest = value;
		}

		public bool IsHideResponse() {
			return hideResponse;
		}

		public void SetHideResponse(bool value) {
			hideResponse = value;
		}

		public string GetTestFilePath() {
			return testFilePath;
		}

		public void SetTestFilePath(string value) {
			testFilePath = value;
		}

		public bool IsTestFileByteData() {
			return testFileByteData;
		}

		public void SetTestFileByteData(bool value) {
			testFileByteData = value;
		}

		public string GetProtocolVersion() {
			return protocolVersion;
		}

		/// <summary>
		/// Null or empty gives "1.1". "1" and "1.0" both give "1.0". "1.1" and "2.0" are kept as
		/// they are, and any other text throws TimeParseException. Matching is exact, so "2" or
		/// "1.1 " is rejected.
		/// </summary>
		public void SetProtocolVersion(string value) {
			if (!StringUtil.IsNullOrEmpty(value)) {
				string str = value;
				if (str.Equals("1.0") || str.Equals("1")) {
					protocolVersion = "1.0";
					return;
				}
				if (str.Equals("1.1")) {
					protocolVersion = "1.1";
					return;
				}
				if (str.Equals("2.0")) {
					protocolVersion = "2.0";
					return;
				}
				throw new TimeParseException("Unknown HTTP Protocol version: " + str);
			}
			protocolVersion = "1.1";
		}

		public string GetIfModifiedSince() {
			return ifModifiedSince;
		}

		public void SetIfModifiedSince(string value) {
			ifModifiedSince = value;
		}

		public bool IsBasicAuthentication() {
			return basicAuthentication;
		}

		public void SetBasicAuthentication(bool value) {
			basicAuthentication = value;
		}

		public bool GetAllowGetWithPostData() {
			return allowGetWithPostData;
		}

		public void SetAllowGetWithPostData(bool value) {
			allowGetWithPostData = value;
		}

		public string GetKerberosSpn() {
			return kerberosSpn;
		}

		public void SetKerberosSpn(string value) {
			kerberosSpn = value;
		}

		public string GetKerberosRealm() {
			return kerberosRealm;
		}

		public void SetKerberosRealm(string value) {
			kerberosRealm = value;
		}

		public string GetKerberosKdc() {
			return kerberosKdc;
		}

		public void SetKerberosKdc(string value) {
			kerberosKdc = value;
		}

		public string GetKerberosServiceRealm() {
			return kerberosServiceRealm;
		}

		public void SetKerberosServiceRealm(string value) {
			kerberosServiceRealm = value;
		}

		public string GetKerberosServiceKdc() {
			return kerberosServiceKdc;
		}

		public void SetKerberosServiceKdc(string value) {
			kerberosServiceKdc = value;
		}

		public string GetKerberosToken() {
			return kerberosToken;
		}

		public void SetKerberosToken(string value) {
			kerberosToken = value;
		}

		public string GetKerberosTicketCache() {
			return kerberosTicketCache;
		}

		public void SetKerberosTicketCache(string value) {
			kerberosTicketCache = value;
		}

		public string GetKerberosKeytabFile() {
			return kerberosKeytabFile;
		}

		public void SetKerberosKeytabFile(string value) {
			kerberosKeytabFile = value;
		}

		public string GetKerberosEncryptionTypes() {
			return kerberosEncryptionTypes;
		}

		public void SetKerberosEncryptionTypes(string value) {
			kerberosEncryptionTypes = value;
		}

		public bool IsKerberosUseTcp() {
			return this.kerberosUseTcp;
		}

		public void SetKerberosUseTcp(bool value) {
			this.kerberosUseTcp = value;
		}

		public bool IsKeepAliveEnabled() {
			return keepAlive;
		}

		public int[] GetKeyNotFoundStatusCodes() {
			return keyNotFoundStatusCodes;
		}

		public void SetKeyNotFoundStatusCodes(int[] value) {
			keyNotFoundStatusCodes = value;
		}

		public string GetLocalFile() {
			return localFile;
		}

		public void SetLocalFile(string value) {
			localFile = value;
		}

		public StreamWrapper GetRequestStream() {
			return this.requestStream;
		}

		public string GetLocalHost() {
			return localHost;
		}

		public void SetLocalHost(string value) {
			localHost = value;
		}

		public EvdeFen.Sql.ILogger GetLogger() {
			return logger;
		}

		public void SetLogger(EvdeFen.Sql.ILogger value) {
			logger = value;
		}

		public IByteLogger GetTrustStore() {
			return trustStore;
		}

		/// <summary>
		/// Null is replaced by NullTrustStore.Instance, so once this has run GetTrustStore never
		/// returns null.
		/// </summary>
		public void SetTrustStore(IByteLogger value) {
			if (value == null) {
				value = NullTrustStore.Instance;
			}
			trustStore = value;
		}

		public void SetLogFile(string value) {
			logFile = value;
		}

		public ResponseValidationOptions GetResponseValidation() {
			return responseValidation;
		}

		public void SetResponseValidation(ResponseValidationOptions value) {
			responseValidation = value;
		}

		public string GetPassword() {
			return this.password;
		}

		public void SetPassword(string value) {
			this.password = value;
		}

		public string GetProxyAuto() {
			return proxyAuto;
		}

		public void SetProxyAuto(string value) {
			proxyAuto = value;
		}

		public string GetProxyAuthDomain() {
			return proxyAuthDomain;
		}

		public void SetProxyAuthDomain(string value) {
			proxyAuthDomain = value;
		}

		public string GetProxyAuthToken() {
			return proxyAuthToken;
		}

		public string GetProxyExceptions() {
			return proxyExceptions;
		}

		public void SetProxyExceptions(string value) {
			proxyExceptions = value;
		}

		public string GetProxyPassword() {
			return proxyPassword;
		}

		public void SetProxyPassword(string value) {
			proxyPassword = value;
		}

		public int GetProxyPort() {
			return proxyPort;
		}

		public void SetProxyPort(int value) {
			proxyPort = value;
		}

		public string GetProxyServer() {
			return proxyServer;
		}

		public void SetProxyServer(string value) {
			if (!StringUtil.IsNullOrEmpty(value)) {
				if (StringUtil.CS(value, "http://", true)) {
					throw UrlValidator.CreateResult("HttpException", "The ProxyServer property is invalid. Please remove http:// from the value.", System.Array.Empty<object>());
				}
				if (StringUtil.CS(value, "https://", true)) {
					throw UrlValidator.CreateResult("HttpException", "The ProxyServer property is invalid. Please remove https:// from the value.", System.Array.Empty<object>());
				}
				// Only the text after the last colon is tested, so an earlier colon elsewhere in
				// the value does not trigger this check by itself.
				if (StringUtil.CQ(value, ":", true) && StringUtil.sp(StringSlicer.T(value, value.LastIndexOf(":") + 1))) {
					throw UrlValidator.CreateResult("HttpException", "The ProxyServer property is invalid. Please remove the port from the value.", System.Array.Empty<object>());
				}
			}
			proxyServer = value;
		}

		public string GetProxySslType() {
			return proxySslType;
		}

		public void SetProxySslType(string value) {
			proxySslType = value;
		}

		public string GetProxyUser() {
			return proxyUser;
		}

		public void SetProxyUser(string value) {
			proxyUser = value;
		}

		public string GetReferer() {
			return referer;
		}

		public void SetReferer(string value) {
			referer = value;
		}

		public bool GetRetryOnCommonError() {
			return retryOnCommonError;
		}

		public void SetRetryOnCommonError(bool value) {
			retryOnCommonError = value;
		}

		public ItemList<FilterException> GetErrorRetryRules() {
			return errorRetryRules;
		}

		public string[] GetPlatformErrors() {
			return platformErrors;
		}

		public void SetPlatformErrors(string[] value) {
			platformErrors = value;
		}

		public int[] GetRetryStatusCodes() {
			return retryStatusCodes;
		}

		public void SetRetryStatusCodes(int[] value) {
			retryStatusCodes = value;
		}

		/// <summary>
		/// StringUtil.MO builds a new list, so any entries added earlier, such as the
		/// "Authorization" entry from ReadLogging, are lost when this is called again.
		/// </summary>
		public void SetSensitiveUrlParams(string value) {
			sensitiveUrlParams = StringUtil.MO(StringUtil.YI(value, true));
		}

		public ItemList2<string> GetSensitiveUrlParams() {
			return sensitiveUrlParams;
		}

		public void SetSensitiveResponseAttributes(string value) {
			this.sensitiveResponseAttributes = StringUtil.MO(StringUtil.YI(value, true));
		}

		public ItemList2<string> GetSensitiveResponseAttributes() {
			return this.sensitiveResponseAttributes;
		}

		public ItemList2<string> GetSensitiveHeaders() {
			return sensitiveHeaders;
		}

		public string GetSslCert() {
			return sslCert;
		}

		public void SetSslCert(string value) {
			sslCert = value;
		}

		public string GetSslClientCert() {
			return sslClientCert;
		}

		public void SetSslClientCert(string value) {
			sslClientCert = value;
		}

		public string GetSslClientCertPassword() {
			return sslClientCertPassword;
		}

		public void SetSslClientCertPassword(string value) {
			sslClientCertPassword = value;
		}

		public string GetSslClientCertSubject() {
			return sslClientCertSubject;
		}

		public void SetSslClientCertSubject(string value) {
			sslClientCertSubject = value;
		}

		public string GetSslClientCertType() {
			return sslClientCertType;
		}

		public int GetDefaultRedirectLimit() {
			return defaultRedirectLimit;
		}

		public void SetSslClientCertType(string value) {
			sslClientCertType = value;
		}

		public int GetTransferDataLimit() {
			return transferDataLimit;
		}

		/// <summary>
		/// The current limit is passed as the second argument to StringUtil.Kh, so it is 102400 on
		/// a fresh instance.
		/// </summary>
		public void SetTransferDataLimitText(string value) {
			SetTransferDataLimit(StringUtil.Kh(value, transferDataLimit));
		}

		public void SetTransferDataLimit(int num) {
			transferDataLimit = num;
		}

		public int GetInBufferSize() {
			return inBufferSize;
		}

		public void SetInBufferSize(int num) {
			inBufferSize = num;
		}

		public int GetTimeout() {
			return timeout;
		}

		public void SetTimeout(int value) {
			timeout = value;
		}

		public int GetMaxRetries() {
			return maxRetries;
		}

		public string GetUrl() {
			return url;
		}

		public void SetUrl(string value) {
			url = value;
		}

		public bool HasStream() {
			return hasStream;
		}

		public string GetUser() {
			return user;
		}

		public void SetUser(string value) {
			user = value;
		}

		public string GetUserAgent() {
			return userAgent;
		}

		public void SetUserAgent(string value) {
			userAgent = value;
		}

		public bool GetAllowCompression() {
			return allowCompression;
		}

		public void SetAllowCompression(bool value) {
			allowCompression = value;
		}

		public bool GetAllowRedirectCookies() {
			return allowRedirectCookies;
		}

		public void SetVerbosity(string value) {
			verbosity = StringUtil.Kh(value, 1);
		}

		private string ReadUrl(ConnectionProperties2 a) {
			string str = a.dL("url");
			if (str != null && !str.ToLower().StartsWith("http://") && !str.ToLower().StartsWith("https://")) {
				throw UrlValidator.CreateResult("HttpException", "The url must begin with http:// or https://", System.Array.Empty<object>());
			}
			return str;
		}

		/// <summary>
		/// The word checks come first: "True" gives 1 and "False" gives 0. Any other value goes
		/// through StringUtil.Kh with the current followRedirects as the second argument.
		/// </summary>
		private int ParseFollowRedirects(string value) {
			if (StringUtil.Iq(value, "True")) {
				return 1;
			}
			if (StringUtil.Iq(value, "False")) {
				return 0;
			}
			return StringUtil.Kh(value, followRedirects);
		}
	}

	/// <summary>
	/// Plain public fields with no checks. Parse sets the flags from option names, and ToString
	/// writes them back in a fixed order.
	/// </summary>
	internal class ResponseValidationOptions
	{
		public System.Nullable<bool> expectSuccess;
		public System.Nullable<bool> expectFailure;
		public bool validateStatusCode;
		public bool responseHeadersCheck;
		public bool requestHeadersCheck;
		public bool checkResponseLines;
		public bool checkRequestLines;
		public bool checkUrl;
		public bool checkHttpMethod;
		public bool caseSensitive;
		public bool ignoreOrder;
		public bool validateRequestHeaders;
		public bool encodeRequest;
		public bool encodeResponse;
		public bool resetConnection;
		public bool interrupted;
		public string skipHeaders;
		public string skipUrlParameters;
		public string skipRequestElements;
		public string lineSeparator;
		public string httpTestFile;
		public string testFileSource;
		public string sourceUrl;
		public string testFileKey;
		public string testFileLabel;
		public ByteBuffer extraOptions = new ByteBuffer();

		public ResponseValidationOptions()
		{
		}

		/// <summary>
		/// str is kept as httpTestFile and also checked by ContentInspector to choose the line
		/// separator; str2 is stored as testFileSource; str3 holds the comma list of option names.
		/// An empty str3 enables only the request-line and response-line checks.
		/// </summary>
		public static ResponseValidationOptions Parse(string str, string str2, string str3)
		{
			string str4 = null;
			ResponseValidationOptions options = new ResponseValidationOptions();

			// str4 is computed only when Xtt returns true. The next test checks xm first, and the
			// && stops before str4 is touched, so a null str4 is never dereferenced.
			bool xm = new ContentInspector(str).Xtt();
			if (xm) {
				str4 = StringUtil.b(str, "utf-8");
			}
			// "\n" is chosen only when the converted text has a bare newline and no CRLF at all; a
			// mix of both keeps "\r\n".
			options.lineSeparator = "\r\n";
			if (xm && !str4.Contains("\r\n") && str4.Contains("\n")) {
				options.lineSeparator = "\n";
			}
			options.httpTestFile = str;
			options.testFileSource = str2;
			if (StringUtil.IsNullOrEmpty(str3)) {
				options.checkRequestLines = true;
				options.checkResponseLines = true;
				return options;
			}

			// Each token is tested in the order below and the first match wins; a token that
			// matches nothing is ignored.
			string[] strs = StringUtil.Yd(str3, ",");
			for (int i = 0; i < strs.Length; i++) {
				string str5 = strs[i];
				if (StringUtil.Iq(str5, "StatusCode")) {
					options.validateStatusCode = true;
				} else if (StringUtil.Iq(str5, "RequestHeaders")) {
					options.requestHeadersCheck = true;
				} else if (StringUtil.Iq(str5, "ResponseHeaders")) {
					options.responseHeadersCheck = true;
				} else if (StringUtil.Iq(str5, "RequestLines")) {
					options.checkRequestLines = true;
				} else if (StringUtil.Iq(str5, "ResponseLines")) {
					options.checkResponseLines = true;
				} else if (StringUtil.Iq(str5, "ValidateUrl")) {
					options.checkUrl = true;
				} else if (StringUtil.Iq(str5, "ValidateHttpMethod")) {
					options.checkHttpMethod = true;
				} else if (StringUtil.Iq(str5, "ValidateRequestHeaders")) {
					options.validateRequestHeaders = true;
				} else if (StringUtil.Iq(str5, "IgnoreOrder")) {
					options.ignoreOrder = true;
				} else if (StringUtil.Iq(str5, "CaseInsensitive")) {
					options.caseSensitive = true;
				} else if (StringUtil.Iq(str5, "EncodeRequest")) {
					options.encodeRequest = true;
				} else if (StringUtil.Iq(str5, "EncodeResponse")) {
					options.encodeResponse = true;
				} else if (StringUtil.Iq(str5, "RessetConnection")) {
					options.resetConnection = true;
				} else if (StringUtil.Iq(str5, "Interrupted")) {
					options.interrupted = true;
				} else if (StringUtil.CS(str5, "SkipURLParameters=", true)) {
					options.skipUrlParameters = StringSlicer.T(str5, 18);
				} else if (StringUtil.CS(str5, "SkipRequestElements=", true)) {
					options.skipRequestElements = StringSlicer.T(str5, 20);
				} else if (StringUtil.CS(str5, "SkipHeaders=", true)) {
					options.skipHeaders = StringSlicer.T(str5, 12);
				}
			}
			return options;
		}

		/// <summary>
		/// this method returns the definitions as a string.
		/// </summary>
		/// <returns></returns>
		public override string ToString() {
			// Each AppendSeparator call puts a comma before a name only if the buffer already has
			// text. So with validateStatusCode, ignoreOrder and lineSeparator "\n", the result is
			// "StatusCode,IgnoreOrder,LineSeparator=" followed by the newline.
			TextBuffer a = new TextBuffer();
			if (this.validateStatusCode) {
				a.Append("StatusCode");
			}
			if (this.requestHeadersCheck) {
				AppendSeparator(a);
				a.Append("RequestHeaders");
			}
			if (responseHeadersCheck) {
				AppendSeparator(a);
				a.Append("ResponseHeaders");
			}
			if (checkRequestLines) {
				AppendSeparator(a);
				a.Append("RequestLines");
			}
			if (checkResponseLines) {
				AppendSeparator(a);
				a.Append("ResponseLines");
			}
			if (checkUrl) {
				AppendSeparator(a);
				a.Append("ValidateUrl");
			}
			if (checkHttpMethod) {
				AppendSeparator(a);
				a.Append("ValidateHttpMethod");
			}
			if (ignoreOrder) {
				AppendSeparator(a);
				a.Append("IgnoreOrder");
			}
			if (validateRequestHeaders) {
				AppendSeparator(a);
				a.Append("ValidateRequestHeaders");
			}
			if (caseSensitive) {
				AppendSeparator(a);
				a.Append("CaseSensitive");
			}
			if (encodeRequest) {
				AppendSeparator(a);
				a.Append("EncodeRequest");
			}
			if (encodeResponse) {
				AppendSeparator(a);
				a.Append("EncodeResponse");
			}
			if (resetConnection) {
				AppendSeparator(a);
				a.Append("RessetConnection");
			}
			if (interrupted) {
				AppendSeparator(a);
				a.Append("Interrupted");
			}
			// Parse always sets lineSeparator, so output from a parsed object always contains a
			// LineSeparator entry. Parse has no branch for LineSeparator= or HttpTestFile=, so on
			// a second parse those tokens are ignored.
			if (!StringUtil.IsNullOrEmpty(lineSeparator)) {
				AppendSeparator(a);
				a.Append("LineSeparator=").Append(lineSeparator);
			}
			if (!StringUtil.IsNullOrEmpty(httpTestFile)) {
				AppendSeparator(a);
				a.Append("HttpTestFile=").Append(httpTestFile);
			}
			if (!StringUtil.IsNullOrEmpty(skipHeaders)) {
				AppendSeparator(a);
				a.Append("SkipHeaders=").Append(skipHeaders);
			}
			if (!StringUtil.IsNullOrEmpty(skipUrlParameters)) {
				AppendSeparator(a);
				a.Append("SkipURLParameters=").Append(skipUrlParameters);
			}
			if (!StringUtil.IsNullOrEmpty(skipRequestElements)) {
				AppendSeparator(a);
				a.Append("SkipRequestElements=").Append(skipRequestElements);
			}
			return a.ToString();
		}

		private void AppendSeparator(TextBuffer a) {
			if (a.GetLength() > 0) {
				a.Append(",");
			}
		}
	}

	/// <summary>
	/// Wraps one HttpDownloader and tracks a transferred-byte count, an aborted flag and whether
	/// the server signalled persistent authentication. The downloader is created once in the
	/// constructor and reused by every call.
	/// </summary>
	internal class PersistentConnectionSession
	{
		private string url;
		private long transferredBytes;
		private int timeout;
		private bool aborted;
		private bool persistentAuth;
		private HttpDownloader downloader;

		/// <summary>
		/// The HttpDownloader gets a null context; SetHandler attaches one later. The two
		/// preserve-connection strings are passed to pa only for a non-empty URL, so a session made
		/// with null or "" has no keep-alive setup.
		/// </summary>
		public PersistentConnectionSession(string str, int timeoutms)
		{
			url = str;
			downloader = new HttpDownloader((IHttpContext)null);
			this.timeout = timeoutms;

			if (url != null && url.Length > 0)
			{
				downloader.pa("KeepAlive=True");
				downloader.pa("PreserveConnection=true");
			}
			aborted = false;
		}

		public bool IsAborted()
		{
			return aborted;
		}

		public string GetUrl()
		{
			return url;
		}

		public long GetTransferredBytes()
		{
			return transferredBytes;
		}

		/// <summary>
		/// Needs both downloader.f() and downloader.w() to be true.
		/// </summary>
		public bool IsConnected()
		{
			return downloader.f() && downloader.w();
		}

		/// <summary>
		/// persistentAuth is set only by ResetTransfer and is never reset to false, so after one
		/// "Persistent-Auth: true" this depends on IsConnected alone.
		/// </summary>
		public bool CanReuse()
		{
			return IsConnected() && persistentAuth;
		}

		public string GetResponseText()
		{
			return downloader.aO();
		}

		public string GetRequestLine()
		{
			return downloader.ab();
		}

		public string GetRawResponse()
		{
			return downloader.p();
		}

		/// <summary>
		/// ApplyHost runs first, so a URL that System.Uri rejects throws before downloader.pC gets
		/// it.
		/// </summary>
		public void SetUrl(string h)
		{
			ApplyHost(h);
			downloader.pC(h);
		}

		public void AddRequestOption(string h)
		{
			downloader.pf(h);
		}

		public void AddRequestHeader(string h)
		{
			downloader.pr(h);
		}

		public HttpDownloader SetHandler(IHttpContext handler)
		{
			downloader.Y(handler);
			return downloader;
		}

		/// <summary>
		/// A negative bytes value leaves transferredBytes unchanged; ResetTransferOnly passes 0 to
		/// zero it. The handler is detached and the indexed entries are scanned for
		/// "Persistent-Auth" before downloader.U and downloader.at are called.
		/// </summary>
		public void ResetTransfer(long bytes)
		{
			if (bytes >= 0L) {
				transferredBytes = bytes;
			}
			downloader.Y(null);
			downloader.pa("ResetTransferredData");
			bool persistent = false;
			// The loop does not stop at a match, so when several entries are named
			// "Persistent-Auth" the last one decides.
			for (int i = 0; i < downloader.C(); i++) {
				if (downloader.pI(i).Equals("Persistent-Auth")) {
					persistent = StringSlicer.o(downloader.pw(i), "true");
				}
			}
			downloader.U();
			downloader.at();
			// Only a true result changes state; a false one never clears a persistentAuth set on
			// an earlier call.
			if (persistent) {
				downloader.pa("PostDataAfterNegotiate=false");
				persistentAuth = true;
			}
		}

		internal void ResetTransferOnly()
		{
			ResetTransfer(0L);
		}

		internal void MarkAborted()
		{
			aborted = true;
		}

		/// <summary>
		/// Only ConnectionRefusedException is swallowed. Any other exception from detaching the
		/// handler or from downloader.n propagates.
		/// </summary>
		internal void ClearRequest()
		{
			try {
				downloader.Y(null);
				downloader.n(false);
			} catch (ConnectionRefusedException) {
			}
		}

		private void ApplyHost(string h)
		{
			System.Uri uri = new System.Uri(h);
			downloader.po(uri.Host);
			downloader.ph(uri.Scheme);
		}
	}

	/// <summary>
	/// Every member does nothing: LogBytes ignores its arguments and IsEnabled always returns
	/// false.
	/// </summary>
	internal class NullTrustStore : IByteLogger
	{
		private NullTrustStore()
		{
		}

		public void LogBytes(EvdeFen.Sql.ILogger a, byte[] b, object d, bool[] e)
		{
		}

		public bool IsEnabled()
		{
			return false;
		}

		/// <summary>
		/// The private constructor leaves this field as the only way to get an instance, and
		/// SetTrustStore uses it whenever it receives null.
		/// </summary>
		public static NullTrustStore Instance = new NullTrustStore();
	}
}

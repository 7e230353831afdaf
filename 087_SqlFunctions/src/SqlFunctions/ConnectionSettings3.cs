using System;
using System.IO;

namespace SqlFunctions
{
	/// <summary>
	/// The list, table and array getters return the stored objects themselves, so a caller that
	/// modifies one changes these settings.
	/// </summary>
	internal class ConnectionSettings3
	{
		private DataStream bodyStream;

		private DataStream responseStream;

		private string accept;

		private string authorization;

		private string domain;

		private string contentEncoding;

		private string connectionPoolKey;

		private string connectionId;

		private string httpVersion;

		private string ifModifiedSince;

		private string kerberosSpn;

		private string kerberosRealm;

		private string kerberosKdc;

		private string kerberosServiceRealm;

		private string kerberosServiceKdc;

		private string kerberosToken;

		private string kerberosTicketCache;

		private string kerberosKeytabFile;

		private bool secureFlag;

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
		/// Load only fills this when it is still null, so a url set before Load is kept.
		/// </summary>
		protected internal string url;

		/// <summary>
		/// Only SetBodyStream sets this, and only for a non-null stream; nothing sets it back to
		/// false.
		/// </summary>
		private bool hasBodyStream;

		private string user;

		private string userAgent;

		private bool encodeSensitivePostData;

		private bool encodeSensitiveAttributes;

		private bool hideRequest;

		private bool hideResponse;

		private bool preAuthenticate;

		private bool allowGetWithPostData;

		private string logFile;

		private string postData;

		private bool byteData;

		private HttpTestOptions hostSettings;

		private string errorMessageEncoding;

		private string proxyServer;

		private string proxyUser;

		private string proxyPassword;

		private string proxyScheme;

		private string proxyAuthToken;

		private string proxyExceptions;

		private string firewallPassword;

		private int firewallPort;

		private string firewallServer;

		private string firewallType;

		private string firewallUser;

		/// <summary>
		/// Holds "Name=value" strings that LoadInternalConfig appends on every Load, including an
		/// AlwaysFireStartTransfer entry each time.
		/// </summary>
		private System.Collections.Generic.IList<string> internalConfig = new ItemList<string>();

		private ItemList<string> sensitiveUrlParams = new ItemList<string>();

		private ItemList<string> sensitiveResponseAttributes = new ItemList<string>();

		private SynchronizedHashtable headers = new SynchronizedHashtable();

		private TypedHashtable<string, string> cookies = new TypedHashtable<string, string>();

		/// <summary>
		/// Maps lower-cased media types to a kind string; IsTextContentType treats any type missing
		/// from it as text.
		/// </summary>
		private TypedHashtable<string, string> contentTypes = new TypedHashtable<string, string>();

		private string charset = "utf-8";

		private string contentType = "application/x-www-form-urlencoded";

		/// <summary>
		/// LoadAuthentication falls back to this same list when the row gives none.
		/// </summary>
		private string kerberosEncryptionTypes = "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5";

		private bool kerberosUseTcp = true;

		private bool followRedirects = true;

		private bool keepAlive = true;

		private bool enableCache = true;

		private int timeout = 60;

		private int retryCount = -1;

		/// <summary>
		/// 102400 is 100 × 1024.
		/// </summary>
		private int transferDataLimit = 102400;

		/// <summary>
		/// 262144 is 256 × 1024; LoadHttpOptions passes the current value to StringUtil2.z as the
		/// fallback.
		/// </summary>
		private int inBufferSize = 262144;

		/// <summary>
		/// Stays -1 unless LoadLogging runs its branch; SetVerbosity passes 1, not -1, as the
		/// second argument to StringUtil2.z.
		/// </summary>
		private int verbosity = -1;

		private TypedList<string> errorCodePaths = new TypedList<string>();

		private TypedList<string> errorMessagePaths = new TypedList<string>();

		private TypedList<ExecutionError> errorRetryRules = new TypedList<ExecutionError>();

		/// <summary>
		/// These arrays start empty rather than null, so callers can iterate them before anything
		/// is loaded.
		/// </summary>
		private string[] platformErrors = new string[0];

		private bool retryOnCommonError = true;

		private int[] retryStatusCodes = new int[0];

		private int[] keyNotFoundStatusCodes = new int[0];

		/// <summary>
		/// LoadProxy overwrites proxyAuto and proxyPort on every Load, so these defaults hold only
		/// for instances built with the parameterless constructor.
		/// </summary>
		private string proxyAuto = "false";

		private int proxyPort = -1;

		/// <summary>
		/// Unlike the other proxy fields, this default is kept when UM returns null for
		/// "proxy_ssltype".
		/// </summary>
		private string proxySslType = "auto";

		public ConnectionSettings3(DataRow2 A)
		{
			Load(A);
		}

		/// <summary>
		/// Leaves every field at its default; Load can be called afterwards.
		/// </summary>
		public ConnectionSettings3()
		{
		}

		public void Load(DataRow2 c)
		{
			try
			{
				keepAlive = StringUtil2.cS(c.UM(""), true);
				// The row's url is only used when none is set yet; a null or zero-length result
				// leaves url null.
				if (url == null)
				{
					string text = GetValidatedUrl(c);
					if (text != null && text.Length > 0)
					{
						SetUrl(text);
					}
				}
				connectionPoolKey = c.UM("connectionpoolkey");
				SetUserAgent(c.UM("useragent"));
				LoadHeaders(c);
				LoadHttpOptions(c);
				// Must run before LoadLogging, which reads the domain field while it builds the
				// sensitive URL parameter list.
				LoadAuthentication(c);
				LoadLogging(c);
				LoadMiscOptions(c);
				// The current timeout, 60 unless changed, is passed to StringUtil2.z as the second
				// argument.
				SetTimeout(StringUtil2.z(c.UM("timeout"), timeout));
				LoadProxy(c);
				LoadFirewall(c);
				LoadInternalConfig(c);
			}
			catch (Exception ex)
			{
				// Every failure, including the url exception from GetValidatedUrl, reaches callers
				// only as a LocalizedException.
				throw new LocalizedException(StringUtil2.QA(ex));
			}
		}

		/// <summary>
		/// Header names and values are paired by index up to the smaller of the two counts, so with
		/// 3 names and 2 values only two headers are added. Cookies loop to the larger count
		/// instead, so 2 names and 3 values give three AddCookie calls, the third asking pN for
		/// name index 2.
		/// </summary>
		private void LoadHeaders(DataRow2 c)
		{
			int val;
			// The value Ux returns for each key is used as the loop bound.
			if (c.Ux("header:name") > 0)
			{
				int num = c.Ux("header:name");
				int valueCount = c.Ux("header:value");
				int num2 = System.Math.Min(num, valueCount);
				for (int i = 0; i < num2; i++)
				{
					AddHeader(c.pN("header:name", i), c.pN("header:value", i));
				}
			}
			val = c.Ux("cookiename");
			val = System.Math.Max(val, c.Ux("cookievalue"));
			for (int j = 0; j < val; j++)
			{
				AddCookie(c.pN("cookiename", j), c.pN("cookievalue", j));
			}
		}

		private void LoadHttpOptions(DataRow2 c)
		{
			SetSslCert(c.UM("sslcert"));
			SetLocalHost(c.UM("localhost"));
			SetSslClientCert(c.UM("SSLClientCert"));
			SetSslClientCertPassword(c.UM("SSLClientCertPassword"));
			// When StringUtil2.ge holds for the subject, "*" is stored instead.
			SetSslClientCertSubject(StringUtil2.ge(c.UM("SSLClientCertSubject")) ? "*" : c.UM("SSLClientCertSubject"));
			SetSslClientCertType(c.UM("SSLClientCertType"));
			// The default form-urlencoded type stays in place unless the row supplies a content
			// type.
			if (!StringUtil2.ge(c.UM("contenttype")))
			{
				SetContentType(c.UM("contenttype"));
			}
			SetHttpVersion(c.UM(""));
			// SetTransferDataLimit falls back to the current limit, so the 102400 default survives
			// a missing value.
			SetTransferDataLimit(c.UM("TransferDataLimit"));
			SetIfModifiedSince(c.UM("ifmodifiedsince"));
			// Passing the field itself as the fallback keeps its current value, true by default.
			SetFollowRedirects(StringUtil2.cS(c.UM("followredirects"), followRedirects));
			SetAccept(c.UM("accept"));
			SetReferer(c.UM("referer"));
			SetLocalFile(c.UM("localfile"));
			SetContentEncoding(c.UM("contentencoding"));
			SetInBufferSize(StringUtil2.z(c.UM("HttpInBufferSize"), inBufferSize));
			SetAllowGetWithPostData(StringUtil2.cS(c.UM("AllowGETwithPostData"), allowGetWithPostData));
			// These are added again on every Load. AddBinaryContentType lower-cases each type,
			// which matches the lower-casing IsTextContentType applies before its lookup.
			AddBinaryContentType("application/x-protobuf");
			AddBinaryContentType("application/grpc");
			AddBinaryContentType("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
			AddBinaryContentType("application/vnd.openxmlformats-officedocument.spreadsheetml.document");
			AddBinaryContentType("application/vnd.openxmlformats-officedocument.presentationml.document");
			AddBinaryContentType("application/octet-stream");
			AddBinaryContentType("application/x-thrift");
			AddBinaryContentType("application/zip");
		}

		private void LoadAuthentication(DataRow2 c)
		{
			SetUser(c.UM("user"));
			SetPassword(c.UM("password"));
			SetDomain(c.UM(""));
			SetPreAuthenticate(StringUtil2.cS(c.UM(""), false));
			// Stored in the authorization field, which BuildRequestHeaders sends as the
			// Authorization header.
			SetAuthentication(c.UM("authentication"));
			SetKerberosSpn(c.UM("kerberosspn"));
			SetKerberosRealm(c.UM("kerberosrealm"));
			SetKerberosKdc(c.UM("kerberoskdc"));
			SetKerberosServiceRealm(c.UM("kerberosservicerealm"));
			SetKerberosServiceKdc(c.UM("kerberosservicekdc"));
			SetKerberosToken(c.UM("kerberostoken"));
			SetKerberosTicketCache(c.UM("kerberosTicketCache"));
			SetKerberosKeytabFile(c.UM("kerberosKeytabFile"));
			SetKerberosEncryptionTypes(StringUtil2.cB(c.UM("kerberosEncryptionTypes"), "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5"));
			SetKerberosUseTcp(StringUtil2.cc(c.UM("kerberosUseTCP"), true));
		}

		/// <summary>
		/// When StringUtil2.ge holds for the verbosity value, the whole block is skipped. The log
		/// file, hiding flags, connection id and both sensitive lists then keep their earlier
		/// values.
		/// </summary>
		private void LoadLogging(DataRow2 c)
		{
			if (!StringUtil2.ge(c.UM("verbosity")))
			{
				SetLogFile(c.UM("logfile"));
				SetVerbosity(c.UM("verbosity"));
				SetHideRequest(StringUtil2.cS(c.UM("hidingrequest"), false));
				SetHideResponse(StringUtil2.cS(c.UM("hidingresponse"), false));
				SetConnectionId(c.UM("connectionid"));
				string text = c.UM("sensitiveurlparams");
				if (!StringUtil2.ge(text))
				{
					// Replaces the list rather than adding to it, so "Authorization" is appended
					// afterwards and only when sensitive URL params were given.
					SetSensitiveUrlParams(text);
					// The domain was set by LoadAuthentication just before this runs.
					if (domain != null && StringUtil2.ch(domain, "basic"))
					{
						sensitiveUrlParams.Add("Authorization");
					}
				}
				string text2 = c.UM("sensitiveresponseattributes");
				if (!StringUtil2.ge(text2))
				{
					SetSensitiveResponseAttributes(text2);
				}
			}
		}

		private void LoadMiscOptions(DataRow2 c)
		{
			if (!StringUtil2.ge(c.UM("attachfile")))
			{
				// A file that cannot be opened raises LocalizedException("Unable to open the
				// file."), which Load wraps again.
				SetAttachFile(c.UM("attachfile"));
			}
			if (!StringUtil2.ge(c.UM("charset")))
			{
				SetCharset(c.UM("charset"));
			}
			if (!StringUtil2.ge(c.UM("retryoncommonerror")))
			{
				SetRetryOnCommonError(StringUtil2.cS(c.UM("retryoncommonerror"), true));
			}
			if (!StringUtil2.ge(c.UM("platformerrors")))
			{
				// The SQ result is copied element by element into a new array of the same length,
				// which replaces the previous platformErrors.
				string[] array = StringUtil2.SQ(c.UM("platformerrors"), true);
				platformErrors = new string[array.Length];
				for (int i = 0; i < platformErrors.Length; i++)
				{
					platformErrors[i] = array[i];
				}
			}
			LoadRetryStatusCodes(c);
			if (!StringUtil2.ge(c.UM("encodingsensitiveattributes")))
			{
				SetEncodeSensitiveAttributes(StringUtil2.cS(c.UM("encodingsensitiveattributes"), false));
			}
			if (!StringUtil2.ge(c.UM("encodingsensitivepostdata")))
			{
				SetEncodeSensitivePostData(StringUtil2.cS(c.UM("encodingsensitivepostdata"), false));
			}
			postData = c.UM("");
			// The current byteData value serves as the fallback, so a missing entry leaves it
			// unchanged.
			byteData = StringUtil2.cS(c.UM("__httpTestFileIsByteData"), byteData);
			string text = c.UM("");
			string text2 = c.UM("");
			if (!StringUtil2.ge(text))
			{
				hostSettings = HttpTestOptions.ParseOptions(text, text2);
			}
		}

		private void LoadProxy(DataRow2 c)
		{
			proxyServer = c.UM("proxy_server");
			proxyAuto = c.UM("proxy_auto");
			// The fallback here is 0, not the field's -1 default.
			proxyPort = StringUtil2.z(c.UM("proxy_port"), 0);
			proxyUser = c.UM("proxy_user");
			proxyPassword = c.UM("proxy_password");
			if (c.UM("proxy_ssltype") != null)
			{
				proxySslType = c.UM("proxy_ssltype");
			}
			proxyAuthToken = c.UM("proxy_authtoken");
			proxyScheme = c.UM("");
			proxyExceptions = c.UM("proxy_exceptions");
		}

		private void LoadFirewall(DataRow2 c)
		{
			firewallServer = c.UM("firewall_server");
			firewallPort = StringUtil2.z(c.UM("firewall_port"), 0);
			firewallUser = c.UM("firewall_user");
			firewallPassword = c.UM("firewall_password");
			// Unlike the other firewall fields, the type goes through StringUtil2.cB.
			firewallType = StringUtil2.cB(c.UM("firewall_type"), "");
		}

		private void LoadInternalConfig(DataRow2 c)
		{
			if (c.Ux("internalconfig") > 0)
			{
				int num = c.Ux("internalconfig");
				for (int i = 0; i < num; i++)
				{
					AddInternalConfig(c.pN("internalconfig", i));
				}
			}
			// The value is wrapped in double quotes, so log.txt becomes RecordToFile="log.txt".
			string text = c.UM("recordtofile");
			if (!StringUtil2.ge(text))
			{
				AddInternalConfig("RecordToFile=\"" + text + "\"");
			}
			// The managed flag is only checked when the internal one is off, so at most one of the
			// two entries is added.
			if (StringUtil2.cS(c.UM("UseInternalSecurityAPI"), false))
			{
				AddInternalConfig("UseInternalSecurityAPI=true");
			}
			else if (StringUtil2.cS(c.UM("UseManagedSecurityAPI"), false))
			{
				AddInternalConfig("UseManagedSecurityAPI=true");
			}
			if (StringUtil2.cS(c.UM("UsePlatformHTTP"), false))
			{
				AddInternalConfig("UsePlatformHTTPClient=true");
			}
			if (!StringUtil2.ge(c.UM("SSLEnabledProtocols")))
			{
				AddInternalConfig("SSLEnabledProtocols=" + c.UM("SSLEnabledProtocols"));
			}
			// Read under its own "PreAuthenticate" key, separately from the preAuthenticate field
			// set in LoadAuthentication.
			if (StringUtil2.cS(c.UM("PreAuthenticate"), false))
			{
				AddInternalConfig("PreAuthenticate=true");
			}
			if (!StringUtil2.ge(c.UM("PostDataAfterNegotiate")))
			{
				// bool.ToString gives "True" or "False", so the entry reads, for example,
				// PostDataAfterNegotiate=True.
				AddInternalConfig("PostDataAfterNegotiate=" + StringUtil2.cS(c.UM("PostDataAfterNegotiate"), true).ToString());
			}
			// Added on every call; with the default true it reads AlwaysFireStartTransfer=True.
			AddInternalConfig("AlwaysFireStartTransfer=" + StringUtil2.cS(c.UM("AlwaysFireStartTransfer"), true).ToString());
		}

		public string GetAccept()
		{
			return accept;
		}

		public void SetAccept(string B)
		{
			accept = B;
		}

		public DataStream GetBodyStream()
		{
			return bodyStream;
		}

		public void SetAttachFile(string file)
		{
			try
			{
				SetBodyStream(new FileByteStream(file));
			}
			catch (Exception)
			{
				throw new LocalizedException("Unable to open the file.");
			}
		}

		/// <summary>
		/// The cast means any Stream that is not a DataStream throws InvalidCastException. A null
		/// argument is ignored, leaving both bodyStream and hasBodyStream as they were.
		/// </summary>
		public void SetBodyStream(System.IO.Stream K)
		{
			if (K != null)
			{
				bodyStream = (DataStream)K;
				hasBodyStream = true;
			}
		}

		public string GetDomain()
		{
			return domain;
		}

		public void SetDomain(string value)
		{
			domain = value;
		}

		public string GetAuthorization()
		{
			return authorization;
		}

		/// <summary>
		/// Stores into the authorization field.
		/// </summary>
		public void SetAuthentication(string authString)
		{
			authorization = authString;
		}

		public string GetCharset()
		{
			return charset;
		}

		public void SetCharset(string B)
		{
			charset = B;
		}

		public TypedHashtable<string, string> GetCookies()
		{
			return cookies;
		}

		public void AddCookie(string C, string D)
		{
			cookies.Put(C, D);
		}

		public void AddBinaryContentType(string t)
		{
			contentTypes.Put(t.ToLower(), "binary");
		}

		/// <summary>
		/// Returns true when StringUtil2.ge holds for the type or the type is not in the table, and
		/// otherwise only when its mapping is "text". The type is lower-cased and the first element
		/// StringUtil2.ox returns for ";" is looked up. Every entry AddBinaryContentType writes
		/// maps to "binary", so a type registered that way gives false.
		/// </summary>
		public bool IsTextContentType(string t)
		{
			if (StringUtil2.ge(t))
			{
				return true;
			}
			t = StringUtil2.ox(t.ToLower(), true, ";")[0];
			if (!contentTypes.ContainsKey(t))
			{
				return true;
			}
			return contentTypes.Get(t).Equals("text");
		}

		public System.Collections.Generic.IList<string> GetInternalConfig()
		{
			return internalConfig;
		}

		public void AddInternalConfig(string B)
		{
			internalConfig.Add(B);
		}

		public string GetConnectionId()
		{
			return connectionId;
		}

		public void SetConnectionId(string value)
		{
			connectionId = value;
		}

		public string GetConnectionPoolKey()
		{
			return connectionPoolKey;
		}

		public void SetConnectionPoolKey(string B)
		{
			connectionPoolKey = B;
		}

		public string GetContentEncoding()
		{
			return contentEncoding;
		}

		public void SetContentEncoding(string B)
		{
			contentEncoding = B;
		}

		public string GetContentType()
		{
			return contentType;
		}

		public void SetContentType(string B)
		{
			contentType = B;
		}

		public bool IsEncodeSensitivePostData()
		{
			return encodeSensitivePostData;
		}

		public void SetEncodeSensitivePostData(bool b)
		{
			encodeSensitivePostData = b;
		}

		public void SetEncodeSensitiveAttributes(bool j)
		{
			encodeSensitiveAttributes = j;
		}

		public bool IsEncodeSensitiveAttributes()
		{
			return encodeSensitiveAttributes;
		}

		/// <summary>
		/// The retry and key-not-found arrays are replaced when their keys have values. The error
		/// code, message and retry lists are appended to and never cleared, so a second call adds
		/// more entries.
		/// </summary>
		public void LoadRetryStatusCodes(DataRow2 c)
		{
			if (!StringUtil2.ge(c.UM("retrystatuscodes")))
			{
				string[] array = StringUtil2.SQ(c.UM("retrystatuscodes"), true);
				retryStatusCodes = new int[array.Length];
				for (int i = 0; i < array.Length; i++)
				{
					retryStatusCodes[i] = StringUtil2.gU(array[i]);
				}
			}
			if (!StringUtil2.ge(c.UM("keynotfoundstatuscodes")))
			{
				string[] array2 = StringUtil2.SQ(c.UM("keynotfoundstatuscodes"), true);
				keyNotFoundStatusCodes = new int[array2.Length];
				for (int j = 0; j < array2.Length; j++)
				{
					keyNotFoundStatusCodes[j] = StringUtil2.gU(array2[j]);
				}
			}
			if (!StringUtil2.ge(c.UM("errormessageencoding")))
			{
				SetErrorMessageEncoding(c.UM("errormessageencoding"));
			}
			int val = c.Ux("errorcodepath");
			if (val > 0)
			{
				for (int k = 0; k < val; k++)
				{
					errorCodePaths.Add(c.pN("errorcodepath", k));
				}
			}
			val = c.Ux("errormessagepath");
			if (val > 0)
			{
				for (int l = 0; l < val; l++)
				{
					errorMessagePaths.Add(c.pN("errormessagepath", l));
				}
			}
			val = c.Ux("errorretrypath");
			if (val <= 0)
			{
				return;
			}
			// The match mode defaults to EQUALS and becomes CONTAINS only when StringUtil2.ch
			// holds against "CONTAINS"; every rule built in this call shares it.
			string value = "EQUALS";
			if (!StringUtil2.ge(c.UM("retrymatch")) && StringUtil2.ch(c.UM("retrymatch"), "CONTAINS"))
			{
				value = "CONTAINS";
			}
			for (int m = 0; m < val; m++)
			{
				// Builds one rule per errorretrypath index, taking errorretryvalue at the same
				// index. Max retries and wait time are set only when their own lists reach index
				// m, so with 3 paths and 1 errormaxreqretries value only rule 0 gets O called.
				ExecutionError retryRule = new ExecutionError("");
				retryRule.T(c.pN("errorretrypath", m));
				retryRule.e(c.pN("errorretryvalue", m));
				if (c.Ux("errormaxreqretries") > m)
				{
					retryRule.O(StringUtil2.z(c.pN("errormaxreqretries", m), -1));
				}
				if (c.Ux("errorretrywaittime") > m)
				{
					retryRule.v(StringUtil2.z(c.pN("errorretrywaittime", m), -1));
				}
				retryRule.n(value);
				errorRetryRules.Add(retryRule);
			}
		}

		public TypedList<string> GetErrorCodePaths()
		{
			return errorCodePaths;
		}

		public string GetErrorMessageEncoding()
		{
			return errorMessageEncoding;
		}

		public void SetErrorMessageEncoding(string B)
		{
			errorMessageEncoding = B;
		}

		public TypedList<string> GetErrorMessagePaths()
		{
			return errorMessagePaths;
		}

		public string GetFirewallPassword()
		{
			return firewallPassword;
		}

		public void SetFirewallPassword(string B)
		{
			firewallPassword = B;
		}

		public int GetFirewallPort()
		{
			return firewallPort;
		}

		public void SetFirewallPort(int B)
		{
			firewallPort = B;
		}

		public string GetFirewallServer()
		{
			return firewallServer;
		}

		public void SetFirewallServer(string B)
		{
			firewallServer = B;
		}

		public string GetFirewallType()
		{
			return firewallType;
		}

		public void SetFirewallType(string B)
		{
			firewallType = B;
		}

		public string GetFirewallUser()
		{
			return firewallUser;
		}

		public void SetFirewallUser(string B)
		{
			firewallUser = B;
		}

		public SynchronizedHashtable GetHeaders()
		{
			return headers;
		}

		/// <summary>
		/// Works on a clone of the custom headers, so the dedicated fields are put only into the
		/// returned table and the stored headers stay as they were. The contentEncoding field is
		/// sent as Accept-Encoding, not Content-Encoding.
		/// </summary>
		public SynchronizedHashtable BuildRequestHeaders()
		{
			SynchronizedHashtable requestHeaders = (SynchronizedHashtable)headers.Clone();
			if (!StringUtil2.ge(GetAuthorization()))
			{
				requestHeaders.Put("Authorization", GetAuthorization());
			}
			if (!StringUtil2.ge(GetUserAgent()))
			{
				requestHeaders.Put("User-Agent", GetUserAgent());
			}
			if (!StringUtil2.ge(GetAccept()))
			{
				requestHeaders.Put("Accept", GetAccept());
			}
			if (!StringUtil2.ge(GetContentEncoding()))
			{
				requestHeaders.Put("Accept-Encoding", GetContentEncoding());
			}
			if (!StringUtil2.ge(GetContentType()))
			{
				requestHeaders.Put("Content-Type", GetContentType());
			}
			if (!StringUtil2.ge(GetIfModifiedSince()))
			{
				requestHeaders.Put("If-Modified-Since", GetIfModifiedSince());
			}
			if (!StringUtil2.ge(GetReferer()))
			{
				requestHeaders.Put("Referer", GetReferer());
			}
			return requestHeaders;
		}

		/// <summary>
		/// Returns null when the name is absent.
		/// </summary>
		public string GetHeader(string B)
		{
			if (headers.ContainsKey(B))
			{
				return (string)headers.GetValue(B);
			}
			return null;
		}

		public void AddHeader(string C, string D)
		{
			headers.Put(C, D);
		}

		public bool IsFollowRedirects()
		{
			return followRedirects;
		}

		public void SetFollowRedirects(bool b)
		{
			followRedirects = b;
		}

		public bool IsHideRequest()
		{
			return hideRequest;
		}

		public void SetHideRequest(bool b)
		{
			hideRequest = b;
		}

		public bool IsHideResponse()
		{
			return hideResponse;
		}

		public void SetHideResponse(bool b)
		{
			hideResponse = b;
		}

		public string GetPostData()
		{
			return postData;
		}

		public void SetPostData(string v)
		{
			postData = v;
		}

		public bool IsByteData()
		{
			return byteData;
		}

		public void SetByteData(bool b)
		{
			byteData = b;
		}

		public string GetHttpVersion()
		{
			return httpVersion;
		}

		/// <summary>
		/// Accepts "1.0" or "1" as 1.0, plus "1.1" and "2.0", by exact comparison, so "2" or " 1.1"
		/// throws LocalizedException naming the value. When StringUtil2.ge holds for the input,
		/// "1.1" is stored.
		/// </summary>
		public void SetHttpVersion(string v)
		{
			if (!StringUtil2.ge(v))
			{
				string text = v;
				if (text.Equals("1.0") || text.Equals("1"))
				{
					httpVersion = "1.0";
					return;
				}
				if (text.Equals("1.1"))
				{
					httpVersion = "1.1";
					return;
				}
				if (text.Equals("2.0"))
				{
					httpVersion = "2.0";
					return;
				}
				throw new LocalizedException("Unknown HTTP Protocol version: " + text);
			}
			httpVersion = "1.1";
		}

		public string GetIfModifiedSince()
		{
			return ifModifiedSince;
		}

		public void SetIfModifiedSince(string B)
		{
			ifModifiedSince = B;
		}

		public bool IsPreAuthenticate()
		{
			return preAuthenticate;
		}

		public void SetPreAuthenticate(bool b)
		{
			preAuthenticate = b;
		}

		public bool IsAllowGetWithPostData()
		{
			return allowGetWithPostData;
		}

		public void SetAllowGetWithPostData(bool b)
		{
			allowGetWithPostData = b;
		}

		public string GetKerberosSpn()
		{
			return kerberosSpn;
		}

		public void SetKerberosSpn(string V)
		{
			kerberosSpn = V;
		}

		public string GetKerberosRealm()
		{
			return kerberosRealm;
		}

		public void SetKerberosRealm(string V)
		{
			kerberosRealm = V;
		}

		public string GetKerberosKdc()
		{
			return kerberosKdc;
		}

		public void SetKerberosKdc(string V)
		{
			kerberosKdc = V;
		}

		public string GetKerberosServiceRealm()
		{
			return kerberosServiceRealm;
		}

		public void SetKerberosServiceRealm(string V)
		{
			kerberosServiceRealm = V;
		}

		public string GetKerberosServiceKdc()
		{
			return kerberosServiceKdc;
		}

		public void SetKerberosServiceKdc(string V)
		{
			kerberosServiceKdc = V;
		}

		public string GetKerberosToken()
		{
			return kerberosToken;
		}

		public void SetKerberosToken(string V)
		{
			kerberosToken = V;
		}

		public string GetKerberosTicketCache()
		{
			return kerberosTicketCache;
		}

		public void SetKerberosTicketCache(string B)
		{
			kerberosTicketCache = B;
		}

		public string GetKerberosKeytabFile()
		{
			return kerberosKeytabFile;
		}

		public void SetKerberosKeytabFile(string B)
		{
			kerberosKeytabFile = B;
		}

		public string GetKerberosEncryptionTypes()
		{
			return kerberosEncryptionTypes;
		}

		public void SetKerberosEncryptionTypes(string B)
		{
			kerberosEncryptionTypes = B;
		}

		public bool IsKerberosUseTcp()
		{
			return kerberosUseTcp;
		}

		public void SetKerberosUseTcp(bool b)
		{
			kerberosUseTcp = b;
		}

		public bool IsSecureFlag()
		{
			return secureFlag;
		}

		public int[] GetKeyNotFoundStatusCodes()
		{
			return keyNotFoundStatusCodes;
		}

		public void SetKeyNotFoundStatusCodes(int[] codes)
		{
			keyNotFoundStatusCodes = codes;
		}

		public string GetLocalFile()
		{
			return localFile;
		}

		public void SetLocalFile(string v)
		{
			localFile = v;
		}

		public DataStream GetResponseStream()
		{
			return responseStream;
		}

		public string GetLocalHost()
		{
			return localHost;
		}

		public void SetLocalHost(string v)
		{
			localHost = v;
		}

		public string GetLogFile()
		{
			return logFile;
		}

		public void SetLogFile(string B)
		{
			logFile = B;
		}

		public HttpTestOptions GetHostSettings()
		{
			return hostSettings;
		}

		public void SetHostSettings(HttpTestOptions settings)
		{
			hostSettings = settings;
		}

		public string GetPassword()
		{
			return password;
		}

		public void SetPassword(string B)
		{
			password = B;
		}

		public string GetProxyAuto()
		{
			return proxyAuto;
		}

		public void SetProxyAuto(string val)
		{
			proxyAuto = val;
		}

		public string GetProxyScheme()
		{
			return proxyScheme;
		}

		public void SetProxyScheme(string V)
		{
			proxyScheme = V;
		}

		public string GetProxyAuthToken()
		{
			return proxyAuthToken;
		}

		public string GetProxyExceptions()
		{
			return proxyExceptions;
		}

		public void SetProxyExceptions(string V)
		{
			proxyExceptions = V;
		}

		public string GetProxyPassword()
		{
			return proxyPassword;
		}

		public void SetProxyPassword(string V)
		{
			proxyPassword = V;
		}

		public int GetProxyPort()
		{
			return proxyPort;
		}

		public void SetProxyPort(int v)
		{
			proxyPort = v;
		}

		public string GetProxyServer()
		{
			return proxyServer;
		}

		public void SetProxyServer(string V)
		{
			proxyServer = V;
		}

		public string GetProxySslType()
		{
			return proxySslType;
		}

		public void SetProxySslType(string V)
		{
			proxySslType = V;
		}

		public string GetProxyUser()
		{
			return proxyUser;
		}

		public void SetProxyUser(string V)
		{
			proxyUser = V;
		}

		public string GetReferer()
		{
			return referer;
		}

		public void SetReferer(string V)
		{
			referer = V;
		}

		public bool IsRetryOnCommonError()
		{
			return retryOnCommonError;
		}

		public void SetRetryOnCommonError(bool b)
		{
			retryOnCommonError = b;
		}

		public TypedList<ExecutionError> GetErrorRetryRules()
		{
			return errorRetryRules;
		}

		public string[] GetPlatformErrors()
		{
			return platformErrors;
		}

		public void SetPlatformErrors(string[] B)
		{
			platformErrors = B;
		}

		public int[] GetRetryStatusCodes()
		{
			return retryStatusCodes;
		}

		public void SetRetryStatusCodes(int[] codes)
		{
			retryStatusCodes = codes;
		}

		/// <summary>
		/// Replaces the whole list, dropping any entries added earlier, including an
		/// "Authorization" entry.
		/// </summary>
		public void SetSensitiveUrlParams(string A)
		{
			sensitiveUrlParams = StringUtil2.oz(StringUtil2.SQ(A, true));
		}

		public ItemList<string> GetSensitiveUrlParams()
		{
			return sensitiveUrlParams;
		}

		public void SetSensitiveResponseAttributes(string A)
		{
			sensitiveResponseAttributes = StringUtil2.oz(StringUtil2.SQ(A, true));
		}

		public ItemList<string> GetSensitiveResponseAttributes()
		{
			return sensitiveResponseAttributes;
		}

		public string GetSslCert()
		{
			return sslCert;
		}

		public void SetSslCert(string V)
		{
			sslCert = V;
		}

		public string GetSslClientCert()
		{
			return sslClientCert;
		}

		public void SetSslClientCert(string v)
		{
			sslClientCert = v;
		}

		public string GetSslClientCertPassword()
		{
			return sslClientCertPassword;
		}

		public void SetSslClientCertPassword(string val)
		{
			sslClientCertPassword = val;
		}

		public string GetSslClientCertSubject()
		{
			return sslClientCertSubject;
		}

		public void SetSslClientCertSubject(string B)
		{
			sslClientCertSubject = B;
		}

		public string GetSslClientCertType()
		{
			return sslClientCertType;
		}

		public void SetSslClientCertType(string B)
		{
			sslClientCertType = B;
		}

		public int GetTransferDataLimit()
		{
			return transferDataLimit;
		}

		/// <summary>
		/// The current limit is the fallback, so a value that gives no number keeps the existing
		/// limit.
		/// </summary>
		public void SetTransferDataLimit(string B)
		{
			SetTransferDataLimitValue(StringUtil2.z(B, transferDataLimit));
		}

		public void SetTransferDataLimitValue(int val)
		{
			transferDataLimit = val;
		}

		public int GetInBufferSize()
		{
			return inBufferSize;
		}

		public void SetInBufferSize(int t)
		{
			inBufferSize = t;
		}

		public int GetTimeout()
		{
			return timeout;
		}

		public void SetTimeout(int t)
		{
			timeout = t;
		}

		public int GetRetryCount()
		{
			return retryCount;
		}

		public string GetUrl()
		{
			return url;
		}

		public void SetUrl(string V)
		{
			url = V;
		}

		public bool HasBodyStream()
		{
			return hasBodyStream;
		}

		public string GetUser()
		{
			return user;
		}

		public void SetUser(string B)
		{
			user = B;
		}

		public string GetUserAgent()
		{
			return userAgent;
		}

		public void SetUserAgent(string val)
		{
			userAgent = val;
		}

		public bool IsKeepAlive()
		{
			return keepAlive;
		}

		public void SetKeepAlive(bool b)
		{
			keepAlive = b;
		}

		public bool IsEnableCache()
		{
			return enableCache;
		}

		public int GetVerbosity()
		{
			return verbosity;
		}

		public void SetVerbosity(string val)
		{
			// The second argument is 1, unlike the field's -1 default.
			verbosity = StringUtil2.z(val, 1);
		}

		private string GetValidatedUrl(DataRow2 c)
		{
			string value = c.UM("url");
			if (value != null && !value.ToLower().StartsWith("http://") && !value.ToLower().StartsWith("https://"))
			{
				throw UrlMessageResolver.CreateResult("HttpException", "The url must begin with http:// or https://", new object[0]);
			}
			return value;
		}
	}
}

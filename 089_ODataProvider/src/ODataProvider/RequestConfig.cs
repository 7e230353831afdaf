using EvdeFen.Sql;
using System;
using System.Collections.Generic;

namespace ODataProvider
{

	/// <summary>
	/// The settings for an HTTP request.
	/// </summary>
	///
	internal class RequestConfig
	{
		private IRequestBody bodySource;
		private IRequestBody responseSource;
		private ILogger logger;
		private IParameterBinder trustStore;
		private string acceptHeader;
		private string authorization;
		private string authScheme;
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
		private bool kerberosDelegation;
		private string localHost;
		private string localFile;
		private string password;
		private string referer;
		private string certFile;
		private string clientCert;
		private string clientCertPassword;
		private string clientCertSubject;
		private string clientCertType;
		protected internal string url;
		private bool hasBodySource;
		private string userName;
		private string userAgent;
		private bool encodingSensitivePostData;
		private bool encodingSensitiveAttributes;
		private bool hidingRequest;
		private bool hidingResponse;
		private bool usesDefaultCredentials;
		private bool allowGetWithPostData;
		private string logFile;
		private string postData;
		private bool postDataIsBytes;
		private ResponseValidation validation;
		private string errorMessageEncoding;
		private string proxyServer;
		private string proxyUser;
		private string proxyPassword;
		private string proxyConfig;
		private string proxyAuthToken;
		private string proxyExceptions;
		private string firewallPassword;
		private int firewallPort;
		private string firewallServer;
		private string firewallType;
		private string firewallUser;
		private IList<string> internalConfigs = new ItemList2<string>();
		private ItemList2<string> sensitiveUrlParams = new ItemList2<string>();
		private ItemList2<string> sensitiveResponseAttributes = new ItemList2<string>();
		private ItemList2<string> requestSensitiveAttributes = new ItemList2<string>();
		private ItemList2<string> postSensitiveAttributes = new ItemList2<string>();
		private ItemList2<string> ignoredAttributes = new ItemList2<string>();
		private ArgumentList headers = new ArgumentList();
		private KeyValueMap<string, string> cookies = new KeyValueMap<string, string>();
		private KeyValueMap<string, string> contentTypes = new KeyValueMap<string, string>();
		private string charset = "utf-8";
		private string contentType = "application/x-www-form-urlencoded";
		private string kerberosEncryptionTypes = "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5";
		private bool kerberosUseTcp = true;
		private int sslProtocol = -1;
		private string httpMethod = "POST";
		private int followRedirects = 1;
		private bool checkServerCert = true;
		private bool urlRequired = true;
		private int timeout = 60;
		private int connectionLimit = -1;
		private int transferDataLimit = 102400;
		private int httpInBufferSize = 262144;
		private int verbosity = -1;
		private ItemList<string> errorCodePaths = new ItemList<string>();
		private ItemList<string> errorMessagePaths = new ItemList<string>();
		private ItemList<FilterRule> errorRetryRules = new ItemList<FilterRule>();
		private string[] platformErrors = new string[0];
		private bool retryOnCommonError = true;
		private int[] retryStatusCodes = new int[0];
		private int[] keyNotFoundStatusCodes = new int[0];
		private string proxyAutoDetect = "false";
		private int proxyPort = -1;
		private string proxySslType = "auto";

		public RequestConfig(DataRow2 source, ILogger logger)
		{
			Initialize(source, logger);
		}

		public RequestConfig()
		{
		}


		/// <summary>
		/// Initializes the request settings from the connection properties.
		/// </summary>
		public void Initialize(DataRow2 source, ILogger logger)
		{
			try
			{
				checkServerCert = StringUtil.Tx(source.Dq(""), true);
				if (url == null)
				{
					string configuredUrl = ReadUrl(source);
					if ((configuredUrl != null) && (configuredUrl.Length > 0))
					{
						SetUrl(configuredUrl);
					}
				}
				connectionPoolKey = source.Dq("connectionpoolkey");
				SetUserAgent(source.Dq("useragent"));
				InitHeaders(source);
				InitSsl(source);
				this.InitAuthentication(source);
				this.SetLogger(logger);
				InitLogging(source);
				InitOther(source);
				SetTimeout(StringUtil.Tk(source.Dq("timeout"), timeout));
				InitProxy(source);
				InitFirewall(source);
				InitInternalConfigs(source);
			}
			catch (Exception ex)
			{
				throw new HttpRequestException(StringUtil.CJ(ex));
			}
		}


		/// <summary>
		/// Initializes the custom headers and cookies.
		/// </summary>
		private void InitHeaders(DataRow2 source)
		{
			if (source.Dc("header:name") > 0)
			{
				int nameCount = source.Dc("header:name");
				int valueCount = source.Dc("header:value");
				for (int count = Math.Min(nameCount, valueCount), i = 0; i < count; ++i)
				{
					this.AddHeader(source.Lq("header:name", i), source.Lq("header:value", i));
				}
			}

			int cookieCount = source.Dc("cookiename");
			cookieCount = Math.Max(cookieCount, source.Dc("cookievalue"));

			for (int i = 0; i < cookieCount; ++i)
			{
				AddCookie(source.Lq("cookiename", i), source.Lq("cookievalue", i));
			}
		}


		/// <summary>
		/// Initializes the SSL and content settings.
		/// </summary>
		private void InitSsl(DataRow2 source)
		{
			SetCertFile(source.Dq("sslcert"));
			SetLocalHost(source.Dq("localhost"));
			SetClientCert(source.Dq("SSLClientCert"));
			SetClientCertPassword(source.Dq("SSLClientCertPassword"));
			SetClientCertSubject(StringUtil.Nm(source.Dq("SSLClientCertSubject")) ? "*" : source.Dq("SSLClientCertSubject"));
			SetClientCertType(source.Dq("SSLClientCertType"));
			try
			{
				SetTrustStore(HandlerFactory.S(source));
			}
			catch (Exception ex)
			{
				throw new HttpRequestException("Could not initialize platform trust store. Error: " + StringUtil.CJ(ex));
			}

			if (!StringUtil.Nm(source.Dq("contenttype")))
			{
				SetContentType(source.Dq("contenttype"));
			}
			SetHttpVersion(source.Dq(""));
			this.ParseTransferDataLimit(source.Dq("TransferDataLimit"));
			SetIfModifiedSince(source.Dq("ifmodifiedsince"));
			SetFollowRedirects(ParseFollowRedirects(source.Dq("followredirects")));
			SetAcceptHeader(source.Dq("accept"));
			SetReferer(source.Dq("referer"));
			this.SetLocalFile(source.Dq("localfile"));
			this.SetContentEncoding(source.Dq("contentencoding"));
			SetHttpInBufferSize(StringUtil.Tk(source.Dq("HttpInBufferSize"), httpInBufferSize));
			SetAllowGetWithPostData(StringUtil.Tx(source.Dq("AllowGETwithPostData"), allowGetWithPostData));
			string[] binaryTypes = new[] { "application/x-protobuf", "application/grpc", "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "application/vnd.openxmlformats-officedocument.spreadsheetml.document", "application/vnd.openxmlformats-officedocument.presentationml.document", "application/octet-stream", "application/x-thrift", "application/zip", "application/x-zip-compressed", "application/x-gzip", "application/x-tar" };
			foreach (string binaryType in binaryTypes)
			{
				this.AddBinaryContentType(binaryType);
			}
		}


		/// <summary>
		/// Initializes the HTTP headers based on the authentication properties.
		/// </summary>
		private void InitAuthentication(DataRow2 source)
		{
			SetUserName(source.Dq("user"));
			SetPassword(source.Dq("password"));
			SetAuthScheme(source.Dq(""));
			SetUsesDefaultCredentials(StringUtil.Tx(source.Dq(""), false));
			if (!StringUtil.Nm(source.Dq("")))
			{
				SetAuthorization("Basic " + StringUtil.IC(source.Dq("user") + ":" + source.Dq("password")));
			}
			else
			{
				SetAuthorization(source.Dq("authentication"));
			}
			SetKerberosSpn(source.Dq("kerberosspn"));
			SetKerberosRealm(source.Dq("kerberosrealm"));
			SetKerberosKdc(source.Dq("kerberoskdc"));
			SetKerberosServiceRealm(source.Dq("kerberosservicerealm"));
			SetKerberosServiceKdc(source.Dq("kerberosservicekdc"));
			SetKerberosToken(source.Dq("kerberostoken"));
			SetKerberosTicketCache(source.Dq("kerberosTicketCache"));
			SetKerberosKeytabFile(source.Dq("kerberosKeytabFile"));
			SetKerberosEncryptionTypes(StringUtil.Tf(source.Dq("kerberosEncryptionTypes"), "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5"));
			this.SetKerberosUseTcp(StringUtil.Tq(source.Dq("kerberosUseTCP"), true));
		}


		/// <summary>
		/// Initializes logging properties.
		/// </summary>
		private void InitLogging(DataRow2 source)
		{
			if (!StringUtil.Nm(source.Dq("verbosity")))
			{
				this.SetLogFile(source.Dq("logfile"));
				SetVerbosity(source.Dq("verbosity"));
				SetHidingRequest(StringUtil.Tx(source.Dq("hidingrequest"), false));
				SetHidingResponse(StringUtil.Tx(source.Dq("hidingresponse"), false));
				SetConnectionId(source.Dq("connectionid"));
				string urlParams = source.Dq("sensitiveurlparams");
				if (!StringUtil.Nm(urlParams))
				{
					SetSensitiveUrlParams(urlParams);
					if ((authScheme != null) && StringUtil.TL(authScheme, "basic"))
					{
						sensitiveUrlParams.Add("Authorization");
					}
				}
				string responseAttributes = source.Dq("sensitiveresponseattributes");
				if (!StringUtil.Nm(responseAttributes))
				{
					this.SetSensitiveResponseAttributes(responseAttributes);
				}
			}
		}


		/// <summary>
		/// Initializes the remaining settings.
		/// </summary>
		private void InitOther(DataRow2 source)
		{
			if (!StringUtil.Nm(source.Dq("attachfile")))
			{
				this.SetAttachFile(source.Dq("attachfile"));
			}
			if (!StringUtil.Nm(source.Dq("charset")))
			{
				this.SetCharset(source.Dq("charset"));
			}
			if (!StringUtil.Nm(source.Dq("retryoncommonerror")))
			{
				SetRetryOnCommonError(StringUtil.Tx(source.Dq("retryoncommonerror"), true));
			}
			if (!StringUtil.Nm(source.Dq("platformerrors")))
			{
				string[] errors = StringUtil.Nb(source.Dq("platformerrors"), true);
				this.platformErrors = new string[errors.Length];
				for (int i = 0; i < this.platformErrors.Length; ++i)
				{
					this.platformErrors[i] = errors[i];
				}
			}
			ReadRetrySettings(source);
			if (!StringUtil.Nm(source.Dq("encodingsensitiveattributes")))
			{
				SetEncodingSensitiveAttributes(StringUtil.Tx(source.Dq("encodingsensitiveattributes"), false));
			}
			if (!StringUtil.Nm(source.Dq("encodingsensitivepostdata")))
			{
				SetEncodingSensitivePostData(StringUtil.Tx(source.Dq("encodingsensitivepostdata"), false));
			}
			postData = source.Dq("");
			postDataIsBytes = StringUtil.Tx(source.Dq("__httpTestFileIsByteData"), postDataIsBytes);
			string testFile = source.Dq("");
			string testOptions = source.Dq("");
			string responseFile = source.Dq("");
			if (!StringUtil.Nm(testFile))
			{
				validation = ResponseValidation.Create(testFile, responseFile, testOptions);
			}
		}


		/// <summary>
		/// Initializes the proxy settings.
		/// </summary>
		private void InitProxy(DataRow2 source)
		{
			SetProxyServer(source.Dq("proxy_server"));
			this.proxyAutoDetect = source.Dq("proxy_auto");
			proxyPort = StringUtil.Tk(source.Dq("proxy_port"), 0);
			proxyUser = source.Dq("proxy_user");
			proxyPassword = source.Dq("proxy_password");
			if (source.Dq("proxy_ssltype") != null)
			{
				proxySslType = source.Dq("proxy_ssltype");
			}
			proxyAuthToken = source.Dq("proxy_authtoken");
			proxyConfig = source.Dq("");
			this.proxyExceptions = source.Dq("proxy_exceptions");
		}


		/// <summary>
		/// Initializes the firewall settings.
		/// </summary>
		private void InitFirewall(DataRow2 source)
		{
			firewallServer = source.Dq("firewall_server");
			firewallPort = StringUtil.Tk(source.Dq("firewall_port"), 0);
			this.firewallUser = source.Dq("firewall_user");
			firewallPassword = source.Dq("firewall_password");
			this.firewallType = StringUtil.Tf(source.Dq("firewall_type"), "");
		}


		/// <summary>
		/// Sets the internal config settings.
		/// </summary>
		private void InitInternalConfigs(DataRow2 source)
		{
			if (source.Dc("internalconfig") > 0)
			{
				for (int count = source.Dc("internalconfig"), i = 0; i < count; ++i)
				{
					this.AddInternalConfig(source.Lq("internalconfig", i));
				}
			}
			string recordFile = source.Dq("recordtofile");
			if (!StringUtil.Nm(recordFile))
			{
				this.AddInternalConfig("RecordToFile=\"" + recordFile + "\"");
			}
			if (StringUtil.Tx(source.Dq("UseInternalSecurityAPI"), false))
			{
				this.AddInternalConfig("UseInternalSecurityAPI=true");
			}
			else if (StringUtil.Tx(source.Dq("UseManagedSecurityAPI"), false))
			{
				this.AddInternalConfig("UseManagedSecurityAPI=true");
			}
			if (StringUtil.Tx(source.Dq("UsePlatformHTTP"), false))
			{
				this.AddInternalConfig("UsePlatformHTTPClient=true");
			}
			if (!StringUtil.Nm(source.Dq("SSLEnabledProtocols")))
			{
				this.AddInternalConfig("SSLEnabledProtocols=" + source.Dq("SSLEnabledProtocols"));
			}
			if (StringUtil.Tx(source.Dq("PreAuthenticate"), false))
			{
				this.AddInternalConfig("PreAuthenticate=true");
			}
			if (!StringUtil.Nm(source.Dq("PostDataAfterNegotiate")))
			{
				this.AddInternalConfig("PostDataAfterNegotiate=" + StringUtil.Tx(source.Dq("PostDataAfterNegotiate"), true).ToString());
			}
			this.AddInternalConfig("AlwaysFireStartTransfer=" + StringUtil.Tx(source.Dq("AlwaysFireStartTransfer"), true).ToString());
		}


		/// <summary>
		/// Gets the content of the HTTP Accept header as a string.
		/// </summary>
		public string GetAcceptHeader()
		{
			return acceptHeader;
		}


		/// <summary>
		/// Sets the content of the HTTP Accept header as a string.
		/// </summary>
		public void SetAcceptHeader(string value)
		{
			acceptHeader = value;
		}


		/// <summary>
		/// Gets the file to be appended to the HTTP POST call as a stream.
		/// </summary>
		public IRequestBody GetBodySource()
		{
			return this.bodySource;
		}


		/// <summary>
		/// Sets the file to be appended to the HTTP POST call based on a file path.
		/// </summary>
		public void SetAttachFile(string value)
		{
			try
			{
				SetBodySource((IRequestBody)new FileRequestBody(value));
			}
			catch (Exception)
			{
				throw new HttpRequestException("Unable to open the file.");
			}
		}


		/// <summary>
		/// Sets the file to be appended to the HTTP POST call based on a stream.
		/// </summary>
		public void SetBodySource(IRequestBody value)
		{
			if (value != null)
			{
				this.bodySource = value;
				hasBodySource = true;
			}
		}


		/// <summary>
		/// Gets the authentication scheme.
		/// </summary>
		public string GetAuthScheme()
		{
			return authScheme;
		}


		/// <summary>
		/// Sets the authentication scheme.
		/// </summary>
		public void SetAuthScheme(string value)
		{
			this.authScheme = value;
		}


		/// <summary>
		/// Gets the content of the HTTP Authorization header as a string.
		/// </summary>
		public string GetAuthorization()
		{
			return this.authorization;
		}


		/// <summary>
		/// Sets the content of the HTTP Authorization header as a string.
		/// </summary>
		public void SetAuthorization(string value)
		{
			authorization = value;
		}


		/// <summary>
		/// Gets the charset of the request.
		/// </summary>
		public string GetCharset()
		{
			return charset;
		}


		/// <summary>
		/// Sets the charset of the request.
		/// </summary>
		public void SetCharset(string value)
		{
			charset = value;
		}


		/// <summary>
		/// Returns the cookies as name and value pairs.
		/// </summary>
		public KeyValueMap<string, string> GetCookies()
		{
			return cookies;
		}


		/// <summary>
		/// Adds a cookie as a name and value pair.
		/// </summary>
		public void AddCookie(string name, string value)
		{
			this.cookies.N(name, value);
		}


		/// <summary>
		/// Adds a content type as binary.
		/// </summary>
		public void AddBinaryContentType(string value)
		{
			this.contentTypes.N(value.ToLower(), "binary");
		}


		/// <summary>
		/// Determines if a content type is treated as text.
		/// </summary>
		public bool IsTextContentType(string value)
		{
			if (StringUtil.Nm(value))
			{
				return true;
			}
			value = StringUtil.TO(value.ToLower(), true, ";")[0];
			return (!contentTypes.ContainsKey(value)) || this.contentTypes.N(value).Equals("text");
		}


		/// <summary>
		/// Gets the internal config settings.
		/// </summary>
		public IList<string> GetInternalConfigs()
		{
			return this.internalConfigs;
		}


		/// <summary>
		/// Adds an internal config setting.
		/// </summary>
		public void AddInternalConfig(string value)
		{
			internalConfigs.Add(value);
		}


		/// <summary>
		/// Determines if the internal or managed security API is configured.
		/// </summary>
		public bool UsesSecurityApi()
		{
			foreach (string config in this.internalConfigs)
			{
				if (StringUtil.TL(config, "UseInternalSecurityAPI=true"))
				{
					return true;
				}
				if (StringUtil.TL(config, "UseManagedSecurityAPI=true"))
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Determines if an internal config setting is present.
		/// </summary>
		public bool HasInternalConfig(string value)
		{
			foreach (string config in this.internalConfigs)
			{
				if (StringUtil.TL(config, value))
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Gets the connection Id to identify what connection string session this request belongs to.
		/// </summary>
		public string GetConnectionId()
		{
			return this.connectionId;
		}


		/// <summary>
		/// Sets the connection Id to identify what connection string session this request belongs to.
		/// </summary>
		public void SetConnectionId(string value)
		{
			this.connectionId = value;
		}


		/// <summary>
		/// Gets the connection pool key to identify what connection pool this request belongs to.
		/// </summary>
		public string GetConnectionPoolKey()
		{
			return this.connectionPoolKey;
		}


		/// <summary>
		/// Sets the connection pool key to identify what connection pool this request belongs to.
		/// </summary>
		public void SetConnectionPoolKey(string value)
		{
			this.connectionPoolKey = value;
		}


		/// <summary>
		/// Gets the content of the Accept-Encoding header as a string.
		/// </summary>
		public string GetContentEncoding()
		{
			return this.contentEncoding;
		}


		/// <summary>
		/// Sets the content of the Accept-Encoding header as a string.
		/// </summary>
		public void SetContentEncoding(string value)
		{
			this.contentEncoding = value;
		}


		/// <summary>
		/// Gets the content of the Content-Type header as a string.
		/// </summary>
		public string GetContentType()
		{
			return contentType;
		}


		/// <summary>
		/// Sets the content of the Content-Type header as a string.
		/// </summary>
		public void SetContentType(string value)
		{
			this.contentType = value;
		}


		/// <summary>
		/// Gets the HTTP Verb as a string.
		/// </summary>
		public string GetHttpMethod()
		{
			return this.httpMethod;
		}


		/// <summary>
		/// Gets if sensitive post data should be encoded.
		/// </summary>
		public bool GetEncodingSensitivePostData()
		{
			return this.encodingSensitivePostData;
		}


		/// <summary>
		/// Sets if sensitive post data should be encoded.
		/// </summary>
		public void SetEncodingSensitivePostData(bool value)
		{
			this.encodingSensitivePostData = value;
		}


		/// <summary>
		/// Sets if sensitive attributes should be encoded.
		/// </summary>
		public void SetEncodingSensitiveAttributes(bool value)
		{
			this.encodingSensitiveAttributes = value;
		}


		/// <summary>
		/// Gets if sensitive attributes should be encoded.
		/// </summary>
		public bool GetEncodingSensitiveAttributes()
		{
			return this.encodingSensitiveAttributes;
		}


		/// <summary>
		/// Reads the retry and error handling settings of the request.
		/// </summary>
		public void ReadRetrySettings(DataRow2 source)
		{
			if (!StringUtil.Nm(source.Dq("retrystatuscodes")))
			{
				string[] codes = StringUtil.Nb(source.Dq("retrystatuscodes"), true);
				retryStatusCodes = new int[codes.Length];
				for (int i = 0; i < codes.Length; ++i)
				{
					retryStatusCodes[i] = StringUtil.NG(codes[i]);
				}
			}
			if (!StringUtil.Nm(source.Dq("keynotfoundstatuscodes")))
			{
				string[] codes = StringUtil.Nb(source.Dq("keynotfoundstatuscodes"), true);
				keyNotFoundStatusCodes = new int[codes.Length];
				for (int i = 0; i < codes.Length; ++i)
				{
					keyNotFoundStatusCodes[i] = StringUtil.NG(codes[i]);
				}
			}
			if (!StringUtil.Nm(source.Dq("errormessageencoding")))
			{
				SetErrorMessageEncoding(source.Dq("errormessageencoding"));
			}
			int count = source.Dc("errorcodepath");
			if (count > 0)
			{
				for (int i = 0; i < count; ++i)
				{
					this.errorCodePaths.Add(source.Lq("errorcodepath", i));
				}
			}
			count = source.Dc("errormessagepath");
			if (count > 0)
			{
				for (int i = 0; i < count; ++i)
				{
					this.errorMessagePaths.Add(source.Lq("errormessagepath", i));
				}
			}
			count = source.Dc("errorretrypath");
			if (count > 0)
			{
				string match = "EQUALS";
				if ((!StringUtil.Nm(source.Dq("retrymatch"))) && StringUtil.TL(source.Dq("retrymatch"), "CONTAINS"))
				{
					match = "CONTAINS";
				}
				for (int i = 0; i < count; ++i)
				{
					FilterRule rule = new FilterRule("");
					rule.P(source.Lq("errorretrypath", i));
					rule.m(source.Lq("errorretryvalue", i));
					if (source.Dc("errormaxreqretries") > i)
					{
						rule.y(StringUtil.Tk(source.Lq("errormaxreqretries", i), -1));
					}
					if (source.Dc("errorretrywaittime") > i)
					{
						rule.A(StringUtil.Tk(source.Lq("errorretrywaittime", i), -1));
					}
					rule.Q(match);
					this.errorRetryRules.Add(rule);
				}
			}
		}


		/// <summary>
		/// Gets the paths of the error codes.
		/// </summary>
		public ItemList<string> GetErrorCodePaths()
		{
			return this.errorCodePaths;
		}


		/// <summary>
		/// Gets the encoding of error messages.
		/// </summary>
		public string GetErrorMessageEncoding()
		{
			return this.errorMessageEncoding;
		}


		/// <summary>
		/// Sets the encoding of error messages.
		/// </summary>
		public void SetErrorMessageEncoding(string value)
		{
			errorMessageEncoding = value;
		}


		/// <summary>
		/// Gets the paths of the error messages.
		/// </summary>
		public ItemList<string> GetErrorMessagePaths()
		{
			return this.errorMessagePaths;
		}


		/// <summary>
		/// Gets the password for the firewall.
		/// </summary>
		public string GetFirewallPassword()
		{
			return this.firewallPassword;
		}


		/// <summary>
		/// Sets the password for the firewall.
		/// </summary>
		public void SetFirewallPassword(string value)
		{
			firewallPassword = value;
		}


		/// <summary>
		/// Gets the port for the firewall.
		/// </summary>
		public int GetFirewallPort()
		{
			return this.firewallPort;
		}


		/// <summary>
		/// Sets the port for the firewall.
		/// </summary>
		public void SetFirewallPort(int value)
		{
			firewallPort = value;
		}


		/// <summary>
		/// Gets the address for the firewall.
		/// </summary>
		public string GetFirewallServer()
		{
			return this.firewallServer;
		}


		/// <summary>
		/// Sets the address for the firewall.
		/// </summary>
		public void SetFirewallServer(string value)
		{
			firewallServer = value;
		}


		/// <summary>
		/// Gets the firewall type.
		/// </summary>
		public string GetFirewallType()
		{
			return this.firewallType;
		}


		/// <summary>
		/// Sets the firewall type.
		/// </summary>
		public void SetFirewallType(string value)
		{
			this.firewallType = value;
		}


		/// <summary>
		/// Gets the username for the firewall.
		/// </summary>
		public string GetFirewallUser()
		{
			return this.firewallUser;
		}


		/// <summary>
		/// Sets the username for the firewall.
		/// </summary>
		public void SetFirewallUser(string value)
		{
			this.firewallUser = value;
		}


		/// <summary>
		/// Gets the custom headers.
		/// </summary>
		public ArgumentList GetHeaders()
		{
			return this.headers;
		}


		/// <summary>
		/// Gets the custom headers, combined with common headers.
		/// </summary>
		public ArgumentList BuildHeaders()
		{
			ArgumentList result = (ArgumentList)this.headers.Clone();
			if (!StringUtil.Nm(GetAuthorization()))
			{
				result.S("Authorization", GetAuthorization());
			}
			if (!StringUtil.Nm(GetUserAgent()))
			{
				result.S("User-Agent", GetUserAgent());
			}
			if (!StringUtil.Nm(GetAcceptHeader()))
			{
				result.S("Accept", GetAcceptHeader());
			}
			if (!StringUtil.Nm(GetContentEncoding()))
			{
				result.S("Accept-Encoding", GetContentEncoding());
			}
			if (!StringUtil.Nm(GetContentType()))
			{
				result.S("Content-Type", GetContentType());
			}
			if (!StringUtil.Nm(GetIfModifiedSince()))
			{
				result.S("If-Modified-Since", GetIfModifiedSince());
			}
			if (!StringUtil.Nm(GetReferer()))
			{
				result.S("Referer", GetReferer());
			}
			return result;
		}


		/// <summary>
		/// Gets the value for the specified custom header.
		/// </summary>
		public string GetHeader(string name)
		{
			if (this.headers.ContainsKey(name))
			{
				return (string)this.headers.B(name);
			}
			return null;
		}


		/// <summary>
		/// Adds a custom header to the header list.
		/// </summary>
		public void AddHeader(string name, string value)
		{
			this.headers.S(name, value);
		}


		/// <summary>
		/// Gets the option to follow redirects.
		/// </summary>
		public int GetFollowRedirects()
		{
			return this.followRedirects;
		}


		/// <summary>
		/// Sets the option to follow redirects.
		/// </summary>
		public void SetFollowRedirects(int value)
		{
			followRedirects = value;
		}


		/// <summary>
		/// Gets the option to hide the request in the log.
		/// </summary>
		public bool GetHidingRequest()
		{
			return this.hidingRequest;
		}


		/// <summary>
		/// Sets the option to hide the request in the log.
		/// </summary>
		public void SetHidingRequest(bool value)
		{
			hidingRequest = value;
		}


		/// <summary>
		/// Gets the option to hide the response in the log.
		/// </summary>
		public bool GetHidingResponse()
		{
			return this.hidingResponse;
		}


		/// <summary>
		/// Sets the option to hide the response in the log.
		/// </summary>
		public void SetHidingResponse(bool value)
		{
			this.hidingResponse = value;
		}


		/// <summary>
		/// Gets the post data.
		/// </summary>
		public string GetPostData()
		{
			return this.postData;
		}


		/// <summary>
		/// Sets the post data.
		/// </summary>
		public void SetPostData(string value)
		{
			postData = value;
		}


		/// <summary>
		/// Gets if the post data is byte data.
		/// </summary>
		public bool GetPostDataIsBytes()
		{
			return this.postDataIsBytes;
		}


		/// <summary>
		/// Sets if the post data is byte data.
		/// </summary>
		public void SetPostDataIsBytes(bool value)
		{
			this.postDataIsBytes = value;
		}


		/// <summary>
		/// Gets the HTTP protocol version.
		/// </summary>
		public string GetHttpVersion()
		{
			return httpVersion;
		}


		/// <summary>
		/// Sets the HTTP protocol version.
		/// </summary>
		public void SetHttpVersion(string value)
		{
			if (!StringUtil.Nm(value))
			{
				string version = value;
				if (version.Equals("1.0") || version.Equals("1"))
				{
					this.httpVersion = "1.0";
					return;
				}
				if (version.Equals("1.1"))
				{
					this.httpVersion = "1.1";
					return;
				}
				if (version.Equals("2.0"))
				{
					this.httpVersion = "2.0";
					return;
				}
				throw new HttpRequestException("Unknown HTTP Protocol version: " + version);
			}
			httpVersion = "1.1";
		}


		/// <summary>
		/// Gets the value of the If-Modified-Since HTTP header.
		/// </summary>
		public string GetIfModifiedSince()
		{
			return ifModifiedSince;
		}


		/// <summary>
		/// Sets the value of the If-Modified-Since HTTP header.
		/// </summary>
		public void SetIfModifiedSince(string value)
		{
			ifModifiedSince = value;
		}


		/// <summary>
		/// Gets if the default credentials are used.
		/// </summary>
		public bool GetUsesDefaultCredentials()
		{
			return usesDefaultCredentials;
		}


		/// <summary>
		/// Sets if the default credentials are used.
		/// </summary>
		public void SetUsesDefaultCredentials(bool value)
		{
			usesDefaultCredentials = value;
		}


		/// <summary>
		/// Gets if data can be posted with a GET method.
		/// </summary>
		public bool GetAllowGetWithPostData()
		{
			return this.allowGetWithPostData;
		}


		/// <summary>
		/// Sets if data can be posted with a GET method.
		/// </summary>
		public void SetAllowGetWithPostData(bool value)
		{
			this.allowGetWithPostData = value;
		}


		/// <summary>
		/// Gets the Kerberos service principal name.
		/// </summary>
		public string GetKerberosSpn()
		{
			return kerberosSpn;
		}


		/// <summary>
		/// Sets the Kerberos service principal name.
		/// </summary>
		public void SetKerberosSpn(string value)
		{
			kerberosSpn = value;
		}


		/// <summary>
		/// Gets the Kerberos realm for the user.
		/// </summary>
		public string GetKerberosRealm()
		{
			return this.kerberosRealm;
		}


		/// <summary>
		/// Sets the Kerberos realm for the user.
		/// </summary>
		public void SetKerberosRealm(string value)
		{
			this.kerberosRealm = value;
		}


		/// <summary>
		/// Gets the Kerberos KDC for the user.
		/// </summary>
		public string GetKerberosKdc()
		{
			return this.kerberosKdc;
		}


		/// <summary>
		/// Sets the Kerberos KDC for the user.
		/// </summary>
		public void SetKerberosKdc(string value)
		{
			this.kerberosKdc = value;
		}


		/// <summary>
		/// Gets the Kerberos realm for the service.
		/// </summary>
		public string GetKerberosServiceRealm()
		{
			return this.kerberosServiceRealm;
		}


		/// <summary>
		/// Sets the Kerberos realm for the service.
		/// </summary>
		public void SetKerberosServiceRealm(string value)
		{
			this.kerberosServiceRealm = value;
		}


		/// <summary>
		/// Gets the Kerberos KDC for the service.
		/// </summary>
		public string GetKerberosServiceKdc()
		{
			return this.kerberosServiceKdc;
		}


		/// <summary>
		/// Sets the Kerberos KDC for the service.
		/// </summary>
		public void SetKerberosServiceKdc(string value)
		{
			this.kerberosServiceKdc = value;
		}


		/// <summary>
		/// Gets the advanced option to use existing Kerberos token.
		/// </summary>
		public string GetKerberosToken()
		{
			return this.kerberosToken;
		}


		/// <summary>
		/// Sets the advanced option to use existing Kerberos token.
		/// </summary>
		public void SetKerberosToken(string value)
		{
			this.kerberosToken = value;
		}


		/// <summary>
		/// Gets the Kerberos Ticket Cache to use.
		/// </summary>
		public string GetKerberosTicketCache()
		{
			return this.kerberosTicketCache;
		}


		/// <summary>
		/// Sets the Kerberos Ticket Cache to use.
		/// </summary>
		public void SetKerberosTicketCache(string value)
		{
			this.kerberosTicketCache = value;
		}


		/// <summary>
		/// Gets the path to the Keytab file.
		/// </summary>
		public string GetKerberosKeytabFile()
		{
			return this.kerberosKeytabFile;
		}


		/// <summary>
		/// Sets the path to the Keytab file.
		/// </summary>
		public void SetKerberosKeytabFile(string value)
		{
			this.kerberosKeytabFile = value;
		}


		/// <summary>
		/// Gets the encryption types for Kerberos.
		/// </summary>
		public string GetKerberosEncryptionTypes()
		{
			return kerberosEncryptionTypes;
		}


		/// <summary>
		/// Sets the encryption types for Kerberos.
		/// </summary>
		public void SetKerberosEncryptionTypes(string value)
		{
			kerberosEncryptionTypes = value;
		}


		/// <summary>
		/// Gets whether the Kerberos KDC should be contacted over UDP or TCP.
		/// </summary>
		public bool GetKerberosUseTcp()
		{
			return kerberosUseTcp;
		}


		/// <summary>
		/// Sets whether the Kerberos KDC should be contacted over UDP or TCP.
		/// </summary>
		public void SetKerberosUseTcp(bool value)
		{
			kerberosUseTcp = value;
		}


		/// <summary>
		/// Gets the Kerberos delegation option.
		/// </summary>
		public bool GetKerberosDelegation()
		{
			return this.kerberosDelegation;
		}

		/// <summary>
		/// Gets the user-defined HTTP error status codes whose associated HTTP responses indicate that the key could not be found.
		/// </summary>
		public int[] GetKeyNotFoundStatusCodes()
		{
			return this.keyNotFoundStatusCodes;
		}


		/// <summary>
		/// Sets the user-defined HTTP error status codes whose associated HTTP responses indicate that the key could not be found.
		/// </summary>
		public void SetKeyNotFoundStatusCodes(int[] value)
		{
			keyNotFoundStatusCodes = value;
		}


		/// <summary>
		/// Gets the local file.
		/// </summary>
		public string GetLocalFile()
		{
			return this.localFile;
		}


		/// <summary>
		/// Sets the local file.
		/// </summary>
		public void SetLocalFile(string value)
		{
			localFile = value;
		}


		/// <summary>
		/// Gets the response source.
		/// </summary>
		public IRequestBody GetResponseSource()
		{
			return this.responseSource;
		}


		/// <summary>
		/// Gets the local host of the request.
		/// </summary>
		public string GetLocalHost()
		{
			return localHost;
		}


		/// <summary>
		/// Sets the local host of the request.
		/// </summary>
		public void SetLocalHost(string value)
		{
			this.localHost = value;
		}


		/// <summary>
		/// Gets the shared logger of the request.
		/// </summary>
		public ILogger GetLogger()
		{
			return this.logger;
		}


		/// <summary>
		/// Sets the shared logger of the request.
		/// </summary>
		public void SetLogger(ILogger value)
		{
			this.logger = value;
		}


		/// <summary>
		/// Gets the TrustStore of the request.
		/// </summary>
		public IParameterBinder GetTrustStore()
		{
			return this.trustStore;
		}


		/// <summary>
		/// Sets the TrustStore of the request.
		/// </summary>
		public void SetTrustStore(IParameterBinder value)
		{
			if (value == null)
			{
				value = NullTrustStore.Instance;
			}
			trustStore = value;
		}


		/// <summary>
		/// Sets the log file.
		/// </summary>
		public void SetLogFile(string value)
		{
			this.logFile = value;
		}


		/// <summary>
		/// Gets the response validation settings.
		/// </summary>
		public ResponseValidation GetValidation()
		{
			return this.validation;
		}


		/// <summary>
		/// Sets the response validation settings.
		/// </summary>
		public void SetValidation(ResponseValidation value)
		{
			this.validation = value;
		}


		/// <summary>
		/// Gets the password of the user.
		/// </summary>
		public string GetPassword()
		{
			return this.password;
		}


		/// <summary>
		/// Sets the password of the user.
		/// </summary>
		public void SetPassword(string value)
		{
			this.password = value;
		}


		/// <summary>
		/// Gets the proxy auto-detect option.
		/// </summary>
		public string GetProxyAutoDetect()
		{
			return this.proxyAutoDetect;
		}


		/// <summary>
		/// Sets the proxy auto-detect option.
		/// </summary>
		public void SetProxyAutoDetect(string value)
		{
			this.proxyAutoDetect = value;
		}


		/// <summary>
		/// Gets the proxy config.
		/// </summary>
		public string GetProxyConfig()
		{
			return this.proxyConfig;
		}


		/// <summary>
		/// Sets the proxy config.
		/// </summary>
		public void SetProxyConfig(string value)
		{
			this.proxyConfig = value;
		}


		/// <summary>
		/// Gets the proxy authentication token.
		/// </summary>
		public string GetProxyAuthToken()
		{
			return this.proxyAuthToken;
		}


		/// <summary>
		/// Gets the proxy exceptions.
		/// </summary>
		public string GetProxyExceptions()
		{
			return this.proxyExceptions;
		}


		/// <summary>
		/// Sets the proxy exceptions.
		/// </summary>
		public void SetProxyExceptions(string value)
		{
			this.proxyExceptions = value;
		}


		/// <summary>
		/// Gets the password for the proxy.
		/// </summary>
		public string GetProxyPassword()
		{
			return this.proxyPassword;
		}


		/// <summary>
		/// Sets the password for the proxy.
		/// </summary>
		public void SetProxyPassword(string value)
		{
			this.proxyPassword = value;
		}


		/// <summary>
		/// Gets the port for the proxy.
		/// </summary>
		public int GetProxyPort()
		{
			return this.proxyPort;
		}


		/// <summary>
		/// Sets the port for the proxy.
		/// </summary>
		public void SetProxyPort(int value)
		{
			proxyPort = value;
		}


		/// <summary>
		/// Gets the address for the proxy.
		/// </summary>
		public string GetProxyServer()
		{
			return this.proxyServer;
		}


		/// <summary>
		/// Sets the address for the proxy.
		/// </summary>
		public void SetProxyServer(string value)
		{
			if (!StringUtil.Nm(value))
			{
				if (StringUtil.TN(value, "http://", true))
				{
					throw Translator.Localize("HttpException", "The ProxyServer property is invalid. Please remove http:// from the value.", Array.Empty<object>());
				}
				if (StringUtil.TN(value, "https://", true))
				{
					throw Translator.Localize("HttpException", "The ProxyServer property is invalid. Please remove https:// from the value.", Array.Empty<object>());
				}
				if ((StringUtil.TI(value, ":", true)) && StringUtil.Cr(StringUtil2.d(value, value.LastIndexOf(":") + 1)))
				{
					throw Translator.Localize("HttpException", "The ProxyServer property is invalid. Please remove the port from the value.", Array.Empty<object>());
				}
			}
			proxyServer = value;
		}


		/// <summary>
		/// Gets the proxy SSL Type
		/// </summary>
		public string GetProxySslType()
		{
			return this.proxySslType;
		}


		/// <summary>
		/// Sets the proxy SSL Type
		/// </summary>
		public void SetProxySslType(string value)
		{
			proxySslType = value;
		}


		/// <summary>
		/// Gets the username for the proxy.
		/// </summary>
		public string GetProxyUser()
		{
			return this.proxyUser;
		}


		/// <summary>
		/// Sets the username for the proxy.
		/// </summary>
		public void SetProxyUser(string value)
		{
			proxyUser = value;
		}


		/// <summary>
		/// Gets the content of the HTTP Referer header as a string.
		/// </summary>
		public string GetReferer()
		{
			return this.referer;
		}


		/// <summary>
		/// Sets the content of the HTTP Referer header as a string.
		/// </summary>
		public void SetReferer(string value)
		{
			referer = value;
		}


		/// <summary>
		/// Gets the option to retry exceptions on common HTTP codes.
		/// </summary>
		public bool GetRetryOnCommonError()
		{
			return retryOnCommonError;
		}


		/// <summary>
		/// Sets the option to retry exceptions on common HTTP codes.
		/// </summary>
		public void SetRetryOnCommonError(bool value)
		{
			retryOnCommonError = value;
		}


		/// <summary>
		/// Gets the error retry rules of the request.
		/// </summary>
		public ItemList<FilterRule> GetErrorRetryRules()
		{
			return errorRetryRules;
		}


		/// <summary>
		/// Gets the user-defined platform error identifiers.
		/// </summary>
		public string[] GetPlatformErrors()
		{
			return this.platformErrors;
		}


		/// <summary>
		/// Sets the user-defined platform error identifiers.
		/// </summary>
		public void SetPlatformErrors(string[] value)
		{
			platformErrors = value;
		}


		/// <summary>
		/// Gets the user-defined HTTP error status codes whose associated HTTP responses should be retried.
		/// </summary>
		public int[] GetRetryStatusCodes()
		{
			return this.retryStatusCodes;
		}

		/// <summary>
		/// Sets the user-defined HTTP error status codes whose associated HTTP responses should be retried.
		/// </summary>
		public void SetRetryStatusCodes(int[] value)
		{
			retryStatusCodes = value;
		}


		/// <summary>
		/// Sets the user-defined URL parameters whose values should be masked in the log.
		/// </summary>
		public void SetSensitiveUrlParams(string value)
		{
			sensitiveUrlParams = StringUtil.GC(StringUtil.Nb(value, true));
		}


		/// <summary>
		/// Gets the user-defined URL parameters whose values should be masked in the log.
		/// </summary>
		public ItemList2<string> GetSensitiveUrlParams()
		{
			return sensitiveUrlParams;
		}


		/// <summary>
		/// Sets the user-defined response attributes whose values should be masked in the log.
		/// </summary>
		public void SetSensitiveResponseAttributes(string value)
		{
			sensitiveResponseAttributes = StringUtil.GC(StringUtil.Nb(value, true));
		}


		/// <summary>
		/// Gets the user-defined response attributes whose values should be masked in the log.
		/// </summary>
		public ItemList2<string> GetSensitiveResponseAttributes()
		{
			return this.sensitiveResponseAttributes;
		}


		/// <summary>
		/// Gets the request attributes whose values should be masked in the log.
		/// </summary>
		public ItemList2<string> GetRequestSensitiveAttributes()
		{
			return this.requestSensitiveAttributes;
		}


		/// <summary>
		/// Gets the post data attributes whose values should be masked in the log.
		/// </summary>
		public ItemList2<string> GetPostSensitiveAttributes()
		{
			return this.postSensitiveAttributes;
		}


		/// <summary>
		/// Gets the ignored attributes.
		/// </summary>
		public ItemList2<string> GetIgnoredAttributes()
		{
			return this.ignoredAttributes;
		}


		/// <summary>
		/// Gets the user defined sslcert configuration property.
		/// </summary>
		public string GetCertFile()
		{
			return certFile;
		}


		/// <summary>
		/// Sets the user defined sslcert configuration property.
		/// </summary>
		public void SetCertFile(string value)
		{
			certFile = value;
		}


		/// <summary>
		/// Gets the user defined SSLClientCert configuration property.
		/// </summary>
		public string GetClientCert()
		{
			return clientCert;
		}


		/// <summary>
		/// Sets the user defined SSLClientCert configuration property.
		/// </summary>
		public void SetClientCert(string value)
		{
			clientCert = value;
		}


		/// <summary>
		/// Gets the user defined SSLClientCertPassword configuration property.
		/// </summary>
		public string GetClientCertPassword()
		{
			return this.clientCertPassword;
		}


		/// <summary>
		/// Sets the user defined SSLClientCertPassword configuration property.
		/// </summary>
		public void SetClientCertPassword(string value)
		{
			clientCertPassword = value;
		}


		/// <summary>
		/// Gets the user defined SSLClientCertSubject configuration property.
		/// </summary>
		public string GetClientCertSubject()
		{
			return clientCertSubject;
		}


		/// <summary>
		/// Sets the user defined SSLClientCertSubject configuration property.
		/// </summary>
		public void SetClientCertSubject(string value)
		{
			clientCertSubject = value;
		}


		/// <summary>
		/// Gets the user defined SSLClientCertType configuration property.
		/// </summary>
		public string GetClientCertType()
		{
			return this.clientCertType;
		}


		/// <summary>
		/// Gets the SSL protocol.
		/// </summary>
		public int GetSslProtocol()
		{
			return sslProtocol;
		}


		/// <summary>
		/// Sets the user defined SSLClientCertType configuration property.
		/// </summary>
		public void SetClientCertType(string value)
		{
			this.clientCertType = value;
		}


		/// <summary>
		/// Get the TransferDataLimit value.
		/// </summary>
		public int GetTransferDataLimit()
		{
			return this.transferDataLimit;
		}


		/// <summary>
		/// Set the TransferDataLimit property.
		/// </summary>
		public void ParseTransferDataLimit(string value)
		{
			this.SetTransferDataLimit(StringUtil.Tk(value, transferDataLimit));
		}


		/// <summary>
		/// Set the TransferDataLimit value.
		/// </summary>
		public void SetTransferDataLimit(int value)
		{
			this.transferDataLimit = value;
		}


		/// <summary>
		/// Gets the HttpInBufferSize value.
		/// </summary>
		public int GetHttpInBufferSize()
		{
			return this.httpInBufferSize;
		}


		/// <summary>
		/// Sets the HttpInBufferSize property.
		/// </summary>
		public void SetHttpInBufferSize(int value)
		{
			this.httpInBufferSize = value;
		}

		/// <summary>
		/// Gets the Timeout property.
		/// </summary>
		public int GetTimeout()
		{
			return this.timeout;
		}


		/// <summary>
		/// Sets the Timeout property.
		/// </summary>
		public void SetTimeout(int value)
		{
			timeout = value;
		}


		/// <summary>
		/// Gets the connection limit.
		/// </summary>
		public int GetConnectionLimit()
		{
			return this.connectionLimit;
		}


		/// <summary>
		/// Gets the URL of the request.
		/// </summary>
		public string GetUrl()
		{
			return this.url;
		}


		/// <summary>
		/// Sets the URL of the request.
		/// </summary>
		public void SetUrl(string value)
		{
			this.url = value;
		}


		/// <summary>
		/// Gets if a body source is set.
		/// </summary>
		public bool HasBodySource()
		{
			return this.hasBodySource;
		}


		/// <summary>
		/// Gets the user name.
		/// </summary>
		public string GetUserName()
		{
			return this.userName;
		}


		/// <summary>
		/// Sets the user name.
		/// </summary>
		public void SetUserName(string value)
		{
			this.userName = value;
		}


		/// <summary>
		/// Gets the UserAgent property.
		/// </summary>
		public string GetUserAgent()
		{
			return userAgent;
		}


		/// <summary>
		/// Sets the UserAgent property.
		/// </summary>
		public void SetUserAgent(string value)
		{
			userAgent = value;
		}


		/// <summary>
		/// Gets the option to check the server certificate.
		/// </summary>
		public bool GetCheckServerCert()
		{
			return this.checkServerCert;
		}


		/// <summary>
		/// Sets the option to check the server certificate.
		/// </summary>
		public void SetCheckServerCert(bool value)
		{
			this.checkServerCert = value;
		}


		/// <summary>
		/// Gets if the URL is required.
		/// </summary>
		public bool GetUrlRequired()
		{
			return this.urlRequired;
		}


		/// <summary>
		/// Sets the verbosity property.
		/// </summary>
		public void SetVerbosity(string value)
		{
			verbosity = StringUtil.Tk(value, 1);
		}


		/// <summary>
		/// Reads and checks the user configured URL.
		/// </summary>
		private string ReadUrl(DataRow2 source)
		{
			string value = source.Dq("url");
			if ((value != null) && !value.ToLower().StartsWith("http://") && !value.ToLower().StartsWith("https://"))
			{
				throw Translator.Localize("HttpException", "The url must begin with http:// or https://", Array.Empty<object>());
			}
			return value;
		}


		/// <summary>
		/// Gets the FollowRedirects Count configuration property.
		/// </summary>
		private int ParseFollowRedirects(string value)
		{
			if (StringUtil.TL(value, "True"))
			{
				return 1;
			}
			if (StringUtil.TL(value, "False"))
			{
				return 0;
			}
			return StringUtil.Tk(value, followRedirects);
		}
	}
}

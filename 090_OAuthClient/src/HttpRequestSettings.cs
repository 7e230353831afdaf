/*
 * Collects the settings of one HTTP request from the attributes of a MIRORELItem: URL, headers,
 * cookies, credentials, Kerberos, SSL, proxy, firewall, logging, retry rules and body. It hands
 * them out through getter and setter pairs. Initialize runs the load steps in a fixed order, and
 * later steps read state that earlier ones leave, so the order matters: the logging step reads the
 * auth scheme that loadConnectionProperties stores. Any exception raised while loading surfaces as
 * a TimeParseException carrying the original message. BuildRequestHeaders later lays the
 * individual header fields over the custom header collection to produce the headers for the
 * request.
 */
namespace OAuthClient
{
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;
    using MelmeTro;

    internal partial class HttpRequestSettings
    {
        /// <summary>
        /// Body to send; set only through SetRequestBody or LoadBodyFromFile, which also raise
        /// hasBody.
        /// </summary>
        private BinaryValue requestBody;
        private BinaryValue fallbackBody;
        private ILogger logger;
        /// <summary>
        /// Holds the SSL validator built by SslConfigurator; SetTrustStore swaps a null for
        /// NoOpSslValidator.Instance, so after that call this is not null.
        /// </summary>
        private ILogWriter trustStore;
        private string accept;
        private string authorization;
        private string authScheme;
        private string acceptEncoding;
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
        private bool forceNewConnection;
        private string localHost;
        private string localFile;
        private string password;
        private string referer;
        private string sslCertificate;
        private string sslClientCertificate;
        private string sslClientCertificatePassword;
        private string sslClientCertificateSubject;
        private string sslClientCertificateType;
        /// <summary>
        /// Visible to derived types and to the assembly; Initialize reads the url attribute only
        /// while this is still null, so a URL assigned before Initialize is kept.
        /// </summary>
        protected internal string Url;
        /// <summary>
        /// Becomes true when SetRequestBody receives a non-null body; SetHasBody can change it
        /// directly.
        /// </summary>
        private bool hasBody;
        private string user;
        private string userAgent;
        private bool encodeSensitivePostData;
        private bool encodeSensitiveAttributes;
        private bool hideRequest;
        private bool hideResponse;
        private bool useNtlmV1;
        private bool allowGetWithPostData;
        private string logFile;
        private string testFile;
        private bool testFileIsByteData;
        private TestOptions generatedTestFile;
        private string errorMessageEncoding;
        private string proxyServer;
        private string proxyUser;
        private string proxyPassword;
        private string proxyAuthScheme;
        private string proxyAuthToken;
        private string proxyExceptions;
        private string firewallPassword;
        private int firewallPort;
        private string firewallServer;
        private string firewallType;
        private string firewallUser;
        /// <summary>
        /// Entries are "Name=value" strings, for example "PreAuthenticate=true", filled by
        /// setInternalConfigSettings and searched case-insensitively by HasInternalConfig.
        /// </summary>
        private IList<string> internalConfig = new ItemList<string>();
        /// <summary>
        /// Replaced as a whole by SetSensitiveUrlParams, so anything added to it before that call
        /// is lost.
        /// </summary>
        private ItemList<string> sensitiveUrlParams = new ItemList<string>();
        private ItemList<string> sensitiveResponseAttributes = new ItemList<string>();
        private ItemList<string> ignoredAttributes = new ItemList<string>();
        private ItemList<string> preservedAttributes = new ItemList<string>();
        private ItemList<string> excludedAttributes = new ItemList<string>();
        /// <summary>
        /// Custom headers from the header:name and header:value attributes; BuildRequestHeaders
        /// works on a clone of it and lays the individual header fields on top.
        /// </summary>
        private HeaderCollection headers = new HeaderCollection();
        private VariableDictionary<string, string> cookies = new VariableDictionary<string, string>();
        /// <summary>
        /// Maps a lower-cased media type without parameters to "binary"; types not in the map count
        /// as text in IsTextContentType.
        /// </summary>
        private VariableDictionary<string, string> contentTypes = new VariableDictionary<string, string>();
        private string charset = "utf-8";
        private string contentType = "application/x-www-form-urlencoded";
        /// <summary>
        /// The same list is used as the fallback in loadConnectionProperties when the
        /// kerberosEncryptionTypes attribute is empty.
        /// </summary>
        private string kerberosEncryptionTypes = "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5";
        private bool kerberosUseTcp = true;
        private int debugLevel = -1;
        private string httpMethod = "POST";
        /// <summary>
        /// Redirect setting as an integer; parseFollowRedirects turns "True" into 1 and "False"
        /// into 0.
        /// </summary>
        private int followRedirects = 1;
        private bool useKeepAlive = true;
        private bool autoDecompress = true;
        private int timeoutSeconds = 60;
        private int retryCount = -1;
        private int transferDataLimit = 102400;
        private int httpInBufferSize = 262144;
        private int verbosity = -1;
        /// <summary>
        /// The error code and message path queues and the retry rule queue are only appended to, so
        /// running a configure method twice on one instance adds the entries again.
        /// </summary>
        private ItemQueue<string> errorCodePaths = new ItemQueue<string>();
        private ItemQueue<string> errorMessagePaths = new ItemQueue<string>();
        private ItemQueue<FilterCondition> retryRules = new ItemQueue<FilterCondition>();
        /// <summary>
        /// Starts as an empty array rather than null, so callers can iterate it even when the
        /// platformerrors attribute is missing.
        /// </summary>
        private string[] platformErrors = new string[0];
        private bool retryOnCommonError = true;
        private int[] retryStatusCodes = new int[0];
        private int[] keyNotFoundStatusCodes = new int[0];
        /// <summary>
        /// loadProxyProperties overwrites this with the raw proxy_auto attribute, so the "false"
        /// default only lasts when that loader is not run.
        /// </summary>
        private string proxyAuto = "false";
        /// <summary>
        /// Starts at -1, but loadProxyProperties parses proxy_port with 0 as the fallback argument.
        /// </summary>
        private int proxyPort = -1;
        private string proxySslType = "auto";

        /// <summary>
        /// Runs the full attribute load right away; the parameterless constructor leaves every
        /// field at its initializer so a caller can use the setters or call Initialize later.
        /// </summary>
        public HttpRequestSettings(MIRORELItem request, ILogger log)
        {
            Initialize(request, log);
        }

        public HttpRequestSettings()
        {
        }

        /**
         * <summary>Populates the request settings using the attributes of the <code>MIRORELItem</code> of this connection definition.</summary>
         * <param name="collection"><code>MIRORELItem</code></param>
         * <param name="log"><code>ILogger</code></param>
         * <exception cref="TimeParseException">Thrown when an error occurs while setting connection definition properties.</exception>
         */
        public void Initialize(MIRORELItem collection, ILogger log)
        {
            // Every exception thrown by the steps below, including the HttpException from readUrl
            // and SetProxyServer, is rethrown as a TimeParseException whose message is taken from
            // the original exception.
            try
            {
                // Keep-alive is parsed with true as the fallback argument, matching the field's
                // initial value.
                useKeepAlive = StringUtil2.ParseBool(collection.GetAttr("usehttpkeepalive"), true);
                // A URL already present is not replaced, and a missing or empty url attribute
                // leaves Url untouched instead of setting it to null or "".
                if (Url == null)
                {
                    string url = readUrl(collection);
                    if (url != null && url.Length > 0)
                        SetUrl(url);
                }
                connectionPoolKey = collection.GetAttr("connectionpoolkey");
                this.SetUserAgent(collection.GetAttr("useragent"));
                // The loader names do not match their contents: loadAuthenticationProperties reads
                // the SSL and content settings, and loadConnectionProperties reads user, password,
                // auth scheme and Kerberos.
                loadExecutionProperties(collection);
                loadAuthenticationProperties(collection);
                // Must run before loadLoggingProperties, which reads authScheme to decide whether
                // "Authorization" joins the sensitive URL parameters.
                loadConnectionProperties(collection);
                // The logger is stored before the logging and input steps run, so those steps and
                // their callees can reach it through GetLogger.
                SetLogger(log);
                loadLoggingProperties(collection);
                loadInputProperties(collection);
                // The current timeoutSeconds (60 unless changed before Initialize) is passed as
                // the fallback argument when parsing the timeout attribute.
                SetTimeoutSeconds(StringUtil2.ParseInt(collection.GetAttr("timeout"), timeoutSeconds));
                loadProxyProperties(collection);
                loadFirewallProperties(collection);
                // Runs last, so the internal configuration list reflects the attributes only after
                // everything else has loaded.
                setInternalConfigSettings(collection);
            }
            catch (Exception ex)
            {
                throw new TimeParseException(StringUtil2.GetMessage(ex));
            }
        }

        /// <summary>Populates the request headers and cookies
        /// using the attributes of the `MIRORELItem` of this connection definition.</summary>
        /// <param name="request"><code>MIRORELItem</code></param>
        private void loadExecutionProperties(MIRORELItem request)
        {
            // Header names and values are paired by index, and only up to the smaller of the two
            // counts. Three names and two values give two headers; the third name is dropped.
            if (request.GetAttrCount("header:name") > 0)
                for (int i = System.Math.Min(request.GetAttrCount("header:name"), request.GetAttrCount("header:value")), j = 0; j < i; j++)
                {
                    SetHeader(request.GetAttr("header:name", j), request.GetAttr("header:value", j));
                }
            // Unlike headers, cookies loop to the larger of the two counts, so a name without a
            // matching value (or a value without a name) is still passed to AddCookie with
            // whatever GetAttr returns for the missing index.
            int i1 = Math.Max(request.GetAttrCount("cookiename"), request.GetAttrCount("cookievalue"));
            for (int i2 = 0; i2 < i1; i2++)
                AddCookie(request.GetAttr("cookiename", i2), request.GetAttr("cookievalue", i2));
        }

        /// <summary>
        /// Populates the SSL certificates, trust store, content type, HTTP version, redirect, accept and buffer settings
        /// using the attributes of the <code>MIRORELItem</code> of this connection definition. </summary>
        /// <param name="request"><code>MIRORELItem</code></param>
        private void loadAuthenticationProperties(MIRORELItem request)
        {
            SetSslCertificate(request.GetAttr("sslcert"));
            this.SetLocalHost(request.GetAttr("localhost"));
            SetSslClientCertificate(request.GetAttr("SSLClientCert"));
            SetSslClientCertificatePassword(request.GetAttr("SSLClientCertPassword"));
            // An empty or missing client certificate subject becomes "*".
            SetSslClientCertificateSubject(StringUtil2.IsNullOrEmpty(request.GetAttr("SSLClientCertSubject")) ? "*" : request.GetAttr("SSLClientCertSubject"));
            this.SetSslClientCertificateType(request.GetAttr("SSLClientCertType"));
            try
            {
                // The validator comes from SslConfigurator. A failure is rethrown with a message
                // naming the trust store, and a null result is swapped for
                // NoOpSslValidator.Instance by SetTrustStore.
                SetTrustStore(SslConfigurator.GetValidatorForItem(request));
            }
            catch (Exception ex)
            {
                throw new TimeParseException("Could not initialize platform trust store. Error: " + StringUtil2.GetMessage(ex));
            }
            // The content type is only replaced when the attribute has text, so the
            // form-urlencoded default survives a missing attribute.
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("contenttype")))
                SetContentType(request.GetAttr("contenttype"));
            // SetHttpVersion accepts only "1", "1.0", "1.1" or "2.0" and throws on anything else.
            // Because Initialize wraps that throw, a bad value surfaces as a TimeParseException.
            SetHttpVersion(request.GetAttr("httpverion"));
            // The current transferDataLimit is passed as the fallback argument when the attribute
            // is parsed.
            SetTransferDataLimit(request.GetAttr("TransferDataLimit"));
            SetIfModifiedSince(request.GetAttr("ifmodifiedsince"));
            // Example: "true" gives 1, "FALSE" gives 0, and "5" gives 5. Text that is neither a
            // boolean word nor a number is parsed with the current followRedirects as the fallback
            // argument.
            SetFollowRedirects(parseFollowRedirects(request.GetAttr("followredirects")));
            SetAccept(request.GetAttr("accept"));
            SetReferer(request.GetAttr("referer"));
            SetLocalFile(request.GetAttr("localfile"));
            SetAcceptEncoding(request.GetAttr("contentencoding"));
            SetHttpInBufferSize(StringUtil2.ParseInt(request.GetAttr("HttpInBufferSize"), httpInBufferSize));
            SetAllowGetWithPostData(StringUtil2.ParseBool(request.GetAttr("AllowGETwithPostData"), this.allowGetWithPostData));
            // These media types are registered as binary on every load, after any content type
            // attribute was read, so IsTextContentType reports false for them whatever the
            // request's own content type is.
            foreach (String item in new[] { "application/x-protobuf", "application/grpc", "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "application/vnd.openxmlformats-officedocument.spreadsheetml.document", "application/vnd.openxmlformats-officedocument.presentationml.document", "application/octet-stream", "application/x-thrift", "application/zip", "application/x-zip-compressed", "application/x-gzip", "application/x-tar" })
                AddBinaryContentType(item);
        }

        /// <summary>Populates the user, password, authentication scheme and Kerberos settings
        /// using the attributes of the `MIRORELItem` of this connection definition. </summary>
        /// <param name="request"><code>MIRORELItem</code></param>
        private void loadConnectionProperties(MIRORELItem request)
        {
            SetUser(request.GetAttr("user"));
            SetPassword(request.GetAttr("password"));
            SetAuthScheme(request.GetAttr("authscheme"));
            SetUseNtlmV1(StringUtil2.ParseBool(request.GetAttr("usentlmv1"), false));
            // When a test file is configured, the Authorization value is built as "Basic "
            // followed by EncodeBase64 of "user:password" from the attributes. Otherwise the
            // authentication attribute is used as is, which may be null.
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("__httptestfile")))
                this.SetAuthorization("Basic " + StringUtil2.EncodeBase64(request.GetAttr("user") + ":" + request.GetAttr("password")));
            else
                this.SetAuthorization(request.GetAttr("authentication"));
            SetKerberosSpn(request.GetAttr("kerberosspn"));
            SetKerberosRealm(request.GetAttr("kerberosrealm"));
            SetKerberosKdc(request.GetAttr("kerberoskdc"));
            SetKerberosServiceRealm(request.GetAttr("kerberosservicerealm"));
            SetKerberosServiceKdc(request.GetAttr("kerberosservicekdc"));
            SetKerberosToken(request.GetAttr("kerberostoken"));
            SetKerberosTicketCache(request.GetAttr("kerberosTicketCache"));
            SetKerberosKeytabFile(request.GetAttr("kerberosKeytabFile"));
            // An empty attribute falls back to the same encryption type list the field starts
            // with.
            SetKerberosEncryptionTypes(StringUtil2.IfNullOrEmpty(request.GetAttr("kerberosEncryptionTypes"), "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5"));
            // The kerberosUseTCP attribute is read with ToBoolean and true as the fallback
            // argument.
            SetKerberosUseTcp(StringUtil2.ToBoolean(request.GetAttr("kerberosUseTCP"), true));
        }

        /// <summary>Populates the logging settings, such as verbosity, log file and values to hide in the log,
        /// using the attributes of the <code>MIRORELItem</code> of this connection definition.</summary>
        /// <param name="request"><code>MIRORELItem</code></param>
        private void loadLoggingProperties(MIRORELItem request)
        {
            // The whole logging block runs only when verbosity has text. Without it, the log file,
            // hide flags, connection id and sensitive lists keep whatever values they already had.
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("verbosity")))
            {
                this.SetLogFile(request.GetAttr("logfile"));
                this.SetVerbosity(request.GetAttr("verbosity"));
                this.SetHideRequest(StringUtil2.ParseBool(request.GetAttr("hidingrequest"), false));
                this.SetHideResponse(StringUtil2.ParseBool(request.GetAttr("hidingresponse"), false));
                this.SetConnectionId(request.GetAttr("connectionid"));
                string urlParams = request.GetAttr("sensitiveurlparams");
                if (!StringUtil2.IsNullOrEmpty(urlParams))
                {
                    // SetSensitiveUrlParams replaces the list, so "Authorization" has to be added
                    // after it. Adding it before would lose the entry.
                    SetSensitiveUrlParams(urlParams);
                    // Only the basic scheme, compared case-insensitively, adds Authorization, and
                    // only when sensitiveurlparams itself was given.
                    if (authScheme != null && StringUtil2.EqualsIgnoreCase(authScheme, "basic"))
                        sensitiveUrlParams.Add("Authorization");
                }
                string responseAttributes = request.GetAttr("sensitiveresponseattributes");
                if (!StringUtil2.IsNullOrEmpty(responseAttributes))
                    SetSensitiveResponseAttributes(responseAttributes);
            }
        }

        /// <summary>Populates the request body, charset, retry and error settings and the test file settings
        /// using the attributes of the <code>MIRORELItem</code> of this connection definition.</summary>
        /// <param name="request"><code>MIRORELItem</code></param>
        private void loadInputProperties(MIRORELItem request)
        {
            // A file body replaces any earlier body; if the file cannot be opened,
            // LoadBodyFromFile throws a generic TimeParseException.
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("attachfile")))
                this.LoadBodyFromFile(request.GetAttr("attachfile"));
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("charset")))
                SetCharset(request.GetAttr("charset"));
            // These flags change only when their attribute has text, so the field defaults stay in
            // place otherwise.
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("retryoncommonerror")))
                SetRetryOnCommonError(StringUtil2.ParseBool(request.GetAttr("retryoncommonerror"), true));
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("platformerrors")))
            {
                // The split result is copied element by element into a new array of the same
                // length, replacing the empty default.
                String[] array = StringUtil2.Split(request.GetAttr("platformerrors"), true);
                this.platformErrors = new string[array.Length];
                for (int i = 0; i < this.platformErrors.Length; i++)
                    this.platformErrors[i] = array[i];
            }
            // Retry status codes, key-not-found codes, error paths and retry rules are loaded
            // here, between the platform errors and the encoding flags.
            ConfigureRetry(request);
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("encodingsensitiveattributes")))
                this.SetEncodeSensitiveAttributes(StringUtil2.ParseBool(request.GetAttr("encodingsensitiveattributes"), false));
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("encodingsensitivepostdata")))
                this.SetEncodeSensitivePostData(StringUtil2.ParseBool(request.GetAttr("encodingsensitivepostdata"), false));
            // Assigned raw, so a missing attribute sets testFile to whatever GetAttr returns. The
            // same attribute also switched the Authorization header to Basic in
            // loadConnectionProperties.
            this.testFile = request.GetAttr("__httptestfile");
            // The current testFileIsByteData value is passed as the fallback argument.
            this.testFileIsByteData = StringUtil2.ParseBool(request.GetAttr("__httpTestFileIsByteData"), this.testFileIsByteData);
            string collectionFilepath = request.GetAttr("__genhttptestfile");
            string pluginArgs = request.GetAttr("__genhttptestfileparams");
            string IOStreamDir = request.GetAttr("__genhttptestfilestreamdir");
            // Test options are parsed only when a target path is given; the stream directory and
            // parameter attributes are passed along as read, even when empty.
            if (!StringUtil2.IsNullOrEmpty(collectionFilepath))
                generatedTestFile = TestOptions.Parse(collectionFilepath, IOStreamDir, pluginArgs);
        }

        /// <summary>Populates the Proxy settings
        /// using the attributes of the `MIRORELItem` of this connection definition. </summary>
        /// <param name="request"><code>MIRORELItem</code></param>
        private void loadProxyProperties(MIRORELItem request)
        {
            // SetProxyServer validates the host and throws HttpException for a scheme prefix or a
            // trailing port.
            this.SetProxyServer(request.GetAttr("proxy_server"));
            this.proxyAuto = request.GetAttr("proxy_auto");
            this.proxyPort = StringUtil2.ParseInt(request.GetAttr("proxy_port"), 0);
            this.proxyUser = request.GetAttr("proxy_user");
            this.proxyPassword = request.GetAttr("proxy_password");
            // The SSL type changes only when the attribute exists, so "auto" stays the default;
            // the other proxy fields are overwritten even when their attribute is absent.
            if (request.GetAttr("proxy_ssltype") != null)
                this.proxySslType = request.GetAttr("proxy_ssltype");
            this.proxyAuthToken = request.GetAttr("proxy_authtoken");
            this.proxyAuthScheme = request.GetAttr("proxy_authscheme");
            this.proxyExceptions = request.GetAttr("proxy_exceptions");
        }

        /// <summary> Populates the Firewall settings
        /// using the attributes of the `MIRORELItem` of this connection definition. </summary>
        /// <param name="request"><code>MIRORELItem</code></param>
        private void loadFirewallProperties(MIRORELItem request)
        {
            this.firewallServer = request.GetAttr("firewall_server");
            this.firewallPort = StringUtil2.ParseInt(request.GetAttr("firewall_port"), 0);
            this.firewallUser = request.GetAttr("firewall_user");
            this.firewallPassword = request.GetAttr("firewall_password");
            // A missing firewall type is stored as an empty string rather than null.
            this.firewallType = StringUtil2.IfNullOrEmpty(request.GetAttr("firewall_type"), "");
        }

        /// <summary>Populates the internal configuration settings of the HTTP client
        /// using the attributes of the `MIRORELItem` of this connection definition. </summary>
        /// <param name="request"><code>MIRORELItem</code></param>
        private void setInternalConfigSettings(MIRORELItem request)
        {
            // Each internalconfig attribute is appended in order as it stands; none are parsed or
            // de-duplicated.
            if (request.GetAttrCount("internalconfig") > 0)
            {
                for (int i = request.GetAttrCount("internalconfig"), j = 0; j < i; j++)
                    this.AddInternalConfig(request.GetAttr("internalconfig", j));
            }
            string attr = request.GetAttr("recordtofile");
            if (!StringUtil2.IsNullOrEmpty(attr))
                this.AddInternalConfig("RecordToFile=\"" + attr + "\"");
            // The two security API options are exclusive here. When both attributes are true, only
            // UseInternalSecurityAPI=true is added, because the managed option sits in the else
            // branch.
            if (StringUtil2.ParseBool(request.GetAttr("UseInternalSecurityAPI"), false))
                this.AddInternalConfig("UseInternalSecurityAPI=true");
            else if (StringUtil2.ParseBool(request.GetAttr("UseManagedSecurityAPI"), false))
                this.AddInternalConfig("UseManagedSecurityAPI=true");
            if (StringUtil2.ParseBool(request.GetAttr("UsePlatformHTTP"), false))
                this.AddInternalConfig("UsePlatformHTTPClient=true");
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("SSLEnabledProtocols")))
                this.AddInternalConfig("SSLEnabledProtocols=" + request.GetAttr("SSLEnabledProtocols"));
            if (StringUtil2.ParseBool(request.GetAttr("PreAuthenticate"), false))
                this.AddInternalConfig("PreAuthenticate=true");
            // Added only when the attribute has text. The parsed boolean's ToString gives "True"
            // or "False", for example "PostDataAfterNegotiate=True".
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("PostDataAfterNegotiate")))
                this.AddInternalConfig("PostDataAfterNegotiate=" + StringUtil2.ParseBool(request.GetAttr("PostDataAfterNegotiate"), true).ToString());
            // Always appended, with true as the fallback argument. HasInternalConfig compares
            // ignoring case, so a lookup of "AlwaysFireStartTransfer=true" matches
            // "AlwaysFireStartTransfer=True".
            this.AddInternalConfig("AlwaysFireStartTransfer=" + StringUtil2.ParseBool(request.GetAttr("AlwaysFireStartTransfer"), true).ToString());
        }

        public string GetAccept()
        {
            return accept;
        }

        public void SetAccept(string value)
        {
            accept = value;
        }

        public BinaryValue GetRequestBody()
        {
            return requestBody;
        }

        /// <summary>
        /// Any failure while opening the file is replaced by a TimeParseException with a fixed
        /// message; the original exception is not kept.
        /// </summary>
        public void LoadBodyFromFile(string path)
        {
            try
            {
                this.SetRequestBody(new BinaryInputStream(path));
            }
            catch (Exception)
            {
                throw new TimeParseException("Unable to open the file.");
            }
        }

        /// <summary>
        /// A null body is ignored and leaves both the previous body and hasBody as they were, so
        /// this call cannot clear the body. SetHasBody(false) is the way to drop the flag.
        /// </summary>
        public void SetRequestBody(BinaryValue body)
        {
            if (body != null)
            {
                requestBody = body;
                hasBody = true;
            }
        }

        public string GetAuthScheme()
        {
            return authScheme;
        }

        public void SetAuthScheme(string value)
        {
            authScheme = value;
        }

        public string GetAuthorization()
        {
            return authorization;
        }

        public void SetAuthorization(string value)
        {
            authorization = value;
        }

        public string GetCharset()
        {
            return charset;
        }

        public void SetCharset(string value)
        {
            charset = value;
        }

        public VariableDictionary<string, string> GetCookies()
        {
            return cookies;
        }

        public void AddCookie(string name, string value)
        {
            cookies.Put(name, value);
        }

        /// <summary>
        /// Types are lower-cased before storing, matching the lower-cased lookup in
        /// IsTextContentType; a null type would throw on ToLower.
        /// </summary>
        public void AddBinaryContentType(string type)
        {
            contentTypes.Put(type.ToLower(), "binary");
        }

        /// <summary>
        /// An empty or null type counts as text. Otherwise the type is lower-cased and cut at the
        /// first ";". Example: "Application/ZIP; name=a" becomes "application/zip", which
        /// AddBinaryContentType stored as "binary", so the result is false. "text/plain" is not in
        /// the map, so the result is true.
        /// </summary>
        public bool IsTextContentType(string type)
        {
            if (StringUtil2.IsNullOrEmpty(type))
                return true;
            type = StringUtil2.SplitBy(type.ToLower(), true, ";")[0];
            return !contentTypes.ContainsKey(type) || contentTypes.Get(type).Equals("text");
        }

        public IList<string> GetInternalConfig()
        {
            return internalConfig;
        }

        public void AddInternalConfig(string value)
        {
            internalConfig.Add(value);
        }

        /// <summary>
        /// Reports whether either security API entry written by setInternalConfigSettings is
        /// present; the comparison ignores case.
        /// </summary>
        public bool HasSecurityApiSetting()
        {
            foreach (string item in internalConfig)
            {
                if (StringUtil2.EqualsIgnoreCase(item, "UseInternalSecurityAPI=true"))
                    return true;
                if (StringUtil2.EqualsIgnoreCase(item, "UseManagedSecurityAPI=true"))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only whole-entry matches count, ignoring case. "PreAuthenticate" alone does not match
        /// the stored "PreAuthenticate=true".
        /// </summary>
        public bool HasInternalConfig(string value)
        {
            foreach (string item in internalConfig)
            {
                if (StringUtil2.EqualsIgnoreCase(item, value))
                    return true;
            }
            return false;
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

        public void SetConnectionPoolKey(string value)
        {
            connectionPoolKey = value;
        }

        public string GetAcceptEncoding()
        {
            return this.acceptEncoding;
        }

        public void SetAcceptEncoding(string value)
        {
            this.acceptEncoding = value;
        }

        public string GetContentType()
        {
            return contentType;
        }

        public void SetContentType(string value)
        {
            contentType = value;
        }

        public string GetHttpMethod()
        {
            return httpMethod;
        }

        public bool GetEncodeSensitivePostData()
        {
            return encodeSensitivePostData;
        }

        public void SetEncodeSensitivePostData(bool value)
        {
            encodeSensitivePostData = value;
        }

        public void SetEncodeSensitiveAttributes(bool value)
        {
            encodeSensitiveAttributes = value;
        }

        public bool GetEncodeSensitiveAttributes()
        {
            return encodeSensitiveAttributes;
        }

        /// <summary>
        /// Reads the retry and error handling attributes into the fields. Status code lists replace
        /// the current arrays, while error paths and retry rules are appended to the existing
        /// queues.
        /// </summary>
        public void ConfigureRetry(MIRORELItem request)
        {
            int count;
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("retrystatuscodes")))
            {
                // Each comma-split code goes through ToInt. Example: "429,503" gives { 429, 503 }.
                string[] codes = StringUtil2.Split(request.GetAttr("retrystatuscodes"), true);
                retryStatusCodes = new int[codes.Length];
                for (int i = 0; i < codes.Length; i++)
                    retryStatusCodes[i] = StringUtil2.ToInt(codes[i]);
            }
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("keynotfoundstatuscodes")))
            {
                string[] codes = StringUtil2.Split(request.GetAttr("keynotfoundstatuscodes"), true);
                this.keyNotFoundStatusCodes = new int[codes.Length];
                for (int i = 0; i < codes.Length; i++)
                    this.keyNotFoundStatusCodes[i] = StringUtil2.ToInt(codes[i]);
            }
            if (!StringUtil2.IsNullOrEmpty(request.GetAttr("errormessageencoding")))
                this.SetErrorMessageEncoding(request.GetAttr("errormessageencoding"));
            count = request.GetAttrCount("errorcodepath");
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                    this.errorCodePaths.Add(request.GetAttr("errorcodepath", i));
            }
            count = request.GetAttrCount("errormessagepath");
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                    errorMessagePaths.Add(request.GetAttr("errormessagepath", i));
            }
            count = request.GetAttrCount("errorretrypath");
            if (count > 0)
            {
                // Matching defaults to EQUALS and becomes CONTAINS only when retrymatch equals
                // "CONTAINS", ignoring case; the single choice applies to every rule built below.
                string match = "EQUALS";
                if (!StringUtil2.IsNullOrEmpty(request.GetAttr("retrymatch")) && StringUtil2.EqualsIgnoreCase(request.GetAttr("retrymatch"), "CONTAINS"))
                    match = "CONTAINS";
                // One rule is built per errorretrypath entry. The path goes in through
                // SetFieldValue, and the retry value at the same index goes in through
                // SetFieldName.
                for (int i = 0; i < count; i++)
                {
                    FilterCondition rule = new FilterCondition("");
                    rule.SetFieldValue(request.GetAttr("errorretrypath", i));
                    rule.SetFieldName(request.GetAttr("errorretryvalue", i));
                    // Max retries and wait time are applied only when their attribute has an entry
                    // at this index, each parsed with -1 as the fallback argument. Example: two
                    // paths and one errormaxreqretries value "3" give rule 0 a row offset of 3 and
                    // leave rule 1's offset unset.
                    if (request.GetAttrCount("errormaxreqretries") > i)
                        rule.SetRowOffset(StringUtil2.ParseInt(request.GetAttr("errormaxreqretries", i), -1));
                    if (request.GetAttrCount("errorretrywaittime") > i)
                        rule.SetRowLimit(StringUtil2.ParseInt(request.GetAttr("errorretrywaittime", i), -1));
                    rule.SetCompareOperator(match);
                    retryRules.Add(rule);
                }
            }
        }

        /// <summary>
        /// Map-based twin of ConfigureRetry: each key holds an array of values instead of indexed
        /// attributes, and a missing key (null array) skips that setting.
        /// </summary>
        public void ConfigureRetryFromMap(VariableDictionary<string, string[]> settings)
        {
            string[] values = settings.Get("retrystatuscodes");
            string[] paths;
            if (values != null)
            {
                retryStatusCodes = new int[values.Length];
                for (int i = 0; i < values.Length; i++)
                    retryStatusCodes[i] = StringUtil2.ToInt(values[i]);
            }
            values = settings.Get("errormessageencoding");
            // Only the first value of errormessageencoding is used.
            if (values != null && values.Length > 0)
                this.SetErrorMessageEncoding(values[0]);
            values = settings.Get("errorcodepath");
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                    this.errorCodePaths.Add(values[i]);
            }
            values = settings.Get("errormessagepath");
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                    errorMessagePaths.Add(values[i]);
            }
            paths = settings.Get("errorretrypath");
            if (paths != null && paths.Length != 0)
            {
                string match = "EQUALS";
                string[] matches = settings.Get("retrymatch");
                // Only the first retrymatch value is checked, through SameText against "CONTAINS";
                // otherwise EQUALS applies.
                if (matches != null && matches.Length != 0 && StringUtil2.SameText(matches[0], "CONTAINS"))
                    match = "CONTAINS";
                string[] retryValues = settings.Get("errorretryvalue");
                string[] maxRetries = settings.Get("errormaxreqretries");
                string[] waitTimes = settings.Get("errorretrywaittime");
                for (int i = 0; i < paths.Length; i++)
                {
                    FilterCondition rule = new FilterCondition("");
                    rule.SetFieldValue(paths[i]);
                    // When there are fewer retry values than paths, the later rules get a null
                    // field name.
                    rule.SetFieldName(retryValues != null && retryValues.Length > i ? retryValues[i] : null);
                    if (maxRetries != null && maxRetries.Length > i)
                        rule.SetRowOffset(StringUtil2.ParseInt(maxRetries[i], -1));
                    if (waitTimes != null && waitTimes.Length > i)
                        rule.SetRowLimit(StringUtil2.ParseInt(waitTimes[i], -1));
                    rule.SetCompareOperator(match);
                    retryRules.Add(rule);
                }
            }
        }

        public void AddErrorCodePath(string path)
        {
            this.errorCodePaths.Add(path);
        }

        public void AddErrorMessagePath(string path)
        {
            errorMessagePaths.Add(path);
        }

        public ItemQueue<string> GetErrorCodePaths()
        {
            return this.errorCodePaths;
        }

        public string GetErrorMessageEncoding()
        {
            return errorMessageEncoding;
        }

        public void SetErrorMessageEncoding(string value)
        {
            errorMessageEncoding = value;
        }

        public ItemQueue<string> GetErrorMessagePaths()
        {
            return errorMessagePaths;
        }

        public string GetFirewallPassword()
        {
            return firewallPassword;
        }

        public void SetFirewallPassword(string value)
        {
            firewallPassword = value;
        }

        public int GetFirewallPort()
        {
            return firewallPort;
        }

        public void SetFirewallPort(int value)
        {
            firewallPort = value;
        }

        public string GetFirewallServer()
        {
            return firewallServer;
        }

        public void SetFirewallServer(string value)
        {
            firewallServer = value;
        }

        public string GetFirewallType()
        {
            return firewallType;
        }

        public void SetFirewallType(string value)
        {
            firewallType = value;
        }

        public string GetFirewallUser()
        {
            return firewallUser;
        }

        public void SetFirewallUser(string value)
        {
            firewallUser = value;
        }

        public HeaderCollection GetHeaders()
        {
            return this.headers;
        }

        /// <summary>
        /// The result starts from headers.Clone(), and each non-empty field is then Set over it. A
        /// custom "Accept" header is therefore replaced whenever the accept field has text.
        /// Content-Type is set whenever contentType is non-empty, which is the case by default.
        /// Fields that are null or empty leave any custom header of that name as it was.
        /// </summary>
        public HeaderCollection BuildRequestHeaders()
        {
            HeaderCollection result = (HeaderCollection)this.headers.Clone();
            if (!StringUtil2.IsNullOrEmpty(GetAuthorization()))
                result.Set("Authorization", GetAuthorization());
            if (!StringUtil2.IsNullOrEmpty(GetUserAgent()))
                result.Set("User-Agent", GetUserAgent());
            if (!StringUtil2.IsNullOrEmpty(GetAccept()))
                result.Set("Accept", GetAccept());
            if (!StringUtil2.IsNullOrEmpty(GetAcceptEncoding()))
                result.Set("Accept-Encoding", GetAcceptEncoding());
            if (!StringUtil2.IsNullOrEmpty(GetContentType()))
                result.Set("Content-Type", GetContentType());
            if (!StringUtil2.IsNullOrEmpty(GetIfModifiedSince()))
                result.Set("If-Modified-Since", GetIfModifiedSince());
            if (!StringUtil2.IsNullOrEmpty(GetReferer()))
                result.Set("Referer", GetReferer());
            return result;
        }

        /// <summary>
        /// Returns null for a name that is not present instead of throwing; the stored value is
        /// cast to string.
        /// </summary>
        public string GetHeader(string name)
        {
            if (this.headers.ContainsKey(name))
                return (string)this.headers.Get(name);
            return null;
        }

        public void SetHeader(string name, string value)
        {
            this.headers.Set(name, value);
        }

        public int GetFollowRedirects()
        {
            return followRedirects;
        }

        public void SetFollowRedirects(int value)
        {
            followRedirects = value;
        }

        public bool GetHideRequest()
        {
            return hideRequest;
        }

        public void SetHideRequest(bool value)
        {
            hideRequest = value;
        }

        public bool GetHideResponse()
        {
            return hideResponse;
        }

        public void SetHideResponse(bool value)
        {
            hideResponse = value;
        }

        public string GetTestFile()
        {
            return testFile;
        }

        public void SetTestFile(string value)
        {
            testFile = value;
        }

        public bool GetTestFileIsByteData()
        {
            return testFileIsByteData;
        }

        public void SetTestFileIsByteData(bool value)
        {
            testFileIsByteData = value;
        }

        public string GetHttpVersion()
        {
            return this.httpVersion;
        }

        /// <summary>
        /// Null or empty input selects "1.1". "1" is accepted as another spelling of "1.0", and any
        /// other text, such as "2", throws a TimeParseException naming the value.
        /// </summary>
        public void SetHttpVersion(string version)
        {
            if (!StringUtil2.IsNullOrEmpty(version))
            {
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
                throw new TimeParseException("Unknown HTTP Protocol version: " + version);
            }
            this.httpVersion = "1.1";
        }

        public string GetIfModifiedSince()
        {
            return ifModifiedSince;
        }

        public void SetIfModifiedSince(string value)
        {
            ifModifiedSince = value;
        }

        public bool GetUseNtlmV1()
        {
            return useNtlmV1;
        }

        public void SetUseNtlmV1(bool value)
        {
            useNtlmV1 = value;
        }

        public bool GetAllowGetWithPostData()
        {
            return allowGetWithPostData;
        }

        public void SetAllowGetWithPostData(bool value)
        {
            allowGetWithPostData = value;
        }

        public string GetKerberosSpn()
        {
            return kerberosSpn;
        }

        public void SetKerberosSpn(string value)
        {
            kerberosSpn = value;
        }

        public string GetKerberosRealm()
        {
            return kerberosRealm;
        }

        public void SetKerberosRealm(string value)
        {
            kerberosRealm = value;
        }

        public string GetKerberosKdc()
        {
            return kerberosKdc;
        }

        public void SetKerberosKdc(string value)
        {
            kerberosKdc = value;
        }

        public string GetKerberosServiceRealm()
        {
            return kerberosServiceRealm;
        }

        public void SetKerberosServiceRealm(string value)
        {
            kerberosServiceRealm = value;
        }

        public string GetKerberosServiceKdc()
        {
            return kerberosServiceKdc;
        }

        public void SetKerberosServiceKdc(string value)
        {
            kerberosServiceKdc = value;
        }

        public string GetKerberosToken()
        {
            return kerberosToken;
        }

        public void SetKerberosToken(string value)
        {
            kerberosToken = value;
        }

        public string GetKerberosTicketCache()
        {
            return kerberosTicketCache;
        }

        public void SetKerberosTicketCache(string value)
        {
            kerberosTicketCache = value;
        }

        public string GetKerberosKeytabFile()
        {
            return this.kerberosKeytabFile;
        }

        public void SetKerberosKeytabFile(string value)
        {
            this.kerberosKeytabFile = value;
        }

        public string GetKerberosEncryptionTypes()
        {
            return kerberosEncryptionTypes;
        }

        public void SetKerberosEncryptionTypes(string value)
        {
            kerberosEncryptionTypes = value;
        }

        public bool GetKerberosUseTcp()
        {
            return kerberosUseTcp;
        }

        public void SetKerberosUseTcp(bool value)
        {
            kerberosUseTcp = value;
        }

        public bool GetForceNewConnection()
        {
            return forceNewConnection;
        }

        public void SetForceNewConnection(bool value)
        {
            forceNewConnection = value;
        }

        public int[] GetKeyNotFoundStatusCodes()
        {
            return this.keyNotFoundStatusCodes;
        }

        public void SetKeyNotFoundStatusCodes(int[] value)
        {
            this.keyNotFoundStatusCodes = value;
        }

        public string GetLocalFile()
        {
            return localFile;
        }

        public void SetLocalFile(string value)
        {
            localFile = value;
        }

        public BinaryValue GetFallbackBody()
        {
            return fallbackBody;
        }

        public void SetFallbackBody(BinaryValue value)
        {
            fallbackBody = value;
        }

        public string GetLocalHost()
        {
            return localHost;
        }

        public void SetLocalHost(string value)
        {
            localHost = value;
        }

        public ILogger GetLogger()
        {
            return logger;
        }

        public void SetLogger(ILogger value)
        {
            logger = value;
        }

        public ILogWriter GetTrustStore()
        {
            return trustStore;
        }

        /// <summary>
        /// A null validator is replaced by NoOpSslValidator.Instance before storing.
        /// </summary>
        public void SetTrustStore(ILogWriter value)
        {
            if (value == null)
                value = NoOpSslValidator.Instance;
            trustStore = value;
        }

        public void SetLogFile(string value)
        {
            logFile = value;
        }

        public TestOptions GetGeneratedTestFile()
        {
            return generatedTestFile;
        }

        public void SetGeneratedTestFile(TestOptions value)
        {
            generatedTestFile = value;
        }

        public string GetPassword()
        {
            return password;
        }

        public void SetPassword(string value)
        {
            password = value;
        }

        public string GetProxyAuto()
        {
            return proxyAuto;
        }

        public void SetProxyAuto(string value)
        {
            proxyAuto = value;
        }

        public string GetProxyAuthScheme()
        {
            return proxyAuthScheme;
        }

        public void SetProxyAuthScheme(string value)
        {
            proxyAuthScheme = value;
        }

        public string GetProxyAuthToken()
        {
            return proxyAuthToken;
        }

        public string GetProxyExceptions()
        {
            return proxyExceptions;
        }

        public void SetProxyExceptions(string value)
        {
            proxyExceptions = value;
        }

        public string GetProxyPassword()
        {
            return proxyPassword;
        }

        public void SetProxyPassword(string value)
        {
            proxyPassword = value;
        }

        public int GetProxyPort()
        {
            return proxyPort;
        }

        public void SetProxyPort(int value)
        {
            proxyPort = value;
        }

        public string GetProxyServer()
        {
            return proxyServer;
        }

        public void SetProxyServer(string server)
        {
            if (!StringUtil2.IsNullOrEmpty(server))
            {
                if (StringUtil2.StartsWith(server, "http://", true))
                    throw ErrorFactory.Create("HttpException", "The ProxyServer property is invalid. Please remove http:// from the value.", Array.Empty<object>());
                if (StringUtil2.StartsWith(server, "https://", true))
                    throw ErrorFactory.Create("HttpException", "The ProxyServer property is invalid. Please remove https:// from the value.", Array.Empty<object>());
                if (StringUtil2.Contains(server, ":", true) && StringUtil2.IsNumeric(StringHelper.Substring(server, server.LastIndexOf(":") + 1)))
                    throw ErrorFactory.Create("HttpException", "The ProxyServer property is invalid. Please remove the port from the value.", Array.Empty<object>());
            }
            proxyServer = server;
        }

        public string GetProxySslType()
        {
            return proxySslType;
        }

        public void SetProxySslType(string value)
        {
            proxySslType = value;
        }

        public string GetProxyUser()
        {
            return proxyUser;
        }

        public void SetProxyUser(string value)
        {
            proxyUser = value;
        }

        public string GetReferer()
        {
            return referer;
        }

        public void SetReferer(string value)
        {
            referer = value;
        }

        public bool GetRetryOnCommonError()
        {
            return retryOnCommonError;
        }

        public void SetRetryOnCommonError(bool value)
        {
            retryOnCommonError = value;
        }

        public ItemQueue<FilterCondition> GetRetryRules()
        {
            return retryRules;
        }

        public string[] GetPlatformErrors()
        {
            return platformErrors;
        }

        public void SetPlatformErrors(string[] value)
        {
            platformErrors = value;
        }

        public int[] GetRetryStatusCodes()
        {
            return retryStatusCodes;
        }

        public void SetRetryStatusCodes(int[] value)
        {
            retryStatusCodes = value;
        }

        /// <summary>
        /// The comma-split value replaces the whole list, including any "Authorization" entry added
        /// earlier.
        /// </summary>
        public void SetSensitiveUrlParams(string value)
        {
            sensitiveUrlParams = StringUtil2.ToList(StringUtil2.Split(value, true));
        }

        public ItemList<string> GetSensitiveUrlParams()
        {
            return sensitiveUrlParams;
        }

        public void SetSensitiveResponseAttributes(string value)
        {
            sensitiveResponseAttributes = StringUtil2.ToList(StringUtil2.Split(value, true));
        }

        public ItemList<string> GetSensitiveResponseAttributes()
        {
            return sensitiveResponseAttributes;
        }

        public ItemList<string> GetIgnoredAttributes()
        {
            return ignoredAttributes;
        }

        public ItemList<string> GetPreservedAttributes()
        {
            return preservedAttributes;
        }

        public ItemList<string> GetExcludedAttributes()
        {
            return excludedAttributes;
        }

        public string GetSslCertificate()
        {
            return this.sslCertificate;
        }

        public void SetSslCertificate(string value)
        {
            this.sslCertificate = value;
        }

        public string GetSslClientCertificate()
        {
            return sslClientCertificate;
        }

        public void SetSslClientCertificate(string value)
        {
            sslClientCertificate = value;
        }

        public string GetSslClientCertificatePassword()
        {
            return sslClientCertificatePassword;
        }

        public void SetSslClientCertificatePassword(string value)
        {
            sslClientCertificatePassword = value;
        }

        public string GetSslClientCertificateSubject()
        {
            return sslClientCertificateSubject;
        }

        public void SetSslClientCertificateSubject(string value)
        {
            sslClientCertificateSubject = value;
        }

        public string GetSslClientCertificateType()
        {
            return sslClientCertificateType;
        }

        public int GetDebugLevel()
        {
            return debugLevel;
        }

        public void SetSslClientCertificateType(string value)
        {
            sslClientCertificateType = value;
        }

        public void SetDebugLevel(int value)
        {
            debugLevel = value;
        }

        public int GetTransferDataLimit()
        {
            return transferDataLimit;
        }

        /// <summary>
        /// Text is parsed with the current limit as the fallback argument, then stored through
        /// SetTransferDataLimitBytes.
        /// </summary>
        public void SetTransferDataLimit(string value)
        {
            SetTransferDataLimitBytes(StringUtil2.ParseInt(value, transferDataLimit));
        }

        public void SetTransferDataLimitBytes(int value)
        {
            transferDataLimit = value;
        }

        public int GetHttpInBufferSize()
        {
            return httpInBufferSize;
        }

        public void SetHttpInBufferSize(int value)
        {
            httpInBufferSize = value;
        }

        public int GetTimeoutSeconds()
        {
            return timeoutSeconds;
        }

        public void SetTimeoutSeconds(int value)
        {
            timeoutSeconds = value;
        }

        public int GetRetryCount()
        {
            return retryCount;
        }

        public string GetUrl()
        {
            return Url;
        }

        public void SetUrl(string value)
        {
            Url = value;
        }

        public bool HasBody2()
        {
            return hasBody;
        }

        public void SetHasBody(bool value)
        {
            hasBody = value;
        }

        public string GetUser()
        {
            return user;
        }

        public void SetUser(string value)
        {
            user = value;
        }

        public string GetUserAgent()
        {
            return userAgent;
        }

        public void SetUserAgent(string value)
        {
            userAgent = value;
        }

        public bool GetUseKeepAlive()
        {
            return useKeepAlive;
        }

        public void SetUseKeepAlive(bool value)
        {
            useKeepAlive = value;
        }

        public bool GetAutoDecompress()
        {
            return autoDecompress;
        }

        /// <summary>
        /// The value is parsed with 1 as the fallback argument, so text that does not parse is
        /// expected to give 1 rather than the initial -1.
        /// </summary>
        public void SetVerbosity(string value)
        {
            verbosity = StringUtil2.ParseInt(value, 1);
        }

        private string readUrl(MIRORELItem request)
        {
            string url = request.GetAttr("url");
            if (url != null && !url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://"))
                throw ErrorFactory.Create("HttpException", "The url must begin with http:// or https://", Array.Empty<object>());
            return url;
        }

        /// <summary>
        /// "True" and "False" are compared ignoring case; anything else is parsed as an integer
        /// with the current followRedirects as the fallback argument, which is 1 unless changed
        /// before Initialize.
        /// </summary>
        private int parseFollowRedirects(string value)
        {
            if (StringUtil2.EqualsIgnoreCase(value, "True"))
                return 1;
            if (StringUtil2.EqualsIgnoreCase(value, "False"))
                return 0;
            return StringUtil2.ParseInt(value, followRedirects);
        }
    }
}

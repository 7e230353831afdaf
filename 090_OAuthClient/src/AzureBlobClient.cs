/*
 * Wraps the DLu base as a blob-storage client that is configured entirely from a
 * ConnectionContext. The constructor pushes fixed and context-derived "Name=value" options through
 * dd, picks an endpoint suffix from AzureEnvironment and one credential from the account, key,
 * signature or token attributes, and then lets the shared ConnectionSettings2 helpers apply
 * security, proxy, firewall and SSL settings through the option interfaces this class implements.
 * After construction, SetHandler attaches optional sinks, and the overridden callbacks send log
 * lines, status lines and certificate checks to those sinks, to the context logger or to the
 * certificate checker.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    using System;
    
    /// <summary>
    /// Implements the ConnectionSettings2 option interfaces so the shared configuration helpers can
    /// feed options into this client; AddOption forwards to dd and SetSslMode forwards to de.
    /// </summary>
    internal sealed class AzureBlobClient : DLu, ConnectionSettings2.IFirewallOptions, ConnectionSettings2.IProxyOptions, ConnectionSettings2.IOptionSink, ConnectionSettings2.ISslOptions {
        
        private readonly ILogger logger;
        
        private readonly ConnectionContext context;
        
        /// <summary>
        /// Parameter names from ConnectionSettings2.GetSensitiveParams, passed to LogRequest
        /// whenever no detail sink is attached.
        /// </summary>
        private readonly ItemList<string> sensitiveParams;
        
        private readonly CertificateChecker certificateChecker;
        
        /// <summary>
        /// Set only by SetHandler; while it is null, log messages go to the context logger and
        /// status codes are not forwarded.
        /// </summary>
        private IDetailSink detailSink;
        
        /// <summary>
        /// Set only by SetHandler; while it is null, Le skips the status line entirely.
        /// </summary>
        private IOutputStream outputStream;

        public AzureBlobClient(ConnectionContext context) {
            this.context = context;
            this.logger = context.GetLogger();
            this.certificateChecker = new CertificateChecker(this, context);
            this.sensitiveParams = ConnectionSettings2.GetSensitiveParams(context);
            // Options are passed as "Name=value" strings, and these fixed ones are sent before the
            // forwarded context settings and the Configure calls below.
            this.dd("FollowRedirects=1");
            // KeepAlive follows the UseHTTPKeepAlive connection property, with true passed to kd
            // as the fallback.
            this.dd(("KeepAlive=" + StringUtil2.Tc(StringUtil2.kd(context.GetConnectionProperty("UseHTTPKeepAlive"), true))));
            this.dd("SimpleUploadLimit=-1");
            // Every setting name the context reports is forwarded as name=value unless
            // IsForwardedSetting rejects it, and a missing value is sent as an empty string after
            // the equals sign.
            using (ItemEnumerator<string> names = context.GetSettingNames().a()) {
                while (names.MoveNext()) {
                    string name = names.Current;
                    if (this.IsForwardedSetting(name) == true) {
                        this.dd((name + ("=" + context.GetSettingOrDefault(name, ""))));
                    }
                }
            }
            // The Timeout attribute falls back to 60 when the context has none.
            this.lK(context.GetIntAttribute("Timeout", 60));
            this.dd("TransferredDataLimit=10000000");
            // Endpoint and authentication are set before the shared security, proxy, firewall and
            // SSL helpers run. ConfigureAuthentication throws for a missing account or credential,
            // so a misconfigured context already fails in this constructor.
            AzureBlobClient.ConfigureEndpoint(this, context);
            AzureBlobClient.ConfigureAuthentication(this, context);
            ConnectionSettings2.ConfigureSecurity(this, context);
            ConnectionSettings2.ConfigureProxy(this, context);
            ConnectionSettings2.ConfigureFirewall(this, context);
            ConnectionSettings2.ConfigureSsl(this, context);
        }
        
        /// <summary>
        /// Keeps the object under each sink interface it implements. An object implementing both
        /// becomes the detail sink and the output stream, one implementing neither changes nothing,
        /// and a later call replaces only the roles the new object fills.
        /// </summary>
        public void SetHandler(object handler) {
            if ((handler is IDetailSink)) {
                this.detailSink = ((IDetailSink)(handler));
                this.l(((IDetailSink)(handler)));
            }
            if ((handler is IOutputStream)) {
                this.outputStream = ((IOutputStream)(handler));
            }
        }
        
        /// <summary>
        /// Log callback: with a detail sink, the level, message and details go to it unchanged;
        /// otherwise LogRequest writes them through the context logger along with the sensitive
        /// parameter list.
        /// </summary>
        public override void nO(int level, string message, string details) {
            if (this.detailSink != null) {
                this.detailSink.Ub(level, message, details);
            }
            else {
                ConnectionSettings2.LogRequest(this.context, this.sensitiveParams, this.logger, level, message, details);
            }
        }
        
        /// <summary>
        /// Status callback: the parsed status line goes to the output stream first, then the
        /// numeric status goes to the detail sink.
        /// </summary>
        public override void Le(int status) {
            try {
                if (this.outputStream != null) {
                    // The status line is read back through dd and split on spaces. UJ receives the
                    // first part, the second part through nc, and the parts from index 2 on
                    // rejoined with spaces; "HTTP/1.1 404 Not Found" gives "HTTP/1.1", nc of
                    // "404", and "Not Found".
                    string statusLine = this.dd("StatusLine");
                    if (StringUtil2.Tk(statusLine) == false) {
                        string[] parts = StringUtil2.D(statusLine, false, ' ', false);
                        this.outputStream.UJ(parts[0], StringUtil2.nc(parts[1]), StringUtil2.q(" ", parts, 2, parts.Length));
                    }
                }
            }
            catch (System.Exception) {
            }
            // Any exception raised while parsing or reporting the status line is swallowed above,
            // so the detail sink still receives the status.
            if (this.detailSink != null) {
                this.detailSink.dK(status);
            }
        }
        
        /// <summary>
        /// Delegates to the CertificateChecker built in the constructor and passes the accept array
        /// through unchanged.
        /// </summary>
        public override void K(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
            this.certificateChecker.ValidateCertificate(certificate, subject, issuer, status, accept);
        }

        string ConnectionSettings2.IOptionSink.AddOption(string option) {
            return this.dd(option);
        }

        void ConnectionSettings2.ISslOptions.SetSslMode(int mode) {
            this.de(mode);
        }
        
        /// <summary>
        /// Chooses one credential in this order: access key, then shared access signature, then
        /// bearer token. Each branch is gated by AuthEndpoints using the scheme and the matching
        /// value, and when none applies construction fails with a message listing the accepted
        /// properties.
        /// </summary>
        private static void ConfigureAuthentication(AzureBlobClient client, ConnectionContext context) {
            string user = context.GetAttribute("user");
            // The account falls back to the user attribute, and the resolved value must pass the
            // Tk check below or a TimeParseException names AzureStorageAccount as required.
            string account = context.GetAttributeOrDefault("account", user);
            string accessKey = context.GetAttribute("accesskey");
            string signature = context.GetAttribute("AzureSharedAccessSignature");
            string token = context.GetAttribute("token");
            string authScheme = context.GetAttribute("");
            if (StringUtil2.Tk(account) == true) {
                throw new TimeParseException("AzureStorageAccount is required to connect to Azure Blob Storage.");
            }
            client.r(account);
            // knownScheme is the result of ET matching authScheme against these five scheme names.
            bool knownScheme = StringUtil2.ET(new string[] {
                        "AzureAD",
                        "AzureServicePrincipal",
                        "AzureServicePrincipalCert",
                        "AzureStorageSAS",
                        "AccessKey"}, authScheme, true);
            if (AuthEndpoints.IsConsentNeeded(knownScheme, "AccessKey", authScheme, accessKey)) {
                AuthEndpoints.RequireValue(accessKey, "AzureAccessKey");
                // The key is first run through EG. Any exception from EG, or from passing the key
                // to S, is replaced by an invalid Base-64 error.
                try {
                    StringUtil2.EG(accessKey);
                    client.S(accessKey);
                }
                catch (System.Exception) {
                    throw new TimeParseException("The provided AzureAccessKey is not a valid Base-64 string.");
                }
            }
            else {
                if (AuthEndpoints.IsConsentNeeded(knownScheme, "AzureStorageSAS", authScheme, signature)) {
                    AuthEndpoints.RequireValue(signature, "SharedAccessSignature");
                    client.dd(("SharedAccessSignature=" + signature));
                    // Returns right after the signature option is set, so the token branch is not
                    // reached.
                    return;
                }
                if (AuthEndpoints.IsConsentNeededForScopes(knownScheme, new string[] {
                            "AzureAD",
                            "AzureServicePrincipal",
                            "AzureServicePrincipalCert"}, authScheme, token)) {
                    AuthEndpoints.RequireValue(token, "OAuthToken");
                    // The token is sent with a "Bearer " prefix, so token abc becomes "Bearer
                    // abc".
                    client.D(("Bearer " + token));
                }
                else {
                    throw new TimeParseException("One of the following properties is required to authenticate with Azure Blob Storage: \r\nAzureAccessKey\r\nAzureSharedAccessSignature\r\nOAuthAccessToken");
                }
            }
        }
        
        /// <summary>
        /// Maps AzureEnvironment, with GLOBAL passed to kq as the fallback, to a host suffix.
        /// USGOVT and USGOVTDOD share one suffix, GERMANY and CHINA each get their own, and any
        /// other value keeps .core.windows.net; only the suffix is sent as the Endpoint option.
        /// </summary>
        private static void ConfigureEndpoint(AzureBlobClient client, ConnectionContext context) {
            string environment = StringUtil2.kq(context.GetAttribute("AzureEnvironment"), "GLOBAL");
            string suffix = ".core.windows.net";
            if ((StringUtil2.kC(environment, "USGOVT") || StringUtil2.kC(environment, "USGOVTDOD"))) {
                suffix = ".core.usgovcloudapi.net";
            }
            else {
                if (StringUtil2.kC(environment, "GERMANY")) {
                    suffix = ".core.cloudapi.de";
                }
                else {
                    if (StringUtil2.kC(environment, "CHINA")) {
                        suffix = ".core.chinacloudapi.cn";
                    }
                }
            }
            client.dd(("Endpoint=" + suffix));
        }
        
        /// <summary>
        /// Returns false for the eight credential and path names listed here, so the constructor
        /// never forwards them as raw options; every other name is forwarded.
        /// </summary>
        private bool IsForwardedSetting(string name) {
            return (StringUtil2.ET(new string[] {
                        "AccessKey",
                        "SecretKey",
                        "RemotePath",
                        "User",
                        "Password",
                        "URL",
                        "StorageBaseURL",
                        "RemoteFile"}, name, true) == false);
        }
    }
}

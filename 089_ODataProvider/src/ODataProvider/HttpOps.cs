/*
 * Shared helpers for the HTTP operations: input validation, settings and RequestConfig
 * construction, redirect handling, and passing response cookies and headers to context.hz under
 * derived keys. It also holds the schema strings that operation descriptions are built from.
 * HttpGetOperation calls them in a fixed order: ValidateRequest, CreateSettings,
 * DisableThrowingRedirects, CreateRequestContext, then after the send IsRedirectStatus,
 * EncodeAsciiText, AddCookieHeaders and AddHeaderValues. The class keeps no state apart from its
 * public static schema strings.
 */
using System;
namespace ODataProvider
{
    internal sealed class HttpOps
    {
        /// <summary>
        /// Every enumerated input follows one pattern. The check is skipped when StringUtil.Nm
        /// accepts the value; otherwise HttpRequestException is thrown unless StringUtil.TL matches
        /// one of the listed words. url is the one required input and throws when StringUtil.Nm
        /// accepts it.
        /// </summary>
        public static void ValidateRequest(IStreamContext context) {
            if (StringUtil.Nm(context.pp("url"))) {
                throw new HttpRequestException("URL is requireed");
            }
            if (!StringUtil.Nm(context.pp("proxy_ssltype")) && !StringUtil.TL(context.pp("proxy_ssltype"), "AUTO") && !StringUtil.TL(context.pp("proxy_ssltype"), "ALWAYS") && !StringUtil.TL(context.pp("proxy_ssltype"), "NEVER") && !StringUtil.TL(context.pp("proxy_ssltype"), "TUNNEL")) {
                throw new HttpRequestException("ProxySSLType should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
            }
            if (!StringUtil.Nm(context.pp("")) && !StringUtil.TL(context.pp(""), "BASIC") && !StringUtil.TL(context.pp(""), "DIGEST") && !StringUtil.TL(context.pp(""), "PROPRIETARY") && !StringUtil.TL(context.pp(""), "NONE") && !StringUtil.TL(context.pp(""), "NTLM") && !StringUtil.TL(context.pp(""), "NEGOTIATE")) {
                throw new HttpRequestException("ProxAuthScheme should be set to one of these values: BASIC, DIGEST, PROPRIETARY, NONE, NTLM, NEGOTIATE");
            }
            if (!StringUtil.Nm(context.pp("proxy_auto")) && !StringUtil.TL(context.pp("proxy_auto"), "TRUE") && !StringUtil.TL(context.pp("proxy_auto"), "FALSE")) {
                throw new HttpRequestException("ProxyAuto should be set to one of these values: TRUE,FALSE");
            }
            if (!StringUtil.Nm(context.pp("firewall_type")) && !StringUtil.TL(context.pp("firewall_type"), "NONE") && !StringUtil.TL(context.pp("firewall_type"), "TUNNEL") && !StringUtil.TL(context.pp("firewall_type"), "SOCKS4") && !StringUtil.TL(context.pp("firewall_type"), "SOCKS5")) {
                throw new HttpRequestException("FirewallType should be set to one of these values: NONE, TUNNEL, SOCKS4, SOCKS5");
            }
            if (!StringUtil.Nm(context.pp("")) && !StringUtil.TL(context.pp(""), "1.0") && !StringUtil.TL(context.pp(""), "1.1")) {
                throw new HttpRequestException("HttpVersion should be set to one of these values: 1.0, 1.1");
            }
            // NOTHROW is accepted here so that DisableThrowingRedirects can later turn it into
            // false plus a flag. In HttpGetOperation, RequestConfig receives false in its place.
            if (!StringUtil.Nm(context.pp("followredirects")) && !StringUtil.TL(context.pp("followredirects"), "TRUE") && !StringUtil.TL(context.pp("followredirects"), "FALSE") && !StringUtil.TL(context.pp("followredirects"), "NOTHROW")) {
                throw new HttpRequestException("FollowRedirects should be set to one of these values: TRUE,FALSE,NOTHROW");
            }
            if (!StringUtil.Nm(context.pp("")) && !StringUtil.TL(context.pp(""), "USER") && !StringUtil.TL(context.pp(""), "MACHINE") && !StringUtil.TL(context.pp(""), "PFXFILE") && !StringUtil.TL(context.pp(""), "PFXBLOB") && !StringUtil.TL(context.pp(""), "JKSFILE") && !StringUtil.TL(context.pp(""), "JKSBLOB") && !StringUtil.TL(context.pp(""), "PEMKEY_FILE") && !StringUtil.TL(context.pp(""), "PEMKEY_BLOB") && !StringUtil.TL(context.pp(""), "PUBLIC_KEY_FILE") && !StringUtil.TL(context.pp(""), "PUBLIC_KEY_BLOB") && !StringUtil.TL(context.pp(""), "SSHPUBLIC_KEY_BLOB") && !StringUtil.TL(context.pp(""), "P7BFILE") && !StringUtil.TL(context.pp(""), "P7BBLOB") && !StringUtil.TL(context.pp(""), "SSHPUBLIC_KEY_FILE") && !StringUtil.TL(context.pp(""), "PPKFILE") && !StringUtil.TL(context.pp(""), "PPKBLOB") && !StringUtil.TL(context.pp(""), "XMLFILE") && !StringUtil.TL(context.pp(""), "XMLBLOB")) {
                throw new HttpRequestException("ProxyAuto should be set to one of these values: USER, MACHINE, PFXFILE, PFXBLOB, JKSFILE, JKSBLOB, PEMKEY_FILE, PEMKEY_BLOB, PUBLIC_KEY_FILE, PUBLIC_KEY_BLOB, SSHPUBLIC_KEY_BLOB, P7BFILE, P7BBLOB, SSHPUBLIC_KEY_FILE, PPKFILE, PPKBLOB, XMLFILE, XMLBLOB");
            }
            // Disabled passes here, but HttpGetOperation acts only on 1.0 and 2.0.
            if (!StringUtil.Nm(context.pp("version")) && !StringUtil.TL(context.pp("version"), "Disabled") && !StringUtil.TL(context.pp("version"), "1.0") && !StringUtil.TL(context.pp("version"), "2.0")) {
                throw new HttpRequestException("HttpVersion should be set to one of these values: Disabled,1.0, 2.0");
            }
        }
        /// <summary>
        /// The lower bound is inclusive and the upper exclusive: 300 and 399 count as redirects,
        /// while 299 and 400 do not. The value compared is request.y(), read twice.
        /// </summary>
        public static bool IsRedirectStatus(MetadataRequest request) {
            return request.y() >= 300 && request.y() < 400;
        }
        /// <summary>
        /// Changes the passed settings in place. A followredirects value that StringUtil.TL matches
        /// against nothrow is replaced with false, and true is returned. Any other value, including
        /// TRUE, is left untouched, and false is returned. The rewrite only takes effect if this
        /// runs before the settings reach CreateRequestContext.
        /// </summary>
        public static bool DisableThrowingRedirects(DataRow2 settings) {
            bool noThrow = false;
            if (StringUtil.TL(settings.Dq("followredirects"), "nothrow")) {
                settings.Lc("followredirects", "false");
                noThrow = true;
            }
            return noThrow;
        }
        /// <summary>
        /// Builds a key fragment that keeps only '@', ASCII digits and ASCII letters, in their
        /// original order. Everything else is dropped, including '-', '_', spaces and non-ASCII
        /// letters. For example, X-Request_Id becomes XRequestId. A name made only of dropped
        /// characters yields an empty result, and names that differ only in dropped characters,
        /// such as X-Id and XId, produce the same key.
        /// </summary>
        private static string SanitizeName(string name) {
            string result = "";
            for (int i = 0; i < name.Length; i++) {
                char c = name[i];
                if (c == '@' || (c >= '0' && c <= '9' || (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z'))) {
                    result += c.ToString();
                }
            }
            return result;
        }
        /// <summary>
        /// For every key the list's enumerator yields, an ObjectList value produces one output per
        /// element under cookie:&lt;sanitized name&gt;#. Any other value is cast to string, so a
        /// non-string throws InvalidCastException, and produces one output under
        /// cookie:&lt;sanitized name&gt;. allcookies joins every pair as name=value; using the
        /// unsanitized name, in enumeration order. For example, a=1 plus b holding 2 and 3 gives
        /// a=1;b=2;b=3;.
        /// </summary>
        public static void AddCookieHeaders(IStreamContext context, ArgumentList cookies) {
            string allCookies = "";
            KeyEnumerator keys = cookies.m();
            while (keys.OUI()) {
                string name = (string)keys.OUL();
                if (cookies.B(name) is ObjectList) {
                    ObjectList values = (ObjectList)cookies.B(name);
                    for (int i = 0; i < values.W(); i++) {
                        string value = (string)values.W(i);
                        context.hz("cookie:" + SanitizeName(name) + "#", value);
                        allCookies = allCookies + name + "=" + value + ";";
                    }
                } else {
                    string value = (string)cookies.B(name);
                    context.hz("cookie:" + SanitizeName(name), value);
                    allCookies = allCookies + name + "=" + value + ";";
                }
            }
            context.hz("allcookies", allCookies);
        }
        /// <summary>
        /// Uses the same key scheme as AddCookieHeaders with the header: prefix, and repeated
        /// values go under header:&lt;sanitized name&gt;#. No combined output is built.
        /// </summary>
        public static void AddHeaderValues(IStreamContext context, ArgumentList headers) {
            KeyEnumerator keys = headers.m();
            while (keys.OUI()) {
                string name = (string)keys.OUL();
                if (headers.B(name) is ObjectList) {
                    ObjectList values = (ObjectList)headers.B(name);
                    for (int i = 0; i < values.W(); i++) {
                        string value = (string)values.W(i);
                        context.hz("header:" + SanitizeName(name) + "#", value);
                    }
                } else {
                    string value = (string)headers.B(name);
                    context.hz("header:" + SanitizeName(name), value);
                }
            }
        }
        /// <summary>
        /// The text is turned into bytes with the ASCII encoding, whose default replacement writes
        /// '?' for each character outside the ASCII range. Those bytes then go through CryptoUtil.N
        /// and StringUtil.Id. A null text makes GetBytes throw ArgumentNullException.
        /// </summary>
        public static string EncodeAsciiText(string text) {
            return StringUtil.Id(CryptoUtil.N(System.Text.Encoding.ASCII.GetBytes(text)));
        }
        /// <summary>
        /// The object from context.pI() is passed with context.pe() to StringUtil.NI and then
        /// returned. Callers get that same reference, which DisableThrowingRedirects and
        /// CreateRequestContext then change in place.
        /// </summary>
        public static DataRow2 CreateSettings(IStreamContext context) {
            DataRow2 settings = context.pI();
            StringUtil.NI(context.pe(), settings, false);
            return settings;
        }
        /// <summary>
        /// Sets connectionpoolkey to HttpOps when settings.Dc reports zero or less for it. When
        /// StringUtil.Nm accepts verbosity, it copies the Verbosity property of the non-null object
        /// stored under Connection. That object is cast to IDataConnection, so any other type there
        /// throws InvalidCastException. The changed settings go into the new RequestConfig together
        /// with HashUtil.WJ(context).
        /// </summary>
        public static RequestConfig CreateRequestContext(IStreamContext context, DataRow2 settings) {
            if (settings.Dc("connectionpoolkey") <= 0) {
                settings.Lc("connectionpoolkey", "HttpOps");
            }
            if (StringUtil.Nm(settings.Dq("verbosity"))) {
                EvdeFen.Sql.IDataConnection connection = (EvdeFen.Sql.IDataConnection)context.DV("Connection");
                if (connection != null) {
                    settings.Lc("verbosity", connection.GetConnectionProperty("Verbosity"));
                }
            }
            return new RequestConfig(settings, HashUtil.WJ(context));
        }
        /// <summary>
        /// CommonSchema appends OutputSchema in its own initializer. Static field initializers run
        /// in textual order, so OutputSchema must stay declared above CommonSchema; otherwise
        /// CommonSchema would concatenate a null and lose the output entries.
        /// </summary>
        public static string OutputSchema = "<output name=statuscode     desc='The HTTP status code returned from the request.' /><output name=content        desc='The content of the HTTP response.' /><output name=cookie:*       desc='The cookies returned with the response.' /><output name=allcookies     desc='All of the cookies from the response, returned as a single string.' /><output name=header:*       desc='The headers returned with the response.' />";
        public static string InputSchema = "<input name=user            desc='The username to authenticate with if the authscheme parameter is set to something other than None.' /><input name=password        desc='The password to authenticate with if the authscheme parameter is set to something other than None.' /><input name=authscheme      desc='The authorization mechanism to use. Only relevant if user and password are provided. Valid values are BASIC, DIGEST, and NTLM. Default is BASIC.' />";
        public static string OAuthInputSchema = "<input name='version' desc='The OAuth version. Use OAuth to authorize the request. Default is Disabled. Valid values are Disabled,1.0,and 2.0. Default is Disabled' /><input name='token' desc='The request token for OAuth.'/><input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/><input name='sign_method' desc='The signature method used to calculate the signature for OAuth 1.0. Valid values are MAC-SHA1 and PLAINTEXT. Default is HMAC-SHA1' /><input name='client_id' desc='The client Id. OAuth 1.0 only.'/><input name='client_secret' desc='The client secret. OAuth 1.0 only.'/>";
        public static string CustomHeaderSchema = "<input name=paramname#  desc='The name for each parameter to pass with the request.'/><input name=paramvalue# desc='The value for each parameter to pass with the request.'/>";
        public static string CommonSchema = SchemaBuilder.N("http") + SchemaBuilder.N("http", "header") + SchemaBuilder.N("http", "cookie") + "<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' /><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout. Default is 60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request. Source is proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java. Source is proxy_auto. Valid values are TRUE and FALSE. Default is FALSE' /><input name='proxy_port'        desc='The port number of the proxy server. Source is proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server. Source is proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server. Source is proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server. Valid values are BASIC,DIGEST,PROPRIETARY,NONE,NTLM, and NEGOTIATE. Default is BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server. Valid value are AUTO, ALWAYS, NEVER, and TUNNEL. Default is AUTO' /><input name='firewall_server'   desc='The IP address or host name of the firewall. Source is firewall_host' /><input name='firewall_port'     desc='The port number of the firewall. Source is firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall. Source is firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall. Source is firewall_password' /><input name='firewall_type'     desc='The type of the firewall. Source is firewall_type. Valid values are NONE,TUNNEL,SOCKS4,and SOCKS5. Default is NONE' /><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name='charset'           desc='The charset of the exchanged/transferred data. Default is UTF-8' /><input name=httpversion      desc='Version of the HTTP protocol to use. Valid values are 1.0 and 1.1. Default is 1.1' /><input name=cookie:*         desc='Any cookies to add to the request.' /><input name=followredirects  desc='Whether or not to follow HTTP redirects. Valid values are TRUE and FALSE. Default is TRUE.' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted. Default is TRUSTED' /><input name='sslclientcert'     desc='The name of the certificate store for the client certificate.' /><input name='sslclientcerttype' desc='The store type of the client certificate. Valid values are USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_BLOB,P7BFILE,P7BBLOB,SSHPUBLIC_KEY_FILE,PPKFILE,PPKBLOB,XMLFILE,and XMLBLOB' /><input name='sslclientcertpassword' desc='The password of the client certificate.' /><input name='sslclientcertsubject' desc='The subject of the client certificate. Using an asterisk will find the first certificate in the store.' /><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' />" + HttpOps.OutputSchema;
    }
}

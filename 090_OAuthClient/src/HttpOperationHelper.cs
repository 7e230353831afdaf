/*
 * Holds what the HTTP operations share. There are schema fragments for their Info text, validation
 * of enumerated inputs, detection of the NOTHROW redirect mode, building of the request item and
 * settings, and mapping of response cookies and headers to outputs. Operations call ValidateInputs
 * first, then CreateRequestItem, HandleNoThrowRedirect and CreateRequestOptions on the same item,
 * and finally SetCookieOutputs and SetHeaderOutputs on the response collections.
 */
namespace OAuthClient
{
	using System;
	using MelmeTro;
	using EvdeFen.Sql;

	internal sealed class HttpOperationHelper {
		public static string AuthInputSchema = "<input name=user            desc='The username to authenticate with if the authscheme parameter is set to something other than None.' /><input name=password        desc='The password to authenticate with if the authscheme parameter is set to something other than None.' /><input name=authscheme      desc='The authorization mechanism to use. Only relevant if user and password are provided. Valid values are BASIC, DIGEST, and NTLM. Default is BASIC.' />";

		public static string OAuthInputSchema = "<input name='version' desc='The OAuth version. Use OAuth to authorize the request. Default is Disabled. Valid values are Disabled,1.0,and 2.0. Default is Disabled' /><input name='token' desc='The request token for OAuth.'/><input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/><input name='sign_method' desc='The signature method used to calculate the signature for OAuth 1.0. Valid values are MAC-SHA1 and PLAINTEXT. Default is HMAC-SHA1' /><input name='client_id' desc='The client Id. OAuth 1.0 only.'/><input name='client_secret' desc='The client secret. OAuth 1.0 only.'/>";

		/// <summary>
		/// Must stay above CommonInputSchema. Static fields initialize in textual order, and
		/// CommonInputSchema concatenates this value. If it were moved below, the output entries
		/// would be silently dropped from every Info string.
		/// </summary>
		public static string OutputSchema = ("<output name=statuscode     desc='The HTTP status code returned from the request.' /><output name=content        desc='The content of the HTTP response.' /><output name=cookie:*       desc='The cookies returned with the response.' /><output name=allcookies     desc='All of the cookies from the response, returned as a single string.' /><output name=header:*       desc='The headers returned with the response.' />");

		public static string ParamInputSchema = "<input name=paramname#  desc='The name for each parameter to pass with the request.'/><input name=paramvalue# desc='The value for each parameter to pass with the request.'/>";

		/// <summary>
		/// Opens with the http, header and cookie namespace declarations from SchemaBuilder. It
		/// ends with OutputSchema, so operations that prepend it already list the shared outputs.
		/// </summary>
		public static string CommonInputSchema = (SchemaBuilder.c("http") + SchemaBuilder.q("http", "header") + SchemaBuilder.q("http", "cookie") + "<ns prefix='ssl' name='http://www.schema.example/ns?ssl/' /><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout. Default is 60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request. Source is proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java. Source is proxy_auto. Valid values are TRUE and FALSE. Default is FALSE' /><input name='proxy_port'        desc='The port number of the proxy server. Source is proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server. Source is proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server. Source is proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server. Valid values are BASIC,DIGEST,PROPRIETARY,NONE,NTLM, and NEGOTIATE. Default is BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server. Valid value are AUTO, ALWAYS, NEVER, and TUNNEL. Default is AUTO' /><input name='firewall_server'   desc='The IP address or host name of the firewall. Source is firewall_host' /><input name='firewall_port'     desc='The port number of the firewall. Source is firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall. Source is firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall. Source is firewall_password' /><input name='firewall_type'     desc='The type of the firewall. Source is firewall_type. Valid values are NONE,TUNNEL,SOCKS4,and SOCKS5. Default is NONE' /><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name='charset'           desc='The charset of the exchanged/transferred data. Default is UTF-8' /><input name=httpversion      desc='Version of the HTTP protocol to use. Valid values are 1.0 and 1.1. Default is 1.1' /><input name=cookie:*         desc='Any cookies to add to the request.' /><input name=followredirects  desc='Whether or not to follow HTTP redirects. Valid values are TRUE and FALSE. Default is TRUE.' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted. Default is TRUSTED' /><input name='sslclientcert'     desc='The name of the certificate store for the client certificate.' /><input name='sslclientcerttype' desc='The store type of the client certificate. Valid values are USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_BLOB,P7BFILE,P7BBLOB,SSHPUBLIC_KEY_FILE,PPKFILE,PPKBLOB,XMLFILE,and XMLBLOB' /><input name='sslclientcertpassword' desc='The password of the client certificate.' /><input name='sslclientcertsubject' desc='The subject of the client certificate. Using an asterisk will find the first certificate in the store.' /><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' />" + HttpOperationHelper.OutputSchema);

		/// <summary>
		/// Rejects the first input that is set but not one of its allowed values. Each check is
		/// skipped when Tk is true for the input. url is the only input required here.
		/// </summary>
		public static void ValidateInputs(MIRORELContext ctx) {
			if (StringUtil2.Tk(ctx.GetInput("url"))) {
				throw new TimeParseException("URL is requireed");
			}
			if (!StringUtil2.Tk(ctx.GetInput("proxy_ssltype")) && !StringUtil2.kC(ctx.GetInput("proxy_ssltype"), "AUTO") && !StringUtil2.kC(ctx.GetInput("proxy_ssltype"), "ALWAYS") && !StringUtil2.kC(ctx.GetInput("proxy_ssltype"), "NEVER") && !StringUtil2.kC(ctx.GetInput("proxy_ssltype"), "TUNNEL")) {
				throw new TimeParseException("ProxySSLType should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
			}
			if (!StringUtil2.Tk(ctx.GetInput("proxy_authscheme")) && !StringUtil2.kC(ctx.GetInput("proxy_authscheme"), "BASIC") && !StringUtil2.kC(ctx.GetInput("proxy_authscheme"), "DIGEST") && !StringUtil2.kC(ctx.GetInput("proxy_authscheme"), "PROPRIETARY") && !StringUtil2.kC(ctx.GetInput("proxy_authscheme"), "NONE") && !StringUtil2.kC(ctx.GetInput("proxy_authscheme"), "NTLM") && !StringUtil2.kC(ctx.GetInput("proxy_authscheme"), "NEGOTIATE")) {
				throw new TimeParseException("ProxAuthScheme should be set to one of these values: BASIC, DIGEST, PROPRIETARY, NONE, NTLM, NEGOTIATE");
			}
			if (!StringUtil2.Tk(ctx.GetInput("proxy_auto")) && !StringUtil2.kC(ctx.GetInput("proxy_auto"), "TRUE") && !StringUtil2.kC(ctx.GetInput("proxy_auto"), "FALSE")) {
				throw new TimeParseException("ProxyAuto should be set to one of these values: TRUE,FALSE");
			}
			if (!StringUtil2.Tk(ctx.GetInput("firewall_type")) && !StringUtil2.kC(ctx.GetInput("firewall_type"), "NONE") && !StringUtil2.kC(ctx.GetInput("firewall_type"), "TUNNEL") && !StringUtil2.kC(ctx.GetInput("firewall_type"), "SOCKS4") && !StringUtil2.kC(ctx.GetInput("firewall_type"), "SOCKS5")) {
				throw new TimeParseException("FirewallType should be set to one of these values: NONE, TUNNEL, SOCKS4, SOCKS5");
			}
			if (!StringUtil2.Tk(ctx.GetInput("httpversion")) && !StringUtil2.kC(ctx.GetInput("httpversion"), "1.0") && !StringUtil2.kC(ctx.GetInput("httpversion"), "1.1")) {
				throw new TimeParseException("HttpVersion should be set to one of these values: 1.0, 1.1");
			}
			// NOTHROW is accepted here, but HandleNoThrowRedirect rewrites it to false before the
			// request is built.
			if (!StringUtil2.Tk(ctx.GetInput("followredirects")) && !StringUtil2.kC(ctx.GetInput("followredirects"), "TRUE") && !StringUtil2.kC(ctx.GetInput("followredirects"), "FALSE") && !StringUtil2.kC(ctx.GetInput("followredirects"), "NOTHROW")) {
				throw new TimeParseException("FollowRedirects should be set to one of these values: TRUE,FALSE,NOTHROW");
			}
			if (!StringUtil2.Tk(ctx.GetInput("sslclientcerttype")) && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "USER") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "MACHINE") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "PFXFILE") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "PFXBLOB") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "JKSFILE") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "JKSBLOB") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "PEMKEY_FILE") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "PEMKEY_BLOB") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "PUBLIC_KEY_FILE") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "PUBLIC_KEY_BLOB") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "SSHPUBLIC_KEY_BLOB") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "P7BFILE") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "P7BBLOB") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "SSHPUBLIC_KEY_FILE") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "PPKFILE") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "PPKBLOB") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "XMLFILE") && !StringUtil2.kC(ctx.GetInput("sslclientcerttype"), "XMLBLOB")) {
				throw new TimeParseException("SSLClientCertType should be set to one of these values: USER, MACHINE, PFXFILE, PFXBLOB, JKSFILE, JKSBLOB, PEMKEY_FILE, PEMKEY_BLOB, PUBLIC_KEY_FILE, PUBLIC_KEY_BLOB, SSHPUBLIC_KEY_BLOB, P7BFILE, P7BBLOB, SSHPUBLIC_KEY_FILE, PPKFILE, PPKBLOB, XMLFILE, XMLBLOB");
			}
			// Disabled, 1.0 and 2.0 are accepted. The operations add an OAuth header only for 1.0
			// and 2.0.
			if (!StringUtil2.Tk(ctx.GetInput("version")) && !StringUtil2.kC(ctx.GetInput("version"), "Disabled") && !StringUtil2.kC(ctx.GetInput("version"), "1.0") && !StringUtil2.kC(ctx.GetInput("version"), "2.0")) {
				throw new TimeParseException("Version should be set to one of these values: Disabled,1.0, 2.0");
			}
		}

		/// <summary>
		/// True for status codes 300 through 399. For example, 302 gives true and 400 gives false.
		/// </summary>
		public static bool IsRedirectStatus(HttpRequestProcessor resp) {
			return resp.ka() >= 300 && resp.ka() < 400;
		}

		/// <summary>
		/// Turns NOTHROW into a plain no-follow setting on the request item. The returned true
		/// tells the caller to swallow a failure when the status is a redirect. Any other value
		/// leaves the item unchanged and returns false.
		/// </summary>
		public static bool HandleNoThrowRedirect(MIRORELItem cItem) {
			bool flag = false;
			if (StringUtil2.kC(cItem.GetAttr("followredirects"), "nothrow")) {
				cItem.SetAttr("followredirects", "false");
				flag = true;
			}
			return flag;
		}

		/// <summary>
		/// Keeps only @, ASCII digits and ASCII letters. For example, Set-Cookie becomes SetCookie
		/// and x_id becomes xid. An empty name gives an empty string, and two names can collapse to
		/// the same output key.
		/// </summary>
		private static String SanitizeName(String jar) {
			string s = "";
			for (int i = 0; i < jar.Length; i++) {
				char c = jar[i];
				if (c == '@' || c >= '0' && c <= '9' || c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z') {
					s = s + c;
				}
			}
			return s;
		}

		/// <summary>
		/// Multi-valued cookies (ItemList2) set cookie:name# once per value. Single values set
		/// cookie:name. allcookies uses the unsanitized keys. For example, a=1 and b with values 2
		/// and 3 give a=1;b=2;b=3;, in enumerator order.
		/// </summary>
		public static void SetCookieOutputs(MIRORELContext ctx, HeaderCollection co) {
			string s = "";
			AttributeEnumerator enumerator = co.E();
			while (enumerator.nwb()) {
				string key = (string)enumerator.nwm();
				if (co.k(key) is ItemList2) {
					ItemList2 rg = (ItemList2)co.k(key);
					for (int i = 0; i < rg.D(); i++) {
						string value = (string)rg.q(i);
						ctx.SetOutput("cookie:" + SanitizeName(key) + "#", value);
						s = s + key + "=" + value + ";";
					}
				} else {
					string value2 = (string)co.k(key);
					ctx.SetOutput("cookie:" + SanitizeName(key), value2);
					s = s + key + "=" + value2 + ";";
				}
			}
			ctx.SetOutput("allcookies", s);
		}

		/// <summary>
		/// Same shape as SetCookieOutputs, with header: keys and no combined output.
		/// </summary>
		public static void SetHeaderOutputs(MIRORELContext ctx, HeaderCollection co) {
			AttributeEnumerator enumerator = co.E();
			while (enumerator.nwb()) {
				string key = (string)enumerator.nwm();
				if (co.k(key) is ItemList2) {
					ItemList2 rg = (ItemList2)co.k(key);
					for (int i = 0; i < rg.D(); i++) {
						string value = (string)rg.q(i);
						ctx.SetOutput("header:" + SanitizeName(key) + "#", value);
					}
				} else {
					string value2 = (string)co.k(key);
					ctx.SetOutput("header:" + SanitizeName(key), value2);
				}
			}
		}

		/// <summary>
		/// Hashes the ASCII bytes of data with CryptoHelper.Md5Hash and returns StringUtil2.EL of
		/// the digest, so equal content gives an equal rss:guid. Characters outside ASCII become ?
		/// before hashing, and a null argument makes GetBytes throw.
		/// </summary>
		public static string ToBase64(string data) {
			return StringUtil2.EL(CryptoHelper.Md5Hash(System.Text.Encoding.ASCII.GetBytes(data)));
		}

		/// <summary>
		/// Works on a new item filled from the input item. Later SetAttr calls from
		/// HandleNoThrowRedirect and CreateRequestOptions then change this copy rather than ctx's
		/// input item.
		/// </summary>
		public static MIRORELItem CreateRequestItem(MIRORELContext ctx) {
			MIRORELItem ccItem = ctx.CreateItem();
			StringUtil2.Ji(ctx.GetInputItem(), ccItem, false);
			return ccItem;
		}

		public static HttpRequestSettings CreateRequestOptions(MIRORELContext ctx, MIRORELItem cItem) {
			// Every request without its own connectionpoolkey shares the HttpOps pool.
			if (cItem.GetAttrCount("connectionpoolkey") <= 0) {
				cItem.SetAttr("connectionpoolkey", "HttpOps");
			}
			// An explicit verbosity input wins. Otherwise the Verbosity property of the context's
			// Connection object is used when one is present.
			if (StringUtil2.Tk(cItem.GetAttr("verbosity"))) {
				IDataConnection dataConnection = (IDataConnection)ctx.GetObject("Connection");
				if (dataConnection != null) {
					cItem.SetAttr("verbosity", dataConnection.GetConnectionProperty("Verbosity"));
				}
			}
			HttpRequestSettings ee = new HttpRequestSettings(cItem, ProviderUtilities.GetLogger(ctx));
			return ee;
		}
	}
}

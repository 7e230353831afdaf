/*
 * Static helpers shared by the S3 operations. Configure reads the connection's
 * UseManagedSecurityAPI flag and passes the input item to ApplyConnectionSettings, which copies
 * credentials, firewall, proxy, SSL, region, endpoint and keep-alive settings from item attributes
 * onto the client. ApplyAccessPolicy turns the AccessPolicy input into a numeric code, and
 * GetContentType picks a MIME type from a file extension with optional overrides. LogMessage and
 * LogBytes write to the context's logger unless the request or the response side is hidden.
 */
using MelmeTro;
using System;

namespace OAuthClient
{
	/// <include file='XmlDocs/S3.xml' path='docs/S3_Utils/Class/*'/>
	internal class S3RequestConfigurator
	{

		/// <summary>
		/// Overwritten by each Configure call and shared by all callers, since it is static.
		/// </summary>
		private static bool useManagedSecurityApi;

		/// <include file='XmlDocs/S3.xml' path='docs/SetSecurityPropertiesV4/Method/*'/>
		public static void Configure(MIRORELContext context, ConnectionBase client)
		{
			// The flag comes from the connection and defaults to false; it is passed on explicitly
			// rather than read back from the field.
			useManagedSecurityApi = ((IConnection) context.GetObject("connection")).bm("UseManagedSecurityAPI", false);
			ApplyConnectionSettings(context.GetInputItem(), client, useManagedSecurityApi);
		}

		/// <include file='XmlDocs/S3.xml' path='docs/SetSecurityPropertiesV4_3/Method/*'/>
		public static void ApplyConnectionSettings(MIRORELItem item, ConnectionBase client, bool managedSecurity)
		{
			// SessionToken is sent only for a non-null securitytoken; the secret and access keys
			// are passed whatever their values.
			if (item.GetAttr("securitytoken") != null)
			{
				client.dd("SessionToken=" + item.GetAttr("securitytoken"));
			}
			client.rQ(item.GetAttr("secretkey"));
			client.r(item.GetAttr("accesskey"));
			client.dd("UserAgent=EvdeFen Data Provider Engine - www.dataprovider.example - Accepts: gzip");
			string uploadLimit = item.GetAttr("SimpleUploadLimit");
			if (!StringUtil2.Tk(uploadLimit))
			{
				client.dd("SimpleUploadLimit=" + uploadLimit);
			}

			// firewall settings
			string firewallServer = item.GetAttr("firewall_server");
			if (!StringUtil2.Tk(firewallServer))
			{
				// Firewall type names are compared after ToLower: tunnel gives 1, socks4 gives 2,
				// socks5 gives 3 and any other name gives 0; server, port, user and password are
				// applied only when client.D() is non-zero.
				client.dR();
				string firewallType = item.GetAttr("firewall_type").ToLower();
				if (firewallType.Equals("tunnel"))
				{
					client.dR(1);
				}
				else if (firewallType.Equals("socks4"))
				{
					client.dR(2);
				}
				else if (firewallType.Equals("socks5"))
				{
					client.dR(3);
				}
				else
				{
					client.dR(0);
				}
				if (client.D() != 0)
				{
					if (!StringUtil2.Tk(firewallServer))
					{
						client.dv(firewallServer);
					}
					string firewallPort = item.GetAttr("firewall_port");
					if (!StringUtil2.Tk(firewallPort))
					{
						client.ds(MIRORELUtils.GetAsInt(firewallPort));
					}
					string firewallUser = item.GetAttr("firewall_user");
					if (!StringUtil2.Tk(firewallUser))
					{
						client.df(firewallUser);
					}
					string firewallPassword = item.GetAttr("firewall_password");
					if (!StringUtil2.Tk(firewallPassword))
					{
						client.dA(firewallPassword);
					}
				}
			}
			
			//proxy settings
			string proxyServer = item.GetAttr("proxy_server");
			if (!StringUtil2.Tk(proxyServer))
			{
				// The proxy block runs only for a given proxy_server; each later field has its own
				// Tk guard, and the exception list and authorization are passed as configuration
				// strings.
				client.N();
				client.ro(proxyServer);
				string proxyPort = item.GetAttr("proxy_port");
				if (!StringUtil2.Tk(proxyPort))
				{
					client.rH(MIRORELUtils.GetAsInt(proxyPort));
				}
				string proxyUser = item.GetAttr("proxy_user");
				if (!StringUtil2.Tk(proxyUser))
				{
					client.dp(proxyUser);
				}
				string proxyExceptions = item.GetAttr("proxy_exceptions");
				if (!StringUtil2.Tk(proxyExceptions))
				{
					client.dd("ProxyExceptionsList=" + proxyExceptions);
				}
				string proxyPassword = item.GetAttr("proxy_password");
				if (!StringUtil2.Tk(proxyPassword))
				{
					client.dX(proxyPassword);
				}
				string proxyAuth = item.GetAttr("proxy_auth");
				if (!StringUtil2.Tk(proxyAuth))
				{
					client.dd("ProxyAuthorization=" + proxyAuth);
				}
			}

			bool useVirtualHosting = StringUtil2.kd(item.GetAttr("usevirtualhosting"), true);
			client.rJ(useVirtualHosting);

			if (StringUtil2.Tk(item.GetAttr("proxy_ssltype")))
			{
				client.dC(3);
			}
			// sslcert wins over sslservercert; "*" turns on AcceptAnyServerCert, a value cT
			// accepts goes to dI as is, and any other value goes through wk first.
			string sslCert = item.GetAttr("sslcert");
			if (StringUtil2.Tk(sslCert))
			{
				sslCert = item.GetAttr("sslservercert");
			}
			if (!StringUtil2.Tk(sslCert))
			{
				if (sslCert.Equals("*"))
				{
					client.dd("AcceptAnyServerCert=true");
				}
				else if (StringUtil2.cT(sslCert))
				{
					client.dI(sslCert);
				}
				else
				{
					client.dI(StringUtil2.wk(sslCert));
				}
			}
			// The FIPS setting is added only when kd reports the attribute as true, with false as
			// the second argument.
			if (StringUtil2.kd(item.GetAttr("forcefipscompliance"), false))
			{
				client.dd("UseFipsCompliantAPI=true");
			}
			string localHost = item.GetAttr("localhost");
			if (!StringUtil2.Tk(localHost))
			{
				client.a(localHost);
			}
			// A ServiceProvider of 0 leaves the client's provider untouched; 255 also sends the
			// url attribute as the Url setting.
			int serviceProvider = StringUtil2.kW(item.GetAttr("ServiceProvider"), 0);
			if (serviceProvider != 0)
			{
				client.rd(serviceProvider);
			}
			string s3Region = item.GetAttr("Region");
			if (!StringUtil2.Tk(s3Region))
			{
				client.rs(s3Region);
			}
			string url = item.GetAttr("url");
			if (serviceProvider == 255)
			{
				client.dd("Url=" + url);
			}
			if (StringUtil2.Ef(url, "", true))
			{
				client.rG(false);
			}
			if (StringUtil2.kd(item.GetAttr("UseHTTPKeepAlive"), false))
			{
				client.dd("KeepAlive=True");
			}
			client.x(StringUtil2.kW(item.GetAttr("FollowRedirects"), 0));
			// The flag read in Configure is applied last.
			if (managedSecurity)
			{
				client.dd("UseManagedSecurityAPI=true");
			}
		}


		/// <include file='XmlDocs/S3_Utils.xml' path='docs/SetAccessPolicyV4/Method/*'/>
		public static void ApplyAccessPolicy(MIRORELContext context, ConnectionBase client)
		{
			// Names are matched after ToLower: private gives 0, publicread 1, publicreadwrite 2,
			// authenticatedread 3, and any other text gives 4.
			string policy = StringUtil2.kq(context.GetInput("AccessPolicy"), "");
			policy = policy.ToLower();
			if (policy.Equals("private")) 
			{ 
				client.H(0); 
				return; 
			}
			if (policy.Equals("publicread")) 
			{ 
				client.H(1); 
				return; 
			}
			if (policy.Equals("publicreadwrite")) 
			{ 
				client.H(2); 
				return; 
			}
			if (policy.Equals("authenticatedread")) 
			{ 
				client.H(3); 
				return; 
			}
			client.H(4);
		}

		/// <include file='XmlDocs/S3.xml' path='docs/GetContentType/Method/*'/>
		public static string GetContentType(string fileName, string contentTypes)
		{
			// The cn result for the file name is upper-cased and compared with dotted extensions,
			// so .Jpeg matches .JPEG and gives image/jpeg; unknown extensions keep
			// binary/octet-stream.
			string extension = StringUtil2.cn(fileName).ToUpper();
			string contentType = "binary/octet-stream";
			if (extension.Equals(".TXT")) 
			{ 
				contentType = "text/plain"; 
			} else if (extension.Equals(".HTM") || extension.Equals(".HTML")) 
			{ 
				contentType = "text/html"; 
			} else if (extension.Equals(".GIF")) 
			{ 
				contentType = "image/gif"; 
			} else if (extension.Equals(".JPG") || extension.Equals(".JPEG")) 
			{ 
				contentType = "image/jpeg"; 
			} else if (extension.Equals(".PNG")) 
			{ 
				contentType = "image/png"; 
			} else if (extension.Equals(".CSV")) 
			{ 
				contentType = "text/csv"; 
			}
			if (!StringUtil2.Tk(contentTypes))
			{
				// Overrides are ext=type pairs applied in order, so a later match wins: for the
				// pairs .CSV=a then *=b, a CSV file ends with b. "*" and ".*" match any extension,
				// and an entry without a second part is skipped.
				foreach (string mapping in StringUtil2.EY(contentTypes, false, ","))
				{
					string[] parts = StringHelper.H(mapping, "=");
					if (parts.Length >= 2)
					{
						if (extension.Equals(parts[0].ToUpper()) || parts[0].Equals("*") || parts[0].Equals(".*"))
						{
							contentType = parts[1];
						}
					}
				}
			}
			return contentType;
		}

		/// <include file='XmlDocs/S3.xml' path='docs/LogHelper/Method/*'/>
		public static void LogBytes(MIRORELContext context, int direction, int level, string label, byte[] data)
		{
			try
			{
				// Byte dumps are skipped when Tk holds for the Logfile input; otherwise the wq
				// text goes through LogMessage, and a MIRORELException from logging does not reach
				// the caller.
				if (StringUtil2.Tk(context.GetInput("Logfile")))
				{
					return;
				}
				LogMessage(context, direction, level, label, StringUtil2.wq(data));
			}
			catch (MIRORELException)
			{
			}
		}

		/// <include file='XmlDocs/S3.xml' path='docs/LogHelper_2/Method/*'/>
		public static void LogMessage(MIRORELContext context, int direction, int level, string label, string message)
		{
			try
			{
				// direction 0 is the request and 1 the response; the -1 used for errors and
				// messages passes both filters and is logged whenever a logger exists. The
				// non-short-circuit & binds tighter than ||, so each direction test pairs with its
				// own flag.
				bool hideResponse = StringUtil2.kB(context.GetInput("hidingresponse"), false);
				bool hideRequest = StringUtil2.kB(context.GetInput("hidingrequest"), false);
				EvdeFen.Sql.ILogger logger = (EvdeFen.Sql.ILogger) context.GetObject("logger");
				if (logger == null || direction == 0 & hideRequest || direction == 1 & hideResponse)
				{
					return;
				}
				logger.Log(level, LogCategory.Unspecified.WithMessage("[" + label + "]: "), message, new object[0]);
			}
			catch (MIRORELException)
			{
			}
		}
	}
}

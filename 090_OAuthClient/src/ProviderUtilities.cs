/*
 * Static helpers for an HTTP-based data provider. They convert between CLR types, DbType values,
 * numeric column codes and SQL type names. They carry connection properties over in two ways: into
 * a script item through ApplyConnectionAttributes, and into an HttpRequestSettings object through
 * CreateHttpSettingsFrom; both use GetStreamDirSetting for test-file streaming. Other helpers walk
 * parsed WHERE trees for column values, bind and look up query parameters, log execution, fetch
 * table and column metadata, and render a table as API script text through a chain of private
 * formatting helpers. The only shared static state is the inv dictionary, which the static
 * constructor fills before any member can run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using EvdeFen.Sql;
using MelmeTro;
using StatementType = EvdeFen.Sql.StatementType;
namespace OAuthClient
{
	internal partial class ProviderUtilities
	{
		/// <summary>
		/// Maps lower-case type names to CLR types; most names are also present with an "xs:"
		/// prefix. The dictionary uses the default ordinal, case-sensitive string comparer, so a
		/// lookup of "Int" or "XS:INT" finds nothing.
		/// </summary>
		private static Dictionary<string,Type> inv = new Dictionary<string,Type>();
		/// <summary>
		/// The static constructor runs once before any static member of the class is used, so inv
		/// is complete before it can be read. Several names share one target: "int", "int16",
		/// "integer" and "int32" all give Int32, and "date" and "datetime" both give DateTime.
		/// </summary>
		static ProviderUtilities ()
		{
			inv["string"]=typeof(String);
			inv["int"]=typeof(System.Int32);
			inv["int16"]=typeof(System.Int32);
			inv["xs:int"]=typeof(System.Int32);
			inv["integer"]=typeof(System.Int32);
			inv["xs:integer"]=typeof(System.Int32);
			inv["int32"]=typeof(System.Int32);
			inv["long"]=typeof(System.Int64);
			inv["xs:long"]=typeof(System.Int64);
			inv["int64"]=typeof(System.Int64);
			inv["bool"]=typeof(System.Boolean);
			inv["xs:bool"]=typeof(System.Boolean);
			inv["boolean"]=typeof(System.Boolean);
			inv["xs:boolean"]=typeof(System.Boolean);
			inv["datetime"]=typeof(System.DateTime);
			inv["xs:datetime"]=typeof(System.DateTime);
			inv["date"]=typeof(System.DateTime);
			inv["xs:date"]=typeof(System.DateTime);
			inv["decimal"]=typeof(System.Decimal);
			inv["xs:decimal"]=typeof(System.Decimal);
			inv["numeric"]=typeof(System.Decimal);
			inv["xs:numeric"]=typeof(System.Decimal);
			inv["time"]=typeof(System.TimeSpan);
			inv["xs:time"]=typeof(System.TimeSpan);
			inv["double"]=typeof(System.Double);
			inv["xs:double"]=typeof(System.Double);
			inv["object"]=typeof(System.Object);
			inv["type"]=typeof(System.Type);
		}

		/// <summary>
		/// TimeSpan is tested before the switch because Type.GetTypeCode reports TypeCode.Object
		/// for it, which would otherwise yield DbType.Object. DBNull also maps to Object. Char, and
		/// TypeCode.Empty (which is what a null type reports), reach the default branch and throw
		/// SystemException.
		/// </summary>
		public static DbType ToDbType (Type t)
		{
			if (t==typeof(System.TimeSpan))
				return DbType.Time;
			switch (Type.GetTypeCode (t))
			{
			case TypeCode.SByte:
				return DbType.SByte;
			case TypeCode.UInt16:
				return DbType.UInt16;
			case TypeCode.UInt32:
				return DbType.UInt32;
			case TypeCode.UInt64:
				return DbType.UInt64;
			case TypeCode.Object:
				return DbType.Object;
			case TypeCode.DBNull:
				return DbType.Object;
			case TypeCode.Boolean:
				return DbType.Boolean;
			case TypeCode.Byte:
				return DbType.Byte;
			case TypeCode.Int16:
				return DbType.Int16;
			case TypeCode.Int32:
				return DbType.Int32;
			case TypeCode.Int64:
				return DbType.Int64;
			case TypeCode.Single:
				return DbType.Single;
			case TypeCode.Double:
				return DbType.Double;
			case TypeCode.Decimal:
				return DbType.Decimal;
			case TypeCode.DateTime:
				return DbType.DateTime;
			case TypeCode.String:
				return DbType.String;
			default:
				throw new SystemException (ErrorFactory.c ("Invalid data type",new object[0]));
			}
		}

		/// <summary>
		/// Narrows a DbType to a script type name. SByte, Int16 and Int32 all give "int", and Byte
		/// joins the unsigned types as "uint". Any value not listed, including String, Date, Guid,
		/// Binary and Object, gives "string". So DbType.DateTime gives "datetime" but DbType.Date
		/// gives "string".
		/// </summary>
		public static string ToSqlTypeName (DbType t)
		{
			switch (t)
			{
			case DbType.SByte:
				return "int";
			case DbType.Int16:
 				return "int";
			case DbType.Int32:
				return "int";
			case DbType.Int64:
				return "long";
			case DbType.Boolean:
				return "boolean";
			case DbType.UInt16:
				return "uint";
			case DbType.UInt32:
				return "uint";
			case DbType.UInt64:
				return "ulong";
			case DbType.Byte:
				return "uint";
			case DbType.Single:
				return "float";
			case DbType.Double:
				return "double";
			case DbType.Decimal:
				return "decimal";
			case DbType.DateTime:
				return "datetime";
			case DbType.Time:
				return "time";
			default:
				return "string";
			}
		}

		/// <summary>
		/// Returns the underlying flag bits, so combined flags add up: SchemaOnly (2) | KeyInfo (4)
		/// gives 6.
		/// </summary>
		public static int BehaviorToInt (CommandBehavior b)
		{
			return (int)b;
		}


		/// <summary>
		/// Same parse without flattening, so an "other" entry is kept as one plain key/value pair.
		/// </summary>
		public static HeaderCollection ParseKeyValues (string param)
		{
			return ParseKeyValuesExpanding(param, false);
		}

		/// <param name="flattenOtherNamespace">If true, the value of an "other" entry is parsed again and its
		///            pairs are exposed by their own names.</param>
		public static HeaderCollection ParseKeyValuesExpanding (string param, bool flattenOtherNamespace)
		{
			HeaderCollection h = new HeaderCollection ();
			ConnectionStringParser r = new ConnectionStringParser (param);
			ConnectionDescriptor x;
			// ReadNextPair returns null once the input is used up, and that ends the loop; a null
			// or empty param simply gives whatever the parser yields for it.
			while ((x=r.ReadNextPair())!=null)
			{
				// Only one level is expanded, because the nested text goes through the
				// non-flattening ParseKeyValues. Nested pairs are written with h.t without the
				// ContainsKey guard that the plain branch uses.
				if (flattenOtherNamespace && StringUtil2.kC("other", x.Value) && !StringUtil2.Tk(x.Kind))
				{
					HeaderCollection namespaced = ParseKeyValues(x.Kind);
					AttributeEnumerator ne = namespaced.E();
					while (ne.nwb()){
						string paramname = (string)ne.nwm();
						h.t(paramname, namespaced.k(paramname));
					}
				}
				else if (x.Value!=null && !h.ContainsKey((object)x.Value))
				{
					// For plain pairs, x.Value is the key and x.Kind the value. The first
					// occurrence of a key is kept and later duplicates are dropped. Pairs with a
					// null key are ignored, and a null Kind is stored as "".
					h.t(x.Value, x.Kind==null ? "" : x.Kind);
				}
			}
			return h;
		}

		public static void ApplyConnectionAttributes (MIRORELItem meta, IDataConnection conn)
		{
			// Written first as a default; a non-blank UseHTTPKeepAlive property is written to the
			// same attribute further down.
			meta.SetAttr("usehttpkeepalive", "true");
			meta.SetAttr("connectionid", conn.GetConnectionProperty("_userconnection"));

            // The pool key is copied only for connections that are also sessions; other
            // IDataConnection types leave connectionpoolkey unset.
            if (conn is IDataSession)
            {
                meta.SetAttr("connectionpoolkey", ((IDataSession)conn).GetSessionLimits().yP());
            }
            
			// The option is unboxed as int and written in decimal text, e.g. 65536 becomes
			// "65536".
			if (conn.GetDbOption (DbOptions.HttpInBufferSize) !=null)
				meta.SetAttr("HttpInBufferSize", ""+(int)conn.GetDbOption (DbOptions.HttpInBufferSize));

			// From here on, each property whose value fails the Tk test is copied, either under
			// its own name or under a lower-case script name such as firewall_server or
			// proxy_port.
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("UsePlatformSSLValidator")))
				meta.SetAttr ("UsePlatformSSLValidator",conn.GetConnectionProperty ("UsePlatformSSLValidator"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("JavaTrustStorePath")))
				meta.SetAttr ("JavaTrustStorePath",conn.GetConnectionProperty ("JavaTrustStorePath"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("JavaTrustStoreType")))
				meta.SetAttr ("JavaTrustStoreType",conn.GetConnectionProperty ("JavaTrustStoreType"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("JavaTrustStoreProvider")))
				meta.SetAttr ("JavaTrustStoreProvider",conn.GetConnectionProperty ("JavaTrustStoreProvider"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("JavaTrustStorePassword")))
				meta.SetAttr ("JavaTrustStorePassword",conn.GetConnectionProperty ("JavaTrustStorePassword"));
			// The connection value is used only when the item has no PageSize yet, so a page size
			// already on the item takes precedence.
			if (StringUtil2.Tk (meta.GetAttr ("PageSize")) && !StringUtil2.Tk (conn.GetConnectionProperty ("PageSize")))
				meta.SetAttr ("PageSize",conn.GetConnectionProperty ("PageSize"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("SSLCert")))
				meta.SetAttr ("SSLCert",conn.GetConnectionProperty ("SSLCert"));
			// SSLServerCert writes the same "SSLCert" attribute after SSLCert has been handled, so
			// when both properties are set, the SSLServerCert value is the later write.
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("SSLServerCert")))
				meta.SetAttr ("SSLCert",conn.GetConnectionProperty ("SSLServerCert"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("Logfile")))
				meta.SetAttr ("Logfile",conn.GetConnectionProperty ("Logfile"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("Verbosity")))
				meta.SetAttr ("Verbosity",conn.GetConnectionProperty ("Verbosity"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("charset")))
				meta.SetAttr ("charset",conn.GetConnectionProperty ("charset"));

			if (!StringUtil2.Tk (conn.GetConnectionProperty ("FirewallServer")))
				meta.SetAttr ("firewall_server",conn.GetConnectionProperty ("FirewallServer"));
			String ptype = conn.GetConnectionProperty ("FirewallType");
			// A firewall type matching "NONE" under kC is left out entirely. Any other value is
			// upper-cased, e.g. "socks5" becomes "SOCKS5".
			if (!StringUtil2.Tk (ptype) && !StringUtil2.kC (ptype, "NONE"))
				meta.SetAttr ("firewall_type",ptype.ToUpper());
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("FirewallUser")))
				meta.SetAttr ("firewall_user",conn.GetConnectionProperty ("FirewallUser"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("FirewallPassword")))
				meta.SetAttr ("firewall_password",conn.GetConnectionProperty ("FirewallPassword"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("FirewallPort")))
				meta.SetAttr ("firewall_port",conn.GetConnectionProperty ("FirewallPort"));		

			if (!StringUtil2.Tk (conn.GetConnectionProperty ("ProxyAutoDetect")))
				meta.SetAttr ("proxy_auto",conn.GetConnectionProperty ("ProxyAutoDetect").ToUpper());
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("ProxyAuthScheme")))
				meta.SetAttr ("proxy_authscheme",conn.GetConnectionProperty ("ProxyAuthScheme").ToUpper());
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("ProxySSLType")))
				meta.SetAttr ("proxy_ssltype",conn.GetConnectionProperty ("ProxySSLType"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("ProxyServer")))
				meta.SetAttr ("proxy_server",conn.GetConnectionProperty ("ProxyServer"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("ProxyUser")))
				meta.SetAttr ("proxy_user",conn.GetConnectionProperty ("ProxyUser"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("ProxyPassword")))
				meta.SetAttr ("proxy_password",conn.GetConnectionProperty ("ProxyPassword"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("ProxyPort")))
				meta.SetAttr ("proxy_port",conn.GetConnectionProperty ("ProxyPort"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("ProxyExceptions")))
				meta.SetAttr ("proxy_exceptions",conn.GetConnectionProperty ("ProxyExceptions"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("Timeout")))
				meta.SetAttr ("timeout",conn.GetConnectionProperty ("Timeout"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("HTTPTestFile")))
				meta.SetAttr("__httptestfile", conn.GetConnectionProperty("HTTPTestFile"));
			// The stream directory is looked up only when test-file generation is requested,
			// because GetStreamDirSetting depends on the same property.
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("GenerateHTTPTestFile"))){
				meta.SetAttr("__genhttptestfile", conn.GetConnectionProperty("GenerateHTTPTestFile"));
				string s = GetStreamDirSetting(conn);
				if (!StringUtil2.Tk (s))
					meta.SetAttr ("__genhttptestfilestreamdir", s);
			}
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("GenerateHTTPTestFileParams")))
				meta.SetAttr("__genhttptestfileparams", conn.GetConnectionProperty("GenerateHTTPTestFileParams"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("UseHTTPLight")))
				meta.SetAttr ("UsePlatformHTTP",conn.GetConnectionProperty ("UseHTTPLight"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("UseManagedSecurityAPI")))
				meta.SetAttr ("usemanagedsecurityapi",conn.GetConnectionProperty ("UseManagedSecurityAPI"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("UseInternalSecurityAPI")))
				meta.SetAttr ("useinternalsecurityapi",conn.GetConnectionProperty ("UseInternalSecurityAPI"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("UseNTLMv1")))
				meta.SetAttr ("usentlmv1",conn.GetConnectionProperty ("UseNTLMv1"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("UseHTTPKeepAlive")))
				meta.SetAttr ("usehttpkeepalive",conn.GetConnectionProperty ("UseHTTPKeepAlive"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("RecordToFile")))
				meta.SetAttr ("recordtofile",conn.GetConnectionProperty ("RecordToFile"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("kerberosspn")))
				meta.SetAttr ("kerberosspn",conn.GetConnectionProperty ("kerberosspn"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("kerberostoken")))
				meta.SetAttr ("kerberostoken",conn.GetConnectionProperty ("kerberostoken"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("kerberoskeytabfile")))
				meta.SetAttr ("kerberoskeytabfile",conn.GetConnectionProperty ("kerberoskeytabfile"));

			if (!StringUtil2.Tk (conn.GetConnectionProperty ("KerberosTicketCache")))
				meta.SetAttr ("KerberosTicketCache",conn.GetConnectionProperty ("KerberosTicketCache"));
			else {
				// defaults to the kerberos env var if set
				string kdef = GetEnvironmentVariable ("KRB5CCNAME", null, conn.GetLogger ());
				// The environment value is used only when it passes both the Tk check and the cT
				// check; otherwise no ticket cache attribute is written.
				if (!StringUtil2.Tk (kdef) && StringUtil2.cT (kdef))
					meta.SetAttr ("KerberosTicketCache",kdef);
			}
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("KerberosKDC")))
				meta.SetAttr ("KerberosKDC",conn.GetConnectionProperty ("KerberosKDC"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("KerberosKDCPort")))
				meta.SetAttr ("KerberosKDCPort",conn.GetConnectionProperty ("KerberosKDCPort"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("KerberosRealm")))
				meta.SetAttr ("KerberosRealm",conn.GetConnectionProperty ("KerberosRealm"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("KerberosServiceKDC")))
				meta.SetAttr ("KerberosServiceKDC",conn.GetConnectionProperty ("KerberosServiceKDC"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("KerberosServiceKDCPort")))
				meta.SetAttr ("KerberosServiceKDCPort",conn.GetConnectionProperty ("KerberosServiceKDCPort"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("KerberosServiceRealm")))
				meta.SetAttr ("KerberosServiceRealm",conn.GetConnectionProperty ("KerberosServiceRealm"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("KerberosIntermediateRealms")))
				meta.SetAttr ("KerberosIntermediateRealms",conn.GetConnectionProperty ("KerberosIntermediateRealms"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("KerberosIntermediateKDCHosts")))
				meta.SetAttr ("KerberosIntermediateKDCHosts",conn.GetConnectionProperty ("KerberosIntermediateKDCHosts"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("KerberosIntermediateKDCPorts")))
				meta.SetAttr ("KerberosIntermediateKDCPorts",conn.GetConnectionProperty ("KerberosIntermediateKDCPorts"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("KerberosUseTCP")))
				meta.SetAttr ("KerberosUseTCP",conn.GetConnectionProperty ("KerberosUseTCP"));

			if (!StringUtil2.Tk (conn.GetConnectionProperty ("OAuthTokenLeaseTime")))
				meta.SetAttr ("OAuthTokenLeaseTime",conn.GetConnectionProperty ("OAuthTokenLeaseTime"));

			if (!StringUtil2.Tk (conn.GetConnectionProperty ("webservertimeout")))
				meta.SetAttr ("webservertimeout",conn.GetConnectionProperty ("webservertimeout"));

			if (!StringUtil2.Tk (conn.GetConnectionProperty ("SSLClientCertType")))
				meta.SetAttr ("SSLClientCertType",conn.GetConnectionProperty ("SSLClientCertType"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("SSLClientCert")))
				meta.SetAttr ("SSLClientCert",conn.GetConnectionProperty ("SSLClientCert"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("SSLClientCertPassword")))
				meta.SetAttr ("SSLClientCertPassword",conn.GetConnectionProperty ("SSLClientCertPassword"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("SSLClientCertSubject")))
				meta.SetAttr ("SSLClientCertSubject",conn.GetConnectionProperty ("SSLClientCertSubject"));

			if (!StringUtil2.Tk (conn.GetConnectionProperty ("SupportEnhancedSQL")))
				meta.SetAttr("SupportEnhancedSQL", conn.GetConnectionProperty("SupportEnhancedSQL"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("ReturnCatalog")))
				meta.SetAttr("ReturnCatalog", conn.GetConnectionProperty("ReturnCatalog"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("ReturnSchema")))
				meta.SetAttr("ReturnSchema", conn.GetConnectionProperty("ReturnSchema"));

			if (!StringUtil2.Tk (conn.GetConnectionProperty ("cookies")))
				ApplyCookies(conn.GetConnectionProperty ("cookies"), meta);

			// [OAuth]
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("oauthpasswordgrantmode"))){
				// A value matching "Basic" selects useBasicAuthToGetToken, and any other non-blank
				// mode selects sendAuthViaPostData. A blank mode leaves other_options unset.
				if (StringUtil2.kC (conn.GetConnectionProperty ("oauthpasswordgrantmode"), "Basic")){
					meta.SetAttr ("other_options", "useBasicAuthToGetToken");
				} else {
					meta.SetAttr ("other_options", "sendAuthViaPostData");
				}
			}
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("OEMOAuthSuccess")))
				meta.SetAttr ("OEMOAuthSuccess", conn.GetConnectionProperty("OEMOAuthSuccess"));
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("OEMOAuthFailure")))
				meta.SetAttr ("OEMOAuthFailure", conn.GetConnectionProperty("OEMOAuthFailure"));

			//useragent
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("UserAgent")))
				meta.SetAttr ("UserAgent",conn.GetConnectionProperty ("UserAgent"));

			// IntConfig... connection properties are passed on as internalconfig# entries of the form "name=value".
			using (ItemEnumerator<string> names = conn.ListConnectionPropertyNames().a()) {
				// Every connection property name is scanned, so the order of internalconfig#
				// entries follows ListConnectionPropertyNames.
				while (names.MoveNext()) {
					String intconfigProperty = names.Current;
					if(intconfigProperty != null && 
					   intconfigProperty.StartsWith("intconfig")) {
						// The prefix test is case-sensitive on "intconfig", while the cut uses the
						// length of "IntConfig"; both are 9 characters. "intconfigFoo" with value
						// "bar" yields key "Foo" and the entry "Foo=bar".
						String key = StringHelper.S(intconfigProperty, "IntConfig".Length);
						String value = conn.GetConnectionProperty(intconfigProperty);
						if(!StringUtil2.Tk(key) && !StringUtil2.Tk(value)) {
							meta.SetAttr("internalconfig#", key + "=" + value);
						} else {
							// A property named exactly "intconfig", or one with a blank value,
							// aborts the whole method here; attributes already written stay on the
							// item.
							throw new MIRORELException("Connection Exception", "Internal config name and value cannot be empty.");
						}
					}
				}
			}

			// [Common Connection Properties]
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("RetryStatusCodes"))){
				meta.SetAttr("RetryStatusCodes", conn.GetConnectionProperty("RetryStatusCodes"));
			}
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("KeyNotFoundStatusCodes"))){
				meta.SetAttr("KeyNotFoundStatusCodes", conn.GetConnectionProperty("KeyNotFoundStatusCodes"));
			}
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("PlatformErrors"))){
				meta.SetAttr ("PlatformErrors", conn.GetConnectionProperty("PlatformErrors"));
			}
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("customheaders"))){ //parse on \r\n
				// A literal backslash-r-backslash-n typed into the property is turned into a real
				// newline before splitting, so both real and typed line breaks separate headers.
				// Stray '\r' characters are removed from each line afterwards.
				String[] hs = StringUtil2.LP (StringUtil2.JE (conn.GetConnectionProperty ("customheaders"),"\\r\\n","\n"),'\n');

				for (int i = 0; i < hs.Length; i++) {
					hs [i] = hs [i].Replace ("\r","");
					int indexOfColon = hs [i].IndexOf (':');
					// A line is used only when its colon is not the first character and at least
					// one character follows it. "X-A:" and ":b" are skipped, and "X-A:b" is kept.
					if (indexOfColon>0 && hs [i].Length > (indexOfColon + 1)) {
						// Include the space between the ':' and the header value
						// if present - just remove upto 1 space
						meta.SetAttr ("header:name#",hs [i].Substring (0, indexOfColon));
						// At most one space after the colon is dropped: "Accept: text/xml" gives
						// the value "text/xml", and "A:  b" gives " b". Name and value are
						// appended as a pair of '#' entries.
						if (hs [i] [(indexOfColon + 1)] == ' ') indexOfColon = indexOfColon + 1;
						meta.SetAttr ("header:value#",hs [i].Substring (indexOfColon + 1));
					}
				}
			}
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("customurlparams"))){
				meta.SetAttr("customurlparams", conn.GetConnectionProperty("customurlparams"));
			}
			// Builds a comma-separated list of secret keys, then password keys, then any
			// profile-specific names, for the sensitiveurlparams attribute.
			TextBuilder2 sensitive = new TextBuilder2 ();
			foreach (string key in ProviderInfo.GetSecretKeys ()) {
				if (sensitive.t () > 0) sensitive.nwd (",");
				sensitive.nwd (key);
			}
			foreach (string key in ProviderInfo.GetPasswordKeys ()) {
				if (sensitive.t () > 0) sensitive.nwd (",");
				sensitive.nwd (key);
			}
			if(conn is IConnection && ((IConnection)conn).yt() != null) {
				try {
					// Any failure reading SensitiveProfileProps is swallowed, so the list then
					// holds only the provider keys. The lookup is attempted only when the
					// connection is an IConnection whose yt() is non-null.
					String otherSensitive = ((IConnection)conn).gL().N("SensitiveProfileProps");
					if (sensitive.t () > 0) sensitive.nwd (",");
					sensitive.nwd (otherSensitive);
				} catch (Exception) {}
			}
			meta.SetAttr("sensitiveurlparams", sensitive.ToString());

			String evdefenApp = conn.GetConnectionProperty("EvdeFenApp");
			// Marks the item when the EvdeFenApp value is one of the four names listed here,
			// compared without regard to case.
			if (StringUtil2.kC(evdefenApp, "CloudHub") ||
				StringUtil2.kC(evdefenApp, "DataSync") ||
				StringUtil2.kC(evdefenApp, "ArcESB") ||
				StringUtil2.kC(evdefenApp, "APIServer")
			) {
				// Both the marker and the original app name are written, so the app name keeps the
				// spelling the user gave.
				meta.SetAttr("IsEvdeFenApp", "true");
				meta.SetAttr("EvdeFenApp", evdefenApp);
			}

		}

		/// <summary>
		/// Decides where generated test files stream their data. It returns null when no test file
		/// is generated or when the setting matches "ignore", and returns any other explicit
		/// setting unchanged. Otherwise it derives a folder from where the generated file sits
		/// under the test root.
		/// </summary>
		private static String GetStreamDirSetting(IDataConnection conn) {
			String genPath = conn.GetConnectionProperty("GenerateHTTPTestFile");
			if(StringUtil2.Tk(genPath)) return null;

			String setting = conn.GetConnectionProperty("GenerateHTTPTestFileStreamDir");
			if(StringUtil2.kC(setting, "ignore")) return null;
			if(!StringUtil2.Tk(setting)) return setting;

			// The test root with an empty key is the base that the generated file path is taken
			// relative to.
			String streamDir = GetTestFilePath("");

			try {
				String relPathResult = StringUtil2.kk(genPath, streamDir);
				// Only the first backslash-separated segment of the relative path is used. For
				// "suite1\case.txt" the segment is "suite1", and "file-stream" is joined under
				// streamDir plus that segment.
				int p = relPathResult.IndexOf("\\");
				// don't stream to the parent folder
				if (p != -1) {
					String firstSegment = StringHelper.S(relPathResult, 0, p);
					// A relative path with no backslash, or one whose first segment is "..", falls
					// through to null, so nothing streams outside the test root.
					if (!firstSegment.Equals("..")) {
						return StringUtil2.V(StringUtil2.V(streamDir, firstSegment), "file-stream");
					}
				}
			}
			catch (MIRORELException) {
			}
			// A MIRORELException from the relative-path step is swallowed and also yields null.
			return null;
		}

		/// <summary>
		/// True when either a replay test file or a generated test file is configured.
		/// </summary>
		public static bool HasTestFile(IDataConnection conn) {
			return !StringUtil2.Tk(conn.GetConnectionProperty("HTTPTestFile")) ||
			       !StringUtil2.Tk(conn.GetConnectionProperty("GenerateHTTPTestFile"));
		}

		
		/// Set a map of cookies from a string of the format "cookiename=cookievalue;cookiename2=cookievalue2..."
		public static void ApplyCookies(String cookieString, MIRORELItem r) {
			// Example: "a=1; b=; junk; c=x=y" yields a="1", b="", and c="x=y", since only the
			// first '=' splits the key from the value. "junk" has no '=' and is skipped.
			String[] chars = StringUtil2.LP(cookieString, ';');
			for (int i = 0; i < chars.Length; i++) {
				String c = chars[i].Trim();
				if (c.IndexOf('=') > -1) {
					String key = StringHelper.S(c, 0, c.IndexOf('='));
					String val = "";
					if (c.IndexOf('=') < c.Length - 1) {
						val = StringHelper.S(c, c.IndexOf('=') + 1);
					}
					// The index is the segment position, including skipped segments, so in the
					// example above c is stored at index 3, not 2.
					SetCookie(r, key, val, i);
				}
			}
		}

		/// <summary>
		/// A non-negative iter writes indexed cookiename and cookievalue slots; a negative one
		/// appends through the '#' names. ApplyCookies always passes i &gt;= 0.
		/// </summary>
		private static void SetCookie(MIRORELItem r, String key, String val, int iter) {
			if (iter > -1) {
				r.SetAttr("cookiename", key, iter);
				r.SetAttr("cookievalue", val, iter);
			} else {
				r.SetAttr("cookiename#", key);
				r.SetAttr("cookievalue#", val);
			}
		}

		/// <summary>
		/// Collects every value that the WHERE tree compares with columnName, whatever the logical
		/// operator joining the conditions. The tree is walked through the queue l: each
		/// SqlCondition queues its two sides, and each matching SqlCriteria adds its right side.
		/// For IN, it adds each list member instead. A null tree gives null; a tree with no match
		/// gives an empty array.
		/// </summary>
		internal static SqlExpression[] FindColumnValues (SqlConditionNode un, String columnName)
		{
			if (un==null)
				return null;

			ItemQueue<SqlExpression> l = new ItemQueue<SqlExpression>();
			l.Add (un);
			ItemList<SqlExpression> sl = new ItemList<SqlExpression>();

			while (l.H()>0)
			{
				SqlExpression un2 = l.B (0);
				if (un2 is SqlCriteria)
				{
					SqlCriteria un3 = (SqlCriteria)un2;
					if (un3.GetLeft() is SqlGeneralColumn && ((SqlColumn)un3.GetLeft()).Equals (columnName))
					{
						// For IN the right side is cast to SqlExpressionList and flattened, so "a
						// IN (1,2) OR a = 3" yields 1, 2 and 3.
						if (un3.GetOperator ()==ComparisonType.IN)
						{
							SqlExpression[] ar = ((SqlExpressionList)un3.GetRight()).GetExprList ();
							for (int i = 0; i < ar.Length; i++) {
								sl.Add (ar [i]);
							}
						}
						else
							sl.Add (un3.GetRight());
					}
				}
				else if (un2 is SqlCondition)
				{
					SqlCondition un3 = (SqlCondition)un2;
					l.Add (un3.GetLeft());
					l.Add (un3.GetRight());
				}
			}

			return sl.S();
		}

		
		/// <summary>
		/// likeOk true restricts the match to LIKE comparisons. likeOk false passes null, so the
		/// first criterion on the column is returned whatever its operator.
		/// </summary>
		public static SqlExpression FindComparisonValue(SqlConditionNode where, String columnName, bool likeOk) {
			return FindMatchingValue(where, columnName, likeOk ? new ComparisonType[] {ComparisonType.LIKE} : null);
		}

		/// <summary>
		/// Returns the right side of the first criterion on columnName whose operator is in
		/// operators. A null operators array accepts any operator. Queued conditions are searched
		/// in queue order, and null is returned for a null tree or no match.
		/// </summary>
		public static SqlExpression FindMatchingValue(
		            SqlConditionNode un, String columnName, ComparisonType[] operators) {
			if (un == null) return null;

			ItemQueue<SqlExpression> l = new ItemQueue<SqlExpression>();

			l.Add(un);
			while (l.H() > 0) {
				SqlExpression un2 = l.B(0);
				if (un2 is SqlCriteria) {
					SqlCriteria un3 = (SqlCriteria) un2;
					if (un3.GetLeft() is SqlGeneralColumn && ((SqlColumn) un3.GetLeft()).Equals(columnName)) {
						if (operators != null) {
							foreach (ComparisonType op in operators) {
								if (un3.GetOperator() == op) return un3.GetRight();
							}
						} else {
							return un3.GetRight();
						}
					}
				} else if (un2 is SqlCondition) {
					SqlCondition un3 = (SqlCondition) un2;
					l.Add(un3.GetLeft());
					l.Add(un3.GetRight());
				}
			}
			return null;
		}

		/// <summary>
		/// Matches a query-side parameter to the collection by name. A leading '@' on the query
		/// side is skipped before comparing, when the name is longer than one character; the
		/// collection name is always compared from its start. A null collection yields null.
		/// </summary>
		public static QueryParameter FindParameterFor (QueryParameterCollection qpc, SqlValueExpression left)
		{
			int cnt = (qpc == null ? 0 : qpc.Size ());

			for (int i = 0; i < cnt; i++) {
				QueryParameter ee = qpc.Get (i);

				String parameterName = left.GetParameterName ();
				//strip off the @ for compatibility
				if (parameterName.Length > 1 && '@' == parameterName [0]) {
					// The offsets passed to StringUtil2.S skip the '@' of the query name, so "@id"
					// is compared against the parameter name "id".
					if (StringUtil2.S (parameterName, 1, ee.GetName (), 0))
						return ee;
				} else if (StringUtil2.S (parameterName, 0, ee.GetName (), 0))
					return ee;
			}

			return null;
		}

		///  Binds parameters to a parsed query
		public static void BindParameters(SqlParser sp, QueryParameterCollection qpc, SourceDataTimeFormats dts) {
			// Nothing is done when the parser or its parsed statement is absent. Every placeholder
			// in the statement must resolve, or the statement fails here naming the unresolved
			// parameter.
			if (sp == null || sp.GetStatement() == null) {
				return;
			}
			SqlCollection<SqlValueExpression> lp = sp.GetStatement().GetParameterList();
			if (lp != null) {
				foreach (SqlValueExpression pex in lp) {
					if (pex.IsParameter()) {
						QueryParameter param = FindParameterByName(qpc, pex.GetParameterName());
						if (param == null) {
							throw new MIRORELException("EvdeFenStatement",
							        ErrorFactory.c("Unable to bind the parameter: {0}.", new object[]{pex.GetParameterName()}));
						}

						//bind the value
						pex.UpdateValue(new SqlValue(param.GetDataType(), param.GetOriginalValue(), dts));
					}
				}
			}
		}

		/// <summary>
		/// The elapsed figure is BufferCopy.V() minus the start mark sm, printed as milliseconds.
		/// The message is logged at level 2 under ExecPage.
		/// </summary>
		public static void LogPageSuccess (IConnection conn, string nt, long rc, long sm)
		{
			TextBuilder2 sb = new TextBuilder2 ();
			sb.nwd(MessageFormatter.r("Page successful: {0} results ({1} ms)",new object[]{rc,BufferCopy.V()-sm}));
			if (nt != null)
			{
				// The next-page token is passed through the Redactor with its sensitive parameter
				// list before it is logged, so the raw token is not written as-is.
				Redactor db = new Redactor ();
				String o = db.RedactWith (nt,"key_value",Redactor.SensitiveParams);
				sb.nwd (" ").nwd(MessageFormatter.r("NextPage: [{0}]",new object[]{o}));
			}
			conn.ExecuteWithArgs(2,LogCategory.ExecPage,sb.ToString (),new object[0]);
		}

		public static void LogExecuting (IDataSession conn, String qy, int mo)
		{
			// Returns immediately when the session has no logger, so the message text is never
			// built.
			if (conn.GetLogger ()==null) return;
			TextBuilder2 sb = new TextBuilder2 ();
			sb.nwd(MessageFormatter.r("Executing query: [{0}]",new object[]{qy}));
			// Only the first matching mode is named, tested in the order schema-only, key-info,
			// single-row; a mode with none of these adds no suffix.
			if (ExecutionModes.H(mo))
				sb.nwd (" ").nwd(MessageFormatter.r("Mode: [Schema Only]",new object[0]));
			else if (ExecutionModes.g(mo))
				sb.nwd (" ").nwd(MessageFormatter.r("Mode: [Key Info]",new object[0]));
			else if (ExecutionModes.F(mo))
				sb.nwd (" ").nwd(MessageFormatter.r("Mode: [Single Row]",new object[0]));
			conn.ExecuteWithArgs(2,LogCategory.ExecParsed,sb.ToString (),new object[0]);
		}

		/// <summary>
		/// Here the mode flags are read from rc, and ms is printed as the result count. The elapsed
		/// time again comes from BufferCopy.V() minus sm. Nothing is built when the session has no
		/// logger.
		/// </summary>
		public static void LogExecuted(IDataSession conn, SqlParser si, int rc, long ms, long sm)
		{
			if (conn.GetLogger ()==null) return;
			TextBuilder2 sb = new TextBuilder2 ();
			sb.nwd(MessageFormatter.r("Executed query: [{0}]",new object[]{GetQueryText(si)}));
			if (ExecutionModes.H(rc))
				sb.nwd (" ").nwd(MessageFormatter.r("Mode: [Schema Only]",new object[0]));
			else if (ExecutionModes.g(rc))
				sb.nwd (" ").nwd(MessageFormatter.r("Mode: [Key Info]",new object[0]));
			else if (ExecutionModes.F(rc))
				sb.nwd (" ").nwd(MessageFormatter.r("Mode: [Single Row]",new object[0]));
			// The result count is shown only for SELECT statements with a non-negative ms; other
			// statements report only elapsed time.
			if (si.GetSelect() != null && ms >= 0)
				sb.nwd (" ").nwd(MessageFormatter.r("Success: {0} results ({1} ms)",new object[]{ms,BufferCopy.V()-sm}));
			else
				sb.nwd (" ").nwd(MessageFormatter.r("Success: ({0} ms)",new object[]{BufferCopy.V()-sm}));
			conn.ExecuteWithArgs(2,LogCategory.ExecMessage,sb.ToString (),new object[0]);
		}
		
		/// <summary>
		/// Prefers the text the user submitted. When that text fails the Tk test and a statement
		/// was parsed, the parsed statement's ToString is used instead.
		/// </summary>
		public static string GetQueryText (SqlParser si)
		{
			String s = si.GetOriginal ();
			if (StringUtil2.Tk (s) && si.GetStatement()!=null)
				s=si.GetStatement().ToString();
			return s;
		}

		public static QueryParameter FindParameterByName(QueryParameterCollection coll, string name) {
			for (int i = 0; i < coll.Size(); i++) {
				QueryParameter qp = coll.Get(i);
				if (qp != null) {
					int a = ((name.StartsWith("@")) ? 1 : 0);
					String pname = qp.GetName();
					int b = ((pname.StartsWith("@")) ? 1 : 0);
					if (StringUtil2.S(name, a, pname, b)) return qp;
				}
			}
			return null;
		}


		/// <summary>
		/// Only boxed built-in numeric types count; char, bool, DBNull and null all give false.
		/// </summary>
		public static bool IsNumericValue (object o)
		{
			return (o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long || o is ulong || o is float || o is double || o is decimal);
		}

		/// <summary>
		/// Int32.Parse uses the current culture. Null, malformed and out-of-range input all surface
		/// as one MIRORELException that carries the original exception as its inner exception.
		/// </summary>
		public static int ParseInt (String val)
		{
			try {
				return Int32.Parse (val);
			}catch (Exception e) {
				throw new MIRORELException ("mirorel:parseint",ErrorFactory.c("The value {0} is not a valid integer.",new object[]{val}),e);
			}
		}


		/// <summary>
		/// A null directory selects the default per-user location built below.
		/// </summary>
		public static String CreateTempFilePath (String filename)
		{
			return BuildTempFilePath (null,filename);
		}
		
		/// <summary>
		/// Example: filename "orders" with dir null gives the app data path, then EvdeFen, then
		/// REST Data Provider, then "EVDEFEN_Temp_orders.csv", with separator p between levels.
		/// </summary>
		public static String BuildTempFilePath (String dir, String filename)
		{
			String p = PathSeparatorHolder.q ();
			if (dir == null)
			{
				dir = PathResolver2.GetAppDataPath () + p;
			}
			else
			{
				// A caller-supplied dir is used verbatim: no separator is added and no folder is
				// created, so "C:\tmp" gives "C:\tmpEVDEFEN_Temp_x.csv" unless the caller ends it
				// with a separator.
				return dir + "EVDEFEN_Temp_" + filename + ".csv";
			}
			// The app data path already had p appended, so this check only adds one when that path
			// ends without it.
			if (!dir.EndsWith (p))
				dir += p;
			// The default path nests "EvdeFen\REST Data Provider" under the app data folder and
			// creates each level when it is missing.
			dir = MakeDir ("EvdeFen", dir, p);
			dir = MakeDir ("REST Data Provider", dir, p);
			return dir + "EVDEFEN_Temp_" + filename + ".csv";
		}
		
		private static String MakeDir(String n, String p, String s)
		{
			// Appends n and the separator to p and returns the longer path, which lets the calls
			// be chained one level at a time.
			p += n + s;
			if (!StringUtil2.cT (p))
				StringUtil2.cd (p);
			return p;
		}

		/// <summary>
		/// The numeric groups here match those in MapTypeCode: codes 2, 7, 8, 10, 11, 12 and 15 are
		/// numbers, and 5, 6 and 17 are dates. Codes 1, 13 and 16, and every unlisted code, give
		/// STRING.
		/// </summary>
		public static SqlValueType ToSqlValueType(int dt) {
			switch (dt) {
				case 3: {
					return SqlValueType.BOOLEAN;
				}
				case 2:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15: {
					return SqlValueType.NUMBER;
				}
				case 5:
				case 6:
				case 17: {
					return SqlValueType.DATETIME;
				}
				case 1:
				case 13:
				case 16: {
					return SqlValueType.STRING;
				}
				default:
					return SqlValueType.STRING;
			}
		}

		/// <summary>
		/// The mask lists columns to remove, matched by name under kC. The query is returned
		/// unchanged when there is no mask, when it is not a SELECT, when it is SELECT *, or when
		/// it has no column list.
		/// </summary>
		public static SQLQuery FilterColumns(SQLQuery query, ColumnInfoCollection columnMask) {
			if (columnMask==null) return query;
			SqlParser parser = query.GetQuery();
			if (parser.GetSelect() == null) return query;
			if (parser.GetSelect().IsAsteriskQuery()) return query;
			if (parser.GetSelect().GetColumns()==null) return query;
		
			SqlCollection<SqlColumn> sc = parser.GetSelect().GetColumns();
			SqlCollection<SqlColumn> scc = new SqlCollection<SqlColumn> ();

			foreach (SqlColumn s in sc) {
				// the mask holds the column so don't add it
				bool denied=false;
				for (int i = 0; i < columnMask.D (); i++) {
					if (StringUtil2.kC (columnMask.GetColumnAt (i).GetColumnName (), s.GetColumnName ())) {
						denied=true;
						break;
					}
				}
				// Columns not found in the mask are kept in their original order.
				if (!denied)
					scc.Add (s);
			}
		
			// if the columns from the original query changed, we need to create a new SQLQuery
			if (sc.Size() != scc.Size()) {
				// A new query is built only when something was removed. The reduced list is set on
				// a clone of the parser, and the command type, query id, batch id and settings are
				// carried over. If every column is masked, the clone ends up with an empty column
				// list.
				SqlParser sp = (SqlParser)parser.Clone();
				sp.GetSelect().SetColumns(scc);
				SQLQuery masked = new SQLQuery(sp, query.GetCommandType(), query.GetQueryId(), query.GetBatchId());
				masked.SetSettings(query.GetSettings());
				return masked;
			}

			return query;
		}

		/// <summary>
		/// 2 and 10 both give Int16, and 8 and 15 both give Double. 5, 6 and 17 give Date, DateTime
		/// and Time. Every unlisted code gives String.
		/// </summary>
		public static DbType ToDbTypeFromCode(int t) {
			switch (t) {
				case 3: {
					return DbType.Boolean;
				}
				case 7: {
					return DbType.Decimal;
				}
				case 8:
				case 15: {
					return DbType.Double;
				}
				case 2:
				case 10: {
					return DbType.Int16;
				}
				case 11: {
					return DbType.Int32;
				}
				case 12: {
					return DbType.Int64;
				}
				case 5: {
					return DbType.Date;
				}
				case 6: {
					return DbType.DateTime;
				}
				case 17: {
					return DbType.Time;
				}
				case 1: {
					return DbType.Binary;
				}
				case 13: {
					return DbType.Object;
				}
				default: {
					return DbType.String;
				}
			}
		}

		public static ColumnInfo[] GetContextColumns(MIRORELContext s, String tn) {
			return GetContextColumnsFiltered (s,null,null,tn);
		}

		public static ColumnInfo[] GetContextColumnsFiltered(MIRORELContext s, String cn, String sn, String tn) {
			// The context's "connection" object is cast through IConnection, so it must implement
			// both interfaces.
			IDataConnection conn = (IDataConnection)(IConnection) s.GetObject("connection");
			return FetchColumns(conn, cn, sn, tn);
		}

		public static ColumnInfo[] GetConnectionColumns(IDataConnection conn, String tableName) {
			return FetchColumns(conn, null, null, tableName);
		}
		/// <summary>
		/// Every lookup helper above ends here. Any failure of GetColumns is wrapped as a
		/// ListColumns error, and a null or empty result is reported as no table matching
		/// tableName, so callers never receive an empty array.
		/// </summary>
		public static ColumnInfo[] FetchColumns(IDataConnection conn, String cn, String sn, String tableName) {
			ColumnInfo[] cis = null;
			try {
				cis = conn.GetColumns(cn, sn, tableName);
			} catch (Exception ex) {
				throw new MIRORELException("ListColumns", StringUtil2.wZ(ex), ex);
			}
			if (cis == null || cis.Length == 0)
				throw ErrorFactory.Y("ListColumns","A table could not be found that matches {0}.",new object[]{tableName});
			return cis;
		}
		
		public static ColumnInfoCollection GetContextColumnSet(MIRORELContext s, String tn)
		{
			return GetContextColumnSetFiltered (s,null,null,tn);
		}
		
		public static ColumnInfoCollection GetContextColumnSetFiltered(MIRORELContext s, String cn, String sn, String tn)
		{
			IDataConnection cc = (IDataConnection)(IConnection)s.GetObject("connection");
			return BuildColumnSet (cc,cn,sn,tn);
		}
		
		public static ColumnInfoCollection GetConnectionColumnSet(IDataConnection c, String tn)
		{
			return BuildColumnSet (c,null,null,tn);
		}
		public static ColumnInfoCollection BuildColumnSet(IDataConnection conn, String cn, String sn, String tn)
		{
			return new ColumnInfoCollection(FetchColumns(conn, cn, sn, tn));
		}

		public static TableInfo GetContextTables (MIRORELContext c, String tn,
		                                      bool withViews)
		{
			// Same as GetConnectionTables, but takes the connection from the context; hidden
			// tables are always excluded.
			return FetchTables ((IDataConnection)c.GetObject("connection"),null,null,tn,withViews,false);
		}
		
		public static TableInfo GetConnectionTables(IDataConnection conn, String tn, bool withViews) {
			return FetchTables (conn,null,null,tn,withViews,false);
		}

		/// <summary>
		/// Finds exactly one table or view named tn. It throws when neither list has it, and also
		/// when both the table list and the view list report it.
		/// </summary>
		public static TableInfo FetchTables(IDataConnection conn, string cn, string sn, String tn, bool withViews, bool withHiddenTables) {
			InternalTableResolver sl = new InternalTableResolver();
			InternalTableResolver vl = new InternalTableResolver();
			// For an IConnection, tables and views come back together in sl, and vl stays empty.
			// When hidden tables are excluded, sl.F(1001, "") is applied to that list.
			if(conn is IConnection) {
				IConnection iCON = (IConnection) conn;
				if(withViews) {
					sl = iCON.r(cn, sn, tn, true);
					if(!withHiddenTables) sl.F(1001, "");
				} else {
					sl = iCON.S(cn, sn, tn);
					if(!withHiddenTables) sl.F(1001, "");
				}
			} else {
				// Other connections list tables and views separately. Views are requested only
				// when withViews is set, and any listing failure becomes a ListTables error.
				try {
					sl = new InternalTableResolver(conn.GetTables(cn, sn, tn));
					vl = withViews ? new InternalTableResolver(conn.GetViews(cn, sn, tn)) : new InternalTableResolver();
				} catch (Exception ex) {
					throw new MIRORELException("ListTables", StringUtil2.wZ(ex), ex);
				}
			}

			if (!sl.x(tn)) {
				// A table absent from sl is accepted only if views were requested and vl has it.
				if(!(withViews && vl.x(tn))) {
					throw ErrorFactory.Y("ListTables","A table could not be found that matches {0}.",new object[]{tn});
				}
			}

			if(sl.x(tn) && vl.x(tn)) {
				throw ErrorFactory.Y("ListTables","Only one table was requested, yet information for multiple tables was returned when searching for {0}",new object[]{tn});
			}

			if(sl.x(tn)) {
				return sl.r(tn);
			}
			return vl.r(tn);
		}
		
		///  Retrieves the name of a stored procedure
		public static String GetStoredProcedureName (SqlParser o)
		{
			// The "not found" error raised inside the try is caught by the catch below and
			// rewrapped, so every failure reaches the caller as a GetProcedureName
			// MIRORELException built from the inner message.
			try {
				SqlTable sproc = o.GetStoredProcedureName();
				if (sproc == null) {
					throw ErrorFactory.Y ("GetProcedureName","The \"{0}\" Stored Procedure is not found.",new object[]{o.GetOriginal ()});
				}
				return sproc.GetName ();
			} catch (Exception e) {
				throw new MIRORELException ("GetProcedureName", StringUtil2.wZ(e), e);
			}
		}

		public static ColumnInfo FindColumnByName(string columnName, ColumnInfoCollection meta) {
			return FindColumnInfo(null, columnName, meta);
		}

		/// <summary>
		/// Returns null when meta is null or its j() check holds. Otherwise it tries the qualified
		/// index lookup first and falls back to lookup by bare name. Any exception from either
		/// lookup is reported as an unrecognized column.
		/// </summary>
		public static ColumnInfo FindColumnInfo(string tableName, string columnName, ColumnInfoCollection meta) {
			ColumnInfo columnInfo = null;
			if(meta != null && !meta.j()) {
				try {
					int idx = meta.FindColumnIndex(tableName, null, columnName, null);
					if(idx > -1) columnInfo = meta.GetColumnAt(idx);
					if(columnInfo == null) {
						columnInfo = meta.GetColumnByName(columnName);
					}
				} catch(Exception) {
					// The table shown in the message comes from StringUtil2.kq over tableName and
					// the collection's first table name.
					throw ErrorFactory.Y("SQLParser","Unrecognized column [{0}] in query for table [{1}].", new object[]{columnName, StringUtil2.kq(tableName, meta.GetTableNameAt(0))});
				}
			}
			return columnInfo;
		}

		///  Fills the column source representing a {@link SqlGeneralColumn}.
		public static IColumnSource ApplyColumnInfo(SqlGeneralColumn column, IColumnSource vw, ColumnInfoCollection meta, String columnType) {
			// The source kind is set to Column even when no column info is found, in which case
			// the source column and name are left untouched. A qualified column is searched with
			// its table name, and a bare one by name only.
			vw.SetSourceKind(FieldKind.Column);
			ColumnInfo ci;
			SqlTable st = column.GetTable();
			if (st != null) {
				ci = FindColumnInfo(st.GetName(), column.GetColumnName(), meta);
			} else {
				ci = FindColumnByName(column.GetColumnName(), meta);
			}
			if (ci != null) {
				vw.SetSourceColumn(ci);
				// When columnType names an extra-info entry, its value becomes the source name; if
				// that value is blank, the schema column name is used.
				string cname = StringUtil2.Tk(columnType) ? "" : ci.GetExtraInfo(columnType);
				if (StringUtil2.Tk(cname)) cname = ci.GetColumnName();
				vw.SetSourceName(cname);
			}
			return vw;
		}

		///  Fills the column source representing a {@link SqlValueExpression}.
		public static IColumnSource ApplyValue(SqlValueExpression column, IColumnSource vw) {
			// A STRING value sets String, and the else-if chain below leaves it alone. DATETIME,
			// NUMBER and BOOLEAN set their own kinds, and other types keep whatever kind was
			// already there.
			SqlValue lw = column.Evaluate();
			if (lw.GetValueType() == SqlValueType.STRING) {
				vw.SetSourceKind(FieldKind.String);
			}
			if (lw.GetValueType() == SqlValueType.DATETIME) {
				vw.SetSourceKind(FieldKind.DateTime);
			} else if (lw.GetValueType() == SqlValueType.NUMBER) {
				vw.SetSourceKind(FieldKind.Number);
			} else if (lw.GetValueType() == SqlValueType.BOOLEAN) {
				vw.SetSourceKind(FieldKind.Boolean);
			}
			vw.SetSourceName(lw.GetValueAsString(null));
			// NULL is checked last, so it overrides the kind and clears the name set just above.
			if (lw.GetValueType() == SqlValueType.NULL) {
				vw.SetSourceKind(FieldKind.Null);
				vw.SetSourceName(null);
			}
			return vw;
		}

		///  Fills the column source representing a {@link SqlExpressionList}.
		public static IColumnSource ApplyValueList(SqlExpressionList column, IColumnSource vw) {
			// Members whose evaluation throws are skipped silently, so the resulting name list can
			// be shorter than the expression list.
			ItemList<string> tmp = new ItemList<string>();
			foreach (SqlExpression sx in column.GetExprList()) {
				try {
					tmp.Add(sx.Evaluate().GetValueAsString(""));
				} catch (Exception) {}

			}
			vw.SetSourceNames(tmp);
			vw.SetSourceKind(FieldKind.Array);
			return vw;
		}

		public static bool HasPassThroughQuery(MIRORELContext c)
		{
			// The context must hold an IConnection under "connection"; a missing "statement" falls
			// back to the connection-level check.
			return IsPassThroughStatement ((IConnection)c.GetObject("connection"), (IDataStatement)c.GetObject("statement"));
		}

		public static bool IsPassThroughStatement(IConnection conn, IDataStatement st)
		{
			// True when the connection's ge() holds or the statement itself asks for pass-through.
			if (st!=null)
				return conn.ge () || st.GetQueryPassThrough();
			return conn.ge ();
		}

		public static String BuildQueryString (ItemList<NameValuePair> list)
		{
			// Escapes values and adds a leading '?'.
			return BuildEncodedQueryString (list,true);
		}

		public static String BuildEncodedQueryString (ItemList<NameValuePair> list, bool escapeValues)
		{
			return BuildQueryStringWith (list, escapeValues, true);
		}

		public static String BuildQueryStringWith (ItemList<NameValuePair> list, bool escapeValues, bool addQuestionMark)
		{
			return BuildQueryStringCore (list, escapeValues, addQuestionMark, false);
		}

		/// <summary>
		/// Example: pairs a=1 and b=x, with escapeValues false and addQuestionMark true, give
		/// "?a=1&amp;b=x". Names are never escaped. An empty list gives "" with no '?', and
		/// escapeInLink selects TZ over Tq when escaping values.
		/// </summary>
		public static String BuildQueryStringCore (ItemList<NameValuePair> list, bool escapeValues, bool addQuestionMark, bool escapeInLink)
		{
			TextBuilder2 sb = new TextBuilder2 ("");
			int siz = list.yC ();
			if (siz>0 && addQuestionMark) {
				sb.nwd ("?");
			}
			for (int i = 0; i < siz; i++)
			{
				sb.nwd (list.bf (i).name+"=");
				if (escapeValues) {
					sb.nwd (escapeInLink ? StringUtil2.TZ (list.bf (i).h) : StringUtil2.Tq (list.bf (i).h));
				}
				else {
					sb.nwd (list.bf (i).h);
				}
				if (i != siz - 1)
					sb.nwd ("&");
			}
			return sb.ToString ();
		}

		/// <summary>
		/// Three shapes are handled: column op value, column IN list, and value op column. In every
		/// shape the column is written into fw and the value into fw2, so callers always see the
		/// column first. The result is true only when both sources ended with a known kind; any
		/// other shape leaves them as they were.
		/// </summary>
		public static bool ApplyCriteria (SqlCriteria crit, IColumnSource fw,
		                                   IColumnSource fw2, ColumnInfoCollection c, ComparisonType type, string ns) {
			if (crit.GetLeft() is SqlGeneralColumn && crit.GetRight() is SqlValueExpression) {
				ApplyColumnInfo((SqlGeneralColumn) crit.GetLeft(), fw, c, ns);
				ApplyValue((SqlValueExpression) crit.GetRight(), fw2);
			} else if (crit.GetLeft() is SqlGeneralColumn && crit.GetRight() is SqlExpressionList) {
				ApplyColumnInfo((SqlGeneralColumn) crit.GetLeft(), fw, c, ns);
				ApplyValueList((SqlExpressionList) crit.GetRight(), fw2);
			} else if (crit.GetRight() is SqlGeneralColumn && crit.GetLeft() is SqlValueExpression) {
				ApplyColumnInfo((SqlGeneralColumn) crit.GetRight(), fw, c, ns);
				ApplyValue((SqlValueExpression) crit.GetLeft(), fw2);
				InvertComparison(type);
			}
			return ((fw.GetSourceKind() != FieldKind.Unknown) && (fw2.GetSourceKind() != FieldKind.Unknown));
		}


		/// <summary>
		/// Zero is tested first as UNPARSED; any value not listed gives "".
		/// </summary>
		public static string StatementTypeName (EvdeFen.Sql.StatementType s)
		{
			if ((int)s == 0)
				return "UNPARSED";
			if (s == StatementType.SELECT)
				return "SELECT";
			if (s == StatementType.SELECTINTO)
				return "SELECTINTO";
			if (s == StatementType.DELETE)
				return "DELETE";
			if (s == StatementType.INSERT)
				return "INSERT";
			if (s == StatementType.UPSERT)
				return "UPSERT";
			if (s == StatementType.UPDATE)
				return "UPDATE";
			if (s == StatementType.CACHE)
				return "CACHE";
			if (s == StatementType.CHECKCACHE)
				return "CHECKCACHE";
			if (s == StatementType.REPLICATE)
				return "REPLICATE";
			if (s == StatementType.KILL)
				return "KILL";
			if (s == StatementType.GETDELETED)
				return "GETDELETED";
			if (s == StatementType.METAQUERY)
				return "METAQUERY";
			if (s == StatementType.MEMORYQUERY)
				return "MEMORYQUERY";
			if (s == StatementType.LOADMEMORYQUERY)
				return "LOADMEMORYQUERY";
			if (s == StatementType.QUERYCACHE)
				return "QUERYCACHE";
			if (s == StatementType.RESET)
				return "RESET";
			if (s == StatementType.EXEC)
				return "EXEC";
			if (s == StatementType.CALL)
				return "CALL";
			if (s == StatementType.CREATE)
				return "CREATE";
			if (s == StatementType.DROP)
				return "DROP";
			if (s == StatementType.COMMIT)
				return "COMMIT";
			if (s == StatementType.ROLLBACK)
				return "ROLLBACK";
			if (s == StatementType.XML)
				return "XML";
			if (s == StatementType.ALTERTABLE)
				return "ALTERTABLE";
			if (s == StatementType.UNKNOWN)
				return "UNKNOWN";
			if (s == StatementType.SP)
				return "SP";
			return "";
		}

		public static void InvertComparison (ComparisonType crit)
		{
			//ex. 4<a means that 4 is to the left, flip it so that left is a
			if (crit == ComparisonType.BIGGER)
				crit = ComparisonType.SMALLER;
			if (crit == ComparisonType.SMALLER)
				crit = ComparisonType.BIGGER;
			if (crit == ComparisonType.BIGGER_EQUAL)
				crit = ComparisonType.SMALLER_EQUAL;
			if (crit == ComparisonType.SMALLER_EQUAL)
				crit = ComparisonType.BIGGER_EQUAL;
		}

		/// <summary>
		/// Blank input is returned as is. escapeString true uses Ec; false uses Eu(s, false, true),
		/// the same call used for attribute names in BuildSchemaScript.
		/// </summary>
		private static String EscapeString (bool escapeString, String s)
		{
			if (StringUtil2.Tk (s))
				return s;

			if (!escapeString)
				return StringUtil2.Eu (s, false, true);
			else
				return StringUtil2.Ec (s);
		}

		
		///  Convert a table and its columns to api script format.
		public static string BuildSchemaScript(TableInfo ct, ColumnInfo[] cc, MIRORELItem prop, string eu, string rq, string pr, string dr, string gd, bool ir) {
			// ir selects the escaping style for catalog, schema and table names, and
			// GenerateColumnAttributes uses the same flag for column names.
			string encCataLogName = EscapeString(ir, ct.GetCatalogName());
			string encSchemaName = EscapeString(ir, ct.GetSchemaName ());
			string encTableName = EscapeString(ir, ct.GetTableName ());

			TextBuilder2 xxs = new TextBuilder2();
			AppendAPIScriptTableExtraInfo(ct, xxs);
			if (xxs.t() > 0)
				xxs.nwd(" ");
			
			// The table's "other:" extra info goes first, then a fixed other:version attribute,
			// and both are appended to the info element's opening tag.
			xxs.nwd(" other:version=\"").nwd("20").nwd("\"");
		
			TextBuilder2 sb = new TextBuilder2(cc.Length * 200);
			sb.nwd("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/ns?v1\">\r\n");
			sb.nwd("  <api:info title=\"" + encTableName + "\" ");
			if (!StringUtil2.Tk (encCataLogName))
				sb.nwd("other:catalog=\"" + encCataLogName + "\" ");
			if (!StringUtil2.Tk (encSchemaName))
				sb.nwd("other:schema=\"" + encSchemaName + "\" ");
			sb.nwd("description=\"" +
				   StringUtil2.EE(StringUtil2.EE(StringUtil2.kq(ct.GetRemark(), "Generated schema file."))) +
				   "\"" +
				   xxs.ToString() +
			       ">\r\n");

			// Attribute sizes per attribute name, so that the columns in the script line up.
			VariableDictionary<string, int> attrlen = new VariableDictionary<string, int>();
			// Ordinary columns and pseudo columns are collected separately, so pseudo columns can
			// be written after all ordinary ones.
			ItemList<VariableDictionary<string, string>> attrs = new ItemList<VariableDictionary<string, string>>();
			ItemList<VariableDictionary<string, string>> pcos = new ItemList<VariableDictionary<string, string>>();
			for (int i = 0; i < cc.Length; i++) {
				bool pseudoColumn = false;
				try {
					// A column whose IsPseudoColumn extra info cannot be read is treated as
					// ordinary.
					pseudoColumn = StringUtil2.kd(cc[i].GetExtraInfo("IsPseudoColumn"), false);
				} catch (Exception) {}
				if (pseudoColumn) pcos.Add(GenerateColumnAttributes(attrlen, cc[i], ct.GetTableType(), ir));
				else attrs.Add(GenerateColumnAttributes(attrlen, cc[i], ct.GetTableType(), ir));
			}

			// Attribute order on each line: the fixed names first, then any extra attribute names
			// seen in attrlen, in the order StringUtil2.cj returns them.
			ItemList<string> defaultOrder = new ItemList<string>();
			defaultOrder.Add("name");
			defaultOrder.Add("xs:type");
			defaultOrder.Add("key");
			defaultOrder.Add("isrequired");
			defaultOrder.Add("columnsize");
			defaultOrder.Add("precision");
			defaultOrder.Add("scale");
			defaultOrder.Add("readonly");
			defaultOrder.Add("references");
			defaultOrder.Add("description");
			defaultOrder.Add("isnullable");
			
			foreach (string k in StringUtil2.cj<int>(attrlen)) {
				if (!defaultOrder.Contains(k)) defaultOrder.Add(k);
			}

			// Minimum gap between aligned attributes; ParseLine adds it to each attribute's widest
			// width.
			int columnOffset = 3;

			for (int i = 0; i < attrs.yC(); i++) {
				sb.nwd(ParseLine(columnOffset, attrlen, defaultOrder, attrs.bf(i), false));
			}

			// Pseudo columns, if any, follow a blank line and are written as input elements
			// instead of attr elements.
			if (pcos.yC() > 0) {
				sb.nwd("\r\n");
				for (int i = 0; i < pcos.yC(); i++) {
					sb.nwd(ParseLine(columnOffset, attrlen, defaultOrder, pcos.bf(i), true));
				}			
			}
			sb.nwd("  </api:info>\r\n\r\n");

			if (prop!=null)
			{
				foreach (String attrname in prop.ListAttrs ())
				{
					// An attribute that throws on read is written with the text NULL; every value
					// has its backslashes doubled before it is written.
					string s = "NULL";
					try
					{
						s = prop.GetAttr(attrname);
					}catch (MIRORELException) { }
					s = escapeAttributes(s);

					sb.nwd ("  <api:set attr=\"").
						nwd(StringUtil2.Eu (attrname, false, true)).
						nwd ("\" value=\"").
						nwd (s).
						nwd ("\" />\r\n");
				}
			}

			// <op> parts
			sb.nwd (BuildScript ("GET",eu));
			// GET is always written. Write, merge, delete and get-deleted operations are added
			// only for tables whose type does not match VIEW, and BuildScript writes nothing for a
			// blank operation name.
			if (!StringUtil2.kC (ct.GetTableType (),"VIEW")) {
				sb.nwd (BuildScript ("POST",rq));
				sb.nwd (BuildScript ("MERGE",pr));
				sb.nwd (BuildScript ("DELETE",dr));
				sb.nwd (BuildScript ("GETDELETED",gd));
			}
			sb.nwd("</api:script>");
			return sb.ToString();
		}

		///  Generates the column attributes of a script, recording their lengths.
		private static VariableDictionary<string, string> GenerateColumnAttributes(VariableDictionary<string, int> attrlen, ColumnInfo cols, String tableType, bool ir) {
			// Name, type and description are always written, even when empty. The other attributes
			// appear only when non-empty: key and isnullable as "true", and readonly as "true" or
			// "false" except on views. Each write also widens attrlen so the lines align.
			VariableDictionary<string, string> ho = new VariableDictionary<string, string>();
			string k = "name";
			string v = ir ? StringUtil2.Ec(cols.GetColumnName()) : StringUtil2.Eu(cols.GetColumnName(), false, true);
			PutIf(attrlen, ho, k, v, true);
			k = "xs:type";
			v = TimeConstants.nbR(cols.GetDataType());
			PutIf(attrlen, ho, k, v, true);
			k = "key";
			v = cols.GetIsKey() ? "true" : "";
			PutIf(attrlen, ho, k, v, false);
			k = "isrequired";
			v = StringUtil2.kq(cols.GetExtraInfo("IsRequired"), "");
			PutIf(attrlen, ho, k, v, false);
			String[] sizes = GetColumnSizeArray(cols);
			k = "columnsize";
			v = sizes[0];
			PutIf(attrlen, ho, k, v, false);
			k = "precision";
			v = sizes[1];
			PutIf(attrlen, ho, k, v, false);
			k = "scale";
			v = sizes[2];
			PutIf(attrlen, ho, k, v, false);
			k = "readonly";
			v = GeneratedReadOnly(cols, tableType);
			PutIf(attrlen, ho, k, v, false);
			k = "references";
			v = StringUtil2.kq(cols.GetReference(), "");
			PutIf(attrlen, ho, k, v, false);
			k = "description";
			v = StringUtil2.EE(StringUtil2.kq(cols.GetDescription(), ""));
			PutIf(attrlen, ho, k, v, true);
			k = "isnullable";
			v = cols.GetIsNullable() ? "true" : "";
			PutIf(attrlen, ho, k, v, false);
			// Extra-info names starting with "other:" in any case are added under their
			// lower-cased name, with values passed through EE twice.
			foreach (string otherProp in cols.ListExtraInfoNames()) {
				string lowered = otherProp.ToLower();
				if (lowered.StartsWith("other:")) {
					string otherVal = cols.GetExtraInfo(otherProp);
					PutIf(attrlen, ho, lowered, StringUtil2.EE(StringUtil2.EE(otherVal)), true);
				}
			}
			return ho;
		}

		///  Puts the attribute into the target map when it has a value or is forced, and records
		///  the widest length seen for the attribute name.
		private static void PutIf(VariableDictionary<string, int> attrlen, VariableDictionary<string, string> target, string k, string v, bool force) {
			// Backslashes are doubled before the width is recorded, so the width matches the text
			// actually written.
			if (v.Length > 0 | force) {
				v = escapeAttributes(v);
				string val = k + "=\"" + v + "\"";
				AttributeOrderMapPutIfGreater(attrlen, k, val);
				target.S(k, val);
			}
		}

		/// <summary>
		/// Keeps the widest full key="value" text per attribute name. For name="id" and
		/// name="title", attrlen holds 10 for "name".
		/// </summary>
		private static void AttributeOrderMapPutIfGreater(VariableDictionary<string, int> attrlen, string k, string val) {
			int existingLength = 0;
			if (attrlen.ContainsKey((object)k)) {
				existingLength = attrlen.N(k);
			}
			attrlen.S(k, Math.Max(val.Length, existingLength));
		}

		///  Builds one padded attribute line of the script.
		private static string ParseLine(int offset, VariableDictionary<string, int> attrlen, ItemList<string> defaultOrder, VariableDictionary<string, string> values, bool pseudoCol) {
			// Tag openers are padded to the same width so the first attribute lines up for both
			// kinds.
			TextBuilder2 sa = new TextBuilder2(pseudoCol ? "    <input  " : "    <attr   ");
			using (ItemEnumerator<string> e = defaultOrder.a()) {
				while (e.MoveNext()) {
					String k = e.Current;
					if (values.ContainsKey((object) k)) {
						String val = values.N(k);
						// Padding is width + offset - own length, never below 3. In the example
						// above, name="id" (7 characters) gets 10 + 3 - 7 = 6 spaces, and
						// name="title" gets 3.
						sa.nwd(val).nwd(GeneratedLinePadding(attrlen.N(k) + offset - val.Length));
					} else if (attrlen.ContainsKey((object)k) && attrlen.N(k) > 0) { // empty val
						// An attribute missing from this row but present elsewhere is replaced by
						// blank space of its full width, so later attributes stay in their
						// columns.
						sa.nwd(GeneratedLinePadding(attrlen.N(k) + offset));
					}
				}
			}
			sa.nwd("/>\r\n");
			return sa.ToString();
		}

		///  Returns a string array of length 3, containing the column size, precision, and scale for a {@link ColumnInfo}, in that order. For
		///  types that don't support each element will be "".
		private static string[] GetColumnSizeArray(ColumnInfo col) {
			// Codes 2, 8, 10, 11, 12 and 15 get size and precision; 1, 3, 5 and 16 get size only;
			// 7 and 21 get all three; 6 and 17 get size and scale. Any other code gets all three.
			// Unused slots stay "".
			int dataType = col.GetDataType();
			string[] sizes = new string[]{"", "", ""};
			switch (dataType) {
				case 2:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15: {
					sizes[0] = "" + col.GetColumnSize();
					sizes[1] = "" + col.GetPrecision();
					break;
				}
				case 1:
				case 3:
				case 5:
				case 16: {
					sizes[0] = "" + col.GetColumnSize();
					break;
				}
				case 7:
				case 21: {
					sizes[0] = "" + col.GetColumnSize();
					sizes[1] = "" + col.GetPrecision();
					sizes[2] = "" + col.GetScale();
					break;
				}
				case 6:
				case 17: {
					sizes[0] = "" + col.GetColumnSize();
					sizes[2] = "" + col.GetScale();
					break;
				}
				default: {
					sizes[0] = "" + col.GetColumnSize();
					sizes[1] = "" + col.GetPrecision();
					sizes[2] = "" + col.GetScale();
					break;
				}
			}
			return sizes;
		}

		/// <summary>
		/// Non-view columns always yield "true" or "false", so readonly is always written for
		/// tables; views yield "" and PutIf then skips it.
		/// </summary>
		private static string GeneratedReadOnly(ColumnInfo col, string tableType) {
			String s = "";
			// views are all readonly, don't do that.
			if (!StringUtil2.kC (tableType, "VIEW")) 
				s = col.GetIsReadonly() ? "true" : "false";
			return s;
		}

		private static string GeneratedLinePadding(int width) {
			// Builds width NUL characters and turns each into a space; a width of 0 gives "".
			return new String(new char[width]).Replace('\0', ' ');
		}

		///  Append the "other:" extra info of the table to the info element attributes.
		private static void AppendAPIScriptTableExtraInfo(TableInfo ct, TextBuilder2 xxs) {
			// Clears the builder first, so an earlier call's text is not carried into this table's
			// attributes.
			xxs.t(0);
			foreach (string or in StringUtil2.wE(ct.ListExtraInfoNames())) {
				if (or.ToLower().StartsWith("other:")) {
					string ov = ct.GetExtraInfo(or);
					xxs.nwd(" " + or.ToLower() + "=\"" + StringUtil2.EE(ov) + "\"");
				}
			}
		}

		/// <summary>
		/// With meth "GET" and oper "orders", this renders an api:script block for method GET that
		/// calls op "orders" and pushes its results. Either argument blank gives "".
		/// </summary>
		private static String BuildScript(String meth, String oper) {
			String xsst = "";
			if (!StringUtil2.Tk(meth) && !StringUtil2.Tk(oper)) {
				xsst = "\r\n  <api:script method=\"{0}\">\r\n    <api:call op=\"{1}\">\r\n      <api:push/>\r\n    </api:call>\r\n  </api:script>\r\n";
				xsst = String.Format(xsst, meth, oper);
			}
			return xsst;
		}

		///  Retrieves values used in IN conditions for a column
		public static void CollectInValues(SqlExpression c, ItemList<string> val, string colName) {
			// Conditions are walked regardless of AND or OR, so IN lists anywhere in the tree are
			// gathered. Only IN criteria whose left side names colName under kC contribute.
			if (c is SqlCondition) {
				SqlCondition cc = (SqlCondition) c;
				CollectInValues(cc.GetLeft(), val, colName);
				CollectInValues(cc.GetRight(), val, colName);
				return;
			}
			if (c is SqlCriteria) { // just what we need
				SqlCriteria cc = (SqlCriteria) c;
				if (cc.GetLeft() is SqlGeneralColumn && StringUtil2.kC(((SqlGeneralColumn) cc.GetLeft()).GetColumnName(), colName)
				        && cc.GetRight() is SqlExpressionList && cc.GetOperator() == ComparisonType.IN) {

					SqlExpressionList lll = (SqlExpressionList) cc.GetRight();

					foreach(SqlExpression s in lll.GetExprList()) {
						if (s is SqlValueExpression) {
							// Only literal members are used. A value that evaluates to null is
							// skipped, and each kept value goes through EscapeSqlString before
							// being added.
							string z = ((SqlValueExpression) s).Evaluate().GetValueAsString(null);
							if (z != null && !val.Contains(z)) val.Add(EscapeSqlString(z));
						}
						
					}

				}
			}
		}
		
		
		///  Retrieves values used in IN conditions for a column, joined in quoted batches
		public static void CollectInValueBatches(SqlExpression c, ItemList<string> val, string colName, int dblqt) {
			// Same walk as CollectInValues, but each value is quoted and gathered into tmp. tmp is
			// flushed into val as one comma-joined entry whenever tmp.yC() reaches dblqt.
			if (c is SqlCondition) {
				SqlCondition cc = (SqlCondition) c;
				CollectInValueBatches(cc.GetLeft(), val, colName,dblqt);
				CollectInValueBatches(cc.GetRight(), val, colName,dblqt);
				return;
			}
			if (c is SqlCriteria) { // just what we need
				SqlCriteria cc = (SqlCriteria) c;
				if (cc.GetLeft() is SqlGeneralColumn && StringUtil2.kC(((SqlGeneralColumn) cc.GetLeft()).GetColumnName(), colName)
				        && cc.GetRight() is SqlExpressionList && cc.GetOperator() == ComparisonType.IN) {
				
					SqlExpressionList lll = (SqlExpressionList) cc.GetRight();
				
					ItemList<string> tmp = new ItemList<string>();
					foreach(SqlExpression s in lll.GetExprList()) {
						if (s is SqlValueExpression) {
							string z = ((SqlValueExpression) s).Evaluate().GetValueAsString(null);
							if (z != null && !val.Contains(z)) tmp.Add("'" + EscapeSqlString(z) + "'");
							if (tmp.yC() == dblqt) {
								val.Add(StringUtil2.Lx(",", StringUtil2.UZ(tmp)));
								tmp.Clear();
							}
						}
					
					}
					// Whatever is left after the list is flushed as a final, shorter batch.
					if (tmp.yC() > 0) {
						val.Add(StringUtil2.Lx(",", StringUtil2.UZ(tmp)));
					}
				}
			}
		}

		public static String EscapeSqlString(String val) {
			// Null passes through as null.
			if (val == null) return null;
			return StringUtil2.JE(val, "'", "''");
		}

		///  Convert a [{@link ComparisonType}] to API Script format.
		public static string ComparisonTypeName (ComparisonType s)
		{
			// Zero is tested first as NONE; any value not listed gives "".
			if ((int)s == 0)
				return "NONE";
			if (s == ComparisonType.EQUAL)
				return "EQUAL";
			if (s == ComparisonType.BIGGER_EQUAL)
				return "BIGGER_EQUAL";
			if (s == ComparisonType.BIGGER)
				return "BIGGER";
			if (s == ComparisonType.SMALLER_EQUAL)
				return "SMALLER_EQUAL";
			if (s == ComparisonType.SMALLER)
				return "SMALLER";
			if (s == ComparisonType.NOT_EQUAL)
				return "NOT_EQUAL";
			if (s == ComparisonType.IS_NOT)
				return "IS_NOT";
			if (s == ComparisonType.IS)
				return "IS";
			if (s == ComparisonType.FALSE)
				return "FALSE";
			if (s == ComparisonType.LIKE)
				return "LIKE";
			if (s == ComparisonType.IN)
				return "IN";
			if (s == ComparisonType.NOT_IN)
				return "NOT_IN";
			if (s == ComparisonType.CONTAINS)
				return "CONTAINS";
			if (s == ComparisonType.CUSTOM)
				return "CUSTOM";
			return "";
		}

		///  Finds the value compared with equality to the given column in the AND-joined conditions.
		public static string FindEqualValue(SqlExpression c, string colName) {
			// Passes no metadata, so matching is done by column name only.
			return FindEqualValueCore(c, null, colName, null);
		}

		/// <summary>
		/// Only AND branches are searched: an OR subtree yields null. The left side is tried before
		/// the right. For WHERE a = 1 AND (b = 2 OR c = 3), colName "a" gives "1", while "b" and
		/// "c" give null.
		/// </summary>
		private static string FindEqualValueCore(SqlExpression c, ColumnInfoCollection meta, string colName, string internalName) {
			string result = null;
			if (c == null) {
				return result;
			}
			if (c is SqlCondition) {
				SqlCondition cc = (SqlCondition) c;
				if (cc.GetLogicOp() == SqlLogicalOperator.And) {
					result = FindEqualValueCore(cc.GetLeft(), meta, colName, internalName);
					if (result == null) {
						result = FindEqualValueCore(cc.GetRight(), meta, colName, internalName);
					}
				}
			} else if (c is SqlCriteria) {
				SqlCriteria cc = (SqlCriteria) c;
				if (cc.GetOperator() == ComparisonType.EQUAL) {
					bool columnLeft = cc.GetLeft() is SqlGeneralColumn && cc.GetRight() is SqlValueExpression;
					// The literal may sit on either side, so "1 = a" matches the same as "a = 1".
					bool columnRight = cc.GetRight() is SqlGeneralColumn && cc.GetLeft() is SqlValueExpression;
					if (columnLeft | columnRight) {
						string name, value;
						if (columnLeft) {
							name = ((SqlGeneralColumn) cc.GetLeft()).GetColumnName();
							value = ((SqlValueExpression) cc.GetRight()).Evaluate().GetValueAsString(null);
						} else {
							name = ((SqlGeneralColumn) cc.GetRight()).GetColumnName();
							value = ((SqlValueExpression) cc.GetLeft()).Evaluate().GetValueAsString(null);
						}
						bool matches = StringUtil2.kC(name, colName);
						// With metadata and an internal name, the match is decided by the column's
						// other:internalname extra info instead of its name. A column that cannot
						// be looked up counts as no match.
						if (meta != null && internalName != null) {
							try {
								matches = StringUtil2.kC(meta.GetColumnByName(name).GetExtraInfo("other:internalname"), internalName);
							} catch (MIRORELException) {
								matches = false;
							}
						}
						if (matches) {
							result = value;
						}
					}
				}
			}
			return result;
		}

		///  Returns the value given in the query for the first column matching "columnName".
		public static String FindColumnValue(SqlCollection<SqlColumn> columns, String columnName)
		{
			// The first general column with a value expression wins. Its value is formatted with
			// the invariant culture, so decimals use '.', and null is returned when no column
			// matches.
			String result = null;
			foreach (SqlColumn col in columns)
			{
				if (col is SqlGeneralColumn && StringUtil2.kC(columnName,col.GetColumnName ())
				     && col.GetValueExpr()!=null)
				{
					result = col.GetValueExpr().Evaluate().GetValueAsString("", CultureInfo.InvariantCulture);
					break;
				}
			}
			return result;
		}

		///  Get the value type code associated to the data type
		public static int MapTypeCode(int vt, int df) {
		    // Boolean and numeric codes map to fixed type codes. Date and time codes return df
		    // unchanged, so the caller picks the date format code, and every other code gets the
		    // default.
		    int rs = ColumnTypeCodes<EmptyMarker>.F;
		    switch (vt) {
		        case 3: {
		            rs = ColumnTypeCodes<EmptyMarker>.m;
		            break;
		        }
		        case 2: 
		        case 7: 
		        case 8: 
		        case 10: 
		        case 11: 
		        case 12: 
		        case 15: {
		            rs = ColumnTypeCodes<EmptyMarker>.iaj;
		            break;
		        }
		        case 5: 
		        case 6: 
		        case 17: {
		            rs = df;
		            break;
		        }
		        default:
		            rs = ColumnTypeCodes<EmptyMarker>.F;
		            break;
		    }
		    return rs;
		}

		///  Places the values of "result" at their indices in "rs", growing it as needed.
		public static void MapOrdinals (HeaderCollection mr, ItemList2 rs, HeaderCollection result)
		{
			// rs is padded with nulls to mr's count, but only when result has entries; an empty
			// result leaves rs unchanged.
			while (mr.c() > rs.D() && result.c()>0) {
				rs.Add(null);
			}
			AttributeEnumerator ai = result.E();
			while (ai.nwb()) {
				// Each key of result is an int position. It is written with S when rs already
				// reaches that index, and with g otherwise.
				int v = (int)ai.nwm();
				if (rs.D() >= v + 1) {
					rs.S(v, result.k(v));
				} else {
					rs.g(v, result.k(v));
				}
			}
		}
		
		public static String GetConnectionKey (MIRORELContext c, MIRORELItem i)
		{
			// The key has the form "<user connection>:<query id>", with "0" passed as kq's
			// fallback for each part, e.g. "7:0". As a side effect, the item's iterator@key is set
			// to the query id when it is blank.
			IDataConnection conn = (IDataConnection)c.GetObject ("connection");
			String str = StringUtil2.kq ((String)c.GetObject ("queryid"),"0");
			if (StringUtil2.Tk (i.GetAttr("iterator@key")))
				i.SetAttr("iterator@key",str);
			return StringUtil2.kq(conn.GetConnectionProperty("_userconnection"),"0")+":"+str;
		}

		/// Maps the columns in the schema to the columns in the record. The schema columns
		/// may not be in the same order so a lookup is needed.
		public static void MapColumnsByExtra(HeaderCollection map, ColumnInfoCollection meta, String extrainfo) {
			// Always lower-cases the external names before matching.
			MapColumnsByName(map, meta, extrainfo, true);
		}

		/// <summary>
		/// map holds record field names mapped to ordinals. For each schema column whose extrainfo
		/// value is non-blank and found in map, the entry is renamed to the lower-cased column
		/// name. When that name or ordinal is already taken, the column is added as a second name
		/// for the same ordinal instead.
		/// </summary>
		public static void MapColumnsByName(HeaderCollection map, ColumnInfoCollection meta, String extrainfo, bool x) {
			VariableDictionary<String,int> remap = new VariableDictionary<String,int>();
			ItemList<int> allready = new ItemList<int>();

			foreach(ColumnInfo col in meta.GetColumnArray()) {
				String table = col.GetColumnName().ToLower();
				// The extra-info value is passed through StringUtil2.JE with "/" and "_" before
				// matching. Example: map {"first_name":0} with a column FirstName tagged
				// "first/name" becomes {"firstname":0}.
				String externalName = StringUtil2.JE(col.GetExtraInfo(extrainfo),"/","_");
				if (!StringUtil2.Tk(externalName)) {
					if (x) externalName = externalName.ToLower();
					if (map.ContainsKey((object)externalName)) {
						int pre = (int)map.k(externalName);
						if (!map.ContainsKey((object)table) && !allready.Contains(pre)) {
							// columns are usually not in the same order
							// so we need to remap.
							map.Remove(externalName);
							map.t(table, (object)pre);
							allready.Add(pre);
						} else {
							// two db columns share the same external name,
							// so both column names get the same column id.
							remap.S(table, pre);
						}
					}
				}
			}
			{
				// Shared names are added only after the loop, so they do not disturb the rename
				// checks for later columns.
				AttributeEnumerator i = remap.W();
				while(i.nwb()) {
					String f = (String)i.nwm();
					int fi = remap.N(f);
					map.t(f, (object)fi);
				}
			}
		}

		/// <summary>
		/// For statements other than INSERT, each schema column flagged by the dese extra info
		/// takes its value from an equality in the WHERE clause. New ordinals start at a's current
		/// count. Each flagged column with a value gets name→ordinal in a and ordinal→value in rd.
		/// </summary>
		public static void MapParameters(HeaderCollection a, ColumnInfoCollection f, SqlStatement stmt, HeaderCollection rd,
			String dese) {
			if(stmt is SqlInsertStatement) {
				MapInsertParameters(a,f,stmt,rd,dese);
				return;
			}
			int dc = a.c();
			foreach(ColumnInfo col in f.GetColumnArray()) {
				string n = col.GetColumnName();
				string c = FindEqualValue((SqlExpression)stmt.GetCriteria(), n);
				if(StringUtil2.kd(col.GetExtraInfo(dese), false) && !StringUtil2.Tk (c)) {
					a.t(n.ToLower(), (object)dc);
					rd.t((object)dc, c);
					dc++;
				}
			}
		}

		/// <summary>
		/// Same numbering as MapParameters, but values come from the INSERT column list. Only
		/// literal, evaluatable values count, and each column must exist in f.
		/// </summary>
		public static void MapInsertParameters(HeaderCollection a, ColumnInfoCollection f, SqlStatement stmt, HeaderCollection rd,
			String dese) {
			SqlCollection<SqlColumn> col = stmt.GetColumns();
			int dc = a.c();
			foreach(SqlColumn c in col) {
				if (c is SqlGeneralColumn && !c.IsValueNull() && c.GetValueExpr().IsEvaluatable()) {
					string v = c.GetValueExpr().Evaluate().GetValueAsString(null);
					if (v != null) {
						ColumnInfo f1 = f.GetColumnByName(c.GetColumnName());
						if (StringUtil2.kB(f1.GetExtraInfo(dese),false)) {
							a.t(f1.GetColumnName().ToLower(), (object)dc);
							rd.t((object)dc, v);
							dc++;
						}
					}
				}
			}
		}

		/// Writes the record list into the cache table, using the result columns plus the given columns.
		public static void WriteRows(ColumnInfo[] columns, BulkRowsManager sar, ItemQueue<MIRORELItem> mr) {
			// With no columns given, a single "id" column is used, so the cache table always has
			// at least one extra column.
			if (columns == null || columns.Length == 0) {
				columns = new ColumnInfo[1];
				columns[0] = new ColumnInfo("id",16,32);
			}

			// prep
			ItemList<ColumnInfo> fc = sar.GetResultColumns();
			// The given columns are appended after the result columns, and row values below follow
			// this combined order.
			foreach (ColumnInfo ci in columns) {
				fc.Add(ci);
			}

			ColumnInfoWriter bit = sar.GetCacheTable();
			bit.WriteColumns(fc.l(typeof(ColumnInfo)));

			int size = fc.yC();

			foreach (MIRORELItem rd in mr) {
				ItemList2 rs = new ItemList2(size);
				using (ItemEnumerator<ColumnInfo> bg = fc.a()) {
					while (bg.MoveNext()) {
						String n = bg.Current.GetColumnName();
						String val = rd.GetAttr(n);
						// AffectedRows is not read from the row. It is "0" when Success is false
						// or any error attribute is set, and "1" otherwise.
						if (n.Equals("AffectedRows")) {
							// on failure or any error give 0, otherwise 1
							val = (!StringUtil2.kd(rd.GetAttr("Success"),true) || !StringUtil2.Tk(rd.GetAttr("ErrorMessage")) ||
							       !StringUtil2.Tk(rd.GetAttr("ErrorStatusCode")) || !StringUtil2.Tk(rd.GetAttr("ErrorDescription"))) ? "0" : "1";
						}
						rs.Add((Object) val);
					}
				}
				try {
					// Any write failure is rethrown as MIRORELException, which stops the remaining
					// rows from being written.
					bit.WriteItem(rs);
				} catch (Exception bid) {
					throw new MIRORELException("", ErrorText.H(bid), bid);
				}
			}
		}

		/// <summary>
		/// Checks the four data-changing statement types for a source SELECT; any other statement
		/// type gives false.
		/// </summary>
		public static bool HasSelectSubquery(SqlStatement stmt) {
			if (stmt is SqlInsertStatement && ((SqlInsertStatement) stmt).GetSelect() != null) {
				return true;
			}
			if (stmt is SqlUpdateStatement && ((SqlUpdateStatement) stmt).GetSelect() != null) {
				return true;
			}
			if (stmt is SqlDeleteStatement && ((SqlDeleteStatement) stmt).GetSelect() != null) {
				return true;
			}
			if (stmt is SqlUpsertStatement && ((SqlUpsertStatement) stmt).GetSelect() != null) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// A query the parser marks as a stored procedure counts. So does a query that is not
		/// pass-through and has no parsed statement.
		/// </summary>
		public static bool IsStoredProcedureQuery(SQLQuery query, IConnection conn) {
			bool queryPass = IsPassThroughQuery (conn, query);
			bool isStmt = query.GetQuery ().IsStoredProcedure ();
			if (! isStmt)
				isStmt = ! queryPass && query.GetQuery ().GetStatement () == null;
			return isStmt;
		}

		///  Whether or not the given arguments indicate a query passthrough
		public static bool IsPassThroughQuery (IConnection conn, SQLQuery query)
		{
			// Requires command type code 1, and then either the connection's ge() or a
			// pass-through statement.
			return (int)query.GetCommandType () == 1 && (conn.ge () || (query.GetQuery ().GetStatement () is SqlPassThroughStatement));
		}

		/// <summary>
		/// The connection property and the global option list are both passed on as comma-separated
		/// text, with the connection property first.
		/// </summary>
		public static string[] GetReplicationCheckColumns (IDataConnection conn, SqlTable sqlTable, ILogger lgr)
		{
			String extraCols = StringUtil2.kq(conn.GetConnectionProperty("ReplicateTimeCheckColumns"),"");
			String globalCols = StringUtil2.Lx(",", (conn is IConnection ? ((IConnection)conn).GetDbOptionList(DbOptions.ReplicationTimeCheckColumns,new String[]{""}) :
			                                DataAccessFactory.OptionBuilder.GetConfigAsStringArray(DbOptions.ReplicationTimeCheckColumns,new String[]{""})));
			return ResolveCheckColumns (conn,sqlTable,lgr,extraCols,globalCols);
		}

		/// <summary>
		/// Catalog and schema default to the connection's own when the table reference omits them.
		/// Connection-level columns come before global ones. Both lists are parsed before either is
		/// added, so if either parse throws, the result is empty and a warning is logged when a
		/// logger is present.
		/// </summary>
		public static string[] ResolveCheckColumns(IDataConnection conn, SqlTable sqlTable, ILogger lgr, string extraCols, String globalCols) {
			String catalog = sqlTable.GetCatalog();
			if (catalog == null) catalog = conn.GetCatalogName();
			String schema = sqlTable.GetSchema();
			if (schema == null) schema = conn.GetSchemaName();
			String table = sqlTable.GetName();

			ItemList<string> pkResults = new ItemList<string>();

			try {
				ItemList<string> fg = ParseTableList(extraCols,catalog,schema,table,',');
				ItemList<string> fgh = ParseTableList(globalCols,catalog,schema,table,',');
				pkResults.B((ICollection<string>)fg);
				pkResults.B((ICollection<string>)fgh);
			} catch (Exception e) {
				if (lgr != null) {
					lgr.Log(2,(ILogModule)LogCategory.MetaSchema,MessageFormatter.r("Warning: {0}",new object[]{StringUtil2.wZ(e)}),new object[0]);
				}
			}

			return pkResults.l (typeof(string));
		}

		/// <summary>
		/// Entries without a Kind are global column names. Entries with a Kind map a table name to
		/// its columns. A table-specific entry replaces the global list entirely rather than adding
		/// to it.
		/// </summary>
		public static ItemList<string> ParseTableList(string globalCols, string catalog, string schema, string table, char delim) {
			ConnectionStringParser st = new ConnectionStringParser(globalCols);
			st.SetAllowBareValues(true);
			st.SetSeparator(delim);

			ConnectionDescriptor tok = st.ReadNextPair ();
			ItemList<string> pt = new ItemList<string>();
			HeaderCollection map = new HeaderCollection();

			SqlBuilder sb = SqlBuilder.CreateBuilder();

			while (tok!=null)
			{
				if (tok.Kind == null)
				{
					//global values will not have this indicator
					pt.Add (tok.Name);
				}
				else
				{
					// Each table key is normalized through the same SqlBuilder and nY steps as the
					// search keys below, so differences in quoting do not prevent a match.
					SqlTable qName = TableNameReader.k (new SqlTokenizer (tok.Name));
					String tableName = qName.GetName ();
					String encQNlookup = StringUtil2.nY (sb.BuildTable (SqlTable.CreateBuilder (qName.GetCatalog (), qName.GetSchema (), tableName).Build ()));
					map.t (encQNlookup, tok.Kind);
				}
				tok = st.ReadNextPair ();
			}

			// The lookup tries catalog.schema.table, then schema.table, then the bare table name.
			// For Db.Sales.Orders that means (Db, Sales, Orders), then (null, Sales, Orders), then
			// Orders.
			String searchString = StringUtil2.nY (sb.BuildTable (SqlTable.CreateBuilder (catalog, schema, table).Build ()));
			bool found = false;
			if (map.ContainsKey ((object)searchString))
				found = true;

			if (!found) {
				searchString = StringUtil2.nY (sb.BuildTable (SqlTable.CreateBuilder (null, schema, table).Build ()));
				if (map.ContainsKey ((object)searchString))
					found = true;
			}

			if (!found) {
				searchString = StringUtil2.nY (sb.BuildTable (SqlTable.CreateBuilder (table).Build ()));
				if (map.ContainsKey ((object)searchString))
					found = true;
			}

			if (found) {
				ItemList<string> vf = new ItemList<string>();
				String columnsValue = (String)map.k(searchString);
				// A ';' inside the value separates several columns for one table, because ','
				// already separates entries.
				if (columnsValue.Contains(";")) {
					string[] parts = StringUtil2.EY(columnsValue, true, ";");
					if (parts != null) {
						for (int i = 0; i < parts.Length; i++) {
							vf.Add(parts[i]);
						}
					}			
				} else {
					vf.Add(columnsValue);
				}
				return vf;
			}

			return pt;
		}

		public static String GetStatementTableName (SqlStatement ss)
		{
			// Returns the source SELECT's table for the four data-changing statement types, and ""
			// otherwise.
			if (ss is SqlDeleteStatement && ((SqlDeleteStatement)ss).GetSelect () != null) {
				return ((SqlDeleteStatement)ss).GetSelect ().GetTableName ();
			}
			if (ss is SqlUpdateStatement && ((SqlUpdateStatement)ss).GetSelect () != null) {
				return ((SqlUpdateStatement)ss).GetSelect ().GetTableName ();
			}
			if (ss is SqlInsertStatement && ((SqlInsertStatement)ss).GetSelect () != null) {
				return ((SqlInsertStatement)ss).GetSelect ().GetTableName ();
			}
			if (ss is SqlUpsertStatement && ((SqlUpsertStatement)ss).GetSelect () != null) {
				return ((SqlUpsertStatement)ss).GetSelect ().GetTableName ();
			}
			return "";
		}

		///  Get the operation flag for the given operation keyword.
		public static uint ParseConstraintFlags (String s, uint defValue) {
			// Blank and unrecognized keywords both return defValue. Keywords are compared with
			// Equals, so the comparison is exact.
			if (StringUtil2.Tk(s)) return defValue;
			if (OperationKinds.AllKeyword.Equals(s)) {
				return OperationKinds.AllFlags;
			}
			if (OperationKinds.DdlKeyword.Equals(s)) {
				return OperationKinds.DdlFlag;
			}
			if (OperationKinds.InsertKeyword.Equals(s)) {
				return OperationKinds.InsertFlag;
			}
			if (OperationKinds.UpdateKeyword.Equals(s)) {
				return OperationKinds.UpdateFlag;
			}
			if (OperationKinds.UpsertKeyword.Equals(s)) {
				return OperationKinds.UpsertFlag;
			}
			if (OperationKinds.DeleteKeyword.Equals(s)) {
				return OperationKinds.DeleteFlag;
			}
			if (OperationKinds.ExecuteKeyword.Equals(s)) {
				return OperationKinds.ExecuteFlag;
			}
			if (OperationKinds.ReplicateKeyword.Equals(s)) {
				return OperationKinds.ReplicateFlag;
			}
			if (OperationKinds.CacheKeyword.Equals(s)) {
				return OperationKinds.CacheFlag;
			}
			if (OperationKinds.SysConnectionPropsKeyword.Equals(s)) {
				return OperationKinds.SysConnectionPropsFlag;
			}
			if (OperationKinds.SelectIntoKeyword.Equals(s)) {
				return OperationKinds.SelectIntoFlag;
			}
			if (OperationKinds.LoggingToFileKeyword.Equals(s)) {
				return OperationKinds.LoggingToFileFlag;
			}
			if (OperationKinds.CreateSchemaKeyword.Equals(s)) {
				return OperationKinds.CreateSchemaFlag;
			}
			if (OperationKinds.LocalViewDdlKeyword.Equals(s)) {
				return OperationKinds.LocalViewDdlFlag;
			}
			if (OperationKinds.DiskIoKeyword.Equals(s)) {
				return OperationKinds.DiskIoFlag;
			}
			return defValue;
		}

		///  Check that the service can enable querying on tables.
		public static bool IsTableType(MIRORELContext c) {
			return HasTableType(c, "TABLE");
		}

		///  Check that the service can enable querying on views.
		public static bool IsViewType(MIRORELContext c) {
			return HasTableType(c, "VIEW");
		}

		///  Check whether a table type is requested, or no type is requested at all.
		public static bool HasTableType(MIRORELContext c, String mode) {
			// With no TableType input at all, every mode is enabled. Otherwise mode must match one
			// of the given values under kC.
			bool enabled = false;
			int ii = c.GetInputCount("TableType");
			if (ii > 0) {
				for (int i = 0; i < ii; i++) {
					String val = c.GetInput("TableType", i);
					if (StringUtil2.kC(mode, val)) {
						enabled = true;
						break;
					}
				}
			} else {
				enabled = true;
			}
			return enabled;
		}

		public static IndexInfo[] GetIndexes(IConnection conn, String cn, String sn, String tn) {
			ColumnQueryOptions gtx = new ColumnQueryOptions();
			// The query options S, y and H are set as shown before the column fetch below.
			gtx.S = true;
			gtx.y = false;
			gtx.H = false;

			ColumnInfo[] tr = conn.V(cn, sn, tn, gtx);
			IndexBuilder lx = new IndexBuilder();

			// keys per index name are additive in ascending order
			VariableDictionary<String, int> rs = new VariableDictionary<string, int>();
			// Only key columns are used. They all share the index name from BuildIndexName, which
			// uses PRIMARYKEY for key columns, and their sequence counts up from 0 in column
			// order.
			for (int ii = 0; ii < tr.Length; ii++) {
				ColumnInfo c = tr[ii];
				if (c.GetIsKey()) {
					int sq;
					String lt = BuildIndexName(c);
					if (rs.ContainsKey((object) lt)) {
						sq = rs.N(lt) + 1;
					} else {
						sq = 0;
					}
					rs.S(lt,sq);
					// Each entry is written as a unique, primary, ascending index of type 3.
					IndexInfo cx = new IndexInfo(c.GetCatalogName() /*catalog*/, c.GetSchemaName() /*schema*/, c.GetTableName() /*table*/, lt /*index*/, c.GetColumnName() /*column*/, true /*unique*/, true /*primary*/, 3 /*type*/, "A" /*ascending*/, sq /*order*/, null /*extrainfo*/);
					lx.u(cx);
				}
			}
			return lx.F();
		}

		public static HttpRequestSettings CreateHttpSettings(IConnection conn) {
			return CreateHttpSettingsFrom(conn, true);
		}
		
		///  Transfers the connection settings to the HTTP request settings
		public static HttpRequestSettings CreateHttpSettingsFrom(IConnection conn, bool d)
		{
			// Keep-alive defaults to true when the property is blank.
			HttpRequestSettings requestSettings = new HttpRequestSettings();
			requestSettings.SetUseKeepAlive(StringUtil2.kd(conn.GetConnectionProperty("UseHTTPKeepAlive"),true));

			String url = conn.GetConnectionProperty("url");
			if (!StringUtil2.Tk(url)) {
				if (!url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://")) {
					throw ErrorFactory.S("HttpException", ErrorFactory.H, new object[0]);
				}
				requestSettings.SetUrl(url);
			}

			requestSettings.SetConnectionId(conn.yi());
			requestSettings.SetConnectionPoolKey(conn.yP());

			requestSettings.SetTrustStore(SslConfigurator.GetValidatorFromConnection((IDataConnection)conn));
			// A blank or unparsable Timeout keeps the settings' own default, because that default
			// is passed as kW's fallback.
			requestSettings.SetTimeoutSeconds(StringUtil2.kW(conn.GetConnectionProperty("Timeout"),requestSettings.GetTimeoutSeconds()));
			requestSettings.SetProxyServer(conn.GetConnectionProperty("ProxyServer"));
			requestSettings.SetProxyAuto(conn.GetConnectionProperty("ProxyAutoDetect"));
			requestSettings.SetProxyPort(StringUtil2.kW(conn.GetConnectionProperty("ProxyPort"),0));
			requestSettings.SetProxyUser(conn.GetConnectionProperty("ProxyUser"));
			requestSettings.SetProxyPassword(conn.GetConnectionProperty("ProxyPassword"));
			requestSettings.SetProxySslType(StringUtil2.kq(conn.GetConnectionProperty("ProxySSLType"),"auto"));
			requestSettings.SetProxyAuthScheme(conn.GetConnectionProperty("ProxyAuthScheme"));
			requestSettings.SetProxyExceptions(conn.GetConnectionProperty("ProxyExceptions"));
			requestSettings.SetFirewallServer(conn.GetConnectionProperty("FirewallServer"));
			requestSettings.SetFirewallPort(StringUtil2.kW(conn.GetConnectionProperty("FirewallPort"),0));
			requestSettings.SetFirewallUser(conn.GetConnectionProperty("FirewallUser"));
			requestSettings.SetFirewallPassword(conn.GetConnectionProperty("FirewallPassword"));
			requestSettings.SetFirewallType(StringUtil2.kq(conn.GetConnectionProperty("FirewallType"),""));

			//certificate settings
			String sc = conn.GetConnectionProperty("SSLServerCert");
			// The server certificate prefers SSLServerCert and falls back to SSLCert.
			if (StringUtil2.Tk(sc))
				sc = conn.GetConnectionProperty("SSLCert");
		
			requestSettings.SetSslCertificate(sc);
			requestSettings.SetSslClientCertificate(conn.GetConnectionProperty("SSLClientCert"));
			requestSettings.SetSslClientCertificatePassword(conn.GetConnectionProperty("SSLClientCertPassword"));
			// A blank client certificate subject becomes "*".
			requestSettings.SetSslClientCertificateSubject(StringUtil2.Tk(conn.GetConnectionProperty("SSLClientCertSubject")) ?
				"*" : conn.GetConnectionProperty("SSLClientCertSubject"));
			requestSettings.SetSslClientCertificateType(conn.GetConnectionProperty("SSLClientCertType"));
			
			requestSettings.SetHttpVersion(conn.GetConnectionProperty("httpverion"));
			if (conn.GetDbOption(DbOptions.HttpInBufferSize)!=null)
				requestSettings.SetHttpInBufferSize((int)conn.GetDbOption(DbOptions.HttpInBufferSize));

			requestSettings.SetLocalHost(conn.GetConnectionProperty("localhost"));
			requestSettings.SetUserAgent(conn.GetConnectionProperty("UserAgent"));

			// The list is split on ',' and each entry converted with nc, e.g. "429,503" becomes
			// {429, 503}.
			if(!StringUtil2.Tk(conn.GetConnectionProperty("RetryStatusCodes"))){
				String[] rsc = StringUtil2.LN(conn.GetConnectionProperty("RetryStatusCodes"), ",");
				int[] se = new int[rsc.Length];
				for(int i = 0; i < rsc.Length; i++) {
					se[i] = StringUtil2.nc(rsc[i]);
				}
				requestSettings.SetRetryStatusCodes(se);
			}

			if(!StringUtil2.Tk(conn.GetConnectionProperty("KeyNotFoundStatusCodes"))){
				String[] se = StringUtil2.LN(conn.GetConnectionProperty("KeyNotFoundStatusCodes"), ",");
				int[] ch = new int[se.Length];
				for(int i = 0; i < se.Length; i++) {
					ch[i] = StringUtil2.nc(se[i]);
				}
				requestSettings.SetKeyNotFoundStatusCodes(ch);
			}

			if(!StringUtil2.Tk(conn.GetConnectionProperty("PlatformErrors"))) {
				requestSettings.SetPlatformErrors(StringUtil2.LN(conn.GetConnectionProperty("PlatformErrors"), ","));
			}

			// The '&' evaluates both sides. Headers are parsed as in ApplyConnectionAttributes but
			// are added only when d is true; CreateHttpSettings passes true.
			if(!StringUtil2.Tk(conn.GetConnectionProperty("customheaders")) & d) { //parse on \r\n
				String[] st = StringUtil2.LP(StringUtil2.JE(conn.GetConnectionProperty("customheaders"),"\\r\\n","\n"), '\n');

				for(int i = 0; i < st.Length; i++) {
					st[i] = st[i].Replace("\r", "");
					int indexOfColon = st[i].IndexOf(':');
					if(indexOfColon > 0 && st[i].Length > (indexOfColon + 1)) {
						// Include the space between the ':' and the header value
						// if present - just remove upto 1 space
						String encodingHeaderAttrs = st[i].Substring(0, indexOfColon);
						if(st[i][(indexOfColon + 1)] == ' ') indexOfColon = indexOfColon + 1;
						String encodingHeaderVals = st[i].Substring(indexOfColon + 1);
						requestSettings.SetHeader(encodingHeaderAttrs, encodingHeaderVals);
					}
				}
			}

			if(!StringUtil2.Tk(conn.GetConnectionProperty("charset"))){
				requestSettings.SetCharset(conn.GetConnectionProperty("charset"));
			}
			
			if(!StringUtil2.Tk(conn.GetConnectionProperty("retryoncommonerror"))) {
				requestSettings.SetRetryOnCommonError(StringUtil2.kd(conn.GetConnectionProperty("retryoncommonerror"),true));
			}
			// When this second lookup returns a value, its SetPlatformErrors call runs after the
			// one above, so its list is the one kept.
			if(!StringUtil2.Tk(conn.GetConnectionProperty("platformerrors"))) {
				String[] se = StringUtil2.Lj(conn.GetConnectionProperty("platformerrors"),true);
				requestSettings.SetPlatformErrors(se);
			}
			if(!StringUtil2.Tk(conn.GetConnectionProperty("encodingsensitiveattributes"))) {
				requestSettings.SetEncodeSensitiveAttributes(StringUtil2.kd(conn.GetConnectionProperty("encodingsensitiveattributes"),false));
			}
			if(!StringUtil2.Tk(conn.GetConnectionProperty("encodingsensitivepostdata"))) {
				requestSettings.SetEncodeSensitivePostData(StringUtil2.kd(conn.GetConnectionProperty("encodingsensitivepostdata"),false));
			}

			requestSettings.SetTestFile(conn.GetConnectionProperty("HTTPTestFile"));
			
			requestSettings.SetTestFileIsByteData(StringUtil2.kd(conn.GetConnectionProperty("HttpTestFileIsByteData"),requestSettings.GetTestFileIsByteData()));
			String a = conn.GetConnectionProperty("GenerateHTTPTestFile");
			String f = conn.GetConnectionProperty("GenerateHTTPTestFileParams");
			if (!StringUtil2.Tk (a)) {
				String c = GetStreamDirSetting((IDataConnection)conn);
				requestSettings.SetGeneratedTestFile(TestOptions.Parse(a, c, f));
			}
			
			requestSettings.SetUser(conn.GetConnectionProperty("user"));
			requestSettings.SetPassword(conn.GetConnectionProperty("password"));
			requestSettings.SetUseNtlmV1(conn.GetBoolOption("UseNTLMv1", false));
			requestSettings.SetAuthScheme(conn.GetConnectionProperty("authscheme"));

			requestSettings.SetKerberosSpn(conn.GetConnectionProperty( "kerberosspn" ));
			requestSettings.SetKerberosRealm(conn.GetConnectionProperty( "KerberosRealm" ));
			requestSettings.SetKerberosKdc(conn.GetConnectionProperty( "KerberosKDC" ));
			requestSettings.SetKerberosServiceRealm(conn.GetConnectionProperty( "KerberosServiceRealm" ));
			requestSettings.SetKerberosServiceKdc(conn.GetConnectionProperty( "KerberosServiceKDC" ));
			requestSettings.SetKerberosToken(conn.GetConnectionProperty( "kerberostoken" ));

			// The ticket cache uses the same property and environment fallback as
			// ApplyConnectionAttributes.
			if (!StringUtil2.Tk (conn.GetConnectionProperty ("KerberosTicketCache")))
				requestSettings.SetKerberosTicketCache (conn.GetConnectionProperty ("KerberosTicketCache"));
			else {
				// defaults to the kerberos env var if set
				string kdef = GetEnvironmentVariable ("KRB5CCNAME", null, conn.GetLogger ());
				if (!StringUtil2.Tk (kdef) && StringUtil2.cT (kdef))
					requestSettings.SetKerberosTicketCache (kdef);
			}

			requestSettings.SetKerberosKeytabFile(conn.GetConnectionProperty( "kerberoskeytabfile" ));
			// A blank KerberosEncryptionTypes gives the fixed list shown; TCP use defaults to
			// true.
			requestSettings.SetKerberosEncryptionTypes(StringUtil2.kq(conn.GetConnectionProperty("KerberosEncryptionTypes"),"aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5"));
			requestSettings.SetKerberosUseTcp(StringUtil2.kB(conn.GetConnectionProperty( "KerberosUseTCP" ), true));

			if(! StringUtil2.Tk( conn.GetConnectionProperty( "cookies" ))) {
				// Cookies are parsed as in ApplyCookies but added through AddCookie, without
				// indices.
				String[] cookie = StringUtil2.LP( conn.GetConnectionProperty( "cookies" ), ';');
				//'CookieName=CookieValue; cookie2name=cookie2val; cookie3name=cookie3val;
				for(int i = 0; i < cookie.Length; i++) {
					String c = cookie[i].Trim();
					if(c.IndexOf('=') > -1) {
						String key = StringHelper.S(c,0,c.IndexOf('='));
						String val = "";
						if(c.IndexOf('=') < c.Length - 1) {
							val = StringHelper.S(c,c.IndexOf('=') + 1);
						}
						requestSettings.AddCookie(key,val);
					}
				}
			}

			// Logger, log file, hiding flags and sensitive parameter names are set only when
			// Verbosity is non-blank.
			if(!StringUtil2.Tk(conn.GetConnectionProperty("Verbosity"))) {
				requestSettings.SetLogger(conn.GetLogger());
				requestSettings.SetLogFile(conn.GetConnectionProperty("Logfile"));
				requestSettings.SetVerbosity(conn.GetConnectionProperty("Verbosity"));
				requestSettings.SetHideRequest(StringUtil2.kd(conn.GetConnectionProperty("hidingrequest"),false));
				requestSettings.SetHideResponse(StringUtil2.kd(conn.GetConnectionProperty("hidingresponse"),false));
				TextBuilder2 sb = new TextBuilder2();
				foreach(String nl in ProviderInfo.GetSecretKeys()) {
					if(sb.t() > 0) sb.nwd(",");
					sb.nwd(nl);
				}
				foreach(String n in ProviderInfo.GetPasswordKeys()) {
					if(sb.t() > 0) sb.nwd(",");
					sb.nwd(n);
				}
				if(!StringUtil2.Tk(sb.ToString())) {
					requestSettings.SetSensitiveUrlParams(sb.ToString());
					// With basic authentication the Authorization header is also treated as
					// sensitive.
					if (requestSettings.GetAuthScheme() != null && StringUtil2.kC(requestSettings.GetAuthScheme(), "basic")) {
						requestSettings.GetSensitiveUrlParams().Add("Authorization");
					}
				}
			}

			String recordTo = conn.GetConnectionProperty("recordtofile");
			if(!StringUtil2.Tk(recordTo)) {
				requestSettings.AddInternalConfig("RecordToFile=\"" + recordTo + "\"");
			}
			// Internal security takes precedence: when both flags are true, only
			// UseInternalSecurityAPI=true is added.
			if(StringUtil2.kd(conn.GetConnectionProperty( "UseInternalSecurityAPI" ),false)) {
				requestSettings.AddInternalConfig("UseInternalSecurityAPI=true");
			} else if(StringUtil2.kd(conn.GetConnectionProperty( "UseManagedSecurityAPI" ),false)) {
				requestSettings.AddInternalConfig("UseManagedSecurityAPI=true");
			}
			if(StringUtil2.kd(conn.GetConnectionProperty( "UsePlatformHTTP" ),false)) {
				requestSettings.AddInternalConfig("UsePlatformHTTPClient=true");
			}
			if(!StringUtil2.Tk(conn.GetConnectionProperty("SSLEnabledProtocols"))) {
				requestSettings.AddInternalConfig("SSLEnabledProtocols=" + conn.GetConnectionProperty("SSLEnabledProtocols"));
			}
			if(StringUtil2.kd(conn.GetConnectionProperty("PreAuthenticate"),false)) {
				requestSettings.AddInternalConfig("PreAuthenticate=true");
			}
			if(!StringUtil2.Tk(conn.GetConnectionProperty("PostDataAfterNegotiate"))) {
				requestSettings.AddInternalConfig("PostDataAfterNegotiate=" + StringUtil2.kd(conn.GetConnectionProperty("PostDataAfterNegotiate"),true));
			}
			// This entry is always added and defaults to true.
			requestSettings.AddInternalConfig("AlwaysFireStartTransfer=" + StringUtil2.kd(conn.GetConnectionProperty("AlwaysFireStartTransfer"),true));
			using (ItemEnumerator<string> names = conn.ListConnectionPropertyNames().a()) {
				while (names.MoveNext()) {
					String ii = names.Current;
					// Same intconfig handling as in ApplyConnectionAttributes, including the
					// exception on a blank name or value.
					if(ii != null && ii.StartsWith("intconfig")) {
						String key = StringHelper.S(ii, "IntConfig".Length);
						String value = conn.GetConnectionProperty(ii);
						if(!StringUtil2.Tk(key) && !StringUtil2.Tk(value)) {
							requestSettings.AddInternalConfig(key + "=" + value);
						} else {
							throw new MIRORELException("Connection Exception", "Internal config name and value cannot be empty.");
						}
					}
				}
			}

			return requestSettings;

		}

		/// <summary>
		/// Each code in codeList is turned into flags and ANDed with the session's allowed flags
		/// av. A code with no bit in common throws. Blank and unknown codes become AllFlags, so
		/// they pass whenever any operation is allowed. A null codeList passes.
		/// </summary>
		public static void CheckConstraint(IDataSession c, String codeList, String operation) {
			uint av = c.GetSessionId();

			if (codeList != null) {
				foreach (String code in StringUtil2.LN(codeList, ",")) {
					uint sk = ParseConstraintFlags(code, OperationKinds.AllFlags);
					// cross-reference the requested operations with the allowed ones
					if ((av & sk) == 0) {
						throw ErrorFactory.Y("CheckConstraint", "The provider does not allow the \"{0}\" operation.", new object[]{operation});
					}
				}
			}
		}
		
		///  Whether or not the "QueryFullMetadata" option contains the given value
		public static bool ContainsFullMetadata (IDataSession c, String s) {
			// A null or empty option list means nothing is requested.
			String[] strs = c.GetDbOptionList(DbOptions.QueryFullMetadata,null);
			if (strs == null || strs.Length == 0) return false;
			return StringUtil2.kA(strs,s) > -1;
		}

		/// <summary>
		/// Key columns share "PRIMARYKEY" in place of their column name, so all key columns of a
		/// table give one index name.
		/// </summary>
		public static String BuildIndexName(ColumnInfo c) {
			return FormatIndexName(c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetIsKey() ? "PRIMARYKEY" : c.GetColumnName());
		}

		/// <summary>
		/// Blank catalog or schema parts are left out. Example: schema "dbo", table "Orders", part
		/// "PRIMARYKEY" gives "DBO_ORDERS_PRIMARYKEY_INDEX". A name containing "." is then passed
		/// through JE with "." and "_".
		/// </summary>
		public static String FormatIndexName(String cn, String sn, String tn, String cr) {
			TextBuilder2 sb = new TextBuilder2();
			if (!StringUtil2.Tk(cn)) {
				sb.nwd(cn).nwd("_");
			}
			if (!StringUtil2.Tk(sn)) {
				sb.nwd(sn).nwd("_");
			}
			sb.nwd(tn).nwd("_").nwd(cr).nwd("_INDEX");
			string idxName = sb.ToString().ToUpper();
			if (StringUtil2.En(idxName, ".", false))
				idxName = StringUtil2.JE(idxName, ".", "_");
			return idxName;
		}


		
		
		public static byte[] ComputeMd5(byte[] arr) {
			return ComputeHash("MD5", arr);
		}

		/// <summary>
		/// Hyphenated names are rewritten, so "SHA-256" becomes "SHA256" and "SHA3-256" becomes
		/// "SHA3_256". Other names such as "MD5" are passed on unchanged. Any failure is rethrown
		/// as TimeParseException wrapping the original.
		/// </summary>
		public static byte[] ComputeHash(String cip, byte[] bl) {
			try {
				HmacSigner acs = new HmacSigner ();
				if (StringUtil2.kC(cip,"SHA-1")) cip = "SHA1";
				  else if (StringUtil2.kC(cip,"SHA-256")) cip = "SHA256";
				  else if (StringUtil2.kC(cip,"SHA-384")) cip = "SHA384";
				  else if (StringUtil2.kC(cip,"SHA-512")) cip = "SHA512";
				  else if (StringUtil2.kC(cip,"SHA3-224")) cip = "SHA3_224";
				  else if (StringUtil2.kC(cip,"SHA3-256")) cip = "SHA3_256";
				  else if (StringUtil2.kC(cip,"SHA3-384")) cip = "SHA3_384";
				  else if (StringUtil2.kC(cip,"SHA3-512")) cip = "SHA3_512";
				acs.M(false);
				acs.g(cip);
				acs.c(bl);
				acs.g();
				return acs.S();
			} catch (Exception e) {
				throw new TimeParseException (e);
			}
		}

		/// <summary>
		/// Unlike ComputeHash, no names are rewritten, so cip must already be in the signer's form.
		/// The key dqk is set before the data dbj, and failures are wrapped the same way.
		/// </summary>
		public static byte[] ComputeHmac(String cip, byte[] dqk, byte[] dbj) {
			try {
			HmacSigner acs = new HmacSigner ();
			acs.M(false);
			acs.g(cip);
			acs.H(dqk);
		 	acs.c(dbj);
			acs.g();
			return acs.S();
			} catch (Exception e) {
				throw new TimeParseException (e);
			}
		}


		public static byte[] GenerateRandomBytes(int iq) {
			BufferAdapter cob = new BufferAdapter ();
			cob.SetLength(iq);
			cob.SetPosition(3);
			cob.Flush();
			return cob.GetBuffer();
		}

		/// <summary>
		/// Parses the column's reference text. Each comma-separated entry may start with "name=",
		/// followed by up to four dotted parts read right to left: column, table, schema, catalog.
		/// "fk1=Sales.Customers.Id" gives constraint fk1, schema Sales, table Customers, column Id,
		/// and catalog null. A blank reference returns TimeConstants.d.
		/// </summary>
		public static ForeignKeyInfo[] GetForeignKeys(ColumnInfo c, HeaderCollection m) {
			String r = c.GetReference();
			if (StringUtil2.Tk(r)) {
				return TimeConstants.d;
			}
			ForeignKeyBuilder cat = new ForeignKeyBuilder();
			SqlTokenizer at = new SqlTokenizer(r);
			while (true) {
				/// The name of the foreign key constraint.
				string fcKeyName = null;
				SqlCollection<String> names = new SqlCollection<string>(4);
				// Parses a series of up to 4 dot-seperated identifiers.
				// First token can be an assignment (constraint name), e.g. "constraint=Catalog.Schema.Table.Column"
				SqlToken st = at.NextIdentifier();
				SqlToken nt = at.LookaheadToken2();
				// The token after the first identifier is only peeked at; "=" marks that
				// identifier as the constraint name, and the next identifier starts the dotted
				// parts.
				if (nt.Kind == TokenKind.Operator && nt.Value.Equals("=")) {
					fcKeyName = st.Value;
					at.NextToken();
					st = at.NextIdentifier();
				}

				// Now parse the remaining dotted identifiers.
				do {
					names.Add(st.Value);
					st = at.LookaheadToken2();
					if (!((object)st).Equals(SqlToken.Dot))
						break;
					at.NextToken();
					st = at.NextIdentifier();
				} while (st!=null && !st.IsEmpty());

				// Now resolve the names. Right-aligned.

				String catalog = null;
				String schema = null;
				String table = null;
				String piCol = null;

				// Right alignment means a bare "Id" sets only the column, and "Customers.Id" sets
				// the table and column.
				int nameCnt = names.Size();
				if (nameCnt > 0) {
					piCol = names.Get(nameCnt - 1);
				}
				if (nameCnt > 1) {
					table = names.Get(nameCnt - 2);
				}
				if (nameCnt > 2) {
					schema = names.Get(nameCnt - 3);
				}
				if (nameCnt > 3) {
					catalog = names.Get(nameCnt - 4);
				}

				String pkKeyName = TimeConstants.l(catalog, schema, table, piCol);
				if (StringUtil2.Tk(fcKeyName)) {
					fcKeyName = TimeConstants.E(c, catalog, schema, table, piCol);
				}

				// keySeq is 1-based and must count same-name constraints.
				short keySeq = 1;
				// m counts entries per constraint name across calls. The first entry gets 1, and a
				// second entry with the same name gets 1 + 1 = 2.
				if(m.ContainsKey((object)fcKeyName))
					keySeq += (short)m.k(fcKeyName);
				m.t(fcKeyName, (object)keySeq);

				cat.u(new ForeignKeyInfo(keySeq, catalog, schema, table, piCol, c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetColumnName(), pkKeyName, fcKeyName, 7, null));

				// Parsing stops at the first token after an entry that is not ",".
				if (st == null || !st.Value.Equals(","))
					break;
				at.NextToken();  // Skip past the ,
			}
			return cat.V();
		}

		/// <summary>
		/// Checks both the connection properties and the script's input attributes, under public
		/// and internal names. The first non-blank one returns true.
		/// </summary>
		public static bool HasHttpTestFileSettings(MIRORELContext c) {
			String[] ps = new String[] {"HTTPTestFile",
			                                "GenerateHTTPTestFile",
			                                "GenerateHTTPTestFileParams",
			                                "__httptestfile", "__genhttptestfile", "__genhttptestfileparams"
			};
			IDataConnection conn = (IDataConnection)c.GetObject("connection");
			MIRORELItem scriptParams = c.GetInputItem();
			foreach(string p in ps) {
				if (!StringUtil2.Tk (conn.GetConnectionProperty (p)))
					return true;
				if (!StringUtil2.Tk (scriptParams.GetAttr (p)))
					return true;
			}
			return false;
		}

		///  Gets the path of a test file
		public static string GetTestFilePath(string appConfigKey) {
			// The literal is used when the environment lookup throws and is also kq's fallback. A
			// trailing backslash is ensured before the version folder and key are appended.
			string testFilesPath = StringUtil2.kq(GetEnvironmentVariable("testfilespath", "C:\\dev\\tests", null),"C:\\dev\\tests"); 
			if (!testFilesPath.EndsWith("\\")) testFilesPath += "\\";
				
			return testFilesPath + GetVersionFolder() + "\\" + appConfigKey;
		}

		///  Gets the version folder name, e.g. "v24".
		public static string GetVersionFolder() {
			string version = "24.0.8973.0";
			return "v" + StringHelper.S(version,0,version.IndexOf('.')); 
		}

		
		///  Get the file util service from the connection.
		public static ViewFileFormat GetFileUtil(MIRORELContext c) {
			return (ViewFileFormat) ((IConnection) c.GetObject("connection")).gH().nmz("fileutil");
		}

		public static ViewFileFormat GetFileUtilFrom(IConnection ac) {
			return (ViewFileFormat) ac.gH().nmz("fileutil");		
		}


		/// Gets the state store of the connection
		public static StateStore GetConnectionState(MIRORELContext c) {
			return ((IConnection) c.GetObject("connection")).gH();
		}

		/// Gets the state store held in the context.
		public static StateStore GetStateStore(MIRORELContext c) {
			return (StateStore) c.GetObject("statestore");
		}

		
		///  Retrieves a value from a state store
		public static object GetStoredValue(StateStore ss, string ky) {
			// Values are kept inside StoredValue wrappers. A missing key, or a stored null value,
			// returns null.
			StoredValue wx = (StoredValue) ss.nmz(ky);
			if (wx != null) {
				return wx.Value;
			}
			return null;
		}

		///  Puts a value to a state store
		public static void SetStoredValue(StateStore ss, string ky, object vl) {
			// An existing wrapper is reused and updated before being stored again; a new wrapper
			// is created only when the key is absent.
			StoredValue wx = (StoredValue) ss.nmz(ky);
			if (wx == null) {
				wx = new StoredValue();
			}
			wx.Value = vl;
			ss.fd(ky, wx);
		}

		///  Convenience method for accessing the logger of the context connection
		public static ILogger GetLogger(MIRORELContext rsbc) {
			IDataConnection conn = (IDataConnection) rsbc.GetObject("connection");
			if (conn == null) return null;
			return conn.GetLogger();
		}

		/// Get an environment variable or a default.
		public static String GetEnvironmentVariable(String key, String def, ILogger lgr) {
			// Environment.GetEnvironmentVariable returns null for an unset variable. def is used
			// only when the lookup throws, and the exception is logged at level 2 when a logger is
			// present.
			String res;
			try {
				res = System.Environment.GetEnvironmentVariable(key);
			} catch(Exception e) {
				// in which case return the default
				res = def;
				if (lgr != null) {
					lgr.Log(2,(ILogModule)LogCategory.InfoMessage,MessageFormatter.r("Warning: {0}",new object[]{StringUtil2.wZ(e)}),new object[0]);
				}
			}
			return res;
		}

		///  Escape backslashes in attributes for scripting.
		private static String escapeAttributes(String s) {
			// Blank input is returned unchanged. Each backslash is doubled, so a\b becomes a\\b.
			if (StringUtil2.Tk(s)) return s;
			TextBuilder2 sb = new TextBuilder2();
			for(int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\') {
					sb.nwd('\\');
				}
				sb.nwd(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Wrapper that holds one value in a state store; ResetValue clears it to null.
		/// </summary>
		private sealed class StoredValue : IStorage {
			public object Value;

			public void ResetValue() {
				this.Value = null;
			}
		}

	}
}

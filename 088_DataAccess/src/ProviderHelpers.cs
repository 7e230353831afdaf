/*
 * Static helpers that a SQL data provider uses to move between connection properties, SQL parse
 * trees, type codes and table metadata. Connection strings are read into a ColumnIndex keyed by
 * property name, and connection properties are copied either into a ConnectionProperties2 by
 * ApplyConnectionProperties or into an HttpRequestConfig by BuildHttpSettings. Both paths share
 * GetTestFileStreamDir, GetEnvironmentVariableOrDefault and the same "intconfig" and custom-header
 * parsing rules. Query helpers walk SqlCondition and SqlCriteria trees to find the values compared
 * with a named column, bind parameters and fill column descriptors. The remaining helpers cover
 * table, column and key lookups, index naming, hashing, test-file paths and a per-context state
 * store.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Net;
using System.IO.Compression;
using System.Threading;

using EvdeFen.Sql;

namespace DataAccess {
internal partial class ProviderHelpers {
	/// <summary>
	/// Lookup from lowercase type spellings, with and without an "xs:" prefix, to CLR types. The
	/// static constructor fills it once, before any member of the class is first used.
	/// </summary>
	private static Dictionary<string, Type> typeMap;
	/// <summary>
	/// Every key is lowercase and the dictionary uses the default case-sensitive string comparer,
	/// so a lookup with "Int" or "XS:INT" would miss unless the caller lowercases first.
	/// </summary>
	static ProviderHelpers() {
		typeMap = new Dictionary<string, Type>();
		typeMap["string"] = typeof(string);
		typeMap["int"] = typeof(int);
		// "int16" maps to int, not short, so every integer spelling up to 32 bits resolves to int.
		typeMap["int16"] = typeof(int);
		typeMap["xs:int"] = typeof(int);
		typeMap["integer"] = typeof(int);
		typeMap["xs:integer"] = typeof(int);
		typeMap["int32"] = typeof(int);
		typeMap["long"] = typeof(long);
		typeMap["xs:long"] = typeof(long);
		typeMap["int64"] = typeof(long);
		typeMap["bool"] = typeof(bool);
		typeMap["xs:bool"] = typeof(bool);
		typeMap["boolean"] = typeof(bool);
		typeMap["xs:boolean"] = typeof(bool);
		typeMap["datetime"] = typeof(DateTime);
		typeMap["xs:datetime"] = typeof(DateTime);
		typeMap["date"] = typeof(DateTime);
		typeMap["xs:date"] = typeof(DateTime);
		typeMap["decimal"] = typeof(decimal);
		typeMap["xs:decimal"] = typeof(decimal);
		typeMap["numeric"] = typeof(decimal);
		typeMap["xs:numeric"] = typeof(decimal);
		typeMap["time"] = typeof(TimeSpan);
		typeMap["xs:time"] = typeof(TimeSpan);
		typeMap["double"] = typeof(double);
		typeMap["xs:double"] = typeof(double);
		typeMap["object"] = typeof(object);
		typeMap["type"] = typeof(Type);
	}
	/// <summary>
	/// Gives the short type name for a DbType. Unsigned 16- and 32-bit values and Byte all give
	/// "uint", SByte and Int16 give "int", and any DbType not listed falls through to "string". For
	/// example, DbType.Date and DbType.Guid both yield "string", while DbType.DateTime yields
	/// "datetime".
	/// </summary>
	public static string ToTypeName(DbType type) {
		switch (type) {
		case DbType.SByte:
			return "int";
		case DbType.UInt16:
			return "uint";
		case DbType.UInt32:
			return "uint";
		case DbType.UInt64:
			return "ulong";
		case DbType.Boolean:
			return "boolean";
		case DbType.Byte:
			return "uint";
		case DbType.Int16:
			return "int";
		case DbType.Int32:
			return "int";
		case DbType.Int64:
			return "long";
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
		}
		return "string";
	}
	/// <summary>
	/// Casts the flags enum directly, so combined flags keep their bit pattern.
	/// CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo becomes 2 | 4 = 6.
	/// </summary>
	public static int CommandBehaviorToInt(CommandBehavior behavior) {
		return ((int)behavior);
	}
	/// <summary>
	/// Lenient boolean parse that never throws. Null or empty gives false. Other input is trimmed
	/// and lowercased, then only "1", "y", "yes" and "true" give true, so " YES " is true while
	/// "on" or "t" is false.
	/// </summary>
	public static bool ParseBool(string value) {
		if (value != null && 0 < value.Length) {
			value = value.Trim().ToLower();
			if ((value.Equals("1") || value.Equals("y") || value.Equals("yes") || value.Equals("true"))) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Same as ParseConnectionStringOptions with expansion off, so an "other" key is stored as a
	/// plain entry.
	/// </summary>
	public static ColumnIndex ParseConnectionString(string connectionString) {
		return ParseConnectionStringOptions(connectionString, false);
	}
	/// <summary>
	/// Reads pairs until ReadPair returns null, using each pair's Version as the key and its
	/// Location as the value. A null key is dropped and a null value is stored as "". With
	/// expandOther on, an "other" pair whose value is non-empty is parsed as a connection string of
	/// its own, and its entries are passed to Y instead of being stored as one entry.
	/// </summary>
	public static ColumnIndex ParseConnectionStringOptions(string connectionString, bool expandOther) {
		ColumnIndex result = new ColumnIndex();
		ConnectionStringParser parser = new ConnectionStringParser(connectionString);
		ProviderInfo2 pair;
		while ((pair = parser.ReadPair()) != null) {
			// The nested parse goes through ParseConnectionString, so expansion is one level deep:
			// an "other" key inside the nested string is kept as an ordinary entry.
			if (expandOther && StringUtil.Iq("other", pair.Version) && !StringUtil.IsNullOrEmpty(pair.Location)) {
				ColumnIndex other = ParseConnectionString(pair.Location);
				DictionaryEnumerator keys = other.C();
				while (keys.XtN()) {
					// Entries copied from the nested string skip the ContainsKey guard that
					// ordinary pairs go through below.
					string key = (string) keys.XtX();
					result.Y(key, other.T(key));
				}
			}
			else {
				// Only the first occurrence of a key is kept. If the parser yields key a with
				// value 1 and later a with value 2, the result keeps 1.
				if (pair.Version != null && !result.ContainsKey((object) pair.Version)) {
					result.Y(pair.Version,pair.Location == null ? "" : pair.Location);
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Copies connection properties into settings under the keys the settings object expects,
	/// renaming some (FirewallServer becomes firewall_server) and uppercasing a few. Most
	/// properties are written only when non-empty. The order matters where two properties feed one
	/// key, because the later call is made last. An empty "intconfig" entry throws partway through,
	/// before the later properties are copied.
	/// </summary>
	public static void ApplyConnectionProperties(ConnectionProperties2 settings, IDataConnection connection) {
		// Written first as a default; a non-empty UseHTTPKeepAlive property is written to the same
		// key further down, after this call.
		settings.cH("usehttpkeepalive", "true");
		// Written whether or not the property is set, so it may pass null.
		settings.cH("connectionid", connection.GetConnectionProperty("_userconnection"));
		// The pool key is added only for connections that also implement IConnectionHost.
		if (connection is IConnectionHost) {
			settings.cH("connectionpoolkey", ((IConnectionHost) connection).GetPool().iP());
		}
		if (connection.GetDbOption(DbOptions.HttpInBufferSize) != null) {
			// Unboxing with (int) needs the option to hold a boxed int; any other boxed type
			// throws InvalidCastException. The number is written as decimal text, so 65536 becomes
			// "65536".
			settings.cH("HttpInBufferSize", (string) "" + (int) connection.GetDbOption(DbOptions.HttpInBufferSize));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UsePlatformSSLValidator"))) {
			settings.cH("UsePlatformSSLValidator", connection.GetConnectionProperty("UsePlatformSSLValidator"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("JavaTrustStorePath"))) {
			settings.cH("JavaTrustStorePath", connection.GetConnectionProperty("JavaTrustStorePath"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("JavaTrustStoreType"))) {
			settings.cH("JavaTrustStoreType", connection.GetConnectionProperty("JavaTrustStoreType"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("JavaTrustStoreProvider"))) {
			settings.cH("JavaTrustStoreProvider", connection.GetConnectionProperty("JavaTrustStoreProvider"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("JavaTrustStorePassword"))) {
			settings.cH("JavaTrustStorePassword", connection.GetConnectionProperty("JavaTrustStorePassword"));
		}
		// PageSize is copied only when the value settings reports through dL for that key is
		// empty, so a page size already present in settings is kept.
		if (StringUtil.IsNullOrEmpty(settings.dL("PageSize")) && !StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("PageSize"))) {
			settings.cH("PageSize", connection.GetConnectionProperty("PageSize"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLCert"))) {
			settings.cH("SSLCert", connection.GetConnectionProperty("SSLCert"));
		}
		// SSLServerCert feeds the same "SSLCert" key as SSLCert above, and this call comes second.
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLServerCert"))) {
			settings.cH("SSLCert", connection.GetConnectionProperty("SSLServerCert"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("Logfile"))) {
			settings.cH("Logfile", connection.GetConnectionProperty("Logfile"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("Verbosity"))) {
			settings.cH("Verbosity", connection.GetConnectionProperty("Verbosity"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("charset"))) {
			settings.cH("charset", connection.GetConnectionProperty("charset"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("FirewallServer"))) {
			settings.cH("firewall_server", connection.GetConnectionProperty("FirewallServer"));
		}
		string firewallType = connection.GetConnectionProperty("FirewallType");
		// A FirewallType of "none" in any letter case is treated as absent. Any other value is
		// uppercased, so "socks5" is written as "SOCKS5".
		if (!StringUtil.IsNullOrEmpty(firewallType) && !firewallType.ToUpper().Equals("NONE")) {
			settings.cH("firewall_type", firewallType.ToUpper());
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("FirewallUser"))) {
			settings.cH("firewall_user", connection.GetConnectionProperty("FirewallUser"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("FirewallPassword"))) {
			settings.cH("firewall_password", connection.GetConnectionProperty("FirewallPassword"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("FirewallPort"))) {
			settings.cH("firewall_port", connection.GetConnectionProperty("FirewallPort"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyAutoDetect"))) {
			// ProxyAutoDetect and ProxyAuthScheme are uppercased before being written; the other
			// proxy values are copied as given.
			settings.cH("proxy_auto", connection.GetConnectionProperty("ProxyAutoDetect").ToUpper());
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyAuthScheme"))) {
			settings.cH("proxy_authscheme", connection.GetConnectionProperty("ProxyAuthScheme").ToUpper());
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxySSLType"))) {
			settings.cH("proxy_ssltype", connection.GetConnectionProperty("ProxySSLType"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyServer"))) {
			settings.cH("proxy_server", connection.GetConnectionProperty("ProxyServer"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyUser"))) {
			settings.cH("proxy_user", connection.GetConnectionProperty("ProxyUser"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyPassword"))) {
			settings.cH("proxy_password", connection.GetConnectionProperty("ProxyPassword"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyPort"))) {
			settings.cH("proxy_port", connection.GetConnectionProperty("ProxyPort"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyExceptions"))) {
			settings.cH("proxy_exceptions", connection.GetConnectionProperty("ProxyExceptions"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("Timeout"))) {
			settings.cH("timeout", connection.GetConnectionProperty("Timeout"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("HTTPTestFile"))) {
			// The test-file settings use keys with a "__" prefix.
			settings.cH("__httptestfile", connection.GetConnectionProperty("HTTPTestFile"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("GenerateHTTPTestFile"))) {
			settings.cH("__genhttptestfile", connection.GetConnectionProperty("GenerateHTTPTestFile"));
			// The stream directory is written only when test-file generation is requested and
			// GetTestFileStreamDir returns a non-empty path.
			string streamDir = GetTestFileStreamDir(connection);
			if (!StringUtil.IsNullOrEmpty(streamDir)) {
				settings.cH("__genhttptestfilestreamdir", streamDir);
			}
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("GenerateHTTPTestFileParams"))) {
			settings.cH("__genhttptestfileparams", connection.GetConnectionProperty("GenerateHTTPTestFileParams"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UseHTTPLight"))) {
			// The UseHTTPLight property is written under the "UsePlatformHTTP" key.
			settings.cH("UsePlatformHTTP", connection.GetConnectionProperty("UseHTTPLight"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UseManagedSecurityAPI"))) {
			settings.cH("usemanagedsecurityapi", connection.GetConnectionProperty("UseManagedSecurityAPI"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UseInternalSecurityAPI"))) {
			settings.cH("useinternalsecurityapi", connection.GetConnectionProperty("UseInternalSecurityAPI"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UseNTLMv1"))) {
			settings.cH("usentlmv1", connection.GetConnectionProperty("UseNTLMv1"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UseHTTPKeepAlive"))) {
			settings.cH("usehttpkeepalive", connection.GetConnectionProperty("UseHTTPKeepAlive"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("RecordToFile"))) {
			settings.cH("recordtofile", connection.GetConnectionProperty("RecordToFile"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("kerberosspn"))) {
			settings.cH("kerberosspn", connection.GetConnectionProperty("kerberosspn"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("kerberostoken"))) {
			settings.cH("kerberostoken", connection.GetConnectionProperty("kerberostoken"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("kerberoskeytabfile"))) {
			settings.cH("kerberoskeytabfile", connection.GetConnectionProperty("kerberoskeytabfile"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosTicketCache"))) {
			settings.cH("KerberosTicketCache", connection.GetConnectionProperty("KerberosTicketCache"));
		}
		else {
			// With no explicit ticket cache, the KRB5CCNAME environment variable is used, but only
			// when it is non-empty and StringUtil.C accepts it.
			string ticketCache = GetEnvironmentVariableOrDefault("KRB5CCNAME", null, connection.GetLogger());
			if (!StringUtil.IsNullOrEmpty(ticketCache) && StringUtil.C(ticketCache)) {
				settings.cH("KerberosTicketCache", ticketCache);
			}
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosKDC"))) {
			settings.cH("KerberosKDC", connection.GetConnectionProperty("KerberosKDC"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosKDCPort"))) {
			settings.cH("KerberosKDCPort", connection.GetConnectionProperty("KerberosKDCPort"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosRealm"))) {
			settings.cH("KerberosRealm", connection.GetConnectionProperty("KerberosRealm"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosServiceKDC"))) {
			settings.cH("KerberosServiceKDC", connection.GetConnectionProperty("KerberosServiceKDC"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosServiceKDCPort"))) {
			settings.cH("KerberosServiceKDCPort", connection.GetConnectionProperty("KerberosServiceKDCPort"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosServiceRealm"))) {
			settings.cH("KerberosServiceRealm", connection.GetConnectionProperty("KerberosServiceRealm"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosIntermediateRealms"))) {
			settings.cH("KerberosIntermediateRealms", connection.GetConnectionProperty("KerberosIntermediateRealms"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosIntermediateKDCHosts"))) {
			settings.cH("KerberosIntermediateKDCHosts", connection.GetConnectionProperty("KerberosIntermediateKDCHosts"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosIntermediateKDCPorts"))) {
			settings.cH("KerberosIntermediateKDCPorts", connection.GetConnectionProperty("KerberosIntermediateKDCPorts"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosUseTCP"))) {
			settings.cH("KerberosUseTCP", connection.GetConnectionProperty("KerberosUseTCP"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("OAuthTokenLeaseTime"))) {
			settings.cH("OAuthTokenLeaseTime", connection.GetConnectionProperty("OAuthTokenLeaseTime"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("webservertimeout"))) {
			settings.cH("webservertimeout", connection.GetConnectionProperty("webservertimeout"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCertType"))) {
			settings.cH("SSLClientCertType", connection.GetConnectionProperty("SSLClientCertType"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCert"))) {
			settings.cH("SSLClientCert", connection.GetConnectionProperty("SSLClientCert"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCertPassword"))) {
			settings.cH("SSLClientCertPassword", connection.GetConnectionProperty("SSLClientCertPassword"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCertSubject"))) {
			settings.cH("SSLClientCertSubject", connection.GetConnectionProperty("SSLClientCertSubject"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SupportEnhancedSQL"))) {
			settings.cH("SupportEnhancedSQL", connection.GetConnectionProperty("SupportEnhancedSQL"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ReturnCatalog"))) {
			settings.cH("ReturnCatalog", connection.GetConnectionProperty("ReturnCatalog"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ReturnSchema"))) {
			settings.cH("ReturnSchema", connection.GetConnectionProperty("ReturnSchema"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("cookies"))) {
			// Cookies are split and written with indexes by ApplyCookies.
			ApplyCookies(connection.GetConnectionProperty("cookies"), settings);
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("oauthpasswordgrantmode"))) {
			// Any non-empty grant mode other than "Basic", as matched by StringUtil.Iq, selects
			// sending the credentials in post data.
			if (StringUtil.Iq(connection.GetConnectionProperty("oauthpasswordgrantmode"), "Basic")) {
				settings.cH("other_options", "useBasicAuthToGetToken");
			}
			else {
				settings.cH("other_options", "sendAuthViaPostData");
			}
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("OEMOAuthSuccess"))) {
			settings.cH("OEMOAuthSuccess", connection.GetConnectionProperty("OEMOAuthSuccess"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("OEMOAuthFailure"))) {
			settings.cH("OEMOAuthFailure", connection.GetConnectionProperty("OEMOAuthFailure"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UserAgent"))) {
			settings.cH("UserAgent", connection.GetConnectionProperty("UserAgent"));
		}
		// Forwards every property whose name starts with "intconfig" as one "name=value" entry
		// under "internalconfig#". StartsWith is case-sensitive here, so a name stored as
		// "IntConfig..." is not forwarded. The slice offset is "IntConfig".Length, which is 9, the
		// same length as the prefix being tested.
		using (SqlFunctions.ItemEnumerator2<string> names = connection.ListConnectionPropertyNames().i()) {
			while (names.MoveNext()) {
				string name = names.Current;
				if (name != null && name.StartsWith("intconfig")) {
					string configName = StringSlicer.T(name, "IntConfig".Length);
					string configValue = connection.GetConnectionProperty(name);
					if (!StringUtil.IsNullOrEmpty(configName) && !StringUtil.IsNullOrEmpty(configValue)) {
						settings.cH("internalconfig#", configName + "=" + configValue);
					}
					else {
						// Throwing here stops the method, so none of the properties copied after
						// this loop reach settings.
						throw new ProviderException("Connection Exception", "Internal config name and value cannot be empty.");
					}
				}
			}
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("RetryStatusCodes"))) {
			settings.cH("RetryStatusCodes", connection.GetConnectionProperty("RetryStatusCodes"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KeyNotFoundStatusCodes"))) {
			settings.cH("KeyNotFoundStatusCodes", connection.GetConnectionProperty("KeyNotFoundStatusCodes"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("PlatformErrors"))) {
			settings.cH("PlatformErrors", connection.GetConnectionProperty("PlatformErrors"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("customheaders"))) {
			// Custom headers are one per line. The text is passed through CH with the four
			// characters \r\n and a newline, then split on '\n' by YK, and leftover carriage
			// returns are removed from each line.
			string[] headers = StringUtil.YK(StringUtil.CH(connection.GetConnectionProperty("customheaders"), "\\r\\n", "\n"), '\n');
			for (int i = 0; i < headers.Length; i++) {
				headers[i] = headers[i].Replace("\r", "");
				int colon = headers[i].IndexOf(':');
				// A line needs a colon after position 0 and at least one character after the
				// colon. "X-Key:" and ":abc" are skipped.
				if (colon > 0 && headers[i].Length > colon + 1) {
					// Names and values go under separate "header:name#" and "header:value#" keys
					// and pair up only by the order in which they are written.
					settings.cH("header:name#", headers[i].Substring(0, colon));
					// One space after the colon is dropped. "X-Key: abc" gives name "X-Key" and
					// value "abc", and "X-Key: " gives an empty value.
					if (headers[i][colon + 1] == ' ') {
						colon++;
					}
					settings.cH("header:value#", headers[i].Substring(colon + 1));
				}
			}
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("customurlparams"))) {
			settings.cH("customurlparams", connection.GetConnectionProperty("customurlparams"));
		}
		// Builds a comma-joined list of every secret key followed by every password key. It is
		// written even when both lists are empty, in which case the value is "".
		TextBuffer sensitive = new TextBuffer();
		foreach (string key in ProviderSettings.GetSecretKeys()) {
			if (sensitive.GetLength() > 0) {
				sensitive.Append(",");
			}
			sensitive.Append(key);
		}
		foreach (string key in ProviderSettings.GetPasswordKeys()) {
			if (sensitive.GetLength() > 0) {
				sensitive.Append(",");
			}
			sensitive.Append(key);
		}
		settings.cH("sensitiveurlparams", sensitive.ToString());
		string app = connection.GetConnectionProperty("EvdeFenApp");
		// The app flags are set only when the app property matches one of the four names listed;
		// any other value, or none, leaves both keys unwritten.
		if (StringUtil.Iq(app, "CloudHub") || StringUtil.Iq(app, "DataSync") || StringUtil.Iq(app, "ArcESB") || StringUtil.Iq(app, "APIServer")) {
			settings.cH("IsEvdeFenApp", "true");
			settings.cH("EvdeFenApp", app);
		}
	}
	/// <summary>
	/// Finds the directory for streamed test data. It returns null when test-file generation is off
	/// or the stream-dir property is "ignore". An explicit non-empty directory is returned as
	/// given. Otherwise the directory is derived from where the generated test file sits under the
	/// test base path.
	/// </summary>
	private static string GetTestFileStreamDir(IDataConnection connection) {
		string testFile = connection.GetConnectionProperty("GenerateHTTPTestFile");
		if (StringUtil.IsNullOrEmpty(testFile)) {
			return null;
		}
		string streamDir = connection.GetConnectionProperty("GenerateHTTPTestFileStreamDir");
		if (StringUtil.Iq(streamDir, "ignore")) {
			return null;
		}
		if (!StringUtil.IsNullOrEmpty(streamDir)) {
			return streamDir;
		}
		// Passing an empty file name gives the base directory, version folder included, ending in
		// a backslash.
		string basePath = GetTestFilePath("");
		try {
			// The text from KY is cut at its first backslash and the leading segment is used as
			// the folder; a ProviderException from this step is swallowed and the method returns
			// null.
			string relative = StringUtil.KY(testFile, basePath);
			int slash = relative.IndexOf("\\");
			if (slash != -1) {
				string folder = StringSlicer.T(relative, 0, slash);
				// A leading ".." segment means the test file is outside the base directory, so no
				// stream directory is derived.
				if (!folder.Equals("..")) {
					return StringUtil.o(StringUtil.o(basePath, folder), "file-stream");
				}
			}
		}
		catch (ProviderException) {
		}
		return null;
	}
	/// <summary>
	/// True when either replaying or generating an HTTP test file is configured.
	/// </summary>
	public static bool HasTestFile(IDataConnection connection) {
		return !StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("HTTPTestFile")) || !StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("GenerateHTTPTestFile"));
	}
	/// <summary>
	/// Splits the cookie text on ';' and trims each part. Parts without '=' are skipped but still
	/// use up an index, so "a=1;junk;b=2" writes a at index 0 and b at index 2. The name is the
	/// text before the first '='. An '=' at the end gives an empty value, so "a=" writes "" for a.
	/// </summary>
	public static void ApplyCookies(string cookies, ConnectionProperties2 settings) {
		string[] parts = StringUtil.YK(cookies, ';');
		for (int i = 0; i < parts.Length; i++) {
			string part = parts[i].Trim();
			if (part.IndexOf('=') > -1) {
				string name = StringSlicer.T(part, 0, part.IndexOf('='));
				string value = "";
				if (part.IndexOf('=') < part.Length - 1) {
					value = StringSlicer.T(part, part.IndexOf('=') + 1);
				}
				AddCookie(settings, name, value, i);
			}
		}
	}
	/// <summary>
	/// A non-negative index writes the name and value at that index through Hj; a negative index
	/// writes them under the "#" keys. ApplyCookies always passes i, which is 0 or more, so it
	/// always takes the first branch.
	/// </summary>
	private static void AddCookie(ConnectionProperties2 settings, string name, string value, int index) {
		if (index > -1) {
			settings.Hj("cookiename", name, index);
			settings.Hj("cookievalue", value, index);
		}
		else {
			settings.cH("cookiename#", name);
			settings.cH("cookievalue#", value);
		}
	}
	/// <summary>
	/// Returns null for a null condition. Otherwise it returns every right-hand expression compared
	/// with columnName anywhere in the tree, whatever the AND/OR structure, with IN lists flattened
	/// into their items. For "a = 1 OR a IN (2, 3)" the result holds 1, 2 and 3. Only criteria with
	/// the column on the left are seen, so "1 = a" is not found.
	/// </summary>
	internal static SqlExpression[] FindColumnExpressions(SqlConditionNode condition, string columnName) {
		if (condition == null) {
			return null;
		}
		ItemList<SqlExpression> pending = new ItemList<SqlExpression>();
		pending.Add(condition);
		ItemList2<SqlExpression> found = new ItemList2<SqlExpression>();
		// Nodes are taken from index 0 and children are added afterwards, so the tree is visited
		// level by level.
		while (pending.Y() > 0) {
			SqlExpression expr = pending.TakeAt(0);
			if (expr is SqlCriteria) {
				SqlCriteria criteria = (SqlCriteria) expr;
				if (criteria.GetLeft() is SqlGeneralColumn && ((SqlColumn) criteria.GetLeft()).Equals(columnName)) {
					if (criteria.GetOperator() == ComparisonType.IN) {
						// For IN, the right side is cast to SqlExpressionList, which throws if it
						// is any other expression type.
						SqlExpression[] values = ((SqlExpressionList) criteria.GetRight()).GetExprList();
						for (int i = 0; i < values.Length; i++) {
							found.Add(values[i]);
						}
					}
					else {
						found.Add(criteria.GetRight());
					}
				}
			}
			else if (expr is SqlCondition) {
				SqlCondition cond = (SqlCondition) expr;
				pending.Add(cond.GetLeft());
				pending.Add(cond.GetRight());
			}
		}
		return found.T();
	}
	/// <summary>
	/// With like set, only LIKE criteria match; otherwise a null operator list lets a criterion
	/// with any operator match.
	/// </summary>
	public static SqlExpression FindLikeValue(SqlConditionNode condition, string columnName, bool like) {
		return FindCriteriaValue(condition, columnName, like ? new ComparisonType[] {
			 ComparisonType.LIKE }
		 : null);
	}
	/// <summary>
	/// Returns the right side of the first matching criterion, using the same level-by-level order
	/// as FindColumnExpressions, or null if there is none. When operators is given, a match on the
	/// column with a different operator is skipped and the search goes on. Criteria with the column
	/// on the right are not matched.
	/// </summary>
	public static SqlExpression FindCriteriaValue(SqlConditionNode condition, string columnName, ComparisonType[] operators) {
		if (condition == null) {
			return null;
		}
		ItemList<SqlExpression> pending = new ItemList<SqlExpression>();
		pending.Add(condition);
		while (pending.Y() > 0) {
			SqlExpression expr = pending.TakeAt(0);
			if (expr is SqlCriteria) {
				SqlCriteria criteria = (SqlCriteria) expr;
				if (criteria.GetLeft() is SqlGeneralColumn && ((SqlColumn) criteria.GetLeft()).Equals(columnName)) {
					if (operators != null) {
						ComparisonType[] ops = operators;
						for (int i = 0; i < ops.Length; i++) {
							ComparisonType op = ops[i];
							if (criteria.GetOperator() == op) {
								return criteria.GetRight();
							}
						}
					}
					else {
						return criteria.GetRight();
					}
				}
			}
			else if (expr is SqlCondition) {
				SqlCondition cond = (SqlCondition) expr;
				pending.Add(cond.GetLeft());
				pending.Add(cond.GetRight());
			}
		}
		return null;
	}
	/// <summary>
	/// Returns null when parameters is null. A leading '@' on the expression's parameter name is
	/// skipped when the name is longer than one character, while the parameter's own name is always
	/// compared from offset 0. A lone "@" is compared as is.
	/// </summary>
	public static QueryParameter FindMatchingParameter(QueryParameterCollection parameters, SqlValueExpression expression) {
		for (int count = parameters == null ? 0 : parameters.Size(), i = 0; i < count; i++) {
			QueryParameter parameter = parameters.Get(i);
			string name = expression.GetParameterName();
			if (1 < name.Length && '@' == name[0]) {
				if (StringUtil.C(name, 1, parameter.GetName(), 0)) {
					return parameter;
				}
			}
			else {
				if (StringUtil.C(name, 0, parameter.GetName(), 0)) {
					return parameter;
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Replaces each parameter placeholder in the parsed statement with a SqlValue built from the
	/// matching parameter's type and original value. Names match with any leading '@' ignored on
	/// both sides. A placeholder with no matching parameter throws and names the placeholder. A
	/// null parser, statement or parameter list binds nothing.
	/// </summary>
	public static void BindParameters(SqlParser parser, QueryParameterCollection parameters, SourceDataTimeFormats formats) {
		if (parser != null && parser.GetStatement() != null) {
			SqlCollection<SqlValueExpression> list = parser.GetStatement().GetParameterList();
			if (list != null) {
				foreach (SqlValueExpression expr in list) {
					if (expr.IsParameter()) {
						QueryParameter parameter = FindParameterByName(parameters, expr.GetParameterName());
						if (parameter == null) {
							throw new ProviderException("EvdeFenStatement", ErrorFactory.a("Unable to bind the parameter: {0}.", expr.GetParameterName()));
						}
						expr.UpdateValue(new SqlValue(parameter.GetDataType(), parameter.GetOriginalValue(), formats));
					}
				}
			}
		}
	}
	public static void LogPageSuccess(ProviderConnection connection, string nextPage, long count, long start) {
		TextBuffer message = new TextBuffer();
		// The elapsed figure is Clock.Y() minus start, so start must come from the same Clock.Y()
		// call.
		message.Append(MessageCatalog.Format("Page successful: {0} results ({1} ms)", count, Clock.Y() - start));
		if (nextPage != null) {
			// The next-page token is passed through StringUtil.ix before it is logged.
			message.Append(" ").Append(MessageCatalog.Format("NextPage: [{0}]", StringUtil.ix(nextPage)));
		}
		connection.LogEvent(2, LogEntry2.ExecPage, message.ToString());
	}
	public static void LogExecutingQuery(IConnectionHost host, string query, int behavior) {
		// Returns before building the message when the host has no logger.
		if (host.GetLogger() == null) {
			return;
		}
		TextBuffer message = new TextBuffer();
		message.Append(MessageCatalog.Format("Executing query: [{0}]", query));
		// The three mode checks are exclusive: when HasFlag2 holds, the other two are never
		// tested, so at most one mode is logged.
		if (FlagTests.HasFlag2(behavior)) {
			message.Append(" ").Append(MessageCatalog.Format("Mode: [Schema Only]"));
		}
		else {
			if (FlagTests.HasFlag4(behavior)) {
				message.Append(" ").Append(MessageCatalog.Format("Mode: [Key Info]"));
			}
			else {
				if (FlagTests.HasFlag8(behavior)) {
					message.Append(" ").Append(MessageCatalog.Format("Mode: [Single Row]"));
				}
			}
		}
		host.LogEvent(2, LogEntry2.ExecParsed, message.ToString());
	}
	/// <summary>
	/// Logs the executed query text and mode the same way LogExecutingQuery does, then adds the
	/// outcome.
	/// </summary>
	public static void LogExecutedQuery(IConnectionHost host, SqlParser parser, int behavior, long count, long start) {
		if (host.GetLogger() == null) {
			return;
		}
		TextBuffer message = new TextBuffer();
		message.Append(MessageCatalog.Format("Executed query: [{0}]", GetQueryText(parser)));
		if (FlagTests.HasFlag2(behavior)) {
			message.Append(" ").Append(MessageCatalog.Format("Mode: [Schema Only]"));
		}
		else {
			if (FlagTests.HasFlag4(behavior)) {
				message.Append(" ").Append(MessageCatalog.Format("Mode: [Key Info]"));
			}
			else {
				if (FlagTests.HasFlag8(behavior)) {
					message.Append(" ").Append(MessageCatalog.Format("Mode: [Single Row]"));
				}
			}
		}
		// A result count is logged only for SELECT statements with a count of 0 or more. Other
		// statements, or a count such as -1, log only the elapsed time.
		if (parser.GetSelect() != null && count >= 0) {
			message.Append(" ").Append(MessageCatalog.Format("Success: {0} results ({1} ms)", count, Clock.Y() - start));
		}
		else {
			message.Append(" ").Append(MessageCatalog.Format("Success: ({0} ms)", Clock.Y() - start));
		}
		host.LogEvent(2, LogEntry2.ExecMessage, message.ToString());
	}
	/// <summary>
	/// Prefers the original SQL text and falls back to rendering the parsed statement. The result
	/// can still be null or empty when neither is available.
	/// </summary>
	public static string GetQueryText(SqlParser parser) {
		string text = parser.GetOriginal();
		if (StringUtil.IsNullOrEmpty(text) && parser.GetStatement() != null) {
			text = parser.GetStatement().ToString();
		}
		return text;
	}
	public static QueryParameter FindParameterByName(QueryParameterCollection parameters, string name) {
		for (int i = 0; i < parameters.Size(); i++) {
			QueryParameter parameter = parameters.Get(i);
			if (parameter != null) {
				int nameOffset = name.StartsWith("@") ? 1 : 0;
				string parameterName = parameter.GetName();
				int parameterOffset = parameterName.StartsWith("@") ? 1 : 0;
				if (StringUtil.C(name, nameOffset, parameterName, parameterOffset)) {
					return parameter;
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Sums the UTF-16 code units and returns the total as decimal text: "ab" gives 97 + 98 =
	/// "195". A long keeps the sum from overflowing for any string length. Reordered strings give
	/// the same sum, as "ab" and "ba" do.
	/// </summary>
	public static string SumCharCodes(string text) {
		long sum = 0;
		for (int i = 0; i < text.Length; i++) {
			char c = text[i];
			sum += (int) c;
		}
		return (string) "" + sum;
	}
	/// <summary>
	/// Builds a name from the formula's parts. A name of up to 15 characters is kept as built; a
	/// longer one becomes "rsbexpr" plus SumCharCodes of the built name. Two long names that are
	/// anagrams therefore produce the same result.
	/// </summary>
	public static string GetFormulaColumnName(SqlFormulaColumn column) {
		TextBuffer buffer = new TextBuffer();
		AppendFormulaParts(column, buffer);
		string name = buffer.ToString();
		if (15 < name.Length) {
			name = "rsbexpr" + SumCharCodes(name);
		}
		return name;
	}
	/// <summary>
	/// Appends the formula name, then "_" and the escaped text of each argument, recursing into
	/// nested formulas. A nested formula adds its own leading "_" because the buffer is no longer
	/// empty by then. Wildcard arguments add nothing. An argument whose evaluation throws
	/// contributes "_" plus the escaped empty string.
	/// </summary>
	private static void AppendFormulaParts(SqlFormulaColumn column, TextBuffer buffer) {
		if (buffer.GetLength() > 0) {
			buffer.Append("_");
		}
		buffer.Append(column.GetColumnName());
		foreach (SqlExpression parameter in column.GetParameters()) {
			if (parameter is SqlFormulaColumn) {
				AppendFormulaParts((SqlFormulaColumn) parameter, buffer);
			}
			else if (!(parameter is SqlWildcardColumn)) {
				string value = "";
				if (parameter is SqlColumn) {
					value = ((SqlColumn) parameter).GetColumnName();
				}
				else {
					try {
						value = parameter.Evaluate().GetValueAsString("");
					}
					catch (Exception) {
					}
				}
				buffer.Append("_" + EscapeIdentifier(value));
			}
		}
	}
	/// <summary>
	/// Every argument text goes through StringUtil.aO before it is appended to a formula name.
	/// </summary>
	private static string EscapeIdentifier(string value) {
		return StringUtil.aO(value);
	}
	/// <summary>
	/// True only for boxed primitive numeric types and decimal. Null, char, bool and numeric
	/// strings such as "5" all give false.
	/// </summary>
	public static bool IsNumeric(object value) {
		return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal;
	}
	/// <summary>
	/// Int32.Parse follows the current culture and rejects decimals and out-of-range values.
	/// "12.5", "3000000000" and null all end up as a ProviderException that names the value and
	/// wraps the original exception.
	/// </summary>
	public static int ParseInt(string value) {
		try {
			return System.Int32.Parse(value);
		}
		catch (Exception ex) {
			throw new ProviderException("mirorel:parseint", ErrorFactory.a("The value {0} is not a valid integer.", value), ex);
		}
	}
	/// <summary>
	/// Codes not listed fall through to STRING, so the explicit STRING cases and the default give
	/// the same result.
	/// </summary>
	public static SqlValueType ToSqlValueType(int code) {
		switch (code) {
		case 5:
		case 6:
		case 17:
			return SqlValueType.DATETIME;
		case 3:
			return SqlValueType.BOOLEAN;
		case 2:
		case 7:
		case 8:
		case 10:
		case 12:
		case 11:
		case 15:
			return SqlValueType.NUMBER;
		case 13:
		case 16:
		case 1:
			return SqlValueType.STRING;
		}
		return SqlValueType.STRING;
	}
	/// <summary>
	/// Removes from the SELECT list every column whose name already appears in columns, matched
	/// with StringUtil.Iq. The query is returned unchanged when columns is null, the statement is
	/// not a SELECT, it selects *, it has no column list, or nothing was removed. Otherwise the
	/// parser is cloned and only the clone's column list changes, and the new query carries the old
	/// command type, ids and settings.
	/// </summary>
	public static SQLQuery RemoveKnownColumns(SQLQuery query, ColumnInfoCollection columns) {
		if (columns != null) {
			SqlParser parser = query.GetQuery();
			if (parser.GetSelect() != null && !parser.GetSelect().IsAsteriskQuery() && parser.GetSelect().GetColumns() != null) {
				SqlCollection<SqlColumn> selected = parser.GetSelect().GetColumns();
				SqlCollection<SqlColumn> remaining = new SqlCollection<SqlColumn>();
				foreach (SqlColumn column in selected) {
					bool known = false;
					for (int i = 0; i < columns.Y(); i++) {
						if (StringUtil.Iq(columns.GetColumn(i).GetColumnName(), column.GetColumnName())) {
							known = true;
							break;
						}
					}
					if (!known) {
						remaining.Add(column);
					}
				}
				// If every selected column is known, remaining is empty and the clone is given an
				// empty column list.
				if (selected.Size() != remaining.Size()) {
					SqlParser copy = (SqlParser) parser.Clone();
					copy.GetSelect().SetColumns(remaining);
					SQLQuery result = new SQLQuery(copy, query.GetCommandType(), query.GetQueryId(), query.GetBatchId());
					result.SetSettings(query.GetSettings());
					return result;
				}
			}
		}
		return query;
	}
	/// <summary>
	/// Codes not listed fall back to DbType.String. Code 16 gives STRING in ToSqlValueType and
	/// reaches this default here.
	/// </summary>
	public static DbType ToDbTypeFromCode(int code) {
		switch (code) {
		case 3:
			return DbType.Boolean;
		case 7:
			return DbType.Decimal;
		case 8:
		case 15:
			return DbType.Double;
		case 2:
		case 10:
			return DbType.Int16;
		case 11:
			return DbType.Int32;
		case 12:
			return DbType.Int64;
		case 5:
			return DbType.Date;
		case 6:
			return DbType.DateTime;
		case 17:
			return DbType.Time;
		case 1:
			return DbType.Binary;
		case 13:
			return DbType.Object;
		}
		return DbType.String;
	}
	/// <summary>
	/// Any exception from GetColumns is wrapped in a ProviderException carrying StringUtil.sw's
	/// text. A null or empty result is also an error, so callers never receive an empty array.
	/// </summary>
	public static EvdeFen.Sql.ColumnInfo[] ListColumns(IDataConnection connection, string catalog, string schema, string table) {
		EvdeFen.Sql.ColumnInfo[] columns = null;
		try {
			columns = connection.GetColumns(catalog, schema, table);
		}
		catch (Exception ex) {
			throw new ProviderException("ListColumns", StringUtil.sw(ex), ex);
		}
		if (columns == null || columns.Length == 0) {
			throw ErrorFactory.Y("ListColumns", "A table could not be found that matches {0}.", table);
		}
		return columns;
	}
	public static ColumnInfoCollection GetTableColumns(CacheContext context, string table) {
		return GetTableColumnsFromContext(context, null, null, table);
	}
	public static ColumnInfoCollection GetTableColumnsFromContext(CacheContext context, string catalog, string schema, string table) {
		// The context's "connection" entry is cast to ProviderConnection, which throws if it holds
		// any other connection type.
		return CreateColumnSet((IDataConnection) (ProviderConnection) context.dH("connection"), catalog, schema, table);
	}
	public static ColumnInfoCollection GetTableColumnsByName(IDataConnection connection, string table) {
		return CreateColumnSet(connection, null, null, table);
	}
	public static ColumnInfoCollection CreateColumnSet(IDataConnection connection, string catalog, string schema, string table) {
		return new ColumnInfoCollection(ListColumns(connection, catalog, schema, table));
	}
	public static TableInfo GetTableInfo(IDataConnection connection, string table, bool includeViews) {
		return ListTableInfo(connection, null, null, table, includeViews, false);
	}
	/// <summary>
	/// Returns the one TableInfo whose name matches table, throwing when none matches. For a
	/// ProviderConnection, views come back through ListAllTables in the same collection, and hidden
	/// entries are removed unless includeHidden is set. For other connections, tables and views are
	/// fetched separately, includeHidden is not used, and fetch errors are wrapped.
	/// </summary>
	public static TableInfo ListTableInfo(IDataConnection connection, string catalog, string schema, string table, bool includeViews, bool includeHidden) {
		TableInfoCollection tables = new TableInfoCollection();
		TableInfoCollection views = new TableInfoCollection();
		if (connection is ProviderConnection) {
			ProviderConnection provider = (ProviderConnection) connection;
			if (includeViews) {
				tables = provider.ListAllTables(catalog, schema, table, true);
				if (!includeHidden) {
					tables.Filter(1001, "");
				}
			}
			else {
				tables = provider.ListTables(catalog, schema, table);
				if (!includeHidden) {
					tables.Filter(1001, "");
				}
			}
		}
		else {
			try {
				tables = new TableInfoCollection(connection.GetTables(catalog, schema, table));
				views = includeViews ? new TableInfoCollection(connection.GetViews(catalog, schema, table)) : new TableInfoCollection();
			}
			catch (Exception ex) {
				throw new ProviderException("ListTables", StringUtil.sw(ex), ex);
			}
		}
		// A name found only among views counts as found only when includeViews is set.
		if (!tables.ContainsKey(table)) {
			if (!includeViews || !views.ContainsKey(table)) {
				throw ErrorFactory.Y("ListTables", "A table could not be found that matches {0}.", table);
			}
		}
		// This check can only fire on the non-provider path, because the provider path leaves
		// views empty.
		if (tables.ContainsKey(table) && views.ContainsKey(table)) {
			throw ErrorFactory.Y("ListTables", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", table);
		}
		if (tables.ContainsKey(table)) {
			return tables.GetByName(table);
		}
		return views.GetByName(table);
	}
	public static EvdeFen.Sql.ColumnInfo FindColumnInfo(string columnName, ColumnInfoCollection columns) {
		return FindColumnInfoInTable(null, columnName, columns);
	}
	/// <summary>
	/// Returns null when columns is null or empty. It first looks up the column by table and name;
	/// when that gives index -1 it falls back to a lookup by column name alone. Any exception from
	/// either lookup becomes an "Unrecognized column" error, with the table shown as tableName or,
	/// when that is null, as StringUtil.II combines it with the first item in columns.
	/// </summary>
	public static EvdeFen.Sql.ColumnInfo FindColumnInfoInTable(string tableName, string columnName, ColumnInfoCollection columns) {
		EvdeFen.Sql.ColumnInfo column = null;
		if (columns != null && !columns.IsEmpty()) {
			try {
				int index = columns.IndexOfColumn(tableName, null, columnName, null);
				if (-1 < index) {
					column = columns.GetColumn(index);
				}
				if (column == null) {
					column = columns.GetColumnByName(columnName);
				}
			}
			catch (Exception) {
				throw ErrorFactory.Y("SQLParser", "Unrecognized column [{0}] in query for table [{1}].", columnName, StringUtil.II(tableName, columns.GetItem(0)));
			}
		}
		return column;
	}
	/// <summary>
	/// Always marks the descriptor as a Column, even when no column info is found; the info and
	/// name are set only when a match exists. The name is the column's extra info under nameKey
	/// when both are non-empty, and the column's own name otherwise.
	/// </summary>
	public static IColumnDescriptor AddColumnToBuilder(SqlGeneralColumn column, IColumnDescriptor descriptor, ColumnInfoCollection columns, string nameKey) {
		descriptor.SetColumnType(ProviderHelpers.DataKind.Column);
		EvdeFen.Sql.ColumnInfo info;
		SqlTable table = column.GetTable();
		if (table != null) {
			info = FindColumnInfoInTable(table.GetName(), column.GetColumnName(), columns);
		}
		else {
			info = FindColumnInfo(column.GetColumnName(), columns);
		}
		if (info != null) {
			descriptor.SetColumnInfo(info);
			string name = !StringUtil.IsNullOrEmpty(nameKey) ? info.GetExtraInfo(nameKey) : "";
			if (StringUtil.IsNullOrEmpty(name)) {
				name = info.GetColumnName();
			}
			descriptor.SetColumnName(name);
		}
		return descriptor;
	}
	/// <summary>
	/// The STRING test stands apart from the chain below, but no other type test matches a string,
	/// so a string value stays String.
	/// </summary>
	public static IColumnDescriptor AddValueToBuilder(SqlValueExpression expression, IColumnDescriptor descriptor) {
		// Value types outside string, datetime, number, boolean and null leave the descriptor's
		// type as it was.
		SqlValue value = expression.Evaluate();
		if (value.GetValueType() == SqlValueType.STRING) {
			descriptor.SetColumnType(ProviderHelpers.DataKind.String);
		}
		if (value.GetValueType() == SqlValueType.DATETIME) {
			descriptor.SetColumnType(ProviderHelpers.DataKind.DateTime);
		}
		else {
			if (value.GetValueType() == SqlValueType.NUMBER) {
				descriptor.SetColumnType(ProviderHelpers.DataKind.Number);
			}
			else {
				if (value.GetValueType() == SqlValueType.BOOLEAN) {
					descriptor.SetColumnType(ProviderHelpers.DataKind.Boolean);
				}
			}
		}
		// The descriptor name is the literal's text. A NULL literal then overrides both the type
		// and the name.
		descriptor.SetColumnName(value.GetValueAsString(null));
		if (value.GetValueType() == SqlValueType.NULL) {
			descriptor.SetColumnType(ProviderHelpers.DataKind.Null);
			descriptor.SetColumnName(null);
		}
		return descriptor;
	}
	/// <summary>
	/// Items whose evaluation throws are dropped, so the value list can be shorter than the IN
	/// list.
	/// </summary>
	public static IColumnDescriptor AddListToBuilder(SqlExpressionList list, IColumnDescriptor descriptor) {
		ItemList2<string> values = new ItemList2<string>();
		foreach (SqlExpression expr in list.GetExprList()) {
			try {
				values.Add(expr.Evaluate().GetValueAsString(""));
			}
			catch (Exception) {
			}
		}
		descriptor.SetColumnValues(values);
		descriptor.SetColumnType(ProviderHelpers.DataKind.List);
		return descriptor;
	}
	/// <summary>
	/// Handles three shapes: column against value, column against list, and value against column.
	/// The last is stored with the column in left and the operator mirrored, so "5 &lt; a" is
	/// recorded as "a &gt; 5". Any other shape leaves both descriptors untouched. The result is
	/// whether neither descriptor's type is Unknown afterwards.
	/// </summary>
	public static bool TryAddCriteria(SqlCriteria criteria, IColumnDescriptor left, IColumnDescriptor right, ColumnInfoCollection columns, ref ComparisonType op, string nameKey) {
		if (criteria.GetLeft() is SqlGeneralColumn && criteria.GetRight() is SqlValueExpression) {
			AddColumnToBuilder((SqlGeneralColumn) criteria.GetLeft(), left, columns, nameKey);
			AddValueToBuilder((SqlValueExpression) criteria.GetRight(), right);
		}
		else {
			if (criteria.GetLeft() is SqlGeneralColumn && criteria.GetRight() is SqlExpressionList) {
				AddColumnToBuilder((SqlGeneralColumn) criteria.GetLeft(), left, columns, nameKey);
				AddListToBuilder((SqlExpressionList) criteria.GetRight(), right);
			}
			else {
				if (criteria.GetRight() is SqlGeneralColumn && criteria.GetLeft() is SqlValueExpression) {
					AddColumnToBuilder((SqlGeneralColumn) criteria.GetRight(), left, columns, nameKey);
					AddValueToBuilder((SqlValueExpression) criteria.GetLeft(), right);
					ReverseComparison(ref op);
				}
			}
		}
		return left.GetColumnType() != ProviderHelpers.DataKind.Unknown && right.GetColumnType() != ProviderHelpers.DataKind.Unknown;
	}
	/// <summary>
	/// Mirrors only the four ordered comparisons. EQUAL, LIKE, IN and every other operator are left
	/// unchanged.
	/// </summary>
	public static void ReverseComparison(ref ComparisonType op) {
		if (op == ComparisonType.BIGGER) {
			op = ComparisonType.SMALLER;
		}
		else if (op == ComparisonType.SMALLER) {
			op = ComparisonType.BIGGER;
		}
		else if (op == ComparisonType.BIGGER_EQUAL) {
			op = ComparisonType.SMALLER_EQUAL;
		}
		else if (op == ComparisonType.SMALLER_EQUAL) {
			op = ComparisonType.BIGGER_EQUAL;
		}
	}
	/// <summary>
	/// Recurses through every condition node, whatever its logic operator, and collects the values
	/// of IN criteria with columnName on the left and a list on the right. Only plain value items
	/// are taken, null values are skipped, and each stored value has gone through EscapeQuotes.
	/// </summary>
	public static void CollectInValues(SqlExpression expression, ItemList2<string> values, string columnName) {
		if (expression is SqlCondition) {
			SqlCondition cond = (SqlCondition) expression;
			CollectInValues(cond.GetLeft(), values, columnName);
			CollectInValues(cond.GetRight(), values, columnName);
		}
		else {
			if (expression is SqlCriteria) {
				SqlCriteria criteria = (SqlCriteria) expression;
				if (criteria.GetLeft() is SqlGeneralColumn && StringUtil.Iq(((SqlGeneralColumn) criteria.GetLeft()).GetColumnName(), columnName) && criteria.GetRight() is SqlExpressionList && criteria.GetOperator() == ComparisonType.IN) {
					foreach (SqlExpression item in ((SqlExpressionList) criteria.GetRight()).GetExprList()) {
						if (item is SqlValueExpression) {
							string value = ((SqlValueExpression) item).Evaluate().GetValueAsString(null);
							if (value != null && !values.Contains(value)) {
								values.Add(EscapeQuotes(value));
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Name-only search: the internal-name path in the core is not used.
	/// </summary>
	public static string FindEqualityValue(SqlExpression expression, string columnName) {
		return FindEqualityValueCore(expression, null, columnName, null);
	}
	/// <summary>
	/// Looks for an equality between the named column and a literal, with the column on either
	/// side. It descends only through AND nodes, searching the left side first, so an equality
	/// under an OR is never returned. Returns the literal as text, or null.
	/// </summary>
	private static string FindEqualityValueCore(SqlExpression expression, ColumnInfoCollection columns, string columnName, string internalName) {
		string result = null;
		if (expression == null) {
			return result;
		}
		if (expression is SqlCondition) {
			SqlCondition cond = (SqlCondition) expression;
			if (cond.GetLogicOp() == SqlLogicalOperator.And) {
				result = FindEqualityValueCore(cond.GetLeft(), columns, columnName, internalName);
				if (result == null) {
					result = FindEqualityValueCore(cond.GetRight(), columns, columnName, internalName);
				}
			}
		}
		else {
			if (expression is SqlCriteria) {
				SqlCriteria criteria = (SqlCriteria) expression;
				if (criteria.GetOperator() == ComparisonType.EQUAL) {
					bool columnLeft = criteria.GetLeft() is SqlGeneralColumn && criteria.GetRight() is SqlValueExpression;
					bool columnRight = criteria.GetRight() is SqlGeneralColumn && criteria.GetLeft() is SqlValueExpression;
					if (columnLeft | columnRight) {
						string name, value;
						if (columnLeft) {
							name = ((SqlGeneralColumn) criteria.GetLeft()).GetColumnName();
							value = ((SqlValueExpression) criteria.GetRight()).Evaluate().GetValueAsString(null);
						}
						else {
							name = ((SqlGeneralColumn) criteria.GetRight()).GetColumnName();
							value = ((SqlValueExpression) criteria.GetLeft()).Evaluate().GetValueAsString(null);
						}
						bool matches = StringUtil.Iq(name, columnName);
						// When both columns and internalName are given, a match is decided by the
						// column's "other:internalname" extra info instead of its name. A lookup
						// that throws ProviderException counts as no match.
						if (columns != null && internalName != null) {
							try {
								matches = StringUtil.Iq(columns.GetColumnByName(name).GetExtraInfo("other:internalname"), internalName);
							}
							catch (ProviderException) {
								matches = false;
							}
						}
						if (matches) {
							result = value;
						}
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// True for INSERT, UPDATE, DELETE or UPSERT statements that take a SELECT as their source;
	/// false for everything else, including plain SELECTs.
	/// </summary>
	public static bool HasSelectClause(SqlStatement statement) {
		if (statement is SqlInsertStatement && ((SqlInsertStatement) statement).GetSelect() != null) {
			return true;
		}
		if (statement is SqlUpdateStatement && ((SqlUpdateStatement) statement).GetSelect() != null) {
			return true;
		}
		if (statement is SqlDeleteStatement && ((SqlDeleteStatement) statement).GetSelect() != null) {
			return true;
		}
		if (statement is SqlUpsertStatement && ((SqlUpsertStatement) statement).GetSelect() != null) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// A query counts as a stored procedure when the parser says so, or when no statement was
	/// parsed and the query is not pass-through.
	/// </summary>
	public static bool IsStoredProcedureQuery(SQLQuery query, ProviderConnection connection) {
		bool passThrough = IsPassThroughQuery(connection, query);
		bool storedProcedure = query.GetQuery().IsStoredProcedure();
		if (!storedProcedure) {
			storedProcedure = !passThrough && query.GetQuery().GetStatement() == null;
		}
		return storedProcedure;
	}
	/// <summary>
	/// Requires command type 1, plus either a connection-wide pass-through setting or a parsed
	/// pass-through statement.
	/// </summary>
	public static bool IsPassThroughQuery(ProviderConnection connection, SQLQuery query) {
		return query.GetCommandType() == 1 && (connection.IsQueryPassthrough() || query.GetQuery().GetStatement() is SqlPassThroughStatement);
	}
	/// <summary>
	/// Combines the connection's ReplicateTimeCheckColumns value, with null turned into "", and the
	/// configured defaults joined with ",". The defaults come from the provider connection's list
	/// option, or from application config for other connections, with a one-item list holding "" as
	/// the fallback.
	/// </summary>
	public static string[] GetReplicationTimeCheckColumns(IDataConnection connection, SqlTable table, EvdeFen.Sql.ILogger logger) {
		string configured = StringUtil.II(connection.GetConnectionProperty("ReplicateTimeCheckColumns"), "");
		string defaults = StringUtil.Ya(",", connection is ProviderConnection ? ((ProviderConnection) connection).GetListOption(DbOptions.ReplicationTimeCheckColumns, new string[] {
			 "" }
		) : AppConfig.l.GetConfigAsStringArray(DbOptions.ReplicationTimeCheckColumns, new string[] {
			 "" }
		));
		return GetReplicationColumns(connection, table, logger, configured, defaults);
	}
	/// <summary>
	/// A table without its own catalog or schema inherits the connection's. Configured columns come
	/// before defaults in the result.
	/// </summary>
	public static string[] GetReplicationColumns(IDataConnection connection, SqlTable table, EvdeFen.Sql.ILogger logger, string configured, string defaults) {
		string catalog = table.GetCatalog();
		if (catalog == null) {
			catalog = connection.GetCatalogName();
		}
		string schema = table.GetSchema();
		if (schema == null) {
			schema = connection.GetSchemaName();
		}
		string name = table.GetName();
		ItemList2<string> result = new ItemList2<string>();
		try {
			ItemList2<string> configuredColumns = ParseColumnList(configured, catalog, schema, name, ',');
			ItemList2<string> defaultColumns = ParseColumnList(defaults, catalog, schema, name, ',');
			// Both lists are parsed before either is added, so a failure in either one leaves the
			// result empty; the failure is only logged as a warning.
			result.Y(configuredColumns);
			result.Y(defaultColumns);
		}
		catch (Exception ex) {
			if (logger != null) {
				logger.Log(2, LogEntry2.MetaSchema, MessageCatalog.Format("Warning: {0}", StringUtil.sw(ex)));
			}
		}
		return result.T(typeof(string));
	}
	/// <summary>
	/// Each entry is either a bare column name or a table=columns pair, and quoted keys are
	/// allowed. Table keys are normalized through SqlBuilder and StringUtil.av so they can be
	/// compared with the target table. The target is tried as catalog.schema.table, then
	/// schema.table, then table alone. A match returns that entry's columns split on ';' and leaves
	/// out the bare names; with no match, only the bare names are returned.
	/// </summary>
	public static ItemList2<string> ParseColumnList(string value, string catalog, string schema, string table, char separator) {
		ConnectionStringParser parser = new ConnectionStringParser(value);
		parser.SetAllowQuotedKeys(true);
		parser.SetSeparator(separator);
		ProviderInfo2 pair = parser.ReadPair();
		ItemList2<string> plain = new ItemList2<string>();
		ColumnIndex byTable = new ColumnIndex();
		SqlBuilder builder = SqlBuilder.CreateBuilder();
		while (pair != null) {
			if (pair.Location == null) {
				plain.Add(pair.Name);
			}
			else {
				SqlTable parsed = TableNameParser.V(new SqlTokenizer(pair.Name));
				string tableKey = StringUtil.av(builder.BuildTable(new SqlTable(parsed.GetCatalog(), parsed.GetSchema(), parsed.GetName())));
				byTable.Y(tableKey, pair.Location);
			}
			pair = parser.ReadPair();
		}
		string key = StringUtil.av(builder.BuildTable(new SqlTable(catalog, schema, table)));
		bool found = false;
		if (byTable.ContainsKey((object) key)) {
			found = true;
		}
		if (!found) {
			key = StringUtil.av(builder.BuildTable(new SqlTable((string)null, schema, table)));
			if (byTable.ContainsKey((object) key)) {
				found = true;
			}
		}
		if (!found) {
			key = StringUtil.av(builder.BuildTable(new SqlTable(table)));
			if (byTable.ContainsKey((object) key)) {
				found = true;
			}
		}
		if (found) {
			ItemList2<string> result = new ItemList2<string>();
			string columns = (string) byTable.T(key);
			// A column list without ';' is returned as a single item.
			if (columns.Contains(";")) {
				string[] parts = StringUtil.Cr(columns, true, ";");
				if (parts != null) {
					for (int i = 0; i < parts.Length; i++) {
						result.Add(parts[i]);
					}
				}
			}
			else {
				result.Add(columns);
			}
			return result;
		}
		return plain;
	}
	/// <summary>
	/// Null, empty and unrecognized names return defaultValue. Names are checked in the order
	/// written, and the first keyword that equals name decides the flag returned.
	/// </summary>
	public static uint ParseTypeCode(string name, uint defaultValue) {
		if (StringUtil.IsNullOrEmpty(name)) {
			return defaultValue;
		}
		if (OperationNames.AllKeyword.Equals(name)) {
			return OperationNames.AllMask;
		}
		if (OperationNames.DdlKeyword.Equals(name)) {
			return OperationNames.DdlFlag;
		}
		if (OperationNames.InsertKeyword.Equals(name)) {
			return OperationNames.InsertFlag;
		}
		if (OperationNames.UpdateKeyword.Equals(name)) {
			return OperationNames.UpdateFlag;
		}
		if (OperationNames.UpsertKeyword.Equals(name)) {
			return OperationNames.DeleteFlag;
		}
		if (OperationNames.DeleteKeyword.Equals(name)) {
			return OperationNames.ExecuteFlag;
		}
		if (OperationNames.ExecuteKeyword.Equals(name)) {
			return OperationNames.ReplicateFlag;
		}
		if (OperationNames.ReplicateKeyword.Equals(name)) {
			return OperationNames.CacheFlag;
		}
		if (OperationNames.CacheKeyword.Equals(name)) {
			return OperationNames.SysConnectionPropsFlag;
		}
		if (OperationNames.SysConnectionPropsKeyword.Equals(name)) {
			return OperationNames.SelectIntoFlag;
		}
		if (OperationNames.SelectIntoKeyword.Equals(name)) {
			return OperationNames.LoggingToFileFlag;
		}
		if (OperationNames.LoggingToFileKeyword.Equals(name)) {
			return OperationNames.CreateSchemaFlag;
		}
		if (OperationNames.CreateSchemaKeyword.Equals(name)) {
			return OperationNames.LocalViewDdlFlag;
		}
		if (OperationNames.LocalViewDdlKeyword.Equals(name)) {
			return OperationNames.DiskIoFlag;
		}
		if (OperationNames.DiskIoKeyword.Equals(name)) {
			return OperationNames.ReservedFlag;
		}
		return defaultValue;
	}
	public static bool IsViewTable(CacheContext context) {
		return HasTableType(context, "VIEW");
	}
	/// <summary>
	/// A context with no TableType values accepts every table type. Otherwise the method is true
	/// only when one of the listed values matches tableType.
	/// </summary>
	public static bool HasTableType(CacheContext context, string tableType) {
		bool found = false;
		int count = context.dX("TableType");
		if (count > 0) {
			for (int i = 0; i < count; i++) {
				string value = context.WF("TableType", i);
				if (StringUtil.Iq(tableType, value)) {
					found = true;
					break;
				}
			}
		}
		else {
			found = true;
		}
		return found;
	}
	/// <summary>
	/// Builds one index entry per key column, with retry on and batching and tracing off for the
	/// column fetch. GetIndexName uses "PRIMARYKEY" for every key column, so all keys of a table
	/// share one index name. Positions count from 0 in column order. Key columns Id and Region on
	/// table T both go under "T_PRIMARYKEY_INDEX", at positions 0 and 1.
	/// </summary>
	public static IndexInfo[] GetPrimaryKeyIndexes(ProviderConnection connection, string catalog, string schema, string table) {
		ExecFlags flags = new ExecFlags();
		flags.Retry = true;
		flags.Batch = false;
		flags.Trace = false;
		EvdeFen.Sql.ColumnInfo[] columns = connection.GetColumnInfos(catalog, schema, table, flags);
		IndexInfoCollection indexes = new IndexInfoCollection();
		KeyValueMap<string, int> positions = new KeyValueMap<string, int>();
		for (int i = 0; i < columns.Length; i++) {
			EvdeFen.Sql.ColumnInfo column = columns[i];
			if (column.GetIsKey()) {
				int position;
				string indexName = GetIndexName(column);
				if (positions.ContainsKey((object) indexName)) {
					// The position is the one last stored for this index name plus one.
					position = positions.J(indexName) + 1;
				}
				else {
					position = 0;
				}
				positions.x(indexName, position);
				indexes.Append(new IndexInfo(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), indexName, column.GetColumnName(), true, true, 3, "A", position, null));
			}
		}
		return indexes.GetAll();
	}
	/// <summary>
	/// Includes custom headers.
	/// </summary>
	public static HttpRequestConfig CreateHttpSettings(ProviderConnection connection) {
		return BuildHttpSettings(connection, true);
	}
	/// <summary>
	/// Builds the HTTP request configuration from connection properties. Many values are passed
	/// through unchecked, so an unset property hands null to its setter. Several properties are
	/// read here and in ApplyConnectionProperties, and the two must be kept in step. An empty
	/// "intconfig" entry throws before the configuration is returned.
	/// </summary>
	public static HttpRequestConfig BuildHttpSettings(ProviderConnection connection, bool includeHeaders) {
		HttpRequestConfig settings = new HttpRequestConfig();
		settings.SetAllowCompression(StringUtil.Id(connection.GetConnectionProperty("UseHTTPKeepAlive"), true));
		string url = connection.GetConnectionProperty("url");
		if (!StringUtil.IsNullOrEmpty(url)) {
			if (!url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://")) {
				throw UrlValidator.CreateResult("HttpException", UrlValidator.InvalidUrlMessage);
			}
			settings.SetUrl(url);
		}
		settings.SetConnectionId(connection.ii());
		settings.SetConnectionPoolKey(connection.BuildConnectionString());
		settings.SetTrustStore(SslComponentAccessor.ValidatorForConnection(connection));
		// A missing or unusable Timeout keeps the configuration's current timeout, because that
		// timeout is passed to StringUtil.Kh as the fallback.
		settings.SetTimeout(StringUtil.Kh(connection.GetConnectionProperty("Timeout"), settings.GetTimeout()));
		settings.SetProxyServer(connection.GetConnectionProperty("ProxyServer"));
		settings.SetProxyAuto(connection.GetConnectionProperty("ProxyAutoDetect"));
		settings.SetProxyPort(StringUtil.Kh(connection.GetConnectionProperty("ProxyPort"), 0));
		settings.SetProxyUser(connection.GetConnectionProperty("ProxyUser"));
		settings.SetProxyPassword(connection.GetConnectionProperty("ProxyPassword"));
		settings.SetProxySslType(StringUtil.II(connection.GetConnectionProperty("ProxySSLType"), "auto"));
		settings.SetProxyAuthDomain(connection.GetConnectionProperty("ProxyAuthScheme"));
		settings.SetProxyExceptions(connection.GetConnectionProperty("ProxyExceptions"));
		settings.SetFirewallServer(connection.GetConnectionProperty("FirewallServer"));
		settings.SetFirewallPort(StringUtil.Kh(connection.GetConnectionProperty("FirewallPort"), 0));
		settings.SetFirewallUser(connection.GetConnectionProperty("FirewallUser"));
		settings.SetFirewallPassword(connection.GetConnectionProperty("FirewallPassword"));
		settings.SetFirewallType(StringUtil.II(connection.GetConnectionProperty("FirewallType"), ""));
		string serverCert = connection.GetConnectionProperty("SSLServerCert");
		// SSLServerCert takes precedence over SSLCert, and SSLCert is used only when SSLServerCert
		// is empty.
		if (StringUtil.IsNullOrEmpty(serverCert)) {
			serverCert = connection.GetConnectionProperty("SSLCert");
		}
		settings.SetSslCert(serverCert);
		settings.SetSslClientCert(connection.GetConnectionProperty("SSLClientCert"));
		settings.SetSslClientCertPassword(connection.GetConnectionProperty("SSLClientCertPassword"));
		// With no subject given, "*" is used.
		settings.SetSslClientCertSubject(StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCertSubject")) ? "*" : connection.GetConnectionProperty("SSLClientCertSubject"));
		settings.SetSslClientCertType(connection.GetConnectionProperty("SSLClientCertType"));
		settings.SetProtocolVersion(connection.GetConnectionProperty("httpverion"));
		if (connection.GetDbOption(DbOptions.HttpInBufferSize) != null) {
			settings.SetInBufferSize((int) connection.GetDbOption(DbOptions.HttpInBufferSize));
		}
		settings.SetLocalHost(connection.GetConnectionProperty("localhost"));
		settings.SetUserAgent(connection.GetConnectionProperty("UserAgent"));
		string generateTestFile, testFileParams, recordToFile;
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("RetryStatusCodes"))) {
			// The comma-separated text is split with Yd and each entry is converted with
			// StringUtil.aM, giving one int per entry in the same order.
			string[] codes = StringUtil.Yd(connection.GetConnectionProperty("RetryStatusCodes"), ",");
			int[] values = new int[codes.Length];
			for (int i = 0; i < codes.Length; i++) {
				values[i] = StringUtil.aM(codes[i]);
			}
			settings.SetRetryStatusCodes(values);
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KeyNotFoundStatusCodes"))) {
			string[] codes = StringUtil.Yd(connection.GetConnectionProperty("KeyNotFoundStatusCodes"), ",");
			int[] values = new int[codes.Length];
			for (int i = 0; i < codes.Length; i++) {
				values[i] = StringUtil.aM(codes[i]);
			}
			settings.SetKeyNotFoundStatusCodes(values);
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("PlatformErrors"))) {
			settings.SetPlatformErrors(StringUtil.Yd(connection.GetConnectionProperty("PlatformErrors"), ","));
		}
		// Uses the same line and colon rules as ApplyConnectionProperties, but adds each header
		// straight to the configuration. The non-short-circuit & evaluates both operands, with the
		// same result as &&.
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("customheaders")) & includeHeaders) {
			string[] headers = StringUtil.YK(StringUtil.CH(connection.GetConnectionProperty("customheaders"), "\\r\\n", "\n"), '\n');
			for (int i = 0; i < headers.Length; i++) {
				headers[i] = headers[i].Replace("\r", "");
				int colon = headers[i].IndexOf(':');
				if (colon > 0 && headers[i].Length > colon + 1) {
					string name = headers[i].Substring(0, colon);
					if (headers[i][colon + 1] == ' ') {
						colon++;
					}
					string value = headers[i].Substring(colon + 1);
					settings.AddHeader(name, value);
				}
			}
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("charset"))) {
			settings.SetCharset(connection.GetConnectionProperty("charset"));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("retryoncommonerror"))) {
			settings.SetRetryOnCommonError(StringUtil.Id(connection.GetConnectionProperty("retryoncommonerror"), true));
		}
		// Runs after the PlatformErrors block above, so when this property is non-empty its list,
		// split by YI, is the last one passed to SetPlatformErrors.
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("platformerrors"))) {
			string[] errors = StringUtil.YI(connection.GetConnectionProperty("platformerrors"), true);
			settings.SetPlatformErrors(errors);
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("encodingsensitiveattributes"))) {
			settings.SetEncodeSensitiveAttributes(StringUtil.Id(connection.GetConnectionProperty("encodingsensitiveattributes"), false));
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("encodingsensitivepostdata"))) {
			settings.SetEncodeSensitivePostData(StringUtil.Id(connection.GetConnectionProperty("encodingsensitivepostdata"), false));
		}
		settings.SetTestFilePath(connection.GetConnectionProperty("HTTPTestFile"));
		settings.SetTestFileByteData(StringUtil.Id(connection.GetConnectionProperty("HttpTestFileIsByteData"), settings.IsTestFileByteData()));
		generateTestFile = connection.GetConnectionProperty("GenerateHTTPTestFile");
		testFileParams = connection.GetConnectionProperty("GenerateHTTPTestFileParams");
		if (!StringUtil.IsNullOrEmpty(generateTestFile)) {
			string streamDir = GetTestFileStreamDir(connection);
			// Generation options combine the target file, the derived stream directory and the
			// extra parameters.
			settings.SetResponseValidation(ResponseValidationOptions.Parse(generateTestFile, streamDir, testFileParams));
		}
		settings.SetUser(connection.GetConnectionProperty("user"));
		settings.SetPassword(connection.GetConnectionProperty("password"));
		settings.SetBasicAuthentication(connection.GetBoolSetting("UseNTLMv1", false));
		settings.SetAuthType(connection.GetConnectionProperty("authscheme"));
		settings.SetKerberosSpn(connection.GetConnectionProperty("kerberosspn"));
		settings.SetKerberosRealm(connection.GetConnectionProperty("KerberosRealm"));
		settings.SetKerberosKdc(connection.GetConnectionProperty("KerberosKDC"));
		settings.SetKerberosServiceRealm(connection.GetConnectionProperty("KerberosServiceRealm"));
		settings.SetKerberosServiceKdc(connection.GetConnectionProperty("KerberosServiceKDC"));
		settings.SetKerberosToken(connection.GetConnectionProperty("kerberostoken"));
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosTicketCache"))) {
			settings.SetKerberosTicketCache(connection.GetConnectionProperty("KerberosTicketCache"));
		}
		else {
			// Same KRB5CCNAME fallback as in ApplyConnectionProperties.
			string ticketCache = GetEnvironmentVariableOrDefault("KRB5CCNAME", null, connection.GetLogger());
			if (!StringUtil.IsNullOrEmpty(ticketCache) && StringUtil.C(ticketCache)) {
				settings.SetKerberosTicketCache(ticketCache);
			}
		}
		settings.SetKerberosKeytabFile(connection.GetConnectionProperty("kerberoskeytabfile"));
		// Unless overridden, the encryption types default to the fixed comma-separated list shown.
		settings.SetKerberosEncryptionTypes(StringUtil.II(connection.GetConnectionProperty("KerberosEncryptionTypes"), "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5"));
		settings.SetKerberosUseTcp(StringUtil.KT(connection.GetConnectionProperty("KerberosUseTCP"), true));
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("cookies"))) {
			// Cookies are parsed with the same rules as ApplyCookies but added without indexes.
			foreach (string cookie in StringUtil.YK(connection.GetConnectionProperty("cookies"), ';')) {
				string trimmed = cookie.Trim();
				if (trimmed.IndexOf('=') > -1) {
					string name = StringSlicer.T(trimmed, 0, trimmed.IndexOf('='));
					string value = "";
					if (trimmed.IndexOf('=') < trimmed.Length - 1) {
						value = StringSlicer.T(trimmed, trimmed.IndexOf('=') + 1);
					}
					settings.AddCookie(name, value);
				}
			}
		}
		// Logging options, including which request values to mask, are applied only when Verbosity
		// is set.
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("Verbosity"))) {
			settings.SetLogger(connection.GetLogger());
			settings.SetLogFile(connection.GetConnectionProperty("Logfile"));
			settings.SetVerbosity(connection.GetConnectionProperty("Verbosity"));
			settings.SetHideRequest(StringUtil.Id(connection.GetConnectionProperty("hidingrequest"), false));
			settings.SetHideResponse(StringUtil.Id(connection.GetConnectionProperty("hidingresponse"), false));
			TextBuffer sensitive = new TextBuffer();
			foreach (string key in ProviderSettings.GetSecretKeys()) {
				if (sensitive.GetLength() > 0) {
					sensitive.Append(",");
				}
				sensitive.Append(key);
			}
			foreach (string key in ProviderSettings.GetPasswordKeys()) {
				if (sensitive.GetLength() > 0) {
					sensitive.Append(",");
				}
				sensitive.Append(key);
			}
			if (!StringUtil.IsNullOrEmpty(sensitive.ToString())) {
				settings.SetSensitiveUrlParams(sensitive.ToString());
				// With the basic auth scheme, the Authorization header is masked as well.
				if (settings.GetAuthType() != null && StringUtil.Iq(settings.GetAuthType(), "basic")) {
					settings.GetSensitiveUrlParams().Add("Authorization");
				}
			}
		}
		recordToFile = connection.GetConnectionProperty("recordtofile");
		if (!StringUtil.IsNullOrEmpty(recordToFile)) {
			// The record path is wrapped in double quotes inside the internal config entry.
			settings.AddInternalConfig("RecordToFile=\"" + recordToFile + "\"");
		}
		// When both security API flags are set, only UseInternalSecurityAPI is added.
		if (StringUtil.Id(connection.GetConnectionProperty("UseInternalSecurityAPI"), false)) {
			settings.AddInternalConfig("UseInternalSecurityAPI=true");
		}
		else {
			if (StringUtil.Id(connection.GetConnectionProperty("UseManagedSecurityAPI"), false)) {
				settings.AddInternalConfig("UseManagedSecurityAPI=true");
			}
		}
		if (StringUtil.Id(connection.GetConnectionProperty("UsePlatformHTTP"), false)) {
			settings.AddInternalConfig("UsePlatformHTTPClient=true");
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLEnabledProtocols"))) {
			settings.AddInternalConfig("SSLEnabledProtocols=" + connection.GetConnectionProperty("SSLEnabledProtocols"));
		}
		if (StringUtil.Id(connection.GetConnectionProperty("PreAuthenticate"), false)) {
			settings.AddInternalConfig("PreAuthenticate=true");
		}
		if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("PostDataAfterNegotiate"))) {
			settings.AddInternalConfig("PostDataAfterNegotiate=" + StringUtil.Id(connection.GetConnectionProperty("PostDataAfterNegotiate"), true));
		}
		// Always added, defaulting to true. A C# bool turns into "True" or "False" when
		// concatenated, so the entry reads "AlwaysFireStartTransfer=True".
		settings.AddInternalConfig("AlwaysFireStartTransfer=" + StringUtil.Id(connection.GetConnectionProperty("AlwaysFireStartTransfer"), true));
		using (ItemEnumerator<string> names = connection.ListConnectionPropertyNames().i()) {
			while (names.MoveNext()) {
				string name = names.Current;
				if (name != null && name.StartsWith("intconfig")) {
					string configName = StringSlicer.T(name, "IntConfig".Length);
					string configValue = connection.GetConnectionProperty(name);
					if (!StringUtil.IsNullOrEmpty(configName) && !StringUtil.IsNullOrEmpty(configValue)) {
						settings.AddInternalConfig(configName + "=" + configValue);
					}
					else {
						throw new ProviderException("Connection Exception", "Internal config name and value cannot be empty.");
					}
				}
			}
		}
		return settings;
	}
	/// <summary>
	/// False when the option is unset or empty; otherwise true when StringUtil.IG finds the table
	/// in the list at an index above -1.
	/// </summary>
	public static bool QueryFullMetadataContains(IConnectionHost host, string tableName) {
		string[] tables = host.GetListOption(DbOptions.QueryFullMetadata, null);
		return tables != null && tables.Length != 0 && StringUtil.IG(tables, tableName) > -1;
	}
	/// <summary>
	/// Key columns all use "PRIMARYKEY" in place of their own name, so one table's keys share one
	/// index name.
	/// </summary>
	public static string GetIndexName(EvdeFen.Sql.ColumnInfo column) {
		return BuildIndexName(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetIsKey() ? "PRIMARYKEY" : column.GetColumnName());
	}
	/// <summary>
	/// Empty catalog and schema parts are left out, and the name is uppercased, with dots passed
	/// through CH to become underscores. Schema "dbo", table "Orders" and column "PRIMARYKEY" give
	/// "DBO_ORDERS_PRIMARYKEY_INDEX".
	/// </summary>
	public static string BuildIndexName(string catalog, string schema, string table, string column) {
		TextBuffer buffer = new TextBuffer();
		if (!StringUtil.IsNullOrEmpty(catalog)) {
			buffer.Append(catalog).Append("_");
		}
		if (!StringUtil.IsNullOrEmpty(schema)) {
			buffer.Append(schema).Append("_");
		}
		buffer.Append(table).Append("_").Append(column).Append("_INDEX");
		string name = buffer.ToString().ToUpper();
		if (StringUtil.CQ(name, ".", false)) {
			name = StringUtil.CH(name, ".", "_");
		}
		return name;
	}
	public static byte[] ComputeMd5(byte[] data) {
		return ComputeHash("MD5", data);
	}
	/// <summary>
	/// Hyphenated SHA names are rewritten, so "SHA-256" becomes "SHA256" and "SHA3-512" becomes
	/// "SHA3_512"; any other name, "MD5" included, is passed on as given. Any exception during
	/// setup or hashing is rethrown wrapped in a TimeParseException.
	/// </summary>
	public static byte[] ComputeHash(string algorithm, byte[] data) {
		try {
			MessageDigest digest = new MessageDigest();
			if (StringUtil.Iq(algorithm, "SHA-1")) {
				algorithm = "SHA1";
			}
			else {
				if (StringUtil.Iq(algorithm, "SHA-256")) {
					algorithm = "SHA256";
				}
				else {
					if (StringUtil.Iq(algorithm, "SHA-384")) {
						algorithm = "SHA384";
					}
					else {
						if (StringUtil.Iq(algorithm, "SHA-512")) {
							algorithm = "SHA512";
						}
						else {
							if (StringUtil.Iq(algorithm, "SHA3-224")) {
								algorithm = "SHA3_224";
							}
							else {
								if (StringUtil.Iq(algorithm, "SHA3-256")) {
									algorithm = "SHA3_256";
								}
								else {
									if (StringUtil.Iq(algorithm, "SHA3-384")) {
										algorithm = "SHA3_384";
									}
									else {
										if (StringUtil.Iq(algorithm, "SHA3-512")) {
											algorithm = "SHA3_512";
										}
									}
								}
							}
						}
					}
				}
			}
			digest.PW(false);
			digest.Pu(algorithm);
			digest.Pc(data);
			digest.f();
			return digest.S();
		}
		catch (Exception ex) {
			throw new TimeParseException(ex);
		}
	}
	public static byte[] GenerateRandomBytes(int length) {
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.q(length);
		buffer.o(3);
		buffer.i();
		return buffer.Y();
	}
	/// <summary>
	/// Parses a column's reference text into foreign-key entries separated by commas, each with an
	/// optional "name =" prefix and a dotted path. An empty reference returns TypeNames.O.
	/// </summary>
	public static ForeignKeyInfo[] ParseForeignKeys(EvdeFen.Sql.ColumnInfo column, ColumnIndex counts) {
		string reference = column.GetReference();
		if (StringUtil.IsNullOrEmpty(reference)) {
			return TypeNames.O;
		}
		ForeignKeyCollector collector = new ForeignKeyCollector();
		SqlTokenizer tokenizer = new SqlTokenizer(reference);
		// The parts of each dotted path are read from the right: "Orders.Id" gives table Orders
		// and column Id with schema and catalog null, and four parts add a schema and a catalog.
		for (; ; ) {
			string keyName = null;
			SqlCollection<string> parts = new SqlCollection<string>(4);
			SqlToken token = tokenizer.NextIdentifier();
			SqlToken next = tokenizer.LookaheadToken2();
			if (next.Kind == TokenKind.Operator && next.Value.Equals("=")) {
				keyName = token.Value;
				tokenizer.NextToken();
				token = tokenizer.NextIdentifier();
			}
			do {
				parts.Add(token.Value);
				token = tokenizer.LookaheadToken2();
				// The lookahead token is kept in token after the loop, so the comma test below
				// reads the token that follows the path.
				if (!token.Equals(SqlToken.Dot)) {
					break;
				}
				tokenizer.NextToken();
				token = tokenizer.NextIdentifier();
			}
			while (token != null && !token.IsEmpty());
			string catalog = null;
			string schema = null;
			string table = null;
			string columnName = null;
			int count = parts.Size();
			if (count > 0) {
				columnName = parts.Get(count - 1);
			}
			if (count > 1) {
				table = parts.Get(count - 2);
			}
			if (count > 2) {
				schema = parts.Get(count - 3);
			}
			if (count > 3) {
				catalog = parts.Get(count - 4);
			}
			string primaryKeyName = TypeNames.f(catalog, schema, table, columnName);
			if (StringUtil.IsNullOrEmpty(keyName)) {
				// Without an explicit name, the key name comes from TypeNames.Y using the column
				// and the referenced parts.
				keyName = TypeNames.Y(column, catalog, schema, table, columnName);
			}
			// counts is shared across calls and updated here: the first entry under a key name
			// gets sequence 1 and each later one gets the stored value plus one. The stored value
			// is a boxed short, which is what the (short) unboxing below needs.
			short sequence = 1;
			if (counts.ContainsKey((object) keyName)) {
				sequence += (short) counts.T(keyName);
			}
			counts.Y(keyName, sequence);
			collector.f(new ForeignKeyInfo(sequence, catalog, schema, table, columnName, column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetColumnName(), primaryKeyName, keyName, 7, null));
			// Stops at the end of input or at any token that is not a comma.
			if (token == null || !token.Value.Equals(",")) {
				break;
			}
			tokenizer.NextToken();
		}
		return collector.J();
	}
	/// <summary>
	/// Joins the base directory, the version folder and fileName with backslashes. With
	/// testfilespath set to D:\t, "x.txt" gives "D:\t\v23\x.txt".
	/// </summary>
	public static string GetTestFilePath(string fileName) {
		// The default is passed a second time, through StringUtil.II, because
		// GetEnvironmentVariableOrDefault returns null, not its default, for a variable that is
		// merely unset.
		string basePath = StringUtil.II(GetEnvironmentVariableOrDefault("testfilespath", "C:\\dev\\tests", null), "C:\\dev\\tests");
		if (!basePath.EndsWith("\\")) {
			basePath += "\\";
		}
		return basePath + GetVersionFolder() + "\\" + fileName;
	}
	/// <summary>
	/// Takes the text before the first '.' of the version string, so "23.0.8839.0" gives "v23".
	/// </summary>
	public static string GetVersionFolder() {
		string version = "23.0.8839.0";
		return "v" + StringSlicer.T(version, 0, version.IndexOf('.'));
	}
	public static FileUtilitiesOptions GetFileUtil(CacheContext context) {
		// The handler registered as "fileutil" is cast to FileUtilitiesOptions, which throws if a
		// handler of another type is registered under that name.
		return (FileUtilitiesOptions) ((ProviderConnection) context.dH("connection")).GetFileUtilities().FindHandler("fileutil");
	}
	public static FileUtilitiesOptions GetFileUtilFromConnection(ProviderConnection connection) {
		return (FileUtilitiesOptions) connection.GetFileUtilities().FindHandler("fileutil");
	}
	public static IHandlerRegistry GetConnectionStore(CacheContext context) {
		return ((ProviderConnection) context.dH("connection")).GetFileUtilities();
	}
	public static IHandlerRegistry GetStateStore(CacheContext context) {
		return (IHandlerRegistry) context.dH("statestore");
	}
	/// <summary>
	/// Returns null when nothing is registered under key. A handler of another type under that key
	/// makes the cast throw.
	/// </summary>
	public static object GetStateValue(IHandlerRegistry store, string key) {
		ProviderHelpers.StateValue state = (ProviderHelpers.StateValue) store.FindHandler(key);
		if (state != null) {
			return state.Value;
		}
		return null;
	}
	/// <summary>
	/// Reuses the holder already registered under key, or creates one, then registers it again
	/// under the same key.
	/// </summary>
	public static void SetStateValue(IHandlerRegistry store, string key, object value) {
		ProviderHelpers.StateValue state = (ProviderHelpers.StateValue) store.FindHandler(key);
		if (state == null) {
			state = new ProviderHelpers.StateValue();
		}
		state.Value = value;
		store.RegisterHandler(key, state);
	}
	/// <summary>
	/// Returns null when the context holds no connection.
	/// </summary>
	public static EvdeFen.Sql.ILogger GetConnectionLogger(CacheContext context) {
		IDataConnection connection = (IDataConnection) context.dH("connection");
		if (connection == null) {
			return null;
		}
		return connection.GetLogger();
	}
	/// <summary>
	/// defaultValue is used only when reading the variable throws, for example when permission is
	/// denied, and the exception is logged as a warning. An unset variable returns null.
	/// </summary>
	public static string GetEnvironmentVariableOrDefault(string name, string defaultValue, EvdeFen.Sql.ILogger logger) {
		string value;
		try {
			value = System.Environment.GetEnvironmentVariable(name);
		}
		catch (Exception ex) {
			value = defaultValue;
			if (logger != null) {
				logger.Log(2, LogEntry2.InfoMessage, MessageCatalog.Format("Warning: {0}", StringUtil.sw(ex)));
			}
		}
		return value;
	}
	/// <summary>
	/// Holder that lets any value be stored in a handler registry. Cancel clears the value but
	/// leaves the holder registered, so GetStateValue then returns null.
	/// </summary>
	private sealed class StateValue : ITicket {
		public object Value;
		public void Cancel() {
			Value = null;
		}
	}
}
}

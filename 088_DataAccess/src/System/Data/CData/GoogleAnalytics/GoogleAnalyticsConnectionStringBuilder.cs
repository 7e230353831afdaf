/*
 * Builds and reads connection strings for the Google Analytics provider. Each typed property keeps
 * its value in a SyncStore and mirrors it into the base DbConnectionStringBuilder dictionary and
 * into a ColumnIndex of user input. Every key is normalized by stripping whitespace and
 * lowercasing before lookup. A lookup tries the store first, then a fixed list of hidden names
 * kept in a separate dictionary, then names starting with "_persist_". Assigning ConnectionString
 * creates a new store for the platform named by a CDataApp entry and parses the pairs again.
 * Reading ConnectionString rebuilds the text from Keys and the hidden entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Data.CData.GoogleAnalytics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DataAccess;

namespace System.Data.CData.GoogleAnalytics {
	/// <summary>
	/// Designers such as property grids select AuthScheme first when the builder is shown.
	/// </summary>
	[DefaultProperty(nameof(AuthScheme))]
	public class GoogleAnalyticsConnectionStringBuilder : DbConnectionStringBuilder {
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
		public GoogleAnalyticsConnectionStringBuilder() : this(string.Empty) { }
		public GoogleAnalyticsConnectionStringBuilder(string connString) {
			ConnectionString = connString;
		}
		/// <summary>
		/// Shared by all instances and used to normalize keys, so "Cache Location", "cache
		/// location" and "CacheLocation" all become "cachelocation".
		/// </summary>
		static Regex regex = new Regex(@"\s+");
		/// <summary>
		/// Stays null until PropertyManagerInternal is first read or a non-empty connection string
		/// is assigned; the ConnectionString setter replaces it wholesale.
		/// </summary>
		private SyncStore _platPropertyManager;
		/// <summary>
		/// Holds the key names from the store present at first access of Keys; neither Clear nor
		/// the ConnectionString setter resets it.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Values for the hidden names, keyed by normalized lowercase name and always held as
		/// strings; discarded by Clear.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties = null;
		/// <summary>
		/// Raw values as assigned through the typed properties or SetValue, keyed by normalized
		/// name; discarded by Clear and recreated empty on next use.
		/// </summary>
		private ColumnIndex _userInputProperties = null;
		/// <summary>
		/// Filled once from GetDefaultUndocumentedPropertyList and never changed by this class.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList = null;
		/// <summary>
		/// Kept out of property grids because it is the backing store, not a connection setting.
		/// </summary>
		[Browsable(false)]
		internal SyncStore PropertyManagerInternal {
			get {
				// Created with no platform when nothing has been parsed yet, for example straight
				// after the parameterless constructor assigns an empty string.
				if (_platPropertyManager == null) {
					_platPropertyManager = SyncStore.Create(null);
				}
				return _platPropertyManager;
			}
		}
		/// <summary>
		/// Hides the base property, so the text built here is what callers see through this type.
		/// </summary>
		public string ConnectionString {
			get {
				ConnectionStringWriter builder = new ConnectionStringWriter();
				foreach (object obj2 in this.Keys) {
					// Names from the store are lowercased before the ShouldSerialize check and the
					// value lookup, and they are written in that lowercase form.
					string key = ((string)obj2).ToLowerInvariant();
					object value;
					// A name is written only when the base builder says it should be serialized
					// and TryGetValue resolves it, so names without an entry are skipped rather
					// than written empty.
					if (ShouldSerialize(key) && TryGetValue(key, out value)) {
						// Values are formatted with the invariant culture, so a bool comes out as
						// "True" and an int without culture separators; a null value is passed on
						// as null.
						builder.Append(key, this[key] == null ? null : Convert.ToString(this[key], CultureInfo.InvariantCulture));
					}
				}
				// Only hidden names in the accepted list are written out.
				foreach (string key in ProviderUndocumentedPropertyList) {
					// The list entries are already lowercase, so this lowercasing only guards
					// later edits to the list.
					string propName = key.ToLowerInvariant();
					if (UndocumentedProperties.ContainsKey(propName)) {
						builder.Append(propName, UndocumentedProperties[propName]);
					}
				}
				// Keys come first in the order Keys returns them, and hidden names follow in list
				// order.
				return builder.Build();
			}

			set {
				// An empty or null string clears the base text but keeps the current store and its
				// platform, because no store is created on this path.
				if (String.IsNullOrEmpty(value)) {
					base.ConnectionString = value;
					return;
				} else {
					// The store is replaced before parsing, so values set earlier through typed
					// properties are not carried over; the platform is taken from any CDataApp
					// entry, defaulting to "ado".
					_platPropertyManager = SyncStore.Create(GetPlatform(value));
					ConnectionStringParser parser = new ConnectionStringParser(value);
					ProviderInfo2 pair;
					ConnectionStringWriter normConnStr = new ConnectionStringWriter();
					// Pairs are copied in the order read until the parser returns null; each
					// pair's Version and Location become the key and value of the rebuilt string.
					while ((pair = parser.ReadPair()) != null) {
						normConnStr.Append(pair.Version, pair.Location);
					}
					// The base builder receives the rebuilt text rather than the caller's original
					// string.
					base.ConnectionString = normConnStr.Build();
				}
			}
		}

		/// <summary>
		/// DefaultValue and CandidateValue only describe the property to designers; the getter
		/// returns whatever the current store holds and does not fall back to the default.
		/// </summary>
		[CandidateValue("V3,V4")]
		[DefaultValue("V4")]
		[Category("Schema")]
		[Description("Specify the API version you want to use with UniversalAnalytics.")]
		[DisplayName("Api Version")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		public string ApiVersion {
			get { return PropertyManagerInternal.Title; }
			// Every typed setter follows this order: write the store, then SetValue copies the
			// value into the base dictionary under the spaced display name and into
			// UserInputProperties under the normalized name.
			set { PropertyManagerInternal.Title = value; SetValue("Api Version", value); }
		}

		[Category("Authentication")]
		[DefaultValue("Auto")]
		[Description("The type of authentication to use when connecting to Google Analytics.")]
		[DisplayName("Auth Scheme")]
		[RefreshProperties(RefreshProperties.All)]
		public string AuthScheme {
			get { return PropertyManagerInternal.Description; }
			set { PropertyManagerInternal.Description = value; SetValue("Auth Scheme", value); }
		}

		[Category("Caching")]
		[DefaultValue(false)]
		[Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
		[DisplayName("Auto Cache")]
		[RefreshProperties(RefreshProperties.All)]
		public bool AutoCache {
			get { return PropertyManagerInternal.IsActive; }
			// SetValue stores bools in the base dictionary as strings, so true becomes "True".
			set { PropertyManagerInternal.IsActive = value; SetValue("Auto Cache", value); }
		}

		[Category("")]
		[DefaultValue(0)]
		[Description("The maximum size of each batch operation to submit.")]
		[DisplayName("Batch Size")]
		[RefreshProperties(RefreshProperties.All)]
		public int BatchSize {
			get { return PropertyManagerInternal.Priority; }
			// Ints reach the base dictionary through Convert.ToString, which uses the current
			// culture, while the ConnectionString getter formats them with the invariant culture.
			set { PropertyManagerInternal.Priority = value; SetValue("Batch Size", value); }
		}

		[Category("Schema")]
		[DefaultValue("")]
		[Description("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
		[DisplayName("Browsable Schemas")]
		[RefreshProperties(RefreshProperties.All)]
		public string BrowsableSchemas {
			get { return PropertyManagerInternal.Owner; }
			set { PropertyManagerInternal.Owner = value; SetValue("Browsable Schemas", value); }
		}

		[Category("Caching")]
		[DefaultValue("")]
		[Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
		[DisplayName("Cache Connection")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheConnection {
			get { return PropertyManagerInternal.Region; }
			set { PropertyManagerInternal.Region = value; SetValue("Cache Connection", value); }
		}

		[Category("Caching")]
		[DefaultValue("%APPDATA%\\CData\\GoogleAnalytics Data Provider")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[DisplayName("Cache Location")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheLocation {
			get { return PropertyManagerInternal.Address; }
			set { PropertyManagerInternal.Address = value; SetValue("Cache Location", value); }
		}

		[Category("Caching")]
		[DefaultValue(false)]
		[Description("This property determines whether or not to cache the table metadata to a file store.")]
		[DisplayName("Cache Metadata")]
		[RefreshProperties(RefreshProperties.All)]
		public bool CacheMetadata {
			get { return PropertyManagerInternal.IsLocked; }
			set { PropertyManagerInternal.IsLocked = value; SetValue("Cache Metadata", value); }
		}

		[Category("Caching")]
		[DefaultValue("")]
		[Description("The name of the provider to be used to cache data.")]
		[DisplayName("Cache Provider")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheProvider {
			get { return PropertyManagerInternal.Mode; }
			set { PropertyManagerInternal.Mode = value; SetValue("Cache Provider", value); }
		}

		[Category("Caching")]
		[DefaultValue(600)]
		[Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
		[DisplayName("Cache Tolerance")]
		[RefreshProperties(RefreshProperties.All)]
		public int CacheTolerance {
			get { return PropertyManagerInternal.Retries; }
			set { PropertyManagerInternal.Retries = value; SetValue("Cache Tolerance", value); }
		}

		[Category("")]
		[DefaultValue(0)]
		[Description("The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.")]
		[DisplayName("Connection Life Time")]
		[RefreshProperties(RefreshProperties.All)]
		public int ConnectionLifeTime {
			// The setter stores the value without range checks, so zero and negative numbers are
			// passed to the store as given.
			get { return PropertyManagerInternal.Timeout; }
			set { PropertyManagerInternal.Timeout = value; SetValue("Connection Life Time", value); }
		}

		[Category("")]
		[DefaultValue("EndDate=\'Today\'")]
		[Description("A default filter to be applied to all queries.")]
		[DisplayName("Default Filter")]
		[RefreshProperties(RefreshProperties.All)]
		public string DefaultFilter {
			get { return PropertyManagerInternal.Host; }
			set { PropertyManagerInternal.Host = value; SetValue("Default Filter", value); }
		}

		[Category("Firewall")]
		[DefaultValue("")]
		[Description("A password used to authenticate to a proxy-based firewall.")]
		[DisplayName("Firewall Password")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		public string FirewallPassword {
			// PasswordPropertyText masks the value in property grids, but the value is still
			// stored as plain text and written by the ConnectionString getter.
			get { return PropertyManagerInternal.Account; }
			set { PropertyManagerInternal.Account = value; SetValue("Firewall Password", value); }
		}

		[Category("Firewall")]
		[DefaultValue(0)]
		[Description("The TCP port for a proxy-based firewall.")]
		[DisplayName("Firewall Port")]
		[RefreshProperties(RefreshProperties.All)]
		public int FirewallPort {
			// Default zero is only a designer hint; no port is derived here when the value is left
			// unset.
			get { return PropertyManagerInternal.Attempts; }
			set { PropertyManagerInternal.Attempts = value; SetValue("Firewall Port", value); }
		}

		[Category("Firewall")]
		[DefaultValue("")]
		[Description("The name or IP address of a proxy-based firewall.")]
		[DisplayName("Firewall Server")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallServer {
			get { return PropertyManagerInternal.Password; }
			set { PropertyManagerInternal.Password = value; SetValue("Firewall Server", value); }
		}

		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[Category("Firewall")]
		[DefaultValue("NONE")]
		[Description("The protocol used by a proxy-based firewall.")]
		[DisplayName("Firewall Type")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallType {
			get { return PropertyManagerInternal.Endpoint; }
			set { PropertyManagerInternal.Endpoint = value; SetValue("Firewall Type", value); }
		}

		[Category("Firewall")]
		[DefaultValue("")]
		[Description("The user name to use to authenticate with a proxy-based firewall.")]
		[DisplayName("Firewall User")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallUser {
			get { return PropertyManagerInternal.Scope; }
			set { PropertyManagerInternal.Scope = value; SetValue("Firewall User", value); }
		}

		[Category("")]
		[DefaultValue(false)]
		[Description("Whether to ignore exceptions related to insufficient permissions for a specific profile.")]
		[DisplayName("Ignore Permissions Exception")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IgnorePermissionsException {
			get { return PropertyManagerInternal.IsEnabled; }
			set { PropertyManagerInternal.IsEnabled = value; SetValue("Ignore Permissions Exception", value); }
		}

		[CandidateValue("True,False")]
		[Category("")]
		[DefaultValue(true)]
		[Description("This connection property can be set only when using the V4 API. If set to false, the provider does not include rows if all the retrieved metrics are equal to zero. The default is true which will include these rows.")]
		[DisplayName("Include Empty Rows")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeEmptyRows {
			get { return PropertyManagerInternal.IsVisible; }
			set { PropertyManagerInternal.IsVisible = value; SetValue("Include Empty Rows", value); }
		}

		[Category("OAuth")]
		[DefaultValue("OFF")]
		[Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
		[DisplayName("Initiate OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[CandidateValue("OFF,GETANDREFRESH,REFRESH")]
		public string InitiateOAuth {
			get { return PropertyManagerInternal.Culture; }
			set { PropertyManagerInternal.Culture = value; SetValue("Initiate OAuth", value); }
		}

		[Category("Schema")]
		[DefaultValue("%APPDATA%\\CData\\GoogleAnalytics Data Provider\\Schema")]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[DisplayName("Location")]
		[RefreshProperties(RefreshProperties.All)]
		public string Location {
			get { return PropertyManagerInternal.Label; }
			// The display name here has no space, so the base key and the normalized key are the
			// same apart from case.
			set { PropertyManagerInternal.Label = value; SetValue("Location", value); }
		}

		[Category("Logging")]
		[DefaultValue("")]
		[Description("A filepath which designates the name and location of the log file.")]
		[DisplayName("Logfile")]
		[RefreshProperties(RefreshProperties.All)]
		public string Logfile {
			get { return PropertyManagerInternal.Note; }
			set { PropertyManagerInternal.Note = value; SetValue("Logfile", value); }
		}

		[Category("Logging")]
		[DefaultValue("")]
		[Description("Core modules to be included in the log file.")]
		[DisplayName("Log Modules")]
		[RefreshProperties(RefreshProperties.All)]
		public string LogModules {
			get { return PropertyManagerInternal.Version; }
			set { PropertyManagerInternal.Version = value; SetValue("Log Modules", value); }
		}

		[Category("Logging")]
		[DefaultValue(-1)]
		[Description("A string specifying the maximum file count of log files.")]
		[DisplayName("Max Log File Count")]
		[RefreshProperties(RefreshProperties.All)]
		public int MaxLogFileCount {
			get { return PropertyManagerInternal.Revision; }
			set { PropertyManagerInternal.Revision = value; SetValue("Max Log File Count", value); }
		}

		[Category("Logging")]
		[DefaultValue("100MB")]
		[Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
		[DisplayName("Max Log File Size")]
		[RefreshProperties(RefreshProperties.All)]
		public string MaxLogFileSize {
			get { return PropertyManagerInternal.Category; }
			set { PropertyManagerInternal.Category = value; SetValue("Max Log File Size", value); }
		}

		[Category("")]
		[DefaultValue(-1)]
		[Description("Limits the number of rows returned when no aggregation or GROUP BY is used in the query. This takes precedence over LIMIT clauses.")]
		[DisplayName("Max Rows")]
		[RefreshProperties(RefreshProperties.All)]
		public int MaxRows {
			get { return PropertyManagerInternal.Weight; }
			// A default of -1 is only advertised; the setter passes negative values to the store
			// unchanged.
			set { PropertyManagerInternal.Weight = value; SetValue("Max Rows", value); }
		}

		[Category("OAuth")]
		[DefaultValue("")]
		[Description("The access token for connecting using OAuth.")]
		[DisplayName("OAuth Access Token")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthAccessToken {
			get { return PropertyManagerInternal.Reference; }
			set { PropertyManagerInternal.Reference = value; SetValue("OAuth Access Token", value); }
		}

		[Category("OAuth")]
		[DefaultValue("")]
		[Description("The client Id assigned when you register your application with an OAuth authorization server.")]
		[DisplayName("OAuth Client Id")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthClientId {
			get { return PropertyManagerInternal.Route; }
			set { PropertyManagerInternal.Route = value; SetValue("OAuth Client Id", value); }
		}

		[Category("OAuth")]
		[DefaultValue("")]
		[Description("The client secret assigned when you register your application with an OAuth authorization server.")]
		[DisplayName("OAuth Client Secret")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthClientSecret {
			get { return PropertyManagerInternal.Checksum; }
			set { PropertyManagerInternal.Checksum = value; SetValue("OAuth Client Secret", value); }
		}

		[Category("OAuth")]
		[DefaultValue("")]
		[Description("The lifetime in seconds of the OAuth AccessToken.")]
		[DisplayName("OAuth Expires In")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthExpiresIn {
			get { return PropertyManagerInternal.Signature; }
			set { PropertyManagerInternal.Signature = value; SetValue("OAuth Expires In", value); }
		}

		[Category("JWT OAuth")]
		[DefaultValue("")]
		[Description("The JWT Certificate store.")]
		[DisplayName("OAuth JWT Cert")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTCert {
			get { return PropertyManagerInternal.Comment; }
			set { PropertyManagerInternal.Comment = value; SetValue("OAuth JWT Cert", value); }
		}

		[Category("JWT OAuth")]
		[DefaultValue("")]
		[Description("The password for the OAuth JWT certificate.")]
		[DisplayName("OAuth JWT Cert Password")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		public string OAuthJWTCertPassword {
			get { return PropertyManagerInternal.Tag; }
			set { PropertyManagerInternal.Tag = value; SetValue("OAuth JWT Cert Password", value); }
		}

		[Category("JWT OAuth")]
		[DefaultValue("*")]
		[Description("The subject of the OAuth JWT certificate.")]
		[DisplayName("OAuth JWT Cert Subject")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTCertSubject {
			get { return PropertyManagerInternal.Alias; }
			set { PropertyManagerInternal.Alias = value; SetValue("OAuth JWT Cert Subject", value); }
		}

		[Category("JWT OAuth")]
		[DefaultValue("USER")]
		[Description("The type of key store containing the JWT Certificate.")]
		[DisplayName("OAuth JWT Cert Type")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTCertType {
			get { return PropertyManagerInternal.Locale; }
			set { PropertyManagerInternal.Locale = value; SetValue("OAuth JWT Cert Type", value); }
		}

		[Category("JWT OAuth")]
		[DefaultValue("")]
		[Description("The issuer of the Java Web Token.")]
		[DisplayName("OAuth JWT Issuer")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTIssuer {
			get { return PropertyManagerInternal.Format; }
			set { PropertyManagerInternal.Format = value; SetValue("OAuth JWT Issuer", value); }
		}

		[Category("JWT OAuth")]
		[DefaultValue("")]
		[Description("The user subject for which the application is requesting delegated access.")]
		[DisplayName("OAuth JWT Subject")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTSubject {
			get { return PropertyManagerInternal.Encoding; }
			set { PropertyManagerInternal.Encoding = value; SetValue("OAuth JWT Subject", value); }
		}

		[Category("OAuth")]
		[DefaultValue("")]
		[Description("The OAuth refresh token for the corresponding OAuth access token.")]
		[DisplayName("OAuth Refresh Token")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthRefreshToken {
			get { return PropertyManagerInternal.Prefix; }
			set { PropertyManagerInternal.Prefix = value; SetValue("OAuth Refresh Token", value); }
		}

		[Category("OAuth")]
		[DefaultValue("%APPDATA%\\CData\\GoogleAnalytics Data Provider\\OAuthSettings.txt")]
		[Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH . Alternatively, you can hold this location in memory by specifying a value starting with \'memory://\'.")]
		[DisplayName("OAuth Settings Location")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthSettingsLocation {
			get { return PropertyManagerInternal.Suffix; }
			set { PropertyManagerInternal.Suffix = value; SetValue("OAuth Settings Location", value); }
		}

		[Category("OAuth")]
		[DefaultValue("")]
		[Description("The Unix epoch timestamp in milliseconds when the current Access Token was created.")]
		[DisplayName("OAuth Token Timestamp")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthTokenTimestamp {
			get { return PropertyManagerInternal.Header; }
			set { PropertyManagerInternal.Header = value; SetValue("OAuth Token Timestamp", value); }
		}

		[Category("OAuth")]
		[DefaultValue("")]
		[Description("The verifier code returned from the OAuth authorization URL.")]
		[DisplayName("OAuth Verifier")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthVerifier {
			get { return PropertyManagerInternal.Footer; }
			set { PropertyManagerInternal.Footer = value; SetValue("OAuth Verifier", value); }
		}

		[Category("Caching")]
		[DefaultValue(false)]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[DisplayName("Offline")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Offline {
			get { return PropertyManagerInternal.IsDefault; }
			set { PropertyManagerInternal.IsDefault = value; SetValue("Offline", value); }
		}

		[Category("")]
		[DefaultValue("")]
		[Description("These hidden properties are used only in specific use cases.")]
		[DisplayName("Other")]
		[RefreshProperties(RefreshProperties.All)]
		public string Other {
			get { return PropertyManagerInternal.Template; }
			// Holds the whole "Other" value as one string; it is not split into separate entries
			// here.
			set { PropertyManagerInternal.Template = value; SetValue("Other", value); }
		}

		[Category("")]
		[DefaultValue(10000)]
		[Description("The maximum number of results to return per page from Google Analytics.")]
		[DisplayName("Pagesize")]
		[RefreshProperties(RefreshProperties.All)]
		public int Pagesize {
			get { return PropertyManagerInternal.Limit; }
			set { PropertyManagerInternal.Limit = value; SetValue("Pagesize", value); }
		}

		[Category("")]
		[DefaultValue(60)]
		[Description("The allowed idle time for a connection before it is closed.")]
		[DisplayName("Pool Idle Timeout")]
		[RefreshProperties(RefreshProperties.All)]
		public int PoolIdleTimeout {
			get { return PropertyManagerInternal.Offset; }
			set { PropertyManagerInternal.Offset = value; SetValue("Pool Idle Timeout", value); }
		}

		[Category("")]
		[DefaultValue(100)]
		[Description("The maximum connections in the pool.")]
		[DisplayName("Pool Max Size")]
		[RefreshProperties(RefreshProperties.All)]
		public int PoolMaxSize {
			get { return PropertyManagerInternal.Batch; }
			set { PropertyManagerInternal.Batch = value; SetValue("Pool Max Size", value); }
		}

		[Category("")]
		[DefaultValue(1)]
		[Description("The minimum number of connections in the pool.")]
		[DisplayName("Pool Min Size")]
		[RefreshProperties(RefreshProperties.All)]
		public int PoolMinSize {
			get { return PropertyManagerInternal.Depth; }
			set { PropertyManagerInternal.Depth = value; SetValue("Pool Min Size", value); }
		}

		[Category("")]
		[DefaultValue(60)]
		[Description("The max seconds to wait for an available connection.")]
		[DisplayName("Pool Wait Time")]
		[RefreshProperties(RefreshProperties.All)]
		public int PoolWaitTime {
			get { return PropertyManagerInternal.Interval; }
			set { PropertyManagerInternal.Interval = value; SetValue("Pool Wait Time", value); }
		}

		[Category("Authentication")]
		[DefaultValue("")]
		[Description("The Google Analytics View (Profile).")]
		[DisplayName("Profile")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		public string Profile {
			get { return PropertyManagerInternal.Filter; }
			set { PropertyManagerInternal.Filter = value; SetValue("Profile", value); }
		}

		[Category("")]
		[DefaultValue("")]
		[Description("Property ID value to be used when querying reports views in V4 schema.")]
		[DisplayName("Property Id")]
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		public string PropertyId {
			get { return PropertyManagerInternal.Pattern; }
			set { PropertyManagerInternal.Pattern = value; SetValue("Property Id", value); }
		}

		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[Category("Proxy")]
		[DefaultValue("BASIC")]
		[Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
		[DisplayName("Proxy Auth Scheme")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyAuthScheme {
			get { return PropertyManagerInternal.Query; }
			set { PropertyManagerInternal.Query = value; SetValue("Proxy Auth Scheme", value); }
		}

		[Category("Proxy")]
		[DefaultValue(true)]
		[Description("This indicates whether to use the system proxy settings or not.")]
		[DisplayName("Proxy Auto Detect")]
		[RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect {
			get { return PropertyManagerInternal.IsReadOnly; }
			set { PropertyManagerInternal.IsReadOnly = value; SetValue("Proxy Auto Detect", value); }
		}

		[Category("Proxy")]
		[DefaultValue("")]
		[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
		[DisplayName("Proxy Exceptions")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyExceptions {
			get { return PropertyManagerInternal.Token; }
			set { PropertyManagerInternal.Token = value; SetValue("Proxy Exceptions", value); }
		}

		[Category("Proxy")]
		[DefaultValue("")]
		[Description("A password to be used to authenticate to the ProxyServer proxy.")]
		[DisplayName("Proxy Password")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		public string ProxyPassword {
			get { return PropertyManagerInternal.Secret; }
			// Masked like the other password properties, and stored unmasked in the store and the
			// base dictionary.
			set { PropertyManagerInternal.Secret = value; SetValue("Proxy Password", value); }
		}

		[Category("Proxy")]
		[DefaultValue(80)]
		[Description("The TCP port the ProxyServer proxy is running on.")]
		[DisplayName("Proxy Port")]
		[RefreshProperties(RefreshProperties.All)]
		public int ProxyPort {
			get { return PropertyManagerInternal.Window; }
			set { PropertyManagerInternal.Window = value; SetValue("Proxy Port", value); }
		}

		[Category("Proxy")]
		[DefaultValue("")]
		[Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
		[DisplayName("Proxy Server")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyServer {
			get { return PropertyManagerInternal.Source; }
			set { PropertyManagerInternal.Source = value; SetValue("Proxy Server", value); }
		}

		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[Category("Proxy")]
		[DefaultValue("AUTO")]
		[Description("The SSL type to use when connecting to the ProxyServer proxy.")]
		[DisplayName("Proxy SSL Type")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxySSLType {
			get { return PropertyManagerInternal.Target; }
			set { PropertyManagerInternal.Target = value; SetValue("Proxy SSL Type", value); }
		}

		[Category("Proxy")]
		[DefaultValue("")]
		[Description("A user name to be used to authenticate to the ProxyServer proxy.")]
		[DisplayName("Proxy User")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyUser {
			get { return PropertyManagerInternal.Payload; }
			set { PropertyManagerInternal.Payload = value; SetValue("Proxy User", value); }
		}

		[Category("")]
		[DefaultValue("")]
		[Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
		[DisplayName("Pseudo Columns")]
		[RefreshProperties(RefreshProperties.All)]
		public string PseudoColumns {
			get { return PropertyManagerInternal.Context; }
			set { PropertyManagerInternal.Context = value; SetValue("Pseudo Columns", value); }
		}

		[CandidateValue("RealtimeReports,Reports")]
		[Category("")]
		[DefaultValue("RealtimeReports")]
		[Description("The type of Reports to get results in case of Events and ActiveUsers view.")]
		[DisplayName("Report Type")]
		[RefreshProperties(RefreshProperties.All)]
		public string ReportType {
			get { return PropertyManagerInternal.Tenant; }
			set { PropertyManagerInternal.Tenant = value; SetValue("Report Type", value); }
		}

		[Category("")]
		[DefaultValue("")]
		[Description("The runtime key used for licensing.")]
		[DisplayName("RTK")]
		[RefreshProperties(RefreshProperties.All)]
		public string RTK {
			get { return PropertyManagerInternal.Origin; }
			set { PropertyManagerInternal.Origin = value; SetValue("RTK", value); }
		}

		[CandidateValue("DEFAULT,FASTER,HIGHER_PRECISION,SMALL,LARGE")]
		[Category("")]
		[DefaultValue("DEFAULT")]
		[Description("The desired sampling level. Can be set to run faster at the cost of accuracy or for higher accuracy but a decrease in query execution speed. Note: This property only applies when Schema is set to UniversalAnalytics.")]
		[DisplayName("Sampling Level")]
		[RefreshProperties(RefreshProperties.All)]
		public string SamplingLevel {
			get { return PropertyManagerInternal.Destination; }
			set { PropertyManagerInternal.Destination = value; SetValue("Sampling Level", value); }
		}

		[CandidateValue("UniversalAnalytics,GoogleAnalytics4")]
		[Category("Authentication")]
		[DefaultValue("GoogleAnalytics4")]
		[Description("The type of schema to use.")]
		[DisplayName("Schema")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		public string Schema {
			get { return PropertyManagerInternal.Channel; }
			// RefreshProperties.All tells designers to read every property again after a change,
			// so related properties shown in a grid are refreshed after this one changes.
			set { PropertyManagerInternal.Channel = value; SetValue("Schema", value); }
		}

		[Category("SSL")]
		[DefaultValue("")]
		[Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
		[DisplayName("SSL Server Cert")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSLServerCert {
			get { return PropertyManagerInternal.Handle; }
			set { PropertyManagerInternal.Handle = value; SetValue("SSL Server Cert", value); }
		}

		[Category("")]
		[DefaultValue(true)]
		[Description("This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
		[DisplayName("Support Enhanced SQL")]
		[RefreshProperties(RefreshProperties.All)]
		public bool SupportEnhancedSQL {
			get { return PropertyManagerInternal.IsConnected; }
			set { PropertyManagerInternal.IsConnected = value; SetValue("Support Enhanced SQL", value); }
		}

		[Category("Schema")]
		[DefaultValue("")]
		[Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
		[DisplayName("Tables")]
		[RefreshProperties(RefreshProperties.All)]
		public string Tables {
			get { return PropertyManagerInternal.Session; }
			set { PropertyManagerInternal.Session = value; SetValue("Tables", value); }
		}

		[Category("")]
		[DefaultValue(60)]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[DisplayName("Timeout")]
		[RefreshProperties(RefreshProperties.All)]
		public int Timeout {
			get { return PropertyManagerInternal.Counter; }
			set { PropertyManagerInternal.Counter = value; SetValue("Timeout", value); }
		}

		[Category("")]
		[DefaultValue(false)]
		[Description("This property enables connection pooling.")]
		[DisplayName("Use Connection Pooling")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseConnectionPooling {
			get { return PropertyManagerInternal.IsSynced; }
			set { PropertyManagerInternal.IsSynced = value; SetValue("Use Connection Pooling", value); }
		}

		[Category("")]
		[DefaultValue("")]
		[Description("A filepath pointing to the JSON configuration file containing your custom views.")]
		[DisplayName("User Defined Views")]
		[RefreshProperties(RefreshProperties.All)]
		public string UserDefinedViews {
			get { return PropertyManagerInternal.Cursor; }
			set { PropertyManagerInternal.Cursor = value; SetValue("User Defined Views", value); }
		}

		[Category("")]
		[DefaultValue(false)]
		[Description("This connection property can be set only when using the V4 API.")]
		[DisplayName("Use Resource Quotas")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseResourceQuotas {
			get { return PropertyManagerInternal.IsDirty; }
			set { PropertyManagerInternal.IsDirty = value; SetValue("Use Resource Quotas", value); }
		}

		[Category("Logging")]
		[DefaultValue("1")]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[DisplayName("Verbosity")]
		[RefreshProperties(RefreshProperties.All)]
		public string Verbosity {
			get { return PropertyManagerInternal.Stamp; }
			set { PropertyManagerInternal.Stamp = value; SetValue("Verbosity", value); }
		}

		[Category("Schema")]
		[DefaultValue("")]
		[Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
		[DisplayName("Views")]
		[RefreshProperties(RefreshProperties.All)]
		public string Views {
			get { return PropertyManagerInternal.Marker; }
			set { PropertyManagerInternal.Marker = value; SetValue("Views", value); }
		}

		#region Overrides

		/// <summary>
		/// Both accessors go through the normalizing TryGetValue and TrySetValue, so keys may
		/// differ in case and spacing; any key neither method accepts raises ArgumentException.
		/// </summary>
		public override object this[string key] {
			get {
				object value = null;
				bool doesValueExists = TryGetValue(key, out value);
				if (doesValueExists) {
					return value;
				} else {
					// Hidden names and "_persist_" names never reach this throw, even when nothing
					// is stored for them, because TryGetValue reports them as found with a null
					// value.
					throw InvalidKeyword(key);
				}
			}
			set {
				// A false result from TrySetValue raises the same exception, including the case
				// where the store took the value but returned no name for it.
				if (!TrySetValue(key, value)) {
					throw InvalidKeyword(key);
				}
			}
		}

		public override void Clear() {
			// The store's Run resets its contents; the two lazy collections are dropped and come
			// back empty on next access, while the cached Keys list is kept.
			PropertyManagerInternal.Run();
			_undocumentedProperties = null;
			_userInputProperties = null;
		}

		public override ICollection Keys {
			get {
				if (_validKeyWords == null) {
					// Names are read from the store once and wrapped read-only, so callers cannot
					// add to the cached list.
					List<string> keyList = PropertyManagerInternal.GetNames();
					_validKeyWords = new ReadOnlyCollection<string>(keyList.ToArray());
				}
				return _validKeyWords;
			}
		}

		/// <summary>Removes the entry with the specified key from the GoogleAnalyticsConnectionStringBuilder instance.</summary>
		/// <returns>true if the key existed within the connection string and it was removed; false if the key did not exist.</returns>
		public override bool Remove(string key) {
			// The base entry is removed whenever it exists, so a false result can still follow a
			// removal when the store does not report the key.
			if (base.Remove(key)) {
				if(PropertyManagerInternal.Contains(key)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>Determines whether the GoogleAnalyticsConnectionStringBuilder contains a specific key.</summary>
		/// <returns>true if the GoogleAnalyticsConnectionStringBuilder contains an element that has the specified key; otherwise, false.</returns>
		public override bool ContainsKey(string keyword) {
			// The store's Remove result is checked first and a true result counts as present; only
			// when it returns false does the base dictionary decide.
			if (PropertyManagerInternal.Remove(keyword)) {
				return true;
			}
			return base.ContainsKey(keyword);
		}

		#endregion Overrides

		#region Private

		/// <summary>
		/// Example: "CDataApp=excel;Timeout=5" finds the name at 0, sees '=' at 8, takes
		/// "CDataApp=excel" up to the semicolon at 14 and returns "excel"; with no CDataApp entry
		/// it returns "ado".
		/// </summary>
		static string GetPlatform(string connString) {
			string platform = "ado";
			string findString = "CDataApp";
			// IndexOf with a string uses a case-sensitive culture comparison and matches anywhere,
			// including inside another entry's value.
			int index = connString.IndexOf(findString);
			int len = findString.Length;
			if (index > -1) {
				// When the name ends the string there is no next character to check, and the later
				// search for '=' fails, so "ado" is kept.
				if (index + len < connString.Length) {
					// Rejects longer names such as "CDataAppX=1" by requiring the next character
					// to be a space or '=', so that case returns "ado".
					if (connString[index + len] != ' ' && connString[index + len] != '=') {
						return platform;
					}
				}
				int nextSemicolon = connString.IndexOf(";", index);
				string pair = string.Empty;
				if (nextSemicolon > -1) {
					// Without this cut the rest of the connection string would become part of the
					// platform value.
					pair = connString.Substring(index, nextSemicolon - index);
				} else {
					pair = connString.Substring(index);
				}
				int equalIndex = pair.IndexOf("=");
				if (equalIndex > -1) {
					// An empty value such as "CDataApp=" keeps "ado"; the value is not trimmed, so
					// "CDataApp= excel" yields " excel".
					if (equalIndex + 1 < pair.Length) {
						platform = pair.Substring(equalIndex + 1);
					}
				}
			}
			return platform;
		}

		/// <summary>
		/// Builds but does not throw the exception, so the indexer can write throw at each call
		/// site.
		/// </summary>
		Exception InvalidKeyword(string keyword) {
			return new ArgumentException(ErrorFactory.Format("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		/// <summary>
		/// Receives the spaced display name and writes it unnormalized to the base dictionary,
		/// while UserInputProperties gets the normalized key and the raw, unconverted value.
		/// </summary>
		private void SetValue(string key, object value) {
			// Null is passed to the base indexer as null; any other value is stored as its string
			// form.
			base[key] = (value == null) ? null : Convert.ToString(value);
			// Example: "Use Connection Pooling" becomes "useconnectionpooling", the same form
			// TryGetValue and TrySetValue use.
			string normalizedKey = regex.Replace(key, "").ToLowerInvariant();
			this.UserInputProperties.Set(normalizedKey, value);
		}

		/// <summary>
		/// Lookups go in fixed order: store, hidden-name list, then the "_persist_" prefix; a name
		/// matched at any of these steps returns true even when the stored value is null.
		/// </summary>
		public override bool TryGetValue(string key, out object value) {
			key = regex.Replace(key, "").ToLowerInvariant();
			value = null;
			if (PropertyManagerInternal.TryGetValue(key, out value)) {
				return true;
			} else if (ProviderUndocumentedPropertyList.Contains(key)) {
				if (UndocumentedProperties.ContainsKey(key)){
					value = UndocumentedProperties[key];
				} else {
					value = null;
				}
				return true;
			} else if(key.StartsWith("_persist_")) {
				string stored;
				if (UndocumentedProperties.TryGetValue(key, out stored)) {
					value = stored;
				}
				return true;
			}
			return false;
		}

		internal Dictionary<string, string> UndocumentedProperties {
			get {
				if (_undocumentedProperties == null) {
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}
		/// <summary>
		/// Filled by SetValue on every typed-property or indexer write; nothing in this class reads
		/// it back.
		/// </summary>
		internal ColumnIndex UserInputProperties {
			get {
				if (_userInputProperties == null) {
					_userInputProperties = new ColumnIndex();
				}
				return _userInputProperties;
			}
		}
		/// <summary>
		/// Computed on first use so every instance works from its own copy of the default list.
		/// </summary>
		private List<string> ProviderUndocumentedPropertyList {
			get {
				if (_providerUndocumentedPropertyList == null) {
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
				return _providerUndocumentedPropertyList;
			}
		}
		private static List<string> GetDefaultUndocumentedPropertyList() {
			// Entries are lowercase without spaces so they match keys after normalization;
			// Contains scans the list in order with an ordinal, case-sensitive comparison.
			return new List<string>() { "allowloadlocalinfile", "allowlocalinfile", "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "minimumdatetime", "oauthencryptkey", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "password", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "readonly", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "scope", "selectmethod", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "transactionasbatch", "uid", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "usedefaultdimensions", "usedefaultmetrics", "useinternalsecurityapi", "useplatformsslvalidator", "user", "useragent", "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout" };
		}

		/// <summary>Sets the value associated with the specified key.</summary>
		/// <param name="key">The key of the entry to set.</param>
		/// <param name="value">The value to set for the specified key.</param>
		/// <returns>Whether <paramref name="value"/> was valid for the given <paramref name="key"/>.</returns>
		private bool TrySetValue(string key, object value) {
			// Normalizes first, so "Auth Scheme" and "AUTHSCHEME" reach the store as "authscheme".
			key = regex.Replace(key, "").ToLowerInvariant();
			if (PropertyManagerInternal.TrySetValue(key, value)) {
				// The name the store gives back for the key is what SetValue uses as the base
				// dictionary key, so both stores hold the same setting under their own naming.
				string normalizedKey = PropertyManagerInternal.GetValue(key);
				// The store has already taken the value at this point; the false result only
				// reports that no name was returned and nothing was mirrored.
				if (StringUtil.IsNullOrEmpty(normalizedKey)) {
					return false;
				} else {
					SetValue(normalizedKey, value);
				}
				return true;
			} else if (ProviderUndocumentedPropertyList.Contains(key)) {
				if (UndocumentedProperties.ContainsKey(key)) {
					// Convert.ToString of a null object gives an empty string, so a hidden name
					// set to null is stored as "" and is written out by the ConnectionString
					// getter.
					UndocumentedProperties[key] = Convert.ToString(value);
				} else {
					UndocumentedProperties.Add(key, Convert.ToString(value));
				}
				return true;
			} else {
				// Any other key, including one starting with "_persist_", is rejected here, so the
				// indexer setter throws for it.
				return false;
			}
		}
		#endregion
	}
}

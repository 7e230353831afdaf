using System;
using System.Data.Common;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using ODataProvider;

namespace System.Data.CData.OData {
  /// <summary>
  /// The ODataConnectionStringBuilder class provides a simple way to create and manage the contents of connection strings used 
  /// by the ODataConnection class.
  /// </summary>
  [DefaultProperty("URL")]
  public class ODataConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Settings store behind every typed property. It is built lazily on first access, and it is
    /// rebuilt each time a non-empty connection string is assigned. Anything read from it before
    /// that assignment comes from the replaced instance.
    /// </summary>
    SettingsBase _platPropertyManager;
    /// <summary>
    /// Cached keyword list for Keys. It is filled once per builder, and it is not refreshed when
    /// the settings store is replaced.
    /// </summary>
    ReadOnlyCollection<string> _validKeyWords;
    /// <summary>
    /// Values for keys in the undocumented list, stored as strings under lower-cased,
    /// whitespace-free names. They are created lazily and dropped by Clear.
    /// </summary>
    Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Record of values written through the typed setters or the indexer, keyed by normalized name
    /// such as "authscheme". It is dropped by Clear.
    /// </summary>
    ArgumentList _userInputProperties;
    /// <summary>
    /// Lower-cased names accepted as hidden options, built once per builder. A key must be in this
    /// list before TrySetValue stores it in UndocumentedProperties.
    /// </summary>
    List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// The ODataConnectionStringBuilder constructor
    /// </summary>
    public ODataConnectionStringBuilder() : this("") {}
    StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    /// <summary>
    /// Matches runs of whitespace. Keys are stripped of whitespace and lower-cased before lookup,
    /// so "Auth Scheme", "AuthScheme" and "authscheme" all reach the same setting.
    /// </summary>
    static Regex regex = new Regex(@"\s+");
    /// <summary>
    /// The ODataConnectionStringBuilder constructor
    /// </summary>
    /// <param name="connString">The connection string to initialize the connection object</param>
    public ODataConnectionStringBuilder(string connString) {
      // Goes through the ConnectionString setter, so the parameterless constructor's empty string
      // takes the early-return path. The settings store is then created later, with a null
      // platform, on first use of PropertyManagerInternal.
      ConnectionString = connString;
    }
    [Browsable(false)]
    internal SettingsBase PropertyManagerInternal {
      get {
        // Lazy creation keeps a builder usable even when no connection string has been assigned.
        // The null argument means no platform was taken from a CDataApp entry.
        if (_platPropertyManager == null) {
          _platPropertyManager = SettingsBase.S(null);
        }
        return _platPropertyManager;
      }
    }
    /// <summary>
    /// The string used to open the connection.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The ConnectionString property contains a semicolon-delimited list of attributes that use the 'attribute=value' format 
    /// common to all ADO.NET connection strings (except for the URI attribute). For example:
    /// </para>
    /// <para><c>
    /// "URL=http://MyOdataSite/DataService.svc;User=jsmith;Password=secret"</c>
    /// </para>
    /// <para>
    /// The list of attributes supported in the connection string can be found in Connecting to OData.
    /// </para>
    /// </remarks>
    public string ConnectionString {
    	// Rebuilds the string from current values rather than returning the stored text. Key order
    	// follows Keys, and the hidden options follow them.
    	get {
    		ConnectionStringWriter builder = new ConnectionStringWriter();
    		foreach (object keyObj in Keys)
		    {
		    	// Keys are written in lower case, so a round trip turns "Auth Scheme=..." into a
		    	// lower-cased key. TryGetValue strips whitespace when it reads the key back.
		    	string keystr = ((string)keyObj).ToLowerInvariant();
		    	object objValue;
		    	// Only keys the base class would serialize and that resolve through TryGetValue
		    	// are written. A key unknown to both the settings store and the hidden list is
		    	// skipped and does not cause an error.
		    	if (ShouldSerialize(keystr) && TryGetValue(keystr, out objValue)) {
		    		// Values are formatted with the invariant culture, so numbers and booleans
		    		// come out the same on every machine locale. For example, 1000 is written as
		    		// "1000" and true as "True". A null value is passed through as null.
		    		builder.B(keystr, this[keystr] == null ? null : Convert.ToString(this[keystr], System.Globalization.CultureInfo.InvariantCulture));
		    	}
		    }
		    // Hidden options are written after the documented ones, in the order of the
		    // hidden-name list. Only names that were actually set are emitted, so an unset hidden
		    // option never appears as an empty pair.
		    foreach(string prop in ProviderUndocumentedPropertyList) {
		    	string keystr = prop.ToLowerInvariant();
		    	if (UndocumentedProperties.ContainsKey(keystr))  {
		    		builder.B(keystr, UndocumentedProperties[keystr]);
		    	}
		    }
        return builder.H(); 
    	}
    	set {
    		// A null or empty string bypasses parsing and platform detection and leaves the
    		// current settings store in place. The base class treats this as clearing the builder,
    		// which reaches the overridden Clear.
    		if (String.IsNullOrEmpty(value)) {
    			base.ConnectionString = value;
    			return;
    		}
          // The store is replaced before parsing, because the CDataApp value chooses which store
          // is built. Values held by the previous store are not carried over. This must stay ahead
          // of the base assignment below, because that assignment pushes every pair into this new
          // store.
          _platPropertyManager = SettingsBase.S(GetPlatform(value));

          // Each pair is re-emitted through the writer so that the base parser receives a
          // normalized string, whatever quoting or spacing the caller used.
          ConnectionStringParser parser = new ConnectionStringParser(value);
          ConnectionStringPair pair;
          ConnectionStringWriter builder = new ConnectionStringWriter();
          // The parser returns null once the input is exhausted. A pair with a duplicate key is
          // written again, and the later value wins when the base applies it.
          while ((pair = parser.H()) != null) {
            builder.B(pair.S, pair.p);
          }
          // Assigning the base ConnectionString clears the builder through the overridden Clear.
          // It then sets each pair through this[key], so every key runs through TrySetValue. Any
          // keyword that is neither a known setting nor a hidden option makes the whole assignment
          // throw ArgumentException.
          base.ConnectionString = builder.H();
    	}
    }
    /// <summary> The authentication secret used to request and obtain the OAuth Access Token. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Auth Key")]
    [Description("The authentication secret used to request and obtain the OAuth Access Token.")]
    [Category("OAuth")]
    public string AuthKey {
      // Every typed property follows the same pattern. The getter reads the settings store. The
      // setter writes the store first, then mirrors the value into the base dictionary and the
      // user-input record under the display name given here. That display name must match the
      // DisplayName attribute and the keyword the store maps back to.
      get { return PropertyManagerInternal.D; }
      // The store is updated before SetValue, so a rejected or converted value in the store does
      // not stop the base entry from holding the raw caller value.
      set { PropertyManagerInternal.D = value; SetValue("Auth Key", value); }
    }

    /// <summary> The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, NEGOTIATE, or SHAREPOINTONLINE. </summary>
    [DisplayName("Auth Scheme")]
    [MyBrowsable()]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, NEGOTIATE, or SHAREPOINTONLINE.")]
    [DefaultValue("None")]
    [CandidateValue("None,AzureAD,Basic,Digest,Negotiate,NTLM,OAuth,SharePointOnline")]
    public string AuthScheme {
      get { return PropertyManagerInternal.H; }
      set { PropertyManagerInternal.H = value; SetValue("Auth Scheme", value); }
    }

    /// <summary> The authentication token used to request and obtain the OAuth Access Token. </summary>
    [Description("The authentication token used to request and obtain the OAuth Access Token.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("Auth Token")]
    public string AuthToken {
      get { return PropertyManagerInternal.W; }
      set { PropertyManagerInternal.W = value; SetValue("Auth Token", value); }
    }

    /// <summary> Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider . </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
    [DisplayName("Auto Cache")]
    [DefaultValue(false)]
    public bool AutoCache {
      // Stored in the base dictionary as "True" or "False" through Convert.ToString. The getter
      // still returns the store's typed value.
      get { return PropertyManagerInternal.B; }
      set { PropertyManagerInternal.B = value; SetValue("Auto Cache", value); }
    }

    /// <summary> The Azure Active Directory tenant to authenticate against (only used with Azure AD OAuth). </summary>
    [DefaultValue("")]
    [Description("The Azure Active Directory tenant to authenticate against (only used with Azure AD OAuth).")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Azure Authentication")]
    [DisplayName("Azure AD Tenant")]
    public string AzureADTenant {
      get { return PropertyManagerInternal.J; }
      set { PropertyManagerInternal.J = value; SetValue("Azure AD Tenant", value); }
    }

    /// <summary> The Azure Active resource to authenticate to (used during Azure OAuth exchange). </summary>
    [MyBrowsable()]
    [DefaultValue("")]
    [Category("Azure Authentication")]
    [Description("The Azure Active resource to authenticate to (used during Azure OAuth exchange).")]
    [DisplayName("Azure Resource")]
    [RefreshProperties(RefreshProperties.All)]
    public string AzureResource {
      get { return PropertyManagerInternal.C; }
      set { PropertyManagerInternal.C = value; SetValue("Azure Resource", value); }
    }

    /// <summary> The Microsoft Online tenant being used to access data. If not specified, your default tenant is used. </summary>
    [DisplayName("Azure Tenant")]
    [Description("The Microsoft Online tenant being used to access data. If not specified, your default tenant is used.")]
    [Category("Azure Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [MyBrowsable()]
    public string AzureTenant {
      get { return PropertyManagerInternal.l; }
      set { PropertyManagerInternal.l = value; SetValue("Azure Tenant", value); }
    }

    /// <summary> The maximum size of each batch operation to submit. </summary>
    [DefaultValue(0)]
    [DisplayName("Batch Size")]
    [Category("")]
    [Description("The maximum size of each batch operation to submit.")]
    [RefreshProperties(RefreshProperties.All)]
    public int BatchSize {
      // Under the shown default of 0, the default batch-size value is used.
      get { return PropertyManagerInternal.t; }
      set { PropertyManagerInternal.t = value; SetValue("Batch Size", value); }
    }

    /// <summary> This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Browsable Schemas")]
    [Description("This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.")]
    [Category("Schema")]
    public string BrowsableSchemas {
      get { return PropertyManagerInternal.N; }
      set { PropertyManagerInternal.N = value; SetValue("Browsable Schemas", value); }
    }

    /// <summary> The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data. </summary>
    [Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
    [Category("Caching")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Cache Connection")]
    public string CacheConnection {
      get { return PropertyManagerInternal.p; }
      set { PropertyManagerInternal.p = value; SetValue("Cache Connection", value); }
    }

    /// <summary> Specifies the path to the cache when caching to a file. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("%APPDATA%\\CData\\OData Data Provider")]
    [DisplayName("Cache Location")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [Category("Caching")]
    public string CacheLocation {
      get { return PropertyManagerInternal.m; }
      set { PropertyManagerInternal.m = value; SetValue("Cache Location", value); }
    }

    /// <summary> This property determines whether or not to cache the table metadata to a file store. </summary>
    [DisplayName("Cache Metadata")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue(false)]
    [Description("This property determines whether or not to cache the table metadata to a file store.")]
    public bool CacheMetadata {
      get { return PropertyManagerInternal.kfn; }
      set { PropertyManagerInternal.kfn = value; SetValue("Cache Metadata", value); }
    }

    /// <summary> The name of the provider to be used to cache data. </summary>
    [Category("Caching")]
    [Description("The name of the provider to be used to cache data.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Cache Provider")]
    public string CacheProvider {
      get { return PropertyManagerInternal.Y; }
      set { PropertyManagerInternal.Y = value; SetValue("Cache Provider", value); }
    }

    /// <summary> The tolerance for stale data in the cache specified in seconds when using AutoCache . </summary>
    [DefaultValue(600)]
    [Category("Caching")]
    [DisplayName("Cache Tolerance")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
    public int CacheTolerance {
      // The default of 600 seconds lets cached rows be up to ten minutes old before AutoCache
      // treats them as stale.
      get { return PropertyManagerInternal.y; }
      set { PropertyManagerInternal.y = value; SetValue("Cache Tolerance", value); }
    }

    /// <summary> The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("OAuth")]
    [DisplayName("Callback URL")]
    [Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
    public string CallbackURL {
      get { return PropertyManagerInternal.i; }
      set { PropertyManagerInternal.i = value; SetValue("Callback URL", value); }
    }

    /// <summary> The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed. </summary>
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(0)]
    [DisplayName("Connection Life Time")]
    [Description("The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.")]
    public int ConnectionLifeTime {
      // Measured in seconds, with 0 as the shown default.
      get { return PropertyManagerInternal.K; }
      set { PropertyManagerInternal.K = value; SetValue("Connection Life Time", value); }
    }

    /// <summary> Whether or not to continue after encountering an error on a batch request. </summary>
    [Description("Whether or not to continue after encountering an error on a batch request.")]
    [Category("")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Continue On Error")]
    public bool ContinueOnError {
      get { return PropertyManagerInternal.kfo; }
      set { PropertyManagerInternal.kfo = value; SetValue("Continue On Error", value); }
    }

    /// <summary> Allows cookies to be manually specified in name=value pairs separated by a semicolon. </summary>
    [Description("Allows cookies to be manually specified in name=value pairs separated by a semicolon.")]
    [Category("")]
    [DisplayName("Cookies")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string Cookies {
      get { return PropertyManagerInternal.b; }
      set { PropertyManagerInternal.b = value; SetValue("Cookies", value); }
    }

    /// <summary> Other headers as determined by the user (optional). </summary>
    [DefaultValue("")]
    [Description("Other headers as determined by the user (optional).")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DisplayName("Custom Headers")]
    public string CustomHeaders {
      get { return PropertyManagerInternal.s; }
      set { PropertyManagerInternal.s = value; SetValue("Custom Headers", value); }
    }

    /// <summary> The custom query string to be included in the request. </summary>
    [Category("")]
    [DisplayName("Custom Url Params")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The custom query string to be included in the request.")]
    public string CustomUrlParams {
      get { return PropertyManagerInternal.T; }
      set { PropertyManagerInternal.T = value; SetValue("Custom Url Params", value); }
    }

    /// <summary> The data format to retrieve data in. Select either ATOM or JSON. </summary>
    [Category("")]
    [DefaultValue("AUTO")]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("AUTO,ATOM,JSON")]
    [DisplayName("Data Format")]
    [Description("The data format to retrieve data in. Select either ATOM or JSON.")]
    public string DataFormat {
      get { return PropertyManagerInternal.e; }
      set { PropertyManagerInternal.e = value; SetValue("Data Format", value); }
    }

    /// <summary> Whether or  not the CData ADO.NET Provider for OData should use atomic batch operations. </summary>
    [DefaultValue(true)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Whether or  not the CData ADO.NET Provider for OData should use atomic batch operations.")]
    [DisplayName("Enable Atomic Batch Operations")]
    public bool EnableAtomicBatchOperations {
      get { return PropertyManagerInternal.E; }
      set { PropertyManagerInternal.E = value; SetValue("Enable Atomic Batch Operations", value); }
    }

    /// <summary> Indicates whether the asterisk should be expanded in the $select query parameter. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Expand Asterisk")]
    [Description("Indicates whether the asterisk should be expanded in the $select query parameter.")]
    [Category("")]
    public bool ExpandAsterisk {
      get { return PropertyManagerInternal.A; }
      set { PropertyManagerInternal.A = value; SetValue("Expand Asterisk", value); }
    }

    /// <summary> URL to the OData entity set. For example, http://MySite/MyOrganization/EntitySet. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("URL to the OData entity set. For example, http://MySite/MyOrganization/EntitySet.")]
    [Category("Authentication")]
    [DisplayName("Feed URL")]
    public string FeedURL {
      get { return PropertyManagerInternal.o; }
      set { PropertyManagerInternal.o = value; SetValue("Feed URL", value); }
    }

    /// <summary> A password used to authenticate to a proxy-based firewall. </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [Description("A password used to authenticate to a proxy-based firewall.")]
    [Category("Firewall")]
    [DisplayName("Firewall Password")]
    public string FirewallPassword {
      get { return PropertyManagerInternal.kfp; }
      set { PropertyManagerInternal.kfp = value; SetValue("Firewall Password", value); }
    }

    /// <summary> The TCP port for a proxy-based firewall. </summary>
    [DefaultValue(0)]
    [Description("The TCP port for a proxy-based firewall.")]
    [DisplayName("Firewall Port")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    public int FirewallPort {
      // The default of 0 means no firewall port has been given. FirewallType defaults to NONE, so
      // no firewall is used unless both are set.
      get { return PropertyManagerInternal.G; }
      set { PropertyManagerInternal.G = value; SetValue("Firewall Port", value); }
    }

    /// <summary> The name or IP address of a proxy-based firewall. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The name or IP address of a proxy-based firewall.")]
    [Category("Firewall")]
    [DisplayName("Firewall Server")]
    public string FirewallServer {
      get { return PropertyManagerInternal.Q; }
      set { PropertyManagerInternal.Q = value; SetValue("Firewall Server", value); }
    }

    /// <summary> The protocol used by a proxy-based firewall. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Type")]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Description("The protocol used by a proxy-based firewall.")]
    [Category("Firewall")]
    [DefaultValue("NONE")]
    public string FirewallType {
      get { return PropertyManagerInternal.g; }
      set { PropertyManagerInternal.g = value; SetValue("Firewall Type", value); }
    }

    /// <summary> The user name to use to authenticate with a proxy-based firewall. </summary>
    [DefaultValue("")]
    [Category("Firewall")]
    [DisplayName("Firewall User")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The user name to use to authenticate with a proxy-based firewall.")]
    public string FirewallUser {
      get { return PropertyManagerInternal.k; }
      set { PropertyManagerInternal.k = value; SetValue("Firewall User", value); }
    }

    /// <summary> Indicates if navigation parent columns should be included on navigation views. </summary>
    [DisplayName("Include Navigation Parent Columns")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Indicates if navigation parent columns should be included on navigation views.")]
    [Category("")]
    public bool IncludeNavigationParentColumns {
      get { return PropertyManagerInternal.n; }
      set { PropertyManagerInternal.n = value; SetValue("Include Navigation Parent Columns", value); }
    }

    /// <summary> Adds a input only ParentReference column for bulk INSERTs to properly associate children during a deep insert with the same parent. </summary>
    [DisplayName("Include Reference Column")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("Adds a input only ParentReference column for bulk INSERTs to properly associate children during a deep insert with the same parent.")]
    [Category("")]
    public bool IncludeReferenceColumn {
      get { return PropertyManagerInternal.kfq; }
      set { PropertyManagerInternal.kfq = value; SetValue("Include Reference Column", value); }
    }

    /// <summary> Set this property to initiate the process to obtain or refresh the OAuth access token when you connect. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("OFF,REFRESH,GETANDREFRESH")]
    [DefaultValue("OFF")]
    [Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
    [Category("OAuth")]
    [DisplayName("Initiate OAuth")]
    public string InitiateOAuth {
      get { return PropertyManagerInternal.u; }
      set { PropertyManagerInternal.u = value; SetValue("Initiate OAuth", value); }
    }

    /// <summary> The Kerberos Key Distribution Center (KDC) service used to authenticate the user. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Kerberos KDC")]
    [Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
    [Category("Kerberos")]
    public string KerberosKDC {
      get { return PropertyManagerInternal.r; }
      set { PropertyManagerInternal.r = value; SetValue("Kerberos KDC", value); }
    }

    /// <summary> The Keytab file containing your pairs of Kerberos principals and encrypted keys. </summary>
    [DisplayName("Kerberos Keytab File")]
    [Category("Kerberos")]
    [Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string KerberosKeytabFile {
      get { return PropertyManagerInternal.f; }
      set { PropertyManagerInternal.f = value; SetValue("Kerberos Keytab File", value); }
    }

    /// <summary> The Kerberos Realm used to authenticate the user. </summary>
    [DisplayName("Kerberos Realm")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The Kerberos Realm used to authenticate the user.")]
    [Category("Kerberos")]
    [DefaultValue("")]
    public string KerberosRealm {
      get { return PropertyManagerInternal.V; }
      set { PropertyManagerInternal.V = value; SetValue("Kerberos Realm", value); }
    }

    /// <summary> The Kerberos KDC of the service. </summary>
    [DisplayName("Kerberos Service KDC")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The Kerberos KDC of the service.")]
    [DefaultValue("")]
    [Category("Kerberos")]
    public string KerberosServiceKDC {
      get { return PropertyManagerInternal.X; }
      set { PropertyManagerInternal.X = value; SetValue("Kerberos Service KDC", value); }
    }

    /// <summary> The Kerberos realm of the service. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Kerberos Service Realm")]
    [Category("Kerberos")]
    [Description("The Kerberos realm of the service.")]
    public string KerberosServiceRealm {
      get { return PropertyManagerInternal.Z; }
      set { PropertyManagerInternal.Z = value; SetValue("Kerberos Service Realm", value); }
    }

    /// <summary> The service principal name (SPN) for the Kerberos Domain Controller. </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
    [Category("Kerberos")]
    [DisplayName("Kerberos SPN")]
    public string KerberosSPN {
      get { return PropertyManagerInternal.HD; }
      set { PropertyManagerInternal.HD = value; SetValue("Kerberos SPN", value); }
    }

    /// <summary> The full file path to an MIT Kerberos credential cache file. </summary>
    [DisplayName("Kerberos Ticket Cache")]
    [Category("Kerberos")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The full file path to an MIT Kerberos credential cache file.")]
    public string KerberosTicketCache {
      get { return PropertyManagerInternal.HH; }
      set { PropertyManagerInternal.HH = value; SetValue("Kerberos Ticket Cache", value); }
    }

    /// <summary> A path to the directory that contains the schema files defining tables, views, and stored procedures. </summary>
    [Category("Schema")]
    [DisplayName("Location")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DefaultValue("%APPDATA%\\CData\\OData Data Provider\\Schema")]
    public string Location {
      get { return PropertyManagerInternal.HW; }
      set { PropertyManagerInternal.HW = value; SetValue("Location", value); }
    }

    /// <summary> A filepath which designates the name and location of the log file. </summary>
    [DefaultValue("")]
    [DisplayName("Logfile")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [Description("A filepath which designates the name and location of the log file.")]
    public string Logfile {
      get { return PropertyManagerInternal.HJ; }
      set { PropertyManagerInternal.HJ = value; SetValue("Logfile", value); }
    }

    /// <summary> Core modules to be included in the log file. </summary>
    [DisplayName("Log Modules")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [DefaultValue("")]
    [Description("Core modules to be included in the log file.")]
    public string LogModules {
      get { return PropertyManagerInternal.HC; }
      set { PropertyManagerInternal.HC = value; SetValue("Log Modules", value); }
    }

    /// <summary> The maximum number of characters for the $filter query parameter. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(-1)]
    [DisplayName("Max Filter Length")]
    [Description("The maximum number of characters for the $filter query parameter.")]
    [Category("")]
    public int MaxFilterLength {
      // The default of -1 marks the limit as unset. The value is only stored here.
      get { return PropertyManagerInternal.kfr; }
      set { PropertyManagerInternal.kfr = value; SetValue("Max Filter Length", value); }
    }

    /// <summary> A string specifying the maximum file count of log files. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(-1)]
    [DisplayName("Max Log File Count")]
    [Description("A string specifying the maximum file count of log files.")]
    [Category("Logging")]
    public int MaxLogFileCount {
      // The default of -1 marks the count as unset.
      get { return PropertyManagerInternal.kfs; }
      set { PropertyManagerInternal.kfs = value; SetValue("Max Log File Count", value); }
    }

    /// <summary> A string specifying the maximum size in bytes for a log file (for example, 10 MB). </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("100MB")]
    [DisplayName("Max Log File Size")]
    [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
    [Category("Logging")]
    public string MaxLogFileSize {
      // This is a string with a unit suffix, such as "100MB", rather than a byte count, so it is
      // not validated as a number in this class.
      get { return PropertyManagerInternal.Hl; }
      set { PropertyManagerInternal.Hl = value; SetValue("Max Log File Size", value); }
    }

    /// <summary> Limits the number of rows returned when no aggregation or GROUP BY is used in the query. This takes precedence over LIMIT clauses. </summary>
    [DisplayName("Max Rows")]
    [DefaultValue(-1)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Limits the number of rows returned when no aggregation or GROUP BY is used in the query. This takes precedence over LIMIT clauses.")]
    public int MaxRows {
      // The default of -1 marks the row limit as unset.
      get { return PropertyManagerInternal.P; }
      set { PropertyManagerInternal.P = value; SetValue("Max Rows", value); }
    }

    /// <summary> The maximum number of characters for the $Select query parameter. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(1000)]
    [DisplayName("Max Select Length")]
    [Description("The maximum number of characters for the $Select query parameter.")]
    [Category("")]
    public int MaxSelectLength {
      // A length cap in characters, 1000 by default.
      get { return PropertyManagerInternal.j; }
      set { PropertyManagerInternal.j = value; SetValue("Max Select Length", value); }
    }

    /// <summary> A boolean indicating navigation properties should be promoted to full views. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [DisplayName("Navigation Properties As Views")]
    [Description("A boolean indicating navigation properties should be promoted to full views.")]
    [Category("")]
    public bool NavigationPropertiesAsViews {
      get { return PropertyManagerInternal.kft; }
      set { PropertyManagerInternal.kft = value; SetValue("Navigation Properties As Views", value); }
    }

    /// <summary> The access token for connecting using OAuth. </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Access Token")]
    [Description("The access token for connecting using OAuth.")]
    [Category("OAuth")]
    public string OAuthAccessToken {
      get { return PropertyManagerInternal.HN; }
      set { PropertyManagerInternal.HN = value; SetValue("OAuth Access Token", value); }
    }

    /// <summary> The OAuth access token secret for connecting using OAuth. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth Access Token Secret")]
    [Description("The OAuth access token secret for connecting using OAuth.")]
    [Category("OAuth")]
    public string OAuthAccessTokenSecret {
      get { return PropertyManagerInternal.Hp; }
      set { PropertyManagerInternal.Hp = value; SetValue("OAuth Access Token Secret", value); }
    }

    /// <summary> The URL to retrieve the OAuth access token from. </summary>
    [DisplayName("OAuth Access Token URL")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The URL to retrieve the OAuth access token from.")]
    [Category("OAuth")]
    [DefaultValue("")]
    public string OAuthAccessTokenURL {
      get { return PropertyManagerInternal.Hm; }
      set { PropertyManagerInternal.Hm = value; SetValue("OAuth Access Token URL", value); }
    }

    /// <summary> The authorization URL for the OAuth service. </summary>
    [DisplayName("OAuth Authorization URL")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DefaultValue("")]
    [Description("The authorization URL for the OAuth service.")]
    public string OAuthAuthorizationURL {
      get { return PropertyManagerInternal.HY; }
      set { PropertyManagerInternal.HY = value; SetValue("OAuth Authorization URL", value); }
    }

    /// <summary> The client Id assigned when you register your application with an OAuth authorization server. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
    [Category("OAuth")]
    [DisplayName("OAuth Client Id")]
    public string OAuthClientId {
      get { return PropertyManagerInternal.Hi; }
      set { PropertyManagerInternal.Hi = value; SetValue("OAuth Client Id", value); }
    }

    /// <summary> The client secret assigned when you register your application with an OAuth authorization server. </summary>
    [DisplayName("OAuth Client Secret")]
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    [Category("OAuth")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthClientSecret {
      get { return PropertyManagerInternal.Hb; }
      set { PropertyManagerInternal.Hb = value; SetValue("OAuth Client Secret", value); }
    }

    /// <summary> The lifetime in seconds of the OAuth AccessToken. </summary>
    [DefaultValue("")]
    [Description("The lifetime in seconds of the OAuth AccessToken.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Expires In")]
    public string OAuthExpiresIn {
      // Held as a string of seconds, not an int, so an empty value can mean "not known".
      get { return PropertyManagerInternal.Hs; }
      set { PropertyManagerInternal.Hs = value; SetValue("OAuth Expires In", value); }
    }

    /// <summary> The grant type for the OAuth flow. </summary>
    [DisplayName("OAuth Grant Type")]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("CODE,CLIENT,PASSWORD")]
    [DefaultValue("CODE")]
    [Description("The grant type for the OAuth flow.")]
    [Category("OAuth")]
    public string OAuthGrantType {
      get { return PropertyManagerInternal.HT; }
      set { PropertyManagerInternal.HT = value; SetValue("OAuth Grant Type", value); }
    }

    /// <summary> Whether to include the callback URL in an access token request. </summary>
    [Category("OAuth")]
    [Description("Whether to include the callback URL in an access token request.")]
    [DefaultValue(true)]
    [DisplayName("OAuth Include Callback URL")]
    [RefreshProperties(RefreshProperties.All)]
    public bool OAuthIncludeCallbackURL {
      get { return PropertyManagerInternal.kfu; }
      set { PropertyManagerInternal.kfu = value; SetValue("OAuth Include Callback URL", value); }
    }

    /// <summary> A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value. </summary>
    [Category("OAuth")]
    [Description("A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value.")]
    [DefaultValue("")]
    [DisplayName("OAuth Params")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthParams {
      get { return PropertyManagerInternal.He; }
      set { PropertyManagerInternal.He = value; SetValue("OAuth Params", value); }
    }

    /// <summary> How to pass Client Id and Secret with OAuthGrantType is set to Password. </summary>
    [DefaultValue("Post")]
    [CandidateValue("Post,Basic")]
    [Description("How to pass Client Id and Secret with OAuthGrantType is set to Password.")]
    [DisplayName("OAuth Password Grant Mode")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    public string OAuthPasswordGrantMode {
      get { return PropertyManagerInternal.Ho; }
      set { PropertyManagerInternal.Ho = value; SetValue("OAuth Password Grant Mode", value); }
    }

    /// <summary> The OAuth refresh token for the corresponding OAuth access token. </summary>
    [DefaultValue("")]
    [Description("The OAuth refresh token for the corresponding OAuth access token.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Refresh Token")]
    public string OAuthRefreshToken {
      get { return PropertyManagerInternal.HA; }
      set { PropertyManagerInternal.HA = value; SetValue("OAuth Refresh Token", value); }
    }

    /// <summary> The URL to refresh the OAuth token from. </summary>
    [DisplayName("OAuth Refresh Token URL")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The URL to refresh the OAuth token from.")]
    [Category("OAuth")]
    public string OAuthRefreshTokenURL {
      get { return PropertyManagerInternal.HQ; }
      set { PropertyManagerInternal.HQ = value; SetValue("OAuth Refresh Token URL", value); }
    }

    /// <summary> The URL the service provides to retrieve request tokens from. This is required in OAuth 1.0. </summary>
    [Category("OAuth")]
    [DisplayName("OAuth Request Token URL")]
    [Description("The URL the service provides to retrieve request tokens from. This is required in OAuth 1.0.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string OAuthRequestTokenURL {
      get { return PropertyManagerInternal.Hg; }
      set { PropertyManagerInternal.Hg = value; SetValue("OAuth Request Token URL", value); }
    }
    /// <summary> The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH . Alternatively, you can hold this location in memory by specifying a value starting with 'memory://'. </summary>
    [DefaultValue("%APPDATA%\\CData\\OData Data Provider\\OAuthSettings.txt")]
    [Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH . Alternatively, you can hold this location in memory by specifying a value starting with 'memory://'.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DisplayName("OAuth Settings Location")]
    public string OAuthSettingsLocation {
      get { return PropertyManagerInternal.Hk; }
      set { PropertyManagerInternal.Hk = value; SetValue("OAuth Settings Location", value); }
    }

    /// <summary> The Unix epoch timestamp in milliseconds when the current Access Token was created. </summary>
    [Category("OAuth")]
    [Description("The Unix epoch timestamp in milliseconds when the current Access Token was created.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth Token Timestamp")]
    public string OAuthTokenTimestamp {
      get { return PropertyManagerInternal.Hu; }
      // A string of milliseconds since the Unix epoch, so it can exceed the int range that the
      // other numeric settings use.
      set { PropertyManagerInternal.Hu = value; SetValue("OAuth Token Timestamp", value); }
    }

    /// <summary> The verifier code returned from the OAuth authorization URL. </summary>
    [DefaultValue("")]
    [DisplayName("OAuth Verifier")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [Description("The verifier code returned from the OAuth authorization URL.")]
    public string OAuthVerifier {
      get { return PropertyManagerInternal.Hr; }
      set { PropertyManagerInternal.Hr = value; SetValue("OAuth Verifier", value); }
    }

    /// <summary> The version of OAuth being used. </summary>
    [DisplayName("OAuth Version")]
    [DefaultValue("2.0")]
    [CandidateValue("1.0,2.0")]
    [Description("The version of OAuth being used.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    public string OAuthVersion {
      get { return PropertyManagerInternal.Hf; }
      set { PropertyManagerInternal.Hf = value; SetValue("OAuth Version", value); }
    }

    /// <summary> The version of OData to use. By default the provider will attempt to autodetect the version. </summary>
    [DisplayName("OData Version")]
    [DefaultValue("AUTO")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [Description("The version of OData to use. By default the provider will attempt to autodetect the version.")]
    [CandidateValue("AUTO,2.0,3.0,4.0")]
    public string ODataVersion {
      get { return PropertyManagerInternal.HV; }
      set { PropertyManagerInternal.HV = value; SetValue("OData Version", value); }
    }

    /// <summary> Use offline mode to get the data from the cache instead of the live source. </summary>
    [Category("Caching")]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Offline")]
    public bool Offline {
      get { return PropertyManagerInternal.kfv; }
      set { PropertyManagerInternal.kfv = value; SetValue("Offline", value); }
    }

    /// <summary> These hidden properties are used only in specific use cases. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("")]
    [DisplayName("Other")]
    [Description("These hidden properties are used only in specific use cases.")]
    public string Other {
      get { return PropertyManagerInternal.HX; }
      set { PropertyManagerInternal.HX = value; SetValue("Other", value); }
    }

    /// <summary> The maximum number of results to return per page from OData. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(1000)]
    [DisplayName("Pagesize")]
    [Description("The maximum number of results to return per page from OData.")]
    [Category("")]
    public int Pagesize {
      // Results per page, 1000 by default.
      get { return PropertyManagerInternal.kfw; }
      set { PropertyManagerInternal.kfw = value; SetValue("Pagesize", value); }
    }

    /// <summary> The password used to authenticate the user. </summary>
    [MyBrowsable()]
    [PasswordPropertyText(true)]
    [Description("The password used to authenticate the user.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Authentication")]
    [DisplayName("Password")]
    public string Password {
      get { return PropertyManagerInternal.HZ; }
      set { PropertyManagerInternal.HZ = value; SetValue("Password", value); }
    }

    /// <summary> The allowed idle time for a connection before it is closed. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(60)]
    [DisplayName("Pool Idle Timeout")]
    [Description("The allowed idle time for a connection before it is closed.")]
    [Category("")]
    public int PoolIdleTimeout {
      // The pool timings below are in seconds. With the defaults, an idle connection is kept for
      // 60 seconds and a caller waits up to 60 seconds for a free one.
      get { return PropertyManagerInternal.kfx; }
      set { PropertyManagerInternal.kfx = value; SetValue("Pool Idle Timeout", value); }
    }

    /// <summary> The maximum connections in the pool. </summary>
    [DisplayName("Pool Max Size")]
    [DefaultValue(100)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The maximum connections in the pool.")]
    [Category("")]
    public int PoolMaxSize {
      // With the defaults, the pool holds between 1 and 100 connections. These settings are stored
      // independently, so nothing here checks that the minimum is at most the maximum.
      get { return PropertyManagerInternal.kfy; }
      set { PropertyManagerInternal.kfy = value; SetValue("Pool Max Size", value); }
    }

    /// <summary> The minimum number of connections in the pool. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(1)]
    [DisplayName("Pool Min Size")]
    [Description("The minimum number of connections in the pool.")]
    [Category("")]
    public int PoolMinSize {
      get { return PropertyManagerInternal.kfz; }
      set { PropertyManagerInternal.kfz = value; SetValue("Pool Min Size", value); }
    }

    /// <summary> The max seconds to wait for an available connection. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(60)]
    [DisplayName("Pool Wait Time")]
    [Description("The max seconds to wait for an available connection.")]
    [Category("")]
    public int PoolWaitTime {
      get { return PropertyManagerInternal.kga; }
      set { PropertyManagerInternal.kga = value; SetValue("Pool Wait Time", value); }
    }

    /// <summary> The authentication type to use to authenticate to the ProxyServer proxy. </summary>
    [Category("Proxy")]
    [Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [DefaultValue("BASIC")]
    [DisplayName("Proxy Auth Scheme")]
    public string ProxyAuthScheme {
      get { return PropertyManagerInternal.WD; }
      set { PropertyManagerInternal.WD = value; SetValue("Proxy Auth Scheme", value); }
    }

    /// <summary> This indicates whether to use the system proxy settings or not. </summary>
    [DisplayName("Proxy Auto Detect")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [Description("This indicates whether to use the system proxy settings or not.")]
    [Category("Proxy")]
    public bool ProxyAutoDetect {
      get { return PropertyManagerInternal.kgb; }
      set { PropertyManagerInternal.kgb = value; SetValue("Proxy Auto Detect", value); }
    }

    /// <summary> A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer . </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Proxy")]
    [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
    [DisplayName("Proxy Exceptions")]
    public string ProxyExceptions {
      get { return PropertyManagerInternal.WH; }
      set { PropertyManagerInternal.WH = value; SetValue("Proxy Exceptions", value); }
    }

    /// <summary> A password to be used to authenticate to the ProxyServer proxy. </summary>
    [DisplayName("Proxy Password")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [Category("Proxy")]
    [Description("A password to be used to authenticate to the ProxyServer proxy.")]
    [DefaultValue("")]
    public string ProxyPassword {
      get { return PropertyManagerInternal.WW; }
      set { PropertyManagerInternal.WW = value; SetValue("Proxy Password", value); }
    }

    /// <summary> The TCP port the ProxyServer proxy is running on. </summary>
    [Description("The TCP port the ProxyServer proxy is running on.")]
    [Category("Proxy")]
    [DisplayName("Proxy Port")]
    [DefaultValue(80)]
    [RefreshProperties(RefreshProperties.All)]
    public int ProxyPort {
      // The default port of 80 applies even when ProxyServer is empty.
      get { return PropertyManagerInternal.kgc; }
      set { PropertyManagerInternal.kgc = value; SetValue("Proxy Port", value); }
    }

    /// <summary> The hostname or IP address of a proxy to route HTTP traffic through. </summary>
    [DefaultValue("")]
    [DisplayName("Proxy Server")]
    [Category("Proxy")]
    [Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyServer {
      get { return PropertyManagerInternal.WJ; }
      set { PropertyManagerInternal.WJ = value; SetValue("Proxy Server", value); }
    }

    /// <summary> The SSL type to use when connecting to the ProxyServer proxy. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DefaultValue("AUTO")]
    [DisplayName("Proxy SSL Type")]
    [Category("Proxy")]
    [Description("The SSL type to use when connecting to the ProxyServer proxy.")]
    public string ProxySSLType {
      get { return PropertyManagerInternal.WC; }
      set { PropertyManagerInternal.WC = value; SetValue("Proxy SSL Type", value); }
    }

    /// <summary> A user name to be used to authenticate to the ProxyServer proxy. </summary>
    [Description("A user name to be used to authenticate to the ProxyServer proxy.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Proxy")]
    [DisplayName("Proxy User")]
    public string ProxyUser {
      get { return PropertyManagerInternal.Wl; }
      set { PropertyManagerInternal.Wl = value; SetValue("Proxy User", value); }
    }

    /// <summary> This property indicates whether or not to include pseudo columns as columns to the table. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("")]
    [DisplayName("Pseudo Columns")]
    [Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
    public string PseudoColumns {
      get { return PropertyManagerInternal.WN; }
      set { PropertyManagerInternal.WN = value; SetValue("Pseudo Columns", value); }
    }

    /// <summary> You can use this property to enforce read-only access to OData from the provider. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Category("")]
    [DisplayName("Readonly")]
    [Description("You can use this property to enforce read-only access to OData from the provider.")]
    public bool Readonly {
      get { return PropertyManagerInternal.I; }
      set { PropertyManagerInternal.I = value; SetValue("Readonly", value); }
    }

    /// <summary> The runtime key used for licensing. </summary>
    [DisplayName("RTK")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The runtime key used for licensing.")]
    [Category("")]
    public string RTK {
      get { return PropertyManagerInternal.Wp; }
      set { PropertyManagerInternal.Wp = value; SetValue("RTK", value); }
    }

    /// <summary> The timezone by which the server's Edm.DateTime values are represented. The value of this property will affect how Edm.DateTime filters and results are converted between the server and the client machine. </summary>
    [DisplayName("Server Time Zone")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The timezone by which the server's Edm.DateTime values are represented. The value of this property will affect how Edm.DateTime filters and results are converted between the server and the client machine.")]
    [Category("")]
    public string ServerTimeZone {
      get { return PropertyManagerInternal.Wm; }
      set { PropertyManagerInternal.Wm = value; SetValue("Server Time Zone", value); }
    }

    /// <summary> The domain of the user when using single sign-on (SSO). </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Share Point SSO Domain")]
    [Description("The domain of the user when using single sign-on (SSO).")]
    [Category("SSO")]
    public string SharePointSSODomain {
      get { return PropertyManagerInternal.WY; }
      set { PropertyManagerInternal.WY = value; SetValue("Share Point SSO Domain", value); }
    }

    /// <summary> Whether or not to use single sign-on (SSO) to authenticate to SharePoint Online. </summary>
    [DisplayName("Share Point Use SSO")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("Whether or not to use single sign-on (SSO) to authenticate to SharePoint Online.")]
    [Category("Authentication")]
    public bool SharePointUseSSO {
      get { return PropertyManagerInternal.L; }
      set { PropertyManagerInternal.L = value; SetValue("Share Point Use SSO", value); }
    }

    /// <summary> The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). </summary>
    [Category("SSL")]
    [DisplayName("SSL Client Cert")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
    [DefaultValue("")]
    public string SSLClientCert {
      get { return PropertyManagerInternal.Wi; }
      set { PropertyManagerInternal.Wi = value; SetValue("SSL Client Cert", value); }
    }

    /// <summary> The password for the TLS/SSL client certificate. </summary>
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [DisplayName("SSL Client Cert Password")]
    [Description("The password for the TLS/SSL client certificate.")]
    [Category("SSL")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLClientCertPassword {
      get { return PropertyManagerInternal.Wb; }
      set { PropertyManagerInternal.Wb = value; SetValue("SSL Client Cert Password", value); }
    }

    /// <summary> The subject of the TLS/SSL client certificate. </summary>
    [DisplayName("SSL Client Cert Subject")]
    [Category("SSL")]
    [Description("The subject of the TLS/SSL client certificate.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("*")]
    public string SSLClientCertSubject {
      // The default "*" is a wildcard subject rather than a specific certificate name.
      get { return PropertyManagerInternal.Ws; }
      set { PropertyManagerInternal.Ws = value; SetValue("SSL Client Cert Subject", value); }
    }

    /// <summary> The type of key store containing the TLS/SSL client certificate. </summary>
    [DefaultValue("USER")]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("SSL")]
    [DisplayName("SSL Client Cert Type")]
    [Description("The type of key store containing the TLS/SSL client certificate.")]
    public string SSLClientCertType {
      get { return PropertyManagerInternal.WT; }
      set { PropertyManagerInternal.WT = value; SetValue("SSL Client Cert Type", value); }
    }

    /// <summary> The certificate to be accepted from the server when connecting using TLS/SSL. </summary>
    [DefaultValue("")]
    [DisplayName("SSL Server Cert")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
    [Category("SSL")]
    public string SSLServerCert {
      get { return PropertyManagerInternal.We; }
      set { PropertyManagerInternal.We = value; SetValue("SSL Server Cert", value); }
    }

    /// <summary> A boolean indicating if we should list stored procedures which return a collection of entities as views. </summary>
    [DisplayName("Stored Procedures As Views")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [Description("A boolean indicating if we should list stored procedures which return a collection of entities as views.")]
    [Category("")]
    public bool StoredProceduresAsViews {
      get { return PropertyManagerInternal.kgd; }
      set { PropertyManagerInternal.kgd = value; SetValue("Stored Procedures As Views", value); }
    }

    /// <summary> Whether you need to specify the base entity's key to query navigation property views. </summary>
    [Description("Whether you need to specify the base entity's key to query navigation property views.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [Category("")]
    [DisplayName("Supports Expand")]
    public bool SupportsExpand {
      get { return PropertyManagerInternal.x; }
      set { PropertyManagerInternal.x = value; SetValue("Supports Expand", value); }
    }

    /// <summary> Set this to true if your OData service supports filters. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [DisplayName("Supports Filter")]
    [Description("Set this to true if your OData service supports filters.")]
    [Category("")]
    public bool SupportsFilter {
      get { return PropertyManagerInternal.kge; }
      set { PropertyManagerInternal.kge = value; SetValue("Supports Filter", value); }
    }

    /// <summary> A boolean indicating if the odata service supports server side formulas. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Supports Formulas")]
    [Description("A boolean indicating if the odata service supports server side formulas.")]
    [Category("")]
    public bool SupportsFormulas {
      get { return PropertyManagerInternal.kgf; }
      set { PropertyManagerInternal.kgf = value; SetValue("Supports Formulas", value); }
    }

    /// <summary> This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Tables")]
    [Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
    [Category("Schema")]
    public string Tables {
      get { return PropertyManagerInternal.Wo; }
      set { PropertyManagerInternal.Wo = value; SetValue("Tables", value); }
    }

    /// <summary> The value in seconds until the timeout error is thrown, canceling the operation. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(60)]
    [DisplayName("Timeout")]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [Category("")]
    public int Timeout {
      // In seconds, 60 by default.
      get { return PropertyManagerInternal.kgg; }
      set { PropertyManagerInternal.kgg = value; SetValue("Timeout", value); }
    }

    /// <summary> URL to the Organization root or the OData services file. For example, http://MySite/MyOrganization. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable()]
    [DisplayName("URL")]
    [Description("URL to the Organization root or the OData services file. For example, http://MySite/MyOrganization.")]
    [Category("Authentication")]
    [DefaultValue("")]
    public string URL {
      get { return PropertyManagerInternal.WA; }
      set { PropertyManagerInternal.WA = value; SetValue("URL", value); }
    }

    /// <summary> Whether or  not the CData ADO.NET Provider for OData should use client side paging. </summary>
    [DisplayName("Use Client Side Paging")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue(false)]
    [Description("Whether or  not the CData ADO.NET Provider for OData should use client side paging.")]
    public bool UseClientSidePaging {
      get { return PropertyManagerInternal.kgh; }
      set { PropertyManagerInternal.kgh = value; SetValue("Use Client Side Paging", value); }
    }

    /// <summary> This property enables connection pooling. </summary>
    [DisplayName("Use Connection Pooling")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("This property enables connection pooling.")]
    [Category("")]
    public bool UseConnectionPooling {
      // Off by default, so the Pool settings are only stored unless pooling is turned on.
      get { return PropertyManagerInternal.U; }
      set { PropertyManagerInternal.U = value; SetValue("Use Connection Pooling", value); }
    }

    /// <summary> Whether or  not the OData source uses Etags. </summary>
    [DisplayName("Use Etags")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [Category("")]
    [Description("Whether or  not the OData source uses Etags.")]
    public bool UseEtags {
      get { return PropertyManagerInternal.kgi; }
      set { PropertyManagerInternal.kgi = value; SetValue("Use Etags", value); }
    }

    /// <summary> Boolean determining if the Id column representing the direct URL to a given entity will be displayed. </summary>
    [DisplayName("Use Id URL")]
    [DefaultValue(false)]
    [Category("")]
    [Description("Boolean determining if the Id column representing the direct URL to a given entity will be displayed.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseIdURL {
      get { return PropertyManagerInternal.kgj; }
      set { PropertyManagerInternal.kgj = value; SetValue("Use Id URL", value); }
    }

    /// <summary> The OData user account used to authenticate. </summary>
    [Category("Authentication")]
    [Description("The OData user account used to authenticate.")]
    [MyBrowsable()]
    [DefaultValue("")]
    [DisplayName("User")]
    [RefreshProperties(RefreshProperties.All)]
    public string User {
      get { return PropertyManagerInternal.WQ; }
      set { PropertyManagerInternal.WQ = value; SetValue("User", value); }
    }

    /// <summary> A filepath pointing to the JSON configuration file containing your custom views. </summary>
    [Category("")]
    [Description("A filepath pointing to the JSON configuration file containing your custom views.")]
    [DefaultValue("")]
    [DisplayName("User Defined Views")]
    [RefreshProperties(RefreshProperties.All)]
    public string UserDefinedViews {
      get { return PropertyManagerInternal.Wg; }
      set { PropertyManagerInternal.Wg = value; SetValue("User Defined Views", value); }
    }

    /// <summary> Boolean determining if simple names should be used for tables and columns. </summary>
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Boolean determining if simple names should be used for tables and columns.")]
    [DisplayName("Use Simple Names")]
    public bool UseSimpleNames {
      get { return PropertyManagerInternal.kgk; }
      set { PropertyManagerInternal.kgk = value; SetValue("Use Simple Names", value); }
    }

    /// <summary> The verbosity level that determines the amount of detail included in the log file. </summary>
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [Category("Logging")]
    [DisplayName("Verbosity")]
    [DefaultValue("1")]
    [RefreshProperties(RefreshProperties.All)]
    public string Verbosity {
      // A string holding a level number, "1" by default, rather than an int.
      get { return PropertyManagerInternal.Wk; }
      set { PropertyManagerInternal.Wk = value; SetValue("Verbosity", value); }
    }

    /// <summary> Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC. </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
    [Category("Schema")]
    [DisplayName("Views")]
    public string Views {
      get { return PropertyManagerInternal.Wu; }
      set { PropertyManagerInternal.Wu = value; SetValue("Views", value); }
    }

    /// <summary>
    /// The value of the specified value/keyword pair.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Connection string keywords are case-insensitive. If the value of the keyword property is not explicitly
    /// set, a localized version of an empty string is returned.
    /// </para>
    /// <para>
    /// Attempting to set the value of a keyword property not supported by OData will throw an ArgumentException.
    /// </para>
    /// </remarks>
    /// <example>
    /// <code>
    /// ODataConnection conn = new ODataConnection();
    /// conn.ConnectionString = "URL=http://MyOdataSite/DataService.svc;User=jsmith;Password=secret";
    /// MessageBox.Show(conn.ConnectionStringBuilder.User + ":" + conn.ConnectionStringBuilder.Password);
    /// conn.ConnectionStringBuilder.Password = "newsecret";
    /// MessageBox.Show(conn.ConnectionString);
    /// </code>
    /// </example>
    public override object this[string key] {
      // Unknown keywords throw rather than returning null. A hidden option that is known but unset
      // returns null, and a known setting returns the store's typed value.
      get {
        object value = null;
        if (TryGetValue(key, out value)) {
          return value;
        }
        // The message is built through ErrorFactory with the keyword as given, before
        // normalization.
        throw InvalidKeyword(key);
      }
      set {
        // A rejected key always surfaces as ArgumentException. The base ConnectionString setter
        // relies on this, so an unsupported keyword fails the whole string.
        if (!TrySetValue(key, value)) {
          throw InvalidKeyword(key);
        }
      }
    }
    
    /// <summary>Clears the contents of the builder.</summary>
    public override void Clear() {
      // This resets the settings store and forgets hidden options and the user-input record. The
      // base ConnectionString setter calls it before applying new pairs, so values from an earlier
      // string do not leak into the new one. The cached keyword list and the hidden-name list are
      // kept.
      PropertyManagerInternal.OUe();
      // Nulling the field is enough, because the UndocumentedProperties getter recreates an empty
      // dictionary on next use.
      _undocumentedProperties = null;
      _userInputProperties = null;
    }
    /// <summary>Gets an ICollection containing the keys of the KeyValuePair items</summary>
    public override ICollection Keys {
      get {
        // The keyword list comes from the store current at first access and is wrapped read-only,
        // so callers cannot add keys through Keys.
        if (_validKeyWords == null) {
          List<String> strList = PropertyManagerInternal.OUh();
          _validKeyWords = new ReadOnlyCollection<string>(strList.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// Removes the item that has the specified key from the ODataConnectionStringBuilder instance.
    /// </summary>
    /// <param name="key">The key of the item to be removed.</param>
    /// <returns>true if the key existed in the ODataConnectionStringBuilder and was removed; 
    /// false if the key doesn't exist.</returns>
    public override bool Remove(string key) {
      // The store is asked to remove the key only when the base held an entry for it, because &&
      // short-circuits. A setting present only in the store reports false and stays in the store.
      if (base.Remove(key) && PropertyManagerInternal.OGc(key)) {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Determines whether this instance contains the specified key
    /// </summary>
    /// <param name="keyword">The key to locate in this instance</param>
    /// <returns>true if this instance contains an entry with the specified key;otherwise, false.</returns>
    public override bool ContainsKey(string keyword) {
      // The store is consulted first, so a known setting counts as contained even when no value
      // was ever assigned. The base is then checked for entries the store does not recognize.
      if (PropertyManagerInternal.OGe(keyword)) {
        return true;
      }
      return base.ContainsKey(keyword);
    }

    // Gets the platform from the connection string.
    private static string GetPlatform(string connString) {
      // "ado" is the platform whenever no usable CDataApp value is found, including when the key
      // is absent or its value is empty.
      string platform = "ado";
      // The match is case-sensitive and can land inside another key or value that contains the
      // same text. Only the first occurrence is examined.
      int cdataAppIndex = connString.IndexOf("CDataApp");
      int cdataAppLength = "CDataApp".Length;
      // There must be at least one character after the name, so a string ending in "CDataApp"
      // yields "ado".
      if (cdataAppIndex > -1 && cdataAppIndex + cdataAppLength < connString.Length) {
        // The name must be followed directly by a space or '=', so a longer key such as
        // "CDataAppX=..." is not taken.
        if (connString[cdataAppIndex + cdataAppLength] == ' ' || connString[cdataAppIndex + cdataAppLength] == '=') {
          // The value runs to the next semicolon after the name, or to the end of the string.
          // Quoting is not considered, so a quoted value containing ';' is cut short.
          int semicolonIndex = connString.IndexOf(";", cdataAppIndex);
          string cdataAppKeyVal = string.Empty;
          if (semicolonIndex > -1) {
            cdataAppKeyVal = connString.Substring(cdataAppIndex, semicolonIndex - cdataAppIndex);
          } else {
            cdataAppKeyVal = connString.Substring(cdataAppIndex);
          }
          // For example, "URL=u;CDataApp=excel;User=x" gives the slice "CDataApp=excel" and
          // returns "excel". "CDataApp =excel" returns "excel" too, because the split is at '='.
          // Spaces after the value are kept.
          int equalIndex = cdataAppKeyVal.IndexOf("=");
          // An empty value such as "CDataApp=;" leaves the '=' as the last character, so the
          // platform stays "ado".
          if (equalIndex > -1 && equalIndex + 1 < cdataAppKeyVal.Length) {
            platform = cdataAppKeyVal.Substring(equalIndex + 1);
          }
        }
      }
      return platform;
    }
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(ErrorFactory.m("Keyword not supported: '{0}'", new object[] { keyword }));
    }
    private void SetValue(string key, object value) {
      // The base dictionary always holds the string form under the display name, for example "Auth
      // Scheme" mapped to "NTLM". A null value removes the text rather than storing "".
      base[key] = value == null ? null : Convert.ToString(value);
      // The display name "Auth Scheme" becomes "authscheme", which is the normalized form
      // TryGetValue and TrySetValue use.
      string name = regex.Replace(key, string.Empty).ToLowerInvariant();
      // The typed value, not its string form, is recorded for user input.
      UserInputProperties.S(name, value);
    }
    /// <summary>
    /// Retrieves the value associated with the specified key
    /// </summary>
    /// <param name="key">The key of the item to retrieved</param>
    /// <param name="value">When this method returns, contains the value associated with the specified key, if the key is found; 
    /// otherwise, the default value for the type of the value parameter. 
    /// This parameter is passed uninitialized.</param>
    /// <returns>true if the ODataConnectionStringBuilder contains the key; otherwise, false.</returns>
    public override bool TryGetValue(string key, out object value) {
      // The key is normalized first, so "Cache Location", "cachelocation" and "CACHELOCATION"
      // resolve alike. The out value is reset so it is null on every path that finds nothing.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      value = null;
      // Known settings win over hidden names when a name could match both.
      if (PropertyManagerInternal.np(key, out value)) {
        return true;
      } else if (ProviderUndocumentedPropertyList.Contains(key)) {
        // A listed hidden option reports true even when unset, with a null value, so the
        // ConnectionString getter and the indexer treat it as a valid keyword.
        if (UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        } else {
          value = null;
        }
        return true;
      }
      // Keys with the "_persist_" prefix, matched after lower-casing, are always accepted. A
      // stored value is returned when present; otherwise value stays null.
      if (key.StartsWith("_persist_")) {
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
        // Created on demand, so the ConnectionString getter and TryGetValue can probe it without a
        // null check.
        if(_undocumentedProperties == null) {
          _undocumentedProperties = new Dictionary<string,string>();
        }
        return _undocumentedProperties;
      }
    }
    internal ArgumentList UserInputProperties {
      get {
        // Created on demand. Clear nulls the field to start a fresh record.
        if (_userInputProperties == null) {
          _userInputProperties = new ArgumentList();
        }
        return _userInputProperties;
      }
    }
    List<string> ProviderUndocumentedPropertyList {
      get {
        // Built once per builder and then reused. Clear does not reset it.
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }
    private static List<string> GetDefaultUndocumentedPropertyList() {
      List<string> undocumentedPropsList = new List<string>();
      // Every entry must already be lower-case and free of whitespace. Lookups compare against the
      // normalized key with an ordinal List.Contains, so an entry with capitals or spaces could
      // never match. Entries containing '.', such as "serialization.format", keep the dot because
      // only whitespace is stripped.
      string[] arrPropsList = new string[] { "aggregationformulas", "allowemptykeyupdate", "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "applytransformations", "azureadresource", "bindonnavigations", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "collectionfiltermode", "collectionformat", "columnsize", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "dateformat", "datestringformat", "datetimeformat", "datetimeoffsetformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "enableuuiddatatype", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "excludeselect", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includederivedcolumns", "includelinkedcolumns", "includenavigationkeys", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "keeppagingonemptyrows", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "minimumcolumnsize", "minimumdatetime", "oauthencryptkey", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "onlybindonnavigations", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "sapcompanydb", "schemacacheduration", "selectmethod", "serialization.format", "setbigstringtryclob", "sortcolumns", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportsbinds", "supportscatalogsintabledefinitions", "supportscount", "supportsgetonpkfilter", "supportslike", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "transactionasbatch", "uid", "updatehttpmethod", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "usecsrftoken", "usedotnetspaceescape", "usedynamicstoredprocedures", "useinternalsecurityapi", "uselowercaseforbearertoken", "useplatformsslvalidator", "useragent", "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout" };
      undocumentedPropsList.AddRange(arrPropsList);
      // A new list is returned on every call, so instances do not share a mutable list.
      return undocumentedPropsList;
    }
    private bool TrySetValue(string key, object value) {
      // Normalized the same way as in TryGetValue, so a value set as "Auth Scheme" reads back
      // under "authscheme".
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      // The store validates and converts the value. Only when it accepts the value is the display
      // keyword looked up, so SetValue mirrors the entry under the same name the typed property
      // uses.
      if (PropertyManagerInternal.nD(key, value)) {
        string keyword = PropertyManagerInternal.OGh(key);
        // A key the store accepts but cannot map to a display keyword is rejected, and the indexer
        // then throws.
        if (StringUtil.Nm(keyword)) {
          return false;
        }
        // This mirrors the value into the base dictionary and the user-input record. The store
        // already holds the value, so the store write is not repeated here.
        SetValue(keyword, value);
        return true;
      } else if (ProviderUndocumentedPropertyList.Contains(key)) {
        // Setting a hidden option twice overwrites the earlier value rather than failing on a
        // duplicate key.
        if (UndocumentedProperties.ContainsKey(key)) {
          UndocumentedProperties[key] = Convert.ToString(value);
        } else {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        return true;
      }
      else {
        // Returning false makes the indexer throw ArgumentException for the unsupported keyword.
        return false;
      }
    }
  }
}

/*
 * Maps connection-string keywords onto 43 typed properties built on DbConnectionStringBuilder,
 * plus a fixed allow-list of extra lowercase keywords whose values are held as plain strings.
 * Every property setter writes its backing field and copies the value, as text, into the base
 * dictionary under its spaced display name. The indexer, TryGetValue and TrySetValue reach those
 * same properties after stripping whitespace from the key and lowercasing it, so "Proxy Port",
 * "proxyport" and "PROXY PORT" all name one setting. Reading ConnectionString rebuilds the text
 * from Keys and the extra dictionary through SqlFunctions.ConnectionStringBuilder. Writing it
 * re-parses the input with SqlFunctions.ConnectionStringParser before passing the result to the
 * base class. Clear restores the defaults that the DefaultValue attributes and Remove also use,
 * and the constructor calls it before applying a string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Collections.ObjectModel;
using CTSAttr = System.Diagnostics.CodeAnalysis.SuppressMessageAttribute;

namespace System.Data.CData.Connect
{
  /// <summary>
  /// Property-grid metadata: AuthScheme is the property a designer selects first. Each property
  /// below carries Category, DisplayName, DefaultValue and Description attributes, and its
  /// DisplayName is the same key it writes through SetValue and lists in Keys.
  /// </summary>
  [DefaultProperty("AuthScheme")]
  public class ConnectConnectionStringBuilder : DbConnectionStringBuilder
  {
    #region Fields
      /// <summary>
      /// One backing field per public property. Clear and Remove reset each one to the value its
      /// DefaultValue attribute names, for example -1 for _MaxRows and 80 for _ProxyPort.
      /// </summary>
      private string _AuthScheme;
      private int _BatchSize;
      private string _CallbackURL;
      private int _ConnectionLifeTime;
      private string _DefaultCatalog;
      private string _DefaultSchema;
      private string _FirewallPassword;
      private int _FirewallPort;
      private string _FirewallServer;
      private string _FirewallType;
      private string _FirewallUser;
      private string _InitiateOAuth;
      private string _Logfile;
      private string _LogModules;
      private int _MaxLogFileCount;
      private string _MaxLogFileSize;
      private int _MaxRows;
      private string _OAuthAccessToken;
      private string _OAuthRefreshToken;
      private string _OAuthSettingsLocation;
      private string _Other;
      private string _Password;
      private int _PoolIdleTimeout;
      private int _PoolMaxSize;
      private int _PoolMinSize;
      private int _PoolWaitTime;
      private string _ProxyAuthScheme;
      private bool _ProxyAutoDetect;
      private string _ProxyExceptions;
      private string _ProxyPassword;
      private int _ProxyPort;
      private string _ProxyServer;
      private string _ProxySSLType;
      private string _ProxyUser;
      private string _PseudoColumns;
      private bool _QueryPassthrough;
      private string _RTK;
      private string _SSLServerCert;
      private int _Timeout;
      private string _URL;
      private bool _UseConnectionPooling;
      private string _User;
      private string _Verbosity;
      /// <summary>
      /// Cache of the 43 spaced display names that Keys returns; it is built on first access and
      /// then reused for the life of the instance.
      /// </summary>
      private ReadOnlyCollection<string> _validKeyWords;
      /// <summary>
      /// Values for allow-listed extra keywords, keyed by their lowercase, space-free form. It
      /// stays null until UndocumentedProperties first reads it, and Clear sets it back to null.
      /// </summary>
      private Dictionary<string, string> _undocumentedProperties;
      /// <summary>
      /// Allow-list of extra keywords, filled once from GetDefaultUndocumentedPropertyList; Clear
      /// does not reset it.
      /// </summary>
      private List<string> _providerUndocumentedPropertyList;
    #endregion Fields

    /// <summary>
    /// Chains to the string constructor with an empty string, which takes the setter's empty-input
    /// branch, so a new instance holds only the Clear defaults.
    /// </summary>
    public ConnectConnectionStringBuilder() : this("") { }
    
    /// <summary>
    /// Case-insensitive ordinal comparer shared by every keyword match here, so "URL", "url" and
    /// "Url" compare equal; field initializers run before either constructor body, so it is ready
    /// when Clear and the setter run.
    /// </summary>
    StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Resets all fields to their defaults first and then applies the string, so any keyword
    /// missing from connString keeps its default instead of staying null.
    /// </summary>
    public ConnectConnectionStringBuilder(string connString)
    {
      Clear();
      ConnectionString = connString;
    }

    /// <summary>
    /// Declared plain public, so by C# rules it hides rather than overrides the base
    /// ConnectionString; code that holds the object as a DbConnectionStringBuilder reaches the base
    /// property instead of this one.
    /// </summary>
    public string ConnectionString
    {
      get
      {
        // The output is built from the current property values and the extra dictionary, not
        // copied from the text held in the base dictionary.
        SqlFunctions.ConnectionStringBuilder builder = new SqlFunctions.ConnectionStringBuilder();
        // Keys is the cached display-name list, so keywords come out in its fixed order and not in
        // the order they were set.
        foreach (object key in Keys)
        {
          // Keys holds names such as "Auth Scheme". Lowering gives "auth scheme", which
          // TryGetValue then strips of whitespace to "authscheme".
          string keyword = ((string)key).ToLowerInvariant();
          object value;
          // ShouldSerialize is inherited from the base class and decides which keywords are
          // written. TryGetValue only has to succeed here; the value itself is fetched again
          // through the indexer.
          if (ShouldSerialize(keyword) && TryGetValue(keyword, out value))
          {
            // Values are formatted with the invariant culture, so a bool becomes "True" and the
            // int 500 becomes "500" whatever the thread culture is; a null value is passed on as
            // null.
            builder.Add(keyword, (this[keyword] == null) ? null : Convert.ToString(this[keyword], System.Globalization.CultureInfo.InvariantCulture));
          }
        }

        //use the undocumentedProperties to add providerspecific options to the core 
        foreach (string undocPropName in this.ProviderUndocumentedPropertyList) 
        {
          // The allow-list entries are already lowercase, so this lookup matches the dictionary
          // keys that TrySetValue stores.
          string lowerCasepropName = undocPropName.ToLowerInvariant();
          // Allow-listed keywords that were never assigned are skipped and do not appear in the
          // output at all.
          if (this.UndocumentedProperties.ContainsKey(lowerCasepropName)) 
          {
            builder.Add(lowerCasepropName, this.UndocumentedProperties[lowerCasepropName]);
          }
        }
        return builder.ToConnectionString();
      }
      set
      {
        // Null or empty input goes straight to the base setter with no parsing.
        if (string.IsNullOrEmpty(value))
        {
          base.ConnectionString = value;
          return;
        }
        // Re-parses the input one pair at a time. Each pair's SchemaName becomes the key and its
        // TableName the value.
        SqlFunctions.ConnectionStringParser parser = new SqlFunctions.ConnectionStringParser(value);
        SqlFunctions.IdentifierParts pair = null;
        SqlFunctions.ConnectionStringBuilder builder = new SqlFunctions.ConnectionStringBuilder();
        // ParseNextPair returns null once the input is used up, which ends the loop.
        while ((pair = parser.ParseNextPair()) != null)
        {
          builder.Add(pair.SchemaName, pair.TableName);
        }
        // Only the rebuilt text reaches the base class, not the caller's original string.
        base.ConnectionString = builder.ToConnectionString();
      }
    }
    /// <summary>
    /// CandidateValue lists entries for a designer, but the setter stores any string unchanged.
    /// Like every property here, it writes its field first and then copies the value into the base
    /// dictionary.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    [CandidateValue("Basic,OAuth")]
    [Category("Authentication")]
    [DefaultValue("OAuth")]
    [DisplayName("Auth Scheme")]
    [Description("The authentication scheme used. Accepted entries are Basic, OAuth.")]    
    public string AuthScheme
    {
      get { return _AuthScheme; }
      set
      {
        _AuthScheme = value;
        // SetValue stores the text under "Auth Scheme", the same key that Keys lists and Remove
        // matches.
        SetValue("Auth Scheme", value);
      }
    }
    /// <summary>
    /// Int properties are copied into the base as text: setting 250 keeps the int 250 in the field
    /// and stores "250" in the base dictionary.
    /// </summary>
    [Description("The maximum size of each batch operation to submit.")]
    [Category("")]
    [DefaultValue(0)]
    [DisplayName("Batch Size")]
    [RefreshProperties(RefreshProperties.All)]
    public int BatchSize
    {
      get { return _BatchSize; }
      set
      {
        _BatchSize = value;
        SetValue("Batch Size", value);
      }
    }
    /// <summary>
    /// Held and copied as an ordinary string; this class does not parse or check it as a URL.
    /// </summary>
    [DisplayName("Callback URL")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DefaultValue("")]
    [Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]    
    public string CallbackURL
    {
      get { return _CallbackURL; }
      set
      {
        _CallbackURL = value;
        SetValue("Callback URL", value);
      }
    }
    [Category("")]
    [DisplayName("Connection Life Time")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.")]
    [DefaultValue(0)]
    public int ConnectionLifeTime
    {
      get { return _ConnectionLifeTime; }
      set
      {
        _ConnectionLifeTime = value;
        SetValue("Connection Life Time", value);
      }
    }
    /// <summary>
    /// An empty default: the getter then sends an empty string for it rather than leaving the
    /// keyword out, as long as ShouldSerialize allows it.
    /// </summary>
    [DisplayName("Default Catalog")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The default catalog.")]
    public string DefaultCatalog
    {
      get { return _DefaultCatalog; }
      set
      {
        _DefaultCatalog = value;
        SetValue("Default Catalog", value);
      }
    }
    [DisplayName("Default Schema")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("")]
    [Description("The default schema.")]
    public string DefaultSchema
    {
      get { return _DefaultSchema; }
      set
      {
        _DefaultSchema = value;
        SetValue("Default Schema", value);
      }
    }
    /// <summary>
    /// PasswordPropertyText only masks the value in a property grid; the setter still copies the
    /// plain text into the base dictionary, and the ConnectionString getter can write it out.
    /// </summary>
    [Category("Firewall")]
    [Description("A password used to authenticate to a proxy-based firewall.")]
    [DisplayName("Firewall Password")]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPassword
    {
      get { return _FirewallPassword; }
      set
      {
        _FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }
    [DisplayName("Firewall Port")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(0)]
    [Description("The TCP port for a proxy-based firewall.")]
    [Category("Firewall")]
    public int FirewallPort
    {
      get { return _FirewallPort; }
      set
      {
        _FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }
    [Category("Firewall")]
    [DisplayName("Firewall Server")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The name or IP address of a proxy-based firewall.")]
    [DefaultValue("")]
    public string FirewallServer
    {
      get { return _FirewallServer; }
      set
      {
        _FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }
    /// <summary>
    /// CandidateValue lists NONE, TUNNEL, SOCKS4 and SOCKS5 for a designer, but any string is
    /// accepted, and case is kept as given.
    /// </summary>
    [DisplayName("Firewall Type")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("NONE")]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Description("The protocol used by a proxy-based firewall.")]
    [Category("Firewall")]
    public string FirewallType
    {
      get { return _FirewallType; }
      set
      {
        _FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }
    [DisplayName("Firewall User")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [DefaultValue("")]
    [Description("The user name to use to authenticate with a proxy-based firewall.")]
    public string FirewallUser
    {
      get { return _FirewallUser; }
      set
      {
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }
    /// <summary>
    /// Default "GETANDREFRESH" is set in three places (this attribute, Clear and Remove), so a
    /// change to it must be made in all three.
    /// </summary>
    [Category("OAuth")]
    [Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
    [DisplayName("Initiate OAuth")]
    [DefaultValue("GETANDREFRESH")]
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("OFF,GETANDREFRESH,REFRESH")]
    public string InitiateOAuth
    {
      get { return _InitiateOAuth; }
      set
      {
        _InitiateOAuth = value;
        SetValue("Initiate OAuth", value);
      }
    }
    [DisplayName("Logfile")]
    [DefaultValue("")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A filepath which designates the name and location of the log file.")]
    public string Logfile
    {
      get { return _Logfile; }
      set
      {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }
    [DefaultValue("")]
    [Description("Core modules to be included in the log file.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [DisplayName("Log Modules")]
    public string LogModules
    {
      get { return _LogModules; }
      set
      {
        _LogModules = value;
        SetValue("Log Modules", value);
      }
    }
    /// <summary>
    /// Defaults to -1 here, in Clear and in Remove; any int, negative ones included, is stored as
    /// given.
    /// </summary>
    [Description("A string specifying the maximum file count of log files.")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Max Log File Count")]
    [DefaultValue(-1)]
    public int MaxLogFileCount
    {
      get { return _MaxLogFileCount; }
      set
      {
        _MaxLogFileCount = value;
        SetValue("Max Log File Count", value);
      }
    }
    /// <summary>
    /// Kept as text such as "100MB"; no size parsing or unit handling happens in this class.
    /// </summary>
    [DefaultValue("100MB")]
    [DisplayName("Max Log File Size")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
    public string MaxLogFileSize
    {
      get { return _MaxLogFileSize; }
      set
      {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }
    /// <summary>
    /// Defaults to -1 in all three places that define defaults; TrySetValue fills it with
    /// Convert.ToInt32.
    /// </summary>
    [DisplayName("Max Rows")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue(-1)]
    [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
    public int MaxRows
    {
      get { return _MaxRows; }
      set
      {
        _MaxRows = value;
        SetValue("Max Rows", value);
      }
    }
    [Category("OAuth")]
    [Description("The access token for connecting using OAuth.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Access Token")]
    public string OAuthAccessToken
    {
      get { return _OAuthAccessToken; }
      set
      {
        _OAuthAccessToken = value;
        SetValue("OAuth Access Token", value);
      }
    }
    [DefaultValue("")]
    [Category("OAuth")]
    [DisplayName("OAuth Refresh Token")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The OAuth refresh token for the corresponding OAuth access token.")]
    public string OAuthRefreshToken
    {
      get { return _OAuthRefreshToken; }
      set
      {
        _OAuthRefreshToken = value;
        SetValue("OAuth Refresh Token", value);
      }
    }
    /// <summary>
    /// The default string keeps its environment-variable token unexpanded; nothing in this class
    /// expands it.
    /// </summary>
    [DisplayName("OAuth Settings Location")]
    [DefaultValue("%APPDATA%\\CData\\Connect Data Provider\\OAuthSettings.txt")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.")]
    [Category("OAuth")]
    public string OAuthSettingsLocation
    {
      get { return _OAuthSettingsLocation; }
      set
      {
        _OAuthSettingsLocation = value;
        SetValue("OAuth Settings Location", value);
      }
    }
    [DisplayName("Other")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("These hidden properties are used only in specific use cases.")]
    [Category("")]
    public string Other
    {
      get { return _Other; }
      set
      {
        _Other = value;
        SetValue("Other", value);
      }
    }
    /// <summary>
    /// Masked in a property grid only; as with the other secrets, the base dictionary holds the
    /// plain value.
    /// </summary>
    [DisplayName("Password")]
    [Category("Authentication")]
    [Description("The Password of the CData Connect Account.")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string Password
    {
      get { return _Password; }
      set
      {
        _Password = value;
        SetValue("Password", value);
      }
    }
    /// <summary>
    /// The four pool settings are separate ints with defaults 60, 100, 1 and 60; each is stored as
    /// given, without reference to the others.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(60)]
    [DisplayName("Pool Idle Timeout")]
    [Description("The allowed idle time for a connection before it is closed.")]
    [Category("")]
    public int PoolIdleTimeout
    {
      get { return _PoolIdleTimeout; }
      set
      {
        _PoolIdleTimeout = value;
        SetValue("Pool Idle Timeout", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(100)]
    [Category("")]
    [DisplayName("Pool Max Size")]
    [Description("The maximum connections in the pool.")]
    public int PoolMaxSize
    {
      get { return _PoolMaxSize; }
      set
      {
        _PoolMaxSize = value;
        SetValue("Pool Max Size", value);
      }
    }
    [DefaultValue(1)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The minimum number of connections in the pool.")]
    [DisplayName("Pool Min Size")]
    public int PoolMinSize
    {
      get { return _PoolMinSize; }
      set
      {
        _PoolMinSize = value;
        SetValue("Pool Min Size", value);
      }
    }
    [DisplayName("Pool Wait Time")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue(60)]
    [Description("The max seconds to wait for an available connection.")]
    public int PoolWaitTime
    {
      get { return _PoolWaitTime; }
      set
      {
        _PoolWaitTime = value;
        SetValue("Pool Wait Time", value);
      }
    }
    /// <summary>
    /// Upper-case default "BASIC" matches its CandidateValue list; the value is stored with
    /// whatever case the caller uses.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [DefaultValue("BASIC")]
    [Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
    [Category("Proxy")]
    [DisplayName("Proxy Auth Scheme")]
    public string ProxyAuthScheme
    {
      get { return _ProxyAuthScheme; }
      set
      {
        _ProxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }
    /// <summary>
    /// Bools are copied into the base as "True" or "False" by Convert.ToString. TrySetValue reads
    /// them back with Convert.ToBoolean, which accepts those words in any case.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [DisplayName("Proxy Auto Detect")]
    [Description("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
    [Category("Proxy")]
    public bool ProxyAutoDetect
    {
      get { return _ProxyAutoDetect; }
      set
      {
        _ProxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Proxy Exceptions")]
    [Category("Proxy")]
    [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
    public string ProxyExceptions
    {
      get { return _ProxyExceptions; }
      set
      {
        _ProxyExceptions = value;
        SetValue("Proxy Exceptions", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [Description("A password to be used to authenticate to the ProxyServer proxy.")]
    [Category("Proxy")]
    [DisplayName("Proxy Password")]
    public string ProxyPassword
    {
      get { return _ProxyPassword; }
      set
      {
        _ProxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }
    /// <summary>
    /// Defaults to 80; a port of 0 or one above 65535 is stored without complaint.
    /// </summary>
    [Description("The TCP port the ProxyServer proxy is running on.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(80)]
    [Category("Proxy")]
    [DisplayName("Proxy Port")]
    public int ProxyPort
    {
      get { return _ProxyPort; }
      set
      {
        _ProxyPort = value;
        SetValue("Proxy Port", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Proxy Server")]
    [Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
    [Category("Proxy")]
    public string ProxyServer
    {
      get { return _ProxyServer; }
      set
      {
        _ProxyServer = value;
        SetValue("Proxy Server", value);
      }
    }
    /// <summary>
    /// Default "AUTO" must stay in step with Clear and Remove, which hard-code the same text.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DefaultValue("AUTO")]
    [Description("The SSL type to use when connecting to the ProxyServer proxy.")]
    [Category("Proxy")]
    [DisplayName("Proxy SSL Type")]
    public string ProxySSLType
    {
      get { return _ProxySSLType; }
      set
      {
        _ProxySSLType = value;
        SetValue("Proxy SSL Type", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Proxy User")]
    [Description("A user name to be used to authenticate to the ProxyServer proxy.")]
    [Category("Proxy")]
    public string ProxyUser
    {
      get { return _ProxyUser; }
      set
      {
        _ProxyUser = value;
        SetValue("Proxy User", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Pseudo Columns")]
    [Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
    [Category("")]
    public string PseudoColumns
    {
      get { return _PseudoColumns; }
      set
      {
        _PseudoColumns = value;
        SetValue("Pseudo Columns", value);
      }
    }
    /// <summary>
    /// Defaults to true, unlike UseConnectionPooling, which defaults to false.
    /// </summary>
    [Description("This option passes the query to the CData Connect server as is.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [DisplayName("Query Passthrough")]
    [Category("")]
    public bool QueryPassthrough
    {
      get { return _QueryPassthrough; }
      set
      {
        _QueryPassthrough = value;
        SetValue("Query Passthrough", value);
      }
    }
    [DisplayName("RTK")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The runtime key used for licensing.")]
    [Category("")]
    public string RTK
    {
      get { return _RTK; }
      set
      {
        _RTK = value;
        SetValue("RTK", value);
      }
    }
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("SSL")]
    [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
    [DisplayName("SSL Server Cert")]
    public string SSLServerCert
    {
      get { return _SSLServerCert; }
      set
      {
        _SSLServerCert = value;
        SetValue("SSL Server Cert", value);
      }
    }
    /// <summary>
    /// Defaults to 60, the same literal used by Clear and Remove.
    /// </summary>
    [Description("The query timeout.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(60)]
    [Category("")]
    [DisplayName("Timeout")]
    public int Timeout
    {
      get { return _Timeout; }
      set
      {
        _Timeout = value;
        SetValue("Timeout", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Authentication")]
    [Description("The URL of the CData Connect Server.")]
    [DisplayName("URL")]
    public string URL
    {
      get { return _URL; }
      set
      {
        _URL = value;
        SetValue("URL", value);
      }
    }
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Use Connection Pooling")]
    [Description("This property enables connection pooling.")]
    public bool UseConnectionPooling
    {
      get { return _UseConnectionPooling; }
      set
      {
        _UseConnectionPooling = value;
        SetValue("Use Connection Pooling", value);
      }
    }
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("User")]
    [Description("The user name of the CData Connect Account.")]
    [Category("Authentication")]
    public string User
    {
      get { return _User; }
      set
      {
        _User = value;
        SetValue("User", value);
      }
    }
    /// <summary>
    /// Stored as a string with default "1", not as an int, so TrySetValue uses Convert.ToString for
    /// it.
    /// </summary>
    [DisplayName("Verbosity")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("1")]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    public string Verbosity
    {
      get { return _Verbosity; }
      set
      {
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }
    /// <summary>
    /// Unknown keywords throw ArgumentException from InvalidKeyword on both get and set. An
    /// allow-listed extra keyword that was never set reads back as null instead of throwing.
    /// </summary>
    public override object this[string key]
    {
      get
      {
        object value = null;
        if (TryGetValue(key, out value))
        {
          return value;
        }
        throw InvalidKeyword(key);
      }
      set
      {
        // Type conversion happens inside TrySetValue, so a bad value such as "abc" for Batch Size
        // surfaces as a FormatException from Convert.ToInt32, not as an invalid-keyword error.
        if (!TrySetValue(key, value))
        {
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Writes the 43 fields directly, bypassing the property setters, so the text copies in the
    /// base dictionary are left as they were. It also drops the extra-keyword dictionary; the
    /// allow-list and the Keys cache survive.
    /// </summary>
    public override void Clear()
    {
      _AuthScheme = "OAuth";
      _BatchSize = 0;
      _CallbackURL = "";
      _ConnectionLifeTime = 0;
      _DefaultCatalog = "";
      _DefaultSchema = "";
      _FirewallPassword = "";
      _FirewallPort = 0;
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _InitiateOAuth = "GETANDREFRESH";
      _Logfile = "";
      _LogModules = "";
      _MaxLogFileCount = -1;
      _MaxLogFileSize = "100MB";
      _MaxRows = -1;
      _OAuthAccessToken = "";
      _OAuthRefreshToken = "";
      _OAuthSettingsLocation = "%APPDATA%\\CData\\Connect Data Provider\\OAuthSettings.txt";
      _Other = "";
      _Password = "";
      _PoolIdleTimeout = 60;
      _PoolMaxSize = 100;
      _PoolMinSize = 1;
      _PoolWaitTime = 60;
      _ProxyAuthScheme = "BASIC";
      _ProxyAutoDetect = true;
      _ProxyExceptions = "";
      _ProxyPassword = "";
      _ProxyPort = 80;
      _ProxyServer = "";
      _ProxySSLType = "AUTO";
      _ProxyUser = "";
      _PseudoColumns = "";
      _QueryPassthrough = true;
      _RTK = "";
      _SSLServerCert = "";
      _Timeout = 60;
      _URL = "";
      _UseConnectionPooling = false;
      _User = "";
      _Verbosity = "1";
      // Setting the field to null lets UndocumentedProperties create a fresh, empty dictionary on
      // its next access.
      this._undocumentedProperties = null;
    }

    /// <summary>
    /// Returns only the spaced display names, not the compact forms that ContainsKey also accepts,
    /// and never the allow-listed extras. The list is built on first access and cached.
    /// </summary>
    [CTSAttr("Microsoft.Maintainability", "CA1820", Justification = "<Pending>")]
    public override ICollection Keys
    {
      get
      {
        if (this._validKeyWords == null)
        {
          System.Collections.Generic.List<string> builder = new System.Collections.Generic.List<string>();
          builder.Add("Auth Scheme");
          builder.Add("Batch Size");
          builder.Add("Callback URL");
          builder.Add("Connection Life Time");
          builder.Add("Default Catalog");
          builder.Add("Default Schema");
          builder.Add("Firewall Password");
          builder.Add("Firewall Port");
          builder.Add("Firewall Server");
          builder.Add("Firewall Type");
          builder.Add("Firewall User");
          builder.Add("Initiate OAuth");
          builder.Add("Logfile");
          builder.Add("Log Modules");
          builder.Add("Max Log File Count");
          builder.Add("Max Log File Size");
          builder.Add("Max Rows");
          builder.Add("OAuth Access Token");
          builder.Add("OAuth Refresh Token");
          builder.Add("OAuth Settings Location");
          builder.Add("Other");
          builder.Add("Password");
          builder.Add("Pool Idle Timeout");
          builder.Add("Pool Max Size");
          builder.Add("Pool Min Size");
          builder.Add("Pool Wait Time");
          builder.Add("Proxy Auth Scheme");
          builder.Add("Proxy Auto Detect");
          builder.Add("Proxy Exceptions");
          builder.Add("Proxy Password");
          builder.Add("Proxy Port");
          builder.Add("Proxy Server");
          builder.Add("Proxy SSL Type");
          builder.Add("Proxy User");
          builder.Add("Pseudo Columns");
          builder.Add("Query Passthrough");
          builder.Add("RTK");
          builder.Add("SSL Server Cert");
          builder.Add("Timeout");
          builder.Add("URL");
          builder.Add("Use Connection Pooling");
          builder.Add("User");
          builder.Add("Verbosity");
          // Wrapped read-only, so callers cannot change the cached list that the ConnectionString
          // getter walks.
          this._validKeyWords = new ReadOnlyCollection<string>(builder.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// Matches only the spaced display name, ignoring case: "proxy port" resets ProxyPort to 80,
    /// while "ProxyPort" falls through to false. A field is reset only when base.Remove also
    /// succeeds, that is, when the base dictionary held the key.
    /// </summary>
    [CTSAttr("Microsoft.Maintainability", "CA1820", Justification = "<Pending>")]
    public override bool Remove(string key)
    {
      if ((_comparer.Compare(key, "Auth Scheme") == 0) && base.Remove(key))
      {
        _AuthScheme = "OAuth";
        return true;
      }
      if ((_comparer.Compare(key, "Batch Size") == 0) && base.Remove(key))
      {
        _BatchSize = 0;
        return true;
      }
      if ((_comparer.Compare(key, "Callback URL") == 0) && base.Remove(key))
      {
        _CallbackURL = "";
        return true;
      }
      if ((_comparer.Compare(key, "Connection Life Time") == 0) && base.Remove(key))
      {
        _ConnectionLifeTime = 0;
        return true;
      }
      if ((_comparer.Compare(key, "Default Catalog") == 0) && base.Remove(key))
      {
        _DefaultCatalog = "";
        return true;
      }
      if ((_comparer.Compare(key, "Default Schema") == 0) && base.Remove(key))
      {
        _DefaultSchema = "";
        return true;
      }
      if ((_comparer.Compare(key, "Firewall Password") == 0) && base.Remove(key))
      {
        _FirewallPassword = "";
        return true;
      }
      if ((_comparer.Compare(key, "Firewall Port") == 0) && base.Remove(key))
      {
        _FirewallPort = 0;
        return true;
      }
      if ((_comparer.Compare(key, "Firewall Server") == 0) && base.Remove(key))
      {
        _FirewallServer = "";
        return true;
      }
      if ((_comparer.Compare(key, "Firewall Type") == 0) && base.Remove(key))
      {
        _FirewallType = "NONE";
        return true;
      }
      if ((_comparer.Compare(key, "Firewall User") == 0) && base.Remove(key))
      {
        _FirewallUser = "";
        return true;
      }
      if ((_comparer.Compare(key, "Initiate OAuth") == 0) && base.Remove(key))
      {
        _InitiateOAuth = "GETANDREFRESH";
        return true;
      }
      if ((_comparer.Compare(key, "Logfile") == 0) && base.Remove(key))
      {
        _Logfile = "";
        return true;
      }
      if ((_comparer.Compare(key, "Log Modules") == 0) && base.Remove(key))
      {
        _LogModules = "";
        return true;
      }
      if ((_comparer.Compare(key, "Max Log File Count") == 0) && base.Remove(key))
      {
        _MaxLogFileCount = -1;
        return true;
      }
      if ((_comparer.Compare(key, "Max Log File Size") == 0) && base.Remove(key))
      {
        _MaxLogFileSize = "100MB";
        return true;
      }
      if ((_comparer.Compare(key, "Max Rows") == 0) && base.Remove(key))
      {
        _MaxRows = -1;
        return true;
      }
      if ((_comparer.Compare(key, "OAuth Access Token") == 0) && base.Remove(key))
      {
        _OAuthAccessToken = "";
        return true;
      }
      if ((_comparer.Compare(key, "OAuth Refresh Token") == 0) && base.Remove(key))
      {
        _OAuthRefreshToken = "";
        return true;
      }
      if ((_comparer.Compare(key, "OAuth Settings Location") == 0) && base.Remove(key))
      {
        _OAuthSettingsLocation = "%APPDATA%\\CData\\Connect Data Provider\\OAuthSettings.txt";
        return true;
      }
      if ((_comparer.Compare(key, "Other") == 0) && base.Remove(key))
      {
        _Other = "";
        return true;
      }
      if ((_comparer.Compare(key, "Password") == 0) && base.Remove(key))
      {
        _Password = "";
        return true;
      }
      if ((_comparer.Compare(key, "Pool Idle Timeout") == 0) && base.Remove(key))
      {
        _PoolIdleTimeout = 60;
        return true;
      }
      if ((_comparer.Compare(key, "Pool Max Size") == 0) && base.Remove(key))
      {
        _PoolMaxSize = 100;
        return true;
      }
      if ((_comparer.Compare(key, "Pool Min Size") == 0) && base.Remove(key))
      {
        _PoolMinSize = 1;
        return true;
      }
      if ((_comparer.Compare(key, "Pool Wait Time") == 0) && base.Remove(key))
      {
        _PoolWaitTime = 60;
        return true;
      }
      if ((_comparer.Compare(key, "Proxy Auth Scheme") == 0) && base.Remove(key))
      {
        _ProxyAuthScheme = "BASIC";
        return true;
      }
      if ((_comparer.Compare(key, "Proxy Auto Detect") == 0) && base.Remove(key))
      {
        _ProxyAutoDetect = true;
        return true;
      }
      if ((_comparer.Compare(key, "Proxy Exceptions") == 0) && base.Remove(key))
      {
        _ProxyExceptions = "";
        return true;
      }
      if ((_comparer.Compare(key, "Proxy Password") == 0) && base.Remove(key))
      {
        _ProxyPassword = "";
        return true;
      }
      if ((_comparer.Compare(key, "Proxy Port") == 0) && base.Remove(key))
      {
        _ProxyPort = 80;
        return true;
      }
      if ((_comparer.Compare(key, "Proxy Server") == 0) && base.Remove(key))
      {
        _ProxyServer = "";
        return true;
      }
      if ((_comparer.Compare(key, "Proxy SSL Type") == 0) && base.Remove(key))
      {
        _ProxySSLType = "AUTO";
        return true;
      }
      if ((_comparer.Compare(key, "Proxy User") == 0) && base.Remove(key))
      {
        _ProxyUser = "";
        return true;
      }
      if ((_comparer.Compare(key, "Pseudo Columns") == 0) && base.Remove(key))
      {
        _PseudoColumns = "";
        return true;
      }
      if ((_comparer.Compare(key, "Query Passthrough") == 0) && base.Remove(key))
      {
        _QueryPassthrough = true;
        return true;
      }
      if ((_comparer.Compare(key, "RTK") == 0) && base.Remove(key))
      {
        _RTK = "";
        return true;
      }
      if ((_comparer.Compare(key, "SSL Server Cert") == 0) && base.Remove(key))
      {
        _SSLServerCert = "";
        return true;
      }
      if ((_comparer.Compare(key, "Timeout") == 0) && base.Remove(key))
      {
        _Timeout = 60;
        return true;
      }
      if ((_comparer.Compare(key, "URL") == 0) && base.Remove(key))
      {
        _URL = "";
        return true;
      }
      if ((_comparer.Compare(key, "Use Connection Pooling") == 0) && base.Remove(key))
      {
        _UseConnectionPooling = false;
        return true;
      }
      if ((_comparer.Compare(key, "User") == 0) && base.Remove(key))
      {
        _User = "";
        return true;
      }
      if ((_comparer.Compare(key, "Verbosity") == 0) && base.Remove(key))
      {
        _Verbosity = "1";
        return true;
      }
      // Reached by unknown keys, compact forms and allow-listed extras; UndocumentedProperties is
      // not touched.
      return false;
    }
    /// <summary>
    /// Accepts each known property under both its compact name and its spaced display name,
    /// ignoring case. Any other keyword, allow-listed extras included, is answered by
    /// base.ContainsKey.
    /// </summary>
    [CTSAttr("Microsoft.Maintainability", "CA1820", Justification = "<Pending>")]
    public override bool ContainsKey(string keyword)
    {
        // Compact form first, then display name; for one-word names such as Logfile or URL both
        // comparisons test the same text.
        if ((_comparer.Compare(keyword, "AuthScheme") == 0) || (_comparer.Compare(keyword, "Auth Scheme") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "BatchSize") == 0) || (_comparer.Compare(keyword, "Batch Size") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "CallbackURL") == 0) || (_comparer.Compare(keyword, "Callback URL") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "ConnectionLifeTime") == 0) || (_comparer.Compare(keyword, "Connection Life Time") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "DefaultCatalog") == 0) || (_comparer.Compare(keyword, "Default Catalog") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "DefaultSchema") == 0) || (_comparer.Compare(keyword, "Default Schema") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "FirewallPassword") == 0) || (_comparer.Compare(keyword, "Firewall Password") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "FirewallPort") == 0) || (_comparer.Compare(keyword, "Firewall Port") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "FirewallServer") == 0) || (_comparer.Compare(keyword, "Firewall Server") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "FirewallType") == 0) || (_comparer.Compare(keyword, "Firewall Type") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "FirewallUser") == 0) || (_comparer.Compare(keyword, "Firewall User") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "InitiateOAuth") == 0) || (_comparer.Compare(keyword, "Initiate OAuth") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "Logfile") == 0) || (_comparer.Compare(keyword, "Logfile") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "LogModules") == 0) || (_comparer.Compare(keyword, "Log Modules") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "MaxLogFileCount") == 0) || (_comparer.Compare(keyword, "Max Log File Count") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "MaxLogFileSize") == 0) || (_comparer.Compare(keyword, "Max Log File Size") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "MaxRows") == 0) || (_comparer.Compare(keyword, "Max Rows") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "OAuthAccessToken") == 0) || (_comparer.Compare(keyword, "OAuth Access Token") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "OAuthRefreshToken") == 0) || (_comparer.Compare(keyword, "OAuth Refresh Token") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "OAuthSettingsLocation") == 0) || (_comparer.Compare(keyword, "OAuth Settings Location") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "Other") == 0) || (_comparer.Compare(keyword, "Other") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "Password") == 0) || (_comparer.Compare(keyword, "Password") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "PoolIdleTimeout") == 0) || (_comparer.Compare(keyword, "Pool Idle Timeout") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "PoolMaxSize") == 0) || (_comparer.Compare(keyword, "Pool Max Size") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "PoolMinSize") == 0) || (_comparer.Compare(keyword, "Pool Min Size") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "PoolWaitTime") == 0) || (_comparer.Compare(keyword, "Pool Wait Time") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "ProxyAuthScheme") == 0) || (_comparer.Compare(keyword, "Proxy Auth Scheme") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "ProxyAutoDetect") == 0) || (_comparer.Compare(keyword, "Proxy Auto Detect") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "ProxyExceptions") == 0) || (_comparer.Compare(keyword, "Proxy Exceptions") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "ProxyPassword") == 0) || (_comparer.Compare(keyword, "Proxy Password") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "ProxyPort") == 0) || (_comparer.Compare(keyword, "Proxy Port") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "ProxyServer") == 0) || (_comparer.Compare(keyword, "Proxy Server") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "ProxySSLType") == 0) || (_comparer.Compare(keyword, "Proxy SSL Type") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "ProxyUser") == 0) || (_comparer.Compare(keyword, "Proxy User") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "PseudoColumns") == 0) || (_comparer.Compare(keyword, "Pseudo Columns") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "QueryPassthrough") == 0) || (_comparer.Compare(keyword, "Query Passthrough") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "RTK") == 0) || (_comparer.Compare(keyword, "RTK") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "SSLServerCert") == 0) || (_comparer.Compare(keyword, "SSL Server Cert") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "Timeout") == 0) || (_comparer.Compare(keyword, "Timeout") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "URL") == 0) || (_comparer.Compare(keyword, "URL") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "UseConnectionPooling") == 0) || (_comparer.Compare(keyword, "Use Connection Pooling") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "User") == 0) || (_comparer.Compare(keyword, "User") == 0))
        {
            return true;
        }
        if ((_comparer.Compare(keyword, "Verbosity") == 0) || (_comparer.Compare(keyword, "Verbosity") == 0))
        {
            return true;
        }

      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// Returns the exception rather than throwing it, so callers write throw InvalidKeyword(key)
    /// and the stack trace starts at the caller; the message is formatted by
    /// SqlFunctions.ErrorFactory2 with the keyword as its only argument.
    /// </summary>
    private Exception InvalidKeyword(string keyword)
    {
      return new ArgumentException(SqlFunctions.ErrorFactory2.FormatMessage("Keyword not supported: '{0}'", new object[]{keyword}));
    }

    /// <summary>
    /// Stores the text form in the base dictionary under the given display name, or null for a null
    /// value. Convert.ToString here uses the current culture, unlike the invariant formatting in
    /// the ConnectionString getter.
    /// </summary>
    private void SetValue(string key, object value) {
       base[key] = (value == null) ? null : Convert.ToString(value);
    }

    /// <summary>
    /// Matches a normalized key and returns the property in its own type (boxed int, bool or
    /// string), not as text. For example, "Max Log File Count" becomes "maxlogfilecount" and yields
    /// the int MaxLogFileCount.
    /// </summary>
    [CTSAttr("Microsoft.Maintainability", "CA1820", Justification = "<Pending>")]
    [CTSAttr("Microsoft.Globalization", "CA1304", Justification = "<Pending>")]
    [CTSAttr("Microsoft.Globalization", "CA1307", Justification = "<Pending>")]
    public override bool TryGetValue(string key, out Object value)
    {
        // Removes every whitespace run and lowercases the key; the extra-keyword and _persist_
        // checks below see this rewritten key too. A null key throws ArgumentNullException from
        // Regex.Replace.
        key = regex.Replace(key, string.Empty).ToLowerInvariant();
        value = null;
        if (_comparer.Compare(key, "authscheme") == 0)
        {
            // Reads through the property, which returns the backing field; the base dictionary's
            // text copy is not consulted.
            value = AuthScheme;
            return true;
        }
        if (_comparer.Compare(key, "batchsize") == 0)
        {
            value = BatchSize;
            return true;
        }
        if (_comparer.Compare(key, "callbackurl") == 0)
        {
            value = CallbackURL;
            return true;
        }
        if (_comparer.Compare(key, "connectionlifetime") == 0)
        {
            value = ConnectionLifeTime;
            return true;
        }
        if (_comparer.Compare(key, "defaultcatalog") == 0)
        {
            value = DefaultCatalog;
            return true;
        }
        if (_comparer.Compare(key, "defaultschema") == 0)
        {
            value = DefaultSchema;
            return true;
        }
        if (_comparer.Compare(key, "firewallpassword") == 0)
        {
            value = FirewallPassword;
            return true;
        }
        if (_comparer.Compare(key, "firewallport") == 0)
        {
            value = FirewallPort;
            return true;
        }
        if (_comparer.Compare(key, "firewallserver") == 0)
        {
            value = FirewallServer;
            return true;
        }
        if (_comparer.Compare(key, "firewalltype") == 0)
        {
            value = FirewallType;
            return true;
        }
        if (_comparer.Compare(key, "firewalluser") == 0)
        {
            value = FirewallUser;
            return true;
        }
        if (_comparer.Compare(key, "initiateoauth") == 0)
        {
            value = InitiateOAuth;
            return true;
        }
        if (_comparer.Compare(key, "logfile") == 0)
        {
            value = Logfile;
            return true;
        }
        if (_comparer.Compare(key, "logmodules") == 0)
        {
            value = LogModules;
            return true;
        }
        if (_comparer.Compare(key, "maxlogfilecount") == 0)
        {
            value = MaxLogFileCount;
            return true;
        }
        if (_comparer.Compare(key, "maxlogfilesize") == 0)
        {
            value = MaxLogFileSize;
            return true;
        }
        if (_comparer.Compare(key, "maxrows") == 0)
        {
            value = MaxRows;
            return true;
        }
        if (_comparer.Compare(key, "oauthaccesstoken") == 0)
        {
            value = OAuthAccessToken;
            return true;
        }
        if (_comparer.Compare(key, "oauthrefreshtoken") == 0)
        {
            value = OAuthRefreshToken;
            return true;
        }
        if (_comparer.Compare(key, "oauthsettingslocation") == 0)
        {
            value = OAuthSettingsLocation;
            return true;
        }
        if (_comparer.Compare(key, "other") == 0)
        {
            value = Other;
            return true;
        }
        if (_comparer.Compare(key, "password") == 0)
        {
            value = Password;
            return true;
        }
        if (_comparer.Compare(key, "poolidletimeout") == 0)
        {
            value = PoolIdleTimeout;
            return true;
        }
        if (_comparer.Compare(key, "poolmaxsize") == 0)
        {
            value = PoolMaxSize;
            return true;
        }
        if (_comparer.Compare(key, "poolminsize") == 0)
        {
            value = PoolMinSize;
            return true;
        }
        if (_comparer.Compare(key, "poolwaittime") == 0)
        {
            value = PoolWaitTime;
            return true;
        }
        if (_comparer.Compare(key, "proxyauthscheme") == 0)
        {
            value = ProxyAuthScheme;
            return true;
        }
        if (_comparer.Compare(key, "proxyautodetect") == 0)
        {
            value = ProxyAutoDetect;
            return true;
        }
        if (_comparer.Compare(key, "proxyexceptions") == 0)
        {
            value = ProxyExceptions;
            return true;
        }
        if (_comparer.Compare(key, "proxypassword") == 0)
        {
            value = ProxyPassword;
            return true;
        }
        if (_comparer.Compare(key, "proxyport") == 0)
        {
            value = ProxyPort;
            return true;
        }
        if (_comparer.Compare(key, "proxyserver") == 0)
        {
            value = ProxyServer;
            return true;
        }
        if (_comparer.Compare(key, "proxyssltype") == 0)
        {
            value = ProxySSLType;
            return true;
        }
        if (_comparer.Compare(key, "proxyuser") == 0)
        {
            value = ProxyUser;
            return true;
        }
        if (_comparer.Compare(key, "pseudocolumns") == 0)
        {
            value = PseudoColumns;
            return true;
        }
        if (_comparer.Compare(key, "querypassthrough") == 0)
        {
            value = QueryPassthrough;
            return true;
        }
        if (_comparer.Compare(key, "rtk") == 0)
        {
            value = RTK;
            return true;
        }
        if (_comparer.Compare(key, "sslservercert") == 0)
        {
            value = SSLServerCert;
            return true;
        }
        if (_comparer.Compare(key, "timeout") == 0)
        {
            value = Timeout;
            return true;
        }
        if (_comparer.Compare(key, "url") == 0)
        {
            value = URL;
            return true;
        }
        if (_comparer.Compare(key, "useconnectionpooling") == 0)
        {
            value = UseConnectionPooling;
            return true;
        }
        if (_comparer.Compare(key, "user") == 0)
        {
            value = User;
            return true;
        }
        if (_comparer.Compare(key, "verbosity") == 0)
        {
            value = Verbosity;
            return true;
        }
      // Allow-listed extras always count as found, even before any value is assigned.
      if (ProviderUndocumentedPropertyList.Contains(key))
      {
        // always return value from dictionary if available
        if (UndocumentedProperties.ContainsKey(key))
        {
          // The stored value is always a string, because TrySetValue converts extras with
          // Convert.ToString.
          value = UndocumentedProperties[key];
        }
        else
        {
          value = null;
        }
        return true;
      }

      else if(key.StartsWith("_persist_"))
      {
        // A stored value is returned when present; otherwise value stays null. Either way the key
        // is reported as found.
        string stored;
        // Uses the same dictionary as the allow-listed extras, keyed by the normalized _persist_
        // name.
        if (UndocumentedProperties.TryGetValue(key, out stored))
        {
          value = stored;
        }
        return true;
      }

      // Only keys matching no property, allow-list entry or _persist_ prefix get here; the indexer
      // turns this false into an ArgumentException.
      return false;
    }

        /// <summary>
        /// Created on first access, including after Clear has nulled it. Being internal, it can
        /// also be read and written by code elsewhere in the assembly.
        /// </summary>
        internal Dictionary<string, string> UndocumentedProperties 
        {
            get
            {
              if(this._undocumentedProperties == null)
                this._undocumentedProperties = new Dictionary<string, string>();
              return this._undocumentedProperties;
            }
        }

        /// <summary>
        /// Loaded once per instance; GetDefaultUndocumentedPropertyList builds a new List on every
        /// call, so instances never share one list.
        /// </summary>
        private List<string> ProviderUndocumentedPropertyList 
        {
          get
          {
            if (this._providerUndocumentedPropertyList == null) 
            {
              this._providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
            }
            return this._providerUndocumentedPropertyList;
          }
        }

        /// <summary>
        /// Names are lowercase with no spaces because TryGetValue and TrySetValue test them with
        /// List.Contains, which compares case-sensitively, after normalizing the key to that form.
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList () 
        {
          return new List<string>(
            new string[] { 
              "allowloadlocalinfile",
              "allowlocalinfile",
              "allownormalizebitasbool",
              "allowreadonlycolumnsinupdate",
              "appendzerosuffixtodecimal",
              "autocache",
              "booleanasbit",
              "booleancolumnsize",
              "browsableschemas",
              "cachecommandtimeout",
              "cacheconnection",
              "cachedbhaspoolingenabled",
              "cachedriver",
              "cachelocation",
              "cachemetadata",
              "cacheoptions",
              "cacheprovider",
              "cacheschema",
              "cachestatusconnection",
              "cachestatusprovider",
              "cachetolerance",
              "cachetransactionsize",
              "charset",
              "checkpromptmode",
              "class",
              "clientculture",
              "connectonopen",
              "connecttimeout",
              "contentbidiformatstr",
              "convertdatetimetogmt",
              "culture",
              "customizeddefaultschemaname",
              "customizedlog",
              "database",
              "datestringformat",
              "datetimestringformat",
              "dbtable",
              "defaultcolumnsize",
              "defaultdecimalprecision",
              "defaultdecimalscale",
              "defaultdomain",
              "defaultlongvarcharcolumnsize",
              "defaulttimestampscale",
              "directquerylimit",
              "disabletelemetry",
              "driver",
              "driverconfigonly",
              "emptydatevalue",
              "enabledscripttypes",
              "enableforeignkeydetection",
              "enableloosecriteriaevaluation",
              "enablemultipesyncs",
              "enablepowerbicriteriamodifier",
              "encalgo",
              "enciv",
              "enckey",
              "enckeylen",
              "excludeembeddedschemas",
              "executestoredprocforschema",
              "fetchsize",
              "hideconnectionstringinlog",
              "hidecustomerdatainexceptions",
              "hideproperties",
              "identifierquotestring",
              "ignoretypeerrors",
              "ignoretypes",
              "includedualtable",
              "includesynonyms",
              "invariantdecimalstring",
              "jar",
              "jdbcdriverclassname",
              "jdbcurl",
              "limitkeysize",
              "location",
              "logprefix",
              "mapbiginttovarchar",
              "maptoint",
              "maptolongvarchar",
              "maptowvarchar",
              "maximumcolumnsize",
              "maxkeycolumnsize",
              "maxprecision",
              "maxthreads",
              "metadatabidiformatstr",
              "minimumdatetime",
              "oauthencryptkey",
              "odadriverclass",
              "odajndiname",
              "odapassword",
              "odapropertyconfigid",
              "odaurl",
              "odauser",
              "oemkey",
              "offline",
              "pli",
              "preferreddateformats",
              "preloaddatalocation",
              "prompt",
              "providerpermissions",
              "pwd",
              "query",
              "querycache",
              "readonly",
              "remarksreporting",
              "replaceinvaliddateswithnull",
              "replaceinvalidtypeswithnull",
              "replicateignoredeletederrors",
              "replicateinterval",
              "replicatestartdate",
              "reportmetadataexceptions",
              "returncatalog",
              "returnschema",
              "returnviewsastables",
              "schemacacheduration",
              "selectmethod",
              "setbigstringtryclob",
              "sqldbmsname",
              "sslcert",
              "supportaccesslinkedmode",
              "supportnativedatatype",
              "supportscatalogsintabledefinitions",
              "supportsschemasintabledefinitions",
              "tables",
              "testpooledconnection",
              "throwskeynotfound",
              "timestringformat",
              "transactionasbatch",
              "uid",
              "uppercaseidentifiers",
              "usecacheinaccesslinkedmode",
              "usecolumnlabelascolumnname",
              "useinternalsecurityapi",
              "useragent",
              "username",
              "validatestoredprocedureparameters",
              "views"
            }
          );
        }

    /// <summary>
    /// Normalizes the keyword as TryGetValue does, converts the value to the property's type, and
    /// assigns through the property setter, which also copies it into the base. Example: ("Pool Max
    /// Size", "50") becomes "poolmaxsize", Convert.ToInt32 gives 50, PoolMaxSize stores 50, and the
    /// base entry "Pool Max Size" gets "50".
    /// </summary>
    private bool TrySetValue(string keyword, object value)
    {
        // Uses the same whitespace regex and invariant lowercasing as TryGetValue, so any key
        // readable there maps to the same branch here.
        keyword = regex.Replace(keyword, string.Empty).ToLowerInvariant();
        if (_comparer.Compare(keyword, "authscheme") == 0)
        {
            // Convert.ToString turns a null value into an empty string, so assigning null stores
            // "" and not null.
            AuthScheme = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "batchsize") == 0)
        {
            // A null value converts to 0, a non-numeric string throws FormatException, and a
            // number outside the int range throws OverflowException.
            BatchSize = Convert.ToInt32(value);
            return true;
        }
        if (_comparer.Compare(keyword, "callbackurl") == 0)
        {
            CallbackURL = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "connectionlifetime") == 0)
        {
            ConnectionLifeTime = Convert.ToInt32(value);
            return true;
        }
        if (_comparer.Compare(keyword, "defaultcatalog") == 0)
        {
            DefaultCatalog = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "defaultschema") == 0)
        {
            DefaultSchema = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "firewallpassword") == 0)
        {
            FirewallPassword = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "firewallport") == 0)
        {
            FirewallPort = Convert.ToInt32(value);
            return true;
        }
        if (_comparer.Compare(keyword, "firewallserver") == 0)
        {
            FirewallServer = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "firewalltype") == 0)
        {
            FirewallType = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "firewalluser") == 0)
        {
            FirewallUser = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "initiateoauth") == 0)
        {
            InitiateOAuth = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "logfile") == 0)
        {
            Logfile = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "logmodules") == 0)
        {
            LogModules = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "maxlogfilecount") == 0)
        {
            MaxLogFileCount = Convert.ToInt32(value);
            return true;
        }
        if (_comparer.Compare(keyword, "maxlogfilesize") == 0)
        {
            MaxLogFileSize = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "maxrows") == 0)
        {
            MaxRows = Convert.ToInt32(value);
            return true;
        }
        if (_comparer.Compare(keyword, "oauthaccesstoken") == 0)
        {
            OAuthAccessToken = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "oauthrefreshtoken") == 0)
        {
            OAuthRefreshToken = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "oauthsettingslocation") == 0)
        {
            OAuthSettingsLocation = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "other") == 0)
        {
            Other = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "password") == 0)
        {
            Password = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "poolidletimeout") == 0)
        {
            PoolIdleTimeout = Convert.ToInt32(value);
            return true;
        }
        if (_comparer.Compare(keyword, "poolmaxsize") == 0)
        {
            PoolMaxSize = Convert.ToInt32(value);
            return true;
        }
        if (_comparer.Compare(keyword, "poolminsize") == 0)
        {
            PoolMinSize = Convert.ToInt32(value);
            return true;
        }
        if (_comparer.Compare(keyword, "poolwaittime") == 0)
        {
            PoolWaitTime = Convert.ToInt32(value);
            return true;
        }
        if (_comparer.Compare(keyword, "proxyauthscheme") == 0)
        {
            ProxyAuthScheme = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "proxyautodetect") == 0)
        {
            // Convert.ToBoolean maps null to false and accepts "true" or "false" in any case;
            // other text such as "yes" or "1" throws FormatException.
            ProxyAutoDetect = Convert.ToBoolean(value);
            return true;
        }
        if (_comparer.Compare(keyword, "proxyexceptions") == 0)
        {
            ProxyExceptions = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "proxypassword") == 0)
        {
            ProxyPassword = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "proxyport") == 0)
        {
            ProxyPort = Convert.ToInt32(value);
            return true;
        }
        if (_comparer.Compare(keyword, "proxyserver") == 0)
        {
            ProxyServer = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "proxyssltype") == 0)
        {
            ProxySSLType = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "proxyuser") == 0)
        {
            ProxyUser = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "pseudocolumns") == 0)
        {
            PseudoColumns = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "querypassthrough") == 0)
        {
            QueryPassthrough = Convert.ToBoolean(value);
            return true;
        }
        if (_comparer.Compare(keyword, "rtk") == 0)
        {
            RTK = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "sslservercert") == 0)
        {
            SSLServerCert = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "timeout") == 0)
        {
            Timeout = Convert.ToInt32(value);
            return true;
        }
        if (_comparer.Compare(keyword, "url") == 0)
        {
            URL = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "useconnectionpooling") == 0)
        {
            UseConnectionPooling = Convert.ToBoolean(value);
            return true;
        }
        if (_comparer.Compare(keyword, "user") == 0)
        {
            User = Convert.ToString(value);
            return true;
        }
        if (_comparer.Compare(keyword, "verbosity") == 0)
        {
            Verbosity = Convert.ToString(value);
            return true;
        }
      // Allow-listed extras are stored as strings in UndocumentedProperties only, not in the base
      // dictionary; the ConnectionString getter appends them from there.
      if (ProviderUndocumentedPropertyList.Contains(keyword))
      {
        // Overwrites an existing value or adds a new entry, so assigning the same extra keyword
        // twice keeps only the last value.
        if (UndocumentedProperties.ContainsKey(keyword))
        {
          UndocumentedProperties[keyword] = Convert.ToString(value);
        }
        else
        {
          UndocumentedProperties.Add(keyword, Convert.ToString(value));
        }
        return true;
      }
      // Unknown keywords, _persist_ ones included, return false here, and the indexer setter then
      // throws.
      return false;
    }

    /// <summary>
    /// Static pattern matching runs of whitespace, shared by TryGetValue and TrySetValue; "Proxy
    /// SSL Type" collapses to "ProxySSLType" before lowercasing.
    /// </summary>
    private static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("\\s+");
    }
}

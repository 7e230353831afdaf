/*
 * Keeps a large set of named settings as typed properties and translates between those properties
 * and setting names given as text. Names come in two spellings: a spaced display form such as
 * "Cache Tolerance" and an unspaced form such as "CacheTolerance". ResetSetting matches only
 * display names, TryGetSetting and TrySetSetting match lower-case unspaced keys, and
 * IsKnownSetting and GetCanonicalSettingName accept both spellings. Values come in as objects
 * converted through System.Convert, go out as boxed objects, and are copied into an ArgumentList
 * as strings. Each method repeats the same settings in the same order, so adding a setting means
 * editing every method.
 */
namespace ODataProvider {
  /// <summary>
  /// Being internal, it can only be used inside its own assembly, and being sealed, no subclass can
  /// change these overrides. The properties it reads and writes are not declared in this class
  /// body, so they come from SettingsBase. This class adds only the name-to-property mapping, the
  /// default values and the conversions.
  /// </summary>
  internal sealed class ODataConnectionSettings : SettingsBase {
    /// <summary>
    /// Sets every property back to its default by plain assignment, with no return value and no
    /// check of the current values. ResetSetting repeats each of these values literally, so
    /// changing a default means editing both places. AddMissingSettings later turns whatever values
    /// are current into text, so right after this call it writes these defaults, for example "1000"
    /// for Pagesize and "False" for AutoCache.
    /// </summary>
    public override void ResetToDefaults() {
      // Text settings default to empty strings rather than null. This matters later:
      // AddMissingSettings calls ToString on every string property, which would throw on a null
      // reference.
      AuthKey = "";
      // The scheme default is the mixed-case word "None", while FirewallType below is "NONE" in
      // capitals. Both are stored exactly as written, and ResetSetting restores the same spelling,
      // so anything that reads these values sees the casing given here.
      AuthScheme = "None";
      AuthToken = "";
      // First of the boolean defaults. TryGetSetting returns it boxed as an object, and
      // AddMissingSettings writes bool.ToString(), so a false here reaches the argument list as
      // "False" with a capital F.
      AutoCache = false;
      AzureADTenant = "";
      AzureResource = "";
      this.AzureTenant = "";
      // An integer that defaults to zero. TrySetSetting fills it through Convert.ToInt32, so a
      // later string "50" becomes 50, which AddMissingSettings writes back out as "50". After a
      // reset it writes "0".
      BatchSize = 0;
      BrowsableSchemas = "";
      CacheConnection = "";
      // In the C# source each doubled backslash stands for one backslash in the stored text. The
      // %APPDATA% token is kept as literal characters, because nothing in this class expands
      // environment variables. Location and OAuthSettingsLocation below begin with the same folder
      // text and add one more segment each.
      CacheLocation = "%APPDATA%\\EvdeFen\\OData Data Provider";
      CacheMetadata = false;
      CacheProvider = "";
      // A default of 600 held as an int. This class states no unit for it: the value is only
      // stored, returned boxed by TryGetSetting, and written as "600" by AddMissingSettings.
      this.CacheTolerance = 600;
      this.CallbackURL = "";
      // Zero, like BatchSize and FirewallPort. Nothing in this class treats zero specially; it is
      // stored, returned and written like any other int.
      ConnectionLifeTime = 0;
      // One of the flags that default to true rather than false. The others set to true here are
      // EnableAtomicBatchOperations, IncludeNavigationParentColumns, NavigationPropertiesAsViews,
      // OAuthIncludeCallbackURL, ProxyAutoDetect, StoredProceduresAsViews, SupportsExpand,
      // SupportsFilter and UseEtags. ResetSetting restores true for each of them, and after a
      // reset AddMissingSettings writes "True" for them.
      ContinueOnError = true;
      Cookies = "";
      CustomHeaders = "";
      this.CustomUrlParams = "";
      // The capitalised text "AUTO", the same default that ODataVersion and ProxySSLType get
      // below. It is a plain string, so TrySetSetting accepts any text for it and stores it
      // unchanged; this class checks no list of allowed values.
      DataFormat = "AUTO";
      EnableAtomicBatchOperations = true;
      ExpandAsterisk = false;
      FeedURL = "";
      FirewallPassword = "";
      // The firewall port defaults to 0, while ProxyPort below defaults to 80. Both are plain ints
      // with no range check here, so TrySetSetting would store a value such as 70000 or -5
      // unchanged.
      FirewallPort = 0;
      FirewallServer = "";
      // "NONE" is the only firewall default that is not empty or zero; the server, user and
      // password start as empty text and the port at 0.
      FirewallType = "NONE";
      this.FirewallUser = "";
      IncludeNavigationParentColumns = true;
      IncludeReferenceColumn = false;
      // InitiateOAuth is text, not a flag, and defaults to the word "OFF". Callers read it back as
      // a string from TryGetSetting, and TrySetSetting keeps whatever it receives as text, so the
      // bool true passed there becomes "True" through Convert.ToString.
      InitiateOAuth = "OFF";
      // All seven Kerberos settings default to empty text. They are reset, read, written and
      // copied in this same order in every method below.
      KerberosKDC = "";
      KerberosKeytabFile = "";
      KerberosRealm = "";
      this.KerberosServiceKDC = "";
      KerberosServiceRealm = "";
      KerberosSPN = "";
      KerberosTicketCache = "";
      // The schema folder path: the same folder text as CacheLocation plus one more segment. Its
      // property name and display name are both the single word "Location", which is why
      // IsKnownSetting and GetCanonicalSettingName test the same text twice for it.
      Location = "%APPDATA%\\EvdeFen\\OData Data Provider\\Schema";
      Logfile = "";
      LogModules = "";
      // Three int settings default to -1: MaxFilterLength, MaxLogFileCount and MaxRows. They are
      // the only negative defaults in the list. TryGetSetting returns them as a boxed -1 and
      // AddMissingSettings writes them as the text of -1.
      MaxFilterLength = -1;
      MaxLogFileCount = -1;
      // A size kept as text with its unit inside it, not as a number. TrySetSetting converts with
      // Convert.ToString, so passing the int 5 stores "5" with no unit; this class neither parses
      // nor checks the size.
      MaxLogFileSize = "100MB";
      MaxRows = -1;
      // MaxSelectLength and Pagesize further down both default to 1000 and are ints. After a
      // reset, AddMissingSettings writes "1000" for each of them whose key the argument list
      // lacks.
      this.MaxSelectLength = 1000;
      NavigationPropertiesAsViews = true;
      // In the OAuth group, credentials, tokens and URLs all start as empty text. Only the grant
      // type, password grant mode, settings location and version get the non-empty values set
      // below, and OAuthIncludeCallbackURL is the one flag in the group.
      OAuthAccessToken = "";
      OAuthAccessTokenSecret = "";
      OAuthAccessTokenURL = "";
      OAuthAuthorizationURL = "";
      OAuthClientId = "";
      OAuthClientSecret = "";
      OAuthExpiresIn = "";
      // The grant type "CODE" is all capitals, but OAuthPasswordGrantMode below is "Post" in mixed
      // case. Each is stored and restored with exactly this spelling.
      OAuthGrantType = "CODE";
      OAuthIncludeCallbackURL = true;
      OAuthParams = "";
      OAuthPasswordGrantMode = "Post";
      OAuthRefreshToken = "";
      OAuthRefreshTokenURL = "";
      OAuthRequestTokenURL = "";
      // The OAuth settings file path is the same base folder as CacheLocation with a file name
      // added. As with the other paths, the %APPDATA% token stays unexpanded in the stored string.
      OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\OData Data Provider\\OAuthSettings.txt";
      OAuthTokenTimestamp = "";
      OAuthVerifier = "";
      // The version default is the string "2.0", not a number, so TryGetSetting hands it back as a
      // string and AddMissingSettings writes it unchanged.
      OAuthVersion = "2.0";
      ODataVersion = "AUTO";
      Offline = false;
      Other = "";
      Pagesize = 1000;
      Password = "";
      // Pool defaults are idle timeout 60, maximum size 100, minimum size 1 and wait time 60. The
      // minimum starts below the maximum; UseConnectionPooling further down defaults to false.
      PoolIdleTimeout = 60;
      PoolMaxSize = 100;
      PoolMinSize = 1;
      PoolWaitTime = 60;
      // Proxy defaults are scheme "BASIC", auto-detect on, port 80 and SSL type "AUTO". The
      // server, user, password and exception list start empty.
      ProxyAuthScheme = "BASIC";
      ProxyAutoDetect = true;
      ProxyExceptions = "";
      ProxyPassword = "";
      ProxyPort = 80;
      ProxyServer = "";
      ProxySSLType = "AUTO";
      ProxyUser = "";
      PseudoColumns = "";
      Readonly = false;
      RTK = "";
      ServerTimeZone = "";
      // The two SharePoint properties are written as one word here, but their display names
      // elsewhere split it into "Share Point". The spaced and unspaced forms therefore differ by
      // more than removing spaces from the property name.
      SharePointSSODomain = "";
      SharePointUseSSO = false;
      SSLClientCert = "";
      SSLClientCertPassword = "";
      // Subject "*" and type "USER" are the only SSL defaults that are not empty; the client
      // certificate, its password and the server certificate start empty.
      SSLClientCertSubject = "*";
      SSLClientCertType = "USER";
      SSLServerCert = "";
      StoredProceduresAsViews = true;
      SupportsExpand = true;
      SupportsFilter = true;
      SupportsFormulas = false;
      Tables = "";
      // Timeout 60 is an int. TrySetSetting converts with Convert.ToInt32, so the string "90"
      // becomes 90, while "90s" throws a FormatException and Timeout keeps its old value.
      Timeout = 60;
      URL = "";
      UseClientSidePaging = false;
      // Connection pooling is off by default even though the pool sizes above hold non-zero
      // values. The two groups are set separately, and nothing in this class ties them together.
      UseConnectionPooling = false;
      UseEtags = true;
      UseIdURL = false;
      User = "";
      UserDefinedViews = "";
      UseSimpleNames = false;
      // Verbosity is text, "1", even though it looks numeric. TrySetSetting given the int 3 stores
      // "3", and TryGetSetting returns a string, not a boxed int.
      Verbosity = "1";
      Views = "";
    }

    /// <summary>
    /// Resets the one setting whose spaced display name matches, using the same default that
    /// ResetToDefaults assigns, and returns true. An unmatched name returns false and changes
    /// nothing. Only the spaced forms listed by GetSettingNames are tested, so pass an unspaced
    /// name such as "CacheTolerance" through GetCanonicalSettingName first: that gives "Cache
    /// Tolerance", which matches here. Branches run top to bottom and the first match returns, so
    /// an unknown name is compared with every entry before false comes back.
    /// </summary>
    public override bool ResetSetting(string name) {
      // A zero result from TextComparer.Compare is the only thing treated as a match, here and in
      // every method below. Any other result, positive or negative, moves on to the next branch.
      if (TextComparer.Compare(name, "Auth Key") == 0) {
        AuthKey = "";
        return true;
      }
      // Restores "None", the same mixed-case text as in ResetToDefaults. Keeping the two literals
      // identical is what makes resetting this one setting give the same value as a full reset.
      if (TextComparer.Compare(name, "Auth Scheme") == 0) {
        AuthScheme = "None";
        return true;
      }
      if (TextComparer.Compare(name, "Auth Token") == 0) {
        AuthToken = "";
        return true;
      }
      // Flags reset through this method go back to the same boolean ResetToDefaults gives them;
      // here that is false. A caller learns only whether the name matched, not what value the
      // setting had before.
      if (TextComparer.Compare(name, "Auto Cache") == 0) {
        AutoCache = false;
        return true;
      }
      if (TextComparer.Compare(name, "Azure AD Tenant") == 0) {
        AzureADTenant = "";
        return true;
      }
      if (TextComparer.Compare(name, "Azure Resource") == 0) {
        AzureResource = "";
        return true;
      }
      if (TextComparer.Compare(name, "Azure Tenant") == 0) {
        this.AzureTenant = "";
        return true;
      }
      if (TextComparer.Compare(name, "Batch Size") == 0) {
        BatchSize = 0;
        return true;
      }
      if (TextComparer.Compare(name, "Browsable Schemas") == 0) {
        BrowsableSchemas = "";
        return true;
      }
      if (TextComparer.Compare(name, "Cache Connection") == 0) {
        CacheConnection = "";
        return true;
      }
      // Restores the full cache folder path, copied literally from ResetToDefaults with the same
      // doubled backslashes. The Location and OAuth Settings Location branches further down hold
      // their own copies of the shared folder text.
      if (TextComparer.Compare(name, "Cache Location") == 0) {
        CacheLocation = "%APPDATA%\\EvdeFen\\OData Data Provider";
        return true;
      }
      if (TextComparer.Compare(name, "Cache Metadata") == 0) {
        CacheMetadata = false;
        return true;
      }
      if (TextComparer.Compare(name, "Cache Provider") == 0) {
        CacheProvider = "";
        return true;
      }
      // Goes back to 600. The display name has a space ("Cache Tolerance"), while TryGetSetting
      // and TrySetSetting look this setting up as "cachetolerance", so callers use the spaced form
      // here and the unspaced form there.
      if (TextComparer.Compare(name, "Cache Tolerance") == 0) {
        this.CacheTolerance = 600;
        return true;
      }
      if (TextComparer.Compare(name, "Callback URL") == 0) {
        this.CallbackURL = "";
        return true;
      }
      if (TextComparer.Compare(name, "Connection Life Time") == 0) {
        ConnectionLifeTime = 0;
        return true;
      }
      // Restores true, not false. This is one of the flags whose default is on, so resetting
      // "Continue On Error" sets it back to true.
      if (TextComparer.Compare(name, "Continue On Error") == 0) {
        ContinueOnError = true;
        return true;
      }
      if (TextComparer.Compare(name, "Cookies") == 0) {
        Cookies = "";
        return true;
      }
      if (TextComparer.Compare(name, "Custom Headers") == 0) {
        CustomHeaders = "";
        return true;
      }
      if (TextComparer.Compare(name, "Custom Url Params") == 0) {
        this.CustomUrlParams = "";
        return true;
      }
      // "Data Format" resets to "AUTO", the same text that "OData Version" and "Proxy SSL Type"
      // reset to further down.
      if (TextComparer.Compare(name, "Data Format") == 0) {
        DataFormat = "AUTO";
        return true;
      }
      // The display name is four words long and matches the property name with spaces added; the
      // reset value is true.
      if (TextComparer.Compare(name, "Enable Atomic Batch Operations") == 0) {
        EnableAtomicBatchOperations = true;
        return true;
      }
      if (TextComparer.Compare(name, "Expand Asterisk") == 0) {
        ExpandAsterisk = false;
        return true;
      }
      if (TextComparer.Compare(name, "Feed URL") == 0) {
        FeedURL = "";
        return true;
      }
      if (TextComparer.Compare(name, "Firewall Password") == 0) {
        FirewallPassword = "";
        return true;
      }
      if (TextComparer.Compare(name, "Firewall Port") == 0) {
        FirewallPort = 0;
        return true;
      }
      if (TextComparer.Compare(name, "Firewall Server") == 0) {
        FirewallServer = "";
        return true;
      }
      // Restores "NONE" in capitals. It is the only firewall setting whose reset value is not
      // empty or zero.
      if (TextComparer.Compare(name, "Firewall Type") == 0) {
        FirewallType = "NONE";
        return true;
      }
      if (TextComparer.Compare(name, "Firewall User") == 0) {
        this.FirewallUser = "";
        return true;
      }
      if (TextComparer.Compare(name, "Include Navigation Parent Columns") == 0) {
        IncludeNavigationParentColumns = true;
        return true;
      }
      if (TextComparer.Compare(name, "Include Reference Column") == 0) {
        IncludeReferenceColumn = false;
        return true;
      }
      // "Initiate OAuth" resets to the text "OFF", not to a boolean false, because the property is
      // a string.
      if (TextComparer.Compare(name, "Initiate OAuth") == 0) {
        InitiateOAuth = "OFF";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos KDC") == 0) {
        KerberosKDC = "";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos Keytab File") == 0) {
        KerberosKeytabFile = "";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos Realm") == 0) {
        KerberosRealm = "";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos Service KDC") == 0) {
        this.KerberosServiceKDC = "";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos Service Realm") == 0) {
        KerberosServiceRealm = "";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos SPN") == 0) {
        KerberosSPN = "";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos Ticket Cache") == 0) {
        KerberosTicketCache = "";
        return true;
      }
      // "Location" is a single word, so its display name is the same as its property name. The
      // reset value is the schema path built on the cache folder text.
      if (TextComparer.Compare(name, "Location") == 0) {
        Location = "%APPDATA%\\EvdeFen\\OData Data Provider\\Schema";
        return true;
      }
      if (TextComparer.Compare(name, "Logfile") == 0) {
        Logfile = "";
        return true;
      }
      if (TextComparer.Compare(name, "Log Modules") == 0) {
        LogModules = "";
        return true;
      }
      // Max Filter Length, Max Log File Count and Max Rows all reset to -1. Max Select Length
      // resets to 1000 and Max Log File Size to the text "100MB", so a neighbouring branch's value
      // cannot be copied when editing one of these.
      if (TextComparer.Compare(name, "Max Filter Length") == 0) {
        MaxFilterLength = -1;
        return true;
      }
      if (TextComparer.Compare(name, "Max Log File Count") == 0) {
        MaxLogFileCount = -1;
        return true;
      }
      // Resets to the text "100MB". The property is a string, so the unit stays part of the stored
      // value.
      if (TextComparer.Compare(name, "Max Log File Size") == 0) {
        MaxLogFileSize = "100MB";
        return true;
      }
      if (TextComparer.Compare(name, "Max Rows") == 0) {
        MaxRows = -1;
        return true;
      }
      if (TextComparer.Compare(name, "Max Select Length") == 0) {
        this.MaxSelectLength = 1000;
        return true;
      }
      // Like the stored-procedures and supports flags further down, this one resets to true.
      if (TextComparer.Compare(name, "Navigation Properties As Views") == 0) {
        NavigationPropertiesAsViews = true;
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Access Token") == 0) {
        OAuthAccessToken = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Access Token Secret") == 0) {
        OAuthAccessTokenSecret = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Access Token URL") == 0) {
        OAuthAccessTokenURL = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Authorization URL") == 0) {
        OAuthAuthorizationURL = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Client Id") == 0) {
        OAuthClientId = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Client Secret") == 0) {
        OAuthClientSecret = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Expires In") == 0) {
        OAuthExpiresIn = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Grant Type") == 0) {
        OAuthGrantType = "CODE";
        return true;
      }
      // "OAuth Include Callback URL" resets to true; it is the only flag among the OAuth settings.
      // Every OAuth token and URL setting resets to empty text.
      if (TextComparer.Compare(name, "OAuth Include Callback URL") == 0) {
        OAuthIncludeCallbackURL = true;
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Params") == 0) {
        OAuthParams = "";
        return true;
      }
      // The password grant mode resets to "Post" in mixed case, which differs from the capitalised
      // "CODE" used for the grant type above.
      if (TextComparer.Compare(name, "OAuth Password Grant Mode") == 0) {
        OAuthPasswordGrantMode = "Post";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Refresh Token") == 0) {
        OAuthRefreshToken = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Refresh Token URL") == 0) {
        OAuthRefreshTokenURL = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Request Token URL") == 0) {
        OAuthRequestTokenURL = "";
        return true;
      }
      // The OAuth settings file path is restored from its own literal, which must match the one in
      // ResetToDefaults for the two reset paths to agree.
      if (TextComparer.Compare(name, "OAuth Settings Location") == 0) {
        OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\OData Data Provider\\OAuthSettings.txt";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Token Timestamp") == 0) {
        OAuthTokenTimestamp = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Verifier") == 0) {
        OAuthVerifier = "";
        return true;
      }
      // "OAuth Version" resets to the string "2.0" and "OData Version" just below to "AUTO". Both
      // are text and both are matched by display name with spaces between the words.
      if (TextComparer.Compare(name, "OAuth Version") == 0) {
        OAuthVersion = "2.0";
        return true;
      }
      if (TextComparer.Compare(name, "OData Version") == 0) {
        ODataVersion = "AUTO";
        return true;
      }
      if (TextComparer.Compare(name, "Offline") == 0) {
        Offline = false;
        return true;
      }
      if (TextComparer.Compare(name, "Other") == 0) {
        Other = "";
        return true;
      }
      // The display name is the single word "Pagesize". The two-word spelling "Page Size" appears
      // nowhere among the literals in this class, so this branch is written for "Pagesize" alone.
      if (TextComparer.Compare(name, "Pagesize") == 0) {
        Pagesize = 1000;
        return true;
      }
      if (TextComparer.Compare(name, "Password") == 0) {
        Password = "";
        return true;
      }
      // The four pool settings reset to 60, 100, 1 and 60, in the order idle timeout, max size,
      // min size and wait time, each on its own call.
      if (TextComparer.Compare(name, "Pool Idle Timeout") == 0) {
        PoolIdleTimeout = 60;
        return true;
      }
      if (TextComparer.Compare(name, "Pool Max Size") == 0) {
        PoolMaxSize = 100;
        return true;
      }
      if (TextComparer.Compare(name, "Pool Min Size") == 0) {
        PoolMinSize = 1;
        return true;
      }
      if (TextComparer.Compare(name, "Pool Wait Time") == 0) {
        PoolWaitTime = 60;
        return true;
      }
      // The proxy scheme resets to "BASIC" in capitals, and "Proxy Auto Detect" just below resets
      // to true.
      if (TextComparer.Compare(name, "Proxy Auth Scheme") == 0) {
        ProxyAuthScheme = "BASIC";
        return true;
      }
      if (TextComparer.Compare(name, "Proxy Auto Detect") == 0) {
        ProxyAutoDetect = true;
        return true;
      }
      if (TextComparer.Compare(name, "Proxy Exceptions") == 0) {
        ProxyExceptions = "";
        return true;
      }
      if (TextComparer.Compare(name, "Proxy Password") == 0) {
        ProxyPassword = "";
        return true;
      }
      // "Proxy Port" resets to 80, whereas "Firewall Port" resets to 0.
      if (TextComparer.Compare(name, "Proxy Port") == 0) {
        ProxyPort = 80;
        return true;
      }
      if (TextComparer.Compare(name, "Proxy Server") == 0) {
        ProxyServer = "";
        return true;
      }
      if (TextComparer.Compare(name, "Proxy SSL Type") == 0) {
        ProxySSLType = "AUTO";
        return true;
      }
      if (TextComparer.Compare(name, "Proxy User") == 0) {
        ProxyUser = "";
        return true;
      }
      if (TextComparer.Compare(name, "Pseudo Columns") == 0) {
        PseudoColumns = "";
        return true;
      }
      if (TextComparer.Compare(name, "Readonly") == 0) {
        Readonly = false;
        return true;
      }
      if (TextComparer.Compare(name, "RTK") == 0) {
        RTK = "";
        return true;
      }
      if (TextComparer.Compare(name, "Server Time Zone") == 0) {
        ServerTimeZone = "";
        return true;
      }
      // The display names split SharePoint into "Share Point", so the name to pass here is "Share
      // Point SSO Domain", while the property is SharePointSSODomain.
      if (TextComparer.Compare(name, "Share Point SSO Domain") == 0) {
        SharePointSSODomain = "";
        return true;
      }
      if (TextComparer.Compare(name, "Share Point Use SSO") == 0) {
        SharePointUseSSO = false;
        return true;
      }
      if (TextComparer.Compare(name, "SSL Client Cert") == 0) {
        SSLClientCert = "";
        return true;
      }
      if (TextComparer.Compare(name, "SSL Client Cert Password") == 0) {
        SSLClientCertPassword = "";
        return true;
      }
      // The subject resets to "*" and the certificate type just below to "USER"; the other SSL
      // settings reset to empty text.
      if (TextComparer.Compare(name, "SSL Client Cert Subject") == 0) {
        SSLClientCertSubject = "*";
        return true;
      }
      if (TextComparer.Compare(name, "SSL Client Cert Type") == 0) {
        SSLClientCertType = "USER";
        return true;
      }
      if (TextComparer.Compare(name, "SSL Server Cert") == 0) {
        SSLServerCert = "";
        return true;
      }
      if (TextComparer.Compare(name, "Stored Procedures As Views") == 0) {
        StoredProceduresAsViews = true;
        return true;
      }
      if (TextComparer.Compare(name, "Supports Expand") == 0) {
        SupportsExpand = true;
        return true;
      }
      if (TextComparer.Compare(name, "Supports Filter") == 0) {
        SupportsFilter = true;
        return true;
      }
      if (TextComparer.Compare(name, "Supports Formulas") == 0) {
        SupportsFormulas = false;
        return true;
      }
      if (TextComparer.Compare(name, "Tables") == 0) {
        Tables = "";
        return true;
      }
      // "Timeout" resets to the int 60, and "Use Connection Pooling" a few branches down resets to
      // false.
      if (TextComparer.Compare(name, "Timeout") == 0) {
        Timeout = 60;
        return true;
      }
      if (TextComparer.Compare(name, "URL") == 0) {
        URL = "";
        return true;
      }
      if (TextComparer.Compare(name, "Use Client Side Paging") == 0) {
        UseClientSidePaging = false;
        return true;
      }
      if (TextComparer.Compare(name, "Use Connection Pooling") == 0) {
        UseConnectionPooling = false;
        return true;
      }
      if (TextComparer.Compare(name, "Use Etags") == 0) {
        UseEtags = true;
        return true;
      }
      if (TextComparer.Compare(name, "Use Id URL") == 0) {
        UseIdURL = false;
        return true;
      }
      // "User" resets to empty text. Its display name and property name are the same single word.
      if (TextComparer.Compare(name, "User") == 0) {
        User = "";
        return true;
      }
      if (TextComparer.Compare(name, "User Defined Views") == 0) {
        UserDefinedViews = "";
        return true;
      }
      if (TextComparer.Compare(name, "Use Simple Names") == 0) {
        UseSimpleNames = false;
        return true;
      }
      // Verbosity resets to the text "1", the same as in ResetToDefaults.
      if (TextComparer.Compare(name, "Verbosity") == 0) {
        Verbosity = "1";
        return true;
      }
      if (TextComparer.Compare(name, "Views") == 0) {
        Views = "";
        return true;
      }
      // Reached only when no display name compared equal, so nothing was changed and false tells
      // the caller the name was not recognised in its spaced form.
      return false;
    }

    /// <summary>
    /// Returns the spaced display names of all settings, in the order the other methods test them.
    /// A new List is built on every call, so a caller may sort it, add to it or remove from it
    /// without affecting later calls or this object.
    /// </summary>
    public override System.Collections.Generic.List<string> GetSettingNames() {
      // Each name here is a form that ResetSetting and GetCanonicalSettingName accept and that
      // GetCanonicalSettingName returns, so the entries can be passed straight to ResetSetting.
      // TryGetSetting and TrySetSetting expect the lower-case unspaced keys instead.
      return new System.Collections.Generic.List<string>(){"Auth Key", "Auth Scheme", "Auth Token", "Auto Cache", "Azure AD Tenant", "Azure Resource", "Azure Tenant", "Batch Size", "Browsable Schemas", "Cache Connection", "Cache Location", "Cache Metadata", "Cache Provider", "Cache Tolerance", "Callback URL", "Connection Life Time", "Continue On Error", "Cookies", "Custom Headers", "Custom Url Params", "Data Format", "Enable Atomic Batch Operations", "Expand Asterisk", "Feed URL", "Firewall Password", "Firewall Port", "Firewall Server", "Firewall Type", "Firewall User", "Include Navigation Parent Columns", "Include Reference Column", "Initiate OAuth", "Kerberos KDC", "Kerberos Keytab File", "Kerberos Realm", "Kerberos Service KDC", "Kerberos Service Realm", "Kerberos SPN", "Kerberos Ticket Cache", "Location", "Logfile", "Log Modules", "Max Filter Length", "Max Log File Count", "Max Log File Size", "Max Rows", "Max Select Length", "Navigation Properties As Views", "OAuth Access Token", "OAuth Access Token Secret", "OAuth Access Token URL", "OAuth Authorization URL", "OAuth Client Id", "OAuth Client Secret", "OAuth Expires In", "OAuth Grant Type", "OAuth Include Callback URL", "OAuth Params", "OAuth Password Grant Mode", "OAuth Refresh Token", "OAuth Refresh Token URL", "OAuth Request Token URL", "OAuth Settings Location", "OAuth Token Timestamp", "OAuth Verifier", "OAuth Version", "OData Version", "Offline", "Other", "Pagesize", "Password", "Pool Idle Timeout", "Pool Max Size", "Pool Min Size", "Pool Wait Time", "Proxy Auth Scheme", "Proxy Auto Detect", "Proxy Exceptions", "Proxy Password", "Proxy Port", "Proxy Server", "Proxy SSL Type", "Proxy User", "Pseudo Columns", "Readonly", "RTK", "Server Time Zone", "Share Point SSO Domain", "Share Point Use SSO", "SSL Client Cert", "SSL Client Cert Password", "SSL Client Cert Subject", "SSL Client Cert Type", "SSL Server Cert", "Stored Procedures As Views", "Supports Expand", "Supports Filter", "Supports Formulas", "Tables", "Timeout", "URL", "Use Client Side Paging", "Use Connection Pooling", "Use Etags", "Use Id URL", "User", "User Defined Views", "Use Simple Names", "Verbosity", "Views"};
    }

    /// <summary>
    /// Tells whether a name refers to any setting, accepting either the unspaced name such as
    /// "CacheTolerance" or the spaced display name such as "Cache Tolerance". It answers only yes
    /// or no and touches no property. GetCanonicalSettingName runs the same pairs of comparisons
    /// and returns the spaced name instead of true, so the two methods have to list the same pairs.
    /// </summary>
    public override bool IsKnownSetting(string name) {
      // Each branch tests the unspaced form first and the spaced form second. The || operator
      // stops at the first comparison that returns zero, so a name in unspaced form costs one
      // comparison in its branch and a spaced name costs two.
      if (TextComparer.Compare(name, "AuthKey") == 0 || TextComparer.Compare(name, "Auth Key") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AuthScheme") == 0 || TextComparer.Compare(name, "Auth Scheme") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AuthToken") == 0 || TextComparer.Compare(name, "Auth Token") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AutoCache") == 0 || TextComparer.Compare(name, "Auto Cache") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AzureADTenant") == 0 || TextComparer.Compare(name, "Azure AD Tenant") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AzureResource") == 0 || TextComparer.Compare(name, "Azure Resource") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AzureTenant") == 0 || TextComparer.Compare(name, "Azure Tenant") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "BatchSize") == 0 || TextComparer.Compare(name, "Batch Size") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "BrowsableSchemas") == 0 || TextComparer.Compare(name, "Browsable Schemas") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "CacheConnection") == 0 || TextComparer.Compare(name, "Cache Connection") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "CacheLocation") == 0 || TextComparer.Compare(name, "Cache Location") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "CacheMetadata") == 0 || TextComparer.Compare(name, "Cache Metadata") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "CacheProvider") == 0 || TextComparer.Compare(name, "Cache Provider") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "CacheTolerance") == 0 || TextComparer.Compare(name, "Cache Tolerance") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "CallbackURL") == 0 || TextComparer.Compare(name, "Callback URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ConnectionLifeTime") == 0 || TextComparer.Compare(name, "Connection Life Time") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ContinueOnError") == 0 || TextComparer.Compare(name, "Continue On Error") == 0) {
        return true;
      }
      // "Cookies" is one word, so its unspaced and spaced forms are the same literal and both
      // comparisons in this branch test the same text. The same is true for Location, Logfile,
      // Offline, Other, Pagesize, Password, Readonly, RTK, Tables, Timeout, URL, User, Verbosity
      // and Views.
      if (TextComparer.Compare(name, "Cookies") == 0 || TextComparer.Compare(name, "Cookies") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "CustomHeaders") == 0 || TextComparer.Compare(name, "Custom Headers") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "CustomUrlParams") == 0 || TextComparer.Compare(name, "Custom Url Params") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "DataFormat") == 0 || TextComparer.Compare(name, "Data Format") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "EnableAtomicBatchOperations") == 0 || TextComparer.Compare(name, "Enable Atomic Batch Operations") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ExpandAsterisk") == 0 || TextComparer.Compare(name, "Expand Asterisk") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FeedURL") == 0 || TextComparer.Compare(name, "Feed URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FirewallPassword") == 0 || TextComparer.Compare(name, "Firewall Password") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FirewallPort") == 0 || TextComparer.Compare(name, "Firewall Port") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FirewallServer") == 0 || TextComparer.Compare(name, "Firewall Server") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FirewallType") == 0 || TextComparer.Compare(name, "Firewall Type") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FirewallUser") == 0 || TextComparer.Compare(name, "Firewall User") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "IncludeNavigationParentColumns") == 0 || TextComparer.Compare(name, "Include Navigation Parent Columns") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "IncludeReferenceColumn") == 0 || TextComparer.Compare(name, "Include Reference Column") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "InitiateOAuth") == 0 || TextComparer.Compare(name, "Initiate OAuth") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosKDC") == 0 || TextComparer.Compare(name, "Kerberos KDC") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosKeytabFile") == 0 || TextComparer.Compare(name, "Kerberos Keytab File") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosRealm") == 0 || TextComparer.Compare(name, "Kerberos Realm") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosServiceKDC") == 0 || TextComparer.Compare(name, "Kerberos Service KDC") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosServiceRealm") == 0 || TextComparer.Compare(name, "Kerberos Service Realm") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosSPN") == 0 || TextComparer.Compare(name, "Kerberos SPN") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosTicketCache") == 0 || TextComparer.Compare(name, "Kerberos Ticket Cache") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Location") == 0 || TextComparer.Compare(name, "Location") == 0) {
        return true;
      }
      // The display name is "Logfile" as one word, while the neighbouring "Log Modules" is two
      // words; "Log File" is not among the literals tested here.
      if (TextComparer.Compare(name, "Logfile") == 0 || TextComparer.Compare(name, "Logfile") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "LogModules") == 0 || TextComparer.Compare(name, "Log Modules") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "MaxFilterLength") == 0 || TextComparer.Compare(name, "Max Filter Length") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "MaxLogFileCount") == 0 || TextComparer.Compare(name, "Max Log File Count") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "MaxLogFileSize") == 0 || TextComparer.Compare(name, "Max Log File Size") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "MaxRows") == 0 || TextComparer.Compare(name, "Max Rows") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "MaxSelectLength") == 0 || TextComparer.Compare(name, "Max Select Length") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "NavigationPropertiesAsViews") == 0 || TextComparer.Compare(name, "Navigation Properties As Views") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthAccessToken") == 0 || TextComparer.Compare(name, "OAuth Access Token") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthAccessTokenSecret") == 0 || TextComparer.Compare(name, "OAuth Access Token Secret") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthAccessTokenURL") == 0 || TextComparer.Compare(name, "OAuth Access Token URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthAuthorizationURL") == 0 || TextComparer.Compare(name, "OAuth Authorization URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthClientId") == 0 || TextComparer.Compare(name, "OAuth Client Id") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthClientSecret") == 0 || TextComparer.Compare(name, "OAuth Client Secret") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthExpiresIn") == 0 || TextComparer.Compare(name, "OAuth Expires In") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthGrantType") == 0 || TextComparer.Compare(name, "OAuth Grant Type") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthIncludeCallbackURL") == 0 || TextComparer.Compare(name, "OAuth Include Callback URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthParams") == 0 || TextComparer.Compare(name, "OAuth Params") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthPasswordGrantMode") == 0 || TextComparer.Compare(name, "OAuth Password Grant Mode") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthRefreshToken") == 0 || TextComparer.Compare(name, "OAuth Refresh Token") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthRefreshTokenURL") == 0 || TextComparer.Compare(name, "OAuth Refresh Token URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthRequestTokenURL") == 0 || TextComparer.Compare(name, "OAuth Request Token URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthSettingsLocation") == 0 || TextComparer.Compare(name, "OAuth Settings Location") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthTokenTimestamp") == 0 || TextComparer.Compare(name, "OAuth Token Timestamp") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthVerifier") == 0 || TextComparer.Compare(name, "OAuth Verifier") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthVersion") == 0 || TextComparer.Compare(name, "OAuth Version") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ODataVersion") == 0 || TextComparer.Compare(name, "OData Version") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Offline") == 0 || TextComparer.Compare(name, "Offline") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Other") == 0 || TextComparer.Compare(name, "Other") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Pagesize") == 0 || TextComparer.Compare(name, "Pagesize") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Password") == 0 || TextComparer.Compare(name, "Password") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "PoolIdleTimeout") == 0 || TextComparer.Compare(name, "Pool Idle Timeout") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "PoolMaxSize") == 0 || TextComparer.Compare(name, "Pool Max Size") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "PoolMinSize") == 0 || TextComparer.Compare(name, "Pool Min Size") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "PoolWaitTime") == 0 || TextComparer.Compare(name, "Pool Wait Time") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyAuthScheme") == 0 || TextComparer.Compare(name, "Proxy Auth Scheme") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyAutoDetect") == 0 || TextComparer.Compare(name, "Proxy Auto Detect") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyExceptions") == 0 || TextComparer.Compare(name, "Proxy Exceptions") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyPassword") == 0 || TextComparer.Compare(name, "Proxy Password") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyPort") == 0 || TextComparer.Compare(name, "Proxy Port") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyServer") == 0 || TextComparer.Compare(name, "Proxy Server") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxySSLType") == 0 || TextComparer.Compare(name, "Proxy SSL Type") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyUser") == 0 || TextComparer.Compare(name, "Proxy User") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "PseudoColumns") == 0 || TextComparer.Compare(name, "Pseudo Columns") == 0) {
        return true;
      }
      // "Readonly" is also one word; "Read Only" is not among the literals tested here.
      if (TextComparer.Compare(name, "Readonly") == 0 || TextComparer.Compare(name, "Readonly") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "RTK") == 0 || TextComparer.Compare(name, "RTK") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ServerTimeZone") == 0 || TextComparer.Compare(name, "Server Time Zone") == 0) {
        return true;
      }
      // The two forms tested are "SharePointSSODomain" and "Share Point SSO Domain". A mixed
      // spelling such as "SharePoint SSO Domain" is neither literal.
      if (TextComparer.Compare(name, "SharePointSSODomain") == 0 || TextComparer.Compare(name, "Share Point SSO Domain") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SharePointUseSSO") == 0 || TextComparer.Compare(name, "Share Point Use SSO") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSLClientCert") == 0 || TextComparer.Compare(name, "SSL Client Cert") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSLClientCertPassword") == 0 || TextComparer.Compare(name, "SSL Client Cert Password") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSLClientCertSubject") == 0 || TextComparer.Compare(name, "SSL Client Cert Subject") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSLClientCertType") == 0 || TextComparer.Compare(name, "SSL Client Cert Type") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSLServerCert") == 0 || TextComparer.Compare(name, "SSL Server Cert") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "StoredProceduresAsViews") == 0 || TextComparer.Compare(name, "Stored Procedures As Views") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SupportsExpand") == 0 || TextComparer.Compare(name, "Supports Expand") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SupportsFilter") == 0 || TextComparer.Compare(name, "Supports Filter") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SupportsFormulas") == 0 || TextComparer.Compare(name, "Supports Formulas") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Tables") == 0 || TextComparer.Compare(name, "Tables") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Timeout") == 0 || TextComparer.Compare(name, "Timeout") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "URL") == 0 || TextComparer.Compare(name, "URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "UseClientSidePaging") == 0 || TextComparer.Compare(name, "Use Client Side Paging") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "UseConnectionPooling") == 0 || TextComparer.Compare(name, "Use Connection Pooling") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "UseEtags") == 0 || TextComparer.Compare(name, "Use Etags") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "UseIdURL") == 0 || TextComparer.Compare(name, "Use Id URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "User") == 0 || TextComparer.Compare(name, "User") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "UserDefinedViews") == 0 || TextComparer.Compare(name, "User Defined Views") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "UseSimpleNames") == 0 || TextComparer.Compare(name, "Use Simple Names") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Verbosity") == 0 || TextComparer.Compare(name, "Verbosity") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Views") == 0 || TextComparer.Compare(name, "Views") == 0) {
        return true;
      }
      // Reached after every pair has failed. The result is false, and because
      // GetCanonicalSettingName tests the same pairs, it returns an empty string for the same
      // name.
      return false;
    }

    /// <summary>
    /// Looks a setting up by its lower-case unspaced key, such as "cachetolerance", and returns its
    /// current value as an object. The out value is null whenever false is returned. Strings come
    /// back as they are, while ints and bools come back boxed, so the caller must cast or convert:
    /// after TrySetSetting("pagesize", "250"), this returns true with a boxed int 250, not the
    /// string that was passed in.
    /// </summary>
    public override bool TryGetSetting(string name, out object value) {
      // Set before any test so the out parameter is assigned on every path, as C# requires, and so
      // an unmatched name leaves null rather than an earlier value.
      value = null;
      // Every key in this method and in TrySetSetting is lower case with no spaces. Whether
      // another casing such as "AuthKey" also matches depends on how TextComparer.Compare treats
      // case.
      if (TextComparer.Compare(name, "authkey") == 0) {
        value = AuthKey;
        return true;
      }
      if (TextComparer.Compare(name, "authscheme") == 0) {
        value = AuthScheme;
        return true;
      }
      if (TextComparer.Compare(name, "authtoken") == 0) {
        value = AuthToken;
        return true;
      }
      if (TextComparer.Compare(name, "autocache") == 0) {
        // The (object) cast boxes the bool. The caller gets a copy, so changing the unboxed result
        // does not change AutoCache. String settings need no cast because a string is already a
        // reference.
        value = (object)AutoCache;
        return true;
      }
      if (TextComparer.Compare(name, "azureadtenant") == 0) {
        value = AzureADTenant;
        return true;
      }
      if (TextComparer.Compare(name, "azureresource") == 0) {
        value = AzureResource;
        return true;
      }
      if (TextComparer.Compare(name, "azuretenant") == 0) {
        value = this.AzureTenant;
        return true;
      }
      // BatchSize comes back as a boxed int. Unboxing with (int) works, but (long) on the same
      // object throws InvalidCastException, so a caller that needs another numeric type should go
      // through Convert.
      if (TextComparer.Compare(name, "batchsize") == 0) {
        value = (object)BatchSize;
        return true;
      }
      if (TextComparer.Compare(name, "browsableschemas") == 0) {
        value = BrowsableSchemas;
        return true;
      }
      if (TextComparer.Compare(name, "cacheconnection") == 0) {
        value = CacheConnection;
        return true;
      }
      if (TextComparer.Compare(name, "cachelocation") == 0) {
        value = CacheLocation;
        return true;
      }
      if (TextComparer.Compare(name, "cachemetadata") == 0) {
        value = (object)CacheMetadata;
        return true;
      }
      if (TextComparer.Compare(name, "cacheprovider") == 0) {
        value = CacheProvider;
        return true;
      }
      if (TextComparer.Compare(name, "cachetolerance") == 0) {
        value = (object)this.CacheTolerance;
        return true;
      }
      if (TextComparer.Compare(name, "callbackurl") == 0) {
        value = this.CallbackURL;
        return true;
      }
      if (TextComparer.Compare(name, "connectionlifetime") == 0) {
        value = (object)ConnectionLifeTime;
        return true;
      }
      if (TextComparer.Compare(name, "continueonerror") == 0) {
        value = (object)ContinueOnError;
        return true;
      }
      if (TextComparer.Compare(name, "cookies") == 0) {
        value = Cookies;
        return true;
      }
      if (TextComparer.Compare(name, "customheaders") == 0) {
        value = CustomHeaders;
        return true;
      }
      if (TextComparer.Compare(name, "customurlparams") == 0) {
        value = this.CustomUrlParams;
        return true;
      }
      if (TextComparer.Compare(name, "dataformat") == 0) {
        value = DataFormat;
        return true;
      }
      if (TextComparer.Compare(name, "enableatomicbatchoperations") == 0) {
        value = (object)EnableAtomicBatchOperations;
        return true;
      }
      if (TextComparer.Compare(name, "expandasterisk") == 0) {
        value = (object)ExpandAsterisk;
        return true;
      }
      if (TextComparer.Compare(name, "feedurl") == 0) {
        value = FeedURL;
        return true;
      }
      if (TextComparer.Compare(name, "firewallpassword") == 0) {
        value = FirewallPassword;
        return true;
      }
      if (TextComparer.Compare(name, "firewallport") == 0) {
        value = (object)FirewallPort;
        return true;
      }
      if (TextComparer.Compare(name, "firewallserver") == 0) {
        value = FirewallServer;
        return true;
      }
      if (TextComparer.Compare(name, "firewalltype") == 0) {
        value = FirewallType;
        return true;
      }
      if (TextComparer.Compare(name, "firewalluser") == 0) {
        value = this.FirewallUser;
        return true;
      }
      if (TextComparer.Compare(name, "includenavigationparentcolumns") == 0) {
        value = (object)IncludeNavigationParentColumns;
        return true;
      }
      if (TextComparer.Compare(name, "includereferencecolumn") == 0) {
        value = (object)IncludeReferenceColumn;
        return true;
      }
      if (TextComparer.Compare(name, "initiateoauth") == 0) {
        value = InitiateOAuth;
        return true;
      }
      if (TextComparer.Compare(name, "kerberoskdc") == 0) {
        value = KerberosKDC;
        return true;
      }
      if (TextComparer.Compare(name, "kerberoskeytabfile") == 0) {
        value = KerberosKeytabFile;
        return true;
      }
      if (TextComparer.Compare(name, "kerberosrealm") == 0) {
        value = KerberosRealm;
        return true;
      }
      if (TextComparer.Compare(name, "kerberosservicekdc") == 0) {
        value = this.KerberosServiceKDC;
        return true;
      }
      if (TextComparer.Compare(name, "kerberosservicerealm") == 0) {
        value = KerberosServiceRealm;
        return true;
      }
      if (TextComparer.Compare(name, "kerberosspn") == 0) {
        value = KerberosSPN;
        return true;
      }
      if (TextComparer.Compare(name, "kerberosticketcache") == 0) {
        value = KerberosTicketCache;
        return true;
      }
      if (TextComparer.Compare(name, "location") == 0) {
        value = Location;
        return true;
      }
      if (TextComparer.Compare(name, "logfile") == 0) {
        value = Logfile;
        return true;
      }
      if (TextComparer.Compare(name, "logmodules") == 0) {
        value = LogModules;
        return true;
      }
      if (TextComparer.Compare(name, "maxfilterlength") == 0) {
        value = (object)MaxFilterLength;
        return true;
      }
      if (TextComparer.Compare(name, "maxlogfilecount") == 0) {
        value = (object)MaxLogFileCount;
        return true;
      }
      // MaxLogFileSize comes back as a string, "100MB" after a reset, unlike the neighbouring Max
      // settings, which come back as boxed ints.
      if (TextComparer.Compare(name, "maxlogfilesize") == 0) {
        value = MaxLogFileSize;
        return true;
      }
      if (TextComparer.Compare(name, "maxrows") == 0) {
        value = (object)MaxRows;
        return true;
      }
      if (TextComparer.Compare(name, "maxselectlength") == 0) {
        value = (object)this.MaxSelectLength;
        return true;
      }
      if (TextComparer.Compare(name, "navigationpropertiesasviews") == 0) {
        value = (object)NavigationPropertiesAsViews;
        return true;
      }
      if (TextComparer.Compare(name, "oauthaccesstoken") == 0) {
        value = OAuthAccessToken;
        return true;
      }
      if (TextComparer.Compare(name, "oauthaccesstokensecret") == 0) {
        value = OAuthAccessTokenSecret;
        return true;
      }
      if (TextComparer.Compare(name, "oauthaccesstokenurl") == 0) {
        value = OAuthAccessTokenURL;
        return true;
      }
      if (TextComparer.Compare(name, "oauthauthorizationurl") == 0) {
        value = OAuthAuthorizationURL;
        return true;
      }
      if (TextComparer.Compare(name, "oauthclientid") == 0) {
        value = OAuthClientId;
        return true;
      }
      if (TextComparer.Compare(name, "oauthclientsecret") == 0) {
        value = OAuthClientSecret;
        return true;
      }
      if (TextComparer.Compare(name, "oauthexpiresin") == 0) {
        value = OAuthExpiresIn;
        return true;
      }
      if (TextComparer.Compare(name, "oauthgranttype") == 0) {
        value = OAuthGrantType;
        return true;
      }
      if (TextComparer.Compare(name, "oauthincludecallbackurl") == 0) {
        value = (object)OAuthIncludeCallbackURL;
        return true;
      }
      if (TextComparer.Compare(name, "oauthparams") == 0) {
        value = OAuthParams;
        return true;
      }
      if (TextComparer.Compare(name, "oauthpasswordgrantmode") == 0) {
        value = OAuthPasswordGrantMode;
        return true;
      }
      if (TextComparer.Compare(name, "oauthrefreshtoken") == 0) {
        value = OAuthRefreshToken;
        return true;
      }
      if (TextComparer.Compare(name, "oauthrefreshtokenurl") == 0) {
        value = OAuthRefreshTokenURL;
        return true;
      }
      if (TextComparer.Compare(name, "oauthrequesttokenurl") == 0) {
        value = OAuthRequestTokenURL;
        return true;
      }
      if (TextComparer.Compare(name, "oauthsettingslocation") == 0) {
        value = OAuthSettingsLocation;
        return true;
      }
      if (TextComparer.Compare(name, "oauthtokentimestamp") == 0) {
        value = OAuthTokenTimestamp;
        return true;
      }
      if (TextComparer.Compare(name, "oauthverifier") == 0) {
        value = OAuthVerifier;
        return true;
      }
      // OAuthVersion comes back as a string such as "2.0", and ODataVersion just after it is also
      // a string, "AUTO" by default.
      if (TextComparer.Compare(name, "oauthversion") == 0) {
        value = OAuthVersion;
        return true;
      }
      if (TextComparer.Compare(name, "odataversion") == 0) {
        value = ODataVersion;
        return true;
      }
      if (TextComparer.Compare(name, "offline") == 0) {
        value = (object)Offline;
        return true;
      }
      if (TextComparer.Compare(name, "other") == 0) {
        value = Other;
        return true;
      }
      if (TextComparer.Compare(name, "pagesize") == 0) {
        value = (object)Pagesize;
        return true;
      }
      if (TextComparer.Compare(name, "password") == 0) {
        value = Password;
        return true;
      }
      if (TextComparer.Compare(name, "poolidletimeout") == 0) {
        value = (object)PoolIdleTimeout;
        return true;
      }
      if (TextComparer.Compare(name, "poolmaxsize") == 0) {
        value = (object)PoolMaxSize;
        return true;
      }
      if (TextComparer.Compare(name, "poolminsize") == 0) {
        value = (object)PoolMinSize;
        return true;
      }
      if (TextComparer.Compare(name, "poolwaittime") == 0) {
        value = (object)PoolWaitTime;
        return true;
      }
      if (TextComparer.Compare(name, "proxyauthscheme") == 0) {
        value = ProxyAuthScheme;
        return true;
      }
      if (TextComparer.Compare(name, "proxyautodetect") == 0) {
        value = (object)ProxyAutoDetect;
        return true;
      }
      if (TextComparer.Compare(name, "proxyexceptions") == 0) {
        value = ProxyExceptions;
        return true;
      }
      if (TextComparer.Compare(name, "proxypassword") == 0) {
        value = ProxyPassword;
        return true;
      }
      if (TextComparer.Compare(name, "proxyport") == 0) {
        value = (object)ProxyPort;
        return true;
      }
      if (TextComparer.Compare(name, "proxyserver") == 0) {
        value = ProxyServer;
        return true;
      }
      if (TextComparer.Compare(name, "proxyssltype") == 0) {
        value = ProxySSLType;
        return true;
      }
      if (TextComparer.Compare(name, "proxyuser") == 0) {
        value = ProxyUser;
        return true;
      }
      if (TextComparer.Compare(name, "pseudocolumns") == 0) {
        value = PseudoColumns;
        return true;
      }
      if (TextComparer.Compare(name, "readonly") == 0) {
        value = (object)Readonly;
        return true;
      }
      // The key for RTK is "rtk"; like every key here, it has no spaces.
      if (TextComparer.Compare(name, "rtk") == 0) {
        value = RTK;
        return true;
      }
      if (TextComparer.Compare(name, "servertimezone") == 0) {
        value = ServerTimeZone;
        return true;
      }
      if (TextComparer.Compare(name, "sharepointssodomain") == 0) {
        value = SharePointSSODomain;
        return true;
      }
      if (TextComparer.Compare(name, "sharepointusesso") == 0) {
        value = (object)SharePointUseSSO;
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcert") == 0) {
        value = SSLClientCert;
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcertpassword") == 0) {
        value = SSLClientCertPassword;
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcertsubject") == 0) {
        value = SSLClientCertSubject;
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcerttype") == 0) {
        value = SSLClientCertType;
        return true;
      }
      if (TextComparer.Compare(name, "sslservercert") == 0) {
        value = SSLServerCert;
        return true;
      }
      if (TextComparer.Compare(name, "storedproceduresasviews") == 0) {
        value = (object)StoredProceduresAsViews;
        return true;
      }
      if (TextComparer.Compare(name, "supportsexpand") == 0) {
        value = (object)SupportsExpand;
        return true;
      }
      if (TextComparer.Compare(name, "supportsfilter") == 0) {
        value = (object)SupportsFilter;
        return true;
      }
      if (TextComparer.Compare(name, "supportsformulas") == 0) {
        value = (object)SupportsFormulas;
        return true;
      }
      if (TextComparer.Compare(name, "tables") == 0) {
        value = Tables;
        return true;
      }
      if (TextComparer.Compare(name, "timeout") == 0) {
        value = (object)Timeout;
        return true;
      }
      if (TextComparer.Compare(name, "url") == 0) {
        value = URL;
        return true;
      }
      if (TextComparer.Compare(name, "useclientsidepaging") == 0) {
        value = (object)UseClientSidePaging;
        return true;
      }
      if (TextComparer.Compare(name, "useconnectionpooling") == 0) {
        value = (object)UseConnectionPooling;
        return true;
      }
      if (TextComparer.Compare(name, "useetags") == 0) {
        value = (object)UseEtags;
        return true;
      }
      if (TextComparer.Compare(name, "useidurl") == 0) {
        value = (object)UseIdURL;
        return true;
      }
      // Key "user" returns the User string. "userdefinedviews", a few lines down, returns a
      // different property.
      if (TextComparer.Compare(name, "user") == 0) {
        value = User;
        return true;
      }
      if (TextComparer.Compare(name, "userdefinedviews") == 0) {
        value = UserDefinedViews;
        return true;
      }
      if (TextComparer.Compare(name, "usesimplenames") == 0) {
        value = (object)UseSimpleNames;
        return true;
      }
      if (TextComparer.Compare(name, "verbosity") == 0) {
        value = Verbosity;
        return true;
      }
      if (TextComparer.Compare(name, "views") == 0) {
        value = Views;
        return true;
      }
      // Reached when no key matched. value still holds the null set at the top, so a caller that
      // ignores the return value and reads value gets null.
      return false;
    }

    /// <summary>
    /// Converts an untyped value to the property's type and stores it, matching names against the
    /// same lower-case keys as TryGetSetting. Text settings go through Convert.ToString, flags
    /// through Convert.ToBoolean and numbers through Convert.ToInt32. It returns true once the
    /// value is stored and false for an unknown name with nothing changed. A value that cannot be
    /// converted makes the Convert call throw before the assignment, so the exception reaches the
    /// caller and the property keeps its old value.
    /// </summary>
    public override bool TrySetSetting(string name, object value) {
      if (TextComparer.Compare(name, "authkey") == 0) {
        // Convert.ToString turns a null object into an empty string, so a text setting set from
        // null ends up empty rather than null. That keeps the ToString calls in AddMissingSettings
        // working for values stored through this method.
        AuthKey = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "authscheme") == 0) {
        AuthScheme = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "authtoken") == 0) {
        AuthToken = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "autocache") == 0) {
        // Convert.ToBoolean accepts a bool, a number (any non-zero value gives true) or the
        // strings "True" and "False" in any letter case. Other text such as "yes" or "1" throws
        // FormatException, and null gives false.
        AutoCache = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "azureadtenant") == 0) {
        AzureADTenant = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "azureresource") == 0) {
        AzureResource = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "azuretenant") == 0) {
        this.AzureTenant = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "batchsize") == 0) {
        // Convert.ToInt32 accepts an int, a numeric string such as "50", or another numeric type.
        // A double at exactly .5 is rounded to the even neighbour, so 2.5 gives 2 and 3.5 gives 4.
        // A value outside the int range throws OverflowException, and null gives 0.
        BatchSize = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "browsableschemas") == 0) {
        BrowsableSchemas = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "cacheconnection") == 0) {
        CacheConnection = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "cachelocation") == 0) {
        CacheLocation = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "cachemetadata") == 0) {
        CacheMetadata = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "cacheprovider") == 0) {
        CacheProvider = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "cachetolerance") == 0) {
        this.CacheTolerance = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "callbackurl") == 0) {
        this.CallbackURL = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "connectionlifetime") == 0) {
        ConnectionLifeTime = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "continueonerror") == 0) {
        ContinueOnError = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "cookies") == 0) {
        Cookies = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "customheaders") == 0) {
        CustomHeaders = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "customurlparams") == 0) {
        this.CustomUrlParams = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "dataformat") == 0) {
        DataFormat = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "enableatomicbatchoperations") == 0) {
        EnableAtomicBatchOperations = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "expandasterisk") == 0) {
        ExpandAsterisk = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "feedurl") == 0) {
        FeedURL = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "firewallpassword") == 0) {
        FirewallPassword = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "firewallport") == 0) {
        // The firewall port is stored as converted, with no check that it lies between 0 and
        // 65535; the same holds for ProxyPort further down.
        FirewallPort = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "firewallserver") == 0) {
        FirewallServer = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "firewalltype") == 0) {
        FirewallType = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "firewalluser") == 0) {
        this.FirewallUser = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "includenavigationparentcolumns") == 0) {
        IncludeNavigationParentColumns = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "includereferencecolumn") == 0) {
        IncludeReferenceColumn = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "initiateoauth") == 0) {
        InitiateOAuth = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberoskdc") == 0) {
        KerberosKDC = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberoskeytabfile") == 0) {
        KerberosKeytabFile = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberosrealm") == 0) {
        KerberosRealm = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberosservicekdc") == 0) {
        this.KerberosServiceKDC = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberosservicerealm") == 0) {
        KerberosServiceRealm = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberosspn") == 0) {
        KerberosSPN = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberosticketcache") == 0) {
        KerberosTicketCache = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "location") == 0) {
        Location = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "logfile") == 0) {
        Logfile = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "logmodules") == 0) {
        LogModules = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "maxfilterlength") == 0) {
        MaxFilterLength = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "maxlogfilecount") == 0) {
        MaxLogFileCount = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "maxlogfilesize") == 0) {
        // MaxLogFileSize is set through Convert.ToString, so the text is kept as given; "100MB",
        // "5" and "abc" are all accepted without error.
        MaxLogFileSize = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "maxrows") == 0) {
        // MaxRows accepts any int, including zero and the -1 that ResetToDefaults uses.
        MaxRows = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "maxselectlength") == 0) {
        this.MaxSelectLength = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "navigationpropertiesasviews") == 0) {
        NavigationPropertiesAsViews = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthaccesstoken") == 0) {
        OAuthAccessToken = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthaccesstokensecret") == 0) {
        OAuthAccessTokenSecret = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthaccesstokenurl") == 0) {
        OAuthAccessTokenURL = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthauthorizationurl") == 0) {
        OAuthAuthorizationURL = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthclientid") == 0) {
        OAuthClientId = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthclientsecret") == 0) {
        OAuthClientSecret = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthexpiresin") == 0) {
        OAuthExpiresIn = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthgranttype") == 0) {
        OAuthGrantType = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthincludecallbackurl") == 0) {
        OAuthIncludeCallbackURL = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthparams") == 0) {
        OAuthParams = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthpasswordgrantmode") == 0) {
        OAuthPasswordGrantMode = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthrefreshtoken") == 0) {
        OAuthRefreshToken = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthrefreshtokenurl") == 0) {
        OAuthRefreshTokenURL = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthrequesttokenurl") == 0) {
        OAuthRequestTokenURL = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthsettingslocation") == 0) {
        OAuthSettingsLocation = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthtokentimestamp") == 0) {
        OAuthTokenTimestamp = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthverifier") == 0) {
        OAuthVerifier = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthversion") == 0) {
        // OAuthVersion is text. Passing the double 2.0 stores "2", because the double's string
        // form drops a zero fraction, whereas passing the string "2.0" keeps it as written.
        OAuthVersion = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "odataversion") == 0) {
        ODataVersion = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "offline") == 0) {
        Offline = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "other") == 0) {
        Other = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "pagesize") == 0) {
        // Pagesize accepts zero or negative numbers too; nothing here keeps it near the 1000
        // default or above any minimum.
        Pagesize = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "password") == 0) {
        Password = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "poolidletimeout") == 0) {
        PoolIdleTimeout = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "poolmaxsize") == 0) {
        PoolMaxSize = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "poolminsize") == 0) {
        // PoolMinSize and PoolMaxSize are set by separate calls, so the minimum can end up above
        // the maximum; this method compares neither with the other.
        PoolMinSize = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "poolwaittime") == 0) {
        PoolWaitTime = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxyauthscheme") == 0) {
        ProxyAuthScheme = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxyautodetect") == 0) {
        ProxyAutoDetect = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxyexceptions") == 0) {
        ProxyExceptions = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxypassword") == 0) {
        ProxyPassword = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxyport") == 0) {
        ProxyPort = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxyserver") == 0) {
        ProxyServer = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxyssltype") == 0) {
        ProxySSLType = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxyuser") == 0) {
        ProxyUser = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "pseudocolumns") == 0) {
        PseudoColumns = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "readonly") == 0) {
        Readonly = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "rtk") == 0) {
        RTK = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "servertimezone") == 0) {
        ServerTimeZone = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sharepointssodomain") == 0) {
        SharePointSSODomain = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sharepointusesso") == 0) {
        SharePointUseSSO = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcert") == 0) {
        SSLClientCert = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcertpassword") == 0) {
        SSLClientCertPassword = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcertsubject") == 0) {
        SSLClientCertSubject = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcerttype") == 0) {
        SSLClientCertType = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sslservercert") == 0) {
        SSLServerCert = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "storedproceduresasviews") == 0) {
        StoredProceduresAsViews = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "supportsexpand") == 0) {
        SupportsExpand = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "supportsfilter") == 0) {
        SupportsFilter = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "supportsformulas") == 0) {
        SupportsFormulas = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "tables") == 0) {
        Tables = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "timeout") == 0) {
        Timeout = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "url") == 0) {
        URL = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "useclientsidepaging") == 0) {
        UseClientSidePaging = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "useconnectionpooling") == 0) {
        UseConnectionPooling = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "useetags") == 0) {
        UseEtags = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "useidurl") == 0) {
        UseIdURL = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "user") == 0) {
        User = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "userdefinedviews") == 0) {
        UserDefinedViews = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "usesimplenames") == 0) {
        UseSimpleNames = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "verbosity") == 0) {
        // Verbosity goes through Convert.ToString even though its default looks numeric, so the
        // int 3 is stored as "3" and TryGetSetting later returns the string.
        Verbosity = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "views") == 0) {
        Views = System.Convert.ToString(value);
        return true;
      }
      // No key matched. Nothing was converted or assigned, so an unknown name never causes a
      // conversion error; the method simply returns false.
      return false;
    }

    /// <summary>
    /// Maps either spelling of a setting name to its spaced display name, the form GetSettingNames
    /// lists and ResetSetting accepts. An unknown name gives an empty string, not null. For
    /// example, "CacheTolerance" and "Cache Tolerance" both give "Cache Tolerance", and "Offline"
    /// gives "Offline".
    /// </summary>
    public override string GetCanonicalSettingName(string name) {
      // The returned text is the literal in the branch, not the caller's argument, so the result
      // always has the spacing and capitals shown here, whatever casing of the input matched.
      if (TextComparer.Compare(name, "AuthKey") == 0 || TextComparer.Compare(name, "Auth Key") == 0) {
        return "Auth Key";
      }
      if (TextComparer.Compare(name, "AuthScheme") == 0 || TextComparer.Compare(name, "Auth Scheme") == 0) {
        return "Auth Scheme";
      }
      if (TextComparer.Compare(name, "AuthToken") == 0 || TextComparer.Compare(name, "Auth Token") == 0) {
        return "Auth Token";
      }
      if (TextComparer.Compare(name, "AutoCache") == 0 || TextComparer.Compare(name, "Auto Cache") == 0) {
        return "Auto Cache";
      }
      if (TextComparer.Compare(name, "AzureADTenant") == 0 || TextComparer.Compare(name, "Azure AD Tenant") == 0) {
        return "Azure AD Tenant";
      }
      if (TextComparer.Compare(name, "AzureResource") == 0 || TextComparer.Compare(name, "Azure Resource") == 0) {
        return "Azure Resource";
      }
      if (TextComparer.Compare(name, "AzureTenant") == 0 || TextComparer.Compare(name, "Azure Tenant") == 0) {
        return "Azure Tenant";
      }
      if (TextComparer.Compare(name, "BatchSize") == 0 || TextComparer.Compare(name, "Batch Size") == 0) {
        return "Batch Size";
      }
      if (TextComparer.Compare(name, "BrowsableSchemas") == 0 || TextComparer.Compare(name, "Browsable Schemas") == 0) {
        return "Browsable Schemas";
      }
      if (TextComparer.Compare(name, "CacheConnection") == 0 || TextComparer.Compare(name, "Cache Connection") == 0) {
        return "Cache Connection";
      }
      if (TextComparer.Compare(name, "CacheLocation") == 0 || TextComparer.Compare(name, "Cache Location") == 0) {
        return "Cache Location";
      }
      if (TextComparer.Compare(name, "CacheMetadata") == 0 || TextComparer.Compare(name, "Cache Metadata") == 0) {
        return "Cache Metadata";
      }
      if (TextComparer.Compare(name, "CacheProvider") == 0 || TextComparer.Compare(name, "Cache Provider") == 0) {
        return "Cache Provider";
      }
      if (TextComparer.Compare(name, "CacheTolerance") == 0 || TextComparer.Compare(name, "Cache Tolerance") == 0) {
        return "Cache Tolerance";
      }
      if (TextComparer.Compare(name, "CallbackURL") == 0 || TextComparer.Compare(name, "Callback URL") == 0) {
        return "Callback URL";
      }
      if (TextComparer.Compare(name, "ConnectionLifeTime") == 0 || TextComparer.Compare(name, "Connection Life Time") == 0) {
        return "Connection Life Time";
      }
      if (TextComparer.Compare(name, "ContinueOnError") == 0 || TextComparer.Compare(name, "Continue On Error") == 0) {
        return "Continue On Error";
      }
      // One-word names come back unchanged, so for Cookies and the other single-word settings the
      // canonical name equals the property name.
      if (TextComparer.Compare(name, "Cookies") == 0 || TextComparer.Compare(name, "Cookies") == 0) {
        return "Cookies";
      }
      if (TextComparer.Compare(name, "CustomHeaders") == 0 || TextComparer.Compare(name, "Custom Headers") == 0) {
        return "Custom Headers";
      }
      if (TextComparer.Compare(name, "CustomUrlParams") == 0 || TextComparer.Compare(name, "Custom Url Params") == 0) {
        return "Custom Url Params";
      }
      if (TextComparer.Compare(name, "DataFormat") == 0 || TextComparer.Compare(name, "Data Format") == 0) {
        return "Data Format";
      }
      if (TextComparer.Compare(name, "EnableAtomicBatchOperations") == 0 || TextComparer.Compare(name, "Enable Atomic Batch Operations") == 0) {
        return "Enable Atomic Batch Operations";
      }
      if (TextComparer.Compare(name, "ExpandAsterisk") == 0 || TextComparer.Compare(name, "Expand Asterisk") == 0) {
        return "Expand Asterisk";
      }
      if (TextComparer.Compare(name, "FeedURL") == 0 || TextComparer.Compare(name, "Feed URL") == 0) {
        return "Feed URL";
      }
      if (TextComparer.Compare(name, "FirewallPassword") == 0 || TextComparer.Compare(name, "Firewall Password") == 0) {
        return "Firewall Password";
      }
      if (TextComparer.Compare(name, "FirewallPort") == 0 || TextComparer.Compare(name, "Firewall Port") == 0) {
        return "Firewall Port";
      }
      if (TextComparer.Compare(name, "FirewallServer") == 0 || TextComparer.Compare(name, "Firewall Server") == 0) {
        return "Firewall Server";
      }
      if (TextComparer.Compare(name, "FirewallType") == 0 || TextComparer.Compare(name, "Firewall Type") == 0) {
        return "Firewall Type";
      }
      if (TextComparer.Compare(name, "FirewallUser") == 0 || TextComparer.Compare(name, "Firewall User") == 0) {
        return "Firewall User";
      }
      if (TextComparer.Compare(name, "IncludeNavigationParentColumns") == 0 || TextComparer.Compare(name, "Include Navigation Parent Columns") == 0) {
        return "Include Navigation Parent Columns";
      }
      if (TextComparer.Compare(name, "IncludeReferenceColumn") == 0 || TextComparer.Compare(name, "Include Reference Column") == 0) {
        return "Include Reference Column";
      }
      if (TextComparer.Compare(name, "InitiateOAuth") == 0 || TextComparer.Compare(name, "Initiate OAuth") == 0) {
        return "Initiate OAuth";
      }
      if (TextComparer.Compare(name, "KerberosKDC") == 0 || TextComparer.Compare(name, "Kerberos KDC") == 0) {
        return "Kerberos KDC";
      }
      if (TextComparer.Compare(name, "KerberosKeytabFile") == 0 || TextComparer.Compare(name, "Kerberos Keytab File") == 0) {
        return "Kerberos Keytab File";
      }
      if (TextComparer.Compare(name, "KerberosRealm") == 0 || TextComparer.Compare(name, "Kerberos Realm") == 0) {
        return "Kerberos Realm";
      }
      if (TextComparer.Compare(name, "KerberosServiceKDC") == 0 || TextComparer.Compare(name, "Kerberos Service KDC") == 0) {
        return "Kerberos Service KDC";
      }
      if (TextComparer.Compare(name, "KerberosServiceRealm") == 0 || TextComparer.Compare(name, "Kerberos Service Realm") == 0) {
        return "Kerberos Service Realm";
      }
      if (TextComparer.Compare(name, "KerberosSPN") == 0 || TextComparer.Compare(name, "Kerberos SPN") == 0) {
        return "Kerberos SPN";
      }
      if (TextComparer.Compare(name, "KerberosTicketCache") == 0 || TextComparer.Compare(name, "Kerberos Ticket Cache") == 0) {
        return "Kerberos Ticket Cache";
      }
      if (TextComparer.Compare(name, "Location") == 0 || TextComparer.Compare(name, "Location") == 0) {
        return "Location";
      }
      if (TextComparer.Compare(name, "Logfile") == 0 || TextComparer.Compare(name, "Logfile") == 0) {
        return "Logfile";
      }
      if (TextComparer.Compare(name, "LogModules") == 0 || TextComparer.Compare(name, "Log Modules") == 0) {
        return "Log Modules";
      }
      if (TextComparer.Compare(name, "MaxFilterLength") == 0 || TextComparer.Compare(name, "Max Filter Length") == 0) {
        return "Max Filter Length";
      }
      if (TextComparer.Compare(name, "MaxLogFileCount") == 0 || TextComparer.Compare(name, "Max Log File Count") == 0) {
        return "Max Log File Count";
      }
      if (TextComparer.Compare(name, "MaxLogFileSize") == 0 || TextComparer.Compare(name, "Max Log File Size") == 0) {
        return "Max Log File Size";
      }
      if (TextComparer.Compare(name, "MaxRows") == 0 || TextComparer.Compare(name, "Max Rows") == 0) {
        return "Max Rows";
      }
      if (TextComparer.Compare(name, "MaxSelectLength") == 0 || TextComparer.Compare(name, "Max Select Length") == 0) {
        return "Max Select Length";
      }
      if (TextComparer.Compare(name, "NavigationPropertiesAsViews") == 0 || TextComparer.Compare(name, "Navigation Properties As Views") == 0) {
        return "Navigation Properties As Views";
      }
      if (TextComparer.Compare(name, "OAuthAccessToken") == 0 || TextComparer.Compare(name, "OAuth Access Token") == 0) {
        return "OAuth Access Token";
      }
      if (TextComparer.Compare(name, "OAuthAccessTokenSecret") == 0 || TextComparer.Compare(name, "OAuth Access Token Secret") == 0) {
        return "OAuth Access Token Secret";
      }
      if (TextComparer.Compare(name, "OAuthAccessTokenURL") == 0 || TextComparer.Compare(name, "OAuth Access Token URL") == 0) {
        return "OAuth Access Token URL";
      }
      if (TextComparer.Compare(name, "OAuthAuthorizationURL") == 0 || TextComparer.Compare(name, "OAuth Authorization URL") == 0) {
        return "OAuth Authorization URL";
      }
      if (TextComparer.Compare(name, "OAuthClientId") == 0 || TextComparer.Compare(name, "OAuth Client Id") == 0) {
        return "OAuth Client Id";
      }
      if (TextComparer.Compare(name, "OAuthClientSecret") == 0 || TextComparer.Compare(name, "OAuth Client Secret") == 0) {
        return "OAuth Client Secret";
      }
      if (TextComparer.Compare(name, "OAuthExpiresIn") == 0 || TextComparer.Compare(name, "OAuth Expires In") == 0) {
        return "OAuth Expires In";
      }
      if (TextComparer.Compare(name, "OAuthGrantType") == 0 || TextComparer.Compare(name, "OAuth Grant Type") == 0) {
        return "OAuth Grant Type";
      }
      if (TextComparer.Compare(name, "OAuthIncludeCallbackURL") == 0 || TextComparer.Compare(name, "OAuth Include Callback URL") == 0) {
        return "OAuth Include Callback URL";
      }
      if (TextComparer.Compare(name, "OAuthParams") == 0 || TextComparer.Compare(name, "OAuth Params") == 0) {
        return "OAuth Params";
      }
      if (TextComparer.Compare(name, "OAuthPasswordGrantMode") == 0 || TextComparer.Compare(name, "OAuth Password Grant Mode") == 0) {
        return "OAuth Password Grant Mode";
      }
      if (TextComparer.Compare(name, "OAuthRefreshToken") == 0 || TextComparer.Compare(name, "OAuth Refresh Token") == 0) {
        return "OAuth Refresh Token";
      }
      if (TextComparer.Compare(name, "OAuthRefreshTokenURL") == 0 || TextComparer.Compare(name, "OAuth Refresh Token URL") == 0) {
        return "OAuth Refresh Token URL";
      }
      if (TextComparer.Compare(name, "OAuthRequestTokenURL") == 0 || TextComparer.Compare(name, "OAuth Request Token URL") == 0) {
        return "OAuth Request Token URL";
      }
      if (TextComparer.Compare(name, "OAuthSettingsLocation") == 0 || TextComparer.Compare(name, "OAuth Settings Location") == 0) {
        return "OAuth Settings Location";
      }
      if (TextComparer.Compare(name, "OAuthTokenTimestamp") == 0 || TextComparer.Compare(name, "OAuth Token Timestamp") == 0) {
        return "OAuth Token Timestamp";
      }
      if (TextComparer.Compare(name, "OAuthVerifier") == 0 || TextComparer.Compare(name, "OAuth Verifier") == 0) {
        return "OAuth Verifier";
      }
      if (TextComparer.Compare(name, "OAuthVersion") == 0 || TextComparer.Compare(name, "OAuth Version") == 0) {
        return "OAuth Version";
      }
      if (TextComparer.Compare(name, "ODataVersion") == 0 || TextComparer.Compare(name, "OData Version") == 0) {
        return "OData Version";
      }
      if (TextComparer.Compare(name, "Offline") == 0 || TextComparer.Compare(name, "Offline") == 0) {
        return "Offline";
      }
      if (TextComparer.Compare(name, "Other") == 0 || TextComparer.Compare(name, "Other") == 0) {
        return "Other";
      }
      if (TextComparer.Compare(name, "Pagesize") == 0 || TextComparer.Compare(name, "Pagesize") == 0) {
        return "Pagesize";
      }
      if (TextComparer.Compare(name, "Password") == 0 || TextComparer.Compare(name, "Password") == 0) {
        return "Password";
      }
      if (TextComparer.Compare(name, "PoolIdleTimeout") == 0 || TextComparer.Compare(name, "Pool Idle Timeout") == 0) {
        return "Pool Idle Timeout";
      }
      if (TextComparer.Compare(name, "PoolMaxSize") == 0 || TextComparer.Compare(name, "Pool Max Size") == 0) {
        return "Pool Max Size";
      }
      if (TextComparer.Compare(name, "PoolMinSize") == 0 || TextComparer.Compare(name, "Pool Min Size") == 0) {
        return "Pool Min Size";
      }
      if (TextComparer.Compare(name, "PoolWaitTime") == 0 || TextComparer.Compare(name, "Pool Wait Time") == 0) {
        return "Pool Wait Time";
      }
      if (TextComparer.Compare(name, "ProxyAuthScheme") == 0 || TextComparer.Compare(name, "Proxy Auth Scheme") == 0) {
        return "Proxy Auth Scheme";
      }
      if (TextComparer.Compare(name, "ProxyAutoDetect") == 0 || TextComparer.Compare(name, "Proxy Auto Detect") == 0) {
        return "Proxy Auto Detect";
      }
      if (TextComparer.Compare(name, "ProxyExceptions") == 0 || TextComparer.Compare(name, "Proxy Exceptions") == 0) {
        return "Proxy Exceptions";
      }
      if (TextComparer.Compare(name, "ProxyPassword") == 0 || TextComparer.Compare(name, "Proxy Password") == 0) {
        return "Proxy Password";
      }
      if (TextComparer.Compare(name, "ProxyPort") == 0 || TextComparer.Compare(name, "Proxy Port") == 0) {
        return "Proxy Port";
      }
      if (TextComparer.Compare(name, "ProxyServer") == 0 || TextComparer.Compare(name, "Proxy Server") == 0) {
        return "Proxy Server";
      }
      if (TextComparer.Compare(name, "ProxySSLType") == 0 || TextComparer.Compare(name, "Proxy SSL Type") == 0) {
        return "Proxy SSL Type";
      }
      if (TextComparer.Compare(name, "ProxyUser") == 0 || TextComparer.Compare(name, "Proxy User") == 0) {
        return "Proxy User";
      }
      if (TextComparer.Compare(name, "PseudoColumns") == 0 || TextComparer.Compare(name, "Pseudo Columns") == 0) {
        return "Pseudo Columns";
      }
      if (TextComparer.Compare(name, "Readonly") == 0 || TextComparer.Compare(name, "Readonly") == 0) {
        return "Readonly";
      }
      if (TextComparer.Compare(name, "RTK") == 0 || TextComparer.Compare(name, "RTK") == 0) {
        return "RTK";
      }
      if (TextComparer.Compare(name, "ServerTimeZone") == 0 || TextComparer.Compare(name, "Server Time Zone") == 0) {
        return "Server Time Zone";
      }
      // The canonical form keeps the split "Share Point", so "SharePointUseSSO" two branches down
      // comes back as "Share Point Use SSO".
      if (TextComparer.Compare(name, "SharePointSSODomain") == 0 || TextComparer.Compare(name, "Share Point SSO Domain") == 0) {
        return "Share Point SSO Domain";
      }
      if (TextComparer.Compare(name, "SharePointUseSSO") == 0 || TextComparer.Compare(name, "Share Point Use SSO") == 0) {
        return "Share Point Use SSO";
      }
      if (TextComparer.Compare(name, "SSLClientCert") == 0 || TextComparer.Compare(name, "SSL Client Cert") == 0) {
        return "SSL Client Cert";
      }
      if (TextComparer.Compare(name, "SSLClientCertPassword") == 0 || TextComparer.Compare(name, "SSL Client Cert Password") == 0) {
        return "SSL Client Cert Password";
      }
      if (TextComparer.Compare(name, "SSLClientCertSubject") == 0 || TextComparer.Compare(name, "SSL Client Cert Subject") == 0) {
        return "SSL Client Cert Subject";
      }
      if (TextComparer.Compare(name, "SSLClientCertType") == 0 || TextComparer.Compare(name, "SSL Client Cert Type") == 0) {
        return "SSL Client Cert Type";
      }
      if (TextComparer.Compare(name, "SSLServerCert") == 0 || TextComparer.Compare(name, "SSL Server Cert") == 0) {
        return "SSL Server Cert";
      }
      if (TextComparer.Compare(name, "StoredProceduresAsViews") == 0 || TextComparer.Compare(name, "Stored Procedures As Views") == 0) {
        return "Stored Procedures As Views";
      }
      if (TextComparer.Compare(name, "SupportsExpand") == 0 || TextComparer.Compare(name, "Supports Expand") == 0) {
        return "Supports Expand";
      }
      if (TextComparer.Compare(name, "SupportsFilter") == 0 || TextComparer.Compare(name, "Supports Filter") == 0) {
        return "Supports Filter";
      }
      if (TextComparer.Compare(name, "SupportsFormulas") == 0 || TextComparer.Compare(name, "Supports Formulas") == 0) {
        return "Supports Formulas";
      }
      if (TextComparer.Compare(name, "Tables") == 0 || TextComparer.Compare(name, "Tables") == 0) {
        return "Tables";
      }
      if (TextComparer.Compare(name, "Timeout") == 0 || TextComparer.Compare(name, "Timeout") == 0) {
        return "Timeout";
      }
      if (TextComparer.Compare(name, "URL") == 0 || TextComparer.Compare(name, "URL") == 0) {
        return "URL";
      }
      if (TextComparer.Compare(name, "UseClientSidePaging") == 0 || TextComparer.Compare(name, "Use Client Side Paging") == 0) {
        return "Use Client Side Paging";
      }
      if (TextComparer.Compare(name, "UseConnectionPooling") == 0 || TextComparer.Compare(name, "Use Connection Pooling") == 0) {
        return "Use Connection Pooling";
      }
      if (TextComparer.Compare(name, "UseEtags") == 0 || TextComparer.Compare(name, "Use Etags") == 0) {
        return "Use Etags";
      }
      if (TextComparer.Compare(name, "UseIdURL") == 0 || TextComparer.Compare(name, "Use Id URL") == 0) {
        return "Use Id URL";
      }
      if (TextComparer.Compare(name, "User") == 0 || TextComparer.Compare(name, "User") == 0) {
        return "User";
      }
      if (TextComparer.Compare(name, "UserDefinedViews") == 0 || TextComparer.Compare(name, "User Defined Views") == 0) {
        return "User Defined Views";
      }
      if (TextComparer.Compare(name, "UseSimpleNames") == 0 || TextComparer.Compare(name, "Use Simple Names") == 0) {
        return "Use Simple Names";
      }
      if (TextComparer.Compare(name, "Verbosity") == 0 || TextComparer.Compare(name, "Verbosity") == 0) {
        return "Verbosity";
      }
      if (TextComparer.Compare(name, "Views") == 0 || TextComparer.Compare(name, "Views") == 0) {
        return "Views";
      }
      // An empty string, not null, marks an unknown name, so callers should test for zero length
      // rather than for null alone.
      return "";
    }

    /// <summary>
    /// Copies the current value of each setting into an ArgumentList, but only for settings the
    /// list does not already hold, so entries put there earlier win over this object's values.
    /// Presence is tested with the key that StringUtil.ToLookupKey builds from the unspaced name,
    /// and the value is stored under the key that StringUtil.ToSettingKey builds from the same
    /// name. Every value is written as text through ToString.
    /// </summary>
    public override void AddMissingSettings(ArgumentList arguments) {
      // The unspaced property name, here "AuthKey", is the base for both keys; the spaced display
      // names used by ResetSetting play no part in this method.
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("AuthKey"))) {
        // For a string property, ToString returns the same text, so the stored value is the
        // property's current string. In this class, ResetToDefaults, ResetSetting and
        // TrySetSetting assign only non-null strings, which keeps this call from hitting a null.
        arguments.Set(StringUtil.ToSettingKey("AuthKey"), AuthKey.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("AuthScheme"))) {
        arguments.Set(StringUtil.ToSettingKey("AuthScheme"), AuthScheme.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("AuthToken"))) {
        arguments.Set(StringUtil.ToSettingKey("AuthToken"), AuthToken.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("AutoCache"))) {
        // Flags are written the way bool.ToString gives them, "True" or "False" with a capital
        // letter; after ResetToDefaults this writes "False" for AutoCache.
        arguments.Set(StringUtil.ToSettingKey("AutoCache"), AutoCache.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("AzureADTenant"))) {
        arguments.Set(StringUtil.ToSettingKey("AzureADTenant"), AzureADTenant.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("AzureResource"))) {
        arguments.Set(StringUtil.ToSettingKey("AzureResource"), AzureResource.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("AzureTenant"))) {
        arguments.Set(StringUtil.ToSettingKey("AzureTenant"), this.AzureTenant.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("BatchSize"))) {
        // Ints go through int.ToString, which formats with the current culture; for BatchSize
        // after a reset the result is "0".
        arguments.Set(StringUtil.ToSettingKey("BatchSize"), BatchSize.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("BrowsableSchemas"))) {
        arguments.Set(StringUtil.ToSettingKey("BrowsableSchemas"), BrowsableSchemas.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("CacheConnection"))) {
        arguments.Set(StringUtil.ToSettingKey("CacheConnection"), CacheConnection.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("CacheLocation"))) {
        // The cache path is written exactly as stored, so the argument list receives the text with
        // the %APPDATA% token still unexpanded.
        arguments.Set(StringUtil.ToSettingKey("CacheLocation"), CacheLocation.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("CacheMetadata"))) {
        arguments.Set(StringUtil.ToSettingKey("CacheMetadata"), CacheMetadata.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("CacheProvider"))) {
        arguments.Set(StringUtil.ToSettingKey("CacheProvider"), CacheProvider.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("CacheTolerance"))) {
        arguments.Set(StringUtil.ToSettingKey("CacheTolerance"), this.CacheTolerance.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("CallbackURL"))) {
        arguments.Set(StringUtil.ToSettingKey("CallbackURL"), this.CallbackURL.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("ConnectionLifeTime"))) {
        arguments.Set(StringUtil.ToSettingKey("ConnectionLifeTime"), ConnectionLifeTime.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("ContinueOnError"))) {
        arguments.Set(StringUtil.ToSettingKey("ContinueOnError"), ContinueOnError.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("Cookies"))) {
        arguments.Set(StringUtil.ToSettingKey("Cookies"), Cookies.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("CustomHeaders"))) {
        arguments.Set(StringUtil.ToSettingKey("CustomHeaders"), CustomHeaders.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("CustomUrlParams"))) {
        arguments.Set(StringUtil.ToSettingKey("CustomUrlParams"), this.CustomUrlParams.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("DataFormat"))) {
        arguments.Set(StringUtil.ToSettingKey("DataFormat"), DataFormat.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("EnableAtomicBatchOperations"))) {
        arguments.Set(StringUtil.ToSettingKey("EnableAtomicBatchOperations"), EnableAtomicBatchOperations.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("ExpandAsterisk"))) {
        arguments.Set(StringUtil.ToSettingKey("ExpandAsterisk"), ExpandAsterisk.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("FeedURL"))) {
        arguments.Set(StringUtil.ToSettingKey("FeedURL"), FeedURL.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("FirewallPassword"))) {
        arguments.Set(StringUtil.ToSettingKey("FirewallPassword"), FirewallPassword.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("FirewallPort"))) {
        arguments.Set(StringUtil.ToSettingKey("FirewallPort"), FirewallPort.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("FirewallServer"))) {
        arguments.Set(StringUtil.ToSettingKey("FirewallServer"), FirewallServer.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("FirewallType"))) {
        arguments.Set(StringUtil.ToSettingKey("FirewallType"), FirewallType.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("FirewallUser"))) {
        arguments.Set(StringUtil.ToSettingKey("FirewallUser"), this.FirewallUser.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("IncludeNavigationParentColumns"))) {
        arguments.Set(StringUtil.ToSettingKey("IncludeNavigationParentColumns"), IncludeNavigationParentColumns.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("IncludeReferenceColumn"))) {
        arguments.Set(StringUtil.ToSettingKey("IncludeReferenceColumn"), IncludeReferenceColumn.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("InitiateOAuth"))) {
        arguments.Set(StringUtil.ToSettingKey("InitiateOAuth"), InitiateOAuth.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("KerberosKDC"))) {
        arguments.Set(StringUtil.ToSettingKey("KerberosKDC"), KerberosKDC.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("KerberosKeytabFile"))) {
        arguments.Set(StringUtil.ToSettingKey("KerberosKeytabFile"), KerberosKeytabFile.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("KerberosRealm"))) {
        arguments.Set(StringUtil.ToSettingKey("KerberosRealm"), KerberosRealm.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("KerberosServiceKDC"))) {
        arguments.Set(StringUtil.ToSettingKey("KerberosServiceKDC"), this.KerberosServiceKDC.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("KerberosServiceRealm"))) {
        arguments.Set(StringUtil.ToSettingKey("KerberosServiceRealm"), KerberosServiceRealm.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("KerberosSPN"))) {
        arguments.Set(StringUtil.ToSettingKey("KerberosSPN"), KerberosSPN.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("KerberosTicketCache"))) {
        arguments.Set(StringUtil.ToSettingKey("KerberosTicketCache"), KerberosTicketCache.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("Location"))) {
        arguments.Set(StringUtil.ToSettingKey("Location"), Location.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("Logfile"))) {
        arguments.Set(StringUtil.ToSettingKey("Logfile"), Logfile.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("LogModules"))) {
        arguments.Set(StringUtil.ToSettingKey("LogModules"), LogModules.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("MaxFilterLength"))) {
        // After a reset, MaxFilterLength is written as the text of -1, as are MaxLogFileCount and
        // MaxRows; the minus sign comes from the current culture's number format.
        arguments.Set(StringUtil.ToSettingKey("MaxFilterLength"), MaxFilterLength.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("MaxLogFileCount"))) {
        arguments.Set(StringUtil.ToSettingKey("MaxLogFileCount"), MaxLogFileCount.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("MaxLogFileSize"))) {
        // "100MB" by default; the property is already text, so ToString adds nothing.
        arguments.Set(StringUtil.ToSettingKey("MaxLogFileSize"), MaxLogFileSize.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("MaxRows"))) {
        arguments.Set(StringUtil.ToSettingKey("MaxRows"), MaxRows.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("MaxSelectLength"))) {
        arguments.Set(StringUtil.ToSettingKey("MaxSelectLength"), this.MaxSelectLength.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("NavigationPropertiesAsViews"))) {
        arguments.Set(StringUtil.ToSettingKey("NavigationPropertiesAsViews"), NavigationPropertiesAsViews.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthAccessToken"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthAccessToken"), OAuthAccessToken.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthAccessTokenSecret"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthAccessTokenSecret"), OAuthAccessTokenSecret.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthAccessTokenURL"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthAccessTokenURL"), OAuthAccessTokenURL.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthAuthorizationURL"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthAuthorizationURL"), OAuthAuthorizationURL.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthClientId"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthClientId"), OAuthClientId.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthClientSecret"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthClientSecret"), OAuthClientSecret.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthExpiresIn"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthExpiresIn"), OAuthExpiresIn.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthGrantType"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthGrantType"), OAuthGrantType.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthIncludeCallbackURL"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthIncludeCallbackURL"), OAuthIncludeCallbackURL.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthParams"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthParams"), OAuthParams.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthPasswordGrantMode"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthPasswordGrantMode"), OAuthPasswordGrantMode.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthRefreshToken"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthRefreshToken"), OAuthRefreshToken.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthRefreshTokenURL"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthRefreshTokenURL"), OAuthRefreshTokenURL.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthRequestTokenURL"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthRequestTokenURL"), OAuthRequestTokenURL.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthSettingsLocation"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthSettingsLocation"), OAuthSettingsLocation.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthTokenTimestamp"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthTokenTimestamp"), OAuthTokenTimestamp.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthVerifier"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthVerifier"), OAuthVerifier.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("OAuthVersion"))) {
        arguments.Set(StringUtil.ToSettingKey("OAuthVersion"), OAuthVersion.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("ODataVersion"))) {
        arguments.Set(StringUtil.ToSettingKey("ODataVersion"), ODataVersion.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("Offline"))) {
        arguments.Set(StringUtil.ToSettingKey("Offline"), Offline.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("Other"))) {
        arguments.Set(StringUtil.ToSettingKey("Other"), Other.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("Pagesize"))) {
        // After a reset, Pagesize is written as "1000". If the caller's list already has a
        // Pagesize entry under the lookup key, that entry stays and this value is not written.
        arguments.Set(StringUtil.ToSettingKey("Pagesize"), Pagesize.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("Password"))) {
        // Credential settings such as Password are copied when missing, like any other text
        // setting, so after this call the argument list holds their current values as well.
        arguments.Set(StringUtil.ToSettingKey("Password"), Password.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("PoolIdleTimeout"))) {
        arguments.Set(StringUtil.ToSettingKey("PoolIdleTimeout"), PoolIdleTimeout.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("PoolMaxSize"))) {
        arguments.Set(StringUtil.ToSettingKey("PoolMaxSize"), PoolMaxSize.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("PoolMinSize"))) {
        arguments.Set(StringUtil.ToSettingKey("PoolMinSize"), PoolMinSize.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("PoolWaitTime"))) {
        arguments.Set(StringUtil.ToSettingKey("PoolWaitTime"), PoolWaitTime.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("ProxyAuthScheme"))) {
        arguments.Set(StringUtil.ToSettingKey("ProxyAuthScheme"), ProxyAuthScheme.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("ProxyAutoDetect"))) {
        arguments.Set(StringUtil.ToSettingKey("ProxyAutoDetect"), ProxyAutoDetect.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("ProxyExceptions"))) {
        arguments.Set(StringUtil.ToSettingKey("ProxyExceptions"), ProxyExceptions.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("ProxyPassword"))) {
        arguments.Set(StringUtil.ToSettingKey("ProxyPassword"), ProxyPassword.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("ProxyPort"))) {
        // After a reset, ProxyPort becomes "80", while FirewallPort earlier in the method becomes
        // "0".
        arguments.Set(StringUtil.ToSettingKey("ProxyPort"), ProxyPort.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("ProxyServer"))) {
        arguments.Set(StringUtil.ToSettingKey("ProxyServer"), ProxyServer.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("ProxySSLType"))) {
        arguments.Set(StringUtil.ToSettingKey("ProxySSLType"), ProxySSLType.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("ProxyUser"))) {
        arguments.Set(StringUtil.ToSettingKey("ProxyUser"), ProxyUser.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("PseudoColumns"))) {
        arguments.Set(StringUtil.ToSettingKey("PseudoColumns"), PseudoColumns.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("Readonly"))) {
        arguments.Set(StringUtil.ToSettingKey("Readonly"), Readonly.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("RTK"))) {
        arguments.Set(StringUtil.ToSettingKey("RTK"), RTK.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("ServerTimeZone"))) {
        arguments.Set(StringUtil.ToSettingKey("ServerTimeZone"), ServerTimeZone.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("SharePointSSODomain"))) {
        arguments.Set(StringUtil.ToSettingKey("SharePointSSODomain"), SharePointSSODomain.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("SharePointUseSSO"))) {
        arguments.Set(StringUtil.ToSettingKey("SharePointUseSSO"), SharePointUseSSO.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("SSLClientCert"))) {
        arguments.Set(StringUtil.ToSettingKey("SSLClientCert"), SSLClientCert.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("SSLClientCertPassword"))) {
        arguments.Set(StringUtil.ToSettingKey("SSLClientCertPassword"), SSLClientCertPassword.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("SSLClientCertSubject"))) {
        arguments.Set(StringUtil.ToSettingKey("SSLClientCertSubject"), SSLClientCertSubject.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("SSLClientCertType"))) {
        arguments.Set(StringUtil.ToSettingKey("SSLClientCertType"), SSLClientCertType.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("SSLServerCert"))) {
        arguments.Set(StringUtil.ToSettingKey("SSLServerCert"), SSLServerCert.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("StoredProceduresAsViews"))) {
        arguments.Set(StringUtil.ToSettingKey("StoredProceduresAsViews"), StoredProceduresAsViews.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("SupportsExpand"))) {
        arguments.Set(StringUtil.ToSettingKey("SupportsExpand"), SupportsExpand.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("SupportsFilter"))) {
        arguments.Set(StringUtil.ToSettingKey("SupportsFilter"), SupportsFilter.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("SupportsFormulas"))) {
        arguments.Set(StringUtil.ToSettingKey("SupportsFormulas"), SupportsFormulas.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("Tables"))) {
        arguments.Set(StringUtil.ToSettingKey("Tables"), Tables.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("Timeout"))) {
        arguments.Set(StringUtil.ToSettingKey("Timeout"), Timeout.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("URL"))) {
        arguments.Set(StringUtil.ToSettingKey("URL"), URL.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("UseClientSidePaging"))) {
        arguments.Set(StringUtil.ToSettingKey("UseClientSidePaging"), UseClientSidePaging.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("UseConnectionPooling"))) {
        arguments.Set(StringUtil.ToSettingKey("UseConnectionPooling"), UseConnectionPooling.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("UseEtags"))) {
        arguments.Set(StringUtil.ToSettingKey("UseEtags"), UseEtags.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("UseIdURL"))) {
        arguments.Set(StringUtil.ToSettingKey("UseIdURL"), UseIdURL.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("User"))) {
        arguments.Set(StringUtil.ToSettingKey("User"), User.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("UserDefinedViews"))) {
        arguments.Set(StringUtil.ToSettingKey("UserDefinedViews"), UserDefinedViews.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("UseSimpleNames"))) {
        arguments.Set(StringUtil.ToSettingKey("UseSimpleNames"), UseSimpleNames.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("Verbosity"))) {
        // Verbosity is already text, so after a reset "1" is written unchanged.
        arguments.Set(StringUtil.ToSettingKey("Verbosity"), Verbosity.ToString());
      }
      if (!arguments.ContainsKey((object)StringUtil.ToLookupKey("Views"))) {
        // The last setting in the list. The method returns nothing, so the caller sees its effect
        // only through the entries now present in arguments.
        arguments.Set(StringUtil.ToSettingKey("Views"), Views.ToString());
      }
    }
  }
}

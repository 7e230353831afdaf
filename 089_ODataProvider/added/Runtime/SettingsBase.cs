// The settings store behind the OData connection-string builder. It holds
// each setting as a property under the name that ODataConnectionSettings uses (AuthScheme, ...) and
// under the short name that the builder uses (H, ...); the builder also calls the store's by-name
// methods by short names (np = get, nD = set, OUe = reset, ...). The subclasses implement the
// by-name methods, each family under its own names, which the base maps onto one another.
using System;
using System.Collections.Generic;

namespace ODataProvider {
    internal abstract class SettingsBase {
        /// <summary>The settings of a platform (the only ones of this driver: the OData settings), at their defaults.</summary>
        public static SettingsBase S(string platform) {
            SettingsBase settings = new ODataConnectionSettings();
            settings.ResetToDefaults();
            return settings;
        }

        public void OUe() { ResetToDefaults(); }
        public List<string> OUh() { return GetSettingNames(); }
        public bool OGc(string name) { return ResetSetting(name); }
        public bool OGe(string name) { return IsKnownSetting(name); }
        public bool np(string name, out object value) { return TryGetSetting(name, out value); }
        public bool nD(string name, object value) { return TrySetSetting(name, value); }
        public string OGh(string name) { return GetCanonicalSettingName(name); }

        /// <summary>Copies the settings into the connection's properties where they have no value yet.</summary>
        public void InitPropsFromBuilderProps(ArgumentList properties) { AddMissingSettings(properties); }

        public virtual void ResetToDefaults() { ResetDefaults(); }
        public virtual void ResetDefaults() { throw new NotSupportedException(); }
        public virtual bool ResetSetting(string name) { return ResetProperty(name); }
        public virtual bool ResetProperty(string name) { return ClearSetting(name); }
        public virtual bool ClearSetting(string name) { throw new NotSupportedException(); }
        public virtual List<string> GetSettingNames() { return GetPropertyNames(); }
        public virtual List<string> GetPropertyNames() { return ListSettingNames(); }
        public virtual List<string> ListSettingNames() { throw new NotSupportedException(); }
        public virtual bool IsKnownSetting(string name) { return IsPropertyName(name); }
        public virtual bool IsPropertyName(string name) { throw new NotSupportedException(); }
        public virtual bool TryGetSetting(string name, out object value) { return TryGetProperty(name, out value); }
        public virtual bool TryGetProperty(string name, out object value) { throw new NotSupportedException(); }
        public virtual bool TrySetSetting(string name, object value) { return TrySetProperty(name, value); }
        public virtual bool TrySetProperty(string name, object value) { throw new NotSupportedException(); }
        public virtual string GetCanonicalSettingName(string name) { return GetCanonicalName(name); }
        public virtual string GetCanonicalName(string name) { throw new NotSupportedException(); }
        public virtual void AddMissingSettings(ArgumentList arguments) { AddMissingValues(arguments); }
        public virtual void AddMissingValues(ArgumentList arguments) { AddDefaultEntries(arguments); }
        public virtual void AddDefaultEntries(ArgumentList arguments) { throw new NotSupportedException(); }

        // The settings, which the subclass resets, reads and writes by name.
        public string AuthKey { get; set; }
        public string AuthScheme { get; set; }
        public string AuthToken { get; set; }
        public bool AutoCache { get; set; }
        public string AzureADTenant { get; set; }
        public string AzureResource { get; set; }
        public string AzureTenant { get; set; }
        public int BatchSize { get; set; }
        public string BrowsableSchemas { get; set; }
        public string CacheConnection { get; set; }
        public string CacheLocation { get; set; }
        public bool CacheMetadata { get; set; }
        public string CacheProvider { get; set; }
        public int CacheTolerance { get; set; }
        public string CallbackURL { get; set; }
        public int ConnectionLifeTime { get; set; }
        public bool ContinueOnError { get; set; }
        public string Cookies { get; set; }
        public string CustomHeaders { get; set; }
        public string CustomUrlParams { get; set; }
        public string DataFormat { get; set; }
        public bool EnableAtomicBatchOperations { get; set; }
        public bool ExpandAsterisk { get; set; }
        public string FeedURL { get; set; }
        public string FirewallPassword { get; set; }
        public int FirewallPort { get; set; }
        public string FirewallServer { get; set; }
        public string FirewallType { get; set; }
        public string FirewallUser { get; set; }
        public bool IncludeNavigationParentColumns { get; set; }
        public bool IncludeReferenceColumn { get; set; }
        public string InitiateOAuth { get; set; }
        public string KerberosKDC { get; set; }
        public string KerberosKeytabFile { get; set; }
        public string KerberosRealm { get; set; }
        public string KerberosServiceKDC { get; set; }
        public string KerberosServiceRealm { get; set; }
        public string KerberosSPN { get; set; }
        public string KerberosTicketCache { get; set; }
        public string Location { get; set; }
        public string Logfile { get; set; }
        public string LogModules { get; set; }
        public int MaxFilterLength { get; set; }
        public int MaxLogFileCount { get; set; }
        public string MaxLogFileSize { get; set; }
        public int MaxRows { get; set; }
        public int MaxSelectLength { get; set; }
        public bool NavigationPropertiesAsViews { get; set; }
        public string OAuthAccessToken { get; set; }
        public string OAuthAccessTokenSecret { get; set; }
        public string OAuthAccessTokenURL { get; set; }
        public string OAuthAuthorizationURL { get; set; }
        public string OAuthClientId { get; set; }
        public string OAuthClientSecret { get; set; }
        public string OAuthExpiresIn { get; set; }
        public string OAuthGrantType { get; set; }
        public bool OAuthIncludeCallbackURL { get; set; }
        public string OAuthParams { get; set; }
        public string OAuthPasswordGrantMode { get; set; }
        public string OAuthRefreshToken { get; set; }
        public string OAuthRefreshTokenURL { get; set; }
        public string OAuthRequestTokenURL { get; set; }
        public string OAuthSettingsLocation { get; set; }
        public string OAuthTokenTimestamp { get; set; }
        public string OAuthVerifier { get; set; }
        public string OAuthVersion { get; set; }
        public string ODataVersion { get; set; }
        public bool Offline { get; set; }
        public string Other { get; set; }
        public int Pagesize { get; set; }
        public string Password { get; set; }
        public int PoolIdleTimeout { get; set; }
        public int PoolMaxSize { get; set; }
        public int PoolMinSize { get; set; }
        public int PoolWaitTime { get; set; }
        public string ProxyAuthScheme { get; set; }
        public bool ProxyAutoDetect { get; set; }
        public string ProxyExceptions { get; set; }
        public string ProxyPassword { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyServer { get; set; }
        public string ProxySSLType { get; set; }
        public string ProxyUser { get; set; }
        public string PseudoColumns { get; set; }
        public bool Readonly { get; set; }
        public string RTK { get; set; }
        public string ServerTimeZone { get; set; }
        public string SharePointSSODomain { get; set; }
        public bool SharePointUseSSO { get; set; }
        public string SSLClientCert { get; set; }
        public string SSLClientCertPassword { get; set; }
        public string SSLClientCertSubject { get; set; }
        public string SSLClientCertType { get; set; }
        public string SSLServerCert { get; set; }
        public bool StoredProceduresAsViews { get; set; }
        public bool SupportsExpand { get; set; }
        public bool SupportsFilter { get; set; }
        public bool SupportsFormulas { get; set; }
        public string Tables { get; set; }
        public int Timeout { get; set; }
        public string URL { get; set; }
        public bool UseClientSidePaging { get; set; }
        public bool UseConnectionPooling { get; set; }
        public bool UseEtags { get; set; }
        public bool UseIdURL { get; set; }
        public string User { get; set; }
        public string UserDefinedViews { get; set; }
        public bool UseSimpleNames { get; set; }
        public string Verbosity { get; set; }
        public string Views { get; set; }

        // The same settings under the short names that the connection-string builder uses.
        public string D { get { return AuthKey; } set { AuthKey = value; } }
        public string H { get { return AuthScheme; } set { AuthScheme = value; } }
        public string W { get { return AuthToken; } set { AuthToken = value; } }
        public bool B { get { return AutoCache; } set { AutoCache = value; } }
        public string J { get { return AzureADTenant; } set { AzureADTenant = value; } }
        public string C { get { return AzureResource; } set { AzureResource = value; } }
        public string l { get { return AzureTenant; } set { AzureTenant = value; } }
        public int t { get { return BatchSize; } set { BatchSize = value; } }
        public string N { get { return BrowsableSchemas; } set { BrowsableSchemas = value; } }
        public string p { get { return CacheConnection; } set { CacheConnection = value; } }
        public string m { get { return CacheLocation; } set { CacheLocation = value; } }
        public bool kfn { get { return CacheMetadata; } set { CacheMetadata = value; } }
        public string Y { get { return CacheProvider; } set { CacheProvider = value; } }
        public int y { get { return CacheTolerance; } set { CacheTolerance = value; } }
        public string i { get { return CallbackURL; } set { CallbackURL = value; } }
        public int K { get { return ConnectionLifeTime; } set { ConnectionLifeTime = value; } }
        public bool kfo { get { return ContinueOnError; } set { ContinueOnError = value; } }
        public string b { get { return Cookies; } set { Cookies = value; } }
        public string s { get { return CustomHeaders; } set { CustomHeaders = value; } }
        public string T { get { return CustomUrlParams; } set { CustomUrlParams = value; } }
        public string e { get { return DataFormat; } set { DataFormat = value; } }
        public bool E { get { return EnableAtomicBatchOperations; } set { EnableAtomicBatchOperations = value; } }
        public bool A { get { return ExpandAsterisk; } set { ExpandAsterisk = value; } }
        public string o { get { return FeedURL; } set { FeedURL = value; } }
        public string kfp { get { return FirewallPassword; } set { FirewallPassword = value; } }
        public int G { get { return FirewallPort; } set { FirewallPort = value; } }
        public string Q { get { return FirewallServer; } set { FirewallServer = value; } }
        public string g { get { return FirewallType; } set { FirewallType = value; } }
        public string k { get { return FirewallUser; } set { FirewallUser = value; } }
        public bool n { get { return IncludeNavigationParentColumns; } set { IncludeNavigationParentColumns = value; } }
        public bool kfq { get { return IncludeReferenceColumn; } set { IncludeReferenceColumn = value; } }
        public string u { get { return InitiateOAuth; } set { InitiateOAuth = value; } }
        public string r { get { return KerberosKDC; } set { KerberosKDC = value; } }
        public string f { get { return KerberosKeytabFile; } set { KerberosKeytabFile = value; } }
        public string V { get { return KerberosRealm; } set { KerberosRealm = value; } }
        public string X { get { return KerberosServiceKDC; } set { KerberosServiceKDC = value; } }
        public string Z { get { return KerberosServiceRealm; } set { KerberosServiceRealm = value; } }
        public string HD { get { return KerberosSPN; } set { KerberosSPN = value; } }
        public string HH { get { return KerberosTicketCache; } set { KerberosTicketCache = value; } }
        public string HW { get { return Location; } set { Location = value; } }
        public string HJ { get { return Logfile; } set { Logfile = value; } }
        public string HC { get { return LogModules; } set { LogModules = value; } }
        public int kfr { get { return MaxFilterLength; } set { MaxFilterLength = value; } }
        public int kfs { get { return MaxLogFileCount; } set { MaxLogFileCount = value; } }
        public string Hl { get { return MaxLogFileSize; } set { MaxLogFileSize = value; } }
        public int P { get { return MaxRows; } set { MaxRows = value; } }
        public int j { get { return MaxSelectLength; } set { MaxSelectLength = value; } }
        public bool kft { get { return NavigationPropertiesAsViews; } set { NavigationPropertiesAsViews = value; } }
        public string HN { get { return OAuthAccessToken; } set { OAuthAccessToken = value; } }
        public string Hp { get { return OAuthAccessTokenSecret; } set { OAuthAccessTokenSecret = value; } }
        public string Hm { get { return OAuthAccessTokenURL; } set { OAuthAccessTokenURL = value; } }
        public string HY { get { return OAuthAuthorizationURL; } set { OAuthAuthorizationURL = value; } }
        public string Hi { get { return OAuthClientId; } set { OAuthClientId = value; } }
        public string Hb { get { return OAuthClientSecret; } set { OAuthClientSecret = value; } }
        public string Hs { get { return OAuthExpiresIn; } set { OAuthExpiresIn = value; } }
        public string HT { get { return OAuthGrantType; } set { OAuthGrantType = value; } }
        public bool kfu { get { return OAuthIncludeCallbackURL; } set { OAuthIncludeCallbackURL = value; } }
        public string He { get { return OAuthParams; } set { OAuthParams = value; } }
        public string Ho { get { return OAuthPasswordGrantMode; } set { OAuthPasswordGrantMode = value; } }
        public string HA { get { return OAuthRefreshToken; } set { OAuthRefreshToken = value; } }
        public string HQ { get { return OAuthRefreshTokenURL; } set { OAuthRefreshTokenURL = value; } }
        public string Hg { get { return OAuthRequestTokenURL; } set { OAuthRequestTokenURL = value; } }
        public string Hk { get { return OAuthSettingsLocation; } set { OAuthSettingsLocation = value; } }
        public string Hu { get { return OAuthTokenTimestamp; } set { OAuthTokenTimestamp = value; } }
        public string Hr { get { return OAuthVerifier; } set { OAuthVerifier = value; } }
        public string Hf { get { return OAuthVersion; } set { OAuthVersion = value; } }
        public string HV { get { return ODataVersion; } set { ODataVersion = value; } }
        public bool kfv { get { return Offline; } set { Offline = value; } }
        public string HX { get { return Other; } set { Other = value; } }
        public int kfw { get { return Pagesize; } set { Pagesize = value; } }
        public string HZ { get { return Password; } set { Password = value; } }
        public int kfx { get { return PoolIdleTimeout; } set { PoolIdleTimeout = value; } }
        public int kfy { get { return PoolMaxSize; } set { PoolMaxSize = value; } }
        public int kfz { get { return PoolMinSize; } set { PoolMinSize = value; } }
        public int kga { get { return PoolWaitTime; } set { PoolWaitTime = value; } }
        public string WD { get { return ProxyAuthScheme; } set { ProxyAuthScheme = value; } }
        public bool kgb { get { return ProxyAutoDetect; } set { ProxyAutoDetect = value; } }
        public string WH { get { return ProxyExceptions; } set { ProxyExceptions = value; } }
        public string WW { get { return ProxyPassword; } set { ProxyPassword = value; } }
        public int kgc { get { return ProxyPort; } set { ProxyPort = value; } }
        public string WJ { get { return ProxyServer; } set { ProxyServer = value; } }
        public string WC { get { return ProxySSLType; } set { ProxySSLType = value; } }
        public string Wl { get { return ProxyUser; } set { ProxyUser = value; } }
        public string WN { get { return PseudoColumns; } set { PseudoColumns = value; } }
        public bool I { get { return Readonly; } set { Readonly = value; } }
        public string Wp { get { return RTK; } set { RTK = value; } }
        public string Wm { get { return ServerTimeZone; } set { ServerTimeZone = value; } }
        public string WY { get { return SharePointSSODomain; } set { SharePointSSODomain = value; } }
        public bool L { get { return SharePointUseSSO; } set { SharePointUseSSO = value; } }
        public string Wi { get { return SSLClientCert; } set { SSLClientCert = value; } }
        public string Wb { get { return SSLClientCertPassword; } set { SSLClientCertPassword = value; } }
        public string Ws { get { return SSLClientCertSubject; } set { SSLClientCertSubject = value; } }
        public string WT { get { return SSLClientCertType; } set { SSLClientCertType = value; } }
        public string We { get { return SSLServerCert; } set { SSLServerCert = value; } }
        public bool kgd { get { return StoredProceduresAsViews; } set { StoredProceduresAsViews = value; } }
        public bool x { get { return SupportsExpand; } set { SupportsExpand = value; } }
        public bool kge { get { return SupportsFilter; } set { SupportsFilter = value; } }
        public bool kgf { get { return SupportsFormulas; } set { SupportsFormulas = value; } }
        public string Wo { get { return Tables; } set { Tables = value; } }
        public int kgg { get { return Timeout; } set { Timeout = value; } }
        public string WA { get { return URL; } set { URL = value; } }
        public bool kgh { get { return UseClientSidePaging; } set { UseClientSidePaging = value; } }
        public bool U { get { return UseConnectionPooling; } set { UseConnectionPooling = value; } }
        public bool kgi { get { return UseEtags; } set { UseEtags = value; } }
        public bool kgj { get { return UseIdURL; } set { UseIdURL = value; } }
        public string WQ { get { return User; } set { User = value; } }
        public string Wg { get { return UserDefinedViews; } set { UserDefinedViews = value; } }
        public bool kgk { get { return UseSimpleNames; } set { UseSimpleNames = value; } }
        public string Wk { get { return Verbosity; } set { Verbosity = value; } }
        public string Wu { get { return Views; } set { Views = value; } }
    }
}

/*
 * Holds one fixed table of connection-property descriptions as a single flat string array, in
 * which every nineteen consecutive strings form one record whose first string is the property key.
 * The array is built on the first call to GetNames and kept in a private field, so later calls
 * hand back that same array object. A shared object is exposed through the static Instance field.
 * Nothing in the class splits the array into records, so readers locate fields by index
 * arithmetic. Apart from that one-time build, the class keeps no state and takes no input.
 */
using DataAccess;
using System;
using System.Linq;
namespace DataAccess
{
    /// <summary>
    /// Each record spans nineteen slots, so record n starts at index 19 * n and its field k
    /// (counting from zero) sits at 19 * n + k. For example, the second record starts at 19, and
    /// its fourth field at 19 + 3 = 22 reads "Auto". An edit must add or remove whole groups of
    /// nineteen strings, because one missing or extra string shifts every later record out of line
    /// and still compiles. In this table, rows with a description sentence have "true" in slot 8,
    /// and the rows from AllowLoadLocalInfile onward have empty descriptions and "false" there.
    /// </summary>
    internal sealed class ConnectionPropertyCatalog3 : DataAccess.INameListSource
    {
        /// <summary>
        /// Cache for the table: null until GetNames first runs, then the built array for the life
        /// of the object; only GetNames assigns it.
        /// </summary>
        private string[] f;

        /// <summary>
        /// Returns the flat record array, building it only while the cache field is still null.
        /// Each call after the first returns the identical array reference, so a caller that writes
        /// into an element changes what every later caller of this object sees. The returned array
        /// is never null, and its entries are laid out in groups of nineteen.
        /// </summary>
        public string[] GetNames()
        {
            // The null test alone decides whether to build; once f is set, this block is skipped
            // and no further array is allocated.
            if (f == null)
            {
                // Slot layout as the rows show it: 0 key; 1 key split into words; 2 "string",
                // "int" or "bool"; 3 a value text; 4 a comma list of choices or empty; 5 a
                // sentence or empty; 6, 8, 13 and 18 "true", "false" or empty; 7 a group name such
                // as Caching or Proxy; 9 "PASSWORD", "SENSITIVE" or empty; 10 and 11 numbers as
                // text; 12 a "Key=a,b" condition naming another key; 14 space-separated tokens; 15
                // the key again; 16 "RequiredBasic", "UnrequiredBasic" or empty; 17 empty except
                // one long text on the OAuthJWTCert row.
                f = (new[] {
				"ApiVersion", "Api Version", "string", "V4", "V3,V4", "Specify the API version you want to use with UniversalAnalytics.", "true", "Schema", "true", "", "5", "35", "Schema=UniversalAnalytics", "", "", "ApiVersion", "UnrequiredBasic", "", "",
				"AuthScheme", "Auth Scheme", "string", "Auto", "Auto,OAuth,OAuthJWT,GCPInstanceAccount", "The type of authentication to use when connecting to Google Analytics.", "false", "Authentication", "true", "", "1", "1", "", "", "", "AuthScheme", "RequiredBasic", "", "",
				"AutoCache", "Auto Cache", "bool", "false", "", "Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .", "false", "Caching", "true", "", "1", "40", "", "", "", "AutoCache", "", "", "",
				"BatchSize", "Batch Size", "int", "0", "", "The maximum size of each batch operation to submit.", "false", "", "true", "", "", "99", "", "", "", "BatchSize", "", "", "",
				"BrowsableSchemas", "Browsable Schemas", "string", "", "", "This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.", "false", "Schema", "true", "", "2", "35", "", "", "", "BrowsableSchemas", "", "", "",
				"CacheConnection", "Cache Connection", "string", "", "", "The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.", "false", "Caching", "true", "", "5", "40", "", "", "", "CacheConnection", "", "", "",
				"CacheLocation", "Cache Location", "string", "%APPDATA%\\EvdeFen\\GoogleAnalytics Data Provider", "", "Specifies the path to the cache when caching to a file.", "false", "Caching", "true", "", "10", "40", "", "", "FOLDERSELECTOR", "CacheLocation", "", "", "",
				"CacheMetadata", "Cache Metadata", "bool", "false", "", "This property determines whether or not to cache the table metadata to a file store.", "false", "Caching", "true", "", "20", "40", "", "", "", "CacheMetadata", "", "", "",
				"CacheProvider", "Cache Provider", "string", "", "", "The name of the provider to be used to cache data.", "false", "Caching", "true", "", "2", "40", "", "", "", "CacheProvider", "", "", "",
				"CacheTolerance", "Cache Tolerance", "int", "600", "", "The tolerance for stale data in the cache specified in seconds when using AutoCache .", "false", "Caching", "true", "", "15", "40", "", "", "", "CacheTolerance", "", "", "",
				"ConnectionLifeTime", "Connection Life Time", "int", "0", "", "The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.", "false", "", "true", "", "", "99", "", "", "", "ConnectionLifeTime", "", "", "",
				"DefaultFilter", "Default Filter", "string", "EndDate='Today'", "", "A default filter to be applied to all queries.", "false", "", "true", "", "", "99", "", "", "", "DefaultFilter", "", "", "",
				"FirewallPassword", "Firewall Password", "string", "", "", "A password used to authenticate to a proxy-based firewall.", "false", "Firewall", "true", "PASSWORD", "5", "25", "", "", "", "FirewallPassword", "", "", "",
				"FirewallPort", "Firewall Port", "int", "0", "", "The TCP port for a proxy-based firewall.", "false", "Firewall", "true", "", "3", "25", "", "", "", "FirewallPort", "", "", "",
				"FirewallServer", "Firewall Server", "string", "", "", "The name or IP address of a proxy-based firewall.", "false", "Firewall", "true", "", "2", "25", "", "", "", "FirewallServer", "", "", "",
				"FirewallType", "Firewall Type", "string", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "The protocol used by a proxy-based firewall.", "false", "Firewall", "true", "", "1", "25", "", "", "", "FirewallType", "", "", "",
				"FirewallUser", "Firewall User", "string", "", "", "The user name to use to authenticate with a proxy-based firewall.", "false", "Firewall", "true", "", "4", "25", "", "", "", "FirewallUser", "", "", "",
				"IgnorePermissionsException", "Ignore Permissions Exception", "bool", "False", "", "Whether to ignore exceptions related to insufficient permissions for a specific profile.", "false", "", "true", "", "", "99", "", "", "", "IgnorePermissionsException", "", "", "",
				"IncludeEmptyRows", "Include Empty Rows", "bool", "True", "True,False", "This connection property can be set only when using the V4 API. If set to false, the provider does not include rows if all the retrieved metrics are equal to zero. The default is true which will include these rows.", "false", "", "true", "", "", "99", "ApiVersion=V4", "", "", "IncludeEmptyRows", "", "", "",
				"InitiateOAuth", "Initiate OAuth", "string", "OFF", "OFF,GETANDREFRESH,REFRESH", "Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.", "false", "OAuth", "true", "", "1", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "CATORDINAL=1 ASTERIABASIC", "InitiateOAuth", "", "", "",
				"Location", "Location", "string", "%APPDATA%\\EvdeFen\\GoogleAnalytics Data Provider\\Schema", "", "A path to the directory that contains the schema files defining tables, views, and stored procedures.", "false", "Schema", "true", "", "1", "35", "", "", "DEFAULT FOLDERSELECTOR", "Location", "", "", "",
				"Logfile", "Logfile", "string", "", "", "A filepath which designates the name and location of the log file.", "false", "Logging", "true", "", "1", "30", "", "", "FILESELECTOR", "Logfile", "", "", "",
				"LogModules", "Log Modules", "string", "", "", "Core modules to be included in the log file.", "false", "Logging", "true", "", "6", "30", "", "", "", "LogModules", "", "", "",
				"MaxLogFileCount", "Max Log File Count", "int", "-1", "", "A string specifying the maximum file count of log files.", "false", "Logging", "true", "", "11", "30", "", "", "", "MaxLogFileCount", "", "", "",
				"MaxLogFileSize", "Max Log File Size", "string", "100MB", "", "A string specifying the maximum size in bytes for a log file (for example, 10 MB).", "false", "Logging", "true", "", "10", "30", "", "", "", "MaxLogFileSize", "", "", "",
				"MaxRows", "Max Rows", "int", "-1", "", "Limits the number of rows returned when no aggregation or GROUP BY is used in the query. This takes precedence over LIMIT clauses.", "false", "", "true", "", "", "99", "", "", "", "MaxRows", "", "", "",
				"OAuthAccessToken", "OAuth Access Token", "string", "", "", "The access token for connecting using OAuth.", "true", "OAuth", "true", "SENSITIVE", "5", "10", "InitiateOAuth=REFRESH,OFF", "true", "OAUTHREQ UNREQUIREDJITTERBIT CATORDINAL=1", "OAuthAccessToken", "", "", "false",
				"OAuthClientId", "OAuth Client Id", "string", "", "", "The client Id assigned when you register your application with an OAuth authorization server.", "false", "OAuth", "true", "", "3", "10", "", "", "OAUTHFIELD CATORDINAL=1 ASTERIABASIC UNREQUIREDJITTERBIT", "OAuthClientId", "", "", "",
				"OAuthClientSecret", "OAuth Client Secret", "string", "", "", "The client secret assigned when you register your application with an OAuth authorization server.", "false", "OAuth", "true", "SENSITIVE", "4", "10", "", "", "OAUTHFIELD CATORDINAL=1 ASTERIABASIC UNREQUIREDJITTERBIT", "OAuthClientSecret", "", "", "",
				"OAuthExpiresIn", "OAuth Expires In", "string", "", "", "The lifetime in seconds of the OAuth AccessToken.", "false", "OAuth", "true", "", "37", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "CATORDINAL=1 UNREQUIREDJITTERBIT", "OAuthExpiresIn", "", "", "false",
				"OAuthJWTCert", "OAuth JWT Cert", "string", "", "", "The JWT Certificate store.", "false", "JWT OAuth", "true", "SENSITIVE", "1", "11", "AuthScheme=OAuthJWT,AzureServicePrincipalCert", "", "MULTILINE UNREQUIREDJITTERBIT", "OAuthJWTCert", "RequiredBasic", "{ 'type': 'service_account', \\n'project_id': '...', \\n'private_key_id': '...', \\n'private_key': '...', \\n'client_email': '...', \\n'client_id': '...', \\n'auth_uri': ...', \\n'token_uri': '...', \\n'auth_provider_x509_cert_url': '...', \\n'client_x509_cert_url': '...' }", "",
				"OAuthJWTCertPassword", "OAuth JWT Cert Password", "string", "", "", "The password for the OAuth JWT certificate.", "false", "JWT OAuth", "true", "PASSWORD", "3", "11", "AuthScheme=OAuthJWT,AzureServicePrincipalCert", "", "", "OAuthJWTCertPassword", "UnrequiredBasic", "", "",
				"OAuthJWTCertSubject", "OAuth JWT Cert Subject", "string", "*", "", "The subject of the OAuth JWT certificate.", "false", "JWT OAuth", "true", "", "4", "11", "AuthScheme=OAuthJWT,AzureServicePrincipalCert", "", "", "OAuthJWTCertSubject", "UnrequiredBasic", "", "",
				"OAuthJWTCertType", "OAuth JWT Cert Type", "string", "USER", "GOOGLEJSONBLOB,USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,GOOGLEJSON", "The type of key store containing the JWT Certificate.", "false", "JWT OAuth", "true", "", "2", "11", "AuthScheme=OAuthJWT,AzureServicePrincipalCert", "", "UNREQUIREDJITTERBIT", "OAuthJWTCertType", "RequiredBasic", "", "",
				"OAuthJWTIssuer", "OAuth JWT Issuer", "string", "", "", "The issuer of the Java Web Token.", "false", "JWT OAuth", "true", "", "5", "11", "AuthScheme=OAuthJWT", "", "", "OAuthJWTIssuer", "UnrequiredBasic", "", "",
				"OAuthJWTSubject", "OAuth JWT Subject", "string", "", "", "The user subject for which the application is requesting delegated access.", "false", "JWT OAuth", "true", "", "6", "11", "AuthScheme=OAuthJWT", "", "", "OAuthJWTSubject", "UnrequiredBasic", "", "",
				"OAuthRefreshToken", "OAuth Refresh Token", "string", "", "", "The OAuth refresh token for the corresponding OAuth access token.", "false", "OAuth", "true", "SENSITIVE", "36", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "CATORDINAL=1 UNREQUIREDJITTERBIT", "OAuthRefreshToken", "", "", "false",
				"OAuthSettingsLocation", "OAuth Settings Location", "string", "%APPDATA%\\EvdeFen\\GoogleAnalytics Data Provider\\OAuthSettings.txt", "", "The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH . Alternatively, you can hold this location in memory by specifying a value starting with \'memory://\'.", "false", "OAuth", "true", "", "10", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "CATORDINAL=1 ASTERIABASIC FILESELECTOR", "OAuthSettingsLocation", "", "", "",
				"OAuthTokenTimestamp", "OAuth Token Timestamp", "string", "", "", "The Unix epoch timestamp in milliseconds when the current Access Token was created.", "false", "OAuth", "true", "", "40", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "true", "CATORDINAL=1 UNREQUIREDJITTERBIT", "OAuthTokenTimestamp", "", "", "",
				"OAuthVerifier", "OAuth Verifier", "string", "", "", "The verifier code returned from the OAuth authorization URL.", "false", "OAuth", "true", "SENSITIVE", "30", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "CATORDINAL=1", "OAuthVerifier", "", "", "false",
				"Offline", "Offline", "bool", "false", "", "Use offline mode to get the data from the cache instead of the live source.", "false", "Caching", "true", "", "16", "40", "", "", "", "Offline", "", "", "",
				"Other", "Other", "string", "", "", "These hidden properties are used only in specific use cases.", "false", "", "true", "", "", "99", "", "", "", "Other", "", "", "",
				"Pagesize", "Pagesize", "int", "10000", "", "The maximum number of results to return per page from Google Analytics.", "false", "", "true", "", "", "", "", "", "", "Pagesize", "", "", "",
				"PoolIdleTimeout", "Pool Idle Timeout", "int", "60", "", "The allowed idle time for a connection before it is closed.", "false", "", "true", "", "", "99", "", "", "", "PoolIdleTimeout", "", "", "",
				"PoolMaxSize", "Pool Max Size", "int", "100", "", "The maximum connections in the pool.", "false", "", "true", "", "", "99", "", "", "", "PoolMaxSize", "", "", "",
				"PoolMinSize", "Pool Min Size", "int", "1", "", "The minimum number of connections in the pool.", "false", "", "true", "", "", "99", "", "", "", "PoolMinSize", "", "", "",
				"PoolWaitTime", "Pool Wait Time", "int", "60", "", "The max seconds to wait for an available connection.", "false", "", "true", "", "", "99", "", "", "", "PoolWaitTime", "", "", "",
				"Profile", "Profile", "string", "", "", "The Google Analytics View (Profile).", "true", "Authentication", "true", "", "3", "1", "Schema=UniversalAnalytics", "", "", "Profile", "UnrequiredBasic", "", "",
				"PropertyId", "Property Id", "string", "", "", "Property ID value to be used when querying reports views in V4 schema.", "true", "", "true", "", "", "99", "Schema=GoogleAnalytics4", "", "", "PropertyId", "UnrequiredBasic", "", "",
				"ProxyAuthScheme", "Proxy Auth Scheme", "string", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "The authentication type to use to authenticate to the ProxyServer proxy.", "false", "Proxy", "true", "", "4", "26", "", "", "", "ProxyAuthScheme", "", "", "",
				"ProxyAutoDetect", "Proxy Auto Detect", "bool", "True", "", "This indicates whether to use the system proxy settings or not.", "false", "Proxy", "true", "", "1", "26", "", "", "", "ProxyAutoDetect", "", "", "",
				"ProxyExceptions", "Proxy Exceptions", "string", "", "", "A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .", "false", "Proxy", "true", "", "10", "26", "", "", "", "ProxyExceptions", "", "", "",
				"ProxyPassword", "Proxy Password", "string", "", "", "A password to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "true", "PASSWORD", "6", "26", "", "", "", "ProxyPassword", "", "", "",
				"ProxyPort", "Proxy Port", "int", "80", "", "The TCP port the ProxyServer proxy is running on.", "false", "Proxy", "true", "", "3", "26", "", "", "", "ProxyPort", "", "", "",
				"ProxyServer", "Proxy Server", "string", "", "", "The hostname or IP address of a proxy to route HTTP traffic through.", "false", "Proxy", "true", "", "2", "26", "", "", "", "ProxyServer", "", "", "",
				"ProxySSLType", "Proxy SSL Type", "string", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "The SSL type to use when connecting to the ProxyServer proxy.", "false", "Proxy", "true", "", "7", "26", "", "", "", "ProxySSLType", "", "", "",
				"ProxyUser", "Proxy User", "string", "", "", "A user name to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "true", "", "5", "26", "", "", "", "ProxyUser", "", "", "",
				"PseudoColumns", "Pseudo Columns", "string", "", "", "This property indicates whether or not to include pseudo columns as columns to the table.", "false", "", "true", "", "", "99", "", "", "", "PseudoColumns", "", "", "",
				"ReportType", "Report Type", "string", "RealtimeReports", "RealtimeReports,Reports", "The type of Reports to get results in case of Events and ActiveUsers view.", "false", "", "true", "", "", "99", "", "", "", "ReportType", "", "", "",
				"RTK", "RTK", "string", "", "", "The runtime key used for licensing.", "false", "", "true", "", "", "99", "", "", "", "RTK", "", "", "",
				"SamplingLevel", "Sampling Level", "string", "DEFAULT", "DEFAULT,FASTER,HIGHER_PRECISION,SMALL,LARGE", "The desired sampling level. Can be set to run faster at the cost of accuracy or for higher accuracy but a decrease in query execution speed. Note: This property only applies when Schema is set to UniversalAnalytics.", "false", "", "true", "", "", "99", "", "", "", "SamplingLevel", "", "", "",
				"Schema", "Schema", "string", "GoogleAnalytics4", "UniversalAnalytics,GoogleAnalytics4", "The type of schema to use.", "true", "Authentication", "true", "", "2", "1", "", "", "", "Schema", "RequiredBasic", "", "",
				"SSLServerCert", "SSL Server Cert", "string", "", "", "The certificate to be accepted from the server when connecting using TLS/SSL.", "false", "SSL", "true", "SENSITIVE", "11", "20", "", "", "MULTILINE", "SSLServerCert", "", "", "",
				"SupportEnhancedSQL", "Support Enhanced SQL", "bool", "True", "", "This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.", "false", "", "true", "", "", "99", "", "", "", "SupportEnhancedSQL", "", "", "",
				"Tables", "Tables", "string", "", "", "This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.", "false", "Schema", "true", "", "3", "35", "", "", "", "Tables", "", "", "",
				"Timeout", "Timeout", "int", "60", "", "The value in seconds until the timeout error is thrown, canceling the operation.", "false", "", "true", "", "", "99", "", "", "ASTERIABASIC", "Timeout", "", "", "",
				"UseConnectionPooling", "Use Connection Pooling", "bool", "False", "", "This property enables connection pooling.", "false", "", "true", "", "", "99", "", "", "ASTERIABASIC", "UseConnectionPooling", "", "", "",
				"UserDefinedViews", "User Defined Views", "string", "", "", "A filepath pointing to the JSON configuration file containing your custom views.", "false", "", "true", "", "", "", "", "", "", "UserDefinedViews", "", "", "",
				"UseResourceQuotas", "Use Resource Quotas", "bool", "False", "", "This connection property can be set only when using the V4 API.", "false", "", "true", "", "", "99", "ApiVersion=V4", "", "", "UseResourceQuotas", "", "", "",
				"Verbosity", "Verbosity", "string", "1", "", "The verbosity level that determines the amount of detail included in the log file.", "false", "Logging", "true", "", "5", "30", "", "", "", "Verbosity", "", "", "",
				"Views", "Views", "string", "", "", "Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.", "false", "Schema", "true", "", "4", "35", "", "", "", "Views", "", "", "",
				"AllowLoadLocalInfile", "Allow Load Local Infile", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "AllowLoadLocalInfile", "", "", "",
				"AllowLocalInfile", "Allow Local Infile", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "AllowLocalInfile", "", "", "",
				"AllowNormalizeBitAsBool", "Allow Normalize Bit As Bool", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "AllowNormalizeBitAsBool", "", "", "",
				"AllowReadOnlyColumnsInUpdate", "Allow Read Only Columns In Update", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "AllowReadOnlyColumnsInUpdate", "", "", "",
				"AppendZeroSuffixToDecimal", "Append Zero Suffix To Decimal", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "AppendZeroSuffixToDecimal", "", "", "",
				"BooleanAsBit", "Boolean As Bit", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "BooleanAsBit", "", "", "",
				"BooleanColumnSize", "Boolean Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "BooleanColumnSize", "", "", "",
				"CacheCommandTimeout", "Cache Command Timeout", "string", "300", "", "", "false", "Caching", "false", "", "50", "40", "", "", "", "CacheCommandTimeout", "", "", "",
				"CacheDbHasPoolingEnabled", "Cache Db Has Pooling Enabled", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "CacheDbHasPoolingEnabled", "", "", "",
				"CacheOptions", "Cache Options", "string", "", "", "", "false", "Caching", "false", "", "53", "40", "", "", "", "CacheOptions", "", "", "",
				"CacheSchema", "Cache Schema", "string", "", "", "", "false", "Caching", "false", "", "25", "40", "", "", "", "CacheSchema", "", "", "",
				"CacheStatusConnection", "Cache Status Connection", "string", "", "", "", "false", "Caching", "false", "", "54", "40", "", "", "", "CacheStatusConnection", "", "", "",
				"CacheStatusProvider", "Cache Status Provider", "string", "", "", "", "false", "Caching", "false", "", "55", "40", "", "", "", "CacheStatusProvider", "", "", "",
				"CacheTransactionSize", "Cache Transaction Size", "string", "", "", "", "false", "Caching", "false", "", "56", "40", "", "", "", "CacheTransactionSize", "", "", "",
				"Charset", "Charset", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Charset", "", "", "",
				"CheckPromptMode", "Check Prompt Mode", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "CheckPromptMode", "", "", "",
				"Class", "Class", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Class", "", "", "",
				"ClientCulture", "Client Culture", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ClientCulture", "", "", "",
				"ConnectTimeout", "Connect Timeout", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ConnectTimeout", "", "", "",
				"ContentBidiFormatStr", "Content Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ContentBidiFormatStr", "", "", "",
				"ConvertDatetimeToGMT", "Convert Datetime To GMT", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ConvertDatetimeToGMT", "", "", "",
				"Culture", "Culture", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Culture", "", "", "",
				"CustomizedDefaultCatalogName", "Customized Default Catalog Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultCatalogName", "", "", "",
				"CustomizedDefaultSchemaName", "Customized Default Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedDefaultSchemaName", "", "", "",
				"CustomizedLog", "Customized Log", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "CustomizedLog", "", "", "",
				"Database", "Database", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Database", "", "", "",
				"DateStringFormat", "Date String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DateStringFormat", "", "", "",
				"DateTimeStringFormat", "Date Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DateTimeStringFormat", "", "", "",
				"DbTable", "Db Table", "string", "", "", "", "false", "Spark", "false", "", "1", "51", "", "", "", "DbTable", "", "", "",
				"DefaultBinarySize", "Default Binary Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultBinarySize", "", "", "",
				"DefaultColumnSize", "Default Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultColumnSize", "", "", "",
				"DefaultDecimalPrecision", "Default Decimal Precision", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultDecimalPrecision", "", "", "",
				"DefaultDecimalScale", "Default Decimal Scale", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultDecimalScale", "", "", "",
				"DefaultLongVarcharColumnSize", "Default Long Varchar Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultLongVarcharColumnSize", "", "", "",
				"DefaultTimestampScale", "Default Timestamp Scale", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DefaultTimestampScale", "", "", "",
				"DisableTelemetry", "Disable Telemetry", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DisableTelemetry", "", "", "",
				"Driver", "Driver", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Driver", "", "", "",
				"DriverConfigOnly", "Driver Config Only", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "DriverConfigOnly", "", "", "",
				"EmptyDateValue", "Empty Date Value", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EmptyDateValue", "", "", "",
				"EnabledScriptTypes", "Enabled Script Types", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "EnabledScriptTypes", "", "", "",
				"EnableExecSpSchemaOnlyQuery", "Enable Exec Sp Schema Only Query", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableExecSpSchemaOnlyQuery", "", "", "",
				"EnableLooseCriteriaEvaluation", "Enable Loose Criteria Evaluation", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableLooseCriteriaEvaluation", "", "", "",
				"EnableMultipeSyncs", "Enable Multipe Syncs", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnableMultipeSyncs", "", "", "",
				"EnablePowerBICriteriaModifier", "Enable Power BI Criteria Modifier", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "EnablePowerBICriteriaModifier", "", "", "",
				"EncAlgo", "Enc Algo", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncAlgo", "", "", "",
				"EncIV", "Enc IV", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncIV", "", "", "",
				"EncKey", "Enc Key", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncKey", "", "", "",
				"EncKeyLen", "Enc Key Len", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "EncKeyLen", "", "", "",
				"ExcludeEmbeddedSchemas", "Exclude Embedded Schemas", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ExcludeEmbeddedSchemas", "", "", "",
				"ExecuteStoredProcForSchema", "Execute Stored Proc For Schema", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "ExecuteStoredProcForSchema", "", "", "",
				"FetchSize", "Fetch Size", "int", "", "", "", "false", "Spark", "false", "", "3", "51", "", "", "", "FetchSize", "", "", "",
				"HideConnectionStringInLog", "Hide Connection String In Log", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideConnectionStringInLog", "", "", "",
				"HideCustomerDataInExceptions", "Hide Customer Data In Exceptions", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "HideCustomerDataInExceptions", "", "", "",
				"HideProperties", "Hide Properties", "string", "", "", "", "false", "", "false", "", "", "99", "", "", "", "HideProperties", "", "", "",
				"IdentifierQuoteString", "Identifier Quote String", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IdentifierQuoteString", "", "", "",
				"IgnoreTypeErrors", "Ignore Type Errors", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IgnoreTypeErrors", "", "", "",
				"IgnoreTypes", "Ignore Types", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IgnoreTypes", "", "", "",
				"IncludeSynonyms", "Include Synonyms", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "IncludeSynonyms", "", "", "",
				"InvariantDecimalString", "Invariant Decimal String", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "InvariantDecimalString", "", "", "",
				"Jar", "Jar", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Jar", "", "", "",
				"JavaTrustStorePassword", "Java Trust Store Password", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStorePassword", "", "", "",
				"JavaTrustStorePath", "Java Trust Store Path", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStorePath", "", "", "",
				"JavaTrustStoreProvider", "Java Trust Store Provider", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStoreProvider", "", "", "",
				"JavaTrustStoreType", "Java Trust Store Type", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JavaTrustStoreType", "", "", "",
				"JdbcDriverClassName", "Jdbc Driver Class Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JdbcDriverClassName", "", "", "",
				"JdbcURL", "Jdbc URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "JdbcURL", "", "", "",
				"LogPrefix", "Log Prefix", "string", "", "", "", "false", "Logging", "false", "", "20", "30", "", "", "", "LogPrefix", "", "", "",
				"MaxBinarySize", "Max Binary Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxBinarySize", "", "", "",
				"MaxKeyColumnSize", "Max Key Column Size", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxKeyColumnSize", "", "", "",
				"MaxPrecision", "Max Precision", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MaxPrecision", "", "", "",
				"MaxThreads", "Max Threads", "string", "5", "", "", "false", "", "false", "", "", "", "", "", "", "MaxThreads", "", "", "",
				"MetadataBidiFormatStr", "Metadata Bidi Format Str", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "MetadataBidiFormatStr", "", "", "",
				"MinimumDateTime", "Minimum Date Time", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "MinimumDateTime", "", "", "",
				"OAuthEncryptKey", "OAuth Encrypt Key", "string", "", "", "", "false", "OAuth", "false", "SENSITIVE", "60", "10", "", "", "", "OAuthEncryptKey", "", "", "",
				"OdaDriverClass", "Oda Driver Class", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaDriverClass", "", "", "",
				"OdaJndiName", "Oda Jndi Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaJndiName", "", "", "",
				"OdaPassword", "Oda Password", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "OdaPassword", "", "", "",
				"OdaPropertyConfigId", "Oda Property Config Id", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaPropertyConfigId", "", "", "",
				"OdaURL", "Oda URL", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaURL", "", "", "",
				"OdaUser", "Oda User", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "OdaUser", "", "", "",
				"OEMKey", "OEM Key", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "", "OEMKey", "", "", "",
				"Password", "Password", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "Password", "", "", "",
				"PLI", "PLI", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "", "PLI", "", "", "",
				"PreferredDateFormats", "Preferred Date Formats", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "PreferredDateFormats", "", "", "",
				"PreferredTimeFormats", "Preferred Time Formats", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "PreferredTimeFormats", "", "", "",
				"PreloadDataLocation", "Preload Data Location", "string", "", "", "", "false", "", "false", "", "", "", "", "", "FILESELECTOR", "PreloadDataLocation", "", "", "",
				"Prompt", "Prompt", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Prompt", "", "", "",
				"ProviderPermissions", "Provider Permissions", "string", "All", "", "", "false", "", "false", "", "", "", "", "", "", "ProviderPermissions", "", "", "",
				"PWD", "PWD", "string", "", "", "", "false", "", "false", "PASSWORD", "", "", "", "", "", "PWD", "", "", "",
				"Query", "Query", "string", "", "", "", "false", "Spark", "false", "", "2", "51", "", "", "", "Query", "", "", "",
				"QueryCache", "Query Cache", "string", "", "", "", "false", "Caching", "false", "", "57", "40", "", "", "", "QueryCache", "", "", "",
				"Readonly", "Readonly", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "Readonly", "", "", "",
				"RemarksReporting", "Remarks Reporting", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "RemarksReporting", "", "", "",
				"ReplaceInvalidDatesWithNull", "Replace Invalid Dates With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidDatesWithNull", "", "", "",
				"ReplaceInvalidTypesWithNull", "Replace Invalid Types With Null", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "ReplaceInvalidTypesWithNull", "", "", "",
				"ReplicateIgnoreDeletedErrors", "Replicate Ignore Deleted Errors", "bool", "false", "", "", "false", "Caching", "false", "", "58", "40", "", "", "", "ReplicateIgnoreDeletedErrors", "", "", "",
				"ReplicateInterval", "Replicate Interval", "string", "", "", "", "false", "Caching", "false", "", "59", "40", "", "", "", "ReplicateInterval", "", "", "",
				"ReplicateStartDate", "Replicate Start Date", "string", "", "", "", "false", "Caching", "false", "", "60", "40", "", "", "", "ReplicateStartDate", "", "", "",
				"ReportMetadataExceptions", "Report Metadata Exceptions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ReportMetadataExceptions", "", "", "",
				"ReturnCatalog", "Return Catalog", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnCatalog", "", "", "",
				"ReturnSchema", "Return Schema", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnSchema", "", "", "",
				"ReturnViewsAsTables", "Return Views As Tables", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "ReturnViewsAsTables", "", "", "",
				"SchemaCacheDuration", "Schema Cache Duration", "string", "3600", "", "", "false", "", "false", "", "", "", "", "", "", "SchemaCacheDuration", "", "", "",
				"Scope", "Scope", "string", "", "", "", "false", "OAuth", "false", "", "16", "10", "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert", "", "", "Scope", "", "", "",
				"SelectMethod", "Select Method", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SelectMethod", "", "", "",
				"SetBigStringTryClob", "Set Big String Try Clob", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "SetBigStringTryClob", "", "", "",
				"SQLDBMSName", "SQLDBMS Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "SQLDBMSName", "", "", "",
				"SSLCert", "SSL Cert", "string", "", "", "", "false", "", "false", "SENSITIVE", "", "", "", "", "MULTILINE", "SSLCert", "", "", "",
				"SupportAccessLinkedMode", "Support Access Linked Mode", "bool", "True", "", "", "false", "", "false", "", "", "", "", "", "", "SupportAccessLinkedMode", "", "", "",
				"SupportNativeDataType", "Support Native Data Type", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportNativeDataType", "", "", "",
				"SupportsCatalogsInTableDefinitions", "Supports Catalogs In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsCatalogsInTableDefinitions", "", "", "",
				"SupportsSchemasInTableDefinitions", "Supports Schemas In Table Definitions", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "SupportsSchemasInTableDefinitions", "", "", "",
				"TestPooledConnection", "Test Pooled Connection", "bool", "false", "", "", "false", "", "false", "", "", "99", "", "", "", "TestPooledConnection", "", "", "",
				"ThrowsKeyNotFound", "Throws Key Not Found", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "ThrowsKeyNotFound", "", "", "",
				"TimeStringFormat", "Time String Format", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "TimeStringFormat", "", "", "",
				"TransactionAsBatch", "Transaction As Batch", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "TransactionAsBatch", "", "", "",
				"UID", "UID", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UID", "", "", "",
				"URL", "URL", "string", "", "", "", "false", "Authentication", "false", "", "1", "1", "", "", "", "URL", "", "", "",
				"UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseCacheInAccessLinkedMode", "", "", "",
				"UseColumnLabelAsColumnName", "Use Column Label As Column Name", "bool", "false", "", "", "false", "", "false", "", "", "", "", "", "", "UseColumnLabelAsColumnName", "", "", "",
				"UseDefaultDimensions", "Use Default Dimensions", "bool", "True", "", "", "false", "", "false", "", "", "99", "", "", "", "UseDefaultDimensions", "", "", "",
				"UseDefaultMetrics", "Use Default Metrics", "bool", "True", "", "", "false", "", "false", "", "", "99", "", "", "", "UseDefaultMetrics", "", "", "",
				"UseInternalSecurityAPI", "Use Internal Security API", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UseInternalSecurityAPI", "", "", "",
				"UsePlatformSSLValidator", "Use Platform SSL Validator", "bool", "", "", "", "false", "", "false", "", "", "", "", "", "", "UsePlatformSSLValidator", "", "", "",
				"User", "User", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "User", "", "", "",
				"UserAgent", "User Agent", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserAgent", "", "", "",
				"Username", "Username", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "Username", "", "", "",
				"UserViewsSchemaName", "User Views Schema Name", "string", "", "", "", "false", "", "false", "", "", "", "", "", "", "UserViewsSchemaName", "", "", "",
				"ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "bool", "False", "", "", "false", "", "false", "", "", "", "", "", "", "ValidateStoredProcedureParameters", "", "", "",
				"WebServerTimeout", "Web Server Timeout", "int", "120", "", "", "false", "OAuth", "false", "", "", "", "", "", "", "WebServerTimeout", "", "", ""
			});
            }

            // Every value comes back as text, including numbers such as "600" and "-1", so callers
            // parse them. Bool values appear as "false", "False", "True" or empty, with no single
            // casing. Within a group, slot 11 is shared: it is 25 on each Firewall row and 40 on
            // each Caching row. Slot 10 orders rows within the group, so the Firewall rows run
            // from 1 to 5. A doubled backslash in the source is one backslash in the value. In the
            // OAuthJWTCert row, "\\n" is a backslash followed by n, not a line break.
            return f;
        }

        /// <summary>
        /// Created when the type is initialised. Each object keeps its own cache, so calls through
        /// this shared object build the table on first use and reuse it afterward. A separately
        /// constructed ConnectionPropertyCatalog3 builds its own copy on its first GetNames call.
        /// </summary>
        public static ConnectionPropertyCatalog3 Instance = new ConnectionPropertyCatalog3();
    }
}

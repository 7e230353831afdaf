/*
 * Keeps a fixed table of named settings in inherited typed properties and translates between three
 * spellings of each name: a spaced display form ("Proxy Port"), a compact form ("ProxyPort") and a
 * lower-case compact form ("proxyport"). Run loads every default, the display-name matcher
 * restores a single default, GetNames lists the display names, and GetValue turns compact or
 * spaced input into the display name. TryGetValue and TrySetValue read and write the properties by
 * lower-case name, converting input to string, bool or int. Attach checks a ColumnIndex for each
 * compact name and, where that check fails, hands the current value as text to Y.
 */
using System;
using System.Collections.Generic;
namespace DataAccess {
    /// <summary>
    /// Declares no fields of its own; every value lives in properties that come from SyncStore, and
    /// every method below overrides a SyncStore member. Each of the 71 settings appears once in
    /// Run, the display-name matcher, GetNames, Remove, TryGetValue, TrySetValue, GetValue and
    /// Attach, in the same order in each. Adding or renaming a setting therefore means editing all
    /// eight in step, with the right spelling form for each method.
    /// </summary>
    internal sealed class GoogleAnalyticsSettings2 : SyncStore {
        /// <summary>
        /// Assigns the default of every setting and overwrites anything TrySetValue stored earlier.
        /// The same literals are repeated one for one in the display-name matcher below, so
        /// changing a default here without changing it there would make a single-setting reset
        /// disagree with a full Run.
        /// </summary>
        public override void Run() {
            // Api Version is kept in Title. From here on each line pairs one setting, in GetNames
            // order, with the property that the typed getter and setter also use for it; the
            // property names do not follow the setting names, so look the pairing up rather than
            // reading it from the name.
            Title = "V4";
            Description = "Auto";
            // Auto Cache is a bool held in IsActive; when Attach turns it into text, bool.ToString
            // gives "False" with a capital letter.
            IsActive = false;
            // Batch Size is the int 0 in Priority, while the separate Pool Max Size setting
            // further down lives in the property named Batch; keep the two apart when editing
            // either one.
            Priority = 0;
            Owner = "";
            Region = "";
            // Cache Location starts as a folder path that begins with the %APPDATA% environment
            // variable written literally; nothing in this class expands the variable, so the text
            // is stored, returned and passed to Attach exactly as written.
            Address = "%APPDATA%\\EvdeFen\\GoogleAnalytics Data Provider";
            IsLocked = false;
            Mode = "";
            // Cache Tolerance is the int 600 in Retries; Attach passes it on as the text "600".
            Retries = 600;
            // Connection Life Time is held in the property named Timeout, whereas the setting
            // actually called Timeout is stored in Counter further down; the typed getter and
            // setter follow this same pairing.
            Timeout = 0;
            // Default Filter in Host starts as a filter expression kept as plain text; nothing
            // here parses it, and TrySetValue replaces it with whatever text it is given.
            Host = "EndDate='Today'";
            Account = "";
            Attempts = 0;
            Password = "";
            // Firewall Type in Endpoint starts as the text "NONE"; like the other string settings
            // it is stored through Convert.ToString and is not compared against a list of allowed
            // values in this class.
            Endpoint = "NONE";
            Scope = "";
            IsEnabled = false;
            IsVisible = true;
            // Initiate OAuth is text in Culture rather than a bool, so TrySetValue stores it
            // through Convert.ToString; passing the bool true would store "True", not switch
            // anything on here.
            Culture = "OFF";
            // Location starts as a Schema subfolder of the Cache Location folder, and OAuth
            // Settings Location below names a file in that same folder; moving the base folder
            // means editing all three literals here and again in the display-name matcher.
            Label = "%APPDATA%\\EvdeFen\\GoogleAnalytics Data Provider\\Schema";
            Note = "";
            Version = "";
            // Max Log File Count is the int -1 in Revision, and Max Rows two lines below is also
            // -1, in Weight; both go through Convert.ToInt32 when set and come out of Attach as
            // "-1".
            Revision = -1;
            // Max Log File Size is held as text with a unit suffix in Category, so it is never
            // converted to a number here; setting it to the int 200 stores "200" with no unit.
            Category = "100MB";
            Weight = -1;
            Reference = "";
            Route = "";
            Checksum = "";
            Signature = "";
            Comment = "";
            Tag = "";
            // OAuth JWT Cert Subject starts as "*" in Alias, one of the few OAuth string settings
            // here with a non-empty default.
            Alias = "*";
            // OAuth JWT Cert Type starts as "USER" in Locale; the property only carries this
            // setting's text in this class.
            Locale = "USER";
            Format = "";
            Encoding = "";
            Prefix = "";
            // OAuth Settings Location starts as a file path inside the same unexpanded %APPDATA%
            // folder as Cache Location, held in Suffix.
            Suffix = "%APPDATA%\\EvdeFen\\GoogleAnalytics Data Provider\\OAuthSettings.txt";
            Header = "";
            Footer = "";
            IsDefault = false;
            Template = "";
            // Pagesize is the int 10000 in Limit; the pool settings that follow use Offset for
            // idle timeout (60), Batch for max size (100), Depth for min size (1) and Interval for
            // wait time (60).
            Limit = 10000;
            Offset = 60;
            Batch = 100;
            Depth = 1;
            Interval = 60;
            Filter = "";
            Pattern = "";
            // Proxy Auth Scheme is the text "BASIC" in Query, and Proxy Auto Detect on the next
            // line is the bool true in IsReadOnly.
            Query = "BASIC";
            IsReadOnly = true;
            Token = "";
            Secret = "";
            // Proxy Port is the int 80 in Window; Proxy SSL Type two lines below is the text
            // "AUTO" in Target.
            Window = 80;
            Source = "";
            Target = "AUTO";
            Payload = "";
            Context = "";
            // Report Type starts as "RealtimeReports" in Tenant, and Sampling Level two lines
            // below as "DEFAULT" in Destination.
            Tenant = "RealtimeReports";
            Origin = "";
            Destination = "DEFAULT";
            // Schema is the text "GoogleAnalytics4" in Channel; it is a separate setting from
            // Location, which holds a folder path in Label.
            Channel = "GoogleAnalytics4";
            Handle = "";
            // Support Enhanced SQL is the bool true in IsConnected; in this class that property
            // holds only this setting's value.
            IsConnected = true;
            Session = "";
            // The setting named Timeout is the int 60 in Counter, not in the Timeout property,
            // which carries Connection Life Time.
            Counter = 60;
            // Use Connection Pooling is false in IsSynced, and Use Resource Quotas two lines below
            // is false in IsDirty.
            IsSynced = false;
            Cursor = "";
            IsDirty = false;
            // Verbosity is stored as text in Stamp, so TrySetValue given the int 3 stores "3" and
            // TryGetValue later returns a string, not an int.
            Stamp = "1";
            Marker = "";
        }
        /// <summary>
        /// Matches f against the spaced display names and, on a match, restores that one setting to
        /// the value Run gives it and returns true; an unknown name returns false and changes
        /// nothing. Example: after TrySetValue("proxyport", 8080), calling this with "Proxy Port"
        /// puts Window back to 80. A compact spelling such as "ProxyPort" reaches a branch only if
        /// NameComparer treats it as equal to the spaced literal.
        /// </summary>
        public override bool Contains(string f) {
            // The first branch that compares equal wins; because every literal in this chain
            // differs, the order only decides how many comparisons run, up to 71 for a name that
            // matches nothing.
            if (NameComparer.Compare(f, "Api Version") == 0) {
                Title = "V4";
                return true;
            }
            else if (NameComparer.Compare(f, "Auth Scheme") == 0) {
                Description = "Auto";
                return true;
            }
            else if (NameComparer.Compare(f, "Auto Cache") == 0) {
                IsActive = false;
                return true;
            }
            else if (NameComparer.Compare(f, "Batch Size") == 0) {
                Priority = 0;
                return true;
            }
            else if (NameComparer.Compare(f, "Browsable Schemas") == 0) {
                Owner = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Cache Connection") == 0) {
                Region = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Cache Location") == 0) {
                Address = "%APPDATA%\\EvdeFen\\GoogleAnalytics Data Provider";
                return true;
            }
            else if (NameComparer.Compare(f, "Cache Metadata") == 0) {
                IsLocked = false;
                return true;
            }
            else if (NameComparer.Compare(f, "Cache Provider") == 0) {
                Mode = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Cache Tolerance") == 0) {
                // Puts Retries back to 600, the same value Run assigns; a change to either copy of
                // this default has to be mirrored in the other.
                Retries = 600;
                return true;
            }
            else if (NameComparer.Compare(f, "Connection Life Time") == 0) {
                Timeout = 0;
                return true;
            }
            else if (NameComparer.Compare(f, "Default Filter") == 0) {
                // Restores Host to the same filter expression text Run assigns, discarding any
                // filter set through TrySetValue.
                Host = "EndDate='Today'";
                return true;
            }
            else if (NameComparer.Compare(f, "Firewall Password") == 0) {
                Account = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Firewall Port") == 0) {
                Attempts = 0;
                return true;
            }
            else if (NameComparer.Compare(f, "Firewall Server") == 0) {
                Password = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Firewall Type") == 0) {
                Endpoint = "NONE";
                return true;
            }
            else if (NameComparer.Compare(f, "Firewall User") == 0) {
                Scope = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Ignore Permissions Exception") == 0) {
                IsEnabled = false;
                return true;
            }
            else if (NameComparer.Compare(f, "Include Empty Rows") == 0) {
                IsVisible = true;
                return true;
            }
            else if (NameComparer.Compare(f, "Initiate OAuth") == 0) {
                Culture = "OFF";
                return true;
            }
            else if (NameComparer.Compare(f, "Location") == 0) {
                Label = "%APPDATA%\\EvdeFen\\GoogleAnalytics Data Provider\\Schema";
                return true;
            }
            else if (NameComparer.Compare(f, "Logfile") == 0) {
                Note = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Log Modules") == 0) {
                Version = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Max Log File Count") == 0) {
                Revision = -1;
                return true;
            }
            else if (NameComparer.Compare(f, "Max Log File Size") == 0) {
                Category = "100MB";
                return true;
            }
            else if (NameComparer.Compare(f, "Max Rows") == 0) {
                Weight = -1;
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth Access Token") == 0) {
                Reference = "";
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth Client Id") == 0) {
                Route = "";
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth Client Secret") == 0) {
                Checksum = "";
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth Expires In") == 0) {
                Signature = "";
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth JWT Cert") == 0) {
                Comment = "";
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth JWT Cert Password") == 0) {
                Tag = "";
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth JWT Cert Subject") == 0) {
                Alias = "*";
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth JWT Cert Type") == 0) {
                Locale = "USER";
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth JWT Issuer") == 0) {
                Format = "";
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth JWT Subject") == 0) {
                Encoding = "";
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth Refresh Token") == 0) {
                Prefix = "";
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth Settings Location") == 0) {
                Suffix = "%APPDATA%\\EvdeFen\\GoogleAnalytics Data Provider\\OAuthSettings.txt";
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth Token Timestamp") == 0) {
                Header = "";
                return true;
            }
            else if (NameComparer.Compare(f, "OAuth Verifier") == 0) {
                Footer = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Offline") == 0) {
                // Offline resets the bool IsDefault to false.
                IsDefault = false;
                return true;
            }
            else if (NameComparer.Compare(f, "Other") == 0) {
                Template = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Pagesize") == 0) {
                // Pagesize restores Limit to 10000, independent of the pool sizes that follow.
                Limit = 10000;
                return true;
            }
            else if (NameComparer.Compare(f, "Pool Idle Timeout") == 0) {
                Offset = 60;
                return true;
            }
            else if (NameComparer.Compare(f, "Pool Max Size") == 0) {
                Batch = 100;
                return true;
            }
            else if (NameComparer.Compare(f, "Pool Min Size") == 0) {
                Depth = 1;
                return true;
            }
            else if (NameComparer.Compare(f, "Pool Wait Time") == 0) {
                Interval = 60;
                return true;
            }
            else if (NameComparer.Compare(f, "Profile") == 0) {
                Filter = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Property Id") == 0) {
                Pattern = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Proxy Auth Scheme") == 0) {
                Query = "BASIC";
                return true;
            }
            else if (NameComparer.Compare(f, "Proxy Auto Detect") == 0) {
                IsReadOnly = true;
                return true;
            }
            else if (NameComparer.Compare(f, "Proxy Exceptions") == 0) {
                Token = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Proxy Password") == 0) {
                Secret = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Proxy Port") == 0) {
                Window = 80;
                return true;
            }
            else if (NameComparer.Compare(f, "Proxy Server") == 0) {
                Source = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Proxy SSL Type") == 0) {
                Target = "AUTO";
                return true;
            }
            else if (NameComparer.Compare(f, "Proxy User") == 0) {
                Payload = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Pseudo Columns") == 0) {
                Context = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Report Type") == 0) {
                // Report Type restores Tenant to "RealtimeReports".
                Tenant = "RealtimeReports";
                return true;
            }
            else if (NameComparer.Compare(f, "RTK") == 0) {
                Origin = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Sampling Level") == 0) {
                Destination = "DEFAULT";
                return true;
            }
            else if (NameComparer.Compare(f, "Schema") == 0) {
                Channel = "GoogleAnalytics4";
                return true;
            }
            else if (NameComparer.Compare(f, "SSL Server Cert") == 0) {
                Handle = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Support Enhanced SQL") == 0) {
                IsConnected = true;
                return true;
            }
            else if (NameComparer.Compare(f, "Tables") == 0) {
                Session = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Timeout") == 0) {
                // The Timeout setting resets Counter to 60; the Timeout property is reset only by
                // the Connection Life Time branch.
                Counter = 60;
                return true;
            }
            else if (NameComparer.Compare(f, "Use Connection Pooling") == 0) {
                IsSynced = false;
                return true;
            }
            else if (NameComparer.Compare(f, "User Defined Views") == 0) {
                Cursor = "";
                return true;
            }
            else if (NameComparer.Compare(f, "Use Resource Quotas") == 0) {
                IsDirty = false;
                return true;
            }
            else if (NameComparer.Compare(f, "Verbosity") == 0) {
                Stamp = "1";
                return true;
            }
            else if (NameComparer.Compare(f, "Views") == 0) {
                Marker = "";
                return true;
            }
            // Reached only when no display name matched, so no property has been touched.
            return false;
        }
        /// <summary>
        /// Builds a new list on every call, so a caller can add to or remove from the result
        /// without affecting later calls. It holds the same spaced names the display-name matcher
        /// accepts and GetValue returns, in the same order as Run.
        /// </summary>
        public override List<string> GetNames() { return new List<string> { "Api Version", "Auth Scheme", "Auto Cache", "Batch Size", "Browsable Schemas", "Cache Connection", "Cache Location", "Cache Metadata", "Cache Provider", "Cache Tolerance", "Connection Life Time", "Default Filter", "Firewall Password", "Firewall Port", "Firewall Server", "Firewall Type", "Firewall User", "Ignore Permissions Exception", "Include Empty Rows", "Initiate OAuth", "Location", "Logfile", "Log Modules", "Max Log File Count", "Max Log File Size", "Max Rows", "OAuth Access Token", "OAuth Client Id", "OAuth Client Secret", "OAuth Expires In", "OAuth JWT Cert", "OAuth JWT Cert Password", "OAuth JWT Cert Subject", "OAuth JWT Cert Type", "OAuth JWT Issuer", "OAuth JWT Subject", "OAuth Refresh Token", "OAuth Settings Location", "OAuth Token Timestamp", "OAuth Verifier", "Offline", "Other", "Pagesize", "Pool Idle Timeout", "Pool Max Size", "Pool Min Size", "Pool Wait Time", "Profile", "Property Id", "Proxy Auth Scheme", "Proxy Auto Detect", "Proxy Exceptions", "Proxy Password", "Proxy Port", "Proxy Server", "Proxy SSL Type", "Proxy User", "Pseudo Columns", "Report Type", "RTK", "Sampling Level", "Schema", "SSL Server Cert", "Support Enhanced SQL", "Tables", "Timeout", "Use Connection Pooling", "User Defined Views", "Use Resource Quotas", "Verbosity", "Views" }; }
        /// <summary>
        /// Changes no state; it only reports whether f names a known setting, accepting the compact
        /// or the spaced spelling, and returns false for anything else. Example: "PoolMaxSize" and
        /// "Pool Max Size" both give true, while "Pool Size" gives false.
        /// </summary>
        public override bool Remove(string f) {
            // Each condition tries the compact spelling first and the spaced one second, and
            // either match ends the search with true.
            if (NameComparer.Compare(f, "ApiVersion") == 0 || NameComparer.Compare(f, "Api Version") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "AuthScheme") == 0 || NameComparer.Compare(f, "Auth Scheme") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "AutoCache") == 0 || NameComparer.Compare(f, "Auto Cache") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "BatchSize") == 0 || NameComparer.Compare(f, "Batch Size") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "BrowsableSchemas") == 0 || NameComparer.Compare(f, "Browsable Schemas") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "CacheConnection") == 0 || NameComparer.Compare(f, "Cache Connection") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "CacheLocation") == 0 || NameComparer.Compare(f, "Cache Location") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "CacheMetadata") == 0 || NameComparer.Compare(f, "Cache Metadata") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "CacheProvider") == 0 || NameComparer.Compare(f, "Cache Provider") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "CacheTolerance") == 0 || NameComparer.Compare(f, "Cache Tolerance") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "ConnectionLifeTime") == 0 || NameComparer.Compare(f, "Connection Life Time") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "DefaultFilter") == 0 || NameComparer.Compare(f, "Default Filter") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "FirewallPassword") == 0 || NameComparer.Compare(f, "Firewall Password") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "FirewallPort") == 0 || NameComparer.Compare(f, "Firewall Port") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "FirewallServer") == 0 || NameComparer.Compare(f, "Firewall Server") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "FirewallType") == 0 || NameComparer.Compare(f, "Firewall Type") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "FirewallUser") == 0 || NameComparer.Compare(f, "Firewall User") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "IgnorePermissionsException") == 0 || NameComparer.Compare(f, "Ignore Permissions Exception") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "IncludeEmptyRows") == 0 || NameComparer.Compare(f, "Include Empty Rows") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "InitiateOAuth") == 0 || NameComparer.Compare(f, "Initiate OAuth") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "Location") == 0 || NameComparer.Compare(f, "Location") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "Logfile") == 0 || NameComparer.Compare(f, "Logfile") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "LogModules") == 0 || NameComparer.Compare(f, "Log Modules") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "MaxLogFileCount") == 0 || NameComparer.Compare(f, "Max Log File Count") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "MaxLogFileSize") == 0 || NameComparer.Compare(f, "Max Log File Size") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "MaxRows") == 0 || NameComparer.Compare(f, "Max Rows") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthAccessToken") == 0 || NameComparer.Compare(f, "OAuth Access Token") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthClientId") == 0 || NameComparer.Compare(f, "OAuth Client Id") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthClientSecret") == 0 || NameComparer.Compare(f, "OAuth Client Secret") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthExpiresIn") == 0 || NameComparer.Compare(f, "OAuth Expires In") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthJWTCert") == 0 || NameComparer.Compare(f, "OAuth JWT Cert") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthJWTCertPassword") == 0 || NameComparer.Compare(f, "OAuth JWT Cert Password") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthJWTCertSubject") == 0 || NameComparer.Compare(f, "OAuth JWT Cert Subject") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthJWTCertType") == 0 || NameComparer.Compare(f, "OAuth JWT Cert Type") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthJWTIssuer") == 0 || NameComparer.Compare(f, "OAuth JWT Issuer") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthJWTSubject") == 0 || NameComparer.Compare(f, "OAuth JWT Subject") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthRefreshToken") == 0 || NameComparer.Compare(f, "OAuth Refresh Token") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthSettingsLocation") == 0 || NameComparer.Compare(f, "OAuth Settings Location") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthTokenTimestamp") == 0 || NameComparer.Compare(f, "OAuth Token Timestamp") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "OAuthVerifier") == 0 || NameComparer.Compare(f, "OAuth Verifier") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "Offline") == 0 || NameComparer.Compare(f, "Offline") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "Other") == 0 || NameComparer.Compare(f, "Other") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "Pagesize") == 0 || NameComparer.Compare(f, "Pagesize") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "PoolIdleTimeout") == 0 || NameComparer.Compare(f, "Pool Idle Timeout") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "PoolMaxSize") == 0 || NameComparer.Compare(f, "Pool Max Size") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "PoolMinSize") == 0 || NameComparer.Compare(f, "Pool Min Size") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "PoolWaitTime") == 0 || NameComparer.Compare(f, "Pool Wait Time") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "Profile") == 0 || NameComparer.Compare(f, "Profile") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "PropertyId") == 0 || NameComparer.Compare(f, "Property Id") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "ProxyAuthScheme") == 0 || NameComparer.Compare(f, "Proxy Auth Scheme") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "ProxyAutoDetect") == 0 || NameComparer.Compare(f, "Proxy Auto Detect") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "ProxyExceptions") == 0 || NameComparer.Compare(f, "Proxy Exceptions") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "ProxyPassword") == 0 || NameComparer.Compare(f, "Proxy Password") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "ProxyPort") == 0 || NameComparer.Compare(f, "Proxy Port") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "ProxyServer") == 0 || NameComparer.Compare(f, "Proxy Server") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "ProxySSLType") == 0 || NameComparer.Compare(f, "Proxy SSL Type") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "ProxyUser") == 0 || NameComparer.Compare(f, "Proxy User") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "PseudoColumns") == 0 || NameComparer.Compare(f, "Pseudo Columns") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "ReportType") == 0 || NameComparer.Compare(f, "Report Type") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "RTK") == 0 || NameComparer.Compare(f, "RTK") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "SamplingLevel") == 0 || NameComparer.Compare(f, "Sampling Level") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "Schema") == 0 || NameComparer.Compare(f, "Schema") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "SSLServerCert") == 0 || NameComparer.Compare(f, "SSL Server Cert") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "SupportEnhancedSQL") == 0 || NameComparer.Compare(f, "Support Enhanced SQL") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "Tables") == 0 || NameComparer.Compare(f, "Tables") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "Timeout") == 0 || NameComparer.Compare(f, "Timeout") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "UseConnectionPooling") == 0 || NameComparer.Compare(f, "Use Connection Pooling") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "UserDefinedViews") == 0 || NameComparer.Compare(f, "User Defined Views") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "UseResourceQuotas") == 0 || NameComparer.Compare(f, "Use Resource Quotas") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "Verbosity") == 0 || NameComparer.Compare(f, "Verbosity") == 0) {
                return true;
            }
            else if (NameComparer.Compare(f, "Views") == 0 || NameComparer.Compare(f, "Views") == 0) {
                return true;
            }
            // Reached only when neither spelling matched any setting.
            return false;
        }
        /// <summary>
        /// Looks up a setting by its lower-case compact name and puts the current property value in
        /// k, boxed for bool and int settings, returning true on a match. Example: right after Run,
        /// "cachetolerance" yields the boxed int 600 and "initiateoauth" yields the string "OFF".
        /// </summary>
        public override bool TryGetValue(string f, out object k) {
            // Set before any comparison so that every path, including the false return, leaves the
            // out parameter assigned; an unknown name therefore yields null in k.
            k = null;
            // The literals in this method and in TrySetValue are lower-case compact names; whether
            // a caller's "ApiVersion" or "Api Version" also reaches a branch depends on
            // NameComparer, so GetValue's display names are not assured to work here.
            if (NameComparer.Compare(f, "apiversion") == 0) {
                k = Title;
                return true;
            }
            else if (NameComparer.Compare(f, "authscheme") == 0) {
                k = Description;
                return true;
            }
            else if (NameComparer.Compare(f, "autocache") == 0) {
                // Bool and int properties are boxed into k, so a caller must unbox to the exact
                // type: (bool)k here, and for an int setting (int)k, since unboxing a boxed int as
                // long throws InvalidCastException.
                k = IsActive;
                return true;
            }
            else if (NameComparer.Compare(f, "batchsize") == 0) {
                // Batch Size returns Priority, the boxed int 0 after Run.
                k = Priority;
                return true;
            }
            else if (NameComparer.Compare(f, "browsableschemas") == 0) {
                k = Owner;
                return true;
            }
            else if (NameComparer.Compare(f, "cacheconnection") == 0) {
                k = Region;
                return true;
            }
            else if (NameComparer.Compare(f, "cachelocation") == 0) {
                k = Address;
                return true;
            }
            else if (NameComparer.Compare(f, "cachemetadata") == 0) {
                k = IsLocked;
                return true;
            }
            else if (NameComparer.Compare(f, "cacheprovider") == 0) {
                k = Mode;
                return true;
            }
            else if (NameComparer.Compare(f, "cachetolerance") == 0) {
                // Returns Retries, the boxed int 600 after Run, or whatever TrySetValue converted
                // and stored since.
                k = Retries;
                return true;
            }
            else if (NameComparer.Compare(f, "connectionlifetime") == 0) {
                // Connection Life Time comes from the property named Timeout; the lookup name and
                // the property name differ by design of the pairing above.
                k = Timeout;
                return true;
            }
            else if (NameComparer.Compare(f, "defaultfilter") == 0) {
                k = Host;
                return true;
            }
            else if (NameComparer.Compare(f, "firewallpassword") == 0) {
                k = Account;
                return true;
            }
            else if (NameComparer.Compare(f, "firewallport") == 0) {
                k = Attempts;
                return true;
            }
            else if (NameComparer.Compare(f, "firewallserver") == 0) {
                k = Password;
                return true;
            }
            else if (NameComparer.Compare(f, "firewalltype") == 0) {
                k = Endpoint;
                return true;
            }
            else if (NameComparer.Compare(f, "firewalluser") == 0) {
                k = Scope;
                return true;
            }
            else if (NameComparer.Compare(f, "ignorepermissionsexception") == 0) {
                k = IsEnabled;
                return true;
            }
            else if (NameComparer.Compare(f, "includeemptyrows") == 0) {
                k = IsVisible;
                return true;
            }
            else if (NameComparer.Compare(f, "initiateoauth") == 0) {
                k = Culture;
                return true;
            }
            else if (NameComparer.Compare(f, "location") == 0) {
                // Returns Label, the Schema folder path text with %APPDATA% still unexpanded
                // unless a caller has stored something else.
                k = Label;
                return true;
            }
            else if (NameComparer.Compare(f, "logfile") == 0) {
                k = Note;
                return true;
            }
            else if (NameComparer.Compare(f, "logmodules") == 0) {
                k = Version;
                return true;
            }
            else if (NameComparer.Compare(f, "maxlogfilecount") == 0) {
                k = Revision;
                return true;
            }
            else if (NameComparer.Compare(f, "maxlogfilesize") == 0) {
                k = Category;
                return true;
            }
            else if (NameComparer.Compare(f, "maxrows") == 0) {
                k = Weight;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthaccesstoken") == 0) {
                k = Reference;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthclientid") == 0) {
                k = Route;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthclientsecret") == 0) {
                k = Checksum;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthexpiresin") == 0) {
                k = Signature;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthjwtcert") == 0) {
                k = Comment;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthjwtcertpassword") == 0) {
                k = Tag;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthjwtcertsubject") == 0) {
                k = Alias;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthjwtcerttype") == 0) {
                k = Locale;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthjwtissuer") == 0) {
                k = Format;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthjwtsubject") == 0) {
                k = Encoding;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthrefreshtoken") == 0) {
                k = Prefix;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthsettingslocation") == 0) {
                k = Suffix;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthtokentimestamp") == 0) {
                k = Header;
                return true;
            }
            else if (NameComparer.Compare(f, "oauthverifier") == 0) {
                k = Footer;
                return true;
            }
            else if (NameComparer.Compare(f, "offline") == 0) {
                k = IsDefault;
                return true;
            }
            else if (NameComparer.Compare(f, "other") == 0) {
                k = Template;
                return true;
            }
            else if (NameComparer.Compare(f, "pagesize") == 0) {
                // Pagesize returns Limit as a boxed int, 10000 after Run.
                k = Limit;
                return true;
            }
            else if (NameComparer.Compare(f, "poolidletimeout") == 0) {
                k = Offset;
                return true;
            }
            else if (NameComparer.Compare(f, "poolmaxsize") == 0) {
                k = Batch;
                return true;
            }
            else if (NameComparer.Compare(f, "poolminsize") == 0) {
                k = Depth;
                return true;
            }
            else if (NameComparer.Compare(f, "poolwaittime") == 0) {
                k = Interval;
                return true;
            }
            else if (NameComparer.Compare(f, "profile") == 0) {
                k = Filter;
                return true;
            }
            else if (NameComparer.Compare(f, "propertyid") == 0) {
                k = Pattern;
                return true;
            }
            else if (NameComparer.Compare(f, "proxyauthscheme") == 0) {
                k = Query;
                return true;
            }
            else if (NameComparer.Compare(f, "proxyautodetect") == 0) {
                k = IsReadOnly;
                return true;
            }
            else if (NameComparer.Compare(f, "proxyexceptions") == 0) {
                k = Token;
                return true;
            }
            else if (NameComparer.Compare(f, "proxypassword") == 0) {
                k = Secret;
                return true;
            }
            else if (NameComparer.Compare(f, "proxyport") == 0) {
                k = Window;
                return true;
            }
            else if (NameComparer.Compare(f, "proxyserver") == 0) {
                k = Source;
                return true;
            }
            else if (NameComparer.Compare(f, "proxyssltype") == 0) {
                k = Target;
                return true;
            }
            else if (NameComparer.Compare(f, "proxyuser") == 0) {
                k = Payload;
                return true;
            }
            else if (NameComparer.Compare(f, "pseudocolumns") == 0) {
                k = Context;
                return true;
            }
            else if (NameComparer.Compare(f, "reporttype") == 0) {
                k = Tenant;
                return true;
            }
            else if (NameComparer.Compare(f, "rtk") == 0) {
                k = Origin;
                return true;
            }
            else if (NameComparer.Compare(f, "samplinglevel") == 0) {
                k = Destination;
                return true;
            }
            else if (NameComparer.Compare(f, "schema") == 0) {
                k = Channel;
                return true;
            }
            else if (NameComparer.Compare(f, "sslservercert") == 0) {
                k = Handle;
                return true;
            }
            else if (NameComparer.Compare(f, "supportenhancedsql") == 0) {
                k = IsConnected;
                return true;
            }
            else if (NameComparer.Compare(f, "tables") == 0) {
                k = Session;
                return true;
            }
            else if (NameComparer.Compare(f, "timeout") == 0) {
                // The timeout key returns Counter, the boxed int 60 after Run.
                k = Counter;
                return true;
            }
            else if (NameComparer.Compare(f, "useconnectionpooling") == 0) {
                k = IsSynced;
                return true;
            }
            else if (NameComparer.Compare(f, "userdefinedviews") == 0) {
                k = Cursor;
                return true;
            }
            else if (NameComparer.Compare(f, "useresourcequotas") == 0) {
                k = IsDirty;
                return true;
            }
            else if (NameComparer.Compare(f, "verbosity") == 0) {
                k = Stamp;
                return true;
            }
            else if (NameComparer.Compare(f, "views") == 0) {
                k = Marker;
                return true;
            }
            // No lower-case name matched, so k stays null from the first assignment.
            return false;
        }
        /// <summary>
        /// Stores k into the property paired with the lower-case name f, converting it with
        /// Convert.ToString, Convert.ToBoolean or Convert.ToInt32 to match the property's type, and
        /// returns true. A conversion that throws leaves the method before the assignment, so the
        /// property keeps its previous value and the exception reaches the caller. An unknown name
        /// returns false without converting k.
        /// </summary>
        public override bool TrySetValue(string f, object k) {
            if (NameComparer.Compare(f, "apiversion") == 0) {
                // Convert.ToString turns a null k into String.Empty rather than null, and an int
                // such as 5 into "5".
                Title = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "authscheme") == 0) {
                Description = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "autocache") == 0) {
                // Convert.ToBoolean accepts a bool, a number (0 is false, anything else true) or
                // the text true or false in any letter case; text such as "yes" throws
                // FormatException and IsActive keeps its value.
                IsActive = Convert.ToBoolean(k);
                return true;
            }
            else if (NameComparer.Compare(f, "batchsize") == 0) {
                // Convert.ToInt32 maps null to 0 and parses "250" as 250; a double 2.5 rounds to
                // even, giving 2, text "2.5" throws FormatException, and values outside the int
                // range throw OverflowException.
                Priority = Convert.ToInt32(k);
                return true;
            }
            else if (NameComparer.Compare(f, "browsableschemas") == 0) {
                Owner = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "cacheconnection") == 0) {
                Region = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "cachelocation") == 0) {
                Address = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "cachemetadata") == 0) {
                IsLocked = Convert.ToBoolean(k);
                return true;
            }
            else if (NameComparer.Compare(f, "cacheprovider") == 0) {
                Mode = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "cachetolerance") == 0) {
                Retries = Convert.ToInt32(k);
                return true;
            }
            else if (NameComparer.Compare(f, "connectionlifetime") == 0) {
                // Connection Life Time is converted to int and lands in the property named
                // Timeout, not in Counter.
                Timeout = Convert.ToInt32(k);
                return true;
            }
            else if (NameComparer.Compare(f, "defaultfilter") == 0) {
                Host = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "firewallpassword") == 0) {
                Account = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "firewallport") == 0) {
                Attempts = Convert.ToInt32(k);
                return true;
            }
            else if (NameComparer.Compare(f, "firewallserver") == 0) {
                Password = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "firewalltype") == 0) {
                Endpoint = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "firewalluser") == 0) {
                Scope = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "ignorepermissionsexception") == 0) {
                IsEnabled = Convert.ToBoolean(k);
                return true;
            }
            else if (NameComparer.Compare(f, "includeemptyrows") == 0) {
                IsVisible = Convert.ToBoolean(k);
                return true;
            }
            else if (NameComparer.Compare(f, "initiateoauth") == 0) {
                Culture = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "location") == 0) {
                Label = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "logfile") == 0) {
                Note = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "logmodules") == 0) {
                Version = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "maxlogfilecount") == 0) {
                Revision = Convert.ToInt32(k);
                return true;
            }
            else if (NameComparer.Compare(f, "maxlogfilesize") == 0) {
                // Max Log File Size is kept as text, so any object is accepted here and its string
                // form is stored unchanged, unit or not.
                Category = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "maxrows") == 0) {
                Weight = Convert.ToInt32(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthaccesstoken") == 0) {
                Reference = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthclientid") == 0) {
                Route = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthclientsecret") == 0) {
                Checksum = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthexpiresin") == 0) {
                Signature = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthjwtcert") == 0) {
                Comment = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthjwtcertpassword") == 0) {
                Tag = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthjwtcertsubject") == 0) {
                Alias = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthjwtcerttype") == 0) {
                Locale = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthjwtissuer") == 0) {
                Format = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthjwtsubject") == 0) {
                Encoding = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthrefreshtoken") == 0) {
                Prefix = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthsettingslocation") == 0) {
                Suffix = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthtokentimestamp") == 0) {
                Header = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "oauthverifier") == 0) {
                Footer = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "offline") == 0) {
                IsDefault = Convert.ToBoolean(k);
                return true;
            }
            else if (NameComparer.Compare(f, "other") == 0) {
                Template = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "pagesize") == 0) {
                Limit = Convert.ToInt32(k);
                return true;
            }
            else if (NameComparer.Compare(f, "poolidletimeout") == 0) {
                Offset = Convert.ToInt32(k);
                return true;
            }
            else if (NameComparer.Compare(f, "poolmaxsize") == 0) {
                Batch = Convert.ToInt32(k);
                return true;
            }
            else if (NameComparer.Compare(f, "poolminsize") == 0) {
                Depth = Convert.ToInt32(k);
                return true;
            }
            else if (NameComparer.Compare(f, "poolwaittime") == 0) {
                Interval = Convert.ToInt32(k);
                return true;
            }
            else if (NameComparer.Compare(f, "profile") == 0) {
                Filter = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "propertyid") == 0) {
                Pattern = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "proxyauthscheme") == 0) {
                Query = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "proxyautodetect") == 0) {
                IsReadOnly = Convert.ToBoolean(k);
                return true;
            }
            else if (NameComparer.Compare(f, "proxyexceptions") == 0) {
                Token = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "proxypassword") == 0) {
                Secret = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "proxyport") == 0) {
                // Proxy Port goes through Convert.ToInt32: "8080" stores 8080, while "8080x"
                // throws FormatException and Window keeps its previous value.
                Window = Convert.ToInt32(k);
                return true;
            }
            else if (NameComparer.Compare(f, "proxyserver") == 0) {
                Source = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "proxyssltype") == 0) {
                Target = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "proxyuser") == 0) {
                Payload = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "pseudocolumns") == 0) {
                Context = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "reporttype") == 0) {
                Tenant = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "rtk") == 0) {
                Origin = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "samplinglevel") == 0) {
                Destination = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "schema") == 0) {
                Channel = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "sslservercert") == 0) {
                Handle = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "supportenhancedsql") == 0) {
                IsConnected = Convert.ToBoolean(k);
                return true;
            }
            else if (NameComparer.Compare(f, "tables") == 0) {
                Session = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "timeout") == 0) {
                // The timeout key converts to int and writes Counter, matching the pairing used by
                // Run and TryGetValue.
                Counter = Convert.ToInt32(k);
                return true;
            }
            else if (NameComparer.Compare(f, "useconnectionpooling") == 0) {
                IsSynced = Convert.ToBoolean(k);
                return true;
            }
            else if (NameComparer.Compare(f, "userdefinedviews") == 0) {
                Cursor = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "useresourcequotas") == 0) {
                IsDirty = Convert.ToBoolean(k);
                return true;
            }
            else if (NameComparer.Compare(f, "verbosity") == 0) {
                Stamp = Convert.ToString(k);
                return true;
            }
            else if (NameComparer.Compare(f, "views") == 0) {
                Marker = Convert.ToString(k);
                return true;
            }
            // Nothing matched, so k was never converted and no property changed.
            return false;
        }
        /// <summary>
        /// Turns a compact or spaced setting name into the spaced display name, the form GetNames
        /// lists and the display-name matcher accepts; an unknown name gives an empty string.
        /// Example: "PoolMaxSize" and "Pool Max Size" both give "Pool Max Size".
        /// </summary>
        public override string GetValue(string f) {
            // Each condition tests the compact spelling before the spaced one, as in Remove, and
            // the first setting that matches supplies the returned name.
            if (NameComparer.Compare(f, "ApiVersion") == 0 || NameComparer.Compare(f, "Api Version") == 0) {
                return "Api Version";
            }
            else if (NameComparer.Compare(f, "AuthScheme") == 0 || NameComparer.Compare(f, "Auth Scheme") == 0) {
                return "Auth Scheme";
            }
            else if (NameComparer.Compare(f, "AutoCache") == 0 || NameComparer.Compare(f, "Auto Cache") == 0) {
                return "Auto Cache";
            }
            else if (NameComparer.Compare(f, "BatchSize") == 0 || NameComparer.Compare(f, "Batch Size") == 0) {
                return "Batch Size";
            }
            else if (NameComparer.Compare(f, "BrowsableSchemas") == 0 || NameComparer.Compare(f, "Browsable Schemas") == 0) {
                return "Browsable Schemas";
            }
            else if (NameComparer.Compare(f, "CacheConnection") == 0 || NameComparer.Compare(f, "Cache Connection") == 0) {
                return "Cache Connection";
            }
            else if (NameComparer.Compare(f, "CacheLocation") == 0 || NameComparer.Compare(f, "Cache Location") == 0) {
                return "Cache Location";
            }
            else if (NameComparer.Compare(f, "CacheMetadata") == 0 || NameComparer.Compare(f, "Cache Metadata") == 0) {
                return "Cache Metadata";
            }
            else if (NameComparer.Compare(f, "CacheProvider") == 0 || NameComparer.Compare(f, "Cache Provider") == 0) {
                return "Cache Provider";
            }
            else if (NameComparer.Compare(f, "CacheTolerance") == 0 || NameComparer.Compare(f, "Cache Tolerance") == 0) {
                return "Cache Tolerance";
            }
            else if (NameComparer.Compare(f, "ConnectionLifeTime") == 0 || NameComparer.Compare(f, "Connection Life Time") == 0) {
                return "Connection Life Time";
            }
            else if (NameComparer.Compare(f, "DefaultFilter") == 0 || NameComparer.Compare(f, "Default Filter") == 0) {
                return "Default Filter";
            }
            else if (NameComparer.Compare(f, "FirewallPassword") == 0 || NameComparer.Compare(f, "Firewall Password") == 0) {
                return "Firewall Password";
            }
            else if (NameComparer.Compare(f, "FirewallPort") == 0 || NameComparer.Compare(f, "Firewall Port") == 0) {
                return "Firewall Port";
            }
            else if (NameComparer.Compare(f, "FirewallServer") == 0 || NameComparer.Compare(f, "Firewall Server") == 0) {
                return "Firewall Server";
            }
            else if (NameComparer.Compare(f, "FirewallType") == 0 || NameComparer.Compare(f, "Firewall Type") == 0) {
                return "Firewall Type";
            }
            else if (NameComparer.Compare(f, "FirewallUser") == 0 || NameComparer.Compare(f, "Firewall User") == 0) {
                return "Firewall User";
            }
            else if (NameComparer.Compare(f, "IgnorePermissionsException") == 0 || NameComparer.Compare(f, "Ignore Permissions Exception") == 0) {
                return "Ignore Permissions Exception";
            }
            else if (NameComparer.Compare(f, "IncludeEmptyRows") == 0 || NameComparer.Compare(f, "Include Empty Rows") == 0) {
                return "Include Empty Rows";
            }
            else if (NameComparer.Compare(f, "InitiateOAuth") == 0 || NameComparer.Compare(f, "Initiate OAuth") == 0) {
                return "Initiate OAuth";
            }
            else if (NameComparer.Compare(f, "Location") == 0 || NameComparer.Compare(f, "Location") == 0) {
                return "Location";
            }
            else if (NameComparer.Compare(f, "Logfile") == 0 || NameComparer.Compare(f, "Logfile") == 0) {
                return "Logfile";
            }
            else if (NameComparer.Compare(f, "LogModules") == 0 || NameComparer.Compare(f, "Log Modules") == 0) {
                return "Log Modules";
            }
            else if (NameComparer.Compare(f, "MaxLogFileCount") == 0 || NameComparer.Compare(f, "Max Log File Count") == 0) {
                return "Max Log File Count";
            }
            else if (NameComparer.Compare(f, "MaxLogFileSize") == 0 || NameComparer.Compare(f, "Max Log File Size") == 0) {
                return "Max Log File Size";
            }
            else if (NameComparer.Compare(f, "MaxRows") == 0 || NameComparer.Compare(f, "Max Rows") == 0) {
                return "Max Rows";
            }
            else if (NameComparer.Compare(f, "OAuthAccessToken") == 0 || NameComparer.Compare(f, "OAuth Access Token") == 0) {
                return "OAuth Access Token";
            }
            else if (NameComparer.Compare(f, "OAuthClientId") == 0 || NameComparer.Compare(f, "OAuth Client Id") == 0) {
                return "OAuth Client Id";
            }
            else if (NameComparer.Compare(f, "OAuthClientSecret") == 0 || NameComparer.Compare(f, "OAuth Client Secret") == 0) {
                return "OAuth Client Secret";
            }
            else if (NameComparer.Compare(f, "OAuthExpiresIn") == 0 || NameComparer.Compare(f, "OAuth Expires In") == 0) {
                return "OAuth Expires In";
            }
            else if (NameComparer.Compare(f, "OAuthJWTCert") == 0 || NameComparer.Compare(f, "OAuth JWT Cert") == 0) {
                return "OAuth JWT Cert";
            }
            else if (NameComparer.Compare(f, "OAuthJWTCertPassword") == 0 || NameComparer.Compare(f, "OAuth JWT Cert Password") == 0) {
                return "OAuth JWT Cert Password";
            }
            else if (NameComparer.Compare(f, "OAuthJWTCertSubject") == 0 || NameComparer.Compare(f, "OAuth JWT Cert Subject") == 0) {
                return "OAuth JWT Cert Subject";
            }
            else if (NameComparer.Compare(f, "OAuthJWTCertType") == 0 || NameComparer.Compare(f, "OAuth JWT Cert Type") == 0) {
                return "OAuth JWT Cert Type";
            }
            else if (NameComparer.Compare(f, "OAuthJWTIssuer") == 0 || NameComparer.Compare(f, "OAuth JWT Issuer") == 0) {
                return "OAuth JWT Issuer";
            }
            else if (NameComparer.Compare(f, "OAuthJWTSubject") == 0 || NameComparer.Compare(f, "OAuth JWT Subject") == 0) {
                return "OAuth JWT Subject";
            }
            else if (NameComparer.Compare(f, "OAuthRefreshToken") == 0 || NameComparer.Compare(f, "OAuth Refresh Token") == 0) {
                return "OAuth Refresh Token";
            }
            else if (NameComparer.Compare(f, "OAuthSettingsLocation") == 0 || NameComparer.Compare(f, "OAuth Settings Location") == 0) {
                return "OAuth Settings Location";
            }
            else if (NameComparer.Compare(f, "OAuthTokenTimestamp") == 0 || NameComparer.Compare(f, "OAuth Token Timestamp") == 0) {
                return "OAuth Token Timestamp";
            }
            else if (NameComparer.Compare(f, "OAuthVerifier") == 0 || NameComparer.Compare(f, "OAuth Verifier") == 0) {
                return "OAuth Verifier";
            }
            else if (NameComparer.Compare(f, "Offline") == 0 || NameComparer.Compare(f, "Offline") == 0) {
                return "Offline";
            }
            else if (NameComparer.Compare(f, "Other") == 0 || NameComparer.Compare(f, "Other") == 0) {
                return "Other";
            }
            else if (NameComparer.Compare(f, "Pagesize") == 0 || NameComparer.Compare(f, "Pagesize") == 0) {
                return "Pagesize";
            }
            else if (NameComparer.Compare(f, "PoolIdleTimeout") == 0 || NameComparer.Compare(f, "Pool Idle Timeout") == 0) {
                return "Pool Idle Timeout";
            }
            else if (NameComparer.Compare(f, "PoolMaxSize") == 0 || NameComparer.Compare(f, "Pool Max Size") == 0) {
                return "Pool Max Size";
            }
            else if (NameComparer.Compare(f, "PoolMinSize") == 0 || NameComparer.Compare(f, "Pool Min Size") == 0) {
                return "Pool Min Size";
            }
            else if (NameComparer.Compare(f, "PoolWaitTime") == 0 || NameComparer.Compare(f, "Pool Wait Time") == 0) {
                return "Pool Wait Time";
            }
            else if (NameComparer.Compare(f, "Profile") == 0 || NameComparer.Compare(f, "Profile") == 0) {
                return "Profile";
            }
            else if (NameComparer.Compare(f, "PropertyId") == 0 || NameComparer.Compare(f, "Property Id") == 0) {
                return "Property Id";
            }
            else if (NameComparer.Compare(f, "ProxyAuthScheme") == 0 || NameComparer.Compare(f, "Proxy Auth Scheme") == 0) {
                return "Proxy Auth Scheme";
            }
            else if (NameComparer.Compare(f, "ProxyAutoDetect") == 0 || NameComparer.Compare(f, "Proxy Auto Detect") == 0) {
                return "Proxy Auto Detect";
            }
            else if (NameComparer.Compare(f, "ProxyExceptions") == 0 || NameComparer.Compare(f, "Proxy Exceptions") == 0) {
                return "Proxy Exceptions";
            }
            else if (NameComparer.Compare(f, "ProxyPassword") == 0 || NameComparer.Compare(f, "Proxy Password") == 0) {
                return "Proxy Password";
            }
            else if (NameComparer.Compare(f, "ProxyPort") == 0 || NameComparer.Compare(f, "Proxy Port") == 0) {
                return "Proxy Port";
            }
            else if (NameComparer.Compare(f, "ProxyServer") == 0 || NameComparer.Compare(f, "Proxy Server") == 0) {
                return "Proxy Server";
            }
            else if (NameComparer.Compare(f, "ProxySSLType") == 0 || NameComparer.Compare(f, "Proxy SSL Type") == 0) {
                return "Proxy SSL Type";
            }
            else if (NameComparer.Compare(f, "ProxyUser") == 0 || NameComparer.Compare(f, "Proxy User") == 0) {
                return "Proxy User";
            }
            else if (NameComparer.Compare(f, "PseudoColumns") == 0 || NameComparer.Compare(f, "Pseudo Columns") == 0) {
                return "Pseudo Columns";
            }
            else if (NameComparer.Compare(f, "ReportType") == 0 || NameComparer.Compare(f, "Report Type") == 0) {
                return "Report Type";
            }
            else if (NameComparer.Compare(f, "RTK") == 0 || NameComparer.Compare(f, "RTK") == 0) {
                return "RTK";
            }
            else if (NameComparer.Compare(f, "SamplingLevel") == 0 || NameComparer.Compare(f, "Sampling Level") == 0) {
                return "Sampling Level";
            }
            else if (NameComparer.Compare(f, "Schema") == 0 || NameComparer.Compare(f, "Schema") == 0) {
                return "Schema";
            }
            else if (NameComparer.Compare(f, "SSLServerCert") == 0 || NameComparer.Compare(f, "SSL Server Cert") == 0) {
                return "SSL Server Cert";
            }
            else if (NameComparer.Compare(f, "SupportEnhancedSQL") == 0 || NameComparer.Compare(f, "Support Enhanced SQL") == 0) {
                return "Support Enhanced SQL";
            }
            else if (NameComparer.Compare(f, "Tables") == 0 || NameComparer.Compare(f, "Tables") == 0) {
                return "Tables";
            }
            else if (NameComparer.Compare(f, "Timeout") == 0 || NameComparer.Compare(f, "Timeout") == 0) {
                return "Timeout";
            }
            else if (NameComparer.Compare(f, "UseConnectionPooling") == 0 || NameComparer.Compare(f, "Use Connection Pooling") == 0) {
                return "Use Connection Pooling";
            }
            else if (NameComparer.Compare(f, "UserDefinedViews") == 0 || NameComparer.Compare(f, "User Defined Views") == 0) {
                return "User Defined Views";
            }
            else if (NameComparer.Compare(f, "UseResourceQuotas") == 0 || NameComparer.Compare(f, "Use Resource Quotas") == 0) {
                return "Use Resource Quotas";
            }
            else if (NameComparer.Compare(f, "Verbosity") == 0 || NameComparer.Compare(f, "Verbosity") == 0) {
                return "Verbosity";
            }
            else if (NameComparer.Compare(f, "Views") == 0 || NameComparer.Compare(f, "Views") == 0) {
                return "Views";
            }
            // Returned when neither spelling matched, letting a caller tell an unknown name apart
            // from any known display name, none of which is empty.
            return "";
        }
        /// <summary>
        /// Visits every setting in Run order and, when f's ContainsKey check fails for the key
        /// StringUtil.av makes from the compact name, passes the key StringUtil.aw makes from that
        /// name plus the property's text to f.Y. When the check succeeds no call is made for that
        /// setting, so whatever f already holds there is left to it. Values are rendered with
        /// ToString: bools as "True" or "False", ints in digits such as "600" or "-1", strings
        /// unchanged.
        /// </summary>
        public override void Attach(ColumnIndex f) {
            // The presence test and the call to Y use two different StringUtil members on the same
            // compact name; a new setting needs both calls with the same literal.
            if (!f.ContainsKey(StringUtil.av("ApiVersion"))) {
                // Calling ToString on a string property that is null throws
                // NullReferenceException, which ends the loop of checks here and leaves any
                // settings already passed to Y in f.
                f.Y(StringUtil.aw("ApiVersion"), Title.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("AuthScheme"))) {
                f.Y(StringUtil.aw("AuthScheme"), Description.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("AutoCache"))) {
                // IsActive is false after Run, so the text passed is "False".
                f.Y(StringUtil.aw("AutoCache"), IsActive.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("BatchSize"))) {
                f.Y(StringUtil.aw("BatchSize"), Priority.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("BrowsableSchemas"))) {
                f.Y(StringUtil.aw("BrowsableSchemas"), Owner.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("CacheConnection"))) {
                f.Y(StringUtil.aw("CacheConnection"), Region.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("CacheLocation"))) {
                f.Y(StringUtil.aw("CacheLocation"), Address.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("CacheMetadata"))) {
                f.Y(StringUtil.aw("CacheMetadata"), IsLocked.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("CacheProvider"))) {
                f.Y(StringUtil.aw("CacheProvider"), Mode.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("CacheTolerance"))) {
                // Retries holds 600 after Run, so the text passed is "600".
                f.Y(StringUtil.aw("CacheTolerance"), Retries.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("ConnectionLifeTime"))) {
                // The ConnectionLifeTime key takes the Timeout property, whose value after Run is
                // 0 and is passed as "0".
                f.Y(StringUtil.aw("ConnectionLifeTime"), Timeout.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("DefaultFilter"))) {
                f.Y(StringUtil.aw("DefaultFilter"), Host.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("FirewallPassword"))) {
                f.Y(StringUtil.aw("FirewallPassword"), Account.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("FirewallPort"))) {
                f.Y(StringUtil.aw("FirewallPort"), Attempts.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("FirewallServer"))) {
                f.Y(StringUtil.aw("FirewallServer"), Password.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("FirewallType"))) {
                f.Y(StringUtil.aw("FirewallType"), Endpoint.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("FirewallUser"))) {
                f.Y(StringUtil.aw("FirewallUser"), Scope.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("IgnorePermissionsException"))) {
                f.Y(StringUtil.aw("IgnorePermissionsException"), IsEnabled.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("IncludeEmptyRows"))) {
                f.Y(StringUtil.aw("IncludeEmptyRows"), IsVisible.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("InitiateOAuth"))) {
                f.Y(StringUtil.aw("InitiateOAuth"), Culture.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("Location"))) {
                // The Location text is passed as stored, with %APPDATA% not expanded by this
                // method.
                f.Y(StringUtil.aw("Location"), Label.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("Logfile"))) {
                f.Y(StringUtil.aw("Logfile"), Note.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("LogModules"))) {
                f.Y(StringUtil.aw("LogModules"), Version.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("MaxLogFileCount"))) {
                // Revision holds -1 after Run, so the text passed is "-1".
                f.Y(StringUtil.aw("MaxLogFileCount"), Revision.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("MaxLogFileSize"))) {
                f.Y(StringUtil.aw("MaxLogFileSize"), Category.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("MaxRows"))) {
                f.Y(StringUtil.aw("MaxRows"), Weight.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthAccessToken"))) {
                f.Y(StringUtil.aw("OAuthAccessToken"), Reference.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthClientId"))) {
                f.Y(StringUtil.aw("OAuthClientId"), Route.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthClientSecret"))) {
                f.Y(StringUtil.aw("OAuthClientSecret"), Checksum.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthExpiresIn"))) {
                f.Y(StringUtil.aw("OAuthExpiresIn"), Signature.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthJWTCert"))) {
                f.Y(StringUtil.aw("OAuthJWTCert"), Comment.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthJWTCertPassword"))) {
                f.Y(StringUtil.aw("OAuthJWTCertPassword"), Tag.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthJWTCertSubject"))) {
                f.Y(StringUtil.aw("OAuthJWTCertSubject"), Alias.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthJWTCertType"))) {
                f.Y(StringUtil.aw("OAuthJWTCertType"), Locale.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthJWTIssuer"))) {
                f.Y(StringUtil.aw("OAuthJWTIssuer"), Format.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthJWTSubject"))) {
                f.Y(StringUtil.aw("OAuthJWTSubject"), Encoding.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthRefreshToken"))) {
                f.Y(StringUtil.aw("OAuthRefreshToken"), Prefix.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthSettingsLocation"))) {
                f.Y(StringUtil.aw("OAuthSettingsLocation"), Suffix.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthTokenTimestamp"))) {
                f.Y(StringUtil.aw("OAuthTokenTimestamp"), Header.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("OAuthVerifier"))) {
                f.Y(StringUtil.aw("OAuthVerifier"), Footer.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("Offline"))) {
                f.Y(StringUtil.aw("Offline"), IsDefault.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("Other"))) {
                f.Y(StringUtil.aw("Other"), Template.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("Pagesize"))) {
                // Limit holds 10000 after Run; int.ToString adds no digit grouping, so the text is
                // "10000".
                f.Y(StringUtil.aw("Pagesize"), Limit.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("PoolIdleTimeout"))) {
                f.Y(StringUtil.aw("PoolIdleTimeout"), Offset.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("PoolMaxSize"))) {
                f.Y(StringUtil.aw("PoolMaxSize"), Batch.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("PoolMinSize"))) {
                f.Y(StringUtil.aw("PoolMinSize"), Depth.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("PoolWaitTime"))) {
                f.Y(StringUtil.aw("PoolWaitTime"), Interval.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("Profile"))) {
                f.Y(StringUtil.aw("Profile"), Filter.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("PropertyId"))) {
                f.Y(StringUtil.aw("PropertyId"), Pattern.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("ProxyAuthScheme"))) {
                f.Y(StringUtil.aw("ProxyAuthScheme"), Query.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("ProxyAutoDetect"))) {
                // IsReadOnly is true after Run, so Proxy Auto Detect is passed as "True".
                f.Y(StringUtil.aw("ProxyAutoDetect"), IsReadOnly.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("ProxyExceptions"))) {
                f.Y(StringUtil.aw("ProxyExceptions"), Token.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("ProxyPassword"))) {
                f.Y(StringUtil.aw("ProxyPassword"), Secret.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("ProxyPort"))) {
                f.Y(StringUtil.aw("ProxyPort"), Window.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("ProxyServer"))) {
                f.Y(StringUtil.aw("ProxyServer"), Source.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("ProxySSLType"))) {
                f.Y(StringUtil.aw("ProxySSLType"), Target.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("ProxyUser"))) {
                f.Y(StringUtil.aw("ProxyUser"), Payload.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("PseudoColumns"))) {
                f.Y(StringUtil.aw("PseudoColumns"), Context.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("ReportType"))) {
                f.Y(StringUtil.aw("ReportType"), Tenant.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("RTK"))) {
                f.Y(StringUtil.aw("RTK"), Origin.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("SamplingLevel"))) {
                f.Y(StringUtil.aw("SamplingLevel"), Destination.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("Schema"))) {
                f.Y(StringUtil.aw("Schema"), Channel.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("SSLServerCert"))) {
                f.Y(StringUtil.aw("SSLServerCert"), Handle.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("SupportEnhancedSQL"))) {
                f.Y(StringUtil.aw("SupportEnhancedSQL"), IsConnected.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("Tables"))) {
                f.Y(StringUtil.aw("Tables"), Session.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("Timeout"))) {
                // The Timeout key takes Counter, not the Timeout property, so after Run its text
                // is "60".
                f.Y(StringUtil.aw("Timeout"), Counter.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("UseConnectionPooling"))) {
                f.Y(StringUtil.aw("UseConnectionPooling"), IsSynced.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("UserDefinedViews"))) {
                f.Y(StringUtil.aw("UserDefinedViews"), Cursor.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("UseResourceQuotas"))) {
                f.Y(StringUtil.aw("UseResourceQuotas"), IsDirty.ToString());
            }
            if (!f.ContainsKey(StringUtil.av("Verbosity"))) {
                f.Y(StringUtil.aw("Verbosity"), Stamp.ToString());
            }
            // Views is the last setting checked; after this no further keys are examined.
            if (!f.ContainsKey(StringUtil.av("Views"))) {
                f.Y(StringUtil.aw("Views"), Marker.ToString());
            }
        }
    }
}

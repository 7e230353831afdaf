/*
 * Stores the OData provider's connection settings as 84 typed fields and lets callers reset, list,
 * recognise, read, write and export them by name. Each setting goes by a spaced display name such
 * as "Proxy Port", a compact name such as "ProxyPort" and a lower-case key such as "proxyport".
 * ResetProperty and GetPropertyNames use the spaced form. IsPropertyName and GetCanonicalName
 * accept the spaced or compact form, and TryGetProperty and TrySetProperty compare against the
 * lower-case key. AddMissingValues copies the fields, as text, into an ArgumentList without
 * replacing entries already there.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Net;

namespace ODataProvider {
    sealed partial class ConnectionSettings : SettingsBase {
        /// <summary>
        /// Puts each of the 84 fields back to its starting value. Most text settings become an
        /// empty string, a few get named text such as "None", "AUTO", "CODE" or "2.0", numbers get
        /// fixed literals such as 60, 80 or 1000, and flags get true or false. Every string field
        /// ends up non-null here, which matters because AddMissingValues calls ToString on each
        /// field. Each value must stay equal to the one assigned in the ResetProperty branch for
        /// the same setting, or a full reset and a single-name reset would leave different states.
        /// </summary>
        public override void ResetDefaults()
        {
            // Credential and token fields such as this one start empty. They stay empty until
            // TrySetProperty stores a value for them or until the ArgumentList that
            // AddMissingValues fills is given one by its caller.
            this.authKey = "";
            // "None" is kept with this exact letter case, while Firewall Type below uses "NONE".
            // Code that compares the stored text should use the exact literal assigned here,
            // because ResetProperty restores the same literal.
            this.authScheme = "None";
            this.authToken = "";
            this.azureADTenant = "";
            this.azureResource = "";
            this.azureTenant = "";
            this.browsableSchemas = "";
            // Flag defaults differ from setting to setting. This one starts true while Expand
            // Asterisk starts false. AddMissingValues later writes them out as the text "True" or
            // "False".
            this.continueOnError = true;
            this.cookies = "";
            this.customHeaders = "";
            this.customUrlParams = "";
            // "AUTO" is the default for Data Format, OData Version and Proxy SSL Type alike. Each
            // is a separate field, so changing one through TrySetProperty leaves the other two at
            // "AUTO".
            this.dataFormat = "AUTO";
            this.enableAtomicBatchOperations = true;
            this.expandAsterisk = false;
            this.feedURL = "";
            this.firewallPassword = "";
            // The firewall port starts at 0 while the proxy port starts at 80. Both are plain
            // ints, so TrySetProperty can replace them with any Int32 value.
            this.firewallPort = 0;
            this.firewallServer = "";
            this.firewallType = "NONE";
            this.firewallUser = "";
            this.includeNavigationParentColumns = true;
            this.includeReferenceColumn = false;
            this.initiateOAuth = "OFF";
            this.kerberosKDC = "";
            this.kerberosKeytabFile = "";
            this.kerberosRealm = "";
            this.kerberosServiceKDC = "";
            this.kerberosServiceRealm = "";
            this.kerberosSPN = "";
            this.kerberosTicketCache = "";
            this.location = "";
            this.logModules = "";
            // Max Filter Length and Max Rows both start at -1, while Max Select Length starts at
            // 1000. AddMissingValues writes -1 out as the text "-1", and TrySetProperty turns that
            // text back into -1.
            this.maxFilterLength = -1;
            this.maxRows = -1;
            this.maxSelectLength = 1000;
            this.navigationPropertiesAsViews = true;
            this.oauthAccessToken = "";
            this.oauthAccessTokenSecret = "";
            this.oauthAccessTokenURL = "";
            this.oauthAuthorizationURL = "";
            this.oauthClientId = "";
            this.oauthClientSecret = "";
            // The OAuth string settings that do not start empty are the grant type ("CODE"), the
            // password grant mode ("Post") and the version ("2.0"). Every other OAuth string
            // starts as an empty string.
            this.oauthGrantType = "CODE";
            this.oauthIncludeCallbackURL = true;
            this.oauthParams = "";
            this.oauthPasswordGrantMode = "Post";
            this.oauthRefreshTokenURL = "";
            this.oauthRequestTokenURL = "";
            this.oauthVersion = "2.0";
            this.odataVersion = "AUTO";
            this.other = "";
            // Pagesize starts at 1000, the same number used for Max Select Length. These are two
            // separate fields, so changing one does not change the other.
            this.pagesize = 1000;
            this.password = "";
            this.proxyAuthScheme = "BASIC";
            // Proxy Auto Detect starts true while Proxy Server starts empty. The defaults
            // therefore name no proxy host, and the port 80 assigned just below is kept only as a
            // number.
            this.proxyAutoDetect = true;
            this.proxyExceptions = "";
            this.proxyPassword = "";
            this.proxyPort = 80;
            this.proxyServer = "";
            this.proxySSLType = "AUTO";
            this.proxyUser = "";
            this.pseudoColumns = "";
            this.serverTimeZone = "";
            this.sharePointSSODomain = "";
            this.sharePointUseSSO = false;
            this.sslClientCert = "";
            this.sslClientCertPassword = "";
            // The client certificate subject is the only setting whose default is "*".
            // ResetProperty restores that same single-character text when asked for "SSL Client
            // Cert Subject".
            this.sslClientCertSubject = "*";
            this.sslClientCertType = "USER";
            this.sslServerCert = "";
            this.storedProceduresAsViews = true;
            this.supportsExpand = true;
            this.supportsFilter = true;
            this.supportsFormulas = false;
            this.tables = "";
            // Timeout is an int starting at 60. No unit is attached to it anywhere in these
            // methods; it is stored, read and exported as a bare number.
            this.timeout = 60;
            this.url = "";
            this.useClientSidePaging = false;
            this.useEtags = true;
            this.useIdURL = false;
            this.user = "";
            this.userDefinedViews = "";
            this.useSimpleNames = false;
            // Views is the last assignment, in the same position it takes in every other method.
            // Keeping that order makes it easier to confirm that all seven methods cover the same
            // 84 settings.
            this.views = "";
        }

        /// <summary>
        /// Resets one setting, given by its spaced display name such as "Proxy Port", to the value
        /// ResetDefaults gives it, and returns true. Names are tested only against the spaced form.
        /// A caller holding the compact form "ProxyPort" can map it through GetCanonicalName first.
        /// A name matching no branch changes nothing and returns false.
        /// </summary>
        public override bool ResetProperty(string a)
        {
            // Every branch has the same shape: compare, assign the default, return at once. A call
            // therefore changes at most one field, and any branches after the match are never
            // evaluated.
            if (TextComparer.Compare(a, "Auth Key") == 0) {
                this.authKey = "";
                return true;
            }
            // The default restored here is the mixed-case text "None", matching ResetDefaults
            // letter for letter.
            if (TextComparer.Compare(a, "Auth Scheme") == 0) {
                this.authScheme = "None";
                return true;
            }
            if (TextComparer.Compare(a, "Auth Token") == 0) {
                this.authToken = "";
                return true;
            }
            if (TextComparer.Compare(a, "Azure AD Tenant") == 0) {
                this.azureADTenant = "";
                return true;
            }
            if (TextComparer.Compare(a, "Azure Resource") == 0) {
                this.azureResource = "";
                return true;
            }
            if (TextComparer.Compare(a, "Azure Tenant") == 0) {
                this.azureTenant = "";
                return true;
            }
            if (TextComparer.Compare(a, "Browsable Schemas") == 0) {
                this.browsableSchemas = "";
                return true;
            }
            if (TextComparer.Compare(a, "Continue On Error") == 0) {
                this.continueOnError = true;
                return true;
            }
            if (TextComparer.Compare(a, "Cookies") == 0) {
                this.cookies = "";
                return true;
            }
            if (TextComparer.Compare(a, "Custom Headers") == 0) {
                this.customHeaders = "";
                return true;
            }
            if (TextComparer.Compare(a, "Custom Url Params") == 0) {
                this.customUrlParams = "";
                return true;
            }
            if (TextComparer.Compare(a, "Data Format") == 0) {
                this.dataFormat = "AUTO";
                return true;
            }
            if (TextComparer.Compare(a, "Enable Atomic Batch Operations") == 0) {
                this.enableAtomicBatchOperations = true;
                return true;
            }
            if (TextComparer.Compare(a, "Expand Asterisk") == 0) {
                this.expandAsterisk = false;
                return true;
            }
            if (TextComparer.Compare(a, "Feed URL") == 0) {
                this.feedURL = "";
                return true;
            }
            if (TextComparer.Compare(a, "Firewall Password") == 0) {
                this.firewallPassword = "";
                return true;
            }
            // Numeric settings are reset to the same literal that ResetDefaults uses, here 0. A
            // port set earlier to 8080 through TrySetProperty becomes 0 again after this call.
            if (TextComparer.Compare(a, "Firewall Port") == 0) {
                this.firewallPort = 0;
                return true;
            }
            if (TextComparer.Compare(a, "Firewall Server") == 0) {
                this.firewallServer = "";
                return true;
            }
            // Firewall Type resets to the upper-case "NONE", not the "None" used for Auth Scheme.
            // The two literals differ, and each must match its ResetDefaults counterpart.
            if (TextComparer.Compare(a, "Firewall Type") == 0) {
                this.firewallType = "NONE";
                return true;
            }
            if (TextComparer.Compare(a, "Firewall User") == 0) {
                this.firewallUser = "";
                return true;
            }
            if (TextComparer.Compare(a, "Include Navigation Parent Columns") == 0) {
                this.includeNavigationParentColumns = true;
                return true;
            }
            if (TextComparer.Compare(a, "Include Reference Column") == 0) {
                this.includeReferenceColumn = false;
                return true;
            }
            if (TextComparer.Compare(a, "Initiate OAuth") == 0) {
                this.initiateOAuth = "OFF";
                return true;
            }
            if (TextComparer.Compare(a, "Kerberos KDC") == 0) {
                this.kerberosKDC = "";
                return true;
            }
            if (TextComparer.Compare(a, "Kerberos Keytab File") == 0) {
                this.kerberosKeytabFile = "";
                return true;
            }
            if (TextComparer.Compare(a, "Kerberos Realm") == 0) {
                this.kerberosRealm = "";
                return true;
            }
            if (TextComparer.Compare(a, "Kerberos Service KDC") == 0) {
                this.kerberosServiceKDC = "";
                return true;
            }
            if (TextComparer.Compare(a, "Kerberos Service Realm") == 0) {
                this.kerberosServiceRealm = "";
                return true;
            }
            if (TextComparer.Compare(a, "Kerberos SPN") == 0) {
                this.kerberosSPN = "";
                return true;
            }
            if (TextComparer.Compare(a, "Kerberos Ticket Cache") == 0) {
                this.kerberosTicketCache = "";
                return true;
            }
            if (TextComparer.Compare(a, "Location") == 0) {
                this.location = "";
                return true;
            }
            if (TextComparer.Compare(a, "Log Modules") == 0) {
                this.logModules = "";
                return true;
            }
            // Both Max Filter Length and Max Rows go back to -1 here. Max Select Length, two
            // branches below, goes back to 1000 instead.
            if (TextComparer.Compare(a, "Max Filter Length") == 0) {
                this.maxFilterLength = -1;
                return true;
            }
            if (TextComparer.Compare(a, "Max Rows") == 0) {
                this.maxRows = -1;
                return true;
            }
            if (TextComparer.Compare(a, "Max Select Length") == 0) {
                this.maxSelectLength = 1000;
                return true;
            }
            if (TextComparer.Compare(a, "Navigation Properties As Views") == 0) {
                this.navigationPropertiesAsViews = true;
                return true;
            }
            if (TextComparer.Compare(a, "OAuth Access Token") == 0) {
                this.oauthAccessToken = "";
                return true;
            }
            if (TextComparer.Compare(a, "OAuth Access Token Secret") == 0) {
                this.oauthAccessTokenSecret = "";
                return true;
            }
            if (TextComparer.Compare(a, "OAuth Access Token URL") == 0) {
                this.oauthAccessTokenURL = "";
                return true;
            }
            if (TextComparer.Compare(a, "OAuth Authorization URL") == 0) {
                this.oauthAuthorizationURL = "";
                return true;
            }
            if (TextComparer.Compare(a, "OAuth Client Id") == 0) {
                this.oauthClientId = "";
                return true;
            }
            if (TextComparer.Compare(a, "OAuth Client Secret") == 0) {
                this.oauthClientSecret = "";
                return true;
            }
            if (TextComparer.Compare(a, "OAuth Grant Type") == 0) {
                this.oauthGrantType = "CODE";
                return true;
            }
            if (TextComparer.Compare(a, "OAuth Include Callback URL") == 0) {
                this.oauthIncludeCallbackURL = true;
                return true;
            }
            if (TextComparer.Compare(a, "OAuth Params") == 0) {
                this.oauthParams = "";
                return true;
            }
            if (TextComparer.Compare(a, "OAuth Password Grant Mode") == 0) {
                this.oauthPasswordGrantMode = "Post";
                return true;
            }
            if (TextComparer.Compare(a, "OAuth Refresh Token URL") == 0) {
                this.oauthRefreshTokenURL = "";
                return true;
            }
            if (TextComparer.Compare(a, "OAuth Request Token URL") == 0) {
                this.oauthRequestTokenURL = "";
                return true;
            }
            if (TextComparer.Compare(a, "OAuth Version") == 0) {
                this.oauthVersion = "2.0";
                return true;
            }
            if (TextComparer.Compare(a, "OData Version") == 0) {
                this.odataVersion = "AUTO";
                return true;
            }
            if (TextComparer.Compare(a, "Other") == 0) {
                this.other = "";
                return true;
            }
            // The display name here is the single word "Pagesize". A caller passing "Page Size"
            // reaches this branch only if TextComparer.Compare treats the two as equal.
            if (TextComparer.Compare(a, "Pagesize") == 0) {
                this.pagesize = 1000;
                return true;
            }
            if (TextComparer.Compare(a, "Password") == 0) {
                this.password = "";
                return true;
            }
            if (TextComparer.Compare(a, "Proxy Auth Scheme") == 0) {
                this.proxyAuthScheme = "BASIC";
                return true;
            }
            if (TextComparer.Compare(a, "Proxy Auto Detect") == 0) {
                this.proxyAutoDetect = true;
                return true;
            }
            if (TextComparer.Compare(a, "Proxy Exceptions") == 0) {
                this.proxyExceptions = "";
                return true;
            }
            if (TextComparer.Compare(a, "Proxy Password") == 0) {
                this.proxyPassword = "";
                return true;
            }
            if (TextComparer.Compare(a, "Proxy Port") == 0) {
                this.proxyPort = 80;
                return true;
            }
            if (TextComparer.Compare(a, "Proxy Server") == 0) {
                this.proxyServer = "";
                return true;
            }
            if (TextComparer.Compare(a, "Proxy SSL Type") == 0) {
                this.proxySSLType = "AUTO";
                return true;
            }
            if (TextComparer.Compare(a, "Proxy User") == 0) {
                this.proxyUser = "";
                return true;
            }
            if (TextComparer.Compare(a, "Pseudo Columns") == 0) {
                this.pseudoColumns = "";
                return true;
            }
            if (TextComparer.Compare(a, "Server Time Zone") == 0) {
                this.serverTimeZone = "";
                return true;
            }
            // The display name splits "Share Point" into two words, while the lower-case key used
            // by TryGetProperty is "sharepointssodomain". A caller must pass the form each method
            // expects.
            if (TextComparer.Compare(a, "Share Point SSO Domain") == 0) {
                this.sharePointSSODomain = "";
                return true;
            }
            if (TextComparer.Compare(a, "Share Point Use SSO") == 0) {
                this.sharePointUseSSO = false;
                return true;
            }
            if (TextComparer.Compare(a, "SSL Client Cert") == 0) {
                this.sslClientCert = "";
                return true;
            }
            if (TextComparer.Compare(a, "SSL Client Cert Password") == 0) {
                this.sslClientCertPassword = "";
                return true;
            }
            // This is the branch that restores the "*" default for the client certificate subject.
            if (TextComparer.Compare(a, "SSL Client Cert Subject") == 0) {
                this.sslClientCertSubject = "*";
                return true;
            }
            if (TextComparer.Compare(a, "SSL Client Cert Type") == 0) {
                this.sslClientCertType = "USER";
                return true;
            }
            if (TextComparer.Compare(a, "SSL Server Cert") == 0) {
                this.sslServerCert = "";
                return true;
            }
            if (TextComparer.Compare(a, "Stored Procedures As Views") == 0) {
                this.storedProceduresAsViews = true;
                return true;
            }
            if (TextComparer.Compare(a, "Supports Expand") == 0) {
                this.supportsExpand = true;
                return true;
            }
            if (TextComparer.Compare(a, "Supports Filter") == 0) {
                this.supportsFilter = true;
                return true;
            }
            if (TextComparer.Compare(a, "Supports Formulas") == 0) {
                this.supportsFormulas = false;
                return true;
            }
            if (TextComparer.Compare(a, "Tables") == 0) {
                this.tables = "";
                return true;
            }
            // Timeout resets to 60, whatever value TrySetProperty stored before.
            if (TextComparer.Compare(a, "Timeout") == 0) {
                this.timeout = 60;
                return true;
            }
            if (TextComparer.Compare(a, "URL") == 0) {
                this.url = "";
                return true;
            }
            if (TextComparer.Compare(a, "Use Client Side Paging") == 0) {
                this.useClientSidePaging = false;
                return true;
            }
            if (TextComparer.Compare(a, "Use Etags") == 0) {
                this.useEtags = true;
                return true;
            }
            if (TextComparer.Compare(a, "Use Id URL") == 0) {
                this.useIdURL = false;
                return true;
            }
            if (TextComparer.Compare(a, "User") == 0) {
                this.user = "";
                return true;
            }
            if (TextComparer.Compare(a, "User Defined Views") == 0) {
                this.userDefinedViews = "";
                return true;
            }
            if (TextComparer.Compare(a, "Use Simple Names") == 0) {
                this.useSimpleNames = false;
                return true;
            }
            if (TextComparer.Compare(a, "Views") == 0) {
                this.views = "";
                return true;
            }
            // Reached only after every one of the 84 comparisons has failed. In that case no field
            // has changed and the caller gets false.
            return false;
        }

        /// <summary>
        /// Builds a new list of the 84 spaced display names on each call, so a caller can sort or
        /// trim its copy without affecting later calls. These are the same names that ResetProperty
        /// tests and that GetCanonicalName returns. Any entry can be passed straight to
        /// ResetProperty, IsPropertyName or GetCanonicalName.
        /// </summary>
        public override System.Collections.Generic.List<string> GetPropertyNames()
        {
            // The entries follow the order in which the other methods test the settings. Adding a
            // setting means adding it here and to each of the other six methods, with the matching
            // spaced, compact and lower-case forms.
            return new System.Collections.Generic.List<string>()
            {"Auth Key", "Auth Scheme", "Auth Token", "Azure AD Tenant", "Azure Resource", "Azure Tenant", "Browsable Schemas", "Continue On Error", "Cookies", "Custom Headers", "Custom Url Params", "Data Format", "Enable Atomic Batch Operations", "Expand Asterisk", "Feed URL", "Firewall Password", "Firewall Port", "Firewall Server", "Firewall Type", "Firewall User", "Include Navigation Parent Columns", "Include Reference Column", "Initiate OAuth", "Kerberos KDC", "Kerberos Keytab File", "Kerberos Realm", "Kerberos Service KDC", "Kerberos Service Realm", "Kerberos SPN", "Kerberos Ticket Cache", "Location", "Log Modules", "Max Filter Length", "Max Rows", "Max Select Length", "Navigation Properties As Views", "OAuth Access Token", "OAuth Access Token Secret", "OAuth Access Token URL", "OAuth Authorization URL", "OAuth Client Id", "OAuth Client Secret", "OAuth Grant Type", "OAuth Include Callback URL", "OAuth Params", "OAuth Password Grant Mode", "OAuth Refresh Token URL", "OAuth Request Token URL", "OAuth Version", "OData Version", "Other", "Pagesize", "Password", "Proxy Auth Scheme", "Proxy Auto Detect", "Proxy Exceptions", "Proxy Password", "Proxy Port", "Proxy Server", "Proxy SSL Type", "Proxy User", "Pseudo Columns", "Server Time Zone", "Share Point SSO Domain", "Share Point Use SSO", "SSL Client Cert", "SSL Client Cert Password", "SSL Client Cert Subject", "SSL Client Cert Type", "SSL Server Cert", "Stored Procedures As Views", "Supports Expand", "Supports Filter", "Supports Formulas", "Tables", "Timeout", "URL", "Use Client Side Paging", "Use Etags", "Use Id URL", "User", "User Defined Views", "Use Simple Names", "Views"}
            ;
        }

        /// <summary>
        /// Reports whether a names a known setting, accepting the compact form such as "ProxyPort"
        /// or the spaced form "Proxy Port". It tests the same name pairs as GetCanonicalName, so it
        /// returns true exactly when GetCanonicalName returns a non-empty string. On a miss, both
        /// tests in all 84 branches run, which is 168 Compare calls.
        /// </summary>
        public override bool IsPropertyName(string a)
        {
            // The || stops at the first test that succeeds, so a compact-form match skips the
            // spaced comparison. An input such as "Auth Key" costs two calls in this branch.
            if ((TextComparer.Compare(a, "AuthKey") == 0 || TextComparer.Compare(a, "Auth Key") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "AuthScheme") == 0 || TextComparer.Compare(a, "Auth Scheme") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "AuthToken") == 0 || TextComparer.Compare(a, "Auth Token") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "AzureADTenant") == 0 || TextComparer.Compare(a, "Azure AD Tenant") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "AzureResource") == 0 || TextComparer.Compare(a, "Azure Resource") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "AzureTenant") == 0 || TextComparer.Compare(a, "Azure Tenant") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "BrowsableSchemas") == 0 || TextComparer.Compare(a, "Browsable Schemas") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "ContinueOnError") == 0 || TextComparer.Compare(a, "Continue On Error") == 0)) {
                return true;
            }
            // For a one-word setting the compact and spaced forms are the same text, so both sides
            // compare a against "Cookies" and give the same result.
            if ((TextComparer.Compare(a, "Cookies") == 0 || TextComparer.Compare(a, "Cookies") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "CustomHeaders") == 0 || TextComparer.Compare(a, "Custom Headers") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "CustomUrlParams") == 0 || TextComparer.Compare(a, "Custom Url Params") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "DataFormat") == 0 || TextComparer.Compare(a, "Data Format") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "EnableAtomicBatchOperations") == 0 || TextComparer.Compare(a, "Enable Atomic Batch Operations") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "ExpandAsterisk") == 0 || TextComparer.Compare(a, "Expand Asterisk") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "FeedURL") == 0 || TextComparer.Compare(a, "Feed URL") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "FirewallPassword") == 0 || TextComparer.Compare(a, "Firewall Password") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "FirewallPort") == 0 || TextComparer.Compare(a, "Firewall Port") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "FirewallServer") == 0 || TextComparer.Compare(a, "Firewall Server") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "FirewallType") == 0 || TextComparer.Compare(a, "Firewall Type") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "FirewallUser") == 0 || TextComparer.Compare(a, "Firewall User") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "IncludeNavigationParentColumns") == 0 || TextComparer.Compare(a, "Include Navigation Parent Columns") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "IncludeReferenceColumn") == 0 || TextComparer.Compare(a, "Include Reference Column") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "InitiateOAuth") == 0 || TextComparer.Compare(a, "Initiate OAuth") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "KerberosKDC") == 0 || TextComparer.Compare(a, "Kerberos KDC") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "KerberosKeytabFile") == 0 || TextComparer.Compare(a, "Kerberos Keytab File") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "KerberosRealm") == 0 || TextComparer.Compare(a, "Kerberos Realm") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "KerberosServiceKDC") == 0 || TextComparer.Compare(a, "Kerberos Service KDC") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "KerberosServiceRealm") == 0 || TextComparer.Compare(a, "Kerberos Service Realm") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "KerberosSPN") == 0 || TextComparer.Compare(a, "Kerberos SPN") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "KerberosTicketCache") == 0 || TextComparer.Compare(a, "Kerberos Ticket Cache") == 0)) {
                return true;
            }
            // Location is another one-word setting whose two forms coincide. The same applies to
            // Other, Password, Tables, Timeout, URL, User and Views below.
            if ((TextComparer.Compare(a, "Location") == 0 || TextComparer.Compare(a, "Location") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "LogModules") == 0 || TextComparer.Compare(a, "Log Modules") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "MaxFilterLength") == 0 || TextComparer.Compare(a, "Max Filter Length") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "MaxRows") == 0 || TextComparer.Compare(a, "Max Rows") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "MaxSelectLength") == 0 || TextComparer.Compare(a, "Max Select Length") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "NavigationPropertiesAsViews") == 0 || TextComparer.Compare(a, "Navigation Properties As Views") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "OAuthAccessToken") == 0 || TextComparer.Compare(a, "OAuth Access Token") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "OAuthAccessTokenSecret") == 0 || TextComparer.Compare(a, "OAuth Access Token Secret") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "OAuthAccessTokenURL") == 0 || TextComparer.Compare(a, "OAuth Access Token URL") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "OAuthAuthorizationURL") == 0 || TextComparer.Compare(a, "OAuth Authorization URL") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "OAuthClientId") == 0 || TextComparer.Compare(a, "OAuth Client Id") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "OAuthClientSecret") == 0 || TextComparer.Compare(a, "OAuth Client Secret") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "OAuthGrantType") == 0 || TextComparer.Compare(a, "OAuth Grant Type") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "OAuthIncludeCallbackURL") == 0 || TextComparer.Compare(a, "OAuth Include Callback URL") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "OAuthParams") == 0 || TextComparer.Compare(a, "OAuth Params") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "OAuthPasswordGrantMode") == 0 || TextComparer.Compare(a, "OAuth Password Grant Mode") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "OAuthRefreshTokenURL") == 0 || TextComparer.Compare(a, "OAuth Refresh Token URL") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "OAuthRequestTokenURL") == 0 || TextComparer.Compare(a, "OAuth Request Token URL") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "OAuthVersion") == 0 || TextComparer.Compare(a, "OAuth Version") == 0)) {
                return true;
            }
            // "ODataVersion" and "OData Version" both succeed here. The lower-case key
            // "odataversion" used by TryGetProperty matches only if the comparer ignores case.
            if ((TextComparer.Compare(a, "ODataVersion") == 0 || TextComparer.Compare(a, "OData Version") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "Other") == 0 || TextComparer.Compare(a, "Other") == 0)) {
                return true;
            }
            // Pagesize is written as one word in both forms, so its display name in
            // GetPropertyNames is also "Pagesize".
            if ((TextComparer.Compare(a, "Pagesize") == 0 || TextComparer.Compare(a, "Pagesize") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "Password") == 0 || TextComparer.Compare(a, "Password") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "ProxyAuthScheme") == 0 || TextComparer.Compare(a, "Proxy Auth Scheme") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "ProxyAutoDetect") == 0 || TextComparer.Compare(a, "Proxy Auto Detect") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "ProxyExceptions") == 0 || TextComparer.Compare(a, "Proxy Exceptions") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "ProxyPassword") == 0 || TextComparer.Compare(a, "Proxy Password") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "ProxyPort") == 0 || TextComparer.Compare(a, "Proxy Port") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "ProxyServer") == 0 || TextComparer.Compare(a, "Proxy Server") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "ProxySSLType") == 0 || TextComparer.Compare(a, "Proxy SSL Type") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "ProxyUser") == 0 || TextComparer.Compare(a, "Proxy User") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "PseudoColumns") == 0 || TextComparer.Compare(a, "Pseudo Columns") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "ServerTimeZone") == 0 || TextComparer.Compare(a, "Server Time Zone") == 0)) {
                return true;
            }
            // The compact form joins "SharePoint" while the spaced form splits it into "Share
            // Point". Both spellings are listed explicitly because neither can be derived from the
            // other by removing spaces alone.
            if ((TextComparer.Compare(a, "SharePointSSODomain") == 0 || TextComparer.Compare(a, "Share Point SSO Domain") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "SharePointUseSSO") == 0 || TextComparer.Compare(a, "Share Point Use SSO") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "SSLClientCert") == 0 || TextComparer.Compare(a, "SSL Client Cert") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "SSLClientCertPassword") == 0 || TextComparer.Compare(a, "SSL Client Cert Password") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "SSLClientCertSubject") == 0 || TextComparer.Compare(a, "SSL Client Cert Subject") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "SSLClientCertType") == 0 || TextComparer.Compare(a, "SSL Client Cert Type") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "SSLServerCert") == 0 || TextComparer.Compare(a, "SSL Server Cert") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "StoredProceduresAsViews") == 0 || TextComparer.Compare(a, "Stored Procedures As Views") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "SupportsExpand") == 0 || TextComparer.Compare(a, "Supports Expand") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "SupportsFilter") == 0 || TextComparer.Compare(a, "Supports Filter") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "SupportsFormulas") == 0 || TextComparer.Compare(a, "Supports Formulas") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "Tables") == 0 || TextComparer.Compare(a, "Tables") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "Timeout") == 0 || TextComparer.Compare(a, "Timeout") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "URL") == 0 || TextComparer.Compare(a, "URL") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "UseClientSidePaging") == 0 || TextComparer.Compare(a, "Use Client Side Paging") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "UseEtags") == 0 || TextComparer.Compare(a, "Use Etags") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "UseIdURL") == 0 || TextComparer.Compare(a, "Use Id URL") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "User") == 0 || TextComparer.Compare(a, "User") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "UserDefinedViews") == 0 || TextComparer.Compare(a, "User Defined Views") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "UseSimpleNames") == 0 || TextComparer.Compare(a, "Use Simple Names") == 0)) {
                return true;
            }
            if ((TextComparer.Compare(a, "Views") == 0 || TextComparer.Compare(a, "Views") == 0)) {
                return true;
            }
            // Any name outside the 84 settings ends here without touching state, because this
            // method only reads its argument.
            return false;
        }

        /// <summary>
        /// Reads one setting by its lower-case key, such as "proxyport", and returns the field's
        /// current value boxed as object: a string for text settings, a bool for flags and an int
        /// for numbers. It returns true on a match. On a miss it returns false and q stays null.
        /// The key form differs from the spaced form that ResetProperty takes, so a caller moving
        /// between the two must convert the name.
        /// </summary>
        public override bool TryGetProperty(string a, out object q)
        {
            // q is an out parameter and must be assigned on every path. Setting it to null first
            // gives the no-match path its value without a separate assignment before the final
            // return.
            q = null;
            if (TextComparer.Compare(a, "authkey") == 0) {
                q = this.authKey;
                return true;
            }
            if (TextComparer.Compare(a, "authscheme") == 0) {
                q = this.authScheme;
                return true;
            }
            if (TextComparer.Compare(a, "authtoken") == 0) {
                q = this.authToken;
                return true;
            }
            if (TextComparer.Compare(a, "azureadtenant") == 0) {
                q = this.azureADTenant;
                return true;
            }
            if (TextComparer.Compare(a, "azureresource") == 0) {
                q = this.azureResource;
                return true;
            }
            if (TextComparer.Compare(a, "azuretenant") == 0) {
                q = this.azureTenant;
                return true;
            }
            if (TextComparer.Compare(a, "browsableschemas") == 0) {
                q = this.browsableSchemas;
                return true;
            }
            if (TextComparer.Compare(a, "continueonerror") == 0) {
                // A bool is boxed into q here, so callers unbox it with (bool) or use
                // Convert.ToBoolean. Right after ResetDefaults, this returns a boxed true.
                q =  this.continueOnError;
                return true;
            }
            if (TextComparer.Compare(a, "cookies") == 0) {
                q = this.cookies;
                return true;
            }
            if (TextComparer.Compare(a, "customheaders") == 0) {
                q = this.customHeaders;
                return true;
            }
            if (TextComparer.Compare(a, "customurlparams") == 0) {
                q = this.customUrlParams;
                return true;
            }
            if (TextComparer.Compare(a, "dataformat") == 0) {
                q = this.dataFormat;
                return true;
            }
            if (TextComparer.Compare(a, "enableatomicbatchoperations") == 0) {
                q =  this.enableAtomicBatchOperations;
                return true;
            }
            if (TextComparer.Compare(a, "expandasterisk") == 0) {
                q =  this.expandAsterisk;
                return true;
            }
            if (TextComparer.Compare(a, "feedurl") == 0) {
                q = this.feedURL;
                return true;
            }
            if (TextComparer.Compare(a, "firewallpassword") == 0) {
                q = this.firewallPassword;
                return true;
            }
            if (TextComparer.Compare(a, "firewallport") == 0) {
                // The port comes back as a boxed int, 0 after a reset. Unboxing it straight to
                // long would throw InvalidCastException, so callers cast to int first or go
                // through Convert.
                q =  this.firewallPort;
                return true;
            }
            if (TextComparer.Compare(a, "firewallserver") == 0) {
                q = this.firewallServer;
                return true;
            }
            if (TextComparer.Compare(a, "firewalltype") == 0) {
                q = this.firewallType;
                return true;
            }
            if (TextComparer.Compare(a, "firewalluser") == 0) {
                q = this.firewallUser;
                return true;
            }
            if (TextComparer.Compare(a, "includenavigationparentcolumns") == 0) {
                q =  this.includeNavigationParentColumns;
                return true;
            }
            if (TextComparer.Compare(a, "includereferencecolumn") == 0) {
                q =  this.includeReferenceColumn;
                return true;
            }
            if (TextComparer.Compare(a, "initiateoauth") == 0) {
                q = this.initiateOAuth;
                return true;
            }
            if (TextComparer.Compare(a, "kerberoskdc") == 0) {
                q = this.kerberosKDC;
                return true;
            }
            if (TextComparer.Compare(a, "kerberoskeytabfile") == 0) {
                q = this.kerberosKeytabFile;
                return true;
            }
            if (TextComparer.Compare(a, "kerberosrealm") == 0) {
                q = this.kerberosRealm;
                return true;
            }
            if (TextComparer.Compare(a, "kerberosservicekdc") == 0) {
                q = this.kerberosServiceKDC;
                return true;
            }
            if (TextComparer.Compare(a, "kerberosservicerealm") == 0) {
                q = this.kerberosServiceRealm;
                return true;
            }
            if (TextComparer.Compare(a, "kerberosspn") == 0) {
                q = this.kerberosSPN;
                return true;
            }
            if (TextComparer.Compare(a, "kerberosticketcache") == 0) {
                q = this.kerberosTicketCache;
                return true;
            }
            if (TextComparer.Compare(a, "location") == 0) {
                q = this.location;
                return true;
            }
            if (TextComparer.Compare(a, "logmodules") == 0) {
                q = this.logModules;
                return true;
            }
            // After a reset this yields a boxed -1, and after TrySetProperty with "250" it yields
            // 250. No clamping is applied on the way out.
            if (TextComparer.Compare(a, "maxfilterlength") == 0) {
                q =  this.maxFilterLength;
                return true;
            }
            if (TextComparer.Compare(a, "maxrows") == 0) {
                q =  this.maxRows;
                return true;
            }
            if (TextComparer.Compare(a, "maxselectlength") == 0) {
                q =  this.maxSelectLength;
                return true;
            }
            if (TextComparer.Compare(a, "navigationpropertiesasviews") == 0) {
                q =  this.navigationPropertiesAsViews;
                return true;
            }
            if (TextComparer.Compare(a, "oauthaccesstoken") == 0) {
                q = this.oauthAccessToken;
                return true;
            }
            if (TextComparer.Compare(a, "oauthaccesstokensecret") == 0) {
                q = this.oauthAccessTokenSecret;
                return true;
            }
            if (TextComparer.Compare(a, "oauthaccesstokenurl") == 0) {
                q = this.oauthAccessTokenURL;
                return true;
            }
            if (TextComparer.Compare(a, "oauthauthorizationurl") == 0) {
                q = this.oauthAuthorizationURL;
                return true;
            }
            if (TextComparer.Compare(a, "oauthclientid") == 0) {
                q = this.oauthClientId;
                return true;
            }
            if (TextComparer.Compare(a, "oauthclientsecret") == 0) {
                q = this.oauthClientSecret;
                return true;
            }
            if (TextComparer.Compare(a, "oauthgranttype") == 0) {
                q = this.oauthGrantType;
                return true;
            }
            if (TextComparer.Compare(a, "oauthincludecallbackurl") == 0) {
                q =  this.oauthIncludeCallbackURL;
                return true;
            }
            if (TextComparer.Compare(a, "oauthparams") == 0) {
                q = this.oauthParams;
                return true;
            }
            if (TextComparer.Compare(a, "oauthpasswordgrantmode") == 0) {
                q = this.oauthPasswordGrantMode;
                return true;
            }
            if (TextComparer.Compare(a, "oauthrefreshtokenurl") == 0) {
                q = this.oauthRefreshTokenURL;
                return true;
            }
            if (TextComparer.Compare(a, "oauthrequesttokenurl") == 0) {
                q = this.oauthRequestTokenURL;
                return true;
            }
            if (TextComparer.Compare(a, "oauthversion") == 0) {
                q = this.oauthVersion;
                return true;
            }
            if (TextComparer.Compare(a, "odataversion") == 0) {
                q = this.odataVersion;
                return true;
            }
            if (TextComparer.Compare(a, "other") == 0) {
                q = this.other;
                return true;
            }
            // The key is "pagesize", all lower case with no space. After ResetDefaults, q holds
            // the boxed int 1000.
            if (TextComparer.Compare(a, "pagesize") == 0) {
                q =  this.pagesize;
                return true;
            }
            if (TextComparer.Compare(a, "password") == 0) {
                q = this.password;
                return true;
            }
            if (TextComparer.Compare(a, "proxyauthscheme") == 0) {
                q = this.proxyAuthScheme;
                return true;
            }
            if (TextComparer.Compare(a, "proxyautodetect") == 0) {
                q =  this.proxyAutoDetect;
                return true;
            }
            if (TextComparer.Compare(a, "proxyexceptions") == 0) {
                q = this.proxyExceptions;
                return true;
            }
            if (TextComparer.Compare(a, "proxypassword") == 0) {
                q = this.proxyPassword;
                return true;
            }
            if (TextComparer.Compare(a, "proxyport") == 0) {
                q =  this.proxyPort;
                return true;
            }
            if (TextComparer.Compare(a, "proxyserver") == 0) {
                q = this.proxyServer;
                return true;
            }
            if (TextComparer.Compare(a, "proxyssltype") == 0) {
                q = this.proxySSLType;
                return true;
            }
            if (TextComparer.Compare(a, "proxyuser") == 0) {
                q = this.proxyUser;
                return true;
            }
            if (TextComparer.Compare(a, "pseudocolumns") == 0) {
                q = this.pseudoColumns;
                return true;
            }
            if (TextComparer.Compare(a, "servertimezone") == 0) {
                q = this.serverTimeZone;
                return true;
            }
            if (TextComparer.Compare(a, "sharepointssodomain") == 0) {
                q = this.sharePointSSODomain;
                return true;
            }
            // The key "sharepointusesso" collapses the spaced name "Share Point Use SSO" to lower
            // case with no spaces. This branch returns a boxed false after a reset.
            if (TextComparer.Compare(a, "sharepointusesso") == 0) {
                q =  this.sharePointUseSSO;
                return true;
            }
            if (TextComparer.Compare(a, "sslclientcert") == 0) {
                q = this.sslClientCert;
                return true;
            }
            if (TextComparer.Compare(a, "sslclientcertpassword") == 0) {
                q = this.sslClientCertPassword;
                return true;
            }
            if (TextComparer.Compare(a, "sslclientcertsubject") == 0) {
                q = this.sslClientCertSubject;
                return true;
            }
            if (TextComparer.Compare(a, "sslclientcerttype") == 0) {
                q = this.sslClientCertType;
                return true;
            }
            if (TextComparer.Compare(a, "sslservercert") == 0) {
                q = this.sslServerCert;
                return true;
            }
            if (TextComparer.Compare(a, "storedproceduresasviews") == 0) {
                q =  this.storedProceduresAsViews;
                return true;
            }
            if (TextComparer.Compare(a, "supportsexpand") == 0) {
                q =  this.supportsExpand;
                return true;
            }
            if (TextComparer.Compare(a, "supportsfilter") == 0) {
                q =  this.supportsFilter;
                return true;
            }
            if (TextComparer.Compare(a, "supportsformulas") == 0) {
                q =  this.supportsFormulas;
                return true;
            }
            if (TextComparer.Compare(a, "tables") == 0) {
                q = this.tables;
                return true;
            }
            // Timeout is returned as a boxed int, 60 by default, in the same numeric type that
            // TrySetProperty stores.
            if (TextComparer.Compare(a, "timeout") == 0) {
                q =  this.timeout;
                return true;
            }
            if (TextComparer.Compare(a, "url") == 0) {
                q = this.url;
                return true;
            }
            if (TextComparer.Compare(a, "useclientsidepaging") == 0) {
                q =  this.useClientSidePaging;
                return true;
            }
            if (TextComparer.Compare(a, "useetags") == 0) {
                q =  this.useEtags;
                return true;
            }
            if (TextComparer.Compare(a, "useidurl") == 0) {
                q =  this.useIdURL;
                return true;
            }
            if (TextComparer.Compare(a, "user") == 0) {
                q = this.user;
                return true;
            }
            if (TextComparer.Compare(a, "userdefinedviews") == 0) {
                q = this.userDefinedViews;
                return true;
            }
            if (TextComparer.Compare(a, "usesimplenames") == 0) {
                q =  this.useSimpleNames;
                return true;
            }
            if (TextComparer.Compare(a, "views") == 0) {
                q = this.views;
                return true;
            }
            // No key matched. q is still the null assigned at the top, so a caller that ignores
            // the return value and uses q must handle null.
            return false;
        }

        /// <summary>
        /// Writes one setting by lower-case key, converting q to the field's type with
        /// System.Convert: ToString for text, ToBoolean for flags and ToInt32 for numbers. A
        /// matching key returns true once the assignment succeeds. An unknown key returns false
        /// with nothing changed. If a conversion throws, the exception leaves the method before the
        /// assignment, so the field keeps its old value.
        /// </summary>
        public override bool TrySetProperty(string a, object q)
        {
            if (TextComparer.Compare(a, "authkey") == 0) {
            // Convert.ToString on a null q returns an empty string, so a null does not become a
            // null field here. A non-string q is stored as its text form, so the int 5 becomes
            // "5".
            this.authKey = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "authscheme") == 0) {
            this.authScheme = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "authtoken") == 0) {
            this.authToken = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "azureadtenant") == 0) {
            this.azureADTenant = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "azureresource") == 0) {
            this.azureResource = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "azuretenant") == 0) {
            this.azureTenant = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "browsableschemas") == 0) {
            this.browsableSchemas = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "continueonerror") == 0) {
            // Convert.ToBoolean accepts a bool, a number (zero gives false, anything else true) or
            // the text "True" or "False" in any letter case, with surrounding white space allowed.
            // Text such as "yes" or "1" throws FormatException, and a null q gives false.
            this.continueOnError = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "cookies") == 0) {
            this.cookies = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "customheaders") == 0) {
            this.customHeaders = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "customurlparams") == 0) {
            this.customUrlParams = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "dataformat") == 0) {
            this.dataFormat = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "enableatomicbatchoperations") == 0) {
            this.enableAtomicBatchOperations = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "expandasterisk") == 0) {
            this.expandAsterisk = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "feedurl") == 0) {
            this.feedURL = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "firewallpassword") == 0) {
            this.firewallPassword = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "firewallport") == 0) {
            // Convert.ToInt32 turns the text "8080" into 8080, and surrounding white space is
            // allowed. Non-numeric text throws FormatException, and a value above Int32.MaxValue
            // throws OverflowException. A double is rounded to the nearest integer with ties to
            // even, so 2.5 becomes 2 and 3.5 becomes 4, and a null q gives 0.
            this.firewallPort = Convert.ToInt32(q);
            return true;
            }
            if (TextComparer.Compare(a, "firewallserver") == 0) {
            this.firewallServer = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "firewalltype") == 0) {
            // Firewall Type is stored as plain text, so any string is accepted. "none" in lower
            // case is kept as written, not turned into the "NONE" that ResetDefaults uses.
            this.firewallType = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "firewalluser") == 0) {
            this.firewallUser = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "includenavigationparentcolumns") == 0) {
            this.includeNavigationParentColumns = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "includereferencecolumn") == 0) {
            this.includeReferenceColumn = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "initiateoauth") == 0) {
            this.initiateOAuth = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "kerberoskdc") == 0) {
            this.kerberosKDC = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "kerberoskeytabfile") == 0) {
            this.kerberosKeytabFile = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "kerberosrealm") == 0) {
            this.kerberosRealm = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "kerberosservicekdc") == 0) {
            this.kerberosServiceKDC = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "kerberosservicerealm") == 0) {
            this.kerberosServiceRealm = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "kerberosspn") == 0) {
            this.kerberosSPN = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "kerberosticketcache") == 0) {
            this.kerberosTicketCache = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "location") == 0) {
            this.location = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "logmodules") == 0) {
            this.logModules = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "maxfilterlength") == 0) {
            // No range is checked, so negative numbers, zero and large values are all stored as
            // given. Passing "-1" restores the same number that ResetDefaults assigns.
            this.maxFilterLength = Convert.ToInt32(q);
            return true;
            }
            if (TextComparer.Compare(a, "maxrows") == 0) {
            this.maxRows = Convert.ToInt32(q);
            return true;
            }
            if (TextComparer.Compare(a, "maxselectlength") == 0) {
            // Max Select Length goes through the same Int32 conversion. Passing the double 1000.6
            // rounds to 1001 before it is stored.
            this.maxSelectLength = Convert.ToInt32(q);
            return true;
            }
            if (TextComparer.Compare(a, "navigationpropertiesasviews") == 0) {
            this.navigationPropertiesAsViews = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "oauthaccesstoken") == 0) {
            this.oauthAccessToken = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "oauthaccesstokensecret") == 0) {
            this.oauthAccessTokenSecret = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "oauthaccesstokenurl") == 0) {
            this.oauthAccessTokenURL = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "oauthauthorizationurl") == 0) {
            this.oauthAuthorizationURL = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "oauthclientid") == 0) {
            this.oauthClientId = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "oauthclientsecret") == 0) {
            this.oauthClientSecret = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "oauthgranttype") == 0) {
            this.oauthGrantType = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "oauthincludecallbackurl") == 0) {
            this.oauthIncludeCallbackURL = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "oauthparams") == 0) {
            this.oauthParams = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "oauthpasswordgrantmode") == 0) {
            this.oauthPasswordGrantMode = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "oauthrefreshtokenurl") == 0) {
            this.oauthRefreshTokenURL = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "oauthrequesttokenurl") == 0) {
            this.oauthRequestTokenURL = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "oauthversion") == 0) {
            this.oauthVersion = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "odataversion") == 0) {
            this.odataVersion = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "other") == 0) {
            this.other = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "pagesize") == 0) {
            // The text "500" is stored as 500, and "500 " with a trailing space also converts to
            // 500. "500.0" throws FormatException because Int32 parsing rejects a decimal point.
            this.pagesize = Convert.ToInt32(q);
            return true;
            }
            if (TextComparer.Compare(a, "password") == 0) {
            this.password = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "proxyauthscheme") == 0) {
            this.proxyAuthScheme = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "proxyautodetect") == 0) {
            // AddMissingValues writes flags as "True" or "False", and Convert.ToBoolean reads
            // those texts back. A value exported there can be passed back here and arrives as the
            // same bool.
            this.proxyAutoDetect = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "proxyexceptions") == 0) {
            this.proxyExceptions = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "proxypassword") == 0) {
            this.proxyPassword = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "proxyport") == 0) {
            // Any Int32 is accepted, including values outside the usual port range such as 70000.
            // Callers that need limits must check them before calling.
            this.proxyPort = Convert.ToInt32(q);
            return true;
            }
            if (TextComparer.Compare(a, "proxyserver") == 0) {
            this.proxyServer = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "proxyssltype") == 0) {
            this.proxySSLType = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "proxyuser") == 0) {
            this.proxyUser = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "pseudocolumns") == 0) {
            this.pseudoColumns = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "servertimezone") == 0) {
            this.serverTimeZone = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "sharepointssodomain") == 0) {
            this.sharePointSSODomain = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "sharepointusesso") == 0) {
            // The key "sharepointusesso" goes with a bool field, so the text "false" stores false,
            // while a value such as "off" throws FormatException.
            this.sharePointUseSSO = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "sslclientcert") == 0) {
            this.sslClientCert = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "sslclientcertpassword") == 0) {
            this.sslClientCertPassword = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "sslclientcertsubject") == 0) {
            this.sslClientCertSubject = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "sslclientcerttype") == 0) {
            this.sslClientCertType = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "sslservercert") == 0) {
            this.sslServerCert = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "storedproceduresasviews") == 0) {
            this.storedProceduresAsViews = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "supportsexpand") == 0) {
            this.supportsExpand = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "supportsfilter") == 0) {
            this.supportsFilter = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "supportsformulas") == 0) {
            this.supportsFormulas = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "tables") == 0) {
            this.tables = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "timeout") == 0) {
            // Timeout accepts a boxed int directly. The text "120" becomes 120, and a null q
            // becomes 0.
            this.timeout = Convert.ToInt32(q);
            return true;
            }
            if (TextComparer.Compare(a, "url") == 0) {
            this.url = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "useclientsidepaging") == 0) {
            this.useClientSidePaging = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "useetags") == 0) {
            this.useEtags = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "useidurl") == 0) {
            this.useIdURL = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "user") == 0) {
            this.user = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "userdefinedviews") == 0) {
            this.userDefinedViews = Convert.ToString(q);
            return true;
            }
            if (TextComparer.Compare(a, "usesimplenames") == 0) {
            this.useSimpleNames = Convert.ToBoolean(q);
            return true;
            }
            if (TextComparer.Compare(a, "views") == 0) {
            this.views = Convert.ToString(q);
            return true;
            }
            // An unrecognised key leaves all 84 fields as they were and returns false, so callers
            // can tell a name they misspelled from a value that was stored.
            return false;
        }

        /// <summary>
        /// Maps either accepted form of a setting name to its spaced display form, so "ProxyPort"
        /// and "Proxy Port" both give "Proxy Port". That is the form ResetProperty and
        /// GetPropertyNames use. An unrecognised name gives an empty string rather than null.
        /// Callers can test the result's length, or call IsPropertyName, which tests the same
        /// pairs.
        /// </summary>
        public override string GetCanonicalName(string a) {
            // The result is the spaced literal, not the caller's input, so whatever letter case a
            // matching input had does not carry through to the returned name.
            if ((TextComparer.Compare(a, "AuthKey") == 0 || TextComparer.Compare(a, "Auth Key") == 0)) {
                return "Auth Key";
            }
            if ((TextComparer.Compare(a, "AuthScheme") == 0 || TextComparer.Compare(a, "Auth Scheme") == 0)) {
                return "Auth Scheme";
            }
            if ((TextComparer.Compare(a, "AuthToken") == 0 || TextComparer.Compare(a, "Auth Token") == 0)) {
                return "Auth Token";
            }
            if ((TextComparer.Compare(a, "AzureADTenant") == 0 || TextComparer.Compare(a, "Azure AD Tenant") == 0)) {
                return "Azure AD Tenant";
            }
            if ((TextComparer.Compare(a, "AzureResource") == 0 || TextComparer.Compare(a, "Azure Resource") == 0)) {
                return "Azure Resource";
            }
            if ((TextComparer.Compare(a, "AzureTenant") == 0 || TextComparer.Compare(a, "Azure Tenant") == 0)) {
                return "Azure Tenant";
            }
            if ((TextComparer.Compare(a, "BrowsableSchemas") == 0 || TextComparer.Compare(a, "Browsable Schemas") == 0)) {
                return "Browsable Schemas";
            }
            if ((TextComparer.Compare(a, "ContinueOnError") == 0 || TextComparer.Compare(a, "Continue On Error") == 0)) {
                return "Continue On Error";
            }
            if ((TextComparer.Compare(a, "Cookies") == 0 || TextComparer.Compare(a, "Cookies") == 0)) {
                return "Cookies";
            }
            if ((TextComparer.Compare(a, "CustomHeaders") == 0 || TextComparer.Compare(a, "Custom Headers") == 0)) {
                return "Custom Headers";
            }
            if ((TextComparer.Compare(a, "CustomUrlParams") == 0 || TextComparer.Compare(a, "Custom Url Params") == 0)) {
                return "Custom Url Params";
            }
            if ((TextComparer.Compare(a, "DataFormat") == 0 || TextComparer.Compare(a, "Data Format") == 0)) {
                return "Data Format";
            }
            if ((TextComparer.Compare(a, "EnableAtomicBatchOperations") == 0 || TextComparer.Compare(a, "Enable Atomic Batch Operations") == 0)) {
                return "Enable Atomic Batch Operations";
            }
            if ((TextComparer.Compare(a, "ExpandAsterisk") == 0 || TextComparer.Compare(a, "Expand Asterisk") == 0)) {
                return "Expand Asterisk";
            }
            // "FeedURL" and "Feed URL" both map to "Feed URL". The lower-case key "feedurl" used
            // by TryGetProperty is neither of these forms.
            if ((TextComparer.Compare(a, "FeedURL") == 0 || TextComparer.Compare(a, "Feed URL") == 0)) {
                return "Feed URL";
            }
            if ((TextComparer.Compare(a, "FirewallPassword") == 0 || TextComparer.Compare(a, "Firewall Password") == 0)) {
                return "Firewall Password";
            }
            if ((TextComparer.Compare(a, "FirewallPort") == 0 || TextComparer.Compare(a, "Firewall Port") == 0)) {
                return "Firewall Port";
            }
            if ((TextComparer.Compare(a, "FirewallServer") == 0 || TextComparer.Compare(a, "Firewall Server") == 0)) {
                return "Firewall Server";
            }
            if ((TextComparer.Compare(a, "FirewallType") == 0 || TextComparer.Compare(a, "Firewall Type") == 0)) {
                return "Firewall Type";
            }
            if ((TextComparer.Compare(a, "FirewallUser") == 0 || TextComparer.Compare(a, "Firewall User") == 0)) {
                return "Firewall User";
            }
            if ((TextComparer.Compare(a, "IncludeNavigationParentColumns") == 0 || TextComparer.Compare(a, "Include Navigation Parent Columns") == 0)) {
                return "Include Navigation Parent Columns";
            }
            if ((TextComparer.Compare(a, "IncludeReferenceColumn") == 0 || TextComparer.Compare(a, "Include Reference Column") == 0)) {
                return "Include Reference Column";
            }
            if ((TextComparer.Compare(a, "InitiateOAuth") == 0 || TextComparer.Compare(a, "Initiate OAuth") == 0)) {
                return "Initiate OAuth";
            }
            if ((TextComparer.Compare(a, "KerberosKDC") == 0 || TextComparer.Compare(a, "Kerberos KDC") == 0)) {
                return "Kerberos KDC";
            }
            if ((TextComparer.Compare(a, "KerberosKeytabFile") == 0 || TextComparer.Compare(a, "Kerberos Keytab File") == 0)) {
                return "Kerberos Keytab File";
            }
            if ((TextComparer.Compare(a, "KerberosRealm") == 0 || TextComparer.Compare(a, "Kerberos Realm") == 0)) {
                return "Kerberos Realm";
            }
            if ((TextComparer.Compare(a, "KerberosServiceKDC") == 0 || TextComparer.Compare(a, "Kerberos Service KDC") == 0)) {
                return "Kerberos Service KDC";
            }
            if ((TextComparer.Compare(a, "KerberosServiceRealm") == 0 || TextComparer.Compare(a, "Kerberos Service Realm") == 0)) {
                return "Kerberos Service Realm";
            }
            if ((TextComparer.Compare(a, "KerberosSPN") == 0 || TextComparer.Compare(a, "Kerberos SPN") == 0)) {
                return "Kerberos SPN";
            }
            if ((TextComparer.Compare(a, "KerberosTicketCache") == 0 || TextComparer.Compare(a, "Kerberos Ticket Cache") == 0)) {
                return "Kerberos Ticket Cache";
            }
            if ((TextComparer.Compare(a, "Location") == 0 || TextComparer.Compare(a, "Location") == 0)) {
                return "Location";
            }
            if ((TextComparer.Compare(a, "LogModules") == 0 || TextComparer.Compare(a, "Log Modules") == 0)) {
                return "Log Modules";
            }
            if ((TextComparer.Compare(a, "MaxFilterLength") == 0 || TextComparer.Compare(a, "Max Filter Length") == 0)) {
                return "Max Filter Length";
            }
            if ((TextComparer.Compare(a, "MaxRows") == 0 || TextComparer.Compare(a, "Max Rows") == 0)) {
                return "Max Rows";
            }
            if ((TextComparer.Compare(a, "MaxSelectLength") == 0 || TextComparer.Compare(a, "Max Select Length") == 0)) {
                return "Max Select Length";
            }
            if ((TextComparer.Compare(a, "NavigationPropertiesAsViews") == 0 || TextComparer.Compare(a, "Navigation Properties As Views") == 0)) {
                return "Navigation Properties As Views";
            }
            if ((TextComparer.Compare(a, "OAuthAccessToken") == 0 || TextComparer.Compare(a, "OAuth Access Token") == 0)) {
                return "OAuth Access Token";
            }
            if ((TextComparer.Compare(a, "OAuthAccessTokenSecret") == 0 || TextComparer.Compare(a, "OAuth Access Token Secret") == 0)) {
                return "OAuth Access Token Secret";
            }
            if ((TextComparer.Compare(a, "OAuthAccessTokenURL") == 0 || TextComparer.Compare(a, "OAuth Access Token URL") == 0)) {
                return "OAuth Access Token URL";
            }
            if ((TextComparer.Compare(a, "OAuthAuthorizationURL") == 0 || TextComparer.Compare(a, "OAuth Authorization URL") == 0)) {
                return "OAuth Authorization URL";
            }
            if ((TextComparer.Compare(a, "OAuthClientId") == 0 || TextComparer.Compare(a, "OAuth Client Id") == 0)) {
                return "OAuth Client Id";
            }
            if ((TextComparer.Compare(a, "OAuthClientSecret") == 0 || TextComparer.Compare(a, "OAuth Client Secret") == 0)) {
                return "OAuth Client Secret";
            }
            if ((TextComparer.Compare(a, "OAuthGrantType") == 0 || TextComparer.Compare(a, "OAuth Grant Type") == 0)) {
                return "OAuth Grant Type";
            }
            if ((TextComparer.Compare(a, "OAuthIncludeCallbackURL") == 0 || TextComparer.Compare(a, "OAuth Include Callback URL") == 0)) {
                return "OAuth Include Callback URL";
            }
            if ((TextComparer.Compare(a, "OAuthParams") == 0 || TextComparer.Compare(a, "OAuth Params") == 0)) {
                return "OAuth Params";
            }
            if ((TextComparer.Compare(a, "OAuthPasswordGrantMode") == 0 || TextComparer.Compare(a, "OAuth Password Grant Mode") == 0)) {
                return "OAuth Password Grant Mode";
            }
            if ((TextComparer.Compare(a, "OAuthRefreshTokenURL") == 0 || TextComparer.Compare(a, "OAuth Refresh Token URL") == 0)) {
                return "OAuth Refresh Token URL";
            }
            if ((TextComparer.Compare(a, "OAuthRequestTokenURL") == 0 || TextComparer.Compare(a, "OAuth Request Token URL") == 0)) {
                return "OAuth Request Token URL";
            }
            if ((TextComparer.Compare(a, "OAuthVersion") == 0 || TextComparer.Compare(a, "OAuth Version") == 0)) {
                return "OAuth Version";
            }
            // "ODataVersion" maps to "OData Version", the same string GetPropertyNames lists and
            // ResetProperty compares against.
            if ((TextComparer.Compare(a, "ODataVersion") == 0 || TextComparer.Compare(a, "OData Version") == 0)) {
                return "OData Version";
            }
            if ((TextComparer.Compare(a, "Other") == 0 || TextComparer.Compare(a, "Other") == 0)) {
                return "Other";
            }
            // Pagesize maps to itself because its compact and display forms are both the single
            // word "Pagesize".
            if ((TextComparer.Compare(a, "Pagesize") == 0 || TextComparer.Compare(a, "Pagesize") == 0)) {
                return "Pagesize";
            }
            if ((TextComparer.Compare(a, "Password") == 0 || TextComparer.Compare(a, "Password") == 0)) {
                return "Password";
            }
            if ((TextComparer.Compare(a, "ProxyAuthScheme") == 0 || TextComparer.Compare(a, "Proxy Auth Scheme") == 0)) {
                return "Proxy Auth Scheme";
            }
            if ((TextComparer.Compare(a, "ProxyAutoDetect") == 0 || TextComparer.Compare(a, "Proxy Auto Detect") == 0)) {
                return "Proxy Auto Detect";
            }
            if ((TextComparer.Compare(a, "ProxyExceptions") == 0 || TextComparer.Compare(a, "Proxy Exceptions") == 0)) {
                return "Proxy Exceptions";
            }
            if ((TextComparer.Compare(a, "ProxyPassword") == 0 || TextComparer.Compare(a, "Proxy Password") == 0)) {
                return "Proxy Password";
            }
            if ((TextComparer.Compare(a, "ProxyPort") == 0 || TextComparer.Compare(a, "Proxy Port") == 0)) {
                return "Proxy Port";
            }
            if ((TextComparer.Compare(a, "ProxyServer") == 0 || TextComparer.Compare(a, "Proxy Server") == 0)) {
                return "Proxy Server";
            }
            if ((TextComparer.Compare(a, "ProxySSLType") == 0 || TextComparer.Compare(a, "Proxy SSL Type") == 0)) {
                return "Proxy SSL Type";
            }
            if ((TextComparer.Compare(a, "ProxyUser") == 0 || TextComparer.Compare(a, "Proxy User") == 0)) {
                return "Proxy User";
            }
            if ((TextComparer.Compare(a, "PseudoColumns") == 0 || TextComparer.Compare(a, "Pseudo Columns") == 0)) {
                return "Pseudo Columns";
            }
            if ((TextComparer.Compare(a, "ServerTimeZone") == 0 || TextComparer.Compare(a, "Server Time Zone") == 0)) {
                return "Server Time Zone";
            }
            // "SharePointSSODomain" maps to "Share Point SSO Domain", which splits "SharePoint"
            // into two words.
            if ((TextComparer.Compare(a, "SharePointSSODomain") == 0 || TextComparer.Compare(a, "Share Point SSO Domain") == 0)) {
                return "Share Point SSO Domain";
            }
            if ((TextComparer.Compare(a, "SharePointUseSSO") == 0 || TextComparer.Compare(a, "Share Point Use SSO") == 0)) {
                return "Share Point Use SSO";
            }
            if ((TextComparer.Compare(a, "SSLClientCert") == 0 || TextComparer.Compare(a, "SSL Client Cert") == 0)) {
                return "SSL Client Cert";
            }
            if ((TextComparer.Compare(a, "SSLClientCertPassword") == 0 || TextComparer.Compare(a, "SSL Client Cert Password") == 0)) {
                return "SSL Client Cert Password";
            }
            if ((TextComparer.Compare(a, "SSLClientCertSubject") == 0 || TextComparer.Compare(a, "SSL Client Cert Subject") == 0)) {
                return "SSL Client Cert Subject";
            }
            if ((TextComparer.Compare(a, "SSLClientCertType") == 0 || TextComparer.Compare(a, "SSL Client Cert Type") == 0)) {
                return "SSL Client Cert Type";
            }
            if ((TextComparer.Compare(a, "SSLServerCert") == 0 || TextComparer.Compare(a, "SSL Server Cert") == 0)) {
                return "SSL Server Cert";
            }
            if ((TextComparer.Compare(a, "StoredProceduresAsViews") == 0 || TextComparer.Compare(a, "Stored Procedures As Views") == 0)) {
                return "Stored Procedures As Views";
            }
            if ((TextComparer.Compare(a, "SupportsExpand") == 0 || TextComparer.Compare(a, "Supports Expand") == 0)) {
                return "Supports Expand";
            }
            if ((TextComparer.Compare(a, "SupportsFilter") == 0 || TextComparer.Compare(a, "Supports Filter") == 0)) {
                return "Supports Filter";
            }
            if ((TextComparer.Compare(a, "SupportsFormulas") == 0 || TextComparer.Compare(a, "Supports Formulas") == 0)) {
                return "Supports Formulas";
            }
            if ((TextComparer.Compare(a, "Tables") == 0 || TextComparer.Compare(a, "Tables") == 0)) {
                return "Tables";
            }
            if ((TextComparer.Compare(a, "Timeout") == 0 || TextComparer.Compare(a, "Timeout") == 0)) {
                return "Timeout";
            }
            if ((TextComparer.Compare(a, "URL") == 0 || TextComparer.Compare(a, "URL") == 0)) {
                return "URL";
            }
            if ((TextComparer.Compare(a, "UseClientSidePaging") == 0 || TextComparer.Compare(a, "Use Client Side Paging") == 0)) {
                return "Use Client Side Paging";
            }
            if ((TextComparer.Compare(a, "UseEtags") == 0 || TextComparer.Compare(a, "Use Etags") == 0)) {
                return "Use Etags";
            }
            if ((TextComparer.Compare(a, "UseIdURL") == 0 || TextComparer.Compare(a, "Use Id URL") == 0)) {
                return "Use Id URL";
            }
            if ((TextComparer.Compare(a, "User") == 0 || TextComparer.Compare(a, "User") == 0)) {
                return "User";
            }
            if ((TextComparer.Compare(a, "UserDefinedViews") == 0 || TextComparer.Compare(a, "User Defined Views") == 0)) {
                return "User Defined Views";
            }
            if ((TextComparer.Compare(a, "UseSimpleNames") == 0 || TextComparer.Compare(a, "Use Simple Names") == 0)) {
                return "Use Simple Names";
            }
            if ((TextComparer.Compare(a, "Views") == 0 || TextComparer.Compare(a, "Views") == 0)) {
                return "Views";
            }
            // An empty string is the only result for an unmatched name. Code that feeds this
            // result into ResetProperty receives false there, because no branch compares against
            // the empty literal.
            return "";
        }

        /// <summary>
        /// Adds to an ArgumentList the current value of every setting it does not already hold,
        /// keyed by the compact name such as "ProxyPort". Entries already present are kept, so
        /// values the caller has put into the list take precedence over the fields here. Values are
        /// written as text: strings unchanged, bools as "True" or "False", ints in decimal. For
        /// example, Max Rows after ResetDefaults becomes "-1".
        /// </summary>
        public override void AddMissingValues(ArgumentList a)
        {
            // The presence test passes the compact name through StringUtil.Nq, while the write
            // passes it through StringUtil.NU. A new setting should copy this pairing from its
            // neighbours.
            if (!(a.ContainsKey(StringUtil.Nq("AuthKey")))) {
                // ToString on a string field returns the same text. It would throw
                // NullReferenceException on a null field, but ResetDefaults assigns non-null
                // literals, and Convert.ToString in TrySetProperty turns a null q into an empty
                // string.
                a.S(StringUtil.NU("AuthKey"), this.authKey.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("AuthScheme")))) {
                a.S(StringUtil.NU("AuthScheme"), this.authScheme.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("AuthToken")))) {
                a.S(StringUtil.NU("AuthToken"), this.authToken.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("AzureADTenant")))) {
                a.S(StringUtil.NU("AzureADTenant"), this.azureADTenant.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("AzureResource")))) {
                a.S(StringUtil.NU("AzureResource"), this.azureResource.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("AzureTenant")))) {
                a.S(StringUtil.NU("AzureTenant"), this.azureTenant.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("BrowsableSchemas")))) {
                a.S(StringUtil.NU("BrowsableSchemas"), this.browsableSchemas.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("ContinueOnError")))) {
                // A bool field is written as "True" or "False" with a capital first letter, and
                // TrySetProperty can read that text back with Convert.ToBoolean.
                a.S(StringUtil.NU("ContinueOnError"), this.continueOnError.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("Cookies")))) {
                a.S(StringUtil.NU("Cookies"), this.cookies.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("CustomHeaders")))) {
                a.S(StringUtil.NU("CustomHeaders"), this.customHeaders.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("CustomUrlParams")))) {
                a.S(StringUtil.NU("CustomUrlParams"), this.customUrlParams.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("DataFormat")))) {
                a.S(StringUtil.NU("DataFormat"), this.dataFormat.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("EnableAtomicBatchOperations")))) {
                a.S(StringUtil.NU("EnableAtomicBatchOperations"), this.enableAtomicBatchOperations.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("ExpandAsterisk")))) {
                a.S(StringUtil.NU("ExpandAsterisk"), this.expandAsterisk.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("FeedURL")))) {
                a.S(StringUtil.NU("FeedURL"), this.feedURL.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("FirewallPassword")))) {
                a.S(StringUtil.NU("FirewallPassword"), this.firewallPassword.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("FirewallPort")))) {
                // An int field is written in decimal, so the default firewall port becomes "0" and
                // a stored 8080 becomes "8080".
                a.S(StringUtil.NU("FirewallPort"), this.firewallPort.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("FirewallServer")))) {
                a.S(StringUtil.NU("FirewallServer"), this.firewallServer.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("FirewallType")))) {
                a.S(StringUtil.NU("FirewallType"), this.firewallType.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("FirewallUser")))) {
                a.S(StringUtil.NU("FirewallUser"), this.firewallUser.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("IncludeNavigationParentColumns")))) {
                a.S(StringUtil.NU("IncludeNavigationParentColumns"), this.includeNavigationParentColumns.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("IncludeReferenceColumn")))) {
                a.S(StringUtil.NU("IncludeReferenceColumn"), this.includeReferenceColumn.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("InitiateOAuth")))) {
                a.S(StringUtil.NU("InitiateOAuth"), this.initiateOAuth.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("KerberosKDC")))) {
                a.S(StringUtil.NU("KerberosKDC"), this.kerberosKDC.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("KerberosKeytabFile")))) {
                a.S(StringUtil.NU("KerberosKeytabFile"), this.kerberosKeytabFile.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("KerberosRealm")))) {
                a.S(StringUtil.NU("KerberosRealm"), this.kerberosRealm.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("KerberosServiceKDC")))) {
                a.S(StringUtil.NU("KerberosServiceKDC"), this.kerberosServiceKDC.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("KerberosServiceRealm")))) {
                a.S(StringUtil.NU("KerberosServiceRealm"), this.kerberosServiceRealm.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("KerberosSPN")))) {
                a.S(StringUtil.NU("KerberosSPN"), this.kerberosSPN.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("KerberosTicketCache")))) {
                a.S(StringUtil.NU("KerberosTicketCache"), this.kerberosTicketCache.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("Location")))) {
                a.S(StringUtil.NU("Location"), this.location.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("LogModules")))) {
                a.S(StringUtil.NU("LogModules"), this.logModules.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("MaxFilterLength")))) {
                // After a reset, Max Filter Length is written as "-1", with the minus sign kept as
                // part of the text.
                a.S(StringUtil.NU("MaxFilterLength"), this.maxFilterLength.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("MaxRows")))) {
                a.S(StringUtil.NU("MaxRows"), this.maxRows.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("MaxSelectLength")))) {
                a.S(StringUtil.NU("MaxSelectLength"), this.maxSelectLength.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("NavigationPropertiesAsViews")))) {
                a.S(StringUtil.NU("NavigationPropertiesAsViews"), this.navigationPropertiesAsViews.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("OAuthAccessToken")))) {
                a.S(StringUtil.NU("OAuthAccessToken"), this.oauthAccessToken.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("OAuthAccessTokenSecret")))) {
                a.S(StringUtil.NU("OAuthAccessTokenSecret"), this.oauthAccessTokenSecret.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("OAuthAccessTokenURL")))) {
                a.S(StringUtil.NU("OAuthAccessTokenURL"), this.oauthAccessTokenURL.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("OAuthAuthorizationURL")))) {
                a.S(StringUtil.NU("OAuthAuthorizationURL"), this.oauthAuthorizationURL.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("OAuthClientId")))) {
                a.S(StringUtil.NU("OAuthClientId"), this.oauthClientId.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("OAuthClientSecret")))) {
                a.S(StringUtil.NU("OAuthClientSecret"), this.oauthClientSecret.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("OAuthGrantType")))) {
                a.S(StringUtil.NU("OAuthGrantType"), this.oauthGrantType.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("OAuthIncludeCallbackURL")))) {
                a.S(StringUtil.NU("OAuthIncludeCallbackURL"), this.oauthIncludeCallbackURL.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("OAuthParams")))) {
                a.S(StringUtil.NU("OAuthParams"), this.oauthParams.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("OAuthPasswordGrantMode")))) {
                a.S(StringUtil.NU("OAuthPasswordGrantMode"), this.oauthPasswordGrantMode.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("OAuthRefreshTokenURL")))) {
                a.S(StringUtil.NU("OAuthRefreshTokenURL"), this.oauthRefreshTokenURL.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("OAuthRequestTokenURL")))) {
                a.S(StringUtil.NU("OAuthRequestTokenURL"), this.oauthRequestTokenURL.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("OAuthVersion")))) {
                a.S(StringUtil.NU("OAuthVersion"), this.oauthVersion.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("ODataVersion")))) {
                a.S(StringUtil.NU("ODataVersion"), this.odataVersion.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("Other")))) {
                a.S(StringUtil.NU("Other"), this.other.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("Pagesize")))) {
                // Pagesize is written as "1000" by default. Passing that text back through
                // TrySetProperty under the key "pagesize" gives 1000 again.
                a.S(StringUtil.NU("Pagesize"), this.pagesize.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("Password")))) {
                // Credential settings such as this one are copied into the list as their stored
                // text, the same way as any other string setting.
                a.S(StringUtil.NU("Password"), this.password.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("ProxyAuthScheme")))) {
                a.S(StringUtil.NU("ProxyAuthScheme"), this.proxyAuthScheme.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("ProxyAutoDetect")))) {
                a.S(StringUtil.NU("ProxyAutoDetect"), this.proxyAutoDetect.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("ProxyExceptions")))) {
                a.S(StringUtil.NU("ProxyExceptions"), this.proxyExceptions.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("ProxyPassword")))) {
                a.S(StringUtil.NU("ProxyPassword"), this.proxyPassword.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("ProxyPort")))) {
                // The proxy port is written as "80" unless TrySetProperty changed it. If the list
                // already has a value for this setting, that value stays and this one is skipped.
                a.S(StringUtil.NU("ProxyPort"), this.proxyPort.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("ProxyServer")))) {
                a.S(StringUtil.NU("ProxyServer"), this.proxyServer.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("ProxySSLType")))) {
                a.S(StringUtil.NU("ProxySSLType"), this.proxySSLType.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("ProxyUser")))) {
                a.S(StringUtil.NU("ProxyUser"), this.proxyUser.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("PseudoColumns")))) {
                a.S(StringUtil.NU("PseudoColumns"), this.pseudoColumns.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("ServerTimeZone")))) {
                a.S(StringUtil.NU("ServerTimeZone"), this.serverTimeZone.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("SharePointSSODomain")))) {
                a.S(StringUtil.NU("SharePointSSODomain"), this.sharePointSSODomain.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("SharePointUseSSO")))) {
                a.S(StringUtil.NU("SharePointUseSSO"), this.sharePointUseSSO.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("SSLClientCert")))) {
                a.S(StringUtil.NU("SSLClientCert"), this.sslClientCert.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("SSLClientCertPassword")))) {
                a.S(StringUtil.NU("SSLClientCertPassword"), this.sslClientCertPassword.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("SSLClientCertSubject")))) {
                a.S(StringUtil.NU("SSLClientCertSubject"), this.sslClientCertSubject.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("SSLClientCertType")))) {
                a.S(StringUtil.NU("SSLClientCertType"), this.sslClientCertType.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("SSLServerCert")))) {
                a.S(StringUtil.NU("SSLServerCert"), this.sslServerCert.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("StoredProceduresAsViews")))) {
                a.S(StringUtil.NU("StoredProceduresAsViews"), this.storedProceduresAsViews.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("SupportsExpand")))) {
                a.S(StringUtil.NU("SupportsExpand"), this.supportsExpand.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("SupportsFilter")))) {
                a.S(StringUtil.NU("SupportsFilter"), this.supportsFilter.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("SupportsFormulas")))) {
                a.S(StringUtil.NU("SupportsFormulas"), this.supportsFormulas.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("Tables")))) {
                a.S(StringUtil.NU("Tables"), this.tables.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("Timeout")))) {
                // Timeout is written as "60" after a reset. Text read from the list can be turned
                // back into an int with Convert.ToInt32.
                a.S(StringUtil.NU("Timeout"), this.timeout.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("URL")))) {
                a.S(StringUtil.NU("URL"), this.url.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("UseClientSidePaging")))) {
                a.S(StringUtil.NU("UseClientSidePaging"), this.useClientSidePaging.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("UseEtags")))) {
                a.S(StringUtil.NU("UseEtags"), this.useEtags.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("UseIdURL")))) {
                a.S(StringUtil.NU("UseIdURL"), this.useIdURL.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("User")))) {
                a.S(StringUtil.NU("User"), this.user.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("UserDefinedViews")))) {
                a.S(StringUtil.NU("UserDefinedViews"), this.userDefinedViews.ToString());
            }
            if (!(a.ContainsKey(StringUtil.Nq("UseSimpleNames")))) {
                a.S(StringUtil.NU("UseSimpleNames"), this.useSimpleNames.ToString());
            }
            // Views is the last of the 84 checks. Settings added to the class must get a matching
            // check here, or they never reach the ArgumentList.
            if (!(a.ContainsKey(StringUtil.Nq("Views")))) {
                a.S(StringUtil.NU("Views"), this.views.ToString());
            }
        }
    }
}

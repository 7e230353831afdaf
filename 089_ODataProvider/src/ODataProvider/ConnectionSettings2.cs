/*
 * Holds the connection options of an OData provider as typed fields and exposes them through a
 * settings interface keyed by name. Each setting has three spellings: a spaced display name such
 * as "Max Rows", a compact form such as "MaxRows", and a lowercase identifier such as "maxrows".
 * The methods differ in which spelling they accept. ResetDefaults and ClearSetting share one set
 * of starting values, and TryGetSetting and TrySetSetting read and write the same fields.
 * AddDefaultEntries copies the current values into an argument list, but only where a key is
 * absent. A setting that is added or renamed has to be changed in all eight overrides together, or
 * they will disagree about whether it exists.
 */
using System;
using System.Collections.Generic;

namespace ODataProvider
{
    /// <summary>
    /// Stores one field per setting, typed as string, bool or int to match the conversion
    /// TrySetSetting applies, so each setting must keep the same type in ResetDefaults,
    /// ClearSetting, TrySetSetting and TryGetSetting. Every lookup is a chain of
    /// TextComparer.Compare tests in which a zero result counts as a match and the first matching
    /// branch wins. Each branch tests a different name, so the order of the branches changes only
    /// how many comparisons run, not the outcome.
    /// </summary>
    internal sealed class ConnectionSettings2 : SettingsBase
    {
        /// <summary>
        /// Puts every field back to its starting value in one pass. The value used here for each
        /// field must equal the one ClearSetting writes for the same setting, since both methods
        /// define what a cleared setting holds. Every string field gets a non-null literal, which
        /// AddDefaultEntries relies on when it calls ToString on each string field. Calling this
        /// after TrySetSetting discards all values that were set.
        /// </summary>
        public override void ResetDefaults()
        {
            D = "";
            // Auth Scheme starts at the text "None" rather than at an empty string. TrySetSetting
            // later stores whatever text it is given for this setting, without checking it against
            // any list of schemes.
            H = "None";
            W = "";
            J = "";
            C = "";
            this.l = "";
            N = "";
            // Continue On Error starts at true, as do Enable Atomic Batch Operations, Supports
            // Expand, Supports Filter and Use Etags below. ClearSetting sets these same fields
            // back to true, not false.
            kfo = true;
            b = "";
            s = "";
            this.T = "";
            // Data Format starts at the text "AUTO", as OData Version does below. Both are kept as
            // plain strings, and this class never checks them against a fixed list, so any text
            // passed to TrySetSetting is kept.
            e = "AUTO";
            E = true;
            A = false;
            o = "";
            n = false;
            kfq = false;
            // Max Filter Length and Max Rows both start at -1 as ints. TrySetSetting converts with
            // Convert.ToInt32, so a later string such as "500" becomes 500. The value returns to
            // -1 only through ClearSetting or ResetDefaults.
            kfr = -1;
            P = -1;
            // Max Select Length starts at 1000, the same number Pagesize gets below. The two are
            // separate fields, and changing one leaves the other as it is.
            this.j = 1000;
            kft = false;
            // The OAuth text settings from here down to the refresh token URL all start empty,
            // except the grant type and the password grant mode. TrySetSetting replaces each of
            // them on its own, so nothing here keeps them consistent with one another.
            HN = "";
            Hp = "";
            Hm = "";
            HY = "";
            Hi = "";
            Hb = "";
            // OAuth Grant Type starts at "CODE" and OAuth Password Grant Mode at "Post". As with
            // the other text settings, letter case is kept exactly as written here or as passed to
            // TrySetSetting.
            HT = "CODE";
            He = "";
            Ho = "Post";
            HQ = "";
            HV = "AUTO";
            kfw = 1000;
            HZ = "";
            WN = "";
            Wm = "";
            WY = "";
            // Share Point Use SSO starts false, while its domain just above starts empty. The two
            // are separate fields, and no check ties them together.
            L = false;
            We = "";
            kgd = false;
            x = true;
            kge = true;
            kgf = false;
            // Timeout starts at 60 and is an int. A value of 2.5 passed through TrySetSetting
            // becomes 2, because Convert.ToInt32 rounds halves to the even number.
            kgg = 60;
            WA = "";
            kgh = false;
            kgi = true;
            kgj = false;
            WQ = "";
            kgk = false;
            // Verbosity is kept as the text "1" rather than as an int. TrySetSetting therefore
            // stores it with Convert.ToString, so an integer argument 3 becomes "3", and
            // TryGetSetting returns a string for it, unlike the int-typed numeric settings.
            Wk = "1";
        }

        /// <summary>
        /// Resets one setting, named by its spaced display name, to the starting value
        /// ResetDefaults gives it, and returns true. It returns false and changes nothing when the
        /// name matches no branch. Only the spaced forms that ListSettingNames returns are tested,
        /// so a compact name such as "AuthKey" takes no branch here unless TextComparer treats the
        /// two as equal. GetCanonicalName turns either form into the spaced one first.
        /// </summary>
        public override bool ClearSetting(string propName)
        {
            // Each branch assigns its field and returns at once, so at most one field changes per
            // call. A name that matches no branch falls through to the final false.
            if (TextComparer.Compare(propName, "Auth Key") == 0)
            {
                D = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Auth Scheme") == 0)
            {
                H = "None";
                return true;
            }
            if (TextComparer.Compare(propName, "Auth Token") == 0)
            {
                W = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Azure AD Tenant") == 0)
            {
                J = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Azure Resource") == 0)
            {
                C = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Azure Tenant") == 0)
            {
                this.l = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Browsable Schemas") == 0)
            {
                N = "";
                return true;
            }
            // Continue On Error clears to true, not false, so clearing a boolean setting here does
            // not always switch it off.
            if (TextComparer.Compare(propName, "Continue On Error") == 0)
            {
                kfo = true;
                return true;
            }
            if (TextComparer.Compare(propName, "Cookies") == 0)
            {
                b = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Custom Headers") == 0)
            {
                s = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Custom Url Params") == 0)
            {
                this.T = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Data Format") == 0)
            {
                e = "AUTO";
                return true;
            }
            if (TextComparer.Compare(propName, "Enable Atomic Batch Operations") == 0)
            {
                E = true;
                return true;
            }
            if (TextComparer.Compare(propName, "Expand Asterisk") == 0)
            {
                A = false;
                return true;
            }
            if (TextComparer.Compare(propName, "Feed URL") == 0)
            {
                o = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Include Navigation Parent Columns") == 0)
            {
                n = false;
                return true;
            }
            if (TextComparer.Compare(propName, "Include Reference Column") == 0)
            {
                kfq = false;
                return true;
            }
            // Max Filter Length and Max Rows clear to -1, while Max Select Length below clears to
            // 1000, each matching ResetDefaults.
            if (TextComparer.Compare(propName, "Max Filter Length") == 0)
            {
                kfr = -1;
                return true;
            }
            if (TextComparer.Compare(propName, "Max Rows") == 0)
            {
                P = -1;
                return true;
            }
            if (TextComparer.Compare(propName, "Max Select Length") == 0)
            {
                this.j = 1000;
                return true;
            }
            if (TextComparer.Compare(propName, "Navigation Properties As Views") == 0)
            {
                kft = false;
                return true;
            }
            // The OAuth branches from here down each clear a single field. Clearing the access
            // token leaves its secret, the URLs and the client values as they are.
            if (TextComparer.Compare(propName, "OAuth Access Token") == 0)
            {
                HN = "";
                return true;
            }
            if (TextComparer.Compare(propName, "OAuth Access Token Secret") == 0)
            {
                Hp = "";
                return true;
            }
            if (TextComparer.Compare(propName, "OAuth Access Token URL") == 0)
            {
                Hm = "";
                return true;
            }
            if (TextComparer.Compare(propName, "OAuth Authorization URL") == 0)
            {
                HY = "";
                return true;
            }
            if (TextComparer.Compare(propName, "OAuth Client Id") == 0)
            {
                Hi = "";
                return true;
            }
            if (TextComparer.Compare(propName, "OAuth Client Secret") == 0)
            {
                Hb = "";
                return true;
            }
            // OAuth Grant Type clears to "CODE" rather than to an empty string, and OAuth Password
            // Grant Mode below clears to "Post".
            if (TextComparer.Compare(propName, "OAuth Grant Type") == 0)
            {
                HT = "CODE";
                return true;
            }
            if (TextComparer.Compare(propName, "OAuth Params") == 0)
            {
                He = "";
                return true;
            }
            if (TextComparer.Compare(propName, "OAuth Password Grant Mode") == 0)
            {
                Ho = "Post";
                return true;
            }
            if (TextComparer.Compare(propName, "OAuth Refresh Token URL") == 0)
            {
                HQ = "";
                return true;
            }
            // OData Version clears to "AUTO", the same text Data Format clears to.
            if (TextComparer.Compare(propName, "OData Version") == 0)
            {
                HV = "AUTO";
                return true;
            }
            // Pagesize clears to 1000, the same value Max Select Length gets, though the two
            // fields stay independent.
            if (TextComparer.Compare(propName, "Pagesize") == 0)
            {
                kfw = 1000;
                return true;
            }
            // Password clears to an empty string, like the other credential fields such as User
            // and Auth Token.
            if (TextComparer.Compare(propName, "Password") == 0)
            {
                HZ = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Pseudo Columns") == 0)
            {
                WN = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Server Time Zone") == 0)
            {
                Wm = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Share Point SSO Domain") == 0)
            {
                WY = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Share Point Use SSO") == 0)
            {
                L = false;
                return true;
            }
            if (TextComparer.Compare(propName, "SSL Server Cert") == 0)
            {
                We = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Stored Procedures As Views") == 0)
            {
                kgd = false;
                return true;
            }
            // Supports Expand and Supports Filter clear to true, while Supports Formulas clears to
            // false. Each mirrors its starting value in ResetDefaults.
            if (TextComparer.Compare(propName, "Supports Expand") == 0)
            {
                x = true;
                return true;
            }
            if (TextComparer.Compare(propName, "Supports Filter") == 0)
            {
                kge = true;
                return true;
            }
            if (TextComparer.Compare(propName, "Supports Formulas") == 0)
            {
                kgf = false;
                return true;
            }
            // Timeout clears to 60, and Verbosity at the end clears to the text "1". If either
            // starting value changes, it must be changed here and in ResetDefaults together.
            if (TextComparer.Compare(propName, "Timeout") == 0)
            {
                kgg = 60;
                return true;
            }
            if (TextComparer.Compare(propName, "URL") == 0)
            {
                WA = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Use Client Side Paging") == 0)
            {
                kgh = false;
                return true;
            }
            // Use Etags clears to true, while Use Client Side Paging above and Use Id URL below
            // clear to false.
            if (TextComparer.Compare(propName, "Use Etags") == 0)
            {
                kgi = true;
                return true;
            }
            if (TextComparer.Compare(propName, "Use Id URL") == 0)
            {
                kgj = false;
                return true;
            }
            if (TextComparer.Compare(propName, "User") == 0)
            {
                WQ = "";
                return true;
            }
            if (TextComparer.Compare(propName, "Use Simple Names") == 0)
            {
                kgk = false;
                return true;
            }
            if (TextComparer.Compare(propName, "Verbosity") == 0)
            {
                Wk = "1";
                return true;
            }
            // Reached only when no branch matched, so false tells the caller that nothing was
            // reset.
            return false;
        }

        /// <summary>
        /// Builds a new list on every call, holding the spaced display names in the same order as
        /// the branches of ClearSetting. Each call returns a fresh list, so a caller may change it
        /// without affecting later calls. Each name here is accepted by ClearSetting,
        /// IsKnownSetting and GetCanonicalName. TryGetSetting and TrySetSetting instead need the
        /// lowercase form without spaces, so "Max Rows" becomes "maxrows".
        /// </summary>
        public override List<string> ListSettingNames()
        {
            return new List<string>() { "Auth Key", "Auth Scheme", "Auth Token", "Azure AD Tenant", "Azure Resource", "Azure Tenant", "Browsable Schemas", "Continue On Error", "Cookies", "Custom Headers", "Custom Url Params", "Data Format", "Enable Atomic Batch Operations", "Expand Asterisk", "Feed URL", "Include Navigation Parent Columns", "Include Reference Column", "Max Filter Length", "Max Rows", "Max Select Length", "Navigation Properties As Views", "OAuth Access Token", "OAuth Access Token Secret", "OAuth Access Token URL", "OAuth Authorization URL", "OAuth Client Id", "OAuth Client Secret", "OAuth Grant Type", "OAuth Params", "OAuth Password Grant Mode", "OAuth Refresh Token URL", "OData Version", "Pagesize", "Password", "Pseudo Columns", "Server Time Zone", "Share Point SSO Domain", "Share Point Use SSO", "SSL Server Cert", "Stored Procedures As Views", "Supports Expand", "Supports Filter", "Supports Formulas", "Timeout", "URL", "Use Client Side Paging", "Use Etags", "Use Id URL", "User", "Use Simple Names", "Verbosity" };
        }

        /// <summary>
        /// Reports whether a name belongs to this class, accepting either the compact form such as
        /// "MaxRows" or the spaced form such as "Max Rows". It does not test the lowercase
        /// identifiers TryGetSetting uses as a separate spelling, so whether "maxrows" passes
        /// depends on how TextComparer treats case. It reads no field and changes no state, so it
        /// can run before any value is set.
        /// </summary>
        public override bool IsKnownSetting(string propName)
        {
            // Each test joins the compact and spaced spellings of one setting with "or". The first
            // test that matches returns true, so later branches run only for names not yet
            // matched.
            if (TextComparer.Compare(propName, "AuthKey") == 0 || TextComparer.Compare(propName, "Auth Key") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "AuthScheme") == 0 || TextComparer.Compare(propName, "Auth Scheme") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "AuthToken") == 0 || TextComparer.Compare(propName, "Auth Token") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "AzureADTenant") == 0 || TextComparer.Compare(propName, "Azure AD Tenant") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "AzureResource") == 0 || TextComparer.Compare(propName, "Azure Resource") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "AzureTenant") == 0 || TextComparer.Compare(propName, "Azure Tenant") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "BrowsableSchemas") == 0 || TextComparer.Compare(propName, "Browsable Schemas") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "ContinueOnError") == 0 || TextComparer.Compare(propName, "Continue On Error") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "Cookies") == 0 || TextComparer.Compare(propName, "Cookies") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "CustomHeaders") == 0 || TextComparer.Compare(propName, "Custom Headers") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "CustomUrlParams") == 0 || TextComparer.Compare(propName, "Custom Url Params") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "DataFormat") == 0 || TextComparer.Compare(propName, "Data Format") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "EnableAtomicBatchOperations") == 0 || TextComparer.Compare(propName, "Enable Atomic Batch Operations") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "ExpandAsterisk") == 0 || TextComparer.Compare(propName, "Expand Asterisk") == 0)
            {
                return true;
            }
            // Compact forms keep the capitals of the spaced form, so "Feed URL" is matched as
            // "FeedURL" and "OAuth Access Token URL" as "OAuthAccessTokenURL".
            if (TextComparer.Compare(propName, "FeedURL") == 0 || TextComparer.Compare(propName, "Feed URL") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "IncludeNavigationParentColumns") == 0 || TextComparer.Compare(propName, "Include Navigation Parent Columns") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "IncludeReferenceColumn") == 0 || TextComparer.Compare(propName, "Include Reference Column") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "MaxFilterLength") == 0 || TextComparer.Compare(propName, "Max Filter Length") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "MaxRows") == 0 || TextComparer.Compare(propName, "Max Rows") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "MaxSelectLength") == 0 || TextComparer.Compare(propName, "Max Select Length") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "NavigationPropertiesAsViews") == 0 || TextComparer.Compare(propName, "Navigation Properties As Views") == 0)
            {
                return true;
            }
            // OAuth names keep "OAuth" as one word in both spellings, so "OAuthClientId" pairs
            // with "OAuth Client Id".
            if (TextComparer.Compare(propName, "OAuthAccessToken") == 0 || TextComparer.Compare(propName, "OAuth Access Token") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "OAuthAccessTokenSecret") == 0 || TextComparer.Compare(propName, "OAuth Access Token Secret") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "OAuthAccessTokenURL") == 0 || TextComparer.Compare(propName, "OAuth Access Token URL") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "OAuthAuthorizationURL") == 0 || TextComparer.Compare(propName, "OAuth Authorization URL") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "OAuthClientId") == 0 || TextComparer.Compare(propName, "OAuth Client Id") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "OAuthClientSecret") == 0 || TextComparer.Compare(propName, "OAuth Client Secret") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "OAuthGrantType") == 0 || TextComparer.Compare(propName, "OAuth Grant Type") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "OAuthParams") == 0 || TextComparer.Compare(propName, "OAuth Params") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "OAuthPasswordGrantMode") == 0 || TextComparer.Compare(propName, "OAuth Password Grant Mode") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "OAuthRefreshTokenURL") == 0 || TextComparer.Compare(propName, "OAuth Refresh Token URL") == 0)
            {
                return true;
            }
            // A few settings, such as Pagesize here and Password, Timeout, URL, User and Verbosity
            // below, have display names without spaces, so their compact and spaced forms are the
            // same text.
            if (TextComparer.Compare(propName, "ODataVersion") == 0 || TextComparer.Compare(propName, "OData Version") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "Pagesize") == 0 || TextComparer.Compare(propName, "Pagesize") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "Password") == 0 || TextComparer.Compare(propName, "Password") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "PseudoColumns") == 0 || TextComparer.Compare(propName, "Pseudo Columns") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "ServerTimeZone") == 0 || TextComparer.Compare(propName, "Server Time Zone") == 0)
            {
                return true;
            }
            // Share Point names split "Share Point" into two words in the spaced form but join
            // them in the compact form, as in "SharePointSSODomain".
            if (TextComparer.Compare(propName, "SharePointSSODomain") == 0 || TextComparer.Compare(propName, "Share Point SSO Domain") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "SharePointUseSSO") == 0 || TextComparer.Compare(propName, "Share Point Use SSO") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "SSLServerCert") == 0 || TextComparer.Compare(propName, "SSL Server Cert") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "StoredProceduresAsViews") == 0 || TextComparer.Compare(propName, "Stored Procedures As Views") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "SupportsExpand") == 0 || TextComparer.Compare(propName, "Supports Expand") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "SupportsFilter") == 0 || TextComparer.Compare(propName, "Supports Filter") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "SupportsFormulas") == 0 || TextComparer.Compare(propName, "Supports Formulas") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "Timeout") == 0 || TextComparer.Compare(propName, "Timeout") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "URL") == 0 || TextComparer.Compare(propName, "URL") == 0)
            {
                return true;
            }
            // The Use settings differ only in what follows "Use". "User" further down is a
            // separate setting, and each test needs Compare to report the whole names equal before
            // it returns true.
            if (TextComparer.Compare(propName, "UseClientSidePaging") == 0 || TextComparer.Compare(propName, "Use Client Side Paging") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "UseEtags") == 0 || TextComparer.Compare(propName, "Use Etags") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "UseIdURL") == 0 || TextComparer.Compare(propName, "Use Id URL") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "User") == 0 || TextComparer.Compare(propName, "User") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "UseSimpleNames") == 0 || TextComparer.Compare(propName, "Use Simple Names") == 0)
            {
                return true;
            }
            if (TextComparer.Compare(propName, "Verbosity") == 0 || TextComparer.Compare(propName, "Verbosity") == 0)
            {
                return true;
            }
            // A name that matches neither spelling of any setting ends here. GetCanonicalName
            // returns an empty string for the same names.
            return false;
        }

        /// <summary>
        /// Reads one setting by its lowercase identifier without spaces, such as "authkey" or
        /// "maxrows", and returns it boxed in val. Strings stay strings, while bool and int fields
        /// come back as a boxed bool or int, so a caller must cast to the type the field holds. For
        /// example, after TrySetSetting("maxrows", "250") this returns true with val holding the
        /// int 250. The spaced display names are not among the tested strings.
        /// </summary>
        public override bool TryGetSetting(string propID, out object val)
        {
            // val is set to null before any test, so the out parameter is assigned on every path.
            // An unknown identifier returns false with val still null.
            val = null;
            if (TextComparer.Compare(propID, "authkey") == 0)
            {
                val = D;
                return true;
            }
            if (TextComparer.Compare(propID, "authscheme") == 0)
            {
                val = H;
                return true;
            }
            if (TextComparer.Compare(propID, "authtoken") == 0)
            {
                val = W;
                return true;
            }
            if (TextComparer.Compare(propID, "azureadtenant") == 0)
            {
                val = J;
                return true;
            }
            if (TextComparer.Compare(propID, "azureresource") == 0)
            {
                val = C;
                return true;
            }
            // Azure Tenant and Azure AD Tenant use different identifiers, "azuretenant" and
            // "azureadtenant", and different fields, so reading one never returns the other's
            // value.
            if (TextComparer.Compare(propID, "azuretenant") == 0)
            {
                val = this.l;
                return true;
            }
            if (TextComparer.Compare(propID, "browsableschemas") == 0)
            {
                val = N;
                return true;
            }
            if (TextComparer.Compare(propID, "continueonerror") == 0)
            {
                // Continue On Error is a bool field, so val receives a boxed bool here. Code that
                // expects text must call ToString on it, which gives "True" or "False".
                val = kfo;
                return true;
            }
            if (TextComparer.Compare(propID, "cookies") == 0)
            {
                val = b;
                return true;
            }
            if (TextComparer.Compare(propID, "customheaders") == 0)
            {
                val = s;
                return true;
            }
            if (TextComparer.Compare(propID, "customurlparams") == 0)
            {
                val = this.T;
                return true;
            }
            if (TextComparer.Compare(propID, "dataformat") == 0)
            {
                val = e;
                return true;
            }
            if (TextComparer.Compare(propID, "enableatomicbatchoperations") == 0)
            {
                val = E;
                return true;
            }
            if (TextComparer.Compare(propID, "expandasterisk") == 0)
            {
                val = A;
                return true;
            }
            if (TextComparer.Compare(propID, "feedurl") == 0)
            {
                val = o;
                return true;
            }
            if (TextComparer.Compare(propID, "includenavigationparentcolumns") == 0)
            {
                val = n;
                return true;
            }
            if (TextComparer.Compare(propID, "includereferencecolumn") == 0)
            {
                val = kfq;
                return true;
            }
            if (TextComparer.Compare(propID, "maxfilterlength") == 0)
            {
                // The length and row limits are ints, so val holds a boxed int, for example -1 for
                // Max Filter Length right after ResetDefaults.
                val = kfr;
                return true;
            }
            if (TextComparer.Compare(propID, "maxrows") == 0)
            {
                val = P;
                return true;
            }
            if (TextComparer.Compare(propID, "maxselectlength") == 0)
            {
                val = this.j;
                return true;
            }
            if (TextComparer.Compare(propID, "navigationpropertiesasviews") == 0)
            {
                val = kft;
                return true;
            }
            // OAuth identifiers drop both the spaces and the capitals, so "OAuth Access Token URL"
            // is read as "oauthaccesstokenurl".
            if (TextComparer.Compare(propID, "oauthaccesstoken") == 0)
            {
                val = HN;
                return true;
            }
            if (TextComparer.Compare(propID, "oauthaccesstokensecret") == 0)
            {
                val = Hp;
                return true;
            }
            if (TextComparer.Compare(propID, "oauthaccesstokenurl") == 0)
            {
                val = Hm;
                return true;
            }
            if (TextComparer.Compare(propID, "oauthauthorizationurl") == 0)
            {
                val = HY;
                return true;
            }
            if (TextComparer.Compare(propID, "oauthclientid") == 0)
            {
                val = Hi;
                return true;
            }
            if (TextComparer.Compare(propID, "oauthclientsecret") == 0)
            {
                val = Hb;
                return true;
            }
            if (TextComparer.Compare(propID, "oauthgranttype") == 0)
            {
                val = HT;
                return true;
            }
            if (TextComparer.Compare(propID, "oauthparams") == 0)
            {
                val = He;
                return true;
            }
            if (TextComparer.Compare(propID, "oauthpasswordgrantmode") == 0)
            {
                val = Ho;
                return true;
            }
            if (TextComparer.Compare(propID, "oauthrefreshtokenurl") == 0)
            {
                val = HQ;
                return true;
            }
            if (TextComparer.Compare(propID, "odataversion") == 0)
            {
                val = HV;
                return true;
            }
            if (TextComparer.Compare(propID, "pagesize") == 0)
            {
                // Pagesize comes back as a boxed int, 1000 after ResetDefaults. A caller casting
                // it to long would get InvalidCastException, because an unboxing cast must name
                // the exact boxed type.
                val = kfw;
                return true;
            }
            if (TextComparer.Compare(propID, "password") == 0)
            {
                val = HZ;
                return true;
            }
            if (TextComparer.Compare(propID, "pseudocolumns") == 0)
            {
                val = WN;
                return true;
            }
            if (TextComparer.Compare(propID, "servertimezone") == 0)
            {
                val = Wm;
                return true;
            }
            if (TextComparer.Compare(propID, "sharepointssodomain") == 0)
            {
                val = WY;
                return true;
            }
            if (TextComparer.Compare(propID, "sharepointusesso") == 0)
            {
                // Share Point Use SSO is a bool read from field L, while its domain just above is
                // text.
                val = L;
                return true;
            }
            if (TextComparer.Compare(propID, "sslservercert") == 0)
            {
                val = We;
                return true;
            }
            if (TextComparer.Compare(propID, "storedproceduresasviews") == 0)
            {
                val = kgd;
                return true;
            }
            if (TextComparer.Compare(propID, "supportsexpand") == 0)
            {
                val = x;
                return true;
            }
            if (TextComparer.Compare(propID, "supportsfilter") == 0)
            {
                val = kge;
                return true;
            }
            if (TextComparer.Compare(propID, "supportsformulas") == 0)
            {
                val = kgf;
                return true;
            }
            if (TextComparer.Compare(propID, "timeout") == 0)
            {
                // Timeout returns a boxed int, 60 after ResetDefaults or ClearSetting.
                val = kgg;
                return true;
            }
            if (TextComparer.Compare(propID, "url") == 0)
            {
                val = WA;
                return true;
            }
            if (TextComparer.Compare(propID, "useclientsidepaging") == 0)
            {
                val = kgh;
                return true;
            }
            if (TextComparer.Compare(propID, "useetags") == 0)
            {
                val = kgi;
                return true;
            }
            if (TextComparer.Compare(propID, "useidurl") == 0)
            {
                val = kgj;
                return true;
            }
            if (TextComparer.Compare(propID, "user") == 0)
            {
                val = WQ;
                return true;
            }
            if (TextComparer.Compare(propID, "usesimplenames") == 0)
            {
                val = kgk;
                return true;
            }
            if (TextComparer.Compare(propID, "verbosity") == 0)
            {
                // Verbosity comes back as a string such as "1", not as an int, because its field
                // is text.
                val = Wk;
                return true;
            }
            // Reached only for identifiers that no branch matched, so val is still the null set at
            // the start.
            return false;
        }

        /// <summary>
        /// Writes one setting by the same lowercase identifiers TryGetSetting reads and returns
        /// true. It converts val with Convert.ToString, Convert.ToBoolean or Convert.ToInt32 to
        /// match the field's type; an unknown identifier returns false and changes nothing.
        /// Conversion failures are not caught. Convert.ToBoolean("yes") or Convert.ToInt32("abc")
        /// throws FormatException, and a number beyond the int range throws OverflowException. In
        /// those cases the field keeps its old value, because the assignment never completes. A
        /// null val gives an empty string, false or 0, depending on the field's type.
        /// </summary>
        public override bool TrySetSetting(string propID, object val)
        {
            if (TextComparer.Compare(propID, "authkey") == 0)
            {
                // Text settings accept any object, so no type check is made for them.
                // Convert.ToString turns the number 5 into "5" and the bool true into "True".
                D = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "authscheme") == 0)
            {
                H = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "authtoken") == 0)
            {
                W = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "azureadtenant") == 0)
            {
                J = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "azureresource") == 0)
            {
                C = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "azuretenant") == 0)
            {
                // Azure Tenant is written to field l, which is distinct from J, the field that
                // holds Azure AD Tenant. The two identifiers differ only by "ad".
                this.l = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "browsableschemas") == 0)
            {
                N = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "continueonerror") == 0)
            {
                // Convert.ToBoolean accepts a bool, or a number, where any nonzero value gives
                // true. It also accepts the strings "True" and "False" in any letter case. The
                // string "1" is not accepted and throws FormatException.
                kfo = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "cookies") == 0)
            {
                b = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "customheaders") == 0)
            {
                s = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "customurlparams") == 0)
            {
                this.T = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "dataformat") == 0)
            {
                e = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "enableatomicbatchoperations") == 0)
            {
                E = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "expandasterisk") == 0)
            {
                A = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "feedurl") == 0)
            {
                o = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "includenavigationparentcolumns") == 0)
            {
                n = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "includereferencecolumn") == 0)
            {
                kfq = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "maxfilterlength") == 0)
            {
                // Convert.ToInt32 parses strings such as "-1" and rounds doubles to the nearest
                // int, sending halves to the even number, so 1.5 becomes 2 and 2.5 also becomes 2.
                kfr = Convert.ToInt32(val);
                return true;
            }
            if (TextComparer.Compare(propID, "maxrows") == 0)
            {
                P = Convert.ToInt32(val);
                return true;
            }
            if (TextComparer.Compare(propID, "maxselectlength") == 0)
            {
                this.j = Convert.ToInt32(val);
                return true;
            }
            if (TextComparer.Compare(propID, "navigationpropertiesasviews") == 0)
            {
                kft = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "oauthaccesstoken") == 0)
            {
                // Each OAuth text value is stored as given, without trimming, so a token with
                // trailing whitespace keeps it.
                HN = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "oauthaccesstokensecret") == 0)
            {
                Hp = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "oauthaccesstokenurl") == 0)
            {
                Hm = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "oauthauthorizationurl") == 0)
            {
                HY = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "oauthclientid") == 0)
            {
                Hi = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "oauthclientsecret") == 0)
            {
                Hb = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "oauthgranttype") == 0)
            {
                HT = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "oauthparams") == 0)
            {
                He = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "oauthpasswordgrantmode") == 0)
            {
                Ho = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "oauthrefreshtokenurl") == 0)
            {
                HQ = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "odataversion") == 0)
            {
                // OData Version accepts any text. Its starting value "AUTO" is just a string here,
                // and nothing checks a new value against it.
                HV = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "pagesize") == 0)
            {
                // No range check is made for Pagesize, so 0 or a negative number is stored as
                // given.
                kfw = Convert.ToInt32(val);
                return true;
            }
            if (TextComparer.Compare(propID, "password") == 0)
            {
                HZ = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "pseudocolumns") == 0)
            {
                WN = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "servertimezone") == 0)
            {
                Wm = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "sharepointssodomain") == 0)
            {
                WY = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "sharepointusesso") == 0)
            {
                // Share Point Use SSO goes through Convert.ToBoolean, so the string "false" turns
                // it off, while an empty string throws FormatException.
                L = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "sslservercert") == 0)
            {
                We = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "storedproceduresasviews") == 0)
            {
                kgd = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "supportsexpand") == 0)
            {
                // Supports Expand is stored like the other flags, so a boxed integer 0 sets it to
                // false and any other integer sets it to true.
                x = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "supportsfilter") == 0)
            {
                kge = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "supportsformulas") == 0)
            {
                kgf = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "timeout") == 0)
            {
                // Timeout is stored as an int, like Pagesize. The string "30" becomes 30, while
                // "30s" throws FormatException before the field changes.
                kgg = Convert.ToInt32(val);
                return true;
            }
            if (TextComparer.Compare(propID, "url") == 0)
            {
                WA = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "useclientsidepaging") == 0)
            {
                kgh = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "useetags") == 0)
            {
                kgi = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "useidurl") == 0)
            {
                kgj = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "user") == 0)
            {
                // User takes any text, and a null val is stored as an empty string, the same as
                // its starting value.
                WQ = Convert.ToString(val);
                return true;
            }
            if (TextComparer.Compare(propID, "usesimplenames") == 0)
            {
                kgk = Convert.ToBoolean(val);
                return true;
            }
            if (TextComparer.Compare(propID, "verbosity") == 0)
            {
                // Verbosity goes through Convert.ToString even though its value looks numeric, so
                // the integer 2 is stored as "2", and TryGetSetting later returns a string.
                Wk = Convert.ToString(val);
                return true;
            }
            // Reached only when no identifier matched, so nothing was converted or assigned.
            return false;
        }

        /// <summary>
        /// Maps either the compact or the spaced spelling of a setting to its spaced display name,
        /// the form ListSettingNames returns and ClearSetting tests. For example, "MaxRows" and
        /// "Max Rows" both give "Max Rows". It uses the same pairs of spellings as IsKnownSetting,
        /// so a name that passes that check gets a display name here, and any other name gets an
        /// empty string.
        /// </summary>
        public override string GetCanonicalName(string propName)
        {
            // The result is the spaced form even when the caller passed the compact one, so it can
            // be handed straight to ClearSetting, which tests only spaced names.
            if (TextComparer.Compare(propName, "AuthKey") == 0 || TextComparer.Compare(propName, "Auth Key") == 0)
            {
                return "Auth Key";
            }
            if (TextComparer.Compare(propName, "AuthScheme") == 0 || TextComparer.Compare(propName, "Auth Scheme") == 0)
            {
                return "Auth Scheme";
            }
            if (TextComparer.Compare(propName, "AuthToken") == 0 || TextComparer.Compare(propName, "Auth Token") == 0)
            {
                return "Auth Token";
            }
            if (TextComparer.Compare(propName, "AzureADTenant") == 0 || TextComparer.Compare(propName, "Azure AD Tenant") == 0)
            {
                return "Azure AD Tenant";
            }
            if (TextComparer.Compare(propName, "AzureResource") == 0 || TextComparer.Compare(propName, "Azure Resource") == 0)
            {
                return "Azure Resource";
            }
            if (TextComparer.Compare(propName, "AzureTenant") == 0 || TextComparer.Compare(propName, "Azure Tenant") == 0)
            {
                return "Azure Tenant";
            }
            if (TextComparer.Compare(propName, "BrowsableSchemas") == 0 || TextComparer.Compare(propName, "Browsable Schemas") == 0)
            {
                return "Browsable Schemas";
            }
            if (TextComparer.Compare(propName, "ContinueOnError") == 0 || TextComparer.Compare(propName, "Continue On Error") == 0)
            {
                return "Continue On Error";
            }
            if (TextComparer.Compare(propName, "Cookies") == 0 || TextComparer.Compare(propName, "Cookies") == 0)
            {
                return "Cookies";
            }
            if (TextComparer.Compare(propName, "CustomHeaders") == 0 || TextComparer.Compare(propName, "Custom Headers") == 0)
            {
                return "Custom Headers";
            }
            if (TextComparer.Compare(propName, "CustomUrlParams") == 0 || TextComparer.Compare(propName, "Custom Url Params") == 0)
            {
                return "Custom Url Params";
            }
            if (TextComparer.Compare(propName, "DataFormat") == 0 || TextComparer.Compare(propName, "Data Format") == 0)
            {
                return "Data Format";
            }
            if (TextComparer.Compare(propName, "EnableAtomicBatchOperations") == 0 || TextComparer.Compare(propName, "Enable Atomic Batch Operations") == 0)
            {
                return "Enable Atomic Batch Operations";
            }
            if (TextComparer.Compare(propName, "ExpandAsterisk") == 0 || TextComparer.Compare(propName, "Expand Asterisk") == 0)
            {
                return "Expand Asterisk";
            }
            // Words written in capitals stay in capitals, so "FeedURL" maps to "Feed URL", and
            // "SSLServerCert" further down maps to "SSL Server Cert".
            if (TextComparer.Compare(propName, "FeedURL") == 0 || TextComparer.Compare(propName, "Feed URL") == 0)
            {
                return "Feed URL";
            }
            if (TextComparer.Compare(propName, "IncludeNavigationParentColumns") == 0 || TextComparer.Compare(propName, "Include Navigation Parent Columns") == 0)
            {
                return "Include Navigation Parent Columns";
            }
            if (TextComparer.Compare(propName, "IncludeReferenceColumn") == 0 || TextComparer.Compare(propName, "Include Reference Column") == 0)
            {
                return "Include Reference Column";
            }
            if (TextComparer.Compare(propName, "MaxFilterLength") == 0 || TextComparer.Compare(propName, "Max Filter Length") == 0)
            {
                return "Max Filter Length";
            }
            if (TextComparer.Compare(propName, "MaxRows") == 0 || TextComparer.Compare(propName, "Max Rows") == 0)
            {
                return "Max Rows";
            }
            if (TextComparer.Compare(propName, "MaxSelectLength") == 0 || TextComparer.Compare(propName, "Max Select Length") == 0)
            {
                return "Max Select Length";
            }
            if (TextComparer.Compare(propName, "NavigationPropertiesAsViews") == 0 || TextComparer.Compare(propName, "Navigation Properties As Views") == 0)
            {
                return "Navigation Properties As Views";
            }
            // For OAuth settings the display form keeps "OAuth" unsplit, so "OAuthRefreshTokenURL"
            // gives "OAuth Refresh Token URL".
            if (TextComparer.Compare(propName, "OAuthAccessToken") == 0 || TextComparer.Compare(propName, "OAuth Access Token") == 0)
            {
                return "OAuth Access Token";
            }
            if (TextComparer.Compare(propName, "OAuthAccessTokenSecret") == 0 || TextComparer.Compare(propName, "OAuth Access Token Secret") == 0)
            {
                return "OAuth Access Token Secret";
            }
            if (TextComparer.Compare(propName, "OAuthAccessTokenURL") == 0 || TextComparer.Compare(propName, "OAuth Access Token URL") == 0)
            {
                return "OAuth Access Token URL";
            }
            if (TextComparer.Compare(propName, "OAuthAuthorizationURL") == 0 || TextComparer.Compare(propName, "OAuth Authorization URL") == 0)
            {
                return "OAuth Authorization URL";
            }
            if (TextComparer.Compare(propName, "OAuthClientId") == 0 || TextComparer.Compare(propName, "OAuth Client Id") == 0)
            {
                return "OAuth Client Id";
            }
            if (TextComparer.Compare(propName, "OAuthClientSecret") == 0 || TextComparer.Compare(propName, "OAuth Client Secret") == 0)
            {
                return "OAuth Client Secret";
            }
            if (TextComparer.Compare(propName, "OAuthGrantType") == 0 || TextComparer.Compare(propName, "OAuth Grant Type") == 0)
            {
                return "OAuth Grant Type";
            }
            if (TextComparer.Compare(propName, "OAuthParams") == 0 || TextComparer.Compare(propName, "OAuth Params") == 0)
            {
                return "OAuth Params";
            }
            if (TextComparer.Compare(propName, "OAuthPasswordGrantMode") == 0 || TextComparer.Compare(propName, "OAuth Password Grant Mode") == 0)
            {
                return "OAuth Password Grant Mode";
            }
            if (TextComparer.Compare(propName, "OAuthRefreshTokenURL") == 0 || TextComparer.Compare(propName, "OAuth Refresh Token URL") == 0)
            {
                return "OAuth Refresh Token URL";
            }
            // OData Version works the same way: "ODataVersion" gives "OData Version", keeping
            // "OData" as one word.
            if (TextComparer.Compare(propName, "ODataVersion") == 0 || TextComparer.Compare(propName, "OData Version") == 0)
            {
                return "OData Version";
            }
            if (TextComparer.Compare(propName, "Pagesize") == 0 || TextComparer.Compare(propName, "Pagesize") == 0)
            {
                return "Pagesize";
            }
            if (TextComparer.Compare(propName, "Password") == 0 || TextComparer.Compare(propName, "Password") == 0)
            {
                return "Password";
            }
            if (TextComparer.Compare(propName, "PseudoColumns") == 0 || TextComparer.Compare(propName, "Pseudo Columns") == 0)
            {
                return "Pseudo Columns";
            }
            if (TextComparer.Compare(propName, "ServerTimeZone") == 0 || TextComparer.Compare(propName, "Server Time Zone") == 0)
            {
                return "Server Time Zone";
            }
            if (TextComparer.Compare(propName, "SharePointSSODomain") == 0 || TextComparer.Compare(propName, "Share Point SSO Domain") == 0)
            {
                return "Share Point SSO Domain";
            }
            // Both Share Point names map to forms with "Share Point" as two words, so
            // "SharePointUseSSO" gives "Share Point Use SSO".
            if (TextComparer.Compare(propName, "SharePointUseSSO") == 0 || TextComparer.Compare(propName, "Share Point Use SSO") == 0)
            {
                return "Share Point Use SSO";
            }
            if (TextComparer.Compare(propName, "SSLServerCert") == 0 || TextComparer.Compare(propName, "SSL Server Cert") == 0)
            {
                return "SSL Server Cert";
            }
            if (TextComparer.Compare(propName, "StoredProceduresAsViews") == 0 || TextComparer.Compare(propName, "Stored Procedures As Views") == 0)
            {
                return "Stored Procedures As Views";
            }
            if (TextComparer.Compare(propName, "SupportsExpand") == 0 || TextComparer.Compare(propName, "Supports Expand") == 0)
            {
                return "Supports Expand";
            }
            if (TextComparer.Compare(propName, "SupportsFilter") == 0 || TextComparer.Compare(propName, "Supports Filter") == 0)
            {
                return "Supports Filter";
            }
            if (TextComparer.Compare(propName, "SupportsFormulas") == 0 || TextComparer.Compare(propName, "Supports Formulas") == 0)
            {
                return "Supports Formulas";
            }
            if (TextComparer.Compare(propName, "Timeout") == 0 || TextComparer.Compare(propName, "Timeout") == 0)
            {
                return "Timeout";
            }
            if (TextComparer.Compare(propName, "URL") == 0 || TextComparer.Compare(propName, "URL") == 0)
            {
                return "URL";
            }
            if (TextComparer.Compare(propName, "UseClientSidePaging") == 0 || TextComparer.Compare(propName, "Use Client Side Paging") == 0)
            {
                return "Use Client Side Paging";
            }
            if (TextComparer.Compare(propName, "UseEtags") == 0 || TextComparer.Compare(propName, "Use Etags") == 0)
            {
                return "Use Etags";
            }
            if (TextComparer.Compare(propName, "UseIdURL") == 0 || TextComparer.Compare(propName, "Use Id URL") == 0)
            {
                return "Use Id URL";
            }
            if (TextComparer.Compare(propName, "User") == 0 || TextComparer.Compare(propName, "User") == 0)
            {
                return "User";
            }
            if (TextComparer.Compare(propName, "UseSimpleNames") == 0 || TextComparer.Compare(propName, "Use Simple Names") == 0)
            {
                return "Use Simple Names";
            }
            if (TextComparer.Compare(propName, "Verbosity") == 0 || TextComparer.Compare(propName, "Verbosity") == 0)
            {
                return "Verbosity";
            }
            // Reached when no pair of spellings matched. The empty string, not null and not an
            // exception, tells the caller that the name is unknown.
            return "";
        }

        /// <summary>
        /// Fills entries with the current value of each setting, but only for keys the list does
        /// not already hold, so values a caller placed there first are left as they are. Despite
        /// the method's name, the values written are the fields as they stand now, so after
        /// TrySetSetting("timeout", 30) the Timeout entry receives "30", not "60". Values are
        /// written as text: bools become "True" or "False", and ints become their decimal form.
        /// </summary>
        public override void AddDefaultEntries(ArgumentList entries)
        {
            // The presence check and the call on entries build the key with two different
            // StringUtil calls, Nq and NU. A setting is skipped only when ContainsKey finds the
            // key that the Nq call returns.
            if (!entries.ContainsKey(StringUtil.Nq("AuthKey")))
            {
                // On a string field ToString returns the same text, but the field must be non-null
                // for the call to succeed. ResetDefaults starts every string field at a literal
                // value.
                entries.S(StringUtil.NU("AuthKey"), D.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("AuthScheme")))
            {
                entries.S(StringUtil.NU("AuthScheme"), H.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("AuthToken")))
            {
                entries.S(StringUtil.NU("AuthToken"), W.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("AzureADTenant")))
            {
                entries.S(StringUtil.NU("AzureADTenant"), J.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("AzureResource")))
            {
                entries.S(StringUtil.NU("AzureResource"), C.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("AzureTenant")))
            {
                entries.S(StringUtil.NU("AzureTenant"), this.l.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("BrowsableSchemas")))
            {
                entries.S(StringUtil.NU("BrowsableSchemas"), N.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("ContinueOnError")))
            {
                // Boolean fields are written through bool.ToString, which gives "True" or "False"
                // with a capital first letter, for example "True" for Continue On Error after
                // ResetDefaults.
                entries.S(StringUtil.NU("ContinueOnError"), kfo.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("Cookies")))
            {
                entries.S(StringUtil.NU("Cookies"), b.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("CustomHeaders")))
            {
                entries.S(StringUtil.NU("CustomHeaders"), s.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("CustomUrlParams")))
            {
                entries.S(StringUtil.NU("CustomUrlParams"), this.T.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("DataFormat")))
            {
                entries.S(StringUtil.NU("DataFormat"), e.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("EnableAtomicBatchOperations")))
            {
                entries.S(StringUtil.NU("EnableAtomicBatchOperations"), E.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("ExpandAsterisk")))
            {
                entries.S(StringUtil.NU("ExpandAsterisk"), A.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("FeedURL")))
            {
                entries.S(StringUtil.NU("FeedURL"), o.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("IncludeNavigationParentColumns")))
            {
                entries.S(StringUtil.NU("IncludeNavigationParentColumns"), n.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("IncludeReferenceColumn")))
            {
                entries.S(StringUtil.NU("IncludeReferenceColumn"), kfq.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("MaxFilterLength")))
            {
                // Int fields are written through int.ToString with the current culture, so the
                // starting -1 of Max Filter Length and the 1000 of Max Select Length below become
                // text.
                entries.S(StringUtil.NU("MaxFilterLength"), kfr.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("MaxRows")))
            {
                entries.S(StringUtil.NU("MaxRows"), P.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("MaxSelectLength")))
            {
                entries.S(StringUtil.NU("MaxSelectLength"), this.j.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("NavigationPropertiesAsViews")))
            {
                entries.S(StringUtil.NU("NavigationPropertiesAsViews"), kft.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("OAuthAccessToken")))
            {
                // OAuth entries are copied as their current text. After TrySetSetting the list
                // receives the value that was set, and after ResetDefaults it receives an empty
                // string.
                entries.S(StringUtil.NU("OAuthAccessToken"), HN.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("OAuthAccessTokenSecret")))
            {
                entries.S(StringUtil.NU("OAuthAccessTokenSecret"), Hp.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("OAuthAccessTokenURL")))
            {
                entries.S(StringUtil.NU("OAuthAccessTokenURL"), Hm.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("OAuthAuthorizationURL")))
            {
                entries.S(StringUtil.NU("OAuthAuthorizationURL"), HY.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("OAuthClientId")))
            {
                entries.S(StringUtil.NU("OAuthClientId"), Hi.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("OAuthClientSecret")))
            {
                entries.S(StringUtil.NU("OAuthClientSecret"), Hb.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("OAuthGrantType")))
            {
                entries.S(StringUtil.NU("OAuthGrantType"), HT.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("OAuthParams")))
            {
                entries.S(StringUtil.NU("OAuthParams"), He.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("OAuthPasswordGrantMode")))
            {
                entries.S(StringUtil.NU("OAuthPasswordGrantMode"), Ho.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("OAuthRefreshTokenURL")))
            {
                entries.S(StringUtil.NU("OAuthRefreshTokenURL"), HQ.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("ODataVersion")))
            {
                entries.S(StringUtil.NU("ODataVersion"), HV.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("Pagesize")))
            {
                entries.S(StringUtil.NU("Pagesize"), kfw.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("Password")))
            {
                // Password and User below follow the same rule: an empty string is still added
                // when the key is missing, so the key is present even when no value was set.
                entries.S(StringUtil.NU("Password"), HZ.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("PseudoColumns")))
            {
                entries.S(StringUtil.NU("PseudoColumns"), WN.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("ServerTimeZone")))
            {
                entries.S(StringUtil.NU("ServerTimeZone"), Wm.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("SharePointSSODomain")))
            {
                entries.S(StringUtil.NU("SharePointSSODomain"), WY.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("SharePointUseSSO")))
            {
                // Share Point Use SSO is written as "False" after ResetDefaults, like the other
                // boolean settings that start false.
                entries.S(StringUtil.NU("SharePointUseSSO"), L.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("SSLServerCert")))
            {
                entries.S(StringUtil.NU("SSLServerCert"), We.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("StoredProceduresAsViews")))
            {
                entries.S(StringUtil.NU("StoredProceduresAsViews"), kgd.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("SupportsExpand")))
            {
                entries.S(StringUtil.NU("SupportsExpand"), x.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("SupportsFilter")))
            {
                entries.S(StringUtil.NU("SupportsFilter"), kge.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("SupportsFormulas")))
            {
                entries.S(StringUtil.NU("SupportsFormulas"), kgf.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("Timeout")))
            {
                // Timeout is written the same way, as "60" right after ResetDefaults. An existing
                // Timeout key keeps its own value, even if that value differs from the field.
                entries.S(StringUtil.NU("Timeout"), kgg.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("URL")))
            {
                entries.S(StringUtil.NU("URL"), WA.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("UseClientSidePaging")))
            {
                entries.S(StringUtil.NU("UseClientSidePaging"), kgh.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("UseEtags")))
            {
                entries.S(StringUtil.NU("UseEtags"), kgi.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("UseIdURL")))
            {
                entries.S(StringUtil.NU("UseIdURL"), kgj.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("User")))
            {
                entries.S(StringUtil.NU("User"), WQ.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("UseSimpleNames")))
            {
                entries.S(StringUtil.NU("UseSimpleNames"), kgk.ToString());
            }
            if (!entries.ContainsKey(StringUtil.Nq("Verbosity")))
            {
                // Verbosity is already text and is written as it is. Here too an existing
                // Verbosity key wins over the field.
                entries.S(StringUtil.NU("Verbosity"), Wk.ToString());
            }
        }
    }
}

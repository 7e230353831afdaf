/*
 * Holds fixed identity strings for the provider, lists of connection-property names grouped as
 * passwords, secrets and OAuth tokens, a keyword list and a comparison-operator list, all as
 * static members shared by every caller. GetPropertyValue maps a requested property name to a
 * value by testing names in a fixed order, handing some names to license, node and environment
 * helpers. GetStoreHandle passes store lookups to StoreRegistry, which wraps a property catalog in
 * a RowReader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DataAccess
{
    internal sealed class ProviderSettings
    {
        public static string BuildNumber = "8839";

        public static string DatasourceName = "Google Analytics";

        public static string ProductCode = "DARJA";

        public static string ProviderInvariantName = "System.Data.CData.GoogleAnalytics";

        public static string EditionName = "ADO.NET Provider .NET Standard 2.0";

        public static string VersionNumber = "23.0.8839.0";

        public static string ProductName = "CData ADO.NET Provider for Google Analytics 2023 (.NET Standard)";

        /// <summary>
        /// Each prefix is an underscore followed by one of StoreRegistry's internal store keys
        /// ("ado", "synch", "datahubh").
        /// </summary>
        public static string[] ReservedPrefixes = new string[3] { "_ado", "_synch", "_datahubh" };

        /// <summary>
        /// Kept apart from secretKeys so GetPasswordKeys and GetSecretKeys can return each group
        /// alone, while GetSensitiveKeys joins them.
        /// </summary>
        private static string[] passwordKeys = new string[6] { "FirewallPassword", "OAuthJWTCertPassword", "OdaPassword", "Password", "ProxyPassword", "PWD" };

        private static string[] secretKeys = new string[10]
        {
        "OAuthAccessToken", "OAuthClientSecret", "OAuthEncryptKey", "OAuthJWTCert", "OAuthRefreshToken", "OAuthVerifier", "OEMKey", "PLI", "SSLCert", "SSLServerCert"
        };

        private static string[] oauthTokenKeys = new string[4] { "OAuthAccessToken", "OAuthExpiresIn", "OAuthRefreshToken", "OAuthTokenTimestamp" };

        /// <summary>
        /// Shared empty array returned by GetNoKeys, so callers get a non-null result without a new
        /// allocation on each call.
        /// </summary>
        private static string[] noKeys = new string[0];

        private static string[] comparisonOperators;

        private static string keywordList;

        private static object keywordLock = new object();

        public static bool FipsEnabled = true;

        public static string GetKeywordList()
        {
            // The lock makes the null check and first assignment happen once even when threads
            // call together; every later call returns the same comma-separated string, which ends
            // with a trailing comma.
            lock (keywordLock)
            {
                if (keywordList == null)
                {
                    keywordList = "oauth,assignedid,orderby,limit,like,select,";
                }
                return keywordList;
            }
        }

        public static string[] GetComparisonOperators()
        {
            // Built on the first call and cached, so later calls return the same array instance;
            // word operators such as "NOT LIKE", "AND" and "OR" sit in the same list as the
            // symbols.
            if (comparisonOperators == null)
            {
                comparisonOperators = new List<string>
            {
            "=",
            ">",
            "<",
            ">=",
            "<=",
            "<>",
            "!=",
            "LIKE",
            "NOT LIKE",
            "AND",
            "OR",
            "IN"
            }.ToArray();
            }
            return comparisonOperators;
        }

        /// <summary>
        /// Returns null when the name is not one of StoreRegistry.StoreNames.
        /// </summary>
        public static RowReader GetStoreHandle(string b)
        {
            return StoreRegistry.FindStore(b);
        }

        /// <summary>
        /// Returns the static array itself, so a caller that writes into it changes the list for
        /// every later caller; the same holds for GetPasswordKeys, GetOAuthTokenKeys and GetNoKeys.
        /// </summary>
        public static string[] GetSecretKeys()
        {
            return secretKeys;
        }

        public static string[] GetPasswordKeys()
        {
            return passwordKeys;
        }

        public static string[] GetSensitiveKeys()
        {
            // Builds a fresh 16-entry array on each call: the 10 secret keys at indexes 0 to 9,
            // then the 6 password keys at 10 to 15, so edits to the result never reach the static
            // lists.
            string[] b = new string[secretKeys.Length + passwordKeys.Length];
            Array.Copy(secretKeys, 0, b, 0, secretKeys.Length);
            Array.Copy(passwordKeys, 0, b, secretKeys.Length, passwordKeys.Length);
            return b;
        }

        public static string[] GetOAuthTokenKeys()
        {
            return oauthTokenKeys;
        }

        public static string[] GetNoKeys()
        {
            return noKeys;
        }

        public static void EnableFipsCompliance()
        {
            // Passes the setting as a connection-string fragment to a new ConnectionStringApplier;
            // the FipsEnabled field is neither read nor changed here.
            new ConnectionStringApplier().b("UseFIPSCompliantAPI=true");
        }

        public static string GetPropertyValue(string b)
        {
            // Names are tested in this order and the first match returns; a name that matches none
            // falls through to the final null.
            if (StringUtil.Iq("Product", b))
            {
                return ProductName;
            }
            if (StringUtil.Iq("Edition", b))
            {
                return EditionName;
            }
            if (StringUtil.Iq("Version", b))
            {
                // A literal rather than the VersionNumber field, so the two must be changed
                // together.
                return "23.0.8839.0";
            }
            if (StringUtil.Iq("Datasource", b))
            {
                return DatasourceName;
            }
            if (StringUtil.Iq("NodeId", b))
            {
                return NodeIdProvider.a();
            }
            if (StringUtil.Iq("HelpURL", b))
            {
                return "https://cdn.cdata.example/help/DAJ/ado/default.htm";
            }
            if (StringUtil.Iq("SKU", b))
            {
                return "DAJ";
            }
            if (StringUtil.Iq("Lang", b))
            {
                return "en";
            }
            if (StringUtil.Iq("License", b))
            {
                return LicenseValidator.S();
            }
            if (StringUtil.Iq("Location", b))
            {
                // File path of the assembly that contains this class.
                return Assembly.GetExecutingAssembly().Location;
            }
            if (StringUtil.Iq("Environment", b))
            {
                // Version of the running common language runtime, not of this provider.
                return Environment.Version.ToString();
            }
            if (StringUtil.Iq("DataSyncVersion", b))
            {
                return "Standard";
            }
            if (StringUtil.Iq("DataSyncCategory", b))
            {
                return "Source";
            }
            if (StringUtil.Iq("AppCfg", b))
            {
                return "OAUTH_WEB";
            }
            if (StringUtil.Iq("DefaultLocation", b))
            {
                // The path still holds an unexpanded environment variable, so callers must expand
                // it before use.
                return GetDefaultLocation();
            }
            if (StringUtil.Iq("RealDB", b))
            {
                return "false";
            }
            if (StringUtil.Iq("MarketingCategory", b))
            {
                return "marketing";
            }
            if (StringUtil.Iq("WhiteLabel", b))
            {
                return "false";
            }
            if (StringUtil.Iq("SNO", b))
            {
                // Any exception from the license call becomes null, the same result an unknown
                // name gives, so callers cannot tell the two apart.
                try
                {
                    return LicenseValidator.f((bool[])null, (bool[])null, (int[])null);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }

        public static VersionChecker GetLicenseStatus()
        {
            return LicenseValidator.a();
        }

        private static string GetDefaultLocation()
        {
            return "%APPDATA%\\CData\\GoogleAnalytics Data Provider\\Schema";
        }
    }

}

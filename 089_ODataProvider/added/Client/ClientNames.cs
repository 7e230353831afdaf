// Short names that ODataClient, ConnectionPropertyMapper and TestConnectionOperation call on built types
// (one line each where a twin is built).
using System.Globalization;
using EvdeFen.Sql;

namespace ODataProvider {
    public static partial class StringUtil {
        /// <summary>count bytes from offset as UTF-8 text (the $count body, its UTF-8 BOM skipped by the caller).</summary>
        public static string NJ(byte[] data, int offset, int count) { return StringHelper.Mh(data, offset, count); }

        /// <summary>A number in the given culture, else the default (SetODataVersion: "4.0", 3.0).</summary>
        public static double A(string text, double defaultValue, System.IFormatProvider provider) { return P(text, defaultValue, provider); }

        /// <summary>Texts as a list (the error paths of ErrorPathTable for XmlNavigator.ApplyFilters).</summary>
        public static ItemList<string> GN(string[] items) {
            ItemList<string> list = new ItemList<string>();
            foreach (string item in items) {
                list.Add(item);
            }
            return list;
        }
    }

    internal static partial class HashUtil {
        /// <summary>The connection's map that outlives one operation: ServiceDocumentHandler keeps the service
        /// document's "@odata.context" there (j), ODataClient.GetMetadataEndpoint reads it back (eW).</summary>
        public static KeyValueMap<string, object> WB(IStreamContext context) { return ((ODataConnection2)context.DV("connection")).connectionProperties; }

        /// <summary>The value under key, null for none.</summary>
        public static object eW(KeyValueMap<string, object> map, string key) { return map.ContainsKey(key) ? map.N(key) : null; }

        /// <summary>The connection's HTTP settings copied onto the request's row (088's twin
        /// ProviderHelpers.ApplyConnectionProperties, which AzureAuthenticatorBase and ConnectionPropertyMapper call here).</summary>
        public static void g(DataRow2 settings, IDataConnection connection) {
            settings.Lc("usehttpkeepalive", "true");
            settings.Lc("connectionid", connection.GetConnectionProperty("_userconnection"));
            // Connection property -> settings name, as the twin copies them when set.
            string[] names = {
                "UsePlatformSSLValidator", "UsePlatformSSLValidator", "SSLCert", "SSLCert", "SSLServerCert", "SSLCert",
                "Logfile", "Logfile", "Verbosity", "Verbosity", "charset", "charset", "FirewallServer", "firewall_server",
                "FirewallUser", "firewall_user", "FirewallPassword", "firewall_password", "FirewallPort", "firewall_port",
                "ProxySSLType", "proxy_ssltype", "ProxyServer", "proxy_server", "ProxyUser", "proxy_user",
                "ProxyPassword", "proxy_password", "ProxyPort", "proxy_port", "ProxyExceptions", "proxy_exceptions",
                "Timeout", "timeout", "UseHTTPKeepAlive", "usehttpkeepalive", "RecordToFile", "recordtofile",
                "kerberosspn", "kerberosspn", "kerberostoken", "kerberostoken", "KerberosKDC", "KerberosKDC",
                "KerberosRealm", "KerberosRealm", "KerberosServiceRealm", "KerberosServiceRealm",
                "OAuthTokenLeaseTime", "OAuthTokenLeaseTime" };
            for (int i = 0; i < names.Length; i += 2) {
                if (!StringUtil.Nm(connection.GetConnectionProperty(names[i]))) {
                    settings.Lc(names[i + 1], connection.GetConnectionProperty(names[i]));
                }
            }
            if (StringUtil.Nm(settings.Dq("PageSize")) && !StringUtil.Nm(connection.GetConnectionProperty("PageSize"))) {
                settings.Lc("PageSize", connection.GetConnectionProperty("PageSize"));
            }
            string firewallType = connection.GetConnectionProperty("FirewallType");
            if (!StringUtil.Nm(firewallType) && !firewallType.ToUpper().Equals("NONE")) {
                settings.Lc("firewall_type", firewallType.ToUpper());
            }
            if (!StringUtil.Nm(connection.GetConnectionProperty("ProxyAutoDetect"))) {
                settings.Lc("proxy_auto", connection.GetConnectionProperty("ProxyAutoDetect").ToUpper());
            }
            if (!StringUtil.Nm(connection.GetConnectionProperty("ProxyAuthScheme"))) {
                settings.Lc("proxy_authscheme", connection.GetConnectionProperty("ProxyAuthScheme").ToUpper());
            }
        }

        /// <summary>"a=1; b=2" as the row's cookies, each at its place in the text (088's ProviderHelpers.ApplyCookies).</summary>
        public static void u(string cookies, DataRow2 settings) {
            string[] parts = cookies.Split(';');
            for (int i = 0; i < parts.Length; i++) {
                string part = parts[i].Trim();
                int eq = part.IndexOf('=');
                if (eq > -1) {
                    settings.Mw("cookiename", part.Substring(0, eq), i);
                    settings.Mw("cookievalue", part.Substring(eq + 1), i);
                }
            }
        }

        /// <summary>One more cookie on the row (088's AddCookie with no index: appended).</summary>
        public static void W(DataRow2 settings, string name, string value) {
            settings.Le("cookiename", name);
            settings.Le("cookievalue", value);
        }
    }

    internal static class ClientNames {
        /// <summary>Whether a header is set (LoadMetadataOrFeed's "accept", then removed).</summary>
        public static bool Contains(this ArgumentList list, string key) { return list.ContainsKey(key); }

        /// <summary>Runs operation on input, each row it writes handed to listener (TestConnectionOperation and
        /// EntitySetTableReader hear them as ProcessEntry; DeleteOperation passes no listener: the rows go to none).</summary>
        public static void ML(this IStreamContext context, CommandBase operation, DataRow2 input, IOperationListener listener) {
            foreach (DataRow2 row in context.LV(operation, input)) {
                listener?.ProcessEntry(row);
            }
        }

        extension(SchemaInfo2 schema) {
            /// <summary>The schema's entity sets (TestConnectionOperation: metadata found when a schema has one).</summary>
            public ItemList<SchemaEntryComparer> V => schema.EntitySetList;
        }
    }

    /// <summary>A row an operation writes, told to the one that ran it (IStreamContext.ML).</summary>
    internal partial interface IOperationListener {
        void ProcessEntry(DataRow2 row);
    }
}

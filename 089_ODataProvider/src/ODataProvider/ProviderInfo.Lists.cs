// The lists of the provider's resource that the connection reads through ProviderInfo, as
// 087's ConnectionDefaults holds them (the same lists under its names: d/k/w/L, f() the SQL
// capabilities, f(category) the connection properties, e() the usage reporter, H() FIPS mode). No
// part holds that resource: the sensitive, masked and hidden-in-log lists (K, i, l) are the properties
// that ODataConnectionStringBuilder marks [PasswordPropertyText(true)] (FirewallPassword, Password,
// ProxyPassword, SSLClientCertPassword; 088's ProviderSettings names its password keys so); the other
// lists are empty, the capabilities are no text, the connection properties of a platform (K(platform))
// are a cursor without rows and no usage reporter is set.
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class ProviderInfo {
        private static readonly string[] None = new string[0];
        private static bool fipsMode;
        private static readonly string[] Passwords = typeof(System.Data.CData.OData.ODataConnectionStringBuilder).GetProperties()
            .Where(p => p.GetCustomAttribute<PasswordPropertyTextAttribute>()?.Password == true).Select(p => p.Name).ToArray();

        /// <summary>The connection-key (sensitive) properties.</summary>
        public static string[] K() { return Passwords; }

        /// <summary>The properties whose values are masked.</summary>
        public static string[] i() { return Passwords; }

        /// <summary>The properties that are logged.</summary>
        public static string[] P() { return None; }

        /// <summary>The credential (OAuth) properties, masked when InitiateOAuth is OFF (087's L()).</summary>
        public static string[] j() { return None; }

        /// <summary>The properties whose values are hidden in the log.</summary>
        public static string[] l() { return Passwords; }

        /// <summary>The reserved words (also the operators that sys_sqlinfo lists).</summary>
        public static string[] y() { return None; }

        /// <summary>The SQL capabilities, comma separated.</summary>
        public static string t() { return ""; }

        /// <summary>The connection properties of a platform (ado, ...), one row each.</summary>
        public static PropertyCursor K(string platform) { return new PropertyCursor(new string[0][]); }

        /// <summary>The usage reporter; none is set.</summary>
        public static ITelemetryReporter N() { return null; }

        /// <summary>Turns FIPS mode on (EnableFIPSMode).</summary>
        public static void B() { fipsMode = true; }

        public static bool IsFipsMode() { return fipsMode; }
    }

    /// <summary>Reads rows of fields: S() moves to the next row, S(field) gives a field of the current row, u() whether the
    /// current property is visible (not hidden: field 6, which GetProviderInfos reads as the hidden flag).</summary>
    internal sealed class PropertyCursor {
        private readonly string[][] rows;
        private int index = -1;

        public PropertyCursor(string[][] rows) { this.rows = rows; }

        public bool S() { return ++index < rows.Length; }

        public string S(int field) {
            string[] row = rows[index];
            return field < row.Length ? row[field] : null;
        }

        public bool u() { return !"true".Equals(S(6), System.StringComparison.OrdinalIgnoreCase); }
    }

    /// <summary>Counts what a connection does (its kind of event, how many).</summary>
    internal interface ITelemetryReporter {
        void Q(IDataConnection2 connection, int kind, int count);
        void l(IDataConnection connection, int kind);
    }
}

// StringUtil's members that ODataConnection2 and the catalog source call and the other helpers
// do not hold, each as its call uses it: d(folder, name, flag), the folder of a schema inside the location
// folder (GetResolvedLocation, the folder and name joined by A; the flag, false at its one call, is not read); Nk(types), the
// table types asked for as a set by upper-case name (null when none is asked, which reads as every type); and
// TA(separator, values, flag), the values joined by the separator (the flag, true at its calls, is not read);
// H(count), the first lines of the current call stack that a failed statement logs (088's GetCallStacks at the
// same place); DefaultIfEmpty(value, default) (Tf under ConnectionWrapper's name), Tr(text, default) (a number
// read in the invariant culture, OAuthManager's refresh percentage); Sort(names), the names in order (ConnectionPool's cache key, whose properties 088's twin
// ConnectionFactory.BuildCacheKey also takes in that order, not in the order they were set); NaiveIntParse (Tk), ToLower (NU), Ik (a template's tokens replaced), Normalize (the pool key in lower case).
using System.Collections.Generic;

namespace ODataProvider {
    public static partial class StringUtil {
        /// <summary>A number with a default (Tk), as DriverDataAccess reads the Verbosity where 087's ReplicationDataAccess calls StringUtil2.ToInt.</summary>
        public static int NaiveIntParse(string text, int defaultValue) { return Tk(text, defaultValue); }

        /// <summary>Ik, each "{name}" of a query template replaced by its value, names without case (087's StringUtil2.ReplaceTokens,
        /// where 087's ReplicateCommand fills the same template: the table and the time check column).</summary>
        public static string Ik(string text, ArgumentList values) {
            if (text == null || values == null) {
                return text;
            }
            foreach (KeyValuePair<object, object> entry in values) {
                string token = "{" + entry.Key + "}";
                int at;
                while ((at = text.IndexOf(token, System.StringComparison.OrdinalIgnoreCase)) >= 0) {
                    text = text.Substring(0, at) + System.Convert.ToString(entry.Value) + text.Substring(at + token.Length);
                }
            }
            return text;
        }

        /// <summary>The connection pool's key in lower case (NU), as 088's ConnectionFactory.BuildCacheKey and 087's DataAccessFactory
        /// end the same key.</summary>
        public static string Normalize(string key) { return NU(key); }

        /// <summary>A name in lower case (NU), as OracleDatabaseMetadata keys its descriptor settings beside ToUpper (Nx).</summary>
        public static string ToLower(string s) { return NU(s); }

        public static string d(string folder, string name, bool flag) {
            return A(folder, name);
        }

        public static IDictionary<string, string> Nk(string[] types) {
            if (types == null) {
                return null;
            }
            Dictionary<string, string> set = new Dictionary<string, string>();
            foreach (string type in types) {
                if (type != null) {
                    set[type.ToUpperInvariant()] = type;
                }
            }
            return set;
        }

        public static string TA(string separator, string[] values, bool flag) {
            return values == null ? null : string.Join(separator, values);
        }

        public static string[] H(int count) {
            string[] frames = new System.Diagnostics.StackTrace(1, false).ToString().Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries);
            if (frames.Length > count) {
                System.Array.Resize(ref frames, count);
            }
            return frames;
        }

        public static string[] Sort(string[] names) {
            string[] sorted = (string[])names.Clone();
            System.Array.Sort(sorted, System.StringComparer.Ordinal);
            return sorted;
        }

        public static string DefaultIfEmpty(string value, string defaultValue) {
            return Tf(value, defaultValue);
        }

        public static double Tr(string text, double defaultValue) {
            return P(text, defaultValue, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

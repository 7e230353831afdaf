// StringUtil's members that ODataConnection2 and the catalog source call and the helpers already written
// do not hold, each settled by its call: d(folder, name, flag), the folder of a schema inside the location
// folder (GetResolvedLocation; the flag, false at its one call, is not settled and not read); Nk(types), the
// table types asked for as a set by upper-case name (null when none is asked, which reads as every type); and
// TA(separator, values, flag), the values joined by the separator (the flag, true at its calls, is not read).
using System.Collections.Generic;

namespace ODataProvider {
    public static partial class StringUtil {
        public static string d(string folder, string name, bool flag) {
            return Nm(folder) ? name : System.IO.Path.Combine(folder, name);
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
    }
}

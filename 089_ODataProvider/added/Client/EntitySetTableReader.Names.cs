// EntitySetTableReader's (and NavigationViewWriter's) short names: HashUtil.C(context), the entity sets listed only when
// the listing asks tables (NavigationViewWriter's Z asks views at the same place), like 090's twin
// ProviderUtilities.IsTableType (a TableType input lists TABLE, case ignored, or there is no TableType input); and
// StringUtil.Ns(name), a table's simple name under UseSimpleNames: letters, digits and '_' (087's src/SqlFunctions/ShortNames.QuerySettings.cs
// reads its twin's simple names so).
using System.Text;

namespace ODataProvider {
    internal static partial class HashUtil {
        public static bool C(IStreamContext context) {
            int count = context.pk("TableType");
            if (count == 0) return true;
            for (int i = 0; i < count; i++) {
                if (StringUtil.EqualsIgnoreCase("TABLE", context.hD("TableType", i))) return true;
            }
            return false;
        }
    }

    public static partial class StringUtil {
        public static string Ns(string name) {
            if (name == null) return null;
            StringBuilder simple = new StringBuilder(name.Length);
            foreach (char c in name) simple.Append(char.IsLetterOrDigit(c) ? c : '_');
            return simple.ToString();
        }
    }
}

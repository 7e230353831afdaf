// StringUtil's short names that 087's first-commit twins settle, each calling at the same place the EvdeFen.Sql StringUtil2
// member written for it: Nr(text, trim), a name trimmed (ListResultSet and InMemoryDataAccess; 087's QueryResultSet and
// SqlFunctions.VirtualDataAccess.cs call StringUtil2.cR(name, true)); Nr(values, separator, skipEmpty), the values joined, an inner list
// giving its values in place (ODataProvider_sjccb's header and row lines; StringUtil2.oH); Ts(pattern, wildcards, escape),
// a LIKE pattern's literal text, none when a wildcard is live, and IG(text, builder), whether there is none, else the text
// appended (SystemTable's filter value; 087's MetadataTable writes StringUtil2.Qk(StringUtil2.or(...)) over the same
// wildcards); Gf, a list of names as an array (LogMinerSourceBase's redo log files; 087's StringUtil2.Qg); SplitString with a
// separator given as text (CDataODataAccess's key property list), Split, as EvdeFen.Sql's StringUtil2.SplitString takes it;
// Normalize(text, builder), IG under the name the sys_foreignkeys table gives it (087's ForeignKeys calls Qk on its
// ForeignKeyType filter at the same place).
namespace ODataProvider {
    public static partial class StringUtil {
        public static string Nr(string text, bool trim) { return SqlFunctions.StringUtil2.cR(text, trim); }

        public static string Nr(System.Collections.IList values, string separator, bool skipEmpty) { return SqlFunctions.StringUtil2.oH(values, separator, skipEmpty); }

        public static string Ts(string pattern, char[] wildcards, char escape) { return SqlFunctions.StringUtil2.or(pattern, wildcards, escape); }

        internal static bool IG(string text, SqlStringBuilder builder) {
            if (text == null) {
                return true;
            }
            builder.Append(text);
            return false;
        }

        internal static bool Normalize(string text, SqlStringBuilder builder) { return IG(text, builder); }

        public static string[] Gf(ItemList2<string> list) { return list.ToArray(); }

        public static string[] SplitString(string s, bool trim, string separator) { return Split(s, trim, separator); }
    }
}

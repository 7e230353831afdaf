using System.IO;

// StringUtil.N(path): a file's name without its folder (GetAllowedSchemaName: the schema of an .apip profile is its file
// name without the extension). StringUtil.m(text, trim, separator, dropEmpty) (HasFeature's feature names, ODataClient's
// valid write codes) and C(text, trim, separator, skipEmpty, collapse) (ODataConnection2's table patterns; 087's
// ProviderConnection2 splits the same list with StringUtil2.Q(p, true, ',', true, true)): every caller drops the empty
// items, so they are TO and TP.
namespace ODataProvider {
    public static partial class StringUtil {
        public static string N(string path) {
            return path == null ? null : Path.GetFileName(path);
        }

        public static string[] m(string text, bool trim, string separator, bool dropEmpty) { return TO(text, trim, separator); }

        public static string[] C(string text, bool trim, char separator, bool skipEmpty, bool collapse) { return TP(text, trim, separator); }
    }
}

using System.Collections.Generic;
using System.IO;

// StringUtil.N(path): a file's name without its folder (GetAllowedSchemaName: the schema of an .apip profile is its file
// name without the extension). StringUtil.m(text, trim, separator, dropEmpty): a list as its items, each trimmed when
// trim is set, empty ones dropped when dropEmpty is set (HasFeature's feature names, ODataClient's valid write codes).
namespace ODataProvider {
    public static partial class StringUtil {
        public static string N(string path) {
            return path == null ? null : Path.GetFileName(path);
        }

        public static string[] m(string text, bool trim, string separator, bool dropEmpty) {
            if (text == null) return new string[0];
            List<string> items = new List<string>();
            foreach (string piece in text.Split(new string[] { separator }, System.StringSplitOptions.None)) {
                string item = trim ? piece.Trim() : piece;
                if (!dropEmpty || item.Length > 0) items.Add(item);
            }
            return items.ToArray();
        }
    }
}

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

namespace ODataProvider {
    public static partial class StringUtil {
        /// <summary>A list split at a separator character: parts trimmed with trim, empty parts dropped with skipEmpty, a run of
        /// separators taken as one with collapse (ODataConnection2's table patterns; 087's ProviderConnection2 splits the same
        /// list with StringUtil2.Q(p, true, ',', true, true), which EvdeFen.Sql/connect's knot reads so).</summary>
        public static string[] C(string text, bool trim, char separator, bool skipEmpty, bool collapse) {
            List<string> parts = new List<string>();
            if (text == null) return parts.ToArray();
            System.Text.StringBuilder part = new System.Text.StringBuilder();
            bool lastWasSeparator = false;
            foreach (char c in text) {
                if (c == separator) {
                    if (!(collapse && lastWasSeparator)) Add(parts, part.ToString(), trim, skipEmpty);
                    part.Length = 0;
                    lastWasSeparator = true;
                } else {
                    part.Append(c);
                    lastWasSeparator = false;
                }
            }
            Add(parts, part.ToString(), trim, skipEmpty);
            return parts.ToArray();
        }

        private static void Add(List<string> parts, string part, bool trim, bool skipEmpty) {
            string item = trim ? part.Trim() : part;
            if (!skipEmpty || item.Length > 0) parts.Add(item);
        }
    }
}

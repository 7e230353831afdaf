// A script item's attribute name parsed ([@][namespace:]name[#n], "*" in a name or namespace), which ListResultSet
// reads a script row's values by (KeyFactory.ry) and OperationDescriptor and CallKeyword test (ColumnDescriptor's
// IsMulti, a "#" part, and IsWildcard, a "*"), like its readable twins, 087's MirorelUtils.ParseItemName/BuildItemName
// and ParsedItemName (the same grammar: names lower-cased, an "@" name kept as written, a second ":" kept in the name,
// "#0", "#x", "x#" with a "*" or an empty name refused) and AttributeItem.GetParsedValue (ODataEntryDocument.nF: a
// wildcard gives the count of the attributes it matches, "name#" the count of the values, "name#n" the n-th value from
// 1, a plain name its one value, refused when it holds more than one). An entry of the driver has no parent items, so
// nF's inherit flag finds nothing more. StringUtil.Ny is the name URI-encoded, as 087's RequestHost encodes a request
// value's name that is no item name (StringUtil2.gz) before it parses it again.
using System;
using System.Collections.Generic;
using System.Text;

namespace ODataProvider {
    internal sealed partial class ColumnDescriptor {
        public string Namespace;
        public string ItemName;
        public string QualifiedName;
        public string FullName;
        public string Version;
        public int VersionNumber = -1;
        public bool IsAtPrefixed;
        public bool IsMulti;
        public bool IsWildcard;

        private ColumnDescriptor() {
        }

        private const int StateStart = 0;
        private const int StateAtPrefix = 1;
        private const int StateNamespace = 2;
        private const int StateHashed = 3;

        internal static ColumnDescriptor ParseItemName(string name) {
            if (name == null || name.Equals("")) {
                return null;
            }
            char[] buffer = new char[name.Length];
            int length = 0;
            ColumnDescriptor result = new ColumnDescriptor();
            int state = StateStart;
            for (int index = 0; index < name.Length; index++) {
                char c = name[index];
                if (c >= 'a' && c <= 'z' || c == '_' || c == '-' || c == '@') {
                    if (index == 0 && c == '@') {
                        state = StateAtPrefix;
                        result.IsAtPrefixed = true;
                    }
                    else {
                        if (state == StateHashed) return null;
                        buffer[length++] = c;
                    }
                    continue;
                }
                if (c >= 'A' && c <= 'Z') {
                    if (state == StateHashed) return null;
                    buffer[length++] = state != StateAtPrefix ? (char)(c + 32) : c;
                    continue;
                }
                if (c >= '0' && c <= '9') {
                    buffer[length++] = c;
                    continue;
                }
                if (c == ':') {
                    if (state == StateStart || state == StateAtPrefix) {
                        result.Namespace = length <= 0 ? null : new string(buffer, 0, length);
                        length = 0;
                        state = StateNamespace;
                    }
                    else {
                        buffer[length++] = c;
                    }
                    continue;
                }
                if (c == '#') {
                    if (state == StateAtPrefix) {
                        buffer[length++] = c;
                        continue;
                    }
                    if (length == 0 || state == StateHashed || result.IsWildcard) return null;
                    result.ItemName = new string(buffer, 0, length);
                    result.IsMulti = true;
                    length = 0;
                    state = StateHashed;
                    continue;
                }
                if (c == '*') {
                    if (state == StateHashed) return null;
                    if (state != StateAtPrefix) result.IsWildcard = true;
                    buffer[length++] = c;
                    continue;
                }
                buffer[length++] = c;
            }
            if (length > 0) {
                if (state == StateAtPrefix) {
                    ColumnDescriptor inner = ParseItemName(new string(buffer, 0, length));
                    if (inner == null) return null;
                    result.ItemName = "@" + inner.ItemName;
                }
                else if (state == StateHashed) {
                    result.Version = new string(buffer, 0, length);
                    if (!int.TryParse(result.Version, out result.VersionNumber) || result.VersionNumber == 0) return null;
                }
                else {
                    result.ItemName = new string(buffer, 0, length);
                }
            }
            if (result.ItemName == null) {
                return null;
            }
            StringBuilder builder = new StringBuilder();
            if (result.Namespace != null) builder.Append(result.Namespace).Append(':');
            builder.Append(result.ItemName);
            result.QualifiedName = builder.ToString();
            if (result.Version != null) builder.Append('#').Append(result.Version);
            result.FullName = builder.ToString();
            return result;
        }
    }

    internal static partial class KeyFactory {
        public static ColumnDescriptor ry(string name) {
            return ColumnDescriptor.ParseItemName(name);
        }
    }

    internal partial class ODataEntryDocument {
        public string nF(ColumnDescriptor key, bool inherit) {
            if (key.IsWildcard) {
                int count = 0;
                foreach (string name in Entry.ps()) {
                    if (Matches(name, key)) count++;
                }
                return "" + count;
            }
            int values = Entry.Dc(key.QualifiedName);
            if (values == 0) {
                return null;
            }
            if (key.IsMulti) {
                if (key.VersionNumber == -1) return values + "";
                return values >= key.VersionNumber ? Entry.Lq(key.QualifiedName, key.VersionNumber - 1) : null;
            }
            if (values > 1) {
                throw new ConnectorException("mirorel:item", "More than one value is available for the attribute '" + key.ItemName + "'. Please be explicit by using a name of the form attrname#1.");
            }
            return Entry.Lq(key.QualifiedName, 0);
        }

        /// <summary>An attribute name against a wildcard name: the namespaces (none when the pattern has none) and the local names, "*" any text.</summary>
        private static bool Matches(string name, ColumnDescriptor pattern) {
            int colon = name.IndexOf(':');
            int at = name.IndexOf('@');
            if (colon != -1 && at >= 0 && colon > at) colon = -1;
            string prefix = colon != -1 ? name.Substring(0, colon) : "";
            string local = colon != -1 ? name.Substring(colon + 1) : name;
            bool namespaceMatches = pattern.Namespace != null ? Glob(prefix, pattern.Namespace) : prefix.Length == 0;
            return namespaceMatches && Glob(local, pattern.ItemName);
        }

        private static bool Glob(string text, string pattern) {
            string regex = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("\\*", ".*") + "$";
            return System.Text.RegularExpressions.Regex.IsMatch(text, regex, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }

    public static partial class StringUtil {
        public static string Ny(string name) { return name == null ? null : Uri.EscapeDataString(name); }
    }
}

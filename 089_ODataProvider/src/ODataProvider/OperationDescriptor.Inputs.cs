// The rest of what OperationDescriptor's inputs name, read from its call sites: RequestContext GetItem, an item of the run
// by name, made when missing (SetMode is called on it at once, so it is never none); HasFlag, an engine flag (the flags
// are FeatureFlags', 087's ResourceSettings.GetFlag); GetStreamNames/GetStream, the objects handed to the run by name
// (N, GetObject), the stream inputs among them named "STREAM:" and the input's name (CheckStreamInputs); ODataEntryDocument
// SetMode (087's SetCaseSensitive: this driver's item store has one mode, as its (name, caseSensitive, hashBased)
// constructor takes none), FindNames, the names that match a wildcard input (087's MatchKeys, GlobMatcher.N the match)
// and SetPrefix, the prefix of the output's namespace (DefaultPrefix). KeyFactory.ParsePath reads the key of an OData
// path's last segment into the path item: "Customers('A')" gives _defaultVALUE=A, "Orders(Id=1,Line=2)" Id and Line
// (the callers read _defaultVALUE for a single key and the key columns by name); true when the path names an entry.
using System.Collections.Generic;
using System.Text;

namespace ODataProvider {
    internal sealed partial class RequestContext {
        public ODataEntryDocument GetItem(string name) { return GetOrCreateInput(name); }

        public bool HasFlag(int flag) { return FeatureFlags.C(flag); }

        public ObjectList GetStreamNames() { return new ObjectList(new List<string>(objects.Keys).ToArray()); }

        public object GetStream(string name) { return GetObject(name); }
    }

    internal partial class ODataEntryDocument {
        public string DefaultPrefix;

        public void SetMode(bool caseSensitive) { }

        public ObjectList FindNames(string pattern, bool inherit) {
            ObjectList names = new ObjectList();
            foreach (string name in Entry.ps()) {
                if (GlobMatcher.N(name, pattern)) names.Add(name);
            }
            return names;
        }

        public void SetPrefix(string prefix) { DefaultPrefix = prefix; }
    }

    internal static partial class KeyFactory {
        public static bool ParsePath(string path, ODataEntryDocument pathInfo) {
            if (string.IsNullOrEmpty(path)) return false;
            List<string> segments = SplitOutside(path.Trim('/'), '/');
            string segment = segments[segments.Count - 1];
            int open = segment.IndexOf('(');
            if (open < 0 || !segment.EndsWith(")") || segment.Length - open <= 2) return false;
            foreach (string part in SplitOutside(segment.Substring(open + 1, segment.Length - open - 2), ',')) {
                List<string> pair = SplitOutside(part, '=');
                string value = pair[pair.Count - 1].Trim();
                if (value.Length >= 2 && value[0] == '\'' && value[value.Length - 1] == '\'') {
                    value = value.Substring(1, value.Length - 2).Replace("''", "'");
                }
                pathInfo.Set(pair.Count > 1 ? pair[0].Trim() : "_defaultVALUE", value);
            }
            return true;
        }

        /// <summary>A text split at a separator outside quotes and parentheses.</summary>
        private static List<string> SplitOutside(string text, char separator) {
            List<string> parts = new List<string>();
            StringBuilder part = new StringBuilder();
            bool quoted = false;
            int depth = 0;
            foreach (char c in text) {
                if (c == '\'') quoted = !quoted;
                else if (!quoted && c == '(') depth++;
                else if (!quoted && c == ')') depth--;
                if (c == separator && !quoted && depth == 0) {
                    parts.Add(part.ToString());
                    part.Clear();
                }
                else {
                    part.Append(c);
                }
            }
            parts.Add(part.ToString());
            return parts;
        }
    }
}

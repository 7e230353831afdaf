// The path that the JSON and XML stream readers build while they read (JsonStream, ColumnNameWriter, JsonFeedFilter,
// XmlStream and the flatteners); its readable twin is 088's src/PathBuilder.cs: one buffer
// and a stack of segment starts, so m() undoes exactly the last append. The short names match the calls at the same
// places in 088's JsonStream/JsonToXmlHandler (089's JsonStream/ColumnNameWriter).
using System.Collections.Generic;

namespace ODataProvider {
    internal class PathBuilder {
        private readonly SubstringPool pool;
        private bool escaping;
        private readonly SqlStringBuilder buffer = new SqlStringBuilder(1024);
        private readonly Stack<int> starts = new Stack<int>();

        public PathBuilder(SubstringPool pool) {
            this.pool = pool;
        }

        // j(caseInsensitive): 088's SetEscapeSpecial -> NamePath.SetEscaping at the same place of SetCaseInsensitive.
        public void j(bool enabled) { escaping = enabled; }
        // H(): 088's GetBuffer (the live text, kept as PathSnapshot/PrimaryBuilder).
        public SqlStringBuilder H() { return buffer; }

        // l(name): 088's AppendSegment (a start event's name); Push is JsonFeedFilter's name of the same.
        public void l(string name) {
            starts.Push(buffer.W());
            buffer.Append("/").Append(A(name, escaping));
        }
        public void Push(string name) { l(name); }

        // A(index): 088's AppendIndex (an array item's position, parser.v(level)).
        public void A(int index) {
            starts.Push(buffer.W());
            buffer.Append("[").Append(index).Append("]");
        }

        // o(name): 088's AppendAttribute (the attribute paths of JsonIndexedFlattener and XmlStream).
        public void o(string name) {
            starts.Push(buffer.W());
            buffer.Append("@").Append(name);
        }

        // H(text): 088's AppendText (UpdatePrimaryPath's reset to the reader's full path after C()).
        public void H(string text) {
            starts.Push(buffer.W());
            buffer.Append(text);
        }

        // f(): 088's BeginSegment (an object item not inside an array pushes an empty segment).
        public void f() { starts.Push(buffer.W()); }

        // m(): 088's EndSegment; an end without a start is ignored. Pop is JsonFeedFilter's name of the same.
        public void m() {
            if (starts.Count == 0) {
                return;
            }
            buffer.C(starts.Pop());
        }
        public void Pop() { m(); }

        // C(): 088's Clear.
        public void C() {
            starts.Clear();
            buffer.C(0);
        }

        // j(): 088's GetLength (compared with the element stack's path length).
        public int j() { return buffer.W(); }

        // N(): 088's GetSegmentDepth (XmlStream: a depth of 1 is the document element).
        public int N() { return starts.Count; }

        public override string ToString() {
            return pool.Intern(buffer);
        }

        // Q(path): 088's SetPath (a repeat path entered by its wildcard form); each unescaped '/' starts a segment.
        public void Q(string path) {
            C();
            buffer.Append(path);
            bool escaped = false;
            for (int i = 0; i < path.Length; i++) {
                char ch = path[i];
                if (escaped) {
                    escaped = false;
                } else if (escaping && ch == '\\') {
                    escaped = true;
                } else if (ch == '/') {
                    starts.Push(i);
                }
            }
        }

        // A(): 088's HasIndex (an unescaped '[' in the path).
        public bool A() {
            bool escaped = false;
            for (int i = 0; i < buffer.W(); i++) {
                char ch = buffer.N(i);
                if (escaped) {
                    escaped = false;
                } else if (escaping && ch == '\\') {
                    escaped = true;
                } else if (ch == '[') {
                    return true;
                }
            }
            return false;
        }

        // E(text): 088's MatchesBuffer (the path is the element stack's current path).
        public bool E(string text) { return S(buffer, text); }

        // y(): 088's HasRootSegment (a wildcard after the first character).
        public bool y() { return buffer.y(JsonPathUtil.WildcardSuffix) > 0; }

        // A(segment, escape): 088's EscapeSegment ('/', '[' and '\' escaped by a backslash).
        public static string A(string segment, bool escape) {
            if (!escape) {
                return segment;
            }
            System.Text.StringBuilder escapedText = null;
            for (int i = 0; i < segment.Length; i++) {
                char ch = segment[i];
                if (ch == '/' || ch == '[' || ch == '\\') {
                    if (escapedText == null) {
                        escapedText = new System.Text.StringBuilder(segment, 0, i, segment.Length + 4);
                    }
                    escapedText.Append('\\').Append(ch);
                } else if (escapedText != null) {
                    escapedText.Append(ch);
                }
            }
            return escapedText == null ? segment : escapedText.ToString();
        }

        // W(path, escaped): 088's ParentPath (the parent's path with the wildcard as its last segment).
        public static string W(string path, bool escaped) {
            string parent;
            if (!escaped) {
                parent = path.Substring(0, path.LastIndexOf("/"));
            } else {
                int separator = path.LastIndexOf('/');
                while (separator > 0 && path[separator - 1] == '\\') separator = path.LastIndexOf('/', separator - 1);
                parent = separator == -1 ? "" : path.Substring(0, separator);
            }
            return parent + "/" + JsonPathUtil.WildcardSuffix;
        }

        // m(path, name, escape): 088's ReplaceLastSegment (the trailing wildcard replaced by the name).
        public static string m(string path, string segment, bool escape) {
            return path.Substring(0, path.Length - 1) + A(segment, escape);
        }

        // y(path, escaped): 088's IsRootPath (the path ends in "/" and the wildcard).
        public static bool y(string path, bool escaped) {
            if (!escaped) {
                return path.EndsWith("/" + JsonPathUtil.WildcardSuffix);
            }
            if (path.Equals("/" + JsonPathUtil.WildcardSuffix)) {
                return true;
            }
            int length = path.Length;
            if (length < 3) {
                return false;
            }
            return path[length - 3] != '\\' && path[length - 2] == '/' && path[length - 1] == JsonPathUtil.WildcardSuffix[0];
        }

        // S(a, b): 088's SameText (ordinal).
        public static bool S(string first, string second) {
            return string.Equals(first, second, System.StringComparison.Ordinal);
        }

        // l(paths, path): 088's ContainsPath.
        public static bool l(ItemList3 paths, string path) {
            if (paths == null) {
                return false;
            }
            foreach (object item in paths) {
                if (S((string) item, path)) {
                    return true;
                }
            }
            return false;
        }

        private static bool S(SqlStringBuilder text, string value) {
            return text.W() == value.Length && text.ToString() == value;
        }

        // l(a, b, escaped): 088's HasSameSegmentCount (as many unescaped '/' in both; the escape carries over, as 088's).
        public static bool l(string first, string second, bool escaped) {
            bool inEscape = false;
            int firstCount = 0;
            int secondCount = 0;
            foreach (char ch in first) {
                if (inEscape) {
                    inEscape = false;
                } else if (escaped && ch == '\\') {
                    inEscape = true;
                } else if (ch == '/') {
                    firstCount++;
                }
            }
            foreach (char ch in second) {
                if (inEscape) {
                    inEscape = false;
                } else if (escaped && ch == '\\') {
                    inEscape = true;
                } else if (ch == '/') {
                    secondCount++;
                }
            }
            return firstCount == secondCount;
        }
    }

    /// <summary>A list of paths or names read by position (the readers' root, wildcard, match and skip paths, XmlStreamBase's
    /// sibling names and counts): 088's ObjectList2 at the same places of its JsonStream; N() the count, N(i) an item.</summary>
    internal class ItemList3 : System.Collections.ArrayList {
        public int N() { return Count; }
        public object N(int index) { return this[index]; }
    }
}

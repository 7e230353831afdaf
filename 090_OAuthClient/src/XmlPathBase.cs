/*
 * Canonicalizes the paths the XML stream readers compare and tracks per-element state while they
 * parse. NormalizeXPath rewrites a user path into one slash-separated form, and NormalizeTable
 * applies it to every key of a filter table. The nested PathStack records each open element's
 * occurrence index among same-named siblings, and PredicateStack records its attributes as
 * predicate strings. Exceptions caught in parser callbacks wait in Error until ThrowPendingError
 * raises them, and ValidateXmlMarkup checks the text given to SetHeader once, before parsing.
 */
namespace OAuthClient
{
    internal class XmlPathBase
    {
        protected internal string PendingXml;

        /// <summary>
        /// An exception caught inside a parser callback. The callbacks return early while it is
        /// set, and ThrowPendingError raises it; that method does not reset it, so every later call
        /// throws again.
        /// </summary>
        public System.Exception Error;

        protected internal string Encoding = "utf-8";

        protected internal bool LowerCaseValues = true;

        protected internal string NamespacePrefix = "";

        public static string WildcardToken = "%";

        internal static int[] PrimeCapacities = new int[] { 11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401 };

        public void SetHeader(string xml) {
            PendingXml = StringUtil2.nx(xml);
        }

        /// <summary>
        /// Errors caught in parser callbacks are stored and raised here. Non-MIROREL exceptions are
        /// wrapped with their message.
        /// </summary>
        public void ThrowPendingError() {
            if (Error != null) {
                if (Error is MelmeTro.MIRORELException) {
                    throw (MelmeTro.MIRORELException)Error;
                }
                throw new MelmeTro.MIRORELException("XML parsing error.", StringUtil2.wZ(Error));
            }
        }

        public static string NormalizePath(string path) {
            return NormalizeXPath(path, false);
        }

        public static string NormalizeXPath(string path, bool dropZeroIndex) {
            if (StringUtil2.Tk(path)) {
                return "";
            }
            // Backslashes become slashes and "*" becomes the wildcard token, then a leading slash
            // is ensured: "items\\*" ends up as "/items/%".
            path = path.Replace("\\", "/");
            path = path.Replace("*", WildcardToken);
            if (!path.StartsWith("/")) {
                path = "/" + path;
            }
            if (path.EndsWith("/")) {
                if (path.Length == 1) {
                    return path;
                }
                path = StringHelper.S(path, 0, path.Length - 1);
            }
            // Removing "[0]" makes "/a[0]/b" and "/a/b" the same key, so a first-occurrence index
            // matches the unindexed path.
            if (dropZeroIndex) {
                path = path.Replace("[0]", "");
            }
            string[] segments = StringUtil2.LN(path, "/");
            path = "";
            for (int i = 0; i < segments.Length; i++) {
                if (!StringUtil2.Tk(segments[i])) {
                    int bracket = segments[i].IndexOf('[');
                    // The namespace colon is only looked for ahead of any bracket, so a colon
                    // inside a predicate value is not taken as a prefix. With no colon, colon + 1
                    // is 0 and the start bound is the start of the segment.
                    int colon = bracket >= 0 ? segments[i].IndexOf(':', 0, bracket) : segments[i].IndexOf(':');
                    string segment = segments[i];
                    // Only the last segment, and only with a bracket past its first character, has
                    // its bracketed tail taken apart and passed through EL with "\\s+|&quot;". A
                    // segment that starts with "[" (bracket 0) and every earlier segment take the
                    // other branch, with the segment end as the bound.
                    if (i == segments.Length - 1 && bracket > 0) {
                        path = path + "/" + StringHelper.S(segment, colon + 1, bracket);
                        string predicate = StringUtil2.EL(StringHelper.S(segment, bracket), "\\s+|&quot;", "");
                        path += predicate;
                    } else {
                        path = path + "/" + StringHelper.S(segment, colon + 1, segment.Length);
                    }
                }
            }
            return path;
        }

        public HeaderCollection NormalizeTableKeys(HeaderCollection table) {
            return NormalizeTable(table, LowerCaseValues, true);
        }

        public HeaderCollection NormalizeTable(HeaderCollection table, bool lowerCase, bool dropZeroIndex) {
            if (table == null) {
                return new HeaderCollection(1);
            }
            // The size hint is twice table.c(), raised to the first listed prime above it: 7 gives
            // 14 and then 23. From 201 on, the doubled value (402 or more) is above every prime
            // and is kept.
            int capacity = table.c() * 2;
            for (int i = 0; i < PrimeCapacities.Length; i++) {
                if (PrimeCapacities[i] > capacity) {
                    capacity = PrimeCapacities[i];
                    break;
                }
            }
            HeaderCollection result = new HeaderCollection(capacity);
            AttributeEnumerator keys = table.E();
            while (keys.nwb()) {
                string key = (string)keys.nwm();
                string value = (string)table.k(key);
                string path = NormalizeXPath(key, dropZeroIndex);
                result.t(path, lowerCase ? value.ToLower() : value);
            }
            return result;
        }

        /// <summary>
        /// Runs at most once per SetHeader. The stored text must contain what kq builds from
        /// NamespacePrefix and "xml", or a localized 500 error quoting the text is thrown. On
        /// success the text is dropped, so later writes skip the check; after a failure it stays,
        /// so the next write fails the same way.
        /// </summary>
        protected internal void ValidateXmlMarkup() {
            if (PendingXml != null && !PendingXml.Contains(StringUtil2.kq(NamespacePrefix, "xml"))) {
                throw MessageLocalizer.CreateException("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { PendingXml });
            }
            if (PendingXml != null) {
                PendingXml = null;
            }
        }

        /// <summary>
        /// Stack of open element names that also holds, per level, each element's zero-based
        /// occurrence index among same-named siblings under one parent. Parallel lists at each
        /// depth hold the names seen there and the last index given to each. The four arrays share
        /// one capacity, which starts at 16 and doubles when a push finds them full.
        /// </summary>
        public sealed class PathStack
        {
            private int count;

            private string[] names = new string[16];

            private int[] counts = new int[16];

            private PathList[] siblingNames = new PathList[16];

            private PathList[] siblingCounts = new PathList[16];

            private int capacity = 16;

            public void Push(string name) {
                int index;
                int position;
                if (count == capacity) {
                    capacity *= 2;
                    string[] newNames = new string[capacity];
                    BufferCopy.a(names, 0, newNames, 0, count);
                    names = newNames;
                    int[] newCounts = new int[capacity];
                    BufferCopy.a(counts, 0, newCounts, 0, count);
                    counts = newCounts;
                    PathList[] newSiblingNames = new PathList[capacity];
                    BufferCopy.a(siblingNames, 0, newSiblingNames, 0, count);
                    siblingNames = newSiblingNames;
                    PathList[] newSiblingCounts = new PathList[capacity];
                    BufferCopy.a(siblingCounts, 0, newSiblingCounts, 0, count);
                    siblingCounts = newSiblingCounts;
                }
                if (siblingNames[count] == null) {
                    siblingNames[count] = new PathList();
                    siblingCounts[count] = new PathList();
                }
                // Under one parent, pushing "b", "c", "b" yields indexes 0, 0, 1: a known name has
                // its stored count raised by one, and a new name is added with 0.
                index = 0;
                position = siblingNames[count].IndexOf(name);
                if (position >= 0) {
                    index = (int)siblingCounts[count].Y(position);
                    index++;
                    siblingCounts[count][position] = index;
                } else {
                    siblingNames[count].Add(name);
                    siblingCounts[count].Add(index);
                }
                names[count] = name;
                counts[count] = index;
                count++;
            }

            public void Pop() {
                if (count <= 0) {
                    return;
                }
                // The lists at index count, one level below the element being popped, hold its
                // children's names. Dropping them makes the children of the next sibling count
                // from 0 again. The bound check skips this when count equals the array length.
                if (count < siblingNames.Length) {
                    siblingNames[count] = null;
                    siblingCounts[count] = null;
                }
                count--;
            }

            public string NameAt(int index) {
                return names[index];
            }

            public int TopCount() {
                if (count == 0) {
                    return -1;
                }
                return counts[count - 1];
            }

            public int CountAt(int index) {
                return counts[index];
            }

            public int Size() {
                return count;
            }
        }

        public sealed class PredicateStack
        {
            private VariableDictionary<string, string[]> predicates = new VariableDictionary<string, string[]>();

            public void PushPredicates(string path, StreamClient parser) {
                int count = parser.GetHeaderCount();
                if (count == 0) {
                    return;
                }
                string[] values = new string[count];
                for (int i = 0; i < count; i++) {
                    values[i] = "[@" + parser.GetHeaderName(i) + "=" + parser.GetHeaderData(i) + "]";
                }
                predicates.S(path, values);
            }

            public void PopPredicates(string path) {
                predicates.r(path);
            }

            public string[] GetPredicatePaths(string path) {
                if (!predicates.ContainsKey(path)) {
                    return null;
                }
                string[] values = predicates.N(path);
                string[] paths = new string[values.Length];
                for (int i = 0; i < values.Length; i++) {
                    paths[i] = path + values[i];
                }
                return paths;
            }
        }
    }
}

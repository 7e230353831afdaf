/*
 * Shared base for the XML stream processors. It converts path strings into one normalized form
 * used as keys in mapping tables, copies mapping tables under that form, and keeps an exception
 * deferred from parser callbacks until ThrowIfError rethrows it. ElementStack numbers each element
 * among its same-named siblings, and RepeatPathIndex keeps the bracketed suffixes recorded for
 * paths that are open.
 */
namespace SqlFunctions {
    using System;

    internal partial class XmlStreamCore {
        protected internal string xmlText;
        public System.Exception PendingException;
        /// <summary>
        /// The exception is not cleared here, so every later call throws again. A ProviderException
        /// is rethrown unchanged; anything else is wrapped with a generic parsing message.
        /// </summary>
        public void ThrowIfError() {
            if(this.PendingException != null) {
                if(this.PendingException is ProviderException) {
                    throw (ProviderException) this.PendingException;
                }
                throw new ProviderException("XML parsing error.", StringUtil2.QA(this.PendingException));
            }
        }

        public static string NormalizePath(string b, bool c) {
            if(StringUtil2.ge(b)) {
                return "";
            }
            b = b.Replace("\\", "/");
            b = b.Replace("*", XmlStreamCore.WildcardChar);
            if(!b.StartsWith("/")) {
                b = "/" + b;
            }
            if(b.EndsWith("/")) {
                if(b.Length == 1) {
                    return b;
                }
                b = b.Substring(0, b.Length - 1);
            }
            if(c) {
                b = b.Replace("[0]", "");
            }
            string[] e = StringUtil2.SG(b, "/");
            b = "";
            for(int g = 0; g < e.Length; g++) {
                // Each non-empty step is passed to StringHelper.e starting after the first ':'
                // found before any '[' (0 when there is none). On the last step, a bracket part
                // past its first character is handled separately, through StringUtil2.oI with the
                // whitespace and &quot; pattern.
                if(!StringUtil2.ge(e[g])) {
                    string k = e[g];
                    int l = k.IndexOf('[');
                    int i = l >= 0 ? k.IndexOf(':', 0, l) : k.IndexOf(':');
                    if((g == (e.Length - 1)) && (l > 0)) {
                        b = b + "/" + StringHelper.e(k, i + 1, l);
                        string m = StringUtil2.oI(k.Substring(l), @"\s+|&quot;", "");
                        b = b + m;
                    } else {
                        b = b + "/" + StringHelper.e(k, i + 1, k.Length);
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// Despite the name, values are lowercased only when lowerCaseValues is set; the true
        /// argument makes NormalizePath drop "[0]" from the keys.
        /// </summary>
        public SynchronizedHashtable CopyWithLowerCase(SynchronizedHashtable b) => this.CopyMap(b, this.lowerCaseValues, true);

        /// <summary>
        /// A null source yields a new table of size 1. The capacity is the first HashSizes entry
        /// above twice the count: 10 entries give 20, then 23. From 201 entries on, twice the count
        /// is used. Keys go through NormalizePath(key, e), and values are lowercased when c is set.
        /// </summary>
        public SynchronizedHashtable CopyMap(SynchronizedHashtable b, bool c, bool e) {
            if(b == null) {
                return new SynchronizedHashtable(1);
            }
            int g = b.GetCount() * 2;
            for(int i = 0; i < XmlStreamCore.HashSizes.Length; i++) {
                if(XmlStreamCore.HashSizes[i] > g) {
                    g = XmlStreamCore.HashSizes[i];
                    break;
                }
            }
            SynchronizedHashtable k = new SynchronizedHashtable(g);
            ItemEnumerator l = b.GetKeyReader();
            while(l.lA()) {
                string m = (string) l.lV();
                string n = (string) b.GetValue(m);
                string p = XmlStreamCore.NormalizePath(m, e);
                k.Put(p, c ? (n.ToLower()) : n);
            }
            return k;
        }

        protected internal void ValidateXml() {
            // Only the text held in xmlText is checked, against StringUtil2.cB of defaultPrefix
            // and "xml". It is cleared afterwards, so each stored value is checked once and later
            // calls do nothing.
            if(this.xmlText != null && !this.xmlText.Contains(StringUtil2.cB(this.defaultPrefix, "xml"))) {
                throw ErrorMessageProvider.CreateError("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[]{this.xmlText});
            }
            if(this.xmlText != null) {
                this.xmlText = null;
            }
        }

        protected internal string Charset = "utf-8";
        /// <summary>
        /// Defaults to true, so CopyMap lowercases mapping values unless this is turned off.
        /// </summary>
        protected internal bool lowerCaseValues = true;
        protected internal string defaultPrefix = "";
        public XmlStreamCore() {
        }

        /// <summary>
        /// NormalizePath turns '*' in paths into this character, and wildcard paths are detected by
        /// its presence.
        /// </summary>
        public static string WildcardChar = "%";
        internal static int[] HashSizes = new int[]{11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401};

        public sealed partial class ElementStack {
            /// <summary>
            /// For each depth, the stack holds the name, its occurrence number, and lists of the
            /// names already seen at that depth with their counts. The arrays start at 16 and
            /// double when full.
            /// </summary>
            private string[] names = new string[16];
            private int[] counts = new int[16];
            private ParentList[] seenNames = new ParentList[16];
            private ParentList[] seenCounts = new ParentList[16];
            private int capacity = 16;
            private int size;
            public void Push(string c) {
                if(this.size == this.capacity) {
                    this.capacity *= 2;
                    string[] j = new string[this.capacity];
                    SystemHelpers.CopyArray(this.names, 0, j, 0, this.size);
                    this.names = j;
                    int[] g = new int[this.capacity];
                    SystemHelpers.CopyArray(this.counts, 0, g, 0, this.size);
                    this.counts = g;
                    ParentList[] l = new ParentList[this.capacity];
                    SystemHelpers.CopyArray(this.seenNames, 0, l, 0, this.size);
                    this.seenNames = l;
                    ParentList[] m = new ParentList[this.capacity];
                    SystemHelpers.CopyArray(this.seenCounts, 0, m, 0, this.size);
                    this.seenCounts = m;
                }
                if(this.seenNames[this.size] == null) {
                    this.seenNames[this.size] = new ParentList();
                    this.seenCounts[this.size] = new ParentList();
                }
                // The occurrence number is 0 for the first element of a name at this depth and
                // rises by one for each repeat.
                int n = 0;
                int p = this.seenNames[this.size].IndexOf(c);
                if(p >= 0) {
                    n = (int) this.seenCounts[this.size].k(p);
                    n++;
                    this.seenCounts[this.size][p] = n;
                } else {
                    this.seenNames[this.size].Add(c);
                    this.seenCounts[this.size].Add(n);
                }
                this.names[this.size] = c;
                this.counts[this.size] = n;
                this.size++;
            }
            public void Pop() {
                if(this.size > 0) {
                    // Clearing the slot above the popped element forgets its children's counts, so
                    // the next parent's children start again at 0, while the popped element's own
                    // level keeps counting. Example: in <r><a><b/><b/></a><a><b/></a></r> the b
                    // elements get 0, 1, then 0, and the second a gets 1.
                    if(this.size < this.seenNames.Length) {
                        this.seenNames[this.size] = null;
                        this.seenCounts[this.size] = null;
                    }
                    this.size--;
                }
            }

            public string NameAt(int c) => this.names[c];

            /// <summary>
            /// -1 means the stack is empty. NameAt and CountAt read by position without checking
            /// against the depth.
            /// </summary>
            public int CurrentCount() {
                if(this.size == 0) {
                    return -1;
                }
                return this.counts[this.size - 1];
            }

            public int CountAt(int c) => this.counts[c];

            public int Depth() => this.size;
        }

        public sealed class RepeatPathIndex {
            private TypedHashtable<string, string[]> paths = new TypedHashtable<string, string[]>();
            /// <summary>
            /// Stores one suffix per parser entry, built as "[@", k, "=", L, "]". With no entries
            /// nothing is stored, and any earlier suffixes for the path remain.
            /// </summary>
            public void AddRepeatPaths(string b, XmlNavigator c) {
                int e = c.b();
                if(e == 0) {
                    return;
                }
                string[] g = new string[e];
                for(int i = 0; i < e; i++) {
                    g[i] = "[@" + c.k(i) + "=" + c.L(i) + "]";
                }
                this.paths.Put(b, g);
            }

            public void RemoveRepeatPaths(string b) => this.paths.Take(b);

            public string[] GetRepeatPaths(string b) {
                if(!this.paths.ContainsKey(b)) {
                    return null;
                }
                string[] c = this.paths.Get(b);
                string[] e = new string[c.Length];
                for(int g = 0; g < c.Length; g++) {
                    e[g] = b + c[g];
                }
                return e;
            }
        }
    }
}

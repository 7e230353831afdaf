namespace DataAccess {
    // A local collection of strings
    internal sealed class HeaderCollection {
        // Hashtable that contains keys to key/value pairs with Key, ArrayList
        private System.Collections.Hashtable entries = new System.Collections.Hashtable();

        /// <summary>
        /// Both the lookup table and the ordered key list must be cleared together, or
        /// GetOrderedKeys would list keys with no values.
        /// </summary>
        public void Clear() {
            entries.Clear();
            this.orderedKeys.f(0);
        }

        /// <summary>
        /// Keys are lower-cased with the invariant culture, so "Content-Type" and "content-type"
        /// share one entry. Repeated adds keep every value in insertion order, and a key enters
        /// orderedKeys only once.
        /// </summary>
        public void Add(string a, string b) {
            a = a.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            ObjectList3 d = GetValues(a);
            if (d == null) {
                d = new ObjectList3();
                entries[(object)a] = (object)d;
                this.orderedKeys.Add((object)a);
            }
            d.Add((object)b);
        }

        public ObjectList3 GetOrderedKeys() {
            return this.orderedKeys;
        }

        public ObjectList3 GetValues(string a) {
            a = a.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            return (ObjectList3)entries[(object)a];
        }

        /// <summary>
        /// Walks the hashtable, not orderedKeys, so the line order need not match insertion order.
        /// Each value is written on its own "key: value" line, with the key lower-cased.
        /// </summary>
        public override string ToString() {
            TextBuffer2 a = new TextBuffer2();
            System.Collections.IEnumerator b = DictionaryUtil.h((System.Collections.IDictionary)entries);
            while (b.MoveNext()) {
                string d = (string)b.Current;
                ObjectList3 e = GetValues(d);
                for (int f = 0; f < e.Count; f++) {
                    a.Py(d + ": " + (string)e[f] + "\r\n");
                }
            }
            return a.S();
        }
        private ObjectList3 orderedKeys = new ObjectList3();
        public HeaderCollection() {
        }
    }
}

// The feed collector of CallKeyword's diff/return attribute, like 087's FeedCollector (CallKeyword.ExecuteOperation sets
// the same fields at the same places): d/o the mode and current mode (h merge 0, A unused 1), V the title, u skip the
// header, N(context) a run with an empty header item, C() the count and C(i) an entry (none out of range). A run
// pushes an output, the header as data, an input unless the header is skipped, and itself as the sink of the
// operation, whose rows it keeps as copies; the header goes first. In merge mode the rows are kept once per rss:guid
// (or rss:link with DeduplicateByLink): a row matching a key seen before it is dropped, a row without
// either key is kept. The diff file's path is KeyFactory.nF's (CallKeyword.Options.cs).
using System;
using System.IO;

namespace ODataProvider {
    internal sealed class RecordDiffer : IPageLimiter {
        public static int h = 0;
        public static int A = 1;

        public int d = A;
        public int o = h;
        public string V;
        public bool u;
        public bool DeduplicateByLink;
        private readonly OperationHandle source;
        private ObjectList entries = new ObjectList();

        public RecordDiffer(string folder, string operation) {
            source = KeyFactory.W(null, folder, operation);
        }

        public void EmitItem(RequestContext context, ODataEntryDocument item) {
            entries.Add(ODataEntryDocument.d(item, false));
        }

        public void N(RequestContext context) {
            ODataEntryDocument header = new ODataEntryDocument();
            if (d == 0 || d == 1 || d == 3) {
                context.yV(new ODataEntryDocument());
                context.yp(header);
                if (!u) {
                    context.yL(new ODataEntryDocument());
                }
                context.yR(this);
                try {
                    source.nV(context, false);
                    if (d != 3 || entries.Count > 0) {
                        entries.Insert(0, header);
                    }
                }
                finally {
                    context.u();
                    context.QA();
                    context.N();
                    if (!u) {
                        context.t();
                    }
                }
            }
            if (d == h) {
                Merge();
            }
        }

        /// <summary>The rows after the header kept once per key: keys grows by the guid (and link) of each row kept, and
        /// row k is looked up from key k forward, then from k - 1 back while k - 1 is a key (as the twin does).</summary>
        private void Merge() {
            ObjectList loaded = entries;
            entries = new ObjectList();
            entries.Add(loaded[0]);
            ObjectList keys = new ObjectList();
            keys.Add(new ODataEntryDocument());
            for (int k = 1; k < loaded.Count; k++) {
                ODataEntryDocument row = (ODataEntryDocument) loaded[k];
                bool seen = false;
                for (int s = k; s < keys.Count && !seen; s++) {
                    seen = Same(row, (ODataEntryDocument) keys[s]);
                }
                for (int s = k - 1; s >= 1 && s < keys.Count && !seen; s--) {
                    seen = Same(row, (ODataEntryDocument) keys[s]);
                }
                if (seen) {
                    continue;
                }
                entries.Add(row);
                ODataEntryDocument key = new ODataEntryDocument();
                if (row.Get("rss:guid") != null) {
                    key.Set("rss:guid", row.Get("rss:guid"));
                }
                if (row.Get("rss:link") != null && DeduplicateByLink) {
                    key.Set("rss:link", row.Get("rss:link"));
                }
                if (key.Entry.ps().Length > 0) {
                    keys.Add(key);
                }
            }
        }

        private bool Same(ODataEntryDocument a, ODataEntryDocument b) {
            string guidA = a.Get("rss:guid"), guidB = b.Get("rss:guid");
            if (guidA != null && guidB != null) {
                return guidA.Equals(guidB);
            }
            string linkA = a.Get("rss:link"), linkB = b.Get("rss:link");
            return linkA != null && linkB != null && DeduplicateByLink && linkA.Equals(linkB);
        }

        public int C() { return entries.Count; }

        public ODataEntryDocument C(int index) {
            return index >= 0 && index < entries.Count ? (ODataEntryDocument) entries[index] : null;
        }
    }

}

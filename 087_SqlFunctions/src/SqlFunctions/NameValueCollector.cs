/*
 * Gathers name/value pairs from XML parse events into a keyed table. While capturing, an element
 * whose first attribute passes a check against "name" sets the key, and at that element's end the
 * captured text is stored under it.
 */
namespace SqlFunctions {
    using System.Xml.Serialization;
    
    using EvdeFen.Sql;
    
    internal sealed class NameValueCollector : XmlEventWriter {
        private string currentName;
	public SynchronizedHashtable GetValues() {
            return values;
        }
        public override void OnStartElement(string a, string c, string d, bool e) {
            // Cleared on every start, so the key only ever belongs to the most recently started
            // element.
            currentName = null;
            base.OnStartElement(a, c, d, e);
            if (isCapturing && parser.b() > 0) {
                string f = parser.k(0);
                if (f != null && StringHelper.n(f, "name")) {
                    currentName = parser.L(0);
                }
            }
        }
        public override void OnEndElement(string a, string c, string d, bool e) {
            // An existing key is never overwritten, so the first value seen for a name is the one
            // kept.
            if (isCapturing && currentName != null && !StringUtil2.ge(currentName) && captureBuffer != null && !values.ContainsKey(currentName)) {
                values.Put(currentName, captureBuffer.ToString());
            }
            base.OnEndElement(a, c, d, e);
        }
        private SynchronizedHashtable values = new SynchronizedHashtable();
    }
}

// ODataReader's reader of an Atom/XML response: RecordReader (the XML feed reader FeedParser
// configures by readable names) under the short names ODataReader calls it by, the way NextLinkTracker is FeedReaderBase
// with the page's next link and row count (kex, kez) on top. 090's XmlStreamWriter (src/XmlName.cs) is an XML writer,
// another role under the same name.
namespace ODataProvider {
    internal sealed class XmlStreamWriter : RecordReader, IXmlSink {
        /// <summary>The rows the page gave (Finish asks for the next page only when none).</summary>
        public int kez;

        /// <summary>The href of the feed's link whose rel is "next" (ConfigureXml maps /feed/link@rel and @href), or null.</summary>
        public string kex;

        public XmlStreamWriter(IStreamContext context) : base(context) {
        }

        // ODataReader sets these in the order FeedParser sets its RecordReader's: SetLowerCaseNames(true), the collector,
        // SetLowerCaseOnKeys(false); y(true), N(false), m(this).
        public void y(bool value) { SetLowerCaseNames(value); }

        public void N(bool value) { SetLowerCaseOnKeys(value); }

        public void m(IExpressionVisitor collector) { SetCollector(collector); }

        // j(CollectionFormat): "xml" or "json", the values SetOutputMode takes.
        public void j(string format) { SetOutputMode(format); }

        // i(setIndexParentNodes): a repeated element numbered in its path (".../b[1]"), what useNodePath does (CountElement).
        public void i(bool value) { SetUseNodePath(value); }

        // S(selfClosingElementAsNull): an empty element read as null, as StartElement takes its isNull; else as "".
        public void S(bool value) { emptyAsNull = value; }

        private bool emptyAsNull = true;

        // The start of an element (IXmlSink's GT, IXmlSink.cs) reaches RecordReader's StartElement with
        // its emptiness only while S asks for it; the other notices stay RecordReader's.
        void IXmlSink.GT(string ns, string localName, string qualifiedName, bool isEmpty) { StartElement(ns, localName, qualifiedName, isEmpty && emptyAsNull); }

        // P(aggregate map), l(sub-repeat paths: entries nested in an entry, the records inside a record), then
        // N(element map, repeat paths, all repeat tags): ConfigureReader(columns, roots, includeUnmapped), which reads both.
        public void P(ArgumentList aggregates) { SetAggregatePaths(aggregates); }

        public void l(ItemList2<string> paths) { AddSkipPaths(paths); }

        public void N(ArgumentList columns, ItemList2<string> roots, bool includeUnmapped) { ConfigureReader(columns, roots, includeUnmapped); }

        // W(charset): ODataReader.AppendText hands the same text to FeedParser's twin notice, which calls SetEncoding.
        public void W(string charset) { SetEncoding(charset); }

        public void t(string text) { ParseText(text); }

        public void C(char[] buffer, int offset, int count) { ParseBuffer(buffer, offset, count); }

        /// <summary>Ends the page: its rows are given out, then counted (kept: no maximum is set), and the next link found.</summary>
        public void W() {
            FinishParse();
            kez = items.W();
            ItemList<string> rels = multiValues.N("link_rel");
            ItemList<string> hrefs = multiValues.N("link_href");
            for (int index = 0; rels != null && hrefs != null && index < rels.Count && index < hrefs.Count; index++) {
                if ("next".Equals(rels[index])) {
                    kex = hrefs[index];
                }
            }
        }
    }

    internal partial class RecordReader {
        /// <summary>The aggregate paths (read by NormalizeKeys, StartElement and EndElement, set by no readable member).</summary>
        public void SetAggregatePaths(ArgumentList paths) { aggregatePaths = paths; }
    }
}

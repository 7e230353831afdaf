// The response notices that ResponseHandler tells an IFeedSink (the body's charset, the OData version, the
// Content-Type, the characters) under the names FeedParser, ServiceDocumentHandler and ODataReader hold them by, in
// the same order (ServiceDocumentHandler's SetCharset, SetContentType and Write, ODataReader's SetContentType and
// FeedParser's Write are the interface's own names): the charset goes to the sink's parsers (FeedParser
// OnStartElement, ODataReader AppendText), the version to SetODataVersion (FeedParser OnElementName,
// ServiceDocumentHandler WriteString, ODataReader Restart, which also rebuilds its version-dependent JSON paths),
// the Content-Type picks the parser (FeedParser OnFormatDetected), the characters are parsed (ODataReader ProcessChars).
namespace ODataProvider {
    internal partial class FeedParser {
        void IFeedSink.SetCharset(string c) { OnStartElement(c); }
        void IFeedSink.SetVersion(string v) { OnElementName(v); }
        void IFeedSink.SetContentType(string t) { OnFormatDetected(t); }
    }

    internal partial class ServiceDocumentHandler { void IFeedSink.SetVersion(string v) { WriteString(v); } }

    internal partial class ODataReader {
        void IFeedSink.SetCharset(string c) { AppendText(c); }
        void IFeedSink.SetVersion(string v) { Restart(v); }
        void IFeedSink.Write(char[] b, int o, int n) { ProcessChars(b, o, n); }
    }
}

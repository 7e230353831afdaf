// IFeedSink's notices under the names MetadataParser holds them by, same signatures in the same order: the three of
// ODataClient.ExecuteRequest (the headers flag, the request, the url), then ResponseHandler's (charset, version,
// Content-Type, characters, end).
namespace ODataProvider {
    internal partial class MetadataParser {
        void IFeedSink.OGG(bool h) { OnXmlDeclaration(h); } void IFeedSink.OGb(MetadataRequest r) { OnDocumentType(r); } void IFeedSink.OGU(string u) { OnEvdefen(u); }
        void IFeedSink.SetCharset(string c) { OnCharset(c); } void IFeedSink.SetVersion(string v) { OnNamespaceDeclaration(v); } void IFeedSink.SetContentType(string t) { OnFormat(t); } void IFeedSink.Write(char[] b, int o, int n) { OnCharacters(b, o, n); } void IFeedSink.End() { OnFinish(); }
    }
}

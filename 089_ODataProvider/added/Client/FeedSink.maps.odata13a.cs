// IFeedSink's response notices (ResponseHandler: charset, version, Content-Type, characters, end) under the names
// MetadataParser holds them by, same signatures in the same order.
namespace ODataProvider {
    internal partial class MetadataParser { void IFeedSink.SetCharset(string c) { OnCharset(c); } void IFeedSink.SetVersion(string v) { OnNamespaceDeclaration(v); } void IFeedSink.SetContentType(string t) { OnFormat(t); } void IFeedSink.Write(char[] b, int o, int n) { OnCharacters(b, o, n); } void IFeedSink.End() { OnFinish(); } }
}

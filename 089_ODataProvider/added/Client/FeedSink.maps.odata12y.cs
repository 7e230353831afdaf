// IFeedSink's three notices (ODataClient.ExecuteRequest: the headers flag, the request, the url) under the names
// MetadataParser holds them by, same signatures in the same order.
namespace ODataProvider {
    internal partial class MetadataParser { void IFeedSink.OGG(bool h) { OnXmlDeclaration(h); } void IFeedSink.OGb(MetadataRequest r) { OnDocumentType(r); } void IFeedSink.OGU(string u) { OnEvdefen(u); } }
}

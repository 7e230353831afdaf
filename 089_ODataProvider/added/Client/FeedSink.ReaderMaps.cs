// IFeedSink's three notices (ODataClient.ExecuteRequest with addHeadersToOutput: the headers flag, the request, the url)
// under the names FeedParser, ServiceDocumentHandler and ODataReader hold them by, same signatures in the same order
// (as FeedSink.MetadataParserMaps.cs maps MetadataParser's); and ServiceDocumentHandler's notices of the JSON reader
// (IFeedFilter), which JsonParser tells it (its constructor gives itself to the parser by o).
namespace ODataProvider {
    // FeedParser: the flag and the request are not read; the url is kept (Close names the set by its last segment).
    internal partial class FeedParser { void IFeedSink.OGG(bool h) { OnBooleanValue(h); } void IFeedSink.OGb(MetadataRequest r) { OnObjectEnd(r); } void IFeedSink.OGU(string u) { OnContentType(u); } }

    // ServiceDocumentHandler: EndDocument writes the request's headers and cookies on the first row when the flag is set.
    // It gives itself to its JsonParser by o, which takes an IParserCallbacks (as MetadataFormatter's ResultCollector is).
    internal partial class ServiceDocumentHandler : IParserCallbacks {
        void IFeedSink.OGG(bool h) { SetIncludeHeaders(h); }
        void IFeedSink.OGb(MetadataRequest r) { SetHeaderSource(r); }
        void IFeedSink.OGU(string u) { SetMetadataUri(u); }
        // Its JSON notices, declared in this order after the XML ones: StartJsonProperty/EndJsonProperty a member's (or,
        // named "", an item's) start and end, OnJsonValue the one string notice among them, OnJsonStart/OnJsonEnd the document's.
        void IFeedFilter.BeginRow(string name) { StartJsonProperty(name); }
        void IFeedFilter.EndRow(string name) { EndJsonProperty(name); }
        void IFeedFilter.bV(string text) { OnJsonValue(text); }
        void IFeedFilter.Fp() { OnJsonStart(); }
        void IFeedFilter.Fk() { OnJsonEnd(); }
        // br is also IXmlSink's: ComponentWrapper calls its listener's notices in the order this class declares its XML
        // ones (AppendText, OnProcessingInstruction, OnComment, OnEntityReference, OnDocumentType, OnWhitespace, ...), br 7th.
        void IFeedFilter.br(string text) { OnWhitespace(text); }
        // Its one (int, string) notice, empty as SetError's place is in Wal2JsonParser and ViewReader.
        void IFeedFilter.SetError(int code, string message) { OnEntityReference(code, message); }
    }

    // ODataReader: AddHeaderRows reads the request's headers and cookies and the url (fullurl) while headers are pending.
    internal partial class ODataReader { void IFeedSink.OGG(bool h) { SetHeadersPending(h); } void IFeedSink.OGb(MetadataRequest r) { SetResponseInfo(r); } void IFeedSink.OGU(string u) { SetBaseUrl(u); } }
}

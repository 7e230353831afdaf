// Types of the OData client that no part holds; ODataClient, ODataQueryBuilder and the classes that implement them
// use them.
namespace ODataProvider {
    /// <summary>The receiver of a response (MetadataParser, FeedParser, ServiceDocumentHandler, ODataReader), handed to
    /// ODataClient.ExecuteRequest; with addHeadersToOutput the client first tells it OGG(true), the request (OGb) and the
    /// url (OGU); its ResponseHandler then tells it the body's charset, the OData version the response names, the
    /// Content-Type, the body's characters and the body's end (End: ODataReader's Finish, which SendRequest does not
    /// call itself, as EvaluateBatchResponse does after ProcessText; the other sinks are finished by their callers and
    /// hear it by an empty notice). Its implementers hold these notices under their own names, in the same order:
    /// MetadataParser OnCharset, OnNamespaceDeclaration, OnXmlDeclaration, OnDocumentType, OnEvdefen, OnFormat,
    /// OnCharacters, OnFinish; FeedParser OnStartElement, OnElementName, OnBooleanValue, OnObjectEnd, OnContentType,
    /// OnFormatDetected, Write, OnDocumentEnd; ServiceDocumentHandler SetCharset, WriteString (the version),
    /// SetIncludeHeaders, SetHeaderSource, SetMetadataUri, SetContentType, Write, OnFinish; ODataReader AppendText (the
    /// charset, to its parsers), Restart, SetHeadersPending, SetResponseInfo, SetBaseUrl, SetContentType,
    /// ProcessChars, Finish. MetadataParser's are mapped in FeedSink.MetadataParserMaps.cs.</summary>
    internal interface IFeedSink {
        void OGG(bool headers);
        void OGb(MetadataRequest request);
        void OGU(string url);
        void SetCharset(string charset);
        void SetVersion(string version);
        void SetContentType(string contentType);
        void Write(char[] buffer, int offset, int count);
        void End();
    }

    /// <summary>The events of a toolkit component (ComponentWrapper, XmppAgent, ProfileManager,
    /// SharePointSamlAuthenticator); the components hand themselves to XmlDocumentReader as its owner, which takes an
    /// object; its members, the reader's events, are in IAuthEvents.cs.</summary>
    internal partial interface IAuthEvents {
    }

    /// <summary>An operand of a comparison that ODataQueryBuilder turns into $filter text (its ComparisonOperand):
    /// iss its kind, ist the column it names (kind Column), J its text in the filter, isu the values of a list operand
    /// (null-checked at every read; HashUtil.t fills it from an IN list).</summary>
    internal class POS {
        public HashUtil.HL iss;
        public EvdeFen.Sql.ColumnInfo ist;
        public ItemList2<string> isu;
        public string J = "";
    }
}

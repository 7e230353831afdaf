// Types of the OData client that no part holds, written from their callers (ODataClient, ODataQueryBuilder and the
// classes that implement them).
namespace ODataProvider {
    /// <summary>The receiver of a response (MetadataParser, FeedParser, ServiceDocumentHandler, ODataReader), handed to
    /// ODataClient.ExecuteRequest; with addHeadersToOutput the client first tells it OGG(true), the request (OGb) and the
    /// url (OGU). Only these three are called through the interface; its implementers hold the same notices under
    /// their own names (MetadataParser: OnXmlDeclaration, OnDocumentType, OnEvdefen; FeedParser: OnBooleanValue,
    /// OnObjectEnd, OnContentType; ServiceDocumentHandler: SetIncludeHeaders, SetHeaderSource, SetMetadataUri; ODataReader:
    /// SetHeadersPending, SetResponseInfo, SetBaseUrl: same signatures in the same order); MetadataParser's are mapped in
    /// FeedSink.maps.odata12y.cs, the others not yet (their files are not in the client set).</summary>
    internal interface IFeedSink {
        void OGG(bool headers);
        void OGb(MetadataRequest request);
        void OGU(string url);
    }

    /// <summary>The events of a toolkit component (ComponentWrapper, XmppAgent, ProfileManager,
    /// SharePointSamlAuthenticator); the components hand themselves to XmlDocumentReader as its owner, which takes an
    /// object; its members, the reader's events, are in IAuthEvents.odata13c.cs.</summary>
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

// Types of the OData driver that no part holds and whose members come with the files that call
// them, all still out of the build (see the README): the files in the build only name them.
// XmlNode: a node of the driver's XML documents (SegmentNodeBase.GetChildren gives one);
// MetadataRequest: the request that a ResponsePayload answers; ScriptValue: a value of the
// driver's scripts (EmptyFactory.Create gives none); IOperationListener: what listens to an
// operation of the driver (its implementers are the request builders and PendingChangeSet; no
// caller calls a member on it); ODataEntryReader: a row of the driver read from an OData entry
// (it wraps the entry's document, ODataEntryDocument, which K gives back; the row is a view of
// the entry, src/ODataProvider/Rows.Store.cs; OUz marks the row as
// queued for a change, as PendingChangeSet.Enqueue does).
namespace ODataProvider {
    internal partial interface IOperationListener { }

    internal partial class ODataEntryDocument {
        public ODataEntryDocument() { }
    }

    internal partial class ODataEntryReader : DataRow2 {
        private readonly ODataEntryDocument document;
        private bool queued;

        public ODataEntryReader(ODataEntryDocument document) { this.document = document; }

        public ODataEntryDocument K() { return document; }

        public void OUz(bool queued) { this.queued = queued; }
    }

    internal partial class XmlNode { }

    internal partial class MetadataRequest { }

    internal partial class ScriptValue { }
}

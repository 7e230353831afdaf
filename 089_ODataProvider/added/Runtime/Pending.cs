// Types of the OData driver that no part holds and whose members come with the files that call
// them, all still out of the build (see the README): the files in the build only name them.
// XmlNode: a node of the driver's XML documents (SegmentNodeBase.GetChildren gives one);
// MetadataRequest: the request that a ResponsePayload answers; ScriptValue: a value of the
// driver's scripts (EmptyFactory.Create gives none).
namespace ODataProvider {
    internal partial class XmlNode { }

    internal partial class MetadataRequest { }

    internal partial class ScriptValue { }
}

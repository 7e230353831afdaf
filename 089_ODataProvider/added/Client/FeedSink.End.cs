// IFeedSink's end notice (ResponseHandler, after the body) under the names the three sinks hold it by: ODataReader's
// Finish (no owner finishes a reader after ExecuteRequest; EvaluateBatchResponse calls it after ProcessText), and the
// empty end notices of FeedParser (its owner calls Close) and ServiceDocumentHandler (its owner calls EndDocument).
namespace ODataProvider {
    internal partial class ODataReader { void IFeedSink.End() { Finish(); } }

    internal partial class FeedParser { void IFeedSink.End() { OnDocumentEnd(); } }

    internal partial class ServiceDocumentHandler { void IFeedSink.End() { OnFinish(); } }
}

// ProfileManager's XML reader events under IAuthEvents' names, one line each: its twelve handlers stand in IAuthEvents'
// order and shapes (qe text .. UM prefix), as 088's twin ProfileManager maps them onto IEdiWriter's (ProfileManager.Writer.cs);
// the error, ReportError, is the base's (Buffers.ReportError); the other eleven do nothing.
namespace ODataProvider {
    internal sealed partial class ProfileManager {
        void IAuthEvents.qe(string text) => OnMessageStart(text);
        void IAuthEvents.qY(string text) => OnMessageEnd(text);
        void IAuthEvents.Os(string ns, string localName, string qualifiedName, bool isEmpty) => OnSegmentStart(ns, localName, qualifiedName, isEmpty);
        void IAuthEvents.qh(string uri) => OnGroupStart(uri);
        void IAuthEvents.UJ(string name, string[] values) => OnFilesReceived(name, values);
        void IAuthEvents.qL(string text) => OnGroupEnd(text);
        void IAuthEvents.qn(string text) => OnSegmentEnd(text);
        void IAuthEvents.qI(string text) => OnElementStart(text);
        void IAuthEvents.Uq(string keyword, string text) => OnElementValue(keyword, text);
        void IAuthEvents.Ow(string ns, string localName, string qualifiedName, bool isEmpty) => OnElementEnd(ns, localName, qualifiedName, isEmpty);
        void IAuthEvents.UM(string prefix, string uri) => OnAttributeValue(prefix, uri);
    }

    /// <summary>
    /// The owner of ProfileManager as its listener (088's ProfileListener): V the partner directory a partner.cfg is read
    /// from, which the listener may replace in directories[0] (LoadPartnerProfile), a the errors of its XML reader.
    /// </summary>
    internal interface IProfileListener {
        void V(string partner, string[] directories);
        void a(int code, string message);
    }

    internal partial class Buffers {
        // 088's EmptyBytes.yv: the component's error event (its XML reader's errors reach ProfileManager so); the base does nothing
        public virtual void ReportError(int code, string message) { }
    }
}

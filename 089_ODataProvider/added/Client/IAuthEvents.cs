// The events of the toolkit XML reader (XmlDocumentReader) that its owner hears, in the order of 088's IEdiWriter
// (characters, comment, end element, end of a prefix, error, entity, whitespace, doctype, XML declaration, section,
// start element, start of a prefix: 088's XmlTextParser raises them so). The names are those under which
// SharePointSamlAuthenticator, an owner, holds them in that order (qe ... UM); the error, which it takes from its base,
// under the name of ProfileManager's and MarkupParser's (ReportError). ComponentWrapper (now partial) tells each to
// its own notice, one line each, as 088's ConnectionWrapper does (src/DataAccess.Wrappers.Events.cs).
namespace ODataProvider {
    internal partial interface IAuthEvents {
        void qe(string text);
        void qY(string text);
        void Os(string ns, string localName, string qualifiedName, bool isEmpty);
        void qh(string uri);
        void ReportError(int code, string message);
        void UJ(string name, string[] values);
        void qL(string text);
        void qn(string text);
        void qI(string text);
        void Uq(string keyword, string text);
        void Ow(string ns, string localName, string qualifiedName, bool isEmpty);
        void UM(string prefix, string uri);
    }

    internal partial class ComponentWrapper {
        void IAuthEvents.qe(string text) => OnStatusChanged(text);
        void IAuthEvents.qY(string text) => OnDataReceived(text);
        void IAuthEvents.Os(string ns, string localName, string qualifiedName, bool isEmpty) => OnTransferProgress(ns, localName, qualifiedName, isEmpty);
        void IAuthEvents.qh(string uri) => OnHeaderReceived(uri);
        void IAuthEvents.ReportError(int code, string message) => OnLogMessage(code, message);
        void IAuthEvents.UJ(string name, string[] values) => OnFieldsReady(name, values);
        void IAuthEvents.qL(string text) => OnCompleted(text);
        void IAuthEvents.qn(string text) => OnErrorRaised(text);
        void IAuthEvents.qI(string text) => OnConnected(text);
        void IAuthEvents.Uq(string keyword, string text) => OnAuthenticated(keyword, text);
        void IAuthEvents.Ow(string ns, string localName, string qualifiedName, bool isEmpty) => OnTransferComplete(ns, localName, qualifiedName, isEmpty);
        void IAuthEvents.UM(string prefix, string uri) => OnMessageReceived(prefix, uri);
    }
}

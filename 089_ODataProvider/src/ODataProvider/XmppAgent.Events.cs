// The toolkit XML reader's events (IAuthEvents, in the order of 088's IEdiWriter) that XmppAgent hears from its html reader,
// each handed to its handler, as 088's XmppClient implements them (vL, vI, XF, tB, vj, vm, vG, tK, Xm, tt).
namespace ODataProvider {
    internal sealed partial class XmppAgent {
        // 088's XmppClient.vL: characters
        void IAuthEvents.qe(string text) => WriteText(text);

        // 088's XmppClient.vI: a comment
        void IAuthEvents.qY(string text) => WriteComment(text);

        // 088's XmppClient.XF: an end element
        void IAuthEvents.Os(string ns, string localName, string qualifiedName, bool isEmpty) => WriteEndElement(ns, localName, qualifiedName, isEmpty);

        // 088's XmppClient.tB: an entity to resolve
        void IAuthEvents.UJ(string name, string[] values) => ResolveEntity(name, values);

        // 088's XmppClient.vj: text between tags
        void IAuthEvents.qL(string text) => WriteSpace(text);

        // 088's XmppClient.vm: a DOCTYPE, ELEMENT, ATTLIST, ENTITY or NOTATION block
        void IAuthEvents.qn(string text) => WriteDocType(text);

        // 088's XmppClient.vG: a processing instruction
        void IAuthEvents.qI(string text) => WriteProcessingInstruction(text);

        // 088's XmppClient.tK: a marked section
        void IAuthEvents.Uq(string keyword, string text) => WriteEvdeFen(keyword, text);

        // 088's XmppClient.Xm: a start element
        void IAuthEvents.Ow(string ns, string localName, string qualifiedName, bool isEmpty) => WriteStartElement(ns, localName, qualifiedName, isEmpty);

        // 088's XmppClient.tt: a parser-defined entity
        void IAuthEvents.UM(string prefix, string uri) => OnUnknownAttribute(prefix, uri);
    }
}

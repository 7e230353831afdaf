// XmlStream's IXmlSink notices, mapped as IXmlSink.cs maps RecordReader's: XmlStream declares its twelve in
// RecordReader's order with the same signatures (AppendText, StartElement, EndElement, the attribute text pair, then
// OnComment, the (int, string) one, the (string, string[]) one, two one-text ones, the second pair, the last one-text).
namespace ODataProvider {
    internal partial class XmlStream {
        void IXmlSink.Gz(string text) => AppendText(text);
        void IXmlSink.pn(string text) => OnComment(text);
        void IXmlSink.Gn(string ns, string localName, string qualifiedName, bool isEmpty) => EndElement(ns, localName, qualifiedName, isEmpty);
        void IXmlSink.pT(string uri) => OnDocumentType(uri);
        void IXmlSink.Oz(int code, string message) => OnIgnorableWhitespace(code, message);
        void IXmlSink.hx(string name, string[] values) => OnDeclaration(name, values);
        void IXmlSink.br(string text) => OnEvdefen(text);
        void IXmlSink.pw(string text) => OnStartDocument(text);
        void IXmlSink.ps(string text) => OnEndDocument(text);
        void IXmlSink.hk(string keyword, string text) => AddAttribute(keyword, text);
        void IXmlSink.GT(string ns, string localName, string qualifiedName, bool isEmpty) => StartElement(ns, localName, qualifiedName, isEmpty);
        void IXmlSink.hp(string prefix, string uri) => OnPreserveSpace(prefix, uri);
    }
}

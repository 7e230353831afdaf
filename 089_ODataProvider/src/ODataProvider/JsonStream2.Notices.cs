// JsonStream2 (src/ODataProvider/JsonStream2.cs; the class got the word partial) hears ComponentWrapper's notices of
// IXmlSink under its own names, told apart as the other listeners' (added/Client/IXmlSink.cs): the text
// AppendText, the element events StartElement/EndElement, the (int, text) notice OnIgnorableWhitespace, the entity
// OnDeclaration, the section whose text is added to the value AddAttribute (as RecordReader's AddAttributeText), the
// other pair OnPreserveSpace, and the empty one-text notices pn, pT, br, pw, ps in the order the file lists them:
// OnDocumentType, OnEvdefen, OnStartDocument, OnEndDocument, OnComment.
namespace ODataProvider {
    internal partial class JsonStream2 {
        void IXmlSink.Gz(string text) => AppendText(text);
        void IXmlSink.pn(string text) => OnDocumentType(text);
        void IXmlSink.Gn(string ns, string localName, string qualifiedName, bool isEmpty) => EndElement(ns, localName, qualifiedName, isEmpty);
        void IXmlSink.pT(string uri) => OnEvdefen(uri);
        void IXmlSink.Oz(int code, string message) => OnIgnorableWhitespace(code, message);
        void IXmlSink.hx(string name, string[] values) => OnDeclaration(name, values);
        void IXmlSink.br(string text) => OnStartDocument(text);
        void IXmlSink.pw(string text) => OnEndDocument(text);
        void IXmlSink.ps(string text) => OnComment(text);
        void IXmlSink.hk(string keyword, string text) => AddAttribute(keyword, text);
        void IXmlSink.GT(string ns, string localName, string qualifiedName, bool isEmpty) => StartElement(ns, localName, qualifiedName, isEmpty);
        void IXmlSink.hp(string prefix, string uri) => OnPreserveSpace(prefix, uri);
    }
}

// The notices that ComponentWrapper hands its listener (IXmlSink), one per event of the XML reader, in the order of
// 088's IXmlHandler, which 088's ConnectionWrapper calls at the same places (README: characters, comment, end element,
// end of a prefix, error, entity, whitespace, doctype, XML declaration, section, start element, start of a prefix).
// Each listener holds them under its own names, told apart by their arguments: the two element events by their names
// (start/end), the error (a code and a text), the entity (a name and a one-item array), the section whose text
// RecordReader and CapturingXmlWriter add to the value (the first pair); the empty one-text notices in the order each
// file lists them. MetadataParser is partial; ServiceDocumentHandler, RecordReader and CapturingXmlWriter need the word.
namespace ODataProvider {
    internal partial interface IXmlSink {
        void Gz(string text);
        void pn(string text);
        void Gn(string ns, string localName, string qualifiedName, bool isEmpty);
        void pT(string uri);
        void Oz(int code, string message);
        void hx(string name, string[] values);
        void br(string text);
        void pw(string text);
        void ps(string text);
        void hk(string keyword, string text);
        void GT(string ns, string localName, string qualifiedName, bool isEmpty);
        void hp(string prefix, string uri);
    }

    internal partial class MetadataParser {
        void IXmlSink.Gz(string text) => OnText(text);
        void IXmlSink.pn(string text) => OnComment(text);
        void IXmlSink.Gn(string ns, string localName, string qualifiedName, bool isEmpty) => OnEndElement(ns, localName, qualifiedName, isEmpty);
        void IXmlSink.pT(string uri) => OnEndDocument(uri);
        void IXmlSink.Oz(int code, string message) => OnProcessingInstruction(code, message);
        void IXmlSink.hx(string name, string[] values) => OnStartDocument(name, values);
        void IXmlSink.br(string text) => OnWhitespace(text);
        void IXmlSink.pw(string text) => OnEntityReference(text);
        void IXmlSink.ps(string text) => OnSkippedEntity(text);
        void IXmlSink.hk(string keyword, string text) => OnAttributeValue(keyword, text);
        void IXmlSink.GT(string ns, string localName, string qualifiedName, bool isEmpty) => OnStartElement(ns, localName, qualifiedName, isEmpty);
        void IXmlSink.hp(string prefix, string uri) => OnAttributeName(prefix, uri);
    }

    internal partial class ServiceDocumentHandler {
        void IXmlSink.Gz(string text) => AppendText(text);
        void IXmlSink.pn(string text) => OnProcessingInstruction(text);
        void IXmlSink.Gn(string ns, string localName, string qualifiedName, bool isEmpty) => EndElement(ns, localName, qualifiedName, isEmpty);
        void IXmlSink.pT(string uri) => OnComment(uri);
        void IXmlSink.Oz(int code, string message) => OnEntityReference(code, message);
        void IXmlSink.hx(string name, string[] values) => OnDocumentType(name, values);
        void IXmlSink.br(string text) => OnWhitespace(text);
        void IXmlSink.pw(string text) => OnEvdefen(text);
        void IXmlSink.ps(string text) => OnEntityName(text);
        void IXmlSink.hk(string keyword, string text) => OnAttribute(keyword, text);
        void IXmlSink.GT(string ns, string localName, string qualifiedName, bool isEmpty) => StartElement(ns, localName, qualifiedName, isEmpty);
        void IXmlSink.hp(string prefix, string uri) => OnNamespace(prefix, uri);
    }

    internal partial class RecordReader {
        void IXmlSink.Gz(string text) => AppendText(text);
        void IXmlSink.pn(string text) => OnComment(text);
        void IXmlSink.Gn(string ns, string localName, string qualifiedName, bool isEmpty) => EndElement(ns, localName, qualifiedName, isEmpty);
        void IXmlSink.pT(string uri) => OnEvdeFen(uri);
        void IXmlSink.Oz(int code, string message) => OnEntityReference(code, message);
        void IXmlSink.hx(string name, string[] values) => OnDoctype(name, values);
        void IXmlSink.br(string text) => OnWhitespace(text);
        void IXmlSink.pw(string text) => OnSignificantWhitespace(text);
        void IXmlSink.ps(string text) => OnEndOfInput(text);
        void IXmlSink.hk(string keyword, string text) => AddAttributeText(keyword, text);
        void IXmlSink.GT(string ns, string localName, string qualifiedName, bool isEmpty) => StartElement(ns, localName, qualifiedName, isEmpty);
        void IXmlSink.hp(string prefix, string uri) => OnNotation(prefix, uri);
    }

    internal partial class CapturingXmlWriter {
        void IXmlSink.Gz(string text) => WriteCharacters(text);
        void IXmlSink.pn(string text) => OnProcessingInstruction(text);
        void IXmlSink.Gn(string ns, string localName, string qualifiedName, bool isEmpty) => OnEndElement(ns, localName, qualifiedName, isEmpty);
        void IXmlSink.pT(string uri) => OnDocumentStart(uri);
        void IXmlSink.Oz(int code, string message) => OnEntityReference(code, message);
        void IXmlSink.hx(string name, string[] values) => OnAttributeList(name, values);
        void IXmlSink.br(string text) => OnDocumentEnd(text);
        void IXmlSink.pw(string text) => OnStartEvdeFen(text);
        void IXmlSink.ps(string text) => OnEndEvdeFen(text);
        void IXmlSink.hk(string keyword, string text) => OnIgnorableWhitespace(keyword, text);
        void IXmlSink.GT(string ns, string localName, string qualifiedName, bool isEmpty) => OnStartElement(ns, localName, qualifiedName, isEmpty);
        void IXmlSink.hp(string prefix, string uri) => OnNotation(prefix, uri);
    }
}

namespace DataAccess
{
	/// <summary>
	/// EdiXmlWriter as the IEdiWriter of its XmlTextParser (made with the writer as its listener in parseLine): the start and
	/// end of an element go to OnStartElement and OnEndElement, which build the segments; text, error, entity, whitespace,
	/// section and namespace notices to the handlers of the same argument lists. The first commit leaves all handlers but the
	/// two element ones empty, so which of OnDocumentStart, OnDocumentEnd, OnEvdefen and OnEntity takes which of the four
	/// one-text notices (comment, end of prefix, doctype, processing instruction) is not shown by the callers and changes nothing.
	/// </summary>
	internal sealed partial class EdiXmlWriter
	{
		void IEdiWriter.Xm(string uri, string localName, string qualifiedName, bool isEmpty) => OnStartElement(uri, localName, qualifiedName, isEmpty);
		void IEdiWriter.XF(string uri, string localName, string qualifiedName, bool isEmpty) => OnEndElement(uri, localName, qualifiedName, isEmpty);
		void IEdiWriter.vL(string text) => OnTextSegment(text);
		void IEdiWriter.yv(int code, string message) => OnError(code, message);
		void IEdiWriter.tB(string name, string[] values) => OnSkipped(name, values);
		void IEdiWriter.vj(string text) => OnWhitespace(text);
		void IEdiWriter.tK(string keyword, string text) => OnDoctype(keyword, text);
		void IEdiWriter.tt(string prefix, string uri) => OnNamespace(prefix, uri);
		void IEdiWriter.vI(string text) => OnDocumentStart(text);
		void IEdiWriter.vs(string uri) => OnDocumentEnd(uri);
		void IEdiWriter.vm(string text) => OnEvdefen(text);
		void IEdiWriter.vG(string text) => OnEntity(text);
	}
}

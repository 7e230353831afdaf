namespace DataAccess
{
	/// <summary>
	/// The parser events of IXmlHandler on XmlStream's own methods, as PathFilterWriter.Handler.cs pairs them: text, the
	/// start and end of an element and a marked section's text (appended to the value, as PathFilterWriter's WriteRawValue)
	/// act; the other events are ignored by the class ("The remaining parser events are ignored").
	/// </summary>
	internal partial class XmlStream
	{
		void IXmlHandler.Pm(string text) => WriteString(text);
		void IXmlHandler.PF(string text) => OnComment(text);
		void IXmlHandler.BG(string uri, string localName, string qualifiedName, bool isEmpty) => EndElement(uri, localName, qualifiedName, isEmpty);
		void IXmlHandler.PA(string prefix) => OnEvdefen(prefix);
		void IXmlHandler.Wj(int code, string message) => OnEntityReference(code, message);
		void IXmlHandler.WG(string name, string[] replacement) => OnDocType(name, replacement);
		void IXmlHandler.PP(string text) => OnWhitespace(text);
		void IXmlHandler.Pd(string text) => OnError(text);
		void IXmlHandler.PZ(string text) => OnProcessingInstruction(text);
		void IXmlHandler.WI(string keyword, string text) => WriteAttribute(keyword, text);
		void IXmlHandler.BI(string uri, string localName, string qualifiedName, bool isEmpty) => StartElement(uri, localName, qualifiedName, isEmpty);
		void IXmlHandler.Wm(string prefix, string uri) => OnEntityDeclaration(prefix, uri);
	}

	/// <summary>The parser events of IXmlHandler on XmlStreamHandler's own methods (the same pairing; WriteTextNode appends a section's text).</summary>
	internal partial class XmlStreamHandler
	{
		void IXmlHandler.Pm(string text) => WriteCharacters(text);
		void IXmlHandler.PF(string text) => OnCommentText(text);
		void IXmlHandler.BG(string uri, string localName, string qualifiedName, bool isEmpty) => EndElement(uri, localName, qualifiedName, isEmpty);
		void IXmlHandler.PA(string prefix) => OnEntityName(prefix);
		void IXmlHandler.Wj(int code, string message) => OnIndexedEvent(code, message);
		void IXmlHandler.WG(string name, string[] replacement) => OnListEvent(name, replacement);
		void IXmlHandler.PP(string text) => OnWhitespace(text);
		void IXmlHandler.Pd(string text) => OnDocumentTypeName(text);
		void IXmlHandler.PZ(string text) => OnEvdeFenText(text);
		void IXmlHandler.WI(string keyword, string text) => WriteTextNode(keyword, text);
		void IXmlHandler.BI(string uri, string localName, string qualifiedName, bool isEmpty) => BeginElement(uri, localName, qualifiedName, isEmpty);
		void IXmlHandler.Wm(string prefix, string uri) => OnNamespaceDeclaration(prefix, uri);
	}

	/// <summary>The parser events of IXmlHandler on XmlRecordParser's own methods (the same pairing; AppendCharacters appends a section's text).</summary>
	internal partial class XmlRecordParser
	{
		void IXmlHandler.Pm(string text) => AppendRaw(text);
		void IXmlHandler.PF(string text) => OnDocumentType(text);
		void IXmlHandler.BG(string uri, string localName, string qualifiedName, bool isEmpty) => EndElement(uri, localName, qualifiedName, isEmpty);
		void IXmlHandler.PA(string prefix) => OnStartDocument(prefix);
		void IXmlHandler.Wj(int code, string message) => OnNotation(code, message);
		void IXmlHandler.WG(string name, string[] replacement) => OnAttributeList(name, replacement);
		void IXmlHandler.PP(string text) => OnWhitespace(text);
		void IXmlHandler.Pd(string text) => OnEndDocument(text);
		void IXmlHandler.PZ(string text) => OnSkippedEntity(text);
		void IXmlHandler.WI(string keyword, string text) => AppendCharacters(keyword, text);
		void IXmlHandler.BI(string uri, string localName, string qualifiedName, bool isEmpty) => StartElement(uri, localName, qualifiedName, isEmpty);
		void IXmlHandler.Wm(string prefix, string uri) => OnProcessingDirective(prefix, uri);
	}

	internal partial class ConnectionWrapper
	{
		// the parser's input in pieces (XmlStream, XmlRecordParser call Y, XmlStreamHandler Parse): FeedChars
		public void Y(char[] chars, int offset, int count) { FeedChars(chars, offset, count); }

		public void Parse(char[] chars, int offset, int count) { FeedChars(chars, offset, count); }

		// an attribute's prefix beside a(i) its name (XmlRecordParser writes "prefix:name"): GetAttributePrefix
		public string S(int index) { return GetAttributePrefix(index); }
	}

	internal partial interface ConnectionProperties2
	{
		// XmlStreamHandler's names of dm and dA, as JsonXmlWriter emits a row (dm(true), dA(TakeRow()), dF(GetColumnIndex()))
		void SetInserted(bool a) { SetWritable(a); }

		void SetValues(ObjectList a) { SetItems(a); }
	}
}

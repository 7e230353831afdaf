namespace SqlFunctions
{
	/// <summary>The XML parser's notices (XmlEventHandler, as XmlTextParser gives them) mapped to SyncScriptParser's own names, one
	/// line each: the text of an element (qF) and the whitespace after it (qB), start and end tags, comment, doctype, error, an entity
	/// reference (xM), a processing instruction (xx), a namespace declaration as an attribute (xK); the end of a namespace scope (qU) and
	/// the XML declaration (qI), which have no handler here, are ignored as the parser's other notices are.</summary>
	internal partial class SyncScriptParser
	{
		public void qF(string text) { AppendText(text); }
		public void qB(string text) { OnWhitespace(text); }
		public void yq(string namespaceUri, string localName, string qualifiedName, bool isEmpty) { OnStartElement(namespaceUri, localName, qualifiedName, isEmpty); }
		public void yI(string namespaceUri, string localName, string qualifiedName, bool isEmpty) { OnEndElement(namespaceUri, localName, qualifiedName, isEmpty); }
		public void qN(string comment) { OnComment(comment); }
		public void qg(string docType) { OnDocType(docType); }
		public void xp(int code, string message) { OnParseError(code, message); }
		public void xM(string entityName, string[] text) { OnEntityReference(entityName); }
		public void xx(string name, string data) { OnProcessingInstruction(data); }
		public void xK(string prefix, string uri) { OnAttribute(prefix, uri); }
		public void qU(string uri) { }
		public void qI(string declaration) { }
	}
}

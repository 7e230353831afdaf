namespace SqlFunctions
{
	// The markup parser's events under the handlers of its two sinks, one line each. The script runner makes an element's
	// keyword when the element ends (CloseBlock) and turns text printing off at the start of an info element
	// (CloseElement, which names the element as the parser's local name); it prints text (AppendText), keeps a whitespace
	// block out (OnIgnorableWhitespace), prints comments and the XML declaration as print nodes (EmitComment,
	// EmitProcessingInstruction) and keeps a document type as raw text (AppendRaw). The feed parser reads the values of the
	// <!EVDEFEN ...> declarations (OnAttributeValue, as the parser keeps them on its tree). The handlers that do nothing
	// (the namespace declarations and their end, the feed parser's text) take the events left.
	internal sealed partial class ScriptRunner
	{
		void IMarkupEventSink.Characters(string text) { this.AppendText(text); }
		void IMarkupEventSink.NamespaceDeclaration(string prefix, string uri) { this.OnEndElement(prefix, uri); }
		void IMarkupEventSink.NamespaceEnd(string uri) { this.OnText(uri); }
		void IMarkupEventSink.TextNode(string text) { this.OnIgnorableWhitespace(text); }
		void IMarkupEventSink.EntityReference(string name, string[] value) { this.OnAttributeList(name, value); }
		void IMarkupEventSink.StartTag(string namespaceUri, string localName, string rawName, bool isEmpty) { this.CloseElement(namespaceUri, localName, rawName, isEmpty); }
		void IMarkupEventSink.EndTag(string namespaceUri, string localName, string rawName, bool isEmpty) { this.CloseBlock(namespaceUri, localName, rawName, isEmpty); }
		void IMarkupEventSink.XmlDeclaration(string text) { this.EmitProcessingInstruction(text); }
		void IMarkupEventSink.Comment(string text) { this.EmitComment(text); }
		void IMarkupEventSink.Declaration(string name, string text) { this.OnProcessingInstruction(name, text); }
		void IMarkupEventSink.DocType(string text) { this.AppendRaw(text); }
		void IMarkupEventSink.Error(int code, string message) { this.OnUnparsedDeclaration(code, message); }
	}

	internal sealed partial class FeedParser
	{
		void IMarkupEventSink.Characters(string text) { this.OnSkippedText(text); }
		void IMarkupEventSink.NamespaceDeclaration(string prefix, string uri) { this.OnProcessingInstruction(prefix, uri); }
		void IMarkupEventSink.NamespaceEnd(string uri) { this.OnWhitespace(uri); }
		void IMarkupEventSink.TextNode(string text) { this.OnIgnorableWhitespace(text); }
		void IMarkupEventSink.EntityReference(string name, string[] value) { this.OnAttributeList(name, value); }
		void IMarkupEventSink.StartTag(string namespaceUri, string localName, string rawName, bool isEmpty) { this.OnStartElement(namespaceUri, localName, rawName, isEmpty); }
		void IMarkupEventSink.EndTag(string namespaceUri, string localName, string rawName, bool isEmpty) { this.OnEndElement(namespaceUri, localName, rawName, isEmpty); }
		void IMarkupEventSink.XmlDeclaration(string text) { this.OnXmlDeclaration(text); }
		void IMarkupEventSink.Comment(string text) { this.OnComment(text); }
		void IMarkupEventSink.Declaration(string name, string text) { this.OnAttributeValue(name, text); }
		void IMarkupEventSink.DocType(string text) { this.OnDoctype(text); }
		void IMarkupEventSink.Error(int code, string message) { this.OnUnparsedDeclaration(code, message); }
	}
}

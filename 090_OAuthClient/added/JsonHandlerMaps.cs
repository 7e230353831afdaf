// The handlers of the JSON reader's events map IJsonHandler2 to their own names in one line each (JsonExtractFormatter,
// ExtraInfoParser and its ResultCollector got the word partial): the start and end of the document, of an element, a
// value's text, and the notice of a malformed text (JsonExtractFormatter's OnPosition, which ignores it; ResultCollector
// keeps it as its error).
namespace OAuthClient
{
	internal partial class JsonExtractFormatter
	{
		void IJsonHandler2.StartDocument() { this.OnDocumentStart(); }
		void IJsonHandler2.EndDocument() { this.OnDocumentEnd(); }
		void IJsonHandler2.StartElement(string name) { this.OnStartToken(name); }
		void IJsonHandler2.EndElement(string name) { this.OnEndToken(name); }
		void IJsonHandler2.Characters(string text) { this.OnStringToken(text); }
		void IJsonHandler2.Error(int position, string message) { this.OnPosition(position, message); }
	}

	internal sealed partial class ExtraInfoParser
	{
		internal sealed partial class ResultCollector
		{
			void IJsonHandler2.StartDocument() { this.OnBeginRecord(); }
			void IJsonHandler2.EndDocument() { this.OnFinish(); }
			void IJsonHandler2.StartElement(string name) { this.OnBeginName(name); }
			void IJsonHandler2.EndElement(string name) { this.OnEndRecord(name); }
			void IJsonHandler2.Characters(string text) { this.AppendText(text); }
			void IJsonHandler2.Error(int code, string message) { this.OnError(code, message); }
		}
	}
}

namespace OAuthClient
{
	/// <summary>JsonStreamRow's names of the events (the class got the word partial); a malformed text is raised to it by x, so its OnEntity, which ignores the notice, hears none.</summary>
	internal partial class JsonStreamRow
	{
		void IJsonHandler2.StartDocument() { this.OnStartDocument(); }
		void IJsonHandler2.EndDocument() { this.OnEndDocument(); }
		void IJsonHandler2.StartElement(string name) { this.OnElementStart(name); }
		void IJsonHandler2.EndElement(string name) { this.OnElementEnd(name); }
		void IJsonHandler2.Characters(string text) { this.OnText(text); }
		void IJsonHandler2.Error(int code, string message) { this.OnEntity(code, message); }
	}
}

namespace OAuthClient
{
	/// <summary>JsonStream's names of the events (src/JsonStream.cs; the class got the word partial): a value's text is its SetStringValue.</summary>
	internal partial class JsonStream
	{
		void IJsonHandler2.StartDocument() { this.HandleStartDocument(); }
		void IJsonHandler2.EndDocument() { this.HandleEndDocument(); }
		void IJsonHandler2.StartElement(string name) { this.HandleStartElement(name); }
		void IJsonHandler2.EndElement(string name) { this.HandleEndElement(name); }
		void IJsonHandler2.Characters(string text) { this.SetStringValue(text); }
		void IJsonHandler2.Error(int code, string message) { this.HandleError(code, message); }

		// JsonStreamFlatten's names of the element name of the current element and of the one at a depth.
		protected internal string el(string name) { return this.ResolveElementName(name); }
		protected internal string E(int depth, string name) { return this.GetElementName(depth, name); }
	}
}

namespace OAuthClient
{
	/// <summary>JsonItemParser's names of the events (the class got the word partial): OpenToken/CloseToken, AppendText; its OnMarkup, which ignores it, hears a malformed text.</summary>
	internal partial class JsonItemParser
	{
		void IJsonHandler2.StartDocument() { this.OnDocumentStart(); }
		void IJsonHandler2.EndDocument() { this.OnDocumentEnd(); }
		void IJsonHandler2.StartElement(string name) { this.OpenToken(name); }
		void IJsonHandler2.EndElement(string name) { this.CloseToken(name); }
		void IJsonHandler2.Characters(string text) { this.AppendText(text); }
		void IJsonHandler2.Error(int code, string message) { this.OnMarkup(code, message); }
	}
}

namespace OAuthClient
{
	/// <summary>
	/// The XML item writer's names of the XML reader's events (src/IContentSink.cs; the class got the word partial): wO the
	/// start of an element (its name as written, a self-closing element as a null value), wd its end, Oh its text; its
	/// notice of the document's end is one of its five empty notices (OC, Op, OI, Oe, OX), none of which does anything.
	/// </summary>
	internal partial class IContentSink
	{
		void IParserHost.OnStartElement(string namespaceUri, string qualifiedName, string elementName, bool isEmpty) { this.wO(namespaceUri, qualifiedName, qualifiedName, isEmpty); }
		void IParserHost.OnEndElement(string namespaceUri, string qualifiedName, string elementName, bool isEmpty) { this.wd(namespaceUri, qualifiedName, qualifiedName, isEmpty); }
		void IParserHost.OnCharacters(string text) { this.Oh(text); }
		void IParserHost.OnEndDocument(string text) { this.Oe(text); }
	}
}

namespace SqlFunctions
{
	// The JSON reader's events (IJsonHandler) under each implementer's own names, one line each.
	internal partial class JsonBase
	{
		void IJsonHandler.StartDocument() { this.OnStartDocument(); }
		void IJsonHandler.EndDocument() { this.OnEndDocument(); }
		void IJsonHandler.StartElement(string name) { this.HandleStartToken(name); }
		void IJsonHandler.EndElement(string name) { this.HandleEndToken(name); }
		void IJsonHandler.Characters(string text) { this.AppendValue(text); }
		void IJsonHandler.Comment(string text) { this.OnCommentNode(text); }
		void IJsonHandler.IgnorableWhitespace(string text) { this.OnTextNode(text); }
		void IJsonHandler.Error(int code, string description) { this.OnIndexedTag(code, description); }
	}

	internal partial class JsonExtractFunction
	{
		void IJsonHandler.StartDocument() { this.OnDocumentStart(); }
		void IJsonHandler.EndDocument() { this.OnDocumentEnd(); }
		void IJsonHandler.StartElement(string name) { this.OnStartToken(name); }
		void IJsonHandler.EndElement(string name) { this.OnEndValue(name); }
		void IJsonHandler.Characters(string text) { this.OnScalarValue(text); }
		void IJsonHandler.Comment(string text) { this.OnComment(text); }
		void IJsonHandler.IgnorableWhitespace(string text) { this.OnEndOfInput(text); }
		void IJsonHandler.Error(int code, string description) { this.OnWarning(code, description); }
	}

	internal partial class JsonStream
	{
		void IJsonHandler.StartDocument() { this.OnStartDocument(); }
		void IJsonHandler.EndDocument() { this.OnEndDocument(); }
		void IJsonHandler.StartElement(string name) { this.ProcessStartElement(name); }
		void IJsonHandler.EndElement(string name) { this.ProcessEndElement(name); }
		void IJsonHandler.Characters(string text) { this.ProcessValue(text); }
		void IJsonHandler.Comment(string text) { this.OnComment(text); }
		void IJsonHandler.IgnorableWhitespace(string text) { this.OnWhitespace(text); }
		void IJsonHandler.Error(int code, string description) { this.OnNamespaceEvent(code, description); }
	}

	internal partial class JsonStreamRow
	{
		void IJsonHandler.StartDocument() { this.OnStartDocument(); }
		void IJsonHandler.EndDocument() { this.OnEndDocument(); }
		void IJsonHandler.StartElement(string name) { this.ProcessStartElement(name); }
		void IJsonHandler.EndElement(string name) { this.ProcessEndElement(name); }
		void IJsonHandler.Characters(string text) { this.ProcessValue(text); }
		void IJsonHandler.Comment(string text) { this.OnComment(text); }
		void IJsonHandler.IgnorableWhitespace(string text) { this.OnWhitespace(text); }
		void IJsonHandler.Error(int code, string description) { this.OnNamespaceEvent(code, description); }
	}

	// The view reader hears the elements, their text at the depth of a view's property (AppendQueryText) and a warning
	// (OnIndexedValue); its other handlers, OnStartObject/OnEndObject and OnPropertyName/OnStringValue, are empty.
	internal sealed partial class UserDefinedViewReader
	{
		void IJsonHandler.StartDocument() { this.OnStartObject(); }
		void IJsonHandler.EndDocument() { this.OnEndObject(); }
		void IJsonHandler.StartElement(string name) { this.StartElement(name); }
		void IJsonHandler.EndElement(string name) { this.EndElement(name); }
		void IJsonHandler.Characters(string text) { this.AppendQueryText(text); }
		void IJsonHandler.Comment(string text) { this.OnPropertyName(text); }
		void IJsonHandler.IgnorableWhitespace(string text) { this.OnStringValue(text); }
		void IJsonHandler.Error(int code, string description) { this.OnIndexedValue(code, description); }
	}

	internal sealed partial class ExtraInfoFormatter
	{
		internal sealed partial class TokenCollector
		{
			void IJsonHandler.StartDocument() { this.OnBeginValue(); }
			void IJsonHandler.EndDocument() { this.OnFinish(); }
			void IJsonHandler.StartElement(string name) { this.SetCurrentName(name); }
			void IJsonHandler.EndElement(string name) { this.OnEndValue(name); }
			void IJsonHandler.Characters(string text) { this.AppendText(text); }
			void IJsonHandler.Comment(string text) { this.OnComment(text); }
			void IJsonHandler.IgnorableWhitespace(string text) { this.OnWhitespace(text); }
			void IJsonHandler.Error(int code, string description) { this.OnError(code, description); }
		}
	}
}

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

namespace DataAccess
{
	// The JSON parser's events (IChangeSink) under the names of the streams that receive them, one line each,
	// paired in the order in which the three receivers list them (value, start, end, prolog item, the two
	// text events that JSON does not raise, document start and end).
	internal partial class JsonXmlWriter
	{
		void IChangeSink.OnValue(string text) { SetValue(text); }
		void IChangeSink.OnStartToken(string token) { HandleStartToken(token); }
		void IChangeSink.OnEndToken(string token) { HandleEndToken(token); }
		void IChangeSink.OnPrologItem(int kind, string text) { OnIndexedPath(kind, text); }
		void IChangeSink.OnEntityReference(string name) { OnTextValue(name); }
		void IChangeSink.OnComment(string text) { OnEntity(text); }
		void IChangeSink.OnDocumentStart() { OnStart(); }
		void IChangeSink.OnDocumentEnd() { OnEnd(); }
	}
}

namespace DataAccess
{
	// UserViewReader receives the parser's events through TextFilterSettings under its own names:
	// text, start and end of an element; the others, which it ignores, paired by shape in its order.
	internal sealed partial class UserViewReader
	{
		void IChangeSink.OnValue(string text) { OnText(text); }
		void IChangeSink.OnStartToken(string token) { OnStart(token); }
		void IChangeSink.OnEndToken(string token) { OnEnd(token); }
		void IChangeSink.OnPrologItem(int kind, string text) { OnNode(kind, text); }
		void IChangeSink.OnEntityReference(string name) { OnAttributeName(name); }
		void IChangeSink.OnComment(string text) { OnAttributeValue(text); }
		void IChangeSink.OnDocumentStart() { OnNull(); }
		void IChangeSink.OnDocumentEnd() { OnEmpty(); }
	}
}

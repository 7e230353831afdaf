namespace DataAccess
{
	// The JSON parser's events (IChangeSink) under JsonStream's and JsonXmlWriter's names, one line each, paired in the order in which the
	// receivers list them (value, start, end, prolog item, the two text events that JSON does not raise, document start
	// and end); the other receivers' maps wait in src/JsonSinks.Names.cs.
	internal partial class JsonStream
	{
		void IChangeSink.OnValue(string text) { SetValue(text); }
		void IChangeSink.OnStartToken(string token) { OpenElement(token); }
		void IChangeSink.OnEndToken(string token) { CloseElement(token); }
		void IChangeSink.OnPrologItem(int kind, string text) { OnIndexedPath(kind, text); }
		void IChangeSink.OnEntityReference(string name) { OnTextValue(name); }
		void IChangeSink.OnComment(string text) { OnEntity(text); }
		void IChangeSink.OnDocumentStart() { OnStart(); }
		void IChangeSink.OnDocumentEnd() { OnEnd(); }
	}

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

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

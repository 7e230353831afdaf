// JsonRowReader (src/ODataProvider/JsonRowReader.cs; the class got the word partial) hears the JSON reader's notices of
// IFeedFilter under its own names, paired as JsonStream's (088's twin order: value, start, end, document start, the
// (int, text) notice, the two text notices, document end) and in the order JsonRowReader declares them: AppendText
// SetCurrentValue, BeginRow BeginToken, EndRow EndToken, SetError OnEntity, br OnComment, bV OnDeclaration,
// Fp OnStartDocument, Fk OnEndDocument.
namespace ODataProvider {
	internal partial class JsonRowReader {
		void IFeedFilter.AppendText(string text) { this.SetCurrentValue(text); }
		void IFeedFilter.BeginRow(string name) { this.BeginToken(name); }
		void IFeedFilter.EndRow(string name) { this.EndToken(name); }
		void IFeedFilter.SetError(int code, string message) { this.OnEntity(code, message); }
		void IFeedFilter.br(string text) { this.OnComment(text); }
		void IFeedFilter.bV(string text) { this.OnDeclaration(text); }
		void IFeedFilter.Fp() { this.OnStartDocument(); }
		void IFeedFilter.Fk() { this.OnEndDocument(); }
	}
}

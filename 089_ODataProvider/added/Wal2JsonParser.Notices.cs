// Wal2JsonParser (Log.cs) hears the JSON reader's notices of IFeedFilter under its own names, declared in the
// interface's order: Fk OnDocumentEnd, EndRow OnElementEnd, SetError OnAttribute, br OnWhitespace, bV OnComment,
// Fp OnDocumentStart, BeginRow OnElementStart.
namespace ODataProvider {
    internal partial class Wal2JsonParser {
        void IFeedFilter.Fk() { this.OnDocumentEnd(); }
        void IFeedFilter.EndRow(string name) { this.OnElementEnd(name); }
        void IFeedFilter.SetError(int code, string message) { this.OnAttribute(code, message); }
        void IFeedFilter.br(string text) { this.OnWhitespace(text); }
        void IFeedFilter.bV(string text) { this.OnComment(text); }
        void IFeedFilter.Fp() { this.OnDocumentStart(); }
        void IFeedFilter.BeginRow(string name) { this.OnElementStart(name); }
    }
}

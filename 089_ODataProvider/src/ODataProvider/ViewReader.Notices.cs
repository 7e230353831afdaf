// ViewReader (CloudStorageStore.cs) hears the JSON reader's notices of IFeedFilter under its own names, in the order
// Wal2JsonParser (Log.cs) declares the same eight: EndRow is OnElementEnd, SetError OnError, br OnComment,
// bV OnEntity, Fk and Fp (the document's end and start) OnWhitespace() and OnEvdefen(), BeginRow OnElementStart.
namespace ODataProvider {
    internal sealed partial class ViewReader {
        void IFeedFilter.Fk() { this.OnWhitespace(); }
        void IFeedFilter.EndRow(string name) { this.OnElementEnd(name); }
        void IFeedFilter.SetError(int code, string message) { this.OnError(code, message); }
        void IFeedFilter.br(string text) { this.OnComment(text); }
        void IFeedFilter.bV(string text) { this.OnEntity(text); }
        void IFeedFilter.Fp() { this.OnEvdefen(); }
        void IFeedFilter.BeginRow(string name) { this.OnElementStart(name); }
    }
}

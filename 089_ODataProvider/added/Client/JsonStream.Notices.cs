// JsonStream (src/ODataProvider/JsonStream.cs; the class got the word partial) hears the JSON reader's notices of
// IFeedFilter under its own names, paired in the order in which 088's twin JsonStream lists the same eight (value,
// start, end, document start, the (int, text) notice, the two text notices, document end; 088's JsonStream.Sink.cs):
// AppendText HandleValue, BeginRow HandleStartElement, EndRow HandleEndElement, Fp OnComplete, SetError the pending error,
// br OnPropertyParsed, bV OnEndOfString, Fk OnStreamClosed.
namespace ODataProvider {
    internal partial class JsonStream {
        void IFeedFilter.AppendText(string text) { this.HandleValue(text); }
        void IFeedFilter.BeginRow(string name) { this.HandleStartElement(name); }
        void IFeedFilter.EndRow(string name) { this.HandleEndElement(name); }
        void IFeedFilter.Fp() { this.OnComplete(); }
        // SetError is the reader's malformed-text notice (JsonParser.Read), not 088's prolog item: it becomes the pending error that FinishWriting's ThrowIfError raises ("JSON parsing error.")
        void IFeedFilter.SetError(int code, string message) { this.pendingError = new System.FormatException(message); }
        void IFeedFilter.br(string text) { this.OnPropertyParsed(text); }
        void IFeedFilter.bV(string text) { this.OnEndOfString(text); }
        void IFeedFilter.Fk() { this.OnStreamClosed(); }

        // K(text): ODataReader.AppendText hands the response's charset to its readers, the XML writer's W, the
        // tracker's NM and the flattener's K, where FeedParser calls SetEncoding on both of its readers: SetCharset.
        public void K(string charset) { this.SetCharset(charset); }
    }
}

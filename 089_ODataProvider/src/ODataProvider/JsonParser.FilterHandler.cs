// A JSON reader made with its handler given as the filter of its notices alone (CloudStorageStore.cs's ViewReader hands
// itself, an IFeedFilter that is no TextSinkOptions): the same as JsonParser(TextSinkOptions) with that filter.
namespace ODataProvider {
    internal partial class JsonParser {
        public JsonParser(IFeedFilter handler) {
            filter = handler;
            elements = true;
        }
    }
}

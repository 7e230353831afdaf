/*
 * Subclass of JsonParser that adds one helper, which hands text to the base and then calls H.
 */
namespace ODataProvider {
    internal class JsonReader : JsonParser {
        public JsonReader() : this(null) {
        }
        public JsonReader(TextSinkOptions options) : base(options) {
        }
        public void WriteTextAndFlush(string text) {
            base.d(text);
            H();
        }
    }
}

/*
 * Mutable record of one JSON node's name, path, value and kind, filled in by
 * JsonHandles.ReadNodes; the default constructor leaves all four fields null.
 */
namespace OAuthClient {
    internal class JsonElement {
        private string name;
        private string path;
        private string value;
        private string kind;
        public JsonElement() { }
        /// <summary>
        /// Starts path and value as empty strings rather than null.
        /// </summary>
        public JsonElement(string name, string kind) {
            this.name = name;
            this.kind = kind;
            this.path = "";
            this.value = "";
        }

        public string GetValue() {
            return value;
        }

        public void SetValue(string value) {
            this.value = value;
        }

        public string GetPath() {
            return path;
        }

        public void SetPath(string path) {
            this.path = path;
        }

        public void SetKind(string kind) {
            this.kind = kind;
        }

        public string GetName() {
            return name;
        }

        public void SetName(string name) {
            this.name = name;
        }

    }

}

/*
 * Holds a name and a string value plus an encoded flag that both shorter constructors set to true;
 * the default constructor uses an empty name and value. Only the value can change after
 * construction.
 */
namespace SqlFunctions {
    internal class NameValuePair {
        private string name;
        private string value;
        private bool encoded;
        public NameValuePair() : this("", "", true) {
        }
        public NameValuePair(string name, string value) : this(name, value, true) {
        }
        public NameValuePair(string name, string value, bool encoded) {
            this.name = name;
            this.value = value;
            this.encoded = encoded;
        }
        public string GetName() {
            return name;
        }
        public string GetValue() {
            return value;
        }
        public bool IsEncoded() {
            return encoded;
        }
        public void SetValue(string newValue) {
            value = newValue;
        }
    }
}

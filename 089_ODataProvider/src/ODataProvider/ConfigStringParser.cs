// The configuration command that ODataConnection.Config takes, which
// AdoConnection.ConnectionProperty reads: "name=value" sets the property, "name" alone asks for its
// value (y). l(name) tells whether the command is about that property (ignoring case), A gives the
// name, P and m the value as text, Q the value as a boolean.
namespace ODataProvider {
    internal sealed class ConfigStringParser {
        private readonly string name;
        private readonly string value;
        private readonly bool query;

        public ConfigStringParser(string config) {
            string text = (config ?? "").Trim();
            int equals = text.IndexOf('=');
            if (equals < 0) {
                name = text;
                query = true;
            } else {
                name = text.Substring(0, equals).Trim();
                value = text.Substring(equals + 1).Trim();
            }
        }

        public bool l(string propertyName) {
            return string.Equals(name, propertyName, System.StringComparison.OrdinalIgnoreCase);
        }

        public bool y() {
            return query;
        }

        public string A() {
            return name;
        }

        public string P() {
            return value;
        }

        public string m() {
            return value;
        }

        public bool Q() {
            return StringUtil.ToBool(value, false);
        }
    }
}

// Reading and writing connection strings: the parser gives the
// name=value pairs one by one (H), the writer joins pairs back into one string (B adds, H gives
// the text). Pairs are separated by ';' (or the separator set with S), values may be quoted with
// ' or " (a doubled quote stands for itself); R(true) lets a pair be a bare name without a value.
using System.Collections.Generic;
using System.Text;

namespace ODataProvider {
    internal sealed class ConnectionStringPair {
        /// <summary>The name, the value (null for a bare name) and the pair's text as written.</summary>
        public string S;
        public string p;
        public string r;

        public string Name { get { return S; } }
        public string Value { get { return p; } }
    }

    internal sealed class ConnectionStringParser {
        private readonly string text;
        private int pos;
        private char separator = ';';
        private bool bareNames;

        public ConnectionStringParser(string text) {
            this.text = text ?? "";
        }

        public void S(char separator) { this.separator = separator; }

        public void R(bool allowBareNames) { bareNames = allowBareNames; }

        public ConnectionStringPair Next() { return H(); }

        /// <summary>The next pair, or null at the end; empty pieces are skipped.</summary>
        public ConnectionStringPair H() {
            while (pos < text.Length) {
                int start = pos;
                StringBuilder name = new StringBuilder();
                while (pos < text.Length && text[pos] != '=' && text[pos] != separator) name.Append(text[pos++]);
                string key = name.ToString().Trim();
                string value = null;
                if (pos < text.Length && text[pos] == '=') {
                    pos++;
                    value = ReadValue();
                }
                string raw = text.Substring(start, pos - start).Trim();
                if (pos < text.Length && text[pos] == separator) pos++;
                if (key.Length == 0) continue;
                if (value == null && !bareNames) throw new System.ArgumentException("Format of the connection string is invalid near '" + key + "'.");
                return new ConnectionStringPair { S = key, p = value, r = raw };
            }
            return null;
        }

        private string ReadValue() {
            while (pos < text.Length && text[pos] == ' ') pos++;
            if (pos < text.Length && (text[pos] == '"' || text[pos] == '\'')) {
                char quote = text[pos++];
                StringBuilder sb = new StringBuilder();
                while (pos < text.Length) {
                    char c = text[pos++];
                    if (c == quote) {
                        if (pos < text.Length && text[pos] == quote) {
                            sb.Append(quote);
                            pos++;
                            continue;
                        }
                        break;
                    }
                    sb.Append(c);
                }
                while (pos < text.Length && text[pos] != separator) pos++;
                return sb.ToString();
            }
            int start = pos;
            while (pos < text.Length && text[pos] != separator) pos++;
            return text.Substring(start, pos - start).Trim();
        }
    }

    internal sealed class ConnectionStringWriter {
        private readonly List<string> pairs = new List<string>();

        /// <summary>Adds the pair; a value holding a separator, a quote or outer blanks is quoted.</summary>
        public void B(string name, string value) {
            if (value == null) {
                pairs.Add(name + "=");
                return;
            }
            bool quote = value.IndexOfAny(new char[] { ';', '"', '\'', '=' }) >= 0 || value.Trim().Length != value.Length;
            pairs.Add(name + "=" + (quote ? "\"" + value.Replace("\"", "\"\"") + "\"" : value));
        }

        public string H() { return string.Join(";", pairs); }

        public override string ToString() { return H(); }
    }
}

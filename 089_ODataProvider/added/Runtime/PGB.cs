// A name filter of a metadata listing (087's LikePattern, 088's FilterCriterion are its twins): the
// kind iwf is 0 for no filter (null, or a lone unescaped %), 1 an exact name, 2 a trailing %, 3 a
// leading %, 4 both, 5 a % inside, 6 "not this value"; U is the name or the part between the %s,
// Pattern the whole name without its escapes, and the last field the column it is read from.
// ColumnInfoList.S applies a list of them; the lists give 1001/1002 their own meaning.
namespace ODataProvider {
    internal sealed class PGB {
        public readonly int iwf;
        public readonly string U;
        public readonly string Pattern;
        public readonly string Column;

        public PGB(int kind, string value, string pattern, string column) {
            iwf = kind;
            U = value;
            Pattern = pattern;
            Column = column;
        }

        /// <summary>
        /// The filter of a name given to a listing: taken literally without wildcards, else a
        /// backslash escapes the next character and only an unescaped % is a wildcard.
        /// </summary>
        public static PGB A(string value, string column, bool useWildcards) {
            if (value == null) return new PGB(0, null, null, column);
            if (!useWildcards) return new PGB(1, value, value, column);
            var chars = new System.Collections.Generic.List<char>();
            var wild = new System.Collections.Generic.List<bool>();
            var literal = new System.Text.StringBuilder();
            bool escaped = false;
            for (int k = 0; k < value.Length; k++) {
                char c = value[k];
                // A backslash escapes the next character; it is dropped before %, _, ^, [, ] or \ only.
                if (c == '\\' && !escaped && k + 1 < value.Length) {
                    escaped = true;
                    if ("%_^[]\\".IndexOf(value[k + 1]) < 0) { chars.Add(c); wild.Add(false); literal.Append(c); }
                    continue;
                }
                chars.Add(c);
                wild.Add(c == '%' && !escaped);
                literal.Append(c);
                escaped = false;
            }
            string text = literal.ToString();
            int n = chars.Count;
            if (n == 0 || (n == 1 && wild[0])) return new PGB(0, null, null, column);
            bool inner = false;
            for (int i = 1; i < n - 1; i++) if (wild[i]) inner = true;
            if (inner) return new PGB(5, text, text, column);
            bool leading = n > 1 && wild[0], trailing = n > 1 && wild[n - 1];
            if (leading && trailing) return new PGB(4, text.Substring(1, n - 2), text, column);
            if (leading) return new PGB(3, text.Substring(1), text, column);
            if (trailing) return new PGB(2, text.Substring(0, n - 1), text, column);
            return new PGB(1, text, text, column);
        }
    
        /// <summary>Whether a text passes a filter of the kind (1 to 6) with the value.</summary>
        public static bool Matches(int kind, string value, string text) {
            switch (kind) {
                case 0: return true;
                case 1: return text != null && string.Equals(text, value, System.StringComparison.OrdinalIgnoreCase);
                case 2: return text != null && text.StartsWith(value ?? "", System.StringComparison.OrdinalIgnoreCase);
                case 3: return text != null && text.EndsWith(value ?? "", System.StringComparison.OrdinalIgnoreCase);
                case 4: return text != null && text.IndexOf(value ?? "", System.StringComparison.OrdinalIgnoreCase) >= 0;
                case 5: return text != null && System.Text.RegularExpressions.Regex.IsMatch(text, "^" + System.Text.RegularExpressions.Regex.Escape(value ?? "").Replace("%", ".*") + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                case 6: return text == null || !string.Equals(text, value, System.StringComparison.OrdinalIgnoreCase);
                default: return false;
            }
        }
    }
}

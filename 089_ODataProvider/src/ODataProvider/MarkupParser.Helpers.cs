// The helpers 089's MarkupParser calls, at the places of the same calls in its readable twin, 087's MarkupParser2:
// TextUtil (a buffer's or text's part and character, a hexadecimal number: 087's StringHelper/ByteCodec), DictionaryHelper
// (the name table's size, an entry read and written: 087's DictionaryAccess m/c/T) with StringUtil.Cx (its keys,
// 087's StringUtil2.QI), RegexWrapper/RegexMatcher (the attributes of an XML declaration: 087's AttributeRegex and
// PatternMatch; g whether one matched, S a group, v the next match) and ParserBase.d (an error that the settings let
// pass is told to the listener: 087's c, ReportResult).
using System.Collections;
using System.Text.RegularExpressions;

namespace ODataProvider {
    internal static partial class TextUtil {
        public static string K(SqlStringBuilder buffer, int start, int end) { return buffer.ToString().Substring(start, end - start); }

        public static string K(string text, int start) { return text.Substring(start); }

        public static char S(SqlStringBuilder buffer, int index) { return buffer.N(index); }

        public static string u(SqlStringBuilder buffer, int start) { return buffer.ToString().Substring(start); }

        public static int f(string hex) { return System.Convert.ToInt32(hex, 16); }
    }

    internal static partial class DictionaryHelper {
        public static int Q(IDictionary map) { return map.Count; }

        public static object Q(IDictionary map, object key) { return key != null && map.Contains(key) ? map[key] : null; }

        public static void B(IDictionary map, object key, object value) { map[key] = value; }
    }

    public static partial class StringUtil {
        public static KeyEnumerator Cx(IDictionary map) { return new KeyEnumerator(map.Keys); }
    }

    internal sealed class RegexWrapper {
        private readonly string pattern;

        public RegexWrapper(string pattern) { this.pattern = pattern; }

        public RegexMatcher R(string text) { return new RegexMatcher(Regex.Matches(text, pattern, RegexOptions.CultureInvariant)); }
    }

    internal sealed class RegexMatcher {
        private readonly MatchCollection matches;
        private readonly bool matched;
        private int index;
        private Match current;

        public RegexMatcher(MatchCollection matches) {
            this.matches = matches;
            matched = v();
        }

        public bool g() { return matched; }

        public string S(int group) { return current.Groups[group].Value; }

        public bool v() {
            current = index < matches.Count ? matches[index++] : null;
            return current != null;
        }
    }

    internal partial class ParserBase {
        protected internal void d(ParseException error) {
            if (error != null) {
                ReportError(error.Code, error.Message);
            }
            else {
                ReportError(0, "OK");
            }
        }
    }
}

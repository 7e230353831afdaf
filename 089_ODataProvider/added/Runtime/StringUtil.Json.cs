// StringUtil.Nd: the value of a text that may be a JSON string (JsonParser's A() of a string node, a buffered
// element's text): a quoted text loses its quotes and, with unescape set, its escapes are undone (\n, \", \uXXXX,
// ...); any other text is given as it stands.
namespace ODataProvider {
    public static partial class StringUtil {
        public static string Nd(string text, bool unescape) {
            if (text == null || text.Length < 2 || text[0] != '"' || text[text.Length - 1] != '"') return text;
            return unescape ? SqlFunctions.StringUtil2.oh(text.Substring(1, text.Length - 2)) : text.Substring(1, text.Length - 2);
        }
    }
}

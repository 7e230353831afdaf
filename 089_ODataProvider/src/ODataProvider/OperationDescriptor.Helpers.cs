// The helpers OperationDescriptor names that the driver holds under other names: ExceptionFactory2.Create is
// ErrorFactory.Create (an error of a code and a message filled with its values, as ErrorFactory3.A), KeyFactory.XmlEscape
// is StringUtil.NZ (a text escaped for XML), JsonEscaper.Escape a text escaped for a JSON string as the JSON_ESCAPE
// function escapes it, KeyFactory.LookupColumn is KeyFactory.ry (an attribute name parsed, as CallKeyword reads its cache
// name), KeyFactory.MatchesWildcard GlobMatcher.N (a name against the info's wildcard, "*" by default) and
// TextUtil.Split(text, separator, trim, keepEmpties) StringUtil.m (087's ByteCodec.Split; its one caller keeps no
// empty pieces, which StringUtil.m drops).
namespace ODataProvider {
    internal static class ExceptionFactory2 {
        public static ConnectorException Create(string code, string format, params object[] args) { return ErrorFactory.Create(code, format, args); }
    }

    internal static partial class KeyFactory {
        public static string XmlEscape(string text) { return StringUtil.NZ(text); }

        public static ColumnDescriptor LookupColumn(string name) { return ry(name); }

        public static bool MatchesWildcard(string name, string wildcard) { return GlobMatcher.N(name, wildcard); }
    }

    internal static partial class TextUtil {
        public static string[] Split(string text, string separator, bool trim, bool keepEmpties) { return StringUtil.m(text, trim, separator, !keepEmpties); }
    }

    internal static class JsonEscaper {
        public static string Escape(string text) {
            return text == null ? null : System.Text.Json.JsonEncodedText.Encode(text, System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString();
        }
    }
}

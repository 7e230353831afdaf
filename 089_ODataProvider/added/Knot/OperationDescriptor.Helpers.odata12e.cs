// The helpers OperationDescriptor names that the driver holds under other names: ExceptionFactory2.Create is
// ErrorFactory.Create (an error of a code and a message filled with its values, as ErrorFactory3.A), KeyFactory.XmlEscape
// is StringUtil.NZ (a text escaped for XML), JsonEscaper.Escape a text escaped for a JSON string as the JSON_ESCAPE
// function escapes it.
namespace ODataProvider {
    internal static class ExceptionFactory2 {
        public static ConnectorException Create(string code, string format, params object[] args) { return ErrorFactory.Create(code, format, args); }
    }

    internal static partial class KeyFactory {
        public static string XmlEscape(string text) { return StringUtil.NZ(text); }
    }

    internal static class JsonEscaper {
        public static string Escape(string text) {
            return text == null ? null : System.Text.Json.JsonEncodedText.Encode(text, System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString();
        }
    }
}

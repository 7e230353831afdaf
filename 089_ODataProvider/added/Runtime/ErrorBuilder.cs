// Builds the driver's messages and errors: a message is first given to
// the resolver of its part (which translates it for the Japanese locale only), then filled with its
// values; errors are ConnectorExceptions carrying the code of their source.
using System;
using System.Globalization;

namespace ODataProvider {
    internal static class ErrorBuilder {
        public const string JapaneseLocale = "ja";
        public const string Japanese = JapaneseLocale;
        public const string T = JapaneseLocale;
        public const string DefaultCategory = "";

        private static string language = "en";

        public static void SetLanguage(string value) {
            language = string.IsNullOrEmpty(value) ? "en" : value;
        }

        public static string FormatMessage(IStringResolver resolver, string message, params object[] args) {
            string text = resolver == null ? message : resolver.ResolveString(language, message);
            return args == null || args.Length == 0 ? text : string.Format(CultureInfo.InvariantCulture, text, args);
        }

        public static string Format(IStringResolver resolver, string message, params object[] args) {
            return FormatMessage(resolver, message, args);
        }

        public static string N(IStringResolver resolver, string message, params object[] args) {
            return FormatMessage(resolver, message, args);
        }

        public static ConnectorException N(IStringResolver resolver, string code, string message, params object[] args) {
            return new ConnectorException(code, FormatMessage(resolver, message, args));
        }

        public static ConnectorException CreateError(IStringResolver resolver, string code, string message, params object[] args) {
            return N(resolver, code, message, args);
        }

        public static ConnectorException CreateError(IStringResolver resolver, string code, string message, Exception cause, params object[] args) {
            return new ConnectorException(code, FormatMessage(resolver, message, args), cause);
        }

        public static ConnectorException CreateException(IStringResolver resolver, string category, string message, params object[] args) {
            return N(resolver, category, message, args);
        }
    }
}

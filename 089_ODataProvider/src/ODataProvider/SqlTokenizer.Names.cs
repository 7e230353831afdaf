// The helpers that the first-commit SqlTokenizer (src/ODataProvider/SqlTokenizer.cs) calls: its parse errors
// (ErrorFactory3.Format, the message with its values put in, and CreateException, the driver's error of a code), and the
// text tests StringUtil.Eq (the same text), InArray (a text among others, case ignored when asked), IsBlank (null or
// empty, as 087's twin MirorelUtils.IsBlank), IsHexChar (a hexadecimal digit) and ParseDouble with the number format.
using System;
using System.Globalization;

namespace ODataProvider {
    internal static partial class ErrorFactory3 {
        public static string Format(string format, object[] args) { return ErrorFactory.Format(format, args); }

        public static ConnectorException CreateException(string code, string format, object[] args) { return ErrorFactory.N(code, format, args); }
    }

    public static partial class StringUtil {
        public static bool Eq(string a, string b) { return AreEqual(a, b); }

        public static bool InArray(string[] values, string value, bool ignoreCase) {
            if (values == null) return false;
            foreach (string item in values) {
                if (string.Equals(item, value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)) return true;
            }
            return false;
        }

        public static bool IsBlank(string value) { return value == null || value.Length == 0; }

        public static bool IsHexChar(char c) { return Uri.IsHexDigit(c); }

        public static double ParseDouble(string s, double defaultValue, IFormatProvider provider) { return string.IsNullOrEmpty(s) ? defaultValue : double.Parse(s, NumberStyles.Float, provider); }
    }
}

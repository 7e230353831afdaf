// Substring and comparison helpers of the OData driver (d = substring,
// f = equal ignoring case).
using System;

namespace ODataProvider {
    public static class StringUtil2 {
        public static string d(string s, int start) { return s.Substring(start); }
        public static string d(string s, int start, int end) { return s.Substring(start, end - start); }
        public static string C(string s, int start, int end) { return d(s, start, end); }
        public static string C(SqlStringBuilder s, int start, int end) { return d(s.ToString(), start, end); }
        public static string Substring(string s, int start) { return s.Substring(start); }
        public static string Substring(string s, int start, int length) { return s.Substring(start, length); }
        public static string Substring(System.Text.StringBuilder s, int start) { return s.ToString(start, s.Length - start); }
        public static string Substring(SqlStringBuilder s, int start) { return Substring(s.ToString(), start); }

        public static bool f(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
        public static bool EqualsIgnoreCase(string a, string b) { return f(a, b); }

        /// <summary>Whether the name matches the pattern (% any run, _ one character), ignoring case.</summary>
        public static bool MatchesName(string pattern, string name) { return StringUtil.Nk(pattern, name, true); }

        public static string[] Split(string s, string separator) { return s == null ? new string[0] : s.Split(new string[] { separator }, StringSplitOptions.None); }
    }

    /// <summary>The same errors under the name the rewriters use.</summary>
    internal static partial class ErrorFactory3 {
        public static ConnectorException A(string code, string format, params object[] args) { return ErrorFactory.N(code, format, args); }
    }

    /// <summary>Builds the driver's errors and their messages (the format filled with its values).</summary>
    internal static class ErrorFactory {
        public static string m(string format, params object[] args) { return Format(format, args); }
        public static string FormatMessage(string format, params object[] args) { return Format(format, args); }

        public static string Format(string format, params object[] args) {
            return args == null || args.Length == 0 ? format : string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
        }

        public static ConnectorException N(string code, string format, params object[] args) { return new ConnectorException(code, Format(format, args)); }
        public static ConnectorException Create(string code, string format, params object[] args) { return N(code, format, args); }

        public static ConnectorException GetException(string code, string format, Exception inner, params object[] args) {
            return new ConnectorException(code, Format(format, args), inner);
        }
    }
}

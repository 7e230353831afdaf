// Text helpers of the OData driver (the driver calls most of them by
// short names: Nm = is null or empty, TL = equal ignoring case, ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ODataProvider {
    public static partial class StringUtil {
        /// <summary>The line end that the driver writes in its JSON texts.</summary>
        public static readonly string ijf = "\r\n";
        public static readonly string NewLine = Environment.NewLine;

        /// <summary>A file path or URI as an absolute URI (a path becomes file:///...).</summary>
        public static string NormalizeUri(string uri) {
            Uri u;
            if (Uri.TryCreate(uri, UriKind.Absolute, out u)) return u.AbsoluteUri;
            return new Uri(System.IO.Path.GetFullPath(uri)).AbsoluteUri;
        }

        public static bool Nm(string s) { return string.IsNullOrEmpty(s); }
        public static bool IsNullOrEmpty(string s) { return string.IsNullOrEmpty(s); }
        public static bool IsNullOrWhiteSpace(string s) { return string.IsNullOrWhiteSpace(s); }

        public static bool TL(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
        public static bool Tw(string a, string b) { return TL(a, b); }
        public static bool Tm(string a, string b) { return TL(a, b); }
        public static bool EqualsIgnoreCase(string a, string b) { return TL(a, b); }
        public static bool MatchesIgnoreCase(string a, string b) { return TL(a, b); }
        public static bool ASCII7BitOnly_IgnoreCaseCompare(string a, string b) { return TL(a, b); }
        public static bool AreEqual(string a, string b) { return string.Equals(a, b, StringComparison.Ordinal); }

        public static bool ContainsIgnoreCase(string s, string part) {
            return s != null && part != null && s.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>Whether s holds part, ignoring case when asked.</summary>
        public static bool TI(string s, string part, bool ignoreCase) {
            return s != null && part != null && s.IndexOf(part, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
        }

        /// <summary>Whether s starts with prefix.</summary>
        public static bool TN(string s, string prefix, bool ignoreCase) {
            return s != null && prefix != null && s.StartsWith(prefix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public static bool StartsWith(string s, string prefix, bool caseSensitive) { return TN(s, prefix, !caseSensitive); }

        /// <summary>Whether s ends with suffix.</summary>
        public static bool Tr(string s, string suffix, bool ignoreCase) {
            return s != null && suffix != null && s.EndsWith(suffix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>Whether the whole name matches the pattern (% any run, _ one character), ignoring case when asked.</summary>
        public static bool Nk(string pattern, string name, bool ignoreCase) {
            if (pattern == null || name == null) return pattern == name;
            string rx = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
            return System.Text.RegularExpressions.Regex.IsMatch(name, rx, ignoreCase ? System.Text.RegularExpressions.RegexOptions.IgnoreCase : System.Text.RegularExpressions.RegexOptions.None);
        }

        public static bool MatchesPattern(string pattern, string name) { return pattern == null || Nk(pattern, name, true); }
        public static bool II(string pattern, string name) { return MatchesPattern(pattern, name); }

        /// <summary>Whether a region of a equals a region of b (to the end of the shorter one).</summary>
        public static bool RegionMatches(string a, int offsetA, string b, int offsetB) {
            if (a == null || b == null || offsetA > a.Length || offsetB > b.Length) return false;
            int len = Math.Min(a.Length - offsetA, b.Length - offsetB);
            return string.Compare(a, offsetA, b, offsetB, len, StringComparison.OrdinalIgnoreCase) == 0 && a.Length - offsetA == b.Length - offsetB;
        }

        public static bool d(string a, int offsetA, string b, int offsetB) { return RegionMatches(a, offsetA, b, offsetB); }

        /// <summary>The index of s in the array, ignoring case; -1 when it is not there.</summary>
        public static int TE(string[] array, string s) {
            if (array == null) return -1;
            for (int i = 0; i < array.Length; i++) {
                if (TL(array[i], s)) return i;
            }
            return -1;
        }

        public static int TH(string[] array, string s) { return TE(array, s); }
        public static bool TG(string[] array, string s, bool caseSensitive) { return Contains(array, s, !caseSensitive); }
        public static bool TA(string[] array, string s) { return TE(array, s) > -1; }
        public static bool Contains(string[] array, string s, bool ignoreCase) { return ignoreCase ? TE(array, s) > -1 : Array.IndexOf(array, s) > -1; }

        /// <summary>a when it has a value, else b.</summary>
        public static string Tf(string a, string b) { return string.IsNullOrEmpty(a) ? b : a; }
        public static string Coalesce(string a, string b) { return Tf(a, b); }
        public static string IfEmpty(string a, string b) { return Tf(a, b); }

        public static string Nx(string s) { return s == null ? null : s.ToUpperInvariant(); }
        public static string ToUpper(string s) { return Nx(s); }
        public static string NU(string s) { return s == null ? null : s.ToLowerInvariant(); }
        public static string Nq(string s) { return s == null ? null : s.Trim(); }
        public static string StringTrimEnd(string s) { return s == null ? null : s.TrimEnd(); }
        public static string ToSettingKey(string name) { return NU(name); }
        public static string ToLookupKey(string name) { return NU(name); }
        public static string PadString(string name) { return NU(name); }

        /// <summary>The text cut at each separator (a text of characters, each one a separator); pieces are trimmed.</summary>
        public static string[] NU(string s, string separators) { return TO(s, true, separators); }

        /// <summary>The text cut at separator, pieces trimmed when asked; empty pieces go.</summary>
        public static string[] TO(string s, bool trim, string separator) {
            if (s == null) return new string[0];
            List<string> parts = new List<string>();
            foreach (string p in s.Split(separator.ToCharArray())) {
                string v = trim ? p.Trim() : p;
                if (v.Length > 0) parts.Add(v);
            }
            return parts.ToArray();
        }

        public static string[] TP(string s, bool trim, char separator) { return TO(s, trim, separator.ToString()); }
        public static string[] Nf(string s, char separator) { return TO(s, true, separator.ToString()); }
        public static string[] Split(string s, bool trim, string separator) { return TO(s, trim, separator); }
        public static string[] Split(string s, string separator) { return s == null ? new string[0] : s.Split(new string[] { separator }, StringSplitOptions.None); }
        public static string[] SplitString(string s, bool trim, char separator) { return TP(s, trim, separator); }

        /// <summary>s with every from replaced by to.</summary>
        public static string Ty(string s, string from, string to) { return s == null ? null : s.Replace(from, to); }

        /// <summary>s with every match of the pattern replaced by to.</summary>
        public static string Tb(string s, string pattern, string to) { return s == null ? null : System.Text.RegularExpressions.Regex.Replace(s, pattern, to); }

        /// <summary>The format filled with the values.</summary>
        public static string rd(string format, params object[] args) { return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args); }
        public static string rf(string format, object[] args) { return rd(format, args); }
        public static string Format(string format, object[] args) { return rd(format, args); }
        /// <summary>FilteredLogger's name for rd (088's StreamLogger calls it StringUtil.Ct); its flag, true at every call, is not shown by them.</summary>
        public static string TZ(string format, bool flag, object[] args) { return rd(format, args); }

        /// <summary>The message of an exception with those of its causes.</summary>
        public static string CJ(Exception e) {
            if (e == null) return "";
            StringBuilder sb = new StringBuilder(e.Message);
            for (Exception i = e.InnerException; i != null; i = i.InnerException) {
                if (i.Message != null && sb.ToString().IndexOf(i.Message, StringComparison.Ordinal) < 0) sb.Append(" ").Append(i.Message);
            }
            return sb.ToString();
        }

        public static string GetMessage(Exception e) { return e == null ? "" : e.Message; }
        public static string GetErrorMessage(Exception e) { return CJ(e); }
        public static string ConcatExceptionWithCauses(Exception e) { return CJ(e); }

        /// <summary>The first exception in the chain of e that is of type t, or null.</summary>
        public static Exception Iq(Exception e, Type t) {
            for (; e != null; e = e.InnerException) {
                if (t.IsInstanceOfType(e)) return e;
            }
            return null;
        }

        public static bool Ix(Exception e, Type t) { return Iq(e, t) != null; }
        public static bool IsCausedBy(Exception e, Type t) { return Ix(e, t); }

        /// <summary>Reads yes/no texts: true, yes, on, 1; anything else that is set is false.</summary>
        public static bool Tx(string s, bool defaultValue) {
            if (string.IsNullOrEmpty(s)) return defaultValue;
            s = s.Trim();
            return TL(s, "true") || TL(s, "yes") || TL(s, "on") || s == "1";
        }

        public static bool ToBool(string s, bool defaultValue) { return Tx(s, defaultValue); }
        public static bool ToBoolean(string s, bool defaultValue) { return Tx(s, defaultValue); }
        public static bool ParseBool(string s, bool defaultValue) { return Tx(s, defaultValue); }
        /// <summary>A comma list as its items (trimmed when trim is set): AggregationFormulas, RequestConfig's status codes, ...</summary>
        public static string[] Nb(string s, bool trim) { return TO(s, trim, ","); }

        public static string Nb(bool value) { return value ? "true" : "false"; }

        public static int Tk(string s, int defaultValue) {
            int v;
            return s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static int ToInt(string s, int defaultValue) { return Tk(s, defaultValue); }
        /// <summary>The number written in the text (invariant), the default for no text; a text that is no number throws.</summary>
        public static double ParseDouble(string s, double defaultValue) { return string.IsNullOrEmpty(s) ? defaultValue : double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }
        public static int ParseInt(string s, int defaultValue) { return Tk(s, defaultValue); }
        public static int NG(string s) { return Tk(s, 0); }

        public static long Td(string s, long defaultValue) {
            long v;
            return s != null && long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static long ToLong(string s, long defaultValue) { return Td(s, defaultValue); }

        public static double P(string s, double defaultValue, IFormatProvider provider) {
            double v;
            return s != null && double.TryParse(s.Trim(), NumberStyles.Float, provider, out v) ? v : defaultValue;
        }

        /// <summary>Whether s is a whole number.</summary>
        public static bool Cr(string s) {
            long v;
            return s != null && long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
        }

        public static string NO(int value) { return value.ToString(CultureInfo.InvariantCulture); }
        public static string FromInt(int value) { return NO(value); }

        /// <summary>The value as text (null stays null).</summary>
        public static string NC(object value) { return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture); }

        /// <summary>A JSON string literal of s.</summary>
        public static string rC(string s) {
            if (s == null) return "null";
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in s) {
                switch (c) {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }

        /// <summary>Appends s escaped for JSON to the builder, in quotes when asked.</summary>
        public static void TU(string s, bool quote, SqlStringBuilder builder) {
            string literal = rC(s ?? "");
            builder.OGI(quote ? literal : literal.Substring(1, literal.Length - 2));
        }

        /// <summary>s escaped for XML text and attribute values.</summary>
        public static string NZ(string s) { return s == null ? null : System.Security.SecurityElement.Escape(s); }

        /// <summary>The UTF-8 bytes of s.</summary>
        public static byte[] GE(string s) { return Encoding.UTF8.GetBytes(s ?? ""); }
        public static byte[] ToBytes(string s) { return GE(s); }

        /// <summary>s encoded for a URL (form data, key names).</summary>
        public static string Nw(string s) { return s == null ? "" : Uri.EscapeDataString(s); }

        /// <summary>An identifier without its quotes ([x], "x", `x`).</summary>
        public static string rN(string s) {
            if (s == null || s.Length < 2) return s;
            char f = s[0], l = s[s.Length - 1];
            if ((f == '[' && l == ']') || (f == '"' && l == '"') || (f == '`' && l == '`') || (f == '\'' && l == '\'')) return s.Substring(1, s.Length - 2);
            return s;
        }

        public static string UnQuoteIdentifier(string s) { return rN(s); }

        /// <summary>Joins folder and name into a path.</summary>
        public static string A(string folder, string name) { return System.IO.Path.Combine(folder ?? "", name ?? ""); }
        public static string Combine(string folder, string name) { return A(folder, name); }
        public static bool PathExists(string path) { return !string.IsNullOrEmpty(path) && (System.IO.File.Exists(path) || System.IO.Directory.Exists(path)); }

        /// <summary>A new unique id.</summary>
        public static string m() { return Guid.NewGuid().ToString(); }

        public static byte[] rP(string s, string charset) { return Encoding.GetEncoding(charset).GetBytes(s ?? ""); }
        public static string rm(byte[] data, string charset) { return data == null ? null : Encoding.GetEncoding(charset).GetString(data); }
        public static string TN(byte[] data, int offset, int count, string charset) { return Encoding.GetEncoding(charset).GetString(data, offset, count); }

        /// <summary>The bytes as base64 text.</summary>
        public static string IC(byte[] data) { return Convert.ToBase64String(data); }
        public static string IC(string s) { return IC(Encoding.UTF8.GetBytes(s ?? "")); }
        public static byte[] IA(string base64) { return Convert.FromBase64String(base64); }

        public static string Base64UrlEncode(byte[] data) { return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_'); }
        public static string Base64UrlEncodeText(string s) { return Base64UrlEncode(Encoding.UTF8.GetBytes(s ?? "")); }
    }

    /// <summary>Compares the names of connection properties, ignoring case.</summary>
    public static class TextComparer {
        public static int Compare(string a, string b) { return string.Compare(a, b, StringComparison.OrdinalIgnoreCase); }
    }
}

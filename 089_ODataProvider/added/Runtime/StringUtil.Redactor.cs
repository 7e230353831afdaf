namespace ODataProvider {
    public static partial class StringUtil {
        /// <summary>Text put into a regular expression as it stands (its special characters escaped).</summary>
        public static string IZ(string text) { return System.Text.RegularExpressions.Regex.Escape(text); }

        /// <summary>An encoding name as Encoding.GetEncoding takes it: trimmed, UTF-8 when none is given (088 calls it NormalizeEncodingName).</summary>
        public static string CA(string encodingName) { return string.IsNullOrWhiteSpace(encodingName) ? "utf-8" : encodingName.Trim(); }
    }
}

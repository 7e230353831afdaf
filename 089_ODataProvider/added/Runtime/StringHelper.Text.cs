// StringHelper's text helpers under the names the driver's protocol code calls them (FilterParser, and the
// GISB, EDIFACT, OAuth and schema code that waits out of the build): Mc(text, start, end) the characters from
// start up to end (not included), Sy(text, start) those from start on, WT(text) the text's UTF-8 bytes.
namespace ODataProvider {
    internal static partial class StringHelper {
        public static string Mc(string text, int start, int end) { return StringUtil2.d(text, start, end); }

        public static string Sy(string text, int start) { return StringUtil2.d(text, start); }

        public static byte[] WT(string text) { return WM(text); }
    }
}

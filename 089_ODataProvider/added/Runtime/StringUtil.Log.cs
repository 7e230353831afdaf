// StringUtil.TZ, the text of a log line with its arguments put in (FilteredLogger; 088's StreamLogger and
// LoggerAdapter make the same call, StringUtil.Ct): {0}, {1}, ... replaced, in the invariant culture. Every
// caller passes true as the second argument, whose role the callers do not tell; it changes nothing here.
using System.Globalization;

namespace ODataProvider {
    public static partial class StringUtil {
        public static string TZ(string format, bool flag, object[] args) {
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}

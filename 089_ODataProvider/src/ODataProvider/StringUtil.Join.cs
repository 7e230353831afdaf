// StringUtil.NP(separator, values): the values joined by the separator (sys_sqlinfo's CREATE_SCHEMA_PROCEDURES).
namespace ODataProvider {
    public static partial class StringUtil {
        public static string NP(string separator, string[] values) { return string.Join(separator, values); }
    }
}

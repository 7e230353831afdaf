// StringUtil.GH: a schema or table name without the quotes around it (ODataProvider_sjccb.cs unquotes the user-views
// schema and table under SupportMetaQueryFilter): between [ ] (the driver's quotes) or " ", a doubled close quote made
// single; any other name as it stands.
namespace ODataProvider {
    public static partial class StringUtil {
        public static string GH(string name) {
            if (name == null || name.Length < 2) return name;
            char open = name[0], close = name[name.Length - 1];
            if ((open == '[' && close == ']') || (open == '"' && close == '"')) {
                return name.Substring(1, name.Length - 2).Replace(new string(close, 2), close.ToString());
            }
            return name;
        }
    }
}

// StringUtil's pieces for the names that the driver makes (RebuildSqlDialect names a primary key
// constraint pk_<8 hex digits of a hash of the table and its keys>_<8 hex digits of the clock>).
namespace ODataProvider {
    public static partial class StringUtil {
        /// <summary>The MD5 hash of the text (UTF-8) in lowercase hex digits.</summary>
        public static string ToHashHex(string text) {
            byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text ?? ""));
            return System.Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>The clock's ticks now in lowercase hex digits.</summary>
        public static string GetTicksHex() {
            return System.DateTime.Now.Ticks.ToString("x");
        }
    }
}

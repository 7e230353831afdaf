// The response's cookies that ServiceDocumentHandler and ODataReader write after its headers (f), read from the
// Set-Cookie header of P (odata13a's response headers by lower-case name, several values joined by ", ": a comma
// parts two cookies only where a name= follows, not inside an Expires date).
using System.Text.RegularExpressions;

namespace ODataProvider {
    internal partial class MetadataRequest {
        /// <summary>The cookies the response set, name to value, or null when it set none.</summary>
        public ArgumentList f() {
            string header = P() == null ? null : (string)P().B("set-cookie");
            if (StringUtil.Nm(header)) return null;
            ArgumentList cookies = new ArgumentList();
            foreach (string cookie in Regex.Split(header, ",\\s*(?=[^;,=\\s]+=)")) {
                string pair = cookie.Split(';')[0];
                int eq = pair.IndexOf('=');
                if (eq > 0) cookies.S(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim());
            }
            return cookies;
        }
    }
}

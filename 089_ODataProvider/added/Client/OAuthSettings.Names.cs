// The names OAuthSettings (reached by ODataClient.ExecuteRequest's OAuth header) calls on built types, like its
// twin 090's OAuthSettings/OAuthSupport (OAuthMessages is OAuthClient.JwtAssertion.cs's own).
using System;

namespace ODataProvider {
    public static partial class StringUtil {
        /// <summary>The same text, ignoring case (090's kC at the same CloudHub test).</summary>
        public static bool Matches(string text, string other) { return TL(text, other); }

        /// <summary>A whole number (Cr).</summary>
        public static bool IsNumeric(string text) { return Cr(text); }

        /// <summary>A certificate store type's number in SSLClientCertType's order (USER 0 .. XMLBLOB 17), 0 for
        /// none, -1 if unknown (090's Ix).</summary>
        public static int ParseCertStoreType(string name) {
            string[] types = { "USER", "MACHINE", "PFXFILE", "PFXBLOB", "JKSFILE", "JKSBLOB", "PEMKEY_FILE", "PEMKEY_BLOB", "PUBLIC_KEY_FILE", "PUBLIC_KEY_BLOB", "SSHPUBLIC_KEY_BLOB", "P7BFILE", "P7BBLOB", "SSHPUBLIC_KEY_FILE", "PPKFILE", "PPKBLOB", "XMLFILE", "XMLBLOB" };
            return Nm(name) ? 0 : Array.FindIndex(types, type => type.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The row's values whose names start with the pattern's prefix ("param:*"), under the rest of
        /// their names (090's CollectAttrs).</summary>
        public static ArgumentList GetMatchingParameters(DataRow2 row, string pattern) {
            ArgumentList values = new ArgumentList();
            string prefix = pattern.TrimEnd('*');
            foreach (string name in row.ps()) {
                if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && name.Length > prefix.Length) {
                    values.S(name.Substring(prefix.Length), row.Dq(name));
                }
            }
            return values;
        }
    }

    internal static class OAuthSettingsNames {
        /// <summary>The operation's input item (090's GetInputItem at the same place).</summary>
        public static DataRow2 GetConfig(this IStreamContext context) { return context.pe(); }

        /// <summary>How many values name holds (Dc).</summary>
        public static int Count(this DataRow2 row, string name) { return row.Dc(name); }
    }
}

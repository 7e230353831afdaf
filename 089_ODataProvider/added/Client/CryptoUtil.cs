// What PkceHelper and OAuthRequestParams (ODataProvider.OAuthTokenFetchers.cs) call on the client's helpers, like the readable twins
// at the same places: 088's PkceHelper (StringUtil.RandomString, GetBytes, CryptoHashing.ComputeHash) and 090's
// OAuthConnectionHelper (StringUtil2.EL, Ek).
namespace ODataProvider {
    internal static partial class CryptoUtil {
        /// <summary>The digest of the bytes by the algorithm's name ("SHA-256": PkceHelper's S256 challenge; 088's
        /// CryptoHashing.ComputeHash).</summary>
        public static byte[] ComputeHash(string algorithm, byte[] data) { return HashUtil.ComputeHash(algorithm, data); }

        /// <summary>Signature only: the hider of the embedded OAuth client id and secret (OAuthRequestParams; 088's
        /// CryptoHashing.V at the same place). It decodes nothing and gives no bytes.</summary>
        public static byte[] C(string key, string data) { return new byte[0]; }
    }

    public static partial class StringUtil {
        /// <summary>Ten random letters and digits, five of which make a PKCE verifier (088's StringUtil.RandomString).</summary>
        public static string RandomToken() {
            const string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            char[] text = new char[10];
            for (int index = 0; index < text.Length; index++) {
                text[index] = characters[System.Security.Cryptography.RandomNumberGenerator.GetInt32(characters.Length)];
            }
            return new string(text);
        }

        /// <summary>The text's UTF-8 bytes (GE; 088's StringUtil.GetBytes at the same place).</summary>
        public static byte[] GetBytes(string text) { return GE(text); }

        /// <summary>Gives the settings the connection's values that they do not hold themselves (the last step of
        /// ApplyConnectionDefaults; 090's StringUtil2.EL at the same place).</summary>
        public static void Ir(DataRow2 settings, DataRow2 connection) {
            foreach (string name in connection.ps()) {
                if (Nm(settings.Dq(name)) && !Nm(connection.Dq(name))) {
                    settings.Lc(name, connection.Dq(name));
                }
            }
        }

        /// <summary>The values whose names match the pattern ("OAuthParam:*"), under the rest of their names
        /// (MergeOAuthParams; 090's StringUtil2.Ek): GetMatchingParameters.</summary>
        public static ArgumentList IN(DataRow2 settings, string pattern) { return GetMatchingParameters(settings, pattern); }
    }
}

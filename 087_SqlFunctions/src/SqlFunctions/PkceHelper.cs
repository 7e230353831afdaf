/*
 * Supplies the PKCE code verifier, challenge and method, using the hashed S256 form only when
 * GetRetries returns 1 and the plain form otherwise.
 */
namespace SqlFunctions {
    internal class PkceHelper {
        /// <summary>
        /// Concatenates five random tokens; a token call that throws ProviderException is skipped,
        /// so the verifier can be shorter, or empty if every call fails.
        /// </summary>
        public static string GenerateCodeVerifier() {
            TextBuilder verifier = new TextBuilder();
            for (int i = 0; i < 5; i++) {
                try {
                    verifier.Append(StringUtil2.RandomToken());
                } catch (ProviderException) {
                }
            }
            return verifier.ToString();
        }
        public static string GetChallengeMethod(OAuthContext context) {
            if (context.GetRetries() == 1) {
                return "S256";
            }
            return "plain";
        }
        public static string GetCodeChallenge(OAuthContext context) {
            // The verifier is read back from the signature secret, so it must be stored there
            // before this is called.
            string verifier = context.GetSignatureSecret();
            string challenge;
            if (context.GetRetries() == 1) {
                byte[] bytes = StringUtil2.ToBytes(verifier);
                challenge = StringUtil2.Base64UrlEncode(CryptoUtils.Hash("SHA-256", bytes));
            } else {
                challenge = verifier;
            }
            return challenge;
        }
    }
}

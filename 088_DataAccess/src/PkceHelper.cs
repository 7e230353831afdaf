/*
 * Supplies PKCE values: a code verifier, the method name for the authorization request, and the
 * challenge derived from the verifier stored in OAuthSettings.
 */
namespace DataAccess {
    class PkceHelper {
        
        /// <summary>
        /// With useFixedValue, the same constant is returned every time. Otherwise five
        /// RandomString results are concatenated, and any call that throws ProviderException is
        /// skipped, so the verifier can be shorter or even empty.
        /// </summary>
        public static string GenerateVerifier(bool useFixedValue) {
            if (useFixedValue) {
                return "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx";
            }
            TextBuffer buffer = new TextBuffer();
            for (int index = 0; (index < 5); index = (index + 1)) {
                try {
                    buffer.Append(StringUtil.RandomString());
                } catch (ProviderException) {
                }
            }
            return buffer.ToString();
        }
        
        /// <summary>
        /// Any method other than S256 is reported as plain.
        /// </summary>
        public static string GetMethodName(OAuthSettings settings) {
            if ((settings.GetCodeChallengeMethod() == OAuthSettings.ChallengeS256)) {
                return "S256";
            }
            return "plain";
        }
        
        /// <summary>
        /// For S256, the verifier's bytes are hashed with SHA-256 and base64url-encoded; for plain,
        /// the verifier is returned unchanged.
        /// </summary>
        public static string ComputeChallenge(OAuthSettings settings) {
            string verifier = settings.GetCodeVerifier();
            string challenge;
            if ((settings.GetCodeChallengeMethod() == OAuthSettings.ChallengeS256)) {
                byte[] bytes = StringUtil.GetBytes(verifier);
                challenge = StringUtil.EncodeBase64Url(CryptoHashing.ComputeHash("SHA-256", bytes));
            }
            else {
                challenge = verifier;
            }
            return challenge;
        }
    }
}

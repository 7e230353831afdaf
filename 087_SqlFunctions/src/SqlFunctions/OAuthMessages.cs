/*
 * Supplies alternate-language text for OAuth error messages and routes message formatting and
 * exception creation through Localizer with that table. A single shared Instance is created in the
 * static constructor; FormatMessage and CreateException pass it to Localizer together with the
 * English message and its arguments.
 */
namespace SqlFunctions {
    internal class OAuthMessages : IStringCombiner {
        public static OAuthMessages Instance;
        /// <summary>
        /// Keyed by the exact English message, including any {0} placeholders, so callers must pass
        /// that text unchanged for a translation to match; the translated text keeps the same
        /// placeholders.
        /// </summary>
        private TypedHashtable<string, string> translations;
        static OAuthMessages() {
            Instance = new OAuthMessages();
        }
        protected internal OAuthMessages() {
            translations = new TypedHashtable<string, string>();
            // Some entries map a message to English text, so in the alternate culture those
            // messages still come back in English, one of them with different wording.
            translations.Put("Timeout. Please try again.", "タイムアウトしました。再度試してください。");
            translations.Put("The verifier property must be set before calling this method.", "このメソッドを呼び出す前にVerifierプロパティを設定する必要があります。");
            translations.Put("Unknown signature method.", "不明な署名方法。");
            translations.Put("Cryptographic packages not available, unable to compute HMAC.", "暗号パッケージは利用不可能です。HMACを計算できません。。");
            translations.Put("oauth signature must be specified.", "oauth_signatureを指定する必要があります。");
            translations.Put("Unable to set the oauth signature.", "oauth_signatureを設定できません。");
            translations.Put("No access token URL specified.", "アクセストークンURLは指定されていません。");
            translations.Put("No client Id specified in ClientId property.", "ClientIdプロパティにクライアントIDは指定されていません。");
            translations.Put("No client secret specified in ClientSecret property.", "ClientSecretプロパティにクライアントコードは指定されていません。");
            translations.Put("Invalid authorization grant type.", "無効な承認許可タイプ。");
            translations.Put("RefreshToken is required to refresh the access token.", "アクセストークンを更新するにはRefreshTokenが必要です。");
            translations.Put("No request token URL specified.", "リクエストトークンURLは指定されていません。");
            translations.Put("No authorization URL specified.", "承認URLは指定されていません。");
            translations.Put("No token specified in Token property.", "Tokenプロパティにトークンは指定されていません。");
            translations.Put("Invalid URL.", "無効なURL。");
            translations.Put("Invalid CallbackURL '{0}'. Protocol scheme must be specified.", "無効なCallbackURL '{0}'。プロトコルスキームを指定する必要があります。");
            translations.Put("Unknown JWT signature algorithm.", "不明なJWT署名アルゴリズム。");
            translations.Put("The OAuth JWT Issuer, OAuth JWT Scope, OAuth JWT Audience properties must be specified.", "OAuth JWT Issuer、OAuth JWT Scope、OAuth JWT Audienceプロパティを指定する必要があります。");
            translations.Put("The OAuth JWT Store Path, OAuth JWT Store Password, OAuth JWT Scope properties must be specified.", "OAuth JWT Store Path、OAuth JWT Store Password、OAuth JWT Scopeプロパティを指定する必要があります。");
            translations.Put("Invalid URL.", "無効なURL。");
            translations.Put("The RSA-SHA1 oauth signature must be specified.", "RSA-SHA1 oauth_signatureを指定する必要があります。");
            translations.Put("Unable to set the oauth signature.", "OAuth署名を設定できません。");
            translations.Put("No AuthorizationCode specified.", "No AuthorizationCode specified.");
            translations.Put("Unable to launch a browser to complete the OAuth process. Please see documentation for using Headless OAuth.", "The DISPLAY environment is need for OAuth process.");
            translations.Put("Invalid URL. URL: {0}", "Invalid URL. URL: {0}");
        }
        /// <summary>
        /// Returns the translation only when culture equals Localizer.AlternateCulture and the
        /// table holds a non-empty entry for the message; any other culture or an unknown message
        /// returns the message as given. culture must not be null, since Equals is called on it.
        /// </summary>
        public string Combine(string culture, string message) { 
            string result = message;
            if (culture.Equals(Localizer.AlternateCulture)) {
                string translated = translations.Get(message);
                if (!StringUtil2.IsNullOrEmpty(translated)) {
                    result = translated;
                }
            }
            return result;
        }
        public static string FormatMessage(string message, params object[] args) {
            return Localizer.Localize(Instance, message, args);
        }
        /// <summary>
        /// JwtAssertionBuilder calls this with code "OAuthException" and no arguments; the returned
        /// exception is thrown by the caller, not here.
        /// </summary>
        public static ProviderException CreateException(string code, string message, params object[] args) {
            return Localizer.CreateException(Instance, code, message, args);
        }
    }
}

/*
 * Supplies Japanese text for the English OAuth error messages and routes message formatting and
 * exception creation through Messages, with itself as the resolver. One shared Instance is created
 * by the static constructor, and its table is filled once in the instance constructor.
 * ResolveString returns a translation only when the culture equals Messages.JapaneseCulture and a
 * non-empty translation exists; otherwise the English text comes back unchanged.
 */
namespace DataAccess {
    using System;
    
    
    class OAuthErrors : IStringResolver {
        
        public static OAuthErrors Instance;
        
        static OAuthErrors() {
            Instance = new OAuthErrors();
        }
        
        /// <summary>
        /// Keyed by the exact English text, placeholders such as {0} included, so a single
        /// differing character misses the lookup and the English text is used.
        /// </summary>
        private KeyValueMap<string, string> translations;
        
        /// <summary>
        /// A few entries map to English text, and one maps to a different English sentence, so
        /// those messages appear in English under the Japanese culture as well.
        /// </summary>
        protected internal OAuthErrors() {
            translations = new KeyValueMap<string, string>();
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
            translations.Put("Invalid CallbackURL \'{0}\'. Protocol scheme must be specified.", "無効なCallbackURL \'{0}\'。プロトコルスキームを指定する必要があります。");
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
        /// culture must not be null, since Equals is called on it. The match is an exact string
        /// comparison, and a missing or empty translation keeps the input.
        /// </summary>
        public string ResolveString(string culture, string text) {
            string result = text;
            if (culture.Equals(Messages.JapaneseCulture)) {
                string translated = translations.Get(text);
                if ((!StringUtil.IsNullOrEmpty(translated))) {
                    result = translated;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Formats text with args through Messages, passing Instance as the resolver.
        /// </summary>
        public static string FormatString(string text, params object[] args) {
            return Messages.Localize(Instance, text, args);
        }
        
        /// <summary>
        /// Returns a ProviderException with the given code rather than throwing it; callers such as
        /// JwtAssertionBuilder throw the returned value themselves.
        /// </summary>
        public static ProviderException CreateException(string code, string text, params object[] args) {
            return Messages.CreateError(Instance, code, text, args);
        }
        
        /// <summary>
        /// The argument order changes here: inner moves after text in the call to
        /// Messages.CreateErrorWithInner.
        /// </summary>
        public static ProviderException CreateExceptionWithInner(Exception inner, string code, string text, params object[] args) {
            return Messages.CreateErrorWithInner(Instance, code, text, inner, args);
        }
    }
}

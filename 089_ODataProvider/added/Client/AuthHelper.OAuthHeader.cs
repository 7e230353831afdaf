// The OAuth header of ODataClient.ExecuteRequest (a token or OAuthAccessToken given), like 090's readable twin
// OAuthSignatureBuilder: A its MapConnectionProperties (the connection's OAuth properties under the names
// OAuthSettings.FromConfig reads), y its GetAuthorizationString as 090's OAuthComponent makes it (OAuth 1.0: the
// signed "OAuth ..." header; otherwise "Bearer" and the token). OAuthConnection: what OAuthSettings keeps and gives
// back (Connection()), which no caller reads; declared without members.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace ODataProvider {
    internal class OAuthConnection {
    }

    internal static partial class AuthHelper {
        private static readonly string[] Names = {
            "token", "OAuthAccessToken", "token_secret", "OAuthAccessTokenSecret", "authorize_url", "OAuthAuthorizationUrl",
            "access_token_url", "OAuthAccessTokenUrl", "callback_url", "CallbackUrl", "include_callback_url", "IncludeCallbackURL",
            "client_id", "OAuthClientId", "client_secret", "OAuthClientSecret", "grant_type", "ResponseType", "grant_type", "GrantType",
            "other_options", "OtherOptions", "post_data", "PostData", "refresh_token", "OAuthRefreshToken",
            "request_token_url", "OAuthRequestTokenUrl", "sign_method", "SignMethod", "version", "OAuthVersion" };

        public static void A(DataRow2 settings) {
            for (int i = 0; i < Names.Length; i += 2) {
                string value = settings.Dq(Names[i + 1]);
                if (!string.IsNullOrEmpty(value)) {
                    settings.Lc(Names[i], value);
                }
            }
            foreach (string name in settings.ps()) {
                if (name.StartsWith("OAuthParam:", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(settings.Dq(name))) {
                    settings.Lc("param:" + name.Substring(11), settings.Dq(name));
                }
            }
        }

        public static string y(OAuthSettings settings, string method, string url) {
            if (settings.OAuthVersion() != "1.0") {
                return "Bearer " + settings.Token();
            }
            return Sign(settings, string.IsNullOrEmpty(method) ? "GET" : method.ToUpperInvariant(), url, OAuth1Params(settings, true), settings.TokenSecret());
        }

        /// <summary>The OAuth 1.0 parameters of a request (090's OAuthComponent.OAuth1Params), the token's if asked and set.</summary>
        private static List<KeyValuePair<string, string>> OAuth1Params(OAuthSettings settings, bool withToken) {
            string[] methods = { "HMAC-SHA1", "RSA-SHA1", "PLAINTEXT", "HMAC-SHA256" };
            List<KeyValuePair<string, string>> oauth = new List<KeyValuePair<string, string>>();
            oauth.Add(new KeyValuePair<string, string>("oauth_consumer_key", settings.ClientId()));
            oauth.Add(new KeyValuePair<string, string>("oauth_nonce", Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant()));
            oauth.Add(new KeyValuePair<string, string>("oauth_signature_method", methods[settings.SignatureMethod()]));
            oauth.Add(new KeyValuePair<string, string>("oauth_timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()));
            oauth.Add(new KeyValuePair<string, string>("oauth_version", "1.0"));
            if (withToken && !string.IsNullOrEmpty(settings.Token())) {
                oauth.Add(new KeyValuePair<string, string>("oauth_token", settings.Token()));
            }
            return oauth;
        }

        /// <summary>The signed "OAuth ..." header of a request by the method to the URL (090's OAuthComponent.Sign): the
        /// signature over the method, the URL and all parameters, under the client's secret and the given token secret.</summary>
        private static string Sign(OAuthSettings settings, string method, string url, List<KeyValuePair<string, string>> oauth, string secret) {
            string signatureMethod = oauth.Find(pair => pair.Key == "oauth_signature_method").Value;
            int question = url.IndexOf('?');
            List<KeyValuePair<string, string>> all = new List<KeyValuePair<string, string>>(oauth);
            foreach (string part in (question < 0 ? "" : url.Substring(question + 1)).Split('&', StringSplitOptions.RemoveEmptyEntries)) {
                int eq = part.IndexOf('=');
                all.Add(new KeyValuePair<string, string>(Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq)), eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1))));
            }
            all.Sort((a, b) => { int c = string.CompareOrdinal(Uri.EscapeDataString(a.Key), Uri.EscapeDataString(b.Key)); return c != 0 ? c : string.CompareOrdinal(Uri.EscapeDataString(a.Value), Uri.EscapeDataString(b.Value)); });
            StringBuilder form = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in all) {
                form.Append(form.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value));
            }
            string baseString = method + "&" + Uri.EscapeDataString(question < 0 ? url : url.Substring(0, question)) + "&" + Uri.EscapeDataString(form.ToString());
            string key = Uri.EscapeDataString(settings.ClientSecret() ?? "") + "&" + Uri.EscapeDataString(secret ?? "");
            string signature;
            switch (signatureMethod) {
                case "HMAC-SHA1":
                    signature = Convert.ToBase64String(HMACSHA1.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(baseString)));
                    break;
                case "HMAC-SHA256":
                    signature = Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(baseString)));
                    break;
                case "PLAINTEXT":
                    signature = key;
                    break;
                default:
                    throw new ConnectorException("OAuthException", "The signature method " + signatureMethod + " is not supported.");
            }
            StringBuilder header = new StringBuilder("OAuth ");
            foreach (KeyValuePair<string, string> pair in oauth) {
                header.Append(Uri.EscapeDataString(pair.Key)).Append("=\"").Append(Uri.EscapeDataString(pair.Value)).Append("\", ");
            }
            return header.Append("oauth_signature=\"").Append(Uri.EscapeDataString(signature)).Append('"').ToString();
        }
    }
}

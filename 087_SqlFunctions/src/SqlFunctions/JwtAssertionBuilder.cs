/*
 * Produces a signed JWT assertion string from the settings in an OAuthContext. Build makes a
 * one-use instance whose CreateAssertion checks the certificate settings, builds the header and
 * claims JSON through Open, AddField and Close, Base64url-encodes each, and signs the dotted pair
 * with an RSA certificate. Only RS256 is accepted; missing certificate settings, a missing issuer
 * or any other algorithm raise a ProviderException made by OAuthMessages.
 */
namespace SqlFunctions {
    internal class JwtAssertionBuilder {
        private OAuthContext context;
        private JwtAssertionBuilder(OAuthContext oauthContext) {
            context = oauthContext;
        }
        public static string Build(OAuthContext oauthContext) {
            JwtAssertionBuilder builder = new JwtAssertionBuilder(oauthContext);
            return builder.CreateAssertion();
        }
        /// <summary>
        /// Signs the header.claims text with the certificate named by subject in the given store.
        /// With no store password the certificate is loaded through the config variant with an
        /// empty password; otherwise the password is passed directly.
        /// </summary>
        private byte[] Sign(string input, int storeType, string store, string storePassword, string subject) {
            RsaSigner signer = new RsaSigner(null, new object());
            signer.SetHashAlgorithm(2);
            if (StringUtil2.IsNullOrEmpty(storePassword)) {
                signer.SetCertificateWithConfig(storeType, store, "", subject, "UseInternalSecurityAPI=true");
            } else {
                signer.SetCertificate(storeType, store, storePassword, subject);
            }
            signer.SetInput(input);
            signer.Sign();
            return signer.GetSignature();
        }
        private string BuildHeader() {
            TextBuilder json = new TextBuilder();
            Open(json);
            AddField(json, "typ", "JWT");
            // The alg value is written as configured and only checked against RS256 later, in
            // CreateAssertion; extra header entries from the context follow typ and alg.
            AddField(json, "alg", context.GetJwtSignatureAlgorithm());
            SynchronizedHashtable headers = context.GetJwtHeaders();
            ItemEnumerator keys = headers.GetKeyReader();
            while (keys.MoveNext()) {
                string key = keys.GetCurrent().ToString();
                AddField(json, key, headers.GetValue(key));
            }
            Close(json);
            return json.ToString();
        }
        private string BuildClaims() {
            TextBuilder json = new TextBuilder();
            Open(json);
            int validity = context.GetJwtValidityTime();
            System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            System.DateTime now = System.DateTime.Now.ToUniversalTime();
            // Seconds since the Unix epoch, taken from the current UTC time; a positive
            // GetCreatedAt replaces it.
            long seconds = (long)now.Subtract(epoch).TotalSeconds;
            if (context.GetCreatedAt() > 0L) {
                seconds = context.GetCreatedAt();
            }
            // Issuer is the only claim required here; scope and aud are written only when
            // non-empty.
            if (StringUtil2.IsNullOrEmpty(context.GetJwtIssuer())) {
                throw OAuthMessages.CreateException("OAuthException", "The OAuth JWT Issuer, OAuth JWT Scope, OAuth JWT Audience properties must be specified.", new object[0]);
            }
            if (!StringUtil2.IsNullOrEmpty(context.GetJwtScope())) {
                AddField(json, "scope", context.GetJwtScope());
            }
            if (!StringUtil2.IsNullOrEmpty(context.GetJwtAudience())) {
                AddField(json, "aud", context.GetJwtAudience());
            }
            // For example, created-at 1000 with a validity of 3600 gives iat 1000 and exp 4600,
            // unless the OAuthJWTIssuedAt or OAuthJWTExpiration settings supply other numbers,
            // which ParseLong reads with these computed values as fallbacks.
            long issuedAt = seconds;
            long expiration = seconds + validity;
            if (context.GetSettings() != null) {
                issuedAt = StringUtil2.ParseLong(context.GetSettings().GetValue("OAuthJWTIssuedAt"), issuedAt);
                expiration = StringUtil2.ParseLong(context.GetSettings().GetValue("OAuthJWTExpiration"), expiration);
            }
            AddField(json, "iss", context.GetJwtIssuer());
            AddField(json, "iat", issuedAt);
            AddField(json, "exp", expiration);
            AddField(json, "sub", context.GetJwtSubject());
            SynchronizedHashtable claims = context.GetJwtClaims();
            ItemEnumerator keys = claims.GetKeyReader();
            while (keys.MoveNext()) {
                string key = keys.GetCurrent().ToString();
                AddField(json, key, claims.GetValue(key));
            }
            Close(json);
            return json.ToString();
        }
        private void Open(TextBuilder json) {
            json.Append("{");
        }
        /// <summary>
        /// Appends "name":value with a trailing comma that Close removes. Null values and empty
        /// strings are skipped entirely, strings are quoted, booleans become lowercase true or
        /// false, and anything else, such as the long timestamps, is written unquoted from
        /// ToString.
        /// </summary>
        private void AddField(TextBuilder json, string name, object value) {
            if (value == null || value is string && StringUtil2.IsNullOrEmpty(value.ToString())) {
                return;
            }
            json.Append("\"" + name + "\":");
            if (value is string) {
                json.Append("\"");
            }
            if (value is bool) {
                json.Append(StringUtil2.EscapeJson(value.ToString().ToLower(), false));
            } else {
                json.Append(StringUtil2.EscapeJson(value.ToString(), false));
            }
            if (value is string) {
                json.Append("\"");
            }
            json.Append(",");
        }
        /// <summary>
        /// Strips the final comma left by AddField and closes the object; a builder holding only
        /// "{" becomes "{}".
        /// </summary>
        private string Close(TextBuilder json) {
            if (StringHelper.Substring(json, json.Length() - 1).Equals(",")) {
                json.Delete(json.Length() - 1, json.Length());
            }
            if (!StringHelper.Substring(json, json.Length() - 1).Equals("}")) {
                json.Append("}");
            }
            return json.ToString();
        }
        private string CreateAssertion() {
            int storeType = context.GetJwtCertStoreType();
            string store = context.GetJwtCertStore();
            string storePassword = context.GetJwtCertStorePassword();
            string subject = context.GetJwtCertSubject();
            string algorithm = context.GetJwtSignatureAlgorithm();
            if (StringUtil2.IsNullOrEmpty(store) || StringUtil2.IsNullOrEmpty(subject) || storeType <= 0) {
                throw OAuthMessages.CreateException("OAuthException", "The OAuth JWT Store Path, OAuth JWT Store Password, OAuth JWT Scope properties must be specified.", new object[0]);
            }
            // The signing input is the two Base64url parts joined by a dot, and the same parts
            // plus the encoded signature form the returned header.claims.signature string.
            string header = StringUtil2.Base64UrlEncodeString(BuildHeader());
            string claims = StringUtil2.Base64UrlEncodeString(BuildClaims());
            string signature;
            if (!StringUtil2.IsNullOrEmpty(algorithm) && algorithm.Equals("RS256")) {
                signature = StringUtil2.Base64UrlEncode(Sign(header + "." + claims, storeType, store, storePassword, subject));
            } else {
                object[] args = new object[0];
                throw OAuthMessages.CreateException("OAuthException", "Unknown JWT signature algorithm.", args);
            }
            return header + "." + claims + "." + signature;
        }
    }
}

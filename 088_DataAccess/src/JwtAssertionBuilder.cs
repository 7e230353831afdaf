/*
 * Produces a signed JWT in compact form, with the base64url header, payload and signature joined
 * by dots, from the values in an OAuthSettings. CreateAssertion takes the certificate store from
 * settings as a string, while CreateSignedAssertion takes it as bytes; each makes a one-off
 * builder whose only state is the settings. Both paths check the store type, store and subject,
 * write the header and payload JSON by hand through OpenObject, AppendProperty and CloseObject,
 * and sign the text "header.payload" with an RSA or ECDSA signer picked by the algorithm name.
 * Failures are raised as ProviderExceptions built by OAuthErrors.
 */
namespace DataAccess {
    using System;
    
    
    class JwtAssertionBuilder {
        
        /// <summary>
        /// Hash codes handed to SetHashAlgorithm on both signer types; the signers give them their
        /// meaning, and the 256, 384 or 512 suffix of the algorithm name picks one.
        /// </summary>
        private const int HashSha256 = 2;
        
        private const int HashSha384 = 3;
        
        private const int HashSha512 = 4;
        
        private OAuthSettings settings;
        
        /// <summary>
        /// Private, so instances come only from the two static entry points.
        /// </summary>
        private JwtAssertionBuilder(OAuthSettings settings) {
            this.settings = settings;
        }
        
        public static string CreateAssertion(OAuthSettings settings) {
            JwtAssertionBuilder builder = new JwtAssertionBuilder(settings);
            return builder.Build();
        }
        
        public static string CreateSignedAssertion(OAuthSettings settings, byte[] certStore) {
            JwtAssertionBuilder builder = new JwtAssertionBuilder(settings);
            return builder.BuildWithStore(certStore);
        }
        
        /// <summary>
        /// Maps RS256, RS384 or RS512 to a hash code; any other name sets no hash, though Build
        /// only calls this with those three. A null or empty password loads the certificate with an
        /// empty password and the extra option string shown; otherwise the password is passed. The
        /// raw signature bytes are returned for the caller to base64url-encode. Any exception is
        /// rethrown as an OAuthException carrying its message and kept as the inner exception.
        /// </summary>
        private byte[] SignRsa(string data, int storeType, byte[] store, string password, string subject, string algorithm) {
            try {
                RsaJwsSigner signer = new RsaJwsSigner((SigningKey)null, new object());
                if (algorithm.Equals("RS256")) {
                    signer.SetHashAlgorithm(HashSha256);
                }
                else {
                    if (algorithm.Equals("RS384")) {
                        signer.SetHashAlgorithm(HashSha384);
                    }
                    else {
                        if (algorithm.Equals("RS512")) {
                            signer.SetHashAlgorithm(HashSha512);
                        }
                    }
                }
                if (StringUtil.IsNullOrEmpty(password)) {
                    signer.LoadCertificate(storeType, store, "", subject, "UseInternalSecurityAPI=true");
                }
                else {
                    signer.LoadCertificate(storeType, store, password, subject);
                }
                signer.SetInputText(data);
                signer.Sign();
                return signer.GetSignature();
            }
            catch (Exception ex) {
                throw OAuthErrors.CreateExceptionWithInner(ex, "OAuthException", "Could not sign the JWT assertion: {0}", new object[] {
                            StringUtil.GetMessage(ex)});
            }
        }
        
        /// <summary>
        /// Same steps as the byte-array overload, with the store as the string held in settings;
        /// Build uses this one and BuildWithStore the other.
        /// </summary>
        private byte[] SignRsa(string data, int storeType, string store, string password, string subject, string algorithm) {
            try {
                RsaJwsSigner signer = new RsaJwsSigner((SigningKey)null, new object());
                if (algorithm.Equals("RS256")) {
                    signer.SetHashAlgorithm(HashSha256);
                }
                else {
                    if (algorithm.Equals("RS384")) {
                        signer.SetHashAlgorithm(HashSha384);
                    }
                    else {
                        if (algorithm.Equals("RS512")) {
                            signer.SetHashAlgorithm(HashSha512);
                        }
                    }
                }
                if (StringUtil.IsNullOrEmpty(password)) {
                    signer.LoadCertificate(storeType, store, "", subject, "UseInternalSecurityAPI=true");
                }
                else {
                    signer.LoadCertificate(storeType, store, password, subject);
                }
                signer.SetInputText(data);
                signer.Sign();
                return signer.GetSignature();
            }
            catch (Exception ex) {
                throw OAuthErrors.CreateExceptionWithInner(ex, "OAuthException", "Could not sign the JWT assertion: {0}", new object[] {
                            StringUtil.GetMessage(ex)});
            }
        }
        
        /// <summary>
        /// Unlike the RSA path, the key is loaded through EcKeyBuilder before the signer exists and
        /// is then handed to it with SetKey. The hash comes from ES256, ES384 or ES512. Password
        /// handling and error wrapping match SignRsa.
        /// </summary>
        private byte[] SignEcdsa(string data, int storeType, byte[] store, string password, string subject, string algorithm) {
            try {
                EcKeyBuilder keyBuilder = new EcKeyBuilder();
                if (StringUtil.IsNullOrEmpty(password)) {
                    keyBuilder.LoadCertificate(storeType, store, "", subject, "UseInternalSecurityAPI=true");
                }
                else {
                    keyBuilder.LoadCertificate(storeType, store, password, subject);
                }
                EcdsaSigner signer = new EcdsaSigner();
                if (algorithm.Equals("ES256")) {
                    signer.SetHashAlgorithm(HashSha256);
                }
                else {
                    if (algorithm.Equals("ES384")) {
                        signer.SetHashAlgorithm(HashSha384);
                    }
                    else {
                        if (algorithm.Equals("ES512")) {
                            signer.SetHashAlgorithm(HashSha512);
                        }
                    }
                }
                signer.SetKey(keyBuilder.GetKey());
                signer.SetInputText(data);
                signer.Sign();
                return signer.GetSignature();
            }
            catch (Exception ex) {
                throw OAuthErrors.CreateExceptionWithInner(ex, "OAuthException", "Could not sign the JWT assertion: {0}", new object[] {
                            StringUtil.GetMessage(ex)});
            }
        }
        
        /// <summary>
        /// String-store counterpart of the overload above, called from Build.
        /// </summary>
        private byte[] SignEcdsa(string data, int storeType, string store, string password, string subject, string algorithm) {
            try {
                EcKeyBuilder keyBuilder = new EcKeyBuilder();
                if (StringUtil.IsNullOrEmpty(password)) {
                    keyBuilder.LoadCertificate(storeType, store, "", subject, "UseInternalSecurityAPI=true");
                }
                else {
                    keyBuilder.LoadCertificate(storeType, store, password, subject);
                }
                EcdsaSigner signer = new EcdsaSigner();
                if (algorithm.Equals("ES256")) {
                    signer.SetHashAlgorithm(HashSha256);
                }
                else {
                    if (algorithm.Equals("ES384")) {
                        signer.SetHashAlgorithm(HashSha384);
                    }
                    else {
                        if (algorithm.Equals("ES512")) {
                            signer.SetHashAlgorithm(HashSha512);
                        }
                    }
                }
                signer.SetKey(keyBuilder.GetKey());
                signer.SetInputText(data);
                signer.Sign();
                return signer.GetSignature();
            }
            catch (Exception ex) {
                throw OAuthErrors.CreateExceptionWithInner(ex, "OAuthException", "Could not sign the JWT assertion: {0}", new object[] {
                            StringUtil.GetMessage(ex)});
            }
        }
        
        /// <summary>
        /// Writes typ as JWT and alg from settings, then each custom header in enumeration order.
        /// AppendProperty only appends, so a custom key is not checked against typ or alg. An empty
        /// alg is left out of the header.
        /// </summary>
        private string BuildHeader() {
            TextBuffer buffer = new TextBuffer();
            OpenObject(buffer);
            AppendProperty(buffer, "typ", "JWT");
            AppendProperty(buffer, "alg", settings.GetJwtAlgorithm());
            ColumnIndex headers = settings.GetJwtHeaders();
            DictionaryEnumerator keys = headers.GetKeys();
            while (keys.MoveNext()) {
                string key = keys.GetCurrent().ToString();
                AppendProperty(buffer, key, headers.Get(key));
            }
            CloseObject(buffer);
            return buffer.ToString();
        }
        
        /// <summary>
        /// Issued-at is whole seconds since the Unix epoch in UTC, unless a positive jwtTimestamp
        /// fixes it. For example, now 1000 and validity 3600 give iat 1000 and exp 4600.
        /// </summary>
        private string BuildPayload() {
            TextBuffer buffer = new TextBuffer();
            OpenObject(buffer);
            int validity = settings.GetJwtValidityTime();
            System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            System.DateTime current = System.DateTime.Now.ToUniversalTime();
            // The cast drops fractional seconds, so 1000.9 becomes 1000.
            long now = ((long)(((double)(current.Subtract(epoch).TotalSeconds))));
            if ((settings.GetJwtTimestamp() > 0)) {
                now = settings.GetJwtTimestamp();
            }
            // Only the issuer is required here; scope and audience are written only when
            // non-empty.
            if (StringUtil.IsNullOrEmpty(settings.GetJwtIssuer())) {
                throw OAuthErrors.CreateException("OAuthException", "The OAuth JWT Issuer, OAuth JWT Scope, OAuth JWT Audience properties must be specified.", new object[0]);
            }
            if ((!StringUtil.IsNullOrEmpty(settings.GetJwtScope()))) {
                AppendProperty(buffer, "scope", settings.GetJwtScope());
            }
            if ((!StringUtil.IsNullOrEmpty(settings.GetJwtAudience()))) {
                AppendProperty(buffer, "aud", settings.GetJwtAudience());
            }
            long issuedAt = now;
            long expiration = (now + validity);
            // With a config source, the OAuthJWTIssuedAt and OAuthJWTExpiration settings replace
            // the computed values, which are passed to ParseLong as its default argument.
            if ((!(settings.ConfigSource() == null))) {
                issuedAt = StringUtil.ParseLong(settings.ConfigSource().GetSetting("OAuthJWTIssuedAt"), issuedAt);
                expiration = StringUtil.ParseLong(settings.ConfigSource().GetSetting("OAuthJWTExpiration"), expiration);
            }
            AppendProperty(buffer, "iss", settings.GetJwtIssuer());
            AppendProperty(buffer, "iat", issuedAt);
            AppendProperty(buffer, "exp", expiration);
            // An empty subject is omitted by AppendProperty. Custom claims follow the standard
            // ones.
            AppendProperty(buffer, "sub", settings.GetJwtSubject());
            ColumnIndex claims = settings.GetJwtClaims();
            DictionaryEnumerator keys = claims.GetKeys();
            while (keys.MoveNext()) {
                string key = keys.GetCurrent().ToString();
                AppendProperty(buffer, key, claims.Get(key));
            }
            CloseObject(buffer);
            return buffer.ToString();
        }
        
        private void OpenObject(TextBuffer buffer) {
            buffer.Append("{");
        }
        
        /// <summary>
        /// Null values and empty strings are skipped entirely. Strings are quoted, bools are
        /// lowercased to true or false, and other values such as the long iat are written bare, so
        /// 4600 gives "iat":4600 followed by a comma. Every written property ends in a comma that
        /// CloseObject later strips. Only the value passes through EscapeJson; the name is written
        /// as given.
        /// </summary>
        private void AppendProperty(TextBuffer buffer, string name, object value) {
            if (((value == null) 
                        || ((value is string) 
                        && StringUtil.IsNullOrEmpty(value.ToString())))) {
                return;
            }
            buffer.Append((("\"" + name) 
                        + "\":"));
            if ((value is string)) {
                buffer.Append("\"");
            }
            if ((value is bool)) {
                buffer.Append(StringUtil.EscapeJson(value.ToString().ToLower(), false));
            }
            else {
                buffer.Append(StringUtil.EscapeJson(value.ToString(), false));
            }
            if ((value is string)) {
                buffer.Append("\"");
            }
            buffer.Append(",");
        }
        
        /// <summary>
        /// Drops the trailing comma left by AppendProperty and adds the closing brace unless one is
        /// already last, so an object with no properties, "{", becomes "{}". Callers read
        /// buffer.ToString rather than this return value.
        /// </summary>
        private string CloseObject(TextBuffer buffer) {
            if (StringSlicer.CharAt(buffer, (buffer.GetLength() - 1)).Equals(",")) {
                buffer.Remove((buffer.GetLength() - 1), buffer.GetLength());
            }
            if ((!StringSlicer.CharAt(buffer, (buffer.GetLength() - 1)).Equals("}"))) {
                buffer.Append("}");
            }
            return buffer.ToString();
        }
        
        /// <summary>
        /// Validation order is a negative store type first, then an empty store or subject; the
        /// password is not checked. Header and payload are built before the algorithm is examined,
        /// so a missing issuer is reported ahead of an unknown algorithm. The algorithm must match
        /// one list exactly, and SetJwtAlgorithm uppercases it beforehand, so "es256" from config
        /// arrives as "ES256".
        /// </summary>
        private string Build() {
            int storeType = settings.GetJwtCertStoreType();
            string store = settings.GetJwtCertStore();
            string password = settings.GetJwtCertStorePassword();
            string subject = settings.GetJwtCertSubject();
            string algorithm = settings.GetJwtAlgorithm();
            if ((storeType < 0)) {
                throw OAuthErrors.CreateException("OAuthException", "The OAuthJWTCertType must be specified.", new object[0]);
            }
            if ((StringUtil.IsNullOrEmpty(store) || StringUtil.IsNullOrEmpty(subject))) {
                throw OAuthErrors.CreateException("OAuthException", "The OAuth JWT Store Path, OAuth JWT Store Password, OAuth JWT Scope properties must be specified.", new object[0]);
            }
            // The signed text is the two base64url strings joined by a dot, not the raw JSON.
            string header = StringUtil.EncodeBase64Url(BuildHeader());
            string payload = StringUtil.EncodeBase64Url(this.BuildPayload());
            string signature;
            string[] rsaAlgorithms = new string[] {
                    "RS256", 
                    "RS384", 
                    "RS512"};
            string[] ecAlgorithms = new string[] {
                    "ES256", 
                    "ES384", 
                    "ES512"};
            if (((!StringUtil.IsNullOrEmpty(algorithm)) 
                        && StringUtil.Contains(rsaAlgorithms, algorithm))) {
                signature = StringUtil.EncodeBase64Url(SignRsa(((header + ".") + payload), storeType, store, password, subject, algorithm));
            }
            else {
                if (((!StringUtil.IsNullOrEmpty(algorithm)) 
                            && StringUtil.Contains(ecAlgorithms, algorithm))) {
                    signature = StringUtil.EncodeBase64Url(this.SignEcdsa(((header + ".") + payload), storeType, store, password, subject, algorithm));
                }
                else {
                    throw OAuthErrors.CreateException("OAuthException", "Unknown JWT signature algorithm.", new object[0]);
                }
            }
            return (((header + ".") + payload) 
                        + ".") + signature;
        }
        
        /// <summary>
        /// Same flow as Build with the store given as bytes; only a null array is rejected, so an
        /// empty array reaches the signer.
        /// </summary>
        private string BuildWithStore(byte[] store) {
            int storeType = settings.GetJwtCertStoreType();
            string password = settings.GetJwtCertStorePassword();
            string subject = settings.GetJwtCertSubject();
            string algorithm = settings.GetJwtAlgorithm();
            if ((storeType < 0)) {
                throw OAuthErrors.CreateException("OAuthException", "The OAuthJWTCertType must be specified.", new object[0]);
            }
            if (((store == null) 
                        || StringUtil.IsNullOrEmpty(subject))) {
                throw OAuthErrors.CreateException("OAuthException", "The OAuth JWT Store Path, OAuth JWT Store Password, OAuth JWT Scope properties must be specified.", new object[0]);
            }
            string header = StringUtil.EncodeBase64Url(BuildHeader());
            string payload = StringUtil.EncodeBase64Url(this.BuildPayload());
            string signature;
            string[] rsaAlgorithms = new string[] {
                    "RS256", 
                    "RS384", 
                    "RS512"};
            string[] ecAlgorithms = new string[] {
                    "ES256", 
                    "ES384", 
                    "ES512"};
            if (((!StringUtil.IsNullOrEmpty(algorithm)) 
                        && StringUtil.Contains(rsaAlgorithms, algorithm))) {
                signature = StringUtil.EncodeBase64Url(this.SignRsa(((header + ".") + payload), storeType, store, password, subject, algorithm));
            }
            else {
                if (((!StringUtil.IsNullOrEmpty(algorithm)) 
                            && StringUtil.Contains(ecAlgorithms, algorithm))) {
                    signature = StringUtil.EncodeBase64Url(SignEcdsa(((header + ".") + payload), storeType, store, password, subject, algorithm));
                }
                else {
                    throw OAuthErrors.CreateException("OAuthException", "Unknown JWT signature algorithm.", new object[0]);
                }
            }
            return (((header + ".") + payload) 
                        + ".") + signature;
        }
    }
}

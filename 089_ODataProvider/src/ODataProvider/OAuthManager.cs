/*
 * Keeps a connection's OAuth tokens current: it reads a settings text from the connection's token
 * store, decodes it into "_persist_" connection properties, decides from expiry data whether to
 * refresh, initiate or keep the tokens, and writes the result back. PersistedSettings pairs each
 * "_persist_" name with a plain property name, and populateFields copies values between the two
 * sides. AuthenticateWith drives the cycle under the static OAUTH monitor: read the store, check
 * credentials, take the store's "oauth" lock, re-read, renew through ExecuteRequest, write, then
 * copy persisted values onto the plain names.
 */
using System;
using System.Collections;
using EvdeFen.Sql;

namespace ODataProvider {
    //
    //   Manages the OAuth tokens of a connection:
    //    1. Reads the persisted OAuth settings from the token store, decrypting them if needed.
    //    2. Refreshes or initiates the tokens when they are missing or about to expire.
    //    3. Writes the new values back to the token store while holding its lock.
    //
    internal partial class OAuthManager : IProfileResolver {
        // name acting as the lock for persisted OAuth parameters
        private static readonly object OAUTH = new object();
        /// <summary>
        /// Passed to StringUtil.N on each pass of the wait() loop; it is not the monitor that
        /// AuthenticateWith and ClearTokens hold.
        /// </summary>
        private static readonly object thingy = new object();

        // list of builtin oauth schemes
        private static readonly string[] OAUTH_SCHEME_NAMES = new string[] {
            "azuread", "azureadpkce", "awsazuread",
            "azuremsi", "azurepassword",
            "oauth", "oauth2", "oauthclient", "oauthimplicit", "oauthjwt",
            "oauthpassword",
            "oauthpkce",
            "oauthsaml1", "oauthsaml2", "pkce",
            "gcpinstanceaccount", "azureserviceprincipal", "azureserviceprincipalcert", "AzureADOpenID", "sharepointoauth",
            "genericoauth", "genericoauthclient", "gcpserviceaccount", "companylevelauth"
        };
        // and list of builtin oauth schemes which refresh the token by default.
        private static readonly string[] OAUTH_AUTO_REFRESH_SCHEME_NAMES = new string[] {
            "azuremsi", "azurepassword", "azureserviceprincipal", "azureserviceprincipalcert", "gcpinstanceaccount",
            "oauthclient", "oauthjwt", "oauthpassword", "oauthsaml1", "oauthsaml2", "gcpserviceaccount"
        };

        // builtin oauth grant types
        private static readonly string[] OAUTH_GRANT_TYPE_NAMES = new string[] {
            "password",
            "client"
        };

        // encryption prefixes and the algorithms they stand for
        public static string[] EncryptionPrefixes = new string[] {
            "encrypted:AES256:", "AES256",
            "encrypted:AES256PK:", "AES256PK",
            "encrypted:AES256PKNEW:", "AES256PKNEW",
            "encrypted:PASSWORD:", "PASSWORD"
        };

        /// <summary>
        /// Set from the constructor's argument, either directly or through GetSourceFactory; every
        /// setting, property write and request below goes through it.
        /// </summary>
        protected internal ODataConnection2 Connection;

        /// <summary>
        /// Created lazily by getEntityProvider and reused for every ExecuteRequest and for the
        /// resource lookup in IsOAuthEnabled.
        /// </summary>
        private EntityProvider entityProvider;

        // custom OAuth schemes configured for the driver, possibly null.
        private string[] customOAuthSchemes;

        // flag to prevent the OAuth check from retriggering itself.
        protected internal bool IsCheckingOAuth;

        /// <summary>
        /// While true, tokenRefreshAction reports Missing even when an access token exists;
        /// ForceRefresh2 sets it and AuthenticateWith clears it when its cycle reaches the end of
        /// the locked section.
        /// </summary>
        protected internal bool ForceRefresh;

        /// <summary>
        /// AuthenticateWith tests for 2, 3 or 4: those values require only OAuthClientId, and 2
        /// also disables the last clause of hasGrantType; the constructor sets 1, under which both
        /// id and secret are required.
        /// </summary>
        private int respectTokensExistence;

        // persisted property names mapped to the connection property names.
        protected internal KeyValueMap<string, string> PersistedSettings;

        /// <summary>
        /// Fills the persisted-to-plain name pairs: the expiresin and timestamp pairs always, then
        /// one "_persist_" name for each row of ProviderInfo.K("ado") whose column 13 compares to
        /// "true" under StringUtil.TL, with column 0 as the plain name.
        /// </summary>
        private static void populateParameterNames(KeyValueMap<string, string> names) {
            names.N("_persist_oauthexpiresin", "oauthexpiresin");
            names.N("_persist_oauthtokentimestamp", "oauthtokentimestamp");
            var cursor = ProviderInfo.K("ado");
            while (cursor.S()) {
                string name = StringUtil.NU(cursor.S(0));
                if (StringUtil.TL(cursor.S(13), "true")) {
                    names.N("_persist_" + name, name);
                }
            }
        }

        // throw exceptions if the OAuthSettings cannot be read or written?
        private bool throwOAuthSettingsReadException = true;
        /// <summary>
        /// Both this flag and throwOAuthSettingsReadException must be true for a failed store read
        /// or write to become a CredentialsException; otherwise the failure is only logged as a
        /// warning and the cycle continues.
        /// </summary>
        private bool throwsTokenStoreException = true;

        // does the connection require encrypted tokens?
        protected internal bool EncryptSettings = true;

        /// <summary>
        /// Reads EncryptOAuthSettings, ThrowsTokenStoreException and the custom scheme option at
        /// construction, so these values are fixed for this instance unless the fields are
        /// reassigned.
        /// </summary>
        public OAuthManager(IDataConnection conn) {
            if (conn is ODataConnection2) {
                Connection = (ODataConnection2)conn;
            } else if (conn is IDataConnection2) {
                Connection = ((IDataConnection2)conn).GetSourceFactory();
            }
            respectTokensExistence = 1;

            // init persisted names
            PersistedSettings = new KeyValueMap<string, string>();
            populateParameterNames(PersistedSettings);

            // Defaults to true; when false and StringUtil.Nm is true for OAuthEncryptKey,
            // writeOAuthSettingsFile stores the settings text without encryption.
            EncryptSettings = Connection.GetBoolProperty("EncryptOAuthSettings", true);
            // The connection property wins; the ThrowsTokenStoreException DbOption only supplies
            // its default.
            this.throwsTokenStoreException = Connection.GetBoolProperty("ThrowsTokenStoreException", Connection.GetBoolOption(DbOptions.ThrowsTokenStoreException));
            customOAuthSchemes = Connection.GetStringOptions(DbOptions.CustomizedOAuthSchemes, null);
        }

        /// <summary>
        /// Skips the whole token cycle, including the store read, when IsOAuthEnabled returns
        /// false.
        /// </summary>
        public void AuthenticateIfRequired() {
            if (IsOAuthEnabled()) {
                this.Authenticate();
            }
        }

        /// <summary>
        /// Blanks every persisted token property and overwrites the store while holding both the
        /// process-wide OAUTH monitor and the store's own "oauth" lock; a null store or one without
        /// an "oauth" property leaves everything unchanged.
        /// </summary>
        public void ClearTokens() {
            lock (OAUTH) {
                IPropertyStore fileLock = Connection.GetTokenStore();
                if (fileLock == null || !fileLock.HasProperty("oauth")) {
                    return;
                }

                // GetTimeout2() times 1000 is passed as the "oauth" property value, which the code
                // treats as taking the store lock (logged as acquireLock); RemoveProperty in the
                // finally block releases it even when the write throws.
                int timeout = Connection.GetTimeout2() * 1000;
                try {
                    long start = Clock.t();
                    fileLock.SetIntProperty("oauth", timeout);
                    long end = Clock.t();
                    Connection.ExecuteWithArgs(4, LogModules.f, "acquireLock operation took {0} ms", new object[] {
                            end - start
                        });

                    // Only the "_persist_" keys are blanked; the plain property names keep their
                    // values.
                    KeyEnumerator enumerator = PersistedSettings.v();
                    while (enumerator.OUI()) {
                        string key = (string)enumerator.OUL();
                        Connection.SetConnectionPropertyValue(key, "");
                    }
                    // writeEmpty is true, so the store is overwritten even if
                    // getStringTokenRepresentation returns an empty string.
                    this.writeOAuthSettingsFile(fileLock, true);
                } finally {
                    long releaseStart = Clock.t();
                    fileLock.RemoveProperty("oauth");
                    long releaseEnd = Clock.t();
                    Connection.ExecuteWithArgs(4, LogModules.f, "releaseLock operation took {0} ms", new object[] {
                            releaseEnd - releaseStart
                        });
                }
            }
        }

        /// <summary>
        /// Returns true only when the UseOAuth option is "*" or "Always" and GetInitiateMode is not
        /// 0. A call made while a check is already running returns false, and the finally block
        /// clears IsCheckingOAuth even when GetInitiateMode throws for an invalid InitiateOAuth
        /// value.
        /// </summary>
        protected internal bool IsOAuthEnabled() {
            if (IsCheckingOAuth) {
                return false;
            }
            try {
                IsCheckingOAuth = true;
                string initOAuth = Connection.GetDbOptionString(DbOptions.UseOAuth);
                if (!"*".Equals(initOAuth) && !"Always".Equals(initOAuth)) {
                    return false;
                }
                // Modes 1 (GETANDREFRESH) and 2 (REFRESH) both enable OAuth here; only 0 (OFF)
                // disables it.
                int mode = this.GetInitiateMode();
                bool flag = false;
                if (mode == 0) {
                    flag = false;
                } else {
                    flag = true;
                }
                // With "*", a provider that cannot resolve GetOAuthAccessToken.mirorel turns OAuth
                // off; "Always" skips this lookup.
                if (flag && !"Always".Equals(initOAuth) && getEntityProvider().ResolveLocation("GetOAuthAccessToken.mirorel") == null) {
                    flag = false;
                }
                return flag;
            } finally {
                IsCheckingOAuth = false;
            }
        }

        /// <summary>
        /// Reads and decodes the store's "oauth" text, copies every parsed pair onto the connection
        /// properties and returns the map; encryptAlgoUsed[0] receives the algorithm name
        /// ParseEncryptedSettings detected. Returns null when the store is null, has no "oauth"
        /// property, or StringUtil.Nm is true for the text.
        /// </summary>
        private KeyValueMap<string, string> readOAuthValues(string[] encryptAlgoUsed, IPropertyStore fileLock) {
            if (fileLock == null || !fileLock.HasProperty("oauth")) {
                return null;
            }

            string contents = null;
            try {
                long start = Clock.t();
                contents = fileLock.GetProperty("oauth");
                long end = Clock.t();
                Connection.ExecuteWithArgs(4, LogModules.f, "readToken operation took {0} ms", new object[] {
                        end - start
                    });
            } catch (Exception exception) {
                // A failed read is logged at level 2 and, unless both throw flags are true,
                // processing goes on with contents still null.
                Connection.ExecuteWithArgs(2, LogModules.f, "Warning: An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", new object[] {
                        StringUtil.CJ(exception)
                    });
                if (throwOAuthSettingsReadException && throwsTokenStoreException) {
                    throw ErrorFactory.N("CredentialsException", "An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", exception, new object[] {
                            StringUtil.CJ(exception)
                        });
                }
            }
            if (!StringUtil.Nm(contents)) {
                // The OAuthEncryptKey setting in force now is the one used for decoding, whatever
                // key was set when the text was written.
                string optionKey = GetSetting("OAuthEncryptKey");
                KeyValueMap<string, string> persistedOAuthParams = ParseEncryptedSettings(contents, optionKey, encryptAlgoUsed);
                KeyEnumerator enumerator = persistedOAuthParams.v();
                while (enumerator.OUI()) {
                    string key = (string)enumerator.OUL();
                    // Persisted values land on the connection before any expiry check, so
                    // tokenRefreshAction judges what the store holds.
                    Connection.SetConnectionPropertyValue(key, persistedOAuthParams.N(key));
                }
                return persistedOAuthParams;
            }
            return null;
        }

        /// <summary>
        /// Serialises the persisted settings, encrypts them as "encrypted:" + OrY() + ":" +
        /// OrD(text) when encryption applies, and stores the result under "oauth";
        /// ParseEncryptedSettings reads that prefix form back.
        /// </summary>
        private void writeOAuthSettingsFile(IPropertyStore fileLock, bool writeEmpty) {
            if (fileLock == null) {
                return;
            }

            string encryptKey = GetSetting("OAuthEncryptKey");
            Encryptor encryptionAlgo = null;
            // AES256PKNEW is requested whenever encryption applies; CreateEncryptor swaps in the
            // PASSWORD algorithm when StringUtil.Nm is true for the key, which is the algorithm
            // forceOAuthRefresh then expects.
            if (EncryptSettings || !StringUtil.Nm(encryptKey)) {
                encryptionAlgo = CreateEncryptor("AES256PKNEW", encryptKey);
            }
            string settings = getStringTokenRepresentation();
            if (encryptionAlgo != null) {
                try {
                    settings = "encrypted:" + encryptionAlgo.OrY() + ":" + encryptionAlgo.OrD(settings);
                } finally {
                    // Orn() is called in finally whether or not OrD throws.
                    encryptionAlgo.Orn();
                }
            }
            try {
                // Unencrypted empty text is stored only when writeEmpty is set; encrypted text
                // always carries the "encrypted:" prefix, so it is always stored.
                if (settings.Length > 0 || writeEmpty) {
                    long start = Clock.t();
                    fileLock.SetProperty("oauth", settings);
                    long end = Clock.t();
                    Connection.ExecuteWithArgs(4, LogModules.f, "writeToken operation took {0} ms", new object[] {
                            end - start
                        });
                }
            } catch (Exception exception) {
                // Write failures follow the same warn-or-throw rule as reads in readOAuthValues.
                Connection.ExecuteWithArgs(2, LogModules.f, "Warning: An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", new object[] {
                        StringUtil.CJ(exception)
                    });
                if (throwOAuthSettingsReadException && throwsTokenStoreException) {
                    throw ErrorFactory.N("CredentialsException", "An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", exception, new object[] {
                            StringUtil.CJ(exception)
                        });
                }
            }
        }

        /// <summary>
        /// Detects the encryption prefix, decrypts when one matches, then splits the text into
        /// name=value pairs, one per line. encryptAlgoUsed[0] is left as the caller set it when no
        /// prefix matches, and text that still starts with "encrypted:" (tested through
        /// StringUtil.TN) is rejected with CredentialsException.
        /// </summary>
        public static KeyValueMap<string, string> ParseEncryptedSettings(string contents, string optionKey, string[] encryptAlgoUsed) {
            Encryptor encryptionInstanceByName = null;

            // Steps by two over the prefix/name pairs and stops at the first prefix that matches.
            for (int index = 0; index < EncryptionPrefixes.Length; index += 2) {
                if (contents.StartsWith(EncryptionPrefixes[index])) {
                    encryptAlgoUsed[0] = EncryptionPrefixes[index + 1];

                    // A PASSWORD text is opened with a null key instead of optionKey.
                    if (encryptAlgoUsed[0].Equals("PASSWORD")) {
                        encryptionInstanceByName = CreateEncryptor(EncryptionPrefixes[index + 1], null);
                        break;
                    }
                    encryptionInstanceByName = CreateEncryptor(EncryptionPrefixes[index + 1], optionKey);
                    break;
                }
            }

            if (encryptionInstanceByName != null) {
                // When the stored algorithm is not PASSWORD but the encryptor's OrY() reports
                // PASSWORD, CreateEncryptor took its no-key branch, so decryption is refused
                // rather than attempted with the wrong algorithm.
                if (!encryptAlgoUsed[0].Equals("PASSWORD") && encryptionInstanceByName.OrY().Equals("PASSWORD")) {
                    throw ErrorFactory.N("CredentialsException",
                        "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", new object[0]);
                }
                try {
                    // The "encrypted:" length and the first colon locate the algorithm segment,
                    // which is dropped before decoding only when it matches OrY() under
                    // StringUtil2.f.
                    string remainder = StringUtil2.d(contents, "encrypted:".Length);
                    int separator = remainder.IndexOf(":");
                    if (separator > -1 && StringUtil2.f(StringUtil2.d(remainder, 0, separator), encryptionInstanceByName.OrY())) {
                        remainder = StringUtil2.d(remainder, separator + 1);
                    }
                    contents = encryptionInstanceByName.Orz(remainder);
                    // Decoded text holding any character code of 128 or more must also contain
                    // "_persist_"; otherwise the key is treated as wrong and CredentialsException
                    // is thrown.
                    if (!IsSafeSetting(contents)) {
                        throw ErrorFactory.N("CredentialsException",
                            "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", new object[0]);
                    }
                } finally {
                    // Orn() runs in finally whether decoding succeeds or throws.
                    encryptionInstanceByName.Orn();
                }
            } else if (StringUtil.TN(contents, "encrypted:", true)) {
                throw ErrorFactory.N("CredentialsException",
                    "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", new object[0]);
            }

            // The loop works on absolute indices: len holds the index of the earliest '\r' or '\n'
            // at or after iOffset, not a length, and iOffset then moves one past it. With
            // "a=1\r\nb=2" the lines seen are "a=1", an empty line between '\r' and '\n', and
            // "b=2"; the empty one has no '=' and adds nothing.
            KeyValueMap<string, string> c = new KeyValueMap<string, string>();
            int iOffset = 0, len = 0;

            while (true) {
                int carriageReturn = contents.IndexOf('\r', iOffset);
                int lineFeed = contents.IndexOf('\n', iOffset);
                if (carriageReturn == -1) {
                    len = lineFeed;
                } else if (lineFeed == -1) {
                    len = carriageReturn;
                } else {
                    len = Math.Min(carriageReturn, lineFeed);
                }

                // No break left: the rest of the text is the last line, unless iOffset has already
                // passed the end, which ends the loop.
                if (len == -1) {
                    if (iOffset >= contents.Length) {
                        break;
                    }
                    len = contents.Length;
                }

                string s = StringUtil2.d(contents, iOffset, len).Trim();
                // Each trimmed line splits at its first '='; lines without '=' are ignored.
                int ix = s.IndexOf("=");

                if (ix != -1) {
                    // there is an '='
                    string param = StringUtil2.d(s, 0, ix);
                    string value = StringUtil2.d(s, ix + 1);

                    c.N(param, value);
                }

                // update the next window
                iOffset = len + 1;
            }
            return c;
        }

        public static bool IsSafeSetting(string content) {
            if (StringUtil.Nm(content)) {
                return true;
            }
            bool containsUnicode = false;
            for (int index = 0; index < content.Length; index++) {
                if (content[index] >= 128) {
                    containsUnicode = true;
                    break;
                }
            }
            if (containsUnicode) {
                if (content.IndexOf("_persist_") < 0) {
                    return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Builds the plain store text: one "name=value" line per PersistedSettings key whose
        /// current value StringUtil.Nm does not flag, each ended by Environment.NewLine;
        /// ParseEncryptedSettings splits on either '\r' or '\n', so both newline styles read back.
        /// </summary>
        private string getStringTokenRepresentation() {
            SqlStringBuilder builder = new SqlStringBuilder();
            string NEW_LINE = Environment.NewLine;
            KeyEnumerator en = PersistedSettings.v();
            while (en.OUI()) {
                string k = (string)en.OUL();
                if (!StringUtil.Nm(GetSetting(k))) {
                    builder.OGI(k).OGI("=").OGI(GetSetting(k)).OGI(NEW_LINE);
                }
            }
            return builder.ToString();
        }

        public void Authenticate() {
            AuthenticateWith(ConnectionStage.Initiate);
        }

        /// <summary>
        /// Returns at once for AfterOperation stages and when IsOAuthEnabled is false. A scheme
        /// outside the OAuth lists also returns, except "auto", where EnforceOAuth decides whether
        /// values in the external-auth properties let the connection skip OAuth; enforcing it
        /// blanks user and password first.
        /// </summary>
        public void AuthenticateWith(ConnectionStage stage) {
            if (stage == ConnectionStage.AfterOperation || !IsOAuthEnabled()) {
                return;
            }

            string authscheme = Connection.GetConnectionProperty("authscheme");
            // A scheme that StringUtil.Nm flags is treated as "auto".
            if (StringUtil.Nm(authscheme)) {
                authscheme = "auto";
            }

            if (!isOAuthScheme(authscheme)) {
                if (StringUtil.TL(authscheme, "auto")) {
                    // EnforceOAuth defaults to false through StringUtil.Tx.
                    bool shouldEnforce = StringUtil.Tx(GetSetting("EnforceOAuth"), false);

                    // Without enforcement, a non-blank value in any property named by
                    // XAuthProperties means OAuth is skipped.
                    if (!shouldEnforce && hasExternalAuthValues()) {
                        return;
                    }
                    if (shouldEnforce) {
                        Connection.SetConnectionProperty("user", "");
                        Connection.SetConnectionProperty("password", "");
                    }
                } else {
                    return;
                }
            }

            // OAUTH is static, so token work is serialised across every OAuthManager in the
            // process; the store's "oauth" lock below extends that to other users of the same
            // store.
            lock (OAUTH) {
                IPropertyStore fileLock = Connection.GetTokenStore();

                string[] encryptAlgoUsed = new string[1];
                // This first read runs before any store lock and already pushes the persisted
                // values onto the connection.
                KeyValueMap<string, string> persistedOAuthParams = readOAuthValues(encryptAlgoUsed, fileLock);

                int refreshMode = this.GetInitiateMode();
                // Mode 0 (OFF) stops here, after the persisted values have been loaded.
                if (refreshMode == 0) {
                    return;
                }
                string clientId = GetSetting("oauthclientid");
                string clientSecret = GetSetting("oauthclientsecret");
                // A known grant in the oauthgranttype setting or the OAuthGrantType option, or a
                // connection for which IsOAuthConnection is true, each count as having a grant
                // type.
                bool hasGrantType = StringUtil.TA(OAUTH_GRANT_TYPE_NAMES, GetSetting("oauthgranttype")) ||
                    StringUtil.TA(OAUTH_GRANT_TYPE_NAMES,
                        (string)Connection.GetDbOption(DbOptions.OAuthGrantType)) ||
                    IsOAuthConnection((IDataConnection)Connection) ||
                    StringUtil.TL("auto", GetSetting("")) && !StringUtil.Nm(GetSetting("")) &&
                    !(respectTokensExistence == 2);
                bool hasEmbeddedToken = Connection.GetBoolOption(DbOptions.HasEmbeddedOAuthToken);
                bool preferPersistedTokens = StringUtil.Tx(GetSetting("PreferPersistedTokens"), false);
                ConnectionPropertySource helper = new ConnectionPropertySource(this);
                // Credential rule: with respectTokensExistence 2 to 4 only OAuthClientId is
                // needed, otherwise both OAuthClientId and OAuthClientSecret are, unless an
                // embedded token or a grant type is present. A missing credential on an "auto"
                // scheme with XAuthProperties configured ends the call quietly instead of
                // throwing.
                if (respectTokensExistence == 2 ||
                    respectTokensExistence == 3 ||
                    respectTokensExistence == 4) {
                    if (clientId.Length <= 0 && !hasEmbeddedToken && !hasGrantType) {
                        if (hasExternalAuthProperties() && StringUtil.TL(authscheme, "auto")) {
                            return;
                        }
                        throw ErrorFactory.N("CredentialsException",
                            "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new object[0]);
                    }
                } else {
                    if (clientId.Length <= 0 || clientSecret.Length <= 0) {
                        if (!hasEmbeddedToken && !hasGrantType) {
                            if (hasExternalAuthProperties() && StringUtil.TL(authscheme, "auto")) {
                                return;
                            }
                            throw ErrorFactory.N("CredentialsException",
                                "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new object[0]);
                        }
                    }
                }
                // In REFRESH mode (2) with nothing persisted, the plain connection values are
                // copied onto the "_persist_" names so tokens given on the connection become the
                // tracked ones. Example: InitiateOAuth=REFRESH, OAuthAccessToken set, empty store:
                // the token is copied and later written even when its state is None.
                bool storeIsEmpty = (persistedOAuthParams == null || persistedOAuthParams.B() == 0) && refreshMode == 2;
                if (storeIsEmpty) {
                    populateFields(helper, TokenValueSource.Current);
                }
                // Computed after the possible copy so the expiry check sees the copied values.
                TokenRefreshState refreshState = this.tokenRefreshAction();

                // Store work happens when a renewal is due, when the store is empty in REFRESH
                // mode, or when forceOAuthRefresh reports that the stored encryption differs from
                // what current settings would write; otherwise only the final copy-back runs.
                if (refreshState != TokenRefreshState.None || storeIsEmpty
                    || forceOAuthRefresh(encryptAlgoUsed)) {
                    // With no store, or no "oauth" property in it, renewal runs without the store
                    // lock and the method returns after copying persisted values back;
                    // PreferPersistedTokens first copies "_persist_" values onto the plain names.
                    if (fileLock == null || !fileLock.HasProperty("oauth")) {
                        if (preferPersistedTokens) {
                            populateFields(helper, TokenValueSource.Persisted);
                        }
                        refreshOrInitiateOAuthAndPopulateFields(refreshState, hasGrantType, false, fileLock);
                        populateFields(helper, TokenValueSource.Persisted);
                        return;
                    }
                    // Same acquire and release pattern as ClearTokens; the release in finally runs
                    // even when a renewal throws.
                    int timeout = Connection.GetTimeout2() * 1000;
                    long acquireStart = Clock.t();
                    fileLock.SetIntProperty("oauth", timeout);
                    long acquireEnd = Clock.t();
                    Connection.ExecuteWithArgs(4, LogModules.f, "acquireLock operation took {0} ms", new object[] {
                            acquireEnd - acquireStart
                        });
                    try {
                        persistedOAuthParams = readOAuthValues(encryptAlgoUsed, fileLock);
                        storeIsEmpty = (persistedOAuthParams == null || persistedOAuthParams.B() == 0) &&
                                       refreshMode == 2;
                        if (storeIsEmpty) {
                            populateFields(helper, TokenValueSource.Current);
                        }

                        // We have to re-run the check now, since another process may have
                        // written new values while we were waiting for the lock.
                        if (refreshState == TokenRefreshState.None && forceOAuthRefresh(encryptAlgoUsed)) {
                            storeIsEmpty = false;
                            writeOAuthSettingsFile(fileLock, false);
                        } else {
                            // Otherwise the state is recomputed from the re-read values, and
                            // passing true as forceRefresh lets
                            // refreshOrInitiateOAuthAndPopulateFields wait out the lease before
                            // renewing an ExpiringSoon or Unknown token.
                            refreshState = this.tokenRefreshAction();
                            if (refreshState != TokenRefreshState.None) {
                                if (preferPersistedTokens) {
                                    populateFields(helper, TokenValueSource.Persisted);
                                }
                                storeIsEmpty = false;
                                refreshOrInitiateOAuthAndPopulateFields(refreshState, hasGrantType, true,
                                    fileLock);
                            }
                        }

                        // Still empty after the re-read in REFRESH mode: the copied connection
                        // values are written even though no renewal ran.
                        if (storeIsEmpty) {
                            refreshOrInitiateOAuthAndPopulateFields(refreshState, hasGrantType, false,
                                fileLock);
                        }
                    } finally {
                        long releaseStart = Clock.t();
                        fileLock.RemoveProperty("oauth");
                        long releaseEnd = Clock.t();
                        Connection.ExecuteWithArgs(4, LogModules.f, "releaseLock operation took {0} ms", new object[] {
                                releaseEnd - releaseStart
                            });
                    }
                }
                // ForceRefresh is cleared once the cycle reaches this point without throwing.
                if (ForceRefresh) {
                    ForceRefresh = false;
                }
                // Copy-back: the "_persist_" values that the store and any renewal produced are
                // copied onto the plain property names.
                populateFields(helper, TokenValueSource.Persisted);
            }
        }

        /// <summary>
        /// Spins until OAuthTokenLeaseTime, parsed through StringUtil.Tk with a default of 2000,
        /// has passed in Clock.t() units, calling StringUtil.N(thingy, 50, true) on each pass; a
        /// value of 0 or less skips the wait.
        /// </summary>
        private void wait() {
            int leaseTime = StringUtil.Tk(GetSetting("OAuthTokenLeaseTime"), 2000);
            if (leaseTime <= 0) {
                return;
            }
            long start = Clock.t();
            while (Clock.t() - start < leaseTime) {
                StringUtil.N(thingy, 50, true);
            }
        }

        /// <summary>
        /// Chooses the renewal path from the refresh state, then writes the store; Unknown without
        /// a refresh token returns without writing. Missing or Unknown with a refresh token
        /// refreshes; Missing without one initiates when canInitiate holds; Expired or ExpiringSoon
        /// use the grant-type call, then the refresh token, then interactive initiation in mode 1;
        /// any other combination, None included, requests nothing but still writes.
        /// </summary>
        private void refreshOrInitiateOAuthAndPopulateFields(TokenRefreshState refreshState, bool hasGrantType,
            bool forceRefresh, IPropertyStore fileLock) {
            int refreshmode = this.GetInitiateMode();
            string refreshToken = getRefreshToken();
            // By operator precedence this is mode 1, or mode 2 with an OAuthVerifier value that
            // StringUtil.Nm does not flag.
            bool canInitiate = refreshmode == 1 || refreshmode == 2 && !StringUtil.Nm(GetSetting("OAuthVerifier"));
            if ((refreshState == TokenRefreshState.Missing || refreshState == TokenRefreshState.Unknown) &&
                refreshToken.Length > 0) {
                if (forceRefresh && refreshState == TokenRefreshState.Unknown) {
                    wait();
                }
                refreshAccessToken(refreshmode);
            } else if (refreshState == TokenRefreshState.Missing && canInitiate) {
                // hasGrantType decides whether the prompt check in prepareForInteractionAndRefresh
                // is bypassed.
                prepareForInteractionAndRefresh(hasGrantType);
            } else if (refreshState == TokenRefreshState.Expired ||
                       refreshState == TokenRefreshState.ExpiringSoon) {
                // Waiting applies only to ExpiringSoon on a forced pass; an Expired token is
                // renewed at once.
                bool shouldWait = forceRefresh && refreshState == TokenRefreshState.ExpiringSoon;
                if (hasGrantType) {
                    if (shouldWait) {
                        wait();
                    }
                    prepareForInteractionAndRefresh(true);
                } else if (refreshToken.Length > 0) {
                    if (shouldWait) {
                        wait();
                    }
                    refreshAccessToken(refreshmode);
                } else if (refreshmode == 1) {
                    if (shouldWait) {
                        wait();
                    }
                    prepareForInteractionAndRefresh(false);
                }
            } else if (refreshState == TokenRefreshState.Unknown) {
                return;
            }
            this.writeOAuthSettingsFile(fileLock, false);
        }

        /// <summary>
        /// In GETANDREFRESH mode (1) a failed refresh is reported through WriteErrorCode, logged,
        /// and replaced by a full token request that may need a prompt; in other modes the
        /// exception is rethrown with its original stack trace.
        /// </summary>
        private void refreshAccessToken(int initiateMode) {
            try {
                this.requestTokenRefresh();
            } catch (Exception e) {
                if (initiateMode == 1) {
                    Connection.WriteErrorCode(e, 1);
                    Connection.ExecuteWithArgs(1, LogModules.f, "Failed refreshing access token, attempting to get a new token.", new object[0]);
                    this.prepareForInteractionAndRefresh(false);
                } else {
                    throw;
                }
            }
        }

        /// <summary>
        /// Prefers the "_persist_" value and falls back to the plain property when that is empty;
        /// GetSetting never returns null, so the Length test also covers absent properties.
        /// </summary>
        private string getOAuthValue(string pKey, string uKey) {
            string pValue = GetSetting(pKey);
            if (pValue.Length <= 0) {
                pValue = GetSetting(uKey);
            }

            return pValue;
        }

        private string getAccessToken() {
            return getOAuthValue("_persist_oauthaccesstoken", "oauthaccesstoken");
        }

        private string expiresIn() {
            return getOAuthValue("_persist_oauthexpiresin", "oauthexpiresin");
        }

        private string tokenTimestampRead() {
            return getOAuthValue("_persist_oauthtokentimestamp", "oauthtokentimestamp");
        }

        private string getRefreshToken() {
            return getOAuthValue("_persist_oauthrefreshtoken", "oauthrefreshtoken");
        }

        private string getRefreshContext() {
            return getOAuthValue("_persist_oauthrefreshcontext", "oauthrefreshcontext");
        }

        /// <summary>
        /// Connections for which IsOAuthConnection is true always get 1. Otherwise OFF or a value
        /// StringUtil.Nm flags gives 0, GETANDREFRESH 1, REFRESH 2, 1/y/yes/true 1, 0/n/no/false 0,
        /// and anything else, such as "maybe", throws ConnectionException; "0" is matched with
        /// Equals, the other words through StringUtil2.f.
        /// </summary>
        protected internal int GetInitiateMode() {
            string mode = GetSetting("initiateoauth");
            if (IsOAuthConnection((IDataConnection)Connection)) {
                return 1;
            }
            if (StringUtil.Nm(mode) || StringUtil2.f(mode, "OFF")) {
                return 0;
            }
            if (StringUtil2.f(mode, "GETANDREFRESH")) {
                return 1;
            }
            if (StringUtil2.f(mode, "REFRESH")) {
                return 2;
            }
            if (StringUtil2.f(mode, "1") || StringUtil2.f(mode, "y") || StringUtil2.f(mode, "yes") || StringUtil2.f(mode, "true")) {
                return 1;
            }
            if (mode.Equals("0") || StringUtil2.f(mode, "n") || StringUtil2.f(mode, "no") || StringUtil2.f(mode, "false")) {
                return 0;
            }
            throw ErrorFactory.N("ConnectionException", "Value '{0}' not valid for InitiateOAuth. Must be one of: OFF, REFRESH, GETANDREFRESH.", new object[] {
                    mode
                });
        }

        private string getVerifier() {
            return GetSetting("oauthverifier");
        }

        /// <summary>
        /// Every setting in this class is read through here, so absent properties come back as ""
        /// rather than null.
        /// </summary>
        protected internal string GetSetting(string name) {
            string value = Connection.GetConnectionProperty(name);
            if (value != null) {
                return value;
            }
            return "";
        }

        /// <summary>
        /// Only asks whether the XAuthProperties option is set, not whether any listed property has
        /// a value.
        /// </summary>
        private bool hasExternalAuthProperties() {
            if (!StringUtil.Nm(Connection.GetDbOptionString(DbOptions.XAuthProperties))) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when any name in XAuthProperties, split on commas by StringUtil.TP, has a value
        /// that is not blank after Trim.
        /// </summary>
        private bool hasExternalAuthValues() {
            string properties = Connection.GetDbOptionString(DbOptions.XAuthProperties);
            if (!StringUtil.Nm(properties)) {
                foreach (string item in StringUtil.TP(properties, true, ',')) {
                    if (GetSetting(item).Trim().Length > 0) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Noninteractive callers skip the prompt check; others fail with ConnectionException when
        /// CheckPromptMode (default true) is on and PromptMode, defaulting to "prompt" through
        /// StringUtil.Tf, equals "noprompt" under StringUtil2.f.
        /// </summary>
        private void prepareForInteractionAndRefresh(bool noninteractive) {
            bool checkInteractive = Connection.GetBoolProperty("CheckPromptMode", true);
            string mode = StringUtil.Tf(Connection.GetConnectionProperty("PromptMode"), "prompt");
            if (checkInteractive && StringUtil2.f(mode, "noprompt") && !noninteractive) {
                throw ErrorFactory.N("ConnectionException",
                    "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.", new object[0]);
            }
            refreshOrTrade(1);
        }

        private void requestTokenRefresh() {
            refreshOrTrade(0);
        }

        /// <summary>
        /// Stamps _persist_oauthtokentimestamp with Clock.t() before the request, so GetExpiryState
        /// measures a token's age from when its request started. Mode 1 asks
        /// GetOAuthAccessToken.mirorel for a new token, in WEB authmode with the verifier or APP
        /// authmode without one; mode 0 passes the refresh token and context to the connection's
        /// refresher, or to this object's ResolveProfile when there is none.
        /// </summary>
        private void refreshOrTrade(int mode) {
            Connection.SetConnectionProperty("_persist_oauthtokentimestamp", "" + Clock.t());
            if (mode != 0) {
                if (mode == 1) {
                    ArgumentList args = new ArgumentList();
                    if (!StringUtil.Nm(getVerifier())) {
                        args.S("authmode", "WEB");
                        args.S("Verifier", getVerifier());
                    } else {
                        args.S("authmode", "APP");
                    }
                    if (!StringUtil.Nm(GetSetting("authtoken"))) {
                        args.S("AuthToken", GetSetting("authtoken"));
                    }
                    if (!StringUtil.Nm(GetSetting("authkey"))) {
                        args.S("AuthKey", GetSetting("authkey"));
                    }
                    ItemList2<DataRow2> rows = ExecuteRequest(0, "GetOAuthAccessToken.mirorel", args, 0, ConnectionStage.Initiate);
                    // Only the first response row is used; with no rows, only the new timestamp
                    // changes.
                    if (rows.Ux() > 0) {
                        populateFields(new TokenResponseSource(rows.VI(0)), TokenValueSource.TokenResponse);
                    }
                }
            } else {
                IProfileResolver resolver = Connection.GetOAuthRefresher();
                if (resolver == null) {
                    resolver = this;
                }
                ArgumentList args = new ArgumentList();
                args.S("oauthrefreshtoken", getRefreshToken());
                args.S("oauthrefreshcontext", this.getRefreshContext());
                IValueSource values = resolver.ResolveProfile(args);
                // The refresher's result is copied with TokenResponse rules, so its expiresin
                // feeds oauthexpiresin and both name forms are set.
                populateFields(values, TokenValueSource.TokenResponse);
            }
        }

        /// <summary>
        /// Default refresher: oauthParams must be an ArgumentList or the cast throws. The refresh
        /// context is removed from that same object before the call, so only the refresh token goes
        /// to RefreshOAuthAccessToken.mirorel; an empty response yields null.
        /// </summary>
        public IValueSource ResolveProfile(IDictionary oauthParams) {
            ArgumentList parametersForRefreshCall = (ArgumentList)oauthParams;
            oauthParams.Remove("oauthrefreshcontext");

            ItemList2<DataRow2> rows = ExecuteRequest(0, "RefreshOAuthAccessToken.mirorel", parametersForRefreshCall, 0,
                ConnectionStage.Initiate);
            if (rows.Ux() == 0) {
                return null;
            }
            return new TokenResponseSource(rows.VI(0));
        }

        /// <summary>
        /// Copies values across each PersistedSettings pair (persisted k, plain v). Persisted reads
        /// k and writes v; Current reads v and writes k; TokenResponse reads v, or "expiresin" for
        /// the oauthexpiresin pair, and writes both k and v. Values that StringUtil.Nm flags are
        /// skipped, so an absent field never blanks a property. Example: a response with expiresin
        /// 3600 sets both _persist_oauthexpiresin and oauthexpiresin to 3600.
        /// </summary>
        private void populateFields(IValueSource source, TokenValueSource origin) {
            KeyEnumerator iterator = PersistedSettings.v();
            while (iterator.OUI()) {
                string k = (string)iterator.OUL();
                string v = PersistedSettings.N(k);
                string lookupKey;
                string insertionKey;
                if (origin == TokenValueSource.Persisted) {
                    lookupKey = k;
                    insertionKey = v;
                } else {
                    if (origin == TokenValueSource.TokenResponse && StringUtil2.f(v, "oauthexpiresin")) {
                        lookupKey = "expiresin";
                    } else {
                        lookupKey = v;
                    }
                    insertionKey = k;
                }

                string parameterValue = source.GetValue(lookupKey);
                if (!StringUtil.Nm(parameterValue)) {
                    Connection.SetConnectionPropertyValue(insertionKey, parameterValue);
                    if (origin == TokenValueSource.TokenResponse) {
                        Connection.SetConnectionPropertyValue(v, parameterValue);
                    }
                }
            }
        }

        /// <summary>
        /// Missing takes priority: no access token, or a pending ForceRefresh, sends the cycle down
        /// the full renewal path; otherwise the persisted-or-plain expiresin and timestamp decide.
        /// </summary>
        private TokenRefreshState tokenRefreshAction() {
            if (this.getAccessToken().Length <= 0) {
                return TokenRefreshState.Missing;
            }
            if (ForceRefresh) {
                return TokenRefreshState.Missing;
            }

            string expires = this.expiresIn();
            string timeStamp = tokenTimestampRead();
            return GetExpiryState(expires, timeStamp);
        }

        /// <summary>
        /// Classifies a token from its lifetime in seconds and the Clock.t() stamp of its last
        /// renewal; either value empty gives Unknown, and a non-numeric one makes Convert.ToInt64
        /// throw FormatException. Renewal is due once elapsed passes the OAuthRefreshPercent share
        /// of the lifetime (default 0.9) or less than OAuthRefreshMinExpiresIn (default 10000)
        /// remains. Example: expiresIn 3600 gives 3600000; elapsed 3300000 exceeds 3240000, so
        /// ExpiringSoon, and from 3602000 on, Expired.
        /// </summary>
        public static TokenRefreshState GetExpiryState(string offlineRefreshValue, string refreshedtime) {
            if (offlineRefreshValue.Length <= 0 || refreshedtime.Length <= 0) {
                return TokenRefreshState.Unknown;
            }
            // -1 means never expire
            long offlineRefreshValueInSeconds = Convert.ToInt64(offlineRefreshValue);
            if (offlineRefreshValueInSeconds == -1) {
                return TokenRefreshState.None;
            }
            long refTimeMark = Convert.ToInt64(refreshedtime);
            long elapsed = Clock.t() - refTimeMark;
            long lifetimeInMillis = offlineRefreshValueInSeconds * 1000;
            double defaultValue = 0.9;
            // A config value that makes StringUtil.Tr throw leaves 0.9 in place; the 10000
            // fallback below is kept the same way when StringUtil.Tk throws.
            string percent = AppConfig.i.GetConfigAsString(DbOptions.OAuthRefreshPercent);
            if (!StringUtil.Nm(percent)) {
                try {
                    defaultValue = StringUtil.Tr(percent, defaultValue);
                } catch (Exception) { }
            }
            int defaultCheckTime = 10000;
            string minExpiresIn = AppConfig.i.GetConfigAsString(DbOptions.OAuthRefreshMinExpiresIn);
            if (!StringUtil.Nm(minExpiresIn)) {
                try {
                    defaultCheckTime = StringUtil.Tk(minExpiresIn, defaultCheckTime);
                } catch (Exception) { }
            }
            // check if we are in refresh mode or not
            if ((elapsed > (lifetimeInMillis * defaultValue)) ||
                (lifetimeInMillis - elapsed) < defaultCheckTime) {
                if (elapsed >= lifetimeInMillis + 2000) {
                    return TokenRefreshState.Expired;
                }
                return TokenRefreshState.ExpiringSoon;
            }

            return TokenRefreshState.None;
        }

        /// <summary>
        /// Runs one provider statement for resource with the given arguments and returns the
        /// messages collected by RetryingRequestExecutor; if any error was recorded, the first one
        /// is thrown instead.
        /// </summary>
        protected internal ItemList2<DataRow2> ExecuteRequest(int statementType, object resource, ArgumentList parameters, int flags, ConnectionStage stage) {
            PendingChangeSet changes = new PendingChangeSet();
            StatementRequest request = new StatementRequest(null, null, null, statementType, resource, flags, stage, parameters);
            EntityProvider provider = getEntityProvider();
            IStreamContext context = provider.ExecuteStatement(request, changes);
            IMessageSource messages = new SimplePageIterator(provider, context, resource, parameters);
            RetryingRequestExecutor executor = new RetryingRequestExecutor(Connection, messages);
            executor.Start();
            ItemList2<FilterRule> errors = executor.GetErrors();
            if (errors.Ux() > 0) {
                throw errors.VI(0);
            }
            return messages.GetMessages();
        }

        /// <summary>
        /// Makes the next AuthenticateWith cycle treat the token as Missing.
        /// </summary>
        protected internal void ForceRefresh2() {
            ForceRefresh = true;
        }

        /// <summary>
        /// Built once per manager; when this instance implements IDataAccess it is passed to the
        /// provider, otherwise null is.
        /// </summary>
        private EntityProvider getEntityProvider() {
            if (entityProvider == null) {
                IDataAccess dataAccess = null;
                if (this is IDataAccess) {
                    dataAccess = (IDataAccess)this;
                }
                entityProvider = new EntityProvider(Connection, dataAccess);
            }
            return entityProvider;
        }

        /// <summary>
        /// True for an auto-refresh scheme, a "password" or "client" OAuthGrantType option, or, on
        /// an ODataConnection2, a scheme listed in the CustomizedServerOAuth option;
        /// GetInitiateMode returns 1 for all such connections.
        /// </summary>
        public static bool IsOAuthConnection(IDataConnection ur) {
            string authscheme = ur.GetConnectionProperty("authscheme");
            string oauthGrant = (string)ur.GetDbOption(DbOptions.OAuthGrantType);

            if (StringUtil.TA(OAUTH_AUTO_REFRESH_SCHEME_NAMES, authscheme) ||
                StringUtil.TA(OAUTH_GRANT_TYPE_NAMES, oauthGrant)) {
                return true;
            }
            string[] astrGrantTypes = null;
            if (ur is ODataConnection2) {
                astrGrantTypes = ((ODataConnection2)ur).GetStringOptions(DbOptions.CustomizedServerOAuth, null);
            }
            if (astrGrantTypes == null) {
                return false;
            }
            return StringUtil.TA(astrGrantTypes, authscheme);
        }

        /// <summary>
        /// With a password that StringUtil.Nm does not flag, the requested algorithm is used;
        /// otherwise a PASSWORD encryptor keyed with StringUtil.GZ(Encryptor.r) is returned
        /// whatever algorithm was asked for, and ParseEncryptedSettings checks for that fallback.
        /// </summary>
        public static Encryptor CreateEncryptor(string encryptAlgo, string password) {
            if (!StringUtil.Nm(password)) {
                return Encryptor.N(encryptAlgo, password);
            }
            return Encryptor.N("PASSWORD", StringUtil.GZ(Encryptor.r));
        }

        /// <summary>
        /// Reports whether the store's encryption differs from what current settings would write,
        /// which makes AuthenticateWith rewrite it. When StringUtil.Nm does not flag
        /// OAuthEncryptKey, only AES256PKNEW or AES256PK texts match; otherwise the stored name is
        /// compared with "PASSWORD" when EncryptSettings is on and with null when it is off.
        /// </summary>
        private bool forceOAuthRefresh(string[] encAlgo) {
            if (!StringUtil.Nm(GetSetting("OAuthEncryptKey"))) {
                return !(StringUtil.TL(encAlgo[0], "AES256PKNEW") || StringUtil.TL(encAlgo[0], "AES256PK"));
            }

            string encAlgoUsed;
            if (EncryptSettings) {
                encAlgoUsed = "PASSWORD";
            } else {
                encAlgoUsed = null;
            }

            return !StringUtil.TL(encAlgoUsed, encAlgo[0]);
        }

        /// <summary>
        /// Built-in names are checked first, then the CustomizedOAuthSchemes list read in the
        /// constructor.
        /// </summary>
        private bool isOAuthScheme(string scheme) {
            if (StringUtil.TA(OAUTH_SCHEME_NAMES, scheme)) {
                return true;
            }
            if (customOAuthSchemes == null) {
                return false;
            }
            return StringUtil.TA(customOAuthSchemes, scheme);
        }

        /// <summary>
        /// Reads live connection properties through GetSetting, so absent names come back as "";
        /// populateFields uses it with Current and Persisted.
        /// </summary>
        public sealed class ConnectionPropertySource : OAuthManager.IValueSource {
            private OAuthManager manager;

            public ConnectionPropertySource(OAuthManager manager) {
                this.manager = manager;
            }

            public string GetValue(string name) {
                return manager.GetSetting(name);
            }
        }

        /// <summary>
        /// Reads named fields from one token response row.
        /// </summary>
        public sealed class TokenResponseSource : OAuthManager.IValueSource {
            private DataRow2 row;

            public TokenResponseSource(DataRow2 row) {
                this.row = row;
            }

            public string GetValue(string name) {
                return this.row.Dq(name);
            }
        }

        /// <summary>
        /// Looks names up in an IDictionary and casts each value to string, so a non-string value
        /// throws InvalidCastException.
        /// </summary>
        public sealed class DictionarySource : OAuthManager.IValueSource {
            private IDictionary values;

            public DictionarySource(IDictionary values) {
                this.values = values;
            }

            public string GetValue(string name) {
                return (string)this.values[name];
            }
        }

        /// <summary>
        /// Name-to-value lookup that lets populateFields copy from connection properties, response
        /// rows or dictionaries in the same way.
        /// </summary>
        public interface IValueSource {
            string GetValue(string name);
        }
    }
}

/*
 * Decides whether a connection needs OAuth and, when it does, makes sure the connection carries a
 * usable token. Persisted values live under the "oauth" property of the connection's token store
 * as key=value lines, encrypted by default: LoadToken decrypts them into connection properties,
 * GetCurrentState judges the token's age, AcquireToken refreshes or requests a token through
 * engine requests, and SaveToken serializes and writes the values back. Settings pairs each
 * _persist_ property with a public name, and the copy helpers move values between the two. The
 * static TokenLock serializes this work inside the process, while SetIntProperty and
 * RemoveProperty on "oauth" bracket each store update and are logged as a lock.
 */
namespace DataAccess {
    using System;
    internal partial class OAuthTokenManager {
        /// <summary>
        /// Set in the constructor from the argument itself or through IConnectionHost.GetPool;
        /// every property read and write below goes through it.
        /// </summary>
        protected internal ProviderConnection Connection;
        /// <summary>
        /// Created by GetEngine on first use and reused for every request.
        /// </summary>
        private EngineContext engine;
        /// <summary>
        /// Extra scheme names from the CustomizedOAuthSchemes option, null when not configured;
        /// IsOAuthScheme consults them after OAuthSchemes.
        /// </summary>
        private string[] customSchemes;
        /// <summary>
        /// Re-entrancy guard: while it is set, IsOAuthRequired returns false at once.
        /// </summary>
        protected internal bool InProgress;
        /// <summary>
        /// Set by MarkRefreshPending; GetCurrentState then reports Missing even when an access
        /// token is present, and AuthenticateWithMode clears it after its locked pass.
        /// </summary>
        protected internal bool RefreshRequested;
        /// <summary>
        /// The constructor sets 1; versions 2, 3 and 4 relax the client credential check in
        /// AuthenticateWithMode.
        /// </summary>
        private int oauthVersion;
        /// <summary>
        /// Pairs keyed by _persist_ property names with their public names; the keys are what
        /// SerializeSettings writes and SaveTokenLocked blanks.
        /// </summary>
        protected internal KeyValueMap<string, string> Settings;
        /// <summary>
        /// A store read or write error is rethrown only when both this and
        /// throwsTokenStoreException are true; otherwise it is just logged.
        /// </summary>
        private bool throwOnStoreError = true;
        private bool throwsTokenStoreException = true;
        /// <summary>
        /// From EncryptOAuthSettings, default true; makes SaveToken encrypt even without a key and
        /// sets the algorithm NeedsReEncryption expects.
        /// </summary>
        protected internal bool EncryptSettings = true;

        /// <summary>
        /// Object handed to StringUtil.S on each pass of WaitForLease.
        /// </summary>
        private static object LeaseLock = new object();
        /// <summary>
        /// Alternating prefix and algorithm-name entries; DecryptSettings walks them two at a time
        /// and the first prefix the content starts with wins.
        /// </summary>
        public static string[] EncryptionPrefixes = new string[] {"encrypted:AES256:", "AES256", "encrypted:AES256PK:", "AES256PK", "encrypted:AES256PKNEW:", "AES256PKNEW", "encrypted:PASSWORD:", "PASSWORD"};
        /// <summary>
        /// Static, so every instance in the process shares it; SaveTokenLocked and the token
        /// section of AuthenticateWithMode run under it.
        /// </summary>
        private static object TokenLock = new object();
        /// <summary>
        /// authscheme values that IsOAuthScheme accepts; an unlisted scheme other than auto makes
        /// AuthenticateWithMode return without token work.
        /// </summary>
        private static readonly string[] OAuthSchemes = new string[] {"azuread", "azureadpkce", "awsazuread", "azuremsi", "azurepassword", "oauth", "oauth2", "oauthclient", "oauthimplicit", "oauthjwt", "oauthpassword", "oauthpkce", "oauthsaml1", "oauthsaml2", "pkce", "gcpinstanceaccount", "azureserviceprincipal", "azureserviceprincipalcert", "AzureADOpenID", "sharepointoauth", "genericoauth", "genericoauthclient", "gcpserviceaccount", "companylevelauth"};
        /// <summary>
        /// Schemes IsOAuthConnection counts as server flows, which also forces GetInitiateMode to
        /// 1.
        /// </summary>
        private static readonly string[] ServerOAuthSchemes = new string[] {"azuremsi", "azurepassword", "azureserviceprincipal", "azureserviceprincipalcert", "gcpinstanceaccount", "oauthclient", "oauthjwt", "oauthpassword", "oauthsaml1", "oauthsaml2", "gcpserviceaccount"};
        /// <summary>
        /// Grant types counted as server flows, tested against both the oauthgranttype setting and
        /// the OAuthGrantType option.
        /// </summary>
        private static readonly string[] ServerGrantTypes = new string[] {"password", "client"};

        /// <summary>
        /// The lines after the type checks read options through this.Connection, so the argument
        /// needs to be a ProviderConnection or an IConnectionHost.
        /// </summary>
        public OAuthTokenManager(EvdeFen.Sql.IDataConnection connection) {
            if (connection is ProviderConnection) {
                this.Connection = (ProviderConnection) connection;
            } else if (connection is IConnectionHost) {
                this.Connection = ((IConnectionHost) connection).GetPool();
            }
            this.oauthVersion = 1;
            this.Settings = new KeyValueMap<string, string>();
            // Each instance builds its own map, including a read from the ProviderSettings store.
            OAuthTokenManager.RegisterPersistedKeys(this.Settings);
            this.EncryptSettings = this.Connection.GetBoolSetting("EncryptOAuthSettings", true);
            // The ThrowsTokenStoreException connection setting wins; the DbOptions flag is only
            // its default.
            this.throwsTokenStoreException = this.Connection.GetBoolSetting("ThrowsTokenStoreException", this.Connection.GetDbOptionFlag(EvdeFen.Sql.DbOptions.ThrowsTokenStoreException));
            this.customSchemes = this.Connection.GetListOption(EvdeFen.Sql.DbOptions.CustomizedOAuthSchemes, null);
        }

        /// <summary>
        /// Adds the fixed expiry and timestamp pairs, then a _persist_ pair for each "ado" store
        /// row named by column 0 whose column 13 passes StringUtil.Iq with "true".
        /// </summary>
        private static void RegisterPersistedKeys(KeyValueMap<string, string> map) {
            map.x("_persist_oauthexpiresin", "oauthexpiresin");
            map.x("_persist_oauthtokentimestamp", "oauthtokentimestamp");
            RowReader reader = ProviderSettings.GetStoreHandle("ado");
            while (reader.Advance()) {
                string name = StringUtil.aw(reader.GetValue(0));
                if (StringUtil.Iq(reader.GetValue(13), "true")) {
                    map.x("_persist_" + name, name);
                }
            }
        }

        /// <summary>
        /// On this path the IsOAuthRequired check runs twice, once here and again inside
        /// AuthenticateWithMode.
        /// </summary>
        public void AuthenticateIfNeeded() {
            if (this.IsOAuthRequired()) {
                this.Authenticate();
            }
        }

        /// <summary>
        /// Clears the stored token: every _persist_ property is blanked on the connection and the
        /// resulting settings are written with force set.
        /// </summary>
        public void SaveTokenLocked() {
            lock (TokenLock) {
                IPropertyStore store = this.Connection.GetTokenStore();
                // Without a store or an existing "oauth" property there is nothing to clear and no
                // store lock is taken.
                if (store == null || !store.HasProperty("oauth")) {
                    return;
                }
                // The value given to SetIntProperty is the connection timeout in seconds times
                // 1000.
                int timeout = this.Connection.GetTimeoutSeconds() * 1000;
                try {
                    long start = Clock.Y();
                    store.SetIntProperty("oauth", timeout);
                    long end = Clock.Y();
                    this.Connection.LogEvent(4, LogEntry2.AuthMessage, "acquireLock operation took {0} ms", new object[] {end - start});
                    DictionaryEnumerator keys = this.Settings.R();
                    while (keys.XtN()) {
                        string key = (string) keys.XtX();
                        // Blank values are skipped by SerializeSettings, so the text written
                        // carries no key lines.
                        this.Connection.SetConnectionPropertyValue(key, "");
                    }
                    // force makes SaveToken write even when the serialized text is empty.
                    this.SaveToken(store, true);
                } finally {
                    long releaseStart = Clock.Y();
                    store.RemoveProperty("oauth");
                    long releaseEnd = Clock.Y();
                    this.Connection.LogEvent(4, LogEntry2.AuthMessage, "releaseLock operation took {0} ms", new object[] {releaseEnd - releaseStart});
                }
            }
        }

        /// <summary>
        /// Requires UseOAuth to be exactly "*" or "Always" and a non-zero initiate mode; with "*"
        /// the engine must also resolve GetOAuthAccessToken.mirorel.
        /// </summary>
        protected internal bool IsOAuthRequired() {
            if (this.InProgress) {
                return false;
            }
            try {
                this.InProgress = true;
                string useOAuth = this.Connection.GetDbOptionString(EvdeFen.Sql.DbOptions.UseOAuth);
                if (!"*".Equals(useOAuth) && !"Always".Equals(useOAuth)) {
                    return false;
                }
                bool required = this.GetInitiateMode() != 0;
                if (required && !"Always".Equals(useOAuth) && this.GetEngine().ResolveObject("GetOAuthAccessToken.mirorel") == null) {
                    required = false;
                }
                return required;
            } finally {
                this.InProgress = false;
            }
        }

        /// <summary>
        /// algorithm is a one-element out slot: DecryptSettings stores the matched algorithm name
        /// in algorithm[0], which stays null for text with no known prefix.
        /// </summary>
        private KeyValueMap<string, string> LoadToken(string[] algorithm, IPropertyStore store) {
            if (store == null || !store.HasProperty("oauth")) {
                return null;
            }
            string content = null;
            try {
                long start = Clock.Y();
                content = store.GetProperty("oauth");
                long end = Clock.Y();
                this.Connection.LogEvent(4, LogEntry2.AuthMessage, "readToken operation took {0} ms", new object[] {end - start});
            } catch (Exception ex) {
                this.Connection.LogEvent(2, LogEntry2.AuthMessage, "Warning: An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", new object[] {StringUtil.sw(ex)});
                if (this.throwOnStoreError && this.throwsTokenStoreException) {
                    throw ErrorFactory.Y("CredentialsException", "An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", ex, new object[] {StringUtil.sw(ex)});
                }
            }
            // Each decrypted pair is also set as a connection property, so the token getters below
            // see the stored values.
            if (!StringUtil.IsNullOrEmpty(content)) {
                string key = this.GetSetting("OAuthEncryptKey");
                // An empty OAuthEncryptKey makes CreateEncryptor fall back to PASSWORD, which
                // DecryptSettings checks against the prefix it matched.
                KeyValueMap<string, string> values = OAuthTokenManager.DecryptSettings(content, key, algorithm);
                DictionaryEnumerator names = values.R();
                while (names.XtN()) {
                    string name = (string) names.XtX();
                    this.Connection.SetConnectionPropertyValue(name, values.J(name));
                }
                return values;
            }
            return null;
        }

        /// <summary>
        /// Writes the Settings values back to the store; a null store is ignored.
        /// </summary>
        private void SaveToken(IPropertyStore store, bool force) {
            if (store == null) {
                return;
            }
            string key = this.GetSetting("OAuthEncryptKey");
            EncryptionProvider encryptor = null;
            // Encryption applies when EncryptSettings is on or a key is set; with an empty key
            // CreateEncryptor uses PASSWORD instead of AES256PKNEW.
            if (this.EncryptSettings || !StringUtil.IsNullOrEmpty(key)) {
                encryptor = OAuthTokenManager.CreateEncryptor("AES256PKNEW", key);
            }
            string content = this.SerializeSettings();
            if (encryptor != null) {
                try {
                    // The "encrypted:<name>:<ciphertext>" layout is what DecryptSettings
                    // recognises by prefix and strips again.
                    content = "encrypted:" + encryptor.GetAlgorithmName() + ":" + encryptor.Encrypt(content);
                } finally {
                    // Reset sits in finally so it runs even when Encrypt throws.
                    encryptor.Reset();
                }
            }
            try {
                // Without force, zero-length content, which can only occur when no encryptor was
                // used, is not written.
                if (content.Length > 0 || force) {
                    long start = Clock.Y();
                    store.SetProperty("oauth", content);
                    long end = Clock.Y();
                    this.Connection.LogEvent(4, LogEntry2.AuthMessage, "writeToken operation took {0} ms", new object[] {end - start});
                }
            } catch (Exception ex) {
                this.Connection.LogEvent(2, LogEntry2.AuthMessage, "Warning: An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", new object[] {StringUtil.sw(ex)});
                if (this.throwOnStoreError && this.throwsTokenStoreException) {
                    throw ErrorFactory.Y("CredentialsException", "An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", ex, new object[] {StringUtil.sw(ex)});
                }
            }
        }

        /// <summary>
        /// Returns the key=value pairs of content after undoing any recognised encryption;
        /// algorithm[0] receives the matched algorithm name.
        /// </summary>
        public static KeyValueMap<string, string> DecryptSettings(string content, string key, string[] algorithm) {
            EncryptionProvider decryptor = null;
            for (int i = 0; i < EncryptionPrefixes.Length; i += 2) {
                if (content.StartsWith(EncryptionPrefixes[i])) {
                    algorithm[0] = EncryptionPrefixes[i + 1];
                    // A PASSWORD prefix ignores the supplied key; other algorithms use it, with
                    // CreateEncryptor falling back to PASSWORD when it is empty.
                    if (algorithm[0].Equals("PASSWORD")) {
                        decryptor = OAuthTokenManager.CreateEncryptor(EncryptionPrefixes[i + 1], null);
                        break;
                    }
                    decryptor = OAuthTokenManager.CreateEncryptor(EncryptionPrefixes[i + 1], key);
                    break;
                }
            }
            if (decryptor != null) {
                // A key-based prefix paired with a PASSWORD decryptor means no key was supplied
                // for key-encrypted content, so decryption is refused.
                if (!algorithm[0].Equals("PASSWORD") && decryptor.GetAlgorithmName().Equals("PASSWORD")) {
                    throw ErrorFactory.Y("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", new object[0]);
                }
                try {
                    // The payload begins after the length of "encrypted:"; its leading algorithm
                    // name and colon are removed when StringSlicer.o pairs that name with the
                    // decryptor's.
                    string payload = StringSlicer.T(content, "encrypted:".Length);
                    int separator = payload.IndexOf(":");
                    if (separator > -1 && StringSlicer.o(StringSlicer.T(payload, 0, separator), decryptor.GetAlgorithmName())) {
                        payload = StringSlicer.T(payload, separator + 1);
                    }
                    content = decryptor.Decrypt(payload);
                    // IsValidSettings serves as the wrong-key test on the decrypted text.
                    if (!OAuthTokenManager.IsValidSettings(content)) {
                        throw ErrorFactory.Y("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", new object[0]);
                    }
                } finally {
                    decryptor.Reset();
                }
            } else if (StringUtil.CS(content, "encrypted:", true)) {
                throw ErrorFactory.Y("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", new object[0]);
            }
            KeyValueMap<string, string> values = new KeyValueMap<string, string>();
            int start = 0;
            int end = 0;
            // end is the nearer of the next CR and LF from start, and start = end + 1 steps past
            // that separator.
            while (true) {
                int cr = content.IndexOf('\r', start);
                int lf = content.IndexOf('\n', start);
                if (cr == -1) {
                    end = lf;
                } else if (lf == -1) {
                    end = cr;
                } else {
                    end = Math.Min(cr, lf);
                }
                // With no separator left, the rest of the text forms the last line, and the loop
                // ends once start has reached the length.
                if (end == -1) {
                    if (start >= content.Length) {
                        break;
                    }
                    end = content.Length;
                }
                string line = StringSlicer.T(content, start, end).Trim();
                int equals = line.IndexOf("=");
                // Lines without '=' add nothing; for "a=1\r\n", CR at 3 ends the first line, the
                // LF at 4 gives end == start and an empty line, and start 5 ends the loop.
                if (equals != -1) {
                    string name = StringSlicer.T(line, 0, equals);
                    string value = StringSlicer.T(line, equals + 1);
                    values.x(name, value);
                }
                start = end + 1;
            }
            return values;
        }

        /// <summary>
        /// Empty text passes; text containing any character of code 128 or above passes only if it
        /// also contains "_persist_"; all other text passes.
        /// </summary>
        public static bool IsValidSettings(string content) {
            if (StringUtil.IsNullOrEmpty(content)) {
                return true;
            }
            bool hasHighChars = false;
            for (int i = 0; i < content.Length; i++) {
                if (content[i] >= 128) {
                    hasHighChars = true;
                    break;
                }
            }
            if (hasHighChars) {
                if (content.IndexOf("_persist_") <= -1) {
                    return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Emits key=value plus Environment.NewLine for each Settings key whose connection value is
        /// non-empty, the line format DecryptSettings reads back.
        /// </summary>
        private string SerializeSettings() {
            TextBuffer buffer = new TextBuffer();
            string newLine = Environment.NewLine;
            DictionaryEnumerator keys = this.Settings.R();
            while (keys.XtN()) {
                string key = (string) keys.XtX();
                if (!StringUtil.IsNullOrEmpty(this.GetSetting(key))) {
                    buffer.Append(key).Append("=").Append(this.GetSetting(key)).Append(newLine);
                }
            }
            return buffer.ToString();
        }

        public void Authenticate() {
            this.AuthenticateWithMode(AuthMode.Automatic);
        }

        /// <summary>
        /// Mode None and connections that need no OAuth return at once.
        /// </summary>
        public void AuthenticateWithMode(AuthMode mode) {
            if (mode != AuthMode.None && this.IsOAuthRequired()) {
                // An empty authscheme is handled as "auto".
                string scheme = this.Connection.GetConnectionProperty("authscheme");
                if (StringUtil.IsNullOrEmpty(scheme)) {
                    scheme = "auto";
                }
                if (!this.IsOAuthScheme(scheme)) {
                    // Under auto without EnforceOAuth, a value in any XAuthProperties entry ends
                    // the flow; with EnforceOAuth, user and password are blanked before the OAuth
                    // flow runs.
                    if (StringUtil.Iq(scheme, "auto")) {
                        bool enforce = StringUtil.Id(this.GetSetting("EnforceOAuth"), false);
                        if (!enforce && this.HasExternalAuthValues()) {
                            return;
                        }
                        if (enforce) {
                            this.Connection.SetConnectionProperty("user", "");
                            this.Connection.SetConnectionProperty("password", "");
                        }
                    } else {
                        // Any other scheme outside the OAuth lists skips the OAuth flow entirely.
                        return;
                    }
                }
                lock (TokenLock) {
                    IPropertyStore store = this.Connection.GetTokenStore();
                    string[] algorithm = new string[1];
                    // This first load also copies stored values into connection properties, so the
                    // reads below see them.
                    KeyValueMap<string, string> stored = this.LoadToken(algorithm, store);
                    int initiateMode = this.GetInitiateMode();
                    // Initiate mode 0 ends here, after the stored values have already been loaded.
                    if (initiateMode == 0) {
                        return;
                    }
                    string clientId = this.GetSetting("oauthclientid");
                    string clientSecret = this.GetSetting("oauthclientsecret");
                    // serverFlow holds for a server grant type in the setting or the option, or
                    // for a server OAuth connection; it selects new requests over refreshes in
                    // AcquireToken and lifts the prompt check.
                    bool serverFlow = StringUtil.Im(ServerGrantTypes, this.GetSetting("oauthgranttype"))
                        || StringUtil.Im(ServerGrantTypes, (string) this.Connection.GetDbOption(EvdeFen.Sql.DbOptions.OAuthGrantType))
                        || OAuthTokenManager.IsOAuthConnection(this.Connection)
                        || (StringUtil.Iq("auto", this.GetSetting("")) && !StringUtil.IsNullOrEmpty(this.GetSetting("")) && !(this.oauthVersion == 2));
                    bool embeddedToken = this.Connection.GetDbOptionFlag(EvdeFen.Sql.DbOptions.HasEmbeddedOAuthToken);
                    bool preferPersisted = StringUtil.Id(this.GetSetting("PreferPersistedTokens"), false);
                    // Versions 2 to 4 need only a client id, others need id and secret; an
                    // embedded token or a server flow excuses either.
                    if (this.oauthVersion == 2 || this.oauthVersion == 3 || this.oauthVersion == 4) {
                        if (clientId.Length <= 0 && !embeddedToken && !serverFlow) {
                            // Missing credentials return quietly only with scheme auto and
                            // XAuthProperties configured; otherwise they throw.
                            if (this.HasExternalAuthProperties() && StringUtil.Iq(scheme, "auto")) {
                                return;
                            }
                            throw ErrorFactory.Y("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new object[0]);
                        }
                    } else if (clientId.Length <= 0 || clientSecret.Length <= 0) {
                        if (!embeddedToken && !serverFlow) {
                            if (this.HasExternalAuthProperties() && StringUtil.Iq(scheme, "auto")) {
                                return;
                            }
                            throw ErrorFactory.Y("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", new object[0]);
                        }
                    }
                    // In mode 2 with nothing stored, public values seed the _persist_ properties
                    // before the state check.
                    bool needsSeed = (stored == null || stored.f() == 0) && initiateMode == 2;
                    if (needsSeed) {
                        this.CopyFromPublicSettings();
                    }
                    RefreshState state = this.GetCurrentState();
                    // Token work happens when the token is not Valid, a seed was copied, or the
                    // stored algorithm differs from the current encryption choice.
                    if (state != RefreshState.Valid || needsSeed || this.NeedsReEncryption(algorithm)) {
                        // Without a store or an existing "oauth" property the token is acquired
                        // with no store lock; this return also skips the RefreshRequested reset
                        // below.
                        if (store == null || !store.HasProperty("oauth")) {
                            // preferPersisted copies persisted values over the public ones before
                            // any request.
                            if (preferPersisted) {
                                this.CopyToPublicSettings();
                            }
                            this.AcquireToken(state, serverFlow, false, store);
                            this.CopyToPublicSettings();
                            return;
                        }
                        // Store lock: SetIntProperty with the timeout, released by the finally
                        // block below.
                        int timeout = this.Connection.GetTimeoutSeconds() * 1000;
                        long start = Clock.Y();
                        store.SetIntProperty("oauth", timeout);
                        long end = Clock.Y();
                        this.Connection.LogEvent(4, LogEntry2.AuthMessage, "acquireLock operation took {0} ms", new object[] {end - start});
                        try {
                            // Reloading after the lock is taken picks up any token written to the
                            // store since the first load.
                            stored = this.LoadToken(algorithm, store);
                            needsSeed = (stored == null || stored.f() == 0) && initiateMode == 2;
                            if (needsSeed) {
                                this.CopyFromPublicSettings();
                            }
                            // Uses the state from before the reload: a valid token whose stored
                            // encryption differs is only rewritten, with no request.
                            if (state == RefreshState.Valid && this.NeedsReEncryption(algorithm)) {
                                needsSeed = false;
                                this.SaveToken(store, false);
                            } else {
                                // Otherwise the state is recomputed from the reloaded values, and
                                // a token is acquired only if it is still not Valid.
                                state = this.GetCurrentState();
                                if (state != RefreshState.Valid) {
                                    if (preferPersisted) {
                                        this.CopyToPublicSettings();
                                    }
                                    needsSeed = false;
                                    this.AcquireToken(state, serverFlow, true, store);
                                }
                            }
                            // A seeded but Valid token still goes through AcquireToken, whose
                            // branches all skip Valid, so it only saves.
                            if (needsSeed) {
                                this.AcquireToken(state, serverFlow, false, store);
                            }
                        } finally {
                            // Release sits in finally so the marker is removed even when a request
                            // throws.
                            long releaseStart = Clock.Y();
                            store.RemoveProperty("oauth");
                            long releaseEnd = Clock.Y();
                            this.Connection.LogEvent(4, LogEntry2.AuthMessage, "acquireLock operation took {0} ms", new object[] {releaseEnd - releaseStart});
                        }
                    }
                    if (this.RefreshRequested) {
                        this.RefreshRequested = false;
                    }
                    // Persisted values reach the public properties on every path that gets here.
                    this.CopyToPublicSettings();
                }
            }
        }

        /// <summary>
        /// Loops until Clock.Y has advanced by the lease time, calling StringUtil.S on LeaseLock
        /// with 50 each pass; StringUtil.Kh gets OAuthTokenLeaseTime and 2000.
        /// </summary>
        private void WaitForLease() {
            int leaseTime = StringUtil.Kh(this.GetSetting("OAuthTokenLeaseTime"), 2000);
            // A lease time of zero or less disables the wait.
            if (leaseTime <= 0) {
                return;
            }
            long start = Clock.Y();
            while (Clock.Y() - start < leaseTime) {
                StringUtil.S(LeaseLock, 50, true);
            }
        }

        /// <summary>
        /// Chooses a refresh, a new request or nothing from the state, then saves; WaitForLease
        /// runs only when locked is true.
        /// </summary>
        private void AcquireToken(RefreshState state, bool serverFlow, bool locked, IPropertyStore store) {
            int initiateMode = this.GetInitiateMode();
            string refreshToken = this.GetRefreshToken();
            // New tokens can be requested in mode 1, or in mode 2 once an OAuthVerifier is set.
            bool canRequest = initiateMode == 1 || (initiateMode == 2 && !StringUtil.IsNullOrEmpty(this.GetSetting("OAuthVerifier")));
            // A missing or undated token with a refresh token is refreshed; only the Unknown case
            // waits for the lease first.
            if ((state == RefreshState.Missing || state == RefreshState.Unknown) && refreshToken.Length > 0) {
                if (locked && state == RefreshState.Unknown) {
                    this.WaitForLease();
                }
                this.RefreshToken(initiateMode);
            } else if (state == RefreshState.Missing && canRequest) {
                this.RequestNewToken(serverFlow);
            } else if (state == RefreshState.Expired || state == RefreshState.ExpiringSoon) {
                bool wait = locked && state == RefreshState.ExpiringSoon;
                if (serverFlow) {
                    if (wait) {
                        this.WaitForLease();
                    }
                    this.RequestNewToken(true);
                } else if (refreshToken.Length > 0) {
                    if (wait) {
                        this.WaitForLease();
                    }
                    this.RefreshToken(initiateMode);
                } else if (initiateMode == 1) {
                    if (wait) {
                        this.WaitForLease();
                    }
                    this.RequestNewToken(false);
                }
            } else if (state == RefreshState.Unknown) {
                return;
            }
            this.SaveToken(store, false);
        }

        /// <summary>
        /// A refresh failure in mode 1 is logged and replaced by a new non-server token request; in
        /// other modes the exception propagates with its stack intact.
        /// </summary>
        private void RefreshToken(int initiateMode) {
            try {
                this.RefreshAccessToken();
            } catch (Exception ex) {
                if (initiateMode == 1) {
                    this.Connection.LogException(ex, 1);
                    this.Connection.LogEvent(1, LogEntry2.AuthMessage, "Failed refreshing access token, attempting to get a new token.", new object[0]);
                    this.RequestNewToken(false);
                } else {
                    throw;
                }
            }
        }

        /// <summary>
        /// Each token getter prefers the _persist_ property, then the public one, and yields ""
        /// when both are empty.
        /// </summary>
        private string GetAccessToken() {
            string value = this.GetSetting("_persist_oauthaccesstoken");
            if (value.Length <= 0) {
                value = this.GetSetting("oauthaccesstoken");
            }
            return value;
        }

        private string GetExpiresIn() {
            string value = this.GetSetting("_persist_oauthexpiresin");
            if (value.Length <= 0) {
                value = this.GetSetting("oauthexpiresin");
            }
            return value;
        }

        private string GetTokenTimestamp() {
            string value = this.GetSetting("_persist_oauthtokentimestamp");
            if (value.Length <= 0) {
                value = this.GetSetting("oauthtokentimestamp");
            }
            return value;
        }

        private string GetRefreshToken() {
            string value = this.GetSetting("_persist_oauthrefreshtoken");
            if (value.Length <= 0) {
                value = this.GetSetting("oauthrefreshtoken");
            }
            return value;
        }

        /// <summary>
        /// Returns 0, 1 or 2: server OAuth connections get 1; otherwise initiateoauth is tested
        /// against OFF or empty, GETANDREFRESH and REFRESH in that order, then as a boolean.
        /// </summary>
        protected internal int GetInitiateMode() {
            string value = this.GetSetting("initiateoauth");
            if (OAuthTokenManager.IsOAuthConnection(this.Connection)) {
                return 1;
            }
            if (StringUtil.IsNullOrEmpty(value) || StringSlicer.o(value, "OFF")) {
                return 0;
            }
            if (StringSlicer.o(value, "GETANDREFRESH")) {
                return 1;
            }
            if (StringSlicer.o(value, "REFRESH")) {
                return 2;
            }
            if (ProviderHelpers.ParseBool(value)) {
                return 1;
            }
            return 0;
        }

        private string GetVerifier() {
            return this.GetSetting("oauthverifier");
        }

        /// <summary>
        /// Never returns null: a missing property becomes "", which lets callers use Length without
        /// a null check.
        /// </summary>
        protected internal string GetSetting(string name) {
            string value = this.Connection.GetConnectionProperty(name);
            if (value != null) {
                return value;
            }
            return "";
        }

        /// <summary>
        /// True when the XAuthProperties option is non-empty, whether or not any listed property
        /// has a value.
        /// </summary>
        private bool HasExternalAuthProperties() {
            if (!StringUtil.IsNullOrEmpty(this.Connection.GetDbOptionString(EvdeFen.Sql.DbOptions.XAuthProperties))) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only if one of the properties listed in XAuthProperties, split at ',', has a
        /// non-blank value after Trim.
        /// </summary>
        private bool HasExternalAuthValues() {
            string properties = this.Connection.GetDbOptionString(EvdeFen.Sql.DbOptions.XAuthProperties);
            if (!StringUtil.IsNullOrEmpty(properties)) {
                foreach (string name in StringUtil.CX(properties, true, ',')) {
                    if (this.GetSetting(name).Trim().Length > 0) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// serverFlow only lifts the prompt check; the request sent is the same kind 1 request
        /// either way.
        /// </summary>
        private void RequestNewToken(bool serverFlow) {
            bool checkPrompt = this.Connection.GetBoolSetting("CheckPromptMode", true);
            string promptMode = StringUtil.II(this.Connection.GetConnectionProperty("PromptMode"), "prompt");
            // With CheckPromptMode on (its default) and PromptMode at noprompt, a non-server
            // request throws a ConnectionException.
            if (checkPrompt && StringSlicer.o(promptMode, "noprompt") && !serverFlow) {
                throw ErrorFactory.Y("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.", new object[0]);
            }
            this.RequestToken(1);
        }

        private void RefreshAccessToken() {
            this.RequestToken(0);
        }

        private void RequestToken(int kind) {
            ColumnIndex parameters = new ColumnIndex();
            ItemList2<ConnectionProperties2> results = null;
            // The timestamp is stored before the request runs, so token age in GetTokenState
            // counts from the request start.
            this.Connection.SetConnectionProperty("_persist_oauthtokentimestamp", Clock.Y().ToString());
            // Kind 0 refreshes with the current refresh token, kind 1 asks for a new token, and
            // other kinds send and apply nothing.
            if (kind == 0) {
                parameters.Y("oauthrefreshtoken", this.GetRefreshToken());
                results = this.ExecuteRequest(0, "RefreshOAuthAccessToken.mirorel", parameters, 0, AuthMode.Automatic);
            } else if (kind == 1) {
                // A verifier switches authmode to WEB and is sent along; without one authmode is
                // APP.
                if (!StringUtil.IsNullOrEmpty(this.GetVerifier())) {
                    parameters.Y("authmode", "WEB");
                    parameters.Y("Verifier", this.GetVerifier());
                } else {
                    parameters.Y("authmode", "APP");
                }
                if (!StringUtil.IsNullOrEmpty(this.GetSetting("authtoken"))) {
                    parameters.Y("AuthToken", this.GetSetting("authtoken"));
                }
                if (!StringUtil.IsNullOrEmpty(this.GetSetting("authkey"))) {
                    parameters.Y("AuthKey", this.GetSetting("authkey"));
                }
                results = this.ExecuteRequest(0, "GetOAuthAccessToken.mirorel", parameters, 0, AuthMode.Automatic);
            }
            // Only the first result row is applied; an empty result leaves every setting as it
            // was.
            if (results != null && results.tG() > 0) {
                this.ApplyTokenResult(results.yG(0));
            }
        }

        /// <summary>
        /// For each pair, a non-empty public value overwrites the persisted one; empty public
        /// values leave it alone.
        /// </summary>
        private void CopyFromPublicSettings() {
            DictionaryEnumerator keys = this.Settings.R();
            while (keys.XtN()) {
                string persistKey = (string) keys.XtX();
                string publicKey = this.Settings.J(persistKey);
                string value = this.GetSetting(publicKey);
                if (!StringUtil.IsNullOrEmpty(value)) {
                    this.Connection.SetConnectionPropertyValue(persistKey, value);
                }
            }
        }

        /// <summary>
        /// Mirror of CopyFromPublicSettings: non-empty persisted values overwrite the public
        /// properties.
        /// </summary>
        private void CopyToPublicSettings() {
            DictionaryEnumerator keys = this.Settings.R();
            while (keys.XtN()) {
                string persistKey = (string) keys.XtX();
                string publicKey = this.Settings.J(persistKey);
                string value = this.GetSetting(persistKey);
                if (!StringUtil.IsNullOrEmpty(value)) {
                    this.Connection.SetConnectionPropertyValue(publicKey, value);
                }
            }
        }

        private void ApplyTokenResult(ConnectionProperties2 row) {
            DictionaryEnumerator keys = this.Settings.R();
            while (keys.XtN()) {
                string persistKey = (string) keys.XtX();
                string publicKey = this.Settings.J(persistKey);
                // The row names the expiry "expiresin", so a row with expiresin "3600" sets both
                // _persist_oauthexpiresin and oauthexpiresin to "3600".
                string field = StringSlicer.o(publicKey, "oauthexpiresin") ? "expiresin" : publicKey;
                string value = row.dL(field);
                if (!StringUtil.IsNullOrEmpty(value)) {
                    this.Connection.SetConnectionPropertyValue(persistKey, value);
                    this.Connection.SetConnectionPropertyValue(publicKey, value);
                }
            }
        }

        /// <summary>
        /// A missing access token or a pending refresh counts as Missing; otherwise expiry and
        /// timestamp decide.
        /// </summary>
        private RefreshState GetCurrentState() {
            if (this.GetAccessToken().Length <= 0) {
                return RefreshState.Missing;
            }
            if (this.RefreshRequested) {
                return RefreshState.Missing;
            }
            string expiresIn = this.GetExpiresIn();
            string timestamp = this.GetTokenTimestamp();
            return OAuthTokenManager.GetTokenState(expiresIn, timestamp);
        }

        /// <summary>
        /// Missing expiry or timestamp gives Unknown, and an expiry of -1 is always Valid.
        /// </summary>
        public static RefreshState GetTokenState(string expiresIn, string timestamp) {
            if (expiresIn.Length <= 0 || timestamp.Length <= 0) {
                return RefreshState.Unknown;
            }
            // long.Parse throws on non-numeric text in either value.
            long expires = long.Parse(expiresIn);
            if (expires == -1L) {
                return RefreshState.Valid;
            }
            long issued = long.Parse(timestamp);
            long elapsed = Clock.Y() - issued;
            // Scaling by 1000 puts the lifetime in the same units as elapsed, measured with
            // Clock.Y.
            long lifetime = expires * 1000L;
            double refreshPercent = 0.9;
            // OAuthRefreshPercent can replace 0.9; a parse failure is ignored and 0.9 stays.
            string configured = AppConfig.l.GetConfigAsString(EvdeFen.Sql.DbOptions.OAuthRefreshPercent);
            if (!StringUtil.IsNullOrEmpty(configured)) {
                try {
                    refreshPercent = StringUtil.Kp(configured, refreshPercent);
                } catch (Exception) {
                }
            }
            // With expiresIn 100 the lifetime is 100000: beyond 90000 elapsed, or under 10000
            // remaining, it is ExpiringSoon, and from 102000 it is Expired; lifetimes under 10000
            // are never Valid.
            if (elapsed > lifetime * refreshPercent || lifetime - elapsed < 10000L) {
                if (elapsed >= lifetime + 2000L) {
                    return RefreshState.Expired;
                }
                return RefreshState.ExpiringSoon;
            }
            return RefreshState.Valid;
        }

        /// <summary>
        /// Builds the request into an engine command, runs it through a DirectPageResult wrapped in
        /// RetryingRequest, and throws the first collected error instead of returning results.
        /// </summary>
        protected internal ItemList2<ConnectionProperties2> ExecuteRequest(int kind, object target, ColumnIndex parameters, int behavior, AuthMode mode) {
            ItemCollector collector = new ItemCollector();
            StatementRequest request = new StatementRequest(null, null, null, kind, target, behavior, mode, parameters);
            EngineContext context = this.GetEngine();
            CacheContext command = context.BuildCommand(request, collector);
            IBatchRunner runner = new DirectPageResult(context, command, target, parameters);
            RetryingRequest retrying = new RetryingRequest(this.Connection, runner);
            retrying.RunBatch();
            ItemList2<FilterException> errors = retrying.GetErrors();
            if (errors.tG() > 0) {
                throw errors.yG(0);
            }
            return runner.GetBatchResults();
        }

        protected internal void MarkRefreshPending() {
            this.RefreshRequested = true;
        }

        /// <summary>
        /// Created on first use, with this instance passed to the engine through an as-cast to
        /// IDataAccess.
        /// </summary>
        private EngineContext GetEngine() {
            if (this.engine == null) {
                EvdeFen.Sql.IDataAccess dataAccess = this as EvdeFen.Sql.IDataAccess;
                this.engine = new EngineContext(this.Connection, dataAccess);
            }
            return this.engine;
        }

        /// <summary>
        /// Server schemes or grant types qualify directly; custom server schemes are read only from
        /// a ProviderConnection and otherwise count as none.
        /// </summary>
        public static bool IsOAuthConnection(EvdeFen.Sql.IDataConnection connection) {
            string scheme = connection.GetConnectionProperty("authscheme");
            string grantType = (string) connection.GetDbOption(EvdeFen.Sql.DbOptions.OAuthGrantType);
            if (StringUtil.Im(ServerOAuthSchemes, scheme) || StringUtil.Im(ServerGrantTypes, grantType)) {
                return true;
            }
            string[] customServerSchemes = null;
            if (connection is ProviderConnection) {
                customServerSchemes = ((ProviderConnection) connection).GetListOption(EvdeFen.Sql.DbOptions.CustomizedServerOAuth, null);
            }
            if (customServerSchemes == null) {
                return false;
            }
            return StringUtil.Im(customServerSchemes, scheme);
        }

        /// <summary>
        /// With an empty key the requested algorithm is ignored and a PASSWORD provider built from
        /// EncryptionProvider.DefaultSalt is returned.
        /// </summary>
        public static EncryptionProvider CreateEncryptor(string algorithm, string key) {
            if (!StringUtil.IsNullOrEmpty(key)) {
                return EncryptionProvider.Create(algorithm, key);
            }
            return EncryptionProvider.Create("PASSWORD", StringUtil.sx(EncryptionProvider.DefaultSalt));
        }

        /// <summary>
        /// With OAuthEncryptKey set, re-encryption is the negation of StringUtil.Iq against
        /// AES256PKNEW or AES256PK; without it the expected name is PASSWORD when EncryptSettings
        /// is on, null otherwise.
        /// </summary>
        private bool NeedsReEncryption(string[] algorithm) {
            if (!StringUtil.IsNullOrEmpty(this.GetSetting("OAuthEncryptKey"))) {
                return !(StringUtil.Iq(algorithm[0], "AES256PKNEW") || StringUtil.Iq(algorithm[0], "AES256PK"));
            }
            string expected;
            if (this.EncryptSettings) {
                expected = "PASSWORD";
            } else {
                expected = null;
            }
            return !StringUtil.Iq(expected, algorithm[0]);
        }

        /// <summary>
        /// Built-in OAuthSchemes come first, then customSchemes when configured.
        /// </summary>
        private bool IsOAuthScheme(string scheme) {
            if (StringUtil.Im(OAuthSchemes, scheme)) {
                return true;
            }
            if (this.customSchemes == null) {
                return false;
            }
            return StringUtil.Im(this.customSchemes, scheme);
        }
    }
}

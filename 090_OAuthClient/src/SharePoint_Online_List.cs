/*
 * Handles OAuth token upkeep for a data connection and adds three smaller helpers: a retry
 * scheduler, a scaled decimal number with text formatting, and an abstract column mapper. In
 * OAuthHandler, AuthenticateWith decides from connection options whether a token pass is needed.
 * It reads persisted token values from the connection's token store, decrypting them, and judges
 * the current token's state from its lifetime and timestamp. It then refreshes the token or
 * requests a new one through metadata scripts, and writes the values back encrypted, holding a
 * process-wide lock and a store lock meanwhile. Token values move between connection properties
 * under paired plain and "_persist_" keys. RefreshScheduler steps through growing retry delays and
 * reports its state as bit flags, and NumericValue keeps an unscaled digit string with a
 * power-of-ten scale.
 */
using System;
using System.Data.SqlTypes;
using System.Collections;
using System.Collections.Generic;

namespace OAuthClient {
    internal partial class OAuthHandler : TokenAccessorBase {
        /// <summary>
        /// Set once by the constructor; every option lookup, property read and write, log call and
        /// token-store access in the handler goes through it.
        /// </summary>
        protected internal IConnection Connection;
        /// <summary>
        /// Built on first use by GetMetadataSource and reused for later script lookups and
        /// procedure calls.
        /// </summary>
        private MetadataSource metadataSource;
        /// <summary>
        /// Extra scheme names read from a database option at construction; IsOAuthScheme checks
        /// them after the built-in list, and null means there are none.
        /// </summary>
        private string[] customOAuthSchemes;
        /// <summary>
        /// Re-entry guard for IsOAuthEnabled: while a check is running, a nested call returns false
        /// at once.
        /// </summary>
        protected internal bool isRefreshing;
        /// <summary>
        /// Set by MarkForceRefresh so that GetRefreshState reports Missing even when a token is
        /// present; AuthenticateWith clears it at the end of a token pass.
        /// </summary>
        protected internal bool refreshPending;
        /// <summary>
        /// Set through SetInitiateMode, 1 by default; it is separate from the value GetInitiateMode
        /// parses. In AuthenticateWith, 2, 3 and 4 require only a client id instead of an id and
        /// secret, and 2 turns off the last clause of the client-flow test.
        /// </summary>
        private int authMode;
        /// <summary>
        /// Read and write failures on the token store are thrown only when both this flag and
        /// throwTokenStoreExceptions are true; otherwise they are only logged as warnings.
        /// </summary>
        private bool storeErrorsEnabled = true;
        private bool throwTokenStoreExceptions = true;
        /// <summary>
        /// When true, WritePersistedTokens encrypts even without an OAuthEncryptKey, and
        /// NeedsReencryption expects the "PASSWORD" algorithm on stored text read without a key.
        /// </summary>
        protected internal bool encryptSettings = true;
        /// <summary>
        /// Monitor object used only by WaitForTokenLease for its short timed waits.
        /// </summary>
        private static object sleepLock = new object();
        /// <summary>
        /// Pairs of entries: each even index is a text prefix and the following odd index is the
        /// algorithm name it selects. DecryptSettings walks them two at a time and stops at the
        /// first prefix that matches.
        /// </summary>
        public static string[] encryptionPrefixes = new string[]{"encrypted:AES256:", "AES256", "encrypted:AES256PK:", "AES256PK", "encrypted:AES256PKNEW:", "AES256PKNEW", "encrypted:PASSWORD:", "PASSWORD"};
        /// <summary>
        /// Static, so it serializes token-store work across every handler in the process; the
        /// store's own AcquireLock on "oauth" is taken inside it.
        /// </summary>
        private static object tokenStoreLock = new object();
        /// <summary>
        /// Case-insensitive list of schemes that IsOAuthScheme treats as OAuth; an "auto" scheme is
        /// not in it and takes the separate auto path in AuthenticateWith.
        /// </summary>
        private static readonly string[] oauthSchemes = new string[]{"azuread", "azureadpkce", "awsazuread", "azuremsi", "azurepassword", "oauth", "oauth2", "oauthclient", "oauthimplicit", "oauthjwt", "oauthpassword", "oauthpkce", "oauthsaml1", "oauthsaml2", "pkce", "gcpinstanceaccount", "azureserviceprincipal", "azureserviceprincipalcert", "AzureADOpenID", "sharepointoauth", "genericoauth", "genericoauthclient", "gcpserviceaccount", "companylevelauth"};
        /// <summary>
        /// A match here makes IsClientCredentialFlow true, which forces GetInitiateMode to return
        /// 1.
        /// </summary>
        private static readonly string[] serverOAuthSchemes = new string[]{"azuremsi", "azurepassword", "azureserviceprincipal", "azureserviceprincipalcert", "gcpinstanceaccount", "oauthclient", "oauthjwt", "oauthpassword", "oauthsaml1", "oauthsaml2", "gcpserviceaccount"};
        /// <summary>
        /// Grant types that count as a client flow in both AuthenticateWith and
        /// IsClientCredentialFlow.
        /// </summary>
        private static readonly string[] clientGrantTypes = new string[]{"password", "client"};
        /// <summary>
        /// Maps each "_persist_"-prefixed key to its plain key, for example
        /// "_persist_oauthexpiresin" to "oauthexpiresin". Serialization, clearing and
        /// CopyTokenValues all iterate over its keys.
        /// </summary>
        protected internal VariableDictionary<string, string> persistedSettings;
        /// <summary>
        /// Resolves the connection first, because the option reads below all need it; a plain
        /// IConnection is used directly and a session is replaced by its GetSessionLimits result.
        /// </summary>
        public OAuthHandler(EvdeFen.Sql.IDataConnection dataConnection) {
            if (dataConnection is IConnection) {
                this.Connection = (IConnection)dataConnection;
            } else if (dataConnection is IDataSession) {
                this.Connection = ((IDataSession)dataConnection).GetSessionLimits();
            }
            authMode = 1;
            persistedSettings = new VariableDictionary<string, string>();
            // The persisted key set is fixed at construction, so schema rows loaded later do not
            // change which values are saved.
            RegisterPersistedKeys(persistedSettings);
            encryptSettings = this.Connection.GetBoolOption("EncryptOAuthSettings", true);
            // The connection-level option wins; the database-level option of the same name is only
            // its default.
            throwTokenStoreExceptions = this.Connection.GetBoolOption("ThrowsTokenStoreException", this.Connection.GetBoolDbOption(EvdeFen.Sql.DbOptions.ThrowsTokenStoreException));
            customOAuthSchemes = this.Connection.GetDbOptionList(EvdeFen.Sql.DbOptions.CustomizedOAuthSchemes, null);
        }
        /// <summary>
        /// Registers two fixed timing keys and then one key per schema row from "ado" whose token
        /// 13 equals "true" ignoring case, using the row's token 0 lowercased as the plain name.
        /// Set is applied to a "_persist_" name more than once if duplicate names occur.
        /// </summary>
        private static void RegisterPersistedKeys(VariableDictionary<string, string> keys) {
            keys.Set("_persist_oauthexpiresin", "oauthexpiresin");
            keys.Set("_persist_oauthtokentimestamp", "oauthtokentimestamp");
            TokenCursor cursor = ProviderInfo.LoadSchema("ado");
            while (cursor.MoveNext()) {
                string name = StringUtil2.ToLower(cursor.GetToken(0));
                if (StringUtil2.EqualsIgnoreCase(cursor.GetToken(13), "true")) {
                    keys.Set("_persist_" + name, name);
                }
            }
        }
        /// <summary>
        /// Only changes authMode; the InitiateOAuth connection property that GetInitiateMode reads
        /// is left as it is.
        /// </summary>
        public void SetInitiateMode(int mode) {
            authMode = mode;
        }
        /// <summary>
        /// Runs a full token pass when OAuth is enabled, using the Execute access kind through
        /// BeginAuthentication.
        /// </summary>
        public void RefreshOnConnect() {
            if (IsOAuthEnabled()) {
                this.BeginAuthentication();
            }
        }
        /// <summary>
        /// Blanks every persisted key on the connection and then force-writes the settings, so the
        /// store is overwritten even when serialization yields empty text. It does nothing when
        /// there is no store or no "oauth" entry.
        /// </summary>
        public void ClearPersistedTokens() {
            lock (tokenStoreLock) {
                IDataValueProvider store = this.Connection.GetTokenStore();
                if (store == null || !store.HasStore("oauth")) {
                    return;
                }
                // The lock timeout from the connection is multiplied by 1000 before being passed
                // to AcquireLock, so a value of 30 becomes 30000.
                int timeout = this.Connection.GetLockTimeout() * 1000;
                try {
                    long lockStart = BufferCopy.NowMillis();
                    store.AcquireLock("oauth", timeout);
                    long lockEnd = BufferCopy.NowMillis();
                    // The elapsed time is logged at level 4 under the auth category, as for every
                    // other store operation in this class.
                    this.Connection.ExecuteWithArgs(4, LogCategory.AuthMessage, "acquireLock operation took {0} ms", new object[]{lockEnd - lockStart});
                    AttributeEnumerator keys = persistedSettings.GetKeys();
                    while (keys.MoveNext()) {
                        string key = (string)keys.GetCurrent();
                        // SerializeSettings skips empty values, so blanking each key drops it from
                        // the text written next.
                        this.Connection.SetValue(key, "");
                    }
                    this.WritePersistedTokens(store, true);
                    return;
                } finally {
                    // Runs even when the lock, clearing or write fails, so the store lock is
                    // released on every exit path.
                    long releaseStart = BufferCopy.NowMillis();
                    store.ReleaseLock("oauth");
                    long releaseEnd = BufferCopy.NowMillis();
                    this.Connection.ExecuteWithArgs(4, LogCategory.AuthMessage, "releaseLock operation took {0} ms", new object[]{releaseEnd - releaseStart});
                }
            }
        }
        /// <summary>
        /// Returns true only when UseOAuth is "*" or "Always" and the initiate mode is not 0. With
        /// "*" the metadata must also contain the GetOAuthAccessToken.mirorel script, while
        /// "Always" skips that lookup.
        /// </summary>
        protected internal bool IsOAuthEnabled() {
            if (isRefreshing) {
                return false;
            }
            try {
                isRefreshing = true;
                string useOAuth = this.Connection.GetOptionText(EvdeFen.Sql.DbOptions.UseOAuth);
                if (!"*".Equals(useOAuth) && !"Always".Equals(useOAuth)) {
                    return false;
                }
                int mode = this.GetInitiateMode();
                bool enabled = false;
                if (mode == 0) {
                    enabled = false;
                } else {
                    enabled = true;
                }
                // The script lookup runs only when still enabled and UseOAuth is "*", so "Always"
                // never touches the metadata source here.
                if (enabled && !"Always".Equals(useOAuth) && GetMetadataSource().FindScript("GetOAuthAccessToken.mirorel") == null) {
                    enabled = false;
                }
                return enabled;
            } finally {
                isRefreshing = false;
            }
        }
        /// <summary>
        /// Reads and decrypts the "oauth" entry, copies each key/value pair onto the connection and
        /// returns the dictionary. It returns null when there is no store, no entry or empty text.
        /// The algorithm array is an out slot that DecryptSettings fills with the detected
        /// algorithm name, and it stays null for unencrypted text.
        /// </summary>
        private VariableDictionary<string, string> ReadPersistedTokens(string[] algorithm, IDataValueProvider store) {
            if (store == null || !store.HasStore("oauth")) {
                return null;
            }
            string text = null;
            try {
                long readStart = BufferCopy.NowMillis();
                text = store.ReadToken("oauth");
                long readEnd = BufferCopy.NowMillis();
                this.Connection.ExecuteWithArgs(4, LogCategory.AuthMessage, "readToken operation took {0} ms", new object[]{readEnd - readStart});
            } catch (System.Exception ex) {
                this.Connection.ExecuteWithArgs(2, LogCategory.AuthMessage, "Warning: An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", new object[]{StringUtil2.GetErrorMessage(ex)});
                if (storeErrorsEnabled && throwTokenStoreExceptions) {
                    throw ErrorFactory.Wrap("CredentialsException", "An error was encountered when reading the OAuthSettings: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", ex, new object[]{StringUtil2.GetErrorMessage(ex)});
                }
            }
            if (!StringUtil2.IsNullOrEmpty(text)) {
                string encryptKey = GetConnectionValue("OAuthEncryptKey");
                VariableDictionary<string, string> settings = DecryptSettings(text, encryptKey, algorithm);
                AttributeEnumerator keys = settings.GetKeys();
                while (keys.MoveNext()) {
                    string key = (string)keys.GetCurrent();
                    // Pushing the values onto the connection lets GetPersistedOrCurrent and
                    // GetRefreshState see the stored token without further reads.
                    this.Connection.SetValue(key, settings.Get(key));
                }
                return settings;
            }
            return null;
        }
        /// <summary>
        /// Serializes the persisted keys, encrypts the text when needed and writes it to the
        /// "oauth" entry. Without force, an empty serialization is not written. Write errors are
        /// logged and thrown only when both error flags are set.
        /// </summary>
        private void WritePersistedTokens(IDataValueProvider store, bool force) {
            if (store == null) {
                return;
            }
            string encryptKey = GetConnectionValue("OAuthEncryptKey");
            Encryptor encryptor = null;
            // An explicit encryption key turns encryption on even when encryptSettings is false;
            // with no key, CreateEncryptor falls back to the "PASSWORD" algorithm.
            if (encryptSettings || !StringUtil2.IsNullOrEmpty(encryptKey)) {
                encryptor = CreateEncryptor("AES256PKNEW", encryptKey);
            }
            string text = this.SerializeSettings();
            if (encryptor != null) {
                try {
                    // Produces "encrypted:<algorithm>:<ciphertext>", the layout DecryptSettings
                    // strips back off.
                    text = "encrypted:" + encryptor.GetAlgorithmName() + ":" + encryptor.EncryptText(text);
                } finally {
                    // Key material is cleared whether or not encryption succeeded.
                    encryptor.ClearKeys();
                }
            }
            try {
                // When an encryptor is used the text always carries the "encrypted:" prefix, so it
                // is written even if no values were serialized.
                if (text.Length > 0 | force) {
                    long writeStart = BufferCopy.NowMillis();
                    store.WriteToken("oauth", text);
                    long writeEnd = BufferCopy.NowMillis();
                    this.Connection.ExecuteWithArgs(4, LogCategory.AuthMessage, "writeToken operation took {0} ms", new object[]{writeEnd - writeStart});
                }
            } catch (System.Exception ex) {
                this.Connection.ExecuteWithArgs(2, LogCategory.AuthMessage, "Warning: An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", new object[]{StringUtil2.GetErrorMessage(ex)});
                if (storeErrorsEnabled && throwTokenStoreExceptions) {
                    throw ErrorFactory.Wrap("CredentialsException", "An error was encountered when writing the OAuthSettings to disk: [{0}]. Please try running the application as Administrator or setting 'OAuthSettingsLocation' to an accessible location on disk.", ex, new object[]{StringUtil2.GetErrorMessage(ex)});
                }
            }
        }
        /// <summary>
        /// Detects the algorithm from the text's prefix, decrypts when a prefix matched and parses
        /// the result as lines of name=value. The detected name goes into algorithm[0], so the
        /// array must have at least one slot. Text that starts with "encrypted:" with an unknown
        /// algorithm, or that decrypts to implausible text, raises a CredentialsException.
        /// </summary>
        public static VariableDictionary<string, string> DecryptSettings(string text, string key, string[] algorithm) {
            Encryptor encryptor = null;
            for (int i = 0; i < encryptionPrefixes.Length; i += 2) {
                if (text.StartsWith(encryptionPrefixes[i])) {
                    algorithm[0] = encryptionPrefixes[i + 1];
                    // The "PASSWORD" algorithm is built without the supplied key, so such text
                    // decrypts with the built-in salt key.
                    if (algorithm[0].Equals("PASSWORD")) {
                        encryptor = CreateEncryptor(encryptionPrefixes[i + 1], null);
                        break;
                    }
                    encryptor = CreateEncryptor(encryptionPrefixes[i + 1], key);
                    break;
                }
            }
            if (encryptor != null) {
                // The file names a keyed algorithm but no key was supplied, so CreateEncryptor
                // fell back to "PASSWORD"; decrypting would produce garbage, so the call fails
                // early instead.
                if (!algorithm[0].Equals("PASSWORD") && encryptor.GetAlgorithmName().Equals("PASSWORD")) {
                    throw ErrorFactory.Create("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", System.Array.Empty<object>());
                }
                try {
                    // Strips "encrypted:" and then the algorithm segment when it matches the
                    // encryptor's name, for example "encrypted:AES256PKNEW:abc" leaves "abc".
                    string payload = StringHelper.Substring(text, "encrypted:".Length);
                    int colon = payload.IndexOf(":");
                    if (colon > -1 && StringHelper.EqualsIgnoreCase(StringHelper.Substring(payload, 0, colon), encryptor.GetAlgorithmName())) {
                        payload = StringHelper.Substring(payload, colon + 1);
                    }
                    text = encryptor.DecryptText(payload);
                    // IsValidSettingsText is the only check that decryption with the given key
                    // produced settings text.
                    if (!IsValidSettingsText(text)) {
                        throw ErrorFactory.Create("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", System.Array.Empty<object>());
                    }
                } finally {
                    encryptor.ClearKeys();
                }
            } else if (StringUtil2.StartsWith(text, "encrypted:", true)) {
                throw ErrorFactory.Create("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.", System.Array.Empty<object>());
            }
            // Splits on whichever of '\r' or '\n' comes first, so "\r\n" yields an empty line in
            // between, which has no '=' and is skipped.
            VariableDictionary<string, string> settings = new VariableDictionary<string, string>();
            int start = 0;
            int end = 0;
            while (true) {
                if (start > text.Length) {
                    break;
                }
                int carriageReturn = text.IndexOf('\r', start);
                int lineFeed = text.IndexOf('\n', start);
                if (carriageReturn == -1) {
                    end = lineFeed;
                } else if (lineFeed == -1) {
                    end = carriageReturn;
                } else {
                    end = System.Math.Min(carriageReturn, lineFeed);
                }
                // No line break is left: the rest of the text becomes the last line, unless start
                // is already at the end, in which case parsing stops.
                if (end == -1) {
                    if (start >= text.Length) {
                        break;
                    }
                    end = text.Length;
                }
                // StringHelper.Substring is used here with an end index, so this takes the
                // characters from start up to the break.
                string line = StringHelper.Substring(text, start, end).Trim();
                // Only the first '=' splits the line, so "a=b=c" stores name "a" with value "b=c".
                // Lines without '=' are ignored, and a repeated name keeps its last value.
                int equals = line.IndexOf("=");
                if (equals != -1) {
                    string name = StringHelper.Substring(line, 0, equals);
                    string value = StringHelper.Substring(line, equals + 1);
                    settings.Set(name, value);
                }
                // After the last line end equals the text length, so start moves past the end and
                // the check at the top of the loop ends it.
                start = end + 1;
            }
            return settings;
        }
        /// <summary>
        /// Returns false only when the text contains a character at or above 128 and no "_persist_"
        /// marker. Empty or null text and pure ASCII text pass.
        /// </summary>
        public static bool IsValidSettingsText(string text) {
            if (StringUtil2.IsNullOrEmpty(text)) {
                return true;
            }
            bool hasNonAscii = false;
            for (int i = 0; i < text.Length; i++) {
                if (text[i] >= 128) {
                    hasNonAscii = true;
                    break;
                }
            }
            if (hasNonAscii) {
                if (text.IndexOf("_persist_") <= -1) {
                    return false;
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// Writes one "key=value" line, ended by Environment.NewLine, for each persisted key whose
        /// connection value is not empty, in the order the dictionary enumerates its keys.
        /// </summary>
        private string SerializeSettings() {
            TextBuilder2 builder = new TextBuilder2();
            string newLine = System.Environment.NewLine;
            AttributeEnumerator keys = persistedSettings.GetKeys();
            while (keys.MoveNext()) {
                string key = (string)keys.GetCurrent();
                if (!StringUtil2.IsNullOrEmpty(GetConnectionValue(key))) {
                    builder.Append(key).Append("=").Append(GetConnectionValue(key)).Append(newLine);
                }
            }
            return builder.ToString();
        }
        public void BeginAuthentication() {
            AuthenticateWith(AccessKind.Execute);
        }
        /// <summary>
        /// Main token pass. Schema access and a disabled OAuth return at once, and non-OAuth
        /// schemes return too, except "auto". Under the process lock it loads stored tokens, checks
        /// that credentials are present and judges the token state. If a refresh, a first fetch or
        /// a re-encryption is needed, it takes the store lock, re-reads and acts. It ends by
        /// copying the persisted values onto the plain keys.
        /// </summary>
        public void AuthenticateWith(AccessKind kind) {
            if (kind != AccessKind.Schema && IsOAuthEnabled()) {
                string authScheme = this.Connection.GetConnectionProperty("authscheme");
                // An empty scheme is treated as "auto", which is not in the OAuth list and so goes
                // through the auto checks below.
                if (StringUtil2.IsNullOrEmpty(authScheme)) {
                    authScheme = "auto";
                }
                if (!this.IsOAuthScheme(authScheme)) {
                    if (StringUtil2.EqualsIgnoreCase(authScheme, "auto")) {
                        // With EnforceOAuth off, any filled-in auth property leaves the connection
                        // to non-OAuth authentication; with it on, user and password are blanked
                        // so OAuth takes over.
                        bool enforceOAuth = StringUtil2.ToBool(GetConnectionValue("EnforceOAuth"), false);
                        if (!enforceOAuth && HasAuthPropertyValues()) {
                            return;
                        }
                        if (enforceOAuth) {
                            this.Connection.SetConnectionProperty("user", "");
                            this.Connection.SetConnectionProperty("password", "");
                        }
                    } else {
                        return;
                    }
                }
                lock (tokenStoreLock) {
                    IDataValueProvider store = this.Connection.GetTokenStore();
                    string[] algorithm = new string[1];
                    // This first read happens without the store lock, only to judge whether any
                    // work is needed; the read is repeated under the lock before acting.
                    VariableDictionary<string, string> stored = this.ReadPersistedTokens(algorithm, store);
                    int mode = this.GetInitiateMode();
                    // GetInitiateMode is read here rather than earlier, so client-credential
                    // schemes report 1 and still continue.
                    if (mode == 0) {
                        return;
                    }
                    string clientId = GetConnectionValue("oauthclientid");
                    string clientSecret = GetConnectionValue("oauthclientsecret");
                    // Client flow is true when the grant type from the property or from the
                    // database option is password or client, or when IsClientCredentialFlow says
                    // so. The last clause also depends on authMode not being 2.
                    bool clientFlow = StringUtil2.ContainsIgnoreCase(clientGrantTypes, GetConnectionValue("oauthgranttype")) || StringUtil2.ContainsIgnoreCase(clientGrantTypes, (string)this.Connection.GetDbOption(EvdeFen.Sql.DbOptions.OAuthGrantType)) || IsClientCredentialFlow((EvdeFen.Sql.IDataConnection)this.Connection) || StringUtil2.EqualsIgnoreCase("auto", GetConnectionValue("")) && !StringUtil2.IsNullOrEmpty(GetConnectionValue("")) && !(authMode == 2);
                    bool hasEmbeddedToken = this.Connection.GetBoolDbOption(EvdeFen.Sql.DbOptions.HasEmbeddedOAuthToken);
                    bool preferPersisted = StringUtil2.ToBool(GetConnectionValue("PreferPersistedTokens"), false);
                    OAuthHandler.SettingsTokenSource settingsSource = new OAuthHandler.SettingsTokenSource(this);
                    // In these modes only the client id is required; an embedded token or a client
                    // flow also waives it. Under the "auto" scheme, configured auth properties
                    // turn the missing id into a silent return instead of an error.
                    if (authMode == 2 || authMode == 3 || authMode == 4) {
                        if (clientId.Length <= 0 && !hasEmbeddedToken && !clientFlow) {
                            if (HasAuthProperties() && StringUtil2.EqualsIgnoreCase(authScheme, "auto")) {
                                return;
                            }
                            throw ErrorFactory.Create("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", System.Array.Empty<object>());
                        }
                    } else if (clientId.Length <= 0 || clientSecret.Length <= 0) {
                        if (!hasEmbeddedToken && !clientFlow) {
                            if (HasAuthProperties() && StringUtil2.EqualsIgnoreCase(authScheme, "auto")) {
                                return;
                            }
                            throw ErrorFactory.Create("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.", System.Array.Empty<object>());
                        }
                    }
                    // REFRESH mode with nothing stored seeds the "_persist_" keys from the plain
                    // connection settings, so a token given in the connection string can be
                    // refreshed.
                    bool refreshOnly = (stored == null || stored.Count() == 0) && mode == 2;
                    if (refreshOnly) {
                        CopyTokenValues(settingsSource, TokenSourceKind.Settings);
                    }
                    OAuthHandler.TokenRefreshState state = this.GetRefreshState();
                    // Work is needed when the token is not Valid, when the REFRESH seeding above
                    // applied, or when the stored text used a different encryption than the
                    // current settings call for.
                    if (state != TokenRefreshState.Valid | refreshOnly || NeedsReencryption(algorithm)) {
                        // Without a store the token is obtained without any store lock or lease
                        // wait, and the persisted values are then copied to the plain keys.
                        if (store == null || !store.HasStore("oauth")) {
                            if (preferPersisted) {
                                CopyTokenValues(settingsSource, TokenSourceKind.Persisted);
                            }
                            ObtainToken(state, clientFlow, false, store);
                            CopyTokenValues(settingsSource, TokenSourceKind.Persisted);
                            return;
                        }
                        // The state is judged again after the lock is taken and the store re-read,
                        // so values written in the meantime by another lock holder are used
                        // instead of fetching a second token.
                        int timeout = this.Connection.GetLockTimeout() * 1000;
                        long lockStart = BufferCopy.NowMillis();
                        store.AcquireLock("oauth", timeout);
                        long lockEnd = BufferCopy.NowMillis();
                        this.Connection.ExecuteWithArgs(4, LogCategory.AuthMessage, "acquireLock operation took {0} ms", new object[]{lockEnd - lockStart});
                        try {
                            stored = this.ReadPersistedTokens(algorithm, store);
                            refreshOnly = (stored == null || stored.Count() == 0) && mode == 2;
                            if (refreshOnly) {
                                CopyTokenValues(settingsSource, TokenSourceKind.Settings);
                            }
                            // The token is still good and only its encryption differs, so the
                            // settings are just rewritten with the current algorithm.
                            if (state == TokenRefreshState.Valid && NeedsReencryption(algorithm)) {
                                refreshOnly = false;
                                this.WritePersistedTokens(store, false);
                            } else {
                                state = this.GetRefreshState();
                                if (state != TokenRefreshState.Valid) {
                                    if (preferPersisted) {
                                        CopyTokenValues(settingsSource, TokenSourceKind.Persisted);
                                    }
                                    refreshOnly = false;
                                    // waitForLease is true only on this path, which runs while the
                                    // store lock is held.
                                    ObtainToken(state, clientFlow, true, store);
                                }
                            }
                            // Reached in REFRESH mode with an empty store when the token looks
                            // Valid after seeding; ObtainToken then only writes the seeded values.
                            if (refreshOnly) {
                                ObtainToken(state, clientFlow, false, store);
                            }
                        } finally {
                            long releaseStart = BufferCopy.NowMillis();
                            store.ReleaseLock("oauth");
                            long releaseEnd = BufferCopy.NowMillis();
                            this.Connection.ExecuteWithArgs(4, LogCategory.AuthMessage, "releaseLock operation took {0} ms", new object[]{releaseEnd - releaseStart});
                        }
                    }
                    if (refreshPending) {
                        refreshPending = false;
                    }
                    // Copies each "_persist_" value to its plain key, so the connection exposes
                    // the current token whether or not anything was fetched.
                    CopyTokenValues(settingsSource, TokenSourceKind.Persisted);
                }
            }
        }
        /// <summary>
        /// Blocks the caller for OAuthTokenLeaseTime milliseconds, 2000 by default, in 50 ms waits
        /// on sleepLock; zero or a negative value returns at once.
        /// </summary>
        private void WaitForTokenLease() {
            int leaseTime = StringUtil2.ToInt(GetConnectionValue("OAuthTokenLeaseTime"), 2000);
            if (leaseTime <= 0) {
                return;
            }
            long start = BufferCopy.NowMillis();
            while (BufferCopy.NowMillis() - start < leaseTime) {
                StringUtil2.WaitOn(sleepLock, 50, true);
            }
        }
        /// <summary>
        /// Chooses between refreshing and requesting a new token from the state, the refresh token
        /// and the initiate mode, then writes the settings. With state Missing or Unknown and a
        /// refresh token, it refreshes. Missing without one requests a new token when allowed.
        /// Expired or ExpiringSoon requests promptlessly in a client flow, else refreshes, else
        /// requests with a prompt in mode 1. Unknown without a refresh token returns without
        /// writing.
        /// </summary>
        private void ObtainToken(OAuthHandler.TokenRefreshState state, bool clientFlow, bool waitForLease, IDataValueProvider store) {
            int mode = this.GetInitiateMode();
            string refreshToken = this.GetRefreshToken();
            // A new token may be requested in GETANDREFRESH mode, or in REFRESH mode only when an
            // OAuthVerifier is supplied.
            bool canRequest = mode == 1 || mode == 2 && !StringUtil2.IsNullOrEmpty(GetConnectionValue("OAuthVerifier"));
            if ((state == TokenRefreshState.Missing || state == TokenRefreshState.Unknown) && refreshToken.Length > 0) {
                // The lease wait applies only to Unknown here and only to ExpiringSoon in the
                // expiry branch below; Missing and Expired proceed at once.
                if (waitForLease && state == TokenRefreshState.Unknown) {
                    WaitForTokenLease();
                }
                RefreshToken(mode);
            } else if (state == TokenRefreshState.Missing & canRequest) {
                this.RequestNewToken(clientFlow);
            } else if (state == TokenRefreshState.Expired || state == TokenRefreshState.ExpiringSoon) {
                bool shouldWait = waitForLease && state == TokenRefreshState.ExpiringSoon;
                if (clientFlow) {
                    if (shouldWait) {
                        WaitForTokenLease();
                    }
                    this.RequestNewToken(true);
                } else if (refreshToken.Length > 0) {
                    if (shouldWait) {
                        WaitForTokenLease();
                    }
                    RefreshToken(mode);
                } else if (mode == 1) {
                    if (shouldWait) {
                        WaitForTokenLease();
                    }
                    this.RequestNewToken(false);
                }
            } else if (state == TokenRefreshState.Unknown) {
                return;
            }
            // Also reached when nothing was fetched, for example in REFRESH mode with a Missing
            // token and no verifier, so the current values are written back unchanged.
            this.WritePersistedTokens(store, false);
        }
        /// <summary>
        /// In GETANDREFRESH mode a failed refresh is logged and replaced by a new prompting
        /// request; in any other mode the original exception propagates.
        /// </summary>
        private void RefreshToken(int mode) {
            try {
                this.RequestRefreshedToken();
            } catch (System.Exception ex) {
                if (mode == 1) {
                    this.Connection.LogException(ex, 1);
                    this.Connection.ExecuteWithArgs(1, LogCategory.AuthMessage, "Failed refreshing access token, attempting to get a new token.", System.Array.Empty<object>());
                    this.RequestNewToken(false);
                } else {
                    throw;
                }
            }
        }
        /// <summary>
        /// The "_persist_" value wins; the plain key is only read when that value is empty, and the
        /// result is never null.
        /// </summary>
        private string GetPersistedOrCurrent(string persistedKey, string key) {
            string value = GetConnectionValue(persistedKey);
            if (value.Length <= 0) {
                value = GetConnectionValue(key);
            }
            return value;
        }
        private string GetAccessToken() {
            return this.GetPersistedOrCurrent("_persist_oauthaccesstoken", "oauthaccesstoken");
        }
        private string GetExpiresIn() {
            return this.GetPersistedOrCurrent("_persist_oauthexpiresin", "oauthexpiresin");
        }
        private string GetTokenTimestamp() {
            return this.GetPersistedOrCurrent("_persist_oauthtokentimestamp", "oauthtokentimestamp");
        }
        private string GetRefreshToken() {
            return this.GetPersistedOrCurrent("_persist_oauthrefreshtoken", "oauthrefreshtoken");
        }
        private string GetRefreshContext() {
            return this.GetPersistedOrCurrent("_persist_oauthrefreshcontext", "oauthrefreshcontext");
        }
        /// <summary>
        /// Parses InitiateOAuth case-insensitively into 0 for off, 1 for get-and-refresh and 2 for
        /// refresh. Client-credential schemes return 1 whatever the property says, and an
        /// unrecognized value throws a ConnectionException.
        /// </summary>
        protected internal int GetInitiateMode() {
            string value = GetConnectionValue("initiateoauth");
            if (IsClientCredentialFlow((EvdeFen.Sql.IDataConnection)this.Connection)) {
                return 1;
            }
            if (StringUtil2.IsNullOrEmpty(value) || StringHelper.EqualsIgnoreCase(value, "OFF")) {
                return 0;
            }
            if (StringHelper.EqualsIgnoreCase(value, "GETANDREFRESH")) {
                return 1;
            }
            if (StringHelper.EqualsIgnoreCase(value, "REFRESH")) {
                return 2;
            }
            if (StringHelper.EqualsIgnoreCase(value, "1") || StringHelper.EqualsIgnoreCase(value, "y") || StringHelper.EqualsIgnoreCase(value, "yes") || StringHelper.EqualsIgnoreCase(value, "true")) {
                return 1;
            }
            if (value.Equals("0") || StringHelper.EqualsIgnoreCase(value, "n") || StringHelper.EqualsIgnoreCase(value, "no") || StringHelper.EqualsIgnoreCase(value, "false")) {
                return 0;
            }
            throw ErrorFactory.Create("ConnectionException", "Value '{0}' not valid for InitiateOAuth. Must be one of: OFF, REFRESH, GETANDREFRESH.", new object[]{value});
        }
        private string GetVerifier() {
            return GetConnectionValue("oauthverifier");
        }
        /// <summary>
        /// Wraps connection-property reads so callers get "" instead of null for a missing
        /// property.
        /// </summary>
        protected internal string GetConnectionValue(string name) {
            string value = this.Connection.GetConnectionProperty(name);
            if (value != null) {
                return value;
            }
            return "";
        }
        /// <summary>
        /// Only tests whether the XAuthProperties option lists anything, whether or not those
        /// properties have values.
        /// </summary>
        private bool HasAuthProperties() {
            if (!StringUtil2.IsNullOrEmpty(this.Connection.GetOptionText(EvdeFen.Sql.DbOptions.XAuthProperties))) {
                return true;
            }
            return false;
        }
        private bool HasAuthPropertyValues() {
            string properties = this.Connection.GetOptionText(EvdeFen.Sql.DbOptions.XAuthProperties);
            if (!StringUtil2.IsNullOrEmpty(properties)) {
                // The option is a comma-separated list of property names, and a single name with a
                // non-blank value is enough.
                foreach (string name in StringUtil2.Split(properties, true, ',')) {
                    if (GetConnectionValue(name).Trim().Length > 0) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Fails before any request when PromptMode is "noprompt", prompt checking is on and the
        /// request is not promptless; client-flow callers pass true and skip this check.
        /// </summary>
        private void RequestNewToken(bool promptless) {
            bool checkPromptMode = this.Connection.GetBoolOption("CheckPromptMode", true);
            string promptMode = StringUtil2.DefaultIfEmpty(this.Connection.GetConnectionProperty("PromptMode"), "prompt");
            if (checkPromptMode && StringHelper.EqualsIgnoreCase(promptMode, "noprompt") && !promptless) {
                throw ErrorFactory.Create("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.", System.Array.Empty<object>());
            }
            FetchToken(1);
        }
        private void RequestRefreshedToken() {
            FetchToken(0);
        }
        /// <summary>
        /// Kind 1 requests a new token through the GetOAuthAccessToken.mirorel script, and kind 0
        /// exchanges the refresh token. Response values are copied into the "_persist_" keys and
        /// their plain keys. Any other kind only stamps the timestamp.
        /// </summary>
        private void FetchToken(int kind) {
            // The timestamp is taken before the request, so ComputeRefreshState measures the
            // token's age from the start of this fetch.
            this.Connection.SetConnectionProperty("_persist_oauthtokentimestamp", string.Concat(BufferCopy.NowMillis()));
            if (kind != 0) {
                if (kind == 1) {
                    HeaderCollection parameters = new HeaderCollection();
                    // A verifier selects the "WEB" mode and is passed along; without one the
                    // script runs in "APP" mode.
                    if (!StringUtil2.IsNullOrEmpty(GetVerifier())) {
                        parameters.Add("authmode", "WEB");
                        parameters.Add("Verifier", GetVerifier());
                    } else {
                        parameters.Add("authmode", "APP");
                    }
                    if (!StringUtil2.IsNullOrEmpty(GetConnectionValue("authtoken"))) {
                        parameters.Add("AuthToken", GetConnectionValue("authtoken"));
                    }
                    if (!StringUtil2.IsNullOrEmpty(GetConnectionValue("authkey"))) {
                        parameters.Add("AuthKey", GetConnectionValue("authkey"));
                    }
                    ItemList<MelmeTro.MIRORELItem> items = this.CallMirorelProcedure(0, "GetOAuthAccessToken.mirorel", parameters, 0, AccessKind.Execute);
                    // Only the first returned item is used; an empty result leaves the token
                    // values as they were apart from the new timestamp.
                    if (items.Count() > 0) {
                        CopyTokenValues(new OAuthHandler.ResponseTokenSource(items.Get(0)), TokenSourceKind.Response);
                        return;
                    }
                }
            } else {
                // A token accessor supplied by the connection takes over the exchange; otherwise
                // this handler's own ExchangeRefreshToken is used.
                TokenAccessorBase accessor = this.Connection.GetTokenAccessor();
                if (accessor == null) {
                    accessor = this;
                }
                HeaderCollection refreshParameters = new HeaderCollection();
                refreshParameters.Add("oauthrefreshtoken", this.GetRefreshToken());
                refreshParameters.Add("oauthrefreshcontext", GetRefreshContext());
                OAuthHandler.ITokenSource source = accessor.ExchangeRefreshToken(refreshParameters);
                CopyTokenValues(source, TokenSourceKind.Response);
            }
        }
        /// <summary>
        /// Runs the RefreshOAuthAccessToken.mirorel script and wraps its first item, or returns
        /// null when the script returns nothing. The values must really be a HeaderCollection,
        /// since the cast throws for any other dictionary.
        /// </summary>
        public OAuthHandler.ITokenSource ExchangeRefreshToken(System.Collections.IDictionary values) {
            HeaderCollection parameters = (HeaderCollection)values;
            // The refresh context is removed from the caller's collection before the script call,
            // so it is not passed to the script.
            values.Remove("oauthrefreshcontext");
            ItemList<MelmeTro.MIRORELItem> items = this.CallMirorelProcedure(0, "RefreshOAuthAccessToken.mirorel", parameters, 0, AccessKind.Execute);
            if (items.Count() == 0) {
                return null;
            }
            return new OAuthHandler.ResponseTokenSource(items.Get(0));
        }
        /// <summary>
        /// Walks every persisted key pair and copies values in a direction set by the kind.
        /// Persisted reads the "_persist_" key and writes the plain key. Settings and Response read
        /// the plain key and write the "_persist_" key, and Response also writes the plain key.
        /// Empty source values are skipped, so they never overwrite what is there.
        /// </summary>
        private void CopyTokenValues(OAuthHandler.ITokenSource source, OAuthHandler.TokenSourceKind kind) {
            AttributeEnumerator keys = persistedSettings.GetKeys();
            while (keys.MoveNext()) {
                string persistedKey = (string)keys.GetCurrent();
                string plainKey = persistedSettings.Get(persistedKey);
                string sourceKey, targetKey;
                if (kind == TokenSourceKind.Persisted) {
                    sourceKey = persistedKey;
                    targetKey = plainKey;
                } else {
                    // Response items carry the lifetime as "expiresin" rather than
                    // "oauthexpiresin", so only that key is renamed on the way in.
                    if (kind == TokenSourceKind.Response && StringHelper.EqualsIgnoreCase(plainKey, "oauthexpiresin")) {
                        sourceKey = "expiresin";
                    } else {
                        sourceKey = plainKey;
                    }
                    targetKey = persistedKey;
                }
                string value = source.GetTokenValue(sourceKey);
                if (!StringUtil2.IsNullOrEmpty(value)) {
                    this.Connection.SetValue(targetKey, value);
                    if (kind == TokenSourceKind.Response) {
                        this.Connection.SetValue(plainKey, value);
                    }
                }
            }
        }
        /// <summary>
        /// A missing access token or a pending forced refresh reads as Missing; otherwise the state
        /// comes from the stored lifetime and timestamp.
        /// </summary>
        private OAuthHandler.TokenRefreshState GetRefreshState() {
            if (GetAccessToken().Length <= 0) {
                return TokenRefreshState.Missing;
            }
            if (refreshPending) {
                return TokenRefreshState.Missing;
            }
            string expiresIn = GetExpiresIn();
            string timestamp = GetTokenTimestamp();
            return ComputeRefreshState(expiresIn, timestamp);
        }
        /// <summary>
        /// Judges a token from its lifetime in seconds and its issue time in milliseconds. Empty
        /// input gives Unknown and -1 gives Valid. Otherwise the token is stale once 90% of its
        /// lifetime has passed or less than 10000 ms remains, with both limits overridable by
        /// global configuration. A stale token is Expired from 2000 ms past its lifetime, and
        /// ExpiringSoon before that.
        /// </summary>
        public static OAuthHandler.TokenRefreshState ComputeRefreshState(string expiresIn, string timestamp) {
            if (expiresIn.Length <= 0 || timestamp.Length <= 0) {
                return TokenRefreshState.Unknown;
            }
            // long.Parse throws on text that is not an integer, for example a lifetime stored with
            // a decimal point.
            long expiresSeconds = long.Parse(expiresIn);
            if (expiresSeconds == -1L) {
                return TokenRefreshState.Valid;
            }
            long issuedAt = long.Parse(timestamp);
            long elapsed = BufferCopy.NowMillis() - issuedAt;
            // For "3600" the lifetime is 3,600,000 ms: the token becomes ExpiringSoon after
            // 3,240,000 ms have elapsed, and Expired at 3,602,000 ms.
            long lifetime = expiresSeconds * 1000L;
            double refreshPercent = 0.9;
            string percentText = DataAccessFactory.GlobalConfig.GetConfigAsString(EvdeFen.Sql.DbOptions.OAuthRefreshPercent);
            if (!StringUtil2.IsNullOrEmpty(percentText)) {
                try {
                    refreshPercent = StringUtil2.ToDouble(percentText, refreshPercent);
                } catch (System.Exception) {
                }
            }
            int minExpiresIn = 10000;
            string minExpiresText = DataAccessFactory.GlobalConfig.GetConfigAsString(EvdeFen.Sql.DbOptions.OAuthRefreshMinExpiresIn);
            if (!StringUtil2.IsNullOrEmpty(minExpiresText)) {
                try {
                    minExpiresIn = StringUtil2.ToInt(minExpiresText, minExpiresIn);
                } catch (System.Exception) {
                }
            }
            if (elapsed > lifetime * refreshPercent || lifetime - elapsed < minExpiresIn) {
                if (elapsed >= lifetime + 2000L) {
                    return TokenRefreshState.Expired;
                }
                return TokenRefreshState.ExpiringSoon;
            }
            return TokenRefreshState.Valid;
        }
        /// <summary>
        /// Runs a metadata script as a direct request through a retrying executor and returns the
        /// rows it produced. The first retry error is thrown, so callers see a failure as an
        /// exception rather than as an empty list.
        /// </summary>
        protected internal ItemList<MelmeTro.MIRORELItem> CallMirorelProcedure(int callType, object procedure, HeaderCollection parameters, int flags, AccessKind kind) {
            ResultCollector collector = new ResultCollector();
            MirorelCallBinder binder = new MirorelCallBinder(null, null, null, callType, procedure, flags, kind, parameters);
            MetadataSource source = GetMetadataSource();
            MelmeTro.MIRORELContext context = source.CreateContext(binder, collector);
            IRowSource rows = new DirectRequest(source, context, procedure, parameters);
            RetryingRequestExecutor executor = new RetryingRequestExecutor(this.Connection, rows);
            // The name's return value is ignored; the call is made before the retry errors are
            // read below.
            executor.GetRowSourceName();
            ItemList<FilterCondition> errors = executor.GetRetryErrors();
            if (errors.Count() > 0) {
                throw errors.Get(0);
            }
            return rows.GetRowSourceItems();
        }
        /// <summary>
        /// Takes effect on the next GetRefreshState call, which then reports Missing so that a new
        /// token is obtained.
        /// </summary>
        protected internal void MarkForceRefresh() {
            refreshPending = true;
        }
        /// <summary>
        /// The handler passes itself as the data-access object only when it implements IDataAccess;
        /// otherwise null is passed.
        /// </summary>
        private MetadataSource GetMetadataSource() {
            if (metadataSource == null) {
                EvdeFen.Sql.IDataAccess dataAccess = null;
                if (this is EvdeFen.Sql.IDataAccess) {
                    dataAccess = (EvdeFen.Sql.IDataAccess)this;
                }
                metadataSource = new MetadataSource(this.Connection, dataAccess);
            }
            return metadataSource;
        }
        /// <summary>
        /// True for server-side schemes, for the password or client grant types taken from the
        /// database option, or for a scheme in the customized server list. That list is read only
        /// from IConnection instances.
        /// </summary>
        public static bool IsClientCredentialFlow(EvdeFen.Sql.IDataConnection dataConnection) {
            string authScheme = dataConnection.GetConnectionProperty("authscheme");
            string grantType = (string)dataConnection.GetDbOption(EvdeFen.Sql.DbOptions.OAuthGrantType);
            if (StringUtil2.ContainsIgnoreCase(serverOAuthSchemes, authScheme) || StringUtil2.ContainsIgnoreCase(clientGrantTypes, grantType)) {
                return true;
            }
            string[] customSchemes = null;
            if (dataConnection is IConnection) {
                customSchemes = ((IConnection)dataConnection).GetDbOptionList(EvdeFen.Sql.DbOptions.CustomizedServerOAuth, null);
            }
            if (customSchemes == null) {
                return false;
            }
            return StringUtil2.ContainsIgnoreCase(customSchemes, authScheme);
        }
        /// <summary>
        /// Uses the given algorithm with a non-empty key; with no key it falls back to the
        /// "PASSWORD" algorithm keyed by the built-in salt bytes, whatever algorithm was asked for.
        /// </summary>
        public static Encryptor CreateEncryptor(string algorithm, string key) {
            if (!StringUtil2.IsNullOrEmpty(key)) {
                return Encryptor.Create(algorithm, key);
            }
            return Encryptor.Create("PASSWORD", StringUtil2.BytesToString(Encryptor.SaltBytes));
        }
        /// <summary>
        /// Compares the algorithm found on the stored text with the one the current settings call
        /// for. With an explicit key, anything other than AES256PKNEW or AES256PK needs rewriting.
        /// Without a key, "PASSWORD" is expected when encryption is on and no algorithm when it is
        /// off.
        /// </summary>
        private bool NeedsReencryption(string[] algorithm) {
            if (!StringUtil2.IsNullOrEmpty(GetConnectionValue("OAuthEncryptKey"))) {
                return !(StringUtil2.EqualsIgnoreCase(algorithm[0], "AES256PKNEW") || StringUtil2.EqualsIgnoreCase(algorithm[0], "AES256PK"));
            }
            string expected;
            if (encryptSettings) {
                expected = "PASSWORD";
            } else {
                expected = null;
            }
            return !StringUtil2.EqualsIgnoreCase(expected, algorithm[0]);
        }
        /// <summary>
        /// Built-in schemes are checked first, then the customized list when one was configured.
        /// </summary>
        private bool IsOAuthScheme(string authScheme) {
            if (StringUtil2.ContainsIgnoreCase(oauthSchemes, authScheme)) {
                return true;
            }
            if (customOAuthSchemes == null) {
                return false;
            }
            return StringUtil2.ContainsIgnoreCase(customOAuthSchemes, authScheme);
        }
        /// <summary>
        /// Reads token values from the handler's connection properties, returning "" for missing
        /// ones; used to seed and to promote persisted values.
        /// </summary>
        public sealed class SettingsTokenSource : OAuthHandler.ITokenSource {
            private OAuthHandler handler;
            public SettingsTokenSource(OAuthHandler owner) {
                handler = owner;
            }
            public string GetTokenValue(string name) {
                return handler.GetConnectionValue(name);
            }
        }
        /// <summary>
        /// Reads token values from the attributes of a script response item.
        /// </summary>
        public sealed class ResponseTokenSource : OAuthHandler.ITokenSource {
            private MelmeTro.MIRORELItem item;
            public ResponseTokenSource(MelmeTro.MIRORELItem responseItem) {
                item = responseItem;
            }
            public string GetTokenValue(string name) {
                return item.GetAttr(name);
            }
        }
        /// <summary>
        /// Looks each name up in a dictionary and casts the result to string, so a non-string value
        /// makes the cast throw.
        /// </summary>
        public sealed class DictionaryTokenSource : OAuthHandler.ITokenSource {
            private System.Collections.IDictionary values;
            public DictionaryTokenSource(System.Collections.IDictionary source) {
                values = source;
            }
            public string GetTokenValue(string name) {
                return (string)values[name];
            }
        }
        /// <summary>
        /// Lets CopyTokenValues read a named value the same way from settings, a response item or a
        /// dictionary.
        /// </summary>
        public interface ITokenSource {
            string GetTokenValue(string name);
        }
    }
}
namespace OAuthClient {
    /// <summary>
    /// Tracks retry timing for its owning channel as bit flags in state. Advance schedules the next
    /// retry from a fixed delay table until it runs out, and Stop and ResetState also act on the
    /// owner.
    /// </summary>
    internal class RefreshScheduler {
        private ChannelState owner;
        /// <summary>
        /// Bit 1 is tested by IsReady, 2 by IsStopped, 4 by IsScheduled and 16 by IsDisabled.
        /// Advance sets 8 once the delays are used up, and no method shown tests that bit.
        /// </summary>
        private int state;
        private readonly long[] retryDelays;
        private long nextRetryTime;
        private long lastRetryTime;
        private int retryIndex;
        public RefreshScheduler(ChannelState channel) {
            state = 1;
            // Each entry is multiplied by 60 in Advance to get seconds, so the first entry
            // schedules a retry 60 seconds later and the last one 86,400 seconds later.
            retryDelays = new long[]{1L, 3L, 10L, 30L, 60L, 120L, 600L, 1440L};
            owner = channel;
        }
        public ChannelState GetOwner() {
            return owner;
        }
        /// <summary>
        /// Moves to the next delay and sets the state to scheduled, or sets 8 once all eight delays
        /// have been used. The owner is reset in both cases.
        /// </summary>
        public void Advance() {
            if (retryIndex >= retryDelays.Length) {
                state = 8;
            } else {
                // Times are in whole seconds from NowSeconds, so GetNextRetryTime is in seconds
                // too.
                nextRetryTime = NowSeconds() + retryDelays[retryIndex++] * 60L;
                state = 4;
            }
            owner.Reset();
        }
        /// <summary>
        /// The only method that adds a bit; Advance, Stop, ResetState and SetReady assign the whole
        /// state and so clear it.
        /// </summary>
        public void Disable() {
            state |= 16;
        }
        public bool IsStopped() {
            return (state & 2) != 0;
        }
        public bool IsReady() {
            return (state & 1) != 0;
        }
        public bool IsScheduled() {
            return (state & 4) != 0;
        }
        public bool IsDisabled() {
            return (state & 16) != 0;
        }
        public long GetNextRetryTime() {
            return nextRetryTime;
        }
        public long GetLastRetryTime() {
            return this.lastRetryTime;
        }
        public void SetLastRetryTime(long time) {
            this.lastRetryTime = time;
        }
        /// <summary>
        /// Integer division drops the milliseconds, for example 1,700,000,123,456 ms becomes
        /// 1,700,000,123 s.
        /// </summary>
        public static long NowSeconds() {
            return BufferCopy.NowMillis() / 1000L;
        }
        public long GetTimeout() {
            return owner.GetTimeout();
        }
        /// <summary>
        /// The owner is shut down first and the state then becomes stopped alone, clearing the
        /// other flags.
        /// </summary>
        public void Stop() {
            owner.Shutdown();
            state = 2;
        }
        public void ResetState() {
            owner.Reset();
            state = 1;
        }
        public void SetReady() {
            state = 1;
        }
    }
}
namespace OAuthClient {
    /// <summary>
    /// Holds a number as an unscaled digit string times ten to the power of the scale, with the
    /// sign kept apart; for example digits "12345" with scale -2 and positive true is 123.45.
    /// </summary>
    public class NumericValue {
        /// <summary>
        /// Format codes accepted by FormatNumber; any code other than the fixed or scientific one
        /// gives the general form.
        /// </summary>
        public static int GeneralFormat = 0;
        public static int FixedFormat = 1;
        public static int ScientificFormat = 2;
        private BigNumber unscaled;
        private int scale;
        private bool positive;
        private string digitText;
        public NumericValue(string digits, int scale, bool positive) : this(new BigNumber(digits), scale, positive) {
        }
        internal NumericValue(BigNumber digits, int scale, bool positive) {
            unscaled = digits;
            this.scale = scale;
            this.positive = positive;
        }
        /// <summary>
        /// The digit text is built once from the unscaled value and cached, since every formatting
        /// call needs it.
        /// </summary>
        private string GetDigits() {
            if (digitText == null) {
                digitText = unscaled.ToString();
            }
            return digitText;
        }
        public int GetScale() {
            return scale;
        }
        /// <summary>
        /// Counts significant decimal places. Digits "12345" give 7 with scale 2, 5 with scale -2
        /// and 7 with scale -7, because leading fractional zeros count once the scale exceeds the
        /// digit count.
        /// </summary>
        public int GetPrecision() {
            int length = GetDigits().Length;
            if (scale < 0) {
                if (-scale > length) {
                    return -scale;
                }
                return length;
            }
            return length + scale;
        }
        public bool IsPositive() {
            return positive;
        }
        /// <summary>
        /// Returns zero for a non-positive precision. When the number fits, it parses its general
        /// text; otherwise it builds the digits cut to precision and parses "integer.fraction" with
        /// the invariant culture. The general text holds an exponent, for example "12345E-2", which
        /// NumberStyles.Any accepts.
        /// </summary>
        public decimal ToDecimal(int precision) {
            if (precision <= 0) {
                return decimal.Zero;
            }
            if (GetPrecision() > precision) {
                string integerPart, fractionPart;
                string digits = GetDigits();
                // pointPosition is how many digits lie before the decimal point: "12345" with
                // scale -2 gives 3, and zero or below means the value is under one.
                int pointPosition = digits.Length + GetScale();
                // Values under one keep the leading zeros and then as many digits as the precision
                // allows after those zeros.
                if (pointPosition <= 0) {
                    integerPart = "0";
                    if (precision <= -pointPosition) {
                        fractionPart = "0";
                    } else if (precision >= digits.Length + -pointPosition) {
                        fractionPart = Zeros(-pointPosition) + digits;
                    } else {
                        fractionPart = Zeros(-pointPosition) + StringHelper.Substring(digits, 0, precision - -pointPosition);
                    }
                } else if (pointPosition >= digits.Length) {
                    fractionPart = "0";
                    if (precision <= digits.Length) {
                        integerPart = digits.Length == precision ? digits : StringHelper.Substring(digits, 0, precision);
                    } else if (precision >= pointPosition) {
                        integerPart = pointPosition == digits.Length ? digits : digits + Zeros(pointPosition - digits.Length);
                    } else {
                        integerPart = digits + Zeros(precision - digits.Length);
                    }
                } else if (precision <= pointPosition) {
                    integerPart = StringHelper.Substring(digits, 0, pointPosition == precision ? pointPosition : precision);
                    fractionPart = "0";
                } else if (precision >= digits.Length) {
                    integerPart = StringHelper.Substring(digits, 0, pointPosition);
                    fractionPart = StringHelper.Substring(digits, pointPosition, digits.Length);
                } else {
                    integerPart = StringHelper.Substring(digits, 0, pointPosition);
                    fractionPart = StringHelper.Substring(digits, pointPosition, precision);
                }
                return decimal.Parse((IsPositive() ? "" : "-") + integerPart + "." + fractionPart, System.Globalization.CultureInfo.InvariantCulture);
            }
            return decimal.Parse(ToString(), System.Globalization.NumberStyles.Any);
        }
        /// <summary>
        /// Fixed and scientific forms first fold trailing zeros into the exponent, then place the
        /// decimal point or the E notation; the general form prints the raw digits followed by the
        /// scale as an exponent. For example digits "12300" with scale -4 give "1.23", "1.23" and
        /// "12300E-4".
        /// </summary>
        public string FormatNumber(int format) {
            string digits = GetDigits();
            if (format == FixedFormat) {
                int exponent = scale;
                int trailingZeros = this.CountTrailingZeros(digits);
                if (trailingZeros > 0) {
                    digits = StringHelper.Substring(digits, 0, digits.Length - trailingZeros);
                    exponent += trailingZeros;
                }
                TextBuilder2 fixedText = new TextBuilder2();
                // A zero or positive exponent has no fraction, so the sign comes first and zeros
                // are appended, for example "5" with exponent 3 gives "5000".
                if (exponent == 0) {
                    if (!positive) {
                        fixedText.Append("-");
                    }
                    fixedText.Append(digits);
                } else if (exponent > 0) {
                    if (!positive) {
                        fixedText.Append("-");
                    }
                    fixedText.Append(digits);
                    fixedText.Append(Zeros(exponent));
                } else {
                    // With a negative exponent the point goes that many digits from the right; for
                    // example "5" with exponent -3 gives -2, so two zeros are inserted and then
                    // "0.", giving "0.005". The sign is added last because of these inserts.
                    int pointPosition = digits.Length - -exponent;
                    if (pointPosition == 0) {
                        fixedText.Insert(0, "0.");
                        fixedText.Append(digits);
                    } else if (pointPosition > 0) {
                        fixedText.Append(digits);
                        fixedText.Insert(pointPosition, ".");
                    } else {
                        fixedText.Append(digits);
                        fixedText.Insert(0, Zeros(-pointPosition));
                        fixedText.Insert(0, "0.");
                    }
                    if (!positive) {
                        fixedText.Insert(0, "-");
                    }
                }
                return fixedText.ToString();
            }
            // Puts a point after the first digit and adds the power needed to restore the
            // magnitude, leaving the exponent out when it is zero. For example digits "5" with
            // scale 3 give "5.0E+3".
            if (format == ScientificFormat) {
                int exponent = scale;
                int trailingZeros = this.CountTrailingZeros(digits);
                if (trailingZeros > 0) {
                    digits = StringHelper.Substring(digits, 0, digits.Length - trailingZeros);
                    exponent += trailingZeros;
                }
                TextBuilder2 scientificText = new TextBuilder2();
                scientificText.Append(digits);
                scientificText.Insert(1, ".");
                // A single digit gets a trailing "0" so the mantissa always shows one decimal
                // place.
                if (digits.Length == 1) {
                    scientificText.Append("0");
                }
                if (exponent >= 0) {
                    // The power is the number of digits after the first plus the exponent; for
                    // example digits "123" with exponent -2 give 0, so "1.23" is printed without
                    // an exponent.
                    int power = digits.Length - 1 + exponent;
                    if (power > 0) {
                        scientificText.Append("E+");
                        scientificText.Append(power);
                    }
                } else {
                    int power = digits.Length - 1 - -exponent;
                    if (power > 0) {
                        scientificText.Append("E+");
                        scientificText.Append(power);
                    } else if (power < 0) {
                        scientificText.Append("E-");
                        scientificText.Append(-power);
                    }
                }
                if (!positive) {
                    scientificText.Insert(0, "-");
                }
                return scientificText.ToString();
            }
            TextBuilder2 generalText = new TextBuilder2();
            if (!positive) {
                generalText.Append("-");
            }
            generalText.Append(digits);
            if (scale != 0) {
                if (scale > 0) {
                    generalText.Append("E+");
                    generalText.Append(scale);
                } else {
                    generalText.Append("E-");
                    generalText.Append(-scale);
                }
            }
            return generalText.ToString();
        }
        public override string ToString() {
            return FormatNumber(GeneralFormat);
        }
        /// <summary>
        /// Builds a run of zeros; a zero or negative count gives "".
        /// </summary>
        private string Zeros(int count) {
            TextBuilder2 zeros = new TextBuilder2();
            while (count-- > 0) {
                zeros.Append('0');
            }
            return zeros.ToString();
        }
        /// <summary>
        /// Counts trailing '0' characters from the end, stopping before index 1, so the first two
        /// digits are never counted. For example "1000" gives 2 and "10" gives 0.
        /// </summary>
        private int CountTrailingZeros(string digits) {
            int count = 0;
            for (int i = digits.Length - 1; i > 1; i--) {
                if (digits[i] != '0') {
                    break;
                }
                count++;
            }
            return count;
        }
    }
}
namespace OAuthClient {
    /// <summary>
    /// Base for converting one column of a response item into a binary value for a given
    /// connection; derived classes provide MapColumn.
    /// </summary>
    internal abstract class ColumnMapper : BinaryOperation {
        public abstract BinaryValue MapColumn(IConnection connection, EvdeFen.Sql.ColumnInfo column, MelmeTro.MIRORELItem item);
        protected ColumnMapper() {
        }
    }
}

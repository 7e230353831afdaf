/*
 * Implements the token, JWT and configuration side of an OAuth session built on an HTTP client
 * core, plus the handling of browser redirects that arrive at a local loopback web server.
 * LoopbackRequestHandler collects a GET request, passes its target to HandleWebRequest, and that
 * method reads the query into session state according to grantState. It then lets the event
 * handler rewrite the reply, sends the reply and stops the server once the root path has been
 * answered. Requests that arrive on a thread other than workerThread are queued and their caller
 * blocks until Execute drains the queue on the worker thread. GetOrSetConfig maps string keys onto
 * the same fields the accessors use, and each Raise method forwards to eventHandler only when one
 * is set.
 */
using System;
using System.Data;
using System.Text;
using System.Globalization;

namespace SqlFunctions
{
    internal sealed partial class OAuthSession : HttpClientCore
    {
        public string GetAccessToken(){
            return accessToken;
        }
        
        /// <summary>
        /// Stores the access token. HandleWebRequest calls this for an access_token parameter, and
        /// ProcessPending later reads the value back through GetAccessToken.
        /// </summary>
        public void Post(string aa){
            accessToken = aa;
        }
        
        public void SetAuthorizationCode(string aa){
            this.authorizationCode = aa;
        }
        
        public void SetRefreshToken(string aa){
            refreshToken = aa;
        }
        
        /// <summary>
        /// The value is lower-cased with the invariant culture, so "Bearer" or "BEARER" give kind 0
        /// and "MAC" gives kind 1. Any other value returns without touching tokenTypeKind, so the
        /// previous kind stays. A null argument throws at ToLower.
        /// </summary>
        public void SetTokenType(string aa){
            aa = aa.ToLower(CultureInfo.InvariantCulture);
            if (aa.Equals("bearer"))
            {
                tokenTypeKind = 0;
                return;
            }
            
            if (aa.Equals("mac"))
            {
                tokenTypeKind = 1;
                return;
            }
        }
        
        /// <summary>
        /// Maps the stored kind back to a canonical spelling, so setting "bearer" reads back as
        /// "Bearer". Any kind other than 0 or 1 reads as "Unknown".
        /// </summary>
        public string GetTokenType(){
            switch(tokenTypeKind) {
                case 0:return "Bearer";
    				
                case 1:return "MAC";
    				
                default:return "Unknown";
            }
        }
        
        
        public int GetExpiresIn(){
            return expiresIn;
        }
        
        /// <summary>
        /// A null or empty expires_in leaves expiresIn unchanged. Otherwise the text is parsed by
        /// ChannelBase.ParseInt, reached through a cast of this.
        /// </summary>
        private void SetExpiresIn(string aa){
            if (!IsEmpty(aa))
                expiresIn = ((ChannelBase)(this)).ParseInt(aa);
        }
        
        public string GetPrivateKey(){
            return privateKey;
        }
        
        /// <summary>
        /// The argument is always kept in privateKey, while ab holds the text that is actually
        /// parsed. If a JsonDocument built from the argument reports Exists, its bytes are read
        /// through a FileReadStream and replace ab. Otherwise the argument itself is parsed as
        /// JSON.
        /// </summary>
        public void SetPrivateKey(string aa){
            string ab;
            FileReadStream ac;
            privateKey = aa;
            ab = aa;
            ac = null;
            try
            {
                JsonDocument ad;
                string ae, af;
                ad = new JsonDocument(ab);
                if (ad.Exists())
                {
                    ac = new FileReadStream(ad);
                    byte[] ag;
                    // The buffer is sized from GetLength and filled by a single Read call before
                    // being turned into text.
                    ag = new byte[ac.GetLength()];
                    ac.Read(ag, 0, ag.Length);
                    ab = ByteUtility.BytesToString(ag);
                }
                
                JsonStreamParser ah;
                // A local parser is used here, so the session's own jsonParser and its state are
                // left untouched. DOM building is switched on so that paths can be queried after
                // WriteText.
                ah = new JsonStreamParser(null, new object());
                ah.SetBuildDom(true);
                ah.SetAllOptions(true);
                ah.WriteText(ab);
                // A non-empty private_key entry switches JWT signing to that key: store type 7,
                // the key text as the store, an empty password and subject "*". ReadJsonValue
                // yields "" for a missing entry, so in that case these fields keep their values.
                ae = ReadJsonValue(ah, "/json/private_key");
                if (ae.Length > 0)
                {
                    jwtCertStore = ae;
                    jwtCertStoreType = 7;
                    this.jwtCertStorePassword = "";
                    jwtCertSubject = "*";
                }
                
                // When client_email is present it becomes the JWT issuer; otherwise jwtIssuer is
                // unchanged.
                af = ReadJsonValue(ah, "/json/client_email");
                if (af.Length > 0)
                    jwtIssuer = af;
                
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Exceptions from reading or parsing are swallowed, so privateKey stays set while
                // the JWT fields keep whatever was assigned before the failure. The stream is
                // closed here on every path, and any error from Close is ignored.
                if (ac != null)
                {
                    try
                    {
                        ac.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                    
                    ac = null;
                }
                
            }
        }
        
        public bool IsAuthorized(){
            return authorized;
        }
        
        public string GetResponseState(){
            return webServerResponse;
        }
        
        public void SetWebServerResponse(string aa){
            webServerResponse = aa;
        }
        
        public string GetWebServerFailedResponse(){
            return webServerFailedResponse;
        }
        
        /// <summary>
        /// Stores the body that HandleWebRequest sends when a redirect yields neither a token nor a
        /// code it recognises.
        /// </summary>
        public void Head(string aa){
            webServerFailedResponse = aa;
        }
        
        /// <summary>
        /// Returns per-session fields to their defaults. It clears tokens, response parameters,
        /// token-info lists and form variables, restores the token-info and device grant URLs, sets
        /// a JWT validity time of 3600 and sets RS256. Fields not listed here are kept, for example
        /// webServerHost, pollingInterval, authMethod, username, grantState, expiresIn,
        /// tokenTypeKind and privateKey.
        /// </summary>
        private void ResetState(){
            accessToken = "";
            this.authorizationCode = "";
            DefaultScheme = "";
            authorizationUrl = "";
            authorizationUrlEmpty = true;
            responseParameters.Clear();
            refreshToken = "";
            pendingState = "";
            interrupted = false;
            browserResponseTimeout = 0;
            this.tokenIssuedTime = 0;
            tokenInfoNames.Clear();
            tokenInfoValues.Clear();
            tokenInfoUrl = "https://www.googleapis.com/oauth2/v1/tokeninfo";
            deviceGrantType = "http://oauth.net/grant_type/device/1.0";
            createNoWindow = true;
            jwtCertStore = "";
            jwtCertStoreType = 0;
            this.jwtCertStorePassword = "";
            jwtCertSubject = "*";
            jwtSubject = "";
            jwtIssuer = "";
            jwtAudience = "";
            jwtValidityTime = 3600;
            this.jwtAlgorithm = "RS256";
            jwtKeyId = "";
            jwtServiceProvider = 0;
            formVarNames.Clear();
            formVarValues.Clear();
            office365ServiceCapability = "";
            office365ServiceApiVersion = "";
            office365ServiceEndpoint = "";
            expectedState = 0;
            stateParameter = "";
            this.codeVerifier = "";
            authorized = false;
            isEnabled = true;
            codeChallengeMethod = 0;
            lastResponseText = "";
        }
        
        /// <summary>
        /// True only when the argument equals expectedState and grantState is 0 or 3.
        /// HandleWebRequest calls it with 1 to choose its full parameter-parsing branch.
        /// </summary>
        private bool IsExpectedState(int aa){
            return (aa == expectedState) && ((grantState == 0) || (grantState == 3));
        }
        
        /// <summary>
        /// Null and zero-length strings both count as empty.
        /// </summary>
        private static bool IsEmpty(string aa){
            return (aa == null) || (!(aa.Length > 0));
        }
        
        /// <summary>
        /// Returns false if either side is empty, so two empty strings do not compare equal here.
        /// Otherwise the invariant lower-case forms are compared.
        /// </summary>
        private static bool EqualsIgnoreCase(string aa, string ab){
            if (IsEmpty(aa) || IsEmpty(ab))
                return false;
            
            return aa.ToLower(CultureInfo.InvariantCulture).Equals(ab.ToLower(CultureInfo.InvariantCulture));
        }
        
        /// <summary>
        /// Returns "" when no non-header parameter has the name, so a missing value and an empty
        /// value look the same to callers such as the DeviceUserCode key.
        /// </summary>
        private string GetParameterValue(string aa){
            int ab;
            ab = FindParameter(aa, false);
            if (ab < 0)
                return "";
            
            return ((FormParameter)responseParameters.GetAt(ab)).GetValue();
        }
        
        /// <summary>
        /// Only the search name is lower-cased; stored names are compared exactly as stored.
        /// HandleWebRequest adds names as received, so "User_Code" would not match "user_code". ab
        /// selects header or non-header entries, and the first match's index is returned, or -1 if
        /// there is none.
        /// </summary>
        private int FindParameter(string aa, bool ab){
            aa = aa.ToLower(CultureInfo.InvariantCulture);
            for (int ac = 0; ac < responseParameters.Size(); ac++)
            {
                FormParameter ad;
                ad = (FormParameter)responseParameters.GetAt(ac);
                if ((ad.IsHeader() == ab) && (ad.GetName().Equals(aa)))
                    return ac;
                
            }
            
            return -1;
        }
        
        /// <summary>
        /// Tokens are appended to ac without clearing it first, so callers clear the list before
        /// each reuse.
        /// </summary>
        private void Split(string aa, string ab, StringList ac){
            StringTokenizer ad;
            ad = new StringTokenizer(aa, ab, false);
            while (ad.HasMoreTokens())
                ac.Add(ad.NextToken());
        }
        
        /// <summary>
        /// Returns "" when the path is absent or any lookup throws. Callers therefore test Length
        /// &gt; 0 and never receive null from this method.
        /// </summary>
        private static string ReadJsonValue(JsonStreamParser aa, string ab){
            try
            {
                if (aa.ContainsPath(ab))
                {
                    aa.SelectPathOrThrow(ab);
                    return aa.GetCurrentText();
                }
                
            }
            catch (System.Exception)
            {
            }
            
            return "";
        }
        
        /// <summary>
        /// The stored "RS256" is reported as "RSA-SHA256", compared ignoring case; any other stored
        /// name is returned as-is.
        /// </summary>
        private string GetJwtSignatureAlgorithm(){
            if (EqualsIgnoreCase(this.jwtAlgorithm, "RS256"))
                return "RSA-SHA256";
            
            return this.jwtAlgorithm;
        }
        
        /// <summary>
        /// This is the inverse of the getter. Setting "rsa-sha256" stores "RS256", which then reads
        /// back as "RSA-SHA256". Other names are stored unchanged.
        /// </summary>
        private void SetJwtSignatureAlgorithm(string aa){
            if (EqualsIgnoreCase(aa, "RSA-SHA256"))
            {
                this.jwtAlgorithm = "RS256";
                return;
            }
            
            this.jwtAlgorithm = aa;
        }
        
        /// <summary>
        /// Keeps "resource" as a single entry in the parallel form-variable lists. An existing
        /// value is overwritten in place; otherwise the name and value are appended together so
        /// both lists stay aligned.
        /// </summary>
        private void SetOffice365Resource(string aa){
            int ab;
            ab = formVarNames.IndexOf("resource");
            if (ab > -1)
                formVarValues.Set(ab, aa);
            else
            {
                formVarNames.Add("resource");
                formVarValues.Add(aa);
            }
            
        }
        
        /// <summary>
        /// Returns "" when no "resource" form variable exists.
        /// </summary>
        private string GetOffice365Resource(){
            int aa;
            aa = formVarNames.IndexOf("resource");
            if (aa > -1)
                return formVarValues.Get(aa);
            
            return "";
        }
        
        public void RaiseListEntries(int aa, string ab, string ac, string ad, string ae, string af, string[] ag, string[] ah, long[] ai, long[] aj){
        }
        
        public void RaiseListEntry(int aa, string ab, string ac, string ad, string ae, string af, string ag, string ah, long ai, long aj){
        }
        
        /// <summary>
        /// Session state is cleared first, then post data is emptied, and only then is base action
        /// 4 run.
        /// </summary>
        public override void Reset()
        {
            ResetState();
            SetPostData(ChannelBase.EmptyBytes);
            base.PerformAction(4);
        }
        
        /// <summary>
        /// Sets the session's own interrupted flag, which ResetState clears again, in addition to
        /// the base handling.
        /// </summary>
        public override void MarkInterrupted()
        {
            interrupted = true;
            base.MarkInterrupted();
        }
        
        /// <summary>
        /// Sends the access token to tokenInfoUrl as a query parameter with an empty body, using
        /// action 1. A CngException from the request is held so that a JSON error body can still be
        /// read. Every top-level member of the reply is stored as a lower-cased name with its
        /// value.
        /// </summary>
        public void ProcessPending(){
            CngException qg;
            string wa;
            string wb;
            // The lists are cleared before the request, so a failed call never leaves fields from
            // an earlier validation.
            tokenInfoValues.Clear();
            tokenInfoNames.Clear();
            qg = null;
            try
            {
                SetPostData(ChannelBase.EmptyBytes);
                SetUrl(tokenInfoUrl + "?access_token=" + GetAccessToken());
                PerformAction(1);
            }
            catch (CngException ag)
            {
                qg = ag;
            }
            
            wa = Config.BytesToString(GetTransferredData());
            // The held exception is rethrown unchanged only when the reply carried no data at all.
            if ((qg != null) && IsEmpty(wa))
                throw qg;
            
            wb = "";
            // Trimming first means leading whitespace does not send a JSON reply into the 811
            // branch.
            wa = wa.Trim();
            if (wa.StartsWith("{", System.StringComparison.Ordinal))
            {
                this.jsonParser.Restart();
                this.jsonParser.SetBuildDom(true);
                this.jsonParser.SetAllOptions(true);
                this.jsonParser.WriteText(wa);
                this.jsonParser.SelectPathOrThrow("/");
                // Only direct children of the root node are read. An "error" member's value is
                // remembered in wb as well as being stored.
                for (JsonNode wc = this.jsonParser.RootNode.FirstChild(); wc != null; wc = wc.NextSibling())
                {
                    string wd, we;
                    wd = wc.GetName().ToLower(CultureInfo.InvariantCulture);
                    we = wc.GetValue();
                    if (wd.Equals("error"))
                        wb = we;
                    
                    tokenInfoNames.Add(wd);
                    tokenInfoValues.Add(we);
                }
                
            }
            else
                throw new CngException(811, "Unexpected response: " + wa);
            
            // If the request had failed, a new exception is thrown with the original code and a
            // message equal to the "error" value, or empty if the reply had none. A non-JSON reply
            // has already thrown 811 with the reply text, whether or not the request failed.
            if (qg != null)
                throw new CngException(qg.GetCode(), wb);
            
        }
        
        /// <summary>
        /// Each branch matches one key. A get returns the value as a string, while a set stores the
        /// converted value and falls through to the final return "". DeviceUserCode, AccessTokenExp
        /// and the Microsoft365AdminConsent keys are get-only; a set on them fails the &amp;&amp;
        /// and is passed on to the base class. ValidateToken runs ProcessPending for both get and
        /// set.
        /// </summary>
        protected internal override string GetOrSetConfig(ConfigItem aa){
            if (aa.Matches("AuthorizationURL"))
            {
                if (aa.IsGet())
                    return authorizationUrl;
                
                authorizationUrl = aa.GetString();
                // authorizationUrlEmpty is kept in step with authorizationUrl both here and in
                // ResetState.
                authorizationUrlEmpty = IsEmpty(authorizationUrl);
            }
            else
                if (aa.Matches("WebServerHost"))
            {
                if (aa.IsGet())
                    return webServerHost;
                
                webServerHost = aa.GetString();
            }
            else
                if (aa.Matches("ReUseWebServer"))
            {
                // Concatenating a bool with "" gives "True" or "False".
                if (aa.IsGet())
                    return this.reuseWebServer + "";
                
                this.reuseWebServer = aa.GetBool();
            }
            else
                if (aa.Matches("AuthorizationTokenType"))
            {
                if (aa.IsGet())
                    return GetTokenType();
                
                SetTokenType(aa.GetString());
            }
            else
                if (aa.Matches("WebServerResponse"))
            {
                if (aa.IsGet())
                    return GetResponseState();
                
                SetWebServerResponse(aa.GetString());
            }
            else
                if (aa.Matches("WebServerFailedResponse"))
            {
                if (aa.IsGet())
                    return GetWebServerFailedResponse();
                
                Head(aa.GetString());
            }
            else
                if (aa.Matches("PollingInterval"))
            {
                if (aa.IsGet())
                    return "" + pollingInterval;
                
                pollingInterval = aa.GetInt();
            }
            else
                if (aa.Matches("BrowserResponseTimeout"))
            {
                if (aa.IsGet())
                    return "" + browserResponseTimeout;
                
                browserResponseTimeout = aa.GetInt();
            }
            else
                if (aa.Matches("DeviceUserCode") && aa.IsGet())
                return GetParameterValue("user_code");
            else
                if (aa.Matches("TokenInfoURL"))
            {
                if (aa.IsGet())
                    return tokenInfoUrl + "";
                
                tokenInfoUrl = aa.GetRawString();
            }
            else
                if (aa.Matches("ValidateToken"))
                ProcessPending();
            else
                if (aa.Matches("TokenInfoFieldCount"))
            {
                // Only get is handled; a set on the count is ignored and returns "".
                if (aa.IsGet())
                    return "" + tokenInfoNames.Size();
                
            }
            else
                if (aa.Matches("TokenInfoFieldName"))
            {
                // The item's index selects the entry. These lists are filled by ProcessPending,
                // which the ValidateToken key triggers.
                if (aa.IsGet())
                    return "" + tokenInfoNames.GetAt(aa.GetIndex());
                
            }
            else
                if (aa.Matches("TokenInfoFieldValue"))
            {
                if (aa.IsGet())
                    return "" + tokenInfoValues.GetAt(aa.GetIndex());
                
            }
            else
                if (aa.Matches("JWTCertStoreType"))
            {
                if (aa.IsGet())
                    return "" + jwtCertStoreType;
                
                jwtCertStoreType = aa.GetInt();
            }
            else
                if (aa.Matches("JWTCertStore"))
            {
                if (aa.IsGet())
                    return jwtCertStore;
                
                jwtCertStore = aa.GetString();
            }
            else
                if (aa.Matches("JWTCertStorePassword"))
            {
                if (aa.IsGet())
                    return this.jwtCertStorePassword;
                
                this.jwtCertStorePassword = aa.GetString();
            }
            else
                if (aa.Matches("JWTCertSubject"))
            {
                if (aa.IsGet())
                    return jwtCertSubject;
                
                jwtCertSubject = aa.GetString();
            }
            else
                if (aa.Matches("JWTIssuer"))
            {
                if (aa.IsGet())
                    return jwtIssuer;
                
                jwtIssuer = aa.GetString();
            }
            else
                if (aa.Matches("JWTAudience"))
            {
                if (aa.IsGet())
                    return jwtAudience;
                
                jwtAudience = aa.GetString();
            }
            else
                if (aa.Matches("JWTSubject"))
            {
                if (aa.IsGet())
                    return jwtSubject;
                
                jwtSubject = aa.GetString();
            }
            else
                if (aa.Matches("JWTSignatureAlgorithm"))
            {
                if (aa.IsGet())
                    return GetJwtSignatureAlgorithm();
                
                SetJwtSignatureAlgorithm(aa.GetString());
            }
            else
                if (aa.Matches("JWTValidityTime"))
            {
                if (aa.IsGet())
                    return "" + jwtValidityTime;
                
                jwtValidityTime = aa.GetInt();
            }
            else
                if (aa.Matches(""))
            {
                if (aa.IsGet())
                    return GetPrivateKey();
                
                SetPrivateKey(aa.GetString());
            }
            else
                if (aa.Matches("JWTServiceProvider"))
            {
                if (aa.IsGet())
                    return "" + jwtServiceProvider;
                
                jwtServiceProvider = aa.GetInt();
            }
            else
                if (aa.Matches("FormVarCount"))
            {
                // Setting the count resizes the name and value lists to the same size so they stay
                // paired. Entries are then filled by index through FormVarName and FormVarValue.
                if (aa.IsGet())
                    return "" + formVarNames.Count();
                
                int wd;
                wd = aa.GetInt();
                formVarNames.SetCount(wd);
                formVarValues.SetCount(wd);
            }
            else
                if (aa.Matches("FormVarValue"))
            {
                int wd;
                wd = aa.GetIndex();
                // An index at or beyond the count returns "" for a get, and a set at such an index
                // is ignored.
                if (wd >= formVarValues.Count())
                    return "";
                
                if (aa.IsGet())
                    return formVarValues.Get(wd);
                
                formVarValues.Set(wd, aa.GetString());
                return "";
            }
            else
                if (aa.Matches("FormVarName"))
            {
                int wd;
                wd = aa.GetIndex();
                if (wd >= formVarNames.Count())
                    return "";
                
                if (aa.IsGet())
                    return formVarNames.Get(wd);
                
                formVarNames.Set(wd, aa.GetString());
                return "";
            }
            else
                if (aa.Matches("Office365Resource"))
            {
                // The resource is kept as the "resource" form variable, so it also appears in
                // FormVarCount, FormVarName and FormVarValue.
                if (aa.IsGet())
                    return GetOffice365Resource();
                
                SetOffice365Resource(aa.GetString());
                return "";
            }
            else
                if (aa.Matches("Office365ServiceCapability"))
            {
                if (aa.IsGet())
                    return office365ServiceCapability;
                
                office365ServiceCapability = aa.GetString();
                return "";
            }
            else
                if (aa.Matches("Office365ServiceAPIVersion"))
            {
                if (aa.IsGet())
                    return office365ServiceApiVersion;
                
                office365ServiceApiVersion = aa.GetString();
                return "";
            }
            else
                if (aa.Matches("Office365ServiceEndpoint"))
            {
                if (aa.IsGet())
                    return office365ServiceEndpoint;
                
                return "";
            }
            else
                if (aa.Matches("IncludeEmptyRedirectURI"))
            {
                if (aa.IsGet())
                {
                    if (!includeEmptyRedirectUri)
                        return "False";
                    
                    return "True";
                }
                
                includeEmptyRedirectUri = aa.GetBool();
            }
            else
                if (aa.Matches("AccessTokenExp") && aa.IsGet())
                return "" + GetExpiresIn();
            else
                if (aa.Matches("AuthMethod"))
            {
                if (aa.IsGet())
                    return "" + authMethod;
                
                authMethod = aa.GetInt();
            }
            else
                if (aa.Matches("CodeChallengeMethod"))
            {
                if (aa.IsGet())
                    return "" + codeChallengeMethod;
                
                codeChallengeMethod = aa.GetInt();
            }
            else
                if (aa.Matches("DeviceGrantType"))
            {
                if (aa.IsGet())
                    return deviceGrantType;
                
                deviceGrantType = aa.GetString();
            }
            else
                if (aa.Matches("CreateNoWindow"))
            {
                if (aa.IsGet())
                    return createNoWindow + "";
                
                createNoWindow = aa.GetBool();
            }
            else
                if (aa.Matches("Microsoft365AdminConsentTenant") && aa.IsGet())
                return microsoft365AdminConsentTenant;
            else
                if (aa.Matches("Microsoft365AdminConsentError") && aa.IsGet())
                return microsoft365AdminConsentError;
            else
                if (aa.Matches("Microsoft365AdminConsentErrorDesc") && aa.IsGet())
                return microsoft365AdminConsentErrorDesc;
            else
                if (aa.Matches("Username") || aa.Matches("PasswordGrantUsername"))
            {
                // Both key names read and write the same username field.
                if (aa.IsGet())
                    return username;
                
                username = aa.GetRawString();
            }
            else
                return base.GetOrSetConfig(aa);
            
            return "";
        }
        
        /// <summary>
        /// After the base call, whether it returns or throws, the worker thread drains redirect
        /// requests queued by other threads. This lets those threads, blocked in
        /// WaitForPendingResponses, return.
        /// </summary>
        internal override void Execute(int aa){
            try
            {
                base.Execute(aa);
            }
            finally
            {
                if ((ArrayUtility.CurrentThread() == workerThread) && (!pendingResponses.IsEmpty()))
                    pendingResponses.ProcessAll();
                
            }
        
        
        }
        
        /// <summary>
        /// Holds SyncRoot and wakes any waiters. It then waits with a timeout of 20 again and again
        /// until pendingResponses is empty, and pulses once more on the way out so other waiters
        /// re-check.
        /// </summary>
        private void WaitForPendingResponses(){
            lock (((ChannelBase)this).SyncRoot)
            {
                ArrayUtility.PulseAll(((ChannelBase)this).SyncRoot);
                while (!pendingResponses.IsEmpty())
                    ArrayUtility.Wait(((ChannelBase)this).SyncRoot, 20);
                
                ArrayUtility.PulseAll(((ChannelBase)this).SyncRoot);
            }
        
        
        }
        
        /// <summary>
        /// aa identifies the connection and ab is the request target. A call from a non-worker
        /// thread, while a worker thread is set, is queued and blocks. The target is split at the
        /// first "?" only when that "?" is not its first character. For example,
        /// "/?code=abc&amp;state=x" gives path "/" and query "code=abc&amp;state=x".
        /// </summary>
        internal void HandleWebRequest(string aa, string ab){
            if ((workerThread != null) && (ArrayUtility.CurrentThread() != workerThread))
            {
                pendingResponses.Enqueue(aa, ab);
                WaitForPendingResponses();
                return;
            }
            
            string ac, ad;
            int ae;
            bool af;
            StringList ag;
            ac = ab;
            ad = "";
            ae = ab.IndexOf("?", System.StringComparison.Ordinal);
            if (ae > 0)
            {
                ac = ByteUtility.Substring(ab, 0, ae);
                ad = ByteUtility.Substring(ab, ae + 1);
            }
            
            af = false;
            ag = new StringList();
            Split(ad, "&", ag);
            // In grantState 6 only tenant, admin_consent, error and error_description are read.
            // Success (af) is true only when admin_consent equals "true" ignoring case. Pieces
            // that do not split into exactly two parts, such as "flag" or "a=b=c", are skipped.
            if (grantState == 6)
            {
                StringList ah;
                ah = new StringList();
                for (int ai = 0; ai < ag.Count(); ai++)
                {
                    ah.Clear();
                    Split(ag.Get(ai), "=", ah);
                    if (ah.Count() == 2)
                    {
                        ah.Set(1, ByteUtility.Decode(3, ah.Get(1)));
                        string aj;
                        aj = ah.Get(0).ToLower(CultureInfo.InvariantCulture);
                        if (aj.Equals("tenant"))
                            microsoft365AdminConsentTenant = ah.Get(1);
                        else
                            if (aj.Equals("admin_consent"))
                        {
                            af = ByteUtility.EqualsIgnoreCase(ah.Get(1), "true");
                            microsoft365AdminConsentGranted = af;
                        }
                        else
                            if (aj.Equals("error"))
                            microsoft365AdminConsentError = ah.Get(1);
                        else
                            if (aj.Equals("error_description"))
                            microsoft365AdminConsentErrorDesc = ah.Get(1);
                        
                    }
                    
                }
                
            }
            else
                if (IsExpectedState(1))
            {
                StringList ak;
                // Once authorized is set, any path other than the fragment-resolver path is
                // answered with a page whose script sends the URL fragment back as a query. The
                // method then returns without stopping the server. The follow-up request to the
                // resolver path is rewritten to "/", so it is parsed below and treated as the
                // root.
                if (IsAuthorized())
                {
                    if (!ac.Equals("/nsoftwareURLFragmentResolver"))
                    {
                        string al;
                        // The script takes the text after "#" and requests it with GET from the
                        // same host and port, choosing the scheme from webServer.IsSecure.
                        al = "<!DOCTYPE html>\n<html lang=\"en\">\n    <HEAD>\n      <script>\n          window.onload = function(e) {\n              var url = window.location.href\n              var pos = url.indexOf('#')\n              var para = url.substring(pos + 1)\n              var getUrl = '" + (webServer.IsSecure() ? "https://" : "http://") + webServer.GetHost() + ":" + webServer.GetPort() + "/nsoftwareURLFragmentResolver?' + para\n              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n              http.open('GET', getUrl, true);\n              http.send(null);\n          }\n      </script>\n    </HEAD>\n    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n</HTML>";
                        string am;
                        am = "HTTP/1.1 200 OK\r\nContent-Length: " + al.Length + "\r\nContent-Type: text/html\r\n";
                        am = am + "\r\n" + al;
                        webServer.Send(aa, ByteUtility.ToBytes(am));
                        return;
                    }
                    
                    ac = "/";
                }
                
                ak = new StringList();
                for (int ai = 0; ai < ag.Count(); ai++)
                {
                    ak.Clear();
                    Split(ag.Get(ai), "=", ak);
                    if (ak.Count() == 2)
                    {
                        ak.Set(1, ByteUtility.Decode(3, ak.Get(1)));
                        // Every complete pair is added to responseParameters with its name as
                        // received, so GetParameterValue can find values such as user_code later.
                        // Only access_token sets af, so a reply carrying just a code in this
                        // branch is answered with webServerFailedResponse.
                        responseParameters.Add(new FormParameter(ak.Get(0), ak.Get(1), false));
                        string an;
                        an = ak.Get(0).ToLower(CultureInfo.InvariantCulture);
                        if (an.Equals("access_token"))
                        {
                            Post(ak.Get(1));
                            af = true;
                        }
                        else
                            if (an.Equals("refresh_token"))
                            SetRefreshToken(ak.Get(1));
                        else
                            if (an.Equals("token_type"))
                            SetTokenType(ak.Get(1));
                        else
                            if (an.Equals("expires_in"))
                            SetExpiresIn(ak.Get(1));
                        else
                            if (an.Equals("code"))
                            SetAuthorizationCode(ak.Get(1));
                        
                    }
                    
                }
                
            }
            else
            {
                // Other states look only for the first pair named "code", ignoring case. Its value
                // is decoded and stored, success is marked and the search stops; every other
                // parameter is ignored.
                StringList ao;
                ao = new StringList();
                for (int ai = 0; ai < ag.Count(); ai++)
                {
                    ao.Clear();
                    Split(ag.Get(ai), "=", ao);
                    if ((ao.Count() == 2) && EqualsIgnoreCase(ao.Get(0), "code"))
                    {
                        authorizationCode = ByteUtility.Decode(3, ao.Get(1));
                        af = true;
                        break;
                        
                    }
                    
                }
                
            }
            
            bool ap;
            string[] aq;
            string[] ar;
            string @as;
            ap = false;
            // A path other than "/" is given 404 defaults and leaves the server running. The root
            // path is given a 200 default with the success or failure body.
            if ((ac != null) && (!ac.Equals("/")))
                ap = true;
            
            aq = new string[]{"Content-Type: text/html\r\n"};
            ar = new string[]{(af ? webServerResponse : webServerFailedResponse)};
            if (ap)
            {
                aq[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
                ar[0] = "Not Found";
            }
            
            // The event handler may overwrite element 0 of either array. The header is then
            // normalised: a 200 status line is added if missing, a trailing CRLF is ensured and
            // Content-Length is appended if absent. For example, "Content-Type: text/html\r\n"
            // with body "OK" becomes "HTTP/1.1 200 OK\r\nContent-Type:
            // text/html\r\nContent-Length: 2\r\n\r\nOK".
            RaiseWebServerRequest(ac, ad, aq, ar);
            @as = aq[0];
            if (!@as.StartsWith("HTTP/", System.StringComparison.Ordinal))
                @as = "HTTP/1.1 200 OK\r\n" + @as;
            
            if (!@as.EndsWith("\r\n", System.StringComparison.Ordinal))
                @as = @as + "\r\n";
            
            if (@as.IndexOf("Content-Length", System.StringComparison.Ordinal) < 0)
                @as = @as + "Content-Length: " + ar[0].Length + "\r\n";
            
            @as = @as + "\r\n" + ar[0];
            webServer.Send(aa, ByteUtility.ToUtf8Bytes(@as));
            // The connection is closed after every reply, but the server is deactivated and
            // stopped only after the root path has been answered.
            webServer.Close(aa);
            if (!ap)
            {
                webServer.SetActive(false);
                webServer.Stop();
            }
            
        }
        
        /// <summary>
        /// Arrays are passed so the handler can replace the header and body in place;
        /// HandleWebRequest reads element 0 back afterwards.
        /// </summary>
        public void RaiseWebServerRequest(string aa, string ab, string[] ac, string[] ad){
            if (eventHandler != null)
                eventHandler.OnWebServerRequest(aa, ab, ac, ad);
            
        }
        
        public void RaiseFormFields(string[] aa, string[] ab){
            if (eventHandler != null)
                eventHandler.OnFormFields(aa, ab);
            
        }
        
        public override void RaiseStatus(int aa, string ab)
        {
            if (eventHandler != null)
                eventHandler.OnStatus(aa, ab);
            
        }
        
        public override void RaiseHeaderReceived(string aa, int ab, string ac, string ad)
        {
            if (eventHandler != null)
                eventHandler.OnHeaderReceived(aa, ab, ac);
            
        }
        
        public override void RaiseRedirect(string aa, bool[] ab)
        {
            if (eventHandler != null)
            {
                eventHandler.OnRedirect(aa, ab);
            }
            
        }
        
        /// <summary>
        /// Base handling runs before the event handler is notified.
        /// </summary>
        public override void RaiseMessage(int aa, string ab)
        {
            base.RaiseMessage(aa, ab);
            if (eventHandler != null)
                eventHandler.OnMessage(aa, ab);
            
        }
        
        public override void RaiseHeader(string aa, string ab)
        {
            if (eventHandler != null)
                eventHandler.OnHeader(aa, ab);
            
        }
        
        public override void NotifyCookie(string aa, string ab, string ac, string ad, string ae, bool af)
        {
            if (eventHandler != null)
                eventHandler.OnSetCookie(aa, ab, ac, ad, ae, af);
            
        }
        
        /// <summary>
        /// Start, data and end transfer events are forwarded only when the first argument is 1.
        /// </summary>
        public override void RaiseStartTransfer(int aa)
        {
            if ((aa == 1) && (eventHandler != null))
                eventHandler.OnStartTransfer(aa);
            
        }
        
        public override void RaiseTransferData(int aa, long ab, int ac, byte[] ad)
        {
            if ((aa == 1) && (eventHandler != null))
                eventHandler.OnTransfer(aa, ab, ac, ad);
            
        }
        
        public override void RaiseEndTransfer(int aa)
        {
            if ((aa == 1) && (eventHandler != null))
                eventHandler.OnEndTransfer(aa);
            
        }
        
        public override void RaiseError(int aa, string ab)
        {
            if (eventHandler != null)
                eventHandler.OnError(aa, ab);
            
        }
        
        public override void RaiseStatusLine(string aa, int ab, string ac)
        {
            if (eventHandler != null)
            {
                eventHandler.OnStatusLine(aa, ab, ac);
            }
            
        }
        
        public override void RaiseLog(int aa, string ab, string ac)
        {
            if (eventHandler != null)
                eventHandler.OnLog(aa, ab, ac);
            
        }
    }
}

namespace SqlFunctions
{
    internal sealed partial class LoopbackRequestHandler : LoopbackServerBase
    {
        /// <summary>
        /// While inactive, OnDataReceived drops all incoming data. HandleWebRequest clears the flag
        /// before stopping the server.
        /// </summary>
        public void SetActive(bool aa){
            isActive = aa;
        }
        
        /// <summary>
        /// Chunks accumulate in requestBuffer across calls, and zero-length chunks return early.
        /// The buffer is examined only when ac is true. For a GET, Retain gets offset 4, just past
        /// "GET ", and the position of the last space, and the remaining text is passed on as the
        /// request target. Any other method is dropped, and the buffer is cleared in both cases.
        /// </summary>
        protected internal override void OnDataReceived(string aa, byte[] ab, bool ac){
            if (isActive)
            {
                if (ab.Length == 0)
                    return;
                
                this.requestBuffer.Append(ab);
                if (!ac)
                    return;
                
                if (this.requestBuffer.StartsWith("GET "))
                {
                    this.requestBuffer.Retain(4, this.requestBuffer.LastIndexOf(" "));
                    session.HandleWebRequest(aa, this.requestBuffer.GetText());
                }
                
                this.requestBuffer.Clear();
            }
            
            
        }
        
        protected internal override bool AcceptsConnections(){
            return true;
        }
        
        /// <summary>
        /// Every connection request is accepted by setting the out flag to true.
        /// </summary>
        protected internal override void OnConnectionRequest(string aa, int ab, bool[] ac)
        {
            ac[0] = true;
        }
    }
}

/*
 * Gets OAuth 2.0 access tokens for a client and returns them as a Bearer authorization header,
 * covering authorization-code, implicit, password, client-credentials, device, JWT-assertion and
 * admin-consent flows. GetAuthorizationHeader chooses a flow from authorizationMode and grantType.
 * The browser flows build the authorization URL, launch a browser and wait on an embedded local
 * web server whose requests arrive in HandleRedirect. The other flows send form bodies through
 * Internal_Post_Request, which parses the JSON reply into responseParams and the token fields.
 * GetOAuthToken adds an in-memory token cache that can be mirrored to a locked file,
 * ProcessSetting reads and writes settings by name, and events go to an optional IAuthEventSink
 * owner.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
namespace OAuthClient {
	internal partial class OAuthAuthorizer : ClientBase {
		/// <summary>
		/// Set only when the owner given to the constructor implements IAuthEventSink. Every Notify
		/// override and both browser hooks check it for null, so without a sink those events are
		/// dropped.
		/// </summary>
		private IAuthEventSink eventSink;
		private string accessToken; // Access_Token
		private string authorizationCode; // Authorization_Code
		private string scope; // Scope
		private string authorizationUrl; // Authorization_URL
		private string clientId; // Client_ID
		/// <summary>
		/// Picks the family of flows in GetAuthorizationHeader: 0 and 3 dispatch on grantType (3
		/// launches no browser unless the prompt hook supplies a command), 1 needs an authorization
		/// code set beforehand, 2 is device polling and 4 is the JWT assertion flow. Any other
		/// value runs no flow.
		/// </summary>
		private int authorizationMode;
		private string clientSecret; // Client_Secret
		private string refreshToken; // Refresh_Token
		private string redirectUri; // Return_URL
		private string serverAuthUrl;
		private string serverTokenUrl;
		private LocalWebServer webServer; // Web_Server
		private ResponseWaiter responseWaiter;
		/// <summary>
		/// Shared parser for token, discovery and token-info replies. Each use calls k(), i(true)
		/// and a(true) before loading new text, so its cursor is only meaningful until the next
		/// request.
		/// </summary>
		private X12Lexer responseXml; // Internal Response XML
		/// <summary>
		/// Holds the payload of the last access token that decoded as a JWT, for the JWTX*
		/// settings. A token whose payload fails to decode leaves the previous content in place.
		/// </summary>
		private X12Lexer jwtXml; // ID Token XML
		private int tokenType; // token_type  0 = bearer 1 = MAC
		/// <summary>
		/// 0 means no limit, because the wait loops compute timeoutDeadline only when this is
		/// positive.
		/// </summary>
		private int browserResponseTimeout; // BrowserResponseTimeout
		/// <summary>
		/// Computed when waiting begins as BufferCopier.Y() plus browserResponseTimeout times brg,
		/// and compared with BufferCopier.Y() on each pass of the wait loop.
		/// </summary>
		private long timeoutDeadline; // Timeout
		/// <summary>
		/// Set by CancelAuthorization and cleared at the start of GetAuthorizationHeader. The
		/// browser wait loops, WaitInterval and device polling all test it on every pass.
		/// </summary>
		private bool canceled; // fCanceled
		/// <summary>
		/// Flow used in authorization modes 0 and 3: 0 authorization code, 1 implicit, 2 password,
		/// 3 client credentials, 4 admin consent. SetGrantType maps anything outside 0..4 to 0.
		/// </summary>
		private int grantType; // OAuth_Grant_Type
		private string jwtAssertion; // JWT_signature
		private int jwtCertStoreType; // JWT_Certlist_Type
		/// <summary>
		/// 0 sends the signed JWT as the assertion of the jwt-bearer grant. 1 sends it as a client
		/// assertion with client credentials, adds an x5t header and lets iss and sub default to
		/// clientId.
		/// </summary>
		private int jwtServiceProvider; // ServiceProvider
		private bool adminConsentGranted;
		private bool reservedFlag;
		/// <summary>
		/// 1 hands clientId and clientSecret to Kz and RQ instead of putting them in the code or
		/// refresh request body. Any other value puts them in the body.
		/// </summary>
		private int authMethod; // auth_method
		/// <summary>
		/// 0 disables PKCE, 1 sends the verifier itself as the challenge, and 2 sends its SHA-256
		/// form together with code_challenge_method S256.
		/// </summary>
		private int codeChallengeMethod; // PKCE
		private bool tokenCached;
		private bool includeClientCredsInBody; // OAuth_IncludeClientCredsInBody
		/// <summary>
		/// When true, the next browser flow rebuilds authorizationUrl. A non-empty AuthorizationURL
		/// setting clears it so that one URL is used once, after which the flows set it back to
		/// true.
		/// </summary>
		private bool resetAuthorizationUrl = true; // fResetURL
		private string username = ""; // OAuthPasswordGrantUsername
		/// <summary>
		/// Shared list of name/value pairs. BuildAuthorizationUrl adds query parameters through the
		/// two-argument FormParam constructor, while Internal_Post_Request and HandleRedirect clear
		/// it and refill it with reply fields created with false as third argument.
		/// FindResponseParam tells the two kinds apart.
		/// </summary>
		private DirEntryList responseParams = new DirEntryList(); // Response_Token_Param_List
		private bool reuseWebServer = true; // ReuseWebServer
		private bool allowLaunchBrowser = true; // AllowLaunchBrowser
		private string webServerHost = "localhost"; // Web_Server_Host
		private string webServerResponse = ""; // Web_Server_Response
		private string webServerFailedResponse = ""; // Web_Server_Failed_Response
		/// <summary>
		/// Seconds-free wait unit passed to WaitInterval between device token polls; the interval
		/// field of the device authorization reply replaces it.
		/// </summary>
		private int pollingInterval = 5; // Polling_Interval
		/// <summary>
		/// Filled from expires_in. During device polling it is also the remaining budget and drops
		/// by pollingInterval on each poll, so the default 1000 with interval 5 allows 200 polls.
		/// </summary>
		private int accessTokenExpiry = 1000;
		private string state = ""; // Nonce
		private string responseType = ""; // Response_Type
		private string tokenInfoUrl = ""; // Token_Info_URI
		/// <summary>
		/// Filled together by ValidateTokenInfo with the next list, so index n in one matches index
		/// n in the other.
		/// </summary>
		private DirEntryList tokenInfoFieldNames = new DirEntryList(); // Token_Info_Field_Names
		private DirEntryList tokenInfoFieldValues = new DirEntryList(); // Token_Info_Field_Values
		private string jwtPayload = ""; // JWT_Payload
		private string jwtCertStore = ""; // JWT_Certlist_String
		private string jwtCertStorePassword = ""; // JWT_Certlist_Password
		private string jwtCertSubject = "*"; // JWT_Cert_Subject
		private string jwtSubject = ""; // JWT_Subject_Email
		private string jwtIssuer = ""; // JWT_Issuer
		private string jwtAudience = ""; // JWT_Audience_URL
		private string jwtSignatureAlgorithm = ""; // JWT_signatureAlgorithm
		private int jwtValidityTime = 3600; // JWT_validityTime
		private string serviceAccountKey = ""; // OAuth_Public_Key
		/// <summary>
		/// Extra form parameters appended to token requests. Names and values are kept at matching
		/// indexes, and a name equal to grant_type replaces the built-in grant_type.
		/// </summary>
		private PathSegments formVarNames = new PathSegments(); //OAuth arbitrary form params
		private PathSegments formVarValues = new PathSegments();
		private string office365ServiceCapability = "";
		private string office365ServiceApiVersion = "";
		private string office365ServiceEndpoint = "";
		private string adminConsentTenant = "";
		private string adminConsentError = "";
		private string adminConsentErrorDescription = "";
		/// <summary>
		/// When true, the code exchange sends redirect_uri even if it is empty.
		/// </summary>
		private bool includeEmptyRedirectUri = true; // includeEmptyRedirectURI
		private bool accessTokenRequired = true;
		private string pkceVerifier = ""; // PKCEVerifier
		/// <summary>
		/// Empty keeps the token cache in memory only; otherwise Sync_File writes to and
		/// Read_Token_From_Cache reads from this path.
		/// </summary>
		private string tokenCacheFile = ""; // PersistedTokenPath
		/// <summary>
		/// Parallel cache: key n (built by Make_Token_Cache_Settings) owns cachedTokenValues
		/// entries 4n to 4n+3, holding access token, refresh token, timestamp and expires-in as
		/// strings. For key 1 these are entries 4, 5, 6 and 7.
		/// </summary>
		private IList<string> cachedTokenKeys = new List<string>();
		private IList<string> cachedTokenValues = new List<string>();
		private string deviceGrantType = "http://oauth.net/grant_type/device/1.0"; // DeviceGrantType
		/// <summary>
		/// When true, GetAuthorizationHeader puts the token through StringUtil.i(3, ...) before
		/// adding the Bearer prefix.
		/// </summary>
		private bool encodeBearerToken = true; // EncodeBearerToken
		/// <summary>
		/// Passed to the process start info when LaunchBrowser waits for the browser command.
		/// </summary>
		private bool createNoWindow = true; // CreateNoWindow
		// Business descriptive strings displayed in local browser
		private string successHeading = "";
		private string successMessage = "";
		private string failureHeading = "";
		private string failureMessage = "";
		private string helpUrl = "";
		private string licenseUrl = "";
		private string productUrl = "";
		private string companyUrl = "";
		private string productImage = "";
		private string companyImage = "";
		/// <summary>
		/// The default success and failure pages are built here, before any Response* setting can
		/// apply, so they have no links or images; changing those settings empties the stored pages
		/// and HandleRedirect rebuilds them when needed. ResetFields runs last and leaves the
		/// pages, web server settings and client credentials as they are.
		/// </summary>
		public OAuthAuthorizer(object owner, object context) : base(owner, context) {
			if (owner is IAuthEventSink) {
				eventSink = (IAuthEventSink)owner;
			}
			webServer = new LocalWebServer(this, context);
			responseWaiter = new ResponseWaiter(this, context);
			this.responseXml = new X12Lexer(this, context);
			jwtXml = new X12Lexer(this, context);
			xh(1);

			successHeading = "Authorization Successful";
			successMessage = "Access to your account was successfully authorized. You may now close this window.";
			failureHeading = "Authorization Failed";
			failureMessage = "Access to your account could not be authorized. Please check your user and connection details and try again.";
			webServerResponse = CreateDefaultHTMLResponseBody(successHeading, successMessage);
			webServerFailedResponse = CreateDefaultHTMLResponseBody(failureHeading, failureMessage);
			ResetFields();
		}
		public string GetAccessToken() {
			return accessToken;
		}
		public void SetAccessToken(string value) {
			accessToken = value;
		}
		public int GetAccessTokenExpiry() {
			return GetAccessTokenExpiryValue();
		}
		public string GetAuthorizationCode() {
			return authorizationCode;
		}
		public void SetAuthorizationCode(string value) {
			authorizationCode = value;
		}
		public string GetScope() {
			return scope;
		}
		public void SetScope(string value) {
			scope = value;
		}
		public string GetClientId() {
			return clientId;
		}
		public void SetClientId(string value) {
			clientId = value;
		}
		public int GetAuthorizationMode() {
			return authorizationMode;
		}
		public void SetAuthorizationMode(int value) {
			authorizationMode = value;
		}
		/// <summary>
		/// Filled by GenerateChallenge while BuildAuthorizationUrl runs and sent as code_verifier
		/// in the code exchange, so a value set here is replaced whenever a URL with PKCE is built
		/// afterwards.
		/// </summary>
		public string GetPkceVerifier() {
			return pkceVerifier;
		}
		public void SetPkceVerifier(string value) {
			pkceVerifier = value;
		}
		public string GetClientSecret() {
			return clientSecret;
		}
		public void SetClientSecret(string value) {
			clientSecret = value;
		}
		public virtual int GetGrantType() {
			return grantType;
		}
		/// <summary>
		/// Out-of-range values fall back to 0. For example 7 is stored as 0, and
		/// GetAuthorizationHeader then runs the authorization-code flow.
		/// </summary>
		public virtual void SetGrantType(int value) {
			grantType = value;
			if (grantType < 0 || grantType > 4) {
				grantType = 0;
			}
		}
		/// <summary>
		/// Returns the live list, so callers see it change with each request and redirect.
		/// </summary>
		public DirEntryList GetResponseParams() {
			return responseParams;
		}
		public string GetRefreshToken() {
			return refreshToken;
		}
		public void SetRefreshToken(string value) {
			refreshToken = value;
		}
		/// <summary>
		/// When empty, the browser flows start the local web server and fill this in from its
		/// scheme, host and port.
		/// </summary>
		public string GetRedirectUri() {
			return redirectUri;
		}
		public void SetRedirectUri(string value) {
			redirectUri = value;
		}
		public string GetServerAuthUrl() {
			return serverAuthUrl;
		}
		public void SetServerAuthUrl(string value) {
			serverAuthUrl = value;
		}
		public string GetServerTokenUrl() {
			return serverTokenUrl;
		}
		public void SetServerTokenUrl(string value) {
			serverTokenUrl = value;
		}
		/// <summary>
		/// Compared after lowercasing, so BEARER and Bearer both give 0. Any value other than
		/// bearer or mac leaves tokenType unchanged, and a null value throws on the ToLower call.
		/// </summary>
		public void SetTokenType(string value) {
			value = value.ToLower(CultureInfo.InvariantCulture);
			if (value.Equals("bearer")) {
				tokenType = 0;
				return;
			}
			if (value.Equals("mac")) {
				tokenType = 1;
			}
		}
		public string GetTokenTypeName() {
			switch (tokenType) {
			case 0:
				return "Bearer";
			case 1:
				return "MAC";
			default:
				return "Unknown";
			}
		}
		public int GetAccessTokenExpiryValue() {
			return accessTokenExpiry;
		}
		/// <summary>
		/// Empty or null text keeps the previous expiry; any other text is converted through E.
		/// </summary>
		private void Set_Access_Token_Expiry(string value) {
			if (!IsEmpty(value)) {
				accessTokenExpiry = ((ConfigBase)this).E(value);
			}
		}
		public string GetServiceAccountKey() {
			return serviceAccountKey;
		}
		/// <summary>
		/// Takes either the service-account JSON itself or a path to it: when f.q() holds for the
		/// value, the bytes read there replace it. Each recognised field then overwrites a setting:
		/// private_key becomes the JWT certificate store with type 7, empty password and subject
		/// '*'; client_email the issuer; client_id the client ID; token_uri both token URL and JWT
		/// audience; auth_uri the authorization URL. Absent fields leave settings alone, and any
		/// exception ends the method quietly, with serviceAccountKey and the fields already applied
		/// kept.
		/// </summary>
		public void SetServiceAccountKey(string value) {
			serviceAccountKey = value;
			string val = value;
			FileReaderStream strm = null;
			try {
				FileInfoPath f = new FileInfoPath(val);
				if (f.q()) {
					strm = new FileReaderStream(f);
					byte[] buffer = new byte[strm.vz()];
					strm.mT(buffer, 0, buffer.Length);
					val = StringUtil.bu(buffer);
				}
				// A separate parser is used, so the cursors of responseXml and jwtXml are left
				// where they were.
				X12Lexer JWT_CertDetails = new X12Lexer(null, new object());
				JWT_CertDetails.i(true);
				JWT_CertDetails.a(true);
				JWT_CertDetails.yP(val);
				string JWT_Pfx = Get_XPath_Value(JWT_CertDetails, "/json/private_key");
				if (JWT_Pfx.Length > 0) {
					jwtCertStore = JWT_Pfx;
					jwtCertStoreType = 7;
					jwtCertStorePassword = "";
					jwtCertSubject = "*";
				}
				string JWT_ClientEmail = Get_XPath_Value(JWT_CertDetails, "/json/client_email");
				if (JWT_ClientEmail.Length > 0) {
					jwtIssuer = JWT_ClientEmail;
				}
				string JWT_ClientID = Get_XPath_Value(JWT_CertDetails, "/json/client_id");
				if (JWT_ClientID.Length > 0) {
					clientId = JWT_ClientID;
				}
				string JWT_TokenURI = Get_XPath_Value(JWT_CertDetails, "/json/token_uri");
				if (JWT_TokenURI.Length > 0) {
					serverTokenUrl = JWT_TokenURI;
					jwtAudience = JWT_TokenURI;
				}
				string JWT_AuthURI = Get_XPath_Value(JWT_CertDetails, "/json/auth_uri");
				if (JWT_AuthURI.Length > 0) {
					serverAuthUrl = JWT_AuthURI;
				}
			} catch (Exception) {
				return;
			} finally {
				// A failure while closing is ignored so it cannot replace the outcome of the
				// method.
				if (strm != null) {
					try {
						strm.An();
					} catch (Exception) { }
					strm = null;
				}
			}
		}
		public bool IsWebServerSecure() {
			return webServer.xV();
		}
		public void SetWebServerSecure(bool value) {
			webServer.PV(value);
		}
		public int GetWebServerPort() {
			return webServer.sI();
		}
		public void SetWebServerPort(int value) {
			webServer.Rh(value);
		}
		public void SetWebServerCertificate(IProgressHandler value) {
			webServer.Pb(value);
		}
		/// <summary>
		/// Sent as the state query parameter of the authorization URL. GetOAuthToken overwrites it
		/// when it starts the web server.
		/// </summary>
		public void SetState(string value) {
			this.state = value;
		}
		public virtual string GetResponseType() {
			return responseType;
		}
		public virtual void SetResponseType(string value) {
			responseType = value;
		}
		public bool IsAccessTokenRequired() {
			return accessTokenRequired;
		}
		public string GetWebServerResponse() {
			return webServerResponse;
		}
		public void SetWebServerResponse(string value) {
			webServerResponse = value;
		}
		public string GetWebServerFailedResponse() {
			return webServerFailedResponse;
		}
		public void SetWebServerFailedResponse(string value) {
			webServerFailedResponse = value;
		}
		public string GetProductIconHtml() {
			return BuildImageTag(productImage);
		}
		public string GetCompanyLogoHtml() {
			return BuildImageTag(this.companyImage);
		}
		/// <summary>
		/// Any nonzero method counts as enabled, but SetPkceEnabled(true) always selects method 2,
		/// so a method 1 set through CodeChallengeMethod is replaced.
		/// </summary>
		public bool IsPkceEnabled() {
			return codeChallengeMethod != 0;
		}
		public void SetPkceEnabled(bool value) {
			codeChallengeMethod = value ? 2 : 0;
		}
		protected internal int GetBrowserResponseTimeout() {
			return this.browserResponseTimeout;
		}
		protected internal void SetBrowserResponseTimeout(int value) {
			this.browserResponseTimeout = value;
		}
		protected internal bool GetIncludeEmptyRedirectUri() {
			return includeEmptyRedirectUri;
		}
		protected internal void SetIncludeEmptyRedirectUri(bool value) {
			includeEmptyRedirectUri = value;
		}
		protected internal string GetJwtPayload() {
			return jwtPayload;
		}
		/// <summary>
		/// These read the cursor of jwtXml, which SetJwtXPath moves. They reflect the payload of
		/// the last access token decoded as a JWT.
		/// </summary>
		protected internal string GetJwtXText() {
			return jwtXml.kd();
		}
		protected internal string GetJwtXPath() {
			return jwtXml.kE();
		}
		protected internal void SetJwtXPath(string value) {
			jwtXml.ya(value);
		}
		protected internal int GetJwtXChildCount() {
			return jwtXml.kU();
		}
		/// <summary>
		/// The index is used directly here, whereas the JWTXChildName setting first checks it
		/// against the child count.
		/// </summary>
		protected internal string GetJwtXChildName(int index) {
			return ((JsonEntry)jwtXml.km()[index]).M();
		}
		protected internal string GetJwtXChildXText(int index) {
			return ((JsonEntry)jwtXml.km()[index]).x();
		}
		protected internal string GetJwtXElement() {
			return jwtXml.ko();
		}
		protected internal string GetJwtXParent() {
			return jwtXml.kp();
		}
		protected internal string GetJwtXSubTree() {
			return jwtXml.kY();
		}
		protected internal string GetUsername() {
			return username;
		}
		protected internal void SetUsername(string value) {
			username = value;
		}
		protected internal int GetCodeChallengeMethod() {
			return codeChallengeMethod;
		}
		protected internal void SetCodeChallengeMethod(int value) {
			codeChallengeMethod = value;
		}
		protected internal bool GetReuseWebServer() {
			return reuseWebServer;
		}
		protected internal void SetReuseWebServer(bool value) {
			reuseWebServer = value;
		}
		protected internal string GetWebServerHost() {
			return this.webServerHost;
		}
		protected internal void SetWebServerHost(string value) {
			this.webServerHost = value;
		}
		protected internal bool IsWebServerListening() {
			return ((ListeningWebServer)webServer).k();
		}
		///<summary>Returns an HTML image tag for the given image. A local
		///image file is embedded as a base64 data URI; the content of a
		///.svg file is returned base64 encoded.</summary>
		public string BuildImageTag(string Path) {
			if (Path.StartsWith("http://", StringComparison.Ordinal) || Path.StartsWith("https://", StringComparison.Ordinal)) {
				return "<img src=\"" + Path + "\" />";
			}

			// A path for which f.q() fails yields null, which CreateDefaultHTMLResponseBody
			// concatenates as empty text.
			FileInfoPath f = new FileInfoPath(Path);
			if (f.q()) {
				MemoryBuffer buf = new MemoryBuffer();
				// The file is read in chunks of up to 65536 bytes, each appended to buf, until Tf
				// reports no positive count.
				byte[] tmpbuf = new byte[65536];

				int c = 0;
				FileReaderStream iStream = null;
				try {
					iStream = new FileReaderStream(f);
					while ((c = iStream.Tf(tmpbuf)) > 0) {
						buf.P(tmpbuf, 0, c);
					}
					iStream.An();
				} catch (Exception) {
					// Any read failure turns into error 305 with the file name from f.t().
					throw new CryptoException(305, "Could not read file (" + f.t() + ").");
				} finally {
					if (iStream != null) {
						try {
							iStream.An();
						} catch (Exception) {
						}
					}
				}

				// The .svg match is case-sensitive. Such a file is converted by StringUtil.bu and
				// returned without an img wrapper, so its text goes straight into the page.
				if (Path.EndsWith(".svg", StringComparison.Ordinal)) {
					return StringUtil.bu(buf.t());
				}
				string encString = StringUtil.x(buf.t());
				// Every other local file is labelled image/png in the data URI, whatever its real
				// format.
				return "<img src=\"data:image/png;base64," + encString + "\" />";
			}
			return null;
		}
		/// <summary>
		/// Clears per-authorization state and JWT, form and cache settings but keeps clientId,
		/// clientSecret, both server URLs, authorizationMode, authMethod, username,
		/// pollingInterval, the web server and the page texts, so a reset object can run a flow
		/// again against the same server.
		/// </summary>
		private void ResetFields() {
			accessToken = "";
			authorizationCode = "";
			scope = "";
			authorizationUrl = "";
			resetAuthorizationUrl = true;
			// This also removes any authorization URL parameters added earlier.
			responseParams.Clear();
			refreshToken = "";
			this.redirectUri = "";
			canceled = false;
			this.browserResponseTimeout = 0;
			timeoutDeadline = 0L;
			tokenInfoFieldNames.Clear();
			tokenInfoFieldValues.Clear();
			// The token-info endpoint goes back to its default here rather than through a field
			// initializer.
			tokenInfoUrl = "https://www.googleapis.com/oauth2/v1/tokeninfo";
			deviceGrantType = "http://oauth.net/grant_type/device/1.0";
			createNoWindow = true;
			jwtCertStore = "";
			jwtCertStoreType = 0;
			jwtCertStorePassword = "";
			jwtCertSubject = "*";
			this.jwtSubject = "";
			jwtIssuer = "";
			jwtAudience = "";
			jwtValidityTime = 3600;
			// RS256 is the only algorithm Generate_JWT_Intern accepts.
			jwtSignatureAlgorithm = "RS256";
			jwtPayload = "";
			jwtAssertion = "";
			this.jwtServiceProvider = 0;
			formVarNames.E();
			formVarValues.E();
			this.office365ServiceCapability = "";
			this.office365ServiceApiVersion = "";
			office365ServiceEndpoint = "";
			grantType = 0;
			this.state = "";
			responseType = "";
			reservedFlag = false;
			accessTokenRequired = true;
			encodeBearerToken = true;
			allowLaunchBrowser = true;
			codeChallengeMethod = 0;
			this.pkceVerifier = "";
			this.tokenCacheFile = "";
			cachedTokenKeys.Clear();
			cachedTokenValues.Clear();
		}
		/// <summary>
		/// True only when grantType matches and the mode dispatches on grantType (0 or 3). In mode
		/// 1 a grantType of 1 still gives false, so the authorization URL asks for response_type
		/// code.
		/// </summary>
		private bool IsGrantType(int value) {
			return value == grantType && (authorizationMode == 0 || authorizationMode == 3);
		}
		private static bool IsEmpty(string value) {
			return value == null || !(value.Length > 0);
		}
		/* Compares two strings ignoring case */
		private static bool EqualsIgnoreCase(string str, string other) {
			if (IsEmpty(str) || IsEmpty(other)) {
				return false;
			}
			return str.ToLower(CultureInfo.InvariantCulture).Equals(other.ToLower(CultureInfo.InvariantCulture));
		}
		/// <summary>
		/// Looks only at reply fields, not at authorization URL parameters, and gives an empty
		/// string when the name is absent, so a missing field and an empty one look alike to
		/// callers.
		/// </summary>
		private string GetResponseParam(string name) {
			int index = FindResponseParam(name, false);
			if (index < 0) {
				return "";
			}
			return ((FormParam)responseParams[index]).g();
		}
		/// <summary>
		/// The name is lowercased before comparing with item.S(), so an entry is only found if S()
		/// holds lowercase text. The first match wins, and -1 means none.
		/// </summary>
		private int FindResponseParam(string name, bool authParam) {
			name = name.ToLower(CultureInfo.InvariantCulture);
			for (int i = 0; i < responseParams.Count; i++) {
				FormParam item = (FormParam)responseParams[i];
				if (item.M() == authParam && item.S().Equals(name)) {
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Empty values are skipped, and so are names already present as URL parameters, so the
		/// first value added for a name stays until responseParams is cleared.
		/// </summary>
		private void addAuthURLParameter(string name, string value) {
			if (FindResponseParam(name, true) < 0 && !IsEmpty(value)) {
				responseParams.Add(new FormParam(name, value));
			}
		}
		/// <summary>
		/// A Unix platform with both /Applications and /System is treated as macOS and any other
		/// Unix as Linux; all other platforms get the Windows command.
		/// </summary>
		private static string GetBrowserCommand() {
			string os = "win";
			if (Environment.OSVersion.Platform == PlatformID.Unix) {
				if (Directory.Exists("/Applications") && Directory.Exists("/System")) {
					os = "mac";
				} else {
					os = "linux";
				}
			}
			if (os.IndexOf("win", StringComparison.Ordinal) >= 0) {
				return "cmd.exe /C start";
			}
			if (os.IndexOf("mac", StringComparison.Ordinal) >= 0) {
				return "open";
			}
			return "xdg-open";
		}
		private static void LaunchBrowser(string command, string url, bool waitForExit, bool noWindow) {
			string os = "win";
			if (Environment.OSVersion.Platform == PlatformID.Unix) {
				if (Directory.Exists("/Applications") && Directory.Exists("/System")) {
					os = "mac";
				} else {
					os = "linux";
				}
			}
			try {
				if (os.IndexOf("win", StringComparison.Ordinal) >= 0) {
					// cmd.exe treats these characters specially, so each gets a caret. '^' is
					// doubled first so the carets added afterwards are not doubled again; for
					// example a&b becomes a^&b.
					url = url.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
				}
				// Command and URL are joined and split again at the first space. 'cmd.exe /C
				// start' plus a URL gives FileName cmd.exe and the arguments ' /C start' followed
				// by the URL, while 'open' gives FileName open and the URL alone as argument.
				command = command + " " + url;
				url = command.Substring(command.IndexOf(' '));
				command = command.Substring(0, command.IndexOf(' '));
				// When waiting, the command runs without the shell and its standard error is
				// collected; any text written there is raised as an exception after the process
				// exits.
				if (waitForExit) {
					ErrorCollector collector = new ErrorCollector();
					Process process = new Process();
					collector.errorText = new StringBuilder();
					process.StartInfo.WorkingDirectory = Environment.SystemDirectory;
					process.StartInfo.UseShellExecute = false;
					process.StartInfo.FileName = command;
					process.StartInfo.CreateNoWindow = noWindow;
					process.StartInfo.RedirectStandardError = true;
					process.StartInfo.Arguments = url;
					process.ErrorDataReceived += new DataReceivedEventHandler(collector.OnErrorData);
					process.Start();
					process.BeginErrorReadLine();
					process.WaitForExit();
					process.Close();
					if (collector.errorText.ToString() != "") {
						throw new Exception(collector.errorText.ToString());
					}
				} else {
					// Without waiting, the process is started and left alone; its exit status and
					// output are not read.
					Process.Start(command, url);
				}
			} catch (IOException e) {
				// Only IOException is wrapped; other failures, including the standard-error
				// exception above, propagate unchanged.
				throw new CryptoException(e);
			}
		}
		/// <summary>
		/// Each piece from the splitter is appended to target without clearing it, so a caller
		/// reusing target resets it first, as HandleRedirect does with pair.E().
		/// </summary>
		private void SplitInto(string text, string separator, PathSegments target) {
			QueryStringSplitter splitter = new QueryStringSplitter(text, separator, false);
			while (splitter.t()) {
				target.B(splitter.E());
			}
		}
		/// <summary>
		/// Spins calling vO() until the deadline from DateFormatter.j(interval) passes or canceled
		/// is set, so CancelAuthorization cuts the wait short.
		/// </summary>
		private void WaitInterval(int interval) {
			DateFormatter deadline = new DateFormatter().j(interval);
			while (!canceled && deadline.l(DateFormatter.D()) > 0) {
				vO();
			}
		}
		/// <summary>
		/// First device step: sends client_id and an optional scope to serverAuthUrl with
		/// anyResponse true, so an error field throws. The device_code of the reply goes into
		/// authorizationCode, expires_in becomes the polling budget in accessTokenExpiry, and
		/// interval, when present, replaces pollingInterval. The user code stays in responseParams
		/// for the DeviceUserCode setting until the next request clears it.
		/// </summary>
		private void Grant_Device_Flow() {
			if (IsEmpty(clientId)) {
				throw new CryptoException(803, "The ClientId property must be set before calling this method.");
			}
			if (IsEmpty(serverAuthUrl)) {
				throw new CryptoException(802, "The ServerAuthURL property must be set before calling this method.");
			}
			ByteBuffer encodedSentData = new ByteBuffer();
			encodedSentData.S("client_id=");
			encodedSentData.SO(clientId);
			if (!IsEmpty(scope)) {
				encodedSentData.S("&scope=");
				encodedSentData.SO(scope);
			}
			Internal_Post_Request(serverAuthUrl, encodedSentData.P(), true);
			authorizationCode = GetResponseParam("device_code");
			Set_Access_Token_Expiry(GetResponseParam("expires_in"));
			string interval = GetResponseParam("interval");
			if (!IsEmpty(interval)) {
				pollingInterval = ((ConfigBase)this).E(interval);
			}
		}
		/** 
		 *  Polling at the `interval` rate until token received or error is returned by the Auth Server after the user has been challenged 
		 */
		private void Poll_Device_Token() {
			// Needs the device code that Grant_Device_Flow stored in authorizationCode;
			// DevicePollingFlow makes sure it exists before calling.
			if (IsEmpty(clientId)) {
				throw new CryptoException(803, "The ClientId property must be set before calling this method.");
			}
			if (IsEmpty(serverTokenUrl)) {
				throw new CryptoException(810, "The ServerTokenURL property must be set before calling this method."); 
			}
			if (IsEmpty(authorizationCode)) {
				throw new CryptoException(809, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically."); 
			}

			// The body is built once and sent unchanged on every poll.
			ByteBuffer encodedSentData = new ByteBuffer();
			encodedSentData.S("code=");
			encodedSentData.SO(authorizationCode);
			encodedSentData.S("&client_id=");
			encodedSentData.SO(clientId);
			
			if (!IsEmpty(clientSecret)) {
				encodedSentData.S("&client_secret=");
				encodedSentData.SO(clientSecret);
			}
			
			encodedSentData.S("&grant_type=");
			encodedSentData.S(deviceGrantType);

			// Seeding err with authorization_pending lets the loop make its first poll.
			string err = "authorization_pending";
			// The loop ends on cancel, when the budget in accessTokenExpiry is used up, when a
			// token arrives, or when the error field is anything but authorization_pending,
			// including absent. Example: expires_in 15 with interval 5 allows three polls; if all
			// three still answer authorization_pending, err keeps that value and error 811
			// follows.
			while (!canceled && accessTokenExpiry > 0 && IsEmpty(accessToken) && EqualsIgnoreCase(err, "authorization_pending")) {
				WaitInterval(pollingInterval); //Interval for polling
				accessTokenExpiry -= pollingInterval; //Timeout
				// anyResponse false keeps error replies from throwing so pending answers can be
				// polled again; a failed request with an empty body still throws.
				Internal_Post_Request(serverTokenUrl, encodedSentData.P(), false);
				err = GetResponseParam("error");
			}
			// A cancel leaves err at its last value, so canceling while still pending also raises
			// 811.
			if (!IsEmpty(err)) {
				throw new CryptoException(811, "Error: " + err); 
			}
		}
		/// <summary>
		/// Builds and sends the token request for the code exchange, the refresh and the JWT mode.
		/// With fRefreshToken it sends refresh_token instead of code, and DiscoverOffice365Resource
		/// reuses it that way to repeat the request with a resource parameter.
		/// </summary>
		private void auth_code_post_request(bool fRefreshToken) {
			// Mode 4 authenticates with the assertion, so the client ID and code checks apply only
			// to the other modes.
			if (authorizationMode != 4) {
				if (IsEmpty(clientId)) {
					throw new CryptoException(803, "The ClientId property must be set before calling this method.");
				}
				if (!fRefreshToken && IsEmpty(authorizationCode)) {
					throw new CryptoException(809, "No AuthorizationCode specified.");
				}
			}
			if (IsEmpty(serverTokenUrl)) {
				throw new CryptoException(810, "The ServerTokenURL property must be set before calling this method.");
			}
			ByteBuffer encodedSentData = new ByteBuffer();
			if (authorizationMode == 4) {
				// Provider 1 sends the JWT as a client assertion with client_credentials, provider
				// 0 as the assertion of the jwt-bearer grant. Any other provider value adds
				// nothing here, leaving only the extra form variables.
				if (this.jwtServiceProvider == 1) {
					encodedSentData.S("scope=");
					encodedSentData.SO(scope);
					encodedSentData.S("&client_id=");
					encodedSentData.SO(clientId);
					encodedSentData.S("&client_assertion_type=");
					encodedSentData.SO("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
					encodedSentData.S("&client_assertion=");
					encodedSentData.SO(jwtAssertion);
					// A form variable named exactly grant_type replaces the default one;
					// Exist_Form_Key matches case-sensitively.
					if (!Exist_Form_Key("grant_type")) {
						encodedSentData.S("&grant_type=client_credentials");
					}
				} else if (this.jwtServiceProvider == 0) {
					encodedSentData.S("assertion=");
					encodedSentData.SO(jwtAssertion);
					if (!Exist_Form_Key("grant_type")) {
						encodedSentData.S("&grant_type=");
						encodedSentData.SO("urn:ietf:params:oauth:grant-type:jwt-bearer");
					}
				}
			} else {
				if (fRefreshToken) {
					encodedSentData.S("refresh_token=");
					encodedSentData.SO(refreshToken);
				} else {
					encodedSentData.S("code=");
					encodedSentData.SO(authorizationCode);
					// redirect_uri is sent when set, and sent empty when includeEmptyRedirectUri
					// is true.
					if (this.redirectUri.Length > 0 || includeEmptyRedirectUri) {
						encodedSentData.S("&redirect_uri=");
						encodedSentData.SO(this.redirectUri);
					}
				}
				// With authMethod 1 the client credentials go to lo(0), Kz and RQ and stay out of
				// the body.
				if (authMethod == 1) {
					lo(0);
					Kz(clientId);
					RQ(clientSecret);
				} else {
					encodedSentData.S("&client_id=");
					encodedSentData.SO(clientId);
					if (!IsEmpty(clientSecret)) {
						encodedSentData.S("&client_secret=");
						encodedSentData.SO(clientSecret);
					} else if (this.jwtServiceProvider == 1 && !StringUtil.al(jwtCertStore)) {
						// Without a secret, provider 1 with a certificate store configured falls
						// back to a signed client assertion; a signing failure is swallowed and
						// the request carries only client_id.
						string jwtAssertionValue = "";
						try {
							jwtAssertionValue = this.Generate_JWT_Intern();
						} catch (Exception) {
						}
						if (jwtAssertionValue.Length > 0) {
							jwtAssertion = jwtAssertionValue;
							encodedSentData.S("&client_assertion_type=");
							encodedSentData.SO("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
							encodedSentData.S("&client_assertion=");
							encodedSentData.SO(jwtAssertionValue);
						}
					}
				}
				// add general PKCE checks
				if (grantType == 0 && codeChallengeMethod != 0) {
					encodedSentData.S("&code_verifier=");
					encodedSentData.SO(this.pkceVerifier);
				}
				if (!Exist_Form_Key("grant_type")) {
					encodedSentData.S("&grant_type=" + (fRefreshToken ? "refresh_token" : "authorization_code"));
				}
			}
			// When discovery is asked for but no resource form variable exists, the discovery
			// service itself becomes the resource so the first token can call it.
			if (!IsEmpty(this.office365ServiceCapability) && !IsEmpty(this.office365ServiceApiVersion) && IsEmpty(Get_Office365_Resource())) {
				Set_Office365_Resource("https://api.office.com/discovery/");
			}
			// Extra form variables come last, after the built-in fields, in index order.
			for (int i = 0; i < formVarNames.c(); i++) {
				encodedSentData.S("&");
				encodedSentData.S(formVarNames.Y(i));
				encodedSentData.S("=");
				encodedSentData.SO(formVarValues.Y(i));
			}
			Internal_Post_Request(serverTokenUrl, encodedSentData.P(), true);
			// Discovery runs only after a fresh code exchange that returned a token. Its follow-up
			// request passes fRefreshToken true, which keeps discovery from running again.
			if (!fRefreshToken && !IsEmpty(accessToken) && !IsEmpty(this.office365ServiceCapability) && !IsEmpty(this.office365ServiceApiVersion)) {
				DiscoverOffice365Resource();
			}
		}
		/// <summary>
		/// Calls the discovery service with the new access token and walks the value array for the
		/// first service whose capability and serviceApiVersion match the configured ones through
		/// StringUtil.hm. The match's endpoint goes into office365ServiceEndpoint and, when it has
		/// a serviceResourceId, that becomes the resource and the token request is repeated as a
		/// refresh. No match raises 812 and a non-JSON reply 811.
		/// </summary>
		private void DiscoverOffice365Resource() {
			CryptoException OAuthException = null;
			// The current authorization value is saved and restored in finally, so the temporary
			// Bearer value never outlives this call.
			string oldAuthorization = KG();
			string discoveryEndpoint = null;
			try {
				Az(); //clear global headers and reset to defaults
				this.LC("Bearer " + StringUtil.i(3, accessToken)); //apply Bearer authorization header for discovery service
				lg("https://api.office.com/discovery/v2.0/me/services");
				KO(1);
			} catch (CryptoException e) {
				OAuthException = e;
			} finally {
				this.LC(oldAuthorization);
			}
			string discoveryData = ((ConfigBase)this).j.o(this.gt());
			// A failed request is rethrown at once only when no body came back; otherwise the body
			// is parsed first and the error rethrown afterwards.
			if (OAuthException != null && IsEmpty(discoveryData)) {
				throw OAuthException;
			}

			discoveryData = discoveryData.Trim();
			if (discoveryData.StartsWith("{", StringComparison.Ordinal)) {
				this.responseXml.k();
				this.responseXml.i(true);
				this.responseXml.a(true);
				this.responseXml.yP(discoveryData);
				string valueelem_path = "/json/value";
				if (this.responseXml.yq(valueelem_path)) {
					this.responseXml.ya(valueelem_path);
					int nValues = this.responseXml.kU();
					// Array items are addressed with 1-based indexes in the path, so a value array
					// of three items is read at [1], [2] and [3].
					for (int i = 1; i <= nValues; i++) {
						string value_path = valueelem_path + "/[" + i + "]";
						this.responseXml.ya(value_path);
						string capability = GetXMLElementData("capability");
						string api_version = GetXMLElementData("serviceApiVersion");
						if (StringUtil.hm(capability, this.office365ServiceCapability) && StringUtil.hm(api_version, this.office365ServiceApiVersion)) {
							office365ServiceEndpoint = GetXMLElementData("serviceEndpointUri");
							discoveryEndpoint = GetXMLElementData("serviceResourceId");
							break;
						}
					}
				}
			} else {
				throw new CryptoException(811, "Unexpected response: " + discoveryData);
			}

			// A request failure wins over a match: office365ServiceEndpoint may already hold the
			// found endpoint, but the resource is not set and no second request is made.
			if (OAuthException != null) {
				throw OAuthException;
			}

			if (!IsEmpty(discoveryEndpoint)) {
				Set_Office365_Resource(discoveryEndpoint);
				auth_code_post_request(true);
				return;
			}
			throw new CryptoException(812, "An Office 365 service matching the specified capability and API version could not be found.");
		}
		/// <summary>
		/// Reads a child of the current responseXml element and steps back with '..', so the cursor
		/// stays on the same array item for the next lookup. An absent child gives an empty string.
		/// </summary>
		private string GetXMLElementData(string path) {
			string result = "";
			if (this.responseXml.yq(path)) {
				this.responseXml.ya(path);
				result = this.responseXml.kd();
				this.responseXml.ya("..");
			}
			return result;
		}
		/// <summary>
		/// Submits encodedSentData to endpoint with the form-urlencoded content type and turns the
		/// reply into responseParams and the token fields. With anyResponse true, a deferred
		/// request failure or an error field throws after the fields are applied; with false only a
		/// failure without any body throws. Either way a reply not starting with '{' raises 811.
		/// </summary>
		private void Internal_Post_Request(string endpoint, string encodedSentData, bool anyResponse) {
			CryptoException OAuthException = null;
			try {
				lV(StringUtil.aa(encodedSentData));
				TJ("application/x-www-form-urlencoded");
				lg(endpoint);
				KO(2);
			} catch (CryptoException e) {
				OAuthException = e;
			}
			string localString = ((ConfigBase)this).j.o(this.gt());
			if (OAuthException != null && IsEmpty(localString)) {
				throw OAuthException;
			}
			
			// Clearing here also removes the authorization URL parameters, so
			// BuildAuthorizationUrl starts from an empty list after any token request.
			responseParams.Clear();
			localString = localString.Trim();
			if (localString.StartsWith("{", StringComparison.Ordinal)) {
				this.responseXml.k();
				this.responseXml.i(true);
				this.responseXml.a(true);
				this.responseXml.yP(localString);
				this.responseXml.ya("/");
				// Only the members directly under the root are walked, each stored with false as
				// the third argument so it counts as a reply field.
				for (JsonEntry nd = this.responseXml.d.W(); nd != null; nd = nd.i()) {
					responseParams.Add(new FormParam(nd.M(), nd.x(), false));
				}
			} else {
				throw new CryptoException(811, "Unexpected response: " + localString);
			}

			for (int i = 0; i < responseParams.Count; i++) {
				FormParam kv = (FormParam)responseParams[i];
				if (!kv.M()) {
					string n = kv.S().ToLower(CultureInfo.InvariantCulture);
					if (n.Equals("access_token")) {
						this.SetAccessToken(kv.g());
						// decode jwt token payload if any
						string[] jwtToken = StringUtil.hc(accessToken, ".");
						// A token with three dot-separated parts whose middle part passes the
						// StringUtil.bl check is treated as a JWT, and that part is decoded into
						// jwtPayload and loaded into jwtXml.
						if (jwtToken.Length == 3 && StringUtil.bl(StringUtil.ab(jwtToken[1]))) {
							// Padding brings the length up to a multiple of 4: a 10-character part
							// gets '==' to reach 12, an 11-character part gets '=', and other
							// lengths are left alone.
							if (jwtToken[1].Length % 4 == 2) {
								jwtToken[1] += "==";
							} else if (jwtToken[1].Length % 4 == 3) {
								jwtToken[1] += "=";
							}
							// If decoding throws, jwtPayload and jwtXml keep the previous token's
							// payload and the loop moves on to the next field.
							try {
								jwtPayload = StringUtil.bW(StringUtil.V(jwtToken[1]));
							} catch (Exception) {
								//Ignore any error when decoding the token payload
								continue;
							}
							jwtXml.k();
							jwtXml.i(true);
							jwtXml.a(true);
							jwtXml.yP(jwtPayload);
						}
					} else if (n.Equals("refresh_token")) {
						SetRefreshToken(kv.g());
					} else if (n.Equals("token_type")) {
						SetTokenType(kv.g());
					} else if (n.Equals("expires_in")) {
						Set_Access_Token_Expiry(kv.g());
					}
				}
			}

			// The checks come after the token fields are applied, so a reply with both a token and
			// an error still updates the fields before throwing.
			if (anyResponse) {
				if (OAuthException != null) {
					throw OAuthException;
				}
				string error = GetResponseParam("error");
				if (!IsEmpty(error)) {
					// Only the admin-consent grant adds error_description to the message.
					if (grantType == 4) {
						//if error for microsoft admin consent flow
						string errorDesc = GetResponseParam("error_description");
						throw new CryptoException(811, "Error: " + error + ((errorDesc.Length > 0) ? ", description: " + errorDesc : ""));
					}
					throw new CryptoException(811, "Error: " + error);
				}
			}
		}
		/// <summary>
		/// Browser part of the authorization-code and admin-consent flows. It starts the local web
		/// server when redirectUri is empty or forceWebServer is set, derives redirectUri from it,
		/// opens the authorization URL and waits until HandleRedirect finishes the request, the
		/// call is canceled, or browserResponseTimeout runs out (error 201).
		/// </summary>
		private void Authenticate(bool ignoreMissingServer, bool forceWebServer) {
			if (!this.GetAllowLaunchBrowser()) {
				throw new CryptoException(816, "AllowLaunchBrowser is false, launch browser failed.");
			}
			if (IsEmpty(this.redirectUri) || forceWebServer) {
				if (!((ListeningWebServer)webServer).k()) {
					this.StartWebServer();
				}
				if (IsEmpty(this.redirectUri)) {
					// The derived URI is https when the server is secure, else http, followed by
					// webServerHost and the port, with no path; the browser therefore comes back
					// to '/', the only path HandleRedirect accepts.
					this.redirectUri = (IsWebServerSecure() ? "https" : "http") + "://" + this.webServerHost + ":" + webServer.sI();
				}
			}
			// A URL set through AuthorizationURL is used once; the flag goes back to true right
			// after, so the next call rebuilds the URL.
			if (resetAuthorizationUrl) { authorizationUrl = BuildAuthorizationUrl(); }
			resetAuthorizationUrl = true;
			string[] isBrowserParam = new string[] { GetBrowserCommand() };
			
			if (authorizationMode == 3) { // not to launch browser by default
				isBrowserParam[0] = "";
			}
			string[] urlParam1 = new string[] { authorizationUrl };
			// The hook gets single-element arrays so it can replace both URL and command. An empty
			// command after the hook means no browser is started, though the server still waits.
			LaunchBrowserPrompt(urlParam1, isBrowserParam);
			authorizationUrl = urlParam1[0];
			if (!IsEmpty(isBrowserParam[0])) {
				xt("Launching a browser with the authorization URL: " + authorizationUrl);
				// This launch waits for the started command to exit before the wait loop begins.
				LaunchBrowser(isBrowserParam[0], authorizationUrl, true, createNoWindow);
			}
			// if local web server is ready
			if (((ListeningWebServer)webServer).k()) {
				// x(true) arms the server before the loop; HandleRedirect calls x(false) after a
				// request for '/', as the cancel and timeout paths below do.
				webServer.x(true);
				// set the timeout
				if (browserResponseTimeout > 0) {
					// The deadline is fixed once, when waiting starts, not renewed per request.
					timeoutDeadline = BufferCopier.Y() + this.browserResponseTimeout * brg;
				}

				// Each pass calls vO() on this object and on the server, so requests are serviced
				// on this call's context; the loop ends when webServer.j() turns false or canceled
				// is set.
				while (webServer.j() && !canceled) {
					vO();
					webServer.vO();
					if (canceled) {
						webServer.x(false);
					}

					// timeout?
					if (browserResponseTimeout > 0 && BufferCopier.Y() > timeoutDeadline) {
						webServer.x(false);
						this.StopWebServer();
						throw new CryptoException(201, "Timeout.");
					}
				}
				// With reuseWebServer the server stays up for the next authorization, keeping the
				// same port and so the same redirect URI.
				if (!reuseWebServer) {
					this.StopWebServer();
				}
			} else if (!ignoreMissingServer) {
				// Without a server the code can only come from an earlier AuthorizationCode
				// setting, hence error 809.
				throw new CryptoException(809, "The AuthorizationCode property must be set before calling this method.");
			}
		}
		/// <summary>
		/// Does nothing when a token is already present. Otherwise gets a code through the browser
		/// if none is set and exchanges it; a token left from an earlier run is kept until
		/// ResetAuthorizer or SetAccessToken clears it.
		/// </summary>
		private void Access_Code_Flow() {
			if (!IsEmpty(accessToken)) {
				return;
			}
			if (IsEmpty(authorizationCode)) {
				this.Authenticate(false, false);
			}
			auth_code_post_request(false);
		}
		/// <summary>
		/// Mode 1 never opens a browser. Without a code it prepares authorizationUrl for the caller
		/// to read through the AuthorizationURL setting and raises 809; the caller then sets the
		/// code and calls again.
		/// </summary>
		private void Authcode_Flow() {
			if (!IsEmpty(accessToken)) {
				return;
			}
			if (IsEmpty(authorizationCode)) {
				if (resetAuthorizationUrl) { authorizationUrl = BuildAuthorizationUrl(); }
				resetAuthorizationUrl = true;
				throw new CryptoException(809, "The AuthorizationCode property must be set before calling this method.");
			}
			auth_code_post_request(false);
		}
		/// <summary>
		/// Signs a new assertion whenever no token is present and exchanges it through mode 4 of
		/// auth_code_post_request.
		/// </summary>
		private void Jwt_Flow() {
			if (!IsEmpty(accessToken)) {
				return;
			}
			jwtAssertion = this.Generate_JWT_Intern();
			auth_code_post_request(false);
		}
		/// <summary>
		/// Builds header and claims JSON with the Json_* helpers, encodes each through
		/// StringUtil.i(14, ...), joins them with a dot and appends the signature over that joined
		/// text. Claims that are empty, such as an unset scope or subject, are left out by
		/// Json_Add.
		/// </summary>
		private string Generate_JWT_Intern() {
			string Iss = jwtIssuer;
			string Sub = this.jwtSubject;
			if (this.jwtServiceProvider == 1) {
				if (StringUtil.al(Iss)) {
					Iss = clientId;
				}
				if (StringUtil.al(Sub)) {
					Sub = clientId;
				}
			}
			string jwt = "";
			HeaderWriter jsonObj = new HeaderWriter();
			Json_Start(jsonObj);
			Json_Add("typ", "JWT", jsonObj);
			Json_Add("alg", jwtSignatureAlgorithm, jsonObj);
			if (this.jwtServiceProvider == 1) {
				// The x5t value comes from the certificate's gt() result through StringUtil.bt and
				// StringUtil.S.
				IProgressHandler ss = new IProgressHandler(jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject);
				Json_Add("x5t", StringUtil.S(StringUtil.bt(ss.gt())), jsonObj);
			}
			Json_End(jsonObj);
			jwt = StringUtil.i(14, jsonObj.V());
			// iat is this epoch value and exp is epoch plus jwtValidityTime, so an epoch of 1000
			// with the default 3600 gives exp 4600.
			long epoch = DateFormatter.D().q() / 1000L;
			jsonObj = new HeaderWriter();
			Json_Start(jsonObj);
			Json_Add("iss", Iss, jsonObj);
			Json_Add("scope", scope, jsonObj);
			Json_Add("aud", jwtAudience, jsonObj);
			Json_Add("iat", epoch, jsonObj);
			Json_Add("exp", epoch + jwtValidityTime, jsonObj);
			Json_Add("sub", Sub, jsonObj);
			Json_End(jsonObj);
			jwt = jwt + "." + StringUtil.i(14, jsonObj.V());
			// Only RS256 is accepted; any other algorithm raises 814 after the header and claims
			// are built but before any signing.
			if (!IsEmpty(jwtSignatureAlgorithm) && StringUtil.hm(jwtSignatureAlgorithm, "RS256")) {
				jwt = jwt + "." + StringUtil.bu(StringUtil.W(14, Sign(jwt, jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject)));
			} else {
				throw new CryptoException(814, "Invalid JWT signature algorithm.");
			}
			return jwt;
		}
		/// <summary>
		/// Like Authenticate, but the browser launch does not wait for the command to exit and no
		/// error is raised when no server is running. The token arrives in the URL fragment and
		/// HandleRedirect collects it through its fragment page.
		/// </summary>
		private void Implicit_Flow() {
			if (!IsEmpty(accessToken)) {
				return;
			}
			if (!this.GetAllowLaunchBrowser()) {
				throw new CryptoException(816, "AllowLaunchBrowser is false, launch browser failed.");
			}
			// A redirectUri that is already set means the server is not started here, so the wait
			// below only happens if it was already running.
			if (IsEmpty(this.redirectUri)) {
				if (!((ListeningWebServer)webServer).k()) {
					this.StartWebServer();
				}
				this.redirectUri = (IsWebServerSecure() ? "https" : "http") + "://" + this.webServerHost + ":" + webServer.sI();
			}
			if (resetAuthorizationUrl) { authorizationUrl = BuildAuthorizationUrl(); }
			resetAuthorizationUrl = true;
			string[] isBrowserParam = new string[] { GetBrowserCommand() };
			if (authorizationMode == 3) {
				isBrowserParam[0] = "";
			}
			string[] urlParam1 = new string[] { authorizationUrl };
			LaunchBrowserPrompt(urlParam1, isBrowserParam);
			authorizationUrl = urlParam1[0];
			if (!IsEmpty(isBrowserParam[0])) {
				xt("Launching a browser with the authorization URL: " + authorizationUrl);
				LaunchBrowser(isBrowserParam[0], authorizationUrl, false, createNoWindow);
			}
			if (((ListeningWebServer)webServer).k()) {
				webServer.x(true);
				if (browserResponseTimeout > 0) {
					timeoutDeadline = BufferCopier.Y() + this.browserResponseTimeout * brg;
				}
				while (webServer.j() && !canceled) {
					vO();
					webServer.vO();
					if (canceled) {
						webServer.x(false);
					}
					if (browserResponseTimeout > 0 && BufferCopier.Y() > timeoutDeadline) {
						webServer.x(false);
						this.StopWebServer();
						throw new CryptoException(201, "Timeout.");
					}
				}
				if (!reuseWebServer) {
					this.StopWebServer();
				}
			}
		}
		/// <summary>
		/// With a username, the client ID goes as client_id and the username separately; without
		/// one, the client ID itself is the username. clientSecret is always the password field.
		/// </summary>
		private void Password_Flow() {
			ByteBuffer encodedSentData = new ByteBuffer();
			if (username.Length > 0) {
				encodedSentData.S("client_id=");
				encodedSentData.SO(clientId);
				encodedSentData.S("&username=");
				encodedSentData.SO(username);
			}
			else {
				encodedSentData.S("username=");
				encodedSentData.SO(clientId);
			}
			
			encodedSentData.S("&password=");
			encodedSentData.SO(clientSecret);
			if (scope.Length > 0) {
				encodedSentData.S("&scope=");
				encodedSentData.SO(scope);
			}
			
			if (!Exist_Form_Key("grant_type")) {
				encodedSentData.S("&grant_type=password");
			}
			
			for (int i = 0; i < formVarNames.c(); i++) {
				encodedSentData.S("&");
				encodedSentData.S(formVarNames.Y(i));
				encodedSentData.S("=");
				encodedSentData.SO(formVarValues.Y(i));
			}
			
			// The same user name and secret are also given to Kz and RQ for this request and set
			// back to empty in finally, even when the request throws.
			try {
				Kz(username.Length > 0 ? username : clientId);
				RQ(clientSecret);
				Internal_Post_Request(serverTokenUrl, encodedSentData.P(), true);
			}
			finally {
				Kz("");
				RQ("");
			}
		}
		
		/// <summary>
		/// The separator is added only when something precedes it, so if grant_type comes from the
		/// extra form variables the body starts with 'scope=' or with the first variable.
		/// </summary>
		private void Client_Credentials_Flow() {
			ByteBuffer encodedSentData = new ByteBuffer();
			if (!Exist_Form_Key("grant_type")) {
				encodedSentData.S("grant_type=client_credentials");
			}
			if (scope.Length > 0) {
				if (encodedSentData.N() > 0) {
					encodedSentData.S("&");
				}
				encodedSentData.S("scope=");
				encodedSentData.SO(scope);
			}
			
			for (int i = 0; i < formVarNames.c(); i++) {
				if (encodedSentData.N() > 0) {
					encodedSentData.S("&");
				}
				encodedSentData.S(formVarNames.Y(i));
				encodedSentData.S("=");
				encodedSentData.SO(formVarValues.Y(i));
			}
			
			try {
				// In-body credentials follow the other fields, each prefixed with '&'; otherwise
				// they go to Kz and RQ, which finally empties again.
				if (includeClientCredsInBody) {
					encodedSentData.S("&client_id=");
					encodedSentData.SO(clientId);
					encodedSentData.S("&client_secret=");
					encodedSentData.SO(clientSecret);
				}
				else {
					Kz(clientId);
					RQ(clientSecret);
				}
				Internal_Post_Request(serverTokenUrl, encodedSentData.P(), true);
			}
			finally {
				Kz("");
				RQ("");
			}
		}
		
		/// <summary>
		/// Exact, case-sensitive match: a form variable named Grant_Type does not replace the
		/// built-in grant_type.
		/// </summary>
		private bool Exist_Form_Key(string formVarName) {
			for (int i = 0; i < formVarNames.c(); i++) {
				if (formVarNames.Y(i).Equals(formVarName)) { return true; }
			}
			return false;
		}
		/// <summary>
		/// Admin-consent flow. The URL is built up front and resetAuthorizationUrl is cleared so
		/// Authenticate uses it instead of rebuilding, with the old flag restored in finally. The
		/// web server is forced even when redirectUri is set, because the tenant must come back
		/// through HandleRedirect; an empty tenant afterwards raises 812.
		/// </summary>
		private void Get_Exchange_Code() {
			authorizationUrl = BuildAuthorizationUrl();
			bool fResetURL = resetAuthorizationUrl;
			try {
				resetAuthorizationUrl = false;
				this.Authenticate(false, true); // Pops up the browser window and completes the flow
			} finally {
				resetAuthorizationUrl = fResetURL;
			}

			if (this.adminConsentTenant.Length == 0) {
				throw new CryptoException(812, "Failed to get tenant");
			}
		}
		/// <summary>
		/// Every failure, whatever its type, becomes error 815 with the cause's message appended.
		/// </summary>
		private static byte[] Sign(string encodedJwt, int keyType, string keyString, string password, string subject) {
			byte[] sig = null;
			try {
				sig = CryptoUtil.j(JwtSigner.W(new IProgressHandler(keyType, keyString, password, subject)), StringUtil.aa(encodedJwt), "sha256");
			} catch (Exception e) {
				throw new CryptoException(e, 815, "The JWT signature operation failed: " + CryptoException.H(e));
			}
			return sig;
		}
		/* Defining member functions for JSON generation */
		private static void Json_Add(string Tag, object @object, HeaderWriter json) {
			// Appends "Tag":value followed by a comma; strings are quoted and escaped, other
			// objects go through ToString unquoted, and null or empty strings add nothing.
			// Json_End strips the last comma, so adding typ JWT and alg RS256 gives
			// {"typ":"JWT","alg":"RS256"}.
			if (@object == null || (@object is string && "".Equals(@object))) {
				return;
			}
			json.dQ("\"").dQ(Tag).dQ("\":");
			if (@object is string) {
				json.dQ("\"");
			}
			json.dQ(Json_ReplaceEscapeCharacters(@object == null ? "" : @object.ToString()));
			if (@object is string) {
				json.dQ("\"");
			}
			json.dQ(",");
		}
		private static void Json_Start(HeaderWriter json) {
			json.dQ("{");
		}
		/// <summary>
		/// An object without members stays valid: '{' has no trailing comma, so the result is '{}'.
		/// </summary>
		private static void Json_End(HeaderWriter json) {
			if (json.a() > 0 && json.P(json.a() - 1) == ',') {
				json.t(json.a() - 1);
			}
			json.dQ("}");
		}
		/// <summary>
		/// Escapes quote, backslash, '/', and the newline, carriage return, tab, backspace and
		/// form-feed controls; all other characters, including other control characters, pass
		/// through unchanged.
		/// </summary>
		private static string Json_ReplaceEscapeCharacters(string content) {
			string output = "";
			for (int i = 0; i < content.Length; i++) {
				char ch = content[i];
				if (ch == '"') {
					output += "\\\"";
				} else if (ch == '\n') {
					output += "\\n";
				} else if (ch == '\r') {
					output += "\\r";
				} else if (ch == '\t') {
					output += "\\t";
				} else if (ch == '\b') {
					output += "\\b";
				} else if (ch == '\f') {
					output += "\\f";
				} else if (ch == '/') {
					output += "\\/";
				} else if (ch == '\\') {
					output += "\\\\";
				}
				else
				{
					output += ch.ToString();
				}
			}
			return output;
		}
		/// <summary>
		/// Gives an empty string both for an absent path and for any parser exception, so callers
		/// treat both as not set.
		/// </summary>
		private static string Get_XPath_Value(X12Lexer xmlNode, string xpath) {
			try {
				if (xmlNode.yq(xpath)) {
					xmlNode.ya(xpath);
					return xmlNode.kd();
				}
			} catch (Exception) {
				// Ignoring error
			}
			return "";
		}
		/// <summary>
		/// RS256 is reported as RSA-SHA256. The setter maps back case-insensitively, so both
		/// spellings store RS256 while other values are kept as given and later rejected by
		/// Generate_JWT_Intern unless StringUtil.hm matches them to RS256.
		/// </summary>
		private string Get_JWT_Signature_Algorithm() {
			if (EqualsIgnoreCase(jwtSignatureAlgorithm, "RS256")) {
				return "RSA-SHA256";
			}
			return jwtSignatureAlgorithm;
		}
		private void Set_JWT_Signature_Algorithm(string value) {
			if (EqualsIgnoreCase(value, "RSA-SHA256")) {
				jwtSignatureAlgorithm = "RS256";
				return;
			}
			jwtSignatureAlgorithm = value;
		}
		/// <summary>
		/// The device flow takes two calls. The first, without a device code, runs
		/// BuildAuthorizationUrl, which performs the device request and stores device_code in
		/// authorizationCode, then raises 809 so the caller can show the verification URL and
		/// DeviceUserCode; the next call finds the code and polls.
		/// </summary>
		private void DevicePollingFlow() {
			if (!IsEmpty(accessToken)) {
				return;
			}
			if (IsEmpty(authorizationCode)) {
				authorizationUrl = BuildAuthorizationUrl();
				throw new CryptoException(809, "DeviceUserCode must be set before calling this method.");
			}
			this.Poll_Device_Token();
		}
		/// <summary>
		/// Replaces the value of an existing 'resource' form variable in place, or appends a new
		/// name and value, keeping the two lists aligned.
		/// </summary>
		private void Set_Office365_Resource(string value) {
			int index = formVarNames.P("resource");
			if (index > -1) {
				formVarValues.u(index, value);
				return;
			}
			formVarNames.B("resource");
			formVarValues.B(value);
		}
		private string Get_Office365_Resource() {
			int index = formVarNames.P("resource");
			if (index > -1) {
				return formVarValues.Y(index);
			}
			return "";
		}
		/// <summary>
		/// Makes a new pkceVerifier on every call from CryptoUtil.ka(32): the text is cut at its
		/// first '=', and '+' and '/' become '-' and '_'. Method 1 returns the verifier, method 2
		/// its SHA-256 hash through StringUtil.S, and 0 an empty string. A hashing exception yields
		/// an empty challenge, which addAuthURLParameter then leaves out.
		/// </summary>
		private string GenerateChallenge() {
			this.pkceVerifier = StringUtil.S(CryptoUtil.ka(32));
			this.pkceVerifier = StringUtil.hc(this.pkceVerifier, "=")[0];
			this.pkceVerifier = this.pkceVerifier.Replace("+", "-");
			this.pkceVerifier = this.pkceVerifier.Replace("/", "_");
			if (codeChallengeMethod == 1) {
				return this.pkceVerifier;
			}
			if (codeChallengeMethod == 2) {
				string challenge = "";
				try {
					challenge = StringUtil.S(CryptoUtil.rO("SHA256", StringUtil.aC(this.pkceVerifier)));
				} catch (Exception) {
				}
				return challenge;
			}
			return "";
		}
		/// <summary>
		/// Main entry. A set refresh token always takes the refresh path, whatever the mode;
		/// otherwise mode and grant type pick a flow. Afterwards a token is required unless
		/// accessTokenRequired is false, and only token type 0 is accepted. Admin consent returns
		/// an empty string right after consent, since it yields no token.
		/// </summary>
		public virtual string GetAuthorizationHeader() {
			// Clearing canceled here means a cancel issued before this call does not affect it.
			canceled = false;
			if (IsEmpty(refreshToken)) {
				switch (authorizationMode) {
				case 0:
				case 3:
					switch (grantType) {
					case 1:
						Implicit_Flow();
						break;
					case 2:
						Password_Flow();
						break;
					case 3:
						Client_Credentials_Flow();
						break;
					case 4:
						Get_Exchange_Code();
						return "";
					default:
						this.Access_Code_Flow();
						break;
					}
					break;
				case 1:
					this.Authcode_Flow();
					break;
				case 2:
					this.DevicePollingFlow();
					break;
				case 4:
					this.Jwt_Flow();
					break;
				}
			} else {
				auth_code_post_request(true);
			}
			if (IsAccessTokenRequired() && IsEmpty(accessToken)) {
				throw new CryptoException(801, "The server did not return an access token.");
			}
			// A server answering token_type mac makes this throw 806 even though the token was
			// received and stored.
			if (tokenType != 0) {
				throw new CryptoException(806, "Unsupported token type. Only the Bearer token type is allowed.");
			}
			return "Bearer " + (encodeBearerToken ? StringUtil.i(3, accessToken) : accessToken);
		}
		/// <summary>
		/// Each query parameter is added to responseParams through addAuthURLParameter, then every
		/// entry flagged as a URL parameter is written as name=value followed by '&amp;', and the
		/// last character is removed. With a serverAuthUrl without '?' and only client_id x, the
		/// text becomes serverAuthUrl, '?', 'client_id=x&amp;' and then loses the final '&amp;'.
		/// </summary>
		public string BuildAuthorizationUrl() {
			if (IsEmpty(clientId)) {
				throw new CryptoException(803, "The ClientId property must be set before calling this method.");
			}
			ByteBuffer AuthURL = new ByteBuffer();
			// Admin consent always targets Microsoft's common admin-consent endpoint and ignores
			// serverAuthUrl.
			if (grantType == 4) {
				AuthURL.B("https://login.microsoftonline.com/common/adminconsent?");
				addAuthURLParameter("client_id", clientId);
				addAuthURLParameter("redirect_uri", this.redirectUri);
				addAuthURLParameter("state", this.state);
				for (int i = 0; i < responseParams.Count; i++) {
					FormParam item = (FormParam)responseParams[i];
					if (item.M()) {
						AuthURL.SO(item.S());
						AuthURL.u('=');
						AuthURL.SO(item.g());
						AuthURL.u('&');
					}
				}
				// Remove trailing '&' or '?'
				AuthURL.Sn(AuthURL.N() - 1);
				return AuthURL.P();
			}
			
			if (IsEmpty(serverAuthUrl)) {
				throw new CryptoException(802, "The ServerAuthURL property must be set before calling this method.");
			}
			
			// In device mode this performs the device authorization request itself and returns the
			// verification address from the reply, preferring verification_url and falling back to
			// verification_uri.
			if (authorizationMode == 2) {
				this.Grant_Device_Flow();
				if (StringUtil.al(GetResponseParam("verification_url"))) {
					return GetResponseParam("verification_uri");
				}
				return GetResponseParam("verification_url");
			}
			
			AuthURL.B(serverAuthUrl);
			// '&' is used when serverAuthUrl already has a query.
			AuthURL.u(serverAuthUrl.IndexOf("?", StringComparison.Ordinal) < 0 ? '?' : '&');
			addAuthURLParameter("client_id", clientId);
			
			// Without an explicit responseType, the implicit grant in modes 0 or 3 asks for token
			// and everything else for code.
			if (StringUtil.al(responseType)) {
				addAuthURLParameter("response_type", IsGrantType(1) ? "token" : "code");
			} else {
				addAuthURLParameter("response_type", responseType);
			}
			addAuthURLParameter("redirect_uri", this.redirectUri);
			addAuthURLParameter("scope", scope);
			addAuthURLParameter("state", this.state);
			
			// A new verifier is made each time this runs, so the code exchange must follow the URL
			// built last.
			if (grantType == 0 && codeChallengeMethod != 0) {
				addAuthURLParameter("code_challenge", this.GenerateChallenge());
				if (codeChallengeMethod == 2) {
					addAuthURLParameter("code_challenge_method", "S256");
				}
			}

			for (int i = 0; i < responseParams.Count; i++) {
				FormParam item = (FormParam)responseParams[i];
				if (item.M()) {
					AuthURL.SO(item.S());
					AuthURL.u('=');
					AuthURL.SO(item.g());
					AuthURL.u('&');
				}
			}
			// Remove trailing '&' or '?'
			AuthURL.Sn(AuthURL.N() - 1);
			return AuthURL.P();
		}
		public bool IsTokenCached() {
			return tokenCached;
		}
		public bool GetAllowLaunchBrowser() {
			return allowLaunchBrowser;
		}
		public void SetAllowLaunchBrowser(bool value) {
			allowLaunchBrowser = value;
		}
		/// <summary>
		/// Returns a token for the current settings, from the cache when it is still fresh,
		/// otherwise through GetAuthorizationHeader, refreshing when a cached refresh token exists.
		/// The new token is stored in memory and, if a cache file is set, on disk, and
		/// OnTokenObtained is raised; with fCreateNew a local web server is started first and
		/// stopped at the end.
		/// </summary>
		public string GetOAuthToken(bool fCreateNew) {
			// Lookup, acquisition and cache write all run under the gwt lock, so concurrent
			// callers on this object wait behind an interactive flow.
			lock (gwt) {
				string[] access_token = new string[] { "" };
				string[] refresh_token = new string[] { "" };
				long[] timeStamp = new long[1];
				long[] expiresIn = new long[1];
				this.Read_Token_Cache(access_token, refresh_token, timeStamp, expiresIn);
				// OnCacheLookup can overwrite the single-element arrays to supply a token from
				// elsewhere.
				this.OnCacheLookup(GetGrantType(), this.GetClientId(), this.GetClientSecret(), GetServerAuthUrl(), this.GetServerTokenUrl(), GetScope(), access_token, refresh_token, timeStamp, expiresIn);
				// A cached token is used while BufferCopier.Y() is below timestamp plus expiresIn
				// times 1000 times 0.9: timestamp 1,000,000 and expiresIn 3600 give a cutoff of
				// 4,240,000.
				if (access_token[0].Length > 0 && BufferCopier.Y() < timeStamp[0] + expiresIn[0] * 1000L * 0.9) {
					return access_token[0];
				}

				if (fCreateNew) {
					if (this.IsTokenCached()) {
						// When tokenCached is set, a fixed redirect URI is used and state carries
						// a value built from the local address and port through StringUtil.aa and
						// StringUtil.x.
						this.SetRedirectUri("https://oauth.vendor.example/oauth");
						this.StartWebServer();
						string ReturnURL = StringUtil.x(StringUtil.aa("http://localhost:" + GetWebServerPort()));
						SetState(ReturnURL);
					} else if (!GetRedirectUri().Equals("")) {
						this.StartWebServer();
						string ReturnURL = StringUtil.x(StringUtil.aa("http://localhost:" + GetWebServerPort()));
						SetState(ReturnURL);
					}
				}
				// The refresh path is taken when a refresh token is cached and the access token is
				// missing or past the 90% cutoff; setting refreshToken makes
				// GetAuthorizationHeader refresh instead of running a flow.
				if (refresh_token[0].Length > 0 && (access_token[0].Length == 0 || BufferCopier.Y() >= timeStamp[0] + expiresIn[0] * 1000L * 0.9)) {
					xt("Refreshing OAuth token.");
					SetRefreshToken(refresh_token[0]);
				} else {
					xt("Getting OAuth token.");
				}

				string token = GetAuthorizationHeader();
				// The stored and returned token is the header value without its 'Bearer ' prefix,
				// so with encodeBearerToken it is the StringUtil.i(3, ...) form.
				if (token.StartsWith("Bearer ", StringComparison.Ordinal)) {
					token = StringUtil.hi(token, "Bearer ".Length);
				}

				// expiresIn comes from accessTokenExpiry, which keeps its previous value, 1000 by
				// default, when the reply has no expires_in.
				timeStamp[0] = BufferCopier.Y();
				expiresIn[0] = GetAccessTokenExpiryValue();
				string message = ByteBuffer.rP("OAuth token obtained. (timestamp=%lld, expire=%lld)", new object[] { timeStamp[0], expiresIn[0] });
				xt(message);
				Write_Token_Cache(Make_Token_Cache_Settings(), token, this.GetRefreshToken(), timeStamp[0], expiresIn[0], true);
				OnTokenObtained(GetGrantType(), this.GetClientId(), this.GetClientSecret(), GetServerAuthUrl(), this.GetServerTokenUrl(), GetScope(), token, this.GetRefreshToken(), timeStamp[0], expiresIn[0]);
				// The server is stopped whenever fCreateNew is set and it is running, whether or
				// not this call started it.
				if (fCreateNew && ((ListeningWebServer)webServer).k()) {
					this.StopWebServer();
				}
				return token;
			}
		}
		/// <summary>
		/// An entry with the same key is removed and the new one appended at the end. Values are
		/// removed from the highest index down, so for key 1 positions 7, 6, 5 and 4 go without
		/// shifting those still to be removed.
		/// </summary>
		private void Write_Token_Cache(string cachePath, string access_token, string refresh_token, long timestamp, long expiresIn, bool sync) {
			int i = cachedTokenKeys.IndexOf(cachePath);
			if (i >= 0) {
				cachedTokenKeys.RemoveAt(i);
				cachedTokenValues.RemoveAt(i * 4 + 3);
				cachedTokenValues.RemoveAt(i * 4 + 2);
				cachedTokenValues.RemoveAt(i * 4 + 1);
				cachedTokenValues.RemoveAt(i * 4);
			}
			cachedTokenKeys.Add(cachePath);
			cachedTokenValues.Add(access_token);
			cachedTokenValues.Add(refresh_token);
			cachedTokenValues.Add("" + timestamp);
			cachedTokenValues.Add("" + expiresIn);
			// Loading from the file passes sync false, so reading never rewrites the file.
			if (sync) {
				Sync_File(cachePath);
			}
		}
		/// <summary>
		/// Writes only the entry for cachePath, as its key lines followed by four Oauth* lines,
		/// replacing the file's whole content. Nothing happens when no cache file is set, and
		/// finally releases the lock if writing fails.
		/// </summary>
		private void Sync_File(string cachePath) {
			if (this.tokenCacheFile.Length == 0) {
				return;
			}
			bool locked = false;
			xt("Writing OAuth token information to file '" + this.tokenCacheFile + "'.");
			try {
				int i = cachedTokenKeys.IndexOf(cachePath);
				// cachePath ends with a CRLF, so 'OauthToken=' starts a new line.
				string cacheStr = cachePath + "OauthToken=" + cachedTokenValues[i * 4] + "\r\nOauthRefreshToken=" + cachedTokenValues[i * 4 + 1] + "\r\nOauthTokenTimestamp=" + cachedTokenValues[i * 4 + 2] + "\r\nOauthTokenExpiresIn=" + cachedTokenValues[i * 4 + 3];
			
				Lock_File(this.tokenCacheFile);
				locked = true;
				
				Write_To_File(StringUtil.ab(cacheStr), this.tokenCacheFile);
				
				Unlock_File(this.tokenCacheFile);
				locked = false;
			} catch (Exception e) {
				throw new CryptoException(304, "Failed to write OAuth token information to file '" + this.tokenCacheFile + "'. " + CryptoException.H(e));
			} finally {
				if (locked) {
					Unlock_File(this.tokenCacheFile);
				}
			}
		}
		/// <summary>
		///   Write byte array content to specified file
		///   </summary>
		/// <param name="data"> Data to be written to the file </param>
		/// <param name="filePath"> Path to write the data </param>
		private static void Write_To_File(byte[] data, string filePath) {
			FileWriterStream w = null;
			try {
				FileInfoPath f = new FileInfoPath(filePath);
				if (f.q()) { f.N(); }// First delete it if it exists
				w = new FileWriterStream(filePath, "w");
				w.l(data, 0, data.Length);
			} catch (Exception e) {
				throw new CryptoException(e);
			} finally {
				if (w != null) { try { w.q(); } catch (IOException) { } }
			}
		}
		/// <summary>
		/// Takes the lock through a sibling path with '.lock' appended, retrying with vO() between
		/// tries until 2000 past the start by BufferCopier.Y(). An existing lock whose cf.F() is
		/// more than 2000 behind is removed, so a leftover lock cannot block for good. The first
		/// failure text is kept; if there was none, the message says another process holds the
		/// file, and code 0 is used.
		/// </summary>
		private void Lock_File(string filepath) {
			string lockPath = filepath + ".lock";
			long timeout = BufferCopier.Y() + 2000L;
			string errMessage = null;
			while (BufferCopier.Y() < timeout) {
				FileInfoPath cf = new FileInfoPath(lockPath);
				if (!cf.q()) {
					try {
						if (cf.EJ()) {
							xt("Locked file '" + filepath + "' successfully.");
							return;
						}
						if (errMessage == null) {
							errMessage = "Lock file '" + filepath + "' failed.";
						}
					} catch (IOException e) {
						if (errMessage == null) {
							errMessage = CryptoException.H(e);
						}
					}
				} else if (cf.F() < BufferCopier.Y() - 2000L) {
					try {
						cf.N();
					} catch (Exception) {
						// Ignore
					}
				}
				vO();
			}
			if (errMessage == null) {
				errMessage = "The file '" + filepath + "' is already locked by another process.";
			}
			throw new CryptoException(0, errMessage);
		}
		/// <summary>
		/// Returns at once when cf.q() is false for the lock path, so unlocking twice is harmless;
		/// otherwise it retries removal for up to 2000 and throws code 0 with the first error seen.
		/// </summary>
		private void Unlock_File(string filepath) {
			string lockPath = filepath + ".lock";
			string errMessage = null;
			long timeout = BufferCopier.Y() + 2000L;
			while (BufferCopier.Y() < timeout) {
				FileInfoPath cf = new FileInfoPath(lockPath);
				if (cf.q()) {
					try {
						if (cf.N()) {
							xt("Unlocked file '" + filepath + "' successfully.");
							return;
						} 
					} catch (Exception e) {
						if (errMessage == null) {
							errMessage = CryptoException.H(e);
						}
					}
				} else {
					return;
				}
				vO();
			}
			if (errMessage == null) {
				errMessage = "Unlocking file '" + filepath + "' failed.";
			}
			throw new CryptoException(0, errMessage);
		}
		/// <summary>
		/// The key includes the client secret and the scope, so changing either misses entries
		/// cached earlier.
		/// </summary>
		private string Make_Token_Cache_Settings() {
			return Make_Token_Cache_Settings(GetGrantType(), this.GetClientId(), this.GetClientSecret(), GetServerAuthUrl(), this.GetServerTokenUrl(), GetScope());
		}
		/// <summary>
		/// Every line ends with a CRLF, the last one too: grant type 0 and client ID a give a key
		/// starting 'OauthGrantType=0', CRLF, 'OauthClientID=a', CRLF.
		/// </summary>
		private string Make_Token_Cache_Settings(int OAuthGrantType, string ClientID, string ClientSecret, string ServerAuthURL, string ServerTokenURL, string AuthorizationScope) {
			string cacheStr = "OauthGrantType=" + OAuthGrantType + "\r\nOauthClientID=" + ClientID + "\r\nOauthClientSecret=" + ClientSecret + "\r\nOauthServerAuthURL=" + ServerAuthURL + "\r\nOauthServerTokenURL=" + ServerTokenURL + "\r\nOauthAuthorizationScope=" + AuthorizationScope + "\r\n";
			return cacheStr;
		}
		/// <summary>
		/// The file is read only while the memory cache is empty, so after a successful load later
		/// changes to the file are not picked up. A key miss leaves the output arrays as the caller
		/// set them.
		/// </summary>
		private void Read_Token_Cache(string[] access_token, string[] refresh_token, long[] timestamp, long[] expIn) {
			if (cachedTokenKeys.Count == 0) {
				this.Read_Token_From_Cache();
			}
			int i = cachedTokenKeys.IndexOf(Make_Token_Cache_Settings());
			if (i < 0) {
				return;
			} 
			access_token[0] = cachedTokenValues[i * 4];
			refresh_token[0] = cachedTokenValues[i * 4 + 1];
			// Timestamp and expiry are stored as decimal text by Write_Token_Cache and parsed back
			// with long.Parse.
			timestamp[0] = long.Parse(cachedTokenValues[i * 4 + 2]);
			expIn[0] = long.Parse(cachedTokenValues[i * 4 + 3]);
		}
		/// <summary>
		/// Loads the one entry a cache file holds: the file is read under the lock, split into
		/// name=value lines, checked, and added to memory with sync false. Missing fields or parse
		/// errors are reported through NotifyError with code 305 instead of thrown, leaving the
		/// memory cache empty.
		/// </summary>
		private void Read_Token_From_Cache() {
			cachedTokenKeys.Clear();
			cachedTokenValues.Clear();
			if (this.tokenCacheFile.Length == 0) {
				return;
			}
			bool fLocked = false;
			xt("Reading OAuth token information from file '" + this.tokenCacheFile + "'.");
			try {
				FileInfoPath f = new FileInfoPath(this.tokenCacheFile);
				// Unless both f.q() and f.Et() hold, nothing is loaded.
				if (!(f.q() && f.Et())) {
					xt("File '" + this.tokenCacheFile + "' doesn't exist.");
					return;
				}
				Lock_File(this.tokenCacheFile);
				fLocked = true;
				
				byte[] cache = JwtSigner.pC(this.tokenCacheFile);
				Unlock_File(this.tokenCacheFile);
				fLocked = false;
				
				string cacheStr = StringUtil.bW(cache);
				string OAuthGrantType = "";
				string clientIdValue = "";
				string clientSecretValue = "";
				string serverAuthUrlValue = "";
				string serverTokenUrlValue = "";
				string authorizationScope = "";
				string token = "";
				string refreshTokenValue = "";
				string lastRefreshed = "";
				string expiresInStr = "";
				string[] lines = StringUtil.q(cacheStr, "\r\n", true);
				for (int i = 0; i < lines.Length; i++) {
					string line = lines[i];
					// A line ending in '=' gets a trailing space so the split gives two parts for
					// an empty value; any line that still does not split into two parts is logged
					// and skipped.
					if (lines[i].Length > 0 && line.EndsWith("=", StringComparison.Ordinal)) {
						lines[i] = line + " ";
					}
					string[] setting = StringUtil.k(lines[i], "=", true, true);
					if (setting.Length != 2) {
						xt("Invalid OAuth cache file line '" + lines[i] + "', ignoring it.");
						continue;
					}
					if (setting[0].Equals("OauthGrantType")) {
						OAuthGrantType = setting[1];
					}
					if (setting[0].Equals("OauthClientID")) {
						clientIdValue = setting[1];
					}
					if (setting[0].Equals("OauthClientSecret")) {
						clientSecretValue = setting[1];
					}
					if (setting[0].Equals("OauthServerAuthURL")) {
						serverAuthUrlValue = setting[1];
					}
					if (setting[0].Equals("OauthServerTokenURL")) {
						serverTokenUrlValue = setting[1];
					}
					if (setting[0].Equals("OauthAuthorizationScope")) {
						authorizationScope = setting[1];
					}
					if (setting[0].Equals("OauthToken")) {
						token = setting[1];
					}
					if (setting[0].Equals("OauthRefreshToken")) {
						refreshTokenValue = setting[1];
					}
					if (setting[0].Equals("OauthTokenTimestamp")) {
						lastRefreshed = setting[1];
					}
					if (setting[0].Equals("OauthTokenExpiresIn")) {
						expiresInStr = setting[1];
					}
				}
				// Scope may be empty, but every other key setting, the timestamp and the expiry
				// must be present, plus at least one of token and refresh token.
				if (OAuthGrantType.Length == 0) {
					throw new Exception("'OauthGrantType' is missing.");
				}
				if (clientIdValue.Length == 0) {
					throw new Exception("'OauthClientID' is missing.");
				}
				if (clientSecretValue.Length == 0) {
					throw new Exception("'OauthClientSecret' is missing.");
				}
				if (serverAuthUrlValue.Length == 0) {
					throw new Exception("'OauthServerAuthURL' is missing.");
				}
				if (serverTokenUrlValue.Length == 0) {
					throw new Exception("'OauthServerTokenURL' is missing.");
				}
				if (lastRefreshed.Length == 0) {
					throw new Exception("'OauthTokenTimestamp' is missing.");
				}
				if (expiresInStr.Length == 0) {
					throw new Exception("'OauthTokenExpiresIn' is missing.");
				}
				if ((token.Length == 0) && (refreshTokenValue.Length == 0)) {
					throw new Exception("'OauthToken' and'OauthRefreshToken' is missing.");
				}

				string cachePath = Make_Token_Cache_Settings(int.Parse(OAuthGrantType), clientIdValue, clientSecretValue, serverAuthUrlValue, serverTokenUrlValue, authorizationScope);
				Write_Token_Cache(cachePath, token, refreshTokenValue, long.Parse(lastRefreshed), long.Parse(expiresInStr), false);
				xt("Loaded OAuth cache file '" + this.tokenCacheFile + "' successfully.");
			} catch (Exception e) {
				this.NotifyError(305, "Failed to read OAuth token information from file '" + this.tokenCacheFile + "'. " + CryptoException.H(e));
			} finally {
				if (fLocked) {
					Unlock_File(this.tokenCacheFile);
				}
			}
		}
		/// <summary>
		/// Called in every GetOAuthToken before the freshness check; an override may fill or
		/// replace the single-element arrays.
		/// </summary>
		public virtual void OnCacheLookup(int OAuthGrantType, string ClientID, string ClientSecret, string ServerAuthURL, string ServerTokenURL, string AuthorizationScope, string[] OAuthToken, string[] OAuthRefreshToken, long[] OAuthTokenTimestamp, long[] OAuthTokenExpiresIn) {
		}
		/// <summary>
		/// Called after each newly obtained token has been written to the cache.
		/// </summary>
		public virtual void OnTokenObtained(int OAuthGrantType, string ClientID, string ClientSecret, string ServerAuthURL, string ServerTokenURL, string AuthorizationScope, string OAuthToken, string OAuthRefreshToken, long OAuthTokenTimestamp, long OAuthTokenExpiresIn) {
		}
		public void StartWebServer() {
			webServer.c(this.webServerHost, GetWebServerPort());
		}
		public void StopWebServer() {
			webServer.k();
		}
		public override void ResetAuthorizer() {
			ResetFields();
			lV(ConfigBase.Q);
			base.KO(4);
		}
		/// <summary>
		/// canceled is set before the base call, so the wait loops in Authenticate, Implicit_Flow,
		/// WaitInterval and Poll_Device_Token stop at their next check.
		/// </summary>
		public override void CancelAuthorization() {
			canceled = true;
			base.CancelAuthorization();
		}
		/// <summary>
		/// Sends the current access token as a query parameter to tokenInfoUrl and records every
		/// top-level field of the JSON reply, names lowercased, in the two token-info lists. If the
		/// request failed but a body came back, the body is recorded first and then an exception is
		/// raised with e.H() and the reply's error field. A non-JSON reply raises 811.
		/// </summary>
		public void ValidateTokenInfo() {
			tokenInfoFieldValues.Clear();
			tokenInfoFieldNames.Clear();
			CryptoException e = null;
			try {
				lV(ConfigBase.Q);
				lg(tokenInfoUrl + "?access_token=" + GetAccessToken());
				KO(1);
			} catch (CryptoException ex) {
				e = ex;
			}

			string localString = ((ConfigBase)this).j.o(this.gt());
			if (e != null && IsEmpty(localString)) {
				throw e;
			}

			string error = "";
			localString = localString.Trim();
			if (localString.StartsWith("{", StringComparison.Ordinal)) {
				this.responseXml.k();
				this.responseXml.i(true);
				this.responseXml.a(true);
				this.responseXml.yP(localString);
				this.responseXml.ya("/");
				for (JsonEntry nd = this.responseXml.d.W(); nd != null; nd = nd.i()) {
					string tag = nd.M().ToLower(CultureInfo.InvariantCulture);
					string val = nd.x();
					if (tag.Equals("error")) {
						error = val;
					}
					tokenInfoFieldNames.Add(tag);
					tokenInfoFieldValues.Add(val);
				}
			} else {
				throw new CryptoException(811, "Unexpected response: " + localString);
			}
			if (e != null) {
				throw new CryptoException(e.H(), error);
			}
		}
		/// <summary>
		/// Handles this class's settings by name. In each branch Info.P() selects returning the
		/// current value; otherwise the new value is stored and the branch falls through to return
		/// an empty string. Read-only names such as DeviceUserCode or AccessTokenExp act only when
		/// Info.P() holds, and unknown names go to the base.
		/// </summary>
		protected internal override string ProcessSetting(SettingReader Info) {
			if (Info.a("AuthorizationURL")) {
				if (Info.P()) {
					return authorizationUrl;
				}
				authorizationUrl = Info.x();
				// A non-empty AuthorizationURL is used once by the next browser flow in place of a
				// built URL; an empty one turns automatic building back on.
				resetAuthorizationUrl = IsEmpty(authorizationUrl);
			} else if (Info.a("WebServerHost")) {
				if (Info.P()) {
					return this.webServerHost;
				}
				this.webServerHost = Info.x();
			} else if (Info.a("ReUseWebServer")) {
				if (Info.P()) {
					return "" + reuseWebServer;
				}
				reuseWebServer = Info.l();
			} else if (Info.a("AuthorizationTokenType")) {
				if (Info.P()) {
					return GetTokenTypeName();
				}
				SetTokenType(Info.x());
			} else if (Info.a("WebServerResponse")) {
				if (Info.P()) {
					return GetWebServerResponse();
				}
				SetWebServerResponse(Info.x());
			} else if (Info.a("WebServerFailedResponse")) {
				if (Info.P()) {
					return GetWebServerFailedResponse();
				}
				SetWebServerFailedResponse(Info.x());
			} else if (Info.a("PollingInterval")) {
				if (Info.P()) {
					return "" + pollingInterval;
				}
				pollingInterval = Info.E();
			} else if (Info.a("BrowserResponseTimeout")) {
				if (Info.P()) {
					return "" + this.browserResponseTimeout;
				}
				this.browserResponseTimeout = Info.E();
			} else if (Info.a("DeviceUserCode") && Info.P()) {
				return GetResponseParam("user_code");
			} else if (Info.a("TokenInfoURL")) {
				if (Info.P()) {
					return tokenInfoUrl ?? "";
				}
				tokenInfoUrl = Info.H();
			} else if (Info.a("ValidateToken")) {
				this.ValidateTokenInfo();
			} else if (Info.a("TokenInfoFieldCount")) {
				if (Info.P()) {
					return "" + tokenInfoFieldNames.Count;
				}
			} else if (Info.a("TokenInfoFieldName")) {
				if (Info.P()) {
					return "" + tokenInfoFieldNames[Info.r()];
				}
			} else if (Info.a("TokenInfoFieldValue")) {
				if (Info.P()) {
					return "" + tokenInfoFieldValues[Info.r()];
				}
			} else if (Info.a("JWTCertStoreType")) {
				if (Info.P()) {
					return "" + jwtCertStoreType;
				}
				jwtCertStoreType = Info.E();
			} else if (Info.a("JWTCertStore")) {
				if (Info.P()) {
					return jwtCertStore;
				}
				jwtCertStore = Info.x();
			} else if (Info.a("JWTCertStorePassword")) {
				if (Info.P()) {
					return jwtCertStorePassword;
				}
				jwtCertStorePassword = Info.x();
			} else if (Info.a("JWTCertSubject")) {
				if (Info.P()) {
					return jwtCertSubject;
				}
				jwtCertSubject = Info.x();
			} else if (Info.a("JWTIssuer")) {
				if (Info.P()) {
					return jwtIssuer;
				}
				jwtIssuer = Info.x();
			} else if (Info.a("JWTAudience")) {
				if (Info.P()) {
					return jwtAudience;
				}
				jwtAudience = Info.x();
			} else if (Info.a("JWTSubject")) {
				if (Info.P()) {
					return this.jwtSubject;
				}
				this.jwtSubject = Info.x();
			} else if (Info.a("JWTSignatureAlgorithm")) {
				if (Info.P()) {
					return this.Get_JWT_Signature_Algorithm();
				}
				Set_JWT_Signature_Algorithm(Info.x());
			} else if (Info.a("JWTValidityTime")) {
				if (Info.P()) {
					return "" + jwtValidityTime;
				}
				jwtValidityTime = Info.E();
			} else if (Info.a("")) {
				if (Info.P()) {
					return GetServiceAccountKey();
				}
				SetServiceAccountKey(Info.x());
			} else if (Info.a("JWTServiceProvider")) {
				if (Info.P()) {
					return "" + this.jwtServiceProvider;
				}
				this.jwtServiceProvider = Info.E();
			} else if (Info.a("JWTPayload")) {
				if (Info.P()) {
					return jwtPayload;
				}
			} else if (Info.a("JWTXPath")) {
				if (Info.P()) {
					return jwtXml.kE();
				}
				jwtXml.ya(Info.x());
			} else if (Info.a("JWTXText")) {
				if (Info.P()) {
					return jwtXml.kd();
				}
			} else if (Info.a("JWTXChildCount")) {
				if (Info.P()) {
					return "" + jwtXml.kU();
				}
			} else if (Info.a("JWTXChildName")) {
				if (Info.P()) {
					int c = Info.r();
					// An index outside the children falls through to the final empty return.
					if (c >= 0 && c < jwtXml.kU()) {
						return ((JsonEntry)jwtXml.km()[c]).M();
					}
				}
			} else if (Info.a("JWTXChildXText")) {
				if (Info.P()) {
					int c = Info.r();
					if (c >= 0 && c < jwtXml.kU()) {
						return ((JsonEntry)jwtXml.km()[c]).x();
					}
				}
			} else if (Info.a("JWTXElement")) {
				if (Info.P()) {
					return jwtXml.ko();
				}
			} else if (Info.a("JWTXParent")) {
				if (Info.P()) {
					return jwtXml.kp();
				}
			} else if (Info.a("JWTXSubTree")) {
				if (Info.P()) {
					return jwtXml.kY();
				}
			} else if (Info.a("FormVarCount")) { 
				if (Info.P()) { return "" + formVarNames.c(); }
				// Both lists are resized together through F, keeping names and values aligned.
				int count = Info.E();
				formVarNames.F(count);
				formVarValues.F(count);
			} else if (Info.a("FormVarValue")) {
				int Index = Info.r();
				// An index at or past the count returns an empty string without storing anything,
				// so FormVarCount must be set first.
				if (Index >= formVarValues.c()) { return ""; }
				if (Info.P()) { return formVarValues.Y(Index); }
				formVarValues.u(Index, Info.x());
				return "";
			} else if (Info.a("FormVarName")) {
				int Index = Info.r();
				if (Index >= formVarNames.c()) { return ""; }
				if (Info.P()) { return formVarNames.Y(Index); }
				formVarNames.u(Index, Info.x());
				return "";
			} else if (Info.a("Office365Resource")) {
				if (Info.P()) {
					return Get_Office365_Resource();
				}
				Set_Office365_Resource(Info.x());
				return "";
			} else if (Info.a("Office365ServiceCapability")) {
				if (Info.P()) {
					return this.office365ServiceCapability;
				}
				this.office365ServiceCapability = Info.x();
				return "";
			} else if (Info.a("Office365ServiceAPIVersion")) {
				if (Info.P()) {
					return this.office365ServiceApiVersion;
				}
				this.office365ServiceApiVersion = Info.x();
				return "";
			} else if (Info.a("Office365ServiceEndpoint")) {
				if (Info.P()) {
					return office365ServiceEndpoint;
				}
				return "";
			} else if (Info.a("IncludeEmptyRedirectURI")) {
				if (Info.P()) { if (includeEmptyRedirectUri == false) { return "False"; } else { return "True"; } }
				includeEmptyRedirectUri = Info.l();
			} else if (Info.a("AccessTokenExp") && Info.P()) {
				return "" + GetAccessTokenExpiryValue();
			} else if (Info.a("AuthMethod")) {
				if (Info.P()) {
					return "" + authMethod;
				}
				authMethod = Info.E();
			} else if (Info.a("CodeChallengeMethod") || Info.a("PKCEChallengeEncoding")) {
				if (Info.P()) { return "" + codeChallengeMethod; }
				codeChallengeMethod = Info.E();
			} else if (Info.a("DeviceGrantType")) { 
				if (Info.P()) { return deviceGrantType; }
				deviceGrantType = Info.x();
			} else if (Info.a("CreateNoWindow")) {
				if (Info.P()) {
					return "" + createNoWindow;
				}
				createNoWindow = Info.l();
			} else if (Info.a("EncodeBearerToken")) {
				if (Info.P()) { if (encodeBearerToken == false) { return "False"; } else { return "True"; } }
				encodeBearerToken = Info.l();
			} else if (Info.a("ResponseSuccessHeading")) {
				if (Info.P()) {
					return successHeading;
				}
				// Changing a heading or message empties the stored page so HandleRedirect rebuilds
				// it from the new text on the next redirect.
				successHeading = Info.H();
				webServerResponse = "";
			} else if (Info.a("ResponseSuccessMessage")) {
				if (Info.P()) {
					return this.successMessage;
				}
				this.successMessage = Info.H();
				webServerResponse = "";
			} else if (Info.a("ResponseFailureHeading")) {
				if (Info.P()) {
					return failureHeading;
				}
				failureHeading = Info.H();
				webServerFailedResponse = "";
			} else if (Info.a("ResponseFailureMessage")) {
				if (Info.P()) {
					return this.failureMessage;
				}
				this.failureMessage = Info.H();
				webServerFailedResponse = "";
			} else if (Info.a("ResponseHelpURL")) {
				if (Info.P()) {
					return this.helpUrl;
				}
				this.helpUrl = Info.H();
				// Links and images appear on both pages, so both stored pages are emptied.
				this.ClearCachedHTMLResponses();
			} else if (Info.a("ResponseLicenseURL")) {
				if (Info.P()) {
					return licenseUrl;
				}
				licenseUrl = Info.H();
				this.ClearCachedHTMLResponses();
			} else if (Info.a("ResponseCompanyURL")) {
				if (Info.P()) {
					return this.companyUrl;
				}
				this.companyUrl = Info.H();
				this.ClearCachedHTMLResponses();
			} else if (Info.a("ResponseProductURL")) {
				if (Info.P()) {
					return this.productUrl;
				}
				this.productUrl = Info.H();
				this.ClearCachedHTMLResponses();
			} else if (Info.a("ResponseProductImage")) {
				if (Info.P()) {
					return productImage;
				}
				productImage = Info.H();
				this.ClearCachedHTMLResponses();
			} else if (Info.a("ResponseCompanyImage")) {
				if (Info.P()) {
					return this.companyImage;
				}
				this.companyImage = Info.H();
				this.ClearCachedHTMLResponses();
			} else if (Info.a("Microsoft365AdminConsentTenant") && Info.P()) {
				return this.adminConsentTenant;
			} else if (Info.a("Microsoft365AdminConsentError") && Info.P()) {
				return adminConsentError;
			} else if (Info.a("Microsoft365AdminConsentErrorDesc") && Info.P()) {
				return adminConsentErrorDescription;
			} else if (Info.a("Username") || Info.a("PasswordGrantUsername")) {
				if (Info.P()) {
					return username;
				}
				username = Info.H();
			} else if (Info.a("IncludeClientCredsInBody")) {
				if (Info.P()) { return "" + includeClientCredsInBody; }
				includeClientCredsInBody = Info.l();
			} else if (Info.a("PKCEVerifier")) {
				if (Info.P()) { return GetPkceVerifier(); }
				this.SetPkceVerifier(Info.x());
			}
			else {
				return base.ProcessSetting(Info);
			}
			return "";
		}
		/// <summary>
		/// After the base wait, even if it throws, a pending hand-off is completed with
		/// responseWaiter.D() when running on the brh context and responseWaiter.u() is still
		/// false.
		/// </summary>
		internal override void ProcessWaitMessages(int timeout) {
			try {
				base.ProcessWaitMessages(timeout);
			} finally {
				if (object.ReferenceEquals(ArrayHelper.g(), brh) && !responseWaiter.u()) {
					responseWaiter.D();
				}
			}
		}
		/// <summary>
		/// Holds the gwt lock and calls ArrayHelper.H(gwt, 20) until responseWaiter.u() turns true,
		/// with ArrayHelper.S(gwt) before and after the loop.
		/// </summary>
		private void Wait_For_Response() {
			lock (gwt) {
				ArrayHelper.S(gwt);
				while (!responseWaiter.u()) {
					ArrayHelper.H(gwt, 20);
				}
				ArrayHelper.S(gwt);
			}
		}
		/// <summary>
		/// Empty pages are rebuilt from the current texts the next time HandleRedirect needs them.
		/// </summary>
		private void ClearCachedHTMLResponses() {
			webServerResponse = "";
			webServerFailedResponse = "";
		}
		/// <summary>
		/// Builds a self-contained page with inline CSS. Help and license links and the product and
		/// company images appear only when their settings are non-empty; header and message are
		/// inserted as they are, so they may contain markup.
		/// </summary>
		private string CreateDefaultHTMLResponseBody(string header, string message) {
			string menuLogo = "";
			string footerLogo = "";

			// build helpLink if any
			string helpLink = this.helpUrl.Length > 0 ?
				("            <a href=\"" + this.helpUrl + "\" target=\"_blank\">Help</a>\n") : "";

			// build licenseLink is any
			string licenseLink = licenseUrl.Length > 0 ?
				("            <a href=\"" + licenseUrl + "\" target=\"_blank\">License</a>\n") : "";

			// build menuLogo if any
			if (productImage.Length > 0) {
				menuLogo = "            <div class=\"product-icon\">\n" +
						   "              <a href=\"" + this.productUrl + "\">\n" +
						   "                " + GetProductIconHtml() + "\n" +
						   "              </a>\n" +
						   "            </div>\n";
			}

			// build companyLogo if any
			if (this.companyImage.Length > 0) {
				footerLogo = "            <div class=\"logo\">\n" +
					   "              <a href=\"" + this.companyUrl + "\">\n" +
					   "                " + GetCompanyLogoHtml() + "\n" +
					   "              </a>\n" +
					   "            </div>\n";
			}

			return "<!DOCTYPE html>\n" +
				   "<html xmlns=\"http://www.w3.org/1999/xhtml\">\n" +
				   "<head>\n" +
				   "  <title>" + header + "</title>\n" +
				   "  <style>\n" +
				   "      body {\n" +
				   "        font: 16px \"Segoe UI\", \"Helvetica Neue\", Tahoma, Arial, Verdana, sans-serif;\n" +
				   "        color: #373f43;\n" +
				   "        margin: 0;\n" +
				   "        padding: 0;\n" +
				   "        width: 100%;\n" +
				   "        height: 100%;\n" +
				   "      }\n" +
				   "      img {\n" +
				   "        width: 100%;\n" +
				   "      }\n" +
				   "      #header_container {\n" +
				   "        height: 70px;\n" +
				   "        position: fixed;\n" +
				   "        top: 0;\n" +
				   "        border-bottom: solid 1px gainsboro;\n" +
				   "        background-color: #fff;\n" +
				   "        z-index: 900;\n" +
				   "      }\n" +
				   "      #main .container {\n" +
				   "        width: 100vw;\n" +
				   "        height: 100vh;\n" +
				   "        text-align: center;\n" +
				   "      }\n" +
				   "      .menu-row {\n" +
				   "        display: flex;\n" +
				   "        align-items: center;\n" +
				   "        justify-content: space-between;\n" +
				   "        flex-flow: wrap;\n" +
				   "        min-height: 70px;\n" +
				   "        padding: 0 15px;\n" +
				   "        position: relative;\n" +
				   "      }\n" +
				   "      .row *,\n" +
				   "      .row ::after,\n" +
				   "      .row ::before {\n" +
				   "        -webkit-box-sizing: border-box;\n" +
				   "        -moz-box-sizing: border-box;\n" +
				   "        box-sizing: border-box;\n" +
				   "      }\n" +
				   "      .section-menu {\n" +
				   "        width: 100%;\n" +
				   "      }\n" +
				   "      .section-menu .row,\n" +
				   "      #submenu_container .row {\n" +
				   "        margin: 0;\n" +
				   "      }\n" +
				   "      .menu-logo-column {\n" +
				   "        width: 20% \\9;\n" +
				   "      }\n" +
				   "      a {\n" +
				   "        color: #177cb8;\n" +
				   "        text-decoration: none;\n" +
				   "      }\n" +
				   "      #footer {\n" +
				   "        position: absolute;\n" +
				   "        bottom: 0;\n" +
				   "        width: 100%;\n" +
				   "        height: 2.5rem;\n" +
				   "      }\n" +
				   "      .fixed-footer {\n" +
				   "        width: 100%;\n" +
				   "        position: fixed;\n" +
				   "        bottom: 0;\n" +
				   "        border-top: solid 1px #f1f1f1;\n" +
				   "        padding: 1em 0;\n" +
				   "      }\n" +
				   "      .result {\n" +
				   "        width: calc(100% - 40px);\n" +
				   "        max-width: 500px;\n" +
				   "        left: 0;\n" +
				   "        right: 0;\n" +
				   "        margin-left: auto;\n" +
				   "        margin-right: auto;\n" +
				   "        position: absolute;\n" +
				   "        top: calc(50% - 50px);\n" +
				   "        -ms-transform: translateY(-50%);\n" +
				   "        transform: translateY(-50%);\n" +
				   "        padding: 20px;\n" +
				   "      }\n" +
				   "      @media screen and (max-width: 901px) {\n" +
				   "        .result {\n" +
				   "          top: 50%;\n" +
				   "        }\n" +
				   "      }\n" +
				   "      .result-container {\n" +
				   "        width: 100%;\n" +
				   "        height: 100%;\n" +
				   "        border-radius: 5px;\n" +
				   "        border: 1px #cecece solid;\n" +
				   "      }\n" +
				   "      .result-header {\n" +
				   "        padding: 15px 30px;\n" +
				   "        border-bottom: 1px #cecece solid;\n" +
				   "        text-align: center;\n" +
				   "        font-weight: bolder;\n" +
				   "      }\n" +
				   "      .result-body {\n" +
				   "        padding: 50px 30px 30px;\n" +
				   "      }\n" +
				   "      .product-icon {\n" +
				   "        width: 150px;\n" +
				   "        height: auto;\n" +
				   "        margin: 30px auto 60px;\n" +
				   "      }\n" +
				   "      .result-body p {\n" +
				   "        font-size: 15px;\n" +
				   "        text-align: center;\n" +
				   "        margin: 0 0 5px 0;\n" +
				   "      }\n" +
				   "      .result-legal {\n" +
				   "        padding: 10px;\n" +
				   "        font-size: 13px;\n" +
				   "      }\n" +
				   "      .result-legal .left {\n" +
				   "        float: left;\n" +
				   "      }\n" +
				   "      .result-legal .left .logo {\n" +
				   "        width: 120px;\n" +
				   "        display: block;\n" +
				   "      }\n" +
				   "      .result-legal .left .logo > svg {\n" +
				   "        width: 100%;\n" +
				   "      }\n" +
				   "      .result-legal .right {\n" +
				   "        text-align: right;\n" +
				   "      }\n" +
				   "      .result-legal .right a {\n" +
				   "        color: #aeaeae;\n" +
				   "        margin: 0 5px;\n" +
				   "      }\n" +
				   "    </style>\n" +
				   "</head>\n" +
				   "<body>\n" +
				   "  <div id=\"main\">\n" +
				   "    <div class=\"container\">\n" +
				   "      <div class=\"result\">\n" +
				   "        <div class=\"result-container\">\n" +
				   "          <div class=\"result-header\">" + header + "</div>\n" +
				   "          <div class=\"result-body\">\n" +
				   menuLogo +
				   "            <div class=\"result-text\">\n" +
				   "              <p>" + message + "</p>\n" +
				   "            </div>\n" +
				   "          </div>\n" +
				   "        </div>\n" +
				   "        <div class=\"result-legal\">\n" +
				   "          <div class=\"left\">\n" +
				   footerLogo +
				   "          </div>\n" +
				   "          <div class=\"right\">\n" +
				   helpLink +
				   licenseLink +
				   "          </div>\n" +
				   "        </div>\n" +
				   "      </div>\n" +
				   "    </div>\n" +
				   "  </div>\n" +
				   "</body>\n" +
				   "</html>";
		}
		/// <summary>
		/// Handles one browser request to the local server: parses the query, updates state for the
		/// current flow, builds the HTTP reply, lets RespondToBrowser change it, sends it and, for
		/// the root path, ends the browser wait.
		/// </summary>
		internal void HandleRedirect(string connectionId, string requestPath) {
			// Called outside the brh context, the request is handed to responseWaiter and this
			// call blocks until it has been handled there.
			if (brh != null && !object.ReferenceEquals(ArrayHelper.g(), brh)) {
				responseWaiter.x(connectionId, requestPath);
				Wait_For_Response();
				return;
			}
			string path = requestPath;
			string query = "";
			int pos = requestPath.IndexOf("?", StringComparison.Ordinal);
			// pos > 0 means a '?' at the very start is not treated as the query separator.
			if (pos > 0) {
				path = StringUtil.c(requestPath, 0, pos);
				query = StringUtil.hi(requestPath, pos + 1);
			}
			bool authorized = false;
			PathSegments pairs = new PathSegments();
			SplitInto(query, "&", pairs);
			// Clearing also drops the authorization URL parameters, so the next URL is built from
			// scratch.
			responseParams.Clear();
			PathSegments pair = new PathSegments();
			for (int i = 0; i < pairs.c(); i++) {
				pair.E();
				SplitInto(pairs.Y(i), "=", pair);
				// Pieces that do not split into exactly two parts, such as a name without '=', are
				// skipped; values go through StringUtil.E.
				if (pair.c() == 2) {
					pair.u(1, StringUtil.E(pair.Y(1)));
					responseParams.Add(new FormParam(pair.Y(0), pair.Y(1), false));
				}
			}
			if (grantType == 4) {
				for (int i = 0; i < responseParams.Count; i++) {
					string name = ((FormParam)responseParams[i]).S().ToLower(CultureInfo.InvariantCulture);
					string value = ((FormParam)responseParams[i]).g();
					if (name.Equals("tenant")) {
						this.adminConsentTenant = value;
					} else if (name.Equals("admin_consent")) {
						// admin_consent counts as granted when StringUtil.hm matches it with
						// 'true'; tenant, error and error_description are kept for the
						// Microsoft365AdminConsent* settings.
						authorized = StringUtil.hm(value, "true");
						adminConsentGranted = authorized;
					} else if (name.Equals("error")) {
						adminConsentError = value;
					} else if (name.Equals("error_description")) {
						adminConsentErrorDescription = value;
					}
				}
			} else if (IsGrantType(1)) {
				// The implicit grant returns the token in the URL fragment, which browsers do not
				// send to servers. The first request therefore gets a page whose script calls
				// /vendorURLFragmentResolver with the fragment as query, and that second request
				// is then treated as '/'.
				if (!path.Equals("/vendorURLFragmentResolver")) {
					string page = "<!DOCTYPE html>\n<html lang=\"en\">\n    <HEAD>\n      <script>\n          window.onload = function(e) {\n              var url = window.location.href\n              var pos = url.indexOf('#')\n              var para = url.substring(pos + 1)\n              var getUrl = '" + (webServer.xV() ? "https://" : "http://") + webServer.sp() + ":" + webServer.sI() + "/vendorURLFragmentResolver?' + para\n              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n              http.open('GET', getUrl, true);\n              http.send(null);\n          }\n      </script>\n    </HEAD>\n    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n</HTML>";
					// Content-Length uses page.Length, a character count, which matches the bytes
					// sent while the page is ASCII.
					string fragmentResponse = "HTTP/1.1 200 OK\r\nContent-Length: " + page.Length + "\r\nContent-Type: text/html\r\n";
					fragmentResponse = fragmentResponse + "\r\n" + page;
					webServer.u(connectionId, StringUtil.ab(fragmentResponse));
					return;
				}
				path = "/";
				for (int i = 0; i < responseParams.Count; i++) {
					string name = ((FormParam)responseParams[i]).S().ToLower(CultureInfo.InvariantCulture);
					string value = ((FormParam)responseParams[i]).g();
					if (name.Equals("access_token")) {
						this.SetAccessToken(value);
						authorized = true;
					} else if (name.Equals("refresh_token")) {
						SetRefreshToken(value);
					} else if (name.Equals("token_type")) {
						SetTokenType(value);
					} else if (name.Equals("expires_in")) {
						Set_Access_Token_Expiry(value);
					} else if (name.Equals("code")) {
						SetAuthorizationCode(value);
					}
				}
			} else {
				// The first parameter named code, compared case-insensitively, wins.
				for (int i = 0; i < responseParams.Count; i++) {
					if (EqualsIgnoreCase(((FormParam)responseParams[i]).S(), "code")) {
						authorizationCode = ((FormParam)responseParams[i]).g();
						authorized = true;
						break;
					}
				}
			}
			bool notFound = false;
			// Any other path gets a 404 and leaves the wait running, so a side request such as
			// /favicon.ico does not end the flow.
			if (path != null && !path.Equals("/")) {
				notFound = true;
			}
			if (webServerResponse.Length == 0) {
				webServerResponse = CreateDefaultHTMLResponseBody(successHeading, this.successMessage);
			}
			if (webServerFailedResponse.Length == 0) {
				webServerFailedResponse = CreateDefaultHTMLResponseBody(failureHeading, this.failureMessage);
			}
			// Headers without a status line get 200 OK added below.
			string[] headers = new string[] { "Content-Type: text/html\r\n" };
			string[] body = new string[] { authorized ? webServerResponse : webServerFailedResponse };
			if (notFound) {
				headers[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
				body[0] = "Not Found";
			}
			xt("Redirecting to the embedded web server.");
			// The sink may replace headers[0] and body[0]; the steps after it complete whatever it
			// returns.
			this.RespondToBrowser(path, query, headers, body);
			string response = headers[0];
			// Missing parts are filled in: a status line, a final CRLF, and a Content-Length from
			// body[0].Length, a character count, before the blank line and the body.
			if (!response.StartsWith("HTTP/", StringComparison.Ordinal)) {
				response = "HTTP/1.1 200 OK\r\n" + response;
			}
			if (!response.EndsWith("\r\n", StringComparison.Ordinal)) {
				response += "\r\n";
			}
			if (response.IndexOf("Content-Length", StringComparison.Ordinal) < 0) {
				response = response + "Content-Length: " + body[0].Length + "\r\n";
			}
			response = response + "\r\n" + body[0];
			webServer.u(connectionId, StringUtil.aa(response));
			webServer.D(connectionId);
			// Only a request for '/' ends the wait, through the same x(false) used for cancel and
			// timeout, followed by F().
			if (!notFound) {
				webServer.x(false);
				webServer.F();
			}
		}
		/// <summary>
		/// Headers and body come as single-element arrays so the sink can replace them; without a
		/// sink they stay as given.
		/// </summary>
		public virtual void RespondToBrowser(string path, string query, string[] headers, string[] body) {
			if (eventSink != null) {
				eventSink.I(path, query, headers, body);
			}
		}
		///<summary>Used to launch a browser to the authorization URL for the web server flow.</summary>
		public virtual void LaunchBrowserPrompt(string[] URL, string[] command) {
			// Without a sink, URL and command pass through unchanged.
			if (eventSink != null) {
				eventSink.n(URL, command);
			}
		}
		/// <summary>
		/// This and the following notifications forward to the sink when one exists and are dropped
		/// otherwise.
		/// </summary>
		public override void NotifyStatus(int code, string message) {
			if (eventSink != null) {
				eventSink.A(code, message);
			}
		}
		public override void NotifyHeaderField(string field, int index, string value, string extra) {
			if (eventSink != null) {
				eventSink.a(field, index, value);
			}
		}
		public override void NotifyFlags(string name, bool[] flags) {
			if (eventSink != null) {
				eventSink.q(name, flags);
			}
		}
		/// <summary>
		/// The base handler runs before the sink is told.
		/// </summary>
		public override void NotifyCodedMessage(int code, string message) {
			base.NotifyCodedMessage(code, message);
			if (eventSink != null) {
				eventSink.V(code, message);
			}
		}
		public override void NotifyPair(string name, string value) {
			if (eventSink != null) {
				eventSink.P(name, value);
			}
		}
		public override void NotifyDetails(string first, string second, string third, string fourth, string fifth, bool flag) {
			if (eventSink != null) {
				eventSink.n(first, second, third, fourth, fifth, flag);
			}
		}
		/// <summary>
		/// Code, data and end notifications are forwarded only for direction 1.
		/// </summary>
		public override void NotifyCode(int direction) {
			if (direction == 1 && eventSink != null) {
				eventSink.P(direction);
			}
		}
		public override void NotifyData(int direction, long bytesTransferred, int percentDone, byte[] data) {
			if (direction == 1 && eventSink != null) {
				eventSink.t(direction, bytesTransferred, percentDone, data);
			}
		}
		public override void NotifyEnd(int direction) {
			if (direction == 1 && eventSink != null) {
				eventSink.W(direction);
			}
		}
		public override void NotifyError(int code, string message) {
			if (eventSink != null) {
				eventSink.I(code, message);
			}
		}
		public override void NotifyEntry(string name, int index, string value) {
			if (eventSink != null) {
				eventSink.o(name, index, value);
			}
		}
		public override void NotifyResult(int code, string name, string value) {
			if (eventSink != null) {
				eventSink.w(code, name, value);
			}
		}
		/// <summary>
		/// Collects standard-error lines from a launched browser command; LaunchBrowser raises an
		/// exception when anything was collected.
		/// </summary>
		private sealed class ErrorCollector {
			public StringBuilder errorText;
			public ErrorCollector() { }
			internal void OnErrorData(object sender, DataReceivedEventArgs e) {
				// Null marks the end of the stream and empty lines are skipped, so blank output
				// does not count as an error.
				if (!string.IsNullOrEmpty(e.Data)) {
					errorText.Append(e.Data + Environment.NewLine);
				}
			}
		}
	}
}

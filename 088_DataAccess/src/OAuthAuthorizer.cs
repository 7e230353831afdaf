/*
 * Obtains OAuth access tokens through several flows, chosen by flowType and grantMode: a browser
 * redirect to an embedded web server, a code the caller supplies, device-code polling, a signed
 * JWT assertion, password, client credentials, or an admin-consent round trip. GetAccessToken is
 * the outer entry point. It first checks an in-memory token cache, which can be loaded from and
 * written back to a lock-guarded file, and otherwise calls GetAuthorization, which dispatches to
 * the flow methods. Those methods build form-encoded bodies for PostTokenRequest, which parses the
 * JSON reply into the shared parameters list and copies the token fields into this object's state.
 * HandleRedirect takes the browser's return request, pulls the code or token out of its query and
 * answers with a generated HTML page, while ConfigureParameter reads and writes the many settings
 * by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace DataAccess {
	/// <summary>
	/// Performs the OAuth authorization flows and keeps the resulting tokens.
	/// </summary>
	internal class OAuthAuthorizer : ComponentBase {

		#region Private Fields
		/// <summary>
		/// Event receiver, set only when the owner passed to the constructor is an oUU; every relay
		/// and event method below checks it for null before forwarding.
		/// </summary>
		private oUU events;
		private string accessToken;
		private string authCode;
		private string scope;
		private string authorizationUrl;
		private string clientId;
		/// <summary>
		/// Chooses the branch in GetAuthorization: 0 and 3 defer to grantMode, 1 runs
		/// AuthorizeManually, 2 runs AuthorizeDevice and 4 runs AuthorizeWithJwt. Value 3 also
		/// blanks the browser command, so the URL is built but no browser is started.
		/// </summary>
		private int flowType;
		private string clientSecret;
		private string refreshToken;
		private string redirectUri;
		private string serverAuthUrl;
		private string serverTokenUrl;
		private HttpGetHandler webServer;
		/// <summary>
		/// Queue for redirect requests that reach HandleRedirect while DictionaryUtil.n() differs
		/// from the J member; CheckReceiveTimeouts flushes it, and WaitForRedirectQueue blocks the
		/// caller until it is empty.
		/// </summary>
		private BatchWriter redirectQueue;
		/// <summary>
		/// Shared parser for token responses, the service discovery reply and token info replies;
		/// each of those calls resets it before loading new text.
		/// </summary>
		private Scanner jsonParser;
		/// <summary>
		/// Holds the decoded payload of the last JWT-shaped access token, and the JWTX* settings
		/// and Xml* accessors read their values from it.
		/// </summary>
		private Scanner jwtParser;
		/// <summary>
		/// 0 after a token_type of "bearer", 1 after "mac"; GetAuthorization rejects any value
		/// other than 0.
		/// </summary>
		private int tokenType;
		private int browserTimeout;
		private long browserDeadline;
		/// <summary>
		/// Set by vs() and cleared at the start of GetAuthorization; the wait loops in WaitSeconds,
		/// PollDeviceToken and WaitForRedirect stop when it is true.
		/// </summary>
		private bool cancelled;
		/// <summary>
		/// Sub-mode read only when flowType is 0 or 3, kept within 0..4 by its setter: 1 runs
		/// AuthorizeImplicit, 2 RequestPasswordToken, 3 RequestClientCredentialsToken, 4
		/// RequestAdminConsent, and 0 the authorization-code exchange.
		/// </summary>
		private int grantMode;
		private string clientAssertion;
		private int jwtCertStoreType;
		private int jwtServiceProvider;
		private int authMethod;
		/// <summary>
		/// 0 turns PKCE off, 1 sends the verifier itself as the challenge, and 2 sends its SHA256
		/// digest with method S256; UsePkce(true) selects 2.
		/// </summary>
		private int pkceMethod;
		private bool useRelay;
		private bool includeClientCredsInBody;
		/// <summary>
		/// While true, each flow rebuilds authorizationUrl. Setting AuthorizationURL to a non-empty
		/// value clears it, and every flow sets it back to true after use, so a custom URL serves
		/// one attempt only.
		/// </summary>
		private bool useDefaultAuthorizationUrl = true;
		private string username = "";
		/// <summary>
		/// Mixed list. Entries flagged critical are outgoing authorization-URL parameters, whether
		/// the caller added them or AddParameter did. Unflagged entries are the fields of the last
		/// token response or redirect query. PostTokenRequest and HandleRedirect clear the whole
		/// list, request entries included.
		/// </summary>
		private ObjectList3 parameters = new ObjectList3();
		private bool reuseWebServer = true;
		private bool allowLaunchBrowser = true;
		private string webServerHost = "localhost";
		private string webServerResponse = "";
		private string webServerFailedResponse = "";
		/// <summary>
		/// Seconds to wait before each device-token poll; the interval field of the device-code
		/// reply overwrites it.
		/// </summary>
		private int pollingInterval = 5;
		/// <summary>
		/// Holds the last expires_in value taken by SetExpiresIn. PollDeviceToken also counts it
		/// down by pollingInterval on each attempt, and GetAccessToken stores it as the cached
		/// token lifetime.
		/// </summary>
		private int remainingPollTime = 1000;
		/// <summary>
		/// Sent as the state parameter. HandleRedirect acts on a redirect only when it carries this
		/// exact value, or when this field is empty.
		/// </summary>
		private string state = "";
		private string responseType = "";
		private string tokenInfoUrl = "";
		private ObjectList3 tokenInfoNames = new ObjectList3();
		private ObjectList3 tokenInfoValues = new ObjectList3();
		private string jwtPayload = "";
		private string jwtCertStore = "";
		private string jwtCertStorePassword = "";
		private string jwtCertSubject = "*";
		private string jwtSubject = "";
		private string jwtIssuer = "";
		private string jwtAudience = "";
		private string jwtSignatureAlgorithm = "";
		private int jwtValidityTime = 3600;
		private string privateKeyJson = "";
		/// <summary>
		/// Parallel lists of extra form fields that are appended to token request bodies;
		/// SetResource keeps the "resource" entry aligned at the same index in both lists.
		/// </summary>
		private StringList formVarNames = new StringList();
		private StringList formVarValues = new StringList();
		private string office365Capability = "";
		private string office365ApiVersion = "";
		private string office365Endpoint = "";
		private string adminConsentTenant = "";
		private string adminConsentError = "";
		private string adminConsentErrorDesc = "";
		private bool includeEmptyRedirect = true;
		private bool throwOnMissingToken = true;
		/// <summary>
		/// Filled by CreatePkceChallenge while BuildAuthorizationUrl runs, then sent back as
		/// code_verifier by RequestToken, so both steps must run on the same instance with no reset
		/// in between.
		/// </summary>
		private string pkceVerifier = "";
		/// <summary>
		/// An empty path turns off file persistence, and the cache then lives only in cacheKeys and
		/// cacheValues.
		/// </summary>
		private string tokenCacheFile = "";
		private IList<string> cacheKeys = new List<string>();
		/// <summary>
		/// Stores four strings per key in cacheKeys, at index*4 onward: token, refresh token,
		/// timestamp and expires. Key 2, for example, owns positions 8 to 11.
		/// </summary>
		private IList<string> cacheValues = new List<string>();
		private string deviceGrantType = "http://oauth.net/grant_type/device/1.0";
		private bool encodeBearerToken = true;
		private bool createNoWindow = true;
		private string responseSuccessHeading = "";
		private string responseSuccessMessage = "";
		private string responseFailureHeading = "";
		private string responseFailureMessage = "";
		private string responseHelpUrl = "";
		private string responseLicenseUrl = "";
		private string responseProductUrl = "";
		private string responseCompanyUrl = "";
		private string responseProductImage = "";
		private string responseCompanyImage = "";
		#endregion

		/// <summary>
		/// Creates the helpers bound to this instance and renders both response pages with the
		/// default texts. Image and link settings are still empty at this point, so the first pages
		/// carry no logos or links. Finally it resets the OAuth state.
		/// </summary>
		public OAuthAuthorizer(object owner, object debug) : base(owner, debug) {
			if (owner is oUU) {
				events = (oUU)owner;
			}
			webServer = new HttpGetHandler(this, debug);
			redirectQueue = new BatchWriter(this, debug);
			jsonParser = new Scanner(this, debug);
			jwtParser = new Scanner(this, debug);
			OK(1);
			responseSuccessHeading = "Authorization Successful";
			responseSuccessMessage = "Access to your account was successfully authorized. You may now close this window.";
			responseFailureHeading = "Authorization Failed";
			responseFailureMessage = "Access to your account could not be authorized. Please check your user and connection details and try again.";
			webServerResponse = BuildResponsePage(responseSuccessHeading, responseSuccessMessage);
			webServerFailedResponse = BuildResponsePage(responseFailureHeading, responseFailureMessage);
			ResetOAuthState();
		}

		public string AccessToken() {
			return accessToken;
		}
		public void AccessToken(string value) {
			accessToken = value;
		}

		/// <summary>
		/// Reads remainingPollTime, the field SetExpiresIn fills from expires_in and that device
		/// polling also decrements.
		/// </summary>
		public int ExpiresIn() {
			return RemainingPollTime();
		}

		public string AuthCode() {
			return authCode;
		}
		public void AuthCode(string value) {
			authCode = value;
		}

		public string Scope() {
			return scope;
		}
		public void Scope(string value) {
			scope = value;
		}

		public string ClientId() {
			return clientId;
		}
		public void ClientId(string value) {
			clientId = value;
		}

		public int FlowType() {
			return flowType;
		}
		public void FlowType(int value) {
			flowType = value;
		}

		public string PkceVerifier() {
			return pkceVerifier;
		}
		public void PkceVerifier(string value) {
			pkceVerifier = value;
		}

		public string ClientSecret() {
			return clientSecret;
		}
		public void ClientSecret(string value) {
			clientSecret = value;
		}

		public virtual int GrantMode() {
			return grantMode;
		}
		/// <summary>
		/// Out-of-range values fall back to 0, so 7 or -1 both select the authorization-code
		/// exchange.
		/// </summary>
		public virtual void GrantMode(int value) {
			grantMode = value;
			if (grantMode < 0 || grantMode > 4) {
				grantMode = 0;
			}
		}

		public ObjectList3 Parameters() {
			return parameters;
		}

		public string RefreshToken() {
			return refreshToken;
		}
		public void RefreshToken(string value) {
			refreshToken = value;
		}

		public string RedirectUri() {
			return redirectUri;
		}
		public void RedirectUri(string value) {
			redirectUri = value;
		}

		public string ServerAuthUrl() {
			return serverAuthUrl;
		}
		public void ServerAuthUrl(string value) {
			serverAuthUrl = value;
		}

		public string ServerTokenUrl() {
			return serverTokenUrl;
		}
		public void ServerTokenUrl(string value) {
			serverTokenUrl = value;
		}

		/// <summary>
		/// The match ignores case. Names other than bearer and mac, such as "pop", leave tokenType
		/// unchanged. A null value throws from ToLower.
		/// </summary>
		public void TokenType(string value) {
			value = value.ToLower(CultureInfo.InvariantCulture);
			if (value.Equals("bearer")) {
				tokenType = 0;
				return;
			}
			if (value.Equals("mac")) {
				tokenType = 1;
			}
		}

		public string TokenTypeName() {
			switch (tokenType) {
				case 0:
					return "Bearer";
				case 1:
					return "MAC";
				default:
					return "Unknown";
			}
		}

		public int RemainingPollTime() {
			return remainingPollTime;
		}

		/// <summary>
		/// Null or empty input keeps the previous value; otherwise the text is converted by
		/// EmptyBytes.S.
		/// </summary>
		private void SetExpiresIn(string value) {
			if (!IsEmpty(value)) {
				remainingPollTime = ((EmptyBytes)this).S(value);
			}
		}

		public string PrivateKeyJson() {
			return privateKeyJson;
		}

		/// <summary>
		/// Loads a service account JSON document, given as text or as a file path, and takes over its key, issuer, client id and endpoints.
		/// </summary>
		public void LoadPrivateKey(string value) {
			// The argument is kept exactly as given, so PrivateKeyJson returns the path when a
			// path was passed, not the file's content.
			privateKeyJson = value;
			string json = value;
			FileReadStream2 stream = null;
			try {
				TempFile file = new TempFile(json);
				// When TempFile.w() holds for the argument, the file's whole content is read,
				// decoded and parsed. Otherwise the argument itself is parsed as JSON text.
				if (file.w()) {
					stream = new FileReadStream2(file);
					byte[] content = new byte[stream.uP()];
					stream.NQ(content, 0, content.Length);
					json = StringUtil2.xE(content);
				}
				Scanner parser = new Scanner(null, new object());
				parser.f(true);
				parser.i(true);
				parser.aK(json);
				// Each field is optional: an empty result leaves the current setting alone, so a
				// document without client_id keeps the configured clientId.
				string privateKey = ReadJsonValue(parser, "/json/private_key");
				if (privateKey.Length > 0) {
					// The key text becomes the JWT certificate store, with store type 7, no
					// password and the wildcard subject, replacing any store set before.
					jwtCertStore = privateKey;
					jwtCertStoreType = 7;
					jwtCertStorePassword = "";
					jwtCertSubject = "*";
				}
				string issuer = ReadJsonValue(parser, "/json/client_email");
				if (issuer.Length > 0) {
					jwtIssuer = issuer;
				}
				string id = ReadJsonValue(parser, "/json/client_id");
				if (id.Length > 0) {
					clientId = id;
				}
				string tokenUri = ReadJsonValue(parser, "/json/token_uri");
				if (tokenUri.Length > 0) {
					// token_uri serves both as the token endpoint and as the JWT audience claim.
					serverTokenUrl = tokenUri;
					jwtAudience = tokenUri;
				}
				string authUri = ReadJsonValue(parser, "/json/auth_uri");
				if (authUri.Length > 0) {
					serverAuthUrl = authUri;
				}
			}
			catch (Exception) {
			}
			finally {
				if (stream != null) {
					try {
						stream.uZ();
					}
					catch (Exception) {
					}
					stream = null;
				}
			}
		}

		public bool WebServerSecure() {
			return webServer.Lc();
		}
		public void WebServerSecure(bool value) {
			webServer.nD(value);
		}

		public int WebServerPort() {
			return ((ChannelBase)webServer).GetIdleTimeout();
		}
		public void WebServerPort(int value) {
			webServer.em(value);
		}

		public void JwtCertificate(CertificateHandle value) {
			webServer.nZ(value);
		}

		public void State(string value) {
			state = value;
		}

		public virtual string ResponseType() {
			return responseType;
		}
		public virtual void ResponseType(string value) {
			responseType = value;
		}

		public bool ThrowOnMissingToken() {
			return throwOnMissingToken;
		}

		public string WebServerResponse() {
			return webServerResponse;
		}
		public void WebServerResponse(string value) {
			webServerResponse = value;
		}

		public string WebServerFailedResponse() {
			return webServerFailedResponse;
		}
		public void WebServerFailedResponse(string value) {
			webServerFailedResponse = value;
		}

		public string ProductImageTag() {
			return BuildImageTag(responseProductImage);
		}

		public string CompanyImageTag() {
			return BuildImageTag(responseCompanyImage);
		}

		public bool UsePkce() {
			return pkceMethod != 0;
		}
		public void UsePkce(bool value) {
			pkceMethod = value ? 2 : 0;
		}

		protected internal int BrowserTimeout() {
			return browserTimeout;
		}
		protected internal void BrowserTimeout(int value) {
			browserTimeout = value;
		}

		protected internal bool IncludeEmptyRedirect() {
			return includeEmptyRedirect;
		}
		protected internal void IncludeEmptyRedirect(bool value) {
			includeEmptyRedirect = value;
		}

		protected internal string JwtPayload() {
			return jwtPayload;
		}

		protected internal string XmlText() {
			return jwtParser.bp();
		}

		protected internal string XmlPath() {
			return jwtParser.bF();
		}
		protected internal void XmlPath(string value) {
			jwtParser.aC(value);
		}

		protected internal int XmlChildCount() {
			return jwtParser.bE();
		}

		protected internal string XmlChildName(int index) {
			return ((JsonNode)jwtParser.z()[index]).R();
		}

		protected internal string XmlChildXText(int index) {
			return ((JsonNode)jwtParser.z()[index]).Lt();
		}

		protected internal string XmlElement() {
			return jwtParser.bV();
		}

		protected internal string XmlParent() {
			return jwtParser.bb();
		}

		protected internal string XmlSubTree() {
			return jwtParser.bY();
		}

		protected internal string PasswordGrantUsername() {
			return username;
		}
		protected internal void PasswordGrantUsername(string value) {
			username = value;
		}

		protected internal int PkceChallengeMethod() {
			return pkceMethod;
		}
		protected internal void PkceChallengeMethod(int value) {
			pkceMethod = value;
		}

		protected internal bool ReuseWebServer() {
			return reuseWebServer;
		}
		protected internal void ReuseWebServer(bool value) {
			reuseWebServer = value;
		}

		protected internal string WebServerHost() {
			return webServerHost;
		}
		protected internal void WebServerHost(string value) {
			webServerHost = value;
		}

		protected internal bool IsWebServerRunning() {
			return webServer.IsListening();
		}

		/// <summary>
		/// Turns an image URL or a local image file into markup for the response page.
		/// </summary>
		public string BuildImageTag(string image) {
			// Absolute http and https references are emitted as an img tag as they are; anything
			// else is treated as a local file path.
			if (image.StartsWith("http://", StringComparison.Ordinal) || image.StartsWith("https://", StringComparison.Ordinal)) {
				return "<img src=\"" + image + "\" />";
			}
			TempFile file = new TempFile(image);
			if (file.w()) {
				ByteBuilder data = new ByteBuilder();
				// The file is read in 64 KiB chunks, which are appended until a read returns zero
				// or less.
				byte[] buffer = new byte[65536];
				int read = 0;
				FileReadStream2 stream = null;
				try {
					stream = new FileReadStream2(file);
					while ((read = stream.rG(buffer)) > 0) {
						data.S(buffer, 0, read);
					}
					stream.uZ();
				}
				catch (Exception) {
					// A read failure becomes EdiException 305 naming the file; the finally block
					// still tries to close the stream and ignores errors from that.
					throw new EdiException(305, "Could not read file (" + file.Y() + ").");
				}
				finally {
					if (stream != null) {
						try {
							stream.uZ();
						}
						catch (Exception) {
						}
					}
				}
				// SVG files are inlined as markup text instead of an img tag. The suffix check is
				// case-sensitive, so ".SVG" takes the data-URI path.
				if (image.EndsWith(".svg", StringComparison.Ordinal)) {
					return StringUtil2.xE(data.g());
				}
				// Every other file is embedded as a base64 data URI labeled image/png, whatever
				// its real format.
				string encoded = StringUtil2.h(data.g());
				return "<img src=\"data:image/png;base64," + encoded + "\" />";
			}
			// Returns null when the path fails the w() test. BuildResponsePage then concatenates
			// null, which C# renders as nothing.
			return null;
		}

		/// <summary>
		/// Puts tokens, codes, the parameter list, JWT, PKCE, form variables, cache and cancel
		/// state back to their defaults. clientId, clientSecret, the server URLs, flowType,
		/// authMethod, pollingInterval, username, the web server and the response pages are left
		/// alone, so the configuration survives a reset. redirectUri is cleared. Clearing cacheKeys
		/// makes the next ReadCachedToken reload the file.
		/// </summary>
		private void ResetOAuthState() {
			accessToken = "";
			authCode = "";
			scope = "";
			authorizationUrl = "";
			useDefaultAuthorizationUrl = true;
			parameters.Clear();
			refreshToken = "";
			redirectUri = "";
			cancelled = false;
			browserTimeout = 0;
			browserDeadline = 0L;
			tokenInfoNames.Clear();
			tokenInfoValues.Clear();
			tokenInfoUrl = "https://www.googleapis.com/oauth2/v1/tokeninfo";
			deviceGrantType = "http://oauth.net/grant_type/device/1.0";
			createNoWindow = true;
			jwtCertStore = "";
			jwtCertStoreType = 0;
			jwtCertStorePassword = "";
			jwtCertSubject = "*";
			jwtSubject = "";
			jwtIssuer = "";
			jwtAudience = "";
			jwtValidityTime = 3600;
			jwtSignatureAlgorithm = "RS256";
			jwtPayload = "";
			clientAssertion = "";
			jwtServiceProvider = 0;
			formVarNames.i();
			formVarValues.i();
			office365Capability = "";
			office365ApiVersion = "";
			office365Endpoint = "";
			grantMode = 0;
			state = "";
			responseType = "";
			throwOnMissingToken = true;
			encodeBearerToken = true;
			allowLaunchBrowser = true;
			pkceMethod = 0;
			pkceVerifier = "";
			tokenCacheFile = "";
			cacheKeys.Clear();
			cacheValues.Clear();
		}

		/// <summary>
		/// True only when grantMode equals mode and flowType is 0 or 3, the two flow types whose
		/// dispatch in GetAuthorization reads grantMode.
		/// </summary>
		private bool IsGrantMode(int mode) {
			return mode == grantMode && (flowType == 0 || flowType == 3);
		}

		private static bool IsEmpty(string value) {
			return value == null || !(value.Length > 0);
		}

		/// <summary>
		/// Null or empty on either side counts as unequal. PollDeviceToken relies on this: an empty
		/// error field fails the authorization_pending test and ends polling.
		/// </summary>
		private static bool EqualsIgnoreCase(string first, string second) {
			if (IsEmpty(first) || IsEmpty(second)) {
				return false;
			}
			return first.ToLower(CultureInfo.InvariantCulture).Equals(second.ToLower(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Searches only unflagged entries, the response side of the list, and returns an empty
		/// string when the field is absent.
		/// </summary>
		private string GetResponseField(string name) {
			int index = FindParameter(name, false);
			if (index < 0) {
				return "";
			}
			return ((FlaggedEntry)parameters[index]).GetValue();
		}

		/// <summary>
		/// Only the searched name is lowercased and keys are compared exactly, so only keys stored
		/// in lower case can match. isRequest chooses between request entries and response entries.
		/// </summary>
		private int FindParameter(string name, bool isRequest) {
			name = name.ToLower(CultureInfo.InvariantCulture);
			for (int i = 0; i < parameters.Count; i++) {
				FlaggedEntry entry = (FlaggedEntry)parameters[i];
				if (entry.IsCritical() == isRequest && entry.GetKey().Equals(name)) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Skips empty values and names already present as request entries. A value the caller
		/// placed in Parameters beforehand wins over the computed one, and repeated URL builds do
		/// not add duplicates.
		/// </summary>
		private void AddParameter(string name, string value) {
			if (FindParameter(name, true) < 0 && !IsEmpty(value)) {
				parameters.Add(new FlaggedEntry(name, value));
			}
		}

		/// <summary>
		/// Unix systems that have both /Applications and /System count as mac and other Unix
		/// systems as linux; everything else is treated as Windows.
		/// </summary>
		private static string GetBrowserCommand() {
			string os = "win";
			if (Environment.OSVersion.Platform == PlatformID.Unix) {
				if (Directory.Exists("/Applications") && Directory.Exists("/System")) {
					os = "mac";
				}
				else {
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
				}
				else {
					os = "linux";
				}
			}
			try {
				if (os.IndexOf("win", StringComparison.Ordinal) >= 0) {
					// cmd.exe treats ^ & | < > as special, so each is prefixed with a caret. ^ is
					// escaped first so the added carets are not doubled; "a=1&b=2" becomes
					// "a=1^&b=2".
					url = url.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
				}
				// The command and URL are joined and split again at the first space. For "cmd.exe
				// /C start" the program becomes cmd.exe and the arguments " /C start <url>",
				// leading space included; for "open" the arguments are just the URL.
				command = command + " " + url;
				url = command.Substring(command.IndexOf(' '));
				command = command.Substring(0, command.IndexOf(' '));
				// When waiting, the process runs without the shell, stderr lines are collected
				// asynchronously, and any text captured by exit time is thrown as a plain
				// Exception.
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
					process.ErrorDataReceived += new DataReceivedEventHandler(collector.AppendErrorLine);
					process.Start();
					process.BeginErrorReadLine();
					process.WaitForExit();
					process.Close();
					if (collector.errorText.ToString() != "") {
						throw new Exception(collector.errorText.ToString());
					}
				}
				else {
					// Without waiting, the process is started with the split program and arguments
					// and left running.
					Process.Start(command, url);
				}
			}
			catch (IOException ex) {
				throw new EdiException((Exception)ex);
			}
		}

		/// <summary>
		/// Appends tokens to target without clearing it first, so HandleRedirect empties its pair
		/// list before each call.
		/// </summary>
		private void SplitInto(string text, string separator, StringList target) {
			PathStep tokenizer = new PathStep(text, separator, false);
			while (tokenizer.q()) {
				target.f(tokenizer.i());
			}
		}

		/// <summary>
		/// Loops until the deadline, seconds from now, has passed or the operation is cancelled,
		/// calling uA() on each pass; cancellation ends the wait early.
		/// </summary>
		private void WaitSeconds(int seconds) {
			DateFormatter deadline = new DateFormatter().M(seconds);
			while (!cancelled && deadline.J(DateFormatter.U()) > 0) {
				uA();
			}
		}

		private void RequestDeviceCode() {
			// Both clientId and serverAuthUrl must be set. Only client_id and an optional scope
			// are sent to the authorization URL.
			if (IsEmpty(clientId)) {
				throw new EdiException(803, "The ClientId property must be set before calling this method.");
			}
			if (IsEmpty(serverAuthUrl)) {
				throw new EdiException(802, "The ServerAuthURL property must be set before calling this method.");
			}
			ByteBuffer2 body = new ByteBuffer2();
			body.x("client_id=");
			body.qN(clientId);
			if (!IsEmpty(scope)) {
				body.x("&scope=");
				body.qN(scope);
			}
			// checkError is true, so an error field in the reply throws 811 before device_code,
			// expires_in and interval are read.
			PostTokenRequest(serverAuthUrl, body.f(), true);
			// The device code is stored as authCode, which PollDeviceToken and AuthorizeDevice
			// then treat as present.
			authCode = GetResponseField("device_code");
			SetExpiresIn(GetResponseField("expires_in"));
			string interval = GetResponseField("interval");
			if (!IsEmpty(interval)) {
				pollingInterval = ((EmptyBytes)this).S(interval);
			}
		}

		private void PollDeviceToken() {
			if (IsEmpty(clientId)) {
				throw new EdiException(803, "The ClientId property must be set before calling this method.");
			}
			if (IsEmpty(serverTokenUrl)) {
				throw new EdiException(810, "The ServerTokenURL property must be set before calling this method.");
			}
			if (IsEmpty(authCode)) {
				throw new EdiException(809, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");
			}
			ByteBuffer2 body = new ByteBuffer2();
			body.x("code=");
			body.qN(authCode);
			body.x("&client_id=");
			body.qN(clientId);
			if (!IsEmpty(clientSecret)) {
				body.x("&client_secret=");
				body.qN(clientSecret);
			}
			body.x("&grant_type=");
			body.x(deviceGrantType);
			// Seeding error with authorization_pending makes the loop run at least once.
			string error = "authorization_pending";
			// Polls while not cancelled, while budget remains, while no access token has arrived
			// and while the server answers authorization_pending. With expires_in 1800 and
			// interval 5 that allows up to 360 attempts, each preceded by a 5-second wait.
			while (!cancelled && remainingPollTime > 0 && IsEmpty(accessToken) && EqualsIgnoreCase(error, "authorization_pending")) {
				WaitSeconds(pollingInterval);
				remainingPollTime -= pollingInterval;
				// checkError is false, so pending and other error replies are left for the loop
				// condition and the check after it instead of throwing here.
				PostTokenRequest(serverTokenUrl, body.f(), false);
				error = GetResponseField("error");
			}
			// Any non-empty error left at the end throws 811. That includes a terminal error such
			// as access_denied, and also authorization_pending when the budget ran out or the wait
			// was cancelled.
			if (!IsEmpty(error)) {
				throw new EdiException(811, "Error: " + error);
			}
		}

		private void RequestToken(bool refresh) {
			// Flow type 4 skips the client id and code checks because its body is built from the
			// assertion; a refresh skips only the code check.
			if (flowType != 4) {
				if (IsEmpty(clientId)) {
					throw new EdiException(803, "The ClientId property must be set before calling this method.");
				}
				if (!refresh && IsEmpty(authCode)) {
					throw new EdiException(809, "No AuthorizationCode specified.");
				}
			}
			if (IsEmpty(serverTokenUrl)) {
				throw new EdiException(810, "The ServerTokenURL property must be set before calling this method.");
			}
			ByteBuffer2 body = new ByteBuffer2();
			if (flowType == 4) {
				// jwtServiceProvider 1 posts a client-credentials request authenticated by the JWT
				// as client_assertion. 0 posts the JWT itself as a jwt-bearer grant. Any other
				// value leaves the body empty apart from form variables.
				if (jwtServiceProvider == 1) {
					body.x("scope=");
					body.qN(scope);
					body.x("&client_id=");
					body.qN(clientId);
					body.x("&client_assertion_type=");
					body.qN("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
					body.x("&client_assertion=");
					body.qN(clientAssertion);
					body.x("&grant_type=client_credentials");
				}
				else if (jwtServiceProvider == 0) {
					body.x("grant_type=");
					body.qN("urn:ietf:params:oauth:grant-type:jwt-bearer");
					body.x("&assertion=");
					body.qN(clientAssertion);
				}
			}
			else {
				if (refresh) {
					body.x("refresh_token=");
					body.qN(refreshToken);
				}
				else {
					body.x("code=");
					body.qN(authCode);
					// redirect_uri is sent even when empty unless IncludeEmptyRedirectURI was
					// turned off, because some servers compare it with the value used in the
					// authorization request.
					if (redirectUri.Length > 0 || includeEmptyRedirect) {
						body.x("&redirect_uri=");
						body.qN(redirectUri);
					}
				}
				// authMethod 1 hands clientId and clientSecret to aq, eN and ey instead of the
				// body, so the body then carries no client_id.
				if (authMethod == 1) {
					aq(0);
					eN(clientId);
					ey(clientSecret);
				}
				else {
					body.x("&client_id=");
					body.qN(clientId);
					if (!IsEmpty(clientSecret)) {
						body.x("&client_secret=");
						body.qN(clientSecret);
					}
					else if (jwtServiceProvider == 1 && !StringUtil2.TQ(jwtCertStore)) {
						string assertion = "";
						try {
							assertion = CreateJwt();
						}
						catch (Exception) {
						}
						if (assertion.Length > 0) {
							clientAssertion = assertion;
							body.x("&client_assertion_type=");
							body.qN("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
							body.x("&client_assertion=");
							body.qN(assertion);
						}
					}
				}
				// code_verifier is sent only for grant mode 0 with PKCE on, the same condition
				// under which BuildAuthorizationUrl sent the challenge.
				if (grantMode == 0 && pkceMethod != 0) {
					body.x("&code_verifier=");
					body.qN(pkceVerifier);
				}
				body.x("&grant_type=" + (refresh ? "refresh_token" : "authorization_code"));
			}
			// When Office 365 service discovery is configured and no resource form variable
			// exists, the discovery resource is added first, so the token obtained here is valid
			// for the discovery call.
			if (!IsEmpty(office365Capability) && !IsEmpty(office365ApiVersion) && IsEmpty(GetResource())) {
				SetResource("https://api.office.com/discovery/");
			}
			for (int i = 0; i < formVarNames.Y(); i++) {
				body.x("&");
				body.x(formVarNames.a(i));
				body.x("=");
				body.qN(formVarValues.a(i));
			}
			PostTokenRequest(serverTokenUrl, body.f(), true);
			// After a fresh code exchange, discovery runs. It ends by calling RequestToken(true),
			// which skips this branch, so discovery happens once per exchange.
			if (!refresh && !IsEmpty(accessToken) && !IsEmpty(office365Capability) && !IsEmpty(office365ApiVersion)) {
				DiscoverOffice365Service();
			}
		}

		private void DiscoverOffice365Service() {
			EdiException error = null;
			// The value read through vc() is passed back to QA in finally, so the bearer value
			// given to QA for this call does not outlast it, even on failure.
			string savedAuthorization = vc();
			string resourceId = null;
			try {
				WP();
				QA("Bearer " + StringUtil2.q(3, accessToken));
				ad("https://api.office.com/discovery/v2.0/me/services");
				eX(1);
			}
			catch (EdiException ex) {
				error = ex;
			}
			finally {
				QA(savedAuthorization);
			}
			// A transport error is thrown at once only when there is no response text to parse.
			// Otherwise the text is parsed first and the error is rethrown afterwards.
			string response = TextEncoder.i(bZ());
			if (error != null && IsEmpty(response)) {
				throw error;
			}
			response = response.Trim();
			if (response.StartsWith("{", StringComparison.Ordinal)) {
				jsonParser.b();
				jsonParser.f(true);
				jsonParser.i(true);
				jsonParser.aK(response);
				string valuePath = "/json/value";
				if (jsonParser.z(valuePath)) {
					jsonParser.aC(valuePath);
					int count = jsonParser.bE();
					// Array elements are addressed from 1, as /json/value/[1] up to [count]. The
					// first element whose capability and serviceApiVersion both match under
					// StringUtil2.Gd supplies the endpoint and resource id.
					for (int i = 1; i <= count; i++) {
						jsonParser.aC(valuePath + "/[" + i + "]");
						string capability = GetJsonValue("capability");
						string apiVersion = GetJsonValue("serviceApiVersion");
						if (StringUtil2.Gd(capability, office365Capability) && StringUtil2.Gd(apiVersion, office365ApiVersion)) {
							office365Endpoint = GetJsonValue("serviceEndpointUri");
							resourceId = GetJsonValue("serviceResourceId");
							break;
						}
					}
				}
			}
			else {
				throw new EdiException(811, "Unexpected response: " + response);
			}
			if (error != null) {
				throw error;
			}
			// The matching serviceResourceId replaces the resource form variable, and the refresh
			// token from the first exchange is redeemed for a token for that service.
			if (!IsEmpty(resourceId)) {
				SetResource(resourceId);
				RequestToken(true);
				return;
			}
			throw new EdiException(812, "An Office 365 service matching the specified capability and API version could not be found.");
		}

		/// <summary>
		/// The path is relative to the element the parser currently points at; stepping back with
		/// ".." afterwards lets the next lookup start from the same element.
		/// </summary>
		private string GetJsonValue(string path) {
			string value = "";
			if (jsonParser.z(path)) {
				jsonParser.aC(path);
				value = jsonParser.bp();
				jsonParser.aC("..");
			}
			return value;
		}

		private void PostTokenRequest(string url, string body, bool checkError) {
			EdiException error = null;
			try {
				// The body bytes, the form content type and url are passed to inherited members
				// before eX(2); transport errors are caught so the response text can still be
				// parsed.
				aS(StringUtil2.xW(body));
				rr("application/x-www-form-urlencoded");
				ad(url);
				eX(2);
			}
			catch (EdiException ex) {
				error = ex;
			}
			string response = TextEncoder.i(bZ());
			if (error != null && IsEmpty(response)) {
				throw error;
			}
			// The list is cleared before parsing, which drops request entries as well. After a
			// non-JSON reply the old response fields are gone too.
			parameters.Clear();
			response = response.Trim();
			// Only replies that start with "{" after trimming are accepted; anything else, an HTML
			// error page for instance, throws 811 with the reply text.
			if (response.StartsWith("{", StringComparison.Ordinal)) {
				jsonParser.b();
				jsonParser.f(true);
				jsonParser.i(true);
				jsonParser.aK(response);
				jsonParser.aC("/");
				// Each top-level member becomes an unflagged entry, in document order.
				for (JsonNode node = jsonParser.cnw.S(); node != null; node = node.V()) {
					parameters.Add(new FlaggedEntry(node.R(), node.Lt(), false));
				}
			}
			else {
				throw new EdiException(811, "Unexpected response: " + response);
			}
			for (int i = 0; i < parameters.Count; i++) {
				FlaggedEntry entry = (FlaggedEntry)parameters[i];
				if (!entry.IsCritical()) {
					string name = entry.GetKey().ToLower(CultureInfo.InvariantCulture);
					if (name.Equals("access_token")) {
						AccessToken(entry.GetValue());
						// A token with three dot-separated parts whose middle part passes
						// StringUtil2.xF is treated as a JWT, and its payload is decoded into
						// jwtParser. Any other token leaves jwtPayload as it was.
						string[] parts = StringUtil2.Gx(accessToken, ".");
						if (parts.Length == 3 && StringUtil2.xF(StringUtil2.xI(parts[1]))) {
							// Missing base64 padding is restored: a 22-character segment has
							// length mod 4 equal to 2 and gets "==" to reach 24, and a
							// 23-character one gets a single "=".
							if (parts[1].Length % 4 == 2) {
								parts[1] += "==";
							}
							else if (parts[1].Length % 4 == 3) {
								parts[1] += "=";
							}
							try {
								jwtPayload = StringUtil2.xR(StringUtil2.C(parts[1]));
							}
							catch (Exception) {
								// A payload that fails to decode skips the parser load; continue
								// moves on to the next response field.
								continue;
							}
							jwtParser.b();
							jwtParser.f(true);
							jwtParser.i(true);
							jwtParser.aK(jwtPayload);
						}
					}
					else if (name.Equals("refresh_token")) {
						RefreshToken(entry.GetValue());
					}
					else if (name.Equals("token_type")) {
						TokenType(entry.GetValue());
					}
					else if (name.Equals("expires_in")) {
						SetExpiresIn(entry.GetValue());
					}
				}
			}
			// Token fields are copied before this check, so they are set even when the reply also
			// reports an error. A transport error takes precedence over an error field, and
			// error_description is added only in grant mode 4.
			if (checkError) {
				if (error != null) {
					throw error;
				}
				string errorCode = GetResponseField("error");
				if (!IsEmpty(errorCode)) {
					if (grantMode == 4) {
						string description = GetResponseField("error_description");
						throw new EdiException(811, "Error: " + errorCode + (description.Length > 0 ? ", description: " + description : ""));
					}
					throw new EdiException(811, "Error: " + errorCode);
				}
			}
		}

		private void WaitForRedirect() {
			webServer.SetEnabled(true);
			if (browserTimeout > 0) {
				// browserTimeout is scaled by bvh before being added to the ArrayUtil.o() reading.
				// Zero or a negative value means the loop has no time limit.
				browserDeadline = ArrayUtil.o() + browserTimeout * bvh;
			}
			// Loops until HandleRedirect disables the server after a request to the root path,
			// until cancel, or until the timeout.
			while (webServer.IsEnabled() && !cancelled) {
				uA();
				webServer.uA();
				// Cancellation disables the server, so the loop ends on its next test without
				// throwing.
				if (cancelled) {
					webServer.SetEnabled(false);
				}
				// On timeout the server is disabled and shut down before EdiException 201 is
				// thrown.
				if (browserTimeout > 0 && ArrayUtil.o() > browserDeadline) {
					webServer.SetEnabled(false);
					StopWebServer();
					throw new EdiException(201, "Timeout.");
				}
			}
		}

		private void AuthorizeInBrowser(bool allowManualCode, bool forceWebServer) {
			if (!AllowLaunchBrowser()) {
				throw new EdiException(816, "AllowLaunchBrowser is false, launch browser failed.");
			}
			// The non-short-circuit | evaluates both operands. The local server starts when no
			// redirect URI is set, or when forceWebServer asks for it, as admin consent does.
			if (IsEmpty(redirectUri) | forceWebServer) {
				if (!webServer.IsListening()) {
					StartWebServer();
				}
				if (IsEmpty(redirectUri)) {
					redirectUri = (WebServerSecure() ? "https" : "http") + "://" + webServerHost + ":" + ((ChannelBase)webServer).GetIdleTimeout();
				}
			}
			if (useDefaultAuthorizationUrl) {
				authorizationUrl = BuildAuthorizationUrl();
			}
			// Resetting the flag makes a custom AuthorizationURL serve this attempt only.
			useDefaultAuthorizationUrl = true;
			string[] commands = new string[] { GetBrowserCommand() };
			// Flow type 3 blanks the command, so no browser starts, but the URL is still built and
			// passed to RelayBrowserLaunch.
			if (flowType == 3) {
				commands[0] = "";
			}
			string[] urls = new string[] { authorizationUrl };
			// Handlers can rewrite the URL or the command through the one-element arrays; the
			// possibly changed URL is kept in authorizationUrl.
			RelayBrowserLaunch(urls, commands);
			authorizationUrl = urls[0];
			if (!IsEmpty(commands[0])) {
				Ol("Launching a browser with the authorization URL: " + authorizationUrl);
				LaunchBrowser(commands[0], authorizationUrl, true, createNoWindow);
			}
			// With the server listening, the call blocks until the redirect arrives. Without a
			// server and with allowManualCode false, the code can only come from the caller, so
			// 809 is thrown.
			if (webServer.IsListening()) {
				WaitForRedirect();
				// With ReUseWebServer off, the server is shut down after each redirect; otherwise
				// it keeps listening for the next attempt.
				if (!reuseWebServer) {
					StopWebServer();
					return;
				}
			}
			else if (!allowManualCode) {
				throw new EdiException(809, "The AuthorizationCode property must be set before calling this method.");
			}
		}

		private void AuthorizeCode() {
			// An existing access token ends the flow. A missing code triggers the browser round
			// trip, in which HandleRedirect fills authCode before RequestToken exchanges it.
			if (!IsEmpty(accessToken)) {
				return;
			}
			if (IsEmpty(authCode)) {
				AuthorizeInBrowser(false, false);
			}
			RequestToken(false);
		}

		private void AuthorizeManually() {
			if (!IsEmpty(accessToken)) {
				return;
			}
			// Without a code, the URL is built so the caller can read it through AuthorizationURL,
			// and 809 is thrown. The caller opens the URL, sets AuthCode and calls again.
			if (IsEmpty(authCode)) {
				if (useDefaultAuthorizationUrl) {
					authorizationUrl = BuildAuthorizationUrl();
				}
				useDefaultAuthorizationUrl = true;
				throw new EdiException(809, "The AuthorizationCode property must be set before calling this method.");
			}
			RequestToken(false);
		}

		private void AuthorizeWithJwt() {
			if (!IsEmpty(accessToken)) {
				return;
			}
			// A new assertion is signed on each call that has no token yet, so its iat and exp
			// always come from the current clock.
			clientAssertion = CreateJwt();
			RequestToken(false);
		}

		private string CreateJwt() {
			string issuer = jwtIssuer;
			string subject = jwtSubject;
			// Provider 1 falls back to clientId for both issuer and subject when StringUtil2.TQ
			// holds for them.
			if (jwtServiceProvider == 1) {
				if (StringUtil2.TQ(issuer)) {
					issuer = clientId;
				}
				if (StringUtil2.TQ(subject)) {
					subject = clientId;
				}
			}
			string token = "";
			TextBuffer2 json = new TextBuffer2();
			BeginJson(json);
			AppendJsonField("typ", "JWT", json);
			AppendJsonField("alg", jwtSignatureAlgorithm, json);
			// Provider 1 adds an x5t header field derived from the certificate's GetContainerName
			// through StringUtil2.xj and R.
			if (jwtServiceProvider == 1) {
				CertificateHandle certificate = new CertificateHandle(jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject);
				AppendJsonField("x5t", StringUtil2.R(StringUtil2.xj(certificate.GetContainerName())), json);
			}
			EndJson(json);
			token = StringUtil2.q(14, json.S());
			// iat is the DateFormatter.U().V() reading divided by 1000, and exp adds
			// jwtValidityTime to it: an iat of 1000 with the default 3600 gives an exp of 4600.
			long issuedAt = DateFormatter.U().V() / 1000L;
			json = new TextBuffer2();
			BeginJson(json);
			AppendJsonField("iss", issuer, json);
			AppendJsonField("scope", scope, json);
			AppendJsonField("aud", jwtAudience, json);
			AppendJsonField("iat", issuedAt, json);
			AppendJsonField("exp", issuedAt + jwtValidityTime, json);
			AppendJsonField("sub", subject, json);
			EndJson(json);
			token = token + "." + StringUtil2.q(14, json.S());
			// Only RS256, compared through StringUtil2.Gd, is accepted. SignJwt signs the text
			// "header.payload" and the result becomes the third part; any other algorithm throws
			// 814.
			if (!IsEmpty(jwtSignatureAlgorithm) && StringUtil2.Gd(jwtSignatureAlgorithm, "RS256")) {
				token = token + "." + StringUtil2.xE(StringUtil2.M(14, SignJwt(token, jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject)));
			}
			else {
				throw new EdiException(814, "Invalid JWT signature algorithm.");
			}
			return token;
		}

		private void AuthorizeImplicit() {
			// Follows AuthorizeInBrowser but never forces the server, does not wait for the
			// browser process, and does not throw when no server listens. HandleRedirect takes the
			// token from the URL fragment, and no token request is made.
			if (!IsEmpty(accessToken)) {
				return;
			}
			if (!AllowLaunchBrowser()) {
				throw new EdiException(816, "AllowLaunchBrowser is false, launch browser failed.");
			}
			if (IsEmpty(redirectUri)) {
				if (!webServer.IsListening()) {
					StartWebServer();
				}
				redirectUri = (WebServerSecure() ? "https" : "http") + "://" + webServerHost + ":" + ((ChannelBase)webServer).GetIdleTimeout();
			}
			if (useDefaultAuthorizationUrl) {
				authorizationUrl = BuildAuthorizationUrl();
			}
			useDefaultAuthorizationUrl = true;
			string[] commands = new string[] { GetBrowserCommand() };
			if (flowType == 3) {
				commands[0] = "";
			}
			string[] urls = new string[] { authorizationUrl };
			RelayBrowserLaunch(urls, commands);
			authorizationUrl = urls[0];
			if (!IsEmpty(commands[0])) {
				Ol("Launching a browser with the authorization URL: " + authorizationUrl);
				LaunchBrowser(commands[0], authorizationUrl, false, createNoWindow);
			}
			if (webServer.IsListening()) {
				WaitForRedirect();
				if (!reuseWebServer) {
					StopWebServer();
				}
			}
		}

		private void RequestPasswordToken() {
			ByteBuffer2 body = new ByteBuffer2();
			body.x("grant_type=password");
			// With a username set, clientId goes as client_id and username as username. Without
			// one, clientId serves as username. clientSecret is always sent as the password.
			if (username.Length > 0) {
				body.x("&client_id=");
				body.qN(clientId);
				body.x("&username=");
				body.qN(username);
			}
			else {
				body.x("&username=");
				body.qN(clientId);
			}
			body.x("&password=");
			body.qN(clientSecret);
			if (scope.Length > 0) {
				body.x("&scope=");
				body.qN(scope);
			}
			for (int i = 0; i < formVarNames.Y(); i++) {
				body.x("&");
				body.x(formVarNames.a(i));
				body.x("=");
				body.qN(formVarValues.a(i));
			}
			try {
				// The same user and secret are also passed to eN and ey for this call and reset to
				// empty in finally, even when the post throws.
				eN(username.Length > 0 ? username : clientId);
				ey(clientSecret);
				PostTokenRequest(serverTokenUrl, body.f(), true);
			}
			finally {
				eN("");
				ey("");
			}
		}

		private void RequestClientCredentialsToken() {
			ByteBuffer2 body = new ByteBuffer2();
			body.x("grant_type=client_credentials");
			if (scope.Length > 0) {
				body.x("&scope=");
				body.qN(scope);
			}
			for (int i = 0; i < formVarNames.Y(); i++) {
				body.x("&");
				body.x(formVarNames.a(i));
				body.x("=");
				body.qN(formVarValues.a(i));
			}
			try {
				// With IncludeClientCredsInBody on, the id and secret follow the form variables in
				// the body. Otherwise they go through eN and ey, which finally clears in both
				// cases.
				if (includeClientCredsInBody) {
					body.x("&client_id=");
					body.qN(clientId);
					body.x("&client_secret=");
					body.qN(clientSecret);
				}
				else {
					eN(clientId);
					ey(clientSecret);
				}
				PostTokenRequest(serverTokenUrl, body.f(), true);
			}
			finally {
				eN("");
				ey("");
			}
		}

		private void RequestAdminConsent() {
			// The admin-consent URL is built first and rebuilding is switched off, so
			// AuthorizeInBrowser uses it unchanged while forcing the server. The URL is built
			// before any default redirect URI is filled in, so an empty redirectUri adds no
			// redirect_uri parameter.
			authorizationUrl = BuildAuthorizationUrl();
			bool savedUseDefault = useDefaultAuthorizationUrl;
			try {
				useDefaultAuthorizationUrl = false;
				AuthorizeInBrowser(false, true);
			}
			finally {
				// Restoring the saved flag overrides the reset done inside AuthorizeInBrowser.
				useDefaultAuthorizationUrl = savedUseDefault;
			}
			// HandleRedirect fills the tenant from the redirect query; without one the call fails
			// with 812, and the error fields remain readable through the Microsoft365AdminConsent*
			// settings.
			if (adminConsentTenant.Length == 0) {
				throw new EdiException(812, "Failed to get tenant");
			}
		}

		private static byte[] SignJwt(string data, int storeType, string store, string password, string subject) {
			byte[] signature = null;
			try {
				signature = CryptoFactory.U(CertificateHelper.k(new CertificateHandle(storeType, store, password, subject)), StringUtil2.xW(data), "sha256");
			}
			catch (Exception ex) {
				// Any failure, such as a certificate that cannot be opened, becomes EdiException
				// 815 carrying the cause's text.
				throw new EdiException(ex, 815, "The JWT signature operation failed: " + EdiException.J(ex));
			}
			return signature;
		}

		private static void AppendJsonField(string name, object value, TextBuffer2 json) {
			// Null values and empty strings are skipped entirely. Strings are quoted and escaped;
			// other values are written through ToString without quotes, so ("exp", 4600L) gives
			// "exp":4600 followed by a comma.
			if (value == null || value is string && "".Equals(value)) {
				return;
			}
			json.Py("\"").Py(name).Py("\":");
			if (value is string) {
				json.Py("\"");
			}
			json.Py(EscapeJson(value.ToString()));
			if (value is string) {
				json.Py("\"");
			}
			json.Py(",");
		}

		private static void BeginJson(TextBuffer2 json) {
			json.Py("{");
		}

		private static void EndJson(TextBuffer2 json) {
			// Drops the trailing comma left by AppendJsonField: {"typ":"JWT", becomes
			// {"typ":"JWT"}, and a header with no fields becomes {}.
			if (json.a() > 0 && json.R(json.a() - 1) == ',') {
				json.g(json.a() - 1);
			}
			json.Py("}");
		}

		/// <summary>
		/// Escapes the quote, backslash and forward slash, plus \n \r \t \b \f; other control
		/// characters pass through unchanged. a/b"c becomes a\/b\"c.
		/// </summary>
		private static string EscapeJson(string text) {
			string result = "";
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (c == '"') {
					result += "\\\"";
				}
				else if (c == '\n') {
					result += "\\n";
				}
				else if (c == '\r') {
					result += "\\r";
				}
				else if (c == '\t') {
					result += "\\t";
				}
				else if (c == '\b') {
					result += "\\b";
				}
				else if (c == '\f') {
					result += "\\f";
				}
				else if (c == '/') {
					result += "\\/";
				}
				else if (c == '\\') {
					result += "\\\\";
				}
				else {
					result += c.ToString();
				}
			}
			return result;
		}

		private static string ReadJsonValue(Scanner parser, string path) {
			// Returns an empty string when the path test fails or any exception is thrown, so
			// callers treat a missing or broken field as unset.
			try {
				if (parser.z(path)) {
					parser.aC(path);
					return parser.bp();
				}
			}
			catch (Exception) {
			}
			return "";
		}

		private string GetSignatureAlgorithm() {
			// The value is stored as RS256 and reported as RSA-SHA256; any other stored value is
			// returned unchanged.
			if (EqualsIgnoreCase(jwtSignatureAlgorithm, "RS256")) {
				return "RSA-SHA256";
			}
			return jwtSignatureAlgorithm;
		}

		private void SetSignatureAlgorithm(string value) {
			// Accepts either spelling: "rsa-sha256" is stored as RS256, while "RS256" or any other
			// text is stored as given.
			if (EqualsIgnoreCase(value, "RSA-SHA256")) {
				jwtSignatureAlgorithm = "RS256";
				return;
			}
			jwtSignatureAlgorithm = value;
		}

		private void AuthorizeDevice() {
			if (!IsEmpty(accessToken)) {
				return;
			}
			// Two-call protocol. The first call, with no device code, builds the URL, which runs
			// RequestDeviceCode and fills authCode, and then throws 809 so the caller can show the
			// verification URL and DeviceUserCode. A second call then polls.
			if (IsEmpty(authCode)) {
				authorizationUrl = BuildAuthorizationUrl();
				throw new EdiException(809, "DeviceUserCode must be set before calling this method.");
			}
			PollDeviceToken();
		}

		private void SetResource(string value) {
			// An existing resource entry is overwritten in place; otherwise a name and a value are
			// appended together so both lists stay the same length.
			int index = formVarNames.S("resource");
			if (index > -1) {
				formVarValues.E(index, value);
				return;
			}
			formVarNames.f("resource");
			formVarValues.f(value);
		}

		private string GetResource() {
			int index = formVarNames.S("resource");
			if (index > -1) {
				return formVarValues.a(index);
			}
			return "";
		}

		private string CreatePkceChallenge() {
			// The verifier comes from CryptoFactory.LV(32) through StringUtil2.R. Everything from
			// the first "=" is cut off, and "+" and "/" become "-" and "_", giving the URL-safe
			// character set PKCE allows.
			pkceVerifier = StringUtil2.R(CryptoFactory.LV(32));
			pkceVerifier = StringUtil2.Gx(pkceVerifier, "=")[0];
			pkceVerifier = pkceVerifier.Replace("+", "-");
			pkceVerifier = pkceVerifier.Replace("/", "_");
			if (pkceMethod == 1) {
				return pkceVerifier;
			}
			// Method 2 hashes the verifier with SHA256. A hashing failure yields an empty
			// challenge, which AddParameter then skips, so no code_challenge is sent.
			if (pkceMethod == 2) {
				string challenge = "";
				try {
					challenge = StringUtil2.R(CryptoFactory.Le("SHA256", StringUtil2.xu(pkceVerifier)));
				}
				catch (Exception) {
				}
				return challenge;
			}
			return "";
		}

		/// <summary>
		/// Runs the configured flow and returns the authorization header value.
		/// </summary>
		public virtual string GetAuthorization() {
			// Clearing cancelled here lets a new attempt run after an earlier cancel.
			cancelled = false;
			// A stored refresh token takes precedence over every flow and is redeemed directly;
			// GetAccessToken sets one from the cache when the cached access token is stale.
			if (IsEmpty(refreshToken)) {
				switch (flowType) {
					case 0:
					case 3:
						switch (grantMode) {
							case 1:
								AuthorizeImplicit();
								break;
							case 2:
								RequestPasswordToken();
								break;
							case 3:
								RequestClientCredentialsToken();
								break;
							case 4:
								RequestAdminConsent();
								// Admin consent returns an empty string before the token checks,
								// because it yields a tenant rather than a token.
								return "";
							default:
								AuthorizeCode();
								break;
						}
						break;
					case 1:
						AuthorizeManually();
						break;
					case 2:
						AuthorizeDevice();
						break;
					case 4:
						AuthorizeWithJwt();
						break;
					default:
						break;
				}
			}
			else {
				RequestToken(true);
			}
			if (ThrowOnMissingToken() && IsEmpty(accessToken)) {
				throw new EdiException(801, "The server did not return an access token.");
			}
			// A MAC token_type from the server ends the call with 806 even though a token was
			// received.
			if (tokenType != 0) {
				throw new EdiException(806, "Unsupported token type. Only the Bearer token type is allowed.");
			}
			// With EncodeBearerToken on, the token passes through StringUtil2.q(3) before the
			// "Bearer " prefix is added.
			return "Bearer " + (encodeBearerToken ? StringUtil2.q(3, accessToken) : accessToken);
		}

		/// <summary>
		/// Builds the URL the browser is sent to for authorization.
		/// </summary>
		public string BuildAuthorizationUrl() {
			// clientId is checked before anything else, for the device flow and for admin consent
			// as well.
			if (IsEmpty(clientId)) {
				throw new EdiException(803, "The ClientId property must be set before calling this method.");
			}
			ByteBuffer2 url = new ByteBuffer2();
			// Admin consent uses a fixed endpoint, ignores serverAuthUrl and sends only client_id,
			// redirect_uri, state and any caller-supplied request entries.
			if (grantMode == 4) {
				url.M("https://login.microsoftonline.com/common/adminconsent?");
				AddParameter("client_id", clientId);
				AddParameter("redirect_uri", redirectUri);
				AddParameter("state", state);
				for (int i = 0; i < parameters.Count; i++) {
					FlaggedEntry entry = (FlaggedEntry)parameters[i];
					if (entry.IsCritical()) {
						url.qN(entry.GetKey());
						url.V('=');
						url.qN(entry.GetValue());
						url.V('&');
					}
				}
				url.qq(url.k() - 1);
				return url.f();
			}
			if (IsEmpty(serverAuthUrl)) {
				throw new EdiException(802, "The ServerAuthURL property must be set before calling this method.");
			}
			// The device flow posts the device-code request here and returns the verification URL
			// instead of an authorize URL. verification_uri is used when StringUtil2.TQ holds for
			// verification_url.
			if (flowType == 2) {
				RequestDeviceCode();
				if (StringUtil2.TQ(GetResponseField("verification_url"))) {
					return GetResponseField("verification_uri");
				}
				return GetResponseField("verification_url");
			}
			url.M(serverAuthUrl);
			// The separator depends on whether serverAuthUrl already has a query: a URL ending in
			// "/auth?p=1" gets "&", and one ending in "/auth" gets "?".
			url.V(serverAuthUrl.IndexOf("?", StringComparison.Ordinal) < 0 ? '?' : '&');
			AddParameter("client_id", clientId);
			// With no explicit ResponseType, "token" is used for the implicit grant (mode 1 under
			// flow type 0 or 3) and "code" otherwise.
			if (StringUtil2.TQ(responseType)) {
				AddParameter("response_type", IsGrantMode(1) ? "token" : "code");
			}
			else {
				AddParameter("response_type", responseType);
			}
			AddParameter("redirect_uri", redirectUri);
			AddParameter("scope", scope);
			AddParameter("state", state);
			// The challenge is sent only in grant mode 0. code_challenge_method S256 is added only
			// for method 2, so method 1 relies on the server's default of plain, as RFC 7636
			// specifies.
			if (grantMode == 0 && pkceMethod != 0) {
				AddParameter("code_challenge", CreatePkceChallenge());
				if (pkceMethod == 2) {
					AddParameter("code_challenge_method", "S256");
				}
			}
			// All request entries are emitted in list order, including ones the caller added to
			// Parameters before this call.
			for (int i = 0; i < parameters.Count; i++) {
				FlaggedEntry entry = (FlaggedEntry)parameters[i];
				if (entry.IsCritical()) {
					url.qN(entry.GetKey());
					url.V('=');
					url.qN(entry.GetValue());
					url.V('&');
				}
			}
			url.qq(url.k() - 1);
			return url.f();
		}

		public bool UseNsoftwareRelay() {
			return useRelay;
		}

		public bool AllowLaunchBrowser() {
			return allowLaunchBrowser;
		}
		public void AllowLaunchBrowser(bool value) {
			allowLaunchBrowser = value;
		}

		/// <summary>
		/// Returns a valid access token, taken from the cache, refreshed or newly obtained.
		/// </summary>
		public string GetAccessToken(bool interactive) {
			lock (syncRoot) {
				// One-element arrays act as out parameters, so an OnTokenCacheRead override can
				// replace the token, refresh token, timestamp or lifetime it received.
				string[] cachedToken = new string[] { "" };
				string[] cachedRefreshToken = new string[] { "" };
				long[] timestamp = new long[1];
				long[] expires = new long[1];
				ReadCachedToken(cachedToken, cachedRefreshToken, timestamp, expires);
				OnTokenCacheRead(GrantMode(), ClientId(), ClientSecret(), ServerAuthUrl(), ServerTokenUrl(), Scope(), cachedToken, cachedRefreshToken, timestamp, expires);
				// A cached token is reused while less than 90% of its lifetime has passed. With
				// expires 3600, that is timestamp plus 3600*1000*0.9 = 3,240,000 units of the
				// ArrayUtil.o() clock.
				if (cachedToken[0].Length > 0 && ArrayUtil.o() < timestamp[0] + expires[0] * 1000L * 0.9) {
					return cachedToken[0];
				}
				// For interactive use, the local server is started and state is set to an encoded
				// form of the local address, either in relay mode or when a redirect URI is
				// configured.
				if (interactive) {
					if (UseNsoftwareRelay()) {
						RedirectUri("https://oauth.relay.example/oauth");
						StartWebServer();
						string relayState = StringUtil2.h(StringUtil2.xW("http://localhost:" + WebServerPort()));
						State(relayState);
					}
					else if (!RedirectUri().Equals("")) {
						StartWebServer();
						string relayState = StringUtil2.h(StringUtil2.xW("http://localhost:" + WebServerPort()));
						State(relayState);
					}
				}
				// The cached refresh token is used only when the access token is missing or past
				// the 90% mark. Otherwise GetAuthorization runs the configured flow from scratch.
				if (cachedRefreshToken[0].Length > 0 && (cachedToken[0].Length == 0 || ArrayUtil.o() >= timestamp[0] + expires[0] * 1000L * 0.9)) {
					Ol("Refreshing OAuth token.");
					RefreshToken(cachedRefreshToken[0]);
				}
				else {
					Ol("Getting OAuth token.");
				}
				string token = GetAuthorization();
				// The "Bearer " prefix is removed, so the cached value is the token as
				// GetAuthorization returned it, encoded by q(3) when EncodeBearerToken is on.
				if (token.StartsWith("Bearer ", StringComparison.Ordinal)) {
					token = StringUtil2.GO(token, "Bearer ".Length);
				}
				// The timestamp is taken after the token arrives, and the lifetime comes from the
				// last expires_in the server sent.
				timestamp[0] = ArrayUtil.o();
				expires[0] = RemainingPollTime();
				string message = ByteBuffer2.va("OAuth token obtained. (timestamp=%lld, expire=%lld)", new object[] { timestamp[0], expires[0] });
				Ol(message);
				// The cache key is built from the current settings, so a flow that changed
				// clientId or the URLs stores its token under the new key.
				StoreCachedToken(GetCacheKey(), token, RefreshToken(), timestamp[0], expires[0], true);
				OnTokenCacheWrite(GrantMode(), ClientId(), ClientSecret(), ServerAuthUrl(), ServerTokenUrl(), Scope(), token, RefreshToken(), timestamp[0], expires[0]);
				// The server started for interactive use is shut down before the token is
				// returned.
				if (interactive && webServer.IsListening()) {
					StopWebServer();
				}
				return token;
			}
		}

		private void StoreCachedToken(string key, string token, string refresh, long timestamp, long expires, bool save) {
			// Replaces any existing entry. The four values are removed from the highest position
			// down so earlier positions do not shift: for key 2, positions 11, 10, 9 and then 8.
			// The new entry goes to the end.
			int index = cacheKeys.IndexOf(key);
			if (index >= 0) {
				cacheKeys.RemoveAt(index);
				cacheValues.RemoveAt(index * 4 + 3);
				cacheValues.RemoveAt(index * 4 + 2);
				cacheValues.RemoveAt(index * 4 + 1);
				cacheValues.RemoveAt(index * 4);
			}
			cacheKeys.Add(key);
			cacheValues.Add(token);
			cacheValues.Add(refresh);
			cacheValues.Add(timestamp.ToString());
			cacheValues.Add(expires.ToString());
			if (save) {
				WriteTokenCache(key);
			}
		}

		private void WriteTokenCache(string key) {
			if (tokenCacheFile.Length == 0) {
				return;
			}
			bool locked = false;
			Ol("Writing OAuth token information to file '" + tokenCacheFile + "'.");
			try {
				int index = cacheKeys.IndexOf(key);
				// Only this key's entry is written, and it replaces the whole file. The key text
				// already ends in CRLF, so the OauthToken line follows it directly.
				string content = key + "OauthToken=" + cacheValues[index * 4] + "\r\nOauthRefreshToken=" + cacheValues[index * 4 + 1] + "\r\nOauthTokenTimestamp=" + cacheValues[index * 4 + 2] + "\r\nOauthTokenExpiresIn=" + cacheValues[index * 4 + 3];
				// The lock is held only around the write. If the write throws, locked is still
				// true and finally releases the lock.
				LockFile(tokenCacheFile);
				locked = true;
				WriteCacheFile(StringUtil2.xI(content), tokenCacheFile);
				UnlockFile(tokenCacheFile);
				locked = false;
			}
			catch (Exception ex) {
				// Any failure, whether in locking, writing or unlocking, becomes EdiException 304
				// naming the file.
				throw new EdiException(304, "Failed to write OAuth token information to file '" + tokenCacheFile + "'. " + EdiException.J(ex));
			}
			finally {
				if (locked) {
					UnlockFile(tokenCacheFile);
				}
			}
		}

		private static void WriteCacheFile(byte[] data, string path) {
			FileWriter2 writer = null;
			try {
				TempFile file = new TempFile(path);
				// When the path passes TempFile.w(), M() is called on it before a writer opens it
				// with mode "w"; the writer is closed in finally, and an IOException from closing
				// is ignored.
				if (file.w()) {
					file.M();
				}
				writer = new FileWriter2(path, "w");
				writer.x(data, 0, data.Length);
			}
			catch (Exception ex) {
				throw new EdiException(ex);
			}
			finally {
				if (writer != null) {
					try {
						writer.T();
					}
					catch (IOException) {
					}
				}
			}
		}

		private void LockFile(string path) {
			// Tries for up to 2000 clock units. A lock file whose E() value is older than 2000
			// units is handed to M(), with failures ignored. The first error met is kept for the
			// final EdiException 0.
			string lockPath = path + ".lock";
			long deadline = ArrayUtil.o() + 2000L;
			string error = null;
			while (ArrayUtil.o() < deadline) {
				TempFile lockFile = new TempFile(lockPath);
				if (!lockFile.w()) {
					try {
						if (lockFile.Ph()) {
							Ol("Locked file '" + path + "' successfully.");
							return;
						}
						if (error == null) {
							error = "Lock file '" + path + "' failed.";
						}
					}
					catch (IOException ex) {
						if (error == null) {
							error = EdiException.J(ex);
						}
					}
				}
				else if (lockFile.E() < ArrayUtil.o() - 2000L) {
					try {
						lockFile.M();
					}
					catch (Exception) {
					}
				}
				uA();
			}
			if (error == null) {
				error = "The file '" + path + "' is already locked by another process.";
			}
			throw new EdiException(0, error);
		}

		private void UnlockFile(string path) {
			// A missing lock file counts as already unlocked and returns at once. Otherwise M() is
			// retried until it succeeds or 2000 clock units pass.
			string lockPath = path + ".lock";
			string error = null;
			long deadline = ArrayUtil.o() + 2000L;
			while (ArrayUtil.o() < deadline) {
				TempFile lockFile = new TempFile(lockPath);
				if (lockFile.w()) {
					try {
						if (lockFile.M()) {
							Ol("Unlocked file '" + path + "' successfully.");
							return;
						}
					}
					catch (Exception ex) {
						if (error == null) {
							error = EdiException.J(ex);
						}
					}
				}
				else {
					return;
				}
				uA();
			}
			if (error == null) {
				error = "Unlocking file '" + path + "' failed.";
			}
			throw new EdiException(0, error);
		}

		private string GetCacheKey() {
			return BuildCacheKey(GrantMode(), ClientId(), ClientSecret(), ServerAuthUrl(), ServerTokenUrl(), Scope());
		}

		/// <summary>
		/// Every setting that identifies a token source (grant mode, client id, secret, both URLs,
		/// scope) is part of the key, so changing any of them selects a separate entry.
		/// LoadTokenCache rebuilds keys with this same method, so the format must stay in step with
		/// the file.
		/// </summary>
		private string BuildCacheKey(int mode, string id, string secret, string authUrl, string tokenUrl, string authScope) {
			return "OauthGrantType=" + mode + "\r\nOauthClientID=" + id + "\r\nOauthClientSecret=" + secret + "\r\nOauthServerAuthURL=" + authUrl + "\r\nOauthServerTokenURL=" + tokenUrl + "\r\nOauthAuthorizationScope=" + authScope + "\r\n";
		}

		private void ReadCachedToken(string[] token, string[] refresh, long[] timestamp, long[] expires) {
			// The file is read only while the memory cache is empty. A missing key leaves the
			// arrays as the caller filled them. Malformed numbers make long.Parse throw
			// FormatException.
			if (cacheKeys.Count == 0) {
				LoadTokenCache();
			}
			int index = cacheKeys.IndexOf(GetCacheKey());
			if (index < 0) {
				return;
			}
			token[0] = cacheValues[index * 4];
			refresh[0] = cacheValues[index * 4 + 1];
			timestamp[0] = long.Parse(cacheValues[index * 4 + 2]);
			expires[0] = long.Parse(cacheValues[index * 4 + 3]);
		}

		private void LoadTokenCache() {
			cacheKeys.Clear();
			cacheValues.Clear();
			if (tokenCacheFile.Length == 0) {
				return;
			}
			bool locked = false;
			Ol("Reading OAuth token information from file '" + tokenCacheFile + "'.");
			try {
				TempFile file = new TempFile(tokenCacheFile);
				// A file that fails the w() or PM() test is logged and skipped, leaving the cache
				// empty.
				if (!file.w() || !file.PM()) {
					Ol("File '" + tokenCacheFile + "' doesn't exist.");
					return;
				}
				LockFile(tokenCacheFile);
				locked = true;
				// The bytes are read while the file is locked, and the lock is released before
				// parsing so a parse failure does not hold it.
				byte[] data = CertificateHelper.jA(tokenCacheFile);
				UnlockFile(tokenCacheFile);
				locked = false;
				string content = StringUtil2.xR(data);
				string cachedGrantType = "";
				string cachedClientId = "";
				string cachedClientSecret = "";
				string cachedAuthUrl = "";
				string cachedTokenUrl = "";
				string cachedScope = "";
				string cachedToken = "";
				string cachedRefreshToken = "";
				string cachedTimestamp = "";
				string cachedExpiresIn = "";
				string[] lines = StringUtil2.M(content, "\r\n", true);
				for (int i = 0; i < lines.Length; i++) {
					string line = lines[i];
					// A line ending in "=", such as an empty OauthRefreshToken, gets a trailing
					// space so the split still yields a name and a value.
					if (lines[i].Length > 0 && line.EndsWith("=", StringComparison.Ordinal)) {
						lines[i] = line + " ";
					}
					string[] pair = StringUtil2.E(lines[i], "=", true, true);
					// Lines that do not split into exactly two parts are logged and ignored;
					// unknown names are ignored without a log entry.
					if (pair.Length != 2) {
						Ol("Invalid OAuth cache file line '" + lines[i] + "', ignoring it.");
					}
					else {
						if (pair[0].Equals("OauthGrantType")) {
							cachedGrantType = pair[1];
						}
						if (pair[0].Equals("OauthClientID")) {
							cachedClientId = pair[1];
						}
						if (pair[0].Equals("OauthClientSecret")) {
							cachedClientSecret = pair[1];
						}
						if (pair[0].Equals("OauthServerAuthURL")) {
							cachedAuthUrl = pair[1];
						}
						if (pair[0].Equals("OauthServerTokenURL")) {
							cachedTokenUrl = pair[1];
						}
						if (pair[0].Equals("OauthAuthorizationScope")) {
							cachedScope = pair[1];
						}
						if (pair[0].Equals("OauthToken")) {
							cachedToken = pair[1];
						}
						if (pair[0].Equals("OauthRefreshToken")) {
							cachedRefreshToken = pair[1];
						}
						if (pair[0].Equals("OauthTokenTimestamp")) {
							cachedTimestamp = pair[1];
						}
						if (pair[0].Equals("OauthTokenExpiresIn")) {
							cachedExpiresIn = pair[1];
						}
					}
				}
				// All fields except the scope are required, plus at least one of token and refresh
				// token. A missing field throws to the catch below.
				if (cachedGrantType.Length == 0) {
					throw new Exception("'OauthGrantType' is missing.");
				}
				if (cachedClientId.Length == 0) {
					throw new Exception("'OauthClientID' is missing.");
				}
				if (cachedClientSecret.Length == 0) {
					throw new Exception("'OauthClientSecret' is missing.");
				}
				if (cachedAuthUrl.Length == 0) {
					throw new Exception("'OauthServerAuthURL' is missing.");
				}
				if (cachedTokenUrl.Length == 0) {
					throw new Exception("'OauthServerTokenURL' is missing.");
				}
				if (cachedTimestamp.Length == 0) {
					throw new Exception("'OauthTokenTimestamp' is missing.");
				}
				if (cachedExpiresIn.Length == 0) {
					throw new Exception("'OauthTokenExpiresIn' is missing.");
				}
				if (cachedToken.Length == 0 && cachedRefreshToken.Length == 0) {
					throw new Exception("'OauthToken' and'OauthRefreshToken' is missing.");
				}
				string key = BuildCacheKey(int.Parse(cachedGrantType), cachedClientId, cachedClientSecret, cachedAuthUrl, cachedTokenUrl, cachedScope);
				// The entry is stored without writing it back, since it came from the file.
				StoreCachedToken(key, cachedToken, cachedRefreshToken, long.Parse(cachedTimestamp), long.Parse(cachedExpiresIn), false);
				Ol("Loaded OAuth cache file '" + tokenCacheFile + "' successfully.");
			}
			catch (Exception ex) {
				// Every failure, including the missing-field checks, is reported through yv(305,
				// ...) instead of thrown. The entry is stored only at the end, so a broken file
				// leaves the cache empty.
				yv(305, "Failed to read OAuth token information from file '" + tokenCacheFile + "'. " + EdiException.J(ex));
			}
			finally {
				if (locked) {
					UnlockFile(tokenCacheFile);
				}
			}
		}

		/// <summary>
		/// Called after the cache lookup with the current settings; the default does nothing, and
		/// overrides can fill or replace the array contents to supply a token.
		/// </summary>
		public virtual void OnTokenCacheRead(int mode, string id, string secret, string authUrl, string tokenUrl, string authScope, string[] token, string[] refresh, long[] timestamp, long[] expires) {
		}

		/// <summary>
		/// Called after each new token is stored; the default does nothing.
		/// </summary>
		public virtual void OnTokenCacheWrite(int mode, string id, string secret, string authUrl, string tokenUrl, string authScope, string token, string refresh, long timestamp, long expires) {
		}

		public void StartWebServer() {
			// Binds to webServerHost and the value WebServerPort reports.
			webServer.Start(webServerHost, WebServerPort());
		}

		public void StopWebServer() {
			webServer.Shutdown();
		}

		public override void ResetState() {
			// Beyond the OAuth fields, aS gets EmptyBytes.hmj and base.eX(4) is called.
			ResetOAuthState();
			aS(EmptyBytes.hmj);
			base.eX(4);
		}

		public override void vs() {
			// The flag is set before the base call so the wait loops see it on their next test.
			cancelled = true;
			base.vs();
		}

		/// <summary>
		/// Asks the token info endpoint about the current access token and keeps the returned fields.
		/// </summary>
		public void ValidateToken() {
			// Earlier fields are dropped first, so a failed call leaves the lists empty or holding
			// only the new reply's fields.
			tokenInfoValues.Clear();
			tokenInfoNames.Clear();
			EdiException error = null;
			try {
				aS(EmptyBytes.hmj);
				// The current access token is appended to the query exactly as stored.
				ad(tokenInfoUrl + "?access_token=" + AccessToken());
				eX(1);
			}
			catch (EdiException ex) {
				error = ex;
			}
			string response = TextEncoder.i(bZ());
			if (error != null && IsEmpty(response)) {
				throw error;
			}
			string errorText = "";
			response = response.Trim();
			if (response.StartsWith("{", StringComparison.Ordinal)) {
				jsonParser.b();
				jsonParser.f(true);
				jsonParser.i(true);
				jsonParser.aK(response);
				jsonParser.aC("/");
				// Every top-level field is kept under its lowercased name. The value of an "error"
				// field is also remembered for the exception text.
				for (JsonNode node = jsonParser.cnw.S(); node != null; node = node.V()) {
					string name = node.R().ToLower(CultureInfo.InvariantCulture);
					string value = node.Lt();
					if (name.Equals("error")) {
						errorText = value;
					}
					tokenInfoNames.Add(name);
					tokenInfoValues.Add(value);
				}
			}
			else {
				throw new EdiException(811, "Unexpected response: " + response);
			}
			// A transport error is rethrown with its code from error.n() and the server's error
			// text as message, after the fields have been stored.
			if (error != null) {
				throw new EdiException(error.n(), errorText);
			}
		}

		protected internal override string ConfigureParameter(SettingRequest request) {
			// Each branch matches a setting name. When request.S() is true it returns the current
			// value; otherwise it stores the new one and falls through to return "". Names with no
			// branch go to the base class.
			if (request.a("AuthorizationURL")) {
				if (request.S()) {
					return authorizationUrl;
				}
				authorizationUrl = request.T();
				// An empty AuthorizationURL turns default URL building back on.
				useDefaultAuthorizationUrl = IsEmpty(authorizationUrl);
			}
			else if (request.a("WebServerHost")) {
				if (request.S()) {
					return webServerHost;
				}
				webServerHost = request.T();
			}
			else if (request.a("ReUseWebServer")) {
				if (request.S()) {
					return reuseWebServer.ToString();
				}
				reuseWebServer = request.b();
			}
			else if (request.a("AuthorizationTokenType")) {
				if (request.S()) {
					return TokenTypeName();
				}
				TokenType(request.T());
			}
			else if (request.a("WebServerResponse")) {
				if (request.S()) {
					return WebServerResponse();
				}
				WebServerResponse(request.T());
			}
			else if (request.a("WebServerFailedResponse")) {
				if (request.S()) {
					return WebServerFailedResponse();
				}
				WebServerFailedResponse(request.T());
			}
			else if (request.a("PollingInterval")) {
				if (request.S()) {
					return pollingInterval.ToString();
				}
				pollingInterval = request.J();
			}
			else if (request.a("BrowserResponseTimeout")) {
				if (request.S()) {
					return browserTimeout.ToString();
				}
				browserTimeout = request.J();
			}
			else if (request.a("DeviceUserCode") && request.S()) {
				return GetResponseField("user_code");
			}
			else if (request.a("TokenInfoURL")) {
				if (request.S()) {
					return tokenInfoUrl ?? "";
				}
				tokenInfoUrl = request.p();
			}
			else if (request.a("ValidateToken")) {
				// Runs the validation on any access to this name, read or write, and returns "".
				ValidateToken();
			}
			else if (request.a("TokenInfoFieldCount")) {
				if (request.S()) {
					return tokenInfoNames.Count.ToString();
				}
			}
			else if (request.a("TokenInfoFieldName")) {
				if (request.S()) {
					return string.Concat(tokenInfoNames[request.a()]);
				}
			}
			else if (request.a("TokenInfoFieldValue")) {
				if (request.S()) {
					return string.Concat(tokenInfoValues[request.a()]);
				}
			}
			else if (request.a("JWTCertStoreType")) {
				if (request.S()) {
					return jwtCertStoreType.ToString();
				}
				jwtCertStoreType = request.J();
			}
			else if (request.a("JWTCertStore")) {
				if (request.S()) {
					return jwtCertStore;
				}
				jwtCertStore = request.T();
			}
			else if (request.a("JWTCertStorePassword")) {
				if (request.S()) {
					return jwtCertStorePassword;
				}
				jwtCertStorePassword = request.T();
			}
			else if (request.a("JWTCertSubject")) {
				if (request.S()) {
					return jwtCertSubject;
				}
				jwtCertSubject = request.T();
			}
			else if (request.a("JWTIssuer")) {
				if (request.S()) {
					return jwtIssuer;
				}
				jwtIssuer = request.T();
			}
			else if (request.a("JWTAudience")) {
				if (request.S()) {
					return jwtAudience;
				}
				jwtAudience = request.T();
			}
			else if (request.a("JWTSubject")) {
				if (request.S()) {
					return jwtSubject;
				}
				jwtSubject = request.T();
			}
			else if (request.a("JWTSignatureAlgorithm")) {
				if (request.S()) {
					return GetSignatureAlgorithm();
				}
				SetSignatureAlgorithm(request.T());
			}
			else if (request.a("JWTValidityTime")) {
				if (request.S()) {
					return jwtValidityTime.ToString();
				}
				jwtValidityTime = request.J();
			}
			else if (request.a("")) {
				if (request.S()) {
					return PrivateKeyJson();
				}
				LoadPrivateKey(request.T());
			}
			else if (request.a("JWTServiceProvider")) {
				if (request.S()) {
					return jwtServiceProvider.ToString();
				}
				jwtServiceProvider = request.J();
			}
			else if (request.a("JWTPayload")) {
				if (request.S()) {
					return jwtPayload;
				}
			}
			else if (request.a("JWTXPath")) {
				if (request.S()) {
					return jwtParser.bF();
				}
				jwtParser.aC(request.T());
			}
			else if (request.a("JWTXText")) {
				if (request.S()) {
					return jwtParser.bp();
				}
			}
			else if (request.a("JWTXChildCount")) {
				if (request.S()) {
					return jwtParser.bE().ToString();
				}
			}
			else if (request.a("JWTXChildName")) {
				if (request.S()) {
					int index = request.a();
					// Indexes outside the current element's child range fall through and return
					// "".
					if (index >= 0 && index < jwtParser.bE()) {
						return ((JsonNode)jwtParser.z()[index]).R();
					}
				}
			}
			else if (request.a("JWTXChildXText")) {
				if (request.S()) {
					int index = request.a();
					if (index >= 0 && index < jwtParser.bE()) {
						return ((JsonNode)jwtParser.z()[index]).Lt();
					}
				}
			}
			else if (request.a("JWTXElement")) {
				if (request.S()) {
					return jwtParser.bV();
				}
			}
			else if (request.a("JWTXParent")) {
				if (request.S()) {
					return jwtParser.bb();
				}
			}
			else if (request.a("JWTXSubTree")) {
				if (request.S()) {
					return jwtParser.bY();
				}
			}
			else if (request.a("FormVarCount")) {
				if (request.S()) {
					return formVarNames.Y().ToString();
				}
				// Resizing updates both lists together so names and values stay paired.
				int count = request.J();
				formVarNames.E(count);
				formVarValues.E(count);
			}
			else if (request.a("FormVarValue")) {
				int index = request.a();
				// An index at or past the end returns "" for both reads and writes.
				if (index >= formVarValues.Y()) {
					return "";
				}
				if (request.S()) {
					return formVarValues.a(index);
				}
				formVarValues.E(index, request.T());
			}
			else if (request.a("FormVarName")) {
				int index = request.a();
				if (index >= formVarNames.Y()) {
					return "";
				}
				if (request.S()) {
					return formVarNames.a(index);
				}
				formVarNames.E(index, request.T());
			}
			else if (request.a("Office365Resource")) {
				if (request.S()) {
					return GetResource();
				}
				SetResource(request.T());
			}
			else if (request.a("Office365ServiceCapability")) {
				if (request.S()) {
					return office365Capability;
				}
				office365Capability = request.T();
			}
			else if (request.a("Office365ServiceAPIVersion")) {
				if (request.S()) {
					return office365ApiVersion;
				}
				office365ApiVersion = request.T();
			}
			else if (request.a("Office365ServiceEndpoint")) {
				if (request.S()) {
					return office365Endpoint;
				}
			}
			else if (request.a("IncludeEmptyRedirectURI")) {
				if (request.S()) {
					return includeEmptyRedirect ? "True" : "False";
				}
				includeEmptyRedirect = request.b();
			}
			else if (request.a("AccessTokenExp") && request.S()) {
				return RemainingPollTime().ToString();
			}
			else if (request.a("AuthMethod")) {
				if (request.S()) {
					return authMethod.ToString();
				}
				authMethod = request.J();
			}
			else if (request.a("CodeChallengeMethod") || request.a("PKCEChallengeEncoding")) {
				if (request.S()) {
					return pkceMethod.ToString();
				}
				pkceMethod = request.J();
			}
			else if (request.a("DeviceGrantType")) {
				if (request.S()) {
					return deviceGrantType;
				}
				deviceGrantType = request.T();
			}
			else if (request.a("CreateNoWindow")) {
				if (request.S()) {
					return createNoWindow.ToString();
				}
				createNoWindow = request.b();
			}
			else if (request.a("EncodeBearerToken")) {
				if (request.S()) {
					return encodeBearerToken ? "True" : "False";
				}
				encodeBearerToken = request.b();
			}
			else if (request.a("ResponseSuccessHeading")) {
				if (request.S()) {
					return responseSuccessHeading;
				}
				// Changing a text empties the cached success page; HandleRedirect renders it again
				// at the next redirect.
				responseSuccessHeading = request.p();
				webServerResponse = "";
			}
			else if (request.a("ResponseSuccessMessage")) {
				if (request.S()) {
					return responseSuccessMessage;
				}
				responseSuccessMessage = request.p();
				webServerResponse = "";
			}
			else if (request.a("ResponseFailureHeading")) {
				if (request.S()) {
					return responseFailureHeading;
				}
				responseFailureHeading = request.p();
				webServerFailedResponse = "";
			}
			else if (request.a("ResponseFailureMessage")) {
				if (request.S()) {
					return responseFailureMessage;
				}
				responseFailureMessage = request.p();
				webServerFailedResponse = "";
			}
			else if (request.a("ResponseHelpURL")) {
				if (request.S()) {
					return responseHelpUrl;
				}
				responseHelpUrl = request.p();
				// Link and image settings empty both cached pages, since each page can contain
				// them.
				ClearResponsePages();
			}
			else if (request.a("ResponseLicenseURL")) {
				if (request.S()) {
					return responseLicenseUrl;
				}
				responseLicenseUrl = request.p();
				ClearResponsePages();
			}
			else if (request.a("ResponseCompanyURL")) {
				if (request.S()) {
					return responseCompanyUrl;
				}
				responseCompanyUrl = request.p();
				ClearResponsePages();
			}
			else if (request.a("ResponseProductURL")) {
				if (request.S()) {
					return responseProductUrl;
				}
				responseProductUrl = request.p();
				ClearResponsePages();
			}
			else if (request.a("ResponseProductImage")) {
				if (request.S()) {
					return responseProductImage;
				}
				responseProductImage = request.p();
				ClearResponsePages();
			}
			else if (request.a("ResponseCompanyImage")) {
				if (request.S()) {
					return responseCompanyImage;
				}
				responseCompanyImage = request.p();
				ClearResponsePages();
			}
			else if (request.a("Microsoft365AdminConsentTenant") && request.S()) {
				return adminConsentTenant;
			}
			else if (request.a("Microsoft365AdminConsentError") && request.S()) {
				return adminConsentError;
			}
			else if (request.a("Microsoft365AdminConsentErrorDesc") && request.S()) {
				return adminConsentErrorDesc;
			}
			else if (request.a("Username") || request.a("PasswordGrantUsername")) {
				if (request.S()) {
					return username;
				}
				username = request.p();
			}
			else if (request.a("IncludeClientCredsInBody")) {
				if (request.S()) {
					return includeClientCredsInBody.ToString();
				}
				includeClientCredsInBody = request.b();
			}
			else if (request.a("PKCEVerifier")) {
				if (request.S()) {
					return PkceVerifier();
				}
				PkceVerifier(request.T());
			}
			else {
				return base.ConfigureParameter(request);
			}
			return "";
		}

		internal override void CheckReceiveTimeouts(int value) {
			try {
				// After the base call, redirects queued on another context are flushed, but only
				// when DictionaryUtil.n() is the J member, the context HandleRedirect processes
				// on.
				base.CheckReceiveTimeouts(value);
			}
			finally {
				if ((object)DictionaryUtil.n() == (object)((ConnectionBase)this).J && !redirectQueue.IsEmpty()) {
					redirectQueue.Flush();
				}
			}
		}

		#region Web Server Events

		private void WaitForRedirectQueue() {
			// Holds syncRoot and repeats DictionaryUtil.V(syncRoot, 20) until the queue is empty,
			// calling DictionaryUtil.Y(syncRoot) before and after.
			lock (syncRoot) {
				DictionaryUtil.Y(syncRoot);
				while (!redirectQueue.IsEmpty()) {
					DictionaryUtil.V(syncRoot, 20);
				}
				DictionaryUtil.Y(syncRoot);
			}
		}

		/// <summary>
		/// Emptied pages are rebuilt by HandleRedirect at the next redirect, with the settings
		/// current at that moment.
		/// </summary>
		private void ClearResponsePages() {
			webServerResponse = "";
			webServerFailedResponse = "";
		}

		private string BuildResponsePage(string heading, string message) {
			// Headings, messages, links and image tags are inserted as given. The product and
			// company blocks appear only when an image is set, and their anchors use the matching
			// URL even when it is empty.
			string productBlock = "";
			string companyBlock = "";
			string helpLink = responseHelpUrl.Length > 0 ? "            <a href=\"" + responseHelpUrl + "\" target=\"_blank\">Help</a>\n" : "";
			string licenseLink = responseLicenseUrl.Length > 0 ? "            <a href=\"" + responseLicenseUrl + "\" target=\"_blank\">License</a>\n" : "";
			if (responseProductImage.Length > 0) {
				productBlock = "            <div class=\"product-icon\">\n              <a href=\"" + responseProductUrl + "\">\n                " + ProductImageTag() + "\n              </a>\n            </div>\n";
			}
			if (responseCompanyImage.Length > 0) {
				companyBlock = "            <div class=\"logo\">\n              <a href=\"" + responseCompanyUrl + "\">\n                " + CompanyImageTag() + "\n              </a>\n            </div>\n";
			}
			return "<!DOCTYPE html>\n" +
				"<html xmlns=\"http://www.w3.org/1999/xhtml\">\n" +
				"<head>\n" +
				"  <title>" + heading + "</title>\n" +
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
				"          <div class=\"result-header\">" + heading + "</div>\n" +
				"          <div class=\"result-body\">\n" +
				productBlock +
				"            <div class=\"result-text\">\n" +
				"              <p>" + message + "</p>\n" +
				"            </div>\n" +
				"          </div>\n" +
				"        </div>\n" +
				"        <div class=\"result-legal\">\n" +
				"          <div class=\"left\">\n" +
				companyBlock +
				"          </div>\n" +
				"          <div class=\"right\">\n" +
				helpLink + licenseLink +
				"          </div>\n" +
				"        </div>\n" +
				"      </div>\n" +
				"    </div>\n" +
				"  </div>\n" +
				"</body>\n" +
				"</html>";
		}

		/// <summary>
		/// Handles a request that reached the embedded web server during authorization.
		/// </summary>
		internal void HandleRedirect(string connectionId, string url) {
			// A request arriving on another context is queued, and the caller blocks until it has
			// been processed on the J context.
			if (((ConnectionBase)this).J != null && (object)DictionaryUtil.n() != (object)((ConnectionBase)this).J) {
				redirectQueue.Enqueue(connectionId, url);
				WaitForRedirectQueue();
				return;
			}
			string path = url;
			string query = "";
			int queryStart = url.IndexOf("?", StringComparison.Ordinal);
			// The test is > 0, so a URL that starts with "?" keeps the whole text as path and gets
			// an empty query.
			if (queryStart > 0) {
				path = StringUtil2.o(url, 0, queryStart);
				query = StringUtil2.GO(url, queryStart + 1);
			}
			bool authorized = false;
			StringList pairs = new StringList();
			SplitInto(query, "&", pairs);
			parameters.Clear();
			StringList pair = new StringList();
			// Only name=value pairs that split into exactly two parts are kept, with values
			// decoded by StringUtil2.xG: "code=abc&x&a=b=c" keeps only code.
			for (int i = 0; i < pairs.Y(); i++) {
				pair.i();
				SplitInto(pairs.a(i), "=", pair);
				if (pair.Y() == 2) {
					pair.E(1, StringUtil2.xG(pair.a(1)));
					parameters.Add(new FlaggedEntry(pair.a(0), pair.a(1), false));
				}
			}
			// With no configured state, every redirect is accepted. Otherwise at least one state
			// parameter must equal it exactly, or none of the branches below take values.
			bool stateMatches = IsEmpty(state);
			for (int i = 0; i < parameters.Count && !stateMatches; i++) {
				if (EqualsIgnoreCase(((FlaggedEntry)parameters[i]).GetKey(), "state") && state.Equals(((FlaggedEntry)parameters[i]).GetValue())) {
					stateMatches = true;
				}
			}
			if (grantMode == 4) {
				for (int i = 0; i < parameters.Count && stateMatches; i++) {
					string name = ((FlaggedEntry)parameters[i]).GetKey().ToLower(CultureInfo.InvariantCulture);
					string value = ((FlaggedEntry)parameters[i]).GetValue();
					if (name.Equals("tenant")) {
						adminConsentTenant = value;
					}
					else if (name.Equals("admin_consent")) {
						// Authorized only when admin_consent equals "true" under StringUtil2.Gd;
						// tenant and error fields are stored either way.
						authorized = StringUtil2.Gd(value, "true");
					}
					else if (name.Equals("error")) {
						adminConsentError = value;
					}
					else if (name.Equals("error_description")) {
						adminConsentErrorDesc = value;
					}
				}
			}
			else if (IsGrantMode(1)) {
				// The implicit token sits in the URL fragment, which the browser never sends. The
				// first request therefore gets a script page that resends the fragment as a query
				// to /urlFragmentResolver, and that second request carries the token.
				if (!path.Equals("/urlFragmentResolver")) {
					string page = "<!DOCTYPE html>\n<html lang=\"en\">\n    <HEAD>\n      <script>\n          window.onload = function(e) {\n              var url = window.location.href\n              var pos = url.indexOf('#')\n              var para = url.substring(pos + 1)\n              var getUrl = '" +
						(webServer.Lc() ? "https://" : "http://") + ((ChannelBase)webServer).GetConnectionTimeout() + ":" + ((ChannelBase)webServer).GetIdleTimeout() +
						"/urlFragmentResolver?' + para\n              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n              http.open('GET', getUrl, true);\n              http.send(null);\n          }\n      </script>\n    </HEAD>\n    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n</HTML>";
					string pageResponse = "HTTP/1.1 200 OK\r\nContent-Length: " + page.Length + "\r\nContent-Type: text/html\r\n";
					pageResponse = pageResponse + "\r\n" + page;
					webServer.WriteBytes(connectionId, StringUtil2.xI(pageResponse));
					return;
				}
				// The resolver path is treated as the root so the request is answered with the
				// result page instead of 404.
				path = "/";
				for (int i = 0; i < parameters.Count && stateMatches; i++) {
					string name = ((FlaggedEntry)parameters[i]).GetKey().ToLower(CultureInfo.InvariantCulture);
					string value = ((FlaggedEntry)parameters[i]).GetValue();
					if (name.Equals("access_token")) {
						AccessToken(value);
						authorized = true;
					}
					else if (name.Equals("refresh_token")) {
						RefreshToken(value);
					}
					else if (name.Equals("token_type")) {
						TokenType(value);
					}
					else if (name.Equals("expires_in")) {
						SetExpiresIn(value);
					}
					else if (name.Equals("code")) {
						AuthCode(value);
					}
				}
			}
			else {
				// The first code parameter wins, with the name matched regardless of case.
				for (int i = 0; i < parameters.Count && stateMatches; i++) {
					if (EqualsIgnoreCase(((FlaggedEntry)parameters[i]).GetKey(), "code")) {
						authCode = ((FlaggedEntry)parameters[i]).GetValue();
						authorized = true;
						break;
					}
				}
			}
			bool notFound = false;
			// Requests to any other path, /favicon.ico for instance, get 404 and leave the server
			// enabled, so WaitForRedirect keeps waiting.
			if (path != null && !path.Equals("/")) {
				notFound = true;
			}
			if (webServerResponse.Length == 0) {
				webServerResponse = BuildResponsePage(responseSuccessHeading, responseSuccessMessage);
			}
			if (webServerFailedResponse.Length == 0) {
				webServerFailedResponse = BuildResponsePage(responseFailureHeading, responseFailureMessage);
			}
			string[] headers = new string[] { "Content-Type: text/html\r\n" };
			// The failure page is chosen whenever nothing authorized the request, including a
			// state mismatch.
			string[] body = new string[] { authorized ? webServerResponse : webServerFailedResponse };
			if (notFound) {
				headers[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
				body[0] = "Not Found";
			}
			Ol("Redirecting to the embedded web server with the path: " + path);
			// Handlers can replace the headers and body through the one-element arrays before the
			// response is assembled.
			RelayRedirect(path, query, headers, body);
			string response = headers[0];
			// Missing pieces are filled in: a 200 status line when the headers lack one, a closing
			// CRLF, and Content-Length taken from body[0].Length.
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
			webServer.WriteBytes(connectionId, StringUtil2.xW(response));
			webServer.Disconnect(connectionId);
			// A request to the root path disables the server, which ends the WaitForRedirect loop,
			// and stops it whether or not authorization succeeded.
			if (!notFound) {
				webServer.SetEnabled(false);
				webServer.Stop();
			}
		}

		/// <summary>
		/// Lets an event receiver inspect or replace the response before it is sent; without one
		/// the defaults are used.
		/// </summary>
		public virtual void RelayRedirect(string path, string query, string[] headers, string[] body) {
			if (events != null) {
				events.f(path, query, headers, body);
			}
		}

		/// <summary>
		/// Lets an event receiver change the URL or blank the command before the browser starts.
		/// </summary>
		public virtual void RelayBrowserLaunch(string[] urls, string[] commands) {
			if (events != null) {
				events.f(urls, commands);
			}
		}

		#endregion

		/// <summary>
		/// These overrides forward the base-class notifications to the event receiver when one is
		/// set and otherwise do nothing; Xj drops its extra argument.
		/// </summary>
		public override void yF(int code, string description) {
			if (events != null) {
				events.L(code, description);
			}
		}

		public override void Xj(string name, int status, string description, string extra) {
			if (events != null) {
				events.l(name, status, description);
			}
		}

		public override void yP(string name, bool[] accept) {
			if (events != null) {
				events.r(name, accept);
			}
		}

		public override void yA(int code, string description) {
			base.yA(code, description);
			if (events != null) {
				events.K(code, description);
			}
		}

		public override void ye(string name, string value) {
			if (events != null) {
				events.e(name, value);
			}
		}

		public override void v(string first, string second, string third, string fourth, string fifth, bool flag) {
			if (events != null) {
				events.Y(first, second, third, fourth, fifth, flag);
			}
		}

		public override void QZ(int direction) {
			// The transfer notifications here and in the next two overrides are forwarded only for
			// direction 1; other directions are dropped.
			if (direction == 1 && events != null) {
				events.b(direction);
			}
		}

		public override void Xt(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (direction == 1 && events != null) {
				events.L(direction, bytesTransferred, percentDone, text);
			}
		}

		public override void QP(int direction) {
			if (direction == 1 && events != null) {
				events.P(direction);
			}
		}

		public override void yv(int level, string message) {
			if (events != null) {
				events.V(level, message);
			}
		}

		public override void NK(string location, int code, string description) {
			if (events != null) {
				events.n(location, code, description);
			}
		}

		public override void XA(int code, string name, string value) {
			if (events != null) {
				events.y(code, name, value);
			}
		}

		/// <summary>
		/// Collects the stderr lines of a browser process started by LaunchBrowser. Null and empty
		/// lines are ignored, so only real output makes LaunchBrowser throw.
		/// </summary>
		private sealed class ErrorCollector {
			public StringBuilder errorText;

			internal void AppendErrorLine(object sender, DataReceivedEventArgs e) {
				if (!string.IsNullOrEmpty(e.Data)) {
					errorText.Append(e.Data + Environment.NewLine);
				}
			}
		}
	}
}

/*
 * Handles incoming HTTP callback requests for an OAuth authorization flow and keeps the settings
 * and results of that flow in an OAuthContext shared with the caller. OAuthCallbackListener
 * buffers request chunks, and on a complete GET it records every query pair as a URL parameter. It
 * then extracts either an implicit-grant access token or the verifier, writing tokens and error
 * fields into the context. It answers with the success page once a value is found, with the
 * failure page on an error or after a fragment redirect, and otherwise with a script that moves a
 * URL fragment into the query and reloads. OAuthContext is built by CreateFromSettings or
 * CreateFromStore, whose setters mostly turn null into empty strings or empty tables.
 * ApplyCallbackSettings must run after the parameter tables are installed, because it writes the
 * state into one of them.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Owns one HttpServer and one OAuthContext, and reports the outcome of a callback through the
	/// context plus the listening and pageSent flags.
	/// </summary>
	sealed class OAuthCallbackListener : HttpListenerBase, ICallbackHandler
	{
		private HttpServer server;

		private OAuthContext context;

		/// <summary>
		/// Set by Start and Stop, and cleared by HandleRequest after it sends the success page, the
		/// failure page or an error; it is a plain field, so it can differ from what
		/// IsServerRunning reports.
		/// </summary>
		private bool listening;

		/// <summary>
		/// Becomes true only when the success page is sent; from then on GET requests are still
		/// buffered but get no reply, so a repeat visit cannot replace the outcome. Sending the
		/// failure page sets it to false, so a later attempt can still succeed.
		/// </summary>
		private bool pageSent;

		/// <summary>
		/// Body of the reply on success; it stays empty unless SetSuccessPage is called, which
		/// gives a Content-Length of 0.
		/// </summary>
		private string successPage = "";

		/// <summary>
		/// Body of the reply on failure; like the success page it is empty until set.
		/// </summary>
		private string failurePage = "";

		/// <summary>
		/// Collects the text of one request across chunks until HandleRequest sees the complete
		/// flag. There is a single buffer for all connection ids, not one per connection.
		/// </summary>
		private TextBuilder requestBuffer = new TextBuilder();

		/// <summary>
		/// Passes this listener to the new server and applies three settings to it before storing
		/// the context. The context is held by reference, so values parsed from callbacks are
		/// visible to whoever passed it in.
		/// </summary>
		public OAuthCallbackListener(OAuthContext context)
		{
			this.server = new HttpServer(this);
			this.server.e(3);
			this.server.O(65536);
			this.server.L(true);
			this.context = context;
		}

		public OAuthContext GetContext()
		{
			return this.context;
		}

		public void SetListening(bool value)
		{
			this.listening = value;
		}

		public bool IsListening()
		{
			return this.listening;
		}

		public void Start()
		{
			// The flag is raised before the server call, so IsListening is already true while that
			// call runs.
			SetListening(true);
			this.server.n(true);
		}

		public void Stop()
		{
			// The flag is lowered before the server call, mirroring Start.
			SetListening(false);
			this.server.b();
		}

		/// <summary>
		/// Unlike Stop, this leaves the listening flag unchanged.
		/// </summary>
		public void Abort()
		{
			this.server.v();
		}

		public void SetTimeout(int timeout)
		{
			this.server.m(timeout);
		}

		public int GetTimeout()
		{
			return this.server.G();
		}

		public void SetLogFile(string logFile)
		{
			this.server.j(logFile);
		}

		public string GetLogText()
		{
			return this.server.i();
		}

		public bool IsPageSent()
		{
			return this.pageSent;
		}

		/// <summary>
		/// Asks the server rather than reading the listening flag, which HandleRequest clears as
		/// soon as it has replied.
		/// </summary>
		public bool IsServerRunning()
		{
			return this.server.m();
		}

		public void SetVerbosity(int verbosity)
		{
			this.server.e(verbosity);
		}

		/// <summary>
		/// Passes the embedded string and the key bytes through CryptoUtils.s and hands the
		/// resulting bytes to the server. Any exception from either step is discarded, so the
		/// method returns normally and the caller cannot tell whether the page was loaded.
		/// </summary>
		public void LoadEmbeddedPage()
		{
			string page = "tG4WDTIdlQUMYxUzpgs4KZHM+9Bl/XYAwMgu69SP9F7k99OzcHPKGxIRmQJBUDgAZorJ0HXoKDmVZjDNeaVDOxDpoUwrHp9ywKGlBbo9ZLz1s68egxxMZwItJHOEftvzTA1qTrQPoIADYI3N6iL5EayldWI7cGYcG5UPSX3wJvPFwgxBvpq2OIoTSnsqEq4d42wn5oH5/GvB9+7yio8zPoWJFRhLC0o8TemoA2LrkempiRAUskWDpDM92WoiynLHfmBxj/hQW7bsyWC+5k3q79vQUGh/5icGLYo/MItzdY/McPQYjRgNJbYp++58Jph9USZ9NWwhczxCDNo8FTcwKUr3BCaFjysJgO1+BUGx1ReB8+v00//GBe4geq5kNwYXdZqKx1zpVAmN+hA9hMyOt5FNvmjPn01Rk0nRWGjN4hf+4HkieIRPoOTgIwsUuT2cxDTgwB+/TiY/9zlsszcDw192OTNB5Pra8jms0AXUwABPcleeJqJb6N0epfco+pexwS3I/pku6Kl97vVNjWmzaByc/LSDSD3jD4Adasq7xHhgFPJSFBsSKpzqXLC6V2rr7uR1o1WByhG9rJplaNmYuQK8DIWAriO7aImXdse7uhirk+a1qvaYV3egWKvXlUO9Zj7s+3jOy3H1Z/Mg4W93hHEl3qrmkBpBZdGhSsZIy4FCKLTPyrYFJKoLAra3BUIL873hBSpZr5jLa2A4L8MIZ4GghbfmjW+Xr/2xnteMQ4KHYcPxP699c8EliT1hBGcGFM+RYe/IGNczLTvoaHG/JEOFjTuAA0S2Qu85vb81iXtvVDVo+4l+0NFWOlO1GCdWY83NpYsbZ/0pAiAPLpxlWvmFHjS9FgbqKtw6kqnKAkqP/QPA8LoeIr87uIKc2+WOh3ZC2tnk2AZJhgjYbYQVUFrD2Qou8LRkBHuFDet8L0grJxehY5cWMB6nU78DFn7ZxFJ7Vr+5fFkRcPGSOc7SahsU98e02rzHgCjSQIWV+eIpN5HSOLJqh+Jv4kNV5UiCnxEC0Num7t4fADRB1emPn0RpdS24J25/IMhn1hqowZoX/4qS1IUPIA/q+v1W7+ZJJrQuXBw0O6dfon4FMFVkIBiN/BoQTjn4rU4KWV5+vjzkjyb8QFDBI+RyvSpzIf1+bOjmNrwD3tsariVTDAp+NvZWiAchhnEpkvTnh1vCKpWmgzsJvkT6+R6eazL/bpohBV3WVbrzXFMIr8iOGSWn25mv8MbUiJjgUsefMzP7/Its4IG7q+PIMjXCKKrq+mOTIEMuM1ICJ52uzOa6dW3C0wmlrcFd1l4TvgrYIrsvgEZo4IqFhDBOav2nTq++nPHe4EvgdBpkcZBY3tuNQzTc2+HIfj+1/YK9eAHk5TeBjF5UfyRQW4tLe4Xj8o2S9U23i9nyMbTQQW+v9YbsgccOGj9+/5B4ZLWLoKrChip0mrBrejmjzAa7BS30iFzliRqZpr7X/FB9a9mfGglfUjLF1CRlZU7KjMcTp6UuRBFTNpENvQFwyHm0ZdMaS+dYn4y1Z2omB5JTxU7KzJEMxsVvriACjEJuLH3tfc2wCFUW5SwSxghM5uxAmCqEoEej7D0wsMS6deoxZ5WFDrI64eX8sG9MB5UJen/OBAVuooAdTM7QJbL2B2U99EHzqZi9+TFARvSjNTEk9eFxz2qOXRj+RPOvmnzAuoskJ1W4qisRTEL+TJNIkYzWQUqRP1DdoaplmBQ30w0ZjszVREol7E54wAC0ffMU0kntczO0G0Ej4yZHiKkDVa374c5O5wZN8oMtThsBy8886UOk+mVw3IupH2O55xf+chnEvIVYdVVR0VYfktXJO0ASsfeWDHMn1EgSl8EK82VIb348CoINAZWmUtSWNMpp0RvbkRamhMCvNwts8p7vPEetm5LeP8UMc5uvm8VYcWfm3zWSp1kC7tFUnXiBCKj8ItwHtcTZO59h18F7f/e1sVQnQlw7fXJWixuZbmpn2Md1XOC+SfiQHRVKiA==";
			byte[] key = new byte[]
			{
				0,
				0,
				0,
				0,
				0,
				0,
				0
			};
			try
			{
				byte[] pageBytes = CryptoUtils.s(StringUtil2.Qh(key), page);
				this.server.v(7, pageBytes, "test", "*");
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Must be set before the callback arrives; HandleRequest reads the field when it builds
		/// the reply and uses its string Length for Content-Length.
		/// </summary>
		public void SetSuccessPage(string page)
		{
			this.successPage = page;
		}

		public void SetFailurePage(string page)
		{
			this.failurePage = page;
		}

		public string GetRequestValue(string name)
		{
			return this.server.c(name);
		}

		/// <summary>
		/// Scans the query of the request line for the verifier and for OAuth error fields. It
		/// returns the decoded value of the first pair whose name equals GetCallbackParamName() and
		/// stores it as the verifier; pairs after that one are not read, so an error field that
		/// follows is not recorded. If no pair matches it returns an empty string, having stored
		/// any error, error_description and error_uri it saw. Example: "GET
		/// /cb?code=abc&amp;state=x HTTP/1.1" with version "2.0" returns the decoded form of "abc".
		/// </summary>
		private string ParseVerifier(string request)
		{
			int queryStart = request.IndexOf('?');
			// queryStart > 0 rejects both a missing '?' (-1) and a '?' at position 0.
			if (queryStart > 0)
			{
				// The marker is searched for in the whole request text, not only in the query;
				// when present, each value gets a second step, oN, after gf.
				bool decodeTwice = request.Contains("&melmetro=true");
				// The span runs from just after the first '?' to the first space after it, which
				// in a request line is the space before the HTTP version, e.g. "code=abc&state=x"
				// from "GET /cb?code=abc&state=x HTTP/1.1".
				string query = StringHelper.e(request, request.IndexOf('?') + 1, request.IndexOf(' ', queryStart));
				string[] pairs = StringUtil2.Sc(query, '&');
				for (int i = 0; i < pairs.Length; i++)
				{
					int separator = pairs[i].IndexOf('=');
					// separator > 0 skips pairs with no '=' and pairs with an empty name such as
					// "=x".
					if (separator > 0)
					{
						string name = pairs[i].Substring(0, separator);
						string rawValue = pairs[i].Substring(separator + 1);
						string value = rawValue;
						// If gf throws, value keeps the raw text; if only oN throws, value keeps
						// gf's result; the exception is never passed on.
						try
						{
							value = StringUtil2.gf(rawValue);
							if (decodeTwice)
							{
								value = StringUtil2.oN(value);
							}
						}
						catch (Exception)
						{
						}
						// The name match is exact and case-sensitive, and returning here ends the
						// scan.
						if (this.context.GetCallbackParamName().Equals(name))
						{
							this.context.SetVerifier(value);
							return value;
						}
						// Error names are checked only for pairs that are not the verifier, and
						// each later pair of the same name overwrites the stored value.
						if (name.Equals("error"))
						{
							this.context.SetError(value);
						}
						else if (name.Equals("error_description"))
						{
							this.context.SetErrorDescription(value);
						}
						else if (name.Equals("error_uri"))
						{
							this.context.SetErrorUri(value);
						}
					}
				}
			}
			// Reached when there is no query or when no pair was named for the verifier.
			return "";
		}

		/// <summary>
		/// Copies every name=value pair of the query into the context's URL parameter table,
		/// decoding values with gf; pairs are split with StringUtil2.ou rather than Sc. Only
		/// ProviderException from decoding is absorbed. Any other exception leaves the method and
		/// reaches the catch in HandleRequest, which stops listening and replies with an error.
		/// </summary>
		private void ParseUrlParams(string request)
		{
			int queryStart = request.IndexOf('?');
			if (queryStart > 0)
			{
				string query = StringHelper.e(request, request.IndexOf('?') + 1, request.IndexOf(' ', queryStart));
				string[] pairs = StringUtil2.ou(query, true, '&');
				for (int i = 0; i < pairs.Length; i++)
				{
					int separator = pairs[i].IndexOf('=');
					if (separator > 0)
					{
						string name = pairs[i].Substring(0, separator);
						string value = pairs[i].Substring(separator + 1);
						try
						{
							value = StringUtil2.gf(value);
						}
						catch (ProviderException)
						{
						}
						// This runs for every handled callback before the verifier or token is
						// looked for, so the table also receives code, state and error entries.
						this.context.GetUrlParams().Put(name, value);
					}
				}
			}
		}

		/// <summary>
		/// Reads access_token, refresh_token and expires_in from the query into the context. Unlike
		/// ParseVerifier it reads every pair, so a later access_token overrides an earlier one. It
		/// returns the raw, undecoded access_token text, and that result is set even when decoding
		/// throws and no token is stored.
		/// </summary>
		private string ParseImplicitToken(string request)
		{
			int queryStart = request.IndexOf('?');
			string result = "";
			// The version test here uses Equals, which is case-sensitive, while HandleRequest
			// picks this method with StringUtil2.ch. If ch accepts the version but Equals does
			// not, the method returns an empty result and no verifier is looked for either.
			if (StringUtil2.cB(this.context.GetVersion(), "1.0").Equals("2.0") && queryStart > 0)
			{
				// The same marker as in ParseVerifier, but here it applies only to the access
				// token, not to refresh_token or expires_in.
				bool decodeTwice = request.IndexOf("&melmetro=true") > -1;
				string query = StringHelper.e(request, request.IndexOf('?') + 1, request.IndexOf(' ', queryStart));
				string[] pairs = StringUtil2.Sc(query, '&');
				foreach (string pair in pairs)
				{
					// parts[0] is the name and parts[1] the value of one pair.
					string[] parts = StringUtil2.Sc(pair, '=');
					bool isAccessToken = parts[0].Equals("access_token");
					if (isAccessToken)
					{
						try
						{
							if (decodeTwice)
							{
								this.context.SetToken(StringUtil2.oN(StringUtil2.gf(parts[1])));
							}
							else
							{
								this.context.SetToken(StringUtil2.gf(parts[1]));
							}
						}
						catch (Exception)
						{
						}
						result = parts[1];
					}
					bool isRefreshToken = parts[0].Equals("refresh_token");
					if (isRefreshToken)
					{
						try
						{
							this.context.SetRefreshToken(StringUtil2.gf(parts[1]));
						}
						catch (Exception)
						{
						}
					}
					bool isExpiresIn = parts[0].Equals("expires_in");
					if (isExpiresIn)
					{
						try
						{
							// StringUtil2.z is given -1 as its second argument, the same -1 the
							// expiresIn field starts with.
							this.context.SetExpiresIn(StringUtil2.z(StringUtil2.gf(parts[1]), -1));
						}
						catch (Exception)
						{
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// This and the other empty On* methods do nothing with their arguments; only HandleRequest
		/// acts.
		/// </summary>
		public void OnStringData(string connectionId, int code, string text)
		{
		}

		public void OnBooleanData(string connectionId, int code, bool[] values)
		{
		}

		/// <summary>
		/// Appends each non-empty chunk to requestBuffer and acts only when complete is true, then
		/// empties the buffer for the next request. A complete GET is handled only while no success
		/// page has been sent. Any exception on the way clears the listening flag and sends
		/// "ERROR:" followed by the message to the same connection.
		/// </summary>
		public void HandleRequest(string connectionId, byte[] data, bool complete)
		{
			try
			{
				// An empty chunk is ignored even when complete is true, so buffered text waits for
				// a later non-empty chunk that carries the flag.
				if (data.Length != 0)
				{
					string request = StringUtil2.QQ(data, "UTF-8");
					this.requestBuffer.oS(request);
					if (complete)
					{
						request = this.requestBuffer.ToString();
						// The whole request is read out before the buffer is reset, so the next
						// chunk starts a new request.
						this.requestBuffer.n(0);
						// Requests for which StringUtil2.Q returns true against "favicon.ico" are
						// skipped, as is every GET after a success page.
						if (request.StartsWith("GET ") && !StringUtil2.Q(request, "favicon.ico", true) && !this.pageSent)
						{
							// Status line and Content-Type header; each branch below appends
							// Content-Length and a blank line before its body.
							string response = "HTTP/1.1 200 OK\r\nContent-Type: text/html\r\n";
							this.ParseUrlParams(request);
							string value;
							// Implicit grants deliver the token itself, so it is parsed instead of
							// a verifier; ParseUrlParams has already run in either case.
							if (StringUtil2.ch(this.GetContext().GetVersion(), "2.0") && StringUtil2.ch(this.GetContext().GetGrantType(), "implicit"))
							{
								value = this.ParseImplicitToken(request);
							}
							else
							{
								value = this.ParseVerifier(request);
							}
							if (!StringUtil2.ge(value))
							{
								// A value was found, so the success page is sent and pageSent
								// stops later GETs from being answered.
								response = response + "Content-Length: " + this.successPage.Length + "\r\n\r\n";
								response += this.successPage;
								this.pageSent = true;
								this.server.T(connectionId, response);
								this.SetListening(false);
							}
							else if (request.Contains("&redirect=1") || request.Contains("error="))
							{
								// Failure is sent only on the second visit made by the script
								// below (marked "&redirect=1") or when the query carries error=.
								// pageSent is left false, so another attempt can still succeed.
								response = response + "Content-Length: " + this.failurePage.Length + "\r\n\r\n";
								response += this.failurePage;
								this.pageSent = false;
								this.server.T(connectionId, response);
								this.SetListening(false);
							}
							else
							{
								// When no value arrives, the parameters may sit in a URL fragment,
								// which browsers do not send to the server. The script reloads the
								// page with "&redirect=1" appended and "#" turned into "?", e.g.
								// "/cb#access_token=t" becomes "/cb?access_token=t&redirect=1", so
								// the next request carries them. If that retry still yields
								// nothing, the redirect marker makes it a failure instead of
								// another loop. Without a fragment the script does nothing and the
								// listener keeps waiting.
								string script = "<script lang='javascript'>var url = window.location.toString();if (url.indexOf(\"#\") > -1) {url = url + \"&redirect=1\";window.location=url.replace(/#/, \"?\");}</script>";
								response = response + "Content-Length: " + script.Length + "\r\n\r\n";
								response += script;
								this.server.T(connectionId, response);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The flag is cleared before the reply, so IsListening reports the end even if
				// sending the error throws in turn.
				this.SetListening(false);
				this.server.T(connectionId, "ERROR:" + ex.Message);
			}
		}

		public void OnError(string connectionId, int code, string description)
		{
		}

		public void OnMessage(string connectionId, int code, string message)
		{
		}

		public void OnDisconnect(string connectionId)
		{
		}

		public void OnHeaderAdded(string name, string value)
		{
		}

		public void OnFileUpload(string connectionId, byte[] data, string fileName, string contentType, string fieldName, bool[] accept)
		{
		}

		public void OnRecordData(string connectionId, string name, string value, int[] types, string[] names, string[] values, string[] extras)
		{
		}
	}

	/// <summary>
	/// Has only a private constructor, so no code outside the class can create an instance.
	/// </summary>
	class OAuthHelpers
	{
		private OAuthHelpers()
		{
		}
	}

	/// <summary>
	/// Holds one flow's configuration and results: endpoints, client credentials, JWT and
	/// certificate settings, proxy and firewall values, and the verifier, tokens and error fields
	/// written by the callback listener. Most string setters store an empty string for null, and
	/// table setters store a new empty table, so those getters return non-null values.
	/// </summary>
	class OAuthContext
	{
		private bool useJwt;

		private bool useJwtCertStore;

		private bool evdefenApp;

		private int jwtCertStoreType;

		private long createdAt;

		/// <summary>
		/// Numeric code set by SetSignMethod: 0 for HMAC-SHA1 (also the int default), 1 for
		/// RSA-SHA1, 2 for PLAINTEXT and 3 for HMAC-SHA256.
		/// </summary>
		private int signMethod;

		private bool enableFlag;

		private ConnectionProperties settings;

		private string consumerKey;

		private string consumerSecret;

		private string realm;

		private string nonce;

		private bool hideRequestFromLog;

		private bool secure;

		private ConnectionSettings3 provider;

		private OAuthSignatureInfo signatureInfo;

		/// <summary>
		/// ApplyCallbackSettings puts the state into the parameter table under "state", not into
		/// this field.
		/// </summary>
		public string GetState()
		{
			return this.state;
		}

		public string GetAccessTokenUrl()
		{
			return this.accessTokenUrl;
		}

		public void SetAccessTokenUrl(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.accessTokenUrl = value;
		}

		public string GetRequestTokenUrl()
		{
			return this.requestTokenUrl;
		}

		public void SetRequestTokenUrl(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.requestTokenUrl = value;
		}

		public string GetAuthorizeUrl()
		{
			return this.authorizeUrl;
		}

		public void SetAuthorizeUrl(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.authorizeUrl = value;
		}

		public string GetVerifier()
		{
			return this.verifier;
		}

		public void SetVerifier(string value)
		{
			if (value == null)
			{ 
				value = "";
			}
			this.verifier = value;
		}

		/// <summary>
		/// Chooses the query name that carries the verifier: callbackParamName when it is
		/// non-empty, otherwise "oauth_verifier" for version "1.0" and "code" for any other
		/// version, e.g. "2.0". The comparison is exact, so "1.0 " would give "code".
		/// </summary>
		public string GetCallbackParamName()
		{
			if (!this.callbackParamName.Equals(""))
			{
				return this.callbackParamName;
			}
			if (this.version.Equals("1.0"))
			{
				return "oauth_verifier";
			}
			return "code";
		}

		public string GetVersion()
		{
			return this.version;
		}

		/// <summary>
		/// A null version becomes "1.0", matching the field's default, so GetCallbackParamName can
		/// call Equals on it without a null check.
		/// </summary>
		public void SetVersion(string value)
		{
			if (value == null)
			{
				value = "1.0";
			}
			this.version = value;
		}

		public void SetUser(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.user = value;
		}

		public string GetUser()
		{
			return this.user;
		}

		public void SetPassword(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.password = value;
		}

		public string GetPassword()
		{
			return this.password;
		}

		public void SetScope(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.scope = value;
		}

		public string GetScope()
		{
			return this.scope;
		}

		public string GetClientId()
		{
			return this.clientId;
		}

		public void SetClientId(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.clientId = value;
		}

		public string GetClientSecret()
		{
			return this.clientSecret;
		}

		public void SetClientSecret(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.clientSecret = value;
		}

		public string GetLaunchBrowserCmd()
		{
			return this.launchBrowserCmd;
		}

		public void SetLaunchBrowserCmd(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.launchBrowserCmd = value;
			
		}

		public string GetCallbackUrl()
		{
			return this.callbackUrl;
		}

		public void SetCallbackUrl(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.callbackUrl = value;
		}

		/// <summary>
		/// Reads callback_url and state from the store. When the store's EvdeFenApp entry passes
		/// the ch check against a fixed app name and the URL is not already the fixed callback URL,
		/// the configured URL is saved as the "state" parameter and the fixed URL replaces it; the
		/// store's own state value is then not used. Otherwise the URL is stored as given, and the
		/// state value becomes the "state" parameter unless StringUtil2.ge returns true for it.
		/// </summary>
		public void ApplyCallbackSettings(DataRow2 store)
		{

			string url = StringUtil2.cB(store.UM("callback_url"), "");
			string stateValue = StringUtil2.cB(store.UM("state"), "");
			if (StringUtil2.ch(store.UM("EvdeFenApp"), "CloudHub") && !StringUtil2.ch(url, "https://oauth.provider.example/oauth/"))
			{
				this.paramHeaders.Put("state", url);
				// Assigned directly rather than through SetCallbackUrl, which would only add the
				// null check.
				this.callbackUrl = "https://oauth.provider.example/oauth/";
				return;
			}
			this.SetCallbackUrl(url);
			if (!StringUtil2.ge(stateValue))
			{
				this.paramHeaders.Put("state", stateValue);
			}
		}

		public string GetToken()
		{
			return this.token;
		}

		public void SetToken(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.token = value;
		}

		public string GetTokenSecret()
		{
			return this.tokenSecret;
		}

		public void SetTokenSecret(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.tokenSecret = value;
		}

		public int GetSignMethod()
		{
			return this.signMethod;
		}

		/// <summary>
		/// Upper-cases the name and maps it to signMethod, e.g. "hmac-sha256" becomes 3. An unknown
		/// name, or one for which StringUtil2.ge returns true, leaves the current code unchanged
		/// instead of failing.
		/// </summary>
		public void SetSignMethod(string value)
		{
			if (value == null)
			{
				value = "";
			}
			if (!StringUtil2.ge(value))
			{
				value = value.ToUpper();
				if (value.Equals("HMAC-SHA1"))
				{
					this.signMethod = 0;
					return;
				}
				if (value.Equals("HMAC-SHA256"))
				{
					this.signMethod = 3;
					return;
				}
				if (value.Equals("RSA-SHA1"))
				{
					this.signMethod = 1;
					return;
				}
				if (value.Equals("PLAINTEXT"))
				{
					this.signMethod = 2;
				}
			}
		}

		public bool GetEnableFlag()
		{
			return this.enableFlag;
		}

		public void SetEnableFlag(bool value)
		{
			this.enableFlag = value;
		}

		public string GetSignatureSecret()
		{
			return this.signatureSecret;
		}

		public void SetSignatureSecret(string value)
		{
			this.signatureSecret = value;
		}

		public int GetRetries()
		{
			return this.retries;
		}

		public string GetGrantType()
		{
			return this.grantType;
		}

		public void SetGrantType(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.grantType = value;
		}

		public string GetPostData()
		{
			return this.postData;
		}

		public void SetPostData(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.postData = value;
		}

		public void SetAuthState(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.authState = value;
		}

		public void SetCallbackPath(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.callbackPath = value;
		}

		public SynchronizedHashtable GetParamHeaders()
		{
			return this.paramHeaders;
		}

		/// <summary>
		/// Replacing the table discards anything already in it, including a "state" entry added by
		/// ApplyCallbackSettings.
		/// </summary>
		public void SetParamHeaders(SynchronizedHashtable value)
		{
			if (value == null)
			{
				value = new SynchronizedHashtable();
			}
			this.paramHeaders = value;
		}

		public SynchronizedHashtable GetExtraParams()
		{
			return this.extraParams;
		}

		public SynchronizedHashtable GetPostDataParams()
		{
			return this.postDataParams;
		}

		public void SetPostDataParams(SynchronizedHashtable value)
		{
			if (value == null)
			{
				value = new SynchronizedHashtable();
			}
			this.postDataParams = value;
		}

		public void SetJwtAssertionName(string value)
		{
			this.jwtAssertionName = value;
		}

		public string GetJwtAssertionName()
		{
			return this.jwtAssertionName;
		}

		public bool IsSecure()
		{
			return this.secure;
		}

		public void SetIncludeCallbackUrl(bool value)
		{
			this.includeCallbackUrl = value;
		}

		public bool GetIncludeCallbackUrl()
		{
			return this.includeCallbackUrl;
		}

		public SynchronizedHashtable GetUrlParams()
		{
			return this.urlParams;
		}

		public void SetUrlParams(SynchronizedHashtable value)
		{
			if (value == null)
			{
				value = new SynchronizedHashtable();
			}
			this.urlParams = value;
		}

		public bool GetUseJwt()
		{
			return this.useJwt;
		}

		public void SetUseJwt(bool value)
		{
			this.useJwt = value;
		}

		public string GetJwtIssuer()
		{
			return this.jwtIssuer;
		}

		public void SetJwtIssuer(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.jwtIssuer = value;
		}

		public string GetJwtSubject()
		{
			return this.jwtSubject;
		}

		public void SetJwtSubject(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.jwtSubject = value;
		}

		public SynchronizedHashtable GetJwtClaims()
		{
			return this.jwtClaims;
		}

		public void SetJwtClaims(SynchronizedHashtable value)
		{
			if (value == null)
			{
				value = new SynchronizedHashtable();
			}
			this.jwtClaims = value;
		}

		public SynchronizedHashtable GetJwtHeaders()
		{
			return this.jwtHeaders;
		}

		public void SetJwtHeaders(SynchronizedHashtable value)
		{
			if (value == null)
			{
				value = new SynchronizedHashtable();
			}
			this.jwtHeaders = value;
		}

		public bool GetUseJwtCertStore()
		{
			return this.useJwtCertStore;
		}

		public void SetUseJwtCertStore(bool value)
		{
			this.useJwtCertStore = value;
		}

		public string GetJwtAudience()
		{
			return this.jwtAudience;
		}

		public void SetJwtAudience(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.jwtAudience = value;
		}

		public string GetJwtScope()
		{
			return this.jwtScope;
		}

		public void SetJwtScope(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.jwtScope = value;
		}

		public string GetJwtSignatureAlgorithm()
		{
			return this.jwtSignatureAlgorithm;
		}

		/// <summary>
		/// Stores the name upper-cased, with "RSA-SHA256" in any letter case rewritten to "RS256";
		/// e.g. "rs512" is stored as "RS512". Null becomes an empty string.
		/// </summary>
		public void SetJwtSignatureAlgorithm(string value)
		{
			if (value == null)
			{
				value = "";
			}
			value = value.ToUpper();
			if (value.Equals("RSA-SHA256"))
			{
				this.jwtSignatureAlgorithm = "RS256";
				return;
			}
			this.jwtSignatureAlgorithm = value;
		}

		public int GetJwtValidityTime()
		{
			return this.jwtValidityTime;
		}

		public void SetJwtValidityTime(int value)
		{
			this.jwtValidityTime = value;
		}

		public long GetCreatedAt()
		{
			return this.createdAt;
		}

		public string GetJwtCertStore()
		{
			return this.jwtCertStore;
		}

		public void SetJwtCertStore(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.jwtCertStore = value;
		}

		public int GetJwtCertStoreType()
		{
			return this.jwtCertStoreType;
		}

		public void SetJwtCertStoreType(int value)
		{
			this.jwtCertStoreType = value;
		}

		/// <summary>
		/// A null name changes nothing. A name for which StringUtil2.Qs yields -1 throws an
		/// exception whose message quotes the value, and any other result is stored as the numeric
		/// type.
		/// </summary>
		public void SetJwtCertStoreTypeName(string value)
		{
			int storeType = StringUtil2.Qs(value);
			if (value == null)
			{
				return;
			}
			if (storeType == -1)
			{
				throw OAuthMessages.CreateException("OAuthContextException", "The OAuthJWTCertType value '" + value + "' is invalid.", new object[0]);
			}
			this.SetJwtCertStoreType(storeType);
		}

		public string GetJwtCertStorePassword()
		{
			return this.jwtCertStorePassword;
		}

		public void SetJwtCertStorePassword(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.jwtCertStorePassword = value;
		}

		public string GetJwtCertSubject()
		{
			return this.jwtCertSubject;
		}

		public void SetJwtCertSubject(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.jwtCertSubject = value;
		}

		public string GetAuthSuccessMessage()
		{
			return this.authSuccessMessage;
		}

		public string GetAuthFailureMessage()
		{
			return this.authFailureMessage;
		}

		public string GetOtherOptions()
		{
			return this.otherOptions;
		}

		public void SetOtherOptions(string value)
		{
			this.otherOptions = value;
		}

		public string GetRefreshToken()
		{
			return this.refreshToken;
		}

		/// <summary>
		/// Unlike most setters this one stores null as given; the same holds for the log, proxy,
		/// firewall and other-options setters.
		/// </summary>
		public void SetRefreshToken(string value)
		{
			this.refreshToken = value;
		}

		public int GetExpiresIn()
		{
			return this.expiresIn;
		}

		public void SetExpiresIn(int value)
		{
			this.expiresIn = value;
		}

		public string GetLogFile()
		{
			return this.logFile;
		}

		public void SetLogFile(string value)
		{
			this.logFile = value;
		}

		public string GetVerbosity()
		{
			return this.verbosity;
		}

		public void SetVerbosity(string value)
		{
			this.verbosity = value;
		}

		public bool GetHideRequestFromLog()
		{
			return this.hideRequestFromLog;
		}

		public void SetHideRequestFromLog(bool value)
		{
			this.hideRequestFromLog = value;
		}

		public int GetWebServerTimeout()
		{
			return this.webServerTimeout;
		}

		public void SetWebServerTimeout(int value)
		{
			this.webServerTimeout = value;
		}

		public string GetSslCert()
		{
			return this.sslCert;
		}

		public void SetSslCert(string value)
		{
			this.sslCert = value;
		}

		public string GetFirewallServer()
		{
			return this.firewallServer;
		}

		public void SetFirewallServer(string value)
		{
			this.firewallServer = value;
		}

		public string GetFirewallType()
		{
			return this.firewallType;
		}

		public void SetFirewallType(string value)
		{
			this.firewallType = value;
		}

		public string GetFirewallUser()
		{
			return this.firewallUser;
		}

		public void SetFirewallUser(string value)
		{
			this.firewallUser = value;
		}

		public string GetFirewallPassword()
		{
			return this.firewallPassword;
		}

		public void SetFirewallPassword(string value)
		{
			this.firewallPassword = value;
		}

		public string GetFirewallPort()
		{
			return this.firewallPort;
		}

		public void SetFirewallPort(string value)
		{
			this.firewallPort = value;
		}

		public string GetProxyAuto()
		{
			return this.proxyAuto;
		}

		public void SetProxyAuto(string value)
		{
			this.proxyAuto = value;
		}

		public string GetProxyMode()
		{
			return this.proxyMode;
		}

		public void SetProxyMode(string value)
		{
			this.proxyMode = value;
		}

		public string GetProxySslType()
		{
			return this.proxySslType;
		}

		public void SetProxySslType(string value)
		{
			this.proxySslType = value;
		}

		public string GetProxyServer()
		{
			return this.proxyServer;
		}

		public void SetProxyServer(string value)
		{
			this.proxyServer = value;
		}

		public string GetProxyUser()
		{
			return this.proxyUser;
		}

		public void SetProxyUser(string value)
		{
			this.proxyUser = value;
		}

		public string GetProxyPassword()
		{
			return this.proxyPassword;
		}

		public void SetProxyPassword(string value)
		{
			this.proxyPassword = value;
		}

		public string GetProxyPort()
		{
			return this.proxyPort;
		}

		public void SetProxyPort(string value)
		{
			this.proxyPort = value;
		}

		public string GetRecordToFile()
		{
			return this.recordToFile;
		}

		public void SetRecordToFile(string value)
		{
			this.recordToFile = value;
		}

		public ConnectionSettings3 GetProvider()
		{
			return this.provider;
		}

		/// <summary>
		/// Builds a context from connection properties, reading each key through settings.No and
		/// the parameter tables and callback values through settings.BB(). Booleans go through
		/// StringUtil2.cS and integers through StringUtil2.z; their second arguments (true for
		/// include_callback_url, 3600 and 120) match the fields' initial values. The settings
		/// object itself is kept for GetSettings.
		/// </summary>
		public static OAuthContext CreateFromSettings(ConnectionProperties settings)
		{
			OAuthContext context = new OAuthContext();
			context.SetAccessTokenUrl(settings.No("access_token_url"));
			context.SetVerifier(settings.No("verifier"));
			context.SetVersion(settings.No("version"));
			context.SetUser(settings.No("user"));
			context.SetPassword(settings.No("password"));
			context.SetScope(settings.No("scope"));
			context.SetClientId(settings.No("client_id"));
			context.SetClientSecret(settings.No("client_secret"));
			context.SetLaunchBrowserCmd(settings.No("launch_browser_cmd"));
			context.SetIncludeCallbackUrl(StringUtil2.cS(settings.No("include_callback_url"), true));
			context.SetToken(settings.No("token"));
			context.SetTokenSecret(settings.No("token_secret"));
			context.SetSignMethod(settings.No("sign_method"));
			context.SetGrantType(settings.No("grant_type"));
			context.SetPostData(settings.No("post_data"));
			// The three tables are installed before ApplyCallbackSettings, which adds "state" to
			// paramHeaders; calling SetParamHeaders afterwards would drop it.
			context.SetParamHeaders(StringUtil2.Qo(settings.BB(), "param:*"));
			context.SetPostDataParams(StringUtil2.Qo(settings.BB(), "postdataparam:*"));
			context.SetUrlParams(StringUtil2.Qo(settings.BB(), "urlparam:*"));
			context.ApplyCallbackSettings(settings.BB());
			context.SetAuthorizeUrl(settings.No("authorize_url"));
			context.SetRequestTokenUrl(settings.No("request_token_url"));
			context.SetOtherOptions(settings.No("other_options"));
			context.SetRefreshToken(settings.No("refresh_token"));
			context.SetLogFile(settings.No("logfile"));
			context.SetVerbosity(settings.No("verbosity"));
			context.SetHideRequestFromLog(StringUtil2.cS(settings.No("hiderequestfromlogfile"), false));
			context.SetUseJwt(StringUtil2.cS(settings.No("oauth_use_jwt"), false));
			context.SetJwtIssuer(settings.No("jwt_issuer"));
			context.SetJwtSubject(settings.No("jwt_subject"));
			context.SetJwtAudience(settings.No("jwt_audience"));
			context.SetJwtScope(settings.No("jwt_scope"));
			context.SetJwtSignatureAlgorithm(settings.No("jwt_signature_algorithm"));
			// This call can throw for an unrecognised certificate store type name, which ends
			// construction with that exception.
			context.SetJwtCertStoreTypeName(settings.No("jwt_cert_store_type"));
			context.SetJwtCertStore(settings.No("jwt_cert_store"));
			context.SetUseJwtCertStore(StringUtil2.cS(settings.No("oauth_use_jwt_cert_store"), false));
			context.SetJwtCertStorePassword(settings.No("jwt_cert_store_password"));
			context.SetJwtCertSubject(settings.No("jwt_cert_subject"));
			context.SetJwtValidityTime(StringUtil2.z(settings.No("jwt_validity_time"), 3600));
			context.SetWebServerTimeout(StringUtil2.z(settings.No("webservertimeout"), 120));
			context.SetSslCert(settings.No("SSLCert"));
			context.SetFirewallServer(settings.No("firewall_server"));
			context.SetFirewallType(settings.No("firewall_type"));
			context.SetFirewallUser(settings.No("firewall_user"));
			context.SetFirewallPassword(settings.No("firewall_password"));
			context.SetFirewallPort(settings.No("firewall_port"));
			context.SetProxyAuto(settings.No("proxy_auto"));
			context.SetProxyMode(settings.No(""));
			context.SetProxySslType(settings.No("proxy_ssltype"));
			context.SetProxyServer(settings.No("proxy_server"));
			context.SetProxyUser(settings.No("proxy_user"));
			context.SetProxyPassword(settings.No("proxy_password"));
			context.SetProxyPort(settings.No("proxy_port"));
			context.SetRecordToFile(settings.No("recordtofile"));
			context.SetEvdeFenApp(StringUtil2.cS(settings.No("iscdataapp"), false));
			context.SetSettings(settings);
			return context;
		}

		/// <summary>
		/// Reads the same keys from a store row, plus the JWT assertion name, the extra JWT header
		/// and claim lists, and a certificate store type that may be a number or a name. It does
		/// not read webservertimeout or keep a settings object, so those stay at 120 and null.
		/// </summary>
		public static OAuthContext CreateFromStore(DataRow2 store)
		{
			OAuthContext context = new OAuthContext();
			context.SetAccessTokenUrl(store.UM("access_token_url"));
			context.SetVerifier(store.UM("verifier"));
			context.SetVersion(store.UM("version"));
			context.SetUser(store.UM("user"));
			context.SetPassword(store.UM("password"));
			context.SetScope(store.UM("scope"));
			context.SetClientId(store.UM("client_id"));
			context.SetClientSecret(store.UM("client_secret"));
			context.SetLaunchBrowserCmd(store.UM("launch_browser_cmd"));
			context.SetIncludeCallbackUrl(StringUtil2.cS(store.UM("include_callback_url"), true));
			context.SetToken(store.UM("token"));
			context.SetTokenSecret(store.UM("token_secret"));
			context.SetSignMethod(store.UM("sign_method"));
			context.SetGrantType(store.UM("grant_type"));
			context.SetPostData(store.UM("post_data"));
			context.SetParamHeaders(StringUtil2.Qo(store, "param:*"));
			context.SetPostDataParams(StringUtil2.Qo(store, "postdataparam:*"));
			context.SetUrlParams(StringUtil2.Qo(store, "urlparam:*"));
			context.ApplyCallbackSettings(store);
			context.SetAuthorizeUrl(store.UM("authorize_url"));
			context.SetRequestTokenUrl(store.UM("request_token_url"));
			context.SetOtherOptions(store.UM("other_options"));
			context.SetRefreshToken(store.UM("refresh_token"));
			context.SetLogFile(store.UM("logfile"));
			context.SetVerbosity(store.UM("verbosity"));
			context.SetHideRequestFromLog(StringUtil2.cS(store.UM("hiderequestfromlogfile"), false));
			context.SetUseJwt(StringUtil2.cS(store.UM("oauth_use_jwt"), false));
			context.SetJwtIssuer(store.UM("jwt_issuer"));
			context.SetJwtSubject(store.UM("jwt_subject"));
			context.SetJwtAudience(store.UM("jwt_audience"));
			context.SetJwtScope(store.UM("jwt_scope"));
			context.SetJwtSignatureAlgorithm(store.UM("jwt_signature_algorithm"));
			// When ge returns true for the stored name, the default "assertion" stays in place.
			if (!StringUtil2.ge(store.UM("jwt_assertion_name")))
			{
				context.SetJwtAssertionName(store.UM("jwt_assertion_name"));
			}
			SynchronizedHashtable headers = new SynchronizedHashtable();
			// The lists are paired by index: entry i of jwt_extraHeaderParams is the name and
			// entry i of jwt_extraHeaderParamsValue is its value. The count comes from the name
			// list only.
			for (int i = 0; i < store.Ux("jwt_extraHeaderParams"); i++)
			{
				string name = store.pN("jwt_extraHeaderParams", i);
				string value = store.pN("jwt_extraHeaderParamsValue", i);
				headers.Put(name, value);
			}
			context.SetJwtHeaders(headers);
			SynchronizedHashtable claims = new SynchronizedHashtable();
			// Claims follow the same index pairing as the headers above, with the count taken from
			// jwt_extraClaimParams.
			for (int j = 0; j < store.Ux("jwt_extraClaimParams"); j++)
			{
				string name = store.pN("jwt_extraClaimParams", j);
				string value = store.pN("jwt_extraClaimParamsValue", j);
				claims.Put(name, value);
			}
			context.SetJwtClaims(claims);
			// A missing type becomes "0". A string that StringUtil2.gP accepts is stored as a
			// number; any other string is looked up as a name and may throw.
			string certStoreType = StringUtil2.cB(store.UM("jwt_cert_store_type"), "0");
			if (StringUtil2.gP(certStoreType))
			{
				context.SetJwtCertStoreType(StringUtil2.z(certStoreType, 0));
			}
			else
			{
				context.SetJwtCertStoreTypeName(certStoreType);
			}
			context.SetJwtCertStore(store.UM("jwt_cert_store"));
			context.SetUseJwtCertStore(StringUtil2.cS(store.UM("oauth_use_jwt_cert_store"), false));
			context.SetJwtCertStorePassword(store.UM("jwt_cert_store_password"));
			context.SetJwtCertSubject(store.UM("jwt_cert_subject"));
			context.SetJwtValidityTime(StringUtil2.z(store.UM("jwt_validity_time"), 3600));
			context.SetSslCert(store.UM("SSLCert"));
			context.SetFirewallServer(store.UM("firewall_server"));
			context.SetFirewallType(store.UM("firewall_type"));
			context.SetFirewallUser(store.UM("firewall_user"));
			context.SetFirewallPassword(store.UM("firewall_password"));
			context.SetFirewallPort(store.UM("firewall_port"));
			context.SetProxyAuto(store.UM("proxy_auto"));
			context.SetProxyMode(store.UM(""));
			context.SetProxySslType(store.UM("proxy_ssltype"));
			context.SetProxyServer(store.UM("proxy_server"));
			context.SetProxyUser(store.UM("proxy_user"));
			context.SetProxyPassword(store.UM("proxy_password"));
			context.SetProxyPort(store.UM("proxy_port"));
			context.SetRecordToFile(store.UM("recordtofile"));
			context.SetEvdeFenApp(StringUtil2.cS(store.UM("iscdataapp"), false));
			return context;
		}

		public string GetConsumerKey()
		{
			return this.consumerKey;
		}

		public string GetConsumerSecret()
		{
			return this.consumerSecret;
		}

		public string GetRealm()
		{
			return this.realm;
		}

		public string GetNonce()
		{
			return this.nonce;
		}

		public ConnectionProperties GetSettings()
		{
			return this.settings;
		}

		public void SetSettings(ConnectionProperties value)
		{
			this.settings = value;
		}

		public bool GetAutoStart()
		{
			return this.autoStart;
		}

		public OAuthSignatureInfo GetSignatureInfo()
		{
			return this.signatureInfo;
		}

		public bool IsEvdeFenApp()
		{
			return this.evdefenApp;
		}

		public void SetEvdeFenApp(bool value)
		{
			this.evdefenApp = value;
		}

		/// <summary>
		/// Written by ParseVerifier from the callback query; error_description and error_uri follow
		/// the same null-to-empty rule.
		/// </summary>
		public void SetError(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.error = value;
		}

		public string GetError()
		{
			return this.error;
		}

		public void SetErrorDescription(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.errorDescription = value;
		}

		public string GetErrorDescription()
		{
			return this.errorDescription;
		}

		public void SetErrorUri(string value)
		{
			if (value == null)
			{
				value = "";
			}
			this.errorUri = value;
		}

		public string GetErrorUri()
		{
			return this.errorUri;
		}

		private string accessTokenUrl = "";

		private string requestTokenUrl = "";

		private string authorizeUrl = "";

		private string verifier = "";

		/// <summary>
		/// Empty by default, which makes GetCallbackParamName fall back to a name chosen by
		/// version.
		/// </summary>
		private string callbackParamName = "";

		/// <summary>
		/// With this default, GetCallbackParamName yields "oauth_verifier" until a different
		/// version is set.
		/// </summary>
		private string version = "1.0";

		private string user = "";

		private string password = "";

		private string scope = "";

		private string clientId = "";

		private string clientSecret = "";

		private string callbackUrl = "";

		private string token = "";

		private string tokenSecret = "";

		private bool autoStart = true;

		private string jwtIssuer = "";

		private string jwtSubject = "";

		private string jwtAudience = "";

		private string jwtScope = "";

		private string jwtCertStore = "";

		private string jwtCertStorePassword = "";

		private string jwtCertSubject = "";

		private string jwtSignatureAlgorithm = "";

		private int jwtValidityTime = 3600;

		private string signatureSecret = "";

		private int retries = 1;

		private string grantType = "";

		private string postData = "";

		/// <summary>
		/// Receives the "state" entry from ApplyCallbackSettings in addition to the "param:*"
		/// entries installed by the factories.
		/// </summary>
		private SynchronizedHashtable paramHeaders = new SynchronizedHashtable();

		private SynchronizedHashtable extraParams = new SynchronizedHashtable();

		private SynchronizedHashtable postDataParams = new SynchronizedHashtable();

		private SynchronizedHashtable jwtClaims = new SynchronizedHashtable();

		private SynchronizedHashtable jwtHeaders = new SynchronizedHashtable();

		private SynchronizedHashtable urlParams = new SynchronizedHashtable();

		/// <summary>
		/// These default texts stay in the context; the listener replies with its own successPage
		/// and failurePage fields instead.
		/// </summary>
		private string authSuccessMessage = "OAuth Authorization Successful!";

		private string authFailureMessage = "OAuth Authorization Failed!";

		private string otherOptions = "";

		private string refreshToken = "";

		private string logFile = "";

		private string verbosity = "";

		/// <summary>
		/// -1 until a callback supplies expires_in, and also the value used when conversion yields
		/// no number.
		/// </summary>
		private int expiresIn = -1;

		private string launchBrowserCmd = "";

		private string state = "";

		private string authState = "";

		private string callbackPath = "";

		/// <summary>
		/// CreateFromSettings may overwrite this default, but CreateFromStore never does.
		/// </summary>
		private int webServerTimeout = 120;

		private string sslCert = "";

		private string firewallServer = "";

		private string firewallType = "";

		private string firewallUser = "";

		private string firewallPassword = "";

		private string firewallPort = "";

		private string proxyAuto = "";

		private string proxyMode = "";

		private string proxySslType = "";

		private string proxyServer = "";

		private string proxyUser = "";

		private string proxyPassword = "";

		private string proxyPort = "";

		private string recordToFile = "";

		/// <summary>
		/// Matches the true passed for include_callback_url in both factories.
		/// </summary>
		private bool includeCallbackUrl = true;

		/// <summary>
		/// Kept unless CreateFromStore finds a value for which ge returns false.
		/// </summary>
		private string jwtAssertionName = "assertion";

		private string error = "";

		private string errorDescription = "";

		private string errorUri = "";
	}
}

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>A name and its value, as the OAuth client gives back the parameters of a token answer.</summary>
	internal sealed class NameValuePair2
	{
		private readonly string name;
		private readonly string value;

		public NameValuePair2(string name, string value)
		{
			this.name = name;
			this.value = value;
		}

		public string Name() { return name; }

		public string Value() { return value; }
	}

	/// <summary>
	/// The OAuth client of OAuthSignatureBuilder (held by no part) over the driver's HTTP chain
	/// (HttpRequestProcessor): OAuth 1.0 (a request token, the authorization URL with it, the access token for the
	/// verifier, each request signed by HMAC-SHA1, HMAC-SHA256 or PLAINTEXT under the client's and the token's secrets;
	/// RSA-SHA1 is refused) and OAuth 2.0 (the authorization URL with the client id, callback, parameters and PKCE
	/// challenge; the access token for a code, a refresh token, the client's credentials, a password or a JWT
	/// assertion, the client's id and secret in the body or as basic authorization). An answer's parameters are kept
	/// (GetParams), its access token or oauth_token and oauth_token_secret read (GetToken, GetTokenSecret); an answer in
	/// error ends in the HTTP chain's error with the answer's error and error_description. GetAuthorizationString gives
	/// the Authorization value of a request: the signed OAuth 1.0 header, or the 2.0 token with its type (Bearer unless
	/// SetPendingValue names another). SetConfig takes the proxy, firewall and SSL settings of the requests; the log,
	/// raw data and response settings are kept for the callers and read back by GetRawData/GetResponseHeaders.
	/// </summary>
	internal sealed class OAuthComponent
	{
		private readonly HttpRequestSettings transport;
		private readonly MIRORELContext context;
		private readonly Dictionary<string, string> config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly List<KeyValuePair<string, string>> requestParams = new List<KeyValuePair<string, string>>();
		private readonly ItemList<NameValuePair2> responseParams = new ItemList<NameValuePair2>();
		private string version = "1.0", callbackUrl = "", clientId = "", clientSecret = "", token = "", tokenSecret = "";
		private string signatureMethod = "HMAC-SHA1", grantType = "", codeVerifier = "", codeChallenge = "", codeChallengeMethod = "";
		private string jwtAssertion = "", jwtAssertionName = "", postData = "", contentType = "", otherOptions = "", logFile = "";
		private string verbosity = "", pendingValue = "", rawData = "", rawResponse = "", responseData = "", errorMessage = "", responseHeaders = "";
		private string responseText = "";
		private bool refreshing, includeCallbackUrl = true, hideRequestFromLog, useJwt, useJwtCertStore, enabled = true;

		public OAuthComponent(HttpRequestSettings transport)
		{
			this.transport = transport;
		}

		public OAuthComponent(MIRORELContext context)
		{
			this.context = context;
		}

		public void SetVersion(string value) { version = StringUtil2.Tk(value) ? "1.0" : value; }
		public void SetCallbackUrl(string value) { callbackUrl = value ?? ""; }
		public void SetClientId(string value) { clientId = value ?? ""; }
		public void SetClientSecret(string value) { clientSecret = value ?? ""; }
		public void SetToken(string value) { token = value ?? ""; }
		public void SetTokenSecret(string value) { tokenSecret = value ?? ""; }
		public void SetSignatureMethod(string value) { signatureMethod = StringUtil2.Tk(value) ? "HMAC-SHA1" : value; }
		public void SetGrantType(string value) { grantType = value ?? ""; }
		public void SetCodeVerifier(string value) { codeVerifier = value ?? ""; }
		public void SetCodeChallenge(string value) { codeChallenge = value ?? ""; }
		public void SetCodeChallengeMethod(string value) { codeChallengeMethod = value ?? ""; }
		public void SetJwtAssertion(string value) { jwtAssertion = value ?? ""; }
		public void SetJwtAssertionName(string value) { jwtAssertionName = value ?? ""; }
		public void SetPostData(string value) { postData = value ?? ""; }
		public void SetContentType(string value) { contentType = value ?? ""; }
		public void SetOtherOptions(string value) { otherOptions = value ?? ""; }
		public void SetLogFile(string value) { logFile = value ?? ""; }
		public void SetVerbosity(string value) { verbosity = value ?? ""; }
		public void SetPendingValue(string value) { pendingValue = value ?? ""; }
		public void SetRawData(string value) { rawData = value ?? ""; }
		public void SetRawResponse(string value) { rawResponse = value ?? ""; }
		public void SetResponseData(string value) { responseData = value ?? ""; }
		public void SetErrorMessage(string value) { errorMessage = value ?? ""; }
		public void SetResponseHeaders(string value) { responseHeaders = value ?? ""; }
		public void SetRefreshing(bool value) { refreshing = value; }
		public void SetIncludeCallbackUrl(bool value) { includeCallbackUrl = value; }
		public void SetHideRequestFromLog(bool value) { hideRequestFromLog = value; }
		public void SetUseJwt(bool value) { useJwt = value; }
		public void SetUseJwtCertStore(bool value) { useJwtCertStore = value; }
		public void SetEnabled(bool value) { enabled = value; }

		public string GetRawData() { return rawData; }
		public string GetResponseHeaders() { return responseHeaders; }
		public string GetToken() { return token; }
		public string GetTokenSecret() { return tokenSecret; }
		public string GetResponseBody() { return responseText; }
		public string GetResponseText() { return responseText; }
		public ItemList<NameValuePair2> GetParams() { return responseParams; }
		public int GetParamCount() { return responseParams.Count; }
		public string GetParamName(int index) { return responseParams[index].Name(); }
		public string GetParamValue(int index) { return responseParams[index].Value(); }

		/// <summary>A setting of the requests ("SSLCert", "proxy_*", "firewall_*", ...); an empty value changes nothing.</summary>
		public void SetConfig(string name, string value)
		{
			if (!StringUtil2.Tk(value))
			{
				config[name] = value;
			}
		}

		/// <summary>A parameter sent with the next token request (or put on the authorization URL).</summary>
		public void AddParam(string name, string value) { requestParams.Add(new KeyValuePair<string, string>(name, value ?? "")); }

		public void GetRequestToken(string url)
		{
			List<KeyValuePair<string, string>> oauth = OAuth1Params(false);
			if (!StringUtil2.Tk(callbackUrl))
			{
				oauth.Add(new KeyValuePair<string, string>("oauth_callback", callbackUrl));
			}
			this.Exchange(url, null, "OAuth " + this.Sign("POST", url, oauth, requestParams, ""));
			this.ReadFormAnswer();
		}

		public string GetAuthorizationUrl(string authorizeUrl, HeaderCollection urlParams)
		{
			List<KeyValuePair<string, string>> query = new List<KeyValuePair<string, string>>();
			if (version == "1.0")
			{
				query.Add(new KeyValuePair<string, string>("oauth_token", token));
			}
			else
			{
				query.Add(new KeyValuePair<string, string>("response_type", StringUtil2.kC(grantType, "implicit") ? "token" : "code"));
				query.Add(new KeyValuePair<string, string>("client_id", clientId));
				if (includeCallbackUrl && !StringUtil2.Tk(callbackUrl))
				{
					query.Add(new KeyValuePair<string, string>("redirect_uri", callbackUrl));
				}
				query.AddRange(requestParams);
				if (!StringUtil2.Tk(codeChallenge))
				{
					query.Add(new KeyValuePair<string, string>("code_challenge", codeChallenge));
					query.Add(new KeyValuePair<string, string>("code_challenge_method", StringUtil2.Tk(codeChallengeMethod) ? "S256" : codeChallengeMethod));
				}
			}
			AddAll(query, urlParams);
			return authorizeUrl + (authorizeUrl.Contains("?") ? "&" : "?") + FormEncode(query);
		}

		/// <summary>The Authorization value of a request to the URL by the method.</summary>
		public string GetAuthorizationString(string url, string method)
		{
			if (version == "1.0")
			{
				List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
				if (!StringUtil2.Tk(postData) && StringUtil2.En(contentType, "x-www-form-urlencoded", true))
				{
					form.AddRange(ParseForm(postData));
				}
				return "OAuth " + this.Sign(StringUtil2.Tk(method) ? "GET" : method.ToUpperInvariant(), url, OAuth1Params(true), form, tokenSecret);
			}
			return (StringUtil2.Tk(pendingValue) ? "Bearer" : pendingValue) + " " + token;
		}

		public void RequestAccessToken(string url, string verifier, string refreshToken, bool encryptSecret, bool useBasicAuth, bool includeCredentials, HeaderCollection defaultParams, HeaderCollection tokenParams, HeaderCollection postDataParams)
		{
			if (version == "1.0")
			{
				List<KeyValuePair<string, string>> oauth = OAuth1Params(true);
				if (!StringUtil2.Tk(verifier))
				{
					oauth.Add(new KeyValuePair<string, string>("oauth_verifier", verifier));
				}
				this.Exchange(url, null, "OAuth " + this.Sign("POST", url, oauth, requestParams, tokenSecret));
				this.ReadFormAnswer();
				return;
			}
			List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
			if (useJwt || !StringUtil2.Tk(jwtAssertion) && StringUtil2.Tk(grantType))
			{
				form.Add(new KeyValuePair<string, string>("grant_type", "urn:ietf:params:oauth:grant-type:jwt-bearer"));
				form.Add(new KeyValuePair<string, string>(StringUtil2.Tk(jwtAssertionName) ? "assertion" : jwtAssertionName, jwtAssertion));
			}
			else if (refreshing || StringUtil2.kC(grantType, "refresh"))
			{
				form.Add(new KeyValuePair<string, string>("grant_type", "refresh_token"));
				form.Add(new KeyValuePair<string, string>("refresh_token", refreshToken ?? ""));
			}
			else if (StringUtil2.kC(grantType, "client"))
			{
				form.Add(new KeyValuePair<string, string>("grant_type", "client_credentials"));
			}
			else if (StringUtil2.kC(grantType, "password"))
			{
				form.Add(new KeyValuePair<string, string>("grant_type", "password"));
			}
			else if (StringUtil2.Tk(grantType) || StringUtil2.kC(grantType, "code"))
			{
				form.Add(new KeyValuePair<string, string>("grant_type", "authorization_code"));
				form.Add(new KeyValuePair<string, string>("code", verifier ?? ""));
				if (includeCallbackUrl && !StringUtil2.Tk(callbackUrl))
				{
					form.Add(new KeyValuePair<string, string>("redirect_uri", callbackUrl));
				}
			}
			else
			{
				form.Add(new KeyValuePair<string, string>("grant_type", grantType.ToLowerInvariant()));
			}
			if (!StringUtil2.Tk(codeVerifier))
			{
				form.Add(new KeyValuePair<string, string>("code_verifier", codeVerifier));
			}
			this.RequestToken(url, form, useBasicAuth, includeCredentials, defaultParams, postDataParams);
		}

		public void RequestPasswordToken(string url, string user, string password, string scope, HeaderCollection tokenParams, bool useBasicAuth)
		{
			List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
			form.Add(new KeyValuePair<string, string>("grant_type", "password"));
			form.Add(new KeyValuePair<string, string>("username", user ?? ""));
			form.Add(new KeyValuePair<string, string>("password", password ?? ""));
			if (!StringUtil2.Tk(scope))
			{
				form.Add(new KeyValuePair<string, string>("scope", scope));
			}
			this.RequestToken(url, form, useBasicAuth, true, tokenParams, null);
		}

		private void RequestToken(string url, List<KeyValuePair<string, string>> form, bool useBasicAuth, bool includeCredentials, HeaderCollection more, HeaderCollection postDataParams)
		{
			string authorization = null;
			if (useBasicAuth)
			{
				authorization = "Basic " + StringUtil2.Base64Encode(clientId + ":" + clientSecret);
			}
			else if (includeCredentials)
			{
				form.Add(new KeyValuePair<string, string>("client_id", clientId));
				if (!StringUtil2.Tk(clientSecret))
				{
					form.Add(new KeyValuePair<string, string>("client_secret", clientSecret));
				}
			}
			form.AddRange(requestParams);
			AddAll(form, more);
			AddAll(form, postDataParams);
			this.Exchange(url, StringUtil2.Tk(postData) ? FormEncode(form) : postData, authorization);
			this.ReadTokenAnswer();
		}

		private static void AddAll(List<KeyValuePair<string, string>> target, HeaderCollection values)
		{
			if (values == null)
			{
				return;
			}
			foreach (System.Collections.DictionaryEntry entry in values)
			{
				string name = Convert.ToString(entry.Key);
				if (!target.Exists(pair => pair.Key == name))
				{
					target.Add(new KeyValuePair<string, string>(name, Convert.ToString(entry.Value)));
				}
			}
		}

		private List<KeyValuePair<string, string>> OAuth1Params(bool withToken)
		{
			List<KeyValuePair<string, string>> oauth = new List<KeyValuePair<string, string>>();
			oauth.Add(new KeyValuePair<string, string>("oauth_consumer_key", clientId));
			oauth.Add(new KeyValuePair<string, string>("oauth_nonce", Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant()));
			oauth.Add(new KeyValuePair<string, string>("oauth_signature_method", signatureMethod.ToUpperInvariant()));
			oauth.Add(new KeyValuePair<string, string>("oauth_timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()));
			oauth.Add(new KeyValuePair<string, string>("oauth_version", "1.0"));
			if (withToken && !StringUtil2.Tk(token))
			{
				oauth.Add(new KeyValuePair<string, string>("oauth_token", token));
			}
			return oauth;
		}

		/// <summary>The OAuth 1.0 header's parameters with their signature over the method, URL and all parameters.</summary>
		private string Sign(string method, string url, List<KeyValuePair<string, string>> oauth, List<KeyValuePair<string, string>> others, string secret)
		{
			int question = url.IndexOf('?');
			string baseUrl = question < 0 ? url : url.Substring(0, question);
			List<KeyValuePair<string, string>> all = new List<KeyValuePair<string, string>>(oauth);
			all.AddRange(others);
			if (question >= 0)
			{
				all.AddRange(ParseForm(url.Substring(question + 1)));
			}
			all.Sort((a, b) => { int c = string.CompareOrdinal(StringUtil2.Tq(a.Key), StringUtil2.Tq(b.Key)); return c != 0 ? c : string.CompareOrdinal(StringUtil2.Tq(a.Value), StringUtil2.Tq(b.Value)); });
			string baseString = method + "&" + StringUtil2.Tq(baseUrl) + "&" + StringUtil2.Tq(FormEncode(all));
			string key = StringUtil2.Tq(clientSecret) + "&" + StringUtil2.Tq(secret ?? "");
			string signature;
			switch (signatureMethod.ToUpperInvariant())
			{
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
					throw new MIRORELException("OAuthException", "The signature method " + signatureMethod + " is not supported.");
			}
			StringBuilder header = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in oauth)
			{
				header.Append(StringUtil2.Tq(pair.Key)).Append("=\"").Append(StringUtil2.Tq(pair.Value)).Append("\", ");
			}
			header.Append("oauth_signature=\"").Append(StringUtil2.Tq(signature)).Append('"');
			return header.ToString();
		}

		/// <summary>Posts a form (or the post data) to the URL and keeps the answer's text.</summary>
		private void Exchange(string url, string body, string authorization)
		{
			HttpRequestSettings settings = this.Settings();
			settings.SetUrl(url);
			settings.SetContentType(StringUtil2.Tk(contentType) ? "application/x-www-form-urlencoded" : contentType);
			settings.SetAccept("application/json, application/x-www-form-urlencoded, */*");
			settings.GetErrorCodePaths().Add("/json/error");
			settings.GetErrorMessagePaths().Add("/json/error_description");
			if (!StringUtil2.Tk(authorization))
			{
				settings.SetAuthorization(authorization);
			}
			if (hideRequestFromLog)
			{
				settings.SetHideRequest(true);
			}
			HttpRequestProcessor request = new HttpRequestProcessor(settings, false);
			request.P(body ?? "");
			responseParams.Clear();
			try
			{
				responseText = new EventAdapter().Y(request);
			}
			finally
			{
				request.Y();
			}
		}

		private HttpRequestSettings Settings()
		{
			HttpRequestSettings settings = transport ?? (context == null ? new HttpRequestSettings() : new HttpRequestSettings(context.GetInputItem(), ProviderUtilities.GetLogger(context)));
			string value;
			if (config.TryGetValue("SSLCert", out value)) { settings.SetSslCertificate(value); }
			if (config.TryGetValue("proxy_server", out value)) { settings.SetProxyServer(value); }
			if (config.TryGetValue("proxy_port", out value)) { settings.SetProxyPort(StringUtil2.kW(value, 80)); }
			if (config.TryGetValue("proxy_user", out value)) { settings.SetProxyUser(value); }
			if (config.TryGetValue("proxy_password", out value)) { settings.SetProxyPassword(value); }
			if (config.TryGetValue("proxy_authscheme", out value)) { settings.SetProxyAuthScheme(value); }
			if (config.TryGetValue("proxy_ssltype", out value)) { settings.SetProxySslType(value); }
			if (config.TryGetValue("proxy_auto", out value)) { settings.SetProxyAuto(value); }
			if (config.TryGetValue("firewall_server", out value)) { settings.SetFirewallServer(value); }
			if (config.TryGetValue("firewall_port", out value)) { settings.SetFirewallPort(StringUtil2.kW(value, 0)); }
			if (config.TryGetValue("firewall_user", out value)) { settings.SetFirewallUser(value); }
			if (config.TryGetValue("firewall_password", out value)) { settings.SetFirewallPassword(value); }
			if (config.TryGetValue("firewall_type", out value)) { settings.SetFirewallType(value); }
			return settings;
		}

		/// <summary>A form-encoded answer (OAuth 1.0): its parameters, oauth_token and oauth_token_secret.</summary>
		private void ReadFormAnswer()
		{
			foreach (KeyValuePair<string, string> pair in ParseForm(responseText.Trim()))
			{
				responseParams.Add(new NameValuePair2(pair.Key, pair.Value));
				if (pair.Key == "oauth_token") { token = pair.Value; }
				else if (pair.Key == "oauth_token_secret") { tokenSecret = pair.Value; }
			}
		}

		/// <summary>A token answer: JSON members (or a form) as parameters, access_token the token.</summary>
		private void ReadTokenAnswer()
		{
			string text = responseText.Trim();
			if (!text.StartsWith("{"))
			{
				this.ReadFormAnswer();
				foreach (NameValuePair2 pair in responseParams)
				{
					if (pair.Name() == "access_token") { token = pair.Value(); }
				}
				return;
			}
			using (JsonDocument document = JsonDocument.Parse(text))
			{
				foreach (JsonProperty member in document.RootElement.EnumerateObject())
				{
					string value = member.Value.ValueKind == JsonValueKind.String ? member.Value.GetString() : member.Value.ValueKind == JsonValueKind.Null ? "" : member.Value.GetRawText();
					responseParams.Add(new NameValuePair2(member.Name, value));
					if (member.Name == "access_token") { token = value; }
				}
			}
		}

		private static List<KeyValuePair<string, string>> ParseForm(string text)
		{
			List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
			foreach (string part in (text ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = part.IndexOf('=');
				string name = StringUtil2.Tx(eq < 0 ? part : part.Substring(0, eq));
				string value = eq < 0 ? "" : StringUtil2.Tx(part.Substring(eq + 1));
				pairs.Add(new KeyValuePair<string, string>(name, value));
			}
			return pairs;
		}

		private static string FormEncode(List<KeyValuePair<string, string>> pairs)
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in pairs)
			{
				text.Append(text.Length == 0 ? "" : "&").Append(StringUtil2.Tq(pair.Key)).Append('=').Append(StringUtil2.Tq(pair.Value));
			}
			return text.ToString();
		}
	}
}

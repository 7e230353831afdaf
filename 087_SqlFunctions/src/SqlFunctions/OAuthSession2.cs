using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Security.Cryptography;

namespace SqlFunctions {
	/// <summary>
	/// Holds the OAuth 1.0 and 2.0 client state: credentials, tokens and the ordered parameter
	/// list. Parameters marked encoded are outgoing. Parameters parsed from a reply are stored
	/// unencoded, and every parse replaces the whole list.
	/// </summary>
	class OAuthSession2 {
		/// <summary>
		/// These values are the codes accepted by SetSignatureMethod and named by
		/// GetSignatureMethodName. Any other value makes GetSignatureMethodName throw.
		/// </summary>
		const int HMAC_SHA = 0;
		const int RSA_SHA = 1;
		const int PLAINTEXT = 2;
		const int HMAC_SHA2 = 3;

		/// <summary>
		/// These are the grant codes set by SetGrantType. They decide which form fields
		/// RequestAccessToken sends.
		/// </summary>
		const int AUTHORIZATION_CODE = 0;
		const int PASSWORD = 1;
		const int IMPLICIT = 2;
		const int CLIENT = 3;
		const int REFRESH = 4;
		const int WEB_SERVER = 5;
		const int SAML_1_GRANT = 6;

		/// <summary>
		/// Only these two values are ever stored in oauthVersion. SetOAuthVersion maps any string
		/// starting with "1" to 1.0 and everything else to 2.0.
		/// </summary>
		const int OAUTH_VERSION_10 = 1;
		const int OAUTH_VERSION_20 = 2;

		/// <summary>
		/// The callback URL.
		/// </summary>
		string redirectUri;
		/// <summary>
		/// The client ID.
		/// </summary>
		string clientId;
		/// <summary>
		/// The client secret.
		/// </summary>
		string clientSecret;
		/// <summary>
		/// Whether to add client credentials to the token request alongside an assertion.
		/// </summary>
		bool includeClientCredentials;
		/// <summary>
		/// The name of the parameter in which the assertion is passed.
		/// </summary>
		string assertionParameter;
		/// <summary>
		/// Whether to send the redirect URI.
		/// </summary>
		bool useRedirectUri;
		/// <summary>
		/// The signing method.
		/// </summary>
		int signatureMethod;
		/// <summary>
		/// The access token.
		/// </summary>
		string accessToken;
		/// <summary>
		/// The consumer secret or the token secret.
		/// </summary>
		string tokenSecret;
		/// <summary>
		/// The assertion sent to the token endpoint.
		/// </summary>
		string assertion;
		/// <summary>
		/// Whether to use JWT assertion in place of client_id and secret.
		/// </summary>
		bool useJwtBearer;
		/// <summary>
		/// Whether to send the assertion.
		/// </summary>
		bool sendAssertion;
		int mode;
		/// <summary>
		/// Authentication grant type.
		/// </summary>
		int grantType;
		/// <summary>
		/// The PKCE code challenge.
		/// </summary>
		string codeChallenge;
		/// <summary>
		/// The code verifier for PKCE.
		/// </summary>
		string codeVerifier;
		/// <summary>
		/// Parser for JSON responses.
		/// </summary>
		JsonNavigator jsonNavigator;
		/// <summary>
		/// Parser for XML responses.
		/// </summary>
		XmlNavigator xmlNavigator;
		int timeout;
		/// <summary>
		/// The realm.
		/// </summary>
		string realm;
		/// <summary>
		/// The key used in signing.
		/// </summary>
		byte[] signingKey;
		/// <summary>
		/// The client certificate store.
		/// </summary>
		string certStore;
		/// <summary>
		/// The client certificate store type.
		/// </summary>
		string certStoreType;
		/// <summary>
		/// The client certificate subject.
		/// </summary>
		string certSubject;
		/// <summary>
		/// The client certificate password.
		/// </summary>
		string certPassword;
		/// <summary>
		/// The connection settings.
		/// </summary>
		DataRow2 settings;
		/// <summary>
		/// The request body to send.
		/// </summary>
		string requestBody;
		/// <summary>
		/// The content type to POST.
		/// </summary>
		string contentType;
		/// <summary>
		/// The last OAuth response.
		/// </summary>
		string responseBody;
		/// <summary>
		/// The content type of the last OAuth response.
		/// </summary>
		string responseContentType;
		/// <summary>
		/// The client.
		/// </summary>
		ConnectionSettings3 connection;
		/// <summary>
		/// Additional parameters for a request to the OAuth server.
		/// </summary>
		ObjectList parameters = new ObjectList();

		/// <summary>
		/// OAuth version.
		/// </summary>
		int oauthVersion = 1;

		/// <summary>
		/// The PKCE code_challenge method.
		/// </summary>
		string codeChallengeMethod = "S256";

		/// <summary>
		/// Initialize an OAuth instance with the parameters.
		/// </summary>
		public OAuthSession2(ConnectionProperties model) {
			jsonNavigator = new JsonNavigator();
			xmlNavigator = new XmlNavigator();
			// A null model leaves settings null. GetConnection then yields null unless a
			// connection was supplied, and RequestPasswordAccessToken dereferences settings
			// directly.
			if (model != null) {
				this.settings = model.Bq();
				StringUtil2.oy(model.BB(), settings, false);
			}
			// Reset runs last so the field defaults are set whichever constructor is used.
			Reset();
		}

		/// <summary>
		/// Initialize an OAuth instance with the parameters.
		/// </summary>
		public OAuthSession2(ConnectionSettings3 client) {
			jsonNavigator = new JsonNavigator();
			xmlNavigator = new XmlNavigator();
			this.connection = client;
			Reset();
		}

		/// <summary>
		/// Adds or replaces a connection property dynamically.
		/// </summary>
		/// <param name="key">Connection property key.</param>
		/// <param name="value">Connection property value.</param>
		public void SetConfigValue(String key, string value) {
			if (settings != null) {
				settings.pU(key, value);
			}
		}

		/// <summary>
		/// Returns the client ID.
		/// </summary>
		public string GetClientId() {
			return clientId;
		}

		/// <summary>
		/// Sets the client ID.
		/// </summary>
		public void SetClientId(String value) {
			clientId = value;
		}

		/// <summary>
		/// Returns the client secret.
		/// </summary>
		public string GetClientSecret() {
			return clientSecret;
		}

		/// <summary>
		/// Sets the client secret.
		/// </summary>
		public void SetClientSecret(string value) {
			clientSecret = value;
		}

		/// <summary>
		/// Returns the parameters exchanged with the OAuth Server during OAuth authentication.
		/// </summary>
		public ObjectList GetParameters() {
			return this.parameters;
		}

		/// <summary>
		/// Returns the count of parameters exchanged with the OAuth Server during OAuth authentication.
		/// </summary>
		public int GetParameterCount() {
			return this.parameters.GetCount();
		}

		/// <summary>
		/// Returns the name of the parameter at the specified index that was exchanged with the OAuth Server during OAuth authentication. For example, oauth_token.
		/// </summary>
		public string GetParameterName(int index) {
			// The index must be within 0 to GetParameterCount() - 1. After a token call, the list
			// holds the parsed reply fields.
			return ((NameValuePair)this.parameters.Fetch(index)).GetName();
		}

		/// <summary>
		/// Returns the value of the parameter at the specified index that was exchanged with the OAuth Server during OAuth authentication. For example, the callback URL.
		/// </summary>
		public string GetParameterValue(int index) {
			return ((NameValuePair)this.parameters.Fetch(index)).GetValue();
		}

		/// <summary>
		/// Returns the last OAuth response.
		/// </summary>
		public string GetResponseBody() {
			return this.responseBody;
		}

		/// <summary>
		/// Returns the content type of the last OAuth response.
		/// </summary>
		public string GetResponseSnapshot() {
			return this.responseContentType;
		}

		/// <summary>
		/// Returns the signature method.
		/// </summary>
		public string GetSignatureMethodName() {
			switch (signatureMethod) {
				case HMAC_SHA:
				return "HMAC-SHA1";
				case HMAC_SHA2:
				return "HMAC-SHA256";
				case RSA_SHA:
				return "RSA-SHA1";
				case PLAINTEXT:
				return "PLAINTEXT";
			}
			throw new LocalizedException(OAuthMessages.FormatMessage("Unknown signature method."));
		}

		/// <summary>
		/// Sets the signature method.
		/// </summary>
		public void SetSignatureMethod(int value) {
			signatureMethod = value;
		}

		/// <summary>
		/// Returns the key used in signing.
		/// </summary>
		public byte[] GetSigningKey() {
			return signingKey;
		}

		/// <summary>
		/// Sets the signing key.
		/// </summary>
		public void SetSigningKey(byte[] value) {
			signingKey = value;
		}

		/// <summary>
		/// Returns the client certificate store.
		/// </summary>
		public string GetConsumerSecret() {
			return certStore;
		}

		/// <summary>
		/// Sets the client certificate store.
		/// </summary>
		public void SetConsumerSecret(string value) {
			certStore = value;
		}

		/// <summary>
		/// Returns the client certificate store type.
		/// </summary>
		public string GetRequestToken() {
			return certStoreType;
		}

		/// <summary>
		/// Sets the client certificate type.
		/// </summary>
		public void SetRequestToken(string value) {
			certStoreType = value;
		}

		/// <summary>
		/// Returns the client certificate subject.
		/// </summary>
		public string GetUserName() {
			return certSubject;
		}

		/// <summary>
		/// Sets the client certificate subject.
		/// </summary>
		public void SetUserName(string value) {
			certSubject = value;
		}

		/// <summary>
		/// Returns the client certificate password.
		/// </summary>
		public string GetPassword() {
			return certPassword;
		}

		/// <summary>
		/// Sets the client certificate password.
		/// </summary>
		public void SetPassword(string value) {
			certPassword = value;
		}

		/// <summary>
		/// Returns the token.
		/// </summary>
		public string GetAccessToken() {
			return this.accessToken;
		}

		/// <summary>
		/// Sets the OAuth1 token.
		/// </summary>
		public void SetAccessToken(string value) {
			this.accessToken = value;
		}

		// returns consumer or the token secret.
		// (Can be the OAuth1 or OAuth2 consumer secret, or the OAuth1 token secret.)
		/// <summary>
		/// Returns the OAuth1 consumer or token secret.
		/// </summary>
		public string GetTokenSecret() {
			return tokenSecret;
		}

		/// <summary>
		/// Sets the OAuth1 token secret.
		/// </summary>
		public void SetTokenSecret(string value) {
			tokenSecret = value;
		}

		/// <summary>
		/// Returns the current OAuth version.
		/// </summary>
		public string GetOAuthVersion() {
			if (oauthVersion == OAUTH_VERSION_10) {
				return "1.0";
			}
			return "2.0";
		}

		/// <summary>
		/// Sets the OAuth version.
		/// </summary>
		public void SetOAuthVersion(String value) {
			// Throws if value is null. Only the leading "1" is checked, so both "1.0a" and "1"
			// select OAuth 1.0.
			oauthVersion = value.StartsWith("1") ? OAUTH_VERSION_10 : OAUTH_VERSION_20;
		}

		/// <summary>
		/// Sets whether to use the JWT bearer grant.
		/// </summary>
		public void SetUseJwtBearer(bool value) {
			useJwtBearer = value;
		}

		/// <summary>
		/// Sets whether to send the assertion.
		/// </summary>
		public void SetSendAssertion(bool value) {
			sendAssertion = value;
		}

		/// <summary>
		/// Sets the assertion.
		/// </summary>
		public void SetAssertion(string value) {
			assertion = value;
		}

		/// <summary>
		/// Sets the code verifier for PKCE.
		/// </summary>
		public void SetCodeVerifier(string value) {
			codeVerifier = value;
		}

		/// <summary>
		/// Sets the PKCE code challenge.
		/// </summary>
		public void SetCodeChallenge(string value) {
			codeChallenge = value;
		}

		/// <summary>
		/// Sets the PKCE code challenge method.
		/// </summary>
		public void SetCodeChallengeMethod(string value) {
			codeChallengeMethod = value;
		}

		/// <summary>
		/// Sets the callback URL.
		/// </summary>
		public void SetRedirectUri(string value) {
			redirectUri = value;
		}

		/// <summary>
		/// Sets the authentication grant type.
		/// </summary>
		public void SetGrantType(string value) {
			// Matching ignores case. An unrecognised value leaves the previous grant type in
			// place, and a null value throws.
			value = value.ToLower();
			if(value.Equals("code")) {
				grantType = AUTHORIZATION_CODE;
			} else if(value.Equals("implicit")) {
				grantType = IMPLICIT;
			} else if(value.Equals("password")) {
				grantType = PASSWORD;
			} else if(value.Equals("client")) {
				grantType = CLIENT;
			} else if(value.Equals("refresh")) {
				grantType = REFRESH;
			} else if(value.Equals("web_server")) {
				grantType = WEB_SERVER;
			} else if(value.Equals("saml_1")) {
				grantType = SAML_1_GRANT;
			}
		}


		/// <summary>
		/// Sets the realm.
		/// </summary>
		public void SetRealm(string value) {
			this.realm = value;
		}

		/// <summary>
		/// Sets the log file.
		/// </summary>
		public void SetLogFile(string value) {
			// Failures while storing the setting are deliberately ignored. A null settings object
			// makes this call do nothing.
			if (this.settings != null) {
				try {
					settings.pU("logfile", value);
				}
				catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Sets the log level.
		/// </summary>
		public void SetVerbosity(String value) {
			if (this.settings != null) {
				try {
					settings.pU("verbosity", value);
				}
				catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Sets whether to hide requests and responses in logs.
		/// </summary>
		public void SetHideRequestFromLog(bool value) {
			if (this.settings != null) {
				try {
					settings.pU("hiderequestfromlogfile", value ? "true" : "false");
				}
				catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Returns the system timestamp.
		/// </summary>
		public long GetTimestamp() {
			// Seconds since the Unix epoch, taken in UTC and truncated. This is the value sent as
			// oauth_timestamp.
			return (long) (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
		}

		/// <summary>
		/// Returns the signature base string.
		/// </summary>
		public string GetSignatureBaseString(string method, string url) {
			return BuildSignatureBase(method, url);
		}

		/// <summary>
		/// Resets state like tokens between calls.
		/// </summary>
		private void Reset() {
			redirectUri = "";
			clientId = "";
			clientSecret = "";
			this.parameters.Clear();
			signatureMethod = HMAC_SHA;
			accessToken = "";
			tokenSecret = "";
			oauthVersion = OAUTH_VERSION_10;
			mode = 0;
			grantType = AUTHORIZATION_CODE;
			timeout = 0;
		}

		/// <summary>
		/// Returns the index of the input key in the OAuth parameters.
		/// </summary>
		int IndexOfParameter(String name, bool encoded) {
			// Only the search key is lowered. Stored names are compared as they are, so a
			// parameter stored with capitals is never found and can be added twice.
			name = name.ToLower();
			for (int i = 0; i < this.parameters.GetCount(); i++) {
				NameValuePair parameter = (NameValuePair) this.parameters.Fetch(i);
				if (parameter.IsEncoded() == encoded && parameter.GetName().Equals(name)) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Add an OAuth parameter of type request or header.
		/// </summary>
		void AddParameterIfAbsent(String name, string value) {
			// Existing encoded parameters win, so values set earlier through SetParameter are
			// never overwritten here.
			if (IndexOfParameter(name, true) < 0
			    && !StringUtil2.ge(value)) {
				this.parameters.Add(new NameValuePair(name, value));
			}
		}

		/// <summary>
		/// Sorts the parameters to make the order deterministic.
		/// </summary>
		void SortParameters(ObjectList list) {
			// Bubble sort in ordinal order by name, then by value for equal names, as OAuth 1.0
			// signature normalisation requires. For example, "b=1", "a=2", "a=1" sorts to "a=1",
			// "a=2", "b=1".
			for (int i = list.GetCount(), j = 0; j < i; j++) {
				for (int k = i - 1; k > j; k--) {
					String s1 = (String) list.Fetch(k - 1);
					String s2 = (String) list.Fetch(k);
					int pos = s1.IndexOf('=');
					string n1;
					string v1;
					if (pos != -1) {
						n1 = StringHelper.e(s1, 0, pos);
						v1 = StringHelper.Y(s1, pos + 1);
					} else {
						n1 = s1;
						v1 = "";
					}
					int pos2 = s2.IndexOf('=');
					string n2;
					string v2;
					if (pos2 != -1) {
						n2 = StringHelper.e(s2, 0, pos2);
						v2 = StringHelper.Y(s2, pos2 + 1);
					} else {
						n2 = s2;
						v2 = "";
					}

					// Entries without "=" are rewritten as "name=" in place, so every entry in the
					// list ends up in name=value form.
					if (pos == -1) {
						list.SetAt(s1 + "=", k - 1);
					}
					if (pos2 == -1) {
						list.SetAt(s2 + "=", k);
					}

					if (!n1.Equals(n2)) {
						if (String.CompareOrdinal(n1, n2) > 0) {
							list.SetAt(s2, k - 1);
							list.SetAt(s1, k);
						}
					} else if (String.CompareOrdinal(v1, v2) > 0) {
						list.SetAt(s2, k - 1);
						list.SetAt(s1, k);
					}
				}
			}
		}

		/// <summary>
		/// Multi-occurrences split.
		/// </summary>
		void SplitInto(String text, string separator, ObjectList target) {
			string[] ret = StringUtil2.SG(text, separator);
			if (ret != null) {
				for (int i = 0; i < ret.Length; i++) {
					target.Add(ret[i]);
				}
			}
		}

		/// <summary>
		/// Returns the signature base string.
		/// </summary>
		String BuildSignatureBase(string method, string vURL) {
			StringBuilder b = new StringBuilder();

			// Normalize method.
			b.Append(method.ToUpper());
			b.Append('&');

			// Normalize URL.
			int i = vURL.IndexOf("://");
			// A URL without a scheme is treated as http. Setting i to 4 points at the "://" in the
			// added prefix.
			if (i < 0) {
				vURL = "http://" + vURL;
				i = 4;
			}
			i += 3;
			string protocol = StringHelper.e(vURL, 0, i).ToLower();
			// Only http and https are accepted; any other scheme throws.
			if (!protocol.Equals("http://") && !protocol.Equals("https://")) {
				throw OAuthMessages.CreateException("OAuthException", "Invalid URL.");
			}

			b.Append(Encode(protocol, oauthVersion));

			vURL = StringHelper.Y(vURL, i);

			i = vURL.IndexOf('/');
			if (i < 0) {
				i = vURL.IndexOf('?');
			}
			if (i < 0) {
				i = vURL.Length;
			}
			string vHost = StringHelper.e(vURL, 0, i).ToLower();
			if (vHost.Length <= 0) {
				throw OAuthMessages.CreateException("OAuthException", "Invalid URL.");
			}

			vURL = i < vURL.Length ? StringHelper.Y(vURL, i) : "";
			i = vHost.IndexOf(':');
			if (i > 0) {
				// Default ports are dropped so that "host:443" over https and "host" give the same
				// base string. A non-default port stays in.
				if (protocol.Equals("http://") && StringHelper.Y(vHost, i + 1).Equals("80") || protocol.Equals("https://") && StringHelper.Y(vHost, i + 1).Equals("443")) {
					vHost = StringHelper.e(vHost, 0, i);
				}
			}

			b.Append(Encode(vHost, oauthVersion));

			string vData = "";

			if (vURL.Length > 0) {
				i = vURL.IndexOf('?');
				if (i < 0) {
					b.Append(Encode(vURL, oauthVersion));
				} else {
					b.Append(Encode(StringHelper.e(vURL, 0, i), oauthVersion));
					vData = StringHelper.Y(vURL, i + 1);
				}
			}

			b.Append('&');

			ObjectList queryParameters = new ObjectList();

			for (int c = 0; c < parameters.GetCount(); c++) {
				NameValuePair param = (NameValuePair)parameters.Fetch(c);
				// realm is part of the header but excluded from the signature, as OAuth 1.0
				// requires.
				if (param.IsEncoded() && !param.GetName().Equals("realm")) {
					queryParameters.Add(Encode(param.GetName(), oauthVersion) + "=" + Encode(param.GetValue(), oauthVersion));
				}
			}

			// A form-encoded body takes part in the signature together with the query string.
			// Other content types are not signed.
			if (!StringUtil2.ge(requestBody) && !StringUtil2.ge(contentType) && contentType.ToLower().Equals("application/x-www-form-urlencoded")) {
				if (vData.Length > 0) {
					vData += '&';
				}
				vData += requestBody;
			}

			if (vData.Length > 0) {
				ObjectList postData = new ObjectList();
				SplitInto(vData, "&", postData);
				for (int c = 0; c < postData.GetCount(); c++) {
					String part = (String)postData.Fetch(c);
					// Query and body pairs are added exactly as received, without re-encoding.
					// The value is everything after the first "=", so "a=b=c" keeps "b=c".
					queryParameters.Add(part.IndexOf('=') < 0 ? part + "=" : part);
				}
			}

			if (queryParameters.GetCount() > 0) {
				StringBuilder t = new StringBuilder();
				SortParameters(queryParameters);
				for (int c = 0; c < queryParameters.GetCount(); c++) {
					// Plus signs are turned into %20 before the outer encoding, so a space encoded
					// either way signs the same.
					t.Append(StringUtil2.oT((string)queryParameters.Fetch(c), "+", "%20"));
					if (c != queryParameters.GetCount() - 1) {
						t.Append('&');
					}
				}
				b.Append(Encode(t.ToString(), oauthVersion));
			}
			return b.ToString();
		}

		/// <summary>
		/// Builds the header for OAuth.
		/// </summary>
		/// <param name="method">GET/POST/PUT/DELETE.</param>
		/// <param name="uri">URL.</param>
		/// <param name="type">Type of consumer - 0 for HTTP request, 1 for query string.</param>
		String BuildAuthorizationHeader(string method, string uri, int type) {
			AddParameterIfAbsent("oauth_token", this.accessToken);
			AddParameterIfAbsent("oauth_version", GetOAuthVersion());
			AddParameterIfAbsent("oauth_signature_method", GetSignatureMethodName());
			AddParameterIfAbsent("oauth_consumer_key", GetClientId());
			// Timestamp and nonce are only added when absent. A second call without clearing the
			// parameters reuses the old values and the old oauth_signature.
			AddParameterIfAbsent("oauth_timestamp", "" + GetTimestamp());
			AddParameterIfAbsent("oauth_nonce", StringUtil2.Y());

			// The token secret is rebuilt with '+' protected as %2B first, so a literal plus
			// survives the processing done on it.
			string secret = StringUtil2.cP(StringUtil2.gf(GetTokenSecret().Replace("+", "%2B")), true);

			if (this.signatureMethod == PLAINTEXT) {
				// PLAINTEXT sends the secrets themselves, joined as "clientSecret&tokenSecret".
				AddParameterIfAbsent("oauth_signature", GetClientSecret() + "&" + secret);
			} else {
				byte[] data = StringUtil2.QQ(BuildSignatureBase(method, uri));
				if (this.signatureMethod == HMAC_SHA) {
					// The HMAC key is "clientSecret&tokenSecret". With an empty token secret it is
					// just "clientSecret&".
					byte[] key = StringUtil2.QQ(GetClientSecret() + "&" + secret);
					try {
						AddParameterIfAbsent("oauth_signature",
						  StringUtil2.oY(HmacHelper.ComputeHmac(HashAlgorithm.Create("SHA1"), HmacHelper.NormalizeHmacKey(HashAlgorithm.Create("SHA1"), key), data)));
					}
					catch (Exception) {
						throw OAuthMessages.CreateException("OAuthException", "Cryptographic packages not available, unable to compute HMAC.");
					}
				} else if (this.signatureMethod == HMAC_SHA2) {
					byte[] key = StringUtil2.QQ(GetClientSecret() + "&" + secret);
					try {
						AddParameterIfAbsent("oauth_signature",
						  StringUtil2.oY(HmacHelper.ComputeHmac(HashAlgorithm.Create("SHA-256"), HmacHelper.NormalizeHmacKey(HashAlgorithm.Create("SHA-256"), key), data)));
					}
					catch (Exception) {
						throw OAuthMessages.CreateException("OAuthException", "Cryptographic packages not available, unable to compute HMAC.");
					}
				} else if (this.signatureMethod == RSA_SHA) {
					// The signing key is computed for this request unless SetSigningKey supplied one.
					// It is cleared once used, so the next request computes its own.
					if (GetSigningKey() == null) {
						RsaSigner signer = new RsaSigner();
						signer.G(GetSignatureBaseString(method, uri));
						signer.s(0);
						signer.n();
						signer.O(GetConsumerSecret());
						signer.Q(GetRequestToken());
						signer.a(GetUserName());
						signer.k(StringUtil2.cB(GetPassword(), "*"));
						signer.X();
						SetSigningKey(signer.i());
					}
					try {
						AddParameterIfAbsent("oauth_signature", StringUtil2.oY(GetSigningKey()));
						SetSigningKey(null);
					}
					catch (Exception) {
						throw OAuthMessages.CreateException("OAuthException", "Unable to set the oauth signature.");
					}
				}
			}

			TextBuilder buffer = new TextBuilder();
			String pre = "=\"";
			String post = "\",";
			if (type == 0) {
				buffer.oS("OAuth ");
			} else if (type == 1) {
				pre = "=";
				post = "&";
			}
			for (int i = 0; i < this.parameters.GetCount(); i++) {
				NameValuePair parameter = (NameValuePair) this.parameters.Fetch(i);
				if (parameter.IsEncoded()) {
					buffer.oS(parameter.GetName());
					buffer.oS(pre);
					buffer.oS(Encode(parameter.GetValue(), oauthVersion));
					buffer.oS(post);
				}
			}
			// This drops only the final character, the trailing ',' or '&'. With no encoded
			// parameters it would drop a character of "OAuth ".
			return StringHelper.d(buffer, 0, buffer.P() - 1);
		}

		/// <summary>
		/// Posts the OAuth request and parses the response.
		/// </summary>
		void SendRequest(string vURL, ConnectionSettings3 client, RequestExecutor executor) {
			ProviderException x = null;
			string xml = null;
			PayloadListener listener = new PayloadListener();
			try {
				if (oauthVersion == OAUTH_VERSION_10) {
					client.SetAuthentication(BuildAuthorizationHeader("POST", vURL, 0));
				}

				client.SetUrl(vURL);

				xml = listener.Execute(executor, "POST");
			} catch (ProviderException ex) {
				x = ex;
			} finally {
				// On failure the partial or error body is still read and kept, so GetResponseBody
				// shows what the server returned.
				if (xml == null) {
					xml = listener.ReadResponse();
				}
				this.responseBody = xml;
			}

			// Parsing runs even after a ProviderException, so tokens from an error body are still
			// captured before the error is rethrown.
			ParseResponse(x, xml);
		}

		/// <summary>
		/// Parses the response payload.
		/// </summary>
		void ParseResponse(ProviderException error, string xml) {
			// The original error is only rethrown immediately when there is no body to parse.
			if (error != null && StringUtil2.ge(xml)) {
				throw error;
			}
			try {
				// Every parsed reply replaces the whole list, including the outgoing parameters
				// that were sent.
				this.parameters.Clear();

				xml = xml.Trim();
				// The first non-blank character selects the format: '{' means JSON, '<' means XML,
				// and anything else is treated as form-encoded pairs.
				if (xml.StartsWith("{")) {
					this.jsonNavigator.k();
					this.jsonNavigator.e(true);
					this.jsonNavigator.m("StringProcessingOptions=3");
					this.jsonNavigator.G(xml);
					((IJsonNavigator)this.jsonNavigator).G("/");
					for (int i = 0; i < this.jsonNavigator.X(); i++) {
						((IJsonNavigator)this.jsonNavigator).G(this.jsonNavigator.H() + "/" + this.jsonNavigator.c(i));
						// JSON null fields are skipped, so they never overwrite a token.
						if (!StringUtil2.ch(this.jsonNavigator.r(), "NULL")) {
							string name = this.jsonNavigator.f();
							string value = this.jsonNavigator.O();
							this.parameters.Add(new NameValuePair(name, value, false));
						}
						((IJsonNavigator)this.jsonNavigator).G("/");
					}
				} else if(xml.StartsWith("<")) {
					this.xmlNavigator.L();
					this.xmlNavigator.O(true);
					this.xmlNavigator.tk("StringProcessingOptions=1");
					this.xmlNavigator.tG(xml);
					this.xmlNavigator.tv("/");

					for (int i = 0; i < this.xmlNavigator.P(); i++) {
						string name = this.xmlNavigator.f(i);
						string value = this.xmlNavigator.ta(i);
						this.parameters.Add(new NameValuePair(name, value, false));
					}
				} else {
					xml = StringUtil2.gf(xml);
					ObjectList tmp = new ObjectList();
					SplitInto(xml, "&", tmp);
					ObjectList tmp2 = new ObjectList();
					for (int i = 0; i < tmp.GetCount(); i++) {
						tmp2.Clear();
						String t = (String)tmp.Fetch(i);
						// An '=' at the very start or very end does not count as a separator. For
						// example, "x=" is stored as the name "x=" with an empty value.
						if (t.IndexOf('=') > 0 && t.IndexOf('=') < t.Length - 1) {
							string key = StringHelper.e(t, 0, t.IndexOf('='));
							string value = StringHelper.Y(t, t.IndexOf('=') + 1);
							tmp2.Add(key);
							tmp2.Add(value);
						} else if (!StringUtil2.ge(t)) {
							tmp2.Add(t);
							tmp2.Add("");
						} else {
							tmp2.Add("");
							tmp2.Add("");
						}

						this.parameters.Add(new NameValuePair((string)tmp2.Fetch(0), (string)tmp2.Fetch(1), false));
					}
				}

				// Now that we have the JSON or Query string tokens, we can overwrite the OAuth tokens.
				for (int i = 0; i < this.parameters.GetCount(); i++) {
					NameValuePair parameter = (NameValuePair) this.parameters.Fetch(i);
					if (!parameter.IsEncoded()) {
						String key = parameter.GetName().ToLower();
						if (key.Equals("oauth_token") || key.Equals("access_token")) {
							SetAccessToken(parameter.GetValue());
						}
						else if (key.Equals("oauth_token_secret")) {
							SetTokenSecret(parameter.GetValue());
						}
					}
				}
			} catch (ProviderException) {
				if (error == null) {
					throw;
				}
			} finally {
				if (error != null) {
					throw error;
				}
			}
		}

		/// <summary>
		/// Sets the OAuth parameter. Use this method to set a custom parameter.
		/// </summary>
		/// <param name="key">Name of the parameter.</param>
		/// <param name="value">Value of the parameter.</param>
		public void SetParameter(string key, string value) {
			// Replaces the value of an existing encoded parameter with the same name, otherwise
			// appends a new one. Unlike AddParameterIfAbsent, this overwrites.
			int pos = IndexOfParameter(key, true);
			if (pos >= 0) {
				((NameValuePair) this.parameters.Fetch(pos)).SetValue(value);
			} else {
				this.parameters.Add(new NameValuePair(key, value));
			}
		}

		/// <summary>
		/// Returns the SHA256 hash for the input in hex, for Auth Code grant.
		/// </summary>
		/// <param name="input">The value to hash.</param>
		public static string ComputeSha256Hex(string input) {
			try {
				SHA256Managed ventureCapital = new SHA256Managed();
				byte[] bytes = ventureCapital.ComputeHash(Encoding.UTF8.GetBytes(input), 0, Encoding.UTF8.GetByteCount(input));
				StringBuilder result = new StringBuilder();
				for (int i=0; i<bytes.Length; i++) {
					string hex= bytes[i].ToString("x2");
					if (hex.Length==1) result.Append('0');
					result.Append(hex);
				}
				return result.ToString();
			} catch (Exception) {
				return "";
			}
		}

		/// <summary>
		/// Executes the specified OAuth access token operation.
		/// </summary>
		/// <param name="url">The URL of the OAuth authorization server.</param>
		/// <param name="verifier">The verifier or authorization code received from the Authorization Endpoint.</param>
		/// <param name="refreshToken">The refresh token.</param>
		/// <param name="implicitAuthCode">Whether to send a hash of the client secret instead of the secret.</param>
		/// <param name="useBasicAuth">Whether to send the client credentials in a Basic authorization header.</param>
		/// <param name="addBodyCredentials">Whether to add client credentials in the body.</param>
		/// <param name="headers">Additional headers.</param>
		/// <param name="options">Unused.</param>
		/// <param name="extraParameters">Additional body parameters.</param>
		public void RequestAccessToken(string url, string verifier, string refreshToken, bool implicitAuthCode, bool useBasicAuth, bool addBodyCredentials, SynchronizedHashtable headers, SynchronizedHashtable options, SynchronizedHashtable extraParameters) {
			ConnectionSettings3 client = GetConnection(settings, connection);
			// These names are marked sensitive so their values are encoded or hidden wherever the
			// connection treats sensitive data, before anything is sent.
			client.GetSensitiveUrlParams().Add("client_id");
			client.GetSensitiveUrlParams().Add("client_secret");
			client.GetSensitiveUrlParams().Add("refresh_token");
			client.GetSensitiveUrlParams().Add("code");
			client.GetSensitiveUrlParams().Add(this.assertionParameter);
			client.SetEncodeSensitivePostData(true);
			if (!client.GetSensitiveResponseAttributes().Contains("access_token")) {
				client.GetSensitiveResponseAttributes().Add("access_token");
			}
			if (!client.GetSensitiveResponseAttributes().Contains("refresh_token")) {
				client.GetSensitiveResponseAttributes().Add("refresh_token");
			}
			client.SetEncodeSensitiveAttributes(true);
			RequestExecutor executor = new RequestExecutor(client);

			if (useBasicAuth) {
				client.SetAuthentication("Basic " + StringUtil2.oI(clientId + ":" + clientSecret));
			}

			executor.SetResultListener(new NoOpResponseListener());

			// A preset body is replaced further down for OAuth 2.0. It survives only for OAuth
			// 1.0, where it also enters the signature.
			if (!StringUtil2.ge(requestBody)) {
				executor.SetUrl(requestBody);
				client.SetContentType(contentType);
			}

			if (headers != null) {
				ItemEnumerator e = headers.GetKeyReader();
				while (e.lA()) {
					string key = e.lV().ToString();
					client.AddHeader(key, headers.GetValue(key).ToString());
				}
			}

			// The URL is checked only after the headers and Basic credentials are already on the
			// client.
			if (StringUtil2.ge(url)) {
				throw OAuthMessages.CreateException("OAuthException", "No access token URL specified.");
			}

			if (this.oauthVersion == OAUTH_VERSION_10) {
				if (!StringUtil2.ge(verifier)) {
					AddParameterIfAbsent("oauth_verifier", verifier);
				}
				if (StringUtil2.ge(clientId)) {
					throw OAuthMessages.CreateException("OAuthException", "No client Id specified in ClientId property.");
				}
				if (StringUtil2.ge(clientSecret)) {
					throw OAuthMessages.CreateException("OAuthException", "No client secret specified in ClientSecret property.");
				}
			} else if (this.oauthVersion == OAUTH_VERSION_20) {
				TextBuilder buffer = new TextBuilder();

				// Assertion parameters are added before the grant-specific ones. Because
				// AddParameterIfAbsent never replaces, these values take precedence.
				if (this.sendAssertion || this.useJwtBearer) {
					AddParameterIfAbsent(this.assertionParameter, this.assertion);
					if (includeClientCredentials) {
						AddParameterIfAbsent("client_id", clientId);
						AddParameterIfAbsent("client_secret", clientSecret);
					}
				}

				if (useJwtBearer) {
					AddParameterIfAbsent("grant_type", "urn:ietf:params:oauth:grant-type:jwt-bearer");
				}
				else {
					if (this.grantType == IMPLICIT) {
						throw OAuthMessages.CreateException("OAuthException", "Invalid authorization grant type.");
					}
					else if (this.grantType == AUTHORIZATION_CODE && StringUtil2.ge(verifier)) {
						throw OAuthMessages.CreateException("OAuthException", "No AuthorizationCode specified.");
					}

					if (!useBasicAuth) {
						if (addBodyCredentials) {
							AddParameterIfAbsent("client_id", clientId);

							// With implicitAuthCode, the secret never travels. Instead it sends
							// SHA-256 hex of "secret|code", or "secret|refreshToken" when
							// refreshing.
							if (implicitAuthCode) {
								if (this.grantType != REFRESH) {
									AddParameterIfAbsent("hash", ComputeSha256Hex(this.clientSecret + "|" + verifier));
								}
							} else if (!this.sendAssertion) {
								AddParameterIfAbsent("client_secret", clientSecret);
							}
						}
					}

					// The code and redirect_uri are sent for every grant except refresh and SAML,
					// including password and client grants where verifier may be empty.
					if (this.grantType != REFRESH && this.grantType != SAML_1_GRANT) {
						AddParameterIfAbsent("code", verifier);

						if (this.useRedirectUri) {
							if (StringUtil2.ge(this.redirectUri)) {
								AddParameterIfAbsent("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
							} else {
								AddParameterIfAbsent("redirect_uri", this.redirectUri);
							}
						}

						if (!StringUtil2.ge(this.codeVerifier)) {
							AddParameterIfAbsent("code_verifier", this.codeVerifier);
						}
					} else if (this.grantType == REFRESH) {
						if (StringUtil2.ge(refreshToken)) {
							throw OAuthMessages.CreateException("OAuthException", "RefreshToken is required to refresh the access token.");
						}

						AddParameterIfAbsent("refresh_token", refreshToken);

						if (implicitAuthCode) {
							AddParameterIfAbsent("hash", ComputeSha256Hex(this.clientSecret + "|" + refreshToken));
						}
					}

					switch (this.grantType) {
					case AUTHORIZATION_CODE:
						AddParameterIfAbsent("grant_type", "authorization_code");
						break;
					case PASSWORD:
						AddParameterIfAbsent("grant_type", "password");
						break;
					case CLIENT:
						AddParameterIfAbsent("grant_type", "client_credentials");
						break;
					case REFRESH:
						AddParameterIfAbsent("grant_type", "refresh_token");
						break;
					case WEB_SERVER:
						AddParameterIfAbsent("type", "web_server");
						break;
					case SAML_1_GRANT:
						AddParameterIfAbsent("grant_type", "urn:ietf:params:oauth:grant-type:saml1_1-bearer");
						// Reads "verifier" from settings, so this grant throws when the session
						// was built without connection properties.
						AddParameterIfAbsent("assertion", settings.UM("verifier"));
						break;
					}
				}

				// Tracks which extraParameters entries replaced an existing value, so they are not
				// appended a second time below.
				TypedList<string> used = new TypedList<string>();

				for (int i = 0; i < this.parameters.GetCount(); i++) {
					NameValuePair parameter = (NameValuePair) this.parameters.Fetch(i);
					if (parameter.IsEncoded()) {
						string name = Encode(parameter.GetName(), oauthVersion);
						buffer.oS(name);
						buffer.oS('=');
						string value;
						// extraParameters must not be null on the OAuth 2.0 path. Its values are
						// inserted as they are, without encoding, and a key only matches the
						// encoded name.
						if (extraParameters.ContainsKey(name)) {
							value = (string) extraParameters.GetValue(name);
							used.Add(name);
						}
						else {
							value = Encode(parameter.GetValue(), oauthVersion);
						}
						buffer.oS(value);
						buffer.oS('&');
					}
				}

				ItemEnumerator keys = extraParameters.GetKeyReader();
				while (keys.lA()) {
					string name = (string) keys.lV();
					if (!used.Contains(name)) {
						buffer.oS(name);
						buffer.oS('=');
						buffer.oS(extraParameters.GetValue(name));
						buffer.oS('&');
					}
				}

				// The trailing '&' is removed. An empty buffer gives an empty body.
				if (buffer.P() > 0) {
					executor.SetUrl(StringHelper.d(buffer, 0, buffer.P() - 1));
				} else {
					executor.SetUrl("");
				}

				client.SetContentType("application/x-www-form-urlencoded");
			}

			try {
				SendRequest(url, client, executor);
			} finally {
				this.responseContentType = executor.GetContentType();
				// After a client-credentials exchange, the Basic header is cleared so it is not
				// sent on later requests over the same connection.
				if (this.grantType == CLIENT) {
					client.SetAuthentication("");
				}

				executor.Reset();
			}
		}

		/// <summary>
		/// Executes the specified OAuth request token operation.
		/// </summary>
		/// <param name="url">The URL of the OAuth authorization server.</param>
		public void RequestRequestToken(string url) {
			if (StringUtil2.ge(clientId)) {
				throw OAuthMessages.CreateException("OAuthException", "No client Id specified in ClientId property.");
			}
			if (StringUtil2.ge(clientSecret)) {
				throw OAuthMessages.CreateException("OAuthException", "No client secret specified in ClientSecret property.");
			}

			if (StringUtil2.ge(url)) {
				throw OAuthMessages.CreateException("OAuthException", "No request token URL specified.");
			}

			// With no callback URL, "oob" is sent, so the provider shows the verifier instead of
			// redirecting.
			if (StringUtil2.ge(redirectUri)) {
				AddParameterIfAbsent("oauth_callback", "oob");
			} else {
				AddParameterIfAbsent("oauth_callback", redirectUri);
			}

			ConnectionSettings3 client = GetConnection(settings, connection);

			RequestExecutor executor = new RequestExecutor(client);
			executor.SetResultListener(new NoOpResponseListener());
			try {
				SendRequest(url, client, executor);
			} finally {
				this.responseContentType = executor.GetContentType();
				executor.Reset();
			}
		}

		/// <summary>
		/// Normalize the authorization URL according to the OAuth version.
		/// </summary>
		/// <param name="url">URL of the authorization endpoint.</param>
		/// <param name="props">Additional properties to be passed to the server.</param>
		public string BuildAuthorizationUrl(string url, SynchronizedHashtable props) {
			StringBuilder b;

			if (StringUtil2.ge(url)) {
				throw OAuthMessages.CreateException("OAuthException", "No authorization URL specified.");
			}

			b = new StringBuilder();
			b.Append(url);
			b.Append(url.IndexOf('?') < 0 ? '?' : '&');

			if (props.GetCount() > 0) {
				ItemEnumerator e = props.GetKeyReader();
				while (e.lA()) {
					object key = e.lV();
					string value = (string)props.GetValue(key);
					if (key.Equals("token") || key.Equals("oauth_token")) {
						// The value "fromresponse" is replaced by the token received in the last
						// reply.
						if (value.Equals("fromresponse")) {
							value = this.accessToken;
						}
					}
					b.Append(key);
					b.Append("=");
					b.Append(Encode(value, oauthVersion));
					b.Append('&');
				}
			} else if (this.oauthVersion == OAUTH_VERSION_10) {
				if (StringUtil2.ge(this.accessToken)) {
					throw OAuthMessages.CreateException("OAuthException", "No token specified in Token property.");
				}
				b.Append("oauth_token=");
				b.Append(Encode(this.accessToken, oauthVersion));
			} else if (this.oauthVersion == OAUTH_VERSION_20) {
				if (StringUtil2.ge(clientId)) {
					throw OAuthMessages.CreateException("OAuthException", "No client Id specified in ClientId property.");
				}

				if (this.grantType != AUTHORIZATION_CODE && this.grantType != IMPLICIT && this.grantType != WEB_SERVER) {
					throw OAuthMessages.CreateException("OAuthException", "Invalid authorization grant type.");
				}

				AddParameterIfAbsent("client_id", clientId);
				// Code grant requests "code"; implicit and web_server grants request "token".
				AddParameterIfAbsent("response_type", this.grantType == AUTHORIZATION_CODE ? "code" : "token");

				if (this.useRedirectUri) {
					if (StringUtil2.ge(this.redirectUri)) {
						AddParameterIfAbsent("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
					} else {
						AddParameterIfAbsent("redirect_uri", this.redirectUri);
					}
				}

				if (!StringUtil2.ge(this.codeChallenge)) {
					AddParameterIfAbsent("code_challenge", this.codeChallenge);
					AddParameterIfAbsent("code_challenge_method", this.codeChallengeMethod);
				}

				for (int i = 0; i < this.parameters.GetCount(); i++) {
					NameValuePair parameter = (NameValuePair) this.parameters.Fetch(i);
					if (parameter.IsEncoded()) {
						b.Append(Encode(parameter.GetName(), oauthVersion));
						b.Append('=');
						b.Append(Encode(parameter.GetValue(), oauthVersion));
						b.Append('&');
					}
				}
			}

			// Removes the trailing '&', or the '&' added after an existing query, when nothing
			// followed it.
			if (b.ToString().EndsWith("&")) {
				b.Remove(b.Length - 1, 1);
			}

			return b.ToString();
		}

		/// <summary>
		/// Password grant with a body built directly. Unlike RequestAccessToken, it ignores the
		/// parameter list. Settings must not be null. extraParameters must not be null, and its
		/// values are encoded here.
		/// </summary>
		public void RequestPasswordAccessToken(string url, string userName, string password, string scope, SynchronizedHashtable extraParameters, bool useBasicAuth) {
			// The user and password are removed from the connection settings so they travel only
			// in the form body.
			settings.pU("password", null);
			settings.pU("user", null);
			ConnectionSettings3 client = GetConnection(settings, connection);
			client.GetSensitiveUrlParams().Add("client_id");
			client.GetSensitiveUrlParams().Add("client_secret");
			client.SetEncodeSensitivePostData(true);
			if (!client.GetSensitiveResponseAttributes().Contains("access_token")) {
				client.GetSensitiveResponseAttributes().Add("access_token");
			}
			if (!client.GetSensitiveResponseAttributes().Contains("refresh_token")) {
				client.GetSensitiveResponseAttributes().Add("refresh_token");
			}
			client.SetEncodeSensitiveAttributes(true);
			RequestExecutor executor = new RequestExecutor(client);

			StringBuilder buff = new StringBuilder();

			buff.Append("grant_type=password&username=" + StringUtil2.gD(userName) + "&password=" + StringUtil2.gD(password) + (StringUtil2.ge(scope) ? "" : "&scope=" + StringUtil2.gD(scope)));
			if (useBasicAuth) {
				client.SetAuthentication("Basic " + StringUtil2.oI(clientId + ":" + clientSecret));
			} else {
				if (!StringUtil2.ge(clientId)) {
					buff.Append("&client_id=").Append(StringUtil2.gD(clientId));
				}
				if (!StringUtil2.ge(clientSecret)) {
					buff.Append("&client_secret=").Append(StringUtil2.gD(clientSecret));
				}
			}

			ItemEnumerator keys = extraParameters.GetKeyReader();
			while (keys.lA()) {
				string name = (string) keys.lV();
				buff.Append("&" + name + "=" + StringUtil2.gD((string) extraParameters.GetValue(name)));
			}

			executor.SetUrl(buff.ToString());
			client.SetContentType("application/x-www-form-urlencoded");

			try {
				SendRequest(url, client, executor);
			} finally {
				this.responseContentType = executor.GetContentType();
				executor.Reset();
			}
		}

		public void SetRequestBody(string value) {
			requestBody = value;
		}

		public void SetContentType(string value) {
			contentType = value;
		}

		public void SetIncludeClientCredentials(bool value) {
			includeClientCredentials = value;
		}

		public void SetAssertionParameter(string value) {
			assertionParameter = value;
		}

		public void SetUseRedirectUri(bool value) {
			useRedirectUri = value;
		}

		/// <summary>
		/// Returns the given connection, or a new one built from the settings.
		/// </summary>
		private static ConnectionSettings3 GetConnection(DataRow2 settings, ConnectionSettings3 client) {
			if (client != null) {
				return client;
			}
			if (settings == null) {
				return null;
			}
			// Connections built here are given a default pool key when none is set, so they share
			// a pool.
			if (settings.Ux("connectionpoolkey") <= 0) {
				settings.pU("connectionpoolkey", "OAuthOputils");
			}
			return new ConnectionSettings3(settings);
		}

		/// <summary>
		/// Encodes a value according to the OAuth version.
		/// </summary>
		private static string Encode(string value, int version) {
			// OAuth 1.0 and 2.0 go through different encoding helpers. Base strings and the sent
			// values must use the same one, or signatures fail.
			if (version == OAUTH_VERSION_10) {
				return StringUtil2.gB(value);
			}
			return StringUtil2.gD(value);
		}
	}
}

/*
 * Resolves AWS credentials for a request item from connection properties and an optional shared
 * credentials profile, and separately carries out INSERT, UPDATE and DELETE statements against
 * delimited files. ConfigureAuthentication picks one path by auth scheme: instance or web-identity
 * roles, SAML single sign-on, Cognito, or static keys. The fetching paths and AssumeRoleAndStore
 * cache temporary keys in the connection properties _accesskey, _secretkey, _sessiontoken and
 * _expires, and later calls reuse them until NeedsRefresh reports them close to expiry. On the
 * write side, Exec parses or reuses a statement, resolves column metadata, prepares a
 * DelimitedFileProcessor, loads the affected rows and dispatches to insert, update or delete, then
 * closes the writer and reports the rows.
 */
using System;
using System.IO;
using EvdeFen.Sql;
using MelmeTro;
namespace OAuthClient {
	/// <summary>
	/// Static helpers only; all shared state lives on the IConnection as underscore-prefixed
	/// properties, plus one process-wide lock.
	/// </summary>
	internal class  AwsCredentialResolver  {
		/// <summary>
		/// Settings copied under their own names, with the profile value preferred over the
		/// connection property of the same name.
		/// </summary>
		private static string[] ProfileAttributes = new string[] {"MfaSerialNumber", "MfaToken", "TemporaryTokenDuration", "AwsExternalId", "PageSize", "Timeout", "Location", "hidingrequest", "hidingresponse"};
		/// <summary>
		/// Settings first looked up on the connection with an "AWS" prefix (AWSAccessKey into
		/// AccessKey, and so on), then retried under the bare name from profile or connection
		/// depending on the Tk test of what was copied.
		/// </summary>
		private static string[] PrefixedAttributes = new string[] {"AccessKey", "SecretKey", "Region", "RoleARN", "PrincipalARN", "UseVirtualHosting", "AWSWebIdentityToken"};
		/// <summary>
		/// Guards the double-checked refresh in FetchInstanceCredentials and
		/// FetchCognitoCredentials; being static, it is shared by every connection in the process.
		/// </summary>
		private static object CredentialsLock = new object();
		/// <summary>
		/// Connection-wide attributes are applied first, so ConfigureAuthentication sees them on
		/// the item and can overwrite any of the same name.
		/// </summary>
		public static void  ResolveCredentials(MIRORELItem  item, IConnection  connection) {
			ProviderUtilities.ApplyConnectionAttributes(item, connection);
			ConfigureAuthentication(item, connection);
		}
		/// <summary>
		/// Settings are copied first, then one branch of the scheme chain runs, and finally the
		/// cached connection keys replace AccessKey, SecretKey and SecurityToken unless
		/// UseOriginalCredentials is true.
		/// </summary>
		public static void  ConfigureAuthentication(MIRORELItem  item, IConnection  connection) {
			string authScheme = connection.GetConnectionProperty("authscheme");
			// Null when no credentials file applies; every later lookup accepts a null profile and
			// falls back to the connection. Throws if the file lacks the named profile.
			ProfileConfigReader.Profile profile = LoadCredentialsProfile(connection);
			// The AWS-prefixed connection property is tried with no profile; the bare-name lookup
			// that follows only runs when the Tk test holds for the attribute just written.
			foreach (var name in PrefixedAttributes) {
				CopySetting(connection, null, item, "AWS" + name, name);
				if (StringUtil2.Tk(item.GetAttr(name))) {
					CopySetting(connection, profile, item, name, name);
				}
			}
			foreach (var name in ProfileAttributes) {
				CopySetting(connection, profile, item, name);
			}
			// Copied straight from the connection without CopySetting, so the profile is never
			// consulted for the role session name.
			if (!StringUtil2.Tk(connection.GetConnectionProperty("_role_session_name"))) {
				item.SetAttr("_role_session_name", connection.GetConnectionProperty("_role_session_name"));
			}
			StringUtil2.t(item, new string[] {}, new string[] {}, new string[] {"/json/__type"}, new string[] {"ExpiredTokenException"}, "CONTAINS");
			// The SAML branch below is chosen from this result; the other branches use the raw
			// authscheme string.
			AuthSchemeKind scheme = SsoHelper.GetSsoScheme(connection);
			// When true, the final override from cached connection keys is skipped and the role
			// branch fetches even if a session token is already cached.
			bool useOriginal = StringUtil2.kd(item.GetAttr("UseOriginalCredentials"), false);
			// Either the authscheme test against "AwsEC2Roles" or a UseEC2Roles setting (profile
			// first, then connection) selects the instance-role path; web identity is selected by
			// scheme only.
			bool useEc2Roles = StringUtil2.kC(authScheme, "AwsEC2Roles") || GetBoolSetting(connection, profile, "UseEC2Roles", false);
			bool useWebIdentity = StringUtil2.kC(authScheme, "AwsWebIdentity");
			if (useEc2Roles | useWebIdentity) {
				// A fetch starts only when hasSessionToken is false or UseOriginalCredentials is
				// set; otherwise the cached keys reach the item through the override at the end of
				// the method.
				bool hasSessionToken = !StringUtil2.Tk(connection.GetConnectionProperty("_sessiontoken"));
				if (useOriginal || !hasSessionToken) {
					// Set on the item for both the instance-role and the web-identity provider.
					item.SetAttr("Ec2Credentials", "true");
					CredentialRequestBase provider;
					if (useEc2Roles) {
						provider = new InstanceMetadataCredentials();
					}
					else {
						provider = new AssumeRoleWithWebIdentityProvider();
					}
					// The provider object is created every time, but keys are only requested when
					// NeedsRefresh reports the cache stale.
					FetchInstanceCredentials(connection, item, provider);
				}
			}
			else if (scheme == AuthSchemeKind.Okta || scheme == AuthSchemeKind.Adfs || scheme == AuthSchemeKind.AzureAD || scheme == AuthSchemeKind.PingFederate) {
				if (!StringUtil2.Tk(GetSetting(connection, profile, "TemporaryTokenDuration"))) {
					item.SetAttr("Duration", GetSetting(connection, profile, "TemporaryTokenDuration"));
				}
				item.SetAttr("TemporaryCredentials", "true");
				FetchSamlCredentials(connection, item);
			}
			else if (StringUtil2.kC(authScheme, "AwsCognitoBasic") || StringUtil2.kC(authScheme, "AwsCognitoSrp")) {
				FetchCognitoCredentials(connection);
			}
			else {
				// Static keys: user and password act as fallbacks for AccessKey and SecretKey. The
				// connection exception is thrown when the Tk test holds for both the item
				// attribute and its fallback property.
				if (StringUtil2.Tk(item.GetAttr("AccessKey")) && !StringUtil2.Tk(connection.GetConnectionProperty("user"))) {
					item.SetAttr("AccessKey", connection.GetConnectionProperty("user"));
				}
				else if (StringUtil2.Tk(item.GetAttr("AccessKey"))) {
					throw LocalizedMessages.CreateException("Connection Exception", "An Access Key must be specified.");
				}
				if (StringUtil2.Tk(item.GetAttr("SecretKey")) && !StringUtil2.Tk(connection.GetConnectionProperty("password"))) {
					item.SetAttr("SecretKey", connection.GetConnectionProperty("password"));
				}
				else if (StringUtil2.Tk(item.GetAttr("SecretKey"))) {
					throw LocalizedMessages.CreateException("Connection Exception", "A Secret Key must be specified.");
				}
				// Either token source marks the item as using temporary credentials; SecurityToken
				// from profile or connection is checked before AwsSessionToken.
				if (!StringUtil2.Tk(GetSetting(connection, profile, "SecurityToken"))) {
					item.SetAttr("SecurityToken", GetSetting(connection, profile, "SecurityToken"));
					item.SetAttr("TemporaryCredentials", "true");
				}
				else if (!StringUtil2.Tk(connection.GetConnectionProperty("AwsSessionToken"))) {
					item.SetAttr("SecurityToken", GetSetting(connection, profile, "AwsSessionToken"));
					item.SetAttr("TemporaryCredentials", "true");
				}
				// MfaSerialNumber is stored as MfaSerial and TemporaryTokenDuration as Duration,
				// names differing from the settings read.
				if (!StringUtil2.Tk(GetSetting(connection, profile, "MfaSerialNumber"))) {
					item.SetAttr("MfaSerial", GetSetting(connection, profile, "MfaSerialNumber"));
				}
				if (!StringUtil2.Tk(GetSetting(connection, profile, "MfaToken"))) {
					item.SetAttr("MfaToken", GetSetting(connection, profile, "MfaToken"));
				}
				if (!StringUtil2.Tk(GetSetting(connection, profile, "TemporaryTokenDuration"))) {
					item.SetAttr("Duration", GetSetting(connection, profile, "TemporaryTokenDuration"));
				}
			}
			// Taken from the connection only, whichever scheme branch ran.
			if (!StringUtil2.Tk(connection.GetConnectionProperty("ServerSideEncryption"))) {
				item.SetAttr("ServerSideEncryption", connection.GetConnectionProperty("ServerSideEncryption"));
			}
			// Cached keys written by the fetch helpers or AssumeRoleAndStore replace whatever the
			// branches set, so a refreshed session reaches every later item on this connection.
			if (!useOriginal) {
				if (!StringUtil2.Tk(connection.GetConnectionProperty("_accesskey"))) {
					item.SetAttr("AccessKey", connection.GetConnectionProperty("_accesskey"));
				}
				if (!StringUtil2.Tk(connection.GetConnectionProperty("_secretkey"))) {
					item.SetAttr("SecretKey", connection.GetConnectionProperty("_secretkey"));
				}
				if (!StringUtil2.Tk(connection.GetConnectionProperty("_sessiontoken"))) {
					item.SetAttr("SecurityToken", connection.GetConnectionProperty("_sessiontoken"));
				}
			}
		}
		/// <summary>
		/// Returns the profile from the credentials file, or null when no path results. A default
		/// path is derived only when the AWSCredentialsFile property passes the Tk test and the
		/// auth scheme is AWSCredentialsFile.
		/// </summary>
		public static ProfileConfigReader.Profile LoadCredentialsProfile(IConnection connection) {
			string path = connection.GetConnectionProperty("AWSCredentialsFile");
			string authScheme = connection.GetConnectionProperty("authscheme");
			if (StringUtil2.Tk(path) && StringUtil2.kC(authScheme, "AWSCredentialsFile")) {
				path = System.IO.Directory.GetParent(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)).FullName;
				if (Environment.OSVersion.Version.Major >= 6) {
					path = Directory.GetParent(path).ToString();
				}
				if (!StringUtil2.Tk(path)) {
					// The separator is chosen from the path itself: any forward slash means "/"
					// style, otherwise backslash.
					if (path.IndexOf(@"/") > -1) {
						path += (path.EndsWith("/") ? "" : "/") + ".aws/credentials";
					}
					else {
						path += (path.EndsWith(@"\") ? "" : @"\") + ".aws\\credentials";
					}
				}
			}
			if (!StringUtil2.Tk(path)) {
				// Profile name comes from AWSCredentialsFileProfile, with "default" given to kq as
				// the alternative.
				string profileName = StringUtil2.kq(connection.GetConnectionProperty("AWSCredentialsFileProfile"), "default");
				ProfileConfigReader reader = new ProfileConfigReader(path);
				// A missing profile is an error rather than null; ShouldAssumeRole, which can
				// proceed without one, catches MIRORELException.
				if (reader.GetProfiles().ContainsKey(profileName)) {
					return reader.GetProfiles().N(profileName);
				}
				else {
					throw new MIRORELException("AmazonadoUtilsV2", "Couldn't find any configurations for profile [" + profileName + "]."
					);
				}
			}
			return null;
		}
		/// <summary>
		/// Unlike CopySetting, which applies the Tk test, this checks only for null, so any
		/// non-null profile value wins over the connection property.
		/// </summary>
		static string GetSetting(IConnection connection, ProfileConfigReader.Profile profile, string name) {
			if (profile != null && profile.GetValue(name) != null) {
				return profile.GetValue(name);
			}
			return connection.GetConnectionProperty(name);
		}
		/// <summary>
		/// Same precedence for booleans: the profile string goes through kd and the connection
		/// through bm, each with defaultValue.
		/// </summary>
		static bool GetBoolSetting(IConnection connection, ProfileConfigReader.Profile profile, string name, bool defaultValue) {
			if (profile != null && profile.GetValue(name) != null) {
				return StringUtil2.kd(profile.GetValue(name), defaultValue);
			}
			return connection.bm(name, defaultValue);
		}
		private static void CopySetting(EvdeFen.Sql.IDataConnection connection, ProfileConfigReader.Profile profile, MIRORELItem item, string name) {
			CopySetting(connection, profile, item, name, name);
		}
		/// <summary>
		/// Leaves target untouched when neither source yields a value, so a value written by the
		/// earlier AWS-prefixed lookup survives the bare-name retry.
		/// </summary>
		private static void CopySetting(EvdeFen.Sql.IDataConnection connection, ProfileConfigReader.Profile profile, MIRORELItem item, string name, string target) {
			if (profile != null && !StringUtil2.Tk(profile.GetValue(name))) {
				item.SetAttr(target, profile.GetValue(name));
				return;
			}
			if (!StringUtil2.Tk(connection.GetConnectionProperty(name))) {
				item.SetAttr(target, connection.GetConnectionProperty(name));
			}
		}
		/// <summary>
		/// Double-checked locking: the outer NeedsRefresh avoids the lock while keys are fresh, the
		/// inner one stops a thread that waited on the lock from fetching again after another
		/// thread refreshed.
		/// </summary>
		private static void FetchInstanceCredentials(IConnection connection, MIRORELItem item, CredentialRequestBase provider) {
			if (NeedsRefresh(connection)) {
				lock (CredentialsLock) {
					if (NeedsRefresh(connection)) {
						// Keep-alive is forced to false for the provider request and restored
						// afterwards, only if the saved value passes the !Tk test.
						string keepAlive = item.GetAttr("usehttpkeepalive");
						item.SetAttr("usehttpkeepalive", "false");
						provider.ExecuteRequest(connection, item);
						if (!StringUtil2.Tk(keepAlive)) {
							item.SetAttr("usehttpkeepalive", keepAlive);
						}
						// A session token counts as success; all four values, including the expiry
						// read by NeedsRefresh, are cached on the connection.
						if (!StringUtil2.Tk(provider.GetSessionToken())) {
							connection.SetConnectionProperty("_accesskey", provider.GetAccessKeyId());
							connection.SetConnectionProperty("_secretkey", provider.GetSecretAccessKey());
							connection.SetConnectionProperty("_sessiontoken", provider.GetSessionToken());
							connection.SetConnectionProperty("_expires", provider.GetExpiration());
						}
						else {
							throw LocalizedMessages.CreateException("500", LocalizedMessages.FormatMessage(@"Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));
						}
					}
				}
			}
			// Runs whether or not a refresh happened, so the item receives whatever keys are
			// cached on the connection.
			item.SetAttr("AccessKey", connection.GetConnectionProperty("_accesskey"));
			item.SetAttr("SecretKey", connection.GetConnectionProperty("_secretkey"));
			item.SetAttr("SecurityToken", connection.GetConnectionProperty("_sessiontoken"));
		}
		/// <summary>
		/// Decides whether AssumeRoleAndStore should run. Okta/ADFS schemes and any SSO scheme
		/// other than AWSRootKeys return false; otherwise the role and MFA settings decide.
		/// </summary>
		public static bool ShouldAssumeRole(IConnection connection) {
			string authScheme = StringUtil2.kq(connection.GetConnectionProperty("authscheme"), "").ToLower();
			// The scheme is lowercased first so it can be tested against the lowercase names
			// "awsokta" and "awsadfs".
			if (StringUtil2.ET(new string[]{"awsokta", "awsadfs"}, authScheme, true)) {
				return false;
			}
			// A MIRORELException while classifying the scheme is ignored, and evaluation continues
			// as on the AWSRootKeys path.
			try {
				if (SsoHelper.GetSsoScheme(connection) != AuthSchemeKind.AWSRootKeys) {
					return false;
				}
			}
			catch (MIRORELException) {
				;
			}
			ProfileConfigReader.Profile profile = null;
			// Profile errors are swallowed as well; profile stays null and GetSetting falls back
			// to the connection.
			try {
				profile = LoadCredentialsProfile(connection);
			}
			catch (MIRORELException) {
				;
			}
			// AWSRoleARN (profile first) is given to kq with RoleARN as the alternative, and the
			// !Tk test of the result decides hasRole.
			bool hasRole = !StringUtil2.Tk(StringUtil2.kq(GetSetting(connection, profile, "AWSRoleARN"), connection.GetConnectionProperty("RoleARN")));
			if (hasRole) {
				// With a role, the awsrootkeys scheme, or AwsWebIdentity with a token supplied,
				// returns false; without a role, a TemporaryCredentials scheme returns false.
				if (StringUtil2.kC("awsrootkeys", authScheme) || (StringUtil2.kC("AwsWebIdentity", authScheme) && !StringUtil2.Tk(connection.GetConnectionProperty("AWSWebIdentityToken")))) {
					return false;
				}
			}
			else if (StringUtil2.kC("TemporaryCredentials", authScheme)) {
				return false;
			}
			// Both MFA properties set forces true even without a role, in which case
			// AssumeRoleAndStore uses GetSessionTokenProvider. Example: no role, scheme not
			// TemporaryCredentials, both MFA values set gives true; drop MfaToken and the result
			// is hasRole, false.
			if (!StringUtil2.Tk(connection.GetConnectionProperty("MfaSerialNumber")) && !StringUtil2.Tk(connection.GetConnectionProperty("MfaToken"))) {
				return true;
			}
			return hasRole;
		}
		/// <summary>
		/// Works on a copy of the item so the caller's item keeps its attributes. Picks AssumeRole
		/// or GetSessionToken, caches the four results on the connection and pushes one output row
		/// with the packed token and remaining lifetime.
		/// </summary>
		public static void AssumeRoleAndStore(MIRORELContext context, IConnection connection, MIRORELItem item) {
			MIRORELItem request = context.CreateItem();
			StringUtil2.Ji(item, request, false);
			// Item role attributes take precedence over connection ones; within each, RoleARN is
			// given to kq before AWSRoleARN.
			string itemRole = StringUtil2.kq(request.GetAttr("RoleARN"), request.GetAttr("AWSRoleARN"));
			string connectionRole = StringUtil2.kq(connection.GetConnectionProperty("RoleARN"), connection.GetConnectionProperty("AWSRoleARN"));
			// Only a non-null override is normalized, with an empty scheme argument; an override
			// whose parsed Scheme() passes the !Tk test is kept as is.
			string endpoint = StringUtil2.kq(connection.GetConnectionProperty("STSEndpointOverride"), null);
			if (endpoint != null) {
				endpoint = NormalizeEndpoint(endpoint, "");
			}
			string roleArn = StringUtil2.kq(itemRole, connectionRole);
			request.SetAttr("RoleARN", roleArn);
			request.SetAttr("TemporaryCredentials", "true");
			request.SetAttr("STSEndpointOverride", endpoint);
			CredentialRequestBase provider;
			if (!StringUtil2.Tk(roleArn)) {
				provider = new AssumeRoleProvider();
			}
			else {
				provider = new GetSessionTokenProvider();
			}
			// Results are read afterwards through the provider's getters.
			provider.ExecuteRequest(connection, request);
			string accessKey = provider.GetAccessKeyId();
			string secretKey = provider.GetSecretAccessKey();
			string sessionToken = provider.GetSessionToken();
			string expires = provider.GetExpiration();
			if (StringUtil2.Tk(accessKey) && StringUtil2.Tk(secretKey) && StringUtil2.Tk(sessionToken) && StringUtil2.Tk(expires)) {
				throw LocalizedMessages.CreateException("500", "Unable to retrieve temporary credentials with Role: [{0}].", roleArn);
			}
			// These are the same properties ConfigureAuthentication copies into items, so later
			// requests on this connection use the new session.
			connection.SetConnectionProperty("_accesskey", accessKey);
			connection.SetConnectionProperty("_secretkey", secretKey);
			connection.SetConnectionProperty("_sessiontoken", sessionToken);
			connection.SetConnectionProperty("_expires", expires);
			// Remaining lifetime is the difference of the two Em() values written as text; its
			// unit is whatever Em() yields.
			if (!StringUtil2.Tk(expires)) {
				var expiresAt = DateParser.u(expires, "").Em();
				var now = DateParser.E().Em();
				context.GetOutputItem().SetAttr("credentialsexpiresin", (expiresAt - now).ToString());
			}
			// The template names its four fields exactly like the cached connection properties, in
			// the order access key, secret key, session token, expiry.
			context.GetOutputItem().SetAttr("credentialstoken", StringUtil2.ut("_accesskey={0};_secretkey={1};_sessiontoken={2};_expires={3}", new string[] {
						accessKey,
						secretKey,
						sessionToken,
						expires,
					})
			);
			// One output row per call.
			context.PushItem();
		}
		/// <summary>
		/// Adds a scheme only to endpoints parsed without one, choosing whether to insert "://"
		/// from the EA test on the scheme; a UriFormatException is rethrown as ErrorCodeException.
		/// </summary>
		static string NormalizeEndpoint(string endpoint, string scheme) {
			try {
				UriInfo uri = new UriInfo(endpoint);
				if (!StringUtil2.Tk(uri.Scheme())) {
					return endpoint;
				}
				if (!StringUtil2.EA(scheme, "://", false)) {
					return new UriInfo($"{scheme}://{endpoint}").ToFullUrl();
				}
				return new UriInfo($"{scheme}{endpoint}").ToFullUrl();
			}
			catch (UriFormatException ex) {
				throw new ErrorCodeException(StringUtil2.wZ(ex));
			}
		}
		/// <summary>
		/// Obtains an assertion from the configured identity provider, fills the role and principal
		/// ARNs from it when needed, exchanges it for temporary keys and caches them; the cached
		/// keys are then copied into the item.
		/// </summary>
		static void FetchSamlCredentials(IConnection connection, MIRORELItem item) {
			if (NeedsRefresh(connection)) {
				SsoHelper.ApplySsoProperties(connection, item);
				AuthSchemeKind scheme = SsoHelper.GetSsoScheme(connection);
				string assertion = null;
				if (scheme == AuthSchemeKind.Okta) {
					assertion = new OktaAuthenticator(connection).GetAuthorizationValue(null);
				}
				else if (scheme == AuthSchemeKind.Adfs) {
					assertion = new AdfsAuthenticator(connection, "urn:amazon:webservices").GetAuthorizationValue(null);
				}
				else if (scheme == AuthSchemeKind.AzureAD) {
					// For Azure AD the OAuth flow leaves a token on the item, and that token
					// (Token, with OAuthAccessToken as alternative) serves as the assertion.
					OAuthAttributes.ApplyOAuthV2WithDefaultCallback(connection, item, null, null);
					assertion = StringUtil2.kq(item.GetAttr("Token"), item.GetAttr("OAuthAccessToken"));
				}
				else if (scheme == AuthSchemeKind.PingFederate) {
					assertion = new PingFederateAuthenticator(connection, connection.GetConnectionProperty("SSOExchangeUrl")).GetAuthorizationValue(null);
				}
				if (!StringUtil2.Tk(assertion)) {
					item.SetAttr("SamlAssertion", assertion);
					CredentialRequestBase provider;
					// If either ARN attribute passes the Tk test, both are taken from the
					// assertion. Only when roles.H() is 1 is the first pair used; any other value
					// throws with the several-pairs message.
					if (StringUtil2.Tk(item.GetAttr("RoleARN")) || StringUtil2.Tk(item.GetAttr("PrincipalARN"))) {
						if (connection.GetLogger() != null) {
							connection.GetLogger().Log(5, LogCategory.Unspecified, "The AWSPrincipalARN or AWSRoleARN connection property is empty. Trying to extract them from the SAML response.");
						}
						ItemQueue<string[]> roles = ExtractRoleArns(StringUtil2.Es(assertion));
						if (roles.H() == 1) {
							item.SetAttr("RoleARN", roles.P(0)[0]);
							item.SetAttr("PrincipalARN", roles.P(0)[1]);
						}
						else {
							if (connection.GetLogger() != null) {
								connection.GetLogger().Log(5, LogCategory.Unspecified, "Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually.");
							}
							throw new MIRORELException("AmazonAdoUtilsV2", "Found more than one RoleARN/PrincipalARN pair in the SAML response. Please set AWSPrincipalARN and AWSRoleARN manually."
							);
						}
					}
					// UseLakeFormation swaps the exchange provider; both receive the same item,
					// including SamlAssertion and the ARNs.
					if (connection.bm("UseLakeFormation", false)) {
						provider = new LakeFormationCredentials();
					}
					else {
						provider = new AssumeRoleWithSamlProvider();
					}
					provider.ExecuteRequest(connection, item);
					if (!StringUtil2.Tk(provider.GetSessionToken())) {
						connection.SetConnectionProperty("_accesskey", provider.GetAccessKeyId());
						connection.SetConnectionProperty("_secretkey", provider.GetSecretAccessKey());
						connection.SetConnectionProperty("_sessiontoken", provider.GetSessionToken());
						connection.SetConnectionProperty("_expires", provider.GetExpiration());
					}
					else {
						throw LocalizedMessages.CreateException("500", LocalizedMessages.FormatMessage("Unable to retrieve temporary credentials with Role: [{0}]."), item.GetAttr("RoleARN"));
					}
				}
				else {
					// An assertion that passes the Tk test is an error naming the identity
					// provider.
					throw LocalizedMessages.CreateException("500", LocalizedMessages.FormatMessage("Unable to retrieve the SAML response from the {0} identity provider."), SsoHelper.GetSchemeName(scheme));
				}
			}
			item.SetAttr("AccessKey", connection.GetConnectionProperty("_accesskey"));
			item.SetAttr("SecretKey", connection.GetConnectionProperty("_secretkey"));
			item.SetAttr("SecurityToken", connection.GetConnectionProperty("_sessiontoken"));
		}
		/// <summary>
		/// Expiry is read with the pattern yyyy-MM-dd'T'HH:mm:ssZ; the Cognito path calls
		/// IsExpiring with "UNIX" instead.
		/// </summary>
		public static bool NeedsRefresh(IConnection connection) {
			return IsExpiring(connection, "yyyy-MM-dd'T'HH:mm:ssZ");
		}
		/// <summary>
		/// True when _expires passes the Tk test; otherwise true when expiresAt minus now is below
		/// 120. Example: 1000 minus 900 is 100, so a refresh is due; 1000 minus 700 is 300, so it
		/// is not.
		/// </summary>
		static bool IsExpiring(IConnection connection, string format) {
			if (StringUtil2.Tk(connection.GetConnectionProperty("_expires"))) {
				return true;
			}
			var expiresAt = DateParser.u(connection.GetConnectionProperty("_expires"), format).Em();
			var now = DateParser.E().Em();
			return (expiresAt - now) < 120;
		}
		/// <summary>
		/// Returns the role/provider pairs from the SAML Role attribute, each ordered role ARN
		/// first, provider ARN second.
		/// </summary>
		static ItemQueue<string[]> ExtractRoleArns(string response) {
			var roles = new ItemQueue<string[]>();
			var parser = new StreamClient((IParserHost)null);
			parser.Append(response);
			// Both protocol prefixes are accepted; the first root present is used and none present
			// throws.
			string[] roots = new[]{"/samlp:Response", "/saml2p:Response"};
			string root = null;
			foreach (var candidate in roots) {
				if (parser.Contains(candidate)) {
					root = candidate;
					break;
				}
			}
			if (StringUtil2.Tk(root)) {
				throw new MIRORELException("AmazonAdoUtilsV2", "Getting Arn is failed. The XPath is not found."
				);
			}
			parser.SetTitle(root + "/Assertion/AttributeStatement");
			int statementCount = parser.GetAttributeCount();
			bool found = false;
			int index;
			// Statements are addressed 1-based in the path. index keeps the position of the
			// statement holding the Role attribute after the loops end.
			for (index = 0; index < statementCount; index++) {
				parser.SetTitle(root + "/Assertion/AttributeStatement/[" + (index + 1) + "]");
				for (int i = 0, count = parser.GetHeaderCount(); i < count; i++) {
					if (StringUtil2.kC("Name", parser.GetHeaderName(i)) && StringUtil2.kC("https://aws.amazon.com/SAML/Attributes/Role", parser.GetHeaderData(i))) {
						found = true;
						break;
					}
				}
				if (found) {
					break;
				}
			}
			if (!found) {
				throw new MIRORELException("AmazonAdoUtilsV2", "Getting Arn failed. The Arn Attribute was not found."
				);
			}
			// Each child of that statement holds one comma-separated pair.
			parser.SetTitle(root + "/Assertion/AttributeStatement/[" + (index + 1) + "]");
			int valueCount = parser.GetAttributeCount();
			for (int j = 0; j < valueCount; j++) {
				parser.SetTitle(root + "/Assertion/AttributeStatement/[" + (index + 1) + "]" + "/[" + (j + 1) + "]"
				);
				string value = parser.GetHint();
				string[] parts = StringUtil2.LN(value, ",");
				// A value that does not give exactly two parts throws; a two-part value lacking
				// the :role and :saml-provider markers is skipped, not rejected.
				if ((parts == null) || (parts.Length != 2)) {
					throw new MIRORELException("AmazonAdoUtilsV2", "Getting Arn failed. The Arn format is incorrect. arns:" + value);
				}
				string[] pair = null;
				if (parts[0].Contains(":role") && parts[1].Contains(":saml-provider")) {
					pair = parts;
				}
				else if (parts[1].Contains(":role") && parts[0].Contains(":saml-provider")) {
					pair = new string[]{parts[1], parts[0]};
				}
				if (pair != null) {
					roles.Add(pair);
				}
			}
			return roles;
		}
		/// <summary>
		/// Same double-checked pattern as FetchInstanceCredentials, with expiry read in "UNIX"
		/// format; nothing is written to an item here.
		/// </summary>
		static void FetchCognitoCredentials(IConnection connection) {
			if (IsExpiring(connection, "UNIX")) {
				lock (CredentialsLock) {
					if (IsExpiring(connection, "UNIX")) {
						CognitoAuthenticator authenticator = new CognitoAuthenticator(connection);
						authenticator.GetCredentials();
						if (!StringUtil2.Tk(authenticator.GetSessionToken())) {
							connection.SetConnectionProperty("_accesskey", authenticator.GetAccessKeyId());
							connection.SetConnectionProperty("_secretkey", authenticator.GetSecretKey());
							connection.SetConnectionProperty("_sessiontoken", authenticator.GetSessionToken());
							connection.SetConnectionProperty("_expires", authenticator.GetExpiration());
						}
						else {
							throw LocalizedMessages.CreateException("500", LocalizedMessages.FormatMessage(@"Unable to retrieve the temporary AWS credentials from AWS Cognito."));
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Runs one INSERT, UPDATE or DELETE against a delimited file. rows holds the records to insert
	/// or whose key values identify targets, keyColumn the key used for them, and headerNames a
	/// cache rebuilt when columnsChanged is set.
	/// </summary>
	internal class  SqlWriteOperation : MIRORELOperation {
		protected internal SqlParser Parser;
		private MIRORELItem[] rows;
		private string tableName;
		private DelimitedFileProcessor writer;
		private IConnection connection;
		private string keyColumn;
		private ColumnInfo[] columns;
		private ItemList<string> headerNames;
		private int[] keyIndexes;
		private bool hideRowNumber;
		private bool columnsChanged;
		/// <summary>
		/// Fallback handed to kW when the PartSize input is read.
		/// </summary>
		private int partSize = -1;
		/// <summary>
		/// Order matters: columns are resolved before PrepareWrite because LoadKeyRows passes them
		/// to FetchMatchingRows, and PrepareWrite sets tableName and rows before the dispatch uses
		/// them.
		/// </summary>
		public void Exec(MIRORELContext context) {
			connection = ((IConnection)(context.GetObject("connection")));
			connection.D(OperationKinds.DiskIoKeyword, "CSVWrite");
			writer = new DelimitedFileProcessor();
			// keyIndexes is only set through SetKeyIndexes, which has to be called before Exec for
			// it to reach the writer.
			writer.SetFixedLengths(keyIndexes);
			partSize = StringUtil2.kW(context.GetInput("PartSize"), partSize);
			hideRowNumber = StringUtil2.kd(context.GetInput("HideRowNumber"), false);
			bool hasHeader = StringUtil2.kd(context.GetInput("HDR"), false);
			object queryObject = context.GetObject("query");
			SqlStatement statement;
			// A pre-parsed SqlParser stored under "query" is reused; otherwise the query input
			// text is parsed.
			if (queryObject != null) {
				Parser = (SqlParser) queryObject;
			}
			else {
				string query = context.GetInput("query");
				Parser = SqlParser.Parse(query);
			}
			statement = Parser.GetStatement();
			ResolveColumns(context, hasHeader, statement);
			var input = context.CreateItem();
			StringUtil2.Ji(context.GetInputItem(), input, false);
			// The writer's copy gets true as kd's default for HDR, unlike the hasHeader flag used
			// for column resolution, whose default is false.
			input.SetAttr("HDR", StringUtil2.kd(input.GetAttr("HDR"), true) + "");
			// Non-INSERT statements get a temporary source file named after the table when
			// InputStreamURI passes the Tk test; every statement gets a temporary output file,
			// suffixed _target for non-INSERTs.
			if (Parser.GetStatementType() != StatementType.INSERT) {
				if (StringUtil2.Tk(input.GetAttr("InputStreamURI"))) {
					input.SetAttr("InputStreamURI", ProviderUtilities.CreateTempFilePath(statement.GetTableName()));
				}
			}
			if (Parser.GetStatementType() == StatementType.INSERT) {
				if (StringUtil2.Tk(input.GetAttr("OutputStreamURI"))) {
					input.SetAttr("OutputStreamURI", ProviderUtilities.CreateTempFilePath(statement.GetTableName()));
				}
			}
			else if (StringUtil2.Tk(input.GetAttr("OutputStreamURI"))) {
				input.SetAttr("OutputStreamURI", ProviderUtilities.CreateTempFilePath(statement.GetTableName() + "_target"));
			}
			PrepareWrite(context, input);
				// Only IOException is wrapped; other exceptions pass through, and the finally
				// block still closes the writer and reports rows.
				try
			{
				if (statement is SqlInsertStatement) {
					InsertRows();
				}
				else if (statement is SqlUpdateStatement) {
					UpdateRows();
				}
				else if (statement is SqlDeleteStatement) {
					DeleteRows();
				}
				else {
					throw new MIRORELException("300", "Support for `" + ProviderUtilities.StatementTypeName(Parser.GetStatementType()) + "` is unavailable.");
				}
				// Output depends on the Tk test of tableName: @affectedrows 1 when it holds,
				// otherwise ReportResults writes the rows, since it returns early in exactly the
				// first case.
				if (StringUtil2.Tk(tableName)) {
					context.GetOutputItem().SetAttr("@affectedrows", string.Concat(1));
					context.PushItem();
				}
			}
			catch (IOException ex) {
				throw new MIRORELException("300", "An Input/Output exception has happened : " + StringUtil2.wZ(ex));
			}
				finally
			{
				writer.Close();
				ReportResults(tableName, connection, rows, context);
			}
		}
		/// <summary>
		/// Builds metadata from each statement column's name, alias and evaluated data type, with a
		/// fixed size argument of 2000; any failure is wrapped in TimeParseException.
		/// </summary>
		public static ColumnInfo[] BuildColumnInfos(SqlCollection<SqlColumn> sqlColumns) {
			ColumnInfo[] infos = new ColumnInfo[sqlColumns.Size()];
			try {
				for (int i = 0; i < sqlColumns.Size(); i++) {
					SqlColumn column = sqlColumns.Get(i);
					int dataType = column.EvaluateValue().GetDataType();
					string name = column.GetColumnName();
					string alias = column.GetAlias();
					infos[i] = new ColumnInfo(name, alias, dataType, 2000);
				}
			}
			catch (System.Exception ex) {
				throw new TimeParseException(ex);
			}
			return infos;
		}
		/// <summary>
		/// Initializes the writer from the prepared input item, records tableName and loads the
		/// affected rows; any exception from loading becomes a 500 MIRORELException.
		/// </summary>
		public void PrepareWrite(MIRORELContext context, MIRORELItem item) {
			writer.Initialize(item);
			writer.SetContext(context);
			SqlStatement statement = Parser.GetStatement();
			tableName = ProviderUtilities.GetStatementTableName(statement);
			try {
				LoadKeyRows(context, statement);
			}
			catch (System.Exception) {
				throw new MIRORELException("500", "Could not get the Keys of the rows which will be modified.");
			}
		}
		/// <summary>
		/// Existing rows are fetched first. When none come back, one row is built from the WHERE
		/// comparison and the statement's column values; when rows exist, INSERT leaves keyColumn
		/// unset and other statements use the table's primary key.
		/// </summary>
		private void LoadKeyRows(MIRORELContext context, SqlStatement statement) {
			rows = FetchMatchingRows(context, connection, Parser, new ColumnInfoCollection(columns), tableName);
			if (rows.Length == 0) {
				SqlConditionNode criteria = statement.GetCriteria();
				// Without criteria only INSERT goes on to build a row from its values.
				if (criteria == null && Parser.GetStatementType() != StatementType.INSERT) {
					return;
				}
				MIRORELItem row = context.CreateItem();
				row.UseVectorItem(true);
				if (criteria != null) {
					// A criteria node that is not a SqlCriteria fails the cast, which PrepareWrite
					// turns into its 500 exception; a value on both sides leaves no column to key
					// on, so rows stays empty.
					SqlExpression right = ((SqlCriteria) criteria).GetRight();
					SqlExpression left = ((SqlCriteria) criteria).GetLeft();
					if ((right is SqlValueExpression && left is SqlValueExpression)) {
						return;
					}
					// Operands are swapped so the column sits on the left: WHERE 5 = Id and WHERE
					// Id = 5 both set keyColumn to Id and give the row Id "5".
					if ((right is SqlGeneralColumn)) {
						SqlExpression swap = right;
						right = left;
						left = swap;
					}
					string columnName = ((SqlGeneralColumn) left).GetColumnName();
					keyColumn = columnName;
					row.SetAttr(columnName, right.Evaluate().GetValueAsString(""));
				}
				SqlCollection<SqlColumn> statementColumns = statement.GetColumns();
				if (statementColumns != null && statementColumns.Size() > 0) {
					foreach (SqlColumn column in statementColumns) {
						if (column.GetValueExpr() != null) {
							row.SetAttr(column.GetColumnName(), column.GetValueExpr().Evaluate().GetValueAsString(""));
						}
					}
				}
				rows = new MIRORELItem[]{row};
			}
			else {
				if ((statement is SqlInsertStatement)) {
					return;
				}
				// The "table" input is used only for the error message.
				keyColumn = FindPrimaryKey(context.GetInput("table"));
			}
		}
		/// <summary>
		/// Reads the table through the source from connection.Tb() and copies each record's mapped
		/// columns into a vector item; the array is sized by GetFieldCount and filled while
		/// MoveNext succeeds.
		/// </summary>
		public static MIRORELItem[] FetchMatchingRows(MIRORELContext context, IConnection connection, SqlParser parser, ColumnInfoCollection columnInfos, string tableName) {
			var result = new MIRORELItem[0];
			RowSource source;
			try {
				source = connection.Tb().S(SqlTable.CreateBuilder(tableName).Build());
			}
			catch (System.Exception ex) {
				throw new TimeParseException(ErrorText.H(ex));
			}
			if (source.GetFieldCount() > 0) {
				ColumnMapping mapping = new ColumnMapping(source, parser, columnInfos, connection);
				result = new MIRORELItem[source.GetFieldCount()];
				for (int r = 0; (r < source.GetFieldCount()) && source.MoveNext(); r++) {
					var row = context.CreateItem();
					row.UseVectorItem(true);
					// Values are read by source column name but stored under the mapped column's
					// own name.
					for (int c = 0; c < mapping.SourceColumnNames.Length; c++) {
						string name = mapping.Columns[c].GetColumnName();
						string value = source.GetString(source.GetOrdinal(mapping.SourceColumnNames[c]));
						row.SetAttr(name, value);
					}
					result[r] = row;
				}
			}
			return result;
		}
		/// <summary>
		/// First column flagged as key wins; none flagged throws.
		/// </summary>
		string FindPrimaryKey(string table) {
			foreach (ColumnInfo column in columns) {
				if (column.GetIsKey()) {
					return column.GetColumnName();
				}
			}
			throw new MIRORELException("500", $"Could not find a Primary Key in table `{table}`.");
		}
		/// <summary>
		/// Exec only closes the writer, so files are committed by a separate call here; before
		/// Exec, writer is null and this returns.
		/// </summary>
		public void FlushWriter(MIRORELContext context) {
			if (writer == null) {
				return;
			}
			writer.CommitFiles();
		}
		/// <summary>
		/// Header and value lists both skip RowNumber under HideRowNumber, keeping them the same
		/// length and order.
		/// </summary>
		void InsertRows() {
			if (writer == null) {
				return;
			}
			ItemList<string> headers = GetHeaderNames();
			foreach (MIRORELItem row in rows) {
				writer.Insert(headers, this.GetRowValues(row));
			}
		}
		void DeleteRows() {
			if (writer == null) {
				return;
			}
			// Deletes by key values collected from rows in row order.
			writer.Delete(keyColumn, GetKeyValues());
		}
		void UpdateRows() {
			if (writer == null) {
				return;
			}
			// Updates by the same key values, each mapped to its changed columns.
			writer.Update(keyColumn, GetKeyValues(), BuildUpdateMap());
		}
		/// <summary>
		/// Cache key combines connection.yi() with the queryid input ("0" as kq's alternative).
		/// Once columns were built from the statement for this key, later calls keep using
		/// statement columns even with HDR set.
		/// </summary>
		void ResolveColumns(MIRORELContext context, bool hasHeader, SqlStatement statement) {
			string cacheKey = "ExtractColumnInfoListFromStatementColumns:" + connection.yi() + ":" + StringUtil2.kq(context.GetInput("queryid"), "0");
			var state = ProviderUtilities.GetConnectionState(context);
			bool fromStatement = StringUtil2.kd((string) ProviderUtilities.GetStoredValue(state, cacheKey), false);
			try {
				if (!fromStatement && hasHeader) {
					columns = ProviderUtilities.GetContextColumnSet(context, statement.GetTableName()).GetColumnArray();
				}
				else {
					columns = BuildColumnInfos(statement.GetColumns());
					ProviderUtilities.SetStoredValue(state, cacheKey, "true");
				}
			}
			catch (MIRORELException) {
				columns = BuildColumnInfos(statement.GetColumns());
				ProviderUtilities.SetStoredValue(state, cacheKey, "true");
			}
		}
		ItemList<string> GetKeyValues() {
			var values = new ItemList<string>(rows.Length);
			foreach (MIRORELItem row in rows) {
				values.Add(row.GetAttr(keyColumn));
			}
			return values;
		}
		/// <summary>
		/// Maps lowercased key value to lowercased column name and formatted value; columns whose
		/// attribute is null on a row are left out, so only assigned columns are updated.
		/// </summary>
		VariableDictionary<string, VariableDictionary<string, string>> BuildUpdateMap() {
			var updates = new VariableDictionary<string, VariableDictionary<string, string>>();
			foreach (MIRORELItem row in rows) {
				string key = row.GetAttr(keyColumn);
				var values = new VariableDictionary<string, string>();
				foreach (ColumnInfo column in columns) {
					string raw = row.GetAttr(column.GetColumnName());
					if (raw != null) {
						string value = StringUtil2.kq(raw, "");
						value = this.FormatValue(column, value);
						values.S(column.GetColumnName().ToLower(), value);
					}
				}
				updates.S(key.ToLower(), values);
			}
			return updates;
		}
		/// <summary>
		/// Rebuilt on first use or after SetColumnsChanged(true); with HideRowNumber the RowNumber
		/// column is left out.
		/// </summary>
		ItemList<string> GetHeaderNames() {
			if (headerNames == null || columnsChanged) {
				columnsChanged = false;
				headerNames = new ItemList<string>(columns.Length);
				foreach (var column in columns) {
					if (!hideRowNumber || !StringUtil2.kC(column.GetColumnName(), "RowNumber")) {
						headerNames.Add(column.GetColumnName());
					}
				}
			}
			return headerNames;
		}
		ItemList<string> GetRowValues(MIRORELItem row) {
			var values = new ItemList<string>(columns.Length);
			foreach (var column in columns) {
				if (!hideRowNumber || !StringUtil2.kC(column.GetColumnName(), "RowNumber")) {
					string value = StringUtil2.kq(row.GetAttr(column.GetColumnName()), "");
					// Formatting runs only for values passing the !Tk test; others are added as kq
					// returned them.
					if (!StringUtil2.Tk(value)) {
						value = this.FormatValue(column, value);
					}
					values.Add(value);
				}
			}
			return values;
		}
		/// <summary>
		/// Type 5 values are reformatted with DateStringFormat, MM/dd/yyyy as kq's alternative;
		/// type 6 only when datetimeformat is set and the connection's converter returns a
		/// DateParser; all others come back unchanged.
		/// </summary>
		string FormatValue(ColumnInfo column, string value) {
			switch (column.GetDataType()) {
				case 5: {
					string format = StringUtil2.kq(connection.GetConnectionProperty("DateStringFormat"), "MM/dd/yyyy");
					return DateParser.E(value, false, true).nQp(format);
				}
				case 6: {
					string format = connection.GetConnectionProperty("datetimeformat");
					if (!StringUtil2.Tk(format)) {
						object parsed = connection.Tw().x(value, 6, 0);
						if (parsed is DateParser) {
							return ((DateParser) parsed).nQp(format);
						}
					}
					break;
				}
			}
			return value;
		}
		/// <summary>
		/// Does nothing without a table name. Otherwise marks every row Success=true and passes
		/// them to WriteRows, adding a RowNumber column description when UseRowNumbers is on.
		/// </summary>
		public static void ReportResults(string tableName, IConnection connection, MIRORELItem[] rows, MIRORELContext context) {
			if (StringUtil2.Tk(tableName)) {
				return;
			}
			bool useRowNumbers = StringUtil2.kd(context.GetInput("UseRowNumbers"), false);
			ItemQueue<MIRORELItem> results = new ItemQueue<MIRORELItem>(rows.Length);
			foreach (MIRORELItem row in rows) {
				if (useRowNumbers) {
					row.SetAttr("RowNumber", row.GetAttr("RowNumber"));
				}
				row.SetAttr("Success", "true");
				results.Add(row);
			}
			if (results.H() > 0) {
				EvdeFen.Sql.ColumnInfo[] rowNumberColumns = null;
				if (useRowNumbers) {
					rowNumberColumns = new EvdeFen.Sql.ColumnInfo[] {new EvdeFen.Sql.ColumnInfo("RowNumber", "RowNumber")};
				}
				ProviderUtilities.WriteRows(rowNumberColumns, connection.Tb(), results);
			}
		}
		public void SetKeyIndexes(int[] indexes) {
			keyIndexes = indexes;
		}
		/// <summary>
		/// Forces GetHeaderNames to rebuild its cached list on the next call.
		/// </summary>
		public void SetColumnsChanged(bool changed) {
			columnsChanged = changed;
		}
		public string Info() {
			return null;
		}
	}
}

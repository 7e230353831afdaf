/*
 * Logs a user into a Cognito user pool with either a plain password or an SRP challenge exchange,
 * keeps the returned tokens, and can trade the id token for temporary AWS credentials through an
 * identity pool. The constructor copies connection properties into the settings item and derives
 * the pool name, login provider name and optional secret hash. Every request builder reads that
 * item, and ParseSrpChallenge writes challenge values into it that AuthenticateSrp and
 * GetPasswordAuthenticationKey read afterwards, so the challenge must be parsed before the key is
 * computed. GetCredentials runs Authenticate first because GetIdentityId and the credentials
 * request both send idToken. RefreshTokens renews tokens from a refresh token kept in the
 * connection's persisted credentials.
 */
using MelmeTro;
using System;

namespace OAuthClient 
{ 
	/// <include file='XmlDocs/CognitoConnectionInitializer.xml' path='docs/cctor/member'/>
	internal class CognitoAuthenticator 
	{ 
		/// <summary>
		/// Attribute bag built in the constructor and extended later with derived values and the
		/// SRP challenge values; CreateRequest hands it to every HTTP request.
		/// </summary>
		private readonly MIRORELItem settings;
		/// <summary>
		/// Kept for its logger in CreateRequest and for reading the persisted credentials in
		/// GetStoredRefreshToken.
		/// </summary>
		private readonly IConnection connection;
		/// <summary>
		/// Token fields written only by ParseAuthenticationResult; they are null until Authenticate
		/// or RefreshTokens completes.
		/// </summary>
		private string accessToken;
		private string expiresIn;
		private string idToken;
		private string refreshToken;
		/// <summary>
		/// Temporary credential fields written only by GetCredentials from the Credentials object
		/// of the GetCredentialsForIdentity response; they are null before that call.
		/// </summary>
		private string accessKeyId;
		private string secretKey;
		private string sessionToken;
		private string expiration;

		/// <include file='XmlDocs/CognitoConnectionInitializer.xml' path='docs/ctor/member'/>
		public CognitoAuthenticator(IConnection conn) 
		{ 
			connection = conn;
			// The item starts empty and gets the connection's common attributes before the
			// Cognito-specific ones, because the HTTP settings in CreateRequest are built from it.
			settings = ItemFactory.CreateEmptyItem(); 
			ProviderUtilities.ApplyConnectionAttributes(settings, (EvdeFen.Sql.IDataConnection)conn); 
			settings.SetAttr("AwsUserPoolId", conn.GetConnectionProperty("AwsUserPoolId")); 
			settings.SetAttr("AwsUserPoolClientAppId", conn.GetConnectionProperty("AwsUserPoolClientAppId")); 
			settings.SetAttr("AwsUserPoolClientAppSecret", conn.GetConnectionProperty("AwsUserPoolClientAppSecret")); 
			settings.SetAttr("AwsIdentityPoolId", conn.GetConnectionProperty("AwsIdentityPoolId")); 
			settings.SetAttr("user", conn.GetConnectionProperty("user")); 
			settings.SetAttr("password", conn.GetConnectionProperty("password")); 
			// The region is resolved once here and reused for the login provider name and for both
			// endpoint URLs in CreateRequest.
			settings.SetAttr("CognitoResolvedRegion", AwsSigner.ResolveRegion(conn.GetConnectionProperty("AwsCognitoRegion"))); 
			settings.SetAttr("authscheme", conn.GetConnectionProperty("authscheme")); 
			//Fetch and encode folder name for SRP 
			string userPoolId = settings.GetAttr("AwsUserPoolId"); 
			// EY is given the pool id and '_'; with fewer than two resulting parts construction
			// fails before any network call, and the second part is kept as
			// UserPoolIdWithoutRegion for the SRP hashes and the claim signature.
			string[] poolIdParts = StringUtil2.EY(userPoolId, true, "_"); 
			if(poolIdParts.Length < 2)  
			{ 
				throw new MIRORELException("Connection", "User Pool Id must match the following format region_id, for example us-east-1_00000000"); 
			} 
			settings.SetAttr("UserPoolIdWithoutRegion", poolIdParts[1]); 

			//create the login provider name of the user pool 
			settings.SetAttr("FormattedUserPoolId", StringUtil2.ut("cognito-idp.{0}.amazonaws.com/{1}", new string[]{ settings.GetAttr("CognitoResolvedRegion"), userPoolId})); 

			//set SecretHash used for PASSWORD_VERIFIER flow 
			string appSecret = settings.GetAttr("AwsUserPoolClientAppSecret"); 
			// The hash exists only when the client app has a secret: the app secret is the HMAC
			// key and the user name followed by the client id is the message, both UTF-8, and the
			// EL form of the result is stored so every later request sends the same SECRET_HASH.
			if (!StringUtil2.Tk(appSecret)) { 
				settings.SetAttr("SecretHashBase64Encoded", StringUtil2.EL(ProviderUtilities.ComputeHmac("HmacSHA256", StringUtil2.uC(appSecret, "utf-8"), StringUtil2.uC(settings.GetAttr("user") + settings.GetAttr("AwsUserPoolClientAppId"), "utf-8")))); 
			} 
		} 

		/// <include file='XmlDocs/CognitoConnectionInitializer.xml' path='docs/authenticate/doc[@for="CognitoConnectionInitializer.authenticate"]/*'/>
		public void Authenticate() { 
			// thePass is used only on the password path; the SRP path reads the password from
			// settings inside GetPasswordAuthenticationKey.
			string thePass = settings.GetAttr("password"); 
			string authRequestResponse=""; 
			//if PasswordSRP, encode appropriately 

			if(StringUtil2.kC(settings.GetAttr("authscheme"), "AwsCognitoSrp")) { 
				authRequestResponse= AuthenticateSrp(); 
			} else {  //otherwise, standard PasswordAuth 
				authRequestResponse = InitiateAuth("USER_PASSWORD_AUTH", thePass); 
			} 
			// Both paths end in a response whose AuthenticationResult holds the tokens, so one
			// parser serves the plain and the SRP login.
			ParseAuthenticationResult(null, authRequestResponse); 
		} 


		/// <include file='XmlDocs/CognitoConnectionInitializer.xml' path='docs/GetAWSCognitoCredentials/doc[@for="CognitoConnectionInitializer.GetAWSCognitoCredentials"]/*'/>
		public void GetCredentials() { 
			// Authenticate must succeed first, because GetId and GetCredentialsForIdentity both
			// send idToken as the login for FormattedUserPoolId.
			Authenticate();	 	 
			//request an Identity Id from the Pool and request temporary credentials for it 
			HttpRequestProcessor request = CreateRequest("AWSCognitoIdentityService.GetCredentialsForIdentity"); 
			// GetIdentityId is called while this body string is built, so the GetId request is
			// sent and answered before GetCredentialsForIdentity goes out.
			request.P("{\"IdentityId\": \"" + GetIdentityId() + "\",\"Logins\":{\"" + settings.GetAttr("FormattedUserPoolId") + "\":\"" + idToken + "\"}}"); 
			string response2 = new EventAdapter().Y(request); 
			try { 
				// Each field is read with OU and then dp on the same parser; a parse
				// AdapterException becomes a localized 500 error, and fields assigned before the
				// failure keep their new values.
				FormattedFileParser parser = ParseJson(response2); 
				parser.OU("/json/Credentials/AccessKeyId"); 
				accessKeyId = parser.dp(); 
				parser.OU("/json/Credentials/SecretKey"); 
				secretKey = parser.dp(); 
				parser.OU("/json/Credentials/SessionToken"); 
				sessionToken = parser.dp(); 
				parser.OU("/json/Credentials/Expiration"); 
				expiration = parser.dp(); 
			} catch (AdapterException e) { 
				throw LocalizedMessages.CreateException("500", StringUtil2.wZ(e), new object[0]); 
			} 
		} 

		/// <include file='XmlDocs/CognitoConnectionInitializer.xml' path='docs/refreshToken/doc[@for="CognitoConnectionInitializer.refreshToken"]/*'/>
		public void RefreshTokens() { 
			// The refresh token comes from the connection's persisted credentials and is passed on
			// to ParseAuthenticationResult as the fallback value.
			string refreshTok = GetStoredRefreshToken(); 
			JsonPathWriter body = new JsonPathWriter(); 
			// The body is built here rather than through InitiateAuth, because InitiateAuth always
			// adds USERNAME while the refresh flow sends only the token, optional secret hash and
			// client id.
			body.AddPathWithType("/json/AuthFlow", "REFRESH_TOKEN_AUTH", JsonTypes.y); 
			body.AddPathWithType("/json/AuthParameters/REFRESH_TOKEN", refreshTok, JsonTypes.y); 
			//add app secret if available 
			if (!StringUtil2.Tk(settings.GetAttr("AwsUserPoolClientAppSecret"))) { 
				// The same SecretHashBase64Encoded from the constructor is reused, so it still
				// covers the configured user and the client id.
				body.AddPathWithType("/json/AuthParameters/SECRET_HASH", settings.GetAttr("SecretHashBase64Encoded"), JsonTypes.y); 
			} 
			body.AddPathWithType("/json/ClientId", settings.GetAttr("AwsUserPoolClientAppId"), JsonTypes.y); 
			HttpRequestProcessor request = CreateRequest("AWSCognitoIdentityProviderService.InitiateAuth"); 
			request.P(body.ToString()); 
			string response2 = new EventAdapter().Y(request); 
			ParseAuthenticationResult(refreshTok, response2); 
		} 

		//parse the AuthenticationResult of an authentication response 
		private void ParseAuthenticationResult(string refreshTok, string response2) 
		 { 
			// AccessToken, ExpiresIn and IdToken are read unconditionally and in this order; only
			// RefreshToken is tested with OT before reading.
			try { 
				FormattedFileParser parser = ParseJson(response2); 
				parser.OU("/json/AuthenticationResult/AccessToken"); 
				accessToken = parser.dp(); 
				parser.OU("/json/AuthenticationResult/ExpiresIn"); 
				expiresIn = parser.dp(); 
				parser.OU("/json/AuthenticationResult/IdToken"); 
				idToken = parser.dp(); 
				//check if we got a new refresh token back, otherwise keep the current one 
				if(parser.OT("/json/AuthenticationResult/RefreshToken")) { 
					parser.OU("/json/AuthenticationResult/RefreshToken"); 
					refreshToken = parser.dp(); 
				} else if (!StringUtil2.Tk(refreshTok)) { 
					refreshToken = refreshTok; 
				} 
			} catch (AdapterException e) { 
				// Parse failures become a localized 500 error whose text comes from wZ of the
				// original exception.
				throw LocalizedMessages.CreateException("500", StringUtil2.wZ(e), new object[0]); 
			} 
		} 

		/// <summary>
		/// Sends one InitiateAuth request and returns the raw response text; value is the password
		/// for USER_PASSWORD_AUTH or the value AuthenticateSrp derives from largeA for
		/// USER_SRP_AUTH, and any other flow name sends only USERNAME, the optional SECRET_HASH and
		/// ClientId.
		/// </summary>
		private string InitiateAuth(string authFlow, string value) { 
			JsonPathWriter body = new JsonPathWriter(); 
			body.AddPathWithType("/json/AuthFlow", authFlow, JsonTypes.y); 
			body.AddPathWithType("/json/AuthParameters/USERNAME", settings.GetAttr("user"), JsonTypes.y); 
			if(StringUtil2.kC(authFlow, "USER_PASSWORD_AUTH")) { 
				body.AddPathWithType("/json/AuthParameters/PASSWORD", value, JsonTypes.y); 
			} else if (StringUtil2.kC(authFlow, "USER_SRP_AUTH")) { 
				body.AddPathWithType("/json/AuthParameters/SRP_A", value, JsonTypes.y); 
			} 

			if (!StringUtil2.Tk(settings.GetAttr("AwsUserPoolClientAppSecret"))) { 
				body.AddPathWithType("/json/AuthParameters/SECRET_HASH", settings.GetAttr("SecretHashBase64Encoded"), JsonTypes.y); 
			} 
			body.AddPathWithType("/json/ClientId", settings.GetAttr("AwsUserPoolClientAppId"), JsonTypes.y); 
			HttpRequestProcessor request = CreateRequest("AWSCognitoIdentityProviderService.InitiateAuth"); 
			request.P(body.ToString()); 
			return new EventAdapter().Y(request); 
		} 

		/// <summary>
		/// Two rounds: USER_SRP_AUTH sends A and returns the challenge, ParseSrpChallenge stores
		/// its values, then a RespondToAuthChallenge request with the PASSWORD_VERIFIER claim is
		/// sent and its raw response is returned to Authenticate.
		/// </summary>
		private string AuthenticateSrp() { 
			//generate new random a(small) and get A(big) 
			int randomLength = 128; 
			// smallA starts from 128 random bytes read as a positive value (sign argument 1) and
			// is combined with srpPrime; largeA comes from srpGenerator, smallA and srpPrime, and
			// the zero check that follows stops the login before any request is sent.
			BigIntegerValue smallA = new BigIntegerValue(1, ProviderUtilities.GenerateRandomBytes(randomLength)).a(srpPrime); 
			BigIntegerValue largeA = srpGenerator.P(smallA, srpPrime); 
			if (largeA.a(srpPrime).Equals(BigIntegerValue.y)) { 
				throw new MIRORELException("500", "A % N cannot be zero"); 
			} 

			//send the USER_SRP_AUTH request with A and parse the server challenge 
			string secondResponse = InitiateAuth("USER_SRP_AUTH", largeA.IS(16)); 
			ParseSrpChallenge(secondResponse); 
			//complete password verifier phase 
			//calculate the final request and return the JSON response 
			string timestamp = DateParser.D().nQp("ddd MMM d HH:mm:ss UTC yyyy"); 
			// SecretBlock was stored by ParseSrpChallenge; it is both part of the signed data,
			// through EZ, and echoed back unchanged as PASSWORD_CLAIM_SECRET_BLOCK.
			string secretBlock = settings.GetAttr("SecretBlock"); 
			// The key must come from the same smallA and largeA sent in the first round; the
			// signature below takes its four parts in a fixed order, and the timestamp it signs is
			// the same string sent as TIMESTAMP.
			byte[] authenticationKey = GetPasswordAuthenticationKey(smallA, largeA); 
			//compute the claim signature over pool id, user id, secret block and timestamp 
			byte[] signature = ProviderUtilities.ComputeHmac("HmacSHA256", authenticationKey, StringUtil2.ck(new byte[][]{StringUtil2.uC(settings.GetAttr("UserPoolIdWithoutRegion"), "utf-8"),StringUtil2.uC(settings.GetAttr("UserIdForSrp"), "utf-8"),StringUtil2.EZ(secretBlock),StringUtil2.uC(timestamp, "utf-8")})); 
			JsonPathWriter body = new JsonPathWriter(); 
			body.AddPathWithType("/json/ClientId", settings.GetAttr("AwsUserPoolClientAppId"), JsonTypes.y); 
			body.AddPathWithType("/json/ChallengeName", "PASSWORD_VERIFIER", JsonTypes.y); 
			body.AddPathWithType("/json/ChallengeResponses/PASSWORD_CLAIM_SECRET_BLOCK", secretBlock, JsonTypes.y); 
			body.AddPathWithType("/json/ChallengeResponses/PASSWORD_CLAIM_SIGNATURE", StringUtil2.EL(signature), JsonTypes.y); 
			body.AddPathWithType("/json/ChallengeResponses/TIMESTAMP", timestamp, JsonTypes.y); 
			// USERNAME here is the Username value returned in the challenge, not the configured
			// user attribute.
			body.AddPathWithType("/json/ChallengeResponses/USERNAME", settings.GetAttr("Username"), JsonTypes.y); 

			// This test looks at the stored hash rather than the app secret; the constructor sets
			// the hash only when the secret passes the same test.
			if (!StringUtil2.Tk(settings.GetAttr("SecretHashBase64Encoded"))) { 
				body.AddPathWithType("/json/ChallengeResponses/SECRET_HASH", settings.GetAttr("SecretHashBase64Encoded"), JsonTypes.y); 
			} 
			HttpRequestProcessor request = CreateRequest("AWSCognitoIdentityProviderService.RespondToAuthChallenge"); 
			request.P(body.ToString()); 
			return new EventAdapter().Y(request); 
		} 

		//parses B and the accompanying values for SRP 
		private void ParseSrpChallenge(string response) 
		{ 
			// B is read as hex and checked against srpPrime before USER_ID_FOR_SRP and USERNAME
			// are read, so a rejected B stops parsing before those two values are stored.
			try { 
				FormattedFileParser parser = ParseJson(response); 
				parser.OU("/json/ChallengeParameters/SALT"); 
				settings.SetAttr("SaltHex", parser.dp()); 
				parser.OU("/json/ChallengeParameters/SECRET_BLOCK"); 
				settings.SetAttr("SecretBlock", parser.dp()); 
				parser.OU("/json/ChallengeParameters/SRP_B"); 
				settings.SetAttr("SRP_B", parser.dp()); 
				BigIntegerValue serverB = new BigIntegerValue(settings.GetAttr("SRP_B"), 16); 
				if(serverB.a(srpPrime).Equals(BigIntegerValue.y)) 
				{ 
					throw new MIRORELException("500", "SRP error, B % N cannot be zero"); 
				} 
				parser.OU("/json/ChallengeParameters/USER_ID_FOR_SRP"); 
				settings.SetAttr("UserIdForSrp", parser.dp()); 
				parser.OU("/json/ChallengeParameters/USERNAME"); 
				settings.SetAttr("Username", parser.dp()); 
			} catch (AdapterException e) { 
				throw LocalizedMessages.CreateException("500", StringUtil2.wZ(e), new object[0]); 
			} 
		} 

		//return an identity id to request credentials for 
		private string GetIdentityId() { 
			// Sends GetId with the identity pool id and the id token as the login for
			// FormattedUserPoolId and returns IdentityId; unlike the other parsers it catches
			// every Exception, request failures included, and turns it into a localized 500 error.
			try { 
				HttpRequestProcessor request = CreateRequest("AWSCognitoIdentityService.GetId"); 
				request.P("{\"IdentityPoolId\": \"" + settings.GetAttr("AwsIdentityPoolId") + "\",\"Logins\":{\"" + settings.GetAttr("FormattedUserPoolId") + "\":\"" + idToken + "\"}}"); 
				string response = new EventAdapter().Y(request); 
				FormattedFileParser parser = ParseJson(response); 
				parser.OU("/json/IdentityId"); 
				return parser.dp(); 
			} catch (Exception e) { 
				throw LocalizedMessages.CreateException("500", StringUtil2.wZ(e), new object[0]); 
			} 
		} 

		//calc S using SRP submethods. 
		private byte[] GetPasswordAuthenticationKey(BigIntegerValue smallA, BigIntegerValue largeA) { 
			// B is parsed again from the hex text ParseSrpChallenge stored rather than being
			// passed in.
			BigIntegerValue serverB = new BigIntegerValue(settings.GetAttr("SRP_B"), 16); 
			//u = H(A, B) 
			//hash of the two arrays concatenated 
			byte[] uHash = ProviderUtilities.ComputeHash("SHA256", StringUtil2.ck(new byte[][]{largeA.S(), serverB.S()})); 
			// u comes from SHA-256 over the S() forms of A and then B, read as a positive number;
			// a zero u ends the login with an exception.
			BigIntegerValue u = new BigIntegerValue(1, uHash); 
			if(u.Equals (BigIntegerValue.y)) { 
				throw new MIRORELException ("500","Hash of A and B cannot be zero"); 
			} 
			//inner hash of the pool id, the user id for SRP and the password 
			byte[] userHash = ProviderUtilities.ComputeHash("SHA256", StringUtil2.uC(settings.GetAttr("UserPoolIdWithoutRegion") + settings.GetAttr("UserIdForSrp") + ":" + settings.GetAttr("password"), "utf-8")); 
			// The inner hash input is one UTF-8 string: UserPoolIdWithoutRegion, UserIdForSrp, a
			// colon and the configured password; the salt arrives as hex and is made a number so
			// that its S() form can come before that hash when x is built.
			BigIntegerValue salt = new BigIntegerValue(settings.GetAttr("SaltHex"), 16); //convert salt to bigint 
			//x = H(salt, inner hash), two arrays concatenated 
			byte[] xHash = ProviderUtilities.ComputeHash("SHA256", StringUtil2.ck(new byte[][]{salt.S(), userHash})); 
			//get x as bigint 
			BigIntegerValue x = new BigIntegerValue(1, xHash); 
			// k = H(N, g) 
			byte[] kHash = ProviderUtilities.ComputeHash("SHA256", StringUtil2.ck(new byte[][]{srpPrime.S(), srpGenerator.S()})); 
			// k depends only on the static srpPrime and srpGenerator, so it is the same for every
			// login; S is then built from B, k, x, smallA and u, and its S() form becomes the
			// input key for DeriveKey with u's S() form as the salt.
			BigIntegerValue k = new BigIntegerValue(1, kHash); 
			// Final S = (B – k * g^x) ^ (a + ux) 
			BigIntegerValue s = serverB.S((k.x(srpGenerator.P(x, srpPrime)))) 
				.P(smallA.t(u.x(x)), srpPrime).a(srpPrime); 
			//derive the key from u and S 
			return DeriveKey(u.S(), s.S()); 
		} 

		//Key Derivation Function 
		private byte[] DeriveKey(byte[] salt, byte[] inputKey) { 
			// One HMAC-SHA256 block gives 32 bytes, so for 16 bytes the loop runs once: counter 1,
			// block = HMAC(prk, empty block + label + 0x01), its first 16 bytes are copied,
			// written reaches 16 and the loop stops.
			int keyLength = 16; //Bytes == 128 bits == L 
			//extract: PRK = HMAC-Hash(salt, IKM) 
			byte[] prk = ProviderUtilities.ComputeHmac("HmacSHA256", salt, inputKey); 

			//expand: T(i) = HMAC-Hash(PRK, T(i-1) + info + i) 
			byte[] okm = new byte[keyLength]; //blocksize L 
			byte[] block = new byte[0]; //Empty 
			int written = 0; 
			byte counter = 0x01; 
			while( written < keyLength) { 
				// Each block chains the previous block, the fixed label and the one-byte counter;
				// the first pass starts from the empty block set above.
				block = ProviderUtilities.ComputeHmac("HmacSHA256", prk, StringUtil2.ck(new byte[][]{block, StringUtil2.uC("Caldera Derived Key", "utf-8"), new byte[] {counter}})); 
				for (int i = 0; i < block.Length && written < keyLength; i++, written++) { 
					okm[written] = block[i]; 
				} 
				counter++; 
			} 
			return okm; 
		} 

		//parse a JSON response 
		private FormattedFileParser ParseJson(string json) { 
			// Every Cognito response is parsed with these same options before callers move with OU
			// to their /json/... paths.
			FormattedFileParser parser = new FormattedFileParser(); 
			parser.u(true); 
			parser.B("StringProcessingOptions=3"); 
			parser.E(json); 
			parser.x(); 
			return parser; 
		} 

		//if refreshToken is in credentials blob, use that. 
		private string GetStoredRefreshToken() { 
			// Entries come from EK with ';'; each entry's key is the text before its first '=' and
			// its value the text after it, and the first entry with key _refreshToken wins. With
			// no match, or an empty property, the empty string is returned and RefreshTokens sends
			// it as REFRESH_TOKEN.
			string credentials = connection.GetConnectionProperty("_persist_credentialstoken"); 
			if (credentials.Length > 0) { 
				foreach (string entry in StringUtil2.EK(credentials, true, ';')) { 
					string key = StringHelper.S(entry, 0, entry.IndexOf('=') ); 
					string value = StringHelper.S(entry, entry.IndexOf('=') + 1); 
					if (StringUtil2.kC(key, "_refreshToken")) { 
						return value; 
					} 
				} 
			} 
			return ""; 
		} 

		//make a simple request object 
		private HttpRequestProcessor CreateRequest(string target) { 

			// Identity pool targets (GetId, GetCredentialsForIdentity) go to the cognito-identity
			// endpoint with authorization set to null, and every other target goes to cognito-idp;
			// both use the region resolved in the constructor and the JSON 1.1 content type, and
			// the target name travels in x-amz-target.
			HttpRequestSettings requestSettings = new HttpRequestSettings(settings, connection.GetLogger()); 
			requestSettings.SetContentType("application/x-amz-json-1.1"); 
			if (StringUtil2.kC(target, "AWSCognitoIdentityService.GetId") || StringUtil2.kC(target, "AWSCognitoIdentityService.GetCredentialsForIdentity")) { 
				requestSettings.SetAuthorization(null); 
				requestSettings.SetUrl(StringUtil2.ut("https://cognito-identity.{0}.amazonaws.com/", new string[]{settings.GetAttr("CognitoResolvedRegion")})); 
			} else { 
				requestSettings.SetUrl(StringUtil2.ut("https://cognito-idp.{0}.amazonaws.com/", new string[]{settings.GetAttr("CognitoResolvedRegion")})); 
			} 
			if(!StringUtil2.Tk(target)) { 
				requestSettings.SetHeader("x-amz-target", target); 
			} 
			return new HttpRequestProcessor(requestSettings); 
		} 

		/// <summary>Gets the accessKeyId</summary> 
		public string GetAccessKeyId() { return accessKeyId; } 

		/// <summary>Gets the secret access key from credentials.</summary> 
		public string GetSecretKey() { return secretKey; } 

		/// <summary>Gets the session token from credentials.</summary> 
		public string GetSessionToken() { return sessionToken; } 

		/// <summary>Gets the expiration time from credentials.</summary> 
		public string GetExpiration() { return expiration; } 

		/// <summary>Gets the access token.</summary> 
		public string GetAccessToken() { return accessToken; } 

		/// <summary>Gets the access expiration period.</summary> 
		public string GetExpiresIn() { return expiresIn; } 

		/// <summary>Gets the ID token.</summary> 
		public string GetIdToken() { return idToken; } 

		/// <summary>Gets the refresh token.</summary> 
		public string GetRefreshToken() { return refreshToken; } 

		/// <summary>
		/// Fixed modulus parsed from hex and shared by all instances; it is used for the A and B
		/// checks, for k and for S.
		/// </summary>
		private static BigIntegerValue srpPrime = new BigIntegerValue("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A93AD2CAFFFFFFFFFFFFFFFF", 16); 
		/// <summary>
		/// Generator paired with srpPrime, built from the value 2 and shared by all instances.
		/// </summary>
		private static BigIntegerValue srpGenerator = BigIntegerValue.j(2L); 
	} 
} 

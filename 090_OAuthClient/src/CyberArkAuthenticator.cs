/*
 * Obtains a SAML response from an identity service in two steps: it signs in through a
 * StartAuthentication/AdvanceAuthentication JSON API, then requests the login URL with the session
 * cookie. Authenticate reads its settings from the connection and reuses a CyberArkSession kept in
 * the connection's state store under "CyberArkToken". It runs the challenge exchange only when
 * that session has no valid cookie. Every HTTP call in this class goes through SendRequest, which
 * copies any .ASPXAUTH cookie from a response into the session; this is how the poll loop and
 * FetchSamlResponse learn that sign-in has finished. CyberArkSession also uses CreateRequest and
 * SendRequest for logout.
 */
using System;

namespace OAuthClient
{
	internal partial class CyberArkAuthenticator : AuthenticatorBase
	{
		private IConnection connection;
		private CyberArkSession session;
		public string Authenticate(MelmeTro.MIRORELContext context)
		{
			connection = (IConnection)context.GetObject("connection");
			StateStore store = connection.GetStateStore();
			// Null when no earlier call has stored a session for this connection.
			session = (CyberArkSession)store.Get("CyberArkToken");
			SsoSettings settings = new SsoSettings(connection);
			string loginUrl = settings.GetLoginUrl(AuthSchemeKind.CyberArk);
			string user = settings.GetUserName();
			string password = settings.GetPassword();
			string mfaType = settings.GetSettingOrNull("MFAType");
			string passCode = settings.GetMfaPassCode();
			// Converts seconds to milliseconds, clamped at zero: MFATimeout 90 gives 90000 and -5
			// gives 0. The value 60 is the fallback handed to ParseInt.
			long timeout = System.Math.Max(StringUtil2.ParseInt(settings.GetSettingOrNull("MFATimeout"), 60), 0)*1000L;
			if(StringUtil2.IsNullOrEmpty(loginUrl))
			{
				throw SsoMessages.CreateError("CyberArk", "'{0}' connection property is required.", new object[]{"SSOLoginUrl"});
			}
			if(StringUtil2.IsNullOrEmpty(user))
			{
				throw SsoMessages.CreateError("CyberArk", "'{0}' connection property is required.", new object[]{"user"});
			}
			UriInfo uri;
			try
			{
				uri = new UriInfo(loginUrl);
			}
			catch(Exception ex)
			{
				throw new TimeParseException(ex);
			}
			string baseUrl = uri.Scheme() + "://" + uri.Authority();
			if(session == null)
			{
				session = new CyberArkSession(connection, baseUrl);
			}
			// The challenge exchange runs only when the stored cookie is missing or past its
			// expiry; otherwise the existing cookie is reused.
			if(session.ClearIfExpired())
			{
				RunChallenges(baseUrl, user, password, mfaType, passCode, timeout);
			}
			string samlResponse = FetchSamlResponse(loginUrl);
			// The session is stored again after the fetch so the updated cookie and expiry are
			// reused next time.
			store.Put("CyberArkToken", session);
			return samlResponse;
		}
		/// <summary>
		/// Answers each challenge from StartAuthentication in order, using the session and tenant
		/// IDs from that first response.
		/// </summary>
		private void RunChallenges(string baseUrl, string user, string password, string mfaType, string passCode, long timeout)
		{
			FormattedFileParser response = this.StartAuthentication(baseUrl, user);
			string tenantId = ReadValue(response, "$['Result']['TenantId']");
			string sessionId = ReadValue(response, "$['Result']['SessionId']");
			response.SelectPath("$['Result']['Challenges']");
			for(int challengeCount = response.GetChildCount(), challenge = 0; challenge<challengeCount; challenge++)
			{
				string passwordMechanism = null;
				string mechanismName = null;
				string mechanismId = null;
				response.SelectPath("$['Result']['Challenges'][" + challenge + "]['Mechanisms']");
				for(int mechanismCount = response.GetChildCount(), mechanism = 0; mechanism<mechanismCount; mechanism++)
				{
					string name = ReadValue(response, "$['Result']['Challenges'][" + challenge + "]['Mechanisms'][" + mechanism + "]['Name']");
					string id = ReadValue(response, "$['Result']['Challenges'][" + challenge + "]['Mechanisms'][" + mechanism + "]['MechanismId']");
					// UP marks the password mechanism. Otherwise the first mechanism is kept
					// unless a later one matches MFAType, so [SMS, OATH] with MFAType OATH selects
					// OATH.
					if(StringUtil2.EqualsIgnoreCase(name, "UP"))
					{
						passwordMechanism = id;
					}
					else if(StringUtil2.EqualsIgnoreCase(name, mfaType) || StringUtil2.IsNullOrEmpty(mechanismId))
					{
						mechanismId = id;
						mechanismName = name;
					}
				}
				// A password mechanism wins over any other mechanism in the same challenge.
				if(passwordMechanism != null)
				{
					this.AdvanceAuthentication(baseUrl, "Answer", password, passwordMechanism, sessionId, tenantId);
				}
				else if(mechanismId != null)
				{
					if(!StringUtil2.IsNullOrEmpty(passCode))
					{
						try
						{
							this.AdvanceAuthentication(baseUrl, "Answer", passCode, mechanismId, sessionId, tenantId);
						}
						catch(System.Exception ex)
						{
							connection.LogException(ex, 1);
							// A rejected passcode is logged, and the whole sequence restarts from
							// StartAuthentication with no passcode so the out-of-band path is
							// taken; this loop then stops.
							RunChallenges(baseUrl, user, password, mfaType, null, timeout);
							break;
						}
					}
					else
					{
						connection.Log(StringUtil2.Format("Initiating out-of-band mechanism '{0}'.", mechanismName), 2);
						bool completed = false;
						this.AdvanceAuthentication(baseUrl, "StartOOB", null, mechanismId, sessionId, tenantId);
						connection.Log("Polling API until the challenge is completed through user interaction or the value specified for MFATimeout is exceeded.", 2);
						long deadline = BufferCopy.CurrentTimeMillis() + timeout;
						int pollInterval = 5000;
						// Polls every 5000 ms. The deadline is checked only after the first wait,
						// so even a zero timeout polls once.
						do
						{
							StringUtil2.Wait(pollLock, pollInterval);
							// A challenge counts as completed on either a StartNextChallenge
							// summary or a cookie captured by SendRequest during the poll.
							if(StringUtil2.EqualsIgnoreCase(this.AdvanceAuthentication(baseUrl, "Poll", null, mechanismId, sessionId, tenantId), "StartNextChallenge") || session.GetToken() != null)
							{
								completed = true;
								break;
							}
						} while(BufferCopy.CurrentTimeMillis()<deadline);
						if(!completed)
						{
							throw SsoMessages.CreateError("CyberArk", "Failed to authenticate with specified MFAType.", System.Array.Empty<object>());
						}
					}
				}
				else
				{
					throw SsoMessages.CreateError("CyberArk", "Failed to resolve a supported mechanism for a challenge. Verify mechanisms enabled for all configured challenges. If you have configured MFA, specify the name of the enabled mechanism as the value of MFAType.", System.Array.Empty<object>());
				}
			}
		}
		/// <summary>
		/// Returns the parsed response, already checked for success, which carries the session ID,
		/// the tenant ID and the challenge list.
		/// </summary>
		private FormattedFileParser StartAuthentication(string baseUrl, string user)
		{
			HttpRequestSettings request = CreateRequest(connection);
			request.SetUrl(baseUrl + "/Security/StartAuthentication");
			JsonPathWriter body = new JsonPathWriter();
			body.AddPathWithType("$['json']['Version']", "1.0", JsonTypes.String);
			body.AddPathWithType("$['json']['User']", user, JsonTypes.String);
			return ParseResponse(SendRequest(connection, request, "POST", body.ToString(), session));
		}
		/// <summary>
		/// Answer is left out of the body when empty, as for StartOOB and Poll. Returns the
		/// response's Result.Summary, or null if it is absent.
		/// </summary>
		private string AdvanceAuthentication(string baseUrl, string action, string answer, string mechanismId, string sessionId, string tenantId)
		{
			HttpRequestSettings request = CreateRequest(connection);
			request.SetUrl(baseUrl + "/Security/AdvanceAuthentication");
			JsonPathWriter body = new JsonPathWriter();
			body.AddPathWithType("$['json']['Action']", action, JsonTypes.String);
			if(!StringUtil2.IsNullOrEmpty(answer))
			{
				body.AddPathWithType("$['json']['Answer']", answer, JsonTypes.String);
			}
			body.AddPathWithType("$['json']['MechanismId']", mechanismId, JsonTypes.String);
			body.AddPathWithType("$['json']['SessionId']", sessionId, JsonTypes.String);
			body.AddPathWithType("$['json']['TenantId']", tenantId, JsonTypes.String);
			body.AddPathWithType("$['json']['PersistentLogin']", StringUtil2.BoolToString(true), JsonTypes.Boolean);
			return ReadValue(ParseResponse(SendRequest(connection, request, "POST", body.ToString(), session)), "$['Result']['Summary']");
		}
		private string FetchSamlResponse(string loginUrl)
		{
			HttpRequestSettings request = CreateRequest(connection);
			request.SetUrl(loginUrl);
			request.AddCookie(".ASPXAUTH", session.GetToken());
			request.SetFollowRedirects(0);
			try
			{
				return SsoHelper.DecodeSamlResponse(SendRequest(connection, request, "GET", null, session));
			}
			catch(System.Exception ex)
			{
				// An error whose message contains 302 is rethrown as a retryable error that asks
				// for authentication to restart; any other error propagates unchanged.
				if(!StringUtil2.Contains(StringUtil2.GetMessage(ex), "302", true))
				{
					throw;
				}
				throw new RetryableErrorType("CyberArk", SsoMessages.FormatMessage("Failed to authenticate. Verify credentials and restart the authentication.", System.Array.Empty<object>()));
			}
		}
		protected internal static HttpRequestSettings CreateRequest(IConnection connection)
		{
			HttpRequestSettings request = ProviderUtilities.CreateHttpSettingsFrom(connection, false);
			request.SetAuthScheme("None");
			request.SetContentType("application/json");
			// These names are marked sensitive both in responses and in URL parameters, and
			// sensitive post data and attributes are encoded.
			string[] sensitive = new string[3]{"Answer", "Auth", "value"};
			StringUtil2.AddAll<string>(request.GetSensitiveResponseAttributes(), sensitive);
			StringUtil2.AddAll<string>(request.GetSensitiveUrlParams(), sensitive);
			request.SetEncodeSensitivePostData(true);
			request.SetEncodeSensitiveAttributes(true);
			return request;
		}
		protected internal static string SendRequest(IConnection connection, HttpRequestSettings settings, string method, string body, CyberArkSession session)
		{
			HttpRequestProcessor processor = new HttpRequestProcessor(settings, true);
			processor.SetBody(body);
			try
			{
				string response = new EventAdapter().Execute(processor, method);
				// Every response that carries a non-empty .ASPXAUTH cookie updates the session,
				// which is how sign-in completion reaches the poll loop and FetchSamlResponse.
				if(processor.GetResponseCookies() != null)
				{
					string cookie = (string)processor.GetResponseCookies().Get(".ASPXAUTH");
					if(!StringUtil2.IsNullOrEmpty(cookie))
					{
						CookieInfo info = CookieInfo.Parse(".ASPXAUTH=" + cookie);
						if(info != null && !StringUtil2.IsNullOrEmpty(info.GetValue()))
						{
							session.SetCookie(info.GetValue(), info.GetExpires());
						}
					}
				}
				return response;
			}
			finally
			{
				// A failure on close is only logged, so it never replaces the request's result or
				// exception.
				try
				{
					processor.Close();
				}
				catch(System.Exception ex)
				{
					connection.LogException(ex, 1);
				}
			}
		}
		private static FormattedFileParser ParseResponse(string json)
		{
			FormattedFileParser document = new FormattedFileParser();
			document.SetStrict(true);
			document.SetInput(json);
			document.Parse();
			CheckSuccess(document);
			return document;
		}
		private static void CheckSuccess(FormattedFileParser document)
		{
			// A missing success field reads as null and falls back to true. On failure, ErrorCode
			// defaults to CyberArk and Message becomes the error text.
			if(!StringUtil2.ParseBool(ReadValue(document, "$['success']"), true))
			{
				string code = StringUtil2.DefaultIfEmpty(ReadValue(document, "$['ErrorCode']"), "CyberArk");
				string message = ReadValue(document, "$['Message']");
				throw new MelmeTro.MIRORELException(code, message);
			}
		}
		private static string ReadValue(FormattedFileParser document, string path)
		{
			// Returns null for an absent path; values that are present are unescaped.
			if(document.HasPath(path))
			{
				document.SelectPath(path);
				return StringUtil2.Unescape(document.GetValue(), true);
			}
			return null;
		}
		/// <summary>
		/// Shared by every instance as the object waited on between polls.
		/// </summary>
		private static object pollLock = new object();
	}
}

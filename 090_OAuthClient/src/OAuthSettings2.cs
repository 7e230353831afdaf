/*
 * Adapts the base OAuth authorizer to a client. Request values are held in a RequestBuilder.
 * RefreshAccessToken copies them into the authorizer settings, asks for a token, and writes the
 * resulting code and tokens back into the builder. ReadOAuthParameter is a name-keyed dispatcher
 * that either returns or changes OAuth settings, and IsOAuthParameter lists the names it accepts.
 * Names it does not handle go to the base class. Notifications and log lines go to the owning
 * client with an "[OAuth] " prefix, and are dropped when no client was supplied.
 */
using System;
using OAuthClient;

namespace OAuthClient
{
	internal sealed partial class OAuthSettings2 : OAuthAuthorizer
	{
		/// <summary>
		/// Receives NotifyResult, NotifyError and LI output; it stays null when the constructor's
		/// clientSource is not a ClientBase.
		/// </summary>
		private ClientBase client;

		/// <summary>
		/// Holds request values between calls; RefreshAccessToken reads its settings from here
		/// before asking for a token and writes the results back here afterwards.
		/// </summary>
		private RequestBuilder requestBuilder;

		/// <summary>
		/// Last value from GetOAuthToken, which starts with "Bearer " after a successful
		/// RefreshAccessToken; ResetAuthorizer clears it.
		/// </summary>
		private string authorizationHeader = "";

		/// <summary>
		/// Passed to GetOAuthToken; only the field initializer and ResetAuthorizer assign it, both
		/// to false.
		/// </summary>
		private bool forceNewToken = false;

		/// <summary>
		/// These four certificate fields take effect only when OAuthWebServerCertSubject is
		/// written, which builds the web server certificate from all of them.
		/// </summary>
		private int certStoreType = 0;

		/// <summary>
		/// Read and changed through the OAuthAutomaticRefresh setting and returned by
		/// GetResponseParams; ResetAuthorizer sets it back to true.
		/// </summary>
		private bool automaticRefresh = true;

		private byte[] certStore = ConfigBase.Q;

		private string certStorePassword = "";

		private string certSubject = "";

		public OAuthSettings2(object owner, object context, object clientSource)
			: base(owner, context)
		{
			// Any other clientSource type is ignored without error, so client stays null and the
			// notification overrides do nothing.
			if (clientSource is ClientBase)
			{
				client = (ClientBase)clientSource;
			}
			authorizationHeader = "";
			requestBuilder = new RequestBuilder(this);
			automaticRefresh = true;
		}

		public void ConfigureRequest(string first, string second, string third)
		{
			// Resetting first discards the header and flags from a previous request before the
			// three new values are handed to the builder.
			ResetAuthorizer();
			requestBuilder.S(first);
			requestBuilder.W(second);
			requestBuilder.i(third);
		}

		public bool HasAuthorizationToken()
		{
			return !StringUtil.al(requestBuilder.o());
		}

		public bool GetResponseParams()
		{
			return automaticRefresh;
		}

		public string GetAuthorizationCode()
		{
			return authorizationHeader;
		}

		public override void ResetAuthorizer()
		{
			requestBuilder.F();
			automaticRefresh = true;
			forceNewToken = false;
			authorizationHeader = "";
			// PKCE is switched on and the challenge method is set to 2 after base.ResetAuthorizer,
			// so these are the values in force after every reset.
			base.ResetAuthorizer();
			SetPkceEnabled(true);
			SetCodeChallengeMethod(2);
		}

		public void RefreshAccessToken(bool allowBrowser)
		{
			// Each setting below is copied from the builder on every call, so values given to
			// these setters in between are replaced by the builder's.
			SetAllowLaunchBrowser(allowBrowser);
			SetAccessToken(requestBuilder.N());
			SetScope(requestBuilder.H());
			SetClientId(requestBuilder.o());
			SetClientSecret(requestBuilder.P());
			SetAuthorizationMode(requestBuilder.V());
			SetGrantType(requestBuilder.i());
			SetRefreshToken(requestBuilder.x());
			SetRedirectUri(requestBuilder.a());
			SetServerAuthUrl(requestBuilder.c());
			SetServerTokenUrl(requestBuilder.k());
			// The authorization code is copied only in mode 1; in other modes the code the
			// authorizer already holds is left as it is.
			if (GetAuthorizationMode() == 1)
			{
				SetAuthorizationCode(requestBuilder.r());
			}
			try
			{
				authorizationHeader = GetOAuthToken(forceNewToken);
			}
			catch (CryptoException ex)
			{
				// When no browser is allowed, error 816 from GetOAuthToken is rethrown as 701 with
				// a message about a missing or expired token; every other error, and 816 when a
				// browser is allowed, is rethrown as caught.
				if (!allowBrowser && ex.H() == 816)
				{
					throw new CryptoException(701, "Access token is not set or expired.");
				}
				throw ex;
			}
			// The check is ordinal and case-sensitive: a raw token "abc" becomes "Bearer abc",
			// while "Bearer abc" is kept unchanged.
			if (!authorizationHeader.StartsWith("Bearer ", StringComparison.Ordinal))
			{
				authorizationHeader = "Bearer " + authorizationHeader;
			}
			// The results go back into the builder, which is where the next call reads its values
			// from.
			requestBuilder.B(base.GetAuthorizationCode());
			requestBuilder.x(GetAccessToken());
			requestBuilder.u(GetRefreshToken());
		}

		public bool IsOAuthParameter(SettingReader setting)
		{
			// These names must match the branches of ReadOAuthParameter; a name added to only one
			// of the two is either never routed there or never handled.
			if (setting.a("OAuthAccessTokenExpiration") || setting.a("OAuthAuthorizationTokenType") || setting.a("OAuthAutomaticRefresh") || setting.a("OAuthBrowserResponseTimeout") || setting.a("OAuthIncludeEmptyRedirectURI") || setting.a("OAuthJWTPayload") || setting.a("OAuthJWTXPath") || setting.a("OAuthJWTXText") || setting.a("OAuthJWTXChildCount") || setting.a("OAuthJWTXChildName") || setting.a("OAuthJWTXChildXText") || setting.a("OAuthJWTXElement") || setting.a("OAuthJWTXParent") || setting.a("OAuthJWTXSubTree") || setting.a("OAuthParamCount") || setting.a("OAuthParamName") || setting.a("OAuthParamValue") || setting.a("OAuthPasswordGrantUsername") || setting.a("OAuthPKCEChallengeEncoding") || setting.a("OAuthReUseWebServer") || setting.a("OAuthUsePKCE") || setting.a("OAuthWebServerFailedResponse") || setting.a("OAuthWebServerHost") || setting.a("OAuthWebServerPort") || setting.a("OAuthWebServerResponse") || setting.a("OAuthWebServerCertStore") || setting.a("OAuthWebServerCertStorePassword") || setting.a("OAuthWebServerCertStoreType") || setting.a("OAuthWebServerCertSubject") || setting.a("OAuthWebServerSSLEnabled") || setting.a("OAuthWebServerActive") || setting.a("OAuthSSLProvider"))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Each matched branch either returns the current value as text or stores a value taken
		/// from setting. A store ends at the empty-string return at the bottom. Booleans are
		/// reported as "True" or "False".
		/// </summary>
		public string ReadOAuthParameter(SettingReader setting)
		{
			// Only this entry tests setting.P() in the outer condition, so when that call is false
			// the name matches no later branch and reaches base.ProcessSetting.
			if (setting.a("OAuthAccessTokenExpiration") && setting.P())
			{
				return string.Concat(GetAccessTokenExpiry());
			}
			if (setting.a("OAuthAuthorizationTokenType"))
			{
				if (setting.P())
				{
					return GetTokenTypeName();
				}
				SetTokenType(setting.x());
			}
			else if (setting.a("OAuthAutomaticRefresh"))
			{
				if (setting.P())
				{
					if (!automaticRefresh)
					{
						return "False";
					}
					return "True";
				}
				automaticRefresh = setting.l();
			}
			else if (setting.a("OAuthBrowserResponseTimeout"))
			{
				if (setting.P())
				{
					return string.Concat(GetBrowserResponseTimeout());
				}
				SetBrowserResponseTimeout(setting.E());
			}
			else if (setting.a("OAuthIncludeEmptyRedirectURI"))
			{
				if (setting.P())
				{
					if (!GetIncludeEmptyRedirectUri())
					{
						return "False";
					}
					return "True";
				}
				SetIncludeEmptyRedirectUri(setting.l());
			}
			else if (setting.a("OAuthJWTPayload"))
			{
				// The JWT entries from here to OAuthJWTXSubTree have no store path; on that path
				// they return an empty string.
				if (setting.P())
				{
					return GetJwtPayload();
				}
			}
			else if (setting.a("OAuthJWTXPath"))
			{
				if (setting.P())
				{
					return GetJwtXPath();
				}
				SetJwtXPath(setting.x());
			}
			else if (setting.a("OAuthJWTXText"))
			{
				if (setting.P())
				{
					return GetJwtXText();
				}
			}
			else if (setting.a("OAuthJWTXChildCount"))
			{
				if (setting.P())
				{
					return string.Concat(GetJwtXChildCount());
				}
			}
			else if (setting.a("OAuthJWTXChildName"))
			{
				if (setting.P())
				{
					int num = setting.r();
					// Indexes outside 0 to count-1 give an empty string rather than an error.
					if (num >= 0 && num < GetJwtXChildCount())
					{
						return GetJwtXChildName(num);
					}
				}
			}
			else if (setting.a("OAuthJWTXChildXText"))
			{
				if (setting.P())
				{
					int num2 = setting.r();
					if (num2 >= 0 && num2 < GetJwtXChildCount())
					{
						return GetJwtXChildXText(num2);
					}
				}
			}
			else if (setting.a("OAuthJWTXElement"))
			{
				if (setting.P())
				{
					return GetJwtXElement();
				}
			}
			else if (setting.a("OAuthJWTXParent"))
			{
				if (setting.P())
				{
					return GetJwtXParent();
				}
			}
			else if (setting.a("OAuthJWTXSubTree"))
			{
				if (setting.P())
				{
					return GetJwtXSubTree();
				}
			}
			else if (setting.a("OAuthParamCount"))
			{
				if (setting.P())
				{
					return string.Concat(base.GetResponseParams().Count);
				}
				// This grows the list with empty FormParam entries up to the requested count and
				// never shrinks it. Example: with a count of 1, a request of 3 adds two entries,
				// and a request of 0 or less adds none.
				int num3 = setting.E();
				while (num3 > 0 && base.GetResponseParams().Count < num3)
				{
					base.GetResponseParams().Add(new FormParam());
				}
			}
			else if (setting.a("OAuthParamName"))
			{
				int num4 = setting.r();
				// An index at or past the end gives an empty string, both when returning and when
				// storing.
				if (num4 >= base.GetResponseParams().Count)
				{
					return "";
				}
				if (setting.P())
				{
					return ((FormParam)base.GetResponseParams()[num4]).S();
				}
				((FormParam)base.GetResponseParams()[num4]).Y(setting.x());
			}
			else if (setting.a("OAuthParamValue"))
			{
				int num5 = setting.r();
				if (num5 >= base.GetResponseParams().Count)
				{
					return "";
				}
				if (setting.P())
				{
					return ((FormParam)base.GetResponseParams()[num5]).g();
				}
				((FormParam)base.GetResponseParams()[num5]).x(setting.x());
			}
			else if (setting.a("OAuthPasswordGrantUsername"))
			{
				if (setting.P())
				{
					return GetUsername();
				}
				SetUsername(setting.x());
			}
			else if (setting.a("OAuthPKCEChallengeEncoding"))
			{
				if (setting.P())
				{
					return string.Concat(GetCodeChallengeMethod());
				}
				SetCodeChallengeMethod(setting.E());
			}
			else if (setting.a("OAuthReUseWebServer"))
			{
				if (setting.P())
				{
					if (!GetReuseWebServer())
					{
						return "False";
					}
					return "True";
				}
				SetReuseWebServer(setting.l());
			}
			else if (setting.a("OAuthUsePKCE"))
			{
				if (setting.P())
				{
					if (!IsPkceEnabled())
					{
						return "False";
					}
					return "True";
				}
				SetPkceEnabled(setting.l());
			}
			else if (setting.a("OAuthWebServerFailedResponse"))
			{
				if (setting.P())
				{
					return GetWebServerFailedResponse();
				}
				SetWebServerFailedResponse(setting.x());
			}
			else if (setting.a("OAuthWebServerHost"))
			{
				if (setting.P())
				{
					return GetWebServerHost();
				}
				SetWebServerHost(setting.x());
			}
			else if (setting.a("OAuthWebServerPort"))
			{
				if (setting.P())
				{
					return string.Concat(GetWebServerPort());
				}
				SetWebServerPort(setting.E());
			}
			else if (setting.a("OAuthWebServerResponse"))
			{
				if (setting.P())
				{
					return GetWebServerResponse();
				}
				SetWebServerResponse(setting.x());
			}
			else if (setting.a("OAuthWebServerCertStore"))
			{
				if (setting.P())
				{
					return StringUtil.bW(certStore);
				}
				certStore = StringUtil.ab(setting.x());
			}
			else if (setting.a("OAuthWebServerCertStorePassword"))
			{
				if (setting.P())
				{
					return certStorePassword;
				}
				certStorePassword = setting.x();
			}
			else if (setting.a("OAuthWebServerCertStoreType"))
			{
				if (setting.P())
				{
					return string.Concat(certStoreType);
				}
				certStoreType = setting.E();
			}
			else if (setting.a("OAuthWebServerCertSubject"))
			{
				if (setting.P())
				{
					return certSubject;
				}
				certSubject = setting.x();
				// The certificate uses the store type, store and password held at this moment, so
				// those must be written before the subject. Later changes to them have no effect
				// until the subject is written again.
				SetWebServerCertificate(new IProgressHandler(certStoreType, certStore, certStorePassword, certSubject));
			}
			else if (setting.a("OAuthWebServerSSLEnabled"))
			{
				if (setting.P())
				{
					if (!IsWebServerSecure())
					{
						return "False";
					}
					return "True";
				}
				SetWebServerSecure(setting.l());
			}
			else if (setting.a("OAuthWebServerActive"))
			{
				if (setting.P())
				{
					if (!IsWebServerListening())
					{
						return "False";
					}
					return "True";
				}
				// Writing true starts the web server and false stops it. No flag is kept here, and
				// a read reports IsWebServerListening instead.
				if (setting.l())
				{
					StartWebServer();
				}
				else
				{
					StopWebServer();
				}
			}
			else if (setting.a("OAuthSSLProvider"))
			{
				if (setting.P())
				{
					return string.Concat(xE());
				}
				Pc(setting.E());
			}
			else
			{
				// Names not handled above are passed to the base class unchanged.
				return base.ProcessSetting(setting);
			}
			return "";
		}

		public override void NotifyResult(int code, string message, string detail)
		{
			// A null client makes this override and the two below do nothing.
			if (client != null)
			{
				client.nO(code, "[OAuth] " + message, detail);
			}
		}

		public override void NotifyError(int code, string message)
		{
			if (client != null)
			{
				client.bs(code, "[OAuth] " + message);
			}
		}

		public override void LI(string message)
		{
			if (client != null)
			{
				client.LI("[OAuth] " + message);
			}
		}
	}
}

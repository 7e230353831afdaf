/*
 * Holds string and flag settings for an owning SsoContext and, on demand, sends one request to an
 * IDCRL endpoint whose reply becomes a cookie value. HandleOption is the entry point for named
 * options: most read or write a field, RawRequest and RawResponse read the buffers that LogRequest
 * and LogResponse fill, and SPOnlineCookie runs GetSharePointOnlineCookie. That request is built
 * from the application URN, the endpoint and type options with their fixed fallbacks, and the
 * token from GetRawToken. IEdiWriter calls outside this are empty or throw.
 */
using System;

namespace DataAccess
{
	internal sealed partial class IdcrlClaimsProvider : ComponentBase, IEdiWriter
	{
		private int maxAttempts;

		private string applicationUrn;

		private string loginUrl;

		private string userName;

		private string password;

		private string tokenValue;

		private string cookieName;

		private string federationUrl;

		private string realm;

		private int state;

		private StringList audiences;

		private SsoContext ssoContext;

		private bool decryptAssertion;

		private XmlTextParser parser;

		private ObjectList3 assertionList;

		private string nameId;

		private string sessionIndex;

		private string issuer;

		private string userRealm;

		private string ssoUrl;

		private string rawToken;

		private string nameClaimType;

		private string ssoDomain;

		private TextBuffer2 rawRequest;

		private TextBuffer2 rawResponse;

		private string assertionXPath;

		private string encryptedAssertionXPath;

		private string idcrlType;

		private string idcrlEndPoint;

		private string idcrlRootDomain;

		private string idcrlPolicy;

		/// <summary>
		/// The owner is cast to SsoContext, so a non-null owner of any other type makes the
		/// constructor throw InvalidCastException; a null owner leaves ssoContext null.
		/// </summary>
		public IdcrlClaimsProvider(object owner, object settings) : base(owner, settings)
		{
			this.maxAttempts = 5;
			this.applicationUrn = "";
			this.loginUrl = "";
			this.userName = "";
			this.password = "";
			this.tokenValue = "";
			this.cookieName = "";
			this.federationUrl = "";
			this.realm = "";
			this.audiences = new StringList();
			this.nameId = "";
			this.sessionIndex = "";
			this.issuer = "";
			this.userRealm = "";
			this.ssoUrl = "";
			this.rawToken = "";
			// Starting values for the claim type and the two XPath options; the XPaths can later
			// be replaced through AssertionXPath and EncryptedAssertionXPath.
			this.nameClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name";
			this.assertionXPath = "/Assertion";
			this.encryptedAssertionXPath = "/EncryptedAssertion";
			this.idcrlType = "";
			this.idcrlEndPoint = "";
			this.idcrlRootDomain = "";
			this.idcrlPolicy = "";
			// The owned parser gets this component as owner and is set to build a DOM; ProcessText
			// forwards to it.
			this.parser = new XmlTextParser(this, settings);
			this.parser.SetBuildDom(true);
			this.ssoContext = (SsoContext)owner;
			this.assertionList = new ObjectList3();
			this.state = 0;
			this.ai(true);
		}

		public string GetApplicationUrn()
		{
			return this.applicationUrn;
		}

		public string GetUserRealm()
		{
			return this.userRealm;
		}

		public void SetUserRealm(string value)
		{
			this.userRealm = value;
		}

		/// <summary>
		/// Each branch matches one option name. Where request.S() holds, the current value is
		/// returned; otherwise the value taken from the request is stored and "" is returned. Names
		/// matching nothing go to base.HandleOption.
		/// </summary>
		protected internal override string HandleOption(SettingRequest request)
		{
			string result;
			if (request.a("DecryptAssertion"))
			{
				if (request.S())
				{
					result = this.decryptAssertion.ToString();
				}
				else
				{
					this.decryptAssertion = request.b();
					result = "";
				}
			}
			else if (request.a("RawRequest"))
			{
				// The raw buffers stay null until the first cookie request logs into them, so
				// reading before that yields "".
				if (request.S())
				{
					result = (this.rawRequest != null) ? this.rawRequest.S() : "";
				}
				else
				{
					result = "";
				}
			}
			else if (request.a("RawResponse"))
			{
				if (request.S())
				{
					result = (this.rawResponse != null) ? this.rawResponse.S() : "";
				}
				else
				{
					result = "";
				}
			}
			else if (request.a("UserRealm"))
			{
				if (request.S())
				{
					result = this.GetUserRealm();
				}
				else
				{
					this.SetUserRealm(request.p());
					result = "";
				}
			}
			else if (request.a("SSODomain"))
			{
				if (request.S())
				{
					result = this.ssoDomain;
				}
				else
				{
					this.ssoDomain = request.p();
					result = "";
				}
			}
			else if (request.a("IDCRL_Type"))
			{
				// The four IDCRL options can only be read here; a write returns "" and leaves the
				// field as it was.
				if (request.S())
				{
					result = this.idcrlType;
				}
				else
				{
					result = "";
				}
			}
			else if (request.a("IDCRL_EndPoint"))
			{
				if (request.S())
				{
					result = this.idcrlEndPoint;
				}
				else
				{
					result = "";
				}
			}
			else if (request.a("IDCRL_RootDomain"))
			{
				if (request.S())
				{
					result = this.idcrlRootDomain;
				}
				else
				{
					result = "";
				}
			}
			else if (request.a("IDCRL_Policy"))
			{
				if (request.S())
				{
					result = this.idcrlPolicy;
				}
				else
				{
					result = "";
				}
			}
			else if (request.a("SPOnlineCookie"))
			{
				// A read and a write of SPOnlineCookie both send the request and return its
				// result.
				result = this.GetSharePointOnlineCookie();
			}
			else if (request.a("AssertionXPath"))
			{
				if (request.S())
				{
					result = this.assertionXPath;
				}
				else
				{
					this.assertionXPath = request.p();
					result = "";
				}
			}
			else if (request.a("EncryptedAssertionXPath"))
			{
				if (request.S())
				{
					result = this.encryptedAssertionXPath;
				}
				else
				{
					this.encryptedAssertionXPath = request.p();
					result = "";
				}
			}
			else if (request.a("AssertionAudienceCount") && request.S())
			{
				// The audience options match only on a read; a write of either name falls through
				// to base.HandleOption.
				result = this.audiences.Y().ToString();
			}
			else if (request.a("AssertionAudienceValue") && request.S())
			{
				result = this.audiences.a(request.a());
			}
			else
			{
				result = base.HandleOption(request);
			}
			return result;
		}

		public string GetRawToken()
		{
			return this.rawToken;
		}

		/// <summary>
		/// The URN followed by the endpoint path is the target passed to U, and "&lt;type&gt;
		/// &lt;token&gt;" is passed to QA. The result stays "" unless bx() is above zero, in which
		/// case it is Or(0) as a string.
		/// </summary>
		private string GetSharePointOnlineCookie()
		{
			string result = "";
			string urn = this.GetApplicationUrn();
			if (StringUtil2.TQ(urn))
			{
				throw new EdiException(0x25A, "Application URN must be set.");
			}
			string endPoint = this.idcrlEndPoint;
			// When TQ holds for the endpoint option, "/_vti_bin/idcrl.svc/" is appended directly
			// to the URN, so a URN ending in "/" gives a double slash.
			if (StringUtil2.TQ(endPoint))
			{
				endPoint = "/_vti_bin/idcrl.svc/";
			}
			string token = this.GetRawToken();
			// For "<wsse:BinarySecurityToken ...>abc</wsse:BinarySecurityToken>", start is the
			// index of "a" just past the first '>', and the last "</" sits right after "c", so the
			// two indices bracket "abc".
			if (token.StartsWith("<wsse:BinarySecurityToken", StringComparison.Ordinal))
			{
				int start = token.IndexOf('>') + 1;
				token = StringUtil2.o(token, start, token.LastIndexOf("</", StringComparison.Ordinal));
			}
			this.aS(EmptyBytes.hmj);
			this.OK(1);
			this.a("utf-8");
			string type = this.idcrlType;
			// When TQ holds for the type option, "BPOSIDCRL" is used, giving a value such as
			// "BPOSIDCRL abc".
			if (StringUtil2.TQ(type))
			{
				type = "BPOSIDCRL";
			}
			this.QA(type + " " + token);
			this.rv("");
			// The finally block logs the exchange even when U throws, so RawRequest and
			// RawResponse also show failed attempts.
			try
			{
				this.U(urn + endPoint);
				if (this.bx() > 0)
				{
					result = this.Or(0).ToString();
				}
			}
			finally
			{
				this.LogRequest();
				this.LogResponse();
			}
			return result;
		}

		/// <summary>
		/// Writes the request bytes (ces, or EmptyBytes.hmj when ces is null) and cet.g() to
		/// rawRequest.Py, then a separator line. The buffer is created on first use only, so later
		/// calls write into the same one.
		/// </summary>
		private void LogRequest()
		{
			if (this.rawRequest == null)
			{
				this.rawRequest = new TextBuffer2();
			}
			byte[] value = (this.ces != null) ? this.ces : EmptyBytes.hmj;
			this.rawRequest.Py(StringUtil2.xE(value));
			this.rawRequest.Py(StringUtil2.xE(this.cet.g()));
			this.rawRequest.Py("\r\n====================\r\n");
		}

		/// <summary>
		/// Writes bT(), Mh() and the converted bZ() to rawResponse, each followed by a line break,
		/// then the same separator used for requests.
		/// </summary>
		private void LogResponse()
		{
			if (this.rawResponse == null)
			{
				this.rawResponse = new TextBuffer2();
			}
			this.rawResponse.Py(this.bT());
			this.rawResponse.Py("\r\n");
			this.rawResponse.Py(this.Mh());
			this.rawResponse.Py("\r\n");
			this.rawResponse.Py(StringUtil2.xE(this.bZ()));
			this.rawResponse.Py("\r\n====================\r\n");
		}

		public void IgnoreLoginHint(string value)
		{
		}

		public void IgnoreRealm(string value)
		{
		}

		public void IgnoreTemplate(string name, string prefix, string uri, bool flag)
		{
		}

		public void IgnoreCallback(string value)
		{
		}

		public void IgnoreList(string name, string[] values)
		{
		}

		public void IgnoreDomain(string value)
		{
		}

		public void IgnoreSuffix(string value)
		{
		}

		public void IgnoreFlag(string value)
		{
		}

		public void IgnorePair(string name, string value)
		{
		}

		public void IgnoreExtended(string name, string prefix, string uri, bool flag)
		{
		}

		public void IgnoreMapping(string name, string value)
		{
		}

		/// <summary>
		/// Forwards the text to the owned DOM-building parser.
		/// </summary>
		public void ProcessText(string text)
		{
			this.parser.ValidatePath(text);
		}

		/// <summary>
		/// Each of these four entry points throws EdiException with code -1, whatever the argument.
		/// </summary>
		public void UnsupportedSerialize(string value)
		{
			throw new EdiException(-1, "not supported.");
		}

		public void UnsupportedReadBack(string value)
		{
			throw new EdiException(-1, "not supported.");
		}

		public void UnsupportedWrite(string value)
		{
			throw new EdiException(-1, "not supported.");
		}

		public void UnsupportedSetting(string value)
		{
			throw new EdiException(-1, "not supported.");
		}
	}
}

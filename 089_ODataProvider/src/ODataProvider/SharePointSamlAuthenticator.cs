/*
 * Produces the SPOnlineCookie value and exposes its settings and captured traffic through FL keys.
 * GetOnlineCookie joins the application URN with an IDCRL endpoint and passes the auth type and
 * stored token to the inherited Fw. It then calls the inherited u and takes the first Hc entry
 * when IU() is positive. Its finally block records the request and response in two text sinks on
 * every outcome after the URN check. The owner must be a ClientSettings. Most IAuthEvents handlers
 * are empty, and four methods always throw.
 */
using System;

namespace ODataProvider
{
	internal sealed class SharePointSamlAuthenticator : AuthenticatorBase, IAuthEvents
	{
		private int state = 0;

		private ObjectList2 items = null;

		private XmlDocumentReader xmlReader = null;

		private ClientSettings settings = null;

		private bool decryptAssertion = false;

		private string ssoDomain = null;

		private EdiValueSink rawRequest = null;

		private EdiValueSink rawResponse = null;

		private string applicationUrn = "";

		private AudienceCollection audiences = new AudienceCollection();

		private string userRealm = "";

		private string cookieValue = "";

		private string assertionXPath = "/Assertion";

		private string encryptedAssertionXPath = "/EncryptedAssertion";

		private string idcrlType = "";

		private string idcrlEndpoint = "";

		private string idcrlRootDomain = "";

		private string idcrlPolicy = "";

		public SharePointSamlAuthenticator(object owner, object config)
			: base(owner, config)
		{
			this.xmlReader = new XmlDocumentReader(this, config);
			this.xmlReader.mm(true);
			// This cast throws InvalidCastException unless the owner is a ClientSettings.
			this.settings = (ClientSettings)owner;
			this.items = new ObjectList2();
			this.state = 0;
			this.Kq(true);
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
		/// Writes to RawRequest, RawResponse and the IDCRL_ keys are accepted and ignored,
		/// returning "". Writes to the AssertionAudience keys fall through to base.FL.
		/// </summary>
		protected internal override string FL(ArgumentReader z)
		{
			if (z.pa("DecryptAssertion"))
			{
				if (z.pM())
				{
					return this.decryptAssertion.ToString() ?? "";
				}
				this.decryptAssertion = z.pe();
			}
			else if (z.pa("RawRequest"))
			{
				if (z.pM())
				{
					return this.rawRequest.pq() ?? "";
				}
			}
			else if (z.pa("RawResponse"))
			{
				if (z.pM())
				{
					return this.rawResponse.pq() ?? "";
				}
			}
			else if (z.pa("UserRealm"))
			{
				if (z.pM())
				{
					return this.GetUserRealm() ?? "";
				}
				this.SetUserRealm(z.pc());
			}
			else if (z.pa("SSODomain"))
			{
				if (z.pM())
				{
					return this.ssoDomain;
				}
				this.ssoDomain = z.pc();
			}
			else if (z.pa("IDCRL_Type"))
			{
				if (z.pM())
				{
					return this.idcrlType ?? "";
				}
			}
			else if (z.pa("IDCRL_EndPoint"))
			{
				if (z.pM())
				{
					return this.idcrlEndpoint ?? "";
				}
			}
			else if (z.pa("IDCRL_RootDomain"))
			{
				if (z.pM())
				{
					return this.idcrlRootDomain ?? "";
				}
			}
			else if (z.pa("IDCRL_Policy"))
			{
				if (z.pM())
				{
					return this.idcrlPolicy ?? "";
				}
			}
			else
			{
				// SPOnlineCookie is not split on z.pM(), so reading or writing it runs the whole
				// cookie request.
				if (z.pa("SPOnlineCookie"))
				{
					return this.GetOnlineCookie();
				}
				if (z.pa("AssertionXPath"))
				{
					if (z.pM())
					{
						return this.assertionXPath;
					}
					this.assertionXPath = z.pc();
				}
				else if (z.pa("EncryptedAssertionXPath"))
				{
					if (z.pM())
					{
						return this.encryptedAssertionXPath;
					}
					this.encryptedAssertionXPath = z.pc();
				}
				else
				{
					if (z.pa("AssertionAudienceCount") && z.pM())
					{
						// string.Concat turns the result of audiences.i() into text.
						return string.Concat(this.audiences.i());
					}
					if (z.pa("AssertionAudienceValue") && z.pM())
					{
						return this.audiences.j(z.pb());
					}
					return base.FL(z);
				}
			}
			return "";
		}

		public string GetCookieValue()
		{
			return this.cookieValue;
		}

		private string GetOnlineCookie()
		{
			string cookie = "";
			string urn = this.GetApplicationUrn();
			// Error 602 is thrown before the try block, so neither sink is written in that case.
			if (StringHelper.ia(urn))
			{
				throw new ProtocolException(602, "Application URN must be set.");
			}
			string endpoint = this.idcrlEndpoint;
			// An empty endpoint falls back to "/_vti_bin/idcrl.svc/", which is appended to the
			// URN, so a URN "U" yields "U/_vti_bin/idcrl.svc/".
			if (StringHelper.ia(endpoint))
			{
				endpoint = "/_vti_bin/idcrl.svc/";
			}
			string token = this.GetCookieValue();
			string authType;
			// For a stored wsse:BinarySecurityToken element, StringHelper.Mc receives the index
			// just after the first '>' and the index of the last "</", which bound the element's
			// inner text.
			if (token.StartsWith("<wsse:BinarySecurityToken", StringComparison.Ordinal))
			{
				int start = token.IndexOf('>') + 1;
				token = StringHelper.Mc(token, start, token.LastIndexOf("</", StringComparison.Ordinal));
			}
			this.Ka(Buffers.Empty2);
			this.HH(1);
			this.E("utf-8");
			// The authorization text is the auth type, BPOSIDCRL when none is set, then a space
			// and the token.
			authType = this.idcrlType;
			if (StringHelper.ia(authType))
			{
				authType = "BPOSIDCRL";
			}
			this.Fw(authType + " " + token);
			this.JF("");
			try
			{
				this.u(urn + endpoint);
				if (this.IU() > 0)
				{
					cookie = this.Hc(0).ToString();
				}
			}
			finally
			{
				// Recording sits in finally so the exchange is kept even when the call throws.
				this.RecordRequest();
				this.RecordResponse();
			}
			return cookie;
		}

		/// <summary>
		/// Creates the sink on first use, then passes caa (an empty array when caa is null), the
		/// decoded cab.K() and a separator line to its pa. Each exchange is therefore delimited
		/// from the next.
		/// </summary>
		private void RecordRequest()
		{
			if (this.rawRequest == null)
			{
				this.rawRequest = new EdiValueSink();
			}
			byte[] body = ((this.caa != null) ? this.caa : Buffers.Empty2);
			this.rawRequest.pa(StringHelper.DecodeUtf8(body));
			this.rawRequest.pa(StringHelper.DecodeUtf8(this.cab.K()));
			this.rawRequest.pa("\r\n====================\r\n");
		}

		/// <summary>
		/// Passes Yd(), IA() and the UTF-8 decoded IR() to the sink, separated by CRLF and closed
		/// by the same separator line used for requests.
		/// </summary>
		private void RecordResponse()
		{
			if (this.rawResponse == null)
			{
				this.rawResponse = new EdiValueSink();
			}
			this.rawResponse.pa(this.Yd());
			this.rawResponse.pa("\r\n");
			this.rawResponse.pa(this.IA());
			this.rawResponse.pa("\r\n");
			this.rawResponse.pa(StringHelper.DecodeUtf8(this.IR()));
			this.rawResponse.pa("\r\n====================\r\n");
		}

		/// <summary>
		/// The handlers from here through UM have empty bodies, so this class ignores those events.
		/// </summary>
		public void qe(string value)
		{
		}

		public void qY(string value)
		{
		}

		public void Os(string name, string value, string extra, bool flag)
		{
		}

		public void qh(string value)
		{
		}

		public void UJ(string name, string[] values)
		{
		}

		public void qL(string value)
		{
		}

		public void qn(string value)
		{
		}

		public void qI(string value)
		{
		}

		public void Uq(string name, string value)
		{
		}

		public void Ow(string name, string value, string extra, bool flag)
		{
		}

		public void UM(string name, string value)
		{
		}

		/// <summary>
		/// The only handler here that acts: it passes the value to the XML reader's mY.
		/// </summary>
		public void SetRealmHint(string value)
		{
			this.xmlReader.mY(value);
		}

		/// <summary>
		/// m, t, f and S always throw ProtocolException -1 "not supported.".
		/// </summary>
		public void m(string value)
		{
			throw new ProtocolException(-1, "not supported.");
		}

		public void t(string value)
		{
			throw new ProtocolException(-1, "not supported.");
		}

		public void f(string value)
		{
			throw new ProtocolException(-1, "not supported.");
		}

		public void S(string value)
		{
			throw new ProtocolException(-1, "not supported.");
		}
	}
}

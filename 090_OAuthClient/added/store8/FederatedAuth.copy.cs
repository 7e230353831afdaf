// A copy of the class FederatedAuth of src/OAuthClient.9.cs (out of the build: see README), the WS-Trust sign-in that
// GetAuthCookieOperation asks for a SharePoint cookie; it goes when that file builds.
namespace OAuthClient
{
    class FederatedAuth
    {
        /// <summary>
        /// Obtains a SAML token from the security token service and posts it to the site's sign-in
        /// endpoint. Returns the session cookie string and the token expiry, in that order. The
        /// site URL is reduced to https plus the host, so any path or scheme in the input is
        /// ignored.
        /// </summary>
        public static string[] RequestSamlToken(string userName, string password, string siteUrl, MelmeTro.MIRORELItem item, string stsUrl, string appliesTo, EvdeFen.Sql.ILogger logger)
        {
            HttpRequestSettings settings = new HttpRequestSettings(item, logger);
            string host = StringUtil2.GetHostPart(siteUrl);
            siteUrl = "https://" + host;
            settings.SetUrl(siteUrl);
            string response = RequestSecurityToken(settings, stsUrl, appliesTo, userName, password);
            string[] result = SignIn(settings, siteUrl, response);
            return new string[]{result[0], result[1]};
        }

        private static string RequestSecurityToken(HttpRequestSettings settings, string stsUrl, string appliesTo, string userName, string password)
        {
            settings.SetContentType("application/soap+xml");
            DateParser date = new DateParser();
            // The request timestamp is valid for five minutes after creation; the service rejects
            // tokens requested outside that window.
            string format = "yyyy-MM-dd'T'HH:mm:sszzz";
            string created = date.Format(format);
            date.AddMinutes(5);
            string expires = date.Format(format);
            TextBuilder2 envelope = new TextBuilder2();
            envelope.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            envelope.Append("\r\n<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">");
            envelope.Append("\r\n  <s:Header>");
            envelope.Append("\r\n    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>");
            envelope.Append("\r\n    <a:ReplyTo>");
            envelope.Append("\r\n      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>");
            envelope.Append("\r\n    </a:ReplyTo>");
            envelope.Append("\r\n    <a:To s:mustUnderstand=\"1\">");
            envelope.Append(stsUrl);
            envelope.Append("</a:To>");
            envelope.Append("\r\n    <o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">");
            envelope.Append("\r\n      <u:Timestamp Id=\"Timestamp\">");
            envelope.Append("\r\n        <u:Created>");
            envelope.Append(created);
            envelope.Append("</u:Created>");
            envelope.Append("\r\n        <u:Expires>");
            envelope.Append(expires);
            envelope.Append("</u:Expires>");
            envelope.Append("\r\n      </u:Timestamp>");
            envelope.Append("\r\n      <o:UsernameToken>");
            envelope.Append("\r\n        <o:Username>");
            // The user name and password are inserted into the XML as given, so markup characters
            // in them change the envelope.
            envelope.Append(userName);
            envelope.Append("</o:Username>");
            envelope.Append("\r\n        <o:Password>");
            envelope.Append(password);
            envelope.Append("</o:Password>");
            envelope.Append("\r\n      </o:UsernameToken>");
            envelope.Append("\r\n    </o:Security>");
            envelope.Append("\r\n  </s:Header>");
            envelope.Append("\r\n  <s:Body>");
            envelope.Append("\r\n    <t:RequestSecurityToken xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">");
            envelope.Append("\r\n      <wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\">");
            envelope.Append("\r\n        <a:EndpointReference>");
            envelope.Append("\r\n          <a:Address>");
            envelope.Append(appliesTo);
            envelope.Append("</a:Address>");
            envelope.Append("\r\n        </a:EndpointReference>");
            envelope.Append("\r\n      </wsp:AppliesTo>");
            envelope.Append("\r\n      <t:KeyType>http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey</t:KeyType>");
            envelope.Append("\r\n      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>");
            envelope.Append("\r\n    </t:RequestSecurityToken>");
            envelope.Append("\r\n  </s:Body>");
            envelope.Append("\r\n</s:Envelope>");
            HttpRequestProcessor request = new HttpRequestProcessor(settings);
            request.SetBody(envelope.ToString());
            // The URL is set on the shared settings after the processor is created, so the
            // processor must read it at send time for the request to go to the token service.
            settings.SetUrl(stsUrl);
            settings.SetEncodeSensitivePostData(true);
            ReceiverAdapter adapter = new ReceiverAdapter();
            return adapter.Execute(request, "POST");
        }

        private static string[] SignIn(HttpRequestSettings settings, string siteUrl, string response)
        {
            StreamClient reader = new StreamClient();
            reader.Append(response);
            // Both the assertion and its expiry are required. A SOAP fault's detail text is
            // surfaced when present, and a generic message is used otherwise.
            if (!reader.Contains("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/Assertion"))
            {
                if (reader.Contains("/Envelope/Body/Fault/Detail/Text"))
                {
                    reader.SetTitle("/Envelope/Body/Fault/Detail/Text");
                    throw new MelmeTro.MIRORELException("500", reader.GetHint());
                }
                else
                {
                    throw new MelmeTro.MIRORELException("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
                }
            }

            if (!reader.Contains("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires"))
            {
                if (reader.Contains("/Envelope/Body/Fault/Detail/Text"))
                {
                    reader.SetTitle("/Envelope/Body/Fault/Detail/Text");
                    throw new MelmeTro.MIRORELException("500", reader.GetHint());
                }
                else
                {
                    throw new MelmeTro.MIRORELException("500", "0 Unrecognized response when getting Federated Active Directory authentication, please check your credentials.");
                }
            }

            reader.SetTitle("/Envelope/Body/RequestSecurityTokenResponse/Lifetime/Expires");
            string expires = reader.GetHint();
            reader.SetTitle("/Envelope/Body/RequestSecurityTokenResponse");
            settings.SetContentType("application/x-www-form-urlencoded");
            settings.SetUrl(siteUrl + "/_trust/");
            HttpRequestProcessor request = new HttpRequestProcessor(settings);
            request.AddFormField("wresult", reader.GetNote());
            request.AddFormField("wctx", siteUrl);
            request.AddFormField("wa", "wsignin1.0");
            // Send errors are swallowed on purpose, because the sign-in post can end in a status
            // the processor treats as an error while still having set the cookies. Success is
            // judged only by the cookies collected below.
            try
            {
                request.Send();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                request.Close();
            }

            TextBuilder2 cookies = new TextBuilder2();
            HeaderCollection headers = request.GetResponseCookies();
            AttributeEnumerator keys = headers.GetKeys();
            int count = 0;
            // Joins the cookies as "name=value;name=value" for later Cookie headers. Example: two
            // cookies give "A=1;B=2".
            while (keys.HasMore())
            {
                if (count > 0)
                {
                    cookies.Append(";");
                }

                string name = StringUtil2.DecodeValue(keys.Next());
                string value = StringUtil2.DecodeValue(headers.Get(name));
                cookies = cookies.Append(name).Append("=").Append(value);
                count++;
            }

            return new string[]{cookies.ToString(), expires};
        }
    }
}

namespace OAuthClient
{
	/// <summary>
	/// What FederatedAuth calls, as added/data5/knot/XmlCursor.knot.cs writes it for the same file (that knot file is out;
	/// these go with this copy): GetHostPart the host of a site's URL, DecodeValue a cookie's name or value percent-decoded,
	/// Send the form posted.
	/// </summary>
	public static partial class StringUtil2
	{
		public static string GetHostPart(string url)
		{
			System.Uri uri;
			return System.Uri.TryCreate(url, System.UriKind.Absolute, out uri) ? uri.Host : url;
		}

		public static string DecodeValue(object value)
		{
			return value == null ? null : System.Net.WebUtility.UrlDecode(value.ToString());
		}
	}

	internal partial class HttpRequestProcessor
	{
		public void Send() { this.SendRequest("post"); }
	}
}

/*
 * Requests an OAuth access token and provides OAuth setup shared with other operations.
 * CreateOAuthRequest builds OAuthSettings from the context, with the authorize URL derived from
 * siteurl. SetOAuthOutputs writes the token, refresh token and expiry into one pushed item. Exec
 * takes the host name from siteURL and the realm from the www-authenticate header of a Bearer
 * request to the site. From these it builds the token URL and the client_id and resource
 * parameters, requests the token, and writes the outputs.
 */
using System;

namespace OAuthClient
{
	/// <summary>
	/// Retrieve a OAuth access token
	/// </summary>
	internal class OAuthHelper : MelmeTro.MIRORELOperation {

		public static OAuthSettings CreateOAuthRequest(MelmeTro.MIRORELContext context) {
			
			OAuthSettings OAuthObj = OAuthSettings.CreateFromContext(context);

			OAuthObj.Version("2.0");
			// The path is appended to siteurl as given, so a siteurl ending in /sites/a gives
			// /sites/a/_layouts/oauthauthorize.aspx.
			OAuthObj.AuthorizeUrl(context.GetInput("siteurl") + "/_layouts/oauthauthorize.aspx");

			OAuthObj.CallbackUrl(context.GetInput("CallbackUrl"));
			OAuthObj.SuccessMessage("SharePoint Authorization Successful!");
			OAuthObj.FailureMessage("SharePoint Authorization Failed!");
			OAuthObj.RequestTokenUrl(context.GetInput("access_token_url"));

			return OAuthObj;
		}

		public static void SetOAuthOutputs(MelmeTro.MIRORELContext context, OAuthSettings Obj) {
			context.SetOutput("OAuthAccessToken", Obj.Token());
			// refresh_token and expires_in are read from the token parameters that the token
			// request fills in.
			context.SetOutput("OAuthRefreshToken", (String) Obj.TokenParams().Get("refresh_token"));
			context.SetOutput("ExpiresIn", (String) Obj.TokenParams().Get("expires_in"));
			
			context.PushItem();
		}

        public String Info() {
			return "";
		}

		public void Exec(MelmeTro.MIRORELContext context) {
			OAuthSettings obj = CreateOAuthRequest(context);
            
			string hostName = ExtractHostName(context.GetInput("siteURL"));
			// The realm costs a network round trip to the site, and both values are checked before
			// any token request is made.
			string realm = GetRealm(context, context.GetInput("siteURL"));

			if (StringUtil2.IsNullOrEmpty(hostName)) {
				throw new MelmeTro.MIRORELException("SharePoint Exception", "Retrieving SharePoint host name failed.");
			}
			if (StringUtil2.IsNullOrEmpty(realm)) {
				throw new MelmeTro.MIRORELException("SharePoint Exception", "Retrieving SharePoint realm failed.");
			}
			
			// The realm fills {0} of AccessTokenUrlFormat.
			obj.AccessTokenUrl(StringUtil2.Format(AccessTokenUrlFormat, realm));
			
			HeaderCollection parameters = new HeaderCollection();
			// With client_id abc, host h and realm r, this gives client_id abc@r and resource
			// SharePointPrincipalId/h@r.
			parameters.Put("client_id", context.GetInput("client_id") + "@" + realm);
			parameters.Put("resource", SharePointPrincipalId + "/" + hostName + "@" + realm);
			obj.PostDataParams(parameters);
			
			OAuthSignatureBuilder.RequestAccessToken(obj, context, true, 1); 

			SetOAuthOutputs(context, obj);
			}

		protected internal static string ExtractHostName(string url) {
			int startIndex = url.IndexOf("//");
			if (startIndex != -1) {
				int endIndex = url.IndexOf(':', startIndex + 2);
				int endIndex2 = url.IndexOf('/', startIndex + 2);
				if (endIndex == -1 || (endIndex2 != -1 && endIndex2 < endIndex)) {
					if (endIndex2 != -1) {
						return StringHelper.Substring(url, startIndex + 2, endIndex2);
					}
					else {
						return StringHelper.Substring(url, startIndex + 2);
					}
				}
				else {
					return StringHelper.Substring(url, startIndex + 2, endIndex);
				}
			}
			return null;
		}

		protected internal static string GetRealm(MelmeTro.MIRORELContext context, string endpoint) {
            MelmeTro.MIRORELItem item = context.CreateItem();
            StringUtil2.CopyItem(context.GetInputItem(), item, false);

			HttpRequestSettings dOauth = new HttpRequestSettings(item, ProviderUtilities.GetLogger(context));

			HttpRequestProcessor httpClient = new HttpRequestProcessor(dOauth);


			// Any exception from this request is swallowed; only the response headers are used
			// afterwards.
			try {
				dOauth.SetAuthorization("Bearer");
				dOauth.SetUrl(endpoint);
				httpClient.Execute();
			}
			catch (Exception) {
			}
            HeaderCollection header = httpClient.GetResponseHeaders();

			string value = null;

			string isengardDomain = null;
            AttributeEnumerator keys = header.GetKeys();

			// If several header names match www-authenticate ignoring case, the last one read
			// wins.
			while (keys.HasNext()) {
				string key = (String) keys.Next();
				if (StringUtil2.EqualsIgnoreCase("www-authenticate",key)) {
					value = (string) header.Get(key);
				}
			}
			
			if (StringUtil2.IsNullOrEmpty(value)) { return null; }

			// The header is split on commas. A part starting exactly with "Bearer realm=" yields
			// the text after those 13 characters; if that text starts with a quote, the quote and
			// the last character are removed. For example, Bearer realm="r1" gives r1, and a later
			// matching part overrides an earlier one.
			string [] targets = StringHelper.Split(value, ",");
			if ((targets == null) || (targets.Length == 0)) { return null; }
			
			for(int i = 0; i < targets.Length; i++) {
				string target = targets[i];
				if(target.StartsWith("Bearer realm=")) {
					isengardDomain = StringHelper.Substring(target, 13);
					if (isengardDomain.StartsWith("\"")) {
						isengardDomain = StringHelper.Substring(isengardDomain, 1, isengardDomain.Length - 1);
					}
				}
			}

			return isengardDomain;
		}

		/// <summary>
		/// {0} is replaced by the realm found by GetRealm.
		/// </summary>
		protected internal static string AccessTokenUrlFormat = "https://accounts.accesscontrol.windows.net/{0}/tokens/OAuth/2";
		protected internal static string SharePointPrincipalId = "00000003-0000-0ff1-ce00-000000000000";
	}
}

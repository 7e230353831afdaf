/*
 * Exchanges an OAuth refresh token for new tokens at the SharePoint access token endpoint. Exec
 * derives the host name and realm from siteURL, posts client_id and resource with @realm appended,
 * and sends the request. On a MIRORELException it parses the response body with JsonItemParser,
 * whose items reach SinkContext, and whichever path that takes, the original exception is what
 * leaves Exec.
 */
using System;
using MelmeTro;


namespace OAuthClient
{
	internal class RefreshOAuthToken : MIRORELOperation, IItemReceiver {
	
		public void Exec(MIRORELContext context) {
			OAuthSettings service = OAuthHelper.CreateOAuthRequest(context);
			try {
				service.GrantType("refresh");
                string HostName = OAuthHelper.ExtractHostName(context.GetInput("siteURL"));
                string Realm = OAuthHelper.GetRealm(context, context.GetInput("siteURL"));
				
                // An empty host name or realm, as judged by StringUtil2.Tk, stops the refresh
                // before any request is sent.
                if (StringUtil2.Tk(HostName))
					throw new MIRORELException("SharePoint Exception", "Retrieving SharePoint host name failed.");
				
                if (StringUtil2.Tk(Realm))
                    throw new MIRORELException("SharePoint Exception", "Retrieving SharePoint realm failed.");
				
                service.AccessTokenUrl(StringUtil2.ut(OAuthHelper.AccessTokenUrlFormat, Realm));
				
                HeaderCollection kvps = new HeaderCollection();
				// Both values carry @realm; for example, client id abc and realm R give abc@R.
				// resource is the principal id, then /host, then @R.
				kvps.t("client_id", context.GetInput("client_id") + "@" + Realm);
				kvps.t("resource", OAuthHelper.SharePointPrincipalId + "/" + HostName + "@" + Realm);
				
                service.PostDataParams(kvps);
				service.RefreshToken(context.GetInput("oauthrefreshtoken"));

				OAuthSignatureBuilder.k(service, context, true, 0);
				OAuthHelper.SetOAuthOutputs(context, service);
				
			} catch (MIRORELException exx) {
	
				// This inner catch covers every exception from parsing, including one thrown by
				// SinkContext, and rethrows exx in its place.
				try {
					string failResp = service.ResponseBody();
					JsonItemParser proc = new JsonItemParser(context);
					proc.SetItemSink(this);
					proc.ParseJson(failResp);
				} catch (Exception) {
					throw exx;
				}
				throw exx;
			}
		} // End of Exec() method

		public void SinkContext(MIRORELContext context) {
			// This turns the item's message attribute into an exception with code 500.
			String sout = context.GetOutputItem().GetAttr("message");
			throw ResourceStrings.CreateException("500", sout, new Object[] { });
		}// End of SinkContext()
		
		public void SinkItems(ItemList<MIRORELItem> ret) {
		}// End of SinkItems()

		public string Info() {
			return "";
		}
	}// End of class RefreshOAuthToken
} // End of namespace

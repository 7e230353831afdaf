/*
 * Builds an OAuth authorization URL from the shared OAuthHelper settings and returns it in one
 * pushed item. Scope is added when given. The grant_type input is sent under the response_type
 * parameter.
 */
using System;
namespace OAuthClient
{
	/// <summary>
	/// Get the authorization url.
	/// </summary>
	internal class GetAuthorizationUrlOperation : MelmeTro.MIRORELOperation {
		
		public String Info() {
			return "";
		}

		public void Exec(MelmeTro.MIRORELContext context) {
			OAuthSettings oauthObj = OAuthHelper.CreateOAuthRequest(context);

			if (!(StringUtil2.IsNullOrEmpty(context.GetInput("scope")))) {
				oauthObj.TokenParams().Put("scope", context.GetInput("scope"));
			}


			if (!(StringUtil2.IsNullOrEmpty(context.GetInput("grant_type")))) {
				oauthObj.TokenParams().Put("response_type", context.GetInput("grant_type"));
			}

			string url = OAuthSignatureBuilder.GetAuthorizationUrl(oauthObj, context, true);

			context.SetOutput("url", url);
			
			context.PushItem();
		}
	}
}

/*
 * Builds the Box OAuth authorization URL. Exec creates OAuth settings from the context, sets
 * version 2.0 and the authorize_url input, and adds scope gcm for ADMIN impersonation and any
 * grant_type input as token parameters. It then returns the text produced by
 * OAuthSignatureBuilder.q as the url output.
 */
using System;
using MelmeTro;

namespace OAuthClient {
	internal class GetAuthorizationUrlOperation2 : MIRORELOperation
	{
		public void Exec(MIRORELContext context)
		{
			OAuthSettings settings = OAuthSettings.CreateFromContext(context);
			context.SetOutput("url", this.BuildAuthorizationUrl(settings, context));
			context.PushItem();
		}
		public string BuildAuthorizationUrl(OAuthSettings settings, MIRORELContext context)
		{
			MIRORELItem inputItem = context.CreateItem();
			StringUtil2.Ji(context.GetInputItem(), inputItem, false);
			settings.Version("2.0");
			settings.AuthorizeUrl(context.GetInput("authorize_url"));
			if(StringUtil2.kC(context.GetInput("ImpersonateUserMode"), "ADMIN"))
				settings.TokenParams().t("scope", "gcm");
			if (!StringUtil2.Tk(context.GetInput("grant_type")))
				settings.TokenParams().t("grant_type", context.GetInput("grant_type"));
			return OAuthSignatureBuilder.q(settings, context, true);
		}

		public string Info()
		{
			return null;
		}
	}
}

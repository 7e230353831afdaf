/*
 * Fetches OAuth tokens. Exec builds OAuthSettings from the context, adds the scope, runs the
 * PrepareState hook and calls OAuthSignatureBuilder.k, passing 0 when AuthMode matches WEB under
 * kC and 1 otherwise. HandleError turns provider error parameters and a timeout into clearer
 * messages. On success, the access token, refresh token and ExpiresIn are written as one pushed
 * item.
 */
using System;
using System.Threading;
using MelmeTro;

namespace OAuthClient
{
	class OAuthGetTokensOperation : MelmeTro.MIRORELOperation
	{
		protected internal string authMode;

		protected internal OAuthSettings oauthState;

		public void Exec(MelmeTro.MIRORELContext a)
		{
			this.oauthState = OAuthSettings.CreateFromContext(a);

			if (!StringUtil2.Tk(a.GetInput("scope")))
			{
				this.oauthState.TokenParams().t("scope", a.GetInput("scope"));
			}
			
			this.authMode = a.GetInput("AuthMode");
			this.PrepareState(a, this.oauthState);

			try
			{
				if (!StringUtil2.Tk(this.authMode) && StringUtil2.kC(this.authMode, "WEB"))
				{
					OAuthSignatureBuilder.k(this.oauthState, a, true, 0);
				}
				else
				{
					OAuthSignatureBuilder.k(this.oauthState, a, true, 1);
				}
			}
			catch (MelmeTro.MIRORELException ex)
			{
				this.HandleError(ex);
			}

			// Sits after the try, so output is written only when k succeeds or an overriding
			// HandleError returns; the base HandleError throws on every path.
			this.WriteTokenOutputs(a, this.oauthState);
		}

		public virtual void PrepareState(MelmeTro.MIRORELContext a, OAuthSettings b)
		{
		}

		public virtual void WriteTokenOutputs(MelmeTro.MIRORELContext a, OAuthSettings b)
		{
			a.SetOutput("OAuthAccessToken", b.Token());
			a.SetOutput("OAuthRefreshToken", b.RefreshToken());
			a.SetOutput("ExpiresIn", "" + b.SelectedIndex());
			a.PushItem();
		}

		public virtual void HandleError(MelmeTro.MIRORELException a)
		{
			HeaderCollection headerCollection = this.oauthState.UrlParams();
			// b names the callback parameter holding the error description, from StringUtil2.kq
			// over the errorDescriptionParameterName input and "error".
			string b = StringUtil2.kq(this.oauthState.Context().GetInput("errorDescriptionParameterName"), "error");
			string text = (string)headerCollection.k("error");
			bool flag = StringUtil2.kC(this.oauthState.CallbackUrl(), "https://oauth.provider.example/oauth/");

			// Applies only when the callback parameters carry an error and StringUtil2.Tk is true
			// for the verifier. The message reads "error : description", and for the provider
			// callback URL both parts go through StringUtil2.Es first.
			if (!StringUtil2.Tk(text) && StringUtil2.Tk(this.oauthState.Verifier()))
			{
				if (flag)
				{
					text = StringUtil2.Es(text);
				}
				string text2 = (string)headerCollection.k(b);
				if (!StringUtil2.Tk(text2))
				{
					if (flag)
					{
						text = text + " : " + StringUtil2.Es(text2);
					}
					else
					{
						text = text + " : " + text2;
					}
				}

				throw ConnectionErrorFactory.CreateException("500", text);
			}

			if (a.GetMessage().Equals("Timeout. Please try again."))
			{
				throw ConnectionErrorFactory.CreateException("500", "Request timed out. Either there is a server issue, or you've entered wrong credentials or wrong callback url.");
			}

			throw a;
		}

		public string Info()
		{
			return "";
		}
	}
}

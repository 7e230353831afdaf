/*
 * Refreshes OAuth tokens by setting grant type "refresh" on settings built from the context and
 * calling OAuthSignatureBuilder.k with mode 0. Outputs are written inside the try, so a failure
 * skips them and goes to HandleError, which rethrows unless overridden.
 */
using MelmeTro;

namespace OAuthClient
{
	class OAuthRefreshTokenOperation : MelmeTro.MIRORELOperation
	{
		protected internal OAuthSettings oauthState;

		public string Info()
		{
			return null;
		}

		public void Exec(MelmeTro.MIRORELContext a)
		{
			this.oauthState = OAuthSettings.CreateFromContext(a);
			this.oauthState.GrantType("refresh");
			this.PrepareState(a, this.oauthState);
			try
			{
				OAuthSignatureBuilder.k(this.oauthState, a, true, 0);
				WriteTokenOutputs(a, this.oauthState);
			}
			catch (MelmeTro.MIRORELException ex)
			{
				this.HandleError(ex);
			}
		}

		public virtual void PrepareState(MelmeTro.MIRORELContext a, OAuthSettings b)
		{
		}

		public virtual void HandleError(MelmeTro.MIRORELException a)
		{
			throw a;
		}

		public virtual void WriteTokenOutputs(MelmeTro.MIRORELContext a, OAuthSettings b)
		{
			a.SetOutput("OAuthAccessToken", b.Token());
			a.SetOutput("OAuthRefreshToken", b.RefreshToken());
			a.SetOutput("ExpiresIn", "" + b.SelectedIndex());
			a.PushItem();
		}
	}
}

/*
 * Produces an OAuth authorization URL. It builds OAuthSettings from the context and adds the scope
 * input as a token parameter when StringUtil2.Tk is false for it. It then gets the URL from
 * OAuthSignatureBuilder.q and pushes one item with a url output. PrepareState, RethrowError and
 * WriteUrlOutput are virtual hooks.
 */
using MelmeTro;

namespace OAuthClient
{
	class OAuthGetAuthorizationUrlOperation : MelmeTro.MIRORELOperation
	{
		public string Info()
		{
			return "";
		}

		public void Exec(MelmeTro.MIRORELContext a)
		{
			OAuthSettings b = OAuthSettings.CreateFromContext(a);
			if (!StringUtil2.Tk(a.GetInput("scope")))
			{
				b.TokenParams().t("scope", a.GetInput("scope"));
			}
			this.PrepareState(a, b);

			try
			{
				string a2 = OAuthSignatureBuilder.q(b, a, true);
				this.WriteUrlOutput(a, a2);
			}
			catch (MelmeTro.MIRORELException ex)
			{
				this.RethrowError(ex);
			}
		}

		public virtual void PrepareState(MelmeTro.MIRORELContext a, OAuthSettings b)
		{
		}

		public virtual void RethrowError(MelmeTro.MIRORELException a)
		{
			throw a;
		}

		public virtual void WriteUrlOutput(MelmeTro.MIRORELContext a, string b)
		{
			a.SetOutput("url", b);
			a.PushItem();
		}
	}
}

namespace OAuthClient
{
	/// <summary>The SAML builder's name for the sign-in's authorization value (Authenticate); it goes in with src/SamlAssertionBuilder.cs.</summary>
	internal partial class SamlAssertionBuilder
	{
		public string GetAuthorizationValue(MelmeTro.MIRORELContext context) { return this.Authenticate(context); }
	}
}

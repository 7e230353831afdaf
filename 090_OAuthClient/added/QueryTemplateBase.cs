namespace OAuthClient
{
	/// <summary>The base of the SharePoint CAML query templates (CamlQueryTemplates): no member is called on it.</summary>
	internal interface Qrv
	{
	}
}

namespace OAuthClient
{
	/// <summary>
	/// OneDrive's sign-in operations that QueryLib's AuthRouter runs (ConnectionOperation: lg for the authorization URL,
	/// lr for the access token): OAuthOperations is the Microsoft Graph storage of SharePoint and OneDrive, and these are
	/// the Graph sign-in's own, GraphAuthorizeOperation and GraphAccessTokenOperation, which SharePoint Online runs.
	/// </summary>
	internal partial class OAuthOperations
	{
		internal sealed class lg : GraphAuthorizeOperation
		{
		}

		internal sealed class lr : GraphAccessTokenOperation
		{
		}
	}
}

namespace SqlFunctions
{
	internal partial class OAuthConnection
	{
		// GetTokenState's answers (from its callers): no token, no expiry or timestamp, valid, expiring soon, expired
		protected internal enum TokenState
		{
			Missing,
			Incomplete,
			Valid,
			ExpiringSoon,
			Expired
		}
	}
}

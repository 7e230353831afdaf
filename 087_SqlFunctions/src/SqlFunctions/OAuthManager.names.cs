namespace SqlFunctions
{
	/// <summary>The stored OAuth tokens cleared (SaveTokenUnderLock: under the token store's "oauth" lock, every persisted
	/// setting emptied and the settings written back), under the name RESET CREDENTIALS calls on each retrying access of
	/// the chain (ResetStatement); 089's twin ResetStatement calls the same body ClearTokens on its OAuthManager.</summary>
	internal static class OAuthManagerNames
	{
		public static void ResetCredentials(this OAuthManager manager) { manager.SaveTokenUnderLock(); }
	}
}

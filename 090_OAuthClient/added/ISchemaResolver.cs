namespace OAuthClient
{
	/// <summary>
	/// A table of connection-property records, read token by token by TokenCursor. Each catalog names
	/// its own reading method; it maps GetTokens to it in one line.
	/// </summary>
	internal interface ISchemaResolver
	{
		string[] GetTokens();
	}
}

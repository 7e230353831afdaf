namespace SqlFunctions
{
	/// <summary>ConnectionProperties' GetValue as JwtAssertionBuilder reads its settings by name.</summary>
	internal partial interface ConnectionProperties
	{
		// JwtAssertionBuilder's "OAuthJWTIssuedAt"/"OAuthJWTExpiration": a named property as text, GetStringProperty (No)
		string GetValue(string name) { return this.GetStringProperty(name); }
	}
}

namespace OAuthClient
{
	/// <summary>The schemas that a user-defined schema source (ISchemaDefinition) gives the driver: their names and each text.</summary>
	internal interface ISchemaProvider
	{
		ItemList<string> ListSchemas();

		string GetSchema(string name);
	}
}

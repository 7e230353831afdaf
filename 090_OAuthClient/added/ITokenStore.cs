namespace System.Data.CData.REST
{
	/// <summary>
	/// Keeps the OAuth tokens of a connection outside the driver. The lock calls frame a refresh,
	/// so that two connections sharing a token do not refresh it at the same time.
	/// </summary>
	public interface ITokenStore
	{
		string ReadToken(string TokenName);

		void WriteToken(string TokenName, string Token);

		void AcquireLock(string TokenName, int MaxWaitMs);

		void ReleaseLock(string TokenName);
	}

	/// <summary>Gives the token store of a context (one per connection).</summary>
	public interface ITokenStoreFactory
	{
		ITokenStore GetStore(string context);
	}

	/// <summary>Supplies the schema (.rsd) texts of a connection instead of the Location folder.</summary>
	public interface ISchemaDefinition
	{
		System.Collections.Generic.List<string> ListSchemas();

		string GetSchema(string schemaName);
	}

	/// <summary>The kind of a RESTException.</summary>
	public enum ExceptionKind
	{
		OtherError = 0,
		ConfigurationError = 1,
		AuthenticationError = 2,
		SqlSyntaxError = 3,
		NetworkError = 4,
		PermissionsError = 5,
		ApiLimitError = 6,
		CertValidation = 7,
		DynamicsSQL = 8
	}
}

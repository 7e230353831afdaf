using System.Data.CData.Connect;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// A schema definition that ConnectConnection.SetSchemaDefinition merges in, as the connection's token source: its tokens are the
	/// schema names, and a name normalizes to that schema's definition (the metadata caches read it in place of a schema file).
	/// </summary>
	internal sealed class SchemaDefinitionAdapter : ITokenSource
	{
		private readonly ISchemaDefinition definition;

		public SchemaDefinitionAdapter(ISchemaDefinition definition)
		{
			this.definition = definition;
		}

		public ItemList<string> GetTokens()
		{
			return new ItemList<string>(definition.ListSchemas());
		}

		public string Normalize(string token)
		{
			return definition.GetSchema(token);
		}
	}
}

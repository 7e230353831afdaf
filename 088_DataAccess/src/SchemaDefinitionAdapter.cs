using System.Data.CData.GoogleAnalytics;

namespace DataAccess
{
	/// <summary>
	/// A schema definition that GoogleAnalyticsConnection.SetSchemaDefinition hands the engine (SetContextState): its key
	/// names are the schema names and a name gives that schema's definition, as SchemaProvider does by reflection for an
	/// object of the same shape (ListSchemas, GetSchema); 087's twin SchemaDefinitionAdapter.
	/// </summary>
	internal sealed class SchemaDefinitionAdapter : IKeyNameProvider
	{
		private readonly ISchemaDefinition definition;

		public SchemaDefinitionAdapter(ISchemaDefinition definition)
		{
			this.definition = definition;
		}

		public ItemList2<string> GetKeyNames()
		{
			return new ItemList2<string>(definition.ListSchemas());
		}

		public string GetKeyName(string name)
		{
			return definition.GetSchema(name);
		}
	}
}

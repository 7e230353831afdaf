/*
 * Data holder for one parsed JSON Schema node: scalar attributes, maps of constraints and other
 * keywords, and one collection of child schemas for each subschema keyword. Every field starts
 * empty except ResolvedName, which stays null until a $ref is resolved.
 */
namespace DataAccess
{
	class SchemaModel
	{
		public string Id = "";

		public string PropertyName = "";

		/// <summary>
		/// JsonSchemaParser can replace this list, and RequiredNames, with null when an array form
		/// was empty.
		/// </summary>
		public ItemList<string> TypeNames = new ItemList<string>();

		public string Title = "";

		public string Description = "";

		public string SchemaUri = "";

		public string Path = "";

		public string ResolvedName;

		public KeyValueMap<string, string> Constraints = new KeyValueMap<string, string>();

		public ItemList<string> RequiredNames = new ItemList<string>();

		public ItemList<SchemaModel> PropertySchemas = new ItemList<SchemaModel>();

		public ItemList<SchemaModel> ItemSchemas = new ItemList<SchemaModel>();

		public KeyValueMap<string, SchemaModel> DefinitionSchemas = new KeyValueMap<string, SchemaModel>();

		public ItemList<SchemaModel> DependentSchemas = new ItemList<SchemaModel>();

		public ItemList<SchemaModel> ChildSchemas = new ItemList<SchemaModel>();

		public ItemList<SchemaModel> ContainsSchemas = new ItemList<SchemaModel>();

		public ItemList<SchemaModel> AnyOfSchemas = new ItemList<SchemaModel>();

		public ItemList<SchemaModel> AllOfSchemas = new ItemList<SchemaModel>();

		public ItemList<SchemaModel> OneOfSchemas = new ItemList<SchemaModel>();

		public KeyValueMap<string, ItemList<string>> DependentRequired = new KeyValueMap<string, ItemList<string>>();

		public KeyValueMap<string, string> OtherKeywords = new KeyValueMap<string, string>();
	}
}

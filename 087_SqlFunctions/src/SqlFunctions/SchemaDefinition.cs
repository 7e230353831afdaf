/*
 * Plain data record for one schema or subschema as built by JsonSchemaParser. It holds scalar
 * fields, keyword and extra-property maps, and a list of nested definitions for each container
 * keyword. Every field except Ref starts non-null and empty. The parser may later set Types and
 * Required to null when no array values were buffered.
 */
using System;
namespace SqlFunctions {
	class SchemaDefinition {
		public String Ref;
		public String Id = "";
		public String Name = "";
		public TypedList<String> Types = new TypedList<String>();
		public String Title = "";
		public String Description = "";
		public String Schema = "";
		public String Path = "";
		public TypedHashtable<String, String> Keywords = new TypedHashtable<String, String>();
		public TypedList<String> Required = new TypedList<String>();
		public TypedList<SchemaDefinition> Properties = new TypedList<SchemaDefinition>();
		public TypedList<SchemaDefinition> Items = new TypedList<SchemaDefinition>();
		/// <summary>
		/// Keyed by the element path in effect when the entry was attached, not by the definition's
		/// own name.
		/// </summary>
		public TypedHashtable<String, SchemaDefinition> Definitions = new TypedHashtable<String, SchemaDefinition>();
		public TypedList<SchemaDefinition> DependentSchemas = new TypedList<SchemaDefinition>();
		public TypedList<SchemaDefinition> Children = new TypedList<SchemaDefinition>();
		public TypedList<SchemaDefinition> Contains = new TypedList<SchemaDefinition>();
		public TypedList<SchemaDefinition> AnyOf = new TypedList<SchemaDefinition>();
		public TypedList<SchemaDefinition> AllOf = new TypedList<SchemaDefinition>();
		public TypedList<SchemaDefinition> OneOf = new TypedList<SchemaDefinition>();
		/// <summary>
		/// Replaced as a whole by SchemaFrame.SetDependentRequired rather than filled in place.
		/// </summary>
		public TypedHashtable<String, TypedList<String>> DependentRequired = new TypedHashtable<String, TypedList<String>>();
		public TypedHashtable<String, String> ExtraProperties = new TypedHashtable<String, String>();

		public SchemaDefinition()
		{
		}
	}
}

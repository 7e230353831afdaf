/*
 * Pairs a container name with the SchemaDefinition that receives children while JsonSchemaParser
 * is inside that container. Each Add method appends a child to the matching collection of that
 * definition. PutKeyword and PutExtraProperty write scalar entries into it. The parser compares
 * Key with its containerKey to decide whether to take this frame's definition or attach to it.
 */
using System;
namespace SqlFunctions {
	sealed class SchemaFrame {
		internal SchemaDefinition Definition;
		internal String Key = "";
		internal SchemaFrame(String key, SchemaDefinition definition)
		{
			Key = key;
			Definition = definition;
		}

		public void AddProperty(SchemaDefinition child)
		{
			Definition.Properties.Add(child);
		}

		public void AddItem(SchemaDefinition child)
		{
			Definition.Items.Add(child);
		}

		public void AddDefinition(String path, SchemaDefinition child)
		{
			Definition.Definitions.Put(path, child);
		}

		public void AddDependentSchema(SchemaDefinition child)
		{
			Definition.DependentSchemas.Add(child);
		}

		public void AddAllOf(SchemaDefinition child)
		{
			Definition.AllOf.Add(child);
		}

		public void AddAnyOf(SchemaDefinition child)
		{
			Definition.AnyOf.Add(child);
		}

		public void AddChild(SchemaDefinition child)
		{
			Definition.Children.Add(child);
		}

		public void AddOneOf(SchemaDefinition child)
		{
			Definition.OneOf.Add(child);
		}

		public void AddContains(SchemaDefinition child)
		{
			Definition.Contains.Add(child);
		}

		/// <summary>
		/// Replaces the whole table. The parser creates a fresh table after each call, so each
		/// definition keeps its own.
		/// </summary>
		public void SetDependentRequired(TypedHashtable<String, TypedList<String>> values)
		{
			Definition.DependentRequired = values;
		}

		public void PutKeyword(String name, String value)
		{
			Definition.Keywords.Put(name, value);
		}

		public void PutExtraProperty(String name, String value)
		{
			Definition.ExtraProperties.Put(name, value);
		}

		public String GetKey()
		{
			return Key;
		}

		public SchemaDefinition GetDefinition()
		{
			return Definition;
		}
	}
}

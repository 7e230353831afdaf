/*
 * Pairs a SchemaModel under construction with the parent key current when the frame was made, and
 * gives JsonSchemaParser methods that add child schemas, constraints and other keywords to that
 * model's collections. Name is matched against the element being closed to decide whether the
 * frame itself is the finished child.
 */
using System;

namespace DataAccess
{
	sealed class SchemaFrame
	{
		internal string Key;

		internal string Name;

		internal SchemaModel Schema = null;

		internal SchemaFrame(string key, SchemaModel schema) 
		{
			this.Key = key;
			this.Schema = schema;
			// Name is PropertyName, or key when PropertyName is "", so schema and its PropertyName
			// must be non-null.
			this.Name = schema.PropertyName.Equals("") ? key : schema.PropertyName;
		}

		/// <summary>
		/// Each Add method appends to the matching list of Schema, so children keep the order in
		/// which they close.
		/// </summary>
		public void AddPropertySchema(SchemaModel child) 
		{
			this.Schema.PropertySchemas.Add(child);
		}

		public void AddItemSchema(SchemaModel child) 
		{
			this.Schema.ItemSchemas.Add(child);
		}
		
		public void AddDefinitionSchema(string path, SchemaModel child) 
		{
			this.Schema.DefinitionSchemas.x(path, child);
		}
		
		public void AddDependentSchema(SchemaModel child) 
		{   
			this.Schema.DependentSchemas.Add(child);
		}
		
		public void AddAllOfSchema(SchemaModel child) 
		{
			this.Schema.AllOfSchemas.Add(child);
		}
		
		public void AddAnyOfSchema(SchemaModel child) 
		{
			this.Schema.AnyOfSchemas.Add(child);
		}
		
		public void AddChildSchema(SchemaModel child) 
		{
			this.Schema.ChildSchemas.Add(child);
		}
		
		public void AddOneOfSchema(SchemaModel child) 
		{
			this.Schema.OneOfSchemas.Add(child);
		}
		
		public void AddContainsSchema(SchemaModel child) 
		{
			this.Schema.ContainsSchemas.Add(child);
		}
		
		public void SetDependentRequired(KeyValueMap<string, ItemList<string>> map) 
		{
			this.Schema.DependentRequired = map;
		}
		
		public void AddConstraint(string name, string value) 
		{
			this.Schema.Constraints.x(name, value);
		}
		    
		public void AddOtherKeyword(string name, string value) 
		{
			this.Schema.OtherKeywords.x(name, value);
		}
	    
		public string GetKey() 
		{
			return this.Key;
		}

		public SchemaModel GetSchema() 
		{
			return this.Schema;
		}
	}
}

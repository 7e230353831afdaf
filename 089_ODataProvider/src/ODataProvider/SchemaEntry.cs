/*
 * Pairs a schema with the container name it was opened under, as an item on JsonSchemaReader's
 * entry stack. The Add and Set methods put child schemas, patterns and extras into the wrapped
 * SchemaNode's collections. Attaching a finished schema to its parent therefore needs only the
 * entry.
 */
using System;
using System.Transactions;

namespace ODataProvider
{
    internal sealed class SchemaEntry {
   internal string name;
   internal string key;
   internal SchemaNode node;
   internal SchemaEntry(string entryName, SchemaNode schema) {
      name = entryName;
      node = schema;
      // key is the schema's own Name, or the container name when Name is empty. The reader
      // compares it with closing element names to tell when a container has finished.
      key = schema.Name.Equals("")?entryName:schema.Name;
   }
   /// <summary>
   /// Each Add method appends to one fixed collection of node; which method a container feeds is
   /// chosen by containerToken in JsonSchemaReader.AttachSchema.
   /// </summary>
   public void AddItem(SchemaNode schema) {
      node.Items.Add((object) schema);
   }
   public void AddSubSchema(SchemaNode schema) {
      node.AllOf.Add((object) schema);
   }
   public void AddDefinition(string path, SchemaNode schema) {
      node.Definitions.N(path, schema);
   }
   public void AddAnyOf(SchemaNode schema) {
      node.AnyOf.Add((object) schema);
   }
   public void AddOneOf(SchemaNode schema) {
      node.Dependents.Add((object) schema);
   }
   public void AddNested(SchemaNode schema) {
      node.OneOf.Add((object) schema);
   }
   public void AddContains(SchemaNode schema) {
      node.Contains.Add((object) schema);
   }
   public void AddDependency(SchemaNode schema) {
      node.References.Add((object) schema);
   }
   public void AddSchemaItem(SchemaNode schema) {
      node.DependentSchemas.Add((object) schema);
   }
   /// <summary>
   /// The map is stored by reference, not copied. JsonSchemaReader starts a new
   /// dependentRequired map after each call, so no two entries share one.
   /// </summary>
   public void SetDependentRequired(KeyValueMap<string, ItemList<string>> map) {
      node.DependentRequired = map;
   }
   public void AddPattern(string patternName, string patternValue) {
      node.Patterns.N(patternName, patternValue);
   }
   public void AddExtra(string extraName, string extraValue) {
      node.Extras.N(extraName, extraValue);
   }
   public string GetName() {
      return name;
   }
   public SchemaNode GetNode() {
      return node;
   }
}
}

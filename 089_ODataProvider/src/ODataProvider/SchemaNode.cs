/*
 * Plain data holder for one parsed schema. Every collection starts empty and non-null, so the
 * reader can add to it straight away. SourceId stays null until a $ref is resolved, and the reader
 * sets Required or RequiredList to null when the gathered array is empty.
 */
using System.Transactions;

namespace ODataProvider
{
    internal class SchemaNode {
   public string SourceId;
   public string Title = "";
   public string Name = "";
   public ItemList<string> Required = new ItemList<string>();
   public string Description = "";
   public string Format = "";
   public string Pattern = "";
   /// <summary>
   /// The document path where the schema began; the reader compares it with the current path to
   /// tell when the schema's own element closes.
   /// </summary>
   public string Origin = "";
   public KeyValueMap<string, string> Patterns = new KeyValueMap<string, string>();
   public ItemList<string> RequiredList = new ItemList<string>();
   public ItemList<SchemaNode> Items = new ItemList<SchemaNode>();
   public ItemList<SchemaNode> AllOf = new ItemList<SchemaNode>();
   public KeyValueMap<string, SchemaNode> Definitions = new KeyValueMap<string, SchemaNode>();
   public ItemList<SchemaNode> AnyOf = new ItemList<SchemaNode>();
   public ItemList<SchemaNode> Contains = new ItemList<SchemaNode>();
   public ItemList<SchemaNode> DependentSchemas = new ItemList<SchemaNode>();
   public ItemList<SchemaNode> OneOf = new ItemList<SchemaNode>();
   public ItemList<SchemaNode> Dependents = new ItemList<SchemaNode>();
   public ItemList<SchemaNode> References = new ItemList<SchemaNode>();
   public KeyValueMap<string, ItemList<string>> DependentRequired = new KeyValueMap<string, ItemList<string>>();
   public KeyValueMap<string, string> Extras = new KeyValueMap<string, string>();
}
}

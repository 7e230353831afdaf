/*
 * Adapts an optional schema definition to ISchemaProvider. Without one, it lists no schemas and
 * finds none; otherwise calls pass straight through.
 */
namespace OAuthClient
{
    internal class SchemaProvider : ISchemaProvider
    {
        private System.Data.CData.REST.ISchemaDefinition schemaDefinition;

        public SchemaProvider(System.Data.CData.REST.ISchemaDefinition schemaDefinition)
        {
            this.schemaDefinition = schemaDefinition;
        }

        public ItemList<string> ListSchemas()
        {
            if (schemaDefinition == null)
            {
                return new ItemList<string>();
            }
            // The cast throws InvalidCastException if the definition's list is not an ItemList.
            return (ItemList<string>)schemaDefinition.ListSchemas();
        }

        public string GetSchema(string v1)
        {
            if (schemaDefinition == null)
            {
                return null;
            }
            return schemaDefinition.GetSchema(v1);
        }
    }
}

// The schema definitions that an application gives ODataConnection.SetSchemaDefinition through
// the public ISchemaDefinition, as the connection's events read them (INameList): the names of the
// schemas it defines, and the definition of one. SchemaMetadataProvider does the same for an
// object that only has the methods listSchemas/getSchema.
using System.Collections.Generic;
using System.Data.CData.OData;

namespace ODataProvider {
    internal sealed class SchemaDefinitionAdapter : INameList {
        private readonly ISchemaDefinition definition;

        public SchemaDefinitionAdapter(ISchemaDefinition definition) {
            this.definition = definition;
        }

        public ItemList2<string> GetNames() {
            List<string> names = definition.ListSchemas();
            return names == null ? new ItemList2<string>() : new ItemList2<string>(names);
        }

        public string GetNameAt(string name) {
            return definition.GetSchema(name);
        }
    }
}

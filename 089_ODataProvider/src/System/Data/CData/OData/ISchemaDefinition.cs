using System.Collections.Generic;

namespace System.Data.CData.OData {
    /// <summary>
    /// Names from ListSchemas are the ones GetSchema accepts. The definition comes back as JSON
    /// text, not as a parsed object.
    /// </summary>
    public interface ISchemaDefinition {
        /// <summary>
        ///   Return the list of available schemas.
        /// </summary>
        /// <returns>Returns a list of available schemas.</returns>
        List<string> ListSchemas();
        /// <summary>
        /// Return the JSON schema definition.
        /// </summary>
        /// <param name="schemaName"></param>
        /// <returns> the JSON schema definition.</returns>
        string GetSchema(string schemaName);
    }
}

namespace SqlFunctions
{
    /// <summary>
    /// Holds the catalog, schema and table parts of an identifier.
    /// </summary>
    internal class IdentifierParts
    {
        public string CatalogName;

        public string SchemaName;

        public string TableName;
    }
}

using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Passes metadata requests to the connection. Table and view lists are taken without the last
    /// flag set.
    /// </summary>
    internal partial class MetadataProvider : IDataMetadata
    {
        private readonly ProviderConnection2 connection;

        public MetadataProvider(ProviderConnection2 connection)
        {
            this.connection = connection;
        }

        public ColumnInfo[] GetColumnMetadata(string catalog, string schema, string table)
        {
            return this.connection.GetColumns(catalog, schema, table);
        }

        public TableInfo[] GetTableMetadata(string catalog, string schema, string table)
        {
            return this.connection.GetTableListFiltered(catalog, schema, table, false).ToArray();
        }

        public TableInfo[] GetViewMetadata(string catalog, string schema, string view)
        {
            return this.connection.GetViewListFiltered(catalog, schema, view, false).ToArray();
        }
    }
}

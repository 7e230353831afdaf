// The names of the schema collections that the OData connection answers in GetSchema;
// AdoConnection.GetSchema2 reads each through the short name below (q: the columns it
// lists with GetColumns, O: GetCatalogs, ...); the names are those of ADO.NET's
// DbMetaDataCollectionNames and the driver's own (Catalogs, Users, ConnectionProperties, ...).
namespace ODataProvider {
    internal static class SchemaCollections {
        public const string MetaDataCollections = "MetaDataCollections";
        public const string s = MetaDataCollections;
        public const string w = "DataSourceInformation";
        public const string K = "DataTypes";
        public const string X = "Restrictions";
        public const string L = "ReservedWords";
        public const string h = "ConnectionProperties";
        public const string O = "Catalogs";
        public const string Y = "Users";
        public const string p = "Tables";
        public const string q = "Columns";
        public const string G = "Views";
        public const string A = "ViewColumns";
        public const string u = "Procedures";
        public const string T = "ProcedureParameters";
        public const string R = "Indexes";
        public const string J = "IndexColumns";
        public const string f = "ForeignKeys";
    }
}

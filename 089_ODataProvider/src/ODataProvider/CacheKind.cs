// The kinds of cached metadata. MetadataCache names the item whose
// monitor it asks for (Root: the whole store, which MetadataCache2 gives as ExternalLock, the lock
// that the forks of a store share; Catalog, Table, ...), MetadataCache2 the lists it keeps
// (Catalogs, Sps for the procedures, SpCols for the functions, SpParameters and SpColumns for their
// parameters, ...) and CachedMetadataProxy the kinds a connection caches (Procedures, Functions,
// ProcedureParameters, FunctionParameters, ...): the names of one kind are the same value.
namespace ODataProvider {
    internal enum CacheKind {
        ExternalLock,
        Root = ExternalLock,
        Catalogs,
        Catalog = Catalogs,
        Schemas,
        Schema = Schemas,
        Tables,
        Table = Tables,
        View,
        Procedures,
        Procedure = Procedures,
        Sps = Procedures,
        Functions,
        Function = Functions,
        SpCols = Functions,
        Columns,
        Indexes,
        ProcedureParameters,
        Parameters = ProcedureParameters,
        SpParameters = ProcedureParameters,
        FunctionParameters,
        SpColumns = FunctionParameters,
        PrimaryKeys,
        ImportedForeignKeys,
        ForeignKeysImported = ImportedForeignKeys,
        ExportedForeignKeys,
        ForeignKeysExported = ExportedForeignKeys
    }
}

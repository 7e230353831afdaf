// The operations that schema "OData"'s system scripts push (SchemaScriptManager),
// registered by name in AppConfig.I, which TypeResolver.LookupType reads before the core operations (as 090's
// DataAccessFactory fills OperationTypes). The names are 089's own form, "odataado" + the work:
// FeedParser.CreateJsonReader tests the call's _op against "odataadoListViews".
namespace ODataProvider {
    internal static partial class AppConfig {
        static AppConfig() {
            // sys_tables: a row per entity set and singleton of the service's $metadata (WriteEntityTables), none with a FeedURL
            I.Put("odataadoListTables", typeof(EntitySetTableReader));
            // sys_tablecolumns: the columns of the input "tablename", written as schema rows (BuildSchema: SetSchemaOnly)
            I.Put("odataadoListColumns", typeof(ODataSchemaBuilder));
            // sys_data GET: ODataTableReader (CreateInnerOperation) over the statement's "query", paged by PageSize
            I.Put("odataadoSelect", typeof(PagedSelectOperation));
            // sys_data POST, MERGE, DELETE: the INSERT, UPDATE, DELETE of "query" (SqlBatchWriter.Initialize by statement type)
            I.Put("odataadoInsert", typeof(InsertOperation));
            I.Put("odataadoUpdate", typeof(UpdateOperation));
            I.Put("odataadoDelete", typeof(DeleteOperation));
        }
    }
}

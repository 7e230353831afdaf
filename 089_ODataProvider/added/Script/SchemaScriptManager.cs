// The scripts that the driver embeds for a schema, like its readable twins, 087's ScriptRegistry (Cache_DB.cs) and 088's
// LookupCache (Y, whether a set is registered, where 089 calls t): t whether a set is held for the schema, u its manager
// (an unknown schema's has no scripts), A a script's text by file name (without case), j the names held. The set "OData"
// (the schema EntityProvider asks for) holds, in 087's script form, only the system scripts that 089's code asks for
// (RdsConnection.FindScript) and whose work an operation 089 has does: sys_indexes.rsd pushes COREOPS.LISTINDEXES
// (TypeResolver, RSS.COREOPS.Provider.Factory.cs: ListIndexesProcedure, the key columns as indexes; 087's sys_indexes
// pushes its core twin); sys_tables, sys_tablecolumns and sys_data (087's form, without 087's "operation" input, which
// only 087's one dispatching operation reads) push the OData client's operations by 089's names, "odataado" + the work
// (EntitySetTableReader, ODataSchemaBuilder, PagedSelectOperation, InsertOperation, UpdateOperation, DeleteOperation),
// which added/Client/AppConfig.ClientOperations.cs registers in AppConfig.I. The procedure scripts (sys_sps, sys_spparams, sys_call) are
// not held.
namespace ODataProvider {
    internal sealed partial class SchemaScriptManager {
        private static readonly KeyValueMap<string, KeyValueMap<string, string>> Sets = new KeyValueMap<string, KeyValueMap<string, string>>();

        static SchemaScriptManager() {
            KeyValueMap<string, string> odata = new KeyValueMap<string, string>();
            Sets.Put("ODATA", odata);
            odata.Put("SYS_TABLES.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_tables\" description=\"This scripts lists the tables.\">    <input name=\"*\" desc=\"\" />   </mirorel:info>  <mirorel:script method=\"GET\">    <mirorel:push op=\"odataadoListTables\" />  </mirorel:script></mirorel:script>");
            odata.Put("SYS_TABLECOLUMNS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\">    <input name=\"CatalogName\" desc=\"The name of the catalog to retrieve\" />    <input name=\"SchemaName\" desc=\"The name of the schema to retrieve\" />    <input name=\"TableName\" desc=\"The name of the table to retrieve\" />    <input name=\"ColumnName\" desc=\"The name of the column to retrieve\" />  </mirorel:info>  <mirorel:script method=\"GET\">    <mirorel:push op=\"odataadoListColumns\" />  </mirorel:script></mirorel:script>");
            odata.Put("SYS_DATA.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"Sys_Data\"        desc=\"This is a system table that provides data from the specified Table. Normally you do not use this table directly.\">    <input name=\"*\" desc=\"\" />   </mirorel:info>  <mirorel:script method=\"GET\">    <mirorel:push op=\"odataadoSelect\" />  </mirorel:script>  <mirorel:script method=\"POST\">    <mirorel:push op=\"odataadoInsert\" />  </mirorel:script>  <mirorel:script method=\"MERGE\">    <mirorel:push op=\"odataadoUpdate\" />  </mirorel:script>  <mirorel:script method=\"DELETE\">    <mirorel:push op=\"odataadoDelete\" />  </mirorel:script></mirorel:script>");
            odata.Put("SYS_INDEXES.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">    <attr name=\"IndexName\"                    desc=\"The name of the index.\" />    <attr name=\"ColumnName\"                   desc=\"The name of the column.\" />    <attr name=\"CatalogName\"                  desc=\"The name of the catalog.\" />    <attr name=\"SchemaName\"                   desc=\"The name of the schema.\" />    <attr name=\"TableName\"                    desc=\"The name of the table.\" />    <attr name=\"IsUnique\"   xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\"/>    <attr name=\"IsPrimary\"  xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\"  />    <attr name=\"Type\"                         desc=\"The type of the column.\" />    <attr name=\"SortOrder\"                    desc=\"The order used in the collation of the index.\" />        <input name=\"TableName\" desc=\"The name of the table to list indexes for.\" />  </mirorel:info>  <mirorel:push op=\"COREOPS.LISTINDEXES\" /></mirorel:script>");
        }

        private KeyValueMap<string, string> scripts = new KeyValueMap<string, string>();

        private SchemaScriptManager() {
        }

        public static bool t(string schema) => schema != null && Sets.ContainsKey(schema.ToUpper());

        public static SchemaScriptManager u(string schema) {
            SchemaScriptManager manager = new SchemaScriptManager();
            if (t(schema)) {
                manager.scripts = Sets.Get(schema.ToUpper());
            }
            return manager;
        }

        public string A(string fileName) => string.IsNullOrEmpty(fileName) ? null : scripts.Get(fileName.ToUpper());

        public string[] j() => new System.Collections.Generic.List<string>(scripts.Keys).ToArray();
    }
}

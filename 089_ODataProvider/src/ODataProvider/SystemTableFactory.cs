/*
 * Maps a metadata table name to a new SystemTable subclass, gives it the caller's options and
 * initializes it. Names are checked with StringUtil.TL in a fixed order, and two names share the
 * connection-properties table. An unknown name throws instead of returning null.
 * MetadataConnection calls this at most once per table name and caches the result.
 */
namespace ODataProvider
{
    using EvdeFen.Sql;

    internal class SystemTableFactory
    {
        internal static char[] EscapeChars;

        public virtual SystemTable CreateTable(string catalog, string schema, string table, MetadataOptions config)
        {
            SystemTable cdv;
            // Each branch creates a fresh instance; nothing is cached here, so repeated calls
            // return distinct tables.
            if (StringUtil.TL("sys_catalogs", table))
            {
                cdv = new CatalogsTable();
            }
            else if (StringUtil.TL("sys_schemas", table))
            {
                cdv = new SchemasTable();
            }
            else if (StringUtil.TL("sys_tables", table))
            {
                cdv = new TablesTable();
            }
            else if (StringUtil.TL("sys_procedures", table))
            {
                cdv = new ProceduresTable();
            }
            else if (StringUtil.TL("sys_functions", table))
            {
                cdv = new FunctionsTable();
            }
            else if (StringUtil.TL("sys_tablecolumns", table))
            {
                cdv = new TableColumnsTable();
            }
            else if (StringUtil.TL("sys_keycolumns", table))
            {
                cdv = new KeyColumnsTable();
            }
            else if (StringUtil.TL("sys_primarykeys", table))
            {
                cdv = new PrimaryKeysTable();
            }
            else if (StringUtil.TL("sys_foreignkeys", table))
            {
                cdv = new ForeignKeysTable();
            }
            else if (StringUtil.TL("sys_procedureparameters", table))
            {
                cdv = new ProcedureParametersTable();
            }
            else if (StringUtil.TL("sys_functionparameters", table))
            {
                cdv = new FunctionParametersTable();
            }
            else if (StringUtil.TL("sys_indexes", table))
            {
                cdv = new IndexesTable();
            }
            else if (StringUtil.TL("sys_connection_properties", table) || StringUtil.TL("sys_connection_props", table))
            {
                // Both sys_connection_properties and sys_connection_props reach this branch.
                cdv = new ConnectionPropertiesTable();
            }
            else if (StringUtil.TL("sys_tableTypes", table))
            {
                cdv = new TableTypesTable();
            }
            else if (StringUtil.TL("sys_sqlinfo", table))
            {
                cdv = new SqlInfoTable();
            }
            else if (StringUtil.TL("sys_querystats", table))
            {
                cdv = new QueryStatsTable();
            }
            else if (StringUtil.TL("sys_syncstatus", table))
            {
                cdv = new SyncStatusTable();
            }
            else if (StringUtil.TL("sys_identity", table))
            {
                cdv = new IdentityTable();
            }
            else if (StringUtil.TL("sys_options", table))
            {
                cdv = new OptionsTable();
            }
            else if (StringUtil.TL("sys_information", table))
            {
                cdv = new InformationTable();
            }
            else if (StringUtil.TL("sys_schema_files", table))
            {
                cdv = new SchemaFilesTable();
            }
            else if (StringUtil.TL("sys_connection_hierarchy", table))
            {
                cdv = new ConnectionHierarchyTable();
            }
            else if (StringUtil.TL("sys_lastresultinfo", table))
            {
                cdv = new LastResultInfoTable();
            }
            else
            {
                // Uses an empty error code and passes the requested name as the message argument.
                throw new ConnectorException("", ErrorFactory.m("The table [{0}] does not exist.", table));
            }
            // Order matters: Initialize builds column descriptors and loads custom columns using
            // Options, so swapping these two calls would build the table with default options.
            cdv.SetOptions(config);
            cdv.Initialize();
            return cdv;
        }
    }
}

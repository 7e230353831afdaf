// The statements (InsertCommand, UpdateCommand, the DDL and cache statements, ...) call the connection
// by short names where ODataConnection2 declares readable ones; each is known by its arguments and
// what it gives, one member of ODataConnection2 having that signature: Vb/eB the boolean options, VG
// the text-list option, eQ the text option, Vr a boolean connection property, JG the bulk rows
// manager (GetConnectionSettings), Mk the schema provider's state, P the statement settings (FeatureSet),
// ej the batch manager of a statement, mD its bulk operation modes, QA the precision calculator
// (GetStateManager), me a permission bit (HasPermission, which other statements call by that name) and
// Jb the converter that writes values for the connection (GetPrimaryAccess: InsertCommand writes its
// literals with it); GetDbOptionBool a boolean option with its default (GetBoolOption), FV the
// connection to the cache database (GetTransaction(create): the replication takes one made anew, then
// the connection's own), QY the transform events the replication hands on (GetTransformEvents), D a line
// logged at a level in a module (ExecuteWithArgs, the text as it is: the DDL statements log a failed cache
// reset with it), y and g the tables and the views of a catalog, schema and name (GetTableInfoList and
// GetViewInfoList: the replication of all tables reads them "to find all tables" and "all views"), N() the
// connection's id that the log modules are tagged with (LogModules.H, as ExecuteWithArgs tags them), JM()
// the server name the replication options are read from (ODataConnection2 itself reads them so), and
// the readable names that ProcedureStatement calls: Log (ExecuteWithArgs), SupportsFeature (HasPermission)
// and GetTimeFormats (GetDateTimeFormats); f the primary keys of a table (GetPrimaryKeys) and d its
// column set (GetColumnSetFiltered), as the replication reads them. On the
// session (IDataConnection2), FF is GetOption, JJ the date-time formats and FU the service of a type
// (GetTypeValue).
using EvdeFen.Sql;

namespace ODataProvider {
    partial class ODataConnection2 {
        /// <summary>Ox, a table's cached metadata dropped (SetContext), as CreateTableStatement tells the connection of a table a
        /// template created where 087's Statement.cs calls JI (RegisterAlias, the same steps: empty names the connection's).</summary>
        public void Ox(string catalog, string schema, string table) { SetContext(catalog, schema, table); }

        public bool Vb(DbOptions option, bool defaultValue) { return GetBoolOption(option, defaultValue); }

        public bool eB(DbOptions option) { return GetBoolOption(option); }

        public string[] VG(DbOptions option, string[] defaultValue) { return GetStringOptions(option, defaultValue); }

        public string eQ(DbOptions option) { return GetDbOptionString(option); }

        public bool Vr(string name, bool defaultValue) { return GetBoolProperty(name, defaultValue); }

        public BulkRowsManager JG() { return GetConnectionSettings(); }

        public QueryState Mk() { return GetSchemaProvider(); }

        public FeatureSet P() { return GetCommandState(); }

        public IBatchOperationMgr ej(SqlStatement statement) { return CreateBatchOperationManager(statement); }

        public string[] mD(SqlStatement statement) { return GetBulkOperationModes(statement); }

        public PrecisionCalculator QA() { return GetStateManager(); }

        public bool me(uint permission) { return HasPermission(permission); }

        public ConverterEngine Jb() { return GetPrimaryAccess(); }

        public bool GetDbOptionBool(DbOptions option, bool defaultValue) { return GetBoolOption(option, defaultValue); }

        public CacheConnection FV(bool create) { return GetTransaction(create); }

        public ITransformEvents QY() { return GetTransformEvents(); }

        public void D(int level, LogModules module, string message) { ExecuteWithArgs(level, module, "{0}", message); }

        public TableInfoList y(string catalog, string schema, string table) { return GetTableInfoList(catalog, schema, table); }

        public string N() { return GetUserConnectionId(); }

        public PrimaryKeyInfo[] f(string catalog, string schema, string table) { return GetPrimaryKeys(catalog, schema, table); }

        public ColumnSet d(string catalog, string schema, string table, bool filtered) { return GetColumnSetFiltered(catalog, schema, table, filtered); }

        public string JM() { return GetServerName(); }

        public void Log(int level, LogModules module, string format, params object[] args) { ExecuteWithArgs(level, module, format, args); }

        public bool SupportsFeature(uint permission) { return HasPermission(permission); }

        public SourceDataTimeFormats GetTimeFormats() { return GetDateTimeFormats(); }

        public TableInfoList g(string catalog, string schema, string table) { return GetViewInfoList(catalog, schema, table); }
    }

    internal static class DataConnection2Names {
        public static object FF(this IDataConnection2 connection, DbOptions option) { return connection.GetOption(option); }

        public static SourceDataTimeFormats JJ(this IDataConnection2 connection) { return connection.GetDateTimeFormats(); }

        public static object FU(this IDataConnection2 connection, System.Type type) { return connection.GetTypeValue(type); }
    }
}

// The statements (InsertCommand, UpdateCommand, the DDL and cache statements, ...) call the connection
// by short names where ODataConnection2 declares readable ones; each is settled by its arguments and
// what it gives, one member of ODataConnection2 having that signature: Vb/eB the boolean options, VG
// the text-list option, eQ the text option, Vr a boolean connection property, JG the bulk rows
// manager (GetConnectionSettings), Mk the schema provider's state, P the statement settings (FeatureSet),
// ej the batch manager of a statement, mD its bulk operation modes, QA the precision calculator
// (GetStateManager), me a permission bit (HasPermission, which other statements call by that name) and
// Jb the converter that writes values for the connection (GetPrimaryAccess: InsertCommand writes its
// literals with it). On the session (IDataConnection2), FF is GetOption, JJ the date-time formats and FU
// the service of a type (GetTypeValue).
using EvdeFen.Sql;

namespace ODataProvider {
    partial class ODataConnection2 {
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
    }

    internal static class DataConnection2Names {
        public static object FF(this IDataConnection2 connection, DbOptions option) { return connection.GetOption(option); }

        public static SourceDataTimeFormats JJ(this IDataConnection2 connection) { return connection.GetDateTimeFormats(); }

        public static object FU(this IDataConnection2 connection, System.Type type) { return connection.GetTypeValue(type); }
    }
}

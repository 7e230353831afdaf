// The names DatabricksDataAccess calls where 087's DatabricksDataAccess calls the readable ones: ScrubString of
// catalog, schema and table (087's GetHashSuffix, here GetTableIdentifier), GenerateTempTable (087's DropTable before its
// CREATE ... AS, here DropTempTable), LoadTempTable (087's CreateTempTableAs, here CreateTempTable with a select) and
// FormatValue (ConvertValue); and CData.AlterOption, the file's name of the engine's ALTER TABLE options (087 compares
// the option with 0, SqlAlterOptions.ADD_COLUMN).
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        protected internal string ScrubString(string catalog, string schema, string table) { return GetTableIdentifier(catalog, schema, table); }

        protected internal void GenerateTempTable(SqlTable table, bool ifExists) { DropTempTable(table, ifExists); }

        protected internal void LoadTempTable(SqlTable table, string select, string groupBy, bool temporary) { CreateTempTable(table, select, groupBy, temporary); }

        protected internal object FormatValue(object value, int dataType, int length) { return ConvertValue(value, dataType, length); }
    }
}

namespace CData {
    internal static class AlterOption {
        public const SqlAlterOptions ADD = SqlAlterOptions.ADD_COLUMN;
    }
}

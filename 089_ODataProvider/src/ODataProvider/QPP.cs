// QPP, the data access of the driver's scripts, as 089 calls it
// (ODataConnection2.GetConnectProperties reads sys_connect.rsd's rows with i, QueryCommandBase the columns of a table, and
// AppConfig.H puts it under the query engine), like its readable twins 087's MetadataConnection and 088's
// RelationalDataAccess, built the same way (new X(connection, null)) at the same places. i is their X/FetchRecords (the
// "@info" rows of a script, read as ODataConnection2.GetApiCallColumns reads sys_extensionColumns.rsd); GetColumns gives
// a table's columns from its .rsd (EdmTypeMapper.i, as 087's AddColumns) unless the script is internal or missing,
// else the next access's. The other calls go to the next access (DataConnectionBase).
using EvdeFen.Sql;

namespace ODataProvider {
    internal class QPP : DataConnectionBase {
        public QPP(IDataConnection connection, IDataAccess next) : base((IDataConnection2)connection, next) {
        }

        /// <summary>The info rows of a script (.rsd) or schema (.mirorel) file (DataConnectionBase.GetScriptInfo).</summary>
        public ItemList2<DataRow2> i(string name, bool isScript) {
            return GetScriptInfo(name, isScript);
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column) {
            if (table != null) {
                ItemList2<DataRow2> rows = i(table, true);
                // A script whose first row is marked other:isinternal has no columns to show (087's twin).
                if (rows.Ux() > 0 && !StringUtil.Tx(rows.GetAt(0).Dq("other:isinternal"), false)) {
                    return EdmTypeMapper.i(rows, (ODataConnection2)Connection).N();
                }
            }
            return base.GetColumns(catalog, schema, table, column);
        }
    }
}

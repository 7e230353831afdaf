// The short names that ODataTableReader and SqlBatchWriter call:
// ODataQueryBuilder.N(select) is Build(select), the one member taking the query that fills the clauses the caller
// reads next (BuildUrl, GetCountOption, GetSelectClause, GetOrderByClause, GetExpandClause), and K() its $select
// text, GetSelectList (the caller sends it as "select"; GetSelectClause gives the $filter); the connection's
// VV(name, default) is GetIntProperty, its one integer setting read by name and default (the batch size here,
// "MaxFilterLength" in ODataTableReader); HashUtil.i(statement) the staging table a batch reads its rows from by
// name: the table of the statement's SELECT, whose columns ColumnBinding binds (087's InsertCommand.GetSelectTable).
namespace ODataProvider {
    internal static class TableReaderNames {
        public static void N(this ODataQueryBuilder builder, EvdeFen.Sql.SqlQueryStatement select) { builder.Build(select); }

        public static string K(this ODataQueryBuilder builder) { return builder.GetSelectList(); }

        public static int VV(this ODataConnection2 connection, string name, int defaultValue) { return connection.GetIntProperty(name, defaultValue); }
    }

    internal static partial class HashUtil {
        public static string i(EvdeFen.Sql.SqlStatement statement) {
            EvdeFen.Sql.SqlQueryStatement select = null;
            if (statement is EvdeFen.Sql.SqlInsertStatement) {
                select = ((EvdeFen.Sql.SqlInsertStatement)statement).GetSelect();
            } else if (statement is EvdeFen.Sql.SqlUpdateStatement) {
                select = ((EvdeFen.Sql.SqlUpdateStatement)statement).GetSelect();
            } else if (statement is EvdeFen.Sql.SqlDeleteStatement) {
                select = ((EvdeFen.Sql.SqlDeleteStatement)statement).GetSelect();
            }
            return select == null || select.GetTable() == null ? null : select.GetTable().GetName();
        }
    }
}

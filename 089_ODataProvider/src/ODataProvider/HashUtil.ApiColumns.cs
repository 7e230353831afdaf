// HashUtil.A(query, columns), the query without the select-list columns that the connection adds
// itself (its API-call columns), which SqlQueryEvaluator evaluates in its place; its
// readable twin is 088's ProviderHelpers.RemoveKnownColumns: an asterisk query is kept; a copy is made
// only when a column goes (names compared ignoring case), with the query's settings; and HashUtil.Wl,
// the file protection that the connection registers in its file store ("fileutil"), protection off
// when none is registered.
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class HashUtil {
        public static SQLQuery A(SQLQuery query, ColumnSet columns) {
            if (columns == null) return query;
            SqlParser parser = query.GetQuery();
            SqlSelectStatement select = parser.GetSelect();
            if (select == null || select.IsAsteriskQuery() || select.GetColumns() == null) return query;
            SqlCollection<SqlColumn> remaining = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in select.GetColumns()) {
                if (!columns.y(column.GetColumnName())) remaining.Add(column);
            }
            if (remaining.Size() == select.GetColumns().Size()) return query;
            SqlParser copy = (SqlParser)parser.Clone();
            copy.GetSelect().SetColumns(remaining);
            SQLQuery result = new SQLQuery(copy, query.GetCommandType(), query.GetQueryId(), query.GetBatchId());
            result.SetSettings(query.GetSettings());
            return result;
        }

        public static ViewFormat Wl(ODataConnection2 connection) {
            return connection.GetFileStore().Resolve("fileutil") as ViewFormat ?? ViewFormat.D;
        }
    }
}

// ColumnInfoBuilder as the column resolver of a wrapped result (SchemaTableSource's dual table, ScopeIdentityHandler):
// the selected columns' metadata from the columns of a result already read, as ParameterBinder gives it (087's
// AliasColumnResolver at the same places). Its static N, the columns of a table made from a script's schema rows
// (PagedResultSet.cs), is in ColumnInfoBuilder.Columns.cs.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed partial class ColumnInfoBuilder : IColumnResolver {
        private readonly ParameterBinder columns;

        public ColumnInfoBuilder(ColumnInfo[] metadata) {
            columns = new ParameterBinder(metadata);
        }

        public ColumnInfo rq(SqlTable table, SqlColumn column) { return columns.rq(table, column); }
    }
}

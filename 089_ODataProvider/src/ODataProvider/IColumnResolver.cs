// IColumnResolver, what ResultSetBase2 asks for the ColumnInfo of a selected column in its table (rq), and
// DefaultColumnResolver, the one it makes when none is set: the column of that name in the column set of the
// column's (else the statement's) table, the sets keyed by lower-case table name as the listings give them;
// with FlexibleSchema a column that no set holds is read as a text column of its own name; ParameterBinder,
// the resolver over the columns of a result already read (AdoConnection's schema collections, like 087's
// AliasColumnResolver): the column of that name, of the column's table when it names one (alias or name),
// else the first of that name.
using EvdeFen.Sql;

namespace ODataProvider {
    internal interface IColumnResolver {
        ColumnInfo rq(SqlTable table, SqlColumn column);
    }

    internal sealed class DefaultColumnResolver : IColumnResolver {
        private IDataConnection2 connection;
        private SqlStatement statement;
        private KeyValueMap<string, ColumnSet> columnSets;
        private bool flexibleSchema;

        public DefaultColumnResolver(IDataConnection2 connection, SqlStatement statement, KeyValueMap<string, ColumnSet> columnSets, bool flexibleSchema) {
            this.connection = connection;
            this.statement = statement;
            this.columnSets = columnSets;
            this.flexibleSchema = flexibleSchema;
        }

        public ColumnInfo rq(SqlTable table, SqlColumn column) {
            SqlTable owner = column.GetTable() ?? table ?? (statement == null ? null : statement.GetTable());
            ColumnInfo info = null;
            if (owner != null && columnSets != null) {
                ColumnSet set = Find(owner.GetName()) ?? Find(owner.GetAlias());
                info = set == null ? null : set.u(column.GetColumnName());
            }
            if (info == null && columnSets != null && owner == null) {
                foreach (ColumnSet set in columnSets.Values) {
                    info = set.u(column.GetColumnName());
                    if (info != null) {
                        break;
                    }
                }
            }
            if (info == null && flexibleSchema) {
                info = new ColumnInfo(owner == null ? null : owner.GetName(), null, column.GetColumnName(), null, ColumnInfo.DATA_TYPE_VARCHAR, 2000);
            }
            return info;
        }

        private ColumnSet Find(string name) {
            if (StringUtil.Nm(name)) {
                return null;
            }
            ColumnSet set;
            return columnSets.TryGetValue(name.ToLower(), out set) || columnSets.TryGetValue(name, out set) ? set : null;
        }
    }

    internal sealed class ParameterBinder : IColumnResolver {
        private ColumnInfo[] columns;

        public ParameterBinder(ColumnInfo[] columns) {
            this.columns = columns;
        }

        /// <summary>Over the columns of a GetSchema collection (AdoConnection): each by the system table column that the select
        /// list reads ("Source as Name"), its name as alias, and its data type, as AdoConnection.BuildResultSet describes them.</summary>
        public ParameterBinder(SchemaCollectionColumn[] columns) : this(System.Array.ConvertAll(columns, c => (ColumnInfo)new MetaInfo(-1, "", "", "", "", c.Source, c.Name, c.DataType, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null))) {
        }

        public ColumnInfo rq(SqlTable table, SqlColumn column) {
            if (columns == null) {
                return null;
            }
            SqlTable owner = column.GetTable();
            ColumnInfo first = null;
            foreach (ColumnInfo info in columns) {
                if (!string.Equals(info.GetColumnName(), column.GetColumnName(), System.StringComparison.OrdinalIgnoreCase)) {
                    continue;
                }
                if (owner == null || string.Equals(info.GetTableAlias(), owner.GetAlias(), System.StringComparison.OrdinalIgnoreCase)
                    || string.Equals(info.GetTableName(), owner.GetName(), System.StringComparison.OrdinalIgnoreCase)) {
                    return info;
                }
                if (first == null) {
                    first = info;
                }
            }
            return first;
        }
    }
}

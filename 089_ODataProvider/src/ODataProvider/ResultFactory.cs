// ResultFactory, the builder of a statement's result that the statements and AdoConnection make with their
// connection and nothing to start from (null, cast to IAsyncExecutionHandler or IPropertyRetriever, names no
// part holds and no caller reaches a member of: markers here); its readable
// twin is 087's ResultSetBuilder: H(count), a result of that many affected rows; H(columns, rows) (also Create), the
// given rows under the given columns, f(columns, row) one row; H(formulas, resolver, statement, aliases), the result so far read
// through the statement's columns (WrapperResultSet); W() (also ToResultSet), the result. N(columns, rows, table) and
// W(parser, columns, rows, table): a script's rows read as a result under a table's columns (PagedResultSet.cs's paged
// readers), like 087's CreateRowSetFromTable and CreateRowSetFromParser at the same places: a SELECT of the columns from the
// table (with a parser: its columns and table resolved against the parsed statement, and each selected column's metadata
// the column of the same position) over the rows (ListResultSet); no column is an error.
using EvdeFen.Sql;

namespace ODataProvider {
    internal interface IAsyncExecutionHandler {
    }

    internal interface IPropertyRetriever {
    }

    internal sealed class ResultFactory {
        private IDataConnection2 connection;
        private IResultSet resultSet;

        public ResultFactory(IDataConnection2 connection, object source) {
            this.connection = connection;
            this.resultSet = source as IResultSet;
        }

        public ResultFactory H(int rowsAffected) {
            resultSet = new RowsAffectedResultSet(rowsAffected);
            return this;
        }

        public ResultFactory H(ColumnInfo[] columns, ItemList<ObjectList> rows) {
            InMemoryResultSet values = new InMemoryResultSet(columns);
            if (rows != null) {
                foreach (ObjectList row in rows) {
                    values.AddRow(row.ToArray());
                }
            }
            resultSet = values;
            return this;
        }

        public ResultFactory Create(ColumnInfo[] columns, ItemList<ObjectList> rows) {
            return H(columns, rows);
        }

        /// <summary>One row under the given columns (087's ApplySingleProjection; SchemaTableSource's DUAL row).</summary>
        public ResultFactory f(ColumnInfo[] columns, ObjectList row) {
            ItemList<ObjectList> rows = new ItemList<ObjectList>();
            rows.Add(row);
            return H(columns, rows);
        }

        public ResultFactory H(FormulaFactory formulas, IColumnResolver resolver, SqlStatement statement, bool useAliases) {
            if (resultSet == null) {
                throw new System.InvalidOperationException("Result set is not ready.");
            }
            WrapperResultSet wrapper = new WrapperResultSet(connection, statement, resultSet);
            wrapper.SetFormulaFactory(formulas);
            wrapper.SetColumnResolver(resolver);
            wrapper.SetUseAliases(useAliases);
            wrapper.Prepare();
            resultSet = wrapper;
            return this;
        }

        public IResultSet W() {
            return resultSet;
        }


        public IResultSet N(ColumnSet columns, ItemList2<DataRow2> rows, SqlTable table) {
            KeyValueMap<string, ColumnSet> tables = new KeyValueMap<string, ColumnSet>();
            tables[table.GetName().ToLower()] = columns;
            SqlSelectStatement select = SelectOf(columns, new SqlTable(table.GetName()), null);
            ListResultSet result = new ListResultSet(connection, select, rows);
            result.SetColumnResolver(new DefaultColumnResolver(connection, select, tables, false));
            result.Initialize(tables);
            return result;
        }

        public IResultSet W(SqlParser parser, ColumnSet columns, ItemList2<DataRow2> rows, SqlTable table) {
            SqlSelectStatement select = SelectOf(columns, new SqlTable(table.HasAlias() ? table.GetAlias() : table.GetName()), parser.GetStatement());
            ListResultSet result = new ListResultSet(connection, select, rows);
            result.SetColumnResolver(new PositionalColumnResolver(select.GetColumns(), columns.N()));
            result.Initialize(null);
            return result;
        }

        private static SqlSelectStatement SelectOf(ColumnSet columns, SqlTable from, SqlStatement statement) {
            if (columns == null || columns.Size() == 0) {
                throw new ConnectorException("MetadataSchemaMgr", ErrorFactory.m("Unable to get schema."));
            }
            SqlCollection<SqlColumn> selected = new SqlCollection<SqlColumn>();
            for (int i = 0; i < columns.Size(); i++) {
                ColumnInfo info = columns.S(i);
                SqlTable table = null;
                SqlColumn resolved = null;
                string alias = info.GetColumnAlias();
                if (statement != null) {
                    if (!StringUtil.Nm(info.GetTableName())) {
                        SqlTable resolvedTable = statement.GetResolvedTable(info.GetTableName());
                        if (resolvedTable != null) table = new SqlTable(resolvedTable.GetAlias());
                    }
                    if (!StringUtil.Nm(alias)) resolved = statement.GetResolvedColumn(info.GetTableName(), alias);
                }
                selected.Add(resolved != null ? new SqlGeneralColumn(table, resolved.GetColumnName(), alias) : new SqlGeneralColumn(table, info.GetColumnName()));
            }
            return new SqlSelectStatement(selected, null, null, null, null, false, from, null, false, null, null, false, null);
        }

        /// <summary>The metadata of a selected column: the column of the same position (087's IndexedColumnResolver).</summary>
        private sealed class PositionalColumnResolver : IColumnResolver {
            private readonly SqlCollection<SqlColumn> columns;
            private readonly ColumnInfo[] infos;

            public PositionalColumnResolver(SqlCollection<SqlColumn> columns, ColumnInfo[] infos) {
                this.columns = columns;
                this.infos = infos;
            }

            public ColumnInfo rq(SqlTable table, SqlColumn column) {
                int index = columns.IndexOf(column);
                return index > -1 ? infos[index] : null;
            }
        }

        public IResultSet ToResultSet() {
            return W();
        }
    }
}

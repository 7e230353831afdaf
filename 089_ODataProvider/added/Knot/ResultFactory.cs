// ResultFactory, the builder of a statement's result that the statements and AdoConnection make with their
// connection and nothing to start from (null, cast to IAsyncExecutionHandler or IPropertyRetriever, names no
// part holds and no caller reaches a member of: markers here), written from its callers after 087's readable
// twin ResultSetBuilder: H(count), a result of that many affected rows; H(columns, rows) (also Create), the
// given rows under the given columns, f(columns, row) one row; H(formulas, resolver, statement, aliases), the result so far read
// through the statement's columns (WrapperResultSet); W() (also ToResultSet), the result.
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

        public IResultSet ToResultSet() {
            return W();
        }
    }
}

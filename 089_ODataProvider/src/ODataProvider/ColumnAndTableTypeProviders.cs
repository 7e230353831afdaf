// Pieces of ODataConnection2's opening, at the same places as in its readable twin, 088's ProviderConnection:
// BaseColumnProvider, the update key columns a statement is given when the connection names no provider of its own
// (UpdateQueryKeyColumnProvider; 088's KeyColumnProvider): the key columns of the statement's table, each by its name
// as name and alias. (LogWriter.P, the kind of a log destination, is in src/ODataProvider/LogWriter.Routing.cs.)
using EvdeFen.Sql;

namespace ODataProvider {
    internal class BaseColumnProvider : IColumnCollector {
        public virtual SqlCollection<SqlColumn> CollectColumns(IDataMetadata metadata, StatementBase statement) {
            SqlCollection<SqlColumn> result = new SqlCollection<SqlColumn>();
            foreach (ColumnInfo column in statement.GetColumnInfo(metadata)) {
                if (column.GetIsKey()) result.Add(new SqlGeneralColumn(column.GetColumnName(), column.GetColumnName()));
            }
            return result;
        }
    }

}

namespace ODataProvider {
    /// <summary>The table type extension a connection uses when it is given none (ODataConnection2.GetTableTypeExtension;
    /// 088's first-commit TableTypeProvider at the same place): tables are of type TABLE, views of type VIEW.</summary>
    internal class TableTypeProvider : ITableTypeExtension, ISupportConnection {
        private IDataConnection connection;

        public void SetConnection(IDataConnection value) { connection = value; }

        public IDataConnection GetConnection() { return connection; }

        public virtual string[] GetTableTypes() { return new string[] { "TABLE" }; }

        public virtual string[] GetViewTypes() { return new string[] { "VIEW" }; }
    }
}

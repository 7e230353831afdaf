// ColumnInfoBuilder.N(connection, table, rows), the columns of a
// result whose script wrote schema rows before its data rows (PagedResultSet, PagedResultSet.cs), like its readable twin
// at the same place of 087, AliasColumnResolver.LoadColumns: the table is the first row's TableName, else the given one;
// the columns are RdsConnection.BuildColumnInfos's (089's copy of 087's SchemaConnection.BuildColumns, made the same way:
// new RdsConnection(connection, null), hidden rows left out), each named by its row's BaseColumnName (else its own name)
// with its ColumnName as alias. BuildColumnInfos leaves the hidden rows out, so each column is paired with the row of
// its ColumnName (case aside: the connection may upper-case it), not with the row at its index.
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed partial class ColumnInfoBuilder {
        public static ColumnInfo[] N(IDataConnection connection, string tableName, ItemList2<DataRow2> rows) {
            string table = null;
            for (int i = 0; i < rows.Count && table == null; i++) {
                table = rows[i].Dq("TableName");
            }
            if (StringUtil.Nm(table)) {
                table = tableName;
            }
            ColumnInfo[] built = new RdsConnection(connection, null).BuildColumnInfos(table, rows, false);
            ColumnInfo[] columns = new ColumnInfo[built.Length];
            for (int j = 0; j < built.Length; j++) {
                ColumnInfo column = built[j];
                DataRow2 row = null;
                for (int k = 0; k < rows.Count && row == null; k++) {
                    if (string.Equals(rows[k].Dq("ColumnName"), column.GetColumnName(), System.StringComparison.OrdinalIgnoreCase)) {
                        row = rows[k];
                    }
                }
                string name = row?.Dq("BaseColumnName") ?? column.GetColumnName();
                columns[j] = MetaInfo.CreateFrom(j, column.GetTableName(), column.GetTableName(), name, column.GetColumnName(), column);
            }
            return columns;
        }
    }
}

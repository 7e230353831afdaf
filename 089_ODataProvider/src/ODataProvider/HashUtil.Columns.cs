// The columns of a table as the driver's files ask for them; their
// readable twin is 088's ProviderHelpers (ListColumns, CreateColumnSet): HashUtil.o, the columns the
// connection lists for a table (a failure of the listing is wrapped with its message, and no columns
// at all is a table that is not there), and E, the same as a ColumnSet. Also the StringUtil and
// DataRow2 members their callers settle: StringUtil.m(folder, name), a location combined with a file
// name (as A); StringUtil.P(), the platform the driver runs on, as the cache chooses its SQLite client
// by it (Mac, Unix or Windows); DataRow2.Dq(index), the value of a positional row at a column's index.
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class HashUtil {
        public static ColumnInfo[] o(IDataConnection connection, string catalog, string schema, string table) {
            ColumnInfo[] columns;
            try {
                columns = connection.GetColumns(catalog, schema, table);
            }
            catch (Exception ex) {
                throw new ConnectorException("ListColumns", StringUtil.CJ(ex), ex);
            }
            if (columns == null || columns.Length == 0) {
                throw ErrorFactory.N("ListColumns", "A table could not be found that matches {0}.", table);
            }
            return columns;
        }

        public static ColumnInfo[] o(IDataConnection connection, string table) { return o(connection, null, null, table); }

        public static ColumnSet E(IDataConnection connection, string catalog, string schema, string table) {
            return new ColumnSet(o(connection, catalog, schema, table));
        }
    }

    public static partial class StringUtil {
        public static string m(string folder, string name) { return A(folder, name); }

        public static string P() {
            if (OperatingSystem.IsMacOS()) return "Mac";
            return OperatingSystem.IsWindows() ? "Windows" : "Unix";
        }
    }

    public partial class DataRow2 {
        public string Dq(int index) {
            ObjectList row = pp();
            return row == null || index < 0 || index >= row.Count ? null : (string)row[index];
        }
    }
}

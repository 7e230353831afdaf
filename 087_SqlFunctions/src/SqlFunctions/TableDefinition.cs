/*
 * Pairs a table name with its column definitions and a column count.
 */
namespace SqlFunctions {

#nullable disable
    internal sealed class TableDefinition {

        public string Name;

        public int ColumnCount;

        public ColumnDefinition[] Columns;

        public TableDefinition(string name, ColumnDefinition[] columns){
            Name = name;
            Columns = columns;
            ColumnCount = Columns.Length;
        }

        /// <summary>
        /// This constructor takes the count as given, so it need not match the array length; the
        /// other constructor reads Columns.Length.
        /// </summary>
        public TableDefinition(string name, ColumnDefinition[] columns, int columnCount){
            Name = name;
            Columns = columns;
            ColumnCount = columnCount;
        }
    }
}

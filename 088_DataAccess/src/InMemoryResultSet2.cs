namespace DataAccess {
    /// <summary>Handles the virtual result set.</summary>
    internal sealed class InMemoryResultSet2 : EvdeFen.Sql.IResultSet {
        /// <summary>Metadata of the columns.</summary>
        private EvdeFen.Sql.ColumnInfo[] metadata;

        /// <summary>Converts values to a requested data type.</summary>
        private CoreTypeConverter converter;

        /// <summary>A collection of the array used for data.</summary>
        private ItemList2<object[]> rows = new ItemList2<object[]>();

        /// <summary>The current seeking location.</summary>
        private int position = -1;

        /// <summary>Initializes a new instance of the class.</summary>
        /// <param name="metadata">The metadata to set.</param>
        public InMemoryResultSet2(EvdeFen.Sql.ColumnInfo[] metadata) {
            this.metadata = metadata;
            // Uses the shared default converter, so values convert without connection-specific
            // settings.
            this.converter = CoreTypeConverter.Default;
        }

        /// <summary>Sets the array consisting of Object to use for the next row.</summary>
        /// <param name="values">The arrary that includes data for the next row.</param>
        public void AddRow(object[] values) {
            this.rows.Add(values);
        }

        /// <summary>Seeks a previous row.</summary>
        /// <returns>Returns <i>true</i> if there are more rows or <i>false</i> if there are no more rows</returns>
        public bool Previous() {
            // Does not guard against -1, so calling before Next moves the position to -2.
            if (position == 0) {
                return false;
            }
            position--;
            return true;
        }

        /// <summary>Seeks a next row.</summary>
        /// <returns>Returns <i>true</i> if there are more rows or <i>false</i> if there are no more rows</returns>
        public bool Next() {
            // With no rows this compares -1 to -1 and reports no rows without moving.
            if (position == this.rows.tG() - 1) {
                return false;
            }
            position++;
            return true;
        }

        /// <summary>Tells whether the given row lies before the current cursor position; the cursor is not moved.</summary>
        /// <param name="row">The row to check.</param>
        /// <returns><i>true</i> if the row is before the cursor; <i>false</i> otherwise.</returns>
        public bool Absolute(int row) {
            // Only compares indexes; rows at or after the cursor and negative rows give false.
            return row >= 0 && row < position;
        }

        /// <summary>Releases the ResultSet resource.</summary>
        public void Close() {
            // Clearing rows and resetting the cursor lets the same object be refilled with AddRow.
            position = -1;
            this.rows = new ItemList2<object[]>();
        }

        /// <summary>Retrieves metadata about this ResultSet.</summary>
        /// <returns>The column metadata of this ResultSet.</returns>
        public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
            return metadata;
        }

        /// <summary>Retrieves the value of the indexed column in a ResultSet object as an <i>Object</i>.</summary>
        /// <param name="columnIndex">The index of the requested column. The value must be greater than or equal to 0.</param>
        /// <returns>Object value.</returns>
        /// <remarks>Available index values range from 0 to columnCount-1.</remarks>
        public object GetValue(int columnIndex) {
            // Valid only after a successful Next; at -1 the row lookup fails.
            return this.rows.yG(position)[columnIndex];
        }

        /// <summary>Gets the value of the indexed column after casting it to the specified type if the SQLDataType parameter is different from the column.</summary>
        /// <param name="columnIndex">The index of the requested column.</param>
        /// <param name="sqlDataType">The requested data type code.</param>
        /// <returns>Object value.</returns>
        public object GetValue(int columnIndex, int sqlDataType) {
            object value = this.rows.yG(position)[columnIndex];
            if (value == null) {
                return value;
            }
            // Conversion goes through the value's string form using the column's scale; equal
            // types return the stored object.
            if (sqlDataType != metadata[columnIndex].GetDataType()) {
                int scale = metadata[columnIndex].GetScale();
                return this.converter.ConvertTo(System.Convert.ToString(value), sqlDataType, scale);
            }
            return value;
        }

        /// <summary>Returns the number of columns in the current row.</summary>
        /// <returns>Number of columns in the current row.</returns>
        public int GetColumnCount() {
            // Counts values in the current row, not the metadata, so rows may differ from the
            // column list.
            return this.rows.yG(position).Length;
        }

        /// <summary>Returns the number of rows affected by the insert, update, or delete.</summary>
        /// <returns>Always -1, as a result set affects no rows.</returns>
        public int GetRowsAffected() {
            return -1;
        }

        /// <summary>Ignores the watcher, as this result set has no further pages.</summary>
        /// <param name="watcher">AddNextPageWatcher handler instance.</param>
        public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) {
        }
    }
}

/*
 * Holds rows in memory behind the IResultSet interface. Rows are appended with AddRow, and a
 * cursor index walks them with Next and Previous. Values are read from the current row, optionally
 * converted to another data type by the culture ConverterEngine. The metadata is the ColumnInfo
 * array given at construction.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    internal sealed class InMemoryResultSet : IResultSet
    {
        private ColumnInfo[] columns;

        private ConverterEngine converter;

        private ItemList2<object[]> rows = new ItemList2<object[]>();

        /// <summary>
        /// -1 means before the first row; the first call to Next moves to 0.
        /// </summary>
        private int position = -1;

        public InMemoryResultSet(ColumnInfo[] columnInfos)
        {
            this.columns = columnInfos;
            this.converter = ConverterEngine.CultureFormatter;
        }

        public void AddRow(object[] row)
        {
            this.rows.Add(row);
        }

        public bool Previous()
        {
            if (this.position == 0)
            {
                return false;
            }
            this.position--;
            return true;
        }

        /// <summary>
        /// Stops at the last row: with three rows the cursor moves to 0, 1 and 2, then returns
        /// false. With no rows, Count()-1 is -1, equal to the start position, so it returns false
        /// at once.
        /// </summary>
        public bool Next()
        {
            if (this.position == this.rows.Count() - 1)
            {
                return false;
            }
            this.position++;
            return true;
        }

        public bool Absolute(int row)
        {
            return row >= 0 && row < this.position;
        }

        public void Close()
        {
            this.position = -1;
            this.rows = new ItemList2<object[]>();
        }

        public ColumnInfo[] GetMetadata()
        {
            return this.columns;
        }

        public object GetValue(int index)
        {
            return this.rows.Get(this.position)[index];
        }

        public object GetValue(int index, int dataType)
        {
            object obj = this.rows.Get(this.position)[index];
            if (obj == null)
            {
                return obj;
            }
            // When the requested type differs from the column's, the value is converted from its
            // string form using the column's scale; nulls are returned before any conversion.
            if (dataType != this.columns[index].GetDataType())
            {
                int scale = this.columns[index].GetScale();
                return this.converter.Convert(System.Convert.ToString(obj), dataType, scale);
            }
            return obj;
        }

        public int GetColumnCount()
        {
            return this.rows.Get(this.position).Length;
        }

        public int GetRowsAffected()
        {
            return -1;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }
    }
}

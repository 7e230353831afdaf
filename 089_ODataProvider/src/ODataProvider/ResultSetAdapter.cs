/*
 * Exposes a ListResultSet through IResultSet by forwarding each call to it. Only the untyped
 * GetValue adds logic: it takes the column's data type from the metadata, then calls the typed
 * overload.
 */
using EvdeFen.Sql;
namespace ODataProvider
{
    internal sealed class ResultSetAdapter : EvdeFen.Sql.IResultSet
    {
        private ListResultSet inner;
        public ResultSetAdapter(ListResultSet inner)
        {
            this.inner = inner;
        }
        public bool Previous()
        {
            return this.inner.Previous();
        }
        public bool Next()
        {
            return this.inner.Next();
        }
        public bool Absolute(int row)
        {
            return this.inner.Absolute(row);
        }
        public void Close()
        {
            this.inner.Close();
        }
        public EvdeFen.Sql.ColumnInfo[] GetMetadata()
        {
            return this.inner.GetMetadata();
        }
        public object GetValue(int index)
        {
            // An index outside the metadata array throws IndexOutOfRangeException before the typed
            // GetValue is called.
            EvdeFen.Sql.ColumnInfo column = this.inner.GetMetadata()[index];
            return this.GetValue(index, column.GetDataType());
        }
        public object GetValue(int index, int dataType)
        {
            return this.inner.GetValue(index, dataType);
        }
        public int GetColumnCount()
        {
            return this.inner.GetColumnCount();
        }
        public int GetRowsAffected()
        {
            return this.inner.GetRowsAffected();
        }
        public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
        {
            this.inner.AddNextPageWatcher(watcher);
        }
    }
}

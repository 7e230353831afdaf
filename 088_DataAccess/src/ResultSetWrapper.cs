/*
 * Wraps another result set and reports a fixed rows-affected count, passing every other call
 * through to it.
 */
#region

using EvdeFen.Sql;

#endregion

namespace DataAccess
{
    internal class ResultSetWrapper : IResultSet
    {
        /// <summary>
        /// May be null: then movement returns false, metadata is an empty array, values are null
        /// and the column count is 0.
        /// </summary>
        private IResultSet inner;
        private int rowsAffected = -1;

        public ResultSetWrapper(int rowsAffected, IResultSet inner)
        {
            this.rowsAffected = rowsAffected;
            this.inner = inner;
        }

        public bool Previous()
        {
            if (inner == null)
            {
                return false;
            }
            return inner.Previous();
        }

        public bool Next()
        {
            if (inner == null)
            {
                return false;
            }
            return inner.Next();
        }

        public bool Absolute(int row)
        {
            if (inner == null)
            {
                return false;
            }
            return inner.Absolute(row);
        }

        public void Close()
        {
            if (inner != null)
            {
                inner.Close();
            }
        }

        public ColumnInfo[] GetMetadata()
        {
            if (inner == null)
            {
                return new ColumnInfo[0];
            }
            return inner.GetMetadata();
        }

        public object GetValue(int index)
        {
            if (inner == null)
            {
                return null;
            }
            return inner.GetValue(index);
        }

        public object GetValue(int index, int targetType)
        {
            if (inner == null)
            {
                return null;
            }
            return inner.GetValue(index, targetType);
        }

        public int GetColumnCount()
        {
            if (inner == null)
            {
                return 0;
            }
            return inner.GetColumnCount();
        }

        /// <summary>
        /// Always the count given to the constructor; the inner set's own count is never used.
        /// </summary>
        public int GetRowsAffected()
        {
            return rowsAffected;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
            if (inner != null)
            {
                inner.AddNextPageWatcher(watcher);
            }
        }
    }
}

/*
 * Decorates another result set with a rows-affected count fixed at construction, passing every
 * cursor, metadata and value call through to the inner set when one exists and answering with
 * neutral defaults when it does not.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
    class ResultSetWrapper : IResultSet
    {
        private int rowsAffected = -1;

        private IResultSet inner = null;
        /// <summary>
        /// A null inner set is allowed; the methods then return false, an empty array, null or 0.
        /// </summary>
        public ResultSetWrapper(int _ar, IResultSet _rs)
        {
            rowsAffected = _ar;
            inner = _rs;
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

        public bool Absolute(int _nRow)
        {
            if (inner == null)
            {
                return false;
            }
            return inner.Absolute(_nRow);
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

        public object GetValue(int _nColumn)
        {
            if (inner == null)
            {
                return null;
            }
            return inner.GetValue(_nColumn);
        }

        public object GetValue(int _nColumn, int _type)
        {
            if (inner == null)
            {
                return null;
            }
            return inner.GetValue(_nColumn, _type);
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
        /// Always the count given at construction, never the inner set's own count.
        /// </summary>
        public int GetRowsAffected()
        {
            return rowsAffected;
        }

        /// <summary>
        /// Watchers are forwarded only when an inner set exists.
        /// </summary>
        public void AddNextPageWatcher(INextPageWatcher _watcher)
        {
            if (inner != null)
            {
                inner.AddNextPageWatcher(_watcher);
            }
        }
    }
}

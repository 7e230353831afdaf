namespace EvdeFen.Sql
{
    /// <summary>
    /// ResultSetBase is a helper class for a ResultSet implementation that holds
    /// a ResultSet instance.
    /// </summary>
    public abstract class ResultSetBase : IResultSet {
        /// <summary>
        /// Forwards every call to _innerRS. When it is null, calls return false, null, 0 or -1, and
        /// actions do nothing.
        /// </summary>
        protected IResultSet _innerRS;

        protected ResultSetBase(IResultSet rs)
        {
            _innerRS = rs;
        }

        /// <summary>
        /// Constructs a ResultSet that holds no inner ResultSet.
        /// </summary>
        protected ResultSetBase()
        {
        }

        public IResultSet GetInnerRS()
        {
            return _innerRS;
        }

        /// <summary>
        /// Position of the cursor that points to a row in the ResultSet; -1 when unknown.
        /// </summary>
        public virtual int GetRow()
        {
            return -1;
        }

        public virtual bool Previous()
        {
            return _innerRS == null ? false : _innerRS.Previous();
        }

        public virtual bool Next()
        {
            return _innerRS == null ? false : _innerRS.Next();
        }

        public virtual bool Absolute(int row)
        {
            return _innerRS == null ? false : _innerRS.Absolute(row);
        }

        public virtual void Close()
        {
            if (_innerRS != null) {
                _innerRS.Close();
            }
        }

        public virtual ColumnInfo[] GetMetadata()
        {
            return _innerRS == null ? null : _innerRS.GetMetadata();
        }

        public virtual object GetValue(int colIndex)
        {
            return _innerRS == null ? null : _innerRS.GetValue(colIndex);
        }

        public virtual object GetValue(int colIndex, int dataType)
        {
            return _innerRS == null ? null : _innerRS.GetValue(colIndex, dataType);
        }

        public virtual int GetColumnCount()
        {
            return _innerRS == null ? 0 : _innerRS.GetColumnCount();
        }

        public virtual int GetRowsAffected()
        {
            return _innerRS == null ? -1 : _innerRS.GetRowsAffected();
        }

        public virtual void AddNextPageWatcher(INextPageWatcher watcher) {
            if (_innerRS != null) {
                _innerRS.AddNextPageWatcher(watcher);
            }
        }
    }
}

/*
 * An abstract wrapper that forwards result-set calls to an optional inner result set, so
 * subclasses override only what they change. With no inner set, navigation returns false,
 * GetMetadata and GetValue return null, GetColumnCount returns 0, GetRowsAffected returns -1, and
 * Close and AddNextPageWatcher do nothing.
 */
namespace EvdeFen.Sql {
	public abstract class ResultSetBase : IResultSet {
		protected IResultSet _innerRS;

		protected ResultSetBase(IResultSet rs)
		{
			_innerRS = rs;
		}

		/// <summary>
		/// Leaves _innerRS null, so every forwarded call takes its fallback until a subclass
		/// assigns it.
		/// </summary>
		protected ResultSetBase()
		{

		}

		public IResultSet GetInnerRS()
		{
			return _innerRS;
		}

		/// <summary>
		/// Not forwarded: returns -1 even with an inner set unless overridden.
		/// </summary>
		public virtual int GetRow()
		{
			return -1;
		}

		public virtual bool Previous()
		{
			return (_innerRS != null)? _innerRS.Previous() : false;
		}

		public virtual bool Next()
		{
			return (_innerRS != null)? _innerRS.Next() : false;
		}

		public virtual bool Absolute(int row) 
		{
			return (_innerRS != null)? _innerRS.Absolute(row) : false;
		}

		public virtual void Close()
		{
			if (_innerRS != null) {
				_innerRS.Close();
			}
		}

		public virtual ColumnInfo[] GetMetadata()
		{
			if (_innerRS != null) {
				return _innerRS.GetMetadata();
			}
			return null;
		}
		
		public virtual object GetValue(int colIndex)
		{
			if (_innerRS != null) {
				return _innerRS.GetValue(colIndex);
			}
			return null;
		}

		public virtual object GetValue(int colIndex, int dataType)
		{
			if (_innerRS != null) {
				return _innerRS.GetValue(colIndex, dataType);
			}
			return null;
		}

		public virtual int GetColumnCount()
		{
			if (_innerRS != null) {
				return _innerRS.GetColumnCount();
			}
			return 0;
		}

		public virtual int GetRowsAffected()
		{
			if (_innerRS != null) {
				return _innerRS.GetRowsAffected();
			}
			return -1;
		}

		public virtual void AddNextPageWatcher(INextPageWatcher watcher)
		{
			if (_innerRS != null) {
				_innerRS.AddNextPageWatcher(watcher);
			}
		}
	}
}

/*
 * Presents a list of result sets as a single IResultSet. Cursor moves, metadata, values and the
 * row count go to the current result set, and NextResult advances to the next entry in the list.
 * Exceptions from the current result set are rethrown as ConnectorException with source
 * "MultipleResultSet" and the original as the inner exception.
 */
using EvdeFen.Sql;

using System;

namespace ODataProvider {
	internal class MultipleResultSetReader : IResultSet, IMultipleResultSet {
		private int currentIndex;

		private IResultSet current;

		private ItemList2<IResultSet> results;

		/// <summary>
		/// Returns false when there is no list or the index is negative. Otherwise it passes the
		/// current index and null to results.C, moves one entry ahead and selects that entry,
		/// returning false once the index is no longer below results.Ux().
		/// </summary>
		public bool NextResult() {
			if (this.results == null || this.currentIndex < 0) {
				return false;
			}
			this.results.C(this.currentIndex, null);
			this.currentIndex++;
			if (this.currentIndex >= this.results.Ux()) {
				return false;
			}
			this.current = this.results.VI(this.currentIndex);
			return true;
		}

		public bool IsSPResult() {
			return this.current != null && this.current is ISPResultSet;
		}

		public bool Previous() {
			try {
				if (this.current != null) {
					return this.current.Previous();
				}
			} catch (System.Exception ex) {
				throw new ConnectorException("MultipleResultSet", ExceptionFormatter.N(ex), ex);
			}
			return false;
		}

		public bool Next() {
			try {
				if (this.current != null) {
					return this.current.Next();
				}
			} catch (System.Exception ex) {
				throw new ConnectorException("MultipleResultSet", ExceptionFormatter.N(ex), ex);
			}
			return false;
		}

		public bool Absolute(int row) {
			try {
				if (this.current != null) {
					return this.current.Absolute(row);
				}
			} catch (System.Exception ex) {
				throw new ConnectorException("MultipleResultSet", ExceptionFormatter.N(ex), ex);
			}
			return false;
		}

		/// <summary>
		/// Closes only the current result set; the list and the index are left as they are.
		/// </summary>
		public void Close() {
			try {
				if (this.current != null) {
					this.current.Close();
				}
			} catch (System.Exception ex) {
				throw new ConnectorException("MultipleResultSet", ExceptionFormatter.N(ex), ex);
			}
		}

		public ColumnInfo[] GetMetadata() {
			try {
				if (this.current != null) {
					return this.current.GetMetadata();
				}
			} catch (System.Exception ex) {
				throw new ConnectorException("MultipleResultSet", ExceptionFormatter.N(ex), ex);
			}
			return null;
		}

		public object GetValue(int column) {
			try {
				return this.current.GetValue(column);
			} catch (System.Exception ex) {
				throw new ConnectorException("MultipleResultSet", ExceptionFormatter.N(ex), ex);
			}
		}

		public object GetValue(int row, int column) {
			try {
				return this.current.GetValue(row, column);
			} catch (System.Exception ex) {
				throw new ConnectorException("MultipleResultSet", ExceptionFormatter.N(ex), ex);
			}
		}

		public int GetColumnCount() {
			if (this.current != null) {
				return this.current.GetColumnCount();
			}
			return 0;
		}

		/// <summary>
		/// With no current result set this returns -1, unlike GetColumnCount, which returns 0.
		/// </summary>
		public int GetRowsAffected() {
			if (this.current != null) {
				return this.current.GetRowsAffected();
			}
			return -1;
		}

		public void AddNextPageWatcher(INextPageWatcher nextPageWatcher) {
			this.current.AddNextPageWatcher(nextPageWatcher);
		}
	}
}

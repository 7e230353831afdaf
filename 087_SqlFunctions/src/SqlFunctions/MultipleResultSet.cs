/*
 * Presents the results of a MultiStatement as one IResultSet that moves from statement to
 * statement. Row access, metadata and counts are forwarded to the current inner result. NextResult
 * closes that result and its statement, advances the MultiStatement, and executes the next
 * statement to get a new current result. Failures in the inner calls are rethrown as
 * ProviderException with source "MultipleResultSet".
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions {
	internal class MultipleResultSet : IResultSet, IMultipleResultSet {
		private MultiStatement statement;
		private IResultSet current;
		public MultipleResultSet(MultiStatement statement, IResultSet current) {
			this.statement = statement;
			this.current = current;
		}
		/// <summary>
		/// Returns false when the statement is cancelled, no statements remain, or the next
		/// statement produces no result; in those cases current still refers to the closed result.
		/// The "No statement" exception below is caught and rewrapped, and unlike the other
		/// wrappers this one does not pass the original exception as inner.
		/// </summary>
		public bool NextResult() {
			try {
				if (this.current != null) {
					this.current.Close();
				}
				// The index still points at the finished statement here, so it is closed before
				// AdvanceStatement moves on.
				if (this.statement.GetCurrentStatement() != null) {
					this.statement.GetCurrentStatement().CloseStatement();
				}
				if (this.statement.CheckCancelled() || !this.statement.AdvanceStatement()) {
					return false;
				}
				SqlStatementExecutor next = this.statement.GetCurrentStatement();
				if (next == null) {
					throw new ProviderException("EvdeFenStatement", ErrorFactory2.b("No statement to execute.", new object[0]));
				}
				IResultSet resultSet = next.ExecuteQuery2(this.statement.n());
				if (resultSet == null) {
					return false;
				} else {
					this.current = resultSet;
					return true;
				}
			} catch (Exception ex) {
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(ex));
			}
		}
		public bool IsSPResult() {
			return (this.current != null) && (this.current is ISPResultSet);
		}
		public bool Previous() {
			try {
				if (this.current != null) {
					return this.current.Previous();
				}
			} catch (Exception ex) {
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(ex), ex);
			}
			return false;
		}
		public bool Next() {
			try {
				if (this.current != null) {
					return this.current.Next();
				}
			} catch (Exception ex) {
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(ex), ex);
			}
			return false;
		}
		public bool Absolute(int row) {
			try {
				if (this.current != null) {
					return this.current.Absolute(row);
				}
			} catch (Exception ex) {
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(ex), ex);
			}
			return false;
		}
		/// <summary>
		/// Closes the current result and then the whole MultiStatement, which closes every inner
		/// statement, not only the current one.
		/// </summary>
		public void Close() {
			try {
				if (this.current != null) {
					this.current.Close();
				}
				if (this.statement != null) {
					this.statement.CloseStatement();
				}
			} catch (Exception ex) {
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(ex), ex);
			}
		}
		public ColumnInfo[] GetMetadata() {
			try {
				if (this.current != null) {
					return this.current.GetMetadata();
				}
			} catch (Exception ex) {
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(ex), ex);
			}
			return null;
		}
		/// <summary>
		/// There is no null check here: without a current result, the NullReferenceException is
		/// wrapped like any other failure.
		/// </summary>
		public object GetValue(int column) {
			try {
				return this.current.GetValue(column);
			} catch (Exception ex) {
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(ex), ex);
			}
		}
		public object GetValue(int column, int index) {
			try {
				return this.current.GetValue(column, index);
			} catch (Exception ex) {
				throw new ProviderException("MultipleResultSet", ProviderException2.GetExceptionMessage(ex), ex);
			}
		}
		public int GetColumnCount() {
			if (this.current != null) {
				return this.current.GetColumnCount();
			}
			return 0;
		}
		/// <summary>
		/// Returns -1 when there is no current result, which keeps that case apart from zero
		/// affected rows.
		/// </summary>
		public int GetRowsAffected() {
			if (this.current != null) {
				return this.current.GetRowsAffected();
			}
			return -1;
		}
		/// <summary>
		/// Not guarded or wrapped, so a null current throws directly.
		/// </summary>
		public void AddNextPageWatcher(INextPageWatcher watcher) {
			this.current.AddNextPageWatcher(watcher);
		}
		public IResultSet GetCurrentResultSet() {
			return this.current;
		}
	}
}

/*
 * Runs several SqlStatementExecutors as one statement, one at a time. ExecuteQuery2 executes the
 * first statement and returns a MultipleResultSet, whose NextResult calls AdvanceStatement and
 * runs each following statement. As the index moves, this object takes on the parser, timeout and
 * execution mode of the current statement. CloseStatement ends the sequence for good.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions {
	internal class MultiStatement : SqlStatementExecutor {
		private SqlStatementExecutor[] statements;
		private MultipleResultSet resultSet;
		private int index = -1;
		public MultiStatement(ProviderConnection2 connection, SqlStatementExecutor[] statements) {
			this.Connection = connection;
			this.statements = statements;
			this.resultSet = null;
			// Starts at 0 so the first statement is current without advancing; the field's -1
			// initializer is always overwritten.
			this.index = 0;
		}
		/// <summary>
		/// Past the last statement the index becomes -2 and Parser null. Any later call moves it to
		/// -1 and then back to -2, so it keeps returning false.
		/// </summary>
		public bool AdvanceStatement() {
			this.index++;
			if ((this.index > -1) && (this.index < this.statements.Length)) {
				SqlStatementExecutor current = GetCurrentStatement();
				this.Parser = current.GetParser();
				this.ParseMode = current.GetCommandTimeout();
				this.ExecutionMode = current.GetExecutionMode();
				return true;
			} else {
				this.Parser = null;
				this.index = -2;
				return false;
			}
		}
		public SqlStatementExecutor GetCurrentStatement() {
			if (this.statements == null) {
				return null;
			}
			if ((this.index >= this.statements.Length) || (this.index < 0)) {
				return null;
			}
			return this.statements[this.index];
		}
		public override IResultSet ExecuteQuery2(QueryParameterCollection parameters) {
			this.Parameters = parameters;
			SqlStatementExecutor current = GetCurrentStatement();
			if (current == null) {
				throw new ProviderException("EvdeFenStatement", ErrorFactory2.b("No statement to execute.", new object[0]));
			}
			IResultSet first = current.ExecuteQuery2(this.Parameters);
			this.resultSet = new MultipleResultSet(this, first);
			return this.resultSet;
		}
		/// <summary>
		/// Bitwise OR of every statement's fetch size, or 0 once CloseStatement has cleared the
		/// array.
		/// </summary>
		public override int GetFetchSize() {
			var x = 0;
			if (statements != null) {
				foreach (SqlStatementExecutor item in this.statements) {
					x |= item.GetFetchSize();
				}
			}
			return x;
		}
		/// <summary>
		/// Closes every statement even when some of them throw, clears the state, then rethrows
		/// only the first exception. A second call finds statements null and does nothing.
		/// </summary>
		public override void CloseStatement() {
			Exception p = null;
			if (statements != null) {
				foreach (SqlStatementExecutor item in this.statements) {
					try {
						item.CloseStatement();
					} catch (Exception ex) {
						if (p == null) {
							p = ex;
						}
					}
				}
				this.index = -1;
				this.statements = null;
				this.Parser = null;
			}
			if (p != null) {
				throw p;
			}
		}
		/// <summary>
		/// Execution goes through ExecuteQuery2 on the inner statements, so this path yields null.
		/// </summary>
		protected internal override IResultSet ExecuteCore() {
			return null;
		}
	}
}

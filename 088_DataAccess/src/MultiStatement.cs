using System;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Several statements of one command text run one after the other (StatementFactory's CreateStatement when the text
	/// parses to more than one statement): following 087's MultiStatement, under 088's QueryExecutor names (087's
	/// ParseMode/GetCommandTimeout is 088's MaxRows/GetMaxRows, ExecutionMode/GetExecutionMode its Timeout/GetTimeout,
	/// GetFetchSize the flags of GetDefaultTimeout, ExecuteQuery2 Execute, CloseStatement Close, CheckCancelled Cancelled).
	/// The first statement runs on Execute; each NextResult of its result set closes the current one and runs the next.
	/// </summary>
	internal class MultiStatement : QueryExecutor
	{
		private QueryExecutor[] statements;
		private MultiStatementResultSet resultSet;
		private int index = -1;

		public MultiStatement(ProviderConnection connection, QueryExecutor[] statements)
		{
			this.Connection = connection;
			this.statements = statements;
			this.resultSet = null;
			this.index = 0;
		}

		// 087's MultiStatement.AdvanceStatement: the next statement becomes current, false past the last
		public bool AdvanceStatement()
		{
			this.index++;
			if (this.index > -1 && this.index < this.statements.Length)
			{
				QueryExecutor current = GetCurrentStatement();
				this.Parser = current.GetParser();
				this.MaxRows = current.GetMaxRows();
				this.Timeout = current.GetTimeout();
				return true;
			}
			this.Parser = null;
			this.index = -2;
			return false;
		}

		// 087's MultiStatement.GetCurrentStatement
		public QueryExecutor GetCurrentStatement()
		{
			if (this.statements == null || this.index >= this.statements.Length || this.index < 0)
			{
				return null;
			}
			return this.statements[this.index];
		}

		// 087's MultiStatement.ExecuteQuery2: the current statement's result set inside one that moves on to the next
		public override IResultSet Execute(QueryParameterCollection parameters)
		{
			this.Parameters = parameters;
			QueryExecutor current = GetCurrentStatement();
			if (current == null)
			{
				throw new ProviderException("EvdeFenStatement", ErrorFactory.Format("No statement to execute.", new object[0]));
			}
			this.resultSet = new MultiStatementResultSet(this, current.Execute(this.Parameters));
			return this.resultSet;
		}

		// 087's MultiStatement.GetFetchSize: the flags of all the statements
		public override int GetDefaultTimeout()
		{
			int flags = 0;
			if (this.statements != null)
			{
				foreach (QueryExecutor statement in this.statements)
				{
					flags |= statement.GetDefaultTimeout();
				}
			}
			return flags;
		}

		// 087's MultiStatement.CloseStatement: every statement closed, the first error thrown after
		public override void Close()
		{
			Exception first = null;
			if (this.statements != null)
			{
				foreach (QueryExecutor statement in this.statements)
				{
					try
					{
						statement.Close();
					}
					catch (Exception ex)
					{
						first = first ?? ex;
					}
				}
				this.index = -1;
				this.statements = null;
				this.Parser = null;
			}
			if (first != null)
			{
				throw first;
			}
		}

		// 087's MultiStatement.ExecuteCore: the statements run through Execute
		protected internal override IResultSet ExecuteResult()
		{
			return null;
		}
	}

	/// <summary>The result sets of a MultiStatement, one statement's at a time: 087's MultipleResultSet.</summary>
	internal class MultiStatementResultSet : IResultSet, IMultipleResultSet
	{
		private MultiStatement statement;
		private IResultSet current;

		public MultiStatementResultSet(MultiStatement statement, IResultSet current)
		{
			this.statement = statement;
			this.current = current;
		}

		public bool NextResult()
		{
			try
			{
				if (this.current != null)
				{
					this.current.Close();
				}
				if (this.statement.GetCurrentStatement() != null)
				{
					this.statement.GetCurrentStatement().Close();
				}
				if (this.statement.Cancelled || !this.statement.AdvanceStatement())
				{
					return false;
				}
				QueryExecutor next = this.statement.GetCurrentStatement();
				if (next == null)
				{
					throw new ProviderException("EvdeFenStatement", ErrorFactory.Format("No statement to execute.", new object[0]));
				}
				IResultSet resultSet = next.Execute(this.statement.GetParameters2());
				if (resultSet == null)
				{
					return false;
				}
				this.current = resultSet;
				return true;
			}
			catch (Exception ex)
			{
				throw new ProviderException("MultipleResultSet", ExceptionMessages.GetMessage(ex));
			}
		}

		public bool IsSPResult() { return this.current != null && this.current is ISPResultSet; }

		public bool Previous() { return Wrap(() => this.current != null && this.current.Previous()); }

		public bool Next() { return Wrap(() => this.current != null && this.current.Next()); }

		public bool Absolute(int row) { return Wrap(() => this.current != null && this.current.Absolute(row)); }

		public void Close()
		{
			Wrap(() =>
			{
				if (this.current != null)
				{
					this.current.Close();
				}
				if (this.statement != null)
				{
					this.statement.Close();
				}
				return true;
			});
		}

		public ColumnInfo[] GetMetadata() { return Wrap(() => this.current == null ? null : this.current.GetMetadata()); }

		public object GetValue(int column) { return Wrap(() => this.current.GetValue(column)); }

		public object GetValue(int column, int index) { return Wrap(() => this.current.GetValue(column, index)); }

		public int GetColumnCount() { return this.current != null ? this.current.GetColumnCount() : 0; }

		public int GetRowsAffected() { return this.current != null ? this.current.GetRowsAffected() : -1; }

		public void AddNextPageWatcher(INextPageWatcher watcher) { this.current.AddNextPageWatcher(watcher); }

		public IResultSet GetCurrentResultSet() { return this.current; }

		private static T Wrap<T>(Func<T> call)
		{
			try
			{
				return call();
			}
			catch (Exception ex)
			{
				throw new ProviderException("MultipleResultSet", ExceptionMessages.GetMessage(ex), ex);
			}
		}
	}
}

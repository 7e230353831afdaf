/*
 * Holds the state of one statement: its connection, query, parameters, timeout, pass-through and
 * threading flags, and an optional engine executor. Each instance gets a string id from a counter
 * shared by all instances. The getters and setters only store and return values, and nothing here
 * runs the query.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Statement handed out by the caching data access.
	/// </summary>
	internal class CachingStatement : EvdeFen.Sql.IDataStatement
	{
		/// <summary>
		/// QueryPassthrough starts from the connection property, and any exception while reading or
		/// converting it leaves it false. SetQueryPassThrough can override it later.
		/// </summary>
		public CachingStatement(EvdeFen.Sql.IDataConnection pConnection, EvdeFen.Sql.SQLQuery pSql)
		{
			connection = pConnection;
			query = pSql;
			statementId = string.Concat(NextStatementId());			
			try
			{
				this.queryPassthrough = StringUtil2.cS(connection.GetConnectionProperty("QueryPassthrough"), false);
			}
			catch (Exception ex)
			{
				this.queryPassthrough = false;
			}
		}

		/// <summary>
		/// Interlocked keeps ids distinct across threads. The counter starts at -1, so ids run 0,
		/// 1, 2 and so on. Any value at or above 2147483647 is returned as 0.
		/// </summary>
		private static long NextStatementId()
		{
			var i = System.Threading.Interlocked.Increment(ref statementCounter);

			if (i >= 2147483647L)
			{
				i = 0L;
			}

			return i;
		}

		public EvdeFen.Sql.IDataConnection GetConnection()
		{
			return connection;
		}

		public string GetUserStatementId()
		{
			return statementId;
		}

		public virtual void Close()
		{
		}

		public void SetDisableThreading(bool pFlag)
		{
			disableThreading = pFlag;
		}

		public bool GetDisableThreading()
		{
			return disableThreading;
		}

		public EvdeFen.Sql.SQLQuery GetQuery()
		{
			return query;
		}

		public void SetQuery(EvdeFen.Sql.SQLQuery pQuery)
		{
			query = pQuery;
		}

		public EvdeFen.Sql.QueryParameterCollection GetQueryParameters()
		{
			return parameters;
		}

		public void SetQueryParameters(EvdeFen.Sql.QueryParameterCollection pParams)
		{
			parameters = pParams;
		}

		public int GetTimeout()
		{
			return timeout;
		}

		public void SetTimeout(int pTimeout)
		{
			timeout = pTimeout;
		}		

		public bool GetQueryPassThrough()
		{
			return this.queryPassthrough;
		}

		public void SetQueryPassThrough(bool pValue)
		{
			this.queryPassthrough = pValue;
		}

		/// <summary>
		/// Returns the parser only when the executor given to SetEngineStatement is a
		/// StoredProcedureStatement. In every other case, including when none was set, it returns
		/// null.
		/// </summary>
		internal ProcedureParameterCollection GetEngineStatement()
		{
			var procedureStatement = engineStatement as StoredProcedureStatement;
			if (procedureStatement != null)
			{
				return procedureStatement.GetParser();
			}
			return null;
		}

		internal void SetEngineStatement(SqlStatementExecutor pGuard)
		{
			engineStatement = pGuard;
		}

		private static long statementCounter							= -1L;
		private string statementId;
		private int timeout;
		private EvdeFen.Sql.IDataConnection connection;
		private EvdeFen.Sql.SQLQuery query;
		private EvdeFen.Sql.QueryParameterCollection parameters;
		private bool queryPassthrough;
		private bool disableThreading;
		private SqlStatementExecutor engineStatement;
	}
}

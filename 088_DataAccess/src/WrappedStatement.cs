/*
 * Wraps an inner data statement together with its own query. Connection, statement id, timeout,
 * pass-through and context variables all go to the wrapped statement. The query, parameters,
 * conditions, table, named result cursors and a per-table map of LIMIT expressions are kept here.
 * Parameters come from the caller, or are rebuilt from the query's own parameter list with gaps
 * filled from the innermost wrapped statement. Result lookups and the parameter map fall back
 * along the chain of nested FormulaQuery statements.
 */
namespace DataAccess
{
	using System;

	using EvdeFen.Sql;

	internal sealed class WrappedStatement : FormulaQuery, IDataStatement, ISubStatementSupport
	{
		private IDataStatement statement;
		private SQLQuery query;
		private SqlTable table;
		private ConditionBatch conditions;
		private bool disableThreading;
		private KeyValueMap<string, IResultCursor> results;
		private QueryParameterCollection parameters;
		/// <summary>
		/// Keyed by table object, with each entry holding named values; SetExpression and
		/// GetExpression use only the "LIMIT" name. The map may come from a statement further down
		/// the chain.
		/// </summary>
		private KeyValueMap<object, KeyValueMap<string, object>> parameterMap;

		public WrappedStatement(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, ConditionBatch conditions) : base()
		{
			this.statement = statement;
			this.query = query;
			this.conditions = conditions;
			// When no parameter collection is passed, one is derived from the query.
			this.parameters = parameters != null ? parameters : WrappedStatement.BuildParameters(statement, query);
			this.parameterMap = WrappedStatement.FindParameterMap(statement);
		}

		private static KeyValueMap<object, KeyValueMap<string, object>> FindParameterMap(IDataStatement statement)
		{
			// Checks this statement and then each statement it wraps, returning the first non-null
			// map; the walk ends at the first statement that is not a FormulaQuery.
			for (; statement is FormulaQuery; statement = ((FormulaQuery)statement).GetStatement3())
			{
				KeyValueMap<object, KeyValueMap<string, object>> map = ((FormulaQuery)statement).GetParameterMap();
				if (map != null)
				{
					return map;
				}
			}
			return null;
		}

		private static QueryParameterCollection BuildParameters(IDataStatement statement, SQLQuery query)
		{
			// Descends until the current statement is not a FormulaQuery, or wraps one that is
			// not; that statement's parameters serve as the outer parameters.
			for (; statement is FormulaQuery && ((FormulaQuery)statement).GetStatement3() is FormulaQuery; statement = ((FormulaQuery)statement).GetStatement3())
			{
			}
			QueryParameterCollection outerParameters = statement.GetQueryParameters();
			SqlStatement sqlStatement = query.GetQuery().GetStatement();
			// A query without parameters of its own simply uses the outer parameters.
			if (sqlStatement.GetParameterList() == null || sqlStatement.GetParameterList().Size() == 0)
			{
				return outerParameters;
			}
			QueryParameterCollection collection = new QueryParameterCollection();
			foreach (SqlValueExpression parameterExpression in sqlStatement.GetParameterList())
			{
				object value = parameterExpression.GetParameterValue();
				int dataType = parameterExpression.GetParameterDataType();
				// A parameter without a value takes the value and type of the first outer
				// parameter whose name matches. Names that begin with @ on either side are first
				// passed through StringSlicer.T, and SqlNames.NamesEqual makes the comparison.
				// With no match, the value stays null and the expression's own type is kept.
				if (value == null)
				{
					foreach (QueryParameter outerParameter in outerParameters)
					{
						string outerName = outerParameter.GetName();
						if (outerName.StartsWith("@"))
						{
							outerName = StringSlicer.T(outerName, 1);
						}
						string name = parameterExpression.GetParameterName();
						if (name.StartsWith("@"))
						{
							name = StringSlicer.T(name, 1);
						}
						if (SqlNames.NamesEqual(outerName, name))
						{
							value = outerParameter.GetOriginalValue();
							dataType = outerParameter.GetDataType();
							break;
						}
					}
				}
				// The new parameter keeps the query's own name, prefix included.
				QueryParameter parameter = new QueryParameter(parameterExpression.GetParameterName(), dataType, value);
				collection.Add(parameter);
			}
			return collection;
		}

		public KeyValueMap<object, KeyValueMap<string, object>> GetParameterMap()
		{
			return this.parameterMap;
		}

		/// <summary>
		/// Ignores a null table or expression. Otherwise it creates the outer and per-table maps as
		/// needed and overwrites any earlier LIMIT expression for that table.
		/// </summary>
		public void SetExpression(SqlTable table, SqlExpression expression)
		{
			if (table == null || expression == null)
			{
				return;
			}
			if (this.parameterMap == null)
			{
				this.parameterMap = new KeyValueMap<object, KeyValueMap<string, object>>();
			}
			KeyValueMap<string, object> entries;
			if (this.parameterMap.ContainsKey(table))
			{
				entries = this.parameterMap.J(table);
			}
			else
			{
				entries = new KeyValueMap<string, object>();
				this.parameterMap.x(table, entries);
			}
			entries.x("LIMIT", expression);
		}

		public SqlExpression GetExpression(SqlTable table)
		{
			// Returns null when there is no map, no entry for the table, or no LIMIT value.
			if (this.parameterMap == null || !this.parameterMap.ContainsKey(table))
			{
				return null;
			}
			KeyValueMap<string, object> entries = this.parameterMap.J(table);
			if (!entries.ContainsKey("LIMIT"))
			{
				return null;
			}
			return (SqlExpression)entries.J("LIMIT");
		}

		public IDataStatement GetStatement3()
		{
			return this.statement;
		}

		public IDataConnection GetConnection()
		{
			return this.statement.GetConnection();
		}

		public string GetUserStatementId()
		{
			return this.statement.GetUserStatementId();
		}

		public SQLQuery GetQuery()
		{
			return this.query;
		}

		public void SetQuery(SQLQuery query)
		{
			this.query = query;
		}

		public QueryParameterCollection GetQueryParameters()
		{
			return this.parameters;
		}

		/// <summary>
		/// Parameters passed here are ignored; GetQueryParameters keeps returning the collection
		/// fixed at construction.
		/// </summary>
		public void SetQueryParameters(QueryParameterCollection parameters)
		{
		}

		/// <summary>
		/// Closing the wrapper does not close the wrapped statement.
		/// </summary>
		public void Close()
		{
		}

		public void SetDisableThreading(bool disableThreading)
		{
			this.disableThreading = disableThreading;
		}

		public bool GetDisableThreading()
		{
			return this.disableThreading;
		}

		public int GetTimeout()
		{
			return this.statement.GetTimeout();
		}

		public void SetTimeout(int timeout)
		{
			this.statement.SetTimeout(timeout);
		}

		public bool GetQueryPassThrough()
		{
			return this.statement.GetQueryPassThrough();
		}

		public void SetQueryPassThrough(bool passThrough)
		{
			this.statement.SetQueryPassThrough(passThrough);
		}

		public IDataStatement GetOriginalStatement()
		{
			return this.statement;
		}

		public void SetAlias(ConditionBatch conditions)
		{
			this.conditions = conditions;
		}

		public ConditionBatch GetAlias()
		{
			return this.conditions;
		}

		/// <summary>
		/// The wrapper counts as ready once a condition batch is present, whether from the
		/// constructor or from SetAlias.
		/// </summary>
		public bool IsReady()
		{
			return this.conditions != null;
		}

		public void SetTable(SqlTable table)
		{
			this.table = table;
		}

		public SqlTable GetTable()
		{
			return this.table;
		}

		public void SetResult(string name, IResultCursor cursor)
		{
			if (this.results == null)
			{
				this.results = new KeyValueMap<string, IResultCursor>();
			}
			// Names are stored lower-cased, so lookups through GetResult ignore case.
			this.results.x(name.ToLower(), cursor);
		}

		private IResultCursor GetInnerResult(string name)
		{
			if (!(this.statement is FormulaQuery))
			{
				return null;
			}
			return ((FormulaQuery)this.statement).GetResult(name);
		}

		/// <summary>
		/// Cursors set on this wrapper come first. Otherwise the request goes to the wrapped
		/// statement when it is a FormulaQuery, and gives null when it is not. The name passed down
		/// is lower-cased only when this wrapper has cursors of its own.
		/// </summary>
		public IResultCursor GetResult(string name)
		{
			if (this.results == null)
			{
				return this.GetInnerResult(name);
			}
			name = name.ToLower();
			if (!this.results.ContainsKey(name))
			{
				return this.GetInnerResult(name);
			}
			return this.results.J(name);
		}

		public string[] GetContextVariableNames()
		{
			return this.statement.GetContextVariableNames();
		}

		public string GetContextVariableValue(string name)
		{
			return this.statement.GetContextVariableValue(name);
		}

		public void SetContextVariable(string name, string value)
		{
			this.statement.SetContextVariable(name, value);
		}
	}
}

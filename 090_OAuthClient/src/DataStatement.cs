/*
 * Holds the state of one statement against an IDataConnection: its query, parameters, timeout,
 * pass-through flag, context variables and an attached AdoStatement cursor. Each instance gets a
 * decimal string id from a process-wide counter. The pass-through flag starts from the
 * connection's QueryPassthrough property, and any error reading that property leaves the flag
 * false.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal partial class DataStatement : EvdeFen.Sql.IDataStatement
	{
		private static long statementCounter;
		private string statementId;
		private int timeout;
		private EvdeFen.Sql.IDataConnection connection;
		private EvdeFen.Sql.SQLQuery query;
		private EvdeFen.Sql.QueryParameterCollection parameters;
		private AdoStatement cursor;
		private bool queryPassthrough;
		private VariableDictionary<string, string> contextVariables;
		static DataStatement()
		{
			// Starts at -1 so the first increment yields id 0.
			statementCounter = -1L;
		}
		public DataStatement(EvdeFen.Sql.IDataConnection a, EvdeFen.Sql.SQLQuery b)
		{
			connection = a;
			query = b;
			statementId = string.Concat(NextStatementId());
			try
			{
				queryPassthrough = StringUtil2.ParseBool(connection.GetConnectionProperty("QueryPassthrough"), false);
			}
			catch (Exception)
			{
				queryPassthrough = false;
			}
		}
		private static long NextStatementId()
		{
			// Interlocked.Increment gives concurrent constructors distinct values; a result of
			// 2147483647 or more is reported as 0.
			long a = System.Threading.Interlocked.Increment(ref statementCounter);
			if (a >= 2147483647L)
			{
				a = 0L;
			}
			return a;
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
		public EvdeFen.Sql.SQLQuery GetQuery()
		{
			return query;
		}
		public void SetQuery(EvdeFen.Sql.SQLQuery a)
		{
			query = a;
		}
		public EvdeFen.Sql.QueryParameterCollection GetQueryParameters()
		{
			return parameters;
		}
		public void SetQueryParameters(EvdeFen.Sql.QueryParameterCollection a)
		{
			parameters = a;
		}
		public int GetTimeout()
		{
			return timeout;
		}
		public void SetTimeout(int a)
		{
			timeout = a;
		}
		public bool GetQueryPassThrough()
		{
			return queryPassthrough;
		}
		public void SetQueryPassThrough(bool a)
		{
			queryPassthrough = a;
		}
		public string[] GetContextVariableNames()
		{
			// Returns the lower-cased names, or an empty array when no variable has been set.
			ItemList<string> a = new ItemList<string>();
			if (contextVariables != null)
			{
				AttributeEnumerator b = contextVariables.GetKeys();
				while (b.MoveNext())
				{
					a.Add((string) b.GetCurrent());
				}
			}
			return a.ToArray(typeof(string));
		}
		public string GetContextVariableValue(string a)
		{
			// Names are stored lower-cased, so a lookup matches whatever casing the caller uses;
			// an unknown name returns null.
			if (contextVariables != null && contextVariables.Contains((object) a.ToLower()))
			{
				return contextVariables.Get(a.ToLower());
			}
			return null;
		}
		public void SetContextVariable(string a, string b)
		{
			// Null or empty names are ignored; the dictionary is created on first use, and a
			// repeated name replaces its earlier value.
			if (! StringUtil2.IsNullOrEmpty(a))
			{
				if (contextVariables == null)
				{
					contextVariables = new VariableDictionary<string, string>();
				}
				string c = a.ToLower();
				contextVariables.Set(c, b);
			}
		}
		internal void SetCursor(AdoStatement a)
		{
			cursor = a;
		}
		internal AdoStatement GetCursor()
		{
			return cursor;
		}
	}
}

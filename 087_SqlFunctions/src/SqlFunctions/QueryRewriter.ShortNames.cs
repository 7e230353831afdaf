using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Query helpers that their callers reach under short names, each as the twin line of the Google Analytics driver
	/// (088's ProviderHelpers) does the same work under a readable name: the provider's default schema (Lv, "Connect" unless
	/// CustomizedDefaultSchemaName names another), an environment variable (X), the pass-through and stored-procedure tests
	/// of a query (CanRewrite/CanPushDown/Ml, HasClientSideParts/z), the statements that carry a SELECT (Lu), the query's
	/// columns that the connection's extension columns already give taken off (b), the parameters bound to a parsed query
	/// (ResolveVariables, s: an unbound one stops the binding), the executing and executed log lines (LogQuery, LogStatementTime/c, FormatForLog), the values a condition gives a column (k), a table's key columns as its index (b/4), a page's log line (L) and a table's columns (X/4), an index's name
	/// (v, LB), random bytes (LK) and the file protection of a connection (LY, LW).
	/// </summary>
	internal static partial class QueryRewriter
	{
		/// <summary>The provider's default schema: the CustomizedDefaultSchemaName property when set, else "Connect".</summary>
		public static string Lv(ProviderConnection2 connection)
		{
			string customized = connection.GetConnectionProperty("CustomizedDefaultSchemaName");
			return StringUtil2.ge(customized) ? "Connect" : customized;
		}

		/// <summary>An environment variable, null when unset; the default only when reading it fails.</summary>
		public static string X(string name, string defaultValue, ILogger logger)
		{
			string value;
			try
			{
				value = System.Environment.GetEnvironmentVariable(name);
			}
			catch (System.Exception ex)
			{
				value = defaultValue;
				if (logger != null)
				{
					logger.Log(2, "INFO", LocalizedMessages2.Format("Warning: {0}", new object[] { ex.Message }), "INFO", "Messag");
				}
			}
			return value;
		}

		/// <summary>Whether the query goes to the server as it is: a text command (type 1) on a connection with
		/// QueryPassthrough, or a pass-through statement.</summary>
		public static bool CanRewrite(ProviderConnection2 connection, SQLQuery query)
		{
			return query.GetCommandType() == 1 && (connection.IsPassthroughEnabled() || query.GetQuery().GetStatement() is SqlPassThroughStatement);
		}

		public static bool CanPushDown(ProviderConnection2 connection, SQLQuery query) { return CanRewrite(connection, query); }

		public static bool Ml(ProviderConnection2 connection, SQLQuery query) { return CanRewrite(connection, query); }

		/// <summary>Whether the query calls a stored procedure: a parsed procedure call, or no parsed statement at all unless
		/// it is passed through.</summary>
		public static bool HasClientSideParts(SQLQuery query, ProviderConnection2 connection)
		{
			bool passThrough = CanRewrite(connection, query);
			bool storedProcedure = query.GetQuery().IsStoredProcedure();
			if (!storedProcedure)
			{
				storedProcedure = !passThrough && query.GetQuery().GetStatement() == null;
			}
			return storedProcedure;
		}

		public static bool z(SQLQuery query, ProviderConnection2 connection) { return HasClientSideParts(query, connection); }

		/// <summary>Whether an INSERT, UPDATE, DELETE or UPSERT takes its rows from a SELECT.</summary>
		public static bool Lu(SqlStatement statement)
		{
			return statement is SqlInsertStatement && ((SqlInsertStatement)statement).GetSelect() != null
				|| statement is SqlUpdateStatement && ((SqlUpdateStatement)statement).GetSelect() != null
				|| statement is SqlDeleteStatement && ((SqlDeleteStatement)statement).GetSelect() != null
				|| statement is SqlUpsertStatement && ((SqlUpsertStatement)statement).GetSelect() != null;
		}

		/// <summary>The query without the selected columns that the extension columns give (an asterisk query is left as
		/// it is); a copy of the parser with its settings only when a column was taken off.</summary>
		public static SQLQuery b(SQLQuery query, ColumnInfoCollection columns)
		{
			if (columns == null)
			{
				return query;
			}
			SqlParser parser = query.GetQuery();
			if (parser.GetSelect() == null || parser.GetSelect().IsAsteriskQuery() || parser.GetSelect().GetColumns() == null)
			{
				return query;
			}
			SqlCollection<SqlColumn> selected = parser.GetSelect().GetColumns();
			SqlCollection<SqlColumn> remaining = new SqlCollection<SqlColumn>();
			foreach (SqlColumn column in selected)
			{
				bool known = false;
				for (int i = 0; i < columns.GetCount(); i++)
				{
					if (StringUtil2.ch(columns.GetColumn(i).GetColumnName(), column.GetColumnName()))
					{
						known = true;
						break;
					}
				}
				if (!known)
				{
					remaining.Add(column);
				}
			}
			if (selected.Size() == remaining.Size())
			{
				return query;
			}
			SqlParser copy = (SqlParser)parser.Clone();
			copy.GetSelect().SetColumns(remaining);
			SQLQuery result = new SQLQuery(copy, query.GetCommandType(), query.GetQueryId(), query.GetBatchId());
			result.SetSettings(query.GetSettings());
			return result;
		}

		/// <summary>The values of the query's parameters bound into the parsed statement, dates read by the formats.</summary>
		public static void ResolveVariables(SqlParser parser, QueryParameterCollection parameters, SourceDataTimeFormats formats)
		{
			if (parser == null || parser.GetStatement() == null)
			{
				return;
			}
			SqlCollection<SqlValueExpression> list = parser.GetStatement().GetParameterList();
			if (list == null)
			{
				return;
			}
			foreach (SqlValueExpression expr in list)
			{
				if (expr.IsParameter())
				{
					QueryParameter parameter = FindParameter(parameters, expr.GetParameterName());
					if (parameter == null)
					{
						throw new ProviderException("EvdeFenStatement", ErrorFactory2.FormatMessage("Unable to bind the parameter: {0}.", expr.GetParameterName()));
					}
					expr.UpdateValue(new SqlValue(parameter.GetDataType(), parameter.GetOriginalValue(), formats));
				}
			}
		}

		/// <summary>The query's text for the log: its original SQL, else its statement's text.</summary>
		public static string FormatForLog(SqlParser parser)
		{
			string text = parser.GetOriginal();
			if (StringUtil2.ge(text) && parser.GetStatement() != null)
			{
				text = parser.GetStatement().ToString();
			}
			return text;
		}

		private static string ModeText(int behavior)
		{
			if (FlagHelpers.HasOption2(behavior))
			{
				return " " + LocalizedMessages2.Format("Mode: [Schema Only]", new object[0]);
			}
			if (FlagHelpers.HasOption4(behavior))
			{
				return " " + LocalizedMessages2.Format("Mode: [Key Info]", new object[0]);
			}
			if (FlagHelpers.HasOption8(behavior))
			{
				return " " + LocalizedMessages2.Format("Mode: [Single Row]", new object[0]);
			}
			return "";
		}

		/// <summary>The "Executing query" line, with the one mode of the command behaviour that counts most.</summary>
		public static void LogQuery(IDataContext host, string query, int behavior)
		{
			if (host.GetLogger() == null)
			{
				return;
			}
			host.LogMessage(LocalizedMessages2.Format("Executing query: [{0}]", new object[] { query }) + ModeText(behavior), 2, "EXEC", "Parsed");
		}

		/// <summary>The "Executed query" line: the rows a SELECT gave when counted, and the time since start (ms).</summary>
		public static void LogStatementTime(IDataContext host, SqlParser parser, int behavior, long count, long start)
		{
			if (host.GetLogger() == null)
			{
				return;
			}
			long elapsed = SystemHelpers.NowUnixMillis() - start;
			string success = parser.GetSelect() != null && count >= 0
				? LocalizedMessages2.Format("Success: {0} results ({1} ms)", new object[] { count, elapsed })
				: LocalizedMessages2.Format("Success: ({0} ms)", new object[] { elapsed });
			host.LogMessage(LocalizedMessages2.Format("Executed query: [{0}]", new object[] { FormatForLog(parser) }) + ModeText(behavior) + " " + success, 2, "EXEC", "Messag");
		}

		/// <summary>The name of a column's index: PRIMARYKEY for a key column, else the column's own.</summary>
		public static string LB(ColumnInfo column)
		{
			return v(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetIsKey() ? "PRIMARYKEY" : column.GetColumnName());
		}

		/// <summary>An index name made of its table's location and a column (or PRIMARYKEY): "C_T_ID_INDEX" for catalog c, no
		/// schema, table t and column Id; upper case, dots made underscores.</summary>
		public static string v(string catalog, string schema, string table, string column)
		{
			TextBuilder name = new TextBuilder();
			if (!StringUtil2.ge(catalog))
			{
				name.Append(catalog).Append("_");
			}
			if (!StringUtil2.ge(schema))
			{
				name.Append(schema).Append("_");
			}
			name.Append(table).Append("_").Append(column).Append("_INDEX");
			return name.ToString().ToUpper().Replace(".", "_");
		}

		/// <summary>Random bytes from the system's cryptographic generator (a key of that length).</summary>
		public static byte[] LK(int length)
		{
			return System.Security.Cryptography.RandomNumberGenerator.GetBytes(length);
		}

		/// <summary>The file protection of a connection: the "fileutil" service it registers when it opens.</summary>
		public static ProtectionContext LY(ProviderConnection2 connection)
		{
			return (ProtectionContext)connection.GetServiceRegistry().Lookup("fileutil");
		}

		/// <summary>The file protection of the connection that an operation's context holds under "connection".</summary>
		public static ProtectionContext LW(ConnectionProperties context)
		{
			return LY((ProviderConnection2)context.UR("connection"));
		}

		public static void s(SqlParser parser, QueryParameterCollection parameters, SourceDataTimeFormats formats) { ResolveVariables(parser, parameters, formats); }

		public static void c(IDataContext host, SqlParser parser, int behavior, long count, long start) { LogStatementTime(host, parser, behavior, count, start); }

		/// <summary>The values that a condition compares a column with ("column op value", the column on the left), through
		/// its ANDs and ORs breadth first; each item of an IN list apart; null for no condition.</summary>
		public static SqlExpression[] k(SqlConditionNode condition, string columnName)
		{
			if (condition == null)
			{
				return null;
			}
			System.Collections.Generic.Queue<SqlExpression> pending = new System.Collections.Generic.Queue<SqlExpression>();
			pending.Enqueue(condition);
			System.Collections.Generic.List<SqlExpression> found = new System.Collections.Generic.List<SqlExpression>();
			while (pending.Count > 0)
			{
				SqlExpression expr = pending.Dequeue();
				if (expr is SqlCriteria criteria)
				{
					if (criteria.GetLeft() is SqlGeneralColumn && ((SqlColumn)criteria.GetLeft()).Equals(columnName))
					{
						if (criteria.GetOperator() == ComparisonType.IN)
						{
							found.AddRange(((SqlExpressionList)criteria.GetRight()).GetExprList());
						}
						else
						{
							found.Add(criteria.GetRight());
						}
					}
				}
				else if (expr is SqlCondition cond)
				{
					pending.Enqueue(cond.GetLeft());
					pending.Enqueue(cond.GetRight());
				}
			}
			return found.ToArray();
		}

		/// <summary>The indexes of a table made from its key columns, for a source that gives none: each key column an
		/// entry of one unique primary index (LB's name) in ascending order, at its place among the key columns.</summary>
		public static IndexInfo[] b(ProviderConnection2 connection, string catalog, string schema, string table)
		{
			TransactionFlags flags = new TransactionFlags();
			flags.IsValid = true;
			flags.IsReady = false;
			flags.IsActive = false;
			ColumnInfo[] columns = connection.QueryColumns(catalog, schema, table, flags);
			System.Collections.Generic.List<IndexInfo> indexes = new System.Collections.Generic.List<IndexInfo>();
			System.Collections.Generic.Dictionary<string, int> positions = new System.Collections.Generic.Dictionary<string, int>();
			foreach (ColumnInfo column in columns)
			{
				if (column.GetIsKey())
				{
					string indexName = LB(column);
					int position = positions.TryGetValue(indexName, out int last) ? last + 1 : 0;
					positions[indexName] = position;
					indexes.Add(new IndexInfo(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), indexName, column.GetColumnName(), true, true, 3, "A", position, null));
				}
			}
			return indexes.ToArray();
		}

		/// <summary>The "Page successful" line of a paged read: the rows of the page, the time since start (ms) and the
		/// token of the next page when there is one.</summary>
		public static void L(IDataContext connection, string nextPage, long count, long start)
		{
			TextBuilder message = new TextBuilder();
			message.Append(LocalizedMessages2.Format("Page successful: {0} results ({1} ms)", new object[] { count, SystemHelpers.NowUnixMillis() - start }));
			if (nextPage != null)
			{
				message.Append(" ").Append(LocalizedMessages2.Format("NextPage: [{0}]", new object[] { nextPage }));
			}
			connection.LogMessage(message.ToString(), 2, "EXEC", "Page  ");
		}

		/// <summary>The columns of a table; a table that gives none is refused ("A table could not be found"), a failure
		/// of the connection is wrapped with its message.</summary>
		public static ColumnInfoCollection X(IDataConnection connection, string catalog, string schema, string table)
		{
			ColumnInfo[] columns;
			try
			{
				columns = connection.GetColumns(catalog, schema, table);
			}
			catch (System.Exception ex)
			{
				throw new ProviderException("ListColumns", ex.Message, ex);
			}
			if (columns == null || columns.Length == 0)
			{
				throw ErrorFactory2.CreateException("ListColumns", "A table could not be found that matches {0}.", new object[] { table });
			}
			return new ColumnInfoCollection(columns);
		}
	}
}

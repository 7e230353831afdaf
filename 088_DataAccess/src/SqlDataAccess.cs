using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// SqlDataAccess: the outer data access of the engine's chain, put around DataAccessBase3 (ExtraInfoFormatter,
	/// TableFunctionAccess, AppConfig.V). It follows its readable twin 087's DataAccessWrapper (as 089's Pdn): every call
	/// goes to the next access; a SELECT is rewritten first (HAVING aliases, select-list aliases, functions the source does
	/// not evaluate, empty columns: SqlDataAccess.Modifiers.cs) and its result is read back through the statement's
	/// columns (ResultSetBuilder.ApplyFilter, 087's ApplyOrder); a SELECT of constants and no table is answered here, and a
	/// UNION's result is given the columns it came with.
	/// </summary>
	internal class SqlDataAccess : IDataAccess
	{
		protected internal IDataAccess next;
		protected internal IConnectionHost connection;
		private bool alwaysPassThrough;

		// 087's DataAccessWrapper(dataConnection, dataAccess): the setting of no name turns every query to passthrough.
		public SqlDataAccess(IDataConnection connection, IDataAccess next)
		{
			this.connection = (IConnectionHost)connection;
			this.next = next;
			this.alwaysPassThrough = this.connection.GetBoolSetting("", false);
		}

		// 087's DataAccessWrapper.GetAutoCommit.
		public bool GetAutoCommit()
		{
			return next == null || next.GetAutoCommit();
		}

		// 087's DataAccessWrapper.SetAutoCommit.
		public void SetAutoCommit(bool autoCommit)
		{
			if (next != null) next.SetAutoCommit(autoCommit);
		}

		// 087's DataAccessWrapper.BeginTransaction.
		public void BeginTransaction()
		{
			if (next != null) next.BeginTransaction();
		}

		// 087's DataAccessWrapper.CommitTransaction.
		public void CommitTransaction()
		{
			if (next != null) next.CommitTransaction();
		}

		// 087's DataAccessWrapper.RollbackTransaction.
		public void RollbackTransaction()
		{
			if (next != null) next.RollbackTransaction();
		}

		// 087's DataAccessWrapper.GetIsolationLevel.
		public int GetIsolationLevel()
		{
			return next == null ? 0 : next.GetIsolationLevel();
		}

		// 087's DataAccessWrapper.SetIsolationLevel.
		public void SetIsolationLevel(int level)
		{
			if (next != null) next.SetIsolationLevel(level);
		}

		// 087's DataAccessWrapper.Reset.
		public void Reset()
		{
		}

		// 087's DataAccessWrapper.GetCatalogs.
		public CatalogInfo[] GetCatalogs()
		{
			return next == null ? new CatalogInfo[0] : next.GetCatalogs();
		}

		// 087's DataAccessWrapper.GetSchemas.
		public SchemaInfo[] GetSchemas(string catalog)
		{
			return next == null ? new SchemaInfo[0] : next.GetSchemas(catalog);
		}

		// 087's DataAccessWrapper.GetTables.
		public TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
		{
			return next == null ? new TableInfo[0] : next.GetTables(catalog, schema, table, types);
		}

		// 087's DataAccessWrapper.GetColumns.
		public ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			return next == null ? new ColumnInfo[0] : next.GetColumns(catalog, schema, table);
		}

		// 087's DataAccessWrapper.GetPrimaryKeys.
		public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			return next == null ? null : next.GetPrimaryKeys(catalog, schema, table);
		}

		// 087's DataAccessWrapper.GetForeignKeys.
		public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType)
		{
			return next == null ? null : next.GetForeignKeys(catalog, schema, table, keyType);
		}

		// 087's DataAccessWrapper.GetIndexes.
		public IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			return next == null ? new IndexInfo[0] : next.GetIndexes(catalog, schema, table);
		}

		// 087's DataAccessWrapper.GetProcedures.
		public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			return next == null ? new SpInfo[0] : next.GetProcedures(catalog, schema, procedure);
		}

		// 087's DataAccessWrapper.GetProcedureParameters.
		public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			return next == null ? new SpParameterInfo[0] : next.GetProcedureParameters(catalog, schema, procedure);
		}

		// 087's DataAccessWrapper.CreateStatement.
		public IDataStatement CreateStatement(SQLQuery query)
		{
			return next == null ? null : next.CreateStatement(query);
		}

		// 087's DataAccessWrapper.PrepareQuery.
		public PreparedResult PrepareQuery(IDataStatement statement)
		{
			return next == null ? null : next.PrepareQuery(statement);
		}

		// 087's DataAccessWrapper.ExecuteQuery.
		public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior)
		{
			SQLQuery query = statement.GetQuery();
			if (query.GetCommandType() == 1 && (alwaysPassThrough || statement.GetQueryPassThrough() || query.GetQuery().GetStatement() is SqlPassThroughStatement) && next != null)
			{
				return next.ExecuteQuery(statement, parameters, behavior);
			}
			SqlParser parser = query.GetQuery();
			if (parser.GetSelect() is SqlSelectUnionStatement)
			{
				return ExecuteUnionQuery(statement, parameters, behavior);
			}
			if (!(alwaysPassThrough || connection.GetBoolOption(DbOptions.SupportNoTableQuery, false) || parser.GetSelect() == null || !parser.GetSelect().GetTableName().Equals("")))
			{
				return ExecuteConstantQuery(parser);
			}
			SqlParser rewritten = parser;
			if (parser.GetSelect() != null)
			{
				rewritten = RewriteQuery(parser);
				// Behaviour flag 2 is schema only: no values to bind.
				if (!FlagTests.HasFlag2(behavior))
				{
					ProviderHelpers.BindParameters(rewritten, parameters, connection.GetTimeFormats());
				}
				statement.GetQuery().SetQuery(rewritten);
			}
			IResultSet result = next == null ? null : next.ExecuteQuery(statement, parameters, behavior);
			try
			{
				if (parser.GetSelect() == null)
				{
					return result;
				}
				if ((rewritten.GetSelect() != null && rewritten.GetSelect().IsAsteriskQuery()) || parser.GetSelect().IsAsteriskQuery())
				{
					parser = WildcardExpander.RemoveWildcards(parser, result);
				}
				if (parser.GetStatement() is SqlQueryStatement)
				{
					SqlCollection<SqlColumn> selected = parser.GetStatement().GetColumns();
					for (int i = 0; i < selected.Size(); i++)
					{
						if (selected.Get(i) is SqlSubQueryColumn)
						{
							selected.Set(i, new SqlGeneralColumn(selected.Get(i).GetAlias()));
						}
					}
				}
				return new ResultSetBuilder(connection, result).ApplyFilter(new FilterSpec(), parser.GetStatement(), connection.GetBoolOption(DbOptions.SourceResolvesAliases, false)).GetResultSet();
			}
			catch (System.Exception)
			{
				if (result != null)
				{
					try
					{
						result.Close();
					}
					catch (System.Exception)
					{
					}
				}
				throw;
			}
		}

		// 087's DataAccessWrapper.TestConnection.
		public void TestConnection()
		{
			if (next != null) next.TestConnection();
		}

		// 087's DataAccessWrapper.Connect.
		public void Connect()
		{
			if (next != null) next.Connect();
		}

		// 087's DataAccessWrapper.Disconnect.
		public void Disconnect()
		{
			if (next != null) next.Disconnect();
		}

		// 087's DataAccessWrapper.GetNext.
		public IDataAccess GetNext()
		{
			return next;
		}

		// 087's DataAccessWrapper.CancelQuery.
		public void CancelQuery(IDataStatement statement)
		{
			if (next != null) next.CancelQuery(statement);
		}

		// 087's DataAccessWrapper.RewriteQuery: a copy rewritten by the four modifiers and normalized (unique aliases), or the
		// query itself when none changed it.
		public SqlParser RewriteQuery(SqlParser parser)
		{
			SqlParser copy = (SqlParser)parser.Clone();
			IFunctionResolver resolver = connection.GetFunctionResolver(copy.GetStatement());
			HavingAliasModifier having = new HavingAliasModifier(copy.GetSelect().GetColumns());
			ColumnAliasModifier aliases = new ColumnAliasModifier(copy, connection.GetBoolOption(DbOptions.SourceResolvesAliases, false));
			ServerFunctionModifier functions = new ServerFunctionModifier(resolver, copy);
			EmptyColumnModifier empty = new EmptyColumnModifier(copy, connection.GetBoolOption(DbOptions.SourceResolvesConstantColumns, false), connection);
			try
			{
				bool changed = having.Modify(copy);
				changed |= aliases.Modify(copy);
				changed |= functions.Modify(copy);
				changed |= empty.Modify(copy);
				if (changed)
				{
					NormalizationOptionBuilder options = new NormalizationOptionBuilder();
					options.Config(NormalizationOptions.FixUniqueAlias, true);
					copy.Normalize(options.Build(), null);
					return copy;
				}
				return parser;
			}
			catch (System.Exception ex)
			{
				throw new ProviderException("FuncAliasContext", StringUtil.sw(ex), ex);
			}
		}

		// 087's DataAccessWrapper.ExecuteConstantQuery: a SELECT of constants and no table gives one row of its values.
		public IResultSet ExecuteConstantQuery(SqlParser parser)
		{
			if (parser == null || parser.GetStatement() == null || parser.GetStatement().GetColumns() == null)
			{
				return null;
			}
			foreach (SqlColumn column in parser.GetStatement().GetColumns())
			{
				if (!SqlUtilities.IsConstantColumn(column))
				{
					throw ErrorFactory.Y("Core", ErrorFactory.a("The table name is not specified."));
				}
			}
			IResultSet empty = new ResultSetBuilder(connection, null).ApplyColumnFilter(new ColumnInfo[0], new ItemList<ObjectList>()).GetResultSet();
			FormulaContext2 rowState = new FormulaContext2(connection, null, new ColumnInfo[0]);
			rowState.SetOption(DbOptions.SourceResolvesFunctions, "Disable");
			WrapperResultSet result = new WrapperResultSet(connection, parser.GetStatement(), empty);
			result.SetColumnResolver(new AliasColumnResolver(empty.GetMetadata()));
			result.SetRowState(rowState);
			result.SetUseAlias(false);
			result.Prepare();
			return result;
		}

		// 087's DataAccessWrapper.ExecuteUnionQuery: a UNION read by the next access, given back under the columns it came with.
		private IResultSet ExecuteUnionQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior)
		{
			SqlParser parser = statement.GetQuery().GetQuery();
			IResultSet result = next == null ? null : next.ExecuteQuery(statement, parameters, behavior);
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			foreach (ColumnInfo info in result.GetMetadata())
			{
				SqlColumn column = new SqlGeneralColumn(new SqlTable(info.GetCatalogName(), info.GetSchemaName(), info.GetTableAlias()), info.GetColumnName(), info.GetColumnAlias());
				column.SetMetadata(new SqlColumnMeta(info));
				columns.Add(column);
			}
			SqlSelectStatement select = new SqlSelectStatement((Dialect)null);
			select.SetColumns(columns);
			SqlTable table = parser.GetStatement().GetTable();
			select.SetTable(table == null ? new SqlTable("DUMMY") : new SqlTable(table.GetName(), table.GetAlias()));
			return new ResultSetBuilder(connection, result).ApplyFilter(new FilterSpec(), select, true).GetResultSet();
		}
	}
}

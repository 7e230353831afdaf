/*
 * Runs one kind of SQL statement per handler class: delete, upsert, virtual-table select, schema
 * query, SCOPE_IDENTITY, last-result select, create/drop/alter table, local-view DDL, pass-through
 * and insert. Each handler overrides hooks of a shared executor base. BeforePrepare refuses an
 * operation the connection does not allow by throwing. PrepareQuery binds variables or rewrites
 * the parsed statement and resolves Table. ExecuteCore then produces the result set.
 * InsertHandler.PrepareStatement shows the order these hooks need: BeforePrepare, BeforeParse,
 * PrepareQuery, with ExecuteCore later reading the state they left in fields. ColumnValueConverter
 * reformats literal insert values, and ConditionColumnCollector walks a parsed condition tree to
 * gather its plain column references.
 */
using System;
using System.Globalization;
using EvdeFen.Sql;

#pragma warning disable 1591
namespace SqlFunctions
{
	/// <summary>
	/// Delete handler on the keyed-update base. Its SQL hooks produce a bare "DELETE FROM table"
	/// and a delete driven by key columns read from a "#Temp" companion table.
	/// </summary>
	internal sealed class DeleteStatementHandler : KeyedUpdateCommand
	{
		protected internal override void BeforePrepare()
		{
			// The base checks run first. The DELETE gate then throws only when IsInitialized is
			// true, the Connection.CL check on DeleteFlag is false, and the parsed statement
			// really is a delete.
			base.BeforePrepare();
			if (IsInitialized && !Connection.CL(CacheOperations.DeleteFlag) && Parser.GetDelete() != null)
			{
				throw ErrorFactory2.d("DeleteStatement", "The provider does not allow the \"{0}\" operation.", new object[1]
				{
					"DELETE"
				});
			}
		}

		protected internal override int DetermineInsertMode(IDataMetadata metadata, SqlStatement statement)
		{
			// A delete with no criteria returns mode 0, but only when the SupportDeleteAll option
			// is on (default false). Every other case is left to the base class.
			if (Parser.GetStatement().GetCriteria() == null && Connection.yl(DbOptions.SupportDeleteAll, false))
			{
				return 0;
			}
			return base.DetermineInsertMode(metadata, statement);
		}

		protected internal override bool HasInsertSelect()
		{
			// A null Parser or a statement that is not a delete gives false. The result is true
			// only for a delete that carries a select.
			if (Parser != null && Parser.GetDelete() != null)
			{
				return Parser.GetDelete().GetSelect() != null;
			}
			return false;
		}

		protected internal override SqlTable GetSelectTable()
		{
			if (Parser != null && Parser.GetDelete() != null && Parser.GetDelete().GetSelect() != null)
			{
				return Parser.GetDelete().GetSelect().GetTable();
			}
			return null;
		}

		/// <summary>
		/// Only keyColumns shape the SQL. For table Orders with key column Id, this builds a delete
		/// on Orders whose select reads Id from a table named "Orders#Temp" in the same catalog and
		/// schema. The exact text comes from SqlBuilder.Build.
		/// </summary>
		protected internal override string BuildInsertSelectSql(SqlCollection<SqlColumn> columns, ColumnInfo[] keyColumns)
		{
			SqlCollection<SqlColumn> selectColumns = new SqlCollection<SqlColumn>();
			foreach (ColumnInfo columnInfo in keyColumns)
			{
				selectColumns.Add((SqlColumn)new SqlGeneralColumn(columnInfo.GetColumnName()));
			}
			SqlSelectStatement select = new SqlSelectStatement((Dialect)null);
			select.SetTable(new SqlTable(Table.GetCatalog(), Table.GetSchema(), Table.GetName() + "#Temp"));
			select.SetColumns(selectColumns);
			SqlDeleteStatement delete = new SqlDeleteStatement((Dialect)null);
			delete.SetTable(Table);
			delete.SetSelect(select);
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetStatement(delete);
			return builder.Build();
		}

		protected internal override string BuildUpdateSql(SqlCollection<SqlColumn> columns)
		{
			// Nothing besides the built table name is appended, so the text has no WHERE clause,
			// e.g. "DELETE FROM " followed by the table as SqlBuilder renders it.
			string tableName = SqlBuilder.CreateBuilder().BuildTable(Table);
			TextBuilder builder = new TextBuilder();
			builder.oS("DELETE FROM ").oS(tableName);
			return builder.ToString();
		}

		protected internal override bool IsBulkInsertMode()
		{
			// When StringUtil2.ch holds for "General" and the BatchOperationMode value, bulk mode
			// is reported straight away. Otherwise the answer is StringUtil2.cY of the statement's
			// Connection.Cj value and "BULK_DELETE".
			if (!StringUtil2.ch("General", Connection.CY(DbOptions.BatchOperationMode)))
			{
				return StringUtil2.cY(Connection.Cj(Parser.GetStatement()), "BULK_DELETE");
			}
			return true;
		}

		protected internal override int GetNullValueCode()
		{
			return nullValueCode;
		}
	}
	/// <summary>
	/// Upsert handler. It gates UPSERT like the delete handler, always picks mode 0, and returns
	/// null from all three of its SQL-building hooks.
	/// </summary>
	internal sealed class UpsertStatementHandler : KeyedUpdateCommand
	{
		protected internal override void PrepareQuery()
		{
			// Table is re-resolved only when ApplyRewrites returns true, so later hooks see the
			// table of the rewritten statement.
			BindUserVariables();
			if (ApplyRewrites())
			{
				Table = ResolveStatementTable();
			}
		}

		protected internal override void BeforePrepare()
		{
			base.BeforePrepare();
			// Same gate as for DELETE, here on UpsertFlag and a parsed upsert.
			if (IsInitialized && !Connection.CL(CacheOperations.UpsertFlag) && Parser.GetUpsert() != null)
			{
				throw ErrorFactory2.d("UpsertStatement", "The provider does not allow the \"{0}\" operation.", new object[1]
				{
					"UPSERT"
				});
			}
		}

		protected internal override bool IsBulkInsertMode()
		{
			// Upsert needs both conditions for bulk mode: the "BULK_UPSERT" check must pass and
			// BatchOperationMode must not match "General". For delete, "General" alone is enough.
			if (StringUtil2.cY(Connection.Cj(Parser.GetStatement()), "BULK_UPSERT"))
			{
				return !StringUtil2.ch("General", Connection.CY(DbOptions.BatchOperationMode));
			}
			return false;
		}

		protected internal override int DetermineInsertMode(IDataMetadata metadata, SqlStatement statement)
		{
			// Mode 0 is returned whether or not the statement has criteria, unlike the delete
			// handler.
			return 0;
		}

		protected internal override bool HasInsertSelect()
		{
			if (Parser != null && Parser.GetUpsert() != null)
			{
				return Parser.GetUpsert().GetSelect() != null;
			}
			return false;
		}

		protected internal override SqlTable GetSelectTable()
		{
			if (Parser != null && Parser.GetUpsert() != null && Parser.GetUpsert().GetSelect() != null)
			{
				return Parser.GetUpsert().GetSelect().GetTable();
			}
			return null;
		}

		/// <summary>
		/// For an upsert, this hook and the two below yield no SQL text, so any caller gets null
		/// from them.
		/// </summary>
		protected internal override string BuildKeySelectSql(SqlCollection<SqlColumn> columns)
		{
			return null;
		}

		protected internal override string BuildInsertSelectSql(SqlCollection<SqlColumn> columns, ColumnInfo[] keyColumns)
		{
			return null;
		}

		protected internal override string BuildUpdateSql(SqlCollection<SqlColumn> columns)
		{
			return null;
		}
	}
	internal sealed class VirtualTableSelectHandler : KeyedUpdateCommand
	{
		protected internal override void PrepareQuery()
		{
			// When Connection.vT() returns true, neither binding nor rewriting happens and Table
			// keeps its earlier value.
			if (!Connection.vT())
			{
				BindUserVariables();
				if (ApplyRewrites())
				{
					Table = ResolveStatementTable();
				}
			}
		}

		protected internal override bool HasInsertSelect()
		{
			// This handler never reports an insert-select, whatever the parsed statement holds.
			return false;
		}
	}
	internal sealed class SchemaQueryHandler : CachedQueryBase
	{
		protected internal override void PrepareQuery()
		{
			BindUserVariables();
		}

		/// <summary>
		/// With HasOption2 set on ExecutionMode and SupportSchemaOnlyQuery off, a result is built
		/// locally with no rows instead of running the statement. Given a table Orders with key
		/// columns Id and Region, the statement becomes "SELECT Id, Region FROM Orders" and the
		/// column info is registered under "orders". Without key columns, the original statement
		/// and an empty column map are used.
		/// </summary>
		protected internal override IResultSet ExecuteCore()
		{
			if (FlagHelpers.HasOption2(ExecutionMode) && !Connection.yl(DbOptions.SupportSchemaOnlyQuery, false))
			{
				SqlParser parser = Parser;
				SqlTable table = ResolveStatementTable();
				TypedHashtable<string, ColumnInfoCollection> tableColumns = new TypedHashtable<string, ColumnInfoCollection>();
				if (table != null && table.GetName() != null)
				{
					// The column lookup for the table is made with all four flags set to false.
					TransactionFlags flags = new TransactionFlags();
					flags.IsReady = false;
					flags.IsValid = false;
					flags.IsActive = false;
					flags.IsLocked = false;
					ColumnInfo[] columns = Connection.T(table.GetCatalog(), table.GetSchema(), table.GetName(), flags);
					SqlCollection<SqlColumn> keyColumns = new SqlCollection<SqlColumn>();
					for (int i = 0; i < columns.Length; i++)
					{
						if (columns[i].GetIsKey())
						{
							keyColumns.Add((SqlColumn)new SqlGeneralColumn(columns[i].GetColumnName()));
						}
					}
					// The statement is replaced and column info is stored only when at least one
					// key column exists.
					if (keyColumns.Size() > 0)
					{
						SqlSelectStatement select = new SqlSelectStatement((Dialect)null);
						select.SetColumns(keyColumns);
						select.SetTable(table);
						parser = new SqlParser((SqlStatement)select);
						tableColumns.Put(table.GetName().ToLower(), new ColumnInfoCollection(columns));
					}
				}
				QueryResultSet resultSet = new QueryResultSet(Connection, parser.GetStatement(), new ItemList<DataRow2>());
				resultSet.Initialize(tableColumns);
				return resultSet;
			}
			return FetchResultSet();
		}

		/// <summary>
		/// Left empty, so the parsed statement is passed on unchanged.
		/// </summary>
		public override void NormalizeStatement(SqlParser parser)
		{
		}

		protected internal override IResultSet FetchResultSet()
		{
			IDataAccess access = GetDataAccess();
			// The query carries GetCommandTimeout(). The created statement is kept in Statement
			// before it runs with the bound Parameters.
			SQLQuery query = new SQLQuery(Parser, GetCommandTimeout(), (string)null, (string)null);
			int mode = GetExecutionMode();
			Statement = access.CreateStatement(query);
			return access.ExecuteQuery(Statement, Parameters, mode);
		}
	}
	internal sealed class ScopeIdentityHandler : SqlStatementExecutor
	{
		/// <summary>
		/// Set by PrepareQuery and read by ExecuteCore. If PrepareQuery has not run, it stays false
		/// and the local path is taken.
		/// </summary>
		private bool isServerSide;

		protected internal override void PrepareQuery()
		{
			// Looks up the function registered for a SCOPE_IDENTITY call with an empty argument
			// list.
			IFunction function = Connection.Ml().GetFunction((SqlFunctionExpression)new SqlFormulaColumn("SCOPE_IDENTITY", new SqlCollection<SqlExpression>()));
			isServerSide = function.IsServerSideFunction();
		}

		protected internal override IResultSet ExecuteCore()
		{
			if (isServerSide)
			{
				// The server-side path hands the same parser to a fresh cached select query.
				// RefreshTable runs on it before its ExecuteCore.
				CachedSelectQuery query = new CachedSelectQuery();
				query.Initialize(Connection);
				query.SetParser(Parser);
				query.SetCommandTimeout(1);
				query.RefreshTable();
				return query.ExecuteCore();
			}
			// Otherwise the result is assembled locally from an empty column array and an empty
			// row list, with no query sent.
			return new ResultSetBuilder(Connection, null).ApplySingleProjection(new ColumnInfo[0], new ObjectList()).ApplyJoinOrder(new FormulaBuilder2(), null, Parser.GetStatement(), true).GetResultSet();
		}
	}
	/// <summary>
	/// Serves selects marked FROM LAST from rows held by the connection's result context. When
	/// SupportLastResultQuery is on, PrepareQuery does nothing and ExecuteCore hands the statement
	/// to a PassThroughHandler.
	/// </summary>
	internal sealed class LastResultHandler : CachedSelectQuery
	{
		/// <summary>
		/// Set in PrepareQuery when the first stored row lacks a selected column. ExecuteCore then
		/// runs the rewritten key query through the base class instead of reading stored rows.
		/// </summary>
		private bool useKeyQuery;

		protected internal override void PrepareQuery()
		{
			if (!Connection.yl(DbOptions.SupportLastResultQuery, false))
			{
				base.PrepareQuery();
				GetTableCache();
				ColumnInfoCollection columns = null;
				string name = ((Table == null) ? null : Table.GetName());
				// Column info is looked up in TableCache under the lowercased table name. It stays
				// null when the cache or the name is missing.
				if (TableCache != null && name != null)
				{
					string key = name.ToLower();
					if (TableCache.ContainsKey(key))
					{
						columns = TableCache.Get(key);
					}
				}
				SqlQueryStatement select = Parser.GetSelect();
				if (select != null && select.GetFromLast())
				{
					ItemList<DataRow2> rows = GetLastResults();
					// The rewrite and the error below are reached only when at least one stored
					// row exists.
					if (rows != null && rows.CM() > 0)
					{
						DataRow2 row = rows.hx(0);
						// The error below is thrown both when no cached column info exists for the
						// table and when the select lists no columns.
						if (columns != null && Parser.GetSelect().GetColumns().Size() > 0)
						{
							foreach (SqlColumn item in Parser.GetSelect().GetColumns())
							{
								// One selected column for which row.UM returns null is enough to
								// switch to the key query.
								if (row.UM(item.GetColumnName()) == null)
								{
									useKeyQuery = true;
									break;
								}
							}
							if (useKeyQuery)
							{
								// The key query's WHERE clause is built from the first stored
								// row's key values and grafted onto the original select as its
								// criteria. The resulting text is parsed again to replace Parser.
								SqlParser keyQuery = BuildKeyQuery(name, columns, row);
								SqlBuilder builder = SqlBuilder.CreateBuilder();
								// The FROM LAST mark is cleared first, so the rebuilt statement
								// reads the table itself rather than the stored rows.
								select.SetFromLast(false);
								builder.SetStatement((SqlStatement)select);
								builder.SetCriteria(keyQuery.GetSelect().GetCriteria());
								ReplaceParser(SqlParser.Parse(builder.Build()));
							}
						}
						else
						{
							throw new ProviderException("", ErrorFactory2.b("The table '{0}' was not found in the metadata database.", new object[1] { name }));
						}
					}
				}
			}
		}

		protected internal override IResultSet ExecuteCore()
		{
			// The pass-through handler gets the same parser and command timeout. RefreshTable runs
			// on it before ExecuteCore.
			if (Connection.yl(DbOptions.SupportLastResultQuery, false))
			{
				PassThroughHandler passThrough = new PassThroughHandler();
				passThrough.SetParser(Parser);
				passThrough.Initialize(Connection);
				passThrough.SetCommandTimeout(GetCommandTimeout());
				passThrough.RefreshTable();
				return passThrough.ExecuteCore();
			}
			if (useKeyQuery)
			{
				return base.ExecuteCore();
			}
			ItemList<DataRow2> rows;
			// Without a result context the result has no rows but still carries the statement's
			// columns.
			if (Connection.Mo() != null)
			{
				rows = GetLastResults();
			}
			else
			{
				rows = new ItemList<DataRow2>();
			}
			SqlParser parser = Parser;
			if (Parser.GetSelect() != null && Parser.GetSelect().IsAsteriskQuery())
			{
				// A select using * is passed through AsteriskExpander.j before the result set is
				// built, so the result is given the expanded statement.
				parser = AsteriskExpander.j(Parser, this);
			}
			QueryResultSet resultSet = new QueryResultSet(Connection, parser.GetStatement(), rows);
			// Column metadata comes from TableCache as loaded by GetTableCache in PrepareQuery.
			resultSet.Initialize(TableCache);
			return resultSet;
		}

		/// <summary>
		/// Returns the rows stored for the table when Table is set and StringUtil2.ge(name) is
		/// false. Otherwise it returns the context's general results, and null when no context
		/// exists.
		/// </summary>
		private ItemList<DataRow2> GetLastResults()
		{
			string name = ((Table == null) ? null : Table.GetName());
			ResultContext context = Connection.Mo();
			if (context != null)
			{
				if (Table != null && !StringUtil2.ge(name))
				{
					return context.GetCachedResults(name);
				}
				return context.GetResults();
			}
			return null;
		}

		/// <summary>
		/// Builds the text "SELECT * FROM [t] WHERE ..." from key columns only, joined by AND. With
		/// Orders keyed on Id (type code 3) holding 7 and on Code (another code) holding O'B, it
		/// yields "SELECT * FROM [Orders] WHERE [Id] = 7 AND [Code] = 'O''B'", which is then
		/// parsed.
		/// </summary>
		private static SqlParser BuildKeyQuery(string tableName, ColumnInfoCollection columns, DataRow2 row)
		{
			TextBuilder builder = new TextBuilder();
			builder.oS("SELECT * FROM [").oS(tableName).oS("] WHERE ");
			bool first = true;
			for (int i = 0; i < columns.a(); i++)
			{
				if (!columns.IsKeyAt(i))
				{
					continue;
				}
				if (!first)
				{
					builder.oS(" AND ");
				}
				string columnName = columns.GetColumnName2(i);
				builder.oS("[").oS(columnName).oS("] = ");
				int dataType = columns.GetDataTypeAt(i);
				bool quoted;
				// Data type codes 2, 3, 7, 8, 10, 11, 12 and 15 are written bare. Any other code
				// is wrapped in single quotes.
				switch (dataType)
				{
				case 2:
				case 3:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
					quoted = false;
					break;
				default:
					quoted = true;
					break;
				}
				if (quoted)
				{
					builder.oS("'").oS(EscapeQuotes(row.UM(columnName))).oS("'");
				}
				else
				{
					builder.oS(row.UM(columnName));
				}
				first = false;
			}
			return SqlParser.Parse(builder.ToString());
		}

		private static string EscapeQuotes(string value)
		{
			// Each single quote is doubled, e.g. O'B becomes O''B. Null stays null.
			return value == null ? null : value.Replace("'", "''");
		}
	}
	internal sealed class CreateTableHandler : SqlStatementExecutor
	{
		/// <summary>
		/// Created on first use by GetCacheManager and reused for the handler's lifetime.
		/// </summary>
		private MetadataCacheManager cacheManager;

		/// <summary>
		/// Decided in BeforePrepare and read in ExecuteCore, so BeforePrepare must run first.
		/// </summary>
		private bool generateSchema;

		/// <summary>
		/// Either writes a schema file or runs the statement against the data source. An exception
		/// from the optional schema cache reset is caught and passed to Connection.l, so the CREATE
		/// result is still returned.
		/// </summary>
		protected internal override IResultSet ExecuteCore()
		{
			SQLQuery query = new SQLQuery(Parser, ParseMode, (string)null, (string)null);
			IResultSet result;
			if (generateSchema)
			{
				result = CreateSchemaFile();
			}
			else
			{
				IDataAccess access = GetDataAccess();
				Statement = CreateStatementWithTimeout(access, query);
				result = GetDataAccess().ExecuteQuery(Statement, Parameters, ExecutionMode);
			}
			if (Connection.yl(DbOptions.ResetSchemaCacheOnDDL, false))
			{
				try
				{
					ResetSchemaCache();
				}
				catch (Exception ex)
				{
					Connection.l("Resetting cache in CREATE TABLE statement is failed. Error: " + StringUtil2.QA(ex), 3, "META", "Cache ");
				}
			}
			return result;
		}

		protected internal override void BeforePrepare()
		{
			base.BeforePrepare();
			if (IsInitialized && !Connection.CL(CacheOperations.DdlFlag))
			{
				throw ErrorFactory2.d("CreateTableStatement", "The provider does not allow the \"{0}\" operation.", new object[1] { "CREATE" });
			}
			// Schema files are generated only when the GenerateSchemaFiles property passes the
			// StringUtil2.cF check against "OnCreate" and "_ignore_generateschemafiles" is false.
			// That path is then gated again on CreateSchemaFlag.
			string configProp = Connection.GetConnectionProperty("GenerateSchemaFiles");
			bool ignoreGenerate = Connection.yI("_ignore_generateschemafiles", false);
			generateSchema = StringUtil2.cF("OnCreate", configProp) && !ignoreGenerate;
			if (generateSchema && IsInitialized && !Connection.CL(CacheOperations.CreateSchemaFlag))
			{
				throw ErrorFactory2.d("CreateTableStatement", "The provider does not allow the \"{0}\" operation.", new object[1]
				{
					"CREATE SCHEMA"
				});
			}
		}

		private IResultSet CreateSchemaFile()
		{
			SqlCreateTableStatement createTable = Parser.GetCreateTable();
			SqlCollection<SqlColumnDefinition> columnDefinitions = createTable.GetColumnDefinitions();
			MetadataCacheManager manager = GetCacheManager();
			SchemaLocation location = manager.FindFile("CreateUserTable.mirorel");
			// Without the "CreateUserTable.mirorel" template nothing is written, yet an empty result
			// is still returned.
			if (location != null)
			{
				// The collector receives the statements produced by the file load. Its first row
				// is read afterwards for the count of affected tables.
				StatementCollector collector = new StatementCollector();
				ConnectionProperties request = manager.BuildRequest(null, collector);
				AttributeItem item = ((MirorelItemAdapter)(object)request.BB()).GetRecord();
				SqlTable table = createTable.GetTable();
				item.AddAttribute("CreateNotExist", createTable.GetCreateIfNotExists().ToString() ?? "");
				// An empty catalog or schema on the CREATE statement, as judged by StringUtil2.ge,
				// falls back to the connection's catalog or schema name.
				if (StringUtil2.ge(table.GetCatalog()))
				{
					item.AddAttribute("CatalogName", Connection.GetCatalogName());
				}
				else
				{
					item.AddAttribute("CatalogName", table.GetCatalog());
				}
				if (StringUtil2.ge(table.GetSchema()))
				{
					item.AddAttribute("SchemaName", Connection.GetSchemaName());
				}
				else
				{
					item.AddAttribute("SchemaName", table.GetSchema());
				}
				item.AddAttribute("TableName", table.GetName());
				// Per-column attributes are indexed by position. For columns Id and Name,
				// "ColumnNames#" gets Id at index 0 and Name at index 1, and a null Scale is
				// stored as an empty string.
				for (int i = 0; i < columnDefinitions.Size(); i++)
				{
					SqlColumnDefinition definition = columnDefinitions.Get(i);
					item.SetAttributeAt("ColumnNames#", definition.ColumnName, i);
					item.SetAttributeAt("ColumnDataTypes#", definition.DataType, i);
					item.SetAttributeAt("ColumnSizes#", definition.ColumnSize, i);
					item.SetAttributeAt("ColumnScales#", definition.Scale == null ? "" : definition.Scale, i);
					item.SetAttributeAt("ColumnIsKeys#", definition.IsKey.ToString() ?? "", i);
					item.SetAttributeAt("ColumnIsNulls#", definition.IsNullable.ToString() ?? "", i);
					item.SetAttributeAt("ColumnDefaults#", definition.DefaultValue, i);
					item.SetAttributeAt("ColumnAutoIncrements#", definition.AutoIncrement, i);
				}
				item.AddAttribute("location", Connection.vh());
				manager.ExecuteFileLoad(request, location);
				ItemList<DataRow2> rows = collector.TakeStatements();
				int affectedTables = 0;
				if (rows.CM() > 0)
				{
					// With no collected rows, the count stays 0. Otherwise "AffectedTables" is
					// read from the first row through StringUtil2.z with a default of 0.
					affectedTables = StringUtil2.z(rows.hx(0).UM("AffectedTables"), 0);
				}
				// Connection.JI is called with the table's names only when at least one table was
				// affected.
				if (affectedTables > 0)
				{
					Connection.JI(table.GetCatalog(), table.GetSchema(), table.GetName());
				}
			}
			// The caller receives the result built with ApplyLimit(0) whether or not a file was
			// written.
			return new ResultSetBuilder(Connection, null).ApplyLimit(0).GetResultSet();
		}

		private MetadataCacheManager GetCacheManager()
		{
			if (cacheManager == null)
			{
				cacheManager = new MetadataCacheManager(Host, GetDataAccess());
			}
			return cacheManager;
		}
	}
	/// <summary>
	/// Runs DROP against the data source through a statement created with the timeout helper. Like
	/// CREATE, it then optionally resets the schema cache and keeps the result even if that reset
	/// throws.
	/// </summary>
	internal sealed class DropTableHandler : SqlStatementExecutor
	{
		protected internal override IResultSet ExecuteCore()
		{
			SQLQuery query = new SQLQuery(Parser, ParseMode, (string)null, (string)null);
			IDataAccess access = GetDataAccess();
			Statement = CreateStatementWithTimeout(access, query);
			IResultSet result = access.ExecuteQuery(Statement, Parameters, ExecutionMode);
			if (Connection.yl(DbOptions.ResetSchemaCacheOnDDL, false))
			{
				try
				{
					ResetSchemaCache();
				}
				catch (Exception ex)
				{
					Connection.l("Resetting cache in DROP TABLE statement is failed. Error: " + StringUtil2.QA(ex), 3, "META", "Cache ");
				}
			}
			return result;
		}

		protected internal override void BeforePrepare()
		{
			base.BeforePrepare();
			if (IsInitialized && !Connection.CL(CacheOperations.DdlFlag))
			{
				throw ErrorFactory2.d("DropTableStatement", "The provider does not allow the \"{0}\" operation.", new object[1]
				{
					"DROP"
				});
			}
		}
	}
	internal sealed class AlterTableHandler : SqlStatementExecutor
	{
		protected internal override void BeforePrepare()
		{
			base.BeforePrepare();
			if (IsInitialized && !Connection.CL(CacheOperations.DdlFlag))
			{
				throw ErrorFactory2.d("AlterTableStatement", "The provider does not allow the \"{0}\" operation.", new object[1]
				{
					"ALTER"
				});
			}
		}

		/// <summary>
		/// Unlike CREATE and DROP, ALTER does no schema cache reset after running.
		/// </summary>
		protected internal override IResultSet ExecuteCore()
		{
			SQLQuery query = new SQLQuery(Parser, ParseMode, (string)null, (string)null);
			IDataAccess access = GetDataAccess();
			Statement = CreateStatementWithTimeout(access, query);
			return access.ExecuteQuery(Statement, Parameters, ExecutionMode);
		}
	}
	internal sealed class UpdateViewHandler : SqlStatementExecutor
	{
		protected internal override void BeforePrepare()
		{
			base.BeforePrepare();
			// The operation named in the error is chosen from the parsed statement: CREATE, ALTER
			// or DROP LOCAL VIEW, and "Unknown" when none matches.
			if (IsInitialized && !Connection.CL(CacheOperations.LocalViewDdlFlag))
			{
				string text = "Unknown";
				if (Parser.GetCreateView() != null)
				{
					text = "CREATE LOCAL VIEW";
				}
				else if (Parser.GetAlterView() != null)
				{
					text = "ALTER LOCAL VIEW";
				}
				else if (Parser.GetDrop() != null && StringUtil2.ch(Parser.GetDrop().DropTargetType(), "LOCAL VIEW"))
				{
					text = "DROP LOCAL VIEW";
				}
				throw ErrorFactory2.d("UpdateViewStatement", "The provider does not allow the \"{0}\" operation.", new object[1]
				{
					text
				});
			}
		}

		protected internal override IResultSet ExecuteCore()
		{
			SQLQuery query = new SQLQuery(Parser, ParseMode, (string)null, (string)null);
			IDataAccess access = GetDataAccess();
			// The statement is created directly rather than through CreateStatementWithTimeout.
			Statement = access.CreateStatement(query);
			return access.ExecuteQuery(Statement, Parameters, ExecutionMode);
		}
	}
	/// <summary>
	/// Executes the parsed statement as is. PrepareQuery does nothing, every statement it creates
	/// is marked pass-through, and results come back unwrapped.
	/// </summary>
	internal sealed class PassThroughHandler : CachedSelectQuery
	{
		protected internal override void PrepareQuery()
		{
		}

		protected internal override IDataStatement CreateStatementWithTimeout(IDataAccess access, SQLQuery query)
		{
			// A null statement from the base is returned unchanged, without the pass-through mark.
			IDataStatement statement = base.CreateStatementWithTimeout(access, query);
			if (statement != null)
			{
				statement.SetQueryPassThrough(true);
			}
			return statement;
		}

		protected internal override IResultSet ExecuteCore()
		{
			return this.FetchResultSet();
		}

		protected internal override IResultSet WrapResultSet(IResultSet results)
		{
			return results;
		}
	}
	internal sealed class InsertHandler : SqlStatementExecutor
	{
		/// <summary>
		/// Target of staged rows, taken from Connection.MI().k() in PrepareQuery. It stays null
		/// when PrepareQuery returns early, and the insert paths then stage nothing.
		/// </summary>
		private ColumnMap2 tableMap;

		/// <summary>
		/// Parallel to the INSERT column list by position. An entry is non-null only where a
		/// literal string value needs reformatting.
		/// </summary>
		private ColumnValueConverter[] converters;

		/// <summary>
		/// Runs the hooks in the order BeforePrepare, BeforeParse, PrepareQuery, and keeps a
		/// CachingStatement in Statement. It returns null rather than that statement.
		/// </summary>
		public override IDataStatement PrepareStatement()
		{
			BeforePrepare();
			BeforeParse();
			PrepareQuery();
			Statement = new CachingStatement(Connection, new SQLQuery(Parser, 1));
			return null;
		}

		protected internal override void PrepareQuery()
		{
			if (Parser.GetStatement() == null)
			{
				return;
			}
			string text = Parser.GetStatement().GetTableName();
			if (text == null)
			{
				return;
			}
			// The name is reduced to its base table name, and Table is rebuilt keeping its catalog
			// and schema.
			text = SqlMetadataHelpers.GetBaseTableName(text);
			Table = new SqlTable(Table.GetCatalog(), Table.GetSchema(), text);
			// Writing into LastResultInfo first makes sure its results table exists.
			if (StringUtil2.ch("LastResultInfo", text))
			{
				BulkRowsTable bulkTable = Connection.xh();
				if (!bulkTable.TableExistsByName("LastResultInfo"))
				{
					bulkTable.CreateResultsTable();
				}
			}
			// The resolved table is set on a clone, and the clone then replaces Parser.
			SqlParser parser = (SqlParser)Parser.Clone();
			parser.GetStatement().SetTable(Table);
			Parser = parser;
			if (Parser.GetInsert() == null)
			{
				return;
			}
			ColumnInfoCollection tableColumns = LoadColumns();
			SqlCollection<SqlColumn> columns = Parser.GetInsert().GetColumns();
			int count = columns.Size();
			converters = new ColumnValueConverter[count];
			tableMap = Connection.MI().k().GetTable(Table, true);
			for (int i = 0; i < count; i++)
			{
				SqlColumn column = columns.Get(i);
				tableMap.AddSqlColumn(column);
				// Parameter markers, non-string literals, missing column info and unknown column
				// names are skipped, leaving the converter entry null.
				if (column.IsValueParameter() || !(column.EvaluateValue().GetOriginalValue() is string) || tableColumns == null || !tableColumns.m(column.GetColumnName()))
				{
					continue;
				}
				ColumnInfo columnInfo = tableColumns.GetColumnByName(column.GetColumnName());
				int dataType = columnInfo.GetDataType();
				// Only type codes 7, 8, 15, 6 and 5 get a converter, built with the column's
				// scale.
				if (dataType == 7 || dataType == 8 || dataType == 15 || dataType == 6 || dataType == 5)
				{
					int scale = columnInfo.GetScale();
					converters[i] = new ColumnValueConverter(Connection.xS(), Connection.xC(), dataType, scale);
				}
			}
		}

		protected internal override IResultSet ExecuteCore()
		{
			// Dispatch on statement kind. INSERT ... SELECT goes to InsertFromSelect and a plain
			// INSERT goes to InsertValues. CREATE, DELETE and DROP are handed to the data access
			// object and return an empty result. Anything else is executed as a query.
			VirtualDataAccess access = Connection.MI().k();
			SqlStatement statement = Parser.GetStatement();
			if (statement is SqlInsertStatement)
			{
				if (((SqlInsertStatement)statement).GetSelect() != null)
				{
					return InsertFromSelect((SqlInsertStatement)statement, tableMap);
				}
				return InsertValues((SqlInsertStatement)statement, tableMap);
			}
			if (statement is SqlCreateTableStatement)
			{
				access.CreateTable((SqlCreateTableStatement)statement);
				return new ResultSetBuilder(Connection, null).ApplyLimit(0).GetResultSet();
			}
			if (statement is SqlDeleteStatement)
			{
				access.DeleteRows((SqlDeleteStatement)statement);
				return new ResultSetBuilder(Connection, null).ApplyLimit(0).GetResultSet();
			}
			if (statement is SqlDropStatement)
			{
				access.DropTable((SqlDropStatement)statement);
				return new ResultSetBuilder(Connection, null).ApplyLimit(0).GetResultSet();
			}
			Statement = access.CreateStatement(new SQLQuery(Parser, ParseMode, (string)null, (string)null));
			return access.ExecuteQuery(Statement, Parameters, ExecutionMode);
		}

		/// <summary>
		/// Builds one row sized to the map's column count and places each value at the index the
		/// map gives for its column name. With map columns [A, B] and "INSERT (B, A) VALUES (?,
		/// 'x')", parameter 0 lands at index 1 and "x" at index 0.
		/// </summary>
		private IResultSet InsertValues(SqlInsertStatement insert, ColumnMap2 map)
		{
			if (tableMap != null)
			{
				SqlCollection<SqlColumn> columns = insert.GetColumns();
				int index = 0;
				int parameterIndex = 0;
				ObjectList row = new ObjectList(map.GetColumnCount());
				row.Resize(map.GetColumnCount());
				for (int i = 0; i < columns.Size(); i++)
				{
					SqlColumn column = columns.Get(i);
					index = map.FindIndex(column.GetColumnName());
					string text = null;
					if (column.IsValueParameter())
					{
						// Parameters are consumed in marker order. A missing or null parameter
						// throws, naming the marker.
						if (parameterIndex >= Parameters.Size())
						{
							throw new ProviderException("EvdeFenStatement", ErrorFactory2.b("Unable to bind the parameter: {0}.", new object[1] { ((SqlValueExpression)column.GetValueExpr()).GetParameterName() }));
						}
						QueryParameter parameter = Parameters.Get(parameterIndex++);
						if (parameter == null)
						{
							throw new ProviderException("EvdeFenStatement", ErrorFactory2.b("Unable to bind the parameter: {0}.", new object[1] { ((SqlValueExpression)column.GetValueExpr()).GetParameterName() }));
						}
						text = SqlValue.GetValueAsString(parameter.GetOriginalValue(), (string)null, Connection.xM(), CultureInfo.CurrentCulture);
					}
					else
					{
						text = GetColumnValue(column, i);
					}
					// A null value is stored as NullMarker.j rather than as null.
					row.ReplaceAt(index, text ?? NullMarker.j);
				}
				map.AddFilter(row);
			}
			// The same ApplyLimit(1) result is returned whether or not a row was staged.
			return new ResultSetBuilder(Connection, null).ApplyLimit(1).GetResultSet();
		}

		private IResultSet InsertFromSelect(SqlInsertStatement insert, ColumnMap2 map)
		{
			if (tableMap != null)
			{
				SqlQueryStatement select = insert.GetSelect();
				// The inner select runs with the same Parameters. Each of its rows becomes one
				// staged row.
				IResultSet results = new CommandBuilder().MJ(Connection, new SqlParser((SqlStatement)select)).ExecuteQuery2(Parameters);
				while (results.Next())
				{
					int index = 0;
					int valueIndex = 0;
					SqlCollection<SqlColumn> columns = ExpandColumns(select);
					ObjectList row = new ObjectList(map.GetColumnCount());
					row.Resize(map.GetColumnCount());
					for (int i = 0; i < columns.Size(); i++)
					{
						SqlColumn column = columns.Get(i);
						index = map.FindIndex(column.GetColumnName());
						// The i-th select value goes to the map index of the i-th expanded column,
						// cast to string. Unlike InsertValues, a null is stored as it is.
						string text = (string)results.GetValue(valueIndex++, 16);
						row.ReplaceAt(index, text);
					}
					map.AddFilter(row);
				}
			}
			return new ResultSetBuilder(Connection, null).ApplyLimit(1).GetResultSet();
		}

		/// <summary>
		/// On an exception the message is passed to Connection.l and null is returned, which leaves
		/// every converter entry null.
		/// </summary>
		private ColumnInfoCollection LoadColumns()
		{
			string text = Table.GetName();
			text = (text != null) ? SqlMetadataHelpers.GetBaseTableName(text) : text;
			TransactionFlags flags = new TransactionFlags();
			flags.IsValid = true;
			flags.IsReady = false;
			flags.IsActive = false;
			try
			{
				return new ColumnInfoCollection(Connection.T(Table.GetCatalog(), Table.GetSchema(), text, flags));
			}
			catch (Exception ex)
			{
				Connection.l(StringUtil2.QA(ex), 1, "META", "Cache ");
				return null;
			}
		}

		/// <summary>
		/// A NULL value returns null, which InsertValues turns into NullMarker.j. A string with a
		/// converter at the same position is reformatted. Everything else uses GetValueAsString.
		/// </summary>
		private string GetColumnValue(SqlColumn column, int index)
		{
			SqlValue value = column.EvaluateValue();
			object originalValue = value.GetOriginalValue();
			if (value.GetValueType() == SqlValueType.NULL)
			{
				return null;
			}
			if (originalValue is string && converters[index] != null)
			{
				return converters[index].ConvertValue((string)originalValue);
			}
			return value.GetValueAsString((string)null);
		}

		private SqlCollection<SqlColumn> ExpandColumns(SqlQueryStatement select)
		{
			SqlCollection<SqlColumn> result = new SqlCollection<SqlColumn>();
			SqlCollection<SqlColumn> columns = select.GetColumns();
			for (int i = 0; i < columns.Size(); i++)
			{
				SqlColumn column = columns.Get(i);
				// A wildcard is replaced by the table's column names. For a temp table they come
				// from tableMap, otherwise from the connection's columns for the select's table.
				// Other columns are kept as they are.
				if (column is SqlWildcardColumn)
				{
					ColumnInfo[] columnInfos;
					if (SqlUtilities.IsTempTable(select.GetTableName()))
					{
						columnInfos = tableMap.ToColumnInfos();
					}
					else
					{
						SqlTable table = select.GetTable();
						columnInfos = Connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
					}
					foreach (ColumnInfo columnInfo in columnInfos)
					{
						result.Add((SqlColumn)new SqlGeneralColumn(columnInfo.GetColumnName()));
					}
				}
				else
				{
					result.Add(column);
				}
			}
			return result;
		}
	}
	/// <summary>
	/// Parses a string with the source converter for a given data type and scale, then formats the
	/// parsed object with the target converter.
	/// </summary>
	internal sealed class ColumnValueConverter
	{
		private ConnectionTypeConverter targetConverter;

		private ConnectionTypeConverter sourceConverter;

		private int dataType;

		private int scale;

		public ColumnValueConverter(ConnectionTypeConverter targetConverter, ConnectionTypeConverter sourceConverter, int dataType, int scale)
		{
			this.targetConverter = targetConverter;
			// Skip-decimal-scaling is switched on for the converter instances passed in, so the
			// change is visible to any other holder of those same objects.
			this.targetConverter.SetSkipDecimalScaling(true);
			this.sourceConverter = sourceConverter;
			this.sourceConverter.SetSkipDecimalScaling(true);
			this.dataType = dataType;
			this.scale = scale;
		}

		public string ConvertValue(string value)
		{
			object originalValue = sourceConverter.ConvertValue(value, dataType, scale);
			return targetConverter.FormatObject(originalValue);
		}
	}
	/// <summary>
	/// Walks a condition tree recursively and collects every SqlGeneralColumn in visit order,
	/// keeping duplicates. A null node matches none of the type checks and adds nothing.
	/// </summary>
	internal sealed class ConditionColumnCollector
	{
		public static ItemList<SqlColumn> CollectConditionColumns(SqlConditionNode condition)
		{
			ItemList<SqlColumn> columns = new ItemList<SqlColumn>();
			CollectFromCondition(columns, condition);
			return columns;
		}

		private static void CollectFromColumn(ItemList<SqlColumn> columns, SqlColumn column)
		{
			if (column is SqlFormulaColumn)
			{
				foreach (SqlExpression parameter in ((SqlFormulaColumn)column).GetParameters())
				{
					CollectFromExpression(columns, parameter);
				}
				return;
			}
			// Subquery and operation columns are entered through their expression. Column kinds
			// not listed add nothing.
			if (column is SqlSubQueryColumn || column is SqlOperationColumn)
			{
				CollectFromExpression(columns, column.GetExpr());
			}
			else if (column is SqlGeneralColumn)
			{
				columns.Add(column);
			}
		}

		private static void CollectFromTable(ItemList<SqlColumn> columns, SqlTable table)
		{
			// The table's own query is walked first. The join condition, the joined table and the
			// table-valued function values are visited only when a join exists.
			CollectFromQuery(columns, table.GetQuery());
			SqlJoin join = table.GetJoin();
			if (join != null)
			{
				CollectFromCondition(columns, join.GetCondition());
				CollectFromTable(columns, join.GetTable());
				foreach (SqlExpression valueFunction in table.GetTableValueFunction().GetValues())
				{
					CollectFromExpression(columns, valueFunction);
				}
			}
		}

		private static void CollectFromQuery(ItemList<SqlColumn> columns, SqlQueryStatement query)
		{
			// A union is walked left side then right side. Any other non-select query, null
			// included, adds nothing.
			if (query is SqlSelectUnionStatement)
			{
				SqlSelectUnionStatement union = (SqlSelectUnionStatement)query;
				CollectFromQuery(columns, union.GetLeft());
				CollectFromQuery(columns, union.GetRight());
				return;
			}
			if (!(query is SqlSelectStatement))
			{
				return;
			}
			SqlSelectStatement select = (SqlSelectStatement)query;
			foreach (SqlColumn column in select.GetColumns())
			{
				CollectFromColumn(columns, column);
			}
			CollectFromCondition(columns, select.GetCriteria());
			foreach (SqlTable table in select.GetTables())
			{
				CollectFromTable(columns, table);
			}
		}

		private static void CollectFromExpression(ItemList<SqlColumn> columns, SqlExpression expression)
		{
			if (expression is SqlColumn)
			{
				CollectFromColumn(columns, (SqlColumn)expression);
				return;
			}
			if (expression is SqlSubQueryExpression)
			{
				CollectFromQuery(columns, ((SqlSubQueryExpression)expression).GetQuery());
				return;
			}
			if (expression is SqlOperationExpression)
			{
				CollectFromExpression(columns, ((SqlOperationExpression)expression).GetLeft());
				CollectFromExpression(columns, ((SqlOperationExpression)expression).GetRight());
				return;
			}
			if (expression is SqlConditionNode)
			{
				CollectFromCondition(columns, (SqlConditionNode)expression);
			}
			else
			{
				// Expressions of any other kind are ignored.
				if (!(expression is SqlExpressionList))
				{
					return;
				}
				foreach (SqlExpression expr in ((SqlExpressionList)expression).GetExprList())
				{
					CollectFromExpression(columns, expr);
				}
			}
		}

		private static void CollectFromCondition(ItemList<SqlColumn> columns, SqlConditionNode condition)
		{
			if (condition is SqlCondition)
			{
				SqlCondition simple = (SqlCondition)condition;
				CollectFromExpression(columns, simple.GetLeft());
				CollectFromExpression(columns, simple.GetRight());
			}
			else if (condition is SqlConditionNot)
			{
				SqlConditionNot not = (SqlConditionNot)condition;
				CollectFromExpression(columns, not.GetCondition());
			}
			else if (condition is SqlConditionExists)
			{
				SqlConditionExists exists = (SqlConditionExists)condition;
				CollectFromQuery(columns, exists.GetSubQuery());
			}
			else if (condition is SqlConditionInSelect)
			{
				SqlConditionInSelect inSelect = (SqlConditionInSelect)condition;
				CollectFromExpression(columns, inSelect.GetLeft());
				SqlExpression right = inSelect.GetRight();
				if (right != null)
				{
					// A non-null right side is cast to a subquery expression, and its query is
					// walked.
					CollectFromQuery(columns, ((SqlSubQueryExpression)right).GetQuery());
				}
			}
			else if (condition is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)condition;
				if (criteria.GetLeft() != null)
				{
					CollectFromExpression(columns, criteria.GetLeft());
					// With the custom operator "PREDICT TRUE", the right side is skipped. The
					// escape expression is visited even when the left side is null.
					if (!StringUtil2.ch("PREDICT TRUE", criteria.GetCustomOp()))
					{
						CollectFromExpression(columns, criteria.GetRight());
					}
				}
				CollectFromExpression(columns, criteria.GetEscape());
			}
		}
	}
}
#pragma warning restore 1591

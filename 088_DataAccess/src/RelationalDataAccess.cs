/*
 * Answers metadata and query calls from script definitions: table scripts ending in .rsd and
 * procedure scripts ending in .mirorel, found through the EngineContext that GetStatementFactory
 * returns. ListTables, GetColumns and AddColumns build table and column lists, and GetProcedures
 * and AddProcedureParameters build procedure lists and their parameters. Where nextDataAccess is
 * set, its results are usually appended after the script entries. Tables, and columns in the
 * all-tables case, drop next-layer entries whose lowercased catalog.schema.name key a script
 * already gave. ExecuteQuery gets the query target's script through GetScriptInfo, which caches it
 * in the query settings under "@scriptinfo", and then runs the script, copies its set: values into
 * those settings, or passes the query on. Transaction, connection and relational-catalog calls are
 * forwarded to the next layer when there is one.
 */
using System;
using System.IO;
using EvdeFen.Sql;

namespace DataAccess
{
    /// <summary>
    /// Metadata and execution layer backed by table (.rsd) and procedure (.mirorel) scripts. Calls that
    /// no script can answer are passed to nextDataAccess, and with no next layer they fall back to
    /// fixed results or errors.
    /// </summary>
    internal class RelationalDataAccess : DataAccessBase, IRelationalDataAccess, IQueryEvaluation
    {
		/// <summary>
		/// Filled on first use by EnsureKnownInfoAttributes. AddColumns copies every info: key not
		/// in this list into a column's extra info under its full name.
		/// </summary>
		private static string[] knownInfoAttributes;

		/// <summary>
		/// Read once in the constructor. ListTables uses it to decide whether a caller's catalog
		/// may stand in for a script that names none.
		/// </summary>
		private bool supportsMultipleCatalogs;

		/// <summary>
		/// Read once in the constructor. ListTables uses it the same way for schemas.
		/// </summary>
		private bool supportsMultipleSchemas;

		public RelationalDataAccess(IDataConnection dataConnection, IDataAccess next) : base((IConnectionHost)dataConnection, next)
		{
			// Both options default to false when the connection does not set them. Because they
			// are cached here, a later change to the options does not reach ListTables.
			supportsMultipleCatalogs = ((IConnectionHost)dataConnection).GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
			supportsMultipleSchemas = ((IConnectionHost)dataConnection).GetBoolOption(DbOptions.SupportsMultipleSchemas, false);
		}

		public override bool GetAutoCommit()
		{
			// With no next layer, auto-commit is reported as on, and SetAutoCommit and the
			// transaction calls below do nothing.
			return nextDataAccess == null || nextDataAccess.GetAutoCommit();
		}

		public override void SetAutoCommit(bool autoCommit)
		{
			if (nextDataAccess != null)
			{
				nextDataAccess.SetAutoCommit(autoCommit);
			}
		}

		public override void BeginTransaction()
		{
			if (nextDataAccess != null)
			{
				nextDataAccess.BeginTransaction();
			}
		}

		public override void CommitTransaction()
		{
			if (nextDataAccess != null)
			{
				nextDataAccess.CommitTransaction();
			}
		}

		public override void RollbackTransaction()
		{
			if (nextDataAccess != null)
			{
				nextDataAccess.RollbackTransaction();
			}
		}

		public override int GetIsolationLevel()
		{
			if (nextDataAccess != null)
			{
				return nextDataAccess.GetIsolationLevel();
			}
			// -1 is the result when no next layer exists to report an isolation level.
			return -1;
		}

		public override void SetIsolationLevel(int level)
		{
			if (nextDataAccess != null)
			{
				nextDataAccess.SetIsolationLevel(level);
			}
		}

		/// <summary>
		/// Does nothing here and, unlike the transaction calls, is not forwarded to nextDataAccess.
		/// </summary>
		public override void Reset()
		{
		}

		public override CatalogInfo[] GetCatalogs()
		{
			if (nextDataAccess != null)
			{
				return nextDataAccess.GetCatalogs();
			}
			// Catalogs come only from the next layer. Without one, the call fails with an
			// invalid-object error that names "Catalog".
			throw ErrorFactory.Create("ConnectionException", "Invalid object name '{0}'.", new object[1] { "Catalog" });
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			if (nextDataAccess != null)
			{
				return nextDataAccess.GetSchemas(catalog);
			}
			// As for catalogs, schemas come only from the next layer, and without one the error
			// names "Schema".
			throw ErrorFactory.Create("ConnectionException", "Invalid object name '{0}'.", new object[1] { "Schema" });
		}

		public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
		{
			// When the metadata source is delegated and a next layer exists, that layer answers
			// alone. Otherwise ListTables builds the list from .rsd scripts and merges in the next
			// layer's tables itself.
			if (connection.GetMetadataSource().IsDelegated() && nextDataAccess != null)
			{
				return nextDataAccess.GetTables(catalog, schema, table, tableTypes);
			}
			return ListTables(catalog, schema, table, tableTypes);
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			// The same delegation rule as GetTables applies: a delegated source with a next layer
			// skips the scripts entirely.
			if (connection.GetMetadataSource().IsDelegated() && nextDataAccess != null)
			{
				return nextDataAccess.GetColumns(catalog, schema, table, column);
			}
			string generateSchemaFiles = connection.GetConnectionProperty("GenerateSchemaFiles");
			bool ignoreGenerateSchemaFiles = connection.GetBoolSetting("_ignore_generateschemafiles", false);
			// An empty GenerateSchemaFiles property, or a true _ignore_generateschemafiles
			// setting, counts as "Never".
			if (StringUtil.IsNullOrEmpty(generateSchemaFiles) | ignoreGenerateSchemaFiles)
			{
				generateSchemaFiles = "Never";
			}
			bool acquired = false;
			// For any other value, and only when the schema location has a directory, the location
			// is acquired for the reads below. The acquired flag makes the finally block release
			// it only when it was taken.
			if (!StringUtil.AreEqual("Never", generateSchemaFiles) && GetSchemaLocation().GetDirectory() != null)
			{
				GetSchemaLocation().Acquire();
				acquired = true;
			}
			string scriptCatalog = null;
			string scriptSchema = null;
			ItemList2<ColumnInfo> columns = null;
			KeyValueMap<string, ColumnInfo> columnsByKey = null;
			try
			{
				// Bit set of enabled script sources from GetEnabledScriptTypes, passed to each
				// TryResolveObject lookup.
				int scriptTypes = GetEnabledScriptTypes();
				if (table == null)
				{
					// With no table name, columns of every .rsd script are gathered only when the
					// QueryFullMetadata option lists "Columns", ignoring case. Otherwise columns
					// stays null and the result comes from the next layer alone.
					if (StringUtil.IndexOfIgnoreCase((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1)
					{
						EngineContext context = GetStatementFactory();
						columns = new ItemList2<ColumnInfo>();
						using (ItemEnumerator<ConnectionProperties2> files = context.ListObjects().GetItemEnumerator())
						{
							while (files.MoveNext())
							{
								string fileName = files.Current.Get("mirorel:filename");
								if (!StringUtil.EndsWith(fileName, ".rsd", true))
								{
									continue;
								}
								// A script is skipped when IsInternal finds the internal marker in
								// its text, and again below when its first info row has
								// other:isinternal set true.
								ObjectLocation location = context.TryResolveObject(fileName, scriptTypes);
								if (location == null || IsInternal(location))
								{
									continue;
								}
								ItemList2<ConnectionProperties2> rows = context.GetObjectInfo(location);
								if (rows == null || rows.GetCount() <= 0 || StringUtil.ToBool(rows.GetItem(0).Get("other:isinternal"), false))
								{
									continue;
								}
								// The first info row carries the script's catalog, schema and
								// table name.
								scriptCatalog = rows.GetItem(0).Get("other:catalog");
								scriptSchema = rows.GetItem(0).Get("other:schema");
								string tableName = rows.GetItem(0).Get("info:name");
								// A script is kept when either catalog is empty or the two match
								// ignoring case. For example, a request for catalog "Sales" skips
								// a script declaring "HR" but keeps one that declares none.
								if (!StringUtil.IsNullOrEmpty(catalog) && !StringUtil.IsNullOrEmpty(scriptCatalog) && !StringUtil.EqualsIgnoreCase(catalog, scriptCatalog))
								{
									continue;
								}
								// Schemas are filtered by the same rule as catalogs.
								if (!StringUtil.IsNullOrEmpty(schema) && !StringUtil.IsNullOrEmpty(scriptSchema) && !StringUtil.EqualsIgnoreCase(schema, scriptSchema))
								{
									continue;
								}
								// AddColumns appends to the shared list, so columns grows across
								// scripts, while ordinals restart at 0 for each table.
								AddColumns(scriptCatalog, scriptSchema, tableName, rows, columns);
								if (columns.GetCount() <= 0)
								{
									continue;
								}
								// The key map is rebuilt from the whole accumulated list after
								// each table that added columns, so at the end it holds a key for
								// every script column. It stays null if no script produced any.
								columnsByKey = new KeyValueMap<string, ColumnInfo>();
								using (ItemEnumerator<ColumnInfo> columnEnumerator = columns.GetItemEnumerator())
								{
									while (columnEnumerator.MoveNext())
									{
										ColumnInfo columnInfo = columnEnumerator.Current;
										columnsByKey.Put(GetColumnKey(columnInfo), columnInfo);
									}
								}
							}
						}
					}
				}
				else
				{
					// With a table name, only "<table>.rsd" is resolved. For example, table
					// "Orders" looks up "Orders.rsd".
					TextBuffer scriptFile = new TextBuffer();
					scriptFile.Append(table).Append(".").Append("rsd");
					EngineContext context = GetStatementFactory();
					ObjectLocation location = context.TryResolveObject(scriptFile.ToString(), scriptTypes);
					if (location != null && !IsInternal(location))
					{
						ItemList2<ConnectionProperties2> rows = context.GetObjectInfo(location);
						if (rows != null && rows.GetCount() > 0 && !StringUtil.ToBool(rows.GetItem(0).Get("other:isinternal"), false))
						{
							scriptCatalog = rows.GetItem(0).Get("other:catalog");
							scriptSchema = rows.GetItem(0).Get("other:schema");
							// A script with no schema takes the requested schema, so the schema
							// test below passes for it.
							if (StringUtil.IsNullOrEmpty(scriptSchema))
							{
								scriptSchema = schema;
							}
							// On a match, the script's columns are returned at once and the next
							// layer is not asked. A missing script, an internal one or a mismatch
							// falls through to the next layer below.
							if ((StringUtil.IsNullOrEmpty(catalog) || StringUtil.IsNullOrEmpty(scriptCatalog) || StringUtil.EqualsIgnoreCase(catalog, scriptCatalog)) && (StringUtil.IsNullOrEmpty(schema) || StringUtil.IsNullOrEmpty(scriptSchema) || StringUtil.EqualsIgnoreCase(schema, scriptSchema)))
							{
								ItemList2<ColumnInfo> tableColumns = new ItemList2<ColumnInfo>();
								AddColumns(scriptCatalog, scriptSchema, table, rows, tableColumns);
								return tableColumns.ToArray();
							}
						}
					}
				}
			}
			finally
			{
				if (acquired)
				{
					// Releases the schema location only when this call acquired it, including when
					// an exception or the early return leaves the try block.
					GetSchemaLocation().Release();
				}
			}
			ColumnInfo[] nextColumns = null;
			// After the script pass, the next layer is asked whenever it exists, even when scripts
			// already produced columns.
			if (nextDataAccess != null)
			{
				nextColumns = nextDataAccess.GetColumns(catalog, schema, table, column);
			}
			if (columns != null && columns.GetCount() > 0)
			{
				if (nextColumns != null && nextColumns.Length > 0)
				{
					foreach (ColumnInfo nextColumn in nextColumns)
					{
						// Next-layer columns whose lowercase key matches a script column are
						// dropped. For example, script column Sales.dbo.Orders.Id hides a
						// next-layer column that yields the same "sales.dbo.orders.id" key.
						if (columnsByKey != null)
						{
							if (!columnsByKey.ContainsKey(GetColumnKey(nextColumn)))
							{
								columns.Add(nextColumn);
							}
						}
						else
						{
							columns.Add(nextColumn);
						}
					}
				}
				return columns.ToArray();
			}
			if (nextColumns != null)
			{
				// With no script columns, the next layer's array is returned as is, or an empty
				// array when there is no next layer.
				return nextColumns;
			}
			return new ColumnInfo[0];
		}

		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			if (nextDataAccess != null)
			{
				return nextDataAccess.GetPrimaryKeys(catalog, schema, table);
			}
			// Keys come only from the next layer. Without one the result is null, unlike
			// GetIndexes, which returns an empty array.
			return null;
		}

		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType)
		{
			if (nextDataAccess != null)
			{
				return nextDataAccess.GetForeignKeys(catalog, schema, table, keyType);
			}
			// Foreign keys likewise come only from the next layer, with null when there is none.
			return null;
		}

		public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			if (nextDataAccess != null)
			{
				return nextDataAccess.GetIndexes(catalog, schema, table);
			}
			return new IndexInfo[0];
		}

		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			ProcedureInfoCollection procedures = new ProcedureInfoCollection();
			SchemaInfo[] schemas = null;
			// While a transaction is active, no scripts are listed and only the next layer's
			// procedures are returned.
			if (!settings.GetTransactionState().IsActive())
			{
				EngineContext context = GetStatementFactory();
				ItemList2<ConnectionProperties2> files = context.ListObjects();
				int scriptTypes = GetEnabledScriptTypes();
				bool useInputCatalogAndSchema = connection.GetBoolOption(DbOptions.UseInputCatAndScheInProcedures, false);
				using (ItemEnumerator<ConnectionProperties2> fileEnumerator = files.GetItemEnumerator())
				{
					while (fileEnumerator.MoveNext())
					{
						string fileName = fileEnumerator.Current.Get("mirorel:filename");
						// Only .mirorel files describe procedures. Table scripts are handled by
						// ListTables and GetColumns.
						if (!StringUtil.EndsWith(fileName, ".mirorel", true))
						{
							continue;
						}
						ObjectLocation location = context.TryResolveObject(fileName, scriptTypes);
						if (location == null)
						{
							continue;
						}
						FeedInfo info = context.CreateEntry(location).Root.GetInfo();
						if (info == null)
						{
							continue;
						}
						string name;
						// Built-in scripts (Kind equal to FlagSchema) are named by their feed
						// title with spaces removed, so title "Get Users" gives "GetUsers". Other
						// scripts are named by their file name without its extension.
						if (EngineContext.FlagSchema == location.Kind)
						{
							name = info.Title.Replace(" ", "");
						}
						else
						{
							name = GetScriptName(fileName);
						}
						bool hidden = IsHidden(info);
						ItemList2<string> extraInfo = new ItemList2<string>();
						// A non-summary row named "*" marks the procedure as having wildcard
						// output. The scan stops at the first such row.
						using (ItemEnumerator<ConnectionProperties2> rows = context.GetObjectInfo(location).GetItemEnumerator())
						{
							while (rows.MoveNext())
							{
								ConnectionProperties2 row = rows.Current;
								string type = row.Get("info:type");
								if ((type == null || !StringSlicer.EqualsIgnoreCase(type, "summary")) && "*".Equals(row.Get("info:name")))
								{
									DataAccessBase.AddOrReplaceEntry(extraInfo, "WildcardOutput", "true");
									break;
								}
							}
						}
						bool matches = true;
						// A name mismatch only suppresses the Append calls below, and the rest of
						// the loop body still runs for that script.
						if (procedure != null && !StringUtil.EqualsIgnoreCase(procedure, name))
						{
							matches = false;
						}
						string description = (!StringUtil.IsNullOrEmpty(info.Description)) ? info.Description : null;
						// With the UseInputCatAndScheInProcedures option and both a catalog and a
						// schema given, each procedure is reported once under the caller's catalog
						// and schema.
						if (useInputCatalogAndSchema && !StringUtil.IsNullOrEmpty(catalog) && !StringUtil.IsNullOrEmpty(schema))
						{
							if (matches)
							{
								procedures.Append(new SpInfo(catalog, schema, name, "PROCEDURE", hidden, description, extraInfo));
							}
							continue;
						}
						// Otherwise GetSchemaInfos builds the schema list once per call, and each
						// procedure is reported once for every schema in it. For example, two
						// schemas and three matching scripts give six entries.
						if (schemas == null)
						{
							schemas = GetSchemaInfos(catalog, schema);
						}
						foreach (SchemaInfo schemaInfo in schemas)
						{
							string schemaCatalog = schemaInfo.GetCatalogName();
							string schemaName = schemaInfo.GetSchemaName();
							if (matches)
							{
								procedures.Append(new SpInfo(schemaCatalog, schemaName, name, "PROCEDURE", hidden, description, extraInfo));
							}
						}
					}
				}
				// Only the script entries are sorted. Next-layer procedures are appended after
				// them in their own order, with no duplicate removal.
				procedures.Sort();
			}
			ItemList2<SpInfo> result = procedures.GetInnerList();
			if (nextDataAccess != null)
			{
				SpInfo[] nextProcedures = nextDataAccess.GetProcedures(catalog, schema, procedure);
				if (nextProcedures != null)
				{
					foreach (SpInfo nextProcedure in nextProcedures)
					{
						result.Add(nextProcedure);
					}
				}
			}
			return result.ToArray(typeof(SpInfo));
		}

		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			ItemList2<ConnectionProperties2> rows = null;
			ItemList2<SpParameterInfo> parameters = new ItemList2<SpParameterInfo>();
			EngineContext context = GetStatementFactory();
			// A built-in procedure name is looked up only among built-in (FlagSchema) scripts,
			// whatever EnabledScriptTypes says. If found, its parameters are returned without
			// consulting the next layer.
			if (TypeNames.IsBuiltInProcedure(procedure))
			{
				TextBuffer scriptFile = new TextBuffer();
				scriptFile.Append(procedure).Append(".").Append("mirorel");
				ObjectLocation location = context.TryResolveObject(scriptFile.ToString(), EngineContext.FlagSchema);
				if (location != null)
				{
					rows = context.GetObjectInfo(location);
					if (rows != null)
					{
						AddProcedureParameters(catalog, schema, procedure, rows, parameters);
						return parameters.ToArray(typeof(SpParameterInfo));
					}
				}
			}
			int scriptTypes = GetEnabledScriptTypes();
			// A null procedure collects the parameters of every visible .mirorel script, repeated
			// for each schema that GetSchemaInfos returns. That schema list is rebuilt for every
			// script.
			if (procedure == null)
			{
				using (ItemEnumerator<ConnectionProperties2> files = context.ListObjects().GetItemEnumerator())
				{
					while (files.MoveNext())
					{
						string fileName = files.Current.Get("mirorel:filename");
						if (!StringUtil.EndsWith(fileName, ".mirorel", true))
						{
							continue;
						}
						ObjectLocation location = context.TryResolveObject(fileName, scriptTypes);
						if (location == null)
						{
							continue;
						}
						FeedInfo info = context.CreateEntry(location).Root.GetInfo();
						// A script without feed info starts with an empty name. Built-in scripts
						// then take the title with spaces removed, and other scripts take their
						// file name.
						string name = info != null ? info.Title : "";
						if (EngineContext.FlagSchema == location.Kind)
						{
							name = name.Replace(" ", "");
						}
						else
						{
							name = GetScriptName(fileName);
						}
						// Hidden scripts are skipped here, while GetProcedures lists them with
						// their hidden flag.
						if (info != null && IsHidden(info))
						{
							continue;
						}
						rows = context.GetObjectInfo(location);
						SchemaInfo[] schemas = GetSchemaInfos(catalog, schema);
						if (rows != null)
						{
							foreach (SchemaInfo schemaInfo in schemas)
							{
								string schemaCatalog = schemaInfo.GetCatalogName();
								string schemaName = schemaInfo.GetSchemaName();
								AddProcedureParameters(schemaCatalog, schemaName, name, rows, parameters);
							}
						}
					}
				}
			}
			else
			{
				TextBuffer scriptFile = new TextBuffer();
				scriptFile.Append(procedure).Append(".").Append("mirorel");
				// A named procedure resolves "<procedure>.mirorel". If found, its parameters are
				// returned at once and the next layer is not asked.
				ObjectLocation location = context.TryResolveObject(scriptFile.ToString(), scriptTypes);
				if (location != null)
				{
					rows = context.GetObjectInfo(location);
					if (rows != null)
					{
						AddProcedureParameters(catalog, schema, procedure, rows, parameters);
						return parameters.ToArray();
					}
				}
			}
			SpParameterInfo[] nextParameters = null;
			if (nextDataAccess != null)
			{
				nextParameters = nextDataAccess.GetProcedureParameters(catalog, schema, procedure);
			}
			// Script parameters, gathered only in the null-procedure case, are followed by all of
			// the next layer's parameters, with no duplicate check.
			if (parameters != null && parameters.GetCount() > 0)
			{
				if (nextParameters != null && nextParameters.Length > 0)
				{
					foreach (SpParameterInfo nextParameter in nextParameters)
					{
						parameters.Add(nextParameter);
					}
				}
				return parameters.ToArray(typeof(SpParameterInfo));
			}
			if (nextParameters != null)
			{
				return nextParameters;
			}
			return new SpParameterInfo[0];
		}

		public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int flags)
		{
			SQLQuery query = statement.GetQuery();
			SqlParser parser = query.GetQuery();
			// Parameters are bound into the parsed statement unless the flags pass
			// FlagTests.HasFlag2 or the AllowUserVariables setting is true.
			if (!FlagTests.HasFlag2(flags) && !connection.GetBoolSetting("AllowUserVariables", false))
			{
				ProviderHelpers.BindParameters(parser, parameters, connection.GetTimeFormats());
			}
			// GetScriptInfo resolves the target's script and caches it on the query, so a later
			// call with the same query reuses it.
			ConnectionProperties2 scriptInfo = GetScriptInfo(query);
			if (scriptInfo != null)
			{
				// ParseHttpMethods derives the script's allowed methods, and
				// ValidateStatementPermissions checks the parsed statement against them before
				// anything else happens.
				int methods = ParseHttpMethods(scriptInfo);
				ValidateStatementPermissions(parser, methods);
				string scriptType = scriptInfo.Get("info:scripttype");
				bool execute = true;
				// A table script whose info has no mirorel:methods value is not executed. Its set:
				// entries are copied into the query settings, and control falls through to the
				// next layer.
				if (StringUtil.EqualsIgnoreCase("rsd", scriptType) && StringUtil.IsNullOrEmpty(scriptInfo.Get("mirorel:methods")))
				{
					try
					{
						SqlFunctions.TypedHashtable<string, object> querySettings = query.GetSettings();
						foreach (string attribute in scriptInfo.GetNames("set:*"))
						{
							string key = attribute;
							// The prefix up to the first colon is dropped, so "set:Timeout" is
							// stored as "Timeout". An attribute with several values is stored as a
							// string array, and one with a single value as a string.
							int separator = attribute.IndexOf(":");
							if (separator != -1)
							{
								key = StringSlicer.Substring(attribute, separator + 1);
							}
							object value;
							int count = scriptInfo.GetValueCount(attribute);
							if (count > 1)
							{
								string[] values = new string[count];
								for (int i = 0; i < count; i++)
								{
									values[i] = scriptInfo.GetValueAt(attribute, i);
								}
								value = values;
							}
							else
							{
								value = scriptInfo.Get(attribute);
							}
							querySettings.Put(key, value);
						}
					}
					catch (Exception)
					{
					}
					// execute is cleared whether or not the copy succeeded, because exceptions in
					// the block above are caught and ignored.
					execute = false;
				}
				if (execute)
				{
					ColumnIndex values;
					// Pass-through queries that are not stored-procedure calls run with an empty
					// value index.
					if (ProviderHelpers.IsPassThroughQuery(connection, query) && !ProviderHelpers.IsStoredProcedureQuery(query, connection))
					{
						values = new ColumnIndex();
					}
					else if (query.GetCommandType() == 4 || parser.IsStoredProcedure())
					{
						// Command type 4 or a parsed procedure call builds procedure parameters.
						// It uses the session's input parameters when the statement is a
						// DataStatement whose session is a StoredProcedureStatement.
						ProcedureParameterCollection inputParameters = null;
						if (statement is DataStatement)
						{
							QueryExecutor session = ((DataStatement)statement).GetSession();
							if (session != null && session is StoredProcedureStatement)
							{
								inputParameters = ((StoredProcedureStatement)session).GetInputParameters();
							}
						}
						values = BuildProcedureParameters(query, parameters, inputParameters);
					}
					else
					{
						StatementValueCollector collector = null;
						// Both branches create the same collector. Empty values are skipped only
						// when the RequiresInputArgs option is false.
						if (connection.GetBoolOption(DbOptions.RequiresInputArgs, false))
						{
							collector = new StatementValueCollector(connection);
						}
						else
						{
							collector = new StatementValueCollector(connection);
							collector.SetSkipEmptyValues(true);
						}
						values = collector.BuildValues(query, parameters);
					}
					// The script name stored by GetScriptInfo, such as "Orders.rsd", tells
					// ExecuteStatement which script to run.
					return ExecuteStatement(statement, query, parameters, flags, scriptInfo.Get("info:scriptname"), values);
				}
			}
			// Reached when no script was found or a table script was not executed. The next layer
			// then handles the query.
			if (nextDataAccess != null)
			{
				return nextDataAccess.ExecuteQuery(statement, parameters, flags);
			}
			// With no next layer, a stored-procedure query fails when ValidateStoredProcedure is
			// on. That option defaults to the ValidateStoredProcedureParameters setting, which is
			// itself false by default.
			if (ProviderHelpers.IsStoredProcedureQuery(query, connection) && connection.GetBoolOption(DbOptions.ValidateStoredProcedure, connection.GetBoolSetting("ValidateStoredProcedureParameters", false)))
			{
				int commandType = query.GetCommandType();
				string procedureName = DataAccessBase.GetTargetName(query, commandType);
				throw new ProviderException("CoreException", StringUtil.Format("<{0}> is not a valid stored procedure.", procedureName));
			}
			// A query with no script gets an invalid-table error, which names the target when one
			// can be taken from the query.
			if (scriptInfo == null)
			{
				string tableName = DataAccessBase.GetTargetName(query, query.GetCommandType());
				if (StringUtil.IsNullOrEmpty(tableName))
				{
					throw new ProviderException("CoreException", "The table is invalid.");
				}
				throw new ProviderException("CoreException", StringUtil.Format("<{0}> is not a valid table.", tableName));
			}
			// A table script that was not executed, with no next layer, gives a null result set.
			return null;
		}

		public override void TestConnection()
		{
			// Connection tests, connects and disconnects act only on the next layer. Without one,
			// they do nothing.
			if (nextDataAccess != null)
			{
				nextDataAccess.TestConnection();
			}
		}

		public override void Connect()
		{
			if (nextDataAccess != null)
			{
				nextDataAccess.Connect();
			}
		}

		public override void Disconnect()
		{
			if (nextDataAccess != null)
			{
				nextDataAccess.Disconnect();
			}
		}

		public IQueryEvaluationResult CanExecute(SQLQuery query)
		{
			ConnectionProperties2 scriptInfo = GetScriptInfo(query);
			// Pseudo-table scripts (other:ispseudotable true) get a ResultInfo.None result here.
			// Every other query is judged by the connection's query evaluation.
			if (scriptInfo != null && StringUtil.ToBool(scriptInfo.Get("other:ispseudotable"), false))
			{
				return new QueryEvaluationResult(ResultInfo.None);
			}
			return connection.GetQueryEvaluation().CanExecute(query);
		}

		public IQueryEvaluationResult CanExecuteCUD(SQLQuery query)
		{
			// Insert, update and delete checks get ResultInfo.None whatever the query.
			return new QueryEvaluationResult(ResultInfo.None);
		}

		public IResultSet GetRelationalCatalogs(string catalog)
		{
			// The relational catalog and user listings, and ChangeCatalog, reach only a next layer
			// that also implements IRelationalDataAccess. Otherwise the getters return null and
			// ChangeCatalog does nothing.
			if (nextDataAccess is IRelationalDataAccess)
			{
				return ((IRelationalDataAccess)nextDataAccess).GetRelationalCatalogs(catalog);
			}
			return null;
		}

		public IResultSet GetRelationalUsers(string catalog)
		{
			if (nextDataAccess is IRelationalDataAccess)
			{
				return ((IRelationalDataAccess)nextDataAccess).GetRelationalUsers(catalog);
			}
			return null;
		}

		public void ChangeCatalog(string catalog)
		{
			if (nextDataAccess is IRelationalDataAccess)
			{
				((IRelationalDataAccess)nextDataAccess).ChangeCatalog(catalog);
			}
		}

		/// <summary>
		/// Subclass hook. A non-null return replaces the target name that GetScriptInfo would
		/// otherwise take from the query.
		/// </summary>
		protected virtual string ResolveTableName(SqlTable table)
		{
			return null;
		}

		private bool IsInternal(ObjectLocation location)
		{
			// A location without script text is not internal. Otherwise the text must contain the
			// exact literal other:isinternal="true", with that case and quoting.
			if (StringUtil.IsNullOrEmpty(location.Script))
			{
				return false;
			}
			return location.Script.Contains("other:isinternal=\"true\"");
		}

		private ConnectionProperties2 GetScriptInfo(SQLQuery query)
		{
			ConnectionProperties2 scriptInfo = null;
			SqlFunctions.TypedHashtable<string, object> querySettings = query.GetSettings();
			// A cached "@scriptinfo" entry from an earlier call on this query is returned with no
			// new lookup.
			if (querySettings != null && querySettings.ContainsKey("@scriptinfo"))
			{
				scriptInfo = (ConnectionProperties2)querySettings.Get("@scriptinfo");
			}
			else
			{
				SqlParser parser = query.GetQuery();
				int commandType = query.GetCommandType();
				string tableName = null;
				if (parser.GetStatement() != null)
				{
					tableName = ResolveTableName(parser.GetStatement().GetTable());
				}
				// Only command type 1 that is not a procedure call looks for a table script, so
				// target "Sessions" gives "Sessions.rsd" there and "Sessions.mirorel" otherwise.
				string target = (tableName == null) ? DataAccessBase.GetTargetName(query, commandType) : tableName;
				// Only command type 1 that is not a procedure call looks for a table script; e.g.
				// target "Sessions" gives "Sessions.rsd", otherwise "Sessions.mirorel".
				bool isTable = (commandType == 1) && !parser.IsStoredProcedure();
				string scriptName = target + "." + (isTable ? "rsd" : "mirorel");
				EngineContext context = GetStatementFactory();
				ObjectLocation location = context.TryResolveObject(scriptName, GetEnabledScriptTypes());
				if (location != null)
				{
					if (isTable)
					{
						// Table scripts are parsed through CreateEntry so CreateScriptInfo can
						// copy their feed info and set: values. Procedure scripts get an empty
						// reader, which only records that the script exists.
						MirorelScriptRunner runner = context.CreateEntry(location);
						if (runner != null)
						{
							scriptInfo = CreateScriptInfo(runner);
						}
					}
					else
					{
						scriptInfo = ReaderFactory.CreateReader();
					}
				}
				// Nothing is cached when no script was found, so a later call on the same query
				// searches again.
				if (scriptInfo != null)
				{
					scriptInfo.Set("info:scriptname", scriptName);
					scriptInfo.Set("info:scripttype", isTable ? "rsd" : "mirorel");
					// The settings table is created on demand, so the info can be cached even on a
					// query that had no settings.
					if (querySettings == null)
					{
						querySettings = new SqlFunctions.TypedHashtable<string, object>();
						query.SetSettings(querySettings);
					}
					querySettings.Put("@scriptinfo", scriptInfo);
				}
			}
			return scriptInfo;
		}

		private void AddColumns(string catalog, string schema, string table, ItemList2<ConnectionProperties2> rows, ItemList2<ColumnInfo> columns)
		{
			// ordinal counts only columns that are actually added, so skipped rows leave no gaps.
			// version stays -1 until a summary row is seen.
			int ordinal = 0;
			int version = -1;
			bool normalizeSchema = connection.GetBoolSetting("Normalizeschema", false);
			DataTypeDescriptor descriptor = connection.GetDataTypeDescriptor();
			for (int i = 0; i < rows.GetCount(); i++)
			{
				string isArray = "false";
				ConnectionProperties2 row = rows.GetItem(i);
				bool isInput = false;
				string type = row.Get("info:type").ToUpper();
				// Summary rows set the version. Of the other rows, only OUTPUT, DATA and INPUT
				// types, compared after uppercasing, become columns.
				if (type.Equals("SUMMARY"))
				{
					// The version is taken from other:version on the first row, with -1 as the
					// default.
					version = StringUtil.ToInt(rows.GetItem(0).Get("other:version"), -1);
					continue;
				}
				if (!type.Equals("OUTPUT") && !type.Equals("DATA") && !type.Equals("INPUT"))
				{
					continue;
				}
				if (type.Equals("INPUT"))
				{
					isInput = true;
				}
				string name = row.Get("info:name");
				// The rows@next entry is never reported as a column.
				if (StringSlicer.EqualsIgnoreCase(name, "rows@next"))
				{
					continue;
				}
				// A trailing # marks an array column, so "Tags#" becomes column "Tags" with
				// IsArray "true".
				if (name.EndsWith("#"))
				{
					name = StringSlicer.Substring(name, 0, name.Length - 1);
					isArray = "true";
				}
				string dataType = row.Get("info:datatype");
				if (StringUtil.IsNullOrEmpty(dataType))
				{
					dataType = "string";
				}
				string references = row.Get("info:references");
				bool hasReferences = !StringUtil.IsNullOrEmpty(references);
				bool isKey = StringUtil.ToBool(row.Get("info:iskey"), false);
				bool isReadOnly = StringUtil.ToBool(row.Get("info:isreadonly"), false);
				// Nullability defaults to the opposite of iskey, so a key column without
				// info:isnullable is not nullable.
				bool isNullable = StringUtil.ToBool(row.Get("info:isnullable"), !isKey);
				string description = row.Get("info:description");
				if (description == null || description.Length <= 0)
				{
					description = name;
				}
				string typeName = FilterIgnoredType(dataType);
				ResultDataType resultType;
				int typeCode;
				int columnSize;
				int precision;
				int scale;
				string columnSizeText = row.Get("info:columnsize");
				// A longvarchar column always uses defaultLongVarCharSize. Otherwise the size is
				// info:columnsize parsed as an int, or -1 when that key is absent.
				int requestedSize = (StringUtil.EqualsIgnoreCase("longvarchar", dataType) ? defaultLongVarCharSize : ((columnSizeText != null) ? StringUtil.ToInt(columnSizeText, -1) : (-1)));
				// When FilterIgnoredType gives null, the declared type sizes the column, but the
				// column is reported as string, type code 16, with zero precision and scale.
				// Otherwise the returned type name supplies every value.
				if (typeName == null)
				{
					typeCode = TypeNames.ToDataType(dataType);
					try
					{
						// Scripts of version 20 or later use ResolveDescriptorWithOptions, and
						// older or unversioned ones use BuildDescriptorFromObjects. Key and
						// reference columns are flagged to both, and any failure is rethrown as a
						// DataTypeDescriptor provider error.
						resultType = ((version >= 20) ? descriptor.ResolveDescriptorWithOptions(typeCode, requestedSize, row.Get("info:precision"), row.Get("info:scale"), isKey || hasReferences) : descriptor.BuildDescriptorFromObjects(typeCode, requestedSize, row.Get("info:precision"), row.Get("info:scale"), isKey || hasReferences));
					}
					catch (Exception ex)
					{
						throw new ProviderException("DataTypeDescriptor", StringUtil.GetMessage(ex), ex);
					}
					columnSize = descriptor.CreateType(typeCode, resultType.ColumnSize, isKey || hasReferences);
					precision = 0;
					scale = 0;
					typeName = "string";
					typeCode = 16;
				}
				else
				{
					typeCode = TypeNames.ToDataType(typeName);
					try
					{
						// The same version-based choice of descriptor builder as in the branch
						// above.
						resultType = ((version >= 20) ? descriptor.ResolveDescriptorWithOptions(typeCode, requestedSize, row.Get("info:precision"), row.Get("info:scale"), isKey || hasReferences) : descriptor.BuildDescriptorFromObjects(typeCode, requestedSize, row.Get("info:precision"), row.Get("info:scale"), isKey || hasReferences));
					}
					catch (Exception ex2)
					{
						throw new ProviderException("DataTypeDescriptor", StringUtil.GetMessage(ex2), ex2);
					}
					columnSize = resultType.ColumnSize;
					precision = resultType.Precision;
					scale = resultType.Scale;
				}
				// With Normalizeschema on, a row whose info:normalized is set to a false value is
				// dropped. An empty or missing value keeps the row.
				if (normalizeSchema)
				{
					string normalized = row.Get("info:normalized");
					if (!StringUtil.IsNullOrEmpty(normalized) && !StringUtil.ToBool(normalized, true))
					{
						continue;
					}
				}
				// When the connection uses uppercase identifiers, column names are uppercased
				// after type resolution and before they enter the ColumnInfo.
				if (connection.UseUpperCaseIdentifiers())
				{
					name = name.ToUpper();
				}
				ItemList2<string> extraInfo = new ItemList2<string>();
				DataAccessBase.AddOrReplaceEntry(extraInfo, "IsArray", isArray);
				DataAccessBase.AddOrReplaceEntry(extraInfo, "info:type", type);
				// Input rows are marked as pseudo columns in extra info.
				if (isInput)
				{
					DataAccessBase.AddOrReplaceEntry(extraInfo, "IsPseudoColumn", "true");
				}
				string other = row.Get("info:other");
				if (other != null)
				{
					DataAccessBase.AddOrReplaceEntry(extraInfo, "other", other);
				}
				string alias = row.Get("info:alias");
				if (alias != null)
				{
					DataAccessBase.AddOrReplaceEntry(extraInfo, "alias", alias);
				}
				string required = row.Get("info:required");
				if (required != null)
				{
					DataAccessBase.AddOrReplaceEntry(extraInfo, "required", required);
				}
				EnsureKnownInfoAttributes();
				string[] infoAttributes = row.GetNames("info:*");
				// Every info: key outside knownInfoAttributes is copied under its full name, with
				// several values joined by commas. For example, values "a" and "b" give "a,b".
				for (int k = 0; k < infoAttributes.Length; k++)
				{
					if (!IsKnownInfoAttribute(infoAttributes[k]))
					{
						int valueCount = row.GetValueCount(infoAttributes[k]);
						string value;
						if (valueCount > 1)
						{
							TextBuffer buffer = new TextBuffer();
							for (int n = 0; n < valueCount; n++)
							{
								if (buffer.GetLength() > 0)
								{
									buffer.Append(",");
								}
								buffer.Append(row.GetValueAt(infoAttributes[k], n));
							}
							value = buffer.ToString();
						}
						else
						{
							value = row.Get(infoAttributes[k]);
						}
						DataAccessBase.AddOrReplaceEntry(extraInfo, infoAttributes[k], value);
					}
				}
				string[] otherAttributes = row.GetNames("other:*");
				// All other: keys are copied unchanged, each with its single value from Get.
				for (int k = 0; k < otherAttributes.Length; k++)
				{
					DataAccessBase.AddOrReplaceEntry(extraInfo, otherAttributes[k], row.Get(otherAttributes[k]));
				}
				// An empty catalog or schema falls back to the connection's name. Because the
				// parameter is reassigned, later rows reuse that fallback.
				if (StringUtil.IsNullOrEmpty(catalog))
				{
					catalog = connection.GetCatalogName();
				}
				if (StringUtil.IsNullOrEmpty(schema))
				{
					schema = connection.GetSchemaName();
				}
				int providerType = TypeNames.ToProviderType(typeName);
				// A column is flagged as a read-only key only when it is both a key and read-only.
				bool isReadOnlyKey = isKey && isReadOnly;
				columns.Add(new ColumnInfo(ordinal++, catalog, schema, table, name, typeCode, providerType, columnSize, precision, scale, false, isReadOnlyKey, false, isNullable, isReadOnly, isKey, false, description, references, extraInfo));
			}
		}

		/// <summary>
		/// Path.GetFileNameWithoutExtension, e.g. "dir/Users.mirorel" gives "Users".
		/// </summary>
		private string GetScriptName(string fileName)
		{
			return Path.GetFileNameWithoutExtension(fileName);
		}

		private bool IsHidden(FeedInfo info)
		{
			// Scans every attribute and keeps the value of the last key equal to IsHidden,
			// ignoring case. A missing attribute counts as false.
			bool result = false;
			if (info.Attributes != null && info.Attributes.GetCount() > 0)
			{
				DictionaryEnumerator keys = info.Attributes.GetKeyEnumerator();
				while (keys.HasMoreElements())
				{
					string key = (string)keys.NextElement();
					string value = (string)info.Attributes.Get(key);
					if (StringUtil.EqualsIgnoreCase("IsHidden", key))
					{
						result = StringUtil.ToBool(value, false);
					}
				}
			}
			return result;
		}

		private void AddProcedureParameters(string catalog, string schema, string procedure, ItemList2<ConnectionProperties2> rows, ItemList2<SpParameterInfo> parameters)
		{
			// procedureName starts as the passed name and is replaced by the summary row's title
			// with spaces removed, so rows after the summary row carry that name.
			string procedureName = procedure;
			int ordinal = 0;
			using (ItemEnumerator<ConnectionProperties2> rowEnumerator = rows.GetItemEnumerator())
			{
				while (rowEnumerator.MoveNext())
				{
					ConnectionProperties2 row = rowEnumerator.Current;
					string type = row.Get("info:type");
					if (type != null && StringSlicer.EqualsIgnoreCase(type, "summary"))
					{
						procedureName = StringUtil.ReplaceAll(row.Get("info:title"), " ", "");
						continue;
					}
					string name = row.Get("info:name");
					string dataType = row.Get("info:datatype");
					string description = row.Get("info:description");
					string isArray = "false";
					bool isNullable = StringUtil.ToBool(row.Get("info:isnullable"), true);
					bool isRequired = StringUtil.ToBool(row.Get("info:required"), false);
					// Wildcard "*" rows describe output shape only and produce no parameter.
					if (name.Equals("*"))
					{
						continue;
					}
					if (name.EndsWith("#"))
					{
						name = StringSlicer.Substring(name, 0, name.Length - 1);
						isArray = "true";
					}
					string columnSize = row.Get("info:columnsize");
					// A missing or empty column size becomes "2000".
					if (columnSize == null || columnSize.Length <= 0)
					{
						columnSize = "2000";
					}
					string direction = (type == null) ? null : type.ToUpper();
					// Input rows become IN parameters. Every other row takes other:paramType, or
					// RESULT_COLUMN when that is empty.
					if (StringSlicer.EqualsIgnoreCase(direction, "input"))
					{
						direction = "IN";
					}
					else
					{
						string paramType = row.Get("other:paramType");
						direction = (StringUtil.IsNullOrEmpty(paramType) ? "RESULT_COLUMN" : paramType);
					}
					ItemList2<string> extraInfo = new ItemList2<string>();
					DataAccessBase.AddOrReplaceEntry(extraInfo, "IsArray", isArray);
					string streamInput = row.Get("info:streaminput");
					if (!StringUtil.IsNullOrEmpty(streamInput))
					{
						DataAccessBase.AddOrReplaceEntry(extraInfo, "StreamInput", streamInput);
					}
					string streamOutput = row.Get("info:streamoutput");
					if (!StringUtil.IsNullOrEmpty(streamOutput))
					{
						DataAccessBase.AddOrReplaceEntry(extraInfo, "StreamOutput", streamOutput);
					}
					// Output rows are marked IsResultOutput in extra info.
					if (StringUtil.EqualsIgnoreCase("output", type))
					{
						DataAccessBase.AddOrReplaceEntry(extraInfo, "IsResultOutput", "true");
					}
					// Enumerated values are read from keys info:value#1 through info:value#N,
					// where N is the value count of info:value, and joined with commas. For
					// example, two values give "low,high".
					int valueCount = row.GetValueCount("info:value");
					if (valueCount > 0)
					{
						TextBuffer values = new TextBuffer();
						values.Truncate(0);
						for (int k = 1; k <= valueCount; k++)
						{
							if (k > 1)
							{
								values.Append(",");
							}
							values.Append(row.Get($"info:value#{k}"));
						}
						DataAccessBase.AddOrReplaceEntry(extraInfo, "values", values.ToString());
					}
					string defaultValue = row.Get("info:default");
					if (defaultValue != null)
					{
						DataAccessBase.AddOrReplaceEntry(extraInfo, "default", defaultValue);
					}
					string[] otherAttributes = row.GetNames("other:*");
					for (int k = 0; k < otherAttributes.Length; k++)
					{
						DataAccessBase.AddOrReplaceEntry(extraInfo, otherAttributes[k], row.Get(otherAttributes[k]));
					}
					// The caller's catalog or schema is kept only when it is non-empty and the
					// connection supports multiple catalogs or schemas. Otherwise the connection's
					// own name is used, and it then stays in place for the remaining rows.
					if (StringUtil.IsNullOrEmpty(catalog) || !connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false))
					{
						catalog = connection.GetCatalogName();
					}
					if (StringUtil.IsNullOrEmpty(schema) || !connection.GetBoolOption(DbOptions.SupportsMultipleSchemas, false))
					{
						schema = connection.GetSchemaName();
					}
					parameters.Add(TypeNames.CreateParameterInfo(catalog, schema, procedureName, name, direction, isNullable, isRequired, dataType, columnSize, null, description, ordinal++, extraInfo));
				}
			}
		}

		private TableInfo[] ListTables(string catalog, string schema, string table, string[] tableTypes)
		{
			EngineContext context = GetStatementFactory();
			ItemList2<ConnectionProperties2> files = context.ListObjects();
			KeyValueMap<string, TableInfo> tablesByKey = new KeyValueMap<string, TableInfo>();
			TableInfoCollection tables = new TableInfoCollection();
			int scriptTypes = GetEnabledScriptTypes();
			using (ItemEnumerator<ConnectionProperties2> fileEnumerator = files.GetItemEnumerator())
			{
				while (fileEnumerator.MoveNext())
				{
					string fileName = fileEnumerator.Current.Get("mirorel:filename");
					if (!StringUtil.EndsWith(fileName, ".rsd", true))
					{
						continue;
					}
					ObjectLocation location = context.TryResolveObject(fileName, scriptTypes);
					// Scripts whose text carries the internal marker are skipped, as in
					// GetColumns.
					if (location == null || IsInternal(location))
					{
						continue;
					}
					FeedInfo info = context.CreateEntry(location).Root.GetInfo();
					if (info == null)
					{
						continue;
					}
					string name;
					// Names follow the same rule as GetProcedures: a built-in script uses its
					// title without spaces, and any other script uses its file name.
					if (EngineContext.FlagSchema == location.Kind)
					{
						name = info.Title.Replace(" ", "");
					}
					else
					{
						name = GetScriptName(fileName);
					}
					bool hidden = false;
					ItemList2<string> extraInfo = new ItemList2<string>();
					string scriptCatalog = null;
					string scriptSchema = null;
					string tableType = null;
					if (info.Attributes != null && info.Attributes.GetCount() > 0)
					{
						// A script whose feed attributes contain an "isinternal" key is skipped,
						// whatever its value.
						if (info.Attributes.ContainsKey("isinternal"))
						{
							continue;
						}
						// IsHidden, catalog, schema and tabletype attributes fill the locals.
						// Every other attribute is copied to extra info as "other:<key>".
						DictionaryEnumerator keys = info.Attributes.GetKeyEnumerator();
						while (keys.HasMoreElements())
						{
							string key = (string)keys.NextElement();
							string value = (string)info.Attributes.Get(key);
							if (StringUtil.EqualsIgnoreCase("IsHidden", key))
							{
								hidden = StringUtil.ToBool(value, false);
							}
							else if (StringUtil.EqualsIgnoreCase("catalog", key))
							{
								scriptCatalog = value;
							}
							else if (StringUtil.EqualsIgnoreCase("schema", key))
							{
								scriptSchema = value;
							}
							else if (StringUtil.EqualsIgnoreCase("tabletype", key))
							{
								tableType = value;
							}
							else
							{
								DataAccessBase.AddOrReplaceEntry(extraInfo, "other:" + key, value);
							}
						}
					}
					// Scripts from the FlagDatabase source record their resource as Location.
					if (location.Kind == EngineContext.FlagDatabase)
					{
						DataAccessBase.AddOrReplaceEntry(extraInfo, "Location", location.Resource);
					}
					// Without a tabletype attribute, GetTableType derives the type from the
					// script's methods, so "GET" gives VIEW and "GET,POST" gives TABLE.
					if (StringUtil.IsNullOrEmpty(tableType))
					{
						tableType = GetTableType(info.Methods);
					}
					// A non-null tableTypes array keeps only scripts whose type it contains,
					// ignoring case.
					if (tableTypes != null && !StringUtil.ContainsIgnoreCase(tableTypes, tableType))
					{
						continue;
					}
					if (table != null && !StringUtil.EqualsIgnoreCase(table, name))
					{
						continue;
					}
					string properties = (!StringUtil.IsNullOrEmpty(info.Properties)) ? info.Properties : null;
					string description = StringUtil.IsNullOrEmpty(info.Description) ? "" : info.Description;
					string resultTableType = tableType;
					string tableCatalog = null;
					string tableSchema = null;
					string defaultCatalog = connection.GetCatalogName();
					string defaultSchema = connection.GetSchemaName();
					// Catalog precedence is the script's own catalog, then the requested one when
					// multiple catalogs are supported, then the connection default. The schema
					// follows the same order.
					if (!StringUtil.IsNullOrEmpty(scriptCatalog))
					{
						tableCatalog = scriptCatalog;
					}
					else if (supportsMultipleCatalogs && !StringUtil.IsNullOrEmpty(catalog))
					{
						tableCatalog = catalog;
					}
					else
					{
						tableCatalog = defaultCatalog;
					}
					if (!StringUtil.IsNullOrEmpty(scriptSchema))
					{
						tableSchema = scriptSchema;
					}
					else if (supportsMultipleSchemas && !StringUtil.IsNullOrEmpty(schema))
					{
						tableSchema = schema;
					}
					else
					{
						tableSchema = defaultSchema;
					}
					// A requested catalog must equal the chosen one, so a script declaring catalog
					// "A" is dropped when catalog "B" is requested.
					if (!StringUtil.IsNullOrEmpty(catalog) && !StringUtil.EqualsIgnoreCase(tableCatalog, catalog))
					{
						continue;
					}
					// Tables passing the schema test are keyed with GetTableKey so that next-layer
					// duplicates can be recognised below.
					if (StringUtil.IsNullOrEmpty(schema) || StringUtil.EqualsIgnoreCase(tableSchema, schema))
					{
						TableInfo tableInfo = new TableInfo(tableCatalog, tableSchema, name, resultTableType, properties, description, hidden, extraInfo);
						tablesByKey.Put(GetTableKey(tableInfo), tableInfo);
						tables.Append(tableInfo);
					}
				}
			}
			// Script tables are sorted before next-layer tables are appended, so next-layer
			// entries come last, in their own order.
			tables.Sort();
			ItemList2<TableInfo> result = tables.GetInnerList();

			if (nextDataAccess != null)
			{
				TableInfo[] nextTables = nextDataAccess.GetTables(catalog, schema, table, tableTypes);
				if (nextTables != null)
				{
					foreach (TableInfo nextTable in nextTables)
					{
						// Next-layer tables whose key matches a script table or an earlier
						// next-layer table are dropped.
						if (!tablesByKey.ContainsKey(GetTableKey(nextTable)))
						{
							result.Add(nextTable);
							tablesByKey.Put(GetTableKey(nextTable), nextTable);
						}
					}
				}
			}
			return result.ToArray(typeof(TableInfo));
		}

		private static string GetColumnKey(ColumnInfo column)
		{
			// Empty parts are left out along with their dot, and the key is lowercased. For
			// example, catalog "Db", no schema, table "Orders" and column "Id" give
			// "db.orders.id".
			TextBuffer key = new TextBuffer();
			if (!StringUtil.IsNullOrEmpty(column.GetCatalogName()))
			{
				key.Append(column.GetCatalogName() + ".");
			}
			if (!StringUtil.IsNullOrEmpty(column.GetSchemaName()))
			{
				key.Append(column.GetSchemaName() + ".");
			}
			if (!StringUtil.IsNullOrEmpty(column.GetTableName()))
			{
				key.Append(column.GetTableName() + ".");
			}
			if (!StringUtil.IsNullOrEmpty(column.GetColumnName()))
			{
				key.Append(column.GetColumnName());
			}
			return key.ToString().ToLower();
		}

		private static string GetTableKey(TableInfo table)
		{
			TextBuffer key = new TextBuffer();
			if (!StringUtil.IsNullOrEmpty(table.GetCatalogName()))
			{
				key.Append(table.GetCatalogName() + ".");
			}
			if (!StringUtil.IsNullOrEmpty(table.GetSchemaName()))
			{
				key.Append(table.GetSchemaName() + ".");
			}
			// The InternalTableName extra info replaces the table name when present, so tables are
			// matched by their internal name.
			string tableName = table.GetExtraInfo("InternalTableName");
			if (tableName == null)
			{
				tableName = table.GetTableName();
			}
			key.Append(tableName);
			return key.ToString().ToLower();
		}

		private static string GetTableType(string methods)
		{
			// Empty methods mean TABLE, and a value without a comma must be exactly GET, which
			// gives VIEW. In a list, GET is required, GETDELETED and unknown methods are ignored,
			// and POST, MERGE or DELETE makes a TABLE. For example, "GET, GETDELETED" gives VIEW.
			if (StringUtil.IsNullOrEmpty(methods))
			{
				return "TABLE";
			}
			if (!methods.Contains(","))
			{
				if (StringSlicer.EqualsIgnoreCase(methods, "GET"))
				{
					return "VIEW";
				}
				throw ErrorFactory.Create("ConnectionException", "Invalid method {0} found in the script.", new object[1] { methods });
			}
			bool hasGet = false;
			bool hasPost = false;
			bool hasMerge = false;
			bool hasDelete = false;
			foreach (string method in StringUtil.Tokenize(methods, true, ", "))
			{
				if (StringSlicer.EqualsIgnoreCase(method, "GET"))
				{
					hasGet = true;
				}
				else if (!StringSlicer.EqualsIgnoreCase(method, "GETDELETED"))
				{
					if (StringSlicer.EqualsIgnoreCase(method, "POST"))
					{
						hasPost = true;
					}
					else if (StringSlicer.EqualsIgnoreCase(method, "MERGE"))
					{
						hasMerge = true;
					}
					else if (StringSlicer.EqualsIgnoreCase(method, "DELETE"))
					{
						hasDelete = true;
					}
				}
			}
			if (!hasGet)
			{
				throw ErrorFactory.Create("ConnectionException", "Invalid method {0} found in the script.", new object[1] { methods });
			}
			if (!(hasPost | hasMerge | hasDelete))
			{
				return "VIEW";
			}
			return "TABLE";
		}

		private int GetEnabledScriptTypes()
		{
			string text = connection.GetConnectionProperty("EnabledScriptTypes");
			int num;
			// An empty EnabledScriptTypes enables all three sources. Otherwise FILE, BUILDIN and
			// CUSTOMIZED in a comma list turn on FlagDatabase, FlagSchema and FlagFileSystem, so
			// "FILE,BUILDIN" enables the first two. A list with none of these names gives 0.
			if (StringUtil.IsNullOrEmpty(text))
			{
				num = EngineContext.FlagDatabase | EngineContext.FlagSchema | EngineContext.FlagFileSystem;
			}
			else
			{
				string[] array = StringUtil.Split(text, ",");
				num = 0;
				if (StringUtil.IndexOf(array, "FILE") > -1)
				{
					num |= EngineContext.FlagDatabase;
				}
				if (StringUtil.IndexOf(array, "BUILDIN") > -1)
				{
					num |= EngineContext.FlagSchema;
				}
				if (StringUtil.IndexOf(array, "CUSTOMIZED") > -1)
				{
					num |= EngineContext.FlagFileSystem;
				}
			}
			return num;
		}

		private static bool IsKnownInfoAttribute(string attribute)
		{
			// A linear case-insensitive search. EnsureKnownInfoAttributes must run first, because
			// the array starts as null.
			for (int num = 0; num < knownInfoAttributes.Length; num++)
			{
				if (StringUtil.EqualsIgnoreCase(knownInfoAttributes[num], attribute))
				{
					return true;
				}
			}
			return false;
		}

		private static void EnsureKnownInfoAttributes()
		{
			// Built on the first call only, and shared by every instance through the static field.
			if (knownInfoAttributes == null)
			{
				knownInfoAttributes = new string[]
				{
					"info:type",
					"info:name",
					"info:datatype",
					"info:iskey",
					"info:isreadonly",
					"info:isnullable",
					"info:description",
					"info:columnsize",
					"info:scale",
					"info:references"
				};
			}
		}

		private static ConnectionProperties2 CreateScriptInfo(MirorelScriptRunner runner)
		{
			// Builds the table-script info that GetScriptInfo caches and that ExecuteQuery and
			// CanExecute read.
			ConnectionProperties2 scriptInfo = ReaderFactory.CreateReader();
			FeedInfo info = runner.Root.GetInfo();
			if (info != null)
			{
				// Feed info is copied under mirorel: keys and attributes under "other:"; ExecuteQuery
				// and CanExecute read these keys.
				scriptInfo.Set("mirorel:opname", info.OperationName);
				scriptInfo.Set("mirorel:methods", info.Methods);
				scriptInfo.Set("mirorel:properties", info.Properties);
				scriptInfo.Set("mirorel:description", info.Description);
				if (info.Attributes != null && info.Attributes.GetCount() > 0)
				{
					DictionaryEnumerator keys = info.Attributes.GetKeyEnumerator();
					while (keys.HasMoreElements())
					{
						string text = (string)keys.NextElement();
						scriptInfo.Set("other:" + text, (string)info.Attributes.Get(text));
					}
				}
			}
			// Each set element directly under a top-level script element is stored as "set:<attr>"
			// with its value. Elements with no attr name or no value attribute are skipped.
			if (runner.Document != null)
			{
				for (int i = 0; i < runner.Document.GetChildCount(); i++)
				{
					ParseNode node = runner.Document.GetChild(i);
					if (node == null || !(node.Element is ScriptElement))
					{
						continue;
					}
					for (int j = 0; j < node.GetChildCount(); j++)
					{
						ParseNode child = node.GetChild(j);
						if (child == null || !(child.Element is SetElement2))
						{
							continue;
						}
						string attributeName = null;
						string attributeValue = null;
						object[] attributes = child.Attributes;
						foreach (object obj in attributes)
						{
							if (obj is AttributeEntry)
							{
								AttributeEntry entry = (AttributeEntry)obj;
								if (StringUtil.EqualsIgnoreCase("attr", entry.GetName()))
								{
									attributeName = entry.GetValue();
								}
								else if (StringUtil.EqualsIgnoreCase("value", entry.GetName()))
								{
									attributeValue = entry.GetValue();
								}
							}
						}
						if (!StringUtil.IsNullOrEmpty(attributeName) && attributeValue != null)
						{
							scriptInfo.Set("set:" + attributeName, attributeValue);
						}
					}
				}
			}
			return scriptInfo;
		}

		private SchemaInfo[] GetSchemaInfos(string catalog, string schema)
		{
			ItemList2<SchemaInfo> result = new ItemList2<SchemaInfo>();
			string defaultCatalog = connection.GetCatalogName();
			string defaultSchema = connection.GetSchemaName();
			// With both catalogs and schemas supported, schemas are listed per catalog, and a null
			// catalog list gives one pass with a null catalog name. Schemas lacking a catalog name
			// are copied with the catalog they were listed under.
			if (connection.SupportsOption(DbOptions.SupportsMultipleCatalogs) && connection.SupportsOption(DbOptions.SupportsMultipleSchemas))
			{
				CatalogInfo[] catalogs = connection.GetCatalogs();
				int count = catalogs == null ? 1 : catalogs.Length;
				for (int i = 0; i < count; i++)
				{
					string catalogName = null;
					if (catalogs != null)
					{
						catalogName = catalogs[i].GetCatalogName();
						if (catalog != null && !StringUtil.EqualsIgnoreCase(catalog, catalogName))
						{
							continue;
						}
					}
					SchemaInfo[] schemas = connection.GetSchemas(catalogName);
					for (int k = 0; schemas != null && k < schemas.Length; k++)
					{
						SchemaInfo schemaInfo = schemas[k];
						if (schema == null || StringUtil.EqualsIgnoreCase(schema, schemaInfo.GetSchemaName()))
						{
							if (schemaInfo.GetCatalogName() == null)
							{
								schemaInfo = SchemaInfo.CreateFrom(schemaInfo, catalogName, schemaInfo.GetSchemaName());
							}
							result.Add(schemaInfo);
						}
					}
				}
			}
			else if (connection.SupportsOption(DbOptions.SupportsMultipleCatalogs))
			{
				// With catalogs only, there is one entry per matching catalog, each with the
				// default schema, and none when the requested schema differs from the default.
				CatalogInfo[] catalogs = connection.GetCatalogs();
				if (catalogs != null && catalogs.Length > 0)
				{
					foreach (CatalogInfo catalogInfo in catalogs)
					{
						if ((catalog == null || StringUtil.EqualsIgnoreCase(catalog, catalogInfo.GetCatalogName())) && (schema == null || StringUtil.EqualsIgnoreCase(schema, defaultSchema)))
						{
							result.Add(new SchemaInfo(catalogInfo.GetCatalogName(), defaultSchema, null));
						}
					}
				}
			}
			else if (connection.SupportsOption(DbOptions.SupportsMultipleSchemas))
			{
				// With schemas only, the default catalog's schemas are returned, and all are
				// dropped if a different catalog is requested.
				SchemaInfo[] schemas = connection.GetSchemas(defaultCatalog);
				for (int k = 0; schemas != null && k < schemas.Length; k++)
				{
					SchemaInfo schemaInfo = schemas[k];
					if (catalog == null || StringUtil.EqualsIgnoreCase(catalog, defaultCatalog))
					{
						if (schemaInfo.GetCatalogName() == null)
						{
							schemaInfo = SchemaInfo.CreateFrom(schemaInfo, defaultCatalog, schemaInfo.GetSchemaName());
						}
						if (schema == null || StringUtil.EqualsIgnoreCase(schema, schemaInfo.GetSchemaName()))
						{
							result.Add(schemaInfo);
						}
					}
				}
			}
			else if ((catalog == null || StringUtil.EqualsIgnoreCase(catalog, defaultCatalog)) && (schema == null || StringUtil.EqualsIgnoreCase(schema, defaultSchema)))
			{
				// With neither supported, the single default catalog and schema pair is returned
				// when the request matches it. Otherwise the result is an empty array.
				result.Add(new SchemaInfo(defaultCatalog, defaultSchema, null));
			}
			return result.ToArray();
		}
	}
}

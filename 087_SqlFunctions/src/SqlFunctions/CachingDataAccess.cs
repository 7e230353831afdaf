/*
 * Abstract IDataAccess base: subclasses supply catalog, table, procedure and query access, and
 * this class adds generation of .rsd schema files by running an embedded CreateSchema.mirorel
 * script. AttachConnection must run first with a ProviderConnection2, because Connect and
 * GetColumns read connection properties from it. Connect generates files for every table and view
 * when GenerateSchemaFiles is tested against "OnStart". GetColumns generates the file for one
 * table when it is tested against "OnUse", then returns no columns. Both go through
 * GenerateSchemaFile, which lazily creates a MetadataCacheManager and runs the script through
 * RunSchemaScript.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Base data access that can generate schema files when connecting or when columns are requested.
	/// </summary>
	internal abstract class CachingDataAccess : EvdeFen.Sql.IDataAccess
	{
		public abstract EvdeFen.Sql.CatalogInfo[] GetCatalogs();

		public abstract EvdeFen.Sql.SchemaInfo[] GetSchemas(string pCatalog);

		public abstract EvdeFen.Sql.TableInfo[] GetTables(string pCatalog, string pSchema, string pTableName, string[] pTypes);

		public abstract EvdeFen.Sql.SpInfo[] GetProcedures(string pCatalog, string pSchema, string pProcedureName);

		public abstract EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string pCatalog, string pSchema, string pProcedureName);

		public abstract EvdeFen.Sql.IDataStatement CreateStatement(EvdeFen.Sql.SQLQuery pSql);

		public abstract EvdeFen.Sql.PreparedResult PrepareQuery(EvdeFen.Sql.IDataStatement pStatement);

		public abstract EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement pStatement, EvdeFen.Sql.QueryParameterCollection pParams, int pFetchSize);
		
		public abstract void TestConnection();

		public abstract void Disconnect();

		public abstract EvdeFen.Sql.IDataAccess GetNext();

		/// <summary>
		/// Any other IDataConnection type is ignored and leaves connection unchanged, which means
		/// still null if nothing was attached yet.
		/// </summary>
		public virtual void AttachConnection(EvdeFen.Sql.IDataConnection pConn)
		{
			if (pConn is ProviderConnection2)
			{
				connection = (ProviderConnection2)pConn;
			}
		}

		/// <summary>
		/// Columns are never read from the source here: the method may generate a schema file and
		/// then returns an empty array. While a generation pass is running, isGenerating makes a
		/// nested call return the empty array at once.
		/// </summary>
		public virtual EvdeFen.Sql.ColumnInfo[] GetColumns(string pCatalog, string pSchema, string pTableName)
		{
			if (!isGenerating)
			{
				bool s = false;
				try
				{
					isGenerating = true;

					string pStr = connection.GetConnectionProperty("GenerateSchemaFiles");
					var flag = connection.GetBoolOption("_ignore_generateschemafiles", false);
					// Generation needs GenerateSchemaFiles to pass the cF check against "OnUse"
					// and the _ignore_generateschemafiles option to be false.
					if (StringUtil2.cF("OnUse", pStr) && !flag)
					{
						// L is called only when e() is non-null, and s records that. The finally
						// block then calls X only when L ran, even if generation throws.
						if (DataAccessBase.DefaultSchemaFileOptions.e() != null)
						{
							DataAccessBase.DefaultSchemaFileOptions.L();
							s = true;
						}

						// The table type is "UNKNOWN" on this path; only GenerateSchemaFiles
						// passes "TABLE" or "VIEW".
						GenerateSchemaFile(pCatalog, pSchema, pTableName, "UNKNOWN");

					}			
				}
				finally
				{
					if (s)
					{
						DataAccessBase.DefaultSchemaFileOptions.X();
					}
					// Reset in finally so that an exception during generation does not leave every
					// later call skipping generation.
					isGenerating = false;
				}
			}					
			return new EvdeFen.Sql.ColumnInfo[0];
		}

		/// <summary>
		/// Returns null rather than an empty array as GetIndexes and GetColumns do, so callers must
		/// check for null; GetForeignKeys behaves the same way.
		/// </summary>
		public virtual EvdeFen.Sql.PrimaryKeyInfo [] GetPrimaryKeys(string pCatalog, string pSchema, string pTableName)
		{
			return null;
		}
		
		public virtual EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string pCatalog, string pSchema, string pTableName, int pCheckLevel)
		{
			return null;
		}
		
		public virtual EvdeFen.Sql.IndexInfo[] GetIndexes(string pCatalog, string pSchema, string pTableName)
		{
			return new EvdeFen.Sql.IndexInfo[0];
		}

		/// <summary>
		/// Generates files for the whole catalog when GenerateSchemaFiles passes the cF check
		/// against "OnStart" and _ignore_generateschemafiles is false. Here that option is read as
		/// a string property through cS, not through GetBoolOption as in GetColumns.
		/// </summary>
		public virtual void Connect()
		{
			if (!isGenerating)
			{
				var s = false;
				try
				{
					isGenerating = true;

					string pStr = connection.GetConnectionProperty("GenerateSchemaFiles");
					var flag = StringUtil2.cS(connection.GetConnectionProperty("_ignore_generateschemafiles"), false);
					if (StringUtil2.cF("OnStart", pStr) && !flag)
					{
						if (DataAccessBase.DefaultSchemaFileOptions.e() != null)
						{
							DataAccessBase.DefaultSchemaFileOptions.L();
							s = true;
						}							
						// With multiple schemas, each schema of the connection's catalog gets its
						// own pass. The return below still runs the finally block, so X and the
						// isGenerating reset also happen on this path.
						if (connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false))
						{
							foreach (var schema in GetSchemas(connection.GetCatalogName()))
							{
								GenerateSchemaFiles(schema.GetCatalogName(), schema.GetSchemaName());
							}
							return;
						}
						GenerateSchemaFiles(connection.GetCatalogName(), connection.GetSchemaName());
					}
				}
				finally
				{
					if (s)
					{
						DataAccessBase.DefaultSchemaFileOptions.X();
					}
					isGenerating = false;
				}
			}			
		}

		/// <summary>
		/// No transaction state is kept: auto-commit reads false and the isolation level reads 0.
		/// The setters, the transaction calls, Reset and CancelQuery do nothing.
		/// </summary>
		public bool GetAutoCommit()
		{
			return false;
		}

		public void SetAutoCommit(bool pAutoCommit)
		{
		}

		public void BeginTransaction()
		{
		}

		public void CommitTransaction()
		{
		}

		public void RollbackTransaction()
		{
		}

		public int GetIsolationLevel()
		{
			return 0;
		}

		public void SetIsolationLevel(int pInt)
		{
		}
		
		public void Reset()
		{
		}

		public void CancelQuery(EvdeFen.Sql.IDataStatement pStatement)
		{
		}

		/// <summary>
		/// Generates one schema file unless the table already resolves. Example: for table
		/// "Orders", FileName is built by k from the schema location and "Orders.rsd". A null
		/// pTable gives ".rsd", because C# concatenates null as an empty string.
		/// </summary>
		private void GenerateSchemaFile(string pCatalog, string pSchema, string pTable, string pTableType)
		{
			if (cacheManager == null)
			{
				cacheManager = new MetadataCacheManager(connection, this);
			}

			string fileName = pTable + ".rsd";
			try
			{
				// When the probe reports SUCCESS, nothing is generated. An exception from the
				// probe is only logged, and generation goes ahead.
				if (SqlMetadataHelpers.ResolveTableAccess(connection.GetSchemaLocation(), cacheManager.GetSchemaInfo(), pTable) == ProbeResult.SUCCESS)
				{
					return;
				}
			}
			catch (Exception ex)
			{
				connection.LogMessage(StringUtil2.QA(ex), 0, "META", "Cache ");
			}

			// Null arguments are left out of the script inputs rather than stored as null entries.
			var attribs = new SynchronizedHashtable();
			attribs.Put("FileName", StringUtil2.k(connection.GetSchemaLocation(), fileName));
			if (pCatalog != null)
			{
				attribs.Put("CatalogName", pCatalog);
			}
			if (pSchema != null)
			{
				attribs.Put("SchemaName", pSchema);
			}
			if (pTable != null)
			{
				attribs.Put("TableName", pTable);
			}
			if (pTableType != null)
			{
				attribs.Put("TableType", pTableType);
			}
			
			// Script failures are logged and swallowed, so one failing table does not stop
			// GenerateSchemaFiles from handling the rest.
			try
			{
				// Runs the embedded CreateSchema.mirorel script, passing the target file and table
				// details as inputs.
				RunSchemaScript(CreateSchemaScript + ".mirorel", attribs);
			}
			catch (Exception ex)
			{
				connection.LogMessage(StringUtil2.QA(ex), 0, "META", "Cache ");
			}

		}

		/// <summary>
		/// Tables and views are listed in two separate calls, so a failure in one listing is logged
		/// and the other kind is still processed. A failed call leaves its array null, and the
		/// loops treat null as empty.
		/// </summary>
		private void GenerateSchemaFiles(string pCatalog, string pSchema)
		{
			EvdeFen.Sql.TableInfo[] tables = null;
			EvdeFen.Sql.TableInfo[] views = null;
			try
			{
				tables = GetTables(pCatalog, pSchema, null, new[]
				{
					"TABLE"
				});
			}
			catch (Exception ex)
			{
				connection.LogMessage(StringUtil2.QA(ex), 0, "META", "Cache ");
			}

			try
			{
				views = GetTables(pCatalog, pSchema, null, new[]
				{
					"VIEW"
				});
			}
			catch (Exception ex)
			{
				connection.LogMessage(StringUtil2.QA(ex), 0, "META", "Cache ");
			}
			var tableList = tables;
			for (int i = 0; tableList != null && i < tableList.Length; i++)
			{
				EvdeFen.Sql.TableInfo table = tableList[i];
				// Each row is checked again with cF against the requested type, and rows that do
				// not match are skipped.
				if (StringUtil2.cF("TABLE", table.GetTableType()))
				{
					GenerateSchemaFile(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName(), "TABLE");
				}
			}

			var viewList = views;
			for (int i = 0; viewList != null && i < viewList.Length; i++)
			{
				EvdeFen.Sql.TableInfo view = viewList[i];
				if (StringUtil2.cF("VIEW", view.GetTableType()))
				{
					GenerateSchemaFile(view.GetCatalogName(), view.GetSchemaName(), view.GetTableName(), "VIEW");
				}
			}
		}

		/// <summary>
		/// Builds a request with operation 1, which BuildRequest turns into "POST", named pName and
		/// with pAttribs as inputs. It looks up the script text in the registry under the name G
		/// derives, then runs it with embedded resources on and the connection location as search
		/// paths. Rows the script emits go into the collector, which is returned.
		/// </summary>
		private ItemList<DataRow2> RunSchemaScript(string pName, SynchronizedHashtable pAttribs)
		{
			var request = new RequestOptions(null, null, null, 0, pName, 1, ExecuteFlags.None, pAttribs);
			var collector = new StatementCollector();
			var context = cacheManager.BuildRequest(request, collector);

			try
			{
				string pStr = StringUtil2.QD(connection.GetSchemaLocation(), false);
				string sqlName = StringUtil2.G(context, pName);
				string oldName = StringUtil2.i(context, pName);
				string value = cacheManager.GetSchemaInfo().GetScript(sqlName);
				// A script that ge flags is logged as an invalid object name, prefixed with the
				// profile schema when one is set (profile "dbo" and name "X" log 'dbo.X'), and an
				// empty list is returned.
				if (StringUtil2.ge(value))
				{
					var qualifiedName = oldName;
					string pStr2 = connection.GetProfileSchema();
					if (pStr2 != null && pStr2.Length > 0)
					{
						qualifiedName = pStr2 + "." + qualifiedName;
					}
					connection.LogMessage(LocalizedMessages2.Format("Invalid object name '{0}'", new object[] { qualifiedName }), 2, "META", "Cache ");
					return new ItemList<DataRow2>();
				}
				var operationContext = (OperationContext) context;
				var requestContext = operationContext.n();
				var runner = new ScriptRunner((string)null);
				// These options are set on the request context before ParseScript and Execute so
				// that the run uses them.
				requestContext.GetOptions().UseEmbeddedResources = true;
				requestContext.GetOptions().SearchPaths = connection.GetLocation();
				runner.ParseScript(pStr, sqlName, value, null, null);
				runner.Execute(requestContext);
			}
			catch (ProviderException e)
			{
			}
			// After a ProviderException, which is caught above, the rows collected before it are
			// still returned.
			return collector.GetStatements();
		}


		/// <summary>
		/// Created on the first GenerateSchemaFile call and reused for all later files.
		/// </summary>
		private MetadataCacheManager cacheManager;
		/// <summary>
		/// True while Connect or GetColumns is generating; nested calls seeing it skip generation.
		/// </summary>
		private bool isGenerating;
		private ProviderConnection2 connection;
		private const string CreateSchemaScript							= "CreateSchema";
	}
}

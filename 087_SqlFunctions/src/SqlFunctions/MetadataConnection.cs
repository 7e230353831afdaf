/*
 * Serves catalog metadata and query execution from script definitions: .rsd files become tables,
 * views and their columns, and .mirorel files become procedures and their parameters.
 * MetadataCacheManager lists the known files, ResolveFile checks each against the script kinds
 * enabled by EnabledScriptTypes, and the loaded definition rows are turned into TableInfo,
 * ColumnInfo, SpInfo or SpParameterInfo objects. When an inner data access is present, its answers
 * fill gaps, are appended, or replace the script answers. ExecuteQuery finds the script for a
 * statement through GetScriptInfo, which caches the result in the query's settings under
 * "@scriptinfo" so later calls on the same query reuse it.
 */
using EvdeFen.Sql;
using System;
using System.IO;

namespace SqlFunctions
{
	/// <summary>
	/// Answers metadata from script files: .rsd files describe tables and views, .mirorel files
	/// describe procedures. When an inner data access exists, its results are merged in or used as
	/// the fallback. Without one, transaction calls do nothing.
	/// </summary>
	internal class MetadataConnection : DataAccessBase, IRelationalDataAccess, IQueryEvaluation
	{
		public MetadataConnection(IDataConnection dataConnection, IDataAccess dataAccess) : base((IDataContext)dataConnection, dataAccess)
		{
		}

		/// <summary>
		/// With no inner data access the connection reports auto-commit as on.
		/// </summary>
		public override bool GetAutoCommit()
		{
			return this.innerDataAccess == null || this.innerDataAccess.GetAutoCommit();
		}

		/// <summary>
		/// Without an inner data access the value is dropped, so GetAutoCommit keeps returning
		/// true.
		/// </summary>
		public override void SetAutoCommit(bool value)
		{
			if (this.innerDataAccess != null)
			{
				this.innerDataAccess.SetAutoCommit(value);
			}
		}

		public override void BeginTransaction()
		{
			if (this.innerDataAccess != null)
			{
				this.innerDataAccess.BeginTransaction();
			}
		}

		public override void CommitTransaction()
		{
			if (this.innerDataAccess != null)
			{
				this.innerDataAccess.CommitTransaction();
			}
		}

		public override void RollbackTransaction()
		{
			if (this.innerDataAccess != null)
			{
				this.innerDataAccess.RollbackTransaction();
			}
		}

		/// <summary>
		/// Returns -1 when there is no inner data access to ask.
		/// </summary>
		public override int GetIsolationLevel()
		{
			if (this.innerDataAccess != null)
			{
				return this.innerDataAccess.GetIsolationLevel();
			}
			return -1;
		}

		public override void SetIsolationLevel(int level)
		{
			if (this.innerDataAccess != null)
			{
				this.innerDataAccess.SetIsolationLevel(level);
			}
		}

		/// <summary>
		/// Nothing here holds per-statement state, so there is nothing to reset.
		/// </summary>
		public override void Reset()
		{
		}

		/// <summary>
		/// Scripts carry no catalog list, so without an inner data access this throws with
		/// "Catalog" as the object name.
		/// </summary>
		public override CatalogInfo[] GetCatalogs()
		{
			if (this.innerDataAccess != null)
			{
				return this.innerDataAccess.GetCatalogs();
			}
			throw ErrorFactory2.Create("ConnectionException", "Invalid object name '{0}'.", new object[]
			{
				"Catalog"
			});
		}

		/// <summary>
		/// Works like GetCatalogs: it delegates when an inner data access exists and otherwise
		/// throws with "Schema" as the object name.
		/// </summary>
		public override SchemaInfo[] GetSchemas(string catalogName)
		{
			if (this.innerDataAccess != null)
			{
				return this.innerDataAccess.GetSchemas(catalogName);
			}
			throw ErrorFactory2.Create("ConnectionException", "Invalid object name '{0}'.", new object[]
			{
				"Schema"
			});
		}

		/// <summary>
		/// Uses only the inner source when API metadata is chosen and an inner data access exists.
		/// Otherwise GetScriptTables builds tables from .rsd files and merges the inner tables into
		/// them.
		/// </summary>
		public override TableInfo[] GetTables(string catalogName, string schemaName, string tableName, string[] tableTypes)
		{
			if (this.connection.GetMetadataOptions().UseApiMetadata() && this.innerDataAccess != null)
			{
				return this.innerDataAccess.GetTables(catalogName, schemaName, tableName, tableTypes);
			}
			return this.GetScriptTables(catalogName, schemaName, tableName, tableTypes);
		}

		/// <summary>
		/// Returns columns from .rsd scripts, from the inner data access, or both. A named table
		/// whose script resolves returns only the script columns. Otherwise the inner columns are
		/// used alone, or are appended to the script columns when there are any. An empty array
		/// comes back when neither source has anything.
		/// </summary>
		public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			if (this.connection.GetMetadataOptions().UseApiMetadata() && this.innerDataAccess != null)
			{
				return this.innerDataAccess.GetColumns(catalogName, schemaName, tableName);
			}
			// An empty GenerateSchemaFiles property, or the _ignore_generateschemafiles option set
			// to true, counts as "Never". Any other value opens the schema file connection for the
			// length of the lookup, and the finally block closes it.
			string connectionProperty = this.connection.GetConnectionProperty("GenerateSchemaFiles");
			if (StringUtil2.IsNullOrEmpty(connectionProperty) | this.connection.GetBoolOption("_ignore_generateschemafiles", false))
			{
				connectionProperty = "Never";
			}
			bool flag = false;
			if (!StringUtil2.AreEqual("Never", connectionProperty) && this.GetSchemaFileOptions().GetConnection() != null)
			{
				this.GetSchemaFileOptions().OpenConnection();
				flag = true;
			}
			string text = null;
			string text2 = null;
			ItemList<ColumnInfo> hashList = null;
			TypedHashtable<string, ColumnInfo> hashMap = null;
			try
			{
				// The bit mask of enabled script kinds; files outside it do not resolve and are
				// skipped.
				int num = this.GetEnabledScriptTypes();
				// A null table name lists columns of every table, but only when the
				// QueryFullMetadata option names "Columns". Without that, hashList stays null and
				// the result comes from the inner data access alone.
				if (tableName == null)
				{
					if (StringUtil2.IndexOf((string[])this.connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1)
					{
						MetadataCacheManager cacheManager = this.GetQueryExecutor();
						hashList = new ItemList<ColumnInfo>();
						using (ItemEnumerator2<DataRow2> enumerator = cacheManager.ListAllObjects().GetItemEnumerator())
						{
							while (enumerator.MoveNext())
							{
								// Each listed object row carries its file name; only names ending
								// in .rsd, compared case-insensitively, describe tables.
								string text3 = enumerator.Current.GetProp("mirorel:filename");
								if (StringUtil2.EndsWith(text3, ".rsd", true))
								{
									SchemaLocation location = cacheManager.ResolveFile(text3, num);
									if (location != null)
									{
										ItemList<DataRow2> hashList2 = cacheManager.LoadFileObjects(location);
										// Row 0 of a loaded file holds the table-level properties;
										// files marked other:isinternal are left out of listings.
										if (hashList2 != null && hashList2.Size() > 0 && !StringUtil2.ToBoolean(hashList2.Get(0).GetProp("other:isinternal"), false))
										{
											text = hashList2.Get(0).GetProp("other:catalog");
											text2 = hashList2.Get(0).GetProp("other:schema");
											string prop = hashList2.Get(0).GetProp("info:name");
											// An empty filter or an empty catalog in the file
											// matches anything. For example, catalogName "Sales"
											// matches a file with no catalog, and also one whose
											// catalog is "SALES".
											if (StringUtil2.IsNullOrEmpty(catalogName) || StringUtil2.IsNullOrEmpty(text) || StringUtil2.EqualsIgnoreCase(catalogName, text))
											{
												if (StringUtil2.IsNullOrEmpty(schemaName) || StringUtil2.IsNullOrEmpty(text2) || StringUtil2.EqualsIgnoreCase(schemaName, text2))
												{
													this.AddColumns(text, text2, prop, hashList2, hashList);
													if (hashList.Size() > 0)
													{
														// The key map is rebuilt from all columns gathered
														// so far after each file. It ends up covering every
														// script column, so inner columns with the same key
														// can be dropped later.
														hashMap = new TypedHashtable<string, ColumnInfo>();
														foreach (ColumnInfo columnInfo in hashList.ToArray())
														{
															hashMap.Put(MetadataConnection.GetColumnKey(columnInfo), columnInfo);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				else
				{
					TextBuilder builder = new TextBuilder();
					// A single table resolves directly to its file, for example "Orders" to
					// "Orders.rsd".
					builder.Append(tableName).Append(".").Append("rsd");
					MetadataCacheManager cacheManager2 = this.GetQueryExecutor();
					SchemaLocation location2 = cacheManager2.ResolveFile(builder.ToString(), num);
					if (location2 != null)
					{
						ItemList<DataRow2> hashList3 = cacheManager2.LoadFileObjects(location2);
						if (hashList3 != null && hashList3.Size() > 0 && !StringUtil2.ToBoolean(hashList3.Get(0).GetProp("other:isinternal"), false))
						{
							text = hashList3.Get(0).GetProp("other:catalog");
							text2 = hashList3.Get(0).GetProp("other:schema");
							// A file without its own schema takes the schema requested by the
							// caller, so the schema filter below then passes.
							if (StringUtil2.IsNullOrEmpty(text2))
							{
								text2 = schemaName;
							}
							if (StringUtil2.IsNullOrEmpty(catalogName) || StringUtil2.IsNullOrEmpty(text) || StringUtil2.EqualsIgnoreCase(catalogName, text))
							{
								if (StringUtil2.IsNullOrEmpty(schemaName) || StringUtil2.IsNullOrEmpty(text2) || StringUtil2.EqualsIgnoreCase(schemaName, text2))
								{
									ItemList<ColumnInfo> hashList4 = new ItemList<ColumnInfo>();
									this.AddColumns(text, text2, tableName, hashList3, hashList4);
									// Returning here skips the inner data access, so script
									// columns hide any inner columns for the same table.
									return hashList4.ToArray();
								}
							}
						}
					}
				}
			}
			finally
			{
				if (flag)
				{
					this.GetSchemaFileOptions().CloseConnection();
				}
			}
			ColumnInfo[] array2 = null;
			if (this.innerDataAccess != null)
			{
				array2 = this.innerDataAccess.GetColumns(catalogName, schemaName, tableName);
			}
			if (hashList != null && hashList.Size() > 0)
			{
				// Inner columns are appended after the script columns unless their lower-cased
				// catalog.schema.table.column key is already present. The else branch appends
				// every inner column when no key map was built.
				if (array2 != null && array2.Length != 0)
				{
					foreach (ColumnInfo columnInfo2 in array2)
					{
						if (hashMap != null)
						{
							if (!hashMap.ContainsKey(MetadataConnection.GetColumnKey(columnInfo2)))
							{
								hashList.Add(columnInfo2);
							}
						}
						else
						{
							hashList.Add(columnInfo2);
						}
					}
				}
				return hashList.ToArray();
			}
			if (array2 != null)
			{
				return array2;
			}
			return new ColumnInfo[0];
		}

		/// <summary>
		/// Scripts do not describe keys, so without an inner data access this returns null;
		/// GetIndexes returns an empty array in the same case.
		/// </summary>
		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalogName, string schemaName, string tableName)
		{
			if (this.innerDataAccess != null)
			{
				return this.innerDataAccess.GetPrimaryKeys(catalogName, schemaName, tableName);
			}
			return null;
		}

		public override ForeignKeyInfo[] GetForeignKeys(string catalogName, string schemaName, string tableName, int direction)
		{
			if (this.innerDataAccess != null)
			{
				return this.innerDataAccess.GetForeignKeys(catalogName, schemaName, tableName, direction);
			}
			return null;
		}

		public override IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName)
		{
			if (this.innerDataAccess != null)
			{
				return this.innerDataAccess.GetIndexes(catalogName, schemaName, tableName);
			}
			return new IndexInfo[0];
		}

		/// <summary>
		/// Builds one SpInfo per .mirorel procedure and catalog/schema pair, then appends
		/// everything the inner data access returns. No duplicate check is made between the two
		/// sources. Script procedures are skipped entirely when the session reports a directory
		/// source.
		/// </summary>
		public override SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName)
		{
			ProcedureInfoCollection procedures = new ProcedureInfoCollection();
			SchemaInfo[] array = null;
			if (!this.connectionConfig.GetSession().IsDirSource())
			{
				MetadataCacheManager cacheManager = this.GetQueryExecutor();
				ItemList<DataRow2> hashList2 = cacheManager.ListAllObjects();
				int num = this.GetEnabledScriptTypes();
				bool useInputCatalogAndSchema = this.connection.GetBoolOptionFor(DbOptions.UseInputCatAndScheInProcedures, false);
				using (ItemEnumerator2<DataRow2> enumerator = hashList2.GetItemEnumerator())
				{
					while (enumerator.MoveNext())
					{
						string prop = enumerator.Current.GetProp("mirorel:filename");
						if (StringUtil2.EndsWith(prop, ".mirorel", true))
						{
							SchemaLocation location = cacheManager.ResolveFile(prop, num);
							if (location != null)
							{
								CommandResult executableDef = cacheManager.CreateFileLoader(location).Root.GetInfo();
								if (executableDef != null)
								{
									string procedureNameFromFile;
									// Built-in scripts take their name from the definition with
									// spaces removed, for example "Get Orders" becomes
									// "GetOrders". Other sources use the file name without its
									// extension.
									if (MetadataCacheManager.EngineFlag == location.SourceKind)
									{
										procedureNameFromFile = executableDef.Name.Replace(" ", "");
									}
									else
									{
										procedureNameFromFile = this.GetNameFromFile(prop);
									}
									bool flag = this.IsHidden(executableDef);
									DataAccessBase.SetKeyValue(new ItemList<string>(), "Properties", executableDef.Properties);
									bool flag2 = true;
									// A non-null procedureName filters by case-insensitive name. A
									// non-matching file is still processed but adds no entries.
									if (procedureName != null && !StringUtil2.EqualsIgnoreCase(procedureName, procedureNameFromFile))
									{
										flag2 = false;
									}
									string description = StringUtil2.IsNullOrEmpty(executableDef.Description) ? null : executableDef.Description;
									// With UseInputCatAndScheInProcedures set and both names
									// given, one entry is made under the caller's catalog and
									// schema. Otherwise one entry is made for each schema from
									// GetSchemaList. That list is fetched once and reused for
									// later files.
									if (useInputCatalogAndSchema && !StringUtil2.IsNullOrEmpty(catalogName) && !StringUtil2.IsNullOrEmpty(schemaName))
									{
										if (flag2)
										{
											procedures.Add(new SpInfo(catalogName, schemaName, procedureNameFromFile, "PROCEDURE", flag, description, null));
										}
									}
									else
									{
										if (array == null)
										{
											array = this.GetSchemaList(catalogName, schemaName);
										}
										foreach (SchemaInfo schemaInfo in array)
										{
											string catalogName2 = schemaInfo.GetCatalogName();
											string schemaName2 = schemaInfo.GetSchemaName();
											if (flag2)
											{
												procedures.Add(new SpInfo(catalogName2, schemaName2, procedureNameFromFile, "PROCEDURE", flag, description, null));
											}
										}
									}
								}
							}
						}
					}
				}
				// Prepare runs on the script entries before the inner procedures are appended, so
				// the inner entries are not part of it.
				procedures.Prepare();
			}
			ItemList<SpInfo> hashList3 = procedures.GetList();
			if (this.innerDataAccess != null)
			{
				SpInfo[] innerProcedures = this.innerDataAccess.GetProcedures(catalogName, schemaName, procedureName);
				if (innerProcedures != null)
				{
					foreach (SpInfo value in innerProcedures)
					{
						hashList3.Add(value);
					}
				}
			}
			return hashList3.ToArray(typeof(SpInfo));
		}

		/// <summary>
		/// Collects parameter rows from .mirorel files, with a separate first path for names that
		/// SqlMetadataHelpers treats as system tables. A named procedure whose file resolves
		/// returns only its script parameters. Otherwise the inner data access's parameters are
		/// appended to any script parameters, or returned alone.
		/// </summary>
		public override SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName)
		{
			ItemList<DataRow2> hashList = null;
			ItemList<SpParameterInfo> hashList2 = new ItemList<SpParameterInfo>();
			MetadataCacheManager cacheManager = this.GetQueryExecutor();
			if (SqlMetadataHelpers.IsSystemTable(procedureName))
			{
				TextBuilder builder = new TextBuilder();
				builder.Append(procedureName).Append(".").Append("mirorel");
				// System-table names are resolved against built-in scripts only, whatever
				// EnabledScriptTypes allows. If no file is found, the normal lookup below still
				// runs.
				SchemaLocation location = cacheManager.ResolveFile(builder.ToString(), MetadataCacheManager.EngineFlag);
				if (location != null)
				{
					hashList = cacheManager.LoadFileObjects(location);
					if (hashList != null)
					{
						this.AddProcedureParameters(catalogName, schemaName, procedureName, hashList, hashList2);
						return hashList2.ToArray(typeof(SpParameterInfo));
					}
				}
			}
			int num = this.GetEnabledScriptTypes();
			// A null name walks every .mirorel file and skips the ones marked IsHidden. A file
			// whose definition does not load is still read, under an empty name unless it is built
			// in.
			if (procedureName == null)
			{
				using (ItemEnumerator2<DataRow2> enumerator = cacheManager.ListAllObjects().GetItemEnumerator())
				{
					while (enumerator.MoveNext())
					{
						string prop = enumerator.Current.GetProp("mirorel:filename");
						if (StringUtil2.EndsWith(prop, ".mirorel", true))
						{
							SchemaLocation location2 = cacheManager.ResolveFile(prop, num);
							if (location2 != null)
							{
								CommandResult executableDef = cacheManager.CreateFileLoader(location2).Root.GetInfo();
								string text = (executableDef != null) ? executableDef.Name : "";
								if (MetadataCacheManager.EngineFlag == location2.SourceKind)
								{
									text = text.Replace(" ", "");
								}
								else
								{
									text = this.GetNameFromFile(prop);
								}
								if (executableDef == null || !this.IsHidden(executableDef))
								{
									hashList = cacheManager.LoadFileObjects(location2);
									// The schema list is fetched again for each file, and
									// parameters are repeated for every catalog/schema pair it
									// returns.
									SchemaInfo[] array = this.GetSchemaList(catalogName, schemaName);
									if (hashList != null)
									{
										foreach (SchemaInfo schemaInfo in array)
										{
											string catalogName2 = schemaInfo.GetCatalogName();
											string schemaName2 = schemaInfo.GetSchemaName();
											this.AddProcedureParameters(catalogName2, schemaName2, text, hashList, hashList2);
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				TextBuilder builder2 = new TextBuilder();
				builder2.Append(procedureName).Append(".").Append("mirorel");
				SchemaLocation location3 = cacheManager.ResolveFile(builder2.ToString(), num);
				if (location3 != null)
				{
					hashList = cacheManager.LoadFileObjects(location3);
					if (hashList != null)
					{
						this.AddProcedureParameters(catalogName, schemaName, procedureName, hashList, hashList2);
						return hashList2.ToArray();
					}
				}
			}
			SpParameterInfo[] array2 = null;
			if (this.innerDataAccess != null)
			{
				array2 = this.innerDataAccess.GetProcedureParameters(catalogName, schemaName, procedureName);
			}
			// The inner parameters are appended without a duplicate check, unlike the key check
			// used for columns and tables.
			if (hashList2 != null && hashList2.Size() > 0)
			{
				if (array2 != null && array2.Length != 0)
				{
					foreach (SpParameterInfo value in array2)
					{
						hashList2.Add(value);
					}
				}
				return hashList2.ToArray(typeof(SpParameterInfo));
			}
			if (array2 != null)
			{
				return array2;
			}
			return new SpParameterInfo[0];
		}

		/// <summary>
		/// Runs a statement against its script when one resolves, and otherwise hands it to the
		/// inner data access. It returns null when neither applies.
		/// </summary>
		public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection coll, int resultsetType)
		{
			SQLQuery sQLQuery = statement.GetQuery();
			SqlParser parser = sQLQuery.GetQuery();
			// Variables are replaced in the parsed query unless the result-set type has the option
			// tested by HasOption2, or the AllowUserVariables option is on.
			if (!FlagHelpers.HasOption2(resultsetType) && !this.connection.GetBoolOption("AllowUserVariables", false))
			{
				QueryRewriter.ResolveVariables(parser, coll, this.connection.GetTimeFormats());
			}
			DataRow2 info = this.GetScriptInfo(sQLQuery);
			if (info != null)
			{
				// Throws before anything runs if the script only allows get and the statement
				// writes.
				this.CheckUpdatable(parser, info);
				string prop = info.GetProp("info:scripttype");
				bool flag = true;
				// An .rsd script with no methods is not run as a script. Its set: properties are
				// copied into the query settings, and the query then falls through to the inner
				// data access.
				if (StringUtil2.EqualsIgnoreCase("rsd", prop) && StringUtil2.IsNullOrEmpty(info.GetProp("mirorel:methods")))
				{
					try
					{
						TypedHashtable<string, object> settings = sQLQuery.GetSettings();
						foreach (string text in info.IterProps("set:*"))
						{
							string key = text;
							// The prefix up to the first colon is removed, for example
							// "set:Timeout" becomes the key "Timeout". A property that occurs more
							// than once is stored as a string array of all its values.
							int num = text.IndexOf(":");
							if (num != -1)
							{
								key = StringHelper.Substring(text, num + 1);
							}
							int num2 = info.GetPropCount(text);
							object value;
							if (num2 > 1)
							{
								string[] array = new string[num2];
								for (int j = 0; j < num2; j++)
								{
									array[j] = info.GetProp(text, j);
								}
								value = array;
							}
							else
							{
								value = info.GetProp(text);
							}
							settings.Put(key, value);
						}
					}
					catch (Exception)
					{
					}
					flag = false;
				}
				if (flag)
				{
					SynchronizedHashtable conditionProcessor;
					// Chooses how the WHERE conditions and arguments are passed to the script. A
					// query that can be pushed down whole, with no client-side parts, gets an
					// empty table. Procedure calls build their parameters from the statement.
					// Everything else goes through ArgumentBuilder.
					if (QueryRewriter.CanPushDown(this.connection, sQLQuery) && !QueryRewriter.HasClientSideParts(sQLQuery, this.connection))
					{
						conditionProcessor = new SynchronizedHashtable();
					}
					else if (sQLQuery.GetCommandType() == 4 || parser.IsStoredProcedure())
					{
						// Engine parameters exist only when the statement is a CachingStatement;
						// otherwise null is passed on.
						ProcedureParameterCollection parameters = null;
						if (statement is CachingStatement)
						{
							parameters = ((CachingStatement)statement).GetEngineStatement();
						}
						conditionProcessor = this.BuildProcedureParameters(sQLQuery, coll, parameters);
					}
					else
					{
						ArgumentBuilder ras;
						// ArgumentBuilder is forced to the server side only when the
						// RequiresInputArgs option is off.
						if (this.connection.GetBoolOptionFor(DbOptions.RequiresInputArgs, false))
						{
							ras = new ArgumentBuilder(this.connection);
						}
						else
						{
							ras = new ArgumentBuilder(this.connection);
							ras.SetForceServerSide(true);
						}
						conditionProcessor = ras.Process(sQLQuery, coll);
					}
					// The script file name stored by GetScriptInfo, for example "Orders.rsd",
					// tells the base class which script to run.
					return base.ExecuteStatement(statement, sQLQuery, coll, resultsetType, info.GetProp("info:scriptname"), conditionProcessor);
				}
			}
			if (this.innerDataAccess != null)
			{
				return this.innerDataAccess.ExecuteQuery(statement, coll, resultsetType);
			}
			return null;
		}

		public override void TestConnection()
		{
			if (this.innerDataAccess != null)
			{
				this.innerDataAccess.TestConnection();
			}
		}

		public override void Connect()
		{
			if (this.innerDataAccess != null)
			{
				this.innerDataAccess.Connect();
			}
		}

		public override void Disconnect()
		{
			if (this.innerDataAccess != null)
			{
				this.innerDataAccess.Disconnect();
			}
		}

		/// <summary>
		/// Scripts marked other:ispseudotable report a ResultInfo.None evaluation. All other
		/// queries are judged by the connection's own query evaluation.
		/// </summary>
		public IQueryEvaluationResult CanExecute(SQLQuery sql_query)
		{
			DataRow2 info = this.GetScriptInfo(sql_query);
			if (info != null && StringUtil2.ToBoolean(info.GetProp("other:ispseudotable"), false))
			{
				return new QueryEvaluationResult2(EvdeFen.Sql.ResultInfo.None);
			}
			return this.connection.GetQueryEvaluation().CanExecute(sql_query);
		}

		/// <summary>
		/// Inserts, updates and deletes always get the same ResultInfo.None result, whatever the
		/// statement.
		/// </summary>
		public IQueryEvaluationResult CanExecuteCUD(SQLQuery sql_query)
		{
			return new QueryEvaluationResult2(EvdeFen.Sql.ResultInfo.None);
		}

		/// <summary>
		/// These relational calls work only when the inner data access implements
		/// IRelationalDataAccess. Otherwise the result methods return null and ChangeCatalog does
		/// nothing.
		/// </summary>
		public IResultSet GetRelationalCatalogs(string mode)
		{
			if (this.innerDataAccess as IRelationalDataAccess != null)
			{
				return ((IRelationalDataAccess)this.innerDataAccess).GetRelationalCatalogs(mode);
			}
			return null;
		}

		public IResultSet GetRelationalUsers(string mode)
		{
			if (this.innerDataAccess as IRelationalDataAccess != null)
			{
				return ((IRelationalDataAccess)this.innerDataAccess).GetRelationalUsers(mode);
			}
			return null;
		}

		public void ChangeCatalog(string catalog)
		{
			if (this.innerDataAccess as IRelationalDataAccess != null)
			{
				((IRelationalDataAccess)this.innerDataAccess).ChangeCatalog(catalog);
			}
		}

		/// <summary>
		/// Hook for subclasses to map a parsed table to a script name. Returning null, as here,
		/// makes GetScriptInfo use the table name from the statement.
		/// </summary>
		protected virtual string ResolveTableName(SqlTable tbl)
		{
			return null;
		}

		private DataRow2 GetScriptInfo(SQLQuery query)
		{
			DataRow2 info = null;
			TypedHashtable<string, object> settings = query.GetSettings();
			if (settings != null && settings.ContainsKey("@scriptinfo"))
			{
				info = (DataRow2)settings.Get("@scriptinfo");
			}
			else
			{
				SqlParser parser = query.GetQuery();
				int commandType = query.GetCommandType();
				string text = null;
				if (parser.GetStatement() != null)
				{
					text = this.ResolveTableName(parser.GetStatement().GetTable());
				}
				string obj = (text == null) ? DataAccessBase.GetStatementTableName(parser, commandType) : text;
				// Only command type 1 that is not a procedure call maps to a .rsd file. Everything
				// else maps to .mirorel, for example "Accounts" becomes "Accounts.mirorel".
				bool flag = commandType == 1 && !parser.IsStoredProcedure();
				string text2 = obj + "." + (flag ? "rsd" : "mirorel");
				MetadataCacheManager cacheManager = this.GetQueryExecutor();
				SchemaLocation location = cacheManager.ResolveFile(text2, this.GetEnabledScriptTypes());
				if (location != null)
				{
					// Only .rsd scripts are loaded and parsed, so CheckUpdatable and ExecuteQuery
					// can read their methods and set: values.
					if (flag)
					{
						ScriptRunner runner = cacheManager.CreateFileLoader(location);
						if (runner != null)
						{
							info = MetadataConnection.CreateScriptInfo(runner);
						}
					}
					else
					{
						// For .mirorel files no script is parsed; an empty row only carries the name
						// and type set below.
						info = SessionFactory.CreateSession();
					}
				}
				if (info != null)
				{
					info.SetProp("info:scriptname", text2);
					info.SetProp("info:scripttype", flag ? "rsd" : "mirorel");
					if (settings == null)
					{
						settings = new TypedHashtable<string, object>();
						query.SetSettings(settings);
					}
					settings.Put("@scriptinfo", info);
				}
			}
			return info;
		}

		/// <summary>
		/// Only the exact method list "get", compared case-insensitively, blocks writes. A list
		/// such as "get,post" allows them.
		/// </summary>
		private void CheckUpdatable(SqlParser parser, DataRow2 info)
		{
			if (info != null)
			{
				string prop = info.GetProp("mirorel:methods");
				if (StringUtil2.EqualsIgnoreCase("get", prop) && (parser.GetInsert() != null || parser.GetUpsert() != null || parser.GetUpdate() != null || parser.GetDelete() != null))
				{
					throw ErrorFactory2.Create("ExecutionException", "Views cannot be updated.", Array.Empty<object>());
				}
			}
		}

		/// <summary>
		/// Turns the rows of one .rsd file into ColumnInfo entries appended to cols. OUTPUT and
		/// DATA rows become columns and INPUT rows become pseudo-columns. A SUMMARY row sets the
		/// version that picks the type-resolution method, and any other row type is ignored.
		/// Ordinals count only the columns actually added, starting at 0.
		/// </summary>
		private void AddColumns(string catalogName, string schemaName, string objName, ItemList<DataRow2> specs, ItemList<ColumnInfo> cols)
		{
			int num = 0;
			int num2 = -1;
			bool normalize = this.connection.GetBoolOption("Normalizeschema", false);
			DataTypeDescriptor typeDescriptor = this.connection.GetDataTypeDescriptor();
			for (int i = 0; i < specs.Size(); i++)
			{
				string text = "false";
				DataRow2 dataProps = specs.Get(i);
				bool flag = false;
				string value = dataProps.GetProp("info:type").ToUpper();
				if (value.Equals("SUMMARY"))
				{
					// The version is read from the first row of the file. It stays -1 until a
					// SUMMARY row is met, so rows before it use BuildResultType.
					num2 = StringUtil2.ToInt32(specs.Get(0).GetProp("other:version"), -1);
				}
				else
				{
					if (!value.Equals("OUTPUT") && !value.Equals("DATA"))
					{
						if (!value.Equals("INPUT"))
						{
							continue;
						}
						flag = true;
					}
					string text2 = dataProps.GetProp("info:name");
					// The rows@next entry is skipped. A trailing '#' marks an array column and is
					// removed from the name, for example "Tags#" becomes column "Tags" with
					// IsArray "true".
					if (!StringHelper.EqualsIgnoreCase(text2, "rows@next"))
					{
						if (text2.EndsWith("#"))
						{
							text2 = StringHelper.Substring(text2, 0, text2.Length - 1);
							text = "true";
						}
						string text3 = dataProps.GetProp("info:datatype");
						if (StringUtil2.IsNullOrEmpty(text3))
						{
							text3 = "string";
						}
						string prop = dataProps.GetProp("info:references");
						bool flag2 = !StringUtil2.IsNullOrEmpty(prop);
						bool flag3 = StringUtil2.ToBoolean(dataProps.GetProp("info:iskey"), false);
						bool isReadOnly = StringUtil2.ToBoolean(dataProps.GetProp("info:isreadonly"), false);
						// Nullability defaults to the opposite of the key flag, so a key column
						// with no info:isnullable is reported as not nullable.
						bool flag4 = StringUtil2.ToBoolean(dataProps.GetProp("info:isnullable"), !flag3);
						string text4 = dataProps.GetProp("info:description");
						if (text4 == null || text4.Length <= 0)
						{
							text4 = text2;
						}
						string string_ = this.FilterIgnoredTypes(text3);
						string prop2 = dataProps.GetProp("info:columnsize");
						// A longvarchar column always uses defaultLongVarCharSize. Otherwise
						// info:columnsize is parsed, and a missing or non-numeric size gives -1.
						int length = StringUtil2.EqualsIgnoreCase("longvarchar", text3) ? this.defaultLongVarCharSize : ((prop2 == null) ? -1 : StringUtil2.ToInt32(prop2, -1));
						ResultDataType resultType;
						int num3;
						int num4;
						int num5;
						int num6;
						string str;
						// A null result from FilterIgnoredTypes still sizes the column from its
						// declared type. The column is then reported under the code assigned here,
						// with the name "string" and precision and scale 0.
						if (string_ == null)
						{
							num3 = SqlMetadataHelpers.TypeNameToCode(text3);
							try
							{
								// Scripts whose summary version is 20 or higher use GetResultType,
								// and older ones use BuildResultType. Either failure is rethrown
								// as a ProviderException.
								if (num2 >= 20)
								{
									resultType = typeDescriptor.GetResultType(num3, length, dataProps.GetProp("info:precision"), dataProps.GetProp("info:scale"), flag3 || flag2);
								}
								else
								{
									resultType = typeDescriptor.BuildResultType(num3, length, dataProps.GetProp("info:precision"), dataProps.GetProp("info:scale"), flag3 || flag2);
								}
							}
							catch (Exception ex)
							{
								throw new ProviderException("DataTypeDescriptor", StringUtil2.GetExceptionMessage(ex), ex);
							}
							num4 = resultType.ColumnSize;
							num5 = 0;
							num6 = 0;
							string_ = "string";
							num3 = 16;
						}
						else
						{
							num3 = SqlMetadataHelpers.TypeNameToCode(string_);
							try
							{
								if (num2 >= 20)
								{
									resultType = typeDescriptor.GetResultType(num3, length, dataProps.GetProp("info:precision"), dataProps.GetProp("info:scale"), flag3 || flag2);
								}
								else
								{
									resultType = typeDescriptor.BuildResultType(num3, length, dataProps.GetProp("info:precision"), dataProps.GetProp("info:scale"), flag3 || flag2);
								}
							}
							catch (Exception ex2)
							{
								throw new ProviderException("DataTypeDescriptor", StringUtil2.GetExceptionMessage(ex2), ex2);
							}
							num4 = resultType.ColumnSize;
							num5 = resultType.Precision;
							num6 = resultType.Scale;
						}
						// With Normalizeschema on, a row whose info:normalized is set and parses
						// as false is skipped. This check comes after type resolution, so a type
						// error still throws for a row that would be skipped.
						if (normalize)
						{
							string normalized = dataProps.GetProp("info:normalized");
							if (!StringUtil2.IsNullOrEmpty(normalized) && !StringUtil2.ToBoolean(normalized, true))
							{
								continue;
							}
						}
						if (this.connection.IsUpperCaseMetadata())
						{
							text2 = text2.ToUpper();
						}
						ItemList<string> hashList = new ItemList<string>();
						DataAccessBase.SetKeyValue(hashList, "IsArray", text);
						DataAccessBase.SetKeyValue(hashList, "info:type", value);
						if (flag)
						{
							DataAccessBase.SetKeyValue(hashList, "IsPseudoColumn", "true");
						}
						string prop3 = dataProps.GetProp("info:other");
						if (prop3 != null)
						{
							DataAccessBase.SetKeyValue(hashList, "other", prop3);
						}
						string prop4 = dataProps.GetProp("info:alias");
						if (prop4 != null)
						{
							DataAccessBase.SetKeyValue(hashList, "alias", prop4);
						}
						str = dataProps.GetProp("info:required");
						if (str != null)
						{
							DataAccessBase.SetKeyValue(hashList, "required", str);
						}
						// Every info: property outside the ten standard names goes into the extra
						// key/value list, for example info:precision or info:alias. A property
						// with several values is joined with commas.
						MetadataConnection.InitStandardInfoProperties();
						string[] array = dataProps.IterProps("info:*");
						for (int j = 0; j < array.Length; j++)
						{
							if (!MetadataConnection.IsStandardInfoProperty(array[j]))
							{
								int propCount = dataProps.GetPropCount(array[j]);
								string prop5;
								if (propCount > 1)
								{
									TextBuilder builder = new TextBuilder();
									for (int k = 0; k < propCount; k++)
									{
										if (builder.Length() > 0)
										{
											builder.Append(",");
										}
										builder.Append(dataProps.GetProp(array[j], k));
									}
									prop5 = builder.ToString();
								}
								else
								{
									prop5 = dataProps.GetProp(array[j]);
								}
								DataAccessBase.SetKeyValue(hashList, array[j], prop5);
							}
						}
						string[] array2 = dataProps.IterProps("other:*");
						for (int l = 0; l < array2.Length; l++)
						{
							DataAccessBase.SetKeyValue(hashList, array2[l], dataProps.GetProp(array2[l]));
						}
						// Empty catalog or schema names fall back to the connection's names.
						// Because the parameters are reassigned, the fallback also holds for all
						// later rows.
						if (StringUtil2.IsNullOrEmpty(catalogName))
						{
							catalogName = this.connection.GetCatalogName();
						}
						if (StringUtil2.IsNullOrEmpty(schemaName))
						{
							schemaName = this.connection.GetSchemaName();
						}
						int num7 = SqlMetadataHelpers.GetBinaryTypeCode(string_);
						// A column is passed as auto-increment only when it is both a key and
						// read-only.
						bool flag5 = flag3 && isReadOnly;
						cols.Add(new ColumnInfo(num++, catalogName, schemaName, objName, text2, num3, num7, num4, num5, num6, false, flag5, false, flag4, isReadOnly, flag3, false, text4, prop, hashList));
					}
				}
			}
		}

		private string GetNameFromFile(string fn)
		{
			return Path.GetFileNameWithoutExtension(fn);
		}

		/// <summary>
		/// Returns the value of an IsHidden attribute, matched case-insensitively, and false when
		/// there is none or it does not parse as true.
		/// </summary>
		private bool IsHidden(CommandResult exec_spec)
		{
			bool result = false;
			if (exec_spec.OtherAttributes != null && exec_spec.OtherAttributes.GetCount() > 0)
			{
				ItemEnumerator enumerator = exec_spec.OtherAttributes.GetKeyReader();
				while (enumerator.HasMoreElements())
				{
					string key = (string)enumerator.NextElement();
					string b = (string)exec_spec.OtherAttributes.GetValue(key);
					if (StringUtil2.EqualsIgnoreCase("IsHidden", key))
					{
						result = StringUtil2.ToBoolean(b, false);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Appends one SpParameterInfo per parameter row. A summary row renames the procedure to
		/// its info:title with spaces removed, and that name applies to the rows after it. Rows
		/// named "*" are skipped, and positions count only the parameters added.
		/// </summary>
		private void AddProcedureParameters(string catalogName, string schemaName, string objectName, ItemList<DataRow2> specs, ItemList<SpParameterInfo> parameters)
		{
			string tableName = objectName;
			int num = 0;
			using (ItemEnumerator2<DataRow2> enumerator = specs.GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DataRow2 dataProps = enumerator.Current;
					string prop = dataProps.GetProp("info:type");
					if (prop != null && StringHelper.EqualsIgnoreCase(prop, "summary"))
					{
						tableName = StringUtil2.Replace(dataProps.GetProp("info:title"), " ", "");
					}
					else
					{
						string prop2 = dataProps.GetProp("info:name");
						string text = dataProps.GetProp("info:datatype");
						string text2 = dataProps.GetProp("info:description");
						string text3 = "false";
						bool nullable = StringUtil2.ToBoolean(dataProps.GetProp("info:isnullable"), true);
						bool required = StringUtil2.ToBoolean(dataProps.GetProp("info:required"), false);
						if (!prop2.Equals("*"))
						{
							if (prop2.EndsWith("#"))
							{
								prop2 = StringHelper.Substring(prop2, 0, prop2.Length - 1);
								text3 = "true";
							}
							string text4 = dataProps.GetProp("info:columnsize");
							// A missing or empty info:columnsize is reported as "2000".
							if (text4 == null || text4.Length <= 0)
							{
								text4 = "2000";
							}
							// Input rows become "IN". Every other row uses other:paramType when it
							// is set and "RESULT_COLUMN" otherwise.
							string text5 = (prop == null) ? null : prop.ToUpper();
							if (StringHelper.EqualsIgnoreCase(text5, "input"))
							{
								text5 = "IN";
							}
							else
							{
								string prop3 = dataProps.GetProp("other:paramType");
								text5 = (StringUtil2.IsNullOrEmpty(prop3) ? "RESULT_COLUMN" : prop3);
							}
							ItemList<string> hashList = new ItemList<string>();
							DataAccessBase.SetKeyValue(hashList, "IsArray", text3);
							string prop4 = dataProps.GetProp("info:streaminput");
							if (!StringUtil2.IsNullOrEmpty(prop4))
							{
								DataAccessBase.SetKeyValue(hashList, "StreamInput", prop4);
							}
							string prop5 = dataProps.GetProp("info:streamoutput");
							if (!StringUtil2.IsNullOrEmpty(prop5))
							{
								DataAccessBase.SetKeyValue(hashList, "StreamOutput", prop5);
							}
							if (StringUtil2.EqualsIgnoreCase("output", prop))
							{
								DataAccessBase.SetKeyValue(hashList, "IsResultOutput", "true");
							}
							// Allowed values are read from the indexed names info:value#1 up to
							// the count of info:value and joined with commas. For example, three
							// values give "a,b,c".
							int propCount = dataProps.GetPropCount("info:value");
							if (propCount > 0)
							{
								TextBuilder builder = new TextBuilder();
								builder.SetLength(0);
								for (int i = 1; i <= propCount; i++)
								{
									if (i > 1)
									{
										builder.Append(",");
									}
									builder.Append(dataProps.GetProp("info:value#" + i));
								}
								DataAccessBase.SetKeyValue(hashList, "values", builder.ToString());
							}
							string prop6 = dataProps.GetProp("info:default");
							if (prop6 != null)
							{
								DataAccessBase.SetKeyValue(hashList, "default", prop6);
							}
							string[] array = dataProps.IterProps("other:*");
							for (int j = 0; j < array.Length; j++)
							{
								DataAccessBase.SetKeyValue(hashList, array[j], dataProps.GetProp(array[j]));
							}
							// The connection's catalog replaces the given one when it is empty or
							// the connection does not support several catalogs; the schema follows
							// the same rule. The reassignment also applies to later rows.
							if (StringUtil2.IsNullOrEmpty(catalogName) || !this.connection.GetBoolOptionFor(DbOptions.SupportsMultipleCatalogs, false))
							{
								catalogName = this.connection.GetCatalogName();
							}
							if (StringUtil2.IsNullOrEmpty(schemaName) || !this.connection.GetBoolOptionFor(DbOptions.SupportsMultipleSchemas, false))
							{
								schemaName = this.connection.GetSchemaName();
							}
							parameters.Add(SqlMetadataHelpers.CreateProcedureParameter(catalogName, schemaName, tableName, prop2, text5, nullable, required, text, text4, null, text2, num++, hashList));
						}
					}
				}
			}
		}

		/// <summary>
		/// Lists tables and views from .rsd files, one entry per matching catalog/schema pair, then
		/// appends inner tables whose key is not already taken. Every script table goes into the
		/// key map, even ones left out by the name or type filter. Inner tables with such a key are
		/// therefore dropped too.
		/// </summary>
		private TableInfo[] GetScriptTables(string catalogName, string schemaName, string tableName, string[] tableTypes)
		{
			MetadataCacheManager cacheManager = this.GetQueryExecutor();
			ItemList<DataRow2> hashList = cacheManager.ListAllObjects();
			SchemaInfo[] array = null;
			TypedHashtable<string, TableInfo> hashMap = new TypedHashtable<string, TableInfo>();
			TableInfoCollection tables = new TableInfoCollection();
			int num = this.GetEnabledScriptTypes();
			using (ItemEnumerator2<DataRow2> enumerator = hashList.GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					string prop = enumerator.Current.GetProp("mirorel:filename");
					if (StringUtil2.EndsWith(prop, ".rsd", true))
					{
						SchemaLocation location = cacheManager.ResolveFile(prop, num);
						if (location != null)
						{
							CommandResult executableDef = cacheManager.CreateFileLoader(location).Root.GetInfo();
							if (executableDef != null)
							{
								string obj;
								if (MetadataCacheManager.EngineFlag == location.SourceKind)
								{
									obj = executableDef.Name.Replace(" ", "");
								}
								else
								{
									obj = this.GetNameFromFile(prop);
								}
								bool hidden = false;
								ItemList<string> extraProperties = new ItemList<string>();
								string specificCatalogName = null;
								string specificSchemaName = null;
								string extraType = null;
								if (executableDef.OtherAttributes != null && executableDef.OtherAttributes.GetCount() > 0)
								{
									// Files with an isinternal attribute never appear, whatever
									// its value.
									if (executableDef.OtherAttributes.ContainsKey("isinternal"))
									{
										continue;
									}
									ItemEnumerator enumerator2 = executableDef.OtherAttributes.GetKeyReader();
									while (enumerator2.HasMoreElements())
									{
										string text = (string)enumerator2.NextElement();
										string text2 = (string)executableDef.OtherAttributes.GetValue(text);
										// IsHidden, catalog, schema and tabletype are read here.
										// Any other attribute is kept as an extra property named
										// "other:" plus its key.
										if (StringUtil2.EqualsIgnoreCase("IsHidden", text))
										{
											hidden = StringUtil2.ToBoolean(text2, false);
										}
										else if (StringUtil2.EqualsIgnoreCase("catalog", text))
										{
											specificCatalogName = text2;
										}
										else if (StringUtil2.EqualsIgnoreCase("schema", text))
										{
											specificSchemaName = text2;
										}
										else if (StringUtil2.EqualsIgnoreCase("tabletype", text))
										{
											extraType = text2;
										}
										else
										{
											DataAccessBase.SetKeyValue(extraProperties, "other:" + text, text2);
										}
									}
								}
								// Only file-based scripts report their path as the Location
								// property.
								if (location.SourceKind == MetadataCacheManager.CacheFlag)
								{
									DataAccessBase.SetKeyValue(extraProperties, "Location", location.FilePath);
								}
								// Without a tabletype attribute the type comes from the method
								// list. GetTableType throws for an invalid list, and that ends the
								// whole listing.
								if (StringUtil2.IsNullOrEmpty(extraType))
								{
									extraType = MetadataConnection.GetTableType(executableDef.Methods);
								}
								bool flag = true;
								if (tableTypes != null)
								{
									flag = StringUtil2.Contains(tableTypes, extraType);
								}
								if (tableName != null && !StringUtil2.EqualsIgnoreCase(tableName, obj))
								{
									flag = false;
								}
								string description = StringUtil2.IsNullOrEmpty(executableDef.Properties) ? null : executableDef.Properties;
								string description2 = StringUtil2.IsNullOrEmpty(executableDef.Description) ? "" : executableDef.Description;
								if (array == null)
								{
									array = this.GetSchemaList(catalogName, schemaName);
								}
								foreach (SchemaInfo schemaInfo in array)
								{
									string catalogName2 = schemaInfo.GetCatalogName();
									string schemaName2 = schemaInfo.GetSchemaName();
									// A file bound to a catalog or schema appears only under that
									// one. An unbound file appears under every schema
									// GetSchemaList returns.
									if ((StringUtil2.IsNullOrEmpty(specificCatalogName) || StringUtil2.EqualsIgnoreCase(specificCatalogName, catalogName2)) && (StringUtil2.IsNullOrEmpty(specificSchemaName) || StringUtil2.EqualsIgnoreCase(specificSchemaName, schemaName2)))
									{
										string text3 = extraType;
										TableInfo tableInfo = new TableInfo(catalogName2, schemaName2, obj, text3, description, description2, hidden, extraProperties);
										hashMap.Put(MetadataConnection.GetTableKey(tableInfo), tableInfo);
										if (flag)
										{
											tables.Add(tableInfo);
										}
									}
								}
							}
						}
					}
				}
			}
			// Prepare runs on the script tables only; the inner tables are added afterwards.
			tables.Prepare();
			ItemList<TableInfo> hashList4 = tables.GetList();
			if (this.innerDataAccess != null)
			{
				TableInfo[] innerTables = this.innerDataAccess.GetTables(catalogName, schemaName, tableName, tableTypes);
				if (innerTables != null)
				{
					foreach (TableInfo tableInfo2 in innerTables)
					{
						if (!hashMap.ContainsKey(MetadataConnection.GetTableKey(tableInfo2)))
						{
							hashList4.Add(tableInfo2);
							hashMap.Put(MetadataConnection.GetTableKey(tableInfo2), tableInfo2);
						}
					}
				}
			}
			return hashList4.ToArray(typeof(TableInfo));
		}

		/// <summary>
		/// Builds a lower-cased dotted key and skips empty parts. For example, catalog "Cat", no
		/// schema, table "Orders" and column "Id" give "cat.orders.id".
		/// </summary>
		private static string GetColumnKey(ColumnInfo col)
		{
			TextBuilder builder = new TextBuilder();
			if (!StringUtil2.IsNullOrEmpty(col.GetCatalogName()))
			{
				builder.Append(col.GetCatalogName() + ".");
			}
			if (!StringUtil2.IsNullOrEmpty(col.GetSchemaName()))
			{
				builder.Append(col.GetSchemaName() + ".");
			}
			if (!StringUtil2.IsNullOrEmpty(col.GetTableName()))
			{
				builder.Append(col.GetTableName() + ".");
			}
			if (!StringUtil2.IsNullOrEmpty(col.GetColumnName()))
			{
				builder.Append(col.GetColumnName());
			}
			return builder.ToString().ToLower();
		}

		/// <summary>
		/// Same key shape as GetColumnKey, but the InternalTableName extra value is used in place
		/// of the table name when it is set.
		/// </summary>
		private static string GetTableKey(TableInfo tbl)
		{
			TextBuilder builder = new TextBuilder();
			if (!StringUtil2.IsNullOrEmpty(tbl.GetCatalogName()))
			{
				builder.Append(tbl.GetCatalogName() + ".");
			}
			if (!StringUtil2.IsNullOrEmpty(tbl.GetSchemaName()))
			{
				builder.Append(tbl.GetSchemaName() + ".");
			}
			string text = tbl.GetExtraInfo("InternalTableName");
			if (text == null)
			{
				text = tbl.GetTableName();
			}
			builder.Append(text);
			return builder.ToString().ToLower();
		}

		/// <summary>
		/// Derives the table type from the method list. An empty list gives "TABLE". A single
		/// method must be GET and gives "VIEW"; any other single method throws. In a list, GET must
		/// appear or it throws. Then POST, MERGE or DELETE gives "TABLE", and without them the type
		/// is "VIEW". For example, "GET,GETDELETED" gives VIEW and "GET,POST" gives TABLE.
		/// </summary>
		private static string GetTableType(string methods)
		{
			if (StringUtil2.IsNullOrEmpty(methods))
			{
				return "TABLE";
			}
			if (methods.IndexOf(",") == -1)
			{
				if (StringHelper.EqualsIgnoreCase(methods, "GET"))
				{
					return "VIEW";
				}
				throw ErrorFactory2.Create("ConnectionException", "Invalid method {0} found in the script.", new object[]
				{
					methods
				});
			}
			else
			{
				bool flag = false;
				bool flag2 = false;
				bool flag3 = false;
				bool flag4 = false;
				foreach (string a in StringUtil2.Split(methods, true, ", "))
				{
					if (StringHelper.EqualsIgnoreCase(a, "GET"))
					{
						flag = true;
					}
					else if (!StringHelper.EqualsIgnoreCase(a, "GETDELETED"))
					{
						if (StringHelper.EqualsIgnoreCase(a, "POST"))
						{
							flag2 = true;
						}
						else if (StringHelper.EqualsIgnoreCase(a, "MERGE"))
						{
							flag3 = true;
						}
						else if (StringHelper.EqualsIgnoreCase(a, "DELETE"))
						{
							flag4 = true;
						}
					}
				}
				if (!flag)
				{
					throw ErrorFactory2.Create("ConnectionException", "Invalid method {0} found in the script.", new object[]
					{
						methods
					});
				}
				if (!(flag2 || flag3 || flag4))
				{
					return "VIEW";
				}
				return "TABLE";
			}
		}

		/// <summary>
		/// Converts the EnabledScriptTypes property into a bit mask. An empty property enables all
		/// three kinds. Otherwise FILE, BUILDIN and CUSTOMIZED are matched case-insensitively, for
		/// example "file,buildin" gives CacheFlag|EngineFlag. A list with none of these names gives
		/// 0.
		/// </summary>
		private int GetEnabledScriptTypes()
		{
			string connectionProperty = this.connection.GetConnectionProperty("EnabledScriptTypes");
			int num;
			if (StringUtil2.IsNullOrEmpty(connectionProperty))
			{
				num = (MetadataCacheManager.CacheFlag | MetadataCacheManager.EngineFlag | MetadataCacheManager.ServerFlag);
			}
			else
			{
				string[] array = StringUtil2.Split(connectionProperty, ",");
				num = 0;
				if (StringUtil2.IndexOfIgnoreCase(array, "FILE") > -1)
				{
					num |= MetadataCacheManager.CacheFlag;
				}
				if (StringUtil2.IndexOfIgnoreCase(array, "BUILDIN") > -1)
				{
					num |= MetadataCacheManager.EngineFlag;
				}
				if (StringUtil2.IndexOfIgnoreCase(array, "CUSTOMIZED") > -1)
				{
					num |= MetadataCacheManager.ServerFlag;
				}
			}
			return num;
		}

		private static bool IsStandardInfoProperty(string propName)
		{
			for (int i = 0; i < MetadataConnection.standardInfoProperties.Length; i++)
			{
				if (StringUtil2.EqualsIgnoreCase(MetadataConnection.standardInfoProperties[i], propName))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Fills the shared static array on its first call only. AddColumns calls it before each
		/// use of IsStandardInfoProperty, which reads the array without a null check.
		/// </summary>
		private static void InitStandardInfoProperties()
		{
			if (MetadataConnection.standardInfoProperties == null)
			{
				MetadataConnection.standardInfoProperties = new string[10];
				MetadataConnection.standardInfoProperties[0] = "info:type";
				MetadataConnection.standardInfoProperties[1] = "info:name";
				MetadataConnection.standardInfoProperties[2] = "info:datatype";
				MetadataConnection.standardInfoProperties[3] = "info:iskey";
				MetadataConnection.standardInfoProperties[4] = "info:isreadonly";
				MetadataConnection.standardInfoProperties[5] = "info:isnullable";
				MetadataConnection.standardInfoProperties[6] = "info:description";
				MetadataConnection.standardInfoProperties[7] = "info:columnsize";
				MetadataConnection.standardInfoProperties[8] = "info:scale";
				MetadataConnection.standardInfoProperties[9] = "info:references";
			}
		}

		/// <summary>
		/// Copies the script definition into a property row: operation name, methods, properties
		/// and description as mirorel: properties, and other attributes under "other:". It also
		/// reads each set element directly inside a top-level script block. When a set has a
		/// non-empty attr and a value, it becomes "set:" plus attr. ExecuteQuery later copies these
		/// set: entries into the query settings.
		/// </summary>
		private static DataRow2 CreateScriptInfo(ScriptRunner runner)
		{
			DataRow2 info = SessionFactory.CreateSession();
			CommandResult executableDef = runner.Root.GetInfo();
			if (executableDef != null)
			{
				info.SetProp("mirorel:opname", executableDef.OperationName);
				info.SetProp("mirorel:methods", executableDef.Methods);
				info.SetProp("mirorel:properties", executableDef.Properties);
				info.SetProp("mirorel:description", executableDef.Description);
				if (executableDef.OtherAttributes != null && executableDef.OtherAttributes.GetCount() > 0)
				{
					ItemEnumerator enumerator = executableDef.OtherAttributes.GetKeyReader();
					while (enumerator.HasMoreElements())
					{
						string text = (string)enumerator.NextElement();
						info.SetProp("other:" + text, (string)executableDef.OtherAttributes.GetValue(text));
					}
				}
			}
			if (runner.ScriptRootNode != null)
			{
				for (int i = 0; i < runner.ScriptRootNode.GetChildCount(); i++)
				{
					ElementNode node = runner.ScriptRootNode.GetChild(i);
					if (node != null && node.Tag is ScriptBlock)
					{
						for (int j = 0; j < node.GetChildCount(); j++)
						{
							ElementNode child = node.GetChild(j);
							if (child != null && child.Tag is SetNode)
							{
								string text2 = null;
								string text3 = null;
								foreach (object obj in child.Attributes)
								{
									if (obj is ConfigAttribute)
									{
										ConfigAttribute attribute = (ConfigAttribute)obj;
										if (StringUtil2.EqualsIgnoreCase("attr", attribute.GetName()))
										{
											text2 = attribute.GetValue();
										}
										else if (StringUtil2.EqualsIgnoreCase("value", attribute.GetName()))
										{
											text3 = attribute.GetValue();
										}
									}
								}
								if (!StringUtil2.IsNullOrEmpty(text2) && text3 != null)
								{
									info.SetProp("set:" + text2, text3);
								}
							}
						}
					}
				}
			}
			return info;
		}

		/// <summary>
		/// Returns the catalog/schema pairs that scripts are listed under, filtered by the given
		/// names with null meaning any. The connection options choose the source. With both several
		/// catalogs and schemas, the schemas of each catalog are used. With several catalogs only,
		/// each catalog gets the connection schema. With several schemas only, the schemas of the
		/// connection catalog are used. Otherwise there is the connection's single pair.
		/// </summary>
		private SchemaInfo[] GetSchemaList(string catalogName, string schemaName)
		{
			ItemList<SchemaInfo> hashList = new ItemList<SchemaInfo>();
			string catalogName2 = this.connection.GetCatalogName();
			string schemaName2 = this.connection.GetSchemaName();
			if (this.connection.IsOptionSet(DbOptions.SupportsMultipleCatalogs) && this.connection.IsOptionSet(DbOptions.SupportsMultipleSchemas))
			{
				CatalogInfo[] catalogs = this.connection.GetCatalogs();
				// A null catalog list still gives one pass, and the schemas are then requested
				// with a null catalog.
				int num = (catalogs != null) ? catalogs.Length : 1;
				for (int i = 0; i < num; i++)
				{
					string text = null;
					if (catalogs != null)
					{
						text = catalogs[i].GetCatalogName();
						if (catalogName != null && !StringUtil2.EqualsIgnoreCase(catalogName, text))
						{
							continue;
						}
					}
					SchemaInfo[] schemas = this.connection.GetSchemas(text);
					for (int j = 0; schemas != null && j < schemas.Length; j++)
					{
						SchemaInfo schemaInfo = schemas[j];
						if (schemaName == null || StringUtil2.EqualsIgnoreCase(schemaName, schemaInfo.GetSchemaName()))
						{
							// Schemas returned without a catalog are copied with the catalog they
							// were requested under, so table and procedure entries always carry
							// one.
							if (schemaInfo.GetCatalogName() == null)
							{
								schemaInfo = SchemaInfo.CreateFrom(schemaInfo, text, schemaInfo.GetSchemaName());
							}
							hashList.Add(schemaInfo);
						}
					}
				}
			}
			else if (this.connection.IsOptionSet(DbOptions.SupportsMultipleCatalogs))
			{
				CatalogInfo[] catalogs2 = this.connection.GetCatalogs();
				if (catalogs2 != null && catalogs2.Length != 0)
				{
					foreach (CatalogInfo catalogInfo in catalogs2)
					{
						if (catalogName == null || StringUtil2.EqualsIgnoreCase(catalogName, catalogInfo.GetCatalogName()))
						{
							if (schemaName == null || StringUtil2.EqualsIgnoreCase(schemaName, schemaName2))
							{
								hashList.Add(new SchemaInfo(catalogInfo.GetCatalogName(), schemaName2, null));
							}
						}
					}
				}
			}
			else if (this.connection.IsOptionSet(DbOptions.SupportsMultipleSchemas))
			{
				SchemaInfo[] schemas2 = this.connection.GetSchemas(catalogName2);
				for (int k = 0; schemas2 != null && k < schemas2.Length; k++)
				{
					SchemaInfo schemaInfo2 = schemas2[k];
					if (catalogName == null || StringUtil2.EqualsIgnoreCase(catalogName, catalogName2))
					{
						if (schemaInfo2.GetCatalogName() == null)
						{
							schemaInfo2 = SchemaInfo.CreateFrom(schemaInfo2, catalogName2, schemaInfo2.GetSchemaName());
						}
						if (schemaName == null || StringUtil2.EqualsIgnoreCase(schemaName, schemaInfo2.GetSchemaName()))
						{
							hashList.Add(schemaInfo2);
						}
					}
				}
			}
			else if (catalogName == null || StringUtil2.EqualsIgnoreCase(catalogName, catalogName2))
			{
				if (schemaName == null || StringUtil2.EqualsIgnoreCase(schemaName, schemaName2))
				{
					hashList.Add(new SchemaInfo(catalogName2, schemaName2, null));
				}
			}
			return hashList.ToArray();
		}

		/// <summary>
		/// Holds the ten info: names that AddColumns maps to ColumnInfo fields. Filled lazily by
		/// InitStandardInfoProperties and shared by all instances.
		/// </summary>
		private static string[] standardInfoProperties;
	}
}

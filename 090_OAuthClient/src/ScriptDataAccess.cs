/*
 * Answers metadata and query requests from script definitions found through the request context,
 * and falls back to the next data-access layer (nextDataAccess) for everything the scripts do not
 * cover. Tables and columns come from ".rsd" scripts, and procedures and their parameters from
 * ".mirorel" scripts. Script results are merged with the next layer's results, and tables and
 * script-derived columns are de-duplicated by lowercase dotted keys. GetScriptInfo caches the
 * script found for a query in the query's settings under "@scriptinfo", so CanExecute and
 * ExecuteQuery share one lookup per query. Transaction and connection calls are forwarded to the
 * next layer when it exists and otherwise do nothing or return fixed values.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;
using System.IO;

namespace OAuthClient {
	/// <summary>
	/// Sits in front of nextDataAccess: script-backed objects are served here and everything else
	/// is passed down, so any override must keep the null check on nextDataAccess that every method
	/// here uses.
	/// </summary>
	internal class ScriptDataAccess : DataAccessBase2, EvdeFen.Sql.IRelationalDataAccess, EvdeFen.Sql.IQueryEvaluation {
		/// <summary>
		/// Filled on first use by InitializeKnownAttributes. AddScriptColumns maps these info:
		/// attributes to dedicated ColumnInfo arguments and copies every info: attribute not in
		/// this list into the column's extra info.
		/// </summary>
		private static string[] knownAttributes;
		/// <summary>
		/// Read once in the constructor. GetScriptTables uses it to decide whether a caller's
		/// catalog filter may stand in for a script that names no catalog.
		/// </summary>
		private bool supportsMultipleCatalogs;
		private bool supportsMultipleSchemas;
		/// <summary>
		/// Both option flags default to false when the session does not set them, so scripts then
		/// fall back to the connection's own catalog and schema names.
		/// </summary>
		public ScriptDataAccess(EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.IDataAccess dataAccess) : base((IDataSession) connection, dataAccess) {
			this.supportsMultipleCatalogs = (connection as IDataSession).GetDbOptionFlag(DbOptions.SupportsMultipleCatalogs, false);
			this.supportsMultipleSchemas = (connection as IDataSession).GetDbOptionFlag(DbOptions.SupportsMultipleSchemas, false);
		}
		/// <summary>
		/// With no next layer there is nothing to hold a transaction, so auto-commit is reported as
		/// on.
		/// </summary>
		public override bool GetAutoCommit() {
			if (nextDataAccess == null) {
				return true;
			}
			return nextDataAccess.GetAutoCommit();
		}
		/// <summary>
		/// Transaction calls from here to RollbackTransaction forward only; with no next layer they
		/// are silent no-ops rather than errors.
		/// </summary>
		public override void SetAutoCommit(bool autoCommit) {
			if (nextDataAccess != null) {
				nextDataAccess.SetAutoCommit(autoCommit);
			}
		}
		public override void BeginTransaction() {
			if (nextDataAccess != null) {
				nextDataAccess.BeginTransaction();
			}
		}
		public override void CommitTransaction() {
			if (nextDataAccess != null) {
				nextDataAccess.CommitTransaction();
			}
		}
		public override void RollbackTransaction() {
			if (nextDataAccess != null) {
				nextDataAccess.RollbackTransaction();
			}
		}
		/// <summary>
		/// -1 is returned when no next layer exists to report a real isolation level.
		/// </summary>
		public override int GetIsolationLevel() {
			if (nextDataAccess != null) {
				return nextDataAccess.GetIsolationLevel();
			}
			return -1;
		}
		public override void SetIsolationLevel(int tLevel) {
			if (nextDataAccess != null) {
				nextDataAccess.SetIsolationLevel(tLevel);
			}
		}
		/// <summary>
		/// Nothing is held here between calls that needs resetting; script lookups are redone
		/// through GetRequestContext on each request.
		/// </summary>
		public override void Reset() {
		}
		/// <summary>
		/// Unlike tables, catalogs have no script source, so a missing next layer is an error here.
		/// </summary>
		public override CatalogInfo[] GetCatalogs() {
			if (nextDataAccess != null) {
				return nextDataAccess.GetCatalogs();
			}
			throw ErrorFactory.Y("ConnectionException", "Invalid object name '{0}'.", "Catalog");
		}
		public override SchemaInfo[] GetSchemas(string catalogName) {
			if (nextDataAccess != null) {
				return nextDataAccess.GetSchemas(catalogName);
			}
			throw ErrorFactory.Y("ConnectionException", "Invalid object name '{0}'.", "Schema");
		}
		/// <summary>
		/// When yH().r() holds and a next layer exists, scripts are skipped entirely; otherwise
		/// script tables are listed and merged with the next layer's inside GetScriptTables.
		/// </summary>
		public override TableInfo[] GetTables(string catalogName, string schemaName, string tableName, string[] tableTypes) {
			if (connection.yH().r() && nextDataAccess != null) {
				return nextDataAccess.GetTables(catalogName, schemaName, tableName, tableTypes);
			}
			return GetScriptTables(catalogName, schemaName, tableName, tableTypes);
		}
		/// <summary>
		/// Builds columns from .rsd scripts and merges them with the next layer's columns. A named
		/// table returns only its script columns when its script matches, and an unnamed request
		/// scans every .rsd script when full metadata for columns is enabled.
		/// </summary>
		public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName, string columnName) {
			if ((connection.yH().r()) && (nextDataAccess != null)) {
				return nextDataAccess.GetColumns(catalogName, schemaName, tableName, columnName);
			}
			// A GenerateSchemaFiles value for which Tk holds, or the internal
			// "_ignore_generateschemafiles" option, both force "Never", so the schema-file locator
			// is left alone.
			string iomerge = connection.GetConnectionProperty("GenerateSchemaFiles");
			bool isInternalcall = connection.GetBoolOption("_ignore_generateschemafiles", false);
			if ((StringUtil2.Tk(iomerge)) || (isInternalcall)) {
				iomerge = "Never";
			}
			// Records whether t() was called on the locator, so the finally block calls D() only
			// to pair with a started locator.
			bool locatorStarted = false;
			if (!StringUtil2.ky("Never", iomerge)) {
				if (GetSchemaFileLocator().r() != null) {
					GetSchemaFileLocator().t();
					locatorStarted = true;
				}
			}
			string tCatalog = null;
			string tSchema = null;
			ItemList<ColumnInfo> scriptColumns = null;
			VariableDictionary<string, ColumnInfo> columnKeys = null;
			try {
				int tScriptTypes = GetEnabledScriptTypes();
				// With no table name, every .rsd script is scanned, but only when kP returns above
				// -1 for "Columns" within the QueryFullMetadata option; otherwise no script
				// columns are produced and only the next layer answers.
				if (tableName == null) {
					if (StringUtil2.kP((string[]) connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1) {
						MetadataSource s = GetRequestContext();
						scriptColumns = new ItemList<ColumnInfo>();
						using (ItemEnumerator<MIRORELItem> enumerator = s.r().a()) {
							while (enumerator.MoveNext()) {
								string tFilename = enumerator.Current.GetAttr("mirorel:filename");
								if (StringUtil2.EA(tFilename, ".rsd", true)) {
									OperationDefinition tScript = s.u(tFilename, tScriptTypes);
									if ((tScript != null) && (!IsInternalScript(tScript))) {
										ItemList<MIRORELItem> tScriptSummaryCols = s.P(tScript);
										// The first row returned by P is treated as the script's
										// summary row; it supplies catalog, schema and table name,
										// and its "other:isinternal" flag hides the script.
										if ((tScriptSummaryCols != null) && (tScriptSummaryCols.yC() > 0) && (!StringUtil2.kd(tScriptSummaryCols.bf(0).GetAttr("other:isinternal"), false))) {
											tCatalog = tScriptSummaryCols.bf(0).GetAttr("other:catalog");
											tSchema = tScriptSummaryCols.bf(0).GetAttr("other:schema");
											string tTableName = tScriptSummaryCols.bf(0).GetAttr("info:name");
											// A script passes the catalog test when Tk holds for
											// either the requested or the script's catalog, or
											// when kC matches the two; the schema test on the next
											// line works the same way.
											if ((StringUtil2.Tk(catalogName)) || (StringUtil2.Tk(tCatalog)) || (StringUtil2.kC(catalogName, tCatalog))) {
												if ((StringUtil2.Tk(schemaName)) || (StringUtil2.Tk(tSchema)) || (StringUtil2.kC(schemaName, tSchema))) {
													AddScriptColumns(tCatalog, tSchema, tTableName, tScriptSummaryCols, scriptColumns);
													if (scriptColumns.yC() > 0) {
														// The key map is rebuilt from the whole accumulated
														// list on each pass, so after the loop it holds the
														// key of every script column seen so far.
														columnKeys = new VariableDictionary<string, ColumnInfo>();
														using (ItemEnumerator<ColumnInfo> enumerator1 = scriptColumns.a()) {
															while (enumerator1.MoveNext()) {
																ColumnInfo tCol = enumerator1.Current;
																columnKeys.S(GetColumnKey(tCol), tCol);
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
				} else {
					// With a table name the script file is looked up directly, e.g. table "Orders"
					// gives "Orders.rsd".
					TextBuilder2 tFileName = new TextBuilder2();
					tFileName.nwd(tableName).nwd(".").nwd("rsd");
					MetadataSource s1 = GetRequestContext();
					OperationDefinition tScript1 = s1.u(tFileName.ToString(), tScriptTypes);
					if ((tScript1 != null) && (!IsInternalScript(tScript1))) {
						ItemList<MIRORELItem> tScriptSummaryCols1 = s1.P(tScript1);
						if ((tScriptSummaryCols1 != null) && (tScriptSummaryCols1.yC() > 0) && (!StringUtil2.kd(tScriptSummaryCols1.bf(0).GetAttr("other:isinternal"), false))) {
							tCatalog = tScriptSummaryCols1.bf(0).GetAttr("other:catalog");
							tSchema = tScriptSummaryCols1.bf(0).GetAttr("other:schema");
							// A script with a schema for which Tk holds takes the caller's schema,
							// so the schema test below always passes for it.
							if (StringUtil2.Tk(tSchema)) {
								tSchema = schemaName;
							}
							if ((StringUtil2.Tk(catalogName)) || (StringUtil2.Tk(tCatalog)) || (StringUtil2.kC(catalogName, tCatalog))) {
								if ((StringUtil2.Tk(schemaName)) || (StringUtil2.Tk(tSchema)) || (StringUtil2.kC(schemaName, tSchema))) {
									scriptColumns = new ItemList<ColumnInfo>();
									AddScriptColumns(tCatalog, tSchema, tableName, tScriptSummaryCols1, scriptColumns);
									// Returns without consulting the next layer, so a matching
									// script fully defines the table's columns; the finally block
									// still stops the locator.
									return scriptColumns.S();
								}
							}
						}
					}
				}
			}
			finally {
				if (locatorStarted) {
					GetSchemaFileLocator().D();
				}
			}
			// The next layer is always asked with the original arguments, even when scripts
			// produced columns.
			ColumnInfo[] inmem = null;
			if (nextDataAccess != null) {
				inmem = nextDataAccess.GetColumns(catalogName, schemaName, tableName, columnName);
			}
			// Next-layer columns are appended after script columns unless their key is already
			// present. E.g. a script column Sales.dbo.Orders.Id has key "sales.dbo.orders.id", so
			// a next-layer column with those names in any letter case is dropped.
			if ((scriptColumns != null) && (scriptColumns.yC() > 0)) {
				if ((inmem != null) && (inmem.Length != 0)) {
					foreach (ColumnInfo col in inmem) {
						if (columnKeys != null) {
							if (!columnKeys.ContainsKey(GetColumnKey(col))) {
								scriptColumns.Add(col);
							}
						} else {
							scriptColumns.Add(col);
						}
					}
				}
				return scriptColumns.S();
			}
			// No script columns: the next layer's array is returned as is, or an empty array when
			// there is none.
			if (inmem != null) {
				return inmem;
			}
			return new ColumnInfo[0];
		}
		/// <summary>
		/// Primary keys, foreign keys and indexes have no script source; the first two return null
		/// and indexes an empty array when no next layer exists.
		/// </summary>
		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalogName, string schemaName, string tableName) {
			if (nextDataAccess != null) {
				return nextDataAccess.GetPrimaryKeys(catalogName, schemaName, tableName);
			}
			return null;
		}
		public override ForeignKeyInfo[] GetForeignKeys(string catalogName, string schemaName, string tableName, int scope) {
			if (nextDataAccess != null) {
				return nextDataAccess.GetForeignKeys(catalogName, schemaName, tableName, scope);
			}
			return null;
		}
		public override IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName) {
			if (nextDataAccess != null) {
				return nextDataAccess.GetIndexes(catalogName, schemaName, tableName);
			}
			return new IndexInfo[0];
		}
		/// <summary>
		/// Lists procedures from .mirorel scripts, once per matching schema, then appends the next
		/// layer's procedures without de-duplication.
		/// </summary>
		public override SpInfo[] GetProcedures(string catalogName, string schemaName, string spName) {
			ItemList<SpInfo> returnInfo;
			StoredProcedureList tCache = new StoredProcedureList();
			SchemaInfo[] schemas = null;
			// Scripts are scanned only when GetSessionCache().c() is false; otherwise only
			// whatever o() on the fresh tCache yields, plus the next layer's procedures, is
			// returned.
			if (!(settings.GetSessionCache().c())) {
				MetadataSource s = GetRequestContext();
				ItemList<MIRORELItem> filelist = s.r();
				int tScriptTypes = GetEnabledScriptTypes();
				bool useInputCatAndScheInProcedures = connection.GetDbOptionFlag(DbOptions.UseInputCatAndScheInProcedures, false);
				using (ItemEnumerator<MIRORELItem> enumerator = filelist.a()) {
					while (enumerator.MoveNext()) {
						string tFilename = enumerator.Current.GetAttr("mirorel:filename");
						// Procedures come from .mirorel scripts, while tables come from .rsd scripts.
						if (StringUtil2.EA(tFilename, ".mirorel", true)) {
							OperationDefinition tScript = s.u(tFilename, tScriptTypes);
							if (tScript != null) {
								// Scripts with no method block are not listed as procedures.
								CacheInfo tMethod = s.t(tScript).rootBlock.g();
								if (tMethod != null) {
									string tName;
									// Built-in scripts (type l, enabled by "BUILDIN") are named
									// from the method name with spaces removed; other scripts from
									// the file name, e.g. "GetOrders.mirorel" gives "GetOrders".
									if (MetadataSource.l == tScript.H) {
										tName = tMethod.jqx.Replace(" ", "");
									} else {
										tName = GetFileBaseName(tFilename);
									}
									bool isHidden = IsHiddenMethod(tMethod);
									ItemList<string> extraInfo = new ItemList<string>();
									// Only non-summary rows are checked; the first row named "*"
									// marks the procedure with WildcardOutput and stops the scan.
									using (ItemEnumerator<MIRORELItem> enumerator1 = s.P(tScript).a()) {
										while (enumerator1.MoveNext()) {
											MIRORELItem row = enumerator1.Current;
											string type = row.GetAttr("info:type");
											if ((type == null) || (!StringHelper.i(type, "summary"))) {
												if ("*".Equals(row.GetAttr("info:name"))) {
													DataAccessBase2.SetKeyValue(extraInfo, "WildcardOutput", "true");
													break;
												}
											}
										}
									}
									// With a null spName every procedure passes; otherwise kC must
									// match spName against the computed name.
									bool foundTable = true;
									if (spName != null) {
										if (!StringUtil2.kC(spName, tName)) {
											foundTable = false;
										}
									}
									string remark = StringUtil2.Tk(tMethod.jra) ? null : tMethod.jra;
									// When UseInputCatAndScheInProcedures is set and both a
									// catalog and a schema were given, a procedure that passes the
									// name filter is reported once under them.
									if ((useInputCatAndScheInProcedures) && (!StringUtil2.Tk(catalogName)) && (!StringUtil2.Tk(schemaName))) {
										if (foundTable) {
											tCache.u(new SpInfo(catalogName, schemaName, tName, "PROCEDURE", isHidden, remark, extraInfo));
										}
									} else {
										// The schema list is computed once per call on first need
										// and reused for all later scripts in the loop.
										if (schemas == null) {
											schemas = this.GetMatchingSchemas(catalogName, schemaName);
										}
										foreach (SchemaInfo schema in schemas) {
											string tCatalog = schema.GetCatalogName();
											string tSchema = schema.GetSchemaName();
											if (foundTable) {
												tCache.u(new SpInfo(tCatalog, tSchema, tName, "PROCEDURE", isHidden, remark, extraInfo));
											}
										}
									}
								}
							}
						}
					}
				}
				tCache.u();
			}
			// Next-layer procedures are appended after the script ones with no duplicate check.
			returnInfo = tCache.o();
			if (nextDataAccess != null) {
				SpInfo[] inmem = nextDataAccess.GetProcedures(catalogName, schemaName, spName);
				if (inmem != null) {
					foreach (SpInfo proc in inmem) {
						returnInfo.Add(proc);
					}
				}
			}
			return returnInfo.l(typeof(SpInfo)) as SpInfo[];
		}
		/// <summary>
		/// Builds parameter rows for one named procedure or, when procName is null, for every
		/// visible .mirorel script, and then merges in the next layer's parameters.
		/// </summary>
		public override SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procName) {
			ItemList<MIRORELItem> result = null;
			ItemList<SpParameterInfo> returnInfo = new ItemList<SpParameterInfo>();
			MetadataSource s = GetRequestContext();
			// This first lookup uses only built-in scripts (MetadataSource.l). If a built-in
			// "<proc>.mirorel" defines parameters, it is used before any other enabled script type is
			// tried.
			if (TimeConstants.nbf(procName)) {
				TextBuilder2 tFileName = new TextBuilder2();
				tFileName.nwd(procName).nwd(".").nwd("mirorel");
				OperationDefinition tScript = s.u(tFileName.ToString(), MetadataSource.l);
				if (tScript != null) {
					result = s.P(tScript);
					if (result != null) {
						AddProcedureParameters(catalogName, schemaName, procName, result, returnInfo);
						return returnInfo.l(typeof(SpParameterInfo)) as SpParameterInfo[];
					}
				}
			}
			int tScriptTypes = GetEnabledScriptTypes();
			// With no procedure name, parameters of every visible .mirorel script are listed once per
			// matching schema, with the procedure name worked out the same way as in
			// GetProcedures.
			if (procName == null) {
				using (ItemEnumerator<MIRORELItem> enumerator = s.r().a()) {
					while (enumerator.MoveNext()) {
						string tFilename = enumerator.Current.GetAttr("mirorel:filename");
						if (StringUtil2.EA(tFilename, ".mirorel", true)) {
							OperationDefinition tScript = s.u(tFilename, tScriptTypes);
							if (tScript != null) {
								CacheInfo tMethod = s.t(tScript).rootBlock.g();
								// The method name is used only for built-in scripts; other scripts
								// are renamed from their file below, so the empty fallback never
								// reaches the result for them.
								string tName = tMethod != null ? tMethod.jqx : "";
								if (MetadataSource.l == tScript.H) {
									tName = tName.Replace(" ", "");
								} else {
									tName = GetFileBaseName(tFilename);
								}
								// A script with no method block is visible.
								if (tMethod == null || !IsHiddenMethod(tMethod)) {
									result = s.P(tScript);
									// Unlike GetProcedures, the matching schemas are recomputed
									// for each visible script.
									SchemaInfo[] schemas = this.GetMatchingSchemas(catalogName, schemaName);
									if (result != null) {
										foreach (SchemaInfo schema in schemas) {
											string tCatalog = schema.GetCatalogName();
											string tSchema = schema.GetSchemaName();
											AddProcedureParameters(tCatalog, tSchema, tName, result, returnInfo);
										}
									}
								}
							}
						}
					}
				}
			} else {
				// The named lookup uses every enabled script type and returns at once on a hit, so
				// the next layer is not consulted for that procedure.
				TextBuilder2 tFileName = new TextBuilder2();
				tFileName.nwd(procName).nwd(".").nwd("mirorel");
				OperationDefinition tScript = s.u(tFileName.ToString(), tScriptTypes);
				if (tScript != null) {
					result = s.P(tScript);
					if (result != null) {
						AddProcedureParameters(catalogName, schemaName, procName, result, returnInfo);
						return returnInfo.S();
					}
				}
			}
			// Reached when no script supplied parameters for a named procedure, or after the
			// unnamed scan; next-layer rows are appended without a duplicate check.
			SpParameterInfo[] inmem = null;
			if (nextDataAccess != null) {
				inmem = nextDataAccess.GetProcedureParameters(catalogName, schemaName, procName);
			}
			if ((returnInfo != null) && (returnInfo.yC() > 0)) {
				if ((inmem != null) && (inmem.Length != 0)) {
					foreach (SpParameterInfo param in inmem) {
						returnInfo.Add(param);
					}
				}
				return returnInfo.l(typeof(SpParameterInfo)) as SpParameterInfo[];
			}
			if (inmem != null) {
				return inmem;
			}
			return new SpParameterInfo[0];
		}
		/// <summary>
		/// Functions have no script source and come only from the next layer, or as empty arrays.
		/// </summary>
		public override SpInfo[] GetFunctions(string catalogName, string schemaName, string functionName) {
			if (nextDataAccess != null) {
				return nextDataAccess.GetFunctions(catalogName, schemaName, functionName);
			}
			return new SpInfo[0];
		}
		public override SpParameterInfo[] GetFunctionParameters(string catalogName, string schemaName, string functionName) {
			if (nextDataAccess != null) {
				return nextDataAccess.GetFunctionParameters(catalogName, schemaName, functionName);
			}
			return new SpParameterInfo[0];
		}
		/// <summary>
		/// Runs a query through its script when one is found; otherwise the query goes to the next
		/// layer, and with no next layer an error is thrown for an unknown stored procedure or
		/// table.
		/// </summary>
		public override IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection parameters, int extraInfo) {
			SQLQuery tEvalQuery = stmt.GetQuery();
			SqlParser parser = tEvalQuery.GetQuery();
			// Parameters are bound into the parsed query unless ExecutionModes.H accepts extraInfo
			// or the AllowUserVariables option is on.
			if ((!ExecutionModes.H(extraInfo)) && (!connection.GetBoolOption("AllowUserVariables", false))) {
				ProviderUtilities.BindParameters(parser, parameters, connection.GetSourceDateFormats());
			}
			MIRORELItem tScriptInfo = GetScriptInfo(tEvalQuery);
			if (tScriptInfo != null) {
				// The parsed statement is checked against the HTTP methods the script allows
				// before anything is executed.
				int actualType = base.GetHttpMethodFlags(tScriptInfo);
				ValidateOperation(parser, actualType);
				string tScriptType = tScriptInfo.GetAttr("info:scripttype");
				bool tCheckScript = true;
				// An .rsd script with no "mirorel:methods" value only contributes settings. Each
				// "set:" attribute is copied into the query settings with its prefix stripped,
				// e.g. "set:pagesize" becomes "pagesize", and an attribute with several values is
				// stored as a string array.
				if ((StringUtil2.kC("rsd", tScriptType)) && (StringUtil2.Tk(tScriptInfo.GetAttr("mirorel:methods")))) {
					try {
						SqlFunctions.TypedHashtable<string, object> settings = tEvalQuery.GetSettings();
						foreach (string attr in tScriptInfo.ListAttrs("set:*")) {
							string attrName = attr;
							int prefixPos = attr.IndexOf(":");
							if (prefixPos != -1) {
								attrName = StringHelper.S(attr, prefixPos + 1);
							}
							object tAttrValue;
							int attrCount = tScriptInfo.GetAttrCount(attr);
							if (attrCount > 1) {
								string[] multiValues = new string[attrCount];
								for (int i = 0; i < attrCount; ++i) {
									multiValues[i] = tScriptInfo.GetAttr(attr, i);
								}
								tAttrValue = multiValues;
							} else {
								tAttrValue = tScriptInfo.GetAttr(attr);
							}
							settings.S(attrName, tAttrValue);
						}
					} catch (System.Exception) {
					}
					tCheckScript = false;
				}
				if (tCheckScript) {
					HeaderCollection scriptParam;
					// Pass-through queries that are not stored-procedure calls run with an empty
					// header collection.
					if ((ProviderUtilities.IsPassThroughQuery(connection, tEvalQuery)) && (!ProviderUtilities.IsStoredProcedureQuery(tEvalQuery, connection))) {
						scriptParam = new HeaderCollection();
					} else {
						// Command type 4 or a parsed stored-procedure call takes its parameter
						// list from the statement's ProcedureStatement cursor when there is one,
						// and builds the headers from that.
						if ((tEvalQuery.GetCommandType() == 4) || (parser.IsStoredProcedure())) {
							ProcedureParameterList procedureParams = null;
							if (stmt is DataStatement) {
								AdoStatement tmp = ((DataStatement) stmt).GetCursor();
								if ((tmp != null) && (tmp is ProcedureStatement)) {
									procedureParams = (tmp as ProcedureStatement).B();
								}
							}
							scriptParam = BuildProcedureParameters(tEvalQuery, parameters, procedureParams);
						} else {
							ResultSetBuilder checker;
							// The two builders differ only in l(true), which is applied when the
							// RequiresInputArgs option is off.
							if (connection.GetDbOptionFlag(DbOptions.RequiresInputArgs, false)) {
								checker = new ResultSetBuilder(connection);
							} else {
								checker = new ResultSetBuilder(connection);
								checker.l(true);
							}
							scriptParam = checker.V(tEvalQuery, parameters);
						}
					}
					// Executes the script under the file name cached by GetScriptInfo, e.g.
					// "Orders.rsd".
					return base.ExecuteStatement(stmt, tEvalQuery, parameters, extraInfo, tScriptInfo.GetAttr("info:scriptname"), scriptParam);
				}
			}
			// Reached when there is no script or the script only supplied settings.
			if (nextDataAccess != null) {
				return nextDataAccess.ExecuteQuery(stmt, parameters, extraInfo);
			}
			// The ValidateStoredProcedure option flag defaults to the
			// ValidateStoredProcedureParameters connection option.
			if ((ProviderUtilities.IsStoredProcedureQuery(tEvalQuery, connection)) && (connection.GetDbOptionFlag(DbOptions.ValidateStoredProcedure, connection.GetBoolOption("ValidateStoredProcedureParameters", false)))) {
				int type = tEvalQuery.GetCommandType();
				string name = DataAccessBase2.GetProcedureName(tEvalQuery, type);
				throw new MIRORELException("CoreException", StringUtil2.ui("<{0}> is not a valid stored procedure.", name));
			}
			// With no script and no next layer, a non-procedure query is rejected, naming the
			// table when GetProcedureName yields one.
			if (tScriptInfo == null) {
				string tableName = DataAccessBase2.GetProcedureName(tEvalQuery, tEvalQuery.GetCommandType());
				if (StringUtil2.Tk(tableName)) {
					throw new MIRORELException("CoreException", "The table is invalid.");
				}
				throw new MIRORELException("CoreException", StringUtil2.ui("<{0}> is not a valid table.", tableName));
			}
			// Only a settings-only .rsd script with no next layer and no validation error reaches
			// here, and the result is null.
			return null;
		}
		public override void TestConnection() {
			if (nextDataAccess != null) {
				nextDataAccess.TestConnection();
			}
		}
		public override void Connect() {
			if (nextDataAccess != null) {
				nextDataAccess.Connect();
			}
		}
		public override void Disconnect() {
			if (nextDataAccess != null) {
				nextDataAccess.Disconnect();
			}
		}
		/// <summary>
		/// Pseudo-table scripts report ResultInfo.None; every other query, including those with no
		/// script, is evaluated by the connection's own evaluator.
		/// </summary>
		public IQueryEvaluationResult CanExecute(SQLQuery query) {
			MIRORELItem tScriptInfo = GetScriptInfo(query);
			if ((tScriptInfo != null) && (StringUtil2.kd(tScriptInfo.GetAttr("other:ispseudotable"), false))) {
				return new EmptyEvaluationResult(ResultInfo.None);
			}
			return connection.GetQueryEvaluation().CanExecute(query);
		}
		/// <summary>
		/// Create, update and delete statements always report ResultInfo.None.
		/// </summary>
		public IQueryEvaluationResult CanExecuteCUD(SQLQuery query) {
			return new EmptyEvaluationResult(ResultInfo.None);
		}
		/// <summary>
		/// The relational calls from here to ChangeCatalog work only when the next layer implements
		/// IRelationalDataAccess; otherwise they return null or do nothing.
		/// </summary>
		public IResultSet GetRelationalCatalogs(string nameFilter) {
			if (nextDataAccess is IRelationalDataAccess) {
				return (nextDataAccess as IRelationalDataAccess).GetRelationalCatalogs(nameFilter);
			}
			return null;
		}
		public IResultSet GetRelationalUsers(string nameFilter) {
			if (nextDataAccess is IRelationalDataAccess) {
				return (nextDataAccess as IRelationalDataAccess).GetRelationalUsers(nameFilter);
			}
			return null;
		}
		public void ChangeCatalog(string newCatName) {
			if (nextDataAccess is IRelationalDataAccess) {
				(nextDataAccess as IRelationalDataAccess).ChangeCatalog(newCatName);
			}
		}
		/// <summary>
		/// Returning null makes GetScriptInfo fall back to GetProcedureName; an override can map a
		/// statement's table to another script name.
		/// </summary>
		protected virtual string ResolveTableName(SqlTable table) {
			return null;
		}
		/// <summary>
		/// A plain substring test on the script's b text for the exact form
		/// other:isinternal="true"; other spacing or quoting is not detected.
		/// </summary>
		private bool IsInternalScript(OperationDefinition script) {
			if (StringUtil2.Tk(script.b)) {
				return false;
			}
			return script.b.Contains("other:isinternal=\"true\"");
		}
		private MIRORELItem GetScriptInfo(SQLQuery query) {
			MIRORELItem tScriptInfo = null;
			SqlFunctions.TypedHashtable<string, object> settings = query.GetSettings();
			if ((settings != null) && settings.ContainsKey("@scriptinfo")) {
				tScriptInfo = (MIRORELItem) settings.N("@scriptinfo");
			} else {
				SqlParser queryObj = query.GetQuery();
				int commandType = query.GetCommandType();
				string fixedStmtTableName = null;
				if (queryObj.GetStatement() != null) {
					// An overriding ResolveTableName takes priority over the name taken from the
					// query.
					fixedStmtTableName = ResolveTableName(queryObj.GetStatement().GetTable());
				}
				string tableName = (fixedStmtTableName == null) ? DataAccessBase2.GetProcedureName(query, commandType) : fixedStmtTableName;
				// Command type 1 with a non-procedure statement is treated as a table query and
				// looks up "<name>.rsd"; anything else looks up "<name>.mirorel". For example, SELECT
				// from Orders resolves to Orders.rsd.
				bool isSummaryTypeCheck = (commandType == 1) && (!queryObj.IsStoredProcedure());
				string actualFileName = tableName + "." + (isSummaryTypeCheck ? "rsd" : "mirorel");
				MetadataSource provider = GetRequestContext();
				OperationDefinition script = provider.u(actualFileName, GetEnabledScriptTypes());
				if (script != null) {
					if (isSummaryTypeCheck) {
						MirorelScriptRunner tmp = provider.t(script);
						if (tmp != null) {
							tScriptInfo = BuildScriptInfo(tmp);
						}
					} else {
						// For .mirorel scripts only the script's existence matters, so an empty item
						// is enough to mark it as found.
						tScriptInfo = ItemFactory.CreateEmptyItem();
					}
				}
				if (tScriptInfo != null) {
					// ExecuteQuery reads these two attributes to pick settings-only handling and
					// the script name to run.
					tScriptInfo.SetAttr("info:scriptname", actualFileName);
					tScriptInfo.SetAttr("info:scripttype", isSummaryTypeCheck ? "rsd" : "mirorel");
					// Settings are created on demand so the cached item can be attached to a query
					// that had none.
					if (settings == null) {
						settings = new SqlFunctions.TypedHashtable<string, object>();
						query.SetSettings(settings);
					}
					settings.S("@scriptinfo", tScriptInfo);
				}
			}
			return tScriptInfo;
		}
		/// <summary>
		/// Appends one ColumnInfo per output, data or input row of a script. Catalog and schema
		/// fall back to the connection's names, and ordinals count only the rows kept.
		/// </summary>
		private void AddScriptColumns(string catalog, string schema, string table, ItemList<MIRORELItem> rows, ItemList<ColumnInfo> columns) {
			int tIndex = 0;
			// -1 unless a summary row is met. The version is read from the first row, which the
			// callers treat as the summary row, and from 20 up k replaces E for type mapping.
			int tVersion = -1;
			bool normalizeSchema = connection.GetBoolOption("Normalizeschema", false);
			ColumnSizeBase tDbTypeMap = connection.ya();
			for (int i = 0; i < rows.yC(); ++i) {
				string tIsArray = "false";
				MIRORELItem row = rows.bf(i);
				bool inputParam = false;
				string tParamType = row.GetAttr("info:type").ToUpper();
				if (tParamType.Equals("SUMMARY")) {
					tVersion = StringUtil2.kW(rows.bf(0).GetAttr("other:version"), -1);
					continue;
				}
				// Only OUTPUT, DATA and INPUT rows become columns; INPUT rows are flagged
				// IsPseudoColumn in the extra info.
				if ((!tParamType.Equals("OUTPUT")) && (!tParamType.Equals("DATA"))) {
					if (!tParamType.Equals("INPUT")) {
						continue;
					}
					inputParam = true;
				}
				string tName = row.GetAttr("info:name");
				if (StringHelper.i(tName, "rows@next")) {
					continue;
				}
				// A trailing "#" marks an array column, e.g. "Tags#" becomes "Tags" with IsArray
				// "true".
				if (tName.EndsWith("#")) {
					tName = StringHelper.S(tName, 0, tName.Length - 1);
					tIsArray = "true";
				}
				string tDataType = row.GetAttr("info:datatype");
				// A missing data type is treated as "string".
				if (StringUtil2.Tk(tDataType)) {
					tDataType = "string";
				}
				string tReferences = row.GetAttr("info:references");
				bool bisReference = !StringUtil2.Tk(tReferences);
				bool isKeyColumn = StringUtil2.kd(row.GetAttr("info:iskey"), false);
				bool isReadOnly = StringUtil2.kd(row.GetAttr("info:isreadonly"), false);
				// Unless stated, key columns default to not nullable and all others to nullable.
				bool isNullable = StringUtil2.kd(row.GetAttr("info:isnullable"), !isKeyColumn);
				string tDescription = row.GetAttr("info:description");
				// A missing or empty description is replaced by the column name.
				if ((tDescription == null) || (tDescription.Length <= 0)) {
					tDescription = tName;
				}
				string tSqlString = FilterIgnoredTypes(tDataType);
				EvdeFen.Sql.ResultDataType sqlTypeDesc;
				int lType;
				int precision;
				int scale;
				int isSigned;
				string tColumnSizeString = row.GetAttr("info:columnsize");
				// "longvarchar" always uses the base class's default size; otherwise the
				// columnsize attribute is parsed, and -1 is used when it is absent.
				int nColumnSize = (StringUtil2.kC("longvarchar", tDataType)) ? base.defaultLongVarcharSize : ((tColumnSizeString == null) ? -1 : StringUtil2.kW(tColumnSizeString, -1));
				// When FilterIgnoredTypes returns null, the column is reported as string with
				// lType 16 and zero precision and scale, while isSigned still comes from Tn on the
				// original type.
				if (tSqlString == null) {
					lType = TimeConstants.nbU(tDataType);
					try {
						if (tVersion >= 20) {
							sqlTypeDesc = tDbTypeMap.k(lType, nColumnSize, row.GetAttr("info:precision"), row.GetAttr("info:scale"), isKeyColumn || bisReference);
						} else {
							sqlTypeDesc = tDbTypeMap.E(lType, nColumnSize, row.GetAttr("info:precision"), row.GetAttr("info:scale"), isKeyColumn || bisReference);
						}
					} catch (System.Exception eGUd) {
						throw new MIRORELException("DataTypeDescriptor", StringUtil2.wZ(eGUd), eGUd);
					}
					isSigned = tDbTypeMap.Tn(lType, sqlTypeDesc.ColumnSize, isKeyColumn || bisReference);
					precision = 0;
					scale = 0;
					tSqlString = "string";
					lType = 16;
				} else {

					lType = TimeConstants.nbU(tSqlString);
					try
					{
						if (tVersion >= 20)
						{
							sqlTypeDesc = tDbTypeMap.k(lType, nColumnSize, row.GetAttr("info:precision"), row.GetAttr("info:scale"), isKeyColumn || bisReference);
						}
						else
						{
							sqlTypeDesc = tDbTypeMap.E(lType, nColumnSize, row.GetAttr("info:precision"), row.GetAttr("info:scale"), isKeyColumn || bisReference);
						}
					}
					catch (System.Exception ex)
					{
						throw new MIRORELException("DataTypeDescriptor", StringUtil2.wZ(ex), ex);
					}

					isSigned = sqlTypeDesc.ColumnSize;
					precision = (int)sqlTypeDesc.Precision;
					scale = sqlTypeDesc.Scale;
				}
				// With Normalizeschema on, a row whose info:normalized value is present and for
				// which kd gives false is dropped; this runs after type mapping, so a mapping
				// failure still throws for such a row.
				if (normalizeSchema) {
					string tCloneNameColName = row.GetAttr("info:normalized");
					if ((!StringUtil2.Tk(tCloneNameColName)) && (!StringUtil2.kd(tCloneNameColName, true))) {
						continue;
					}
				}
				if (connection.gm()) {
					tName = tName.ToUpper();
				}
				ItemList<string> lColInfo = new ItemList<string>();
				DataAccessBase2.SetKeyValue(lColInfo, "IsArray", tIsArray);
				DataAccessBase2.SetKeyValue(lColInfo, "info:type", tParamType);
				if (inputParam) {
					DataAccessBase2.SetKeyValue(lColInfo, "IsPseudoColumn", "true");
				}
				string tColAttr = row.GetAttr("info:other");
				if (tColAttr != null) {
					DataAccessBase2.SetKeyValue(lColInfo, "other", tColAttr);
				}
				string lAlias = row.GetAttr("info:alias");
				if (lAlias != null) {
					DataAccessBase2.SetKeyValue(lColInfo, "alias", lAlias);
				}
				string lRequired = row.GetAttr("info:required");
				if (lRequired != null) {
					DataAccessBase2.SetKeyValue(lColInfo, "required", lRequired);
				}
				// Must run before IsKnownAttribute, which reads the static list without a null
				// check.
				InitializeKnownAttributes();
				string[] tAttr = row.ListAttrs("info:*");
				// Unmapped info: attributes are kept in extra info; several values are joined with
				// commas, e.g. "a" and "b" become "a,b".
				for (int j = 0; j < tAttr.Length; ++j) {
					if (!IsKnownAttribute(tAttr[j])) {
						string tValue;
						int attrCount = row.GetAttrCount(tAttr[j]);
						if (attrCount > 1) {
							TextBuilder2 tStringBuilder = new TextBuilder2();
							for (int k = 0; k < attrCount; ++k) {
								if (tStringBuilder.t() > 0) {
									tStringBuilder.nwd(",");
								}
								tStringBuilder.nwd(row.GetAttr(tAttr[j], k));
							}
							tValue = tStringBuilder.ToString();
						} else {
							tValue = row.GetAttr(tAttr[j]);
						}
						DataAccessBase2.SetKeyValue(lColInfo, tAttr[j], tValue);
					}
				}
				// Every other: attribute is copied, and only its first or single value is read.
				string[] lOtherAttrs = row.ListAttrs("other:*");
				for (int m = 0; m < lOtherAttrs.Length; ++m) {
					DataAccessBase2.SetKeyValue(lColInfo, lOtherAttrs[m], row.GetAttr(lOtherAttrs[m]));
				}
				// The fallback reassigns the parameter, so every later row in the same call uses
				// the connection's name too.
				if (StringUtil2.Tk(catalog)) {
					catalog = connection.GetCatalogName();
				}
				if (StringUtil2.Tk(schema)) {
					schema = connection.GetSchemaName();
				}
				int sqlType = TimeConstants.nbL(tSqlString);
				bool updatable = isKeyColumn & isReadOnly;
				// tIndex advances only for added columns, so ordinals run from 0 without gaps over
				// the rows kept.
				columns.Add(new ColumnInfo(tIndex++, catalog, schema, table, tName, lType, sqlType, isSigned, precision, scale, false, updatable, false, isNullable, isReadOnly, isKeyColumn, false, tDescription, tReferences, lColInfo));
			}
		}
		/// <summary>
		/// E.g. "Orders.rsd" gives "Orders"; the directory and extension are removed.
		/// </summary>
		private string GetFileBaseName(string fileName) {
			return System.IO.Path.GetFileNameWithoutExtension(fileName);
		}
		/// <summary>
		/// Scans the method's jri attributes for a key kC matches to "IsHidden"; the last such
		/// entry decides, and false is the default.
		/// </summary>
		private bool IsHiddenMethod(CacheInfo method) {
			bool tValue = false;
			if ((method.jri != null) && (method.jri.c() > 0)) {
				AttributeEnumerator items = method.jri.E();
				while (items.nwb()) {
					string tName = (string) items.nwm();
					string tValue2 = (string) method.jri.k(tName);
					if (StringUtil2.kC("IsHidden", tName)) {
						tValue = StringUtil2.kd(tValue2, false);
					}
				}
			}
			return tValue;
		}
		/// <summary>
		/// Appends one parameter row per non-summary, non-wildcard row. A summary row renames the
		/// procedure from its info:title, so it must come before the parameter rows to apply to
		/// them.
		/// </summary>
		private void AddProcedureParameters(string catalog, string schema, string procName, ItemList<MIRORELItem> rows, ItemList<SpParameterInfo> parameters) {
			string tProcName = procName;
			int tOrdinal = 0;
			using (ItemEnumerator<MIRORELItem> enumerator = rows.a()) {
				while (enumerator.MoveNext()) {
					MIRORELItem row = enumerator.Current;
					string type = row.GetAttr("info:type");
					if ((type != null) && (StringHelper.i(type, "summary"))) {
						tProcName = StringUtil2.JE(row.GetAttr("info:title"), " ", "");
						continue;
					}
					string tName = row.GetAttr("info:name");
					string tSqlTypeName = row.GetAttr("info:datatype");
					string tComment = row.GetAttr("info:description");
					string isEnumerable = "false";
					// Parameters default to nullable; tIsOptional is read from "info:required"
					// with false as its default.
					bool tIsNullable = StringUtil2.kd(row.GetAttr("info:isnullable"), true);
					bool tIsOptional = StringUtil2.kd(row.GetAttr("info:required"), false);
					// Wildcard "*" rows only mark wildcard output in GetProcedures and never
					// become parameters.
					if (tName.Equals("*")) {
						continue;
					}
					if (tName.EndsWith("#")) {
						tName = StringHelper.S(tName, 0, tName.Length - 1);
						isEnumerable = "true";
					}
					string tColumnSizeString = row.GetAttr("info:columnsize");
					// A missing or empty size becomes "2000".
					if ((tColumnSizeString == null) || (tColumnSizeString.Length <= 0)) {
						tColumnSizeString = "2000";
					}
					string tParamType = (type == null) ? null : type.ToUpper();
					// Input rows become "IN"; any other row takes its "other:paramType", or
					// "RESULT_COLUMN" when Tk holds for that value.
					if (StringHelper.i(tParamType, "input")) {
						tParamType = "IN";
					} else {
						string tHTTPParamType = row.GetAttr("other:paramType");
						tParamType = (StringUtil2.Tk(tHTTPParamType)) ? "RESULT_COLUMN" : tHTTPParamType;
					}
					ItemList<string> extraInfo = new ItemList<string>();
					DataAccessBase2.SetKeyValue(extraInfo, "IsArray", isEnumerable);
					string streamInput = row.GetAttr("info:streaminput");
					if (!StringUtil2.Tk(streamInput)) {
						DataAccessBase2.SetKeyValue(extraInfo, "StreamInput", streamInput);
					}
					string tStreamOutput = row.GetAttr("info:streamoutput");
					if (!StringUtil2.Tk(tStreamOutput)) {
						DataAccessBase2.SetKeyValue(extraInfo, "StreamOutput", tStreamOutput);
					}
					if (StringUtil2.kC("output", type)) {
						DataAccessBase2.SetKeyValue(extraInfo, "IsResultOutput", "true");
					}
					// Enumerated values are read from "info:value#1" to "info:value#n", where n is
					// the count for "info:value", and joined with commas, e.g. "a,b,c".
					int enumerableValueCount = row.GetAttrCount("info:value");
					if (enumerableValueCount > 0) {
						TextBuilder2 tValueString = new TextBuilder2();
						tValueString.t(0);
						for (int valueIndex = 1; valueIndex <= enumerableValueCount; ++valueIndex) {
							if (valueIndex > 1) {
								tValueString.nwd(",");
							}
							tValueString.nwd(row.GetAttr("info:value#" + valueIndex));
						}
						DataAccessBase2.SetKeyValue(extraInfo, "values", tValueString.ToString());
					}
					string tDefault = row.GetAttr("info:default");
					if (tDefault != null) {
						DataAccessBase2.SetKeyValue(extraInfo, "default", tDefault);
					}
					string[] tOtherAttrs = row.ListAttrs("other:*");
					for (int attrIndex = 0; attrIndex < tOtherAttrs.Length; ++attrIndex) {
						DataAccessBase2.SetKeyValue(extraInfo, tOtherAttrs[attrIndex], row.GetAttr(tOtherAttrs[attrIndex]));
					}
					// The options are read again for each row, and the reassigned catalog and
					// schema persist for the remaining rows.
					if ((StringUtil2.Tk(catalog)) || (!connection.GetDbOptionFlag(DbOptions.SupportsMultipleCatalogs, false))) {
						catalog = connection.GetCatalogName();
					}
					if ((StringUtil2.Tk(schema)) || (!connection.GetDbOptionFlag(DbOptions.SupportsMultipleSchemas, false))) {
						schema = connection.GetSchemaName();
					}
					// Ordinals start at 0 and count only the rows added in this call.
					parameters.Add(TimeConstants.K(catalog, schema, tProcName, tName, tParamType, tIsNullable, tIsOptional, tSqlTypeName, tColumnSizeString, null, tComment, tOrdinal++, extraInfo));
				}
			}
		}
		/// <summary>
		/// Lists tables from .rsd scripts and then appends next-layer tables whose lowercase keys
		/// are not yet present, so a script table hides a next-layer table with the same catalog,
		/// schema and name.
		/// </summary>
		private TableInfo[] GetScriptTables(string catalogName, string schemaName, string tableName, string[] tableTypes) {
			MetadataSource s = GetRequestContext();
			ItemList<MIRORELItem> filelist = s.r();
			VariableDictionary<string, TableInfo> tHashTable = new VariableDictionary<string, TableInfo>();
			ItemList<TableInfo> returnInfo;
			InternalTableResolver tTableCache = new InternalTableResolver();
			int tScriptTypes = GetEnabledScriptTypes();
			using (ItemEnumerator<MIRORELItem> enumerator = filelist.a()) {
				while (enumerator.MoveNext()) {
					string tFilename = enumerator.Current.GetAttr("mirorel:filename");
					if (StringUtil2.EA(tFilename, ".rsd", true)) {
						OperationDefinition tScript = s.u(tFilename, tScriptTypes);
						if ((tScript != null) && (!IsInternalScript(tScript))) {
							CacheInfo tMethod = s.t(tScript).rootBlock.g();
							if (tMethod != null) {
								string tName;
								if (MetadataSource.l == tScript.H) {
									tName = tMethod.jqx.Replace(" ", "");
								} else {
									tName = GetFileBaseName(tFilename);
								}
								bool isHidden = false;
								ItemList<string> extraInfo = new ItemList<string>();
								string tCatalog = null;
								string tSchema = null;
								string tTableType = null;
								if ((tMethod.jri != null) && (tMethod.jri.c() > 0)) {
									// A script whose method attributes contain "isinternal" with
									// any value is skipped, in addition to the text test in
									// IsInternalScript.
									if (tMethod.jri.ContainsKey("isinternal")) {
										continue;
									}
									// Recognized attributes fill hidden, catalog, schema and table
									// type; any other attribute is kept in extra info as
									// "other:<name>".
									AttributeEnumerator items = tMethod.jri.E();
									while (items.nwb()) {
										string tName2 = (string) items.nwm();
										string tValue = (string) tMethod.jri.k(tName2);
										if (StringUtil2.kC("IsHidden", tName2)) {
											isHidden = StringUtil2.kd(tValue, false);
										} else {
											if (StringUtil2.kC("catalog", tName2)) {
												tCatalog = tValue;
											} else {
												if (StringUtil2.kC("schema", tName2)) {
													tSchema = tValue;
												} else {
													if (StringUtil2.kC("tabletype", tName2)) {
														tTableType = tValue;
													} else {
														DataAccessBase2.SetKeyValue(extraInfo, "other:" + tName2, tValue);
													}
												}
											}
										}
									}
								}
								// Scripts of the type enabled by "FILE" also report their d value
								// as the "Location" extra info.
								if (tScript.H == MetadataSource.ith) {
									DataAccessBase2.SetKeyValue(extraInfo, "Location", tScript.d);
								}
								// Without an explicit tabletype, the type is derived from the
								// script's methods, so a bad method list throws from GetTableType.
								if (StringUtil2.Tk(tTableType)) {
									tTableType = GetTableType(tMethod.jrb);
								}
								if ((tableTypes == null) || (StringUtil2.ki(tableTypes, tTableType))) {
									if ((tableName == null) || (StringUtil2.kC(tableName, tName))) {
										string tRemark = StringUtil2.Tk(tMethod.jrc) ? null : tMethod.jrc;
										string tDescription = StringUtil2.Tk(tMethod.jra) ? "" : tMethod.jra;
										string tCatalogNew = tCatalog;
										string tSchemaNew = tSchema;
										string tiCatalogName = connection.GetCatalogName();
										string tiSchemaName = connection.GetSchemaName();
										// Catalog order: the script's own, then the caller's when
										// multiple catalogs are supported and a catalog was given,
										// then the connection's. E.g. no script catalog, support
										// on and the caller asks for "Sales", so the table is
										// reported under "Sales".
										if (!StringUtil2.Tk(tCatalog)) {
											tCatalogNew = tCatalog;
										} else {
											if ((this.supportsMultipleCatalogs) && (!StringUtil2.Tk(catalogName))) {
												tCatalogNew = catalogName;
											} else {
												tCatalogNew = tiCatalogName;
											}
										}
										if (!StringUtil2.Tk(tSchema)) {
											tSchemaNew = tSchema;
										} else {
											if ((this.supportsMultipleSchemas) && (!StringUtil2.Tk(schemaName))) {
												tSchemaNew = schemaName;
											} else {
												tSchemaNew = tiSchemaName;
											}
										}
										// The resolved names are filtered against the caller's
										// values afterwards, so a script that names another
										// catalog is excluded.
										if ((StringUtil2.Tk(catalogName)) || (StringUtil2.kC(tCatalogNew, catalogName))) {
											if ((StringUtil2.Tk(schemaName)) || (StringUtil2.kC(tSchemaNew, schemaName))) {
												TableInfo one = new TableInfo(tCatalogNew, tSchemaNew, tName, tTableType, tRemark, tDescription, isHidden, extraInfo);
												// The key is kept so next-layer tables with the same
												// lowercase key are left out below.
												tHashTable.S(GetTableKey(one), one);
												tTableCache.u(one);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			tTableCache.u();
			returnInfo = tTableCache.o();
			if (nextDataAccess != null) {
				TableInfo[] tablelist = nextDataAccess.GetTables(catalogName, schemaName, tableName, tableTypes);
				if (tablelist != null) {
					foreach (TableInfo table in tablelist) {
						if (!tHashTable.ContainsKey(GetTableKey(table))) {
							returnInfo.Add(table);
							tHashTable.S(GetTableKey(table), table);
						}
					}
				}
			}
			return returnInfo.l(typeof(TableInfo)) as TableInfo[];
		}
		/// <summary>
		/// Joins the non-blank parts with dots and lowercases the result, e.g. Sales, dbo, Orders
		/// and Id give "sales.dbo.orders.id"; blank parts are left out rather than left empty.
		/// </summary>
		private static string GetColumnKey(ColumnInfo column) {
			TextBuilder2 s = new TextBuilder2();
			if (!StringUtil2.Tk(column.GetCatalogName())) {
				s.nwd(column.GetCatalogName() + ".");
			}
			if (!StringUtil2.Tk(column.GetSchemaName())) {
				s.nwd(column.GetSchemaName() + ".");
			}
			if (!StringUtil2.Tk(column.GetTableName())) {
				s.nwd(column.GetTableName() + ".");
			}
			if (!StringUtil2.Tk(column.GetColumnName())) {
				s.nwd(column.GetColumnName());
			}
			return s.ToString().ToLower();
		}
		/// <summary>
		/// The "InternalTableName" extra info, when present, replaces the table name in the key.
		/// </summary>
		private static string GetTableKey(TableInfo table) {
			TextBuilder2 builder = new TextBuilder2();
			if (!StringUtil2.Tk(table.GetCatalogName())) {
				builder.nwd(table.GetCatalogName() + ".");
			}
			if (!StringUtil2.Tk(table.GetSchemaName())) {
				builder.nwd(table.GetSchemaName() + ".");
			}
			string tTableName = table.GetExtraInfo("InternalTableName");
			if (tTableName == null) {
				tTableName = table.GetTableName();
			}
			builder.nwd(tTableName);
			return builder.ToString().ToLower();
		}
		/// <summary>
		/// Derives the table type from a methods list. Empty gives "TABLE"; a single method must be
		/// GET and gives "VIEW". A list must contain GET, and it is "TABLE" if it also has POST,
		/// MERGE or DELETE, otherwise "VIEW"; e.g. "GET,POST" gives TABLE and "GET,GETDELETED"
		/// gives VIEW.
		/// </summary>
		private static string GetTableType(string methods) {
			if (StringUtil2.Tk(methods)) {
				return "TABLE";
			}
			if (!methods.Contains(",")) {
				if (StringHelper.i(methods, "GET")) {
					return "VIEW";
				}
				// Any other single method, such as "POST", raises a connection error naming it.
				throw ErrorFactory.Y("ConnectionException", "Invalid method {0} found in the script.", methods);
			}
			bool findGet = false;
			bool findPost = false;
			bool findMerge = false;
			bool findDelete = false;
			foreach (string s in StringUtil2.EY(methods, true, ", ")) {
				if (StringHelper.i(s, "GET")) {
					findGet = true;
				} else {
					if (StringHelper.i(s, "GETDELETED")) {
						continue;
					}
					if (StringHelper.i(s, "POST")) {
						findPost = true;
					} else {
						if (StringHelper.i(s, "MERGE")) {
							findMerge = true;
						} else {
							if (StringHelper.i(s, "DELETE")) {
								findDelete = true;
							}
						}
					}
				}
			}
			if (!findGet) {
				throw ErrorFactory.Y("ConnectionException", "Invalid method {0} found in the script.", methods);
			}
			if (!findPost && !findMerge && !findDelete) {
				return "VIEW";
			}
			return "TABLE";
		}
		/// <summary>
		/// Builds the script-type bit mask passed to every script lookup. With no
		/// EnabledScriptTypes value all three types are enabled; otherwise FILE, BUILDIN and
		/// CUSTOMIZED each add their flag, other names add nothing, and a value with none of them
		/// gives 0.
		/// </summary>
		private int GetEnabledScriptTypes() {
			string tValue = connection.GetConnectionProperty("EnabledScriptTypes");
			int tScriptTypes;
			if (StringUtil2.Tk(tValue)) {
				tScriptTypes = MetadataSource.ith | MetadataSource.l | MetadataSource.x;
			} else {
				string[] tTypeArray = StringUtil2.LN(tValue, ",");
				tScriptTypes = 0;
				if (StringUtil2.kA(tTypeArray, "FILE") > -1) {
					tScriptTypes |= MetadataSource.ith;
				}
				if (StringUtil2.kA(tTypeArray, "BUILDIN") > -1) {
					tScriptTypes |= MetadataSource.l;
				}
				if (StringUtil2.kA(tTypeArray, "CUSTOMIZED") > -1) {
					tScriptTypes |= MetadataSource.x;
				}
			}
			return tScriptTypes;
		}
		/// <summary>
		/// Compares the name with each entry through kC and stops at the first match.
		/// </summary>
		private static bool IsKnownAttribute(string attrName) {
			for (int i = 0; i < knownAttributes.Length; i++) {
				if (StringUtil2.kC(knownAttributes[i], attrName)) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Builds the list only once; the array is shared by every instance for the rest of the
		/// process.
		/// </summary>
		private static void InitializeKnownAttributes() {
			if (knownAttributes == null) {
				knownAttributes = new string[] {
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
		/// <summary>
		/// Turns a parsed .rsd script into the item cached by GetScriptInfo. Method fields become
		/// "mirorel:" attributes, method attributes become "other:" ones, and value blocks under
		/// root directives become "set:" attributes that ExecuteQuery copies into query settings.
		/// </summary>
		private static MIRORELItem BuildScriptInfo(MirorelScriptRunner script) {
			MIRORELItem info;
			info = ItemFactory.CreateEmptyItem();
			CacheInfo method = script.rootBlock.g();
			if (method != null) {
				info.SetAttr("mirorel:opname", method.f);
				info.SetAttr("mirorel:methods", method.jrb);
				info.SetAttr("mirorel:properties", method.jrc);
				info.SetAttr("mirorel:description", method.jra);
				// Copying these into "other:" is what lets CanExecute find "other:ispseudotable"
				// on the cached item.
				if (method.jri != null && method.jri.c() > 0) {
					AttributeEnumerator items = method.jri.E();
					while (items.nwb()) {
						string key = (string) items.nwm();
						info.SetAttr("other:" + key, (string) method.jri.k(key));
					}
				}
			}
			if (script.rootElement != null) {
				for (int i = 0; i < script.rootElement.l(); i++) {
					ElementNode node = script.rootElement.l(i);
					if (node != null && node.Q is RootDirective) {
						for (int j = 0; j < node.l(); j++) {
							ElementNode child = node.l(j);
							if (child != null && child.Q is ScriptValueBlock) {
								string attrName = null;
								string attrValue = null;
								foreach (object k in child.jpm) {
									if (k is ScriptAttribute) {
										ScriptAttribute attribute = (ScriptAttribute) k;
										if (StringUtil2.kC("attr", attribute.GetLocalName())) {
											attrName = attribute.GetValue();
										} else {
											if (StringUtil2.kC("value", attribute.GetLocalName())) {
												attrValue = attribute.GetValue();
											}
										}
									}
								}
								// A value block is kept only when it has a name for which Tk does
								// not hold and a non-null value; an empty value is still kept.
								if (!StringUtil2.Tk(attrName) && attrValue != null) {
									info.SetAttr("set:" + attrName, attrValue);
								}
							}
						}
					}
				}
			}
			return info;
		}
		/// <summary>
		/// Lists the schemas a procedure is reported under. Which source is used depends on whether
		/// SH reports multiple catalogs and multiple schemas for the connection, and a null filter
		/// accepts everything.
		/// </summary>
		private SchemaInfo[] GetMatchingSchemas(string catalogFilter, string schemaFilter) {
			ItemList<SchemaInfo> tSchemaCache = new ItemList<SchemaInfo>();
			string tCatalogName = connection.GetCatalogName();
			string tSchemaName = connection.GetSchemaName();
			if ((connection.SH(DbOptions.SupportsMultipleCatalogs)) && (connection.SH(DbOptions.SupportsMultipleSchemas))) {
				CatalogInfo[] catalogs = connection.GetCatalogs();
				// A null catalog array still runs one pass with a null catalog name, so schemas
				// are fetched once without a catalog.
				int totalCatalogs = (catalogs == null) ? 1 : catalogs.Length;
				for (int i = 0; i < totalCatalogs; ++i) {
					string catalogName = null;
					if (catalogs != null) {
						catalogName = catalogs[i].GetCatalogName();
						if ((catalogFilter != null) && (!StringUtil2.kC(catalogFilter, catalogName))) {
							continue;
						}
					}
					SchemaInfo[] schemas = connection.GetSchemas(catalogName);
					for (int s = 0; (schemas != null) && (s < schemas.Length); ++s) {
						SchemaInfo schema = schemas[s];
						if ((schemaFilter == null) || (StringUtil2.kC(schemaFilter, schema.GetSchemaName()))) {
							// A schema with no catalog takes the catalog it was listed under.
							if (schema.GetCatalogName() == null) {
								schema = EvdeFen.Sql.SchemaInfo.CreateFrom(schema, catalogName, schema.GetSchemaName());
							}
							tSchemaCache.Add(schema);
						}
					}
				}
			} else {
				// Only multiple catalogs: the connection's schema name is paired with each
				// matching catalog.
				if (connection.SH(DbOptions.SupportsMultipleCatalogs)) {
					CatalogInfo[] catalogs = connection.GetCatalogs();
					if ((catalogs != null) && (catalogs.Length != 0)) {
						foreach (CatalogInfo catalog in catalogs) {
							if ((catalogFilter == null) || (StringUtil2.kC(catalogFilter, catalog.GetCatalogName()))) {
								if ((schemaFilter == null) || (StringUtil2.kC(schemaFilter, tSchemaName))) {
									tSchemaCache.Add(new SchemaInfo(catalog.GetCatalogName(), tSchemaName, null));
								}
							}
						}
					}
				} else {
					// Only multiple schemas: the schemas of the connection's catalog are listed,
					// and the catalog filter is tested against that catalog name.
					if (connection.SH(DbOptions.SupportsMultipleSchemas)) {
						SchemaInfo[] schemas = connection.GetSchemas(tCatalogName);
						for (int i = 0; (schemas != null) && (i < schemas.Length); ++i) {
							SchemaInfo schema = schemas[i];
							if ((catalogFilter == null) || (StringUtil2.kC(catalogFilter, tCatalogName))) {
								if (schema.GetCatalogName() == null) {
									schema = EvdeFen.Sql.SchemaInfo.CreateFrom(schema, tCatalogName, schema.GetSchemaName());
								}
								if ((schemaFilter == null) || (StringUtil2.kC(schemaFilter, schema.GetSchemaName()))) {
									tSchemaCache.Add(schema);
								}
							}
						}
					} else {
						// Neither option: at most one entry, made of the connection's catalog and
						// schema names, which either filter can exclude.
						if ((catalogFilter == null) || (StringUtil2.kC(catalogFilter, tCatalogName))) {
							if ((schemaFilter == null) || (StringUtil2.kC(schemaFilter, tSchemaName))) {
								tSchemaCache.Add(new SchemaInfo(tCatalogName, tSchemaName, null));
							}
						}
					}
				}
			}
			return tSchemaCache.S();
		}
	}
}

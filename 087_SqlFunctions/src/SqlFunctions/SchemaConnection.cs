/*
 * Exposes a data source's catalog, schema, table, column, index and procedure metadata, its
 * transaction control and its statement execution, mostly by running named .rsd scripts that
 * GetScriptPath resolves through the query executor. Many operations first try their script and
 * otherwise fall back to the wrapped innerDataAccess. Some combine both sources instead:
 * GetCatalogs and GetSchemas put the inner results first, while GetProcedures puts them last.
 * GetColumns and Connect can also write schema files, and they share the generatingSchema flag so
 * that generation is not nested. BuildColumns turns script rows into ColumnInfo objects and is
 * also reachable from inside the assembly.
 */
using System;
using System.Text;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Data access layer that routes metadata and transaction calls to sys_* scripts and falls back
	/// to innerDataAccess, the delegate the base class holds.
	/// </summary>
	internal class SchemaConnection : DataAccessBase {
		/// <summary>
		/// Property names handed to KeyValueListBuilder in BuildColumns. The array is static, so it
		/// is shared by every instance and built lazily by EnsureColumnPropertyKeys.
		/// </summary>
		private static string[] columnPropertyKeys;

		/// <summary>
		/// Set while GetColumns or Connect is generating schema files. If either method is
		/// re-entered during generation, the flag makes the inner call skip the generation block.
		/// </summary>
		private bool generatingSchema;

		/// <summary>
		/// The connection object is cast through object to IDataContext for the base constructor,
		/// so it must also implement that interface or the cast fails at run time.
		/// </summary>
		public SchemaConnection(EvdeFen.Sql.IDataConnection dataConnection, EvdeFen.Sql.IDataAccess dataAccess)
			: base((IDataContext)(object)dataConnection, dataAccess) { }

		/// <summary>
		/// Appends ".rsd" to the name, asks the query executor for its location, and joins the
		/// location's FilePath with the file name. It returns null when no location is known, and
		/// every caller tests the result with StringUtil2.ge before choosing its script branch.
		/// </summary>
		private string GetScriptPath(string name) {
			string json = name + ".rsd";
			SchemaLocation location = GetQueryExecutor().m(json);
			if (location == null) {
				return null;
			}
			return StringUtil2.cB(location.FilePath, json);
		}

		/// <summary>
		/// Reads the autocommit column of the first row the script returns. When the script path is
		/// usable but yields no rows, the method returns true without consulting the inner data
		/// access.
		/// </summary>
		public override bool GetAutoCommit() {
			string jSONTable = GetScriptPath("sys_transaction");
			if (!StringUtil2.ge(jSONTable)) {
				SynchronizedHashtable parameters = new SynchronizedHashtable();
				parameters.Put("Verb", "GETAUTOCOMMIT");
				// Only the Verb parameter tells the shared sys_transaction script which operation
				// to run, so each transaction method passes a different verb to the same file.
				ItemList<DataRow2> rows = RunQuery(null, null, null, 0, jSONTable, parameters, 0, (ExecuteFlags)1);
				if (rows != null && rows.CM() > 0) {
					return StringUtil2.cS(rows.hx(0).UM("autocommit"), true);
				}
			}
			else if (innerDataAccess != null) {
				return innerDataAccess.GetAutoCommit();
			}
			// Also the result when there is neither a usable script path nor an inner data access.
			return true;
		}

		/// <summary>
		/// Sends the flag as the strings "true" or "false". Without a script path or an inner
		/// delegate, the call does nothing.
		/// </summary>
		public override void SetAutoCommit(bool autoCommit) {
			string jSONTable = GetScriptPath("sys_transaction");
			if (!StringUtil2.ge(jSONTable)) {
				SynchronizedHashtable parameters = new SynchronizedHashtable();
				parameters.Put("Verb", "SETAUTOCOMMIT");
				parameters.Put("AutoCommit", autoCommit ? "true" : "false");
				RunQuery(null, null, null, 0, jSONTable, parameters, 0, (ExecuteFlags)1);
			}
			else if (innerDataAccess != null) {
				innerDataAccess.SetAutoCommit(autoCommit);
			}
		}

		/// <summary>
		/// The begin, commit and rollback methods follow one pattern: they send the matching verb
		/// to sys_transaction when its path passes the check, otherwise they forward to
		/// innerDataAccess, and otherwise they silently do nothing.
		/// </summary>
		public override void BeginTransaction() {
			string jSONTable = GetScriptPath("sys_transaction");
			if (!StringUtil2.ge(jSONTable)) {
				SynchronizedHashtable parameters = new SynchronizedHashtable();
				parameters.Put("Verb", "BEGIN");
				RunQuery(null, null, null, 0, jSONTable, parameters, 0, (ExecuteFlags)1);
			}
			else if (innerDataAccess != null) {
				innerDataAccess.BeginTransaction();
			}
		}

		public override void CommitTransaction() {
			string jSONTable = GetScriptPath("sys_transaction");
			if (!StringUtil2.ge(jSONTable)) {
				SynchronizedHashtable parameters = new SynchronizedHashtable();
				parameters.Put("Verb", "COMMIT");
				RunQuery(null, null, null, 0, jSONTable, parameters, 0, (ExecuteFlags)1);
			}
			else if (innerDataAccess != null) {
				innerDataAccess.CommitTransaction();
			}
		}

		public override void RollbackTransaction() {
			string jSONTable = GetScriptPath("sys_transaction");
			if (!StringUtil2.ge(jSONTable)) {
				SynchronizedHashtable parameters = new SynchronizedHashtable();
				parameters.Put("Verb", "ROLLBACK");
				RunQuery(null, null, null, 0, jSONTable, parameters, 0, (ExecuteFlags)1);
			}
			else if (innerDataAccess != null) {
				innerDataAccess.RollbackTransaction();
			}
		}

		/// <summary>
		/// Never asks the script. Without an inner delegate it returns -1, and SetIsolationLevel
		/// maps that same value to REPEATABLE READ.
		/// </summary>
		public override int GetIsolationLevel() {
			if (innerDataAccess != null) {
				return innerDataAccess.GetIsolationLevel();
			}
			return -1;
		}

		/// <summary>
		/// Translates the numeric level into a named level for the script. For example, 4096
		/// becomes "READ COMMITTED" and 1048576 becomes "SERIALIZABLE". Any value outside the five
		/// listed cases throws before the script runs, but only on the script route; the inner
		/// route forwards the number unchanged.
		/// </summary>
		public override void SetIsolationLevel(int isolationLevel) {
			string jSONTable = GetScriptPath("sys_transaction");
			if (!StringUtil2.ge(jSONTable)) {
				SynchronizedHashtable parameters = new SynchronizedHashtable();
				parameters.Put("Verb", "SETISOLATIONLEVEL");
				switch (isolationLevel) {
				case 256:
					parameters.Put("IsolationLevel", "READ UNCOMMITTED");
					break;
				case 4096:
					parameters.Put("IsolationLevel", "READ COMMITTED");
					break;
				case -1:
				case 65536:
					parameters.Put("IsolationLevel", "REPEATABLE READ");
					break;
				case 1048576:
					parameters.Put("IsolationLevel", "SERIALIZABLE");
					break;
				default:
					throw new ProviderException("ConnectionException", ErrorFactory2.b("Feature is not supported.", Array.Empty<object>()));
				}
				RunQuery(null, null, null, 0, jSONTable, parameters, 0, (ExecuteFlags)1);
			}
			else if (innerDataAccess != null) {
				innerDataAccess.SetIsolationLevel(isolationLevel);
			}
		}

		public override void Reset() {
		}

		/// <summary>
		/// Merges the two sources: inner catalogs come first, then one CatalogInfo per script row.
		/// If sys_catalogs cannot be resolved, the method throws even when the inner delegate
		/// already supplied catalogs.
		/// </summary>
		public override CatalogInfo[] GetCatalogs() {
			ItemList<CatalogInfo> arrayList = new ItemList<CatalogInfo>();
			if (innerDataAccess != null) {
				CatalogInfo[] catalogs = innerDataAccess.GetCatalogs();
				if (catalogs != null) {
					foreach (CatalogInfo catalogInfo in catalogs) {
						arrayList.Add(catalogInfo);
					}
				}
			}
			string jSONTable = GetScriptPath("sys_catalogs");
			if (!StringUtil2.ge(jSONTable)) {
				ItemList<DataRow2> rows = RunQuery(null, null, null, 0, jSONTable, null, 0, (ExecuteFlags)4);
				if (rows != null) {
					KeyValueListBuilder rsdx = new KeyValueListBuilder(null);
					using (ItemEnumerator2<DataRow2> enumerator = rows.i()) {
						while (enumerator.MoveNext()) {
							DataRow2 row = enumerator.Current;
							string text = row.UM("BaseCatalogName");
							// The row's name/value pairs become the catalog's property list.
							// KeyValueListBuilder gets no key list here, unlike in BuildColumns.
							ItemList<string> arrayList2 = (ItemList<string>)rsdx.CollectPairs(row);
							arrayList.Add(new CatalogInfo(text, arrayList2));
						}
					}
				}
			} else {
				throw ErrorFactory2.d("ConnectionException", "Invalid object name '{0}'.", new object[] { "sys_catalogs.rsd" });
			}
			return arrayList.f(typeof(EvdeFen.Sql.CatalogInfo));
		}

		/// <summary>
		/// Same merge order as GetCatalogs. The catalog filter goes to the script only when it is
		/// non-null, and the inner call receives it as given.
		/// </summary>
		public override SchemaInfo[] GetSchemas(string catalog) {
			ItemList<SchemaInfo> arrayList = new ItemList<SchemaInfo>();
			if (innerDataAccess != null) {
				SchemaInfo[] schemas = innerDataAccess.GetSchemas(catalog);
				if (schemas != null) {
					foreach (SchemaInfo schemaInfo in schemas) {
						arrayList.Add(schemaInfo);
					}
				}
			}
			string jSONTable = GetScriptPath("sys_schemas");
			if (!StringUtil2.ge(jSONTable)) {
				SynchronizedHashtable parameters = new SynchronizedHashtable();
				if (catalog != null) {
					parameters.Put("CatalogName", catalog);
				}
				ItemList<DataRow2> rows = RunQuery(null, null, null, 0, jSONTable, parameters, 0, (ExecuteFlags)4);
				if (rows != null) {
					using (ItemEnumerator2<DataRow2> enumerator = rows.i()) {
						while (enumerator.MoveNext()) {
							DataRow2 row = enumerator.Current;
							// Uses the local CollectProperties rather than KeyValueListBuilder, so
							// the list holds every non-null value of the row as flat name/value
							// pairs.
							ItemList<string> arrayList2 = CollectProperties(row);
							arrayList.Add(new SchemaInfo(row.UM("BaseCatalogName"), row.UM("BaseSchemaName"), arrayList2));
						}
					}
				}
			} else {
				throw ErrorFactory2.d("ConnectionException", "Invalid object name '{0}'.", new object[] { "sys_schemas.rsd" });
			}
			return arrayList.f(typeof(EvdeFen.Sql.SchemaInfo));
		}

		/// <summary>
		/// A non-null script result wins even when it is empty, because GetTablesFromScript returns
		/// an array whenever its script path passes the check. The inner delegate is asked only
		/// when there is no such script.
		/// </summary>
		public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes) {
			TableInfo[] tableInfos = GetTablesFromScript(catalog, schema, table, tableTypes);
			if (tableInfos != null) {
				return tableInfos;
			}
			if (innerDataAccess != null) {
				return innerDataAccess.GetTables(catalog, schema, table, tableTypes);
			}

			return new TableInfo[0];
		}

		/// <summary>
		/// Gets columns from the script first and from the inner delegate only when there is no
		/// script path. When GenerateSchemaFiles is "OnUse", it then writes schema files for the
		/// tables involved. The result is never null: a missing result becomes an empty array.
		/// </summary>
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
			ColumnInfo[] columns = GetColumnsFromScript(catalog, schema, table);
			if (columns == null && innerDataAccess != null) {
				columns = innerDataAccess.GetColumns(catalog, schema, table);
			}
			if (!generatingSchema) {
				bool flag = false;
				try {
					generatingSchema = true;
					string connectionProperty = connection.GetConnectionProperty("GenerateSchemaFiles");
					bool ignore = connection.GetBoolOption("_ignore_generateschemafiles", false);
					if (StringUtil2.cF("OnUse", connectionProperty) && !ignore) {
						// L() is called only when e() is non-null, and flag records that, so the
						// finally block calls X() only to pair with an earlier L().
						if (GetSchemaFileOptions().e() != null) {
							GetSchemaFileOptions().L();
							flag = true;
						}
						// With no table given, one file is generated for each table seen in the
						// columns. If columns is null at this point, no file is generated.
						if (table == null) {
							string curCatalogName = null;
							string curSchemaName = null;
							string curTableName = null;
							for (int i = 0; columns != null && i < columns.Length; i++) {
								ColumnInfo columnInfo = columns[i];
								// Files are generated per run of consecutive columns. For example,
								// columns ordered T1,T1,T2,T1 trigger generation for T1, T2 and
								// then T1 again, because only the previous column's names are
								// remembered.
								if (!StringUtil2.ch(curTableName, columnInfo.GetTableName()) || !StringUtil2.ch(curSchemaName, columnInfo.GetSchemaName()) || !StringUtil2.ch(curCatalogName, columnInfo.GetCatalogName())) {
									GenerateSchemaFile(columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName());
									curCatalogName = columnInfo.GetCatalogName();
									curSchemaName = columnInfo.GetSchemaName();
									curTableName = columnInfo.GetTableName();
								}
							}
						}
						else {
							GenerateSchemaFile(catalog, schema, table);
						}
					}
				}
				finally {
					if (flag) {
						GetSchemaFileOptions().X();
					}
					// Cleared in finally, so an exception during generation does not leave later
					// calls permanently skipping generation.
					generatingSchema = false;
				}
			}
			if (columns != null) {
				return columns;
			}
			return new ColumnInfo[0];
		}

		/// <summary>
		/// Primary keys come only from the inner delegate. Without one the result is null, not an
		/// empty array.
		/// </summary>
		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
			if (innerDataAccess != null) {
				return innerDataAccess.GetPrimaryKeys(catalog, schema, table);
			}
			return null;
		}

		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int foreignKeyType) {
			ForeignKeyInfo[] array = null;
			if (innerDataAccess != null) {
				array = innerDataAccess.GetForeignKeys(catalog, schema, table, foreignKeyType);
			}
			return array;
		}

		/// <summary>
		/// Builds IndexInfo entries from sys_indexes rows. There is no inner fallback: a missing
		/// script throws KeyFormatException.
		/// </summary>
		public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
			ItemList<EvdeFen.Sql.IndexInfo> arrayList = new ItemList<EvdeFen.Sql.IndexInfo>();
			string jSONTable = GetScriptPath("sys_indexes");
			if (!StringUtil2.ge(jSONTable)) {
				ItemList<DataRow2> jSONRows = null;
				SynchronizedHashtable parameters = new SynchronizedHashtable();
				if (catalog != null) {
					parameters.Put("CatalogName", catalog);
				}
				if (schema != null) {
					parameters.Put("SchemaName", schema);
				}
				if (table != null) {
					parameters.Put("TableName", table);
				}
				try {
					jSONRows = RunQuery(null, null, null, 0, jSONTable, parameters, 0, (ExecuteFlags)1);
				}
				catch (ProviderException ex) {
					// For a case-sensitive connection, an error whose code matches "404" is
					// rethrown with a hint about identifier case. All other provider errors
					// propagate unchanged.
					if (connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.CaseSensitive, false) && StringUtil2.ch("404", ex.G())) {
						throw ErrorFactory2.c(ex.G(), new StringBuilder().Append(ex.P()).Append("\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.").ToString(), ex, new object[] { ConnectionDefaults.eln });
					}
					throw;
				}
				// Row-level catalog and schema names override the connection defaults only when
				// the matching multi-schema or multi-catalog option is on. The schema override
				// also needs multiple schemas to be supported.
				bool flag = connection.Cu(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas);
				bool flag2 = connection.Cu(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs);
				TypedHashtable<string, int> dictionary = new TypedHashtable<string, int>();
				int num = 0;
				using (ItemEnumerator2<DataRow2> enumerator = jSONRows.i()) {
					while (enumerator.MoveNext()) {
						DataRow2 jSONRow = enumerator.Current;
						// Reset to the connection defaults for each row, so one row's catalog or
						// schema never carries over to the next.
						string text = connection.GetCatalogName();
						string text2 = connection.GetSchemaName();
						if (flag || flag2) {
							if (jSONRow.UM("BaseCatalogName") != null) {
								text = jSONRow.UM("BaseCatalogName");
							}
							if (flag && jSONRow.UM("BaseSchemaName") != null) {
								text2 = jSONRow.UM("BaseSchemaName");
							}
						}
						if (jSONRow.UM("TableName") != null) {
							// This overwrites the table argument itself, so a later row without
							// TableName keeps the previous row's table name.
							table = jSONRow.UM("TableName");
						}
						string columnName = jSONRow.UM("ColumnName");
						string indexName = jSONRow.UM("IndexName");
						int indexType = StringUtil2.z(jSONRow.UM("IndexType"), 3);
						bool flag3 = StringUtil2.cS(jSONRow.UM("IsKey"), false);
						// A key index is always reported as unique, whatever IsUnique says.
						bool flag4 = flag3 || StringUtil2.cS(jSONRow.UM("IsUnique"), false);
						if (StringUtil2.ge(indexName)) {
							// An unnamed index gets a generated name built from catalog, schema
							// and table, plus "PRIMARYKEY" for key rows or the column name
							// otherwise.
							indexName = QueryRewriter.v(text, text2, table, flag3 ? "PRIMARYKEY" : columnName);
						}
						// Ordinal within each index name. For example, rows named ix, ix, pk, ix
						// give 0, 1, 0, 2: each name continues from its own last stored ordinal.
						if (dictionary.ContainsKey(indexName)) {
							num = dictionary.Get(indexName) + 1;
						}
						else {
							num = 0;
						}
						string json = jSONRow.UM("IndexSortOrder");
						if (json == null) {
							json = "A";
						}
						dictionary.Put(indexName, num);
						arrayList.Add(new EvdeFen.Sql.IndexInfo(ResolveCatalog(text), ResolveSchema(text2), table, indexName, columnName, flag4, flag3, indexType, json, num, null));
					}
				}
				return arrayList.f(typeof(EvdeFen.Sql.IndexInfo));
			}

			throw new KeyFormatException("Get_indexes is not supported.");
		}

		/// <summary>
		/// Script procedures come first, then the inner delegate's procedures are appended. Unlike
		/// GetIndexes, a missing script does not throw; it only contributes nothing.
		/// </summary>
		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
			ItemList<SpInfo> arrayList = new ItemList<SpInfo>();
			string jSONTable = GetScriptPath("sys_sps");
			if (!StringUtil2.ge(jSONTable)) {
				ItemList<DataRow2> jSONRows = null;
				SynchronizedHashtable parameters = new SynchronizedHashtable();
				if (catalog != null) {
					parameters.Put("CatalogName", catalog);
				}
				if (schema != null) {
					parameters.Put("SchemaName", schema);
				}
				if (procedure != null) {
					parameters.Put("ProcedureName", procedure);
				}
				try {
					jSONRows = RunQuery(null, null, null, 0, jSONTable, parameters, 0, (ExecuteFlags)1);
				}
				catch (ProviderException ex) {
					if (connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.CaseSensitive, false) && StringUtil2.ch("404", ex.G())) {
						throw ErrorFactory2.c(ex.G(), new StringBuilder().Append(ex.P()).Append("\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.").ToString(), ex, new object[] { ConnectionDefaults.eln });
					}
					throw;
				}
				KeyValueListBuilder rsdx = new KeyValueListBuilder(null);
				using (ItemEnumerator2<DataRow2> enumerator = jSONRows.i()) {
					while (enumerator.MoveNext()) {
						DataRow2 jSONRow = enumerator.Current;
						string text = jSONRow.UM("BaseCatalogName");
						string text2 = jSONRow.UM("BaseSchemaName");
						string className = jSONRow.UM("ProcedureName");
						string className2 = jSONRow.UM("ProcedureType");
						// A blank ProcedureType defaults to "PROCEDURE".
						if (StringUtil2.ge(className2)) {
							className2 = "PROCEDURE";
						}
						string description = jSONRow.UM("Description");
						// Filters the script rows locally. A row passes when no filter was given
						// or when the row has no name for that level, so rows without a catalog or
						// schema are kept under any filter.
						bool flag = catalog == null || text == null || StringHelper.n(catalog, text);
						bool flag2 = schema == null || text2 == null || StringHelper.n(schema, text2);
						if (flag && flag2) {
							ItemList<string> arrayList2 = (ItemList<string>)rsdx.CollectPairs(jSONRow);
							arrayList.Add(new SpInfo(ResolveCatalog(text), ResolveSchema(text2), className, className2, description, (IList<string>)arrayList2));
						}
					}
				}
			}
			if (innerDataAccess != null) {
				SpInfo[] procedures = innerDataAccess.GetProcedures(catalog, schema, procedure);
				if (procedures != null) {
					foreach (SpInfo item in procedures) {
						arrayList.Add(item);
					}
				}
			}
			return arrayList.f(typeof(EvdeFen.Sql.SpInfo));
		}

		/// <summary>
		/// With the sys_spparams script, returns only script parameters. The inner delegate is
		/// consulted only when there is no script.
		/// </summary>
		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
			string jSONTable = GetScriptPath("sys_spparams");
			if (!StringUtil2.ge(jSONTable)) {
				SynchronizedHashtable parts = new SynchronizedHashtable();
				SessionFactory.CreateSession().pU("description", "Stored procedure listing from sys script.");
				if (procedure != null) {
					parts.Put("ProcedureName", procedure);
				}
				if (catalog != null) {
					parts.Put("CatalogName", catalog);
				}
				if (schema != null) {
					parts.Put("SchemaName", schema);
				}
				ItemList<DataRow2> jSONRows = null;
				try {
					jSONRows = RunQuery(null, null, null, 0, jSONTable, parts, 0, (ExecuteFlags)1);
				}
				catch (ProviderException ex) {
					if (connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.CaseSensitive, false) && StringUtil2.ch("404", ex.G())) {
						throw ErrorFactory2.c(ex.G(), new StringBuilder().Append(ex.P()).Append("\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.").ToString(), ex, new object[] { ConnectionDefaults.eln });
					}
					throw;
				}
				int num = 0;
				ItemList<EvdeFen.Sql.SpParameterInfo> arrayList = new ItemList<EvdeFen.Sql.SpParameterInfo>();
				KeyValueListBuilder rsdx = new KeyValueListBuilder(null);
				using (ItemEnumerator2<DataRow2> enumerator = jSONRows.i()) {
					while (enumerator.MoveNext()) {
						DataRow2 jSONRow = enumerator.Current;
						string cat = jSONRow.UM("BaseCatalogName");
						string schemaName = jSONRow.UM("BaseSchemaName");
						string text = jSONRow.UM("ProcedureName");
						// Rows without a procedure name are skipped and consume no ordinal.
						if (StringUtil2.ge(text)) {
							continue;
						}
						string name = jSONRow.UM("ParameterName");
						string json3 = jSONRow.UM("Direction");
						string strType = jSONRow.UM("DataTypeName");
						string len = jSONRow.UM("ColumnSize");
						// A blank ColumnSize is replaced by the fixed default "2000".
						if (StringUtil2.ge(len)) {
							len = "2000";
						}
						string ptype = jSONRow.UM("NumericScale");
						string desc = jSONRow.UM("Description");
						bool nullable = StringUtil2.cS(jSONRow.UM("IsNullable"), true);
						bool required = StringUtil2.cS(jSONRow.UM("IsRequired"), false);
						ItemList<string> arrayList2 = (ItemList<string>)rsdx.CollectPairs(jSONRow);
						// The ordinal num++ runs across all returned rows, not per procedure. For
						// example, two parameters of P1 followed by one of P2 get ordinals 0, 1
						// and 2.
						arrayList.Add(SqlMetadataHelpers.CreateProcedureParameter(ResolveCatalog(cat), ResolveSchema(schemaName), text, name, json3, nullable, required, strType, len, ptype, desc, num++, arrayList2));
					}
				}
				return arrayList.f(typeof(EvdeFen.Sql.SpParameterInfo));
			}
			if (innerDataAccess != null) {
				return innerDataAccess.GetProcedureParameters(catalog, schema, procedure);
			}
			return new SpParameterInfo[0];
		}

		/// <summary>
		/// Routes CREATE, DROP and ALTER TABLE to the private handlers. Every other statement goes
		/// through the base ExecuteStatement with a sys_data or sys_call script. A null result from
		/// any route falls back to innerDataAccess.
		/// </summary>
		public override EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement stmt, EvdeFen.Sql.QueryParameterCollection parameters, int behavior) {
			EvdeFen.Sql.IResultSet resultSet = null;
			EvdeFen.Sql.SQLQuery query = stmt.GetQuery();
			EvdeFen.Sql.SqlParser sqlParser = query.GetQuery();
			// The query is rewritten with the parameters and the connection's time formats, unless
			// the behavior flags carry option 2.
			if (!FlagHelpers.HasOption2(behavior)) {
				QueryRewriter.s(sqlParser, parameters, connection.GetTimeFormats());
			}
			if (sqlParser.GetCreateTable() != null) {
				resultSet = ExecuteCreateTable(query);
			}
			else if (sqlParser.GetDrop() != null) {
				resultSet = ExecuteDropTable(query);
			}
			else if (sqlParser.GetAlterTable() != null) {
				resultSet = ExecuteAlterTable(query);
			}
			else {
				int commandType = query.GetCommandType();
				string text = DataAccessBase.GetStatementTableName(sqlParser, commandType);
				// Names recognised as deleted tables are reduced to their base table name before
				// being passed as the Table parameter.
				if (EvdeFen.Sql.SqlUtilities.IsDeletedTable(text)) {
					text = SqlMetadataHelpers.GetBaseTableName(text);
				}
				string sysTable;
				// Command type 1 that is not a stored procedure uses sys_data.rsd. Every other
				// command, including any stored procedure call, uses sys_call.rsd.
				if (commandType == 1 && !sqlParser.IsStoredProcedure()) {
					sysTable = StringUtil2.k(connection.lB(), "sys_data.rsd");
				}
				else {
					sysTable = StringUtil2.k(connection.lB(), "sys_call.rsd");
				}
				SynchronizedHashtable parameters2;
				// The first matching rule decides how the script parameters are built. When
				// QueryRewriter.Ml matches, they are empty. For command type 4 or a stored
				// procedure, they are built from procedure parameters. When RequiresInputArgs is
				// on, ArgumentBuilder builds them. Otherwise they are empty.
				if (QueryRewriter.Ml(connection, query)) {
					parameters2 = new SynchronizedHashtable();
				}
				else if (query.GetCommandType() == 4 || sqlParser.IsStoredProcedure()) {
					ProcedureParameterCollection transactionOp = null;
					// Only a CachingStatement can supply its engine statement; other statements
					// pass null.
					if (stmt is CachingStatement) {
						transactionOp = ((CachingStatement)stmt).GetEngineStatement();
					}
					parameters2 = BuildProcedureParameters(query, parameters, transactionOp);
				}
				else if (connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.RequiresInputArgs, false)) {
					parameters2 = new ArgumentBuilder(connection).a(query, parameters);
				}
				else {
					parameters2 = new SynchronizedHashtable();
				}
				if (parameters2 != null) {
					parameters2.Put("Table", text);
				}
				resultSet = base.ExecuteStatement(stmt, query, parameters, behavior, sysTable, parameters2);
			}
			if (resultSet == null && innerDataAccess != null) {
				resultSet = innerDataAccess.ExecuteQuery(stmt, parameters, behavior);
			}
			return resultSet;
		}

		/// <summary>
		/// Tests the inner delegate first. It then prefers an operation type set in
		/// TestConnectionOp, then the sys_connect script, and throws code "600" when none of these
		/// is available.
		/// </summary>
		public override void TestConnection() {
			if (innerDataAccess != null) {
				innerDataAccess.TestConnection();
			}
			System.Type testConnectionOp = (System.Type)connection.GetOption(EvdeFen.Sql.DbOptions.TestConnectionOp);
			// The configured option value is cast to a System.Type and instantiated through
			// StringUtil2.Qz as an OperationBase.
			OperationBase testConnectionOpObj = (testConnectionOp == null) ? null : ((OperationBase)StringUtil2.Qz(testConnectionOp));
			if (testConnectionOpObj != null) {
				GetQueryExecutor().j(null, null).NV(testConnectionOpObj);
			} else {
				string jSONTable = GetScriptPath("sys_connect");
				if (!StringUtil2.ge(jSONTable)) {
					RunQuery(null, null, null, 0, jSONTable, null, 0, (ExecuteFlags)4);
				} else {
					throw ErrorFactory2.d("600", "This provider does not support testing connections.", Array.Empty<object>());
				}
			}
		}

		/// <summary>
		/// Connects the inner delegate, runs sys_connect when connection pooling is on, and with
		/// GenerateSchemaFiles set to "OnStart" writes schema files for all tables and views.
		/// </summary>
		public override void Connect() {
			if (innerDataAccess != null) {
				innerDataAccess.Connect();
			}
			if (connection.Cu(EvdeFen.Sql.DbOptions.UseConnectionPooling)) {
				string file = "sys_connect.rsd";
				// The script runs when the file check on the joined path passes or when the schema
				// source reports the file through T.
				if (StringUtil2.e(StringUtil2.k(connection.lB(), file)) || GetSchemaSource().T(file)) {
					string jSONTable = StringUtil2.k(connection.lB(), file);
					RunQuery(null, null, null, 0, jSONTable, null, 0, (ExecuteFlags)4);
				}
			}
			if (!generatingSchema) {
				bool flag = false;
				try {
					generatingSchema = true;
					string connectionProperty = connection.GetConnectionProperty("GenerateSchemaFiles");
					bool ignore = connection.GetBoolOption("_ignore_generateschemafiles", false);
					if (StringUtil2.cF("OnStart", connectionProperty) && !ignore) {
						if (GetSchemaFileOptions().e() != null) {
							GetSchemaFileOptions().L();
							flag = true;
						}
						GenerateSchemaFiles(null, null);
					}
				}
				finally {
					if (flag) {
						GetSchemaFileOptions().X();
					}
					generatingSchema = false;
				}
			}
		}

		/// <summary>
		/// Disconnects the inner delegate first. Any failure of the sys_disconnect script is logged
		/// at INFO and swallowed, so the method does not throw from the script step.
		/// </summary>
		public override void Disconnect() {
			if (innerDataAccess != null) {
				innerDataAccess.Disconnect();
			}
			try {
				string jSONTable = GetScriptPath("sys_disconnect");
				if (!StringUtil2.ge(jSONTable)) {
					SynchronizedHashtable parameters = new SynchronizedHashtable();
					RunQuery(null, null, null, 0, jSONTable, parameters, 0, (ExecuteFlags)3);
				}
			}
			catch (Exception ex) {
				connection.LogMessage(ProviderException2.GetExceptionMessage(ex), 0, "INFO", "Connec");
			}
		}

		protected override IResultSet ExecuteStatement(IDataStatement stmt, SQLQuery query, QueryParameterCollection parameters, int behavior, string sysTable, SynchronizedHashtable jsonParameters) {
			return base.ExecuteStatement(stmt, query, parameters, behavior, sysTable, jsonParameters);
		}

		/// <summary>
		/// Converts script rows into ColumnInfo objects. Visible columns get ordinals 0..n-1 in row
		/// order, and hidden columns follow them. For example, rows A (visible), H (hidden), B
		/// (visible) give A=0, B=1, H=2. Hidden rows are dropped entirely unless includeHidden is
		/// true.
		/// </summary>
		internal ColumnInfo[] BuildColumns(string tableName, ItemList<DataRow2> fhElement2, bool includeHidden) {
			ItemList<EvdeFen.Sql.ColumnInfo> arrayList = new ItemList<EvdeFen.Sql.ColumnInfo>();
			ItemList<EvdeFen.Sql.ColumnInfo> arrayList2 = new ItemList<EvdeFen.Sql.ColumnInfo>();
			int num = 0;
			bool multipleSchemas = connection.Cu(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas);
			bool multipleCatalogs = connection.Cu(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs);
			bool nonefNormalize = connection.GetBoolOption("Normalizeschema", false);
			// Declared outside the loop and never reset, so a row without BaseCatalogName or
			// BaseSchemaName keeps the previous row's value, including any upper-casing already
			// applied.
			string text = connection.GetCatalogName();
			string text2 = connection.GetSchemaName();
			bool forceAsUpperCaseIdentifier = connection.lF();
			EnsureColumnPropertyKeys();
			KeyValueListBuilder rsdx = new KeyValueListBuilder(columnPropertyKeys);
			DataTypeDescriptor typeDescriptor = connection.vk();
			for (int i = 0; i < fhElement2.CM(); i++) {
				DataRow2 hElement = fhElement2.hx(i);
				string text3 = hElement.UM("DataTypeName");
				// DataTypeName is preferred, and SystemDataType is used when DataTypeName fails
				// the check.
				string text4 = (!StringUtil2.ge(text3)) ? text3 : hElement.UM("SystemDataType");
				string json3 = hElement.UM("References");
				bool flag = !StringUtil2.ge(json3);
				bool flag2 = StringUtil2.cS(hElement.UM("IsKey"), false);
				bool flag3 = StringUtil2.cS(hElement.UM("IsReadOnly"), false);
				bool flag4 = StringUtil2.cS(hElement.UM("IsDBGenerated"), false);
				bool autoIncrement = StringUtil2.cS(hElement.UM("IsAutoIncrement"), false);
				string text5 = hElement.UM("NumericScale");
				if (text5 == null) {
					text5 = hElement.UM("NumericScale");
				}
				if (text5 == null) {
					// When NumericScale is absent, the scale falls back to decimal_digits and then
					// to scale. Precision falls back from NumericPrecision to precision.
					text5 = hElement.UM("decimal_digits");
				}
				if (text5 == null) {
					text5 = hElement.UM("scale");
				}
				string text6 = hElement.UM("NumericPrecision");
				if (text6 == null) {
					text6 = hElement.UM("precision");
				}
				EvdeFen.Sql.ResultDataType resultDataType;
				int type;
				int num2;
				int num3;
				int value;
				string text7 = FilterIgnoredTypes(text4);
				string text8 = hElement.UM("ColumnSize");
				// "longvarchar" columns always take defaultLongVarCharSize. Otherwise the size
				// comes from ColumnSize via StringUtil2.z with -1 as fallback, and -1 is also used
				// when ColumnSize is absent.
				int num4 = (!StringUtil2.ch("longvarchar", text4)) ? ((text8 == null) ? (-1) : (StringUtil2.z(text8, -1))) : (defaultLongVarCharSize);
				// When FilterIgnoredTypes returns null, the column is exposed as "string" with
				// type code 16. Only the column size is kept from the descriptor; precision and
				// scale become 0.
				if (text7 == null) {
					type = SqlMetadataHelpers.TypeNameToCode(text4);
					try {
						// The key-or-reference flag is passed to the type descriptor, and any
						// descriptor error is rewrapped as a ProviderException tagged
						// "DataTypeDescriptor".
						resultDataType = typeDescriptor.GetResultType(type, num4, text6, text5, flag2 || flag);
					}
					catch (Exception exception) {
						throw new ProviderException("DataTypeDescriptor", StringUtil2.QA(exception), exception);
					}
					num2 = resultDataType.ColumnSize;
					num3 = 0;
					value = 0;
					text7 = "string";
					type = 16;
				}
				else {
					type = SqlMetadataHelpers.TypeNameToCode(text7);
					try {
						resultDataType = typeDescriptor.GetResultType(type, num4, text6, text5, flag2 || flag);
					}
					catch (Exception exception2) {
						throw new ProviderException("DataTypeDescriptor", StringUtil2.QA(exception2), exception2);
					}
					num2 = resultDataType.ColumnSize;
					num3 = resultDataType.Precision;
					value = resultDataType.Scale;
				}
				string text9 = hElement.UM("IsNullable");
				if (text9 == null) {
					text9 = hElement.UM("is_nullable");
				}
				// Nullability defaults to the opposite of IsKey, and IsOwnedByDB defaults to being
				// both key and read-only. Both defaults apply only when the row gives no value.
				bool flag5 = StringUtil2.cS(text9, !flag2);
				bool flag6 = StringUtil2.cS(hElement.UM("IsOwnedByDB"), flag2 && flag3);
				bool value2 = StringUtil2.cS(hElement.UM("IsHidden"), false);
				// With Normalizeschema on, a column whose Normalized value is set and does not
				// read as true is treated as hidden.
				if (!value2 && nonefNormalize) {
					string text10 = hElement.UM("Normalized");
					if (!StringUtil2.ge(text10) && !StringUtil2.cS(text10, true)) {
						value2 = true;
					}
				}
				if (includeHidden || !value2) {
					if (multipleSchemas || multipleCatalogs) {
						if (hElement.UM("BaseCatalogName") != null) {
							text = hElement.UM("BaseCatalogName");
						}
						if (multipleSchemas && hElement.UM("BaseSchemaName") != null) {
							text2 = hElement.UM("BaseSchemaName");
						}
					}
					string text11 = hElement.UM("TableName");
					if (text11 == null) {
						text11 = tableName;
					}
					string text12 = hElement.UM("ColumnName");
					if (forceAsUpperCaseIdentifier) {
						if (text != null)
							text = text.ToUpper();
						if (text2 != null)
							text2 = text2.ToUpper();
						if (text11 != null)
							text11 = text11.ToUpper();
						if (text12 != null)
							text12 = text12.ToUpper();
					}
					int num6 = 0;
					if (value2) {
						// Hidden columns are built with ordinal 0 for now. The loop after the rows
						// rebuilds them with their final ordinals.
						ColumnInfo item = new EvdeFen.Sql.ColumnInfo(num6, text, text2, text11, text12, type, SqlMetadataHelpers.GetBinaryTypeCode(text7), num2, num3, value, flag4, flag6, value2, flag5, flag3, flag2, autoIncrement, hElement.UM("Description"), json3, (IList<string>)rsdx.CollectPairs(hElement));
						arrayList2.Add(item);
					}
					else {
						ColumnInfo item2 = new EvdeFen.Sql.ColumnInfo(num++, text, text2, text11, text12, type, SqlMetadataHelpers.GetBinaryTypeCode(text7), num2, num3, value, flag4, flag6, value2, flag5, flag3, flag2, autoIncrement, hElement.UM("Description"), json3, (IList<string>)rsdx.CollectPairs(hElement));
						arrayList.Add(item2);
					}
				}
			}
			using (ItemEnumerator2<EvdeFen.Sql.ColumnInfo> enumerator = arrayList2.i()) {
				while (enumerator.MoveNext()) {
					EvdeFen.Sql.ColumnInfo columnInfo = enumerator.Current;
					// CreateFrom copies every attribute and replaces only the ordinal, continuing
					// from the last visible column's number.
					EvdeFen.Sql.ColumnInfo item3 = EvdeFen.Sql.ColumnInfo.CreateFrom(columnInfo, num++, columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName(), columnInfo.GetTableAlias(), columnInfo.GetColumnName(), columnInfo.GetColumnAlias(), columnInfo.GetDataType(), columnInfo.GetBinaryDataType(), columnInfo.GetColumnSize(), columnInfo.GetPrecision(), columnInfo.GetScale(), columnInfo.GetIsDbGenerated(), columnInfo.GetIsOwnedByDB(), columnInfo.GetIsHidden(), columnInfo.GetIsNullable(), columnInfo.GetIsReadonly(), columnInfo.GetIsKey(), columnInfo.GetIsAutoIncrement(), columnInfo.GetDescription(), columnInfo.GetReference());
					arrayList.Add(item3);
				}
			}
			return arrayList.f(typeof(EvdeFen.Sql.ColumnInfo));
		}

		/// <summary>
		/// Returns null only when there is no sys_tablecolumns script, which lets GetColumns try
		/// the inner delegate. Hidden columns are included.
		/// </summary>
		private ColumnInfo[] GetColumnsFromScript(string catalog, string schema, string table) {
			ItemList<DataRow2> rows = new ItemList<DataRow2>();
			string jSONTable = GetScriptPath("sys_tablecolumns");
			if (!StringUtil2.ge(jSONTable)) {
				SynchronizedHashtable parameters = new SynchronizedHashtable();
				if (table != null) {
					parameters.Put("TableName", table);
				}
				if (catalog != null) {
					parameters.Put("CatalogName", catalog);
				}
				if (schema != null) {
					parameters.Put("SchemaName", schema);
				}
				// rows is still empty here, so the script runs whenever vD() is false. Otherwise
				// BuildColumns receives the empty list and returns an empty, non-null array, and
				// the inner delegate is not asked.
				if (rows.CM() == 0 && !connection.vD()) {
					try {
						rows = RunQuery(null, null, null, 0, jSONTable, parameters, 0, (ExecuteFlags)1);
					}
					catch (ProviderException ex) {
						if (connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.CaseSensitive, false) && StringUtil2.ch("404", ex.G())) {
							throw ErrorFactory2.c(ex.G(), ex.P() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[] { ConnectionDefaults.eln });
						}
						throw;
					}
				}
				return BuildColumns(table, rows, true);
			}
			return null;
		}

		/// <summary>
		/// Returns null only without a sys_tables script. Otherwise it runs the script and filters
		/// its rows by table type, catalog and schema.
		/// </summary>
		private TableInfo[] GetTablesFromScript(string catalog, string schema, string table, string[] tableTypes) {
			string jSONTable = GetScriptPath("sys_tables");
			if (!StringUtil2.ge(jSONTable)) {
				SynchronizedHashtable parameters = new SynchronizedHashtable();
				if (catalog != null) {
					parameters.Put("CatalogName", catalog);
				}
				if (schema != null) {
					parameters.Put("SchemaName", schema);
				}
				if (table != null) {
					parameters.Put("TableName", table);
				}
				if (tableTypes != null) {
					// The type filter is sent to the script as a list and also applied again to
					// each returned row.
					parameters.Put("TableType", new List<string>(tableTypes));
				}
				ItemList<DataRow2> jSONRows = null;
				ItemList<EvdeFen.Sql.TableInfo> arrayList = new ItemList<EvdeFen.Sql.TableInfo>();
				// jSONRows is always null at this point, so the script always runs.
				if (jSONRows == null || jSONRows.CM() < 1) {
					try {
						jSONRows = RunQuery(null, null, null, 0, jSONTable, parameters, 0, (ExecuteFlags)1);
					}
					catch (ProviderException ex) {
						if (connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.CaseSensitive, false) && StringUtil2.ch("404", ex.G())) {
							throw ErrorFactory2.c(ex.G(), new StringBuilder().Append(ex.P()).Append("\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.").ToString(), ex, new object[] { ConnectionDefaults.eln });
						}
						throw;
					}
				}
				SynchronizedHashtable skipGetDeleted = new SynchronizedHashtable();
				string[] array = connection.Cf(EvdeFen.Sql.DbOptions.ReplicationSkipGetDeleted);
				foreach (string key in array) {
					// Skip-list names are lower-cased when stored, and each table name is passed
					// through StringUtil2.gx before the lookup.
					skipGetDeleted.Put(key.ToLower(), true);
				}
				KeyValueListBuilder rsdx = new KeyValueListBuilder(null);
				using (ItemEnumerator2<DataRow2> enumerator = jSONRows.i()) {
					while (enumerator.MoveNext()) {
						DataRow2 jSONRow = enumerator.Current;
						string text = jSONRow.UM("TableType");
						// When types are requested, a row without TableType is excluded. Without a
						// type filter every row passes.
						if (tableTypes == null || (!StringUtil2.ge(text) && StringUtil2.cY(tableTypes, text))) {
							string text2 = jSONRow.UM("BaseCatalogName");
							string text3 = jSONRow.UM("BaseSchemaName");
							string text4 = jSONRow.UM("TableName");
							string description = jSONRow.UM("Description");
							bool flag = StringUtil2.cS(jSONRow.UM("IsHidden"), false);
							bool flag2 = catalog == null || text2 == null || StringHelper.n(catalog, text2);
							bool flag3 = schema == null || text3 == null || StringHelper.n(schema, text3);
							if (flag2 && flag3) {
								// SupportGetDeleted defaults to true and is turned off for tables
								// named in ReplicationSkipGetDeleted.
								bool value = StringUtil2.cS(jSONRow.UM("SupportGetDeleted"), true);
								if (value) {
									string key2 = StringUtil2.gx(text4);
									if (skipGetDeleted.ContainsKey(key2)) {
										value = false;
									}
								}
								// The resolved value is handed to the row's pU before CollectPairs
								// runs, in the same string form the property list carries.
								jSONRow.pU("SupportGetDeleted", value ? "true" : "false");
								ItemList<string> arrayList2 = (ItemList<string>)rsdx.CollectPairs(jSONRow);
								arrayList.Add(new EvdeFen.Sql.TableInfo(ResolveCatalog(text2), ResolveSchema(text3), text4, text, null, description, flag, arrayList2));
							}
						}
					}
				}
				return arrayList.f(typeof(EvdeFen.Sql.TableInfo));
			}
			return null;
		}

		/// <summary>
		/// Returns null when there is no sys_tables script, which makes ExecuteQuery fall back to
		/// the inner delegate. The "create" feature flag skips the capability and existence checks
		/// below.
		/// </summary>
		private IResultSet ExecuteCreateTable(SQLQuery query) {
			SqlParser sqlParser = query.GetQuery();
			string text = GetScriptPath("sys_tables");
			if (StringUtil2.ge(text)) {
				return null;
			}
			SqlCreateTableStatement createTable = sqlParser.GetCreateTable();
			SynchronizedHashtable parametersOp = new SynchronizedHashtable();
			parametersOp.Put("table", createTable.GetTableName());
			parametersOp.Put("query", sqlParser.GetOriginal());
			AddColumnDefinitions(parametersOp, createTable.GetColumnDefinitions(), false);
			bool flag = false;
			if (connection.IsFeatureEnabled("create")) {
				flag = true;
			}
			if (!flag) {
				// Without that feature, the first row of the sys_tables file must list "post" in
				// info:methods (case-insensitively), or the statement is rejected.
				string text2 = ReadFileRows(text, true).hx(0).UM("info:methods");
				if (text2 == null || !text2.ToLower().Contains("post")) {
					throw ErrorFactory2.d("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.", Array.Empty<object>());
				}
				// An existing table returns an empty result under IF NOT EXISTS and throws
				// otherwise.
				if (connection.Ct(null, null, createTable.GetTableName()).a() > 0) {
					if (createTable.GetCreateIfNotExists()) {
						return new ResultSetBuilder(connection, null).ApplyProjection(new ColumnInfo[0], new TypedList<ObjectList>()).GetResultSet();
					}
					throw ErrorFactory2.d("ExecuteException", "The table [{0}] already exists.", new object[] { createTable.GetTableName() });
				}
			}
			// The temporary statement is closed in finally, even when the script throws.
			IDataStatement dataStatement = new CachingStatement(connection, new EvdeFen.Sql.SQLQuery(sqlParser, 1, null, null));
			try {
				RunQuery(dataStatement, dataStatement.GetQuery(), null, 0, text, parametersOp, 1, (ExecuteFlags)2);
			}
			finally {
				dataStatement.Close();
			}
			return new ResultSetBuilder(connection, null).ApplyLimit(0).GetResultSet();
		}

		/// <summary>
		/// Mirrors ExecuteCreateTable. The capability check looks for "delete", a missing table is
		/// allowed only with IF EXISTS, and the script runs with mode 3 instead of 1.
		/// </summary>
		private IResultSet ExecuteDropTable(SQLQuery query) {
			SqlParser sqlParser = query.GetQuery();
			string text = GetScriptPath("sys_tables");
			if (StringUtil2.ge(text)) {
				return null;
			}
			SqlDropStatement drop = sqlParser.GetDrop();
			SynchronizedHashtable parametersOp = new SynchronizedHashtable();
			parametersOp.Put("table", drop.GetTableName());
			parametersOp.Put("query", sqlParser.GetOriginal());
			bool flag = false;
			if (connection.IsFeatureEnabled("drop")) {
				flag = true;
			}
			if (!flag) {
				string text2 = ReadFileRows(text, true).hx(0).UM("info:methods");
				if (text2 == null || !text2.ToLower().Contains("delete")) {
					throw ErrorFactory2.d("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.", Array.Empty<object>());
				}
				SqlTable table = drop.GetTable();
				if (connection.Ct(table.GetCatalog(), table.GetSchema(), table.GetName()).a() <= 0) {
					if (drop.GetDropIfExist()) {
						return new ResultSetBuilder(connection, null).ApplyLimit(-1).GetResultSet();
					}
					throw ErrorFactory2.d("ExecuteException", "The table [{0}] does not exist.", new object[] { drop.GetTableName() });
				}
			}
			IDataStatement dataStatement = new CachingStatement(connection, new EvdeFen.Sql.SQLQuery(sqlParser, 1, null, null));
			try {
				RunQuery(dataStatement, dataStatement.GetQuery(), null, 0, text, parametersOp, 3, (ExecuteFlags)2);
			}
			finally {
				dataStatement.Close();
			}
			return new ResultSetBuilder(connection, null).ApplyLimit(0).GetResultSet();
		}

		/// <summary>
		/// Unlike create and drop, the script is located by checking the file under lB() or the
		/// schema source, not through GetScriptPath. The capability check looks for "merge", and
		/// the script runs with mode 2.
		/// </summary>
		private IResultSet ExecuteAlterTable(SQLQuery query) {
			SqlParser sqlParser = query.GetQuery();
			string text = "sys_tables.rsd";
			FileEntry file = new FileEntry(StringUtil2.k(connection.lB(), text));
			if (!file.Exists() && !GetSchemaSource().T(text)) {
				return null;
			}
			SqlAlterTableStatement alterTable = sqlParser.GetAlterTable();
			SynchronizedHashtable parametersOp = new SynchronizedHashtable();
			parametersOp.Put("table", alterTable.GetTableName());
			parametersOp.Put("query", sqlParser.GetOriginal());
			AlterTableAction alterTableAction = (AlterTableAction)alterTable.GetAlterTableAction();
			// An alter option other than add, alter or drop column leaves alteroption unset.
			switch (alterTableAction.GetAlterOption()) {
			case SqlAlterOptions.ADD_COLUMN:
				parametersOp.Put("alteroption", "ADD COLUMN");
				break;
			case SqlAlterOptions.ALTER_COLUMN:
				parametersOp.Put("alteroption", "ALTER COLUMN");
				break;
			case SqlAlterOptions.DROP_COLUMN:
				parametersOp.Put("alteroption", "DROP COLUMN");
				break;
			}
			AddColumnDefinitions(parametersOp, alterTableAction.GetColumnDefinitions(), ((AlterTableAction)alterTable.GetAlterTableAction()).GetAlterOption() == SqlAlterOptions.DROP_COLUMN);
			bool flag = false;
			if (connection.IsFeatureEnabled("alter")) {
				flag = true;
			}
			if (!flag) {
				string text2 = ReadFileRows(text, true).hx(0).UM("info:methods");
				if (text2 == null || !text2.ToLower().Contains("merge")) {
					throw ErrorFactory2.d("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.", Array.Empty<object>());
				}
				SqlTable table = alterTable.GetTable();
				if (connection.Ct(table.GetCatalog(), table.GetSchema(), table.GetName()).a() <= 0) {
					if (alterTable.HasIfExists()) {
						return new ResultSetBuilder(connection, null).ApplyProjection(new ColumnInfo[0], new TypedList<ObjectList>()).GetResultSet();
					}
					throw ErrorFactory2.d("ExecuteException", "The table [{0}] does not exist.", new object[] { alterTable.GetTableName() });
				}
			}
			IDataStatement dataStatement = new CachingStatement(connection, new EvdeFen.Sql.SQLQuery(sqlParser, 1, null, null));
			try {
				RunQuery(dataStatement, dataStatement.GetQuery(), null, 0, text, parametersOp, 2, (ExecuteFlags)2);
			}
			finally {
				dataStatement.Close();
			}
			return new ResultSetBuilder(connection, null).ApplyLimit(0).GetResultSet();
		}

		/// <summary>
		/// Writes nine parallel lists keyed by lower-case names, where index i in each list
		/// describes the i-th column definition. Booleans are sent as "true" or "false". When the
		/// definitions are null, no keys are added at all.
		/// </summary>
		private static void AddColumnDefinitions(SynchronizedHashtable parametersOp, SqlCollection<SqlColumnDefinition> columnDefinitions, bool onlyPassColumnNames) {
			if (columnDefinitions != null) {
				ItemList<string> arrayList = new ItemList<string>();
				ItemList<string> arrayList2 = new ItemList<string>();
				ItemList<string> arrayList3 = new ItemList<string>();
				ItemList<string> arrayList4 = new ItemList<string>();
				ItemList<string> arrayList5 = new ItemList<string>();
				ItemList<string> arrayList6 = new ItemList<string>();
				ItemList<string> arrayList7 = new ItemList<string>();
				ItemList<string> arrayList8 = new ItemList<string>();
				ItemList<string> arrayList9 = new ItemList<string>();
				foreach (SqlColumnDefinition current in columnDefinitions) {
					arrayList.Add(current.ColumnName);
					arrayList2.Add(current.DataType);
					arrayList3.Add(current.ProviderDataType);
					arrayList4.Add(current.IsKey ? "true" : "false");
					arrayList5.Add(current.ColumnSize);
					arrayList6.Add(current.Scale);
					arrayList7.Add(current.IsNullable ? "true" : "false");
					arrayList8.Add(current.DefaultValue);
					arrayList9.Add(current.AutoIncrement);
				}
				parametersOp.Put("columnname", arrayList);
				parametersOp.Put("datatype", arrayList2);
				parametersOp.Put("rsbdatatype", arrayList3);
				parametersOp.Put("iskey", arrayList4);
				parametersOp.Put("columnsize", arrayList5);
				parametersOp.Put("scale", arrayList6);
				parametersOp.Put("isnullable", arrayList7);
				parametersOp.Put("columndefault", arrayList8);
				parametersOp.Put("autoincrement", arrayList9);
			}
		}

		/// <summary>
		/// Flattens the row into alternating name and value entries, skipping names whose first
		/// value is null. For example, Name=x, Type=null, Size=5 gives [Name, x, Size, 5].
		/// </summary>
		private static ItemList<string> CollectProperties(DataRow2 fhElement) {
			string[] collectionNames = fhElement.BV();
			ItemList<string> arrayList = new ItemList<string>();
			string[] array = collectionNames;
			foreach (string text in array) {
				if (fhElement.pN(text, 0) != null) {
					arrayList.Add(text);
					arrayList.Add(fhElement.pN(text, 0));
				}
			}
			return arrayList;
		}

		private static void EnsureColumnPropertyKeys() {
			if (columnPropertyKeys == null) {
				columnPropertyKeys = new string[]
				{
				"IsKey",
				"IsReadOnly",
				"IsDBGenerated",
				"IsAutoIncrement",
				"NumericScale",
				"ColumnSize",
				"IsNullable",
				"TableName",
				"IsOwnedByDB",
				"IsHidden",
				"ColumnName",
				"BaseCatalogName",
				"BaseSchemaName",
				"Description",
				"References",
				"DataTypeName",
				"decimal_digits",
				"scale"
				};
			}
		}

		/// <summary>
		/// Writes one .rsd schema file for a table through the CreateSchema.mirorel operation. It
		/// throws when the connection handle lacks the CreateSchemaFlag bit.
		/// </summary>
		private void GenerateSchemaFile(string catalog, string schema, string table) {
			if ((connectionConfig.GetHandle() & CacheOperations.CreateSchemaFlag) == 0)
				throw ErrorFactory2.d("CreateSchema", "The provider does not allow the \"{0}\" operation.", new object[1] { "CREATE SCHEMA" });
			string jSONTable = "CreateSchema";
			string jSONCreatedTableName = table + ".rsd";
			try {
				// Generation is skipped when the probe returns result 2. An exception from the
				// probe is ignored, and generation continues.
				if (SqlMetadataHelpers.ResolveTableAccess(connection.lB(), GetSchemaSource(), table) == (ProbeResult)2)
					return;
			}
			catch (Exception) {
			}
			SynchronizedHashtable parameters = new SynchronizedHashtable();
			string text = "FileName";
			string text2 = connection.lB();
			if (!StringUtil2.e(text2)) {
				StringUtil2.m(text2);
			}
			parameters.Put("TableName", table);
			// The target file is the table name plus ".rsd", placed under the connection's lB()
			// directory.
			parameters.Put(text, StringUtil2.k(text2, jSONCreatedTableName));
			if (connection.Cu(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas)) {
				// Empty schema or catalog names fall back to the connection's "schema" or
				// "catalog" property, but only when the matching multi-schema or multi-catalog
				// option is supported.
				if (StringUtil2.ge(schema)) {
					schema = connection.GetConnectionProperty("schema");
				}
				if (!StringUtil2.ge(schema)) {
					parameters.Put("SchemaName", schema);
				}
			}
			if (connection.Cu(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs)) {
				if (StringUtil2.ge(catalog)) {
					catalog = connection.GetConnectionProperty("catalog");
				}
				if (!StringUtil2.ge(catalog)) {
					parameters.Put("CatalogName", catalog);
				}
			}
			try {
				RunQuery(null, null, null, 0, jSONTable + ".mirorel", parameters, 1, (ExecuteFlags)2);
			}
			catch (Exception ex) {
				connection.LogMessage(StringUtil2.QA(ex), 0, "INFO", "Connec");
			}
		}

		/// <summary>
		/// Lists tables and views in two separate calls, each with the ExpandCatalogSchemas option
		/// and visibility off. A failure in either call is reported through yA and leaves that
		/// array empty.
		/// </summary>
		private void GenerateSchemaFiles(string catalog, string schema) {
			TableInfo[] array = new TableInfo[0];
			TableInfo[] array2 = new TableInfo[0];
			try {
				ExecutionFlags tableFlags = new ExecutionFlags();
				tableFlags.IsEnabled = connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
				tableFlags.IsVisible = false;
				array = connection.H(catalog, schema, null, tableFlags);
			}
			catch (Exception exception) {
				connection.yA(exception, 0);
			}
			try {
				ExecutionFlags viewFlags = new ExecutionFlags();
				viewFlags.IsEnabled = connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
				viewFlags.IsVisible = false;
				array2 = connection.w(catalog, schema, null, viewFlags);
			}
			catch (Exception exception2) {
				connection.yA(exception2, 0);
			}
			for (int i = 0; i < array.Length; i++) {
				TableInfo tableInfo = array[i];
				// Only entries whose type compares as "TABLE" in the first list, and as "VIEW" in
				// the second list, get schema files.
				if (StringUtil2.cF("TABLE", tableInfo.GetTableType())) {
					GenerateSchemaFile(tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName());
				}
			}
			for (int j = 0; j < array2.Length; j++) {
				TableInfo tableInfo2 = array2[j];
				if (StringUtil2.cF("VIEW", tableInfo2.GetTableType())) {
					GenerateSchemaFile(tableInfo2.GetCatalogName(), tableInfo2.GetSchemaName(), tableInfo2.GetTableName());
				}
			}
		}
	}
}

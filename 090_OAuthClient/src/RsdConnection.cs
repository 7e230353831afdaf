/*
 * Routes a data provider's connection, transaction, metadata and SQL calls to script files named
 * sys_*.rsd, found through the request context. It hands a call to nextDataAccess when no script
 * is resolved, or for some lookups merges both sources. Each operation fills a HeaderCollection
 * with named inputs, runs the script through ExecuteRequest, and turns the returned MIRORELItem
 * rows into TableInfo, ColumnInfo, IndexInfo, SpInfo and similar arrays. ExecuteQuery sends
 * CREATE, DROP and ALTER TABLE to private handlers and other statements to sys_data.rsd or
 * sys_call.rsd. The in_get_columns flag and the cached apiVersion are instance state shared across
 * calls. The GenerateSchemaFiles property can make GetColumns or Connect write per-table schema
 * files through CreateSchema.mirorel.
 */
using System;
using System.Collections.Generic;
using System.Data;

using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Sits in a chain of data-access layers: nextDataAccess, inherited from DataAccessBase2, is
	/// either a fallback used only when a script is missing or an extra source whose results are
	/// merged, depending on the method.
	/// </summary>
	internal class RsdConnection : DataAccessBase2
	{

		/* SQL Meta Data */
		static private string[] searchAttrs;
		/// <summary>
		/// Set while GetColumns or Connect is generating schema files. Both paths test it first, so
		/// a call that arrives while it is set skips the generation step. Each path clears it again
		/// in its finally block.
		/// </summary>
		private bool in_get_columns;
		/// <summary>
		/// The value -1 means not yet known. ExecuteQuery fills it once from the first table script
		/// whose root block yields a method list. Every later ValidateOperation call reuses it,
		/// whatever table is queried.
		/// </summary>
		private int apiVersion = -1;

		/// <summary>
		/// Casts the connection to IDataSession for the base class. A connection that does not
		/// implement that interface raises InvalidCastException here.
		/// </summary>
		public RsdConnection(IDataConnection connection, IDataAccess access) : base((IDataSession)connection, access)
		{
		}

		// This gets the REST service connection RSD.
		string getConnFile(string prefix)
		{
			// The prefix gets the .rsd extension, so "sys_transaction" is looked up as
			// "sys_transaction.rsd" in the request context.
			string file = prefix + ".rsd";
			OperationDefinition schema = GetRequestContext().W(file);
			if (schema == null)
			{
				// Every caller tests this result with StringUtil2.Tk to choose between running the
				// script and falling back, so null here sends each caller down its fallback path.
				return null;
			}
			else
			{
				// Return the schema.
				return StringUtil2.kq(schema.d, file);    // Get the file name.
			}
		}

		/// <summary>
		/// Sends Verb GETAUTOCOMMIT to sys_transaction.rsd and reads the autocommit attribute of
		/// the first returned row through StringUtil2.kd with true as its second argument. Without
		/// the script, the question goes to nextDataAccess.
		/// </summary>
		public override bool GetAutoCommit()
		{
			string fn = getConnFile("sys_transaction");
			if (!StringUtil2.Tk(fn))
			{
				// All transaction calls use this one script, and the Verb input tells the script
				// which action is wanted. SETAUTOCOMMIT and SETISOLATIONLEVEL each add one more
				// input.
				HeaderCollection reqParams = new HeaderCollection();
				reqParams.t("Verb", "GETAUTOCOMMIT");
				// Nulls and zeros fill the statement and query arguments because this request is
				// not tied to a SQL statement.
				ItemList<MIRORELItem> items = ExecuteRequest(null, null, null, 0, fn, reqParams, 0, AccessKind.Read);
				// A null or empty row list skips the read, and the method ends at the final return
				// of true.
				if (items != null && items.yC() > 0)
				{
					return StringUtil2.kd(items.bf(0).GetAttr("autocommit"), true);
				}
			}
			else
			{
				// Without a transaction script and without a next layer, control also reaches the
				// return of true.
				if (nextDataAccess != null)
				{
					return nextDataAccess.GetAutoCommit();
				}
			}
			return true;
		}

		/// <summary>
		/// Sends SETAUTOCOMMIT with the value spelled as the literal string true or false, and
		/// discards the rows the script returns. With no script the setting goes to nextDataAccess;
		/// with neither, the call does nothing.
		/// </summary>
		public override void SetAutoCommit(bool val)
		{
			string fn = getConnFile("sys_transaction");
			if (!StringUtil2.Tk(fn))
			{
				HeaderCollection reqParams = new HeaderCollection();
				reqParams.t("Verb", "SETAUTOCOMMIT");
				reqParams.t("AutoCommit", val ? "true" : "false");
				ExecuteRequest(null, null, null, 0, fn, reqParams, 0, AccessKind.Read);
			}
			else
			{
				if (nextDataAccess != null)
				{
					nextDataAccess.SetAutoCommit(val);
				}
			}
		}

		/// <summary>
		/// Uses the same script-or-delegate pattern with Verb BEGIN. CommitTransaction and
		/// RollbackTransaction below differ only in the verb they send.
		/// </summary>
		public override void BeginTransaction()
		{
			string fn = getConnFile("sys_transaction");
			if (!StringUtil2.Tk(fn))
			{
				HeaderCollection reqParams = new HeaderCollection();
				reqParams.t("Verb", "BEGIN");
				ExecuteRequest(null, null, null, 0, fn, reqParams, 0, AccessKind.Read);
			}
			else
			{
				if (nextDataAccess != null)
				{
					nextDataAccess.BeginTransaction();
				}
			}
		}

		/// <summary>
		/// Sends Verb COMMIT to the transaction script, or forwards to the next layer when no
		/// script is found.
		/// </summary>
		public override void CommitTransaction()
		{
			string fn = getConnFile("sys_transaction");
			if (!StringUtil2.Tk(fn))
			{
				HeaderCollection reqParams = new HeaderCollection();
				reqParams.t("Verb", "COMMIT");
				ExecuteRequest(null, null, null, 0, fn, reqParams, 0, AccessKind.Read);
			}
			else
			{
				if (nextDataAccess != null)
				{
					nextDataAccess.CommitTransaction();
				}
			}
		}

		/// <summary>
		/// Sends Verb ROLLBACK to the transaction script, or forwards to the next layer when no
		/// script is found.
		/// </summary>
		public override void RollbackTransaction()
		{
			string fn = getConnFile("sys_transaction");
			if (!StringUtil2.Tk(fn))
			{
				HeaderCollection reqParams = new HeaderCollection();
				reqParams.t("Verb", "ROLLBACK");
				ExecuteRequest(null, null, null, 0, fn, reqParams, 0, AccessKind.Read);
			}
			else
			{
				if (nextDataAccess != null)
				{
					nextDataAccess.RollbackTransaction();
				}
			}
		}


		/// <summary>
		/// Never consults the transaction script. Only the next layer can report a level, and -1
		/// stands for "no layer present".
		/// </summary>
		public override int GetIsolationLevel()
		{
			if (nextDataAccess != null)
			{
				return nextDataAccess.GetIsolationLevel();
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// Translates numeric level codes into the SQL level names the script receives in the
		/// IsolationLevel input.
		/// </summary>
		public override void SetIsolationLevel(int val)
		{
			string fn = getConnFile("sys_transaction");
			if (!StringUtil2.Tk(fn))
			{
				HeaderCollection reqParams = new HeaderCollection();
				reqParams.t("Verb", "SETISOLATIONLEVEL");
				// For example, 4096 sends READ COMMITTED. The value -1, which GetIsolationLevel
				// returns when there is no next layer, is treated like 65536 and sends REPEATABLE
				// READ. Any other code throws before a request is made.
				switch (val)
				{
					case 256:
						reqParams.t("IsolationLevel", "READ UNCOMMITTED");
						break;
					case -1:
					case 65536:
						reqParams.t("IsolationLevel", "REPEATABLE READ");
						break;
					case 4096:
						reqParams.t("IsolationLevel", "READ COMMITTED");
						break;
					case 1048576:
						reqParams.t("IsolationLevel", "SERIALIZABLE");
						break;
					default:
						throw new MIRORELException("ConnectionException", ErrorFactory.c("Feature is not supported.", new object[0]));
				}
				ExecuteRequest(null, null, null, 0, fn, reqParams, 0, AccessKind.Read);
			}
			else
			{
				if (nextDataAccess != null)
				{
					// On the delegate path, val reaches the next layer without the mapping above,
					// so codes the switch would reject are still passed on.
					nextDataAccess.SetIsolationLevel(val);
				}
			}
		}

		/// <summary>
		/// Empty; the call is not forwarded to nextDataAccess.
		/// </summary>
		public override void Reset()
		{ 
		}

		/// <summary>
		/// Adds the next layer's catalogs first, then appends one CatalogInfo per row of
		/// sys_catalogs.rsd, named from BaseCatalogName and carrying the collected attributes. A
		/// missing script throws even when the next layer has already supplied catalogs, so the
		/// merged list comes back only when the script exists.
		/// </summary>
		public override CatalogInfo[] GetCatalogs()
		{
			ItemList<CatalogInfo> list = new ItemList<CatalogInfo>();
			if (nextDataAccess != null)
			{
				CatalogInfo[] inner = nextDataAccess.GetCatalogs();
				if (inner != null)
				{
					foreach (CatalogInfo cinfo in inner)
					{
						list.Add(cinfo);
					}
				}
			}
			string fn = getConnFile("sys_catalogs");
			// Gets the catalogs (databases) from the file. 
			if (!StringUtil2.Tk(fn))
			{
				ItemList<MIRORELItem> items = ExecuteRequest(null, null, null, 0, fn, null, 0, AccessKind.Open);
				if (items != null)
				{
					AttributeCollector collector = new AttributeCollector(null);
					foreach (MIRORELItem item in items)
					{
						string file = item.GetAttr("BaseCatalogName");
						ItemList<string> fattr = (ItemList<string>)collector.CollectAttributes(item);
						list.Add(new CatalogInfo(file, fattr));
					}
				}
			}
			else
			{
				throw ErrorFactory.Y("ConnectionException", "Invalid object name '{0}'.", new object[]{"sys_catalogs.rsd"});
			}

			return list.l(typeof(CatalogInfo));
		}

		/// <summary>
		/// Merges in the same order as GetCatalogs: next-layer schemas first, then sys_schemas.rsd
		/// rows. Only the CatalogName input narrows the script, and only when a catalog is given.
		/// GetFieldAttrs copies each row's attributes raw, as alternating name and value entries.
		/// </summary>
		public override SchemaInfo[] GetSchemas(string catalog)
		{
			ItemList<SchemaInfo> list = new ItemList<SchemaInfo>();
			if (nextDataAccess != null)
			{
				SchemaInfo[] inner = nextDataAccess.GetSchemas(catalog);
				if (inner != null)
				{
					foreach (SchemaInfo sinfo in inner)
					{
						list.Add(sinfo);
					}
				}
			}
			string fn = getConnFile("sys_schemas");
			if (!StringUtil2.Tk(fn))
			{
				HeaderCollection reqParams = new HeaderCollection();
				if (catalog != null)
				{
					reqParams.t("CatalogName", catalog);
				}
				ItemList<MIRORELItem> items = ExecuteRequest(null, null, null, 0, fn, reqParams, 0, AccessKind.Open);
				if (items != null)
				{
					foreach (MIRORELItem item in items)
					{
						ItemList<string> fattr = GetFieldAttrs(item);
						list.Add(new SchemaInfo(item.GetAttr("BaseCatalogName"), item.GetAttr("BaseSchemaName"), fattr));
					}
				}
			}
			else
			{
				throw ErrorFactory.Y("ConnectionException", "Invalid object name '{0}'.", new object[]{"sys_schemas.rsd"});
			}

			return list.l(typeof(SchemaInfo));
		}

		/// <summary>
		/// The script result wins outright. The next layer is asked only when _TableInfos returns
		/// null, which happens when no sys_tables script is found. An empty script result is
		/// returned as it is, not merged.
		/// </summary>
		public override TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
		{
			TableInfo[] tables = _TableInfos(catalog, schema, table, types);
			if (tables != null)
			{
				return tables;
			}
			else if (nextDataAccess != null)
			{
				return nextDataAccess.GetTables(catalog, schema, table, types);
			}
			return new TableInfo[0];
		}

		/// <summary>
		/// Prefers sys_tablecolumns.rsd via _ColumnInfos and asks the next layer only when that
		/// returns null. The column argument reaches the next layer but not the script. Afterwards,
		/// when StringUtil2.ky accepts OnUse for the GenerateSchemaFiles property and
		/// _ignore_generateschemafiles is not set, a schema file is saved for the tables in the
		/// results.
		/// </summary>
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			ColumnInfo[] results = _ColumnInfos(catalog, schema, table);

			if (results == null && nextDataAccess != null)
			{
				results = nextDataAccess.GetColumns(catalog, schema, table, column);
			}

			// The finally block clears in_get_columns even when saving throws, so later calls can
			// generate again.
			if(!in_get_columns)
			{
				bool bCacheSwitched = false;
				try {
					in_get_columns = true;
					string val = connection.GetConnectionProperty("GenerateSchemaFiles");
					bool bDisable = connection.GetBoolOption("_ignore_generateschemafiles", false);
					if (StringUtil2.ky("OnUse", val) && !bDisable && results != null) {
						// When the locator's r() is non-null, x() is called before saving and c()
						// in finally. bCacheSwitched pairs them, so c() runs only if x() ran.
						if(GetSchemaFileLocator().r() != null) {
							GetSchemaFileLocator().x();
							bCacheSwitched = true;
						}
						string last_catalog = null;
						string last_schema = null;
						string last_table = null;
						// This loop runs only when either the sys_tablecolumns script or the next
						// data access returned columns.
						foreach (ColumnInfo finfo in results)
						{
							// A save runs when any of the three kC checks against the previous
							// column's table, schema or catalog fails, and the last_* values are
							// updated after each save. Rows grouped by table therefore share one
							// SaveLocalSchema call.
							if (!StringUtil2.kC(last_table, finfo.GetTableName()) || !StringUtil2.kC(last_schema, finfo.GetSchemaName()) || !StringUtil2.kC(last_catalog, finfo.GetCatalogName()))
							{
								SaveLocalSchema(finfo.GetCatalogName(), finfo.GetSchemaName(), finfo.GetTableName());
								last_catalog = finfo.GetCatalogName();
								last_schema = finfo.GetSchemaName();
								last_table = finfo.GetTableName();
							}
						}
					}
				} finally {
					if(bCacheSwitched) GetSchemaFileLocator().c();
					in_get_columns = false;
				}
			}

			// A null from both the script and the next layer becomes an empty array, so this
			// method does not return null.
			if (results != null)
			{
				return results;
			}
			return new ColumnInfo[0];
		}

		/// <summary>
		/// Has no script path. Keys come only from the next layer, and the method returns null, not
		/// an empty array, when there is no next layer.
		/// </summary>
		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			if (nextDataAccess != null)
			{
				return nextDataAccess.GetPrimaryKeys(catalog, schema, table);
			}
			return null;
		}

		/// <summary>
		/// Like GetPrimaryKeys, it uses only the next layer and returns null when there is none.
		/// direction is passed through unchanged.
		/// </summary>
		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction)
		{
			ForeignKeyInfo[] results = null;
			if (nextDataAccess != null)
			{
				results = nextDataAccess.GetForeignKeys(catalog, schema, table, direction);
			}
			return results;
		}

		/// <summary>
		/// Runs sys_indexes.rsd with whichever of catalog, schema and table are non-null and turns
		/// each row into an IndexInfo. Without the script it throws ProviderException, and the next
		/// layer is not consulted.
		/// </summary>
		public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			ItemList<IndexInfo> list = new ItemList<IndexInfo>();

			string fn = getConnFile("sys_indexes");
			if (!StringUtil2.Tk(fn))
			{
				ItemList<MIRORELItem> items = null;
				HeaderCollection reqParams = new HeaderCollection();
				if (catalog != null)
				{
					reqParams.t("CatalogName", catalog);
				}
				if (schema != null)
				{
					reqParams.t("SchemaName", schema);
				}
				if (table != null)
				{
					reqParams.t("TableName", table);
				}
				try
				{
					items = ExecuteRequest(null, null, null, 0, fn, reqParams, 0, AccessKind.Read);
				}
				catch (MIRORELException ex)
				{
					// A MIRORELException with code 404 on a case-sensitive connection is rethrown
					// with a hint about identifier case, keeping the original as inner exception.
					// Any other error is rethrown unchanged. The same handling appears in the
					// other metadata lookups below.
					if (connection.GetDbOptionFlag(DbOptions.CaseSensitive, false) && StringUtil2.kC("404", ex.GetCode()))
					{
						throw ErrorFactory.q(ex.GetCode(), ex.GetMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[] { ProviderInfo.dataSourceName });
					}
					throw;
				}
				// These two options decide whether a row's BaseCatalogName and BaseSchemaName may
				// replace the connection's own catalog and schema names.
				bool supportsMutipleSchema = connection.SH(DbOptions.SupportsMultipleSchemas);
				bool supportsMutipleCatalog = connection.SH(DbOptions.SupportsMultipleCatalogs);

				VariableDictionary<string, int> map = new VariableDictionary<string, int>();
				int count =0;
				foreach (MIRORELItem item in items)
				{
					string catName = connection.GetCatalogName();
					string schemaName = connection.GetSchemaName();

					// A row's catalog replaces the connection's when either option is on. Its
					// schema replaces the connection's only when multiple schemas are supported.
					if (supportsMutipleSchema || supportsMutipleCatalog)
					{
						if (item.GetAttr("BaseCatalogName") != null)
						{
							catName = item.GetAttr("BaseCatalogName");
						}

						if (supportsMutipleSchema)
						{
							if (item.GetAttr("BaseSchemaName") != null)
							{
								schemaName = item.GetAttr("BaseSchemaName");
							}
						}
					}

					// This overwrites the table parameter itself. A row without TableName
					// therefore inherits the table of the last earlier row that had one, or else
					// the argument.
					if (item.GetAttr("TableName") != null)
					{
						table = item.GetAttr("TableName");
					}

					string columnName = item.GetAttr("ColumnName");
					string indexName = item.GetAttr("IndexName");
					int indexType = StringUtil2.kW(item.GetAttr("IndexType"), 3);
					bool isPrimaryKey = StringUtil2.kd(item.GetAttr("IsKey"), false);
					// A primary-key row counts as unique whatever its IsUnique attribute says.
					bool isUnique = isPrimaryKey || StringUtil2.kd(item.GetAttr("IsUnique"), false);

					// When the Tk check on IndexName passes, FormatIndexName builds a name from
					// catalog, schema and table plus PRIMARYKEY for key rows or the column name
					// otherwise.
					if (StringUtil2.Tk(indexName))
					{
						indexName = ProviderUtilities.FormatIndexName(catName, schemaName, table, isPrimaryKey? "PRIMARYKEY":columnName);
					}

					// count starts at 0 for an index name not yet in map; otherwise it is
					// map.N(indexName) plus one. map.S then stores the count under that name, and
					// the count becomes the column's ordinal within the index.
					if (map.ContainsKey(indexName))
					{
						count = map.N(indexName) + 1;
					}
					else{
						count = 0;
					}

					string order = item.GetAttr("IndexSortOrder");
					// to set an index sort order which is not null, otherwise there will not information in MIRORELItem.
					if(order == null)
					{
						order = "A";
					}

					map.S(indexName, count);

					list.Add(new IndexInfo(GetCatalogOrDefault(catName), GetSchemaOrDefault(schemaName), table, indexName, columnName, isUnique, isPrimaryKey, indexType, order, count, null));
				}
				return list.l(typeof(IndexInfo));
			}
			throw new ProviderException("Get_indexes is not supported.");
		}

		/// <summary>
		/// Unlike GetIndexes, a missing sys_sps script is not an error. Script rows come first,
		/// then the next layer's procedures are appended. The table argument is sent to the script
		/// as ProcedureName.
		/// </summary>
		public override SpInfo[] GetProcedures(string catalog, string schema, string table)
		{
			ItemList<SpInfo> list = new ItemList<SpInfo>();
			string fn = getConnFile("sys_sps");

			if (!StringUtil2.Tk(fn))
			{
				ItemList<MIRORELItem> items = null;
				HeaderCollection reqParams = new HeaderCollection();
				if (catalog != null)
				{
					reqParams.t("CatalogName", catalog);
				}
				if (schema != null)
				{
					reqParams.t("SchemaName", schema);
				}
				if (table != null)
				{
					reqParams.t("ProcedureName", table);
				}
				try
				{
					items = ExecuteRequest(null, null, null, 0, fn, reqParams, 0, AccessKind.Read);
				}
				catch (MIRORELException ex)
				{
					if (connection.GetDbOptionFlag(DbOptions.CaseSensitive, false) && StringUtil2.kC("404", ex.GetCode()))
					{
						throw ErrorFactory.q(ex.GetCode(), ex.GetMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[] { ProviderInfo.dataSourceName });
					}
					throw;
				}

				AttributeCollector collector = new AttributeCollector(null);
				foreach (MIRORELItem item in items)
				{
					string cat = item.GetAttr("BaseCatalogName");
					string sch = item.GetAttr("BaseSchemaName");
					string pro = item.GetAttr("ProcedureName");
					string rot = item.GetAttr("ProcedureType");
					if (StringUtil2.Tk(rot)) {
						rot = "PROCEDURE";
					}
					string descr = item.GetAttr("Description");
					// A row is dropped only when both the filter and the row's own catalog or
					// schema are present and StringHelper.i returns false for them. A row with no
					// BaseCatalogName or BaseSchemaName passes that part of the filter.
					bool bCat = catalog == null || cat == null || StringHelper.i(catalog, cat);
					bool bSchema = schema == null || sch == null || StringHelper.i(schema, sch);
					if (bCat && bSchema)
					{
						ItemList<string> fattr = (ItemList<string>)collector.CollectAttributes(item);
						// Catalog and schema go through GetCatalogOrDefault and
						// GetSchemaOrDefault, so rows without them still receive values from those
						// helpers.
						list.Add(new SpInfo(GetCatalogOrDefault(cat), GetSchemaOrDefault(sch), pro, rot, descr, fattr));
					}
				}
			}
			if (nextDataAccess != null)
			{
				SpInfo[] inner = nextDataAccess.GetProcedures(catalog,schema,table);
				if (inner != null)
				{
					foreach (SpInfo sinfo in inner)
					{
						list.Add(sinfo);
					}
				}
			}
			return list.l(typeof(SpInfo));
		}

		/// <summary>
		/// When a sys_spparams script exists, the next layer is not consulted at all. It is used
		/// only when the script is missing, and an empty array is returned when neither is
		/// available.
		/// </summary>
		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			string fn = getConnFile("sys_spparams");

			if (!StringUtil2.Tk(fn))
			{
				HeaderCollection reqParams = new HeaderCollection();
				ItemFactory.CreateEmptyItem().SetAttr("description", "Stored procedure listing from sys script.");

				if (procedure != null)
				{
					reqParams.t("ProcedureName", procedure);
				}
				if (catalog != null)
				{
					reqParams.t("CatalogName", catalog);
				}
				if (schema != null)
				{
					reqParams.t("SchemaName", schema);
				}

				ItemList<MIRORELItem> items = null;
				try
				{
					items = ExecuteRequest(null, null, null, 0, fn, reqParams, 0, AccessKind.Read);
				}
				catch (MIRORELException ex)
				{
					if (connection.GetDbOptionFlag(DbOptions.CaseSensitive, false) && StringUtil2.kC("404", ex.GetCode()))
					{
						throw ErrorFactory.q(ex.GetCode(), ex.GetMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[] { ProviderInfo.dataSourceName });
					}
					throw;
				}

				// position advances only for kept rows. For example, rows P1, a row skipped by the
				// Tk check on ProcedureName, and P2 get positions 0 and 1.
				int position = 0;
				ItemList<SpParameterInfo> pinfos = new ItemList<SpParameterInfo>();
				AttributeCollector collector = new AttributeCollector(null);
				foreach (MIRORELItem item in items)
				{
					string cat = item.GetAttr("BaseCatalogName");
					string sch = item.GetAttr("BaseSchemaName");
					string pro = item.GetAttr("ProcedureName");
					if (!StringUtil2.Tk(pro))
					{
						string param = item.GetAttr("ParameterName");
						string dir = item.GetAttr("Direction");
						string typename = item.GetAttr("DataTypeName");
						string length = item.GetAttr("ColumnSize");
						// A ColumnSize that passes the Tk check is replaced by the string 2000
						// before the parameter entry is built.
						if (StringUtil2.Tk(length))
						{
							length = "2000";
						}
						string scale = item.GetAttr("NumericScale");
						string descr = item.GetAttr("Description");
						bool bNull = StringUtil2.kd(item.GetAttr("IsNullable"), true);
						bool bReq = StringUtil2.kd(item.GetAttr("IsRequired"), false);
						ItemList<string> fattr = (ItemList<string>)collector.CollectAttributes(item);
						// TimeConstants.K builds each entry from the row's values, the collected
						// attributes and the running position.
						pinfos.Add(TimeConstants.K(GetCatalogOrDefault(cat), GetSchemaOrDefault(sch), pro, param, dir, bNull, bReq, typename, length, scale, descr, position++, fattr));
					}
				}

				return pinfos.l(typeof(SpParameterInfo));
			}
			else if (nextDataAccess != null)
			{
				return nextDataAccess.GetProcedureParameters(catalog,schema, procedure);
			}
			return new SpParameterInfo[0];
		}

		/// <summary>
		/// Functions have no script path here. Only the next layer can list them; otherwise an
		/// empty array is returned.
		/// </summary>
		public override SpInfo[] GetFunctions(string catalog, string schema, string function)
		{
			if(nextDataAccess != null)
			{
				return nextDataAccess.GetFunctions(catalog, schema, function);
			}
			return new SpInfo[0];
		}

		/// <summary>
		/// Function parameters also come only from the next layer, and an empty array is returned
		/// without one.
		/// </summary>
		public override SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function)
		{
			if(nextDataAccess != null)
			{
				return nextDataAccess.GetFunctionParameters(catalog, schema, function);
			}
			return new SpParameterInfo[0];
		}

		/// <summary>
		/// Binds parameters into the parsed SQL unless ExecutionModes.H(behavior) holds, then
		/// dispatches on statement kind. The DDL handlers return null when no sys_tables script
		/// exists. Other statements run through sys_data.rsd or sys_call.rsd, resolved against
		/// connection.gC(). Any null result is retried on nextDataAccess with the same statement.
		/// </summary>
		public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior)
		{
			EvdeFen.Sql.IResultSet rs = null;

			EvdeFen.Sql.SQLQuery sql = statement.GetQuery();
			EvdeFen.Sql.SqlParser sqlparser = sql.GetQuery();

			if (!ExecutionModes.H(behavior))
			{
				ProviderUtilities.BindParameters(sqlparser, parameters, connection.GetSourceDateFormats());
			}
			if (sqlparser.GetCreateTable() != null)
			{
				rs = _CREATE_TABLE(sql);
			}
			else if (sqlparser.GetDrop() != null)
			{
				rs = _DROP_TABLE(sql);
			}
			else if (sqlparser.GetAlterTable() != null)
			{
				rs = _ALTER_TABLE(sql);
			}
			else //Any other statement. 
			{
				int qtype = sql.GetCommandType();
				string tname = DataAccessBase2.GetProcedureName(sql, qtype);
				// Names that SqlUtilities.IsDeletedTable recognises are passed through
				// TimeConstants.nbs before they are sent as the Table input.
				if(EvdeFen.Sql.SqlUtilities.IsDeletedTable(tname))
				{
					tname = TimeConstants.nbs(tname);
				}
				string tn;
				// Command type 1 that is not a stored-procedure call goes through sys_data.rsd.
				// Every other command, including type 4 and stored procedures, goes through
				// sys_call.rsd.
				if (qtype == 1 && !sqlparser.IsStoredProcedure())
				{
					tn = StringUtil2.V(connection.gC(), "sys_data.rsd");
				}
				else
				{
					tn = StringUtil2.V(connection.gC(), "sys_call.rsd");
				}
				HeaderCollection reqParams;

				// Pass-through queries get an empty input set and skip both the procedure and the
				// table validation below.
				if (ProviderUtilities.IsPassThroughQuery(connection, sql))
				{
					reqParams = new HeaderCollection();
				}
				else if (sql.GetCommandType() == 4 || sqlparser.IsStoredProcedure())
				{
					// Dynamic parameter info is taken from the cursor only when the statement is a
					// DataStatement whose cursor is a ProcedureStatement; otherwise it stays null
					// for BuildProcedureParameters.
					ProcedureParameterList dynamicInfo = null;
					if (statement is DataStatement)
					{
						AdoStatement ops = ((DataStatement)statement).GetCursor();
						if(ops != null && ops is ProcedureStatement)
						{
							dynamicInfo = ((ProcedureStatement)ops).B();
						}
					}

					int opts = MetadataSource.ith | MetadataSource.l | MetadataSource.x;
					// The invalid-procedure error needs two conditions. GetResponseItem must
					// return null for the script, and the ValidateStoredProcedure flag must be
					// set; its lookup receives the ValidateStoredProcedureParameters option as its
					// second argument.
					if(GetResponseItem(tn, opts) == null && connection.GetDbOptionFlag(DbOptions.ValidateStoredProcedure, connection.GetBoolOption("ValidateStoredProcedureParameters", false))) {
						throw new MIRORELException("CoreException", StringUtil2.ui("<{0}> is not a valid stored procedure.", tname));
					}

					reqParams = BuildProcedureParameters(sql,parameters, dynamicInfo);
				}
				else
				{
					// Check that the table even exists.
					if(GetRequestContext().W(tn) == null)
					{
						// The message names tname, the table from the SQL, rather than the script
						// path tn.
						throw new MIRORELException("CoreException", StringUtil2.ui("<{0}> is not a valid table.", tname));
					}

					// With RequiresInputArgs, ResultSetBuilder derives inputs from the query and
					// its parameters. Otherwise the script receives only the Table input added
					// below.
					if (connection.GetDbOptionFlag(DbOptions.RequiresInputArgs, false))
					{
						reqParams = new ResultSetBuilder(connection).V(sql,parameters);
					}
					else
					{
						reqParams = new HeaderCollection();
					}

					// The method list is read once from the script's root block and turned into
					// flags with GetHttpMethodFlags. If the script or its root block yields
					// nothing, apiVersion stays -1, this branch runs again on the next query, and
					// no ValidateOperation call is made this time.
					if(apiVersion == -1) {
						MetadataSource meta = GetRequestContext();
						OperationDefinition xsch = meta.W(tn);
						MirorelScriptRunner schema = meta.t(xsch);
						if(schema != null && schema.GetRootBlock().g() != null) {
							MIRORELItem atrb = ItemFactory.CreateEmptyItem();
							atrb.SetAttr("mirorel:methods", schema.GetRootBlock().g().jrb);
							apiVersion = base.GetHttpMethodFlags(atrb);
							ValidateOperation(sql.GetQuery(), apiVersion);
						}
                    } else {
						ValidateOperation(sql.GetQuery(), apiVersion);
					}
				}

				// reqParams is null only when BuildProcedureParameters or ResultSetBuilder.V
				// returns null; the other branches create a fresh collection.
				if (reqParams != null)
				{
					reqParams.t("Table", tname);
				}

				// Calls the base implementation directly rather than this class's override, which
				// adds nothing to it.
				rs = base.ExecuteStatement(statement, sql, parameters, behavior, tn, reqParams);
			}

			// A DDL handler that found no sys_tables script, or a null from ExecuteStatement,
			// hands the whole statement to the next layer.
			if (rs == null && nextDataAccess != null)
			{
				rs = nextDataAccess.ExecuteQuery(statement, parameters, behavior);
			}
			return rs;
		}

		/// <summary>
		/// Tests the next layer first, so its failure propagates before this layer is tried. If the
		/// TestConnectionOp option holds a type, StringUtil2.jb's result for it is cast to
		/// MIRORELOperation and called. Otherwise sys_connect.rsd is run, and its absence raises
		/// error 600.
		/// </summary>
		public override void TestConnection()
		{
			if (nextDataAccess != null)
			{
				nextDataAccess.TestConnection();
			}
			Type opType = (Type)connection.GetDbOption2(DbOptions.TestConnectionOp);
			MIRORELOperation theOp = opType == null ? (MIRORELOperation)null : (MIRORELOperation)StringUtil2.jb(opType);
			if (theOp != null)
			{
				GetRequestContext().D((MirorelCallBinder)null, (ResultCollector)null).Call(theOp);
			}
			else
			{
				string fn = getConnFile("sys_connect");
				if (!StringUtil2.Tk(fn)){
					ExecuteRequest(null, null, null, 0, fn,null,0, AccessKind.Open);
				}
				else{
					throw ErrorFactory.Y("600", "This provider does not support testing connections.", new object[0]);
				}
			}
		}

		/// <summary>
		/// Connects the next layer first. With connection pooling on, sys_connect.rsd runs when
		/// StringUtil2.cT accepts its path or GetSchemaResolver().B accepts its name. Then, when ky
		/// accepts OnStart for GenerateSchemaFiles, schema files are saved for all tables and views
		/// under the same in_get_columns guard as GetColumns.
		/// </summary>
		public override void Connect()
		{
			if (nextDataAccess != null)
			{
				nextDataAccess.Connect();
			}

			if(connection.SH(DbOptions.UseConnectionPooling))
            {
				string fn = "sys_connect.rsd";
				if( StringUtil2.cT(StringUtil2.V(connection.gC(), fn)) || GetSchemaResolver().B(fn))
                {
					string path = StringUtil2.V(connection.gC(), fn);
					ExecuteRequest(null, null, null, 0, path, null, 0, AccessKind.Open);
                }
            }

			if (!in_get_columns)
			{
				bool bCacheSwitched = false;
				try
				{
					in_get_columns = true;
					string val = connection.GetConnectionProperty("GenerateSchemaFiles");
					bool bDisable = connection.GetBoolOption("_ignore_generateschemafiles", false);
					if (StringUtil2.ky("OnStart", val) && !bDisable)
					{
						if (GetSchemaFileLocator().r() != null)
						{
							GetSchemaFileLocator().x();
							bCacheSwitched = true;
						}
						this.SaveAllLocalSchemas(null,null);
					}
				}
				finally
				{
					// This undoes the locator x() call only if it was made, and always clears the
					// guard so later calls are not blocked.
					if (bCacheSwitched)
					{
						GetSchemaFileLocator().c();
					}
					in_get_columns = false;
				}
			}
		}

		/// <summary>
		/// Disconnects the next layer before running sys_disconnect.rsd with Close access. Failures
		/// of this layer's script are logged at InfoConnect and not thrown. Failures of the next
		/// layer are not caught here.
		/// </summary>
		public override void Disconnect()
		{
			if (nextDataAccess != null)
			{
				nextDataAccess.Disconnect();
			}

			try
			{
				string fn = getConnFile("sys_disconnect");
				if (!StringUtil2.Tk(fn))
				{
					HeaderCollection reqParams = new HeaderCollection();
					ExecuteRequest(null, null, null, 0, fn, reqParams, 0, AccessKind.Close);
				}
			}
			catch (Exception ex)
			{
				connection.ExecuteWithArgs(0, LogCategory.InfoConnect, ErrorText.H(ex), new object[0]);
			}
		}

		/// <summary>
		/// Adds no behaviour to the base implementation.
		/// </summary>
		protected override IResultSet ExecuteStatement(IDataStatement cstmt, EvdeFen.Sql.SQLQuery sql, QueryParameterCollection parameters, int behavior, string tn, HeaderCollection reqParams)
		{
			return base.ExecuteStatement(cstmt, sql, parameters, behavior, tn, reqParams);
		}

		// Used to make the proper column info objects from a list of field infos.
		public ColumnInfo[] BuildColumnInfos(string name, ItemList<MIRORELItem> items, bool bypass)
		{
			// Converts metadata rows into ColumnInfo entries in two groups. Visible columns are
			// numbered 0, 1, 2 in row order, and hidden columns are appended afterwards with the
			// following ordinals. Hidden rows are kept only when bypass is true. Example: rows a,
			// h (hidden), b give a=0, b=1 and h=2.
			ItemList<ColumnInfo> fields = new ItemList<ColumnInfo>();
			ItemList<ColumnInfo> hidden = new ItemList<ColumnInfo>();
			int iord = 0;
			bool supportsMultipleSchema = connection.SH(DbOptions.SupportsMultipleSchemas);
			bool supportsMultipleCatalog = connection.SH(DbOptions.SupportsMultipleCatalogs);
			bool normalize_schema = connection.GetBoolOption("Normalizeschema",false);
			string defCatalog = connection.GetCatalogName();
			string defSchema = connection.GetSchemaName();
			// When gm() returns true, catalog, schema, table and column names are upper-cased for
			// every row below.
			bool toUpper = connection.gm();

			// searchAttrs must be filled before the collector is built, because the collector is
			// constructed with the array reference.
			CheckFieldsCriteria();
			AttributeCollector collector = new AttributeCollector(searchAttrs);

			ColumnSizeBase columnTypes = connection.ya();
			// defCatalog and defSchema persist across iterations, so a row without BaseCatalogName
			// or BaseSchemaName keeps the value an earlier row set, not the connection default.
			for (int t = 0; t < items.yC(); t++)
			{
				// Get the attributes.
				MIRORELItem item = items.bf(t);

				// Get the type.
				string typename = item.GetAttr("DataTypeName");
				// SystemDataType is used instead of DataTypeName when the Tk check on DataTypeName
				// passes.
				string typen = StringUtil2.Tk(typename)? item.GetAttr("SystemDataType") : typename;

				// MIROREL defined foreign key and primary key attributes.
				string refxad = item.GetAttr("References");
				// A References value marks the column as a reference, and key || isRefxad is
				// passed to both size lookups below.
				bool isRefxad = !StringUtil2.Tk(refxad);

				bool key = StringUtil2.kd(item.GetAttr("IsKey"), false);
				bool ro = StringUtil2.kd(item.GetAttr("IsReadOnly"), false);
				bool dbGen = StringUtil2.kd(item.GetAttr("IsDBGenerated"), false);
				bool autoIncrement = StringUtil2.kd(item.GetAttr("IsAutoIncrement"), false);

				// Scale.
				string scale = item.GetAttr("NumericScale");
				if (scale == null)
				{
					scale = item.GetAttr("NumericScale");
				}
				if (scale == null)
				{
					scale = item.GetAttr("decimal_digits");
				}
				if (scale == null)
				{
					scale = item.GetAttr("scale");
				}

				// Precision.
				string precision = item.GetAttr("NumericPrecision");
				if (precision == null)
				{
					precision = item.GetAttr("precision");
				}

				// Translate rest to sql.
				string typename_p = FilterIgnoredTypes(typen);
				int rtypen, len, prec, dgts;
				EvdeFen.Sql.ResultDataType rdti;
				string colSize = item.GetAttr("ColumnSize");
				// Size is defaultLongVarcharSize in the longvarchar case, -1 when ColumnSize is
				// absent, and otherwise ColumnSize passed through kW with -1.
				int sizeI = StringUtil2.kC("longvarchar", typen) ? defaultLongVarcharSize : colSize == null ? -1 : StringUtil2.kW(colSize, -1);
				// A null from FilterIgnoredTypes selects the system-type branch. There the length
				// comes from columnTypes.Tn, and the column is then reported as type "string",
				// code 16, with zero precision and scale.
				if (typename_p == null)
				{
					// System data type.
					rtypen = TimeConstants.nbU(typen);

					try{
						rdti = columnTypes.k(rtypen,sizeI,precision,scale,key || isRefxad);
					}
					catch(Exception ex)
					{
						// Any exception from the descriptor lookup is wrapped as a
						// DataTypeDescriptor error, with the original exception kept as inner
						// exception.
						throw new MIRORELException("DataTypeDescriptor", StringUtil2.wZ(ex), ex);
					}

					len = columnTypes.Tn(rtypen, rdti.ColumnSize, key || isRefxad);
					prec = 0;
					dgts = 0;
					typename_p = "string";
					rtypen = 16;
				}
				else
				{
					// In this branch, size, precision and scale all come from the descriptor that
					// columnTypes.k returns.
					rtypen = TimeConstants.nbU(typename_p);

					try {
						rdti = columnTypes.k(rtypen, sizeI, precision, scale, key || isRefxad);
					}
					catch (Exception ex) {
						throw new MIRORELException("DataTypeDescriptor", StringUtil2.wZ(ex), ex);
					}

					len = rdti.ColumnSize;
					prec = rdti.Precision;
					dgts = rdti.Scale;
				}

				string _nullable_ = item.GetAttr("IsNullable");
				// Nullability falls back to the lower-case is_nullable attribute before kd is
				// applied with !key.
				if (_nullable_ == null)
					_nullable_ = item.GetAttr("is_nullable");
				bool nullable = StringUtil2.kd(_nullable_, !key);
				bool ownedByDB = StringUtil2.kd(item.GetAttr("IsOwnedByDB"), key && ro);
				bool hidden_ = StringUtil2.kd(item.GetAttr("IsHidden"), false);
				// With Normalizeschema on, the Normalized attribute can turn a visible column into
				// a hidden one but never the reverse.
				if (!hidden_ && normalize_schema)
				{
					string normalized = item.GetAttr("Normalized");
					if (!StringUtil2.Tk(normalized) && !StringUtil2.kd(normalized, true))
						hidden_ = true;
				}

				// When bypass is false, hidden rows are dropped entirely and do not consume an
				// ordinal.
				if (!bypass && hidden_)
					continue;

				if (supportsMultipleSchema || supportsMultipleCatalog)
				{
					// Get the catalog for the table.
					if (item.GetAttr("BaseCatalogName") != null)
					{
						defCatalog = item.GetAttr("BaseCatalogName");
					}

					// Get the schema for the table.
					if (supportsMultipleSchema && item.GetAttr("BaseSchemaName") != null)
					{
						defSchema = item.GetAttr("BaseSchemaName");
					}
				}

				// Table.
				string tablename = item.GetAttr("TableName");
				// The name argument supplies the table for rows without TableName; _ColumnInfos
				// passes the requested table, which may be null.
				if (tablename == null)
				{
					tablename = name;
				}

				// Column name.
				string columnname = item.GetAttr("ColumnName");

				if (toUpper)
				{
					if (defCatalog != null)
						defCatalog = defCatalog.ToUpper();

					if (defSchema != null)
						defSchema = defSchema.ToUpper();

					if (tablename != null)
						tablename = tablename.ToUpper();

					if (columnname != null)
						columnname = columnname.ToUpper();
				}

				// Visible columns take the next ordinal. Hidden ones get 0 here and a real ordinal
				// only when they are rebuilt after the loop.
				int pos = hidden_ ? 0 : iord++;
				int rtype = TimeConstants.nbL(typename_p);

				// Additional.
				string description = item.GetAttr("Description");

				ItemList<string> fattr = (ItemList<string>)collector.CollectAttributes(item);
				ColumnInfo e;
				if (hidden_)
				{
					e = new ColumnInfo(0, defCatalog, defSchema, tablename, columnname, rtypen, rtype, len, prec, dgts, dbGen, ownedByDB, hidden_, nullable, ro, key, autoIncrement, description, refxad, fattr);
					hidden.Add(e);
				}
				else
				{
					e = new ColumnInfo(pos, defCatalog, defSchema, tablename, columnname, rtypen, rtype, len,prec,dgts,dbGen,ownedByDB,hidden_,nullable,ro,key,autoIncrement,description, refxad, fattr);
					fields.Add(e);
				}
			}

			// Put the ordinals to the end of the list like native providers generally do so.
			foreach (ColumnInfo info in hidden)
			{
				// CreateFrom receives the hidden column and its own values, with a new ordinal
				// that continues after the last visible one.
				ColumnInfo newInfo = ColumnInfo.CreateFrom(info, iord++, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference());
				fields.Add(newInfo);
			}

			return fields.l(typeof(ColumnInfo));
		}

		// Table columns using REST API.
		private ColumnInfo[] _ColumnInfos(string catalog, string schema, string table)
		{
			// Returns null only when no sys_tablecolumns script is found, which is how GetColumns
			// knows to ask the next layer. Otherwise the script rows, filtered by the non-null
			// name inputs, become ColumnInfo entries with hidden columns kept.
			ItemList<MIRORELItem> items = new ItemList<MIRORELItem>();
			string fn = getConnFile("sys_tablecolumns");
			if (!StringUtil2.Tk(fn))
			{
				HeaderCollection reqParams = new HeaderCollection();
				if (table != null)
				{
					reqParams.t("TableName", table);
				}
				if (catalog != null)
				{
					reqParams.t("CatalogName", catalog);
				}
				if (schema != null)
				{
					reqParams.t("SchemaName", schema);
				}

				// When connection.gv() returns true the script is not run, and BuildColumnInfos
				// receives an empty row list.
				if (items.yC() == 0 && !connection.gv())
				{
					try
					{
						items = ExecuteRequest(null, null, null, 0, fn, reqParams, 0, AccessKind.Read);
					}
					catch (MIRORELException ex)
					{
						if (connection.GetDbOptionFlag(DbOptions.CaseSensitive, false) && StringUtil2.kC("404", ex.GetCode()))
						{
							throw ErrorFactory.q(ex.GetCode(), ex.GetMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[] { ProviderInfo.dataSourceName });
						}
						throw;
					}
				}
				return BuildColumnInfos(table, items, true);
			}
			return null;
		}

		// This looks at a table rsd values for the ColumnInfo.
		private TableInfo[] _TableInfos(string matchCatalog, string matchSchema, string matchTable, string[] tableTypes)
		{
			// Like _ColumnInfos, returns null only when sys_tables.rsd is absent. The requested
			// table types are sent to the script as a list and also checked per row in the loop.
			string fn = getConnFile("sys_tables");
			if (!StringUtil2.Tk(fn))
			{
				HeaderCollection reqParams = new HeaderCollection();
				if (matchCatalog != null)
				{
					reqParams.t("CatalogName", matchCatalog);
				}
				if (matchSchema != null)
				{
					reqParams.t("SchemaName", matchSchema);
				}
				if (matchTable != null)
				{
					reqParams.t("TableName", matchTable);
				}
				if (tableTypes != null)
				{
					reqParams.t("TableType", new List<string>(tableTypes));
				}
				ItemList<MIRORELItem> items = null;
				ItemList<TableInfo> list = new ItemList<TableInfo>();
				if (items == null || items.yC() < 1)
				{
					try
					{
						items = ExecuteRequest(null, null, null, 0, fn, reqParams, 0, AccessKind.Read);
					}
					catch (MIRORELException ex)
					{
						if (connection.GetDbOptionFlag(DbOptions.CaseSensitive, false) && StringUtil2.kC("404", ex.GetCode()))
						{
							throw ErrorFactory.q(ex.GetCode(), ex.GetMessage() + "\r\nHint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", ex, new object[] { ProviderInfo.dataSourceName });
						}
						throw;
					}
				}

				// Names from the ReplicationSkipGetDeleted option are stored lower-cased as keys,
				// then compared with each kept row's table name after StringUtil2.nY.
				HeaderCollection noSupportsGetDeleted = new HeaderCollection();
				foreach (string str in connection.SP(DbOptions.ReplicationSkipGetDeleted))
				{
					noSupportsGetDeleted.t(str.ToLower(), (object)true);
				}

				AttributeCollector collector = new AttributeCollector(null);
				foreach (MIRORELItem item in items)
				{						
					string tableType = item.GetAttr("TableType");
					// A row is kept when no types were requested, or when its TableType fails the
					// Tk check and StringUtil2.ki accepts it against the requested types.
					if (tableTypes == null || !StringUtil2.Tk(tableType) && StringUtil2.ki(tableTypes, tableType))
					{
						string cat = item.GetAttr("BaseCatalogName");
						string schema = item.GetAttr("BaseSchemaName");
						string table = item.GetAttr("TableName");
						string descr = item.GetAttr("Description");
						bool hidden = StringUtil2.kd(item.GetAttr("IsHidden"), false);

						// Uses the same catalog and schema filter as GetProcedures: a missing
						// value on either side lets the row through.
						bool bCat = matchCatalog == null || cat == null || StringHelper.i(matchCatalog, cat);
						bool bSchema = matchSchema == null || schema == null || StringHelper.i(matchSchema, schema);
						if (bCat && bSchema)
						{
							bool SupportsGetDeleted = StringUtil2.kd(item.GetAttr("SupportGetDeleted"), true);
							if(SupportsGetDeleted)
							{
								string tableName = StringUtil2.nY(table);
								if(noSupportsGetDeleted.ContainsKey(tableName))
								{
									SupportsGetDeleted = false;
								}
							}
							// The adjusted SupportGetDeleted value is written back before
							// CollectAttributes runs, so the collected attributes carry the
							// adjusted value rather than the script's.
							item.SetAttr("SupportGetDeleted", SupportsGetDeleted? "true" : "false");
							ItemList<string> fattr = (ItemList<string>)collector.CollectAttributes(item);
							list.Add(new TableInfo(GetCatalogOrDefault(cat), GetSchemaOrDefault(schema), table, tableType, null, descr, hidden, fattr));
						}
					}
				}
				return list.l(typeof(TableInfo));
			}
			return null;
		}

		/***** Overridden DML ******/
		private IResultSet _CREATE_TABLE(EvdeFen.Sql.SQLQuery sql)
		{
			// Returns null when no sys_tables script exists, so ExecuteQuery can pass the
			// statement to the next layer. The script receives the table name, the original SQL
			// text and the column definitions as parallel lists.
			EvdeFen.Sql.SqlParser sqlparser = sql.GetQuery();
			string fn = getConnFile("sys_tables");
			if (StringUtil2.Tk(fn))
			{
				return null;
			}
			// Set the params.

			EvdeFen.Sql.SqlCreateTableStatement stmt = sqlparser.GetCreateTable();
			HeaderCollection reqParams = new HeaderCollection();
			reqParams.t("table", stmt.GetTableName());
			reqParams.t("query", sqlparser.GetOriginal());
			AddColumnDefinitions(reqParams, stmt.GetColumnDefinitions(), false);
			bool createSupported = false;
			// Unless the connection has the create option, two checks run first: the script must
			// list post in info:methods, and connection.S(...).D() must not exceed zero.
			if (connection.HasOption("create"))
			{
				createSupported = true;
			}
			if (!createSupported)
			{
				// Only the first request item is read. The check is a substring test on the
				// lower-cased list, so a value such as GET,POST qualifies.
				string methods = this.GetRequestItems(fn, true).bf(0).GetAttr("info:methods");
				if (methods == null || !methods.ToLower().Contains("post"))
				{
					throw ErrorFactory.Y("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.", new object[0]);
				}
				if (connection.S(null, null, stmt.GetTableName()).D() > 0)
				{
					// CREATE TABLE IF NOT EXISTS on an existing table returns an empty,
					// column-less result instead of failing.
					if (stmt.GetCreateIfNotExists())
					{
						return new ResultSetFactory(connection, null).g(new EvdeFen.Sql.ColumnInfo[0], new ItemQueue<ItemList2>()).H();
					}
					throw ErrorFactory.Y("ExecuteException", "The table [{0}] already exists.", new object[] { stmt.GetTableName() });
				}
			}
			// A temporary DataStatement wraps the parsed query with command type 1 for the
			// request. It is closed in finally whether or not the request throws.
			EvdeFen.Sql.IDataStatement try_create_statement = new DataStatement(connection, new EvdeFen.Sql.SQLQuery(sqlparser, 1, null, null));
			try 
			{
				// Create passes 1 in this argument position, where alter passes 2 and drop passes
				// 3 on the same sys_tables script.
				ExecuteRequest(try_create_statement, try_create_statement.GetQuery(), null, 0, fn, reqParams, 1, AccessKind.Write);
				return new ResultSetFactory(connection, null).H(0).H();
			}
			finally 
			{
				try_create_statement.Close();
			}
		}

		private IResultSet _DROP_TABLE(EvdeFen.Sql.SQLQuery sql)
		{
			// Follows the same steps as _CREATE_TABLE. Without the drop option, the script must
			// list delete in its info:methods. A missing table returns the H(-1) result under DROP
			// IF EXISTS and throws otherwise.
			EvdeFen.Sql.SqlParser sqlparser = sql.GetQuery();
			string fn = getConnFile("sys_tables");
			if (StringUtil2.Tk(fn))
			{
				return null;
			}
			// Set the params.
			EvdeFen.Sql.SqlDropStatement stmt = sqlparser.GetDrop();
			HeaderCollection reqParams = new HeaderCollection();
			reqParams.t("table", stmt.GetTableName());
			reqParams.t("query", sqlparser.GetOriginal());

			bool dropSupported = false;
			if (connection.HasOption("drop"))
			{
				dropSupported = true;
			}
			if (!dropSupported)
			{
				string c = this.GetRequestItems(fn, true).bf(0).GetAttr("info:methods");
				if (c == null || !c.ToLower().Contains("delete"))
				{
					throw ErrorFactory.Y("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.", new object[0]);
				}
				EvdeFen.Sql.SqlTable tableObj = stmt.GetTable();
				// The existence check uses the statement's catalog and schema as well as the table
				// name, where the CREATE check passes only the name.
				if (connection.S(tableObj.GetCatalog(), tableObj.GetSchema(), tableObj.GetName()).D() <= 0)
				{
					if (stmt.GetDropIfExist()) {
						return new ResultSetFactory(connection, null).H(-1).H();
					}
					throw ErrorFactory.Y("ExecuteException", "The table [{0}] does not exist.", new object[] { stmt.GetTableName() });
				}
			}
			EvdeFen.Sql.IDataStatement try_drop_statement = new DataStatement(connection, new EvdeFen.Sql.SQLQuery(sqlparser, 1, null, null));
			try
			{
				ExecuteRequest(try_drop_statement,try_drop_statement.GetQuery(), null, 0, fn, reqParams, 3, AccessKind.Write);
				return new ResultSetFactory(connection, null).H(0).H();
			}
			finally 
			{
				try_drop_statement.Close();
			}
		}

		private IResultSet _ALTER_TABLE(EvdeFen.Sql.SQLQuery sql)
		{
			// Finds sys_tables.rsd differently from the other DDL handlers. It checks the path
			// under connection.gC() or asks the schema resolver, instead of calling getConnFile,
			// and then sends the bare file name to its requests.
			EvdeFen.Sql.SqlParser sqlparser = sql.GetQuery();
			string fn = "sys_tables.rsd";
			if(!new PathSeparatorHolder(StringUtil2.V(connection.gC(), fn)).r() && !GetSchemaResolver().B(fn))
			{
				return null;
			}

			// Set the params.
			EvdeFen.Sql.SqlAlterTableStatement stmt = sqlparser.GetAlterTable();
			HeaderCollection reqParams = new HeaderCollection();
			reqParams.t("table", stmt.GetTableName());
			reqParams.t("query", sqlparser.GetOriginal());
			EvdeFen.Sql.AlterTableAction action = (EvdeFen.Sql.AlterTableAction)stmt.GetAlterTableAction();
			switch (action.GetAlterOption())
			{
				// The alter option is sent as text: ADD COLUMN, ALTER COLUMN or DROP COLUMN.
				case EvdeFen.Sql.SqlAlterOptions.ADD_COLUMN:
					reqParams.t("alteroption", "ADD COLUMN");
					break;
				case EvdeFen.Sql.SqlAlterOptions.ALTER_COLUMN:
					reqParams.t("alteroption", "ALTER COLUMN");
					break;
				case EvdeFen.Sql.SqlAlterOptions.DROP_COLUMN:
					reqParams.t("alteroption", "DROP COLUMN");
					break;
			}
			AddColumnDefinitions(reqParams, action.GetColumnDefinitions(), action.GetAlterOption() == EvdeFen.Sql.SqlAlterOptions.DROP_COLUMN);

			bool alterSupported = false;
			if (connection.HasOption("alter"))
			{
				alterSupported = true;
			}
			if (!alterSupported)
			{
				string methods = this.GetRequestItems(fn, true).bf(0).GetAttr("info:methods");
				// ALTER needs merge in the script's method list unless the connection has the
				// alter option.
				if (methods == null || !methods.ToLower().Contains("merge"))
				{
					throw ErrorFactory.Y("ExecuteException", "The query cannot be executed: [ALTER TABLE] is not supported.", new object[0]);
				}
				EvdeFen.Sql.SqlTable tableObj = stmt.GetTable();
				if (connection.S(tableObj.GetCatalog(), tableObj.GetSchema(), tableObj.GetName()).D() <= 0)
				{
					if (stmt.HasIfExists()) {
						// ALTER with IF EXISTS on a missing table returns an empty, column-less
						// result, like CREATE IF NOT EXISTS on an existing one.
						return new ResultSetFactory(connection, null).g(new EvdeFen.Sql.ColumnInfo[0], new ItemQueue<ItemList2>()).H();
					}
					throw ErrorFactory.Y("ExecuteException", "The table [{0}] does not exist.", new object[] { stmt.GetTableName() });
				}
			}
			EvdeFen.Sql.IDataStatement try_alter_statement = new DataStatement(connection, new EvdeFen.Sql.SQLQuery(sqlparser, 1, null, null));
			try 
			{
				ExecuteRequest(try_alter_statement, try_alter_statement.GetQuery(), null, 0, fn, reqParams, 2, AccessKind.Write);
				return new ResultSetFactory(connection, null).H(0).H();
			}
			finally 
			{
			  try_alter_statement.Close();
			}
		}

		// Add the column definitions to a request map.
		private static void AddColumnDefinitions(HeaderCollection reqParams, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns, bool onlyName)
		{
			// Column properties go into nine parallel lists, one entry per column in definition
			// order, so index i of every list describes the same column. Booleans are sent as the
			// strings true and false. A null collection adds no inputs at all.
			if (columns != null)
			{
				ItemList<string> columnname = new ItemList<string>();
				ItemList<string> datatype = new ItemList<string>();
				ItemList<string> rtypen = new ItemList<string>();
				ItemList<string> iskey = new ItemList<string>();
				ItemList<string> columnsize = new ItemList<string>();
				ItemList<string> scale = new ItemList<string>();
				ItemList<string> isnullable = new ItemList<string>();
				ItemList<string> columndefault = new ItemList<string>();
				ItemList<string> autoincrement = new ItemList<string>();

				foreach (EvdeFen.Sql.SqlColumnDefinition column in columns)
				{
					columnname.Add(column.ColumnName);
					datatype.Add(column.DataType);
					rtypen.Add(column.ProviderDataType);
					iskey.Add(column.IsKey ? "true" : "false");
					columnsize.Add(column.ColumnSize);
					scale.Add(column.Scale);
					isnullable.Add(column.IsNullable ? "true" : "false");
					columndefault.Add(column.DefaultValue);
					autoincrement.Add(column.AutoIncrement);
				}

				reqParams.t("columnname", columnname);
				reqParams.t("datatype", datatype);
				// The provider data type is sent under the rsbdatatype key.
				reqParams.t("rsbdatatype", rtypen);
				reqParams.t("iskey", iskey);
				reqParams.t("columnsize", columnsize);
				reqParams.t("scale", scale);
				reqParams.t("isnullable", isnullable);
				reqParams.t("columndefault", columndefault);
				reqParams.t("autoincrement", autoincrement);
			}
		}

		// Gets all attributes from an item unaltered.
		private static ItemList<string> GetFieldAttrs(MIRORELItem item)
		{
			//Copy result
			string[] attrs = item.ListAttrs();
			// Builds one flat list alternating name and value, for example [BaseCatalogName, main,
			// BaseSchemaName, sales]. Only the value at index 0 of each attribute is read, and
			// attributes whose first value is null are left out.
			ItemList<string> list = new ItemList<string>();
			foreach (string attr in attrs)
			{
				if (item.GetAttr(attr, 0) != null)
				{
					list.Add(attr);
					list.Add(item.GetAttr(attr, 0));
				}
			}
			return list;
		}

		// Populate the search attributes.
		private static void CheckFieldsCriteria()
		{
			// Fills the shared array once; later calls see a non-null array and return without
			// changes.
			if (searchAttrs == null)
			{
				searchAttrs = new string[]{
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
					"scale",
				};
			}
		}

		// Generate a schema for a single table.
		private void SaveLocalSchema(string catalog, string schema, string table) 
		{
			// Throws unless the settings flags include CreateSchemaFlag. Because this check comes
			// before the existence check, a missing flag fails even when the file already exists.
			if ((settings.TQ() & OperationKinds.CreateSchemaFlag) == 0u)
				throw ErrorFactory.Y("CreateSchema", "The provider does not allow the \"{0}\" operation.", new object[] { "CREATE SCHEMA" });
			String object_name = "CreateSchema";
			String file = table + ".rsd";
			try 
			{
				// Tables whose file check returns Exists are skipped. An exception from the check
				// is swallowed, and generation proceeds.
				if (TimeConstants.r(connection.gC(), GetSchemaResolver(), table) == FileCheckResult.Exists)
				{
					return; // Already exists
				}
			}
			catch (Exception) {}

			HeaderCollection reqParams = new HeaderCollection();
			String key = "FileName";
			String dd = connection.gC();
			if(!StringUtil2.cT(dd)) 
			{
				StringUtil2.cd(dd);
			}
			reqParams.t("TableName", table);
			// FileName is built by StringUtil2.V from connection.gC() and table plus .rsd, and the
			// request runs CreateSchema.mirorel with these inputs.
			reqParams.t(key, StringUtil2.V(dd, file));
			// A schema or catalog that passes the Tk check is replaced by the matching connection
			// property. The input is then sent only if the final value fails that check, and only
			// when the connection supports multiple schemas or catalogs.
			if (connection.SH(DbOptions.SupportsMultipleSchemas))
			{
				if (StringUtil2.Tk(schema))
				{
					schema = connection.GetConnectionProperty("schema");
				}
				if (!StringUtil2.Tk(schema))
				{
					reqParams.t("SchemaName", schema);
				}
			}
			if (connection.SH(DbOptions.SupportsMultipleCatalogs))
			{
				if (StringUtil2.Tk(catalog))
				{
					catalog = connection.GetConnectionProperty("catalog");
				}
				if (!StringUtil2.Tk(catalog))
				{
					reqParams.t("CatalogName", catalog);
				}
			}
		
			try
			{
				// A failed generation is logged at InfoConnect and not rethrown, so the loops in
				// GetColumns and SaveAllLocalSchemas go on to the next table.
				ExecuteRequest(null, null, null, 0, object_name + ".mirorel", reqParams, 1, AccessKind.Write);
			}
			catch (Exception ex)
			{
				connection.ExecuteWithArgs(0, LogCategory.InfoConnect, StringUtil2.wZ(ex), new object[0]);
			}
		}

		// Generate rsd schema script for the tables and views.
		private void SaveAllLocalSchemas(string catalog,string schema)
		{
			// Starts from empty arrays, so a listing that throws leaves nothing to save from that
			// source. Each listing error goes to connection.bT instead of aborting the other
			// listing.
			EvdeFen.Sql.TableInfo[] tables = new EvdeFen.Sql.TableInfo[0];
			EvdeFen.Sql.TableInfo[] views = new EvdeFen.Sql.TableInfo[0];

			// Get tables as described by the RSD.
			try
			{
				TableFetchOptions tinfoOpt = new TableFetchOptions();
				tinfoOpt.m = connection.GetDbOptionFlag(DbOptions.ExpandCatalogSchemas, true);
				tinfoOpt.g = false;
				tables = connection.W(catalog, schema, (string)null, tinfoOpt);
			}
			catch (Exception ex)
			{
				connection.bT(ex, 0);
			}

			// Get views.
			try{
				TableFetchOptions tinfoOpt = new TableFetchOptions();
				tinfoOpt.m = connection.GetDbOptionFlag(DbOptions.ExpandCatalogSchemas, true);
				tinfoOpt.g = false;
				views = connection.Y(catalog, schema, null, tinfoOpt);
			}
			catch(Exception ex)
			{
				connection.bT(ex, 0);
			}

			for (int h = 0; h < tables.Length; h++)
			{
				EvdeFen.Sql.TableInfo tinfo = tables[h];
				// Only listed entries for which ky accepts TABLE as their type get a schema file
				// here.
				if (StringUtil2.ky("TABLE", tinfo.GetTableType()))
				{
					SaveLocalSchema(tinfo.GetCatalogName(), tinfo.GetSchemaName(), tinfo.GetTableName());
				}
			}

			for (int h = 0; h < views.Length; h++)
			{
				EvdeFen.Sql.TableInfo tinfo = views[h];
				// Views are saved only when ky accepts VIEW as their type, mirroring the table
				// loop above.
				if (StringUtil2.ky("VIEW", tinfo.GetTableType()))
				{
					SaveLocalSchema(tinfo.GetCatalogName(), tinfo.GetSchemaName(), tinfo.GetTableName());
				}
			}
		}

	}
}

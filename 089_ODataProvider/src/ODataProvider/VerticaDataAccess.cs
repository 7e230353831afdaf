/*
 * Gives the data provider its Vertica behaviour by overriding ChangeCaptureAccess. Catalog,
 * schema, column, key and function metadata comes from SQL over the v_catalog system tables, and
 * tables come from the connection's GetSchema collection; the result rows are turned into the
 * provider's info objects. Native Vertica type names, CLR types and the integer codes used
 * throughout are mapped onto each other by MapDataTypeCode, MapClrType and GetTypeMappings. Temp
 * tables are created with CREATE TABLE ... LIKE and filled by a generated MERGE statement, and
 * statements are rendered through one shared Vertica dialect. databaseName is captured in
 * OnConnectionOpened and quoted into several metadata queries as the catalog literal, so it stays
 * null until that callback has run.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Text;
using System.Data.Common;
using System.Runtime.InteropServices;
using EvdeFen.Sql;
using System.Xml.Serialization;

namespace ODataProvider {
	internal class VerticaDataAccess : ChangeCaptureAccess {



		/// <summary>
		/// One dialect instance is shared by every VerticaDataAccess. It renders statements in
		/// BuildStatement and encodes identifiers in EncodeIdentifier.
		/// </summary>
		private static EvdeFen.Sql.Dialect dialect = new VerticaDialect();
		/// <summary>
		/// Set only in OnConnectionOpened. Each metadata query reads it through EscapeDatabaseName,
		/// so those queries return this name as their catalog column whatever catalog was asked
		/// for.
		/// </summary>
		private string databaseName;

		public VerticaDataAccess(EvdeFen.Sql.IDataConnection dataConnectionInfo) : base(dataConnectionInfo)	{
		}



		public override ConnectionOptions CreateConnectionOptions() {
			ConnectionOptions v = base.CreateConnectionOptions();
			v.T = true;
			return v;
		}

		public override string GetProviderName() {
			return "VerticaDataAccess";
		}

		/// <summary>
		/// Vertica's DBNAME() yields the current database name as a single TABLE_CAT row, so the
		/// catalog list comes from the open connection rather than from a system table.
		/// </summary>
		public override CatalogInfo[] GetCatalogs() {
			MY();
			v("Invoking getCatalogs()", ano);
			return OX(u("SELECT DBNAME() AS TABLE_CAT", (QueryParameterCollection)null));
		}

		public override SchemaInfo[] GetSchemas(string catalog) {
			MY();
			v(StringUtil.rd("Invoking getSchemas({0})", new string[] { catalog }), ano);

			// The SQL lists every row of v_catalog.schemata by schema_name with no WHERE clause.
			// The catalog argument only goes on to d. StringBuilder.Append of a null string
			// appends nothing, so before a connection has opened the literal reads '' AS
			// TABLE_CAT.
			StringBuilder sb = new StringBuilder();
			sb.Append(@"SELECT '");
			sb.Append(EscapeDatabaseName());
			sb.Append(@"' AS TABLE_CAT, schema_name AS TABLE_SCHEM FROM v_catalog.schemata ORDER BY schema_name");

			RowReader r = u(sb.ToString(), (QueryParameterCollection)null);
			return d(r, catalog);
		}

		protected internal override TableInfo[] GetTables(string catalog, string schema, bool isTable) {
			// Uses the connection's "Tables" schema collection, not a v_catalog query. The
			// restriction array holds catalog, schema, a null third slot, and "TABLE" or "VIEW"
			// chosen by isTable.
			RowReader rdr = new RowReader(aoz.GetSchema("Tables", new string[] { catalog, schema, null, isTable ? "TABLE" : "VIEW" }));
			return B(rdr, catalog, schema, isTable);
		}

		/// <summary>
		/// Primary key names are fetched first so BuildColumnInfo can mark key columns. The column
		/// query is then filtered by table, plus catalog and schema when they are given, and
		/// returned in ordinal order.
		/// </summary>
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string schemaPattern) {
			MY();
			v(StringUtil.rd("Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, table }), ann);
			ItemList2<string> primaryKeys = GetPrimaryKeyColumns(catalog, schema, table);

			QueryParameterCollection qc = new QueryParameterCollection();
			StringBuilder whereClause = new StringBuilder();

			// The table name is bound as a parameter and is always part of the WHERE clause. The
			// catalog and schema filters are appended only when StringUtil.Nm says they are
			// present.
			qc.Add(new QueryParameter("table_name", table));
			whereClause.Append("WHERE c.table_name = @table_name");

			if (!StringUtil.Nm(catalog)) {
				qc.Add(new QueryParameter("database_name", catalog));
				whereClause.Append(" AND sv.database_name=@database_name");
			}

			if (!StringUtil.Nm(schema)) {
				qc.Add(new QueryParameter("schema_name", schema));
				whereClause.Append(" AND sv.schema_name=@schema_name");
			}


			// odbc_columns carries no database name. To get one, schemata is left-joined to
			// databases on schema_owner = owner_name, and that result is joined to the columns by
			// schema name, so database_name can be filtered and read per row.
			StringBuilder sb = new StringBuilder();
			sb.Append(@"SELECT c.ordinal_position,");
			sb.Append(@"         sv.database_name,");
			sb.Append(@"         sv.schema_name,");
			sb.Append(@"         c.table_name,");
			sb.Append(@"         c.column_name,");
			sb.Append(@"         c.data_type,");
			sb.Append(@"         c.data_type_name,");
			sb.Append(@"         c.column_size,");
			sb.Append(@"         c.decimal_digits as numeric_scale, c.is_nullable, c.is_identity, c.remarks ");
			sb.Append(@"FROM (v_catalog.odbc_columns AS c ");
			sb.Append(@"LEFT JOIN ");
			sb.Append(@"    (SELECT s.schema_name,");
			sb.Append(@"         d.database_name");
			sb.Append(@"    FROM v_catalog.schemata AS s");
			sb.Append(@"    LEFT JOIN v_catalog.databases AS d");
			sb.Append(@"        ON s.schema_owner = d.owner_name) AS sv");
			sb.Append(@"        ON sv.schema_name = c.schema_name ) AS csv ");
			sb.Append(whereClause.ToString());
			sb.Append(@"    ORDER BY c.ordinal_position");

			RowReader rdr = u(sb.ToString(), qc);
			

			ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();
			string lookupCatalog, lookupSchema;
			if (rdr != null) {
				try {
					while (rdr.Read()) {
						lookupCatalog = rdr.GetString("database_name");
						lookupSchema = rdr.GetString("schema_name");
						// Rows are checked a second time in code. A row is kept when catalog is
						// empty per StringUtil.Nm or StringUtil.Tm accepts it against the row's
						// database_name, and the same test applies to schema and schema_name. Only
						// then is BuildColumnInfo called.
						if (StringUtil.Nm(catalog) || StringUtil.Tm(catalog, lookupCatalog)) {
							if (StringUtil.Nm(schema) || StringUtil.Tm(schema, lookupSchema)) {
								ColumnInfo ci = BuildColumnInfo(rdr, primaryKeys, lookupCatalog, lookupSchema, table);
								if (ci != null) {
									v(StringUtil.rd("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", new string[] { ci.GetCatalogName(), ci.GetSchemaName(), ci.GetColumnName(), ci.GetDataTypeName(), ci.GetDataType() + "", ci.GetColumnSize() + "", ci.GetPrecision() + "", ci.GetScale() + "", ci.GetIsKey().ToString() }), ann);
									columns.Add(ci);
								}
							}
						}
					}
				}
				finally {
					// A failure while closing the reader is swallowed, so it neither replaces an
					// exception thrown during reading nor discards the columns already collected.
					try {
						rdr.Close();
					}
					catch (Exception) {
					}
				}
			}
			v("Success getColumns. columnCount:" + columns.Ux(), ano);
			return columns.K(typeof(ColumnInfo));
		}

		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
			MY();
			v(StringUtil.rd("Invoking getPrimaryKeys({0}, {1}, {2})", new string[] { catalog, schema, table }), ano);
			// Schema and table pass through EncodeIdentifier before they are bound as @schema and
			// @table. If encoding throws, the raw strings are used unchanged.
			schema = EncodeIdentifier(schema);
			table = EncodeIdentifier(table);

			QueryParameterCollection qc = new QueryParameterCollection();
			SqlStringBuilder whereClause = new SqlStringBuilder();

			// Each optional filter uses the W() check to choose between " WHERE " and " AND ", so
			// schema alone, table alone, or both produce a valid clause.
			if (!StringUtil.Nm(schema)) {
				if (whereClause.W() > 0)
					whereClause.OGI(" AND ");
				else
					whereClause.OGI(" WHERE ");
				whereClause.OGI("table_schema=").OGI("@schema");
				qc.Add(new QueryParameter("schema", schema));
			}

			if (!StringUtil.Nm(table)) {
				if (whereClause.W() > 0)
					whereClause.OGI(" AND ");
				else
					whereClause.OGI(" WHERE ");
				whereClause.OGI("TABLE_NAME=").OGI("@table");
				qc.Add(new QueryParameter("table", table));
			}

			SqlStringBuilder fromClause = new SqlStringBuilder();
			// The catalog is not a column of v_catalog.primary_keys. TABLE_CAT is therefore the
			// connection's database name with single quotes doubled, and the catalog argument is
			// never filtered in SQL.
			fromClause.OGI(@"select '").OGI(EscapeDatabaseName()).OGI(@"' as TABLE_CAT, ");
			fromClause.OGI(@" table_schema as TABLE_SCHEM,");
			fromClause.OGI(@" table_name as TABLE_NAME,");
			fromClause.OGI(@" column_name as COLUMN_NAME,");
			fromClause.OGI(@" ordinal_position as KEY_SEQ,");
			fromClause.OGI(@" constraint_name as PK_NAME");
			fromClause.OGI(@" from v_catalog.primary_keys ");
			fromClause.OGI(whereClause);
			fromClause.OGI(@" order by TABLE_CAT, TABLE_SCHEM, TABLE_NAME, KEY_SEQ");

			RowReader rdr = u(fromClause.ToString(), qc);
			return Q(rdr, catalog, schema);
		}

		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int ftype) {
			MY();
			v(StringUtil.rd("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[] { catalog, schema, table, ftype + "" }), ano);

			schema = EncodeIdentifier(schema);
			table = EncodeIdentifier(table);
			SqlStringBuilder whereClause = new SqlStringBuilder();
			QueryParameterCollection qc = new QueryParameterCollection();

			if (!StringUtil.Nm(schema)) {
				if (whereClause.W() > 0)
					whereClause.OGI(" AND ");
				else
					whereClause.OGI(" WHERE ");
				// ftype 2 filters the schema and the table on the primary-key side. Any other
				// value filters both on the foreign-key side. The ORDER BY follows the
				// same choice below.
				if (ftype == 2)
					whereClause.OGI("primary_keys.table_schema=").OGI("@schema");
				else
					whereClause.OGI("foreign_keys.table_schema=").OGI("@schema");
				qc.Add(new QueryParameter("schema", schema));

			}

			if (!StringUtil.Nm(table)) {
				if (whereClause.W() > 0)
					whereClause.OGI(" AND ");
				else
					whereClause.OGI(" WHERE ");
				if (ftype == 2)
					whereClause.OGI("primary_keys.table_name=").OGI("@table");
				else
					whereClause.OGI("foreign_keys.table_name=").OGI("@table");
				qc.Add(new QueryParameter("table", table));
			}

			SqlStringBuilder fromClause = new SqlStringBuilder();
			fromClause.OGI(@"select '").OGI(EscapeDatabaseName()).OGI(@"' as PKTABLE_CAT,");
			fromClause.OGI(@" primary_keys.table_schema as PKTABLE_SCHEM,");
			fromClause.OGI(@" primary_keys.table_name as PKTABLE_NAME, ");
			fromClause.OGI(@" primary_keys.column_name as PKCOLUMN_NAME, ");
			fromClause.OGI(@"'").OGI(EscapeDatabaseName()).OGI(@"' as FKTABLE_CAT,");
			fromClause.OGI(@" foreign_keys.table_schema as FKTABLE_SCHEM,");
			fromClause.OGI(@" foreign_keys.table_name as FKTABLE_NAME,");
			fromClause.OGI(@" foreign_keys.column_name as FKCOLUMN_NAME,");
			fromClause.OGI(@" primary_keys.ordinal_position as KEY_SEQ,");
			// Both rule columns and DEFERRABILITY are fixed literals, the same for every row, and
			// are not read from the catalog.
			fromClause.OGI(@" 3 as foreign_key_update_rule,");
			fromClause.OGI(@" 3 as foreign_key_delete_rule,");
			fromClause.OGI(@" foreign_keys.constraint_name as FK_NAME,");
			fromClause.OGI(@" primary_keys.constraint_name as PK_NAME,");
			fromClause.OGI(@" 7 as DEFERRABILITY");
			fromClause.OGI(@" from v_catalog.primary_keys");
			fromClause.OGI(@" join v_catalog.foreign_keys");
			// Each foreign key row is paired with the primary key row it references by matching
			// table name, schema and column name. One result row is produced per referenced key
			// column.
			fromClause.OGI(@" on primary_keys.table_name = foreign_keys.reference_table_name");
			fromClause.OGI(@" and primary_keys.table_schema = foreign_keys.reference_table_schema");
			fromClause.OGI(@" and primary_keys.column_name = foreign_keys.reference_column_name ");

			fromClause.OGI(whereClause);
			if (ftype == 2)
				fromClause.OGI(@" order by PKTABLE_CAT, PKTABLE_SCHEM, PKTABLE_NAME, KEY_SEQ");
			else
				fromClause.OGI(@" order by FKTABLE_CAT, FKTABLE_SCHEM, FKTABLE_NAME, KEY_SEQ");

			RowReader rdr = u(fromClause.ToString(), qc);
			return B(rdr, catalog, schema);
		}


		/// <summary>
		/// Returns only the column names of the table's primary key. GetColumns uses this list to
		/// set the key flag on each ColumnInfo. The query has no ORDER BY, so the list is in
		/// whatever order the server returns.
		/// </summary>
		internal override ItemList2<string> GetPrimaryKeyColumns(string catalog, string schema, string table) {
			v(StringUtil.rd("Invoking GetPrimaryKeysInternal({0}, {1}, {2})", new string[] { catalog, schema, table }), ano);
			ItemList2<string> primaryKeys = new ItemList2<string>();

			// With no table name the method returns an empty list at once, without running MY() or
			// any query.
			if (StringUtil.Nm(table))
				return primaryKeys;

			MY();

			QueryParameterCollection qc = new QueryParameterCollection();
			StringBuilder whereClause = new StringBuilder();

			qc.Add(new QueryParameter("table_name", table));
			whereClause.Append("WHERE table_name = @table_name");

			if (!StringUtil.Nm(catalog)) {
				qc.Add(new QueryParameter("database_name", catalog));
				whereClause.Append(" AND database_name=@database_name");
			}

			if (!StringUtil.Nm(schema)) {
				qc.Add(new QueryParameter("schema_name", schema));
				whereClause.Append(" AND schema_name=@schema_name");
			}


			StringBuilder sb = new StringBuilder();
			sb.Append(@"SELECT column_name FROM v_catalog.primary_keys AS pk");
			sb.Append(@" LEFT JOIN");
			// The same schemata-to-databases join as in GetColumns attaches a database_name to
			// each primary key row, so the optional catalog filter can compare against it.
			sb.Append(@" (SELECT s.schema_name, d.database_name FROM v_catalog.schemata AS s LEFT JOIN v_catalog.databases AS d ON s.schema_owner = d.owner_name) AS sv");
			sb.Append(@" ON sv.schema_name = pk.table_schema ");
			sb.Append(whereClause.ToString());

			RowReader rdr = u(sb.ToString(), qc);
			// The reader here is closed after reading.
			try {
				while (rdr.Read()) {
					primaryKeys.Add(rdr.GetString("column_name"));
				}
			}
			finally {
				rdr.Close();
			}
			return primaryKeys;
		}


		public override SpInfo[] GetFunctions(string catalog, string schema, string funcName) {
			MY();
			v(StringUtil.rd("Invoking getFunctions({0}, {1}, {2})", new string[] { catalog, schema, funcName }), ano);

			schema = EncodeIdentifier(schema);
			funcName = EncodeIdentifier(funcName);

			QueryParameterCollection qc = new QueryParameterCollection();

			SqlStringBuilder whereClause = new SqlStringBuilder();
			if (!StringUtil.Nm(schema)) {
				if (whereClause.W() > 0)
					whereClause.OGI(" AND ");
				else
					whereClause.OGI(" WHERE ");
				whereClause.OGI("SCHEMA_NAME=").OGI("@schema");
				qc.Add(new QueryParameter("schema", schema));
			}

			if (!StringUtil.Nm(funcName)) {
				if (whereClause.W() > 0)
					whereClause.OGI(" AND ");
				else
					whereClause.OGI(" WHERE ");
				whereClause.OGI("FUNCTION_NAME=").OGI("@function");
				qc.Add(new QueryParameter("function", funcName));
			}
			SqlStringBuilder fromClause = new SqlStringBuilder();
			fromClause.OGI("SELECT '").OGI(EscapeDatabaseName()).OGI("' as CATALOG_NAME, ");
			fromClause.OGI(" SCHEMA_NAME,");
			fromClause.OGI(" FUNCTION_NAME,");
			fromClause.OGI(" PROCEDURE_TYPE,");
			fromClause.OGI(" FUNCTION_DEFINITION,");
			// The specific name joins the function name and its argument type string with
			// parentheses. For example, FUNCTION_NAME add with argument types Integer, Integer
			// gives add(Integer, Integer), which tells overloads apart.
			fromClause.OGI(" FUNCTION_NAME || '(' || FUNCTION_ARGUMENT_TYPE || ')' as SPECIFIC_NAME");
			fromClause.OGI(" FROM V_CATALOG.USER_FUNCTIONS ");
			fromClause.OGI(whereClause);
			fromClause.OGI(" ORDER BY SCHEMA_NAME, FUNCTION_NAME");

			RowReader rdr = u(fromClause.ToString(), qc);

			string outCatalog, outSchema, outSP, outSPType, outDefinition, outSpecName;
			ItemList2<SpInfo> spInfo = new ItemList2<SpInfo>();
			try {
				while (rdr.Read()) {
					outCatalog = rdr.GetString("CATALOG_NAME");
					outSchema = rdr.GetString("SCHEMA_NAME");
					outSP = rdr.GetString("FUNCTION_NAME");
					outSPType = rdr.GetString("PROCEDURE_TYPE");
					outDefinition = rdr.GetString("FUNCTION_DEFINITION");
					outSpecName = rdr.GetString("SPECIFIC_NAME");

					spInfo.Add(new SpInfo(outCatalog, outSchema, outSP, outSpecName, outSPType, false, outDefinition, null));
				}
			}
			finally {
				rdr.Close();
			}
			return spInfo.K(typeof(SpInfo));
		}

		/// <summary>
		/// Both tables must have names, otherwise an error is raised that reports both tables as
		/// UNKNOWN. The source's columns are read through GetColumns before any SQL is run. Each
		/// failure is rethrown through ErrorMessages2 with the shared merge message.
		/// </summary>
		public override void MergeTempTable(SqlTable src, SqlTable temp, CacheOptions mergeType) {
			if (src == null || StringUtil.Nm(src.GetName()) || temp == null || StringUtil.Nm(temp.GetName()))
				throw ErrorMessages2.CreateError(GetErrorSource(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { "UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required." });


			ColumnInfo[] cols = null;
			Exception getColumnsException = null;
			String tempName = Z(temp.GetName());
			SqlTable stagingTable = SqlTable.CreateBuilder(Z(temp.GetCatalog()), Z(temp.GetSchema()), tempName).Build();

			// An exception from GetColumns is only stored here. The finally block then raises one
			// error when no columns came back, using the stored exception's text via
			// StringUtil.CJ, or the fixed message if the table simply has no columns.
			try {
				cols = GetColumns(src.GetCatalog(), src.GetSchema(), src.GetName(), null);
			}
			catch (Exception e) {
				getColumnsException = e;
			}
			finally {
				if (cols == null || cols.Length == 0) {
					string msg = "Failed to retrieve the source table schema";
					throw ErrorMessages2.CreateError(GetErrorSource(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { src.GetFullName(), bD(stagingTable), getColumnsException != null ? StringUtil.CJ(getColumnsException) : msg });
				}

			}
			// Any failure inside MergeTables is wrapped in the same merge error, carrying the
			// source's full name and the staging table name from bD.
			try {
				MergeTables(src, cols, stagingTable, mergeType);
			}
			catch (Exception e) {
				throw ErrorMessages2.CreateError(GetErrorSource(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { src.GetFullName(), bD(stagingTable), StringUtil.CJ(e) });
			}

		}

		/// <summary>
		/// Both names are taken with GetFullName using a double quote character. The table passed
		/// in as tempTable is returned unchanged once both statements have run.
		/// </summary>
		public override SqlTable CreateTempTable(SqlTable originalTable, SqlTable tempTable, bool dropIfExists, CacheOptions mergeType) {
			string origTableName = originalTable.GetFullName('\"');
			string tempTableName = tempTable.GetFullName('\"');

			// The drop runs before the create, so with dropIfExists set an earlier temp table of
			// the same name does not make CREATE TABLE fail. A drop failure stops the method
			// before the create is tried.
			if (dropIfExists) {
				string sql = "DROP TABLE IF EXISTS " + tempTableName;
				SqlParser parser = new SqlParser(sql, null, EvdeFen.Sql.StatementType.UNKNOWN);
				SQLQuery query = new SQLQuery(parser, 1);
				try {
					m(query, null, 0);
				}
				catch (Exception e) {
					throw new ConnectorException("VerticaDataAccess", "Drop temporary table failed. " + e.Message);
				}
			}

			SqlStringBuilder sql1 = new SqlStringBuilder();
			// In Vertica, LIKE ... INCLUDING PROJECTIONS copies the original table's column
			// definitions and projections to the new table. Failures surface as ConnectorException
			// carrying the driver's message.
			sql1.OGI("CREATE TABLE ").OGI(tempTableName).OGI(" LIKE ").OGI(origTableName).OGI(" INCLUDING PROJECTIONS");
			SqlParser parser1 = new SqlParser(sql1.ToString(), null, EvdeFen.Sql.StatementType.UNKNOWN);
			SQLQuery query1 = new SQLQuery(parser1, 1);
			try {
				m(query1, null, 0);
			}
			catch (Exception e) {
				throw new ConnectorException("VerticaDataAccess", "Create temporary table failed. " + e.Message);
			}
			return tempTable;
		}

		/// <summary>
		/// The statement is parsed, and the parser is handed to b.Modify when b is set. It is then
		/// rendered with the shared Vertica dialect and the aow build options. Merge statements
		/// take a separate path.
		/// </summary>
		public override string BuildStatement(SqlStatement sql) {
			SqlParser parser = new SqlParser(sql);
			if (b != null) {
				b.Modify(parser);
			}
			SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
			builder.SetBuildOptions(aow);
			// For a merge, the rewritten original statement object is rendered, not
			// parser.GetStatement().
			if (sql is SqlMergeStatement) {
				return builder.Build(RewriteMergeStatement((SqlMergeStatement)sql));
			}
			return builder.Build(parser.GetStatement());
		}

		protected internal override void OnConnectionOpened(bool value) {
			base.OnConnectionOpened(value);
			if (aop) {
				// Under the aop check, the connection's Database value is kept for the catalog
				// literals in the metadata queries.
				databaseName = aoz.Database;
			}
		}

		/// <summary>
		/// Reads one odbc_columns row. The Vertica type name chooses the numeric code through
		/// MapDataTypeCode, and the key flag is true when columnName is in primaryKeys.
		/// </summary>
		protected internal override ColumnInfo BuildColumnInfo(RowReader dataReader, ItemList2<string> primaryKeys, string catalog, string schema, string table) {
			string cTable = dataReader.GetStringOrDefault("table_name", table);
			string columnName = dataReader.GetString("column_name");
			string dataTypeName = dataReader.GetString("data_type_name");
			int sysDataType = MapDataTypeCode(dataTypeName);
			// When column_size is missing, GetIntOrDefault supplies 2000, and that size feeds
			// TypeNameResolver.K.
			int size = dataReader.GetIntOrDefault("column_size", 2000);
			ItemList2<string> dataTypeStr = new ItemList2<string>();
			dataTypeStr.Add("SystemDataType");
			dataTypeStr.Add(dataTypeName);
			dataTypeStr.Add("isSearchable");
			dataTypeStr.Add(VO(dataReader.GetInt("data_type"), ""));
			bool isNullable = StringUtil.Tx(dataReader.GetString("is_nullable"), false);
			bool isIdentity = dataReader.GetBool("is_identity");

			// Vertica's ordinal_position starts at 1, while ColumnInfo is given a zero-based
			// index, so the first column, ordinal 1, becomes 0.
			return new ColumnInfo(dataReader.GetInt("ordinal_position") - 1, catalog, schema, cTable, columnName, sysDataType, 0, size, TypeNameResolver.K(sysDataType, size), dataReader.GetInt("numeric_scale"), false, true, false,
					isNullable, false, primaryKeys.Contains(columnName), isIdentity, null, null, dataTypeStr);
		}

		/// <summary>
		/// Reads the parameter row by position, not by column name, so the result set must keep
		/// this column order. The fields are read from indexes 2, 3, 4, 5, 6, 8, 9, 10, 13, 18 and
		/// 19.
		/// </summary>
		protected internal override SpParameterInfo BuildParameterInfo(RowReader rdr, string schema, string funcName, string specificName) {

			int ordinalPosition = rdr.GetIntAtOrDefault(5, 0);
			string inOut = rdr.GetStringAtOrDefault(2, funcName);
			string paramName = rdr.GetStringAtOrDefault(4, "");
			string outSchema = rdr.GetStringAtOrDefault(3, schema);
			int dataType = MapDataTypeCode(rdr.GetStringAt(6));
			int scale = rdr.GetIntAt(8);
			int length = rdr.GetIntAt(9);
			int numPrecRadix = rdr.GetIntAt(10);
			string typeName = rdr.GetStringAt(13);
			int ordinal = rdr.GetIntAt(18);
			bool nullable = rdr.GetBoolAt(19);

			// The qualified name joins four bracketed parts, with @ before the parameter name. For
			// example, schema public, inOut f, outSchema public and paramName x give
			// [public].[f].[public].[@x].
			return new SpParameterInfo(ordinal, "[" + schema + "].[" + inOut + "].[" + outSchema + "].[@" + paramName + "]", schema, inOut, outSchema, paramName, ordinalPosition, dataType, length, scale, numPrecRadix,
					nullable, false, Ks(dataType), typeName, null);
		}
		public override String GetErrorSource() {
			return "Vertica";
		}
		protected internal override string GetDefaultCatalogName(KeyValueMap<String, String> properties) {
			return null;
		}

		/// <summary>
		/// An empty provider string per StringUtil.Nm returns false before StringUtil.Tw compares
		/// it with Vertica.Data.VerticaClient.
		/// </summary>
		static public bool IsVerticaProviderName(String provider) {
			return !StringUtil.Nm(provider) && StringUtil.Tw(provider, "Vertica.Data.VerticaClient");
		}

		/// <summary>
		/// The provider invariant name is fixed at Vertica.Data.VerticaClient, and all three
		/// arguments are ignored.
		/// </summary>
		protected internal override ProviderResult GetProviderFactory(string s, string p, KeyValueMap<String, String> y) {
			return ProviderResult.o("Vertica.Data.VerticaClient");
		}
		protected internal override SqlNameNormalizer CreateMetadataReader() {
			return new SqlNameNormalizer(this, true, true);
		}

		/// <summary>
		/// Encoding uses the dialect with double quotes on both sides. If it throws, the error goes
		/// to this.y and the input string is returned as given.
		/// </summary>
		private string EncodeIdentifier(string s) {
			try {
				return dialect.EncodeIdentifier(s, "\"", "\"");
			}
			catch (Exception e) {
				this.y(ann, "Unable to encode identity '{0}' string. Error: {1}", new object[] { s, e.Message });
			}
			return s;
		}

		/// <summary>
		/// The database name is spliced into SQL inside single quotes, so each quote is doubled
		/// first. For example, O'Neil becomes O''Neil. The result is null when no name has been
		/// captured.
		/// </summary>
		private string EscapeDatabaseName() {
			return databaseName == null ? null : databaseName.Replace("'", "''");
		}

		/// <summary>
		/// Reads the TABLE_CAT alias that the GetCatalogs and GetSchemas queries produce, and
		/// ReadSchemaName below reads their TABLE_SCHEM alias.
		/// </summary>
		protected internal override string ReadCatalogName(RowReader rdr) {
			return rdr.GetString("TABLE_CAT");
		}

		protected internal override string ReadSchemaName(RowReader rdr) {
			return rdr.GetString("TABLE_SCHEM");
		}

		/// <summary>
		/// Every update action in the merge is replaced by a new SqlMergeUpdateSpec. Each of its
		/// columns is rebuilt as a SqlGeneralColumn with a null first argument, keeping the column
		/// name, alias and value expression. Other actions keep their place, and the same statement
		/// object is changed in place and returned.
		/// </summary>
		private SqlStatement RewriteMergeStatement(SqlMergeStatement sql) {
			SqlCollection<SqlMergeOpSpec> oldOps = sql.GetMergeOpSpec();
			SqlCollection<SqlMergeOpSpec> updateOps = new SqlCollection<SqlMergeOpSpec>();

			for (int i = 0; i < oldOps.Size(); i++) {
				if (oldOps.Get(i) is SqlMergeUpdateSpec) {
					SqlCollection<SqlColumn> updateCols = ((SqlMergeUpdateSpec)(oldOps.Get(i))).GetUpdateColumns();
					SqlCollection<SqlColumn> newColumns = new SqlCollection<SqlColumn>();
					for (int j = 0; j < updateCols.Size(); j++) {
						SqlColumn sqlColumn = (SqlColumn)updateCols.Get(j);
						newColumns.Add(new SqlGeneralColumn(null, sqlColumn.GetColumnName(), sqlColumn.GetAlias(), sqlColumn.GetValueExpr()));
					}
					SqlMergeUpdateSpec updateSpec = new SqlMergeUpdateSpec(newColumns);
					updateOps.Add(updateSpec);
				}
				else {
					updateOps.Add(oldOps.Get(i));
				}
			}
			sql.SetMergeOpSpec(updateOps);
			return sql;
		}

		/// <summary>
		/// Builds a single MERGE that writes into targetTable, aliased D, from sourceTable, aliased
		/// S. Every column appears in the match condition, the UPDATE SET list and the INSERT list,
		/// each name passed through Ou.
		/// </summary>
		private void MergeTables(SqlTable sourceTable, ColumnInfo[] cols, SqlTable targetTable, CacheOptions mergeType) {
			string sourceName = bD(sourceTable);
			string sourceAlias = "S";
			string targetName = bD(targetTable);
			string targetAlias = "D";
			SqlStringBuilder keyCondition = new SqlStringBuilder();
			SqlStringBuilder nonKeyCondition = new SqlStringBuilder();
			SqlStringBuilder updateSet = new SqlStringBuilder();
			SqlStringBuilder insertColumns = new SqlStringBuilder();
			SqlStringBuilder insertValues = new SqlStringBuilder();

			foreach (ColumnInfo col in cols) {
				string sourceColumn = Ou(col.GetColumnName());
				string targetColumn = sourceColumn;

				// SqlTableHelper2.IsKeyColumn, given mergeType, decides whether a column's
				// equality goes into keyCondition or nonKeyCondition. Only one of the two is used
				// in ON.
				SqlStringBuilder condition = SqlTableHelper2.IsKeyColumn(col, mergeType) ? keyCondition : nonKeyCondition;
				if (condition.W() > 0)
					condition.OGI(" AND ");
				condition.OGI(targetAlias).OGI(".").OGI(targetColumn);
				condition.OGI("=");
				condition.OGI(sourceAlias).OGI(".").OGI(sourceColumn);

				if (updateSet.W() > 0)
					updateSet.OGI(", ");
				updateSet.OGI(targetColumn);
				updateSet.OGI("=");
				updateSet.OGI(sourceAlias).OGI(".").OGI(sourceColumn);

				if (insertColumns.W() > 0)
					insertColumns.OGI(", ");
				insertColumns.OGI(targetColumn);

				if (insertValues.W() > 0)
					insertValues.OGI(", ");
				insertValues.OGI(sourceAlias).OGI(".").OGI(sourceColumn);
			}

			SqlStringBuilder mergeSql = new SqlStringBuilder();
			// ON uses the key equalities, or the non-key ones if no column counted as a key. For
			// example, columns id (key) and name give ON (D.id=S.id) WHEN MATCHED THEN UPDATE SET
			// id=S.id, name=S.name WHEN NOT MATCHED THEN INSERT (id, name) VALUES (S.id, S.name).
			mergeSql.OGI("MERGE INTO ").OGI(targetName).OGI(" AS ").OGI(targetAlias)
				.OGI(" USING ").OGI(" ").OGI(sourceName).OGI(" AS ").OGI(sourceAlias)
				.OGI(" ON (").OGI(keyCondition.W() > 0 ? keyCondition : nonKeyCondition).OGI(")")
				.OGI(updateSet.W() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateSet : "")
				.OGI(" WHEN NOT MATCHED THEN")
				.OGI(" INSERT (").OGI(insertColumns).OGI(")")
				.OGI(" VALUES (").OGI(insertValues).OGI(");");

			// The MERGE returns no rows to read. The reader is still closed, and an error from
			// Close is ignored so it cannot hide one thrown by the statement itself.
			RowReader rdr = null;
			try {
				rdr = u(mergeSql.ToString(), new QueryParameterCollection());
			}
			finally {
				if (rdr != null) {
					try {
						rdr.Close();
					}
					catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Builds one TypeMapping per supported Vertica type, in a fixed order. The numbers
		/// assigned to V are the same codes MapDataTypeCode and MapClrType return, for example 16
		/// for the character types, 1 for the binary ones and 7 for DECIMAL, so the two tables
		/// should be changed together.
		/// </summary>
		protected internal override ObjectList GetTypeMappings() {
			ObjectList columnPGM = new ObjectList();
			TypeMapping typeInfo = new TypeMapping();
			typeInfo.D = "VARCHAR";
			typeInfo.V = 16;
			typeInfo.U = 65000;
			typeInfo.W = "VARCHAR({0})";
			typeInfo.J = "length";
			typeInfo.H = "VARCHAR";
			typeInfo.A = false;
			typeInfo.Q = false;
			typeInfo.C = null;
			typeInfo.l = null;
			columnPGM.Add(typeInfo);

			TypeMapping typeInfo1 = new TypeMapping();
			typeInfo1.D = "LONG VARCHAR";
			typeInfo1.V = 16;
			typeInfo1.U = Int32.MaxValue;
			typeInfo1.W = "LONG VARCHAR";
			typeInfo1.J = null;
			typeInfo1.H = "VARCHAR";
			typeInfo1.A = false;
			typeInfo1.Q = false;
			typeInfo1.C = null;
			typeInfo1.l = null;
			columnPGM.Add(typeInfo1);

			TypeMapping typeInfo2 = new TypeMapping();
			typeInfo2.D = "CHAR";
			typeInfo2.V = 23;
			typeInfo2.U = 65000;
			typeInfo2.W = "CHAR({0})";
			typeInfo2.J = "length";
			typeInfo2.H = "CHAR";
			typeInfo2.A = false;
			typeInfo2.Q = false;
			typeInfo2.C = null;
			typeInfo2.l = null;
			columnPGM.Add(typeInfo2);

			TypeMapping typeInfo3 = new TypeMapping();
			// This second LONG VARCHAR entry pairs with CHAR through code 23 and is the only entry
			// that also sets i. The first LONG VARCHAR entry uses 16.
			typeInfo3.D = "LONG VARCHAR";
			typeInfo3.i = 16;
			typeInfo3.V = 23; /*Char*/
			typeInfo3.U = Int32.MaxValue;
			typeInfo3.W = "LONG VARCHAR";
			typeInfo3.J = null;
			typeInfo3.H = "CHAR";
			typeInfo3.A = false;
			typeInfo3.Q = false;
			typeInfo3.C = null;
			typeInfo3.l = null;
			columnPGM.Add(typeInfo3);

			TypeMapping typeInfo4 = new TypeMapping();
			typeInfo4.D = "BOOLEAN";
			typeInfo4.V = 3;
			typeInfo4.U = 1;
			typeInfo4.W = "BOOLEAN";
			typeInfo4.J = null;
			typeInfo4.H = "BIT";
			typeInfo4.A = true;
			typeInfo4.Q = true;
			typeInfo4.C = null;
			typeInfo4.l = null;
			columnPGM.Add(typeInfo4);


			TypeMapping typeInfo5 = new TypeMapping();
			typeInfo5.D = "BINARY";
			typeInfo5.V = 1;
			typeInfo5.U = 65000;
			typeInfo5.W = "BINARY({0})";
			typeInfo5.J = "length";
			typeInfo5.H = "BINARY";
			typeInfo5.A = false;
			typeInfo5.Q = true;
			typeInfo5.C = null;
			typeInfo5.l = null;
			columnPGM.Add(typeInfo5);

			TypeMapping typeInfo6 = new TypeMapping();
			typeInfo6.D = "LONG VARBINARY";
			typeInfo6.V = 1;
			typeInfo6.U = Int32.MaxValue;
			typeInfo6.W = "LONG VARBINARY";
			typeInfo6.J = null;
			typeInfo6.H = "BINARY";
			typeInfo6.A = false;
			typeInfo6.Q = true;
			typeInfo6.C = null;
			typeInfo6.l = null;
			columnPGM.Add(typeInfo6);

			TypeMapping typeInfo7 = new TypeMapping();
			typeInfo7.D = "VARBINARY";
			typeInfo7.U = 65000;
			typeInfo7.W = "VARBINARY({0})";
			typeInfo7.J = "length";
			typeInfo7.V = 1;
			typeInfo7.H = "VARBINARY";
			typeInfo7.A = false;
			typeInfo7.Q = true;
			typeInfo7.C = null;
			typeInfo7.l = null;
			columnPGM.Add(typeInfo7);

			TypeMapping typeInfo8 = new TypeMapping();
			typeInfo8.D = "LONG VARBINARY";
			typeInfo8.V = 1;
			typeInfo8.U = Int32.MaxValue;
			typeInfo8.W = "LONG VARBINARY";
			typeInfo8.J = null;
			typeInfo8.H = "VARBINARY";
			typeInfo8.A = false;
			typeInfo8.Q = true;
			typeInfo8.C = null;
			typeInfo8.l = null;
			columnPGM.Add(typeInfo8);

			TypeMapping typeInfo9 = new TypeMapping();
			typeInfo9.D = "BIGINT";
			typeInfo9.V = 12;
			typeInfo9.U = 19;
			typeInfo9.W = "BIGINT";
			typeInfo9.J = null;
			typeInfo9.H = "BIGINT";
			typeInfo9.A = true;
			typeInfo9.Q = true;
			typeInfo9.C = null;
			typeInfo9.l = null;
			columnPGM.Add(typeInfo9);

			TypeMapping typeInfo10 = new TypeMapping();
			typeInfo10.D = "INTEGER";
			typeInfo10.V = 11;
			typeInfo10.U = 10;
			typeInfo10.W = "INTEGER";
			typeInfo10.J = null;
			typeInfo10.H = "INTEGER";
			typeInfo10.A = true;
			typeInfo10.Q = true;
			typeInfo10.C = null;
			typeInfo10.l = null;
			columnPGM.Add(typeInfo10);

			TypeMapping typeInfo11 = new TypeMapping();
			typeInfo11.D = "SMALLINT";
			typeInfo11.V = 10;
			typeInfo11.U = 5;
			typeInfo11.W = "SMALLINT";
			typeInfo11.J = null;
			typeInfo11.H = "SMALLINT";
			typeInfo11.A = true;
			typeInfo11.Q = true;
			typeInfo11.C = null;
			typeInfo11.l = null;
			columnPGM.Add(typeInfo11);

			TypeMapping typeInfo12 = new TypeMapping();
			typeInfo12.D = "FLOAT";
			typeInfo12.V = 15;
			typeInfo12.U = 24;
			typeInfo12.W = "FLOAT";
			typeInfo12.J = null;
			typeInfo12.H = "FLOAT";
			typeInfo12.A = true;
			typeInfo12.Q = true;
			typeInfo12.C = null;
			typeInfo12.l = null;
			columnPGM.Add(typeInfo12);

			// FLOAT appears twice, once with 15 and size 24 and once here with 8 and size 53.
			// MapDataTypeCode maps Vertica's Float to 8, and MapClrType maps float to 15 and
			// double to 8.
			TypeMapping typeInfo13 = new TypeMapping();
			typeInfo13.D = "FLOAT";
			typeInfo13.V = 8;
			typeInfo13.U = 53;
			typeInfo13.W = "FLOAT";
			typeInfo13.J = null;
			typeInfo13.H = "DOUBLE";
			typeInfo13.A = true;
			typeInfo13.Q = true;
			typeInfo13.C = null;
			typeInfo13.l = null;
			columnPGM.Add(typeInfo13);

			TypeMapping typeInfo14 = new TypeMapping();
			typeInfo14.D = "DECIMAL";
			typeInfo14.V = 7;
			typeInfo14.U = 38;
			typeInfo14.W = "DECIMAL({0},{1})";
			typeInfo14.J = "precision, scale";
			typeInfo14.H = "DECIMAL";
			typeInfo14.A = true;
			typeInfo14.Q = false;
			typeInfo14.C = "38";
			typeInfo14.l = "0";
			columnPGM.Add(typeInfo14);

			TypeMapping typeInfo15 = new TypeMapping();
			typeInfo15.D = "DATE";
			typeInfo15.V = 5;
			typeInfo15.U = 3;
			typeInfo15.W = "DATE";
			typeInfo15.J = null;
			typeInfo15.H = "DATE";
			typeInfo15.A = true;
			typeInfo15.Q = true;
			typeInfo15.C = null;
			typeInfo15.l = null;
			columnPGM.Add(typeInfo15);

			TypeMapping typeInfo16 = new TypeMapping();
			typeInfo16.D = "TIME";
			typeInfo16.V = 17;
			typeInfo16.U = 5;
			typeInfo16.W = "TIME";
			typeInfo16.J = null;
			typeInfo16.H = "TIME";
			typeInfo16.A = true;
			typeInfo16.Q = true;
			typeInfo16.C = null;
			typeInfo16.l = null;
			columnPGM.Add(typeInfo16);

			TypeMapping typeInfo17 = new TypeMapping();
			typeInfo17.D = "TIMESTAMP";
			typeInfo17.V = 6;
			typeInfo17.U = 8;
			typeInfo17.W = "TIMESTAMP";
			typeInfo17.J = null;
			typeInfo17.H = "TIMESTAMP";
			typeInfo17.A = true;
			typeInfo17.Q = true;
			typeInfo17.C = null;
			typeInfo17.l = null;
			columnPGM.Add(typeInfo17);

			TypeMapping typeInfo18 = new TypeMapping();
			typeInfo18.D = "UUID";
			typeInfo18.V = 9;
			typeInfo18.U = 16;
			typeInfo18.W = "UUID";
			typeInfo18.J = null;
			typeInfo18.H = "UUID";
			typeInfo18.A = false;
			typeInfo18.Q = false;
			typeInfo18.C = null;
			typeInfo18.l = null;
			columnPGM.Add(typeInfo18);

			return columnPGM;
		}
		/// <summary>
		/// Any type name that passes the case-insensitive interval test is treated like character
		/// data, code 16, before the switch runs. Names not listed in the switch return -99.
		/// </summary>
		protected internal override int MapDataTypeCode(string dataType) {
			if (StringUtil.TI(dataType, "interval", true)) {
				return 16;//Long Varchar
			}
			// A C# switch on string compares with exact case, so Varchar maps to 16 while VARCHAR
			// falls to -99. The spatial names are matched only in lower case.
			switch (dataType) {
			case "Binary":
			case "Varbinary":
			case "Long Varbinary":
				return 1;
			case "Boolean":
				return 3;
			case "Time":
			case "TimeTz":
				return 17;
			case "Date":
				return 5;
			case "Timestamp":
			case "TimestampTz":
				return 6;
			case "Float":
				return 8;
			case "Integer":
				return 11;
			case "Numeric":
				return 7;
			case "Char":
			case "Varchar":
			case "Long Varchar":
				return 16;
			case "Uuid":
				return 9;
			case "geometry":
			case "geography":
				return 1;
			default:
				return -99;
			}
		}

		/// <summary>
		/// Signed and unsigned integers of the same width share a code: sbyte and byte give 2,
		/// Int16 and UInt16 give 10, Int32 and UInt32 give 11, and Int64 and UInt64 give 12.
		/// </summary>
		private int MapClrType(Type clr, int jdbcTypeCode) {
			if (clr == typeof(String))
				return 16;
			else if (clr == typeof(TimeSpan))
				return 17;
			else if (clr == typeof(sbyte))
				return 2;
			else if (clr == typeof(UInt16))
				return 10;
			else if (clr == typeof(UInt32))
				return 11;
			else if (clr == typeof(UInt64))
				return 12;
			else if (clr == typeof(Boolean))
				return 3;
			else if (clr == typeof(byte))
				return 2;
			else if (clr == typeof(Int16))
				return 10;
			else if (clr == typeof(Int32))
				return 11;
			else if (clr == typeof(Int64))
				return 12;
			else if (clr == typeof(float))
				return 15;
			else if (clr == typeof(double))
				return 8;
			else if (clr == typeof(decimal))
				return 7;
			else if (clr == typeof(DateTime)) {
				// 91 and 92 are the JDBC codes for DATE and TIME. A DateTime column with provider
				// type 91 maps to 5 like Date, 92 maps to 17 like Time, and any other value maps
				// to 6 like Timestamp.
				if (jdbcTypeCode == 91)
					return 5;
				else if (jdbcTypeCode == 92)
					return 17;
				else
					return 6;
			}
			else if (clr == typeof(DateTimeOffset))
				return 6;
			else if (clr == typeof(Guid))
				return 9;
			else if (clr == typeof(DBNull))
				return 13;
			else if (clr == typeof(byte[]))
				return 1;

			// DBNull and any CLR type not listed above both end at 13.
			return 13;
		}

		public override RebuildOptions GetRebuildOptions() {
			return new RebuildOptions("\"{0}\"", "?", true, false, true, false, false);
		}

		protected internal override void BindParameter(System.Data.Common.DbCommand command, int order, string paramName, int paramType, object paramValue, int paramLength) {
			base.BindParameter(command, order, paramName, paramType, paramValue, paramLength);
		}

		/// <summary>
		/// Builds one MetaInfo per result column from the reader's schema table, in column order.
		/// It takes base names, type code, sizes and flags, and prefers the parsed statement's
		/// table and alias when they can be matched.
		/// </summary>
		protected internal override ItemList2<MetaInfo> ReadColumnMetadata(IDataReader rdr, SqlStatement stmt) {
			DataTable dt = rdr.GetSchemaTable();
			int numColumns = rdr.FieldCount;
			ItemList2<MetaInfo> metaInfos = new ItemList2<MetaInfo>();

			// init each column's metadata
			for (int i = 0; i < numColumns; i++) {
				int pos = i;
				DataRow tableRow = dt.Rows[pos];

				/* obtain base schema info for this column */
				string catalog = null;
				// Reading a DataRow by a column name the schema table lacks throws, so a missing
				// BaseCatalogName leaves catalog null instead of failing.
				try {
					catalog = tableRow["BaseCatalogName"] as string;
				}
				catch (Exception) { }
				string schema = tableRow["BaseSchemaName"] as string;
				string table = null;
				string cTable = null;

				/* use alias if possible */
				if (stmt != null && stmt.GetColumns() != null && stmt.GetColumns().Size() == numColumns) {
					// vR is tried only when the statement lists exactly as many columns as the
					// reader has, so index i refers to the same column in both.
					SqlTable stable = vR(stmt, i);
					if (stable != null) {
						table = stable.GetName();
						cTable = stable.GetAlias();
					}
				}

				/* get the base table if not found */
				if (table == null) {
					// TableName is tried only when reading BaseTableName throws. cTable then takes
					// the same value, as there is no alias.
					try {
						table = tableRow["BaseTableName"] as string;
					}
					catch (Exception) {
						try {
							table = tableRow["TableName"] as string;
						}
						catch (Exception) { }
					}
					cTable = table;
				}

				string columnName = tableRow["ColumnName"] as string;

				int sdt = 16;

				// A CLR DataType goes through MapClrType together with ProviderType. Without one,
				// the native DataTypeName goes through MapDataTypeCode, and if both are DBNull the
				// code stays 16.
				if (DBNull.Value.Equals(tableRow["DataType"])) {
					if (DBNull.Value.Equals(tableRow["DataTypeName"])) {
						sdt = 16;
					}
					else {
						// types_name is already the native type name, map it back to DBTYPE
						sdt = MapDataTypeCode((string)tableRow["DataTypeName"]);
					}
				}
				else {
					sdt = MapClrType((Type)tableRow["DataType"], (int)tableRow["ProviderType"]);
				}

				string column_type_name = EdmTypeMapper.N(sdt);

				// Code 9 gets the literal type name UUID in place of the EdmTypeMapper.N result.
				if (sdt == 9) {
					column_type_name = "UUID";
				}

				ItemList2<string> dataTypeStr = new ItemList2<string>();
				dataTypeStr.Add("SystemDataType");
				dataTypeStr.Add(column_type_name);

				// Optional schema-table columns are checked with IndexOf before they are read.
				// When absent, the ordinal falls back to the loop position, sizes fall back to 0
				// and the nullable, read-only and auto-increment flags fall back to false.
				metaInfos.Add(new MetaInfo(dt.Columns.IndexOf("Ordinal") > -1 ? ChangeCaptureAccess.W(tableRow["Ordinal"], pos) : pos, catalog, schema, table, cTable,
						columnName, columnName, sdt, 0,
						dt.Columns.IndexOf("ColumnSize") > -1 ? ChangeCaptureAccess.W(tableRow["ColumnSize"], 0) : 0,
						dt.Columns.IndexOf("NumericPrecision") > -1 ? ChangeCaptureAccess.W(tableRow["NumericPrecision"], 0) : 0,
						dt.Columns.IndexOf("NumericScale") > -1 ? ChangeCaptureAccess.W(tableRow["NumericScale"], 0) : 0,
						false,
						false,
						false,
						dt.Columns.IndexOf("IsNullable") > -1 ? ChangeCaptureAccess.vm(tableRow["IsNullable"], (false)) : (false), // nullable
						dt.Columns.IndexOf("IsReadOnly") > -1 ? ChangeCaptureAccess.vm(tableRow["IsReadOnly"], (false)) : (false), // read-only
						false,
						dt.Columns.IndexOf("IsAutoIncrement") > -1 ? ChangeCaptureAccess.vm(tableRow["IsAutoIncrement"], (false)) : (false), // isAutoIncrement
						null, null, dataTypeStr
						));
			}
			return metaInfos;
		}
	}
}

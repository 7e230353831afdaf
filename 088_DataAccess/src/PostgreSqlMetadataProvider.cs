/*
 * Implements the PostgreSQL layer over the shared data-access base class. It reads catalog
 * metadata (schemas, routines, parameters, columns, primary and foreign keys) by querying
 * information_schema, pg_catalog or the ADO.NET schema collections, and passes the readers to the
 * base class's Read helpers. It also builds the connection string, maps PostgreSQL type names to
 * numeric codes and supplies the type table used for DDL. OpenConnection stores the database name
 * in Y, which catalog, key and parameter results report, and sets the aop flag that MergeTables
 * uses to choose between a dialect-built upsert and an UPDATE followed by an INSERT. The event
 * classes at the end pass change callbacks to a row listener or only hand their session to their
 * base.
 */
using System;
using System.Data;
using System.Data.Common;

using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;

using System.Text;

namespace DataAccess {
	//---------------------------------------------------------------------
	// Declaration
	//---------------------------------------------------------------------
	internal class PostgreSqlMetadataProvider : RealDbDataAccess {
		/// <summary>
		/// Starts from the base provider's capabilities and stores the adjusted object in the
		/// capabilities field before returning it, so later reads of that field see these
		/// overrides.
		/// </summary>
		public override ProviderCapabilities GetCache() {
			capabilities = base.GetCache();
			capabilities.f = new string[] { "database", "server" };
			capabilities.I = true;
			return capabilities;
		}

		//---------------------------------------------------------------------
		// Schema
		//---------------------------------------------------------------------
		public override String GetServerName() {
			return "OfficialPostgreSQLDataAccess";
		}

		/// <summary>
		/// A PostgreSQL connection is bound to one database, so exactly one catalog is reported.
		/// Its name is Y, which OpenConnection fills from the connection's Database property.
		/// </summary>
		public override CatalogInfo[] GetCatalogs() {
			EnsureConnected();
			n("Invoking getCatalogs()", RealDbDataAccess.api);
			n("Single Catalog:" + this.Y, RealDbDataAccess.api);

			return new EvdeFen.Sql.CatalogInfo[] {
				new EvdeFen.Sql.CatalogInfo(this.Y, null),
			};
		}
		/// <summary>
		/// The query has no filter of its own. The catalog argument never reaches the SQL and is
		/// only handed on to ReadSchemas along with the rows.
		/// </summary>
		public override SchemaInfo[] GetSchemas(string catalog) {
			EnsureConnected();
			n(StringUtil.YR("Invoking getSchemas({0})", catalog), RealDbDataAccess.api);
			String query = "select catalog_name as TABLE_CATALOG, schema_name as TABLE_SCHEMA from information_schema.schemata";
			return ReadSchemas(this.ExecuteSimpleQuery(query, null), catalog);
		}

		/// <summary>
		/// Reads routines from pg_proc joined to their namespace. Each row is labelled 'Function'
		/// and has a NULL catalog column. The LEFT JOINs keep routines that have no pg_description
		/// entry, and their REMARKS is then NULL.
		/// </summary>
		public override SpInfo[] GetProcedures(String catalog, String schema, String procName)
	    {
			EnsureConnected();
			n(StringUtil.YR("Invoking getProcedures({0}, {1})", catalog, schema), RealDbDataAccess.api);

			string query =
			"SELECT " +
			"NULL AS specific_catalog, " +
			"n.nspname AS specific_schema, " +
			"p.proname AS specific_name, " +
			"d.description AS REMARKS, " +
			"'Function' AS routine_type " +
			" FROM " +
			"pg_catalog.pg_namespace n, " +
			"pg_catalog.pg_proc p " +
			" LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid) " +
			" LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc') " +
			" LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog') " +
			" WHERE p.pronamespace=n.oid ";
			// The schema is matched with LIKE, so % and _ in it act as wildcards. A null or empty
			// schema leaves all namespaces in. procName is not used in the SQL and is only passed
			// to ReadProcedures.
			if (!String.IsNullOrEmpty(schema)) {
				query += " AND n.nspname LIKE '" + EscapeSqlString(schema) + "' ";
			}
			// Sorting by schema and then by name gives ReadProcedures its rows in a fixed order.
			query += " ORDER BY specific_schema, specific_name ";

			TableReader rs = this.ExecuteSimpleQuery(query, null);

			return ReadProcedures(rs, catalog, schema, procName);
		}

		public override SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procName)
	    {
			EnsureConnected();
			n(StringUtil.YR("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procName), RealDbDataAccess.api);
	      
			// Unlike the routines query, this one binds its values as named parameters instead of
			// splicing escaped text into the SQL.
			string query = "select " +
				" information_schema.PARAMETERS.ordinal_position as ordinal_position, " +
				" information_schema.PARAMETERS.specific_catalog as specific_catalog, " +
				" information_schema.PARAMETERS.specific_schema as specific_schema, " +
				" information_schema.PARAMETERS.parameter_mode as parameter_mode, " +
				" information_schema.PARAMETERS.parameter_name as parameter_name, " +
				" information_schema.PARAMETERS.data_type as data_type, " +
				" information_schema.routines.routine_name as specific_name " +
				"from " +
				" information_schema.PARAMETERS " +
				" LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name " +
				"Where information_schema.PARAMETERS.specific_catalog = @catalog";

			// The catalog filter is bound to Y, the connected database, not to the catalog
			// argument. Parameters therefore always come from the current database.
			QueryParameterCollection parameters = new QueryParameterCollection();
			parameters.Add(new QueryParameter("catalog", this.Y));

			// Each optional filter adds both its clause and its matching parameter, which keeps
			// the @ placeholders and the collection in step. LIKE makes % and _ wildcards, and a
			// null or empty value adds no filter.
			if (!StringUtil.IsNullOrEmpty(schema)) {
				query += " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
				parameters.Add(new QueryParameter("schema", schema));
			}
			if (!StringUtil.IsNullOrEmpty(procName))
			{
				query += " AND information_schema.routines.routine_name LIKE @procedure ";
				parameters.Add(new QueryParameter("procedure", procName));
			}
			TableReader rs = this.ExecuteSimpleQuery(query, parameters);
			return ReadProcedureParameters(rs, catalog, schema, procName);
		}

		/// <summary>
		/// Primary key names are fetched first so that ReadColumns can mark key columns. The column
		/// rows come from the ADO.NET GetSchema "Columns" collection, restricted by catalog, schema
		/// and table, rather than from a SQL query. The column argument is not used.
		/// </summary>
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, String column)
		{
			EnsureConnected();
			n(StringUtil.YR("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), RealDbDataAccess.columnLogLevel);

			ItemList2<String> primaryKeys = GetPrimaryKeyNames(catalog, schema, table);
			TableReader rs = new TableReader(dbConnection.GetSchema("Columns", new string[] { catalog, schema, table }));

			return ReadColumns(rs, primaryKeys, catalog, schema, table);
		}

		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
			EnsureConnected();
			n(StringUtil.YR("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema, table), RealDbDataAccess.api);

			// sb2 collects the optional filters. Because it starts empty, the first filter present
			// gets " WHERE " and a second one gets " AND ".
			TextBuffer sb2 = new TextBuffer();
			//as long as a schema is specified, we should use it
			if (!StringUtil.IsNullOrEmpty(schema)) {
				if (sb2.GetLength() > 0) {
					sb2.Append(" AND ");
				} else {
					sb2.Append(" WHERE ");
				}
				sb2.Append("n.nspname='").Append(EscapeSqlString(schema)).Append("'");
			}

			if (!StringUtil.IsNullOrEmpty(table)) {
				if (sb2.GetLength() > 0) {
					sb2.Append(" AND ");
				} else {
					sb2.Append(" WHERE ");
				}
				sb2.Append("ct.relname='").Append(EscapeSqlString(table)).Append("'");
			}

			TextBuffer query = new TextBuffer();

			query.Append("SELECT ");
			query.Append("       result.TABLE_CAT, ");
			query.Append("       result.TABLE_SCHEM, ");
			query.Append("       result.TABLE_NAME, ");
			query.Append("       result.COLUMN_NAME, ");
			query.Append("       result.KEY_SEQ, ");
			query.Append("       result.PK_NAME ");
			query.Append("FROM ");
			query.Append(" (");
			// pg_catalog has no catalog column, so the escaped database name Y is inlined as a
			// literal for TABLE_CAT.
			query.Append("SELECT '").Append(EscapeSqlString(this.Y)).Append("' AS TABLE_CAT, n.nspname AS TABLE_SCHEM, ");
			query.Append("  ct.relname AS TABLE_NAME, a.attname AS COLUMN_NAME, ");
			// _pg_expandarray turns the index's indkey vector into one row per element, with x as
			// the attribute number and n as its 1-based position. n becomes KEY_SEQ.
			query.Append("  (information_schema._pg_expandarray(i.indkey)).n AS KEY_SEQ, ci.relname AS PK_NAME, ");
			query.Append("  information_schema._pg_expandarray(i.indkey) AS KEYS, a.attnum AS A_ATTNUM ");
			query.Append("FROM pg_catalog.pg_class ct ");
			query.Append("  JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid) ");
			query.Append("  JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid) ");
			query.Append("  JOIN pg_catalog.pg_index i ON ( a.attrelid = i.indrelid) ");
			query.Append("  JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid) ");
			query.Append(sb2);
			query.Append(" AND i.indisprimary ");
			query.Append(" ) result ");
			//This where clause checks the indkey stored in the catalogs correspond to the key in question.
			query.Append(" where ");
			// Example: a primary key on attribute numbers (3,1) expands to the pairs (x=3,n=1) and
			// (x=1,n=2). The column with attnum 1 matches only the second pair, so its KEY_SEQ is
			// 2.
			query.Append(" result.A_ATTNUM = (result.KEYS).x ");
			// Ordering by table, key name and position returns each key's columns in key order.
			query.Append(" ORDER BY result.table_name, result.pk_name, result.key_seq");

			TableReader rs = this.ExecuteSimpleQuery(query.ToString(), new QueryParameterCollection());

			return ReadPrimaryKeys(rs, catalog, schema);
		}

		/// <summary>
		/// foreignKeyType sets the direction. A value of 2 filters on the referenced (primary key)
		/// side, and any other value filters on the referencing side.
		/// </summary>
		public override ForeignKeyInfo[] GetForeignKeys(String catalog, String schema, String table, int foreignKeyType) {
			EnsureConnected();
			n(StringUtil.YR("Invoking getForeignKeys({0}, {1}, {2}, {3})", catalog, schema, table, "" + foreignKeyType), RealDbDataAccess.api);

			TextBuffer query = new TextBuffer();
			// The value 32 is used only when the settings query returns no row.
			int indexMaxKeys = 32;

			// max_index_keys is the server's limit on key columns, so positions 1 to indexMaxKeys
			// cover every column of any foreign key.
			TableReader rs = this.ExecuteSimpleQuery("SELECT setting FROM pg_catalog.pg_settings WHERE name='max_index_keys'", new QueryParameterCollection());
			if(rs.Advance())
			{
				indexMaxKeys = rs.GetInt("setting");
			}

			query.Append("SELECT NULL::text AS PKTABLE_CAT, ");
			query.Append("pkn.nspname AS PKTABLE_SCHEM, ");
			query.Append("pkc.relname AS PKTABLE_NAME, ");
			query.Append("pka.attname AS PKCOLUMN_NAME, ");
			query.Append("NULL::text AS FKTABLE_CAT, ");
			query.Append("fkn.nspname AS FKTABLE_SCHEM, ");
			query.Append("fkc.relname AS FKTABLE_NAME, ");
			query.Append("fka.attname AS FKCOLUMN_NAME, ");
			query.Append("pos.n AS KEY_SEQ, ");
			// con.confupdtype and con.confdeltype are PostgreSQL's single-letter action codes, and
			// each CASE turns them into an integer rule. 'r' and 'p' share code 1, and any other
			// letter gives NULL.
			query.Append("CASE con.confupdtype ");
			query.Append(" WHEN 'c' THEN 0");
			query.Append(" WHEN 'n' THEN 2");
			query.Append(" WHEN 'd' THEN 4");
			query.Append(" WHEN 'r' THEN 1");
			query.Append(" WHEN 'p' THEN 1");
			query.Append(" WHEN 'a' THEN 3");
			query.Append(" ELSE NULL");
			query.Append(" END AS UPDATE_RULE, ");
			query.Append("CASE con.confdeltype ");
			query.Append(" WHEN 'c' THEN 0");
			query.Append(" WHEN 'n' THEN 2");
			query.Append(" WHEN 'd' THEN 4");
			query.Append(" WHEN 'r' THEN 1");
			query.Append(" WHEN 'p' THEN 1");
			query.Append(" WHEN 'a' THEN 3");
			query.Append(" ELSE NULL");
			query.Append(" END AS DELETE_RULE, ");
			query.Append("con.conname AS FK_NAME, ");
			query.Append("pkic.relname AS PK_NAME, ");
			// The deferred test comes first because a deferred constraint is also deferrable. In
			// the reverse order every deferrable constraint would get 6.
			query.Append("CASE ");
			query.Append(" WHEN con.condeferrable AND con.condeferred THEN 5"); //INITIALLY_DEFERRED
			query.Append(" WHEN con.condeferrable THEN 6"); //INITIALLY_IMMEDIATE
			query.Append(" ELSE 7" ); //NOT_DEFERRABLE
			query.Append(" END AS DEFERRABILITY ");
			query.Append(" FROM " );
			query.Append(" pg_catalog.pg_namespace pkn, pg_catalog.pg_class pkc, pg_catalog.pg_attribute pka, " );
			query.Append(" pg_catalog.pg_namespace fkn, pg_catalog.pg_class fkc, pg_catalog.pg_attribute fka, " );
			query.Append(" pg_catalog.pg_constraint con, " );
			// pos(n) is cross-joined so that each row stands for one key position. conkey[pos.n]
			// and confkey[pos.n] then pair each referencing column with its referenced column. For
			// a two-column key, positions 1 and 2 match. Higher positions index past the arrays,
			// give NULL and fail the equality, so those rows drop out.
			query.Append(" pg_catalog.generate_series(1, ").Append(indexMaxKeys).Append(") pos(n),");
			query.Append(" pg_catalog.pg_class pkic");
			// Below major version 9, the index behind the constraint is linked through pg_depend.
			// The join added here and the conditions added by the later test with the same bound
			// must stay in step.
			if(this.GetServerVersion().P < 9)
			{
				query.Append(", pg_catalog.pg_depend dep ");
			}
			query.Append(" WHERE pkn.oid = pkc.relnamespace AND pkc.oid = pka.attrelid AND pka.attnum = con.confkey[pos.n] AND con.confrelid = pkc.oid ") ;
			query.Append(" AND fkn.oid = fkc.relnamespace AND fkc.oid = fka.attrelid AND fka.attnum = con.conkey[pos.n] AND con.conrelid = fkc.oid ");
			query.Append(" AND con.contype = 'f' ");
			if(this.GetServerVersion().P < 11)
			{
				//The default indrelkind for Native versions prior to Postgres 11 to identify an index was 'i'.
				query.Append("AND pkic.relkind = 'i' ");
			}
			else
			{
				//For Native versions of Postgres 11 and higher the indrelkind value for index was also introduced to 'I' to identify an index on a partitioned table which is not valid.
				query.Append("AND (pkic.relkind = 'i' OR pkic.relkind = 'I')");
			}
			if(this.GetServerVersion().P < 9)
			{
				query.Append(" AND con.oid = dep.objid AND pkic.oid = dep.refobjid AND dep.classid = 'pg_constraint'::regclass::oid AND dep.refclassid = 'pg_class'::regclass::oid ");
			}
			else
			{
				// From version 9 on, the constraint row names its backing index directly in
				// conindid.
				query.Append(" AND pkic.oid = con.conindid ");
			}
			// The sort order also follows the direction. When filtering on the referenced side,
			// rows sort by referencing table. Otherwise they sort by referenced table. pos.n comes
			// last so that each key's columns stay in order.
			if (foreignKeyType == 2) {
				if (!StringUtil.IsNullOrEmpty(schema)) {
					query.Append(" AND pkn.nspname = '").Append(EscapeSqlString(schema)).Append("'");
				}
				if (!StringUtil.IsNullOrEmpty(table)) {
					query.Append(" AND pkc.relname = '").Append(EscapeSqlString(table)).Append("'");
				}
				query.Append(" ORDER BY fkn.nspname,fkc.relname,con.conname,pos.n");
			} else {
				if (!StringUtil.IsNullOrEmpty(schema)) {
					query.Append(" AND fkn.nspname = '").Append(EscapeSqlString(schema)).Append("'");
				}
				if (!StringUtil.IsNullOrEmpty(table)) {
					query.Append(" AND fkc.relname = '").Append(EscapeSqlString(table)).Append("'");
				}
				query.Append(" ORDER BY pkn.nspname,pkc.relname, con.conname,pos.n");
			}
			TableReader keyRs = this.ExecuteSimpleQuery(query.ToString(), new QueryParameterCollection());
			return ReadForeignKeys(keyRs, catalog, schema);
		}

		internal override ItemList2<String> GetPrimaryKeyNames(String catalog, String schema, String table) {
			n(StringUtil.YR("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema, table), RealDbDataAccess.api);
			ItemList2<String> keys = new ItemList2<String>();

			//no table, return empty set
			if (StringUtil.IsNullOrEmpty(table)) {
				return keys;
			}

			EnsureConnected();

			String query = 
			"SELECT n.nspname AS TABLE_SCHEM, " +
			"  ct.relname AS TABLE_NAME, a.attname AS COLUMN_NAME, " +
			"  (i.keys).n AS KEY_SEQ, ci.relname AS PK_NAME " +
			"FROM pg_catalog.pg_class ct " +
			"  JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid) " +
			"  JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid) " +
			"  JOIN (SELECT i.indexrelid, i.indrelid, i.indisprimary, " +
			"             information_schema._pg_expandarray(i.indkey) AS keys " +
			"        FROM pg_catalog.pg_index i) i " +
			"    ON (a.attnum = (i.keys).x AND a.attrelid = i.indrelid) " +
			"  JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid) " +
			"WHERE true " +
			" AND (n.nspname=@schema or @schema is null) " +
			" AND ct.relname = @table " +
			" AND i.indisprimary " +
			" ORDER BY table_name, pk_name, key_seq";

			TableReader pkrs = null;
			QueryParameterCollection expQueryParameters = new QueryParameterCollection();
			expQueryParameters.Add(new QueryParameter("schema", schema));
			expQueryParameters.Add(new QueryParameter("table", table));
			// Any failure while running the query is rethrown as a ProviderException labelled
			// GetPrimaryKeysMetaData, with the message taken from the original exception.
			try {
				pkrs = this.ExecuteSimpleQuery(query, expQueryParameters);
			} catch (System.Exception ex) {
				throw new ProviderException("GetPrimaryKeysMetaData", ExceptionMessages.J(ex));
			} finally {
				if (pkrs != null) {
					pkrs.Close();
				}
			}

			return this.ReadPrimaryKeyNames(pkrs, catalog, schema, table);
		}

		/// <summary>
		/// The flag is cleared on the object returned by updateRule.Y(), and that object, not
		/// updateRule itself, is what goes to the base MapRow. Bit 32 is removed only when both the
		/// 1 and 32 tests on it pass.
		/// </summary>
		public override ColumnDataResult MapRow(IResultSet crs, SqlTable tableName, ConnectionSettings updateRule) {
			ConnectionSettings tempUpdateRule = updateRule.Y();
			if (tempUpdateRule.b(1) && tempUpdateRule.C(32))
			{
				//Alter column not supported by PostgreSQL.
				tempUpdateRule.N &= ~32;
				i(RealDbDataAccess.columnLogLevel, LogEntry2.SqlCache.WithChannel(GetUserName()), "The column data type alteration is disabled.", new object[0]);
			}

            return base.MapRow(crs, tableName, tempUpdateRule);
		}

		/// <summary>
		/// The stage table's catalog, schema and name are normalized before any SQL is built. aop
		/// is set by IsServerCompatible when the connection opens. It selects the dialect's single
		/// upsert statement, or else the two-statement update-then-insert text. The resulting text
		/// is wrapped in a SqlParser and SQLQuery and passed to o.
		/// </summary>
		public override void MergeTables(SqlTable source, SqlTable stage, ConnectionSettings rule) {
			SqlTable every = new SqlTable(NormalizeIdentifier(stage.GetCatalog()), NormalizeIdentifier(stage.GetSchema()), NormalizeIdentifier(stage.GetName()));

			string query;

			if (this.aop) {
				query = this.BuildUpsertQuery(source, every, rule);
			} else {
				query = this.BuildUpdateThenInsertQuery(source, every, rule);
			}

			o(new SQLQuery(new SqlParser(query, null, StatementType.UNKNOWN), 1), null, 0);
		}

		/// <summary>
		/// Creates the stage table as a structural copy of cur with CREATE TABLE ... LIKE ...
		/// INCLUDING ALL, which in PostgreSQL copies defaults, constraints and indexes. When remove
		/// is true, the stage table is dropped first, and IF EXISTS makes that step harmless when
		/// it is absent. The normalized name is returned so that callers use the same identifier
		/// that was created.
		/// </summary>
		public override SqlTable CreateTempTableFrom(SqlTable cur, SqlTable stage, bool remove, ConnectionSettings tx) {
			SqlTable ret = new SqlTable(NormalizeIdentifier(stage.GetCatalog()), NormalizeIdentifier(stage.GetSchema()), NormalizeIdentifier(stage.GetName()));

			string stageCQN = GetQuotedTableName(ret);
			string curCQN = GetQuotedTableName(cur);

			if (remove) {
				string drop = StringUtil.YR("DROP TABLE IF EXISTS {0};\n", stageCQN);
				o(new SQLQuery(new SqlParser(drop, null, StatementType.UNKNOWN), 1), null, 0);
			}

			string create = StringUtil.YR("CREATE TABLE {0} ( LIKE {1} INCLUDING ALL);", stageCQN, curCQN);
			o(new SQLQuery(new SqlParser(create, null, StatementType.UNKNOWN), 1), null, 0);

			return ret;
		}

		//---------------------------------------------------------------------
		// Protected
		//---------------------------------------------------------------------
		public override String ProviderName() {
			return "OfficialPostgreSQL";
		}

		protected internal override AssemblyLoader CreateDialect(String database, String schema, KeyValueMap<String, String> conf) {
			return AssemblyLoader.Y("");
		}

		/// <summary>
		/// The base class opens the connection first. Only when shouldOpen is set does this method
		/// record the database name in Y and decide aop. An empty name aborts with an exception,
		/// since catalogs, keys and parameter filters all report or bind Y.
		/// </summary>
		protected internal override void OpenConnection(bool resume) {
			base.OpenConnection(resume);

			if (this.shouldOpen) {
				this.Y = this.dbConnection.Database;
				if (StringUtil.IsNullOrEmpty(this.Y)) {
					throw CreateException("The database name is empty.");
				}
				this.aop = this.IsServerCompatible();
			}
		}

		protected internal override NameAndTypeNormalizer CreateSqlModifier() {
			return new NameAndTypeNormalizer(this, true, true);
		}

		/// <summary>
		/// The catalog is always Y rather than a value from the row, which matches the single
		/// catalog that GetCatalogs reports.
		/// </summary>
		protected internal override string GetCatalogName2(TableReader rs) {
			return this.Y;
		}

		protected internal override string GetProcedureCatalog(TableReader rs) {
			return this.Y;
		}

        /// <summary>
        /// The timeout is set on the command itself. In ADO.NET a value of 0 means wait without
        /// limit.
        /// </summary>
        public override void SetCommandTimeout(System.Data.Common.DbCommand cmd, int timeout) {
            cmd.CommandTimeout = timeout;
        }

		/// <summary>
		/// Host and port are required, and a missing or empty value throws a ProviderException.
		/// Database, the userid setting (written as UserName) and password are appended only when
		/// non-empty, each as a Key=value; segment. For example, host db and port 5432 with nothing
		/// else give "Host=db;Port=5432;".
		/// </summary>
		protected internal override String BuildConnectionString(KeyValueMap<String, String> conf) {
			TextBuffer conn = new TextBuffer();

			String host = conf.J("host");
			if (host == null || host.Length <= 0) {
				throw new ProviderException("PostgreSQL", "You must provide a server to connect.");
			}
			conn.Append("Host=").Append(host).Append(";");

			String port = conf.J("port");
			if (port == null || port.Length <= 0) {
				throw new ProviderException("PostgreSQL", "To connect please provide a value for port.");
			}
			conn.Append("Port=").Append(port).Append(";");

			String database = conf.J("database");
			if (database != null && database.Length > 0) {
				conn.Append("Database=").Append(database).Append(";");
			}

			String user = conf.J("userid");
			if (user != null && user.Length > 0) {
				conn.Append("UserName=").Append(user).Append(";");
			}

			String password = conf.J("password");
			if (password != null && password.Length > 0) {
				conn.Append("Password=").Append(password).Append(";");
			}

			return conn.ToString();
		}

		/// <summary>
		/// Builds a new ColumnInfo when the data type is numeric or when StringUtil.CQ matches the
		/// default against "nextval(". A numeric column is relabelled "decimal" with code 7, which
		/// is the code of the decimal entry in CreateTypeMap. A serial column keeps its type but
		/// passes isSerial true. All other fields are copied, and the extra list holds
		/// "SystemDataType" followed by the chosen type name.
		/// </summary>
		protected internal override ColumnInfo CreateColumnInfo(TableReader rs, ItemList2<String> primaryKeys, string catalog, string schema, string table)
		{
			ColumnInfo ci = base.CreateColumnInfo(rs, primaryKeys, catalog, schema, table);
			bool isNumeric = StringUtil.Iq(rs.GetString("data_type"), "numeric");
			bool isSerial = StringUtil.CQ(rs.GetString("column_default"), "nextval(", true);
			if (isNumeric | isSerial) {
				String typ = isNumeric ? "decimal" : ci.GetDataTypeName();
				int sqlType = isNumeric ? 7 : ci.GetDataType();
				ItemList2<string> values = new ItemList2<string>();
				values.Add("SystemDataType");
				values.Add(typ);

				return new EvdeFen.Sql.ColumnInfo(
				ci.GetOrdinal(),
				ci.GetCatalogName(),
				ci.GetSchemaName(),
				ci.GetTableName(),
				ci.GetColumnName(),
				sqlType,
				0,
				ci.GetColumnSize(),
				ci.GetPrecision(),
				ci.GetScale(),
				ci.GetIsDbGenerated(),
				ci.GetIsOwnedByDB(),
				ci.GetIsHidden(),
				ci.GetIsNullable(),
				ci.GetIsReadonly(),
				ci.GetIsKey(),
				isSerial,
				ci.GetDescription(),
				ci.GetReference(),
				values);
			}
			return ci;
		}

		/// <summary>
		/// Both catalog fields use Y instead of the query's NULL catalog columns. The UPDATE_RULE
		/// and DELETE_RULE columns from the query are not read here.
		/// </summary>
		protected internal override ForeignKeyInfo CreateForeignKeyInfo(TableReader rs, string catalog, string schema)
		{
			return new ForeignKeyInfo(
			rs.GetShort("KEY_SEQ"),
			this.Y,
			rs.GetString("PKTABLE_SCHEM"),
			rs.GetString("PKTABLE_NAME"),
			rs.GetString("PKCOLUMN_NAME"),
			this.Y,
			rs.GetString("FKTABLE_SCHEM"),
			rs.GetString("FKTABLE_NAME"),
			rs.GetString("FKCOLUMN_NAME"),
			rs.GetString("PK_NAME"),
			rs.GetString("FK_NAME"),
			rs.GetInt("DEFERRABILITY"),
			null);
		}

		/// <summary>
		/// The column is double-quoted inside MAX but used bare as the alias, so a column named id
		/// gives SELECT MAX("id") AS id FROM followed by the quoted table name.
		/// </summary>
		protected internal override String BuildMaxValueQuery(String column, String catalog, String schema, String table)
		{
			return StringUtil.YR("SELECT MAX(\"{0}\") AS {1} FROM {2}",
				column, column, GetQuotedTableName(new SqlTable(catalog, schema, table)));
		}


		/// <summary>
		/// The cast requires the base class to return a CacheTableSynchronizer, and any other type
		/// throws InvalidCastException. Transactional mode is then switched off on it.
		/// </summary>
		protected internal override IRowMapper CreateTransferLogger() {
			CacheTableSynchronizer tables = (CacheTableSynchronizer) base.CreateTransferLogger();
			tables.SetTransactional(false);
			return tables;
		}

        /// <summary>
        /// Code 3 is the code the type map gives to boolean. src.Equals(1) compares with a boxed
        /// Int32, so the result is true only when src is an Int32 equal to 1.
        /// </summary>
        public override Object ConvertValue(Object src, int oldty, int newty) {
            if(oldty == 3 && !(src is bool)) {
                return src.Equals(1); //for PostgreSQL bool handling, it always returns 1 or 0
            }
            return base.ConvertValue(src, oldty, newty);
        }

		/// <summary>
		/// Code 6 is the timestamp entry's code. Such values are read through ReadValue with the
		/// storeGmtDateTime setting, and all other codes go to the base reader.
		/// </summary>
		protected internal override object ReadColumnValue(System.Data.IDataReader rs, int ord, int sqlType) {
			if (sqlType == 6) {
				return this.ReadValue(rs, ord, storeGmtDateTime);
			}
			return base.ReadColumnValue(rs, ord, sqlType);
		}

		//---------------------------------------------------------------------
		// Protected (DataAccess)
		//---------------------------------------------------------------------
		protected internal override int MapTypeNameToCode(string typ) {
			if (StringUtil.IL(typ, "int2")) {
				return 10;
			}
			if (StringUtil.IL(typ, "int4")) {
				return 11;
			}
			if (StringUtil.IL(typ, "int8")) {
				return 12;
			}
			if (StringUtil.IL(typ, "float4")) {
				return 15;
			}
			if (StringUtil.IL(typ, "float8")) {
				return 8;
			}
			if (StringUtil.IL(typ, "bytea")) {
				return 1;
			}

			return base.MapTypeNameToCode(typ);
		}

		//---------------------------------------------------------------------
		// Protected (IDataMapping)
		//---------------------------------------------------------------------
		protected internal override ObjectList CreateTypeMap() {
			// Builds sixteen entries in a fixed order. Some codes appear in more than one entry:
			// 16 for varchar and text, 23 for char and text, and 1 for both bytea entries. The
			// name "float" is used for both code 15 and code 8.
			ObjectList mappings = new ObjectList();

			DataTypeInfo2 str = new DataTypeInfo2();
			str.G = "varchar";
			str.X = 16;
			str.N = 10485760;
			str.y = "varchar({0})";
			str.i = "length";
			str.C = "VARCHAR";
			str.Y = false;
			str.p = true;
			str.m = null;
			str.T = null;
			mappings.Add(str);

			DataTypeInfo2 bigstr = new DataTypeInfo2();
			bigstr.G = "text";
			bigstr.X = 16;
			bigstr.N = Int32.MaxValue;
			bigstr.y = "text";
			bigstr.i = null;
			bigstr.C = "VARCHAR";
			bigstr.Y = true;
			bigstr.p = true;
			bigstr.m = null;
			bigstr.T = null;
			mappings.Add(bigstr);

			DataTypeInfo2 fix = new DataTypeInfo2();
			fix.G = "char";
			fix.X = 23;
			fix.N = 10485760;
			fix.y = "char({0})";
			fix.i = "length";
			fix.C = "CHAR";
			fix.Y = false;
			fix.p = true;
			fix.m = null;
			fix.T = null;
			mappings.Add(fix);

			// This is the only entry that sets O. Its value of 16 is the code shared by the
			// varchar and text entries.
			DataTypeInfo2 bigfix = new DataTypeInfo2();
			bigfix.G = "text";
			bigfix.O = 16;
			bigfix.X = 23;
			bigfix.N = Int32.MaxValue;
			bigfix.y = "text";
			bigfix.i = null;
			bigfix.C = "CHAR";
			bigfix.Y = true;
			bigfix.p = true;
			bigfix.m = null;
			bigfix.T = null;
			mappings.Add(bigfix);

			DataTypeInfo2 bit = new DataTypeInfo2();
			bit.G = "boolean";
			bit.X = 3;
			bit.N = 5;
			bit.y = "boolean";
			bit.i = null;
			bit.C = "BIT";
			bit.Y = true;
			bit.p = true;
			bit.m = null;
			bit.T = null;
			mappings.Add(bit);

			DataTypeInfo2 bin = new DataTypeInfo2();
			bin.G = "bytea";
			bin.X = 1;
			bin.N = Int32.MaxValue;
			bin.y = "bytea";
			bin.i = null;
			bin.C = "BINARY";
			bin.Y = true;
			bin.p = true;
			bin.m = null;
			bin.T = null;
			mappings.Add(bin);

			DataTypeInfo2 varbin = new DataTypeInfo2();
			varbin.G = "bytea";
			varbin.X = 1;
			varbin.N = Int32.MaxValue;
			varbin.y = "bytea";
			varbin.i = null;
			varbin.C = "VARBINARY";
			varbin.Y = true;
			varbin.p = true;
			varbin.m = null;
			varbin.T = null;
			mappings.Add(varbin);

			DataTypeInfo2 big = new DataTypeInfo2();
			big.G = "bigint";
			big.X = 12;
			big.N = 19;
			big.y = "bigint";
			big.i = null;
			big.C = "BIGINT";
			big.Y = true;
			big.p = true;
			big.m = null;
			big.T = null;
			mappings.Add(big);

			DataTypeInfo2 num = new DataTypeInfo2();
			num.G = "integer";
			num.X = 11;
			num.N = 10;
			num.y = "integer";
			num.i = null;
			num.C = "INTEGER";
			num.Y = true;
			num.p = true;
			num.m = null;
			num.T = null;
			mappings.Add(num);

			DataTypeInfo2 small = new DataTypeInfo2();
			small.G = "smallint";
			small.X = 10;
			small.N = 5;
			small.y = "smallint";
			small.i = null;
			small.C = "SMALLINT";
			small.Y = true;
			small.p = true;
			small.m = null;
			small.T = null;
			mappings.Add(small);

			DataTypeInfo2 single = new DataTypeInfo2();
			single.G = "float";
			single.X = 15;
			single.N = 24;
			single.y = "float({0})";
			single.i = "precision";
			single.C = "FLOAT";
			single.Y = true;
			single.p = true;
			single.m = null;
			single.T = null;
			mappings.Add(single);

			// Unlike the single-precision entry, this one has no size placeholder. In PostgreSQL,
			// float without a precision is double precision, while float(p) with p up to 24 is
			// real.
			DataTypeInfo2 dbl = new DataTypeInfo2();
			dbl.G = "float";
			dbl.X = 8;
			dbl.N = 53;
			dbl.y = "float";
			dbl.i = null;
			dbl.C = "DOUBLE";
			dbl.Y = true;
			dbl.p = true;
			dbl.m = null;
			dbl.T = null;
			mappings.Add(dbl);

			// This is the only entry with p false and with defaults in m and T ("38" and "0"), and
			// its template takes two placeholders.
			DataTypeInfo2 dec = new DataTypeInfo2();
			dec.G = "decimal";
			dec.X = 7;
			dec.N = 38;
			dec.y = "decimal({0}, {1})";
			dec.i = "precision, scale";
			dec.C = "DECIMAL";
			dec.Y = true;
			dec.p = false;
			dec.m = "38";
			dec.T = "0";
			mappings.Add(dec);

			DataTypeInfo2 date = new DataTypeInfo2();
			date.G = "date";
			date.X = 5;
			date.N = 3;
			date.y = "date";
			date.i = null;
			date.C = "DATE";
			date.Y = true;
			date.p = true;
			date.m = null;
			date.T = null;
			mappings.Add(date);

			DataTypeInfo2 time = new DataTypeInfo2();
			time.G = "time";
			time.X = 17;
			time.N = 5;
			time.y = "time";
			time.i = null;
			time.C = "TIME";
			time.Y = true;
			time.p = true;
			time.m = null;
			time.T = null;
			mappings.Add(time);

			DataTypeInfo2 ts = new DataTypeInfo2();
			ts.G = "timestamp";
			ts.X = 6;
			ts.N = 8;
			ts.y = "timestamp";
			ts.i = null;
			ts.C = "TIMESTAMP";
			ts.Y = true;
			ts.p = true;
			ts.m = null;
			ts.T = null;
			mappings.Add(ts);

			return mappings;
		}

		/// <summary>
		/// Collects every column name of dst, together with the positions of the columns that
		/// TableHelper.IsMatchColumn selects for the rule. The positions index into cols. For
		/// example, columns id, name and ts with only id matching give keys {0}. The dialect's KL
		/// then builds the statement text.
		/// </summary>
		private string BuildUpsertQuery(SqlTable src, SqlTable dst, ConnectionSettings rule) {
			ColumnInfo[] columns = 
				this.GetColumns(dst.GetCatalog(), dst.GetSchema(), dst.GetName(), null);
			ItemList2<string> cols = new ItemList2<string>();
			ItemList2<int> keycols = new ItemList2<int>();
			for (int i = 0, l = columns.Length; i < l; i++) {
				ColumnInfo c = columns[i];
				cols.Add(c.GetColumnName());
				if (TableHelper.IsMatchColumn(c, rule)) {
					keycols.Add(i);
				}
			}
			int[] keys = new int[keycols.tG()];
			for (int i = 0; i < keys.Length; i++) {
				keys[i] = keycols.yG(i);
			}
			return this.dialect.KL(GetQuotedTableName(dst), GetQuotedTableName(src), cols, keys);
		}

		/// <summary>
		/// The UPDATE ends with ";" and the INSERT does not, so joining the two gives two
		/// statements in one text. The update runs first and touches only rows already in dst. The
		/// insert's NOT IN test then skips those rows.
		/// </summary>
		private string BuildUpdateThenInsertQuery(SqlTable src, SqlTable dst, ConnectionSettings rule) {
			ColumnInfo[] columns = 
				this.GetColumns(dst.GetCatalog(), dst.GetSchema(), dst.GetName(), null);
			string update = this.BuildUpdateStatement(columns, src, dst, rule);
			string insert = this.BuildInsertStatement(columns, src, dst, rule);
			return update + insert;
		}

		/// <summary>
		/// Every column is assigned from B, including the match columns, and the match columns
		/// joined by AND form the WHERE clause. With id as the match column and name as the other
		/// column, the result is UPDATE dst AS A SET "id"=B."id","name"=B."name" FROM src AS B
		/// WHERE A."id"=B."id";
		/// </summary>
		private string BuildUpdateStatement(ColumnInfo[] columns, SqlTable src, SqlTable dst, ConnectionSettings rule) {
			TextBuffer query = new TextBuffer();
			TextBuffer where = new TextBuffer();
			query.Append("UPDATE ").Append(GetQuotedTableName(dst)).Append(" AS A");
			query.Append(" SET ");
			for (int i = 0, l = columns.Length; i < l; i++) {
				ColumnInfo c = columns[i];
				string n = c.GetColumnName();
				if (i != 0) {
					query.Append(",");
				}
				query.Append(QuoteIdentifier(n)).Append("=").Append("B.").Append(QuoteIdentifier(n));
				if (TableHelper.IsMatchColumn(c, rule)) {
					if (where.GetLength() > 0) {
						where.Append(" AND ");
					}
					where.Append("A.").Append(QuoteIdentifier(n)).Append("=");
					where.Append("B.").Append(QuoteIdentifier(n));
				}
			}
			query.Append(" FROM ").Append(GetQuotedTableName(src)).Append(" AS B");
			query.Append(" WHERE ").Append(where.ToString()).Append(";");
			return query.ToString();
		}

		/// <summary>
		/// The INSERT column list and the SELECT list are built from the same loop, so their
		/// positions line up. Each match column adds its own NOT IN test against dst. With two
		/// match columns, a row is inserted only when each of its values is missing from the
		/// matching column of dst.
		/// </summary>
		private string BuildInsertStatement(ColumnInfo[] columns, SqlTable src, SqlTable dst, ConnectionSettings rule) {
			TextBuffer query = new TextBuffer();
			TextBuffer select = new TextBuffer();
			TextBuffer where = new TextBuffer();
			query.Append("INSERT INTO ").Append(GetQuotedTableName(dst));
			query.Append(" (");
			select.Append("SELECT ");
			for (int m = columns.Length, i = 0; i < m; i++) {
				ColumnInfo c = columns[i];
				string n = c.GetColumnName();
				if (i != 0) {
					query.Append(",");
					select.Append(",");
				}
				query.Append(QuoteIdentifier(n));
				select.Append(QuoteIdentifier(n));

				if (TableHelper.IsMatchColumn(c, rule)) {
					if (where.GetLength() > 0) {
						where.Append(" AND ");
					}
					where.Append(QuoteIdentifier(n)).Append(" NOT IN ");
					where.Append(" (SELECT ").Append(QuoteIdentifier(n)).Append(" FROM ").Append(GetQuotedTableName(dst)).Append(")");
				}
			}
			select.Append(" FROM ").Append(GetQuotedTableName(src));
			select.Append(" WHERE ").Append(where.ToString());
			query.Append(") ");
			query.Append(select.ToString());
			return query.ToString();
		}

	}

	//---------------------------------------------------------------------
	// Definition
	//---------------------------------------------------------------------
	sealed class SchemaEventForwarder : SchemaEventBase<ClientSessionState, ServerSessionState, IndexDefinition> {
		/// <summary>
		/// Three new ObjectList3 lists are stored in Y, i and U and returned by GetTableItems,
		/// GetIndexItems and GetForeignKeyItems. awn is set only when bonf implements IRowListener.
		/// Otherwise both change callbacks do nothing.
		/// </summary>
		public SchemaEventForwarder(object bonf, object conc) : base(bonf, conc, 0) {
			this.Y = new ObjectList3();
			this.i = new ObjectList3();
			this.U = new ObjectList3();
			if (bonf is IRowListener) {
				this.awn = (IRowListener) bonf;
			}
		}

		protected internal override ClientSessionState CreateTableDefinition() {
			return new ClientSessionState();
		}

		protected internal override ServerSessionState CreateViewDefinition() {
			return new ServerSessionState();
		}

		protected internal override IndexDefinition CreateIndexDefinition() {
			return new IndexDefinition();
		}

		protected internal override ObjectList3 GetTableItems() {
			return this.Y;
		}

		protected internal override ObjectList3 GetIndexItems() {
			return this.i;
		}

		protected internal override ObjectList3 GetForeignKeyItems() {
			return this.U;
		}

		/// <summary>
		/// The arguments are passed unchanged to awn.Xm. When no listener was given, the call is
		/// dropped.
		/// </summary>
		public override void OnRowsChanged(int guess, int price, bool[] brd) {
			if (this.awn != null) {
				this.awn.Xm(guess, price, brd);
			}
		}

		/// <summary>
		/// The arguments are passed unchanged to awn.N, and nothing happens without a listener.
		/// </summary>
		public override void OnObjectChanged(int guess, string price, string symb, long size, string val, string roomId, string pid) {
			if (this.awn != null) {
				this.awn.N(guess, price, symb, size, val, roomId, pid);
			}

		}

	}

	/// <summary>
	/// Each sink class adds no members. It passes its session to EventSinkBase and differs from the
	/// others only in the listener interfaces it declares.
	/// </summary>
	sealed class TableEventSink : EventSinkBase<ClientSessionState, ServerSessionState, IndexDefinition>, IRowListener, IChangeListener, IObjectListener, IEventSource, ICallbackSink {
		public TableEventSink(ISchemaSession b) : base(b) {
		}
	}

	sealed class IndexEventSink : EventSinkBase<ClientSessionState, ServerSessionState, IndexDefinition>, ITableListener, IChangeListener, IObjectListener, IEventSource, ICallbackSink {
		public IndexEventSink(ISchemaSession b) : base(b) {
		}
	}

	/// <summary>
	/// This is the only sink that does not declare IChangeListener.
	/// </summary>
	sealed class ForeignKeyEventSink : EventSinkBase<ClientSessionState, ServerSessionState, IndexDefinition>, IViewListener, IObjectListener, IEventSource, ICallbackSink {
		public ForeignKeyEventSink(ISchemaSession b) : base(b) {
		}
	}

	sealed class ColumnEventSink : EventSinkBase<ClientSessionState, ServerSessionState, IndexDefinition>, IIndexListener, IChangeListener, IObjectListener, IEventSource, ICallbackSink {
		public ColumnEventSink(ISchemaSession b) : base(b) {
		}
	}

	sealed class ProcedureEventSink : EventSinkBase<ClientSessionState, ServerSessionState, IndexDefinition>, IKeyListener, IChangeListener, IObjectListener, IEventSource, ICallbackSink {
		public ProcedureEventSink(ISchemaSession b) : base(b) {
		}
	}

	sealed class SequenceEventSink : EventSinkBase<ClientSessionState, ServerSessionState, IndexDefinition>, ISequenceListener, IChangeListener, IObjectListener, IEventSource, ICallbackSink {
		public SequenceEventSink(ISchemaSession b) : base(b) {
		}
	}
}

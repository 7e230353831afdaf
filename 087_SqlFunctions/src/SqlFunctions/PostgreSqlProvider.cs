/*
 * Adapts the shared RealDbDataAccessBase data access layer to PostgreSQL. It builds the connection
 * string, answers several metadata requests through information_schema, pg_catalog and an ADO.NET
 * schema collection, and maps column types and values. It also generates PostgreSQL SQL for table
 * locks, row merges, history-style syncs and temp tables. When the RebuildOptions lowercase flag
 * is set, the metadata, temp-table and identity methods pass names through StringUtil2.gx before
 * using them. OpenConnection captures the database name for the default connection, and the
 * catalog methods report that value, so they depend on it having run. IndexOfRewriter, returned by
 * CreateQueryModifier, rewrites INDEXOF calls in parsed queries to STRPOS minus one.
 */
using System;
using System.Data;
using StatementType = EvdeFen.Sql.StatementType;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions {

	internal class PostgreSqlProvider : RealDbDataAccessBase {
		/// <summary>
		/// Set only in OpenConnection, from the connection's Database, when the connection is the
		/// default one. GetCatalogs, GetCatalogName2 and GetProcedureCatalog return it, so it stays
		/// null until then.
		/// </summary>
		private string databaseName = null; // database name
		/// <summary>
		/// Chooses how MergeRows writes its SQL: when true, a single INSERT ... ON CONFLICT
		/// statement; when false, an UPDATE ... FROM followed by an INSERT of unmatched rows.
		/// OpenConnection resets it to false for the default connection.
		/// </summary>
		private bool useOnConflict = false;
		/// <summary>
		/// Cached by CreateCacheStatement. Once it is set, later calls return the same reader
		/// whatever flag they pass.
		/// </summary>
		private IReplicator replicator = null;

		/// <summary>
		/// Only forwards the connection to the base class; the fields above keep their initial
		/// values until OpenConnection runs.
		/// </summary>
		public PostgreSqlProvider(IDataConnection b) : base(b) {
		}
		/// <summary>
		/// Starts from the base options and sets the lowercase and uppercase identifier flags from
		/// the connection properties storeslowercaseidentifiers and storesuppercaseidentifiers.
		/// Each value is passed through StringUtil2.cS with false. Only the lowercase flag is read
		/// in this class, where it decides whether names go through StringUtil2.gx.
		/// </summary>
		protected internal override RebuildOptions CreateRebuildOptions() { // #PostgreSQL@"The rebuild options."
			RebuildOptions b = base.CreateRebuildOptions();
			b.SetStoresLowercaseIdentifiers(StringUtil2.cS(this.GetConnectionProperty("storeslowercaseidentifiers"), false));
			b.SetStoresUpperCaseIdentifiers(StringUtil2.cS(this.GetConnectionProperty("storesuppercaseidentifiers"), false));
			return b;
		}
		/// <summary>
		/// The result is both stored in Capabilities and returned, so later reads of Capabilities
		/// see these settings. Every flag here overrides whatever the base set, including
		/// IsReadOnly and IsStrict, which are set to true.
		/// </summary>
		public override ProviderOptions ConfigureSettings() {
			Capabilities = base.ConfigureSettings();
			Capabilities.IncludeViews = true;
            Capabilities.SupportedTypes = new string[] { "database", "server"};
			Capabilities.UseNativeParameters = true;
			Capabilities.AllowNullDates = true;
			Capabilities.UseQuotedIdentifiers = true;
            Capabilities.IsReadOnly = true;
            Capabilities.IsStrict = true;
            return Capabilities;
		}
		/// <summary>
		/// Runs no query. It always reports exactly one catalog, named by the databaseName captured
		/// in OpenConnection, with a null second argument.
		/// </summary>
		public override CatalogInfo[] GetCatalogs() { // #PostgreSQL@"Obtains the list of the catalog information."
			EnsureConnected();
			LogQuery("Invoking getCatalogs()", RealDbDataAccessBase.DebugLogLevel);

			LogQuery("Single Catalog:" + databaseName, RealDbDataAccessBase.DebugLogLevel);
			return new CatalogInfo[] {new CatalogInfo(databaseName, null)};
		}
		public override SchemaInfo[] GetSchemas(string b) { // #PostgreSQL@"Obtains the list of the schema information of the specified catalog."
			EnsureConnected();
			
			// The catalog name is not used in the SQL below. After the optional gx pass, it is
			// handed to ReadSchemas together with the unfiltered list of every schema.
			b = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(b) : b;
			LogQuery(StringUtil2.QG("Invoking getSchemas({0})", new string[]{b}), RealDbDataAccessBase.DebugLogLevel);
            return ReadSchemas(ExecuteSimpleQuery("select catalog_name as TABLE_CATALOG, schema_name as TABLE_SCHEMA from information_schema.schemata", null), b);
		}
		public override SpInfo[] GetProcedures(string b, string aa, string ab) { // #PostgreSQL@"Obtains the list of the stored procedure information of the specified table."
			EnsureConnected();
			
			b = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(b) : b;
			aa = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(aa) : aa;
			LogQuery(StringUtil2.QG("Invoking getProcedures({0}, {1})", new string[]{b, aa}), RealDbDataAccessBase.DebugLogLevel);

            // Lists every function in pg_proc together with its schema from pg_namespace. The
            // description is attached through LEFT JOINs, so functions without a comment still
            // appear, with REMARKS null. The catalog column is always NULL and routine_type is
            // always the literal 'Function'. The procedure name ab is not filtered in SQL; it
            // goes, unchanged by gx, to ReadProcedures.
            string ac = "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type " +
                    " FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p " +
                    " LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid) " +
                    " LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc') " +
                    " LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog') " +
                    " WHERE p.pronamespace=n.oid ";
            // The schema filter is added only for a non-empty schema. It is applied with LIKE, so
            // % and _ in it act as wildcards, and single quotes are doubled: a schema o'x becomes
            // 'o''x'.
            if (!string.IsNullOrEmpty(aa))
            {
                ac += " AND n.nspname LIKE '" + aa.Replace("'", "''") + "' ";
            }
            // Sorting by schema and then by name gives ReadProcedures a stable, grouped order.
            ac += " ORDER BY specific_schema, specific_name ";
            DataRowCursor ad = ExecuteSimpleQuery(ac, null);
            return ReadProcedures(ad, b, aa, ab);
        }
        public override SpParameterInfo[] GetProcedureParameters(string b, string aa, string ab) { // #PostgreSQL@"Obtains the list of the stored procedure's parameter information of the specified table."
			EnsureConnected();
			
			b = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(b) : b;
			aa = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(aa) : aa;
			ab = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(ab) : ab;
			LogQuery(StringUtil2.QG("Invoking getProcedureParameters({0}, {1}, {2})", new string[]{b, aa, ab}), RealDbDataAccessBase.DebugLogLevel);

			// Uses the ADO.NET ProcedureParameters schema collection instead of SQL. The three
			// possibly lowercased names form its restriction array, in catalog, schema, name
			// order.
			var ac = new DataRowCursor(this.Connection.GetSchema("ProcedureParameters", new string[]{b, aa, ab}));
			return ReadProcedureParameters(ac, b, aa, ab);
		}
		public override ColumnInfo[] GetColumns(string b, string aa, string ab) { // #PostgreSQL@"Obtains the list of the column information of the specified table."
			EnsureConnected();
			
			b = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(b) : b;
			aa = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(aa) : aa;
			ab = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(ab) : ab;
			LogQuery(StringUtil2.QG("Invoking getColumns({0}, {1}, {2})", new string[]{b, aa, ab}), RealDbDataAccessBase.DebugLogLevel);

			// The merge, sync, upsert and temp-table builders below all take their column lists
			// from this method. The column order in their generated SQL therefore follows the
			// order of this result.
			return ReadEvdeFenColumns(b, aa, ab);
		}
		public override PrimaryKeyInfo[] GetPrimaryKeys(string b, string aa, string ab) { // #PostgreSQL@"Obtains the list of the primary key column information of the specified table."
			EnsureConnected();
			
			b = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(b) : b;
			aa = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(aa) : aa;
			ab = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(ab) : ab;
			LogQuery(StringUtil2.QG("Invoking getPrimaryKeys({0}, {1}, {2})", new string[]{b, aa, ab}), RealDbDataAccessBase.DebugLogLevel);

			return ReadEvdeFenPrimaryKeys(b, aa, ab);
		}
		public override ForeignKeyInfo[] GetForeignKeys(string b, string aa, string ab, int ac) { // #PostgreSQL@"Obtains the list of the foreign key column information of the specified table."
			EnsureConnected();
			
			b = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(b) : b;
			aa = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(aa) : aa;
			ab = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(ab) : ab;
			// The integer argument is only converted to text for the log and is then passed
			// through unchanged.
			LogQuery(StringUtil2.QG("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[]{b, aa, ab, ac + ""}), RealDbDataAccessBase.DebugLogLevel);

			return ReadEvdeFenForeignKeys(b, aa, ab, ac);
		}
		public override ValidationResult ApplyColumnTypeChanges(IResultSet b, SqlTable aa, ParseOptions ab) { // #OVERRIDE@"Invoked to synchronize the table data to the remote side. #modifycolumn"
			// Cloning keeps the caller's options untouched; only the copy loses the flag before it
			// reaches the base.
			ParseOptions ac = ab.Clone();
			if (ac.HasParseFlag(1) && ac.HasValidationFlag(32)) { // Modifies the column's data type. PostgreSQL does not support the direct modification of the column data type.
				// Clears only bit 32 and leaves the other validation bits. For example,
				// validationFlags 33 becomes 1, so the base no longer alters column data types
				// while its other checks still run.
				ac.validationFlags &= ~32;
				WriteLog(RealDbDataAccessBase.InfoLogLevel, "[" + this.Mt() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
			}
			return base.ApplyColumnTypeChanges(b, aa, ac);
		}
		public override void LockTables(ItemList<SqlTable> b, int aa) {
			// A null list, or one whose CM() is 0, produces no SQL and opens no transaction.
			if (b == null || b.CM() == 0) {
				return;
			}
			TextBuilder ab = null;
			// Builds a single statement, BEGIN WORK;LOCK TABLE followed by every table name,
			// separated by commas. The mode clause is added after the last name. For two tables
			// locked with the aki bit, the text is BEGIN WORK;LOCK TABLE <t1>,<t2> IN SHARE MODE
			// NOWAIT.
			for(int i = 0; i < b.CM(); i++) {
				if (ab == null) {
					ab = new TextBuilder();
					ab.oS("BEGIN WORK;LOCK TABLE ");
				}
				ab.oS(RebuildOptions.QuoteIdentifierWithDot(b.hx(i).GetFullName()));
				if (i != b.CM() - 1) {
					ab.oS(",");
				} else {
					ab.oS(" IN ");
					// The aki bit is tested first, so if both bits are set, SHARE wins. If neither
					// bit is set, the exception is thrown before anything is executed.
					if ((aa & RealDbDataAccessBase.aki) != 0) {
						ab.oS("SHARE");
					} else if ((aa & RealDbDataAccessBase.akj) != 0) {
						ab.oS("ACCESS EXCLUSIVE");
					} else {
						throw new ProviderException("PostgreSQLDataAccess", "The lockType is not supported.");
					}
					// With NOWAIT, PostgreSQL fails at once instead of waiting when a lock cannot
					// be acquired.
					ab.oS(" MODE NOWAIT");
				}
			}
			if (ab != null) {
				// The transaction opened by BEGIN WORK stays open after this call. The locks last
				// until UnlockTables commits.
				ExecuteNonQuery(new SQLQuery(SqlParser.Parse(ab.ToString()), 1), null, 0);
			}
		}
		public override void UnlockTables() {
			// PostgreSQL releases table locks only when the transaction ends. This COMMIT WORK is
			// therefore what releases the locks taken in LockTables, and it also commits any work
			// done since then.
			SqlParser b = new SqlParser("COMMIT WORK;", null, StatementType.UNKNOWN);
			ExecuteNonQuery(new SQLQuery(b, 1), null, 0);
		}
		public override void MergeRows(SqlTable b, SqlTable aa, ParseOptions ab) {
			// In every builder here, aa is the target being written and b is the source being
			// read. Whichever statement text is chosen is executed as one ExecuteNonQuery call.
			string ac;
			if (this.useOnConflict) {
				ac = this.BuildUpsertSql(b, aa, ab);
			} else {
				ac = this.BuildUpdateAndInsertSql(b, aa, ab);
			}
			ExecuteNonQuery(new SQLQuery(new SqlParser(ac, null, StatementType.UNKNOWN), 1), null, 0);
		}
		public override void MergeRowsByKey(SqlTable b, SqlTable aa, ParseOptions ab) {
			// Both tables are rebuilt from normalized catalog, schema and name, and any alias is
			// dropped. The rebuilt target ac and source ad are then passed to the sync builders in
			// that order.
			SqlTable ac = new SqlTable(this.NormalizeIdentifier(aa.GetCatalog()), this.NormalizeIdentifier(aa.GetSchema()), this.NormalizeIdentifier(aa.GetName()));
			SqlTable ad = new SqlTable(this.NormalizeIdentifier(b.GetCatalog()), this.NormalizeIdentifier(b.GetSchema()), this.NormalizeIdentifier(b.GetName()));
			// The alias in the options serves as the key column name in the sync SQL.
			string ae = ab.alias;
			string af = "";
			// The quoted full sync runs only when both compact and quoted are set. Otherwise the
			// plain sync runs, and it appends its INSERT only when parse flag 4 is absent.
			if (ab.compact && ab.quoted) {
                af = this.BuildFullSyncSql(ac, ad, ae);
			} else {
                af = this.BuildSyncSql(ac, ad, ae, !ab.HasParseFlag(4));
			}
			ExecuteNonQuery(new SQLQuery(new SqlParser(af, null, StatementType.UNKNOWN), 1), null, 0);
		}
		/// <summary>
		/// b is the history table and aa the staging table. The UPDATE closes each active history
		/// row whose key matches a staging row: it sets _cdatasync_active to false and copies the
		/// staging row's _cdatasync_start into _cdatasync_end. Here the key and the sync column
		/// names are written without quoting. For key id, target t and staging s, the SQL is:
		/// UPDATE t SET _cdatasync_active = false, _cdatasync_end = s._cdatasync_start FROM s WHERE
		/// t.id = s.id AND t._cdatasync_active = true;
		/// </summary>
		protected internal string BuildSyncSql(SqlTable b, SqlTable aa, string ab, bool ac) {
			// Both table names are shortened to MaxIdentifierLength before BuildTableName formats
			// them, so the SQL may carry shortened names.
			string ad = this.BuildTableName(RealDbDataAccessBase.TruncateTable(b, this.MaxIdentifierLength));
			string ae = this.BuildTableName(RealDbDataAccessBase.TruncateTable(aa, this.MaxIdentifierLength));
			string af = "UPDATE " + ad + " SET _cdatasync_active = false, _cdatasync_end = " + ae + "._cdatasync_start " + 
						"FROM " + ae + " " + 
						"WHERE " + ad + "." + ab + " = " + ae + "." + ab + " " + 
						"AND " + ad + "._cdatasync_active = true;";

			// When requested, every staging row is copied into the history table, with no filter
			// on _cdatasync_active.
			if (ac) {
				ColumnInfo[] ag = this.GetColumns(b.GetCatalog(), b.GetSchema(), b.GetName());
				TextBuilder ah = new TextBuilder();
				for(int ai = 0; ai < ag.Length; ai++) {
					string aj = ag[ai].GetColumnName();
					if (ah.P() > 0) {
						ah.oS(",");
					}
					ah.oS(this.QuoteIdentifier(aj));
				}
				// The same column text serves as both the insert list and the select list. The two
				// lists are therefore always in the same order, and the staging table must have
				// columns with the target's names.
				af = af + "INSERT INTO " + ad + "(" + ah + ") SELECT " + ah + " FROM " + ae;
			}
			return af;
		}
		/// <summary>
		/// This sync follows the same steps as BuildSyncSql, with two differences. Every
		/// identifier, including the key and the _cdatasync_ columns, goes through QuoteIdentifier.
		/// The INSERT copies only staging rows whose _cdatasync_active is true.
		/// </summary>
		protected internal string BuildFullSyncSql(SqlTable b, SqlTable aa, string ab) {
			ColumnInfo[] ac = this.GetColumns(b.GetCatalog(), b.GetSchema(), b.GetName());
			string ad = this.BuildTableName(RealDbDataAccessBase.TruncateTable(b, this.MaxIdentifierLength));
			string ae = this.BuildTableName(RealDbDataAccessBase.TruncateTable(aa, this.MaxIdentifierLength));
			TextBuilder af = new TextBuilder();
			af.oS("UPDATE " + ad + " " + 
					"SET " + this.QuoteIdentifier("_cdatasync_active") + " = false, " + 
					this.QuoteIdentifier("_cdatasync_end") + " = " + ae + "." + this.QuoteIdentifier("_cdatasync_start") + " " + 
					"FROM " + ae + " " + 
					"WHERE " + ad + "." + this.QuoteIdentifier(ab) + " = " + ae + "." + this.QuoteIdentifier(ab) + " " + 
					"AND " + ad + "." + this.QuoteIdentifier("_cdatasync_active") + " = true;");
			af.oS("INSERT INTO " + ad + " (");
			// Writes ", " between column names and a closing parenthesis after the last one, which
			// completes the insert list.
			for(int ag = 0; ag < ac.Length; ag++) {
				af.oS(this.QuoteIdentifier(ac[ag].GetColumnName()));
				if (ag != ac.Length - 1) {
					af.oS(", ");
				} else {
					af.oS(")");
				}
			}
			af.oS(" SELECT ");
			for(int ah = 0; ah < ac.Length; ah++) {
				af.oS(this.QuoteIdentifier(ac[ah].GetColumnName()));
				if (ah != ac.Length - 1) {
					af.oS(", ");
				}
			}
			af.oS(" FROM " + ae + " " + 
					"WHERE " + ae + "." + this.QuoteIdentifier("_cdatasync_active") + " = true;");
			return af.ToString();
		}
		public override SqlTable CreateTempTable(SqlTable b, SqlTable aa, bool ab, ParseOptions ac) {
			// Only the bare name of aa is kept; its catalog and schema are dropped, so the temp
			// table is created by name alone.
			string ad = aa.GetName();
			ad = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(ad) : ad;
			SqlTable ae = new SqlTable(ad);
			string af = this.BuildTableName(ae);
			af = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(af) : af;
			// Dropping first is optional. A failed DROP is only logged, and creation is still
			// attempted.
			if (ab) {
				string ag = StringUtil2.QG("DROP TABLE IF EXISTS {0};\n", new string[]{af});
				try {
					this.ExecuteNonQuery(new SQLQuery(new SqlParser(ag, null, StatementType.UNKNOWN), 1), null, 0);
				} catch (Exception ah) {
					this.LogMessage(RealDbDataAccessBase.InfoLogLevel, "Unable to drop the temp table[{0}], error: {1}", new string[]{ad, StringUtil2.QA(ah)});
				}
			}
			try {
				ColumnInfo[] ai = this.GetColumns(b.GetCatalog(), b.GetSchema(), b.GetName());
				// A missing or empty column list becomes an exception. The catch below wraps it,
				// so the caller sees the "Failed to create the temp table" error.
				if (ai == null || ai.Length < 1) {
					throw new Exception("Lack of the column information.");
				}

				// The text LOCAL TEMP goes to TableOperations.CreateTable unless options are given
				// with normalizeNames false, in which case an empty string is passed. Null options
				// keep LOCAL TEMP.
				string aj = "LOCAL TEMP";
				if (ac != null && ! ac.normalizeNames) {
					aj = "";
				}
				TableOperations.CreateTable(this, ae, ai, aj, null, ac);			
			} catch (Exception ak) {
				throw ProviderMessages.CreateError(this.GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[]{ae == null ? "" : ae.GetFullName(), StringUtil2.QA(ak)});
			}
			return ae;
		}
		/// <summary>
		/// When aa is false, the base result is returned as is. When aa is true, catalog and schema
		/// are dropped and only the name and any alias remain: cat.sch.orders with alias o becomes
		/// orders with alias o.
		/// </summary>
		public override SqlTable TruncateTableName(SqlTable b, bool aa) {
			SqlTable ab = base.TruncateTableName(b, aa);
			if (aa) { // Normalizes the table name to a valid alias identifier. It doesn't dup it like this: schema.tbl, tbl1.tbl.
				if (ab.HasAlias()) {
					return new SqlTable(null, null, ab.GetName(), ab.GetAlias());
				} else {
					return new SqlTable(null, null, ab.GetName(), null);
				}
			}
			return ab;
		}
		protected internal override string GetProviderName() {
			return "PostgreSQL";
		}
		protected internal override DataProvider CreateDialect(string b, string aa, TypedHashtable<string, string> ab) {
			// All three arguments are ignored. It always returns the provider registered under the
			// fixed name that IsProviderName also accepts.
			return DataProvider.GetProvider("System.Data.CData.PostgreSQL");
		}
		public override IReplicator CreateCacheStatement(bool b) {
			if (this.replicator == null) {
				// The logical replication slot name comes from the logicalreplicationslot
				// connection property. A true flag creates a TimestampCdcReader and a false one a
				// PlainCdcReader. Only the flag of the first call counts, because the reader is
				// cached.
				string aa = DataConnection.GetConnectionProperty("logicalreplicationslot");
				if (b) {
					this.replicator = new TimestampCdcReader(this, aa, this.DataConnection);
				} else {
					this.replicator = new PlainCdcReader(this, aa, this.DataConnection);
				}
			}
			return this.replicator;
		}
		protected internal override void OpenConnection(bool b) {
			base.OpenConnection(b);
			// The database name is captured only for the default connection. For any other
			// connection, databaseName keeps its earlier value, null if none.
			if (this.IsDefaultConnection) {
				this.databaseName = this.Connection.Database;
				// Connecting fails with "The database name is empty." when StringUtil2.ge returns
				// true for the name read from the connection.
				if (StringUtil2.ge(this.databaseName)) {
					throw this.CreateException("The database name is empty.");
				}
				this.useOnConflict = false;
			}
		}
		protected internal override CatalogSchemaModifier CreateQueryModifier() { // #PSQL@"Returns a custom transformer instance to provide specific syntax transforming."
			// Both flags passed to the rewriter are true.
			return new PostgreSqlProvider.IndexOfRewriter(this, true, true);
		}
		protected internal override string GetCatalogName2(DataRowCursor b) {
			// The row argument is ignored; every row is reported under the connected database.
			return this.databaseName;
		}
		protected internal override string GetProcedureCatalog(DataRowCursor b) {
			return this.databaseName;
		}
		protected internal override void SetCommandTimeout(DbCommand b, int aa) {
			// Applies the timeout directly to the ADO.NET command. CommandTimeout is measured in
			// seconds.
			b.CommandTimeout = aa;
		}
		/// <summary>
		/// Host and port are required and throw when empty; database, user and password are added
		/// only when non-empty. Host, port and database are appended as given, e.g. host "db" and
		/// port "5432" give "Host=db;Port=5432;"; user and password are quoted when needed.
		/// </summary>
		protected internal override string BuildConnectionString(TypedHashtable<string, string> b) {
			TextBuilder aa = new TextBuilder();
			string ab = b.Get("host");
			// Null and zero-length values are both rejected; the same test applies to the port
			// below.
			if (ab == null || ab.Length <= 0) {
				throw new ProviderException("PostgreSQL", "You must provide a server to connect.");
			}
			aa.oS("Host=").oS(ab).oS(";");
			string ac = b.Get("port");
			if (ac == null || ac.Length <= 0) {
				throw new ProviderException("PostgreSQL", "To connect please provide a value for port.");
			}
			aa.oS("Port=").oS(ac).oS(";");
			string ad = b.Get("database");
			// Parts are appended in a fixed order: Host, Port, Database, UserName, Password.
			// Adding database sales to the summary's example gives
			// Host=db;Port=5432;Database=sales; followed by any credentials.
			if (ad != null && ad.Length > 0) {
				aa.oS("Database=").oS(ad).oS(";");
			}
			string ae = b.Get("userid");
			if (ae != null && ae.Length > 0) {
				aa.oS("UserName=").oS(QuoteConnectionValue(ae)).oS(";");
			}
			string af = b.Get("password");
			if (af != null && af.Length > 0) {
				aa.oS("Password=").oS(QuoteConnectionValue(af)).oS(";");
			}
			return aa.ToString();
		}
		protected internal override ColumnInfo ReadColumnInfo(DataRowCursor b, ItemList<string> aa, string ab, string ac, string ad) {
			// The list argument is ignored. The three names and a null go to
			// ReadColumnInfoFromSchema.
			return this.ReadColumnInfoFromSchema(b, ab, ac, ad, null);
		}
		/// <summary>
		/// Builds SELECT MAX("col") AS col FROM table. The column is quoted inside MAX but not as
		/// the alias. With the lowercase flag set, column Id gives SELECT MAX("id") AS id FROM
		/// &lt;table&gt;. The query returns the largest stored value, not a sequence value.
		/// </summary>
		protected internal override string GetIdentityValueSql(string b, string aa, string ab, string ac) {
			string ad = this.BuildTableName(new SqlTable(aa, ab, ac));
			ad = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(ad) : ad;
			b = RebuildOptions.GetStoresLowercaseIdentifiers() ? StringUtil2.gx(b) : b;
			return StringUtil2.QG("SELECT MAX(\"{0}\") AS {1} FROM {2}", new string[] {b, b, ad});
		}
		protected internal override BulkTransfer CreateCacheHandler() {
			// The base result is cast to BulkCacheWriter. If the base returns any other type, the
			// cast throws InvalidCastException.
			return (BulkCacheWriter)base.CreateCacheHandler();
		}
		protected internal override object ConvertValue(object b, int aa, int ab) {
			// A DateValue with tag 2 becomes a TimeSpan. Any other tag is read as a time honoring
			// StoreGmtDateTime. Either converted value then still goes through the base
			// conversion.
			if (b is DateValue) {
				DateValue intervalLiteral = (DateValue) b;
				if (intervalLiteral.GetTag() == 2) {
					b = RealDbDataAccessBase.CreateTimeSpan(intervalLiteral);
				} else {
					b = RealDbDataAccessBase.ReadTimeValue(intervalLiteral, this.StoreGmtDateTime);
				}
			} else if (b != null && aa == 3 && !(b is bool)) { // boolean
				// For type code 3, which the existing comment marks as boolean, a non-null value
				// that is not a bool returns at once, skipping the base. Because this uses
				// Equals(1), only a boxed int 1 yields true; 1L, 1.0 or "1" yield false.
				return b.Equals(1);
			}
			return base.ConvertValue(b, aa, ab);
		}
		protected internal override object ReadDataValue(IDataReader b, int aa, int ab) {
			// Timestamp columns are read through ReadDateTimeValue with StoreGmtDateTime; every
			// other type goes to the base reader.
			if (ab == (int)SP_ColumnType.DBTimestampType) {
				return this.ReadDateTimeValue(b, aa, this.StoreGmtDateTime);
			}
			return base.ReadDataValue(b, aa, ab);
		}
		public static bool IsProviderName(string b) {
			// Returns true only when StringUtil2.ge returns false for b and StringUtil2.cF matches
			// b against one of the two accepted names.
			return !StringUtil2.ge(b) && (StringUtil2.cF(b, "postgresql") || StringUtil2.cF(b, "System.Data.CData.PostgreSQL"));
		}
		/// <summary>
		/// Handles PostgreSQL's internal type names, such as int4 for integer and float8 for double
		/// precision, which may arrive as a column's DataTypeName. Any other name, for example
		/// varchar, is left to the base.
		/// </summary>
		protected internal override int GetTypeCodeByName(string b) {
			if (StringUtil2.cF(b, "int2")) {
				return (int)SP_ColumnType.Int16;
			} else if (StringUtil2.cF(b, "int4")) {
				return (int)SP_ColumnType.Int32;
			} else if (StringUtil2.cF(b, "int8")) {
				return (int)SP_ColumnType.Int64;
			} else if (StringUtil2.cF(b, "float4")) {
				return (int)SP_ColumnType.SingleType;
			} else if (StringUtil2.cF(b, "float8")) {
				return (int)SP_ColumnType.DoubleType;
			} else if (StringUtil2.cF(b, "bytea")) { // byte[]
				return (int)SP_ColumnType.ByteArray;
			}
			return base.GetTypeCodeByName(b);
		}
		/// <summary>
		/// Returns fourteen type descriptions in a fixed order: varchar, text, boolean, bytea,
		/// bigint, integer, smallint, float, float8, decimal, date, time, timestamp and uuid. The
		/// {0} and {1} placeholders in CreateFormat line up with the names listed in
		/// CreateParameters, as in decimal({0}, {1}) with precision, scale.
		/// </summary>
		protected internal override ObjectList CreateTypeMappings() {
			ObjectList an = new ObjectList();
			ColumnTypeInfo _var = new ColumnTypeInfo();
			_var.TypeName = "varchar";
			_var.ProviderDbType = (int)SP_ColumnType.StringType;
			// varchar declares a size of 4000 and takes a length parameter. text below takes none,
			// declares int.MaxValue and is marked fixed length.
			_var.ColumnSize = 4000;
			_var.CreateFormat = "varchar({0})";
			_var.CreateParameters = "length";
			_var.DataType = "VARCHAR";
			_var.IsFixedLength = false;
			_var.IsFixedPrecisionScale = true;
			_var.Prefix = null;
			_var.all = null;
			an.Add(_var);
			ColumnTypeInfo txt = new ColumnTypeInfo();
			txt.TypeName = "text";
			txt.ProviderDbType = (int)SP_ColumnType.StringType;
			txt.ColumnSize = int.MaxValue;
			txt.CreateFormat = "text";
			txt.CreateParameters = null;
			txt.DataType = "VARCHAR";
			txt.IsFixedLength = true;
			txt.IsFixedPrecisionScale = true;
			txt.Prefix = null;
			txt.all = null;
			an.Add(txt);
			ColumnTypeInfo boole = new ColumnTypeInfo();
			boole.TypeName = "boolean";
			boole.ProviderDbType = (int)SP_ColumnType.BooleanType;
			boole.ColumnSize = 5;
			boole.CreateFormat = "boolean";
			boole.CreateParameters = null;
			boole.DataType = "BIT";
			boole.IsFixedLength = true;
			boole.IsFixedPrecisionScale = true;
			boole.Prefix = null;
			boole.all = null;
			an.Add(boole);
			ColumnTypeInfo bytea = new ColumnTypeInfo();
			bytea.TypeName = "bytea";
			bytea.ProviderDbType = (int)SP_ColumnType.ByteArray;
			bytea.ColumnSize = int.MaxValue;
			bytea.CreateFormat = "bytea";
			bytea.CreateParameters = null;
			bytea.DataType = "BINARY";
			bytea.IsFixedLength = true;
			bytea.IsFixedPrecisionScale = true;
			bytea.Prefix = null;
			bytea.all = null;
			an.Add(bytea);
			ColumnTypeInfo bigint = new ColumnTypeInfo();
			bigint.TypeName = "bigint";
			bigint.ProviderDbType = (int)SP_ColumnType.Int64;
			bigint.ColumnSize = 19;
			bigint.CreateFormat = "bigint";
			bigint.CreateParameters = null;
			bigint.DataType = "BIGINT";
			bigint.IsFixedLength = true;
			bigint.IsFixedPrecisionScale = true;
			bigint.Prefix = null;
			bigint.all = null;
			an.Add(bigint);
			ColumnTypeInfo _var2 = new ColumnTypeInfo();
			_var2.TypeName = "integer";
			_var2.ProviderDbType = (int)SP_ColumnType.Int32;
			_var2.ColumnSize = 10;
			_var2.CreateFormat = "integer";
			_var2.CreateParameters = null;
			_var2.DataType = "INTEGER";
			_var2.IsFixedLength = true;
			_var2.IsFixedPrecisionScale = true;
			_var2.Prefix = null;
			_var2.all = null;
			an.Add(_var2);
			ColumnTypeInfo smallint = new ColumnTypeInfo();
			smallint.TypeName = "smallint";
			smallint.ProviderDbType = (int)SP_ColumnType.Int16;
			smallint.ColumnSize = 5;
			smallint.CreateFormat = "smallint";
			smallint.CreateParameters = null;
			smallint.DataType = "SMALLINT";
			smallint.IsFixedLength = true;
			smallint.IsFixedPrecisionScale = true;
			smallint.Prefix = null;
			smallint.all = null;
			an.Add(smallint);
			ColumnTypeInfo real = new ColumnTypeInfo();
			// In PostgreSQL, float(p) with p up to 24 is single precision. That matches the
			// SingleType code and the size of 24 here, while float8 below carries 53 for double
			// precision.
			real.TypeName = "float";
			real.ProviderDbType = (int)SP_ColumnType.SingleType;
			real.ColumnSize = 24;
			real.CreateFormat = "float({0})";
			real.CreateParameters = "precision";
			real.DataType = "FLOAT";
			real.IsFixedLength = true;
			real.IsFixedPrecisionScale = true;
			real.Prefix = null;
			real.all = null;
			an.Add(real);
			ColumnTypeInfo _double = new ColumnTypeInfo();
			_double.TypeName = "float8";
			_double.ProviderDbType = (int)SP_ColumnType.DoubleType;
			_double.ColumnSize = 53;
			_double.CreateFormat = "float8";
			_double.CreateParameters = null;
			_double.DataType = "DOUBLE";
			_double.IsFixedLength = true;
			_double.IsFixedPrecisionScale = true;
			_double.Prefix = null;
			_double.all = null;
			an.Add(_double);
			ColumnTypeInfo numeric = new ColumnTypeInfo();
			numeric.TypeName = "decimal";
			numeric.ProviderDbType = (int)SP_ColumnType.DecimalType;
			numeric.ColumnSize = 38;
			numeric.CreateFormat = "decimal({0}, {1})";
			numeric.CreateParameters = "precision, scale";
			numeric.DataType = "DECIMAL";
			numeric.IsFixedLength = true;
			// Only decimal and uuid set IsFixedPrecisionScale to false. decimal is also the only
			// entry that sets Prefix and all, to "38" and "0".
			numeric.IsFixedPrecisionScale = false;
			numeric.Prefix = "38";
			numeric.all = "0";
			an.Add(numeric);
			ColumnTypeInfo date = new ColumnTypeInfo();
			date.TypeName = "date";
			date.ProviderDbType = (int)SP_ColumnType.DateTimeType;
			date.ColumnSize = 3;
			date.CreateFormat = "date";
			date.CreateParameters = null;
			date.DataType = "DATE";
			date.IsFixedLength = true;
			date.IsFixedPrecisionScale = true;
			date.Prefix = null;
			date.all = null;
			an.Add(date);
			ColumnTypeInfo time = new ColumnTypeInfo();
			time.TypeName = "time";
			time.ProviderDbType = (int)SP_ColumnType.DBTimeType;
			time.ColumnSize = 5;
			time.CreateFormat = "time";
			time.CreateParameters = null;
			time.DataType = "TIME";
			time.IsFixedLength = true;
			time.IsFixedPrecisionScale = true;
			time.Prefix = null;
			time.all = null;
			an.Add(time);
			ColumnTypeInfo timestamp = new ColumnTypeInfo();
			timestamp.TypeName = "timestamp";
			timestamp.ProviderDbType = (int)SP_ColumnType.DBTimestampType;
			timestamp.ColumnSize = 8;
			timestamp.CreateFormat = "timestamp";
			timestamp.CreateParameters = null;
			timestamp.DataType = "TIMESTAMP";
			timestamp.IsFixedLength = true;
			timestamp.IsFixedPrecisionScale = true;
			timestamp.Prefix = null;
			timestamp.all = null;
			an.Add(timestamp);
			ColumnTypeInfo uuid = new ColumnTypeInfo();
			uuid.TypeName = "uuid";
			// uuid maps to GuidType with data type UUID, the same name ReadSchemaMetaInfo assigns
			// to Guid columns.
			uuid.ProviderDbType = (int)SP_ColumnType.GuidType;
			uuid.ColumnSize = 32;
			uuid.CreateFormat = "uuid";
			uuid.CreateParameters = null;
			uuid.DataType = "UUID";
			uuid.IsFixedLength = false;
			uuid.IsFixedPrecisionScale = false;
			uuid.Prefix = null;
			uuid.all = null;
			an.Add(uuid);
			return an;
		}
		protected internal override void AddParameter(DbCommand b, int aa, string ab, int ac, object ad, int ae) {
			base.AddParameter(b, aa, ab, ac, ad, ae);
			if (ad is byte[]) {
				// This takes the last parameter on the command, so it relies on the base having
				// just appended the new one. A 1024-byte array gets Size 1024, and the array is
				// set again as Value.
				DbParameter dbParameter = (DbParameter) b.Parameters[b.Parameters.Count - 1];
				dbParameter.Size = ((byte[])ad).Length;
				dbParameter.Value = ad;
			}
		}
		protected internal override void AddStoredProcedureParameter(DbCommand b, QueryParameter aa, SpParameterInfo ab, int ac) {
			// A parameter whose direction code is 3 is only logged and is never added to the
			// command; every other direction goes through the base.
			if ((int)aa.GetDirection() == 3) {
				this.LogQuery(StringUtil2.QG("Invoking addSPParam. Name:{0}, Value:{1}", new string[]{aa.GetName(), aa.GetValueAsString()}), RealDbDataAccessBase.DebugLogLevel);
			} else {
				base.AddStoredProcedureParameter(b, aa, ab, ac);
			}
		}
        protected internal override string RewriteStoredProcedureText(string b, QueryParameterCollection aa) {
			// The text is returned unchanged, and the parameter collection is ignored.
			return b;
		}
        protected internal override ItemList<MetaInfo> ReadSchemaMetaInfo(IDataReader b, SqlStatement aa) {
			// Reads one schema-table row per result field, using the field's index as the row
			// index.
			DataTable ab = b.GetSchemaTable();
			int ac = b.FieldCount;
			ItemList<MetaInfo> ad = new ItemList<MetaInfo>();
			for(int ae = 0; ae < ac; ae ++) {
				int af = ae;
				DataRow ag = ab.Rows[af];
				string ah = null;
				// Reading a DataRow column that the table lacks throws, so BaseCatalogName is read
				// under a catch that leaves it null. BaseSchemaName has no such guard.
				try {
					ah = ag["BaseCatalogName"] as string;
				} catch (Exception) {
				}
				string ai = ag["BaseSchemaName"] as string;
				string aj = null;	// table
				string ak = null;	// table alias
				// The parsed statement's table is used only when its column count equals the
				// reader's field count. Only then do statement columns and reader fields line up
				// by index.
				if (aa != null && aa.GetColumns() != null && aa.GetColumns().Size() == ac) {
					SqlTable ke = RealDbDataAccessBase.GetResolvedTable(aa, ae);
					if (ke != null) {
						aj = ke.GetName();
						ak = ke.GetAlias();
					}
				}
				if (aj == null) {
					try {
						aj = ag["BaseTableName"] as string;
					} catch {
						try {
							aj = ag["TableName"] as string;
						} catch {
						}
					}
					ak = aj;
				}
				string al = ag["ColumnName"] as string;
				bool am = false;
				// IsKey is read only if the schema table has that column; otherwise the field
				// counts as not a key.
				if (ab.Columns.IndexOf("IsKey") > -1) {
					am = RealDbDataAccessBase.ToBoolOrDefault(ag["IsKey"], false);
				} else {
					am = false;
				}
				int an = (int)SP_ColumnType.StringType;
				// When DataType is DBNull, the type code comes from DataTypeName through
				// GetTypeCodeByName, defaulting to StringType if that is DBNull too. Otherwise
				// CompactDataType is passed through StringUtil2.z with StringType as the fallback.
				if (System.DBNull.Value.Equals(ag["DataType"])) {
					if (System.DBNull.Value.Equals(ag["DataTypeName"])) {
						an = (int)SP_ColumnType.StringType;
					} else {
						an = this.GetTypeCodeByName((string)ag["DataTypeName"]);
					}
				} else {
					an = StringUtil2.z((string)ag["CompactDataType"], (int)SP_ColumnType.StringType);
				}
				string ao = SqlMetadataHelpers.CodeToTypeName(an);
				if (an == (int)SP_ColumnType.GuidType) { // The common metadata schema is in conflict with the metadata for the server side - UUID is not the same as UniqueIdentifier, we map it to GuidType here.
					ao = "UUID";
				}
				// Each column carries one extra name/value pair, SystemDataType with the type name
				// resolved above.
				ItemList<string> ap = new ItemList<string>();
				ap.Add("SystemDataType");
				ap.Add(ao);
				// Optional schema columns fall back to defaults when absent: Ordinal uses the
				// field index, the sizes use 0, IsReadOnly and IsAutoIncrement use false, and
				// IsNullable uses the opposite of the key flag.
				ad.Add(new MetaInfo(ab.Columns.IndexOf("Ordinal") > -1 ? RealDbDataAccessBase.ToInt32OrDefault(ag["Ordinal"], af) : af, ah, ai, aj, ak, al, al, an, 0, ab.Columns.IndexOf("ColumnSize") > -1 ? RealDbDataAccessBase.ToInt32OrDefault(ag["ColumnSize"], 0) : 0, ab.Columns.IndexOf("NumericPrecision") > -1 ? RealDbDataAccessBase.ToInt32OrDefault(ag["NumericPrecision"], 0) : 0, ab.Columns.IndexOf("NumericScale") > -1 ? RealDbDataAccessBase.ToInt32OrDefault(ag["NumericScale"], 0) : 0, false, false, false, ab.Columns.IndexOf("IsNullable") > -1 ? RealDbDataAccessBase.ToBoolOrDefault(ag["IsNullable"], !am) : !am, ab.Columns.IndexOf("IsReadOnly") > -1 ? RealDbDataAccessBase.ToBoolOrDefault(ag["IsReadOnly"], false) : false, am, ab.Columns.IndexOf("IsAutoIncrement") > -1 ? RealDbDataAccessBase.ToBoolOrDefault(ag["IsAutoIncrement"], false) : false, (string) null, (string) null, ap));
			}
			return ad;
		}
		private string BuildUpsertSql(SqlTable b, SqlTable aa, ParseOptions ab) {
			ColumnInfo[] ac = this.GetColumns(aa.GetCatalog(), aa.GetSchema(), aa.GetName());
			ItemList<string> ad = new ItemList<string>();
			ItemList<int> ae = new ItemList<int>();
			// Collects every target column name and, in a parallel list, the positions of the
			// columns that TableOperations.IsKeyColumn treats as keys under these options. The
			// positions are then copied into an array.
			for(int ag = 0, ah = ac.Length; ag < ah; ag ++) {
				ColumnInfo ai = ac[ag];
				ad.Add(ai.GetColumnName());
				if (TableOperations.IsKeyColumn(ai, ab)) {
					ae.Add(ag);
				}
			}
			int[] af = new int[ae.CM()];
			for(int aj = 0; aj < af.Length; aj ++) {
				af[aj] = ae.hx(aj);
			}
			return this.BuildOnConflictSql(this.BuildTableName(aa), this.BuildTableName(b), ad, af);
		}
		/// <summary>
		/// The UPDATE runs before the INSERT. Rows that already match are refreshed first, and only
		/// source rows without a match are then inserted. In the opposite order, the UPDATE would
		/// also rewrite the rows just inserted.
		/// </summary>
		private string BuildUpdateAndInsertSql(SqlTable b, SqlTable aa, ParseOptions ab) {
			ColumnInfo[] ac = this.GetColumns(aa.GetCatalog(), aa.GetSchema(), aa.GetName());
			string ae = this.BuildUpdateFromSql(ac, b, aa, ab);
			string ad = this.BuildInsertMissingSql(ac, b, aa, ab);
			return ae + ad;
		}
		/// <summary>
		/// A is the target ab and B the source aa. Every column, keys included, is set from B, and
		/// the WHERE clause ANDs equality over all key columns. With keys id and region, it ends
		/// WHERE A.id=B.id AND A.region=B.region, with the names quoted by QuoteIdentifier.
		/// </summary>
		private string BuildUpdateFromSql(ColumnInfo[] b, SqlTable aa, SqlTable ab, ParseOptions ac) {
			TextBuilder ad = new TextBuilder(); // Updater
			TextBuilder ae = new TextBuilder(); // Where clause
			ad.oS("UPDATE ").oS(this.BuildTableName(ab)).oS(" AS A");
			ad.oS(" SET ");
			for(int af = b.Length, ag = 0; ag < af; ag ++) {
				ColumnInfo ai = b[ag];
				string ah = ai.GetColumnName();
				if (ag != 0) {
					ad.oS(",");
				}
				ad.oS(this.QuoteIdentifier(ah)).oS("=").oS("B.").oS(this.QuoteIdentifier(ah));
				if (TableOperations.IsKeyColumn(ai, ac)) {
					if (ae.P() > 0) {
						ae.oS(" AND ");
					}
					ae.oS("A.").oS(this.QuoteIdentifier(ah)).oS("=");
					ae.oS("B.").oS(this.QuoteIdentifier(ah));
				}
			}
			ad.oS(" FROM ").oS(this.BuildTableName(aa)).oS(" AS B");
			ad.oS(" WHERE ").oS(ae.ToString()).oS(";");
			return ad.ToString();
		}
		/// <summary>
		/// Inserts source rows that have no target match, using a LEFT JOIN from source S to target
		/// D on every key column. A source row with no match gets nulls for all D columns, and the
		/// WHERE clause tests only the first key column for NULL. The joined select is wrapped as
		/// T, and the outer INSERT lists every column by name.
		/// </summary>
		private string BuildInsertMissingSql(ColumnInfo[] b, SqlTable aa, SqlTable ab, ParseOptions ac) {
			TextBuilder ad = new TextBuilder();
			TextBuilder ae = new TextBuilder();
			TextBuilder af = new TextBuilder();
			TextBuilder ag = new TextBuilder();
			TextBuilder ah = new TextBuilder();
			ad.oS("INSERT INTO ").oS(this.BuildTableName(ab));
			ad.oS(" (");
			ae.oS("SELECT ");
			af.oS("SELECT ");
			for(int ai = b.Length, aj = 0; aj < ai; aj ++) {
				ColumnInfo al = b[aj];
				string ak = al.GetColumnName();
				if (aj != 0) {
					ad.oS(",");
					ae.oS(",");
					af.oS(",");
				}
				ad.oS(this.QuoteIdentifier(ak));
				ae.oS("T." + this.QuoteIdentifier(ak));
				af.oS("S." + this.QuoteIdentifier(ak));
				if (TableOperations.IsKeyColumn(al, ac)) {
					if (ah.P() == 0) {
						ah.oS(" WHERE ").oS("D.").oS(this.QuoteIdentifier(ak)).oS(" IS NULL ");
					}
					if (ag.P() == 0) {
						ag.oS(" ON ");
						ag.oS("S.").oS(this.QuoteIdentifier(ak)).oS(" = ").oS("D.").oS(this.QuoteIdentifier(ak));
					} else {
						ag.oS(" AND ").oS("S.").oS(this.QuoteIdentifier(ak)).oS(" = ").oS("D.").oS(this.QuoteIdentifier(ak));
					}
				}
			}
			af.oS(" FROM ").oS(this.BuildTableName(aa)).oS(" AS S");
			af.oS(" LEFT JOIN ").oS(this.BuildTableName(ab)).oS(" AS D");
			af.oS(ag.ToString());
			af.oS(ah.ToString());
			ae.oS(" FROM (").oS(af.ToString()).oS(") AS T");
			ad.oS(") ").oS(ae.ToString());
			return ad.ToString();
		}
		/// <summary>
		/// b is the target, aa the source, ab all column names and ac the key positions within ab.
		/// On a key conflict, every column is set from excluded, the row proposed for insertion.
		/// For columns id and name with key id: INSERT INTO t SELECT id,name FROM s ON CONFLICT
		/// (id) DO UPDATE SET id=excluded.id,name=excluded.name, with names quoted.
		/// </summary>
		private string BuildOnConflictSql(string b, string aa, ItemList<string> ab, int[] ac) {
			TextBuilder ad = new TextBuilder();
			TextBuilder ae = new TextBuilder();
			TextBuilder af = new TextBuilder();
			for(int ag = 0; ag < ac.Length; ag ++) {
				if (ad.P() > 0) {
					ad.oS(",");
				}
				ad.oS(this.QuoteIdentifier(ab.hx(ac[ag])));
			}
			for(int ah = 0; ah < ab.CM(); ah ++) {
				string ai = ab.hx(ah);
				if (ae.P() > 0) {
					ae.oS(",");
					af.oS(",");
				}
				ae.oS(this.QuoteIdentifier(ai)).oS("=").oS("excluded.").oS(this.QuoteIdentifier(ai));
				af.oS(this.QuoteIdentifier(ai));
			}
			// The INSERT names no target columns, so the selected columns fill the target's
			// columns by position. PostgreSQL accepts the ON CONFLICT clause only when a unique
			// index or constraint covers exactly the listed key columns.
			return "INSERT INTO " + b + " SELECT " + af + " FROM " + aa + " " + 
			"ON CONFLICT (" + ad + ") DO UPDATE SET " + ae.ToString();
		}
		/// <summary>
		/// Rewrites INDEXOF calls, matched by StringUtil2.ch against the function name, into
		/// STRPOS(...) - 1, keeping the alias, parameters, alias flag and OVER clause. STRPOS
		/// counts from 1 and returns 0 when not found: INDEXOF('abc','b') becomes 2 - 1 = 1, and a
		/// missing substring gives 0 - 1 = -1. Two Visit overloads are needed because a column
		/// position must return a SqlColumn, so there the subtraction is wrapped in
		/// SqlOperationColumn. All other nodes go to the base visitor.
		/// </summary>
		private sealed class IndexOfRewriter : CatalogSchemaModifier {
			public IndexOfRewriter(RealDbDataAccessBase b, bool aa, bool ab) : base(b, aa, ab)
			{
			}
			protected override SqlExpression Visit(SqlExpression b) {
				if (b is SqlFormulaColumn) {
					SqlFormulaColumn formulaColumn = (SqlFormulaColumn) b;
					if (StringUtil2.ch(formulaColumn.GetColumnName(), "INDEXOF")) { // INDEXOF => STRPOS
						SqlFormulaColumn formulaColumn1 = new SqlFormulaColumn("STRPOS", formulaColumn.GetAlias(), formulaColumn.GetParameters(), formulaColumn.HasAlias(), formulaColumn.GetOverClause());
						return new SqlOperationExpression(SqlOperationType.MINUS, formulaColumn1, new SqlValueExpression(SqlValueType.NUMBER, "1")); // INDEXOF => STRPOS - 1
					}
				}
				return base.Visit(b);
			}
			protected override SqlColumn Visit(SqlColumn b) {
				if (b is SqlFormulaColumn) {
					SqlFormulaColumn formulaColumn = (SqlFormulaColumn) b;
					if (StringUtil2.ch(formulaColumn.GetColumnName(), "INDEXOF")) { // INDEXOF => STRPOS
						SqlFormulaColumn formulaColumn1 = new SqlFormulaColumn("STRPOS", formulaColumn.GetAlias(), formulaColumn.GetParameters(), formulaColumn.HasAlias(), formulaColumn.GetOverClause());
						return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, formulaColumn1, new SqlValueExpression(SqlValueType.NUMBER, "1"))); // INDEXOF => STRPOS - 1
					}
				}
				return base.Visit(b);
			}
		}
	}
}

/*
 * Adapts SQLite to the shared data-access base. It builds a "Data Source=" connection string from
 * a database path and reports one fixed catalog "CData" with a single schema named after the
 * provider. It reads tables, views and columns from the "Tables", "Views" and "Columns" GetSchema
 * collections. For bulk loads it creates empty copies of tables and builds parameterized REPLACE
 * INTO commands whose parameters line up with a DataTable that AddRow fills. ConvertValue,
 * MapDbType and ReadValue adjust values passing to and from the driver, and GetMetaInfos describes
 * result columns from the reader's schema table. The nested ClauseRewriter turns INDEXOF calls
 * into INSTR minus one and may add NOCASE collation to column definitions.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using EvdeFen.Sql;
using MelmeTro;
using StatementType = EvdeFen.Sql.StatementType;

namespace OAuthClient {
	internal class SqliteDataAccess : DataAccessBase {
		/* Identifier delimiter */
		private string delimiter;

		public SqliteDataAccess(IDataConnection connection) : base(connection) {
		}

		/// <summary>
		/// The settings object is built once and kept in d, and every later call returns that same
		/// object, so a change one caller makes to it is seen by all later callers.
		/// </summary>
		public override ConnectionSettings7 GetDefaultSettings() {
			if (d == null) {
				d = new ConnectionSettings7();
				d.W = false;
				d.X = new string[] { "data source" };
				d.P = true;
				d.app = true;
			}
			return d;
		}

		/// <summary>
		///  * Get Catalog infos implement <br />
		///  *<br />
		///  * @return catalog array that has only one catalog(CData)<br />
		///  
		/// </summary>
		public override CatalogInfo[] GetCatalogs() {
			Us();
			Y("Invoking getCatalogs()", amf);
			Y("Single Catalog:" + "CData", amf);

			// The catalog list is fixed and never read from the database, matching GetCatalogName,
			// which reports "CData" for every metadata row.
			return new CatalogInfo[] { new CatalogInfo("CData", null) };
		}

		public override SqlTable CreateEmptyCopy(SqlTable source, SqlTable target, bool dropExisting, CastContext context) {
			// Catalog, schema and name of target each pass through hy before the table is built,
			// and this rebuilt table, not target, is the one created and returned.
			SqlTable tableForCreate = SqlTable.CreateBuilder(hy(target.GetCatalog()), hy(target.GetSchema()), hy(target.GetName())).Build();

			String newTableName = JO(tableForCreate);
			String sourceTableName = JO(source);

			// With IF EXISTS the drop succeeds whether or not the table is there, so the CREATE
			// below meets no name clash.
			if (dropExisting) {
				// drop table if it already exists
				String dropQuery = String.Format("DROP TABLE IF EXISTS {0};\n", newTableName);
				i(new SQLQuery(new SqlParser(dropQuery, null, StatementType.DROP), 1), null, 0);
			}

			// The condition 1=0 matches no row, so the new table takes the source's column list
			// but holds no data.
			String query = String.Format("CREATE TABLE {0} AS SELECT * FROM {1} WHERE 1=0;", newTableName, sourceTableName);
			i(new SQLQuery(new SqlParser(query, null, StatementType.CREATE), 1), null, 0);

			return tableForCreate;
		}

		public override DbCommand CreateReplaceCommand(SqlTable table, ColumnInfo[] columns, int[] mapping, out DataTable values) {
			RebuildOptions rbOption = ano;

			StringBuilder tgtColNms = new StringBuilder();
			StringBuilder tgtColVls = new StringBuilder();

			for (int i = 0; i < mapping.Length; i++) {
				if (mapping[i] != -1) {
					ColumnInfo c = columns[mapping[i]];
					if (tgtColNms.Length > 0) {
						tgtColNms.Append(",");
						tgtColVls.Append(",");
					}

					tgtColNms.Append(rbOption.QuoteIdentifierWithDot(c.GetColumnName()));
					tgtColVls.Append(new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(rbOption));
				}
			}

			String tableName = JO(table);
			// In SQLite, REPLACE INTO is INSERT OR REPLACE, so a row that clashes on a unique key
			// is removed and the new row inserted in its place.
			string blkInsert = $"REPLACE INTO {tableName} ({tgtColNms}) VALUES ({tgtColVls})";

			RebuildOptions option = UQ();

			DbCommand ret = j().CreateCommand();
			ret.CommandText = blkInsert;
			// No output values or returned rows are written back to the source DataRow after the
			// command runs.
			ret.UpdatedRowSource = UpdateRowSource.None;

			values = new DataTable();
			// This loop runs over mapping.Length, like the loop above. The parameter names must
			// match the placeholder names built in the loop above.
			for (int i = 0; i < mapping.Length; i++) {
				if (mapping[i] != -1) {
					ColumnInfo c = columns[mapping[i]];
					var p = ret.CreateParameter();
					p.SourceColumn = c.GetColumnName();
					// The integer type code is cast straight to DbType, so GetDataType must return
					// a code in DbType's own numbering.
					p.DbType = (DbType)c.GetDataType();
					p.ParameterName = new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(option);
					ret.Parameters.Add(p);
					// The DataTable gets one object-typed column per parameter, in parameter order
					// and named like SourceColumn, so each parameter reads its value from the
					// DataTable column of the same name.
					values.Columns.Add(new DataColumn(c.GetColumnName(), typeof(System.Object)));
				}
			}

			return ret;
		}

		public override void AddRow(DataTable table, object[] row) {
			// The row array must follow the column order set up in CreateReplaceCommand, and
			// DataRowCollection.Add throws if the array holds more items than the table has
			// columns.
			table.Rows.Add(row);
		}

		public override SchemaInfo[] GetSchemas(String catalog) {
			Us();
			Y(String.Format("Invoking getSchemas({0})", catalog), amf);
			// A null catalog matches, and any other value that StringUtil2.kC does not match with
			// "CData" yields an empty array instead of an error.
			if (catalog != null && !StringUtil2.kC(catalog, "CData")) {
				return new SchemaInfo[] { };
			}

			Y(String.Format("Single Schema. Catalog:{0}, Schema:{1}", "CData", GetProviderName()), amf);
			// The schema name is GetProviderName(), "SQLite", the same value GetSchemaName gives
			// each metadata row, so lookups by schema line up.
			return new SchemaInfo[] { new SchemaInfo("CData", GetProviderName(), null) };
		}

		/// <summary>
		///  * Returns table or view infos of specified catalog. <br />
		///  *<br />
		///  * @param catalog search condition of catalog object<br />
		///  * @param schema search condition of schema object<br />
		///  * @param tables true for tables, false for views<br />
		///  * @return table infos of specified catalog<br />
		///  
		/// </summary>
		protected internal override TableInfo[] GetTables(String catalog, String schema, bool tables) {
			Us();
			Y(String.Format("Invoking getTables({0}, {1})", catalog, schema), amf);
			// The restriction array holds one null entry, and the catalog and schema filters are
			// applied afterwards by B on the rows read.
			RecordReader reader = new RecordReader(anr.GetSchema(tables ? "Tables" : /* views, not tables */ "Views", new string[1]));
			return B(reader, catalog, schema, tables);
		}

		/// <summary>
		///  * Returns Column infos of specified catalog. <br />
		///  *<br />
		///  * @param catalog search condition of catalog object<br />
		///  * @param schema search condition of schema object<br />
		///  * @param table search condition of table object<br />
		///  * @param column search condition of column object<br />
		///  * @return column infos of specified catalog<br />
		///  
		/// </summary>
		public override ColumnInfo[] GetColumns(String catalog, String schema, String table, String column) {
			Us();
			Y(String.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), T);
			// Only the table name, formatted through JO, is sent as the restriction, while catalog
			// and schema go to ReadColumns and the column filter is not used here.
			RecordReader reader = new RecordReader(anr.GetSchema("Columns", new string[] { JO(SqlTable.CreateBuilder(table).Build()) }));
			return ReadColumns(reader, new ItemList<string>(), catalog, schema, table);
		}

		public override PrimaryKeyInfo[] GetPrimaryKeys(String catalog, String schema, String table) {
			Us();
			Y(String.Format("Invoking GetPrimaryKeys({0}, {1}, {2})", catalog, schema, table), amf);

			return this.hm(table);
		}

		public override ForeignKeyInfo[] GetForeignKeys(String catalog, String schema, String table, int keySeq) {
			Us();
			Y(String.Format("Invoking GetForeignKeys({0}, {1}, {2})", catalog, schema, table), amf);
			return F(table, keySeq);
		}

		public override SpInfo[] GetProcedures(String catalog, String schema, String procedure) {
			Us();
			Y(String.Format("Invoking getProcedures({0}, {1})", catalog, schema), amf);
			return new SpInfo[] { };
		}

		public override SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procedure) {
			Us();
			Y(String.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), amf);
			return new SpParameterInfo[] { };
		}

		public override ReplicationResult PrepareResultSet(IResultSet results, SqlTable table, CastContext context) {
			// Flags are cleared on the object returned by context.k(), and that object, not
			// context, is passed to the base.
			CastContext options = context.k();
			// When Y(1) holds, bits 32 and 16 of w are each cleared and logged, so w = 49 becomes
			// 1 and the base never alters column types or sizes.
			if (options.Y(1)) {
				if (options.x(32)) {
					options.w &= ~32;
					a(T, LogCategory.Unspecified, "The column data type alteration is disabled.", Array.Empty<object>());
				}

				if (options.x(16)) {
					options.w &= ~16;
					a(T, LogCategory.Unspecified, "The column size alteration is disabled.", Array.Empty<object>());
				}
			}
			return base.PrepareResultSet(results, table, options);
		}

		protected internal override void ApplyPragmas(bool reset) {
			base.ApplyPragmas(reset);

			// With journal_mode OFF SQLite keeps no rollback journal, and with synchronous OFF it
			// goes on without waiting for writes to reach disk.
			i(new SQLQuery(new SqlParser("PRAGMA journal_mode = OFF;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
			i(new SQLQuery(new SqlParser("PRAGMA synchronous = OFF;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
			i(new SQLQuery(new SqlParser("PRAGMA auto_vacuum = 1;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
			i(new SQLQuery(new SqlParser("PRAGMA count_changes = 0;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
		}

		public override string GetProviderName() {
			return "SQLite";
		}

		protected internal override ConnectionTarget CreateConnection(string providerName, string connectionString, VariableDictionary<string, string> properties) {
			// Whatever ConnectionTarget.B returns for the managed SQLite connection type name is
			// returned, null included, and the provider and connection string arguments are not
			// consulted.
			ConnectionTarget ty = ConnectionTarget.B("Community.CsharpSqlite.SQLiteClient.SqliteConnection");
			if (ty != null) {
				return ty;
			}

			return null;
		}

		/// <summary>
		///  * Returns the SQLite specific query rewriter<br />
		///  
		/// </summary>
		protected internal override QueryVisitor CreateRewriter() {
			// The rewriter is created with both base options false.
			return new ClauseRewriter(this, false, false);
		}

		/// <summary>
		///  * Returns the catalog name for the current record<br />
		///  *<br />
		///  * @param reader metadata record<br />
		///  * @return catalog name<br />
		///  
		/// </summary>
		protected internal override String GetCatalogName(RecordReader reader) {
			return "CData";
		}

		/// <summary>
		///  * Returns the schema name for the current record<br />
		///  *<br />
		///  * @param reader metadata record<br />
		///  * @return schema name<br />
		///  
		/// </summary>
		protected internal override String GetSchemaName(RecordReader reader) {
			return GetProviderName();
		}

		protected internal override string BuildConnectionString(VariableDictionary<string, string> properties) {
			// "database" wins over "datasource" whenever it is non-null, so database "" with
			// datasource "a.db" does not fall back and is rejected below.
			string iFile = properties.N("database");
			if (iFile == null) {
				iFile = properties.N("datasource");
			}

			if ((iFile == null) || (iFile.Length <= 0)) {
				throw new MIRORELException(GetProviderName(), "You must provide a value for the database to connect to.");
			}

			PathSeparatorHolder dbFile = new PathSeparatorHolder(iFile);

			// A path for which dbFile.r() returns false is rejected with a not-found error before
			// any connection string is built.
			if (!dbFile.r()) {
				throw new MIRORELException(GetProviderName(), "The specified database could not be found: " + iFile + ".");
			}

			// The path is appended as given, so "c:\data\a.db" becomes "Data Source=c:\data\a.db".
			string connectionString = new StringBuilder().Append("Data Source=").Append(iFile).ToString();

			return connectionString;
		}


		/// <summary>
		/// Reads one ColumnInfo per record until reader.E() returns false, taking "name", "cid",
		/// "notnull" and "pk" from each record. A null reader gives an empty array, and the success
		/// message is still logged.
		/// </summary>
		protected internal ColumnInfo[] ReadColumns(RecordReader reader, ItemList<string> names, String catalog, String schema, String table) {
			ItemList<ColumnInfo> list = new ItemList<ColumnInfo>();
			if (reader != null) {
				while (reader.E()) {
					String catalogName = GetCatalogName(reader);
					String schemaName = GetSchemaName(reader);

					String columnName = reader.q("name");

					// Every column is reported with type code 16 and size 4000 whatever its
					// declared type, and the metadata records the name hj gives for 16.
					int dataType = 16;
					int colSize = 4000;

					ItemList<string> metadata = new ItemList<string>();
					metadata.Add("SystemDataType");
					metadata.Add(hj(dataType));

					ColumnInfo ci = new ColumnInfo(reader.W("cid"), catalogName, schemaName, table, columnName, dataType, 0, colSize, 0, 0, false, true, false, reader.B("notnull"), false, reader.B("pk"), false, null, null, metadata);
					if (ci != null) {
						Y(string.Format("GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", ci.GetColumnName(), ci.GetDataTypeName(), ci.GetDataType()), amf);
						list.Add(ci);
					}
				}

				reader.D();
			}

			Y("Success getColumns. columnCount:" + list.yC(), amf);
			return list.l(typeof(ColumnInfo));
		}

		protected internal override DbType MapDbType(DbType type) {
			// SQLite driver doesn't allow Boolean parameters.
			if (type == DbType.Boolean) {
				return DbType.Int32;
			}
			return type;
		}

		public override object ConvertValue(object value, int type, int scale) {
			if (value == null) {
				return null;
			}

			if (value is DateParser) {
				// Dates go through Iq with false for type codes 5 and 17, and with amp for every
				// other type.
				if ((type == 5) || (type == 17)) {
					return Iq((DateParser) value, false);
				}
				return Iq((DateParser) value, amp);
			}

			// Non-date values are checked in order: type 17 turns any value into its string, so
			// true becomes "True", and type 3 turns true into 1 and false into 0.
			if (type == 17) {
				return value.ToString();
			}

			if ((type == 3) && (value is bool)) {
				return (bool)value ? 1 : 0;
			}

			return value;
		}

		protected internal override object ReadValue(IDataReader reader, int index, int type) {
			// Only non-null values of type 6 go through a with amp, and nulls and all other types
			// use the base reader.
			if (type == 6 && !reader.IsDBNull(index)) {
				return a(reader, index, amp);
			}
			return base.ReadValue(reader, index, type);
		}

		protected internal override string BuildMaxQuery(string column, string catalog, string schema, string table) {
			// The column is inserted as given both as the aggregate and as its alias, so column id
			// on table t gives "SELECT MAX(id) AS id FROM " followed by JO's form of t.
			return String.Format("SELECT MAX({0}) AS {1} FROM {2}", column, column, JO(SqlTable.CreateBuilder(catalog, schema, table).Build()));
		}

		protected internal override ReplicationBase CreateLogger() {
			string verbosity = amo.GetConnectionProperty("Verbosity");

			// An empty or missing Verbosity keeps ame, and a value is parsed by kW with ame as its
			// default.
			int dVerbosity = ame;
			if (!StringUtil2.Tk(verbosity)) {
				try {
					// If the Verbosity value cannot be parsed, the MIRORELException is ignored and the
					// default ame is kept.
					dVerbosity = StringUtil2.kW(verbosity, dVerbosity);
				} catch (MIRORELException) {
				}
			}

			// The replicator gets the connection's logger, the chosen verbosity and 2, and is set
			// to stop at the first error.
			TableReplicator ret = new TableReplicator(this, amo.GetLogger(), dVerbosity, 2);
			ret.SetContinueOnError(false);
			return ret;
		}

		protected internal override String GetIdentifierPrefix(String name) {
			// The prefix is worked out on the first call and cached, so later changes to what
			// anp.nym() returns are not seen.
			if (delimiter == null) {
				String tmpNameChar = anp.nym();
				if (!StringUtil2.Tk(tmpNameChar)) {
					// Only the first character is kept, so a nym value of "[]" makes "col" into
					// "[col". An empty value gives an empty prefix and leaves names unchanged.
					delimiter = tmpNameChar.Substring(0, 1);
				} else {
					delimiter = "";
				}
			}
			return delimiter + name;
		}

		/// <summary>
		/// Builds one MetaInfo per reader field, reading row i of the schema table and, when the
		/// statement lists a column at the same position, that column's names and table.
		/// </summary>
		protected internal override ItemList<MetaInfo> GetMetaInfos(IDataReader reader, SqlStatement statement) {
			var dt = reader.GetSchemaTable();

			int columnCount = reader.FieldCount;
			ItemList<MetaInfo> ret = new ItemList<MetaInfo>();

			// same column count as query:
			SqlCollection<SqlColumn> cols = null;
			if (statement != null) {
				cols = statement.GetColumns();
			}

			for (int i = 0; i < columnCount; i++) {
				int ci = i;
				SqlColumn col = null;

				// A statement listing fewer columns than the reader returns leaves col null for
				// the extra positions, and those keep the reader's own names.
				if ((cols != null) && (cols.Count > i)) {
					col = cols.Get(i);
				}

				var row = dt.Rows[ci];

				System.Type type = (System.Type)row["DataType"];

				/* catalog, schema */
				String catalog = row["BaseCatalogName"] as String;
				String schema = row["BaseSchemaName"] as String;
				String tableName = null;
				String tableAlias = null;

				String columnName = (row["ColumnName"] as String);
				String columnAlias = columnName;

				// Wildcard columns keep the reader's names, because the statement holds no
				// per-column name or alias for them.
				if (col != null && !(col is SqlWildcardColumn)) {
					columnAlias = col.GetAlias();
					columnName = col.GetColumnName();

					SqlTable table = II(statement, i);
					if (table != null) {
						tableName = table.GetName();
						tableAlias = table.GetAlias();
					}
				}

				// Without a table from the statement, the schema row's TableName is used, and the
				// alias defaults to the table name.
				if (tableName == null) {
					tableName = row["TableName"] as String;
				}
				if (tableAlias == null) {
					tableAlias = tableName;
				}

				bool primaryKey = false;
				// Optional schema-table columns are checked with IndexOf before they are read, so
				// a missing column falls back to a default instead of throwing.
				if (dt.Columns.IndexOf("IsKey") > -1) {
					primaryKey = M(row["IsKey"], false);
				}

				int dataType = Jf(type);
				String dataName = TimeConstants.nbR(dataType);

				// When the reader can report declared type names, the type from hA on that name
				// replaces the one Jf derived from the CLR type.
				if (reader is IDataTypeNameReader) {
					string typeName = ((IDataTypeNameReader)reader).GetDataTypeName(ci);

					// if format is varchar(10), remove ending part:
					if (typeName.IndexOf("(") >= 0) {
						typeName = typeName.Substring(0, typeName.IndexOf("("));
					}

					dataType = hA(typeName);
					dataName = TimeConstants.nbR(dataType);
				}

				/* custom column-detail, data-type stored */
				ItemList<string> metadata = new ItemList<string>();
				metadata.Add("SystemDataType");
				metadata.Add(dataName);

				// Defaults when a column is absent: ordinal i, size, precision and scale 0, not
				// read-only, not auto-increment, and nullable exactly when the column is not a
				// key.
				MetaInfo mi = new MetaInfo(dt.Columns.IndexOf("Ordinal") > -1 ? V(row["Ordinal"], i) : i, catalog, schema, tableName, tableAlias, columnName, columnAlias, dataType, 0, dt.Columns.IndexOf("ColumnSize") > -1 ? V(row["ColumnSize"], 0) : 0, dt.Columns.IndexOf("NumericPrecision") > -1 ? V(row["NumericPrecision"], 0) : 0, dt.Columns.IndexOf("NumericScale") > -1 ? V(row["NumericScale"], 0) : 0, false, false, false, dt.Columns.IndexOf("IsNullable") > -1 ? M(row["IsNullable"], !primaryKey) : !primaryKey, dt.Columns.IndexOf("IsReadOnly") > -1 ? M(row["IsReadOnly"], false) : false, primaryKey, dt.Columns.IndexOf("IsAutoIncrement") > -1 ? M(row["IsAutoIncrement"], false) : false, null, null, metadata);
				ret.Add(mi);
			}

			return ret;
		}

		protected internal override DbDataAdapter GetDataAdapter() {
			return SqliteConnectionFactory.E.CreateDataAdapter();
		}

		public static bool IsSqliteConnection(string connectionString) {
			// A non-empty string matches when StringUtil2.ky finds either "sqlite" or the full
			// managed connection type name in it.
			return (!StringUtil2.Tk(connectionString) && (StringUtil2.ky(connectionString, "sqlite") || StringUtil2.ky(connectionString, "Community.CsharpSqlite.SQLiteClient.SqliteConnection")));
		}


		/// <summary>
		///  * Extends the standard query rewriting behavior for SQLite.<br />
		///  
		/// </summary>
		public sealed class ClauseRewriter : QueryVisitor {
			/// <summary>
			///  * Parameterized constructor<br />
			///  
			/// </summary>
			public ClauseRewriter(DataAccessBase access, bool option1, bool option2) : base(access, option1, option2) {
			}

			/// <summary>
			/// INDEXOF becomes INSTR(...) - 1, keeping alias, parameters and OVER clause. INSTR
			/// counts from 1 and gives 0 on no match, so a match at the first character yields 0
			/// and no match yields -1.
			/// </summary>
			protected override SqlExpression Visit(SqlExpression expression) {
				if (expression is SqlFormulaColumn) {
					SqlFormulaColumn formula = (SqlFormulaColumn) expression;
					if (StringUtil2.kC(formula.GetColumnName(), "INDEXOF")) {
						SqlFormulaColumn inst = new SqlFormulaColumn("INSTR", formula.GetAlias(), formula.GetParameters(), formula.HasAlias(), formula.GetOverClause());
						return new SqlOperationExpression(SqlOperationType.MINUS, inst, new SqlValueExpression(SqlValueType.NUMBER, "1"));
					}
				}
				return base.Visit(expression);
			}

			/// <summary>
			/// The same INDEXOF rewrite applies to select-list columns, where the result is wrapped
			/// in SqlOperationColumn because a column is required here.
			/// </summary>
			protected override SqlColumn Visit(SqlColumn column) {
				if (column is SqlFormulaColumn) {
					SqlFormulaColumn formula = (SqlFormulaColumn) column;
					if (StringUtil2.kC(formula.GetColumnName(), "INDEXOF")) {
						SqlFormulaColumn inst = new SqlFormulaColumn("INSTR", formula.GetAlias(), formula.GetParameters(), formula.HasAlias(), formula.GetOverClause());
						return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, inst, new SqlValueExpression(SqlValueType.NUMBER, "1")));
					}
				}
				return base.Visit(column);
			}

			protected override SqlColumnDefinition Visit(SqlColumnDefinition definition) {
				SqlColumnDefinition column = base.Visit(definition);

				// When V.ams is false, the base-visited column definition is cloned and given
				// NOCASE collation.
				if (!V.ams) {
					column = (SqlColumnDefinition)column.Clone();
					column.COLLATE = "NOCASE";
				}
				return column;
			}
		}
	}


}

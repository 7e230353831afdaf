using EvdeFen.Sql;
using System;
using System.Data;
using System.Data.Common;
namespace DataAccess

{
	// sqlite
	internal class SqliteProvider : RealDbDataAccess
	{
		/// <summary>
		/// Null means the prefix has not been computed yet. An empty string means the dialect
		/// reported no parameter markers.
		/// </summary>
		private string parameterPrefix = null;

		public SqliteProvider(EvdeFen.Sql.IDataConnection aa) : base(aa)
		{
		}
		/// <summary>
		/// Builds the capabilities object on the first call and returns that same instance on later
		/// calls. Batching is off, while upsert and replace are both on.
		/// </summary>
		public override ProviderCapabilities GetCache()
		{
			if (capabilities == null)
			{
				capabilities = new ProviderCapabilities();
				capabilities.SupportsBatch = false;
				capabilities.FilePathProperties = new string[] { "data source" };
				capabilities.SupportsUpsert = true;
				capabilities.SupportsReplace = true;
			}
			return capabilities;
		}

		#region GetCatalogs

		/// <summary>
		/// Returns the single fixed catalog without querying the database. GetCatalogName2 and
		/// GetSchemas use the same name.
		/// </summary>
		public override CatalogInfo[] GetCatalogs()
		{
			EnsureConnected();

			Log("Invoking getCatalogs()", infoLogLevel);
			Log("Single Catalog:EvdeFen", infoLogLevel);

			return new CatalogInfo[] {new CatalogInfo("EvdeFen", null)};
		}

		#endregion

		#region INSERT

		public override DbCommand PrepareUpsertCommand(SqlTable aa, ColumnInfo[] ab, int[] ac, out DataTable ad)
		{
			RebuildOptions ae = rebuildOptions;
			TextBuffer af = new TextBuffer();
			TextBuffer ag = new TextBuffer();

			for (int al = 0; al < ac.Length; ++al)
			{
				if (ac[al] != -1)
				{
					ColumnInfo am = ab[ac[al]];

					// The comma depends on whether af already holds text, not on the loop index.
					// This keeps skipped leading positions from producing a leading comma.
					if (af.GetLength() > 0)
					{
						af.Append(",");
						ag.Append(",");
					}

					af.Append(ae.QuoteIdentifierWithDot(am.GetColumnName()));
					ag.Append((new SqlValueExpression("@p" + (al + 1))).GetValueAsNamedParameter(ae));
				}
			}

			string ah = GetQuotedTableName(aa);

			// SQLite's REPLACE deletes any row that conflicts on a unique key and then inserts the
			// new row, so this one statement covers both insert and update.
			string ai = "REPLACE INTO " + ah + " (" + af.ToString() + ") VALUES (" + ag.ToString() + ")";

			// The parameter names are formatted with these fresh options, while the SQL text used
			// rebuildOptions. Both must produce the same names or the parameters will not bind.
			RebuildOptions aj = CreateRebuildOptions();
			DbCommand ak = GetDbConnection().CreateCommand();

			ak.CommandText = ai;
			// Values are pushed to the database only; nothing is written back to the source row.
			ak.UpdatedRowSource = UpdateRowSource.None;

			// The table gets one object-typed column per kept position, in parameter order.
			// SourceColumn links each parameter to its column by name.
			ad = new DataTable();

			// This loop reads ac[an] for every position in ac. It must visit the same non-skipped
			// positions as the loop above, in the same order.
			for (int an = 0; an < ac.Length; ++an)
			{
				if (ac[an] != -1)
				{
					ColumnInfo ao = ab[ac[an]];
					DbParameter ap = ak.CreateParameter();
					ap.SourceColumn = ao.GetColumnName();
					// The column's type code is cast directly to a DbType value.
					ap.DbType = (System.Data.DbType) ao.GetDataType();
					ap.ParameterName = (new SqlValueExpression("@p" + (an + 1))).GetValueAsNamedParameter(aj);
					ak.Parameters.Add(ap);

					ad.Columns.Add(new DataColumn(ao.GetColumnName(), typeof (object)));
				}
			}
			return ak;
		}
		/// <summary>
		/// Only appends the row and does not execute anything. The values must follow the column
		/// order of the table that PrepareUpsertCommand returned.
		/// </summary>
		public override void SetUpsertParameters(DataTable aa, object[] ab)
		{
			aa.Rows.Add(ab);
		}

		#endregion

		#region GetSchemas

		public override SchemaInfo[] GetSchemas(string aa)
		{
			EnsureConnected();

			Log(StringUtil.Format("Invoking getSchemas({0})", new string[]{aa}), infoLogLevel);


			// A null catalog, or "EvdeFen" in any letter case, returns the single schema, which is
			// named after ProviderName. Any other catalog returns an empty array.
			if (aa != null && !StringUtil.EqualsIgnoreCase(aa, "EvdeFen"))
			{
				return new SchemaInfo[0];
			}

			Log(StringUtil.Format("Single Schema. Catalog:{0}, Schema:{1}", new string[]{"EvdeFen", ProviderName()}), infoLogLevel);

			return new SchemaInfo[] {new SchemaInfo("EvdeFen", ProviderName(), null)};
		}

		#endregion

		#region GetTables

		protected internal override TableInfo[] GetTableInfos(string aa, string ab, bool ac)
		{
			EnsureConnected();
			Log(StringUtil.Format("Invoking getTables({0}, {1})", new string[]{aa, ab}), infoLogLevel);

			// ac selects the "Tables" collection when true and "Views" when false. The restriction
			// array holds one null entry, so filtering by catalog and schema is left to
			// ReadTables.
			TableReader ae = new TableReader(dbConnection.GetSchema(ac ? "Tables" : "Views", new string[1] ));
			return ReadTables(ae, aa, ab, ac);
		}

		#endregion

		#region GetColumns

		public override ColumnInfo[] GetColumns(string aa, string ab, string ac, string ad)
		{
			EnsureConnected();
			Log(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", new string[]{aa, ab, ac}), columnLogLevel);
			// The "Columns" collection is restricted to the quoted table name. Its rows supply the
			// name, cid, notnull and pk fields that ReadColumnInfos reads.
			TableReader af = new TableReader(dbConnection.GetSchema("Columns", new string[]{(GetQuotedTableName(new SqlTable(ac)))}));

			return ReadColumnInfos(af, new ItemList2<string>(), aa, ab, ac);
		}

		#endregion

		#region GetPrimaryKeys

		public override PrimaryKeyInfo[] GetPrimaryKeys(string aa, string ab, string ac)
		{
			EnsureConnected();
			Log(StringUtil.Format("Invoking GetPrimaryKeys({0}, {1}, {2})", new string[]{aa, ab, ac}), infoLogLevel);
			// The catalog and schema arguments are only logged; the lookup uses the table name
			// alone.
			return ReadSqlitePrimaryKeys(ac);
		}

		#endregion

		#region GetForeinKeys

		public override ForeignKeyInfo[] GetForeignKeys(string aa, string ab, string ac, int ad)
		{
			EnsureConnected();
			Log(StringUtil.Format("Invoking GetForeignKeys({0}, {1}, {2})", new string[]{aa, ab, ac}), infoLogLevel);
			return ReadSqliteForeignKeys(ac, ad);
		}

		#endregion

		#region GetProcedures

		public override SpInfo[] GetProcedures(string aa, string ab, string ac)
		{
			EnsureConnected();
			Log(StringUtil.Format("Invoking getProcedures({0}, {1})", new string[]{aa, ab}), infoLogLevel);
			// No stored procedures are ever reported.
			return new SpInfo[0];
		}

		#endregion

		#region GetProcedureParameters

		public override SpParameterInfo[] GetProcedureParameters(string aa, string ab, string ac)
		{
			EnsureConnected();
			Log(StringUtil.Format("Invoking getProcedureParameters({0}, {1}, {2})", new string[]{aa, ab, ac}), infoLogLevel);
			return new SpParameterInfo[0];
		}

		#endregion

		#region MapRow

		public override ColumnDataResult MapRow(IResultSet aa, SqlTable ab, ConnectionSettings ac)
		{
			// Works on a copy so that the caller's settings are not changed. When option 1 is
			// enabled, flags 32 and 16 are cleared before the base mapping runs.
			ConnectionSettings ad = ac.Copy();

			if (ad.IsEnabled(1))
			{
				if (ad.HasFlag(32))
				{
					ad.Flags &= ~32;
					LogMessage(columnLogLevel, LogEntry2.Blank, "The column data type alteration is disabled.", new object[0]);
				}
				if (ad.HasFlag(16))
				{
					ad.Flags &= ~16;
					LogMessage(columnLogLevel, LogEntry2.Blank, "The column size alteration is disabled.", new object[0]);
				}
			}

			return base.MapRow(aa, ab, ad);
		}

		#endregion

		protected internal override void OpenConnection(bool aa)
		{
            base.OpenConnection(aa);
			Execute(new SQLQuery(new SqlParser("PRAGMA journal_mode = OFF;"), 1), new QueryParameterCollection(), 0);
			Execute(new SQLQuery(new SqlParser("PRAGMA synchronous = OFF;"), 1), new QueryParameterCollection(), 0);
			Execute(new SQLQuery(new SqlParser("PRAGMA auto_vacuum = 1;"), 1), new QueryParameterCollection(), 0);
			Execute(new SQLQuery(new SqlParser("PRAGMA count_changes = 0;"), 1), new QueryParameterCollection(), 0);
		}

		public override string ProviderName()
		{
			return "SQLite";
		}

		protected internal override AssemblyLoader CreateDialect(string aa, string ab, KeyValueMap<string, string> ac)
		{
			// The arguments are ignored; the connection type is always loaded by its type name.
			return AssemblyLoader.Load("Community.CsharpSqlite.SQLiteClient.SqliteConnection");
		}

		#region visitor

		protected internal override NameAndTypeNormalizer CreateSqlModifier()
		{
			return new SqliteProvider.SqliteExpressionVisitor(this, false, false);
		}

		/// <summary>
		/// Rewrites INDEXOF calls into INSTR(...) - 1 and adds NOCASE collation to column
		/// definitions. INSTR is 1-based and returns 0 when nothing is found, so the subtraction
		/// gives a 0-based result: a match at INSTR 2 yields 1, and no match yields -1.
		/// </summary>
		public sealed class SqliteExpressionVisitor : NameAndTypeNormalizer
		{
			public SqliteExpressionVisitor(RealDbDataAccess aa, bool ab, bool ac) : base(aa, ab, ac)
			{
			}
			protected override SqlExpression Visit(SqlExpression aa)
			{
				if (aa is SqlFormulaColumn)
				{
					SqlFormulaColumn spt = (SqlFormulaColumn)(Object)aa;
					if (StringUtil.EqualsIgnoreCase(spt.GetColumnName(), "INDEXOF"))
					{
						SqlFormulaColumn contentsOfVar = new SqlFormulaColumn("INSTR", spt.GetAlias(), spt.GetParameters(), spt.HasAlias(), spt.GetOverClause());
						return new SqlOperationExpression(SqlOperationType.MINUS, contentsOfVar, new SqlValueExpression(SqlValueType.NUMBER, "1"));
					}
				}
				return base.Visit(aa);
			}

			protected override SqlColumn Visit(SqlColumn aa)
			{
				if (aa is SqlFormulaColumn)
				{
					SqlFormulaColumn spt = (SqlFormulaColumn)(Object)aa;
					if (StringUtil.EqualsIgnoreCase(spt.GetColumnName(), "INDEXOF"))
					{
						// Same rewrite as the expression form above, wrapped in SqlOperationColumn
						// so it fits where a column is expected. The original alias, parameters
						// and OVER clause are carried onto the INSTR call.
						SqlFormulaColumn contentsOfVar = new SqlFormulaColumn("INSTR", spt.GetAlias(), spt.GetParameters(), spt.HasAlias(), spt.GetOverClause());
						return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, contentsOfVar, new SqlValueExpression(SqlValueType.NUMBER, "1")));
					}
				}
				return base.Visit(aa);
			}

			protected override SqlColumnDefinition Visit(SqlColumnDefinition aa)
			{
				SqlColumnDefinition sqlColumnDef = base.Visit(aa);
				// Clones the result before setting COLLATE so the definition returned by the base
				// is not modified.
				if (!typeMapper.storeValueAsCaseSensitive)
				{
					sqlColumnDef = (SqlColumnDefinition) sqlColumnDef.Clone();
					sqlColumnDef.COLLATE = "NOCASE";
				}

				return sqlColumnDef;
			}
		}
		#endregion

		protected internal override string GetCatalogName2(TableReader aa)
		{
			return "EvdeFen";
		}
		protected internal override string GetSchemaName2(TableReader aa)
		{
		    return ProviderName();
		}
	    protected internal override string BuildConnectionString(KeyValueMap<string, string> aa)
		{
			// "database" takes precedence, with "datasource" as the fallback. A missing or empty
			// value throws, and so does a path that does not exist. For example, database=data.db
			// yields "Data Source=data.db".
			string ab = aa.Get("database");

			if (ab == null)
			{
				ab = aa.Get("datasource");
			}

			if ((!(ab != null)) || (ab.Length <= 0))
			{
				throw new ProviderException("SQLite", "You must provide a value for the database to connect to.");
			}

			ContentInspector kmx = new ContentInspector(ab);

			if (!kmx.Exists())
			{
				throw new ProviderException("SQLite", "The specified database could not be found: " + ab + ".");
			}

			TextBuffer kyr = new TextBuffer();

			kyr.Append("Data Source=").Append(ab);

			return kyr.ToString();
		}
		/// <summary>
		/// Every column gets type code 16 and size 4000, whatever its declared type. The ordinal
		/// comes from cid, and the notnull and pk fields are passed through. A null reader yields
		/// an empty array; otherwise the reader is closed after the last row.
		/// </summary>
		protected internal ColumnInfo[] ReadColumnInfos(TableReader aa, ItemList2<string> ab, string ac, string ad, string ae)
		{
			ItemList2<ColumnInfo> af = new ItemList2<ColumnInfo>();

			if (aa != null)
			{
				while (aa.Advance())
				{
					string ag = GetCatalogName2(aa);
					string ah = this.GetSchemaName2(aa);
					string ai = aa.GetString("name");
					int aj = 16;
					int ak = 4000;

					ItemList2<string> al = new ItemList2<string>();
					al.Add("SystemDataType");
					al.Add(RealDbDataAccess.GetTypeNameForCode(aj));
					ColumnInfo am = new ColumnInfo(aa.GetInt("cid"), ag, ah, ae, ai, aj, 0, ak, 0, 0, false, true, false, aa.GetBool("notnull"), false, aa.GetBool("pk"), false, null, null, al);

					if (am != null)
					{
						Log(StringUtil.Format("GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", new string[]{am.GetColumnName(), am.GetDataTypeName(), "" + am.GetDataType()}), infoLogLevel);
						af.Add(am);
					}
				}

				aa.Close();
			}

			Log("Success getColumns. columnCount:" + af.GetCount(), infoLogLevel);
			return af.ToArray(typeof (ColumnInfo));
		}

		#region ExecuteParameterized

		protected internal override DbType MapDbType(DbType aa)
		{
			// Boolean parameters are sent as Int32, which matches ConvertValue turning bools into
			// 1 or 0. All other types pass through unchanged.
			if (aa == System.Data.DbType.Boolean)
			{
				return System.Data.DbType.Int32;
			}
			return aa;
		}

		public override object ConvertValue(object aa, int ab, int ac)
		{
			if (aa == null)
			{
				return null;
			}

			// Type codes 5 and 17 never apply the GMT setting; other date values follow
			// storeGmtDateTime. Apart from dates, type 17 is stored as text, and a bool with type
			// 3 becomes 1 or 0, so true becomes 1.
			if (aa is DateTimeValue)
			{
				if (ab == 5 || ab == 17)
				{
					return ConvertTimeSpan((DateTimeValue)aa, false);
				}
				return ConvertTimeSpan((DateTimeValue)aa, storeGmtDateTime);
			}

			if (ab == 17)
			{
				return aa.ToString();
			}
			if (ab == 3 && aa is bool)
			{
				return (bool)aa == true ? 1 : 0;
			}

			return aa;
		}

		protected internal override object ReadColumnValue(System.Data.IDataReader aa, int ab, int ac)
		{
			// Only non-null values of type 6 use ReadValue with the GMT setting. Everything else,
			// including nulls, goes to the base implementation.
			if (ac == 6 && !aa.IsDBNull(ab))
			{
				return ReadValue(aa, ab, storeGmtDateTime);
			}

			return base.ReadColumnValue(aa, ab, ac);
		}

		#endregion

		protected internal override string BuildMaxValueQuery(string aa, string ab, string ac, string ad)
		{
			// The column text is used both inside MAX and as the unquoted alias, while the table
			// name is quoted. For column id this gives SELECT MAX(id) AS id FROM followed by the
			// quoted table.
			return StringUtil.Format("SELECT MAX({0}) AS {1} FROM {2}", new string[]{aa, aa, GetQuotedTableName(new SqlTable(ab, ac, ad))});
		}

		protected internal override IRowMapper CreateTransferLogger()
		{
			string property = dataConnection.GetConnectionProperty("Verbosity");
			int level = errorLogLevel;

			// A non-empty Verbosity property replaces errorLogLevel as the level. If parsing
			// throws ProviderException, the exception is caught and the default stays in place.
			if (!StringUtil.IsNullOrEmpty(property))
			{
				try
				{
					level = StringUtil.ParseInt(property, level);
				}
				catch (ProviderException)
				{
					/* ignore, use default */
				}
			}
			CacheTableSynchronizer cc = new CacheTableSynchronizer(this, dataConnection.GetLogger(), level, 2);
			// The synchronizer is set to run without transactions.
			cc.SetTransactional(false);

			return cc;
		}

		protected internal override string FormatParameterName(string aa)
		{
			if (parameterPrefix == null)
			{
				// Only the first marker character is cached. For example, markers "@:" give the
				// prefix "@", so a name p1 becomes "@p1".
				string specialChar = dialect.GetParameterMarkers();
				if (!StringUtil.IsNullOrEmpty(specialChar))
				{
					parameterPrefix = specialChar.Substring(0, 1);
				}
				else
				{
					parameterPrefix = "";
				}
			}

			return parameterPrefix + aa;
		}

		/// <summary>
		/// Builds one MetaInfo per result field, taking row bg of the schema table. When the
		/// statement has a non-wildcard column at the same position, that column supplies the name,
		/// alias and resolved table. Otherwise the schema table's values are used, and the table
		/// alias falls back to the table name.
		/// </summary>
		protected internal override ItemList2<MetaInfo> ReadMetaInfos(System.Data.IDataReader aa, SqlStatement ab)
		{
			System.Data.DataTable bc = aa.GetSchemaTable();
			int bd = aa.FieldCount;
			ItemList2<MetaInfo> be = new ItemList2<MetaInfo>();
			SqlCollection<SqlColumn> bf = null;

			if (ab != null)
			{
				bf = ab.GetColumns();
			}

			for (int bg = 0; bg < bd; bg++)
			{
				int bh = bg;
				SqlColumn contentsOfVar = null;

				if (bf != null && bf.Count > bg)
				{
					contentsOfVar = bf.Get(bg);
				}

				System.Data.DataRow bi = bc.Rows[bh];
				System.Type bj = (System.Type)bi["DataType"];
				string bk = (bi["BaseCatalogName"] as string);
				string bl = (bi["BaseSchemaName"] as string);
				string bm = null;
				string bn = null;
				string bo = (bi["ColumnName"] as string);
				string bp = bo;

				if (contentsOfVar != null && !(contentsOfVar is SqlWildcardColumn))
				{
					bp = contentsOfVar.GetAlias();
					bo = contentsOfVar.GetColumnName();
					SqlTable bq = GetResolvedColumnTable(ab, bg);

					if (bq != null)
					{
						bm = bq.GetName();
						bn = bq.GetAlias();
					}
				}

				if (bm == null)
				{
					bm = (bi["TableName"] as string);
				}

				if (bn == null)
				{
					bn = bm;
				}

				bool br = false;

				// Optional schema columns are checked with IndexOf before they are read. Missing
				// ones take defaults, and IsNullable defaults to the opposite of IsKey.
				if (bc.Columns.IndexOf("IsKey") > -1)
				{
					br = ToBooleanOrDefault(bi["IsKey"],false);
				}

				int bs = MapTypeToCode(bj);
				string bt = TypeNames.GetName(bs);

				if (aa is ExtendedDataReader)
				{
					string name = ((ExtendedDataReader)(Object)aa).GetDataTypeName(bh);

					// The declared type name overrides the type derived from the .NET type. Any
					// size suffix is cut off, so VARCHAR(50) is looked up as VARCHAR.
					if (name.IndexOf("(") >= 0)
					{
						name = name.Substring(0, name.IndexOf("("));
					}
					bs = MapTypeNameToCodeStatic(name);
					bt = TypeNames.GetName(bs);
				}

				ItemList2<string> bv = new ItemList2<string>();
				bv.Add("SystemDataType");
				bv.Add(bt);

				be.Add(new MetaInfo(bc.Columns.IndexOf("Ordinal") > -1 ? ToInt32OrDefault(bi["Ordinal"], bh) : bh, bk, bl, bm, bn, bo, bp, bs, 0, bc.Columns.IndexOf("ColumnSize") > -1 ? ToInt32OrDefault(bi["ColumnSize"], 0) : 0, bc.Columns.IndexOf("NumericPrecision") > -1 ? ToInt32OrDefault(bi["NumericPrecision"], 0) : 0, bc.Columns.IndexOf("NumericScale") > -1 ? ToInt32OrDefault(bi["NumericScale"], 0) : 0, false, false, false, bc.Columns.IndexOf("IsNullable") > -1 ? ToBooleanOrDefault(bi["IsNullable"], !br) : !br, bc.Columns.IndexOf("IsReadOnly") > -1 ? ToBooleanOrDefault(bi["IsReadOnly"], false) : false, br, bc.Columns.IndexOf("IsAutoIncrement") > -1 ? ToBooleanOrDefault(bi["IsAutoIncrement"], false) : false, null, null, bv));
			}
			return be;
		}

		protected internal override DbDataAdapter CreateDataAdapter()
		{
			return DataAdapterFactory.Instance.CreateDataAdapter();
		}

		public static bool IsSqliteConnection(string aa)
		{
			// Matching is a case-insensitive substring test. Null or empty text returns false.
			return !StringUtil.IsNullOrEmpty(aa) && (StringUtil.ContainsIgnoreCase(aa, "sqlite") || StringUtil.ContainsIgnoreCase(aa, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"));
		}
	}
}

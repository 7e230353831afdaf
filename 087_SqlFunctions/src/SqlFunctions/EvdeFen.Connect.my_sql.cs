/*
 * Reads row changes from Oracle flashback version history and writes them into a change-tracking
 * destination table. FlashbackReaderBase caches one entry per table, holding its flashback-archive
 * status and SCN range, and loads it on first lookup. QueryFlashback rewrites a caller's SELECT
 * into a VERSIONS BETWEEN SCN query built by a subclass, runs it, and then removes the cache
 * entry. DeleteFlagFlashbackReader reports deletes through a _cdatasync_deleted flag, while
 * ActiveFlagFlashbackReader emits _cdatasync_active and _cdatasync_start. OracleCdcDestination
 * reads column metadata from sys_tablecolumns, builds temp staging tables, and merges them into a
 * target by closing the active rows that share a key, in most paths followed by inserting the
 * staged rows.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
	internal sealed class DeleteFlagFlashbackReader : FlashbackReaderBase {

		public DeleteFlagFlashbackReader(RealDbDataAccessBase qHVar) : base(qHVar) {
		}

		/// <summary>
		/// Produces the flashback query with a "version" column first, which GetVersionColumnName
		/// also reports, followed by a 1/0 deleted flag and then the requested columns in their
		/// given order, each wrapped in double quotes.
		/// </summary>
		protected internal override string BuildSelectQuery(FlashbackReaderBase.CacheEntry pjVar, ColumnInfo[] columnInfoArr) {
			TextBuilder sb = new TextBuilder();
			sb.oS("SELECT versions_startscn AS \"").oS("version").oS("\", ");
			sb.oS("CASE versions_operation when 'D' THEN 1 ELSE 0 END AS \"").oS("_cdatasync_deleted").oS("\", ");

			for (int i = 0; i < columnInfoArr.Length; i++) {
				sb.oS("\"").oS(columnInfoArr[i].GetColumnName()).oS("\"");

				if (i < columnInfoArr.Length - 1) {
					sb.oS(", ");
				}
			}

			sb.oS(" FROM ").oS(pjVar.TableName).oS(" VERSIONS BETWEEN SCN ");
			sb.oS(pjVar.MinVersion).oS(" AND ").oS(pjVar.MaxVersion);
			// The filter keeps two kinds of version: the still-open version (versions_endscn null)
			// of each row written by a transaction that is not a delete, and every delete. The
			// outer parentheses make the trailing AND apply to both branches.
			sb.oS(" where  ((versions_endscn IS NULL AND versions_xid IS NOT NULL AND versions_operation != 'D') or ");
			sb.oS(" (versions_operation = 'D')) ");
			// The lower bound is strict, so with MinVersion 100 and MaxVersion 200 only versions
			// starting at SCN 101 or later are returned, and the version the caller already holds
			// is not read again.
			sb.oS(" AND versions_startscn > ").oS(pjVar.MinVersion);

			return sb.ToString();
		}
	}

	internal sealed class ActiveFlagFlashbackReader : FlashbackReaderBase {

		public ActiveFlagFlashbackReader(RealDbDataAccessBase qHVar) : base( qHVar) {
		}

		/// <summary>
		/// Runs the base flashback query and wraps its TypedResultSet in a SyncColumnResultSet. The
		/// cast assumes the base method returns a TypedResultSet, which
		/// FlashbackReaderBase.QueryFlashback does.
		/// </summary>
		public override EvdeFen.Sql.IResultSet QueryFlashback(EvdeFen.Sql.IDataStatement iDataStatement, EvdeFen.Sql.QueryParameterCollection queryParameterCollection) {
			return new SyncColumnResultSet((TypedResultSet)base.QueryFlashback(iDataStatement, queryParameterCollection));
		}

		/// <summary>
		/// Same version window and filter as DeleteFlagFlashbackReader, but the flag is inverted (0
		/// for a delete, 1 otherwise), it follows the data columns, and a _cdatasync_start
		/// timestamp is appended. These are the columns that BuildSimpleSyncSql and BuildSyncSql
		/// later read.
		/// </summary>
		protected internal override string BuildSelectQuery(FlashbackReaderBase.CacheEntry pjVar, EvdeFen.Sql.ColumnInfo[] columnInfoArr) {
			TextBuilder sb = new TextBuilder();
			sb.oS("SELECT versions_startscn AS \"").oS("version").oS("\", ");

			for (int i = 0; i < columnInfoArr.Length; i++) {
				sb.oS("\"").oS(columnInfoArr[i].GetColumnName()).oS("\"");

				if (i < columnInfoArr.Length - 1) {
					sb.oS(", ");
				}
			}

			sb.oS(", ");
			sb.oS("CASE versions_operation when 'D' THEN 0 ELSE 1 END AS \"").oS("_cdatasync_active").oS("\", ");
			// Converts the version start time to a UTC timestamp, which becomes the row's
			// _cdatasync_start. The format uses HH24 (24-hour), so it needs no AM/PM marker.
			sb.oS("TO_UTC_TIMESTAMP_TZ(TO_CHAR(versions_starttime,'yyyy-mm-dd\"T\"HH24:MI:SS')) AS \"").oS("_cdatasync_start").oS("\"");

			sb.oS(" FROM ").oS(pjVar.TableName).oS(" VERSIONS BETWEEN SCN ");
			sb.oS(pjVar.MinVersion).oS(" AND ").oS(pjVar.MaxVersion);
			sb.oS(" where  ((versions_endscn IS NULL AND versions_xid IS NOT NULL AND versions_operation != 'D') or ");
			sb.oS(" (versions_operation = 'D')) ");
			sb.oS(" AND versions_startscn > ").oS(pjVar.MinVersion);

			return sb.ToString();
		}
	}

	internal class OracleCdcDestination:ReplicationDataAccess {

		public OracleCdcDestination(IDataConnection b): base(b) {
		}

		/// <summary>
		/// Stores the base provider options in Capabilities with IsStrict forced to true, then
		/// returns that same object.
		/// </summary>
		public override ProviderOptions ConfigureSettings() {
			this.Capabilities = base.ConfigureSettings();

			this.Capabilities.IsStrict = true;

			return this.Capabilities;
		}

		/// <summary>
		/// For an ALTER TABLE rename where StringUtil2.ge holds for both the catalog and schema of
		/// the new name, the action is replaced by one that keeps the source table's catalog and
		/// schema with the new name. Any other statement goes to the base builder unchanged.
		/// </summary>
		public override string BuildStatementText(SqlStatement q) {
			if (q is SqlAlterTableStatement) {
				SqlAlterTableStatement q2 = (SqlAlterTableStatement) q;
				if (((AlterTableAction)q2.GetAlterTableAction()).GetAlterOption() == SqlAlterOptions.RENAME_TABLE) {
					SqlTable r = q2.GetTable();
					SqlTable r2 = ((ReNameTableAction) q2.GetAlterTableAction()).GetNameToTable();
					if (StringUtil2.ge(r2.GetCatalog()) && StringUtil2.ge(r2.GetSchema())) {
						q2.SetAlterTableAction(new ReNameTableAction(new SqlTable(r.GetCatalog(), r.GetSchema(), r2.GetName())));
					}
				}
				return base.BuildStatementText(q2);
			}
			return base.BuildStatementText(q);
		}

		/// <summary>
		/// Reads column metadata from the sys_tablecolumns view instead of a driver call. Each
		/// non-null argument (catalog, schema, table) adds an equality filter bound to a named
		/// parameter, and a null argument adds no filter for that part.
		/// </summary>
		public override ColumnInfo[] GetColumns(string s, string s2, string s3) {
			this.EnsureConnected();
			this.LogQuery(StringUtil2.QG("Invoking getColumns({0}, {1}, {2})", new string[] { s, s2, s3 }), RealDbDataAccessBase.DebugLogLevel);

			TextBuilder sb = new TextBuilder();
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			if (s != null) {
				if (sb.P() == 0) {
					sb.oS(" WHERE ");
				}
				sb.oS(" CatalogName = @catalog");
				queryParameterCollection.Add(new QueryParameter("catalog", s));
			}
			if (s2 != null) {
				if (sb.P() == 0) {
					sb.oS(" WHERE ");
				} else {
					sb.oS(" AND ");
				}
				sb.oS(" SchemaName = @schema");
				queryParameterCollection.Add(new QueryParameter("schema", s2));
			}
			if (s3 != null) {
				if (sb.P() == 0) {
					sb.oS(" WHERE ");
				} else {
					sb.oS(" AND ");
				}
				sb.oS(" TableName = @table");
				queryParameterCollection.Add(new QueryParameter("table", s3));
			}
			return QueryColumns("SELECT * FROM sys_tablecolumns" + sb.ToString(), queryParameterCollection);
		}

		/// <summary>
		/// Runs the metadata query and converts every row. ResetCursor runs in the finally block,
		/// so the cursor is reset whether reading succeeds or throws.
		/// </summary>
		private ColumnInfo[] QueryColumns(string s, QueryParameterCollection queryParameterCollection) {
			DataRowCursor qo = null;
			try {
				qo = ExecuteSimpleQuery(s, queryParameterCollection);
				ColumnInfo[] array = ReadColumnInfos(qo);
				this.LogQuery("Success getColumns. columnCount:" + array.Length, RealDbDataAccessBase.DebugLogLevel);
				return array;
			} finally {
				if (qo != null) {
					qo.ResetCursor();
				}
			}
		}

		/// <summary>
		/// Builds one ColumnInfo per row. Missing values fall back to defaults: DataType -99,
		/// Ordinal -1, Length and scale 0, IsNullable true, other flags false. Each column also
		/// carries a two-item list, "SystemDataType" followed by the row's InternalType text.
		/// </summary>
		private ColumnInfo[] ReadColumnInfos(DataRowCursor qOVar) {
			ItemList<ColumnInfo> dynamicObjectArray = new ItemList<ColumnInfo>();
			if (dynamicObjectArray != null) {
				while (qOVar.ReadNext()) {
					string n = qOVar.GetStringOrDefault("CatalogName", "");
					string n2 = qOVar.GetStringOrDefault("SchemaName", "");
					string n3 = qOVar.GetStringOrDefault("TableName", "");
					string n4 = qOVar.GetStringOrDefault("ColumnName", "");
					int num = qOVar.GetIntOrDefault("DataType", -99);
					int num2 = qOVar.GetIntOrDefault("Length", 0);
					int num3 = qOVar.GetIntOrDefault("NumericScale", 0);
					bool flag = qOVar.GetBoolOrDefault("IsNullable", true);
					string n5 = qOVar.GetStringOrDefault("Description", "");
					int num4 = qOVar.GetIntOrDefault("Ordinal", -1);
					bool flag2 = qOVar.GetBoolOrDefault("IsAutoIncrement", false);
					bool flag3 = qOVar.GetBoolOrDefault("IsGeneratedColumn", false);
					bool flag4 = qOVar.GetBoolOrDefault("IsReadOnly", false);
					bool flag5 = qOVar.GetBoolOrDefault("IsKey", false);
					int num5 = qOVar.GetIntOrDefault("NumericPrecision", 0);
					bool flag6 = qOVar.GetBoolOrDefault("IsHidden", false);
					string text = qOVar.GetStringOrDefault("InternalType", "");
					ItemList<string> hevt = new ItemList<string>();
					hevt.Add("SystemDataType");
					hevt.Add(text);
					dynamicObjectArray.Add(new ColumnInfo(num4, n, n2, n3, n4, num, 0, num2, num5, num3, flag3, true, flag6, flag, flag4, flag5, flag2, n5, null, hevt));
				}
			}
			return dynamicObjectArray.f(typeof(ColumnInfo));
		}

		/// <summary>
		/// The argument is ignored. The keyword depends only on GetServerVersion().D: "TEMP" below
		/// 21, otherwise "LOCAL TEMP". CreateTempTable applies the same threshold.
		/// </summary>
		public override string GetTempTableKeyword(bool z) {
			if (this.GetServerVersion().D < 21) {
				return "TEMP";
			}
			return "LOCAL TEMP";
		}

		/// <summary>
		/// Creates the table from the query s and then adds a primary key over s2, which is
		/// inserted into the ALTER statement as written. Each step is wrapped in its own
		/// ProviderException naming the quoted table. If the key step fails, the table that was
		/// just created is left in place.
		/// </summary>
		public override void CreateTempTableAs(SqlTable sqlTable, string s, string s2, bool z) {
			SqlTable sqlTable2 = new SqlTable(NormalizeIdentifier(sqlTable.GetCatalog()), NormalizeIdentifier(sqlTable.GetSchema()), NormalizeIdentifier(sqlTable.GetName()));
			string fullName = sqlTable2.GetFullName('"');
			// When z is false the keyword is empty and the statement becomes a plain CREATE TABLE.
			string text = z ? this.GetTempTableKeyword(true) : "";
			string s3 = "CREATE " + text + " TABLE " + fullName + " AS (" + s + ")";
			try {
				this.ExecuteNonQuery(new SQLQuery(new SqlParser(s3, null, StatementType.UNKNOWN), 1), null, 0);
			} catch (Exception ex) {
				throw new ProviderException("[CDC Destination]", "Failed to create the temp table, table: '" + fullName + "', error: " + StringUtil2.QA(ex), ex);
			}
			string s4 = "ALTER TABLE " + fullName + " ADD PRIMARY KEY(" + s2 + ")";
			try {
				this.ExecuteNonQuery(new SQLQuery(new SqlParser(s4, null, StatementType.UNKNOWN), 1), null, 0);
			} catch (Exception ex2) {
				throw new ProviderException("[CDC Destination]", "Failed to add primary key for the temp table, table: '" + fullName + "', error: " + StringUtil2.QA(ex2), ex2);
			}
		}

		/// <summary>
		/// Builds a staging table named by sqlTable2 with the column layout of sqlTable, read
		/// through GetColumns. It returns the normalized name, which callers should use for later
		/// statements.
		/// </summary>
		public override SqlTable CreateTempTable(SqlTable sqlTable, SqlTable sqlTable2, bool z, ParseOptions fp) {
			SqlTable sqlTable3 = new SqlTable(NormalizeIdentifier(sqlTable2.GetCatalog()), NormalizeIdentifier(sqlTable2.GetSchema()), NormalizeIdentifier(sqlTable2.GetName()));
			// A failed pre-drop is only logged at info level, so the creation below still runs and
			// reports its own error if the table remains.
			if (z) {
				string fullName = sqlTable3.GetFullName();
				SqlParser parser = new SqlParser(StringUtil2.Qc("DROP TABLE IF EXISTS {0}", fullName), null, StatementType.UNKNOWN);
				try {
					ExecuteNonQuery(new SQLQuery(parser, 1), null, 0);
				} catch (Exception ex) {
					LogMessage(RealDbDataAccessBase.InfoLogLevel, "Unable to drop the temp table[{0}], error: {1}", new string[] { fullName, StringUtil2.QA(ex) });
				}
			}
			try {
				// These checks throw inside the try, so they surface through the same
				// ProviderMessages error as a failed create, not as a plain Exception.
				if (sqlTable == null || StringUtil2.ge(sqlTable.GetName()) || sqlTable3 == null || StringUtil2.ge(sqlTable3.GetName())) {
					throw new Exception("Lack of the original table name or temp table name.");
				}
				ColumnInfo[] columns = GetColumns(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName());
				if (columns == null || columns.Length < 1) {
					throw new Exception("Lack of the column information.");
				}
				// For D below 21 null is passed, so TableOperations.CreateTable receives no temp
				// keyword.
				string text = GetServerVersion().D >= 21 ? "LOCAL TEMP" : null;
				TableOperations.CreateTable(this, sqlTable3, columns, text, null, fp);
			} catch (Exception ex2) {
				throw ProviderMessages.CreateError(GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] { sqlTable3 == null ? "" : sqlTable3.GetFullName(), StringUtil2.QA(ex2) });
			}
			return sqlTable3;
		}

		/// <summary>
		/// sqlTable is the staging source and sqlTable2 is the target being updated. fp.alias names
		/// the key column, which is used unquoted in the join. The update always runs before the
		/// insert: in the reverse order, freshly inserted rows that are active would match their
		/// own key and be closed at once.
		/// </summary>
		public override void MergeRowsByKey(SqlTable sqlTable, SqlTable sqlTable2, ParseOptions fp) {
			SqlTable sqlTable3 = new SqlTable(this.NormalizeIdentifier(sqlTable2.GetCatalog()), this.NormalizeIdentifier(sqlTable2.GetSchema()), this.NormalizeIdentifier(sqlTable2.GetName()));
			SqlTable sqlTable4 = new SqlTable(this.NormalizeIdentifier(sqlTable.GetCatalog()), this.NormalizeIdentifier(sqlTable.GetSchema()), this.NormalizeIdentifier(sqlTable.GetName()));
			string u = fp.alias;
			string s = this.BuildTableName(RealDbDataAccessBase.TruncateTable(sqlTable3, this.MaxIdentifierLength));
			string s2 = this.BuildTableName(RealDbDataAccessBase.TruncateTable(sqlTable4, this.MaxIdentifierLength));
			// This path uses BuildSyncSql, which names the target's columns explicitly and copies
			// only active source rows. Each call fetches the column list again through GetColumns.
			if (fp.compact && fp.quoted) {
				string s3 = this.BuildSyncSql(sqlTable3, sqlTable4, u, false);
				this.ExecuteNonQuery(new SQLQuery(new SqlParser(s3, null, StatementType.UNKNOWN), 1), null, 0);
				s3 = this.BuildSyncSql(sqlTable3, sqlTable4, u, true);
				this.ExecuteNonQuery(new SQLQuery(new SqlParser(s3, null, StatementType.UNKNOWN), 1), null, 0);
			} else if (fp.HasParseFlag(4)) {
				string s4 = this.BuildSimpleSyncSql(s, s2, u, false);
				this.ExecuteNonQuery(new SQLQuery(new SqlParser(s4, null, StatementType.UNKNOWN), 1), null, 0);
			} else {
				string s5 = this.BuildSimpleSyncSql(s, s2, u, false);
				this.ExecuteNonQuery(new SQLQuery(new SqlParser(s5, null, StatementType.UNKNOWN), 1), null, 0);
				s5 = this.BuildSimpleSyncSql(s, s2, u, true);
				this.ExecuteNonQuery(new SQLQuery(new SqlParser(s5, null, StatementType.UNKNOWN), 1), null, 0);
			}
		}

		/// <summary>
		/// Uses already-built table names. z selects a whole-row INSERT ... SELECT *, which
		/// requires the source and target to have the same column order. Otherwise it returns an
		/// UPDATE that sets _cdatasync_active to 0 and copies the source's _cdatasync_start into
		/// _cdatasync_end for each active target row with a matching key.
		/// </summary>
		protected internal string BuildSimpleSyncSql(string s, string s2, string s3, bool z) {
			if (z) {
				return "INSERT INTO " + s + " SELECT * FROM " + s2;
			}
			return "UPDATE " + s + " SET _cdatasync_active = 0, _cdatasync_end = " + s2 + "._cdatasync_start FROM " + s2 + " WHERE " + s + "." + s3 + " = " + s2 + "." + s3 + " AND " + s + "._cdatasync_active = 1;";
		}

		/// <summary>
		/// sqlTable is the target and sqlTable2 the source. The insert lists the target's columns,
		/// quoted, in both the INSERT list and the SELECT list, so the source must have columns
		/// with those names. For columns id and name, both lists read id then name. The update form
		/// is the same as in BuildSimpleSyncSql.
		/// </summary>
		protected internal string BuildSyncSql(SqlTable sqlTable, SqlTable sqlTable2, string s, bool z) {
			ColumnInfo[] columns = GetColumns(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName());
			string s2 = this.BuildTableName(RealDbDataAccessBase.TruncateTable(sqlTable, this.MaxIdentifierLength));
			string s3 = this.BuildTableName(RealDbDataAccessBase.TruncateTable(sqlTable2, this.MaxIdentifierLength));
			TextBuilder sb = new TextBuilder();
			if (z) {
				sb.oS("INSERT INTO " + s2 + " (");
				for (int i = 0; i < columns.Length; i++) {
					sb.oS(this.QuoteIdentifier(columns[i].GetColumnName()));
					if (i != columns.Length - 1) {
						sb.oS(", ");
					} else {
						sb.oS(")");
					}
				}
				sb.oS(" SELECT ");
				for (int j = 0; j < columns.Length; j++) {
					sb.oS(this.QuoteIdentifier(columns[j].GetColumnName()));
					if (j != columns.Length - 1) {
						sb.oS(", ");
					}
				}
				sb.oS(" FROM " + s3 + " WHERE " + s3 + "." + this.QuoteIdentifier("_cdatasync_active") + " = 1;");
				return sb.ToString();
			}
			sb.oS("UPDATE " + s2 + " SET _cdatasync_active = 0, _cdatasync_end = " 
				+ s3 + "._cdatasync_start FROM " + s3 + " WHERE " + s2 + "." + s + " = " 
				+ s3 + "." + s + " AND " + s2 + "._cdatasync_active = 1;");
			return sb.ToString();
		}
	}

	internal abstract partial class FlashbackReaderBase:IReplicator {

		/// <summary>
		/// Used both to run flashback queries and to read table metadata.
		/// </summary>
		private RealDbDataAccessBase dataAccess;

		/// <summary>
		/// Cache of per-table state, found by the quoted key from BuildTableKey.
		/// </summary>
		private ItemList<FlashbackReaderBase.CacheEntry> entries = new ItemList<FlashbackReaderBase.CacheEntry>();

		/// <summary>
		/// Both getters go through GetEntry, so on first use they trigger the enablement check and
		/// the SCN range load.
		/// </summary>
		public string GetMinVersion(string s, string s2, string s3) {
			return StringUtil2.gR(GetEntry(s, s2, s3).MinVersion);
		}

		public string GetCurrentVersion(string s, string s2, string s3) {
			return StringUtil2.gR(GetEntry(s, s2, s3).MaxVersion);
		}

		public string GetVersionColumnName(string s, string s2, string s3) {
			return "version";
		}

		/// <summary>
		/// Only works on a statement with a SELECT. Without one, nothing runs and a TypedResultSet
		/// over null results is returned. A disabled table throws. Otherwise the statement is
		/// replaced by the subclass's flashback query and executed.
		/// </summary>
		public virtual IResultSet QueryFlashback(IDataStatement iDataStatement, QueryParameterCollection queryParameterCollection) {
			IResultSet resultSet = null;
			ColumnInfo[] array = null;
			if (iDataStatement != null && iDataStatement.GetQuery() != null && iDataStatement.GetQuery().GetQuery() != null && iDataStatement.GetQuery().GetQuery().GetSelect() != null) {
				SqlTable table = iDataStatement.GetQuery().GetQuery().GetSelect().GetTable();
				FlashbackReaderBase.CacheEntry pjVar = GetEntry(table.GetCatalog(), table.GetSchema(), table.GetName());
				if (pjVar != null && pjVar.IsEnabled) {
					array = dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
					// Maps each selected column to table metadata. A wildcard must be the only
					// column and takes all of them. A named column that StringUtil2.ch matches
					// against none of the table columns leaves a null slot.
					SqlCollection<SqlColumn> columns = iDataStatement.GetQuery().GetQuery().GetSelect().GetColumns();
					ColumnInfo[] array2 = new ColumnInfo[columns.Size()];
					for (int i = 0; i < columns.Size(); i++) {
						SqlColumn sqlColumn = columns.Get(i);
						if (sqlColumn is SqlWildcardColumn) {
							if (columns.Size() > 1) {
								throw new ProviderException("OracleFlashback", "Cannot support replicating both wildcard column and general columns, table: " + table.GetFullName());
							}
							array2 = array;
						} else {
							ColumnInfo[] array3 = array;
							foreach (ColumnInfo columnInfo in array3) {
								if (StringUtil2.ch(columnInfo.GetColumnName(), sqlColumn.GetColumnName())) {
									array2[i] = columnInfo;
								}
							}
						}
					}
					SqlConditionNode criteria = iDataStatement.GetQuery().GetQuery().GetSelect().GetCriteria();
					if (criteria != null) {
						// If the caller's criteria bind a "version" value, it overrides the cached
						// MinVersion through StringUtil2.cG, with the old value passed as the
						// second argument. This moves the window's lower bound to what the caller
						// last saw.
						QueryParameter queryParameter = QueryRewriter.s(queryParameterCollection, (SqlValueExpression) QueryRewriter.m(criteria, "version", false));
						pjVar.MinVersion = StringUtil2.cG(queryParameter.GetValueAsString(), pjVar.MinVersion);
					}
					string sql = BuildSelectQuery(pjVar, array2);
					iDataStatement.SetQuery(new SQLQuery(SqlParser.Parse(sql), 1));
				} else {
					throw new ProviderException("OracleFlashBack", "The feature is disabled");
				}
				resultSet = dataAccess.ExecuteQuery(iDataStatement, null, 0);
				// The entry is removed only after execution succeeds, so the next call checks
				// enablement and the SCN range again.
				RemoveEntry(table.GetCatalog(), table.GetSchema(), table.GetName());
			}
			// The result is typed with the table's full column list, not with the subset that was
			// selected.
			return new TypedResultSet(resultSet, array);
		}

		protected internal abstract string BuildSelectQuery(FlashbackReaderBase.CacheEntry pjVar, ColumnInfo[] columnInfoArr);

		/// <summary>
		/// Compares a version against the cached range. With min 100 and max 200, 150 gives akk,
		/// 200 gives akm, and 50 or 250 give akl, as does a null obj. A non-null obj must be a
		/// string, or the cast throws.
		/// </summary>
		public int CompareVersion(string s, string s2, string s3, object obj) {
			if (obj == null) {
				return RealDbDataAccessBase.akl;
			}
			long e = GetEntry(s, s2, s3).MinVersion;
			long j = GetEntry(s, s2, s3).MaxVersion;
			long num = StringUtil2.cG((string) obj, -1L);
			if (num >= e && num < j) {
				return RealDbDataAccessBase.akk;
			}
			if (num == j) {
				return RealDbDataAccessBase.akm;
			}
			return RealDbDataAccessBase.akl;
		}

		/// <summary>
		/// Removing the entry makes the next lookup reload enablement and the SCN range.
		/// </summary>
		public void Invalidate(string s, string s2, string s3, object obj) {
			RemoveEntry(s, s2, s3);
		}

		public bool AllowsNullKeys() {
			return false;
		}

		public bool AllowsMultipleTables() {
			return false;
		}

		public bool RequiresPrimaryKey() {
			return true;
		}

		public void Reset() {
		}

		public FlashbackReaderBase(RealDbDataAccessBase qHVar) {
			dataAccess = qHVar;
		}

		public void NoOp(object obj, object obj2) {
		}

		/// <summary>
		/// Returns the first cached entry whose key StringUtil2.ch matches. On a miss it creates an
		/// entry, checks enablement using only the bare table name, loads the SCN range, and caches
		/// the result. Disabled tables and failed range loads are cached too.
		/// </summary>
		private FlashbackReaderBase.CacheEntry GetEntry(string s, string s2, string s3) {
			string tableKey = BuildTableKey(s, s2, s3);
			if (entries != null && entries.CM() > 0) {
				for (int i = 0; i < entries.CM(); i++) {
					if (StringUtil2.ch(entries.hx(i).TableName, tableKey)) {
						return entries.hx(i);
					}
				}
			}
			FlashbackReaderBase.CacheEntry pjVar = new FlashbackReaderBase.CacheEntry();
			pjVar.TableName = tableKey;
			pjVar.IsEnabled = IsFlashbackEnabled(s3);
			LoadVersionRange(pjVar);
			entries.Add(pjVar);
			return pjVar;
		}

		/// <summary>
		/// Looks the table up in DBA_FLASHBACK_ARCHIVE_TABLES with STATUS 'ENABLED', reads
		/// TABLE_NAME from the first row, and compares it with s. Query errors are logged at level
		/// 2 and leave text empty. Errors from closing the result or statement are ignored.
		/// </summary>
		private bool IsFlashbackEnabled(string s) {
			IResultSet resultSet = null;
			IDataStatement iDataStatement = null;
			string text = "";
			try {
				QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
				queryParameterCollection.Add(new QueryParameter("@p1", 16, s));
				queryParameterCollection.Add(new QueryParameter("@p2", 16, "ENABLED"));
				SqlCriteria left = new SqlCriteria(new SqlGeneralColumn("TABLE_NAME"), ComparisonType.EQUAL, new SqlValueExpression("@p1"));
				SqlCriteria right = new SqlCriteria(new SqlGeneralColumn("STATUS"), ComparisonType.EQUAL, new SqlValueExpression("@p2"));
				SqlCondition conditnode = new SqlCondition(left, SqlLogicalOperator.And, right);
				SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
				sqlCollection.Add(new SqlGeneralColumn("TABLE_NAME", "TABLE_NAME", null));
				SqlSelectStatement sqlSelectStatement = new SqlSelectStatement();
				sqlSelectStatement.SetTable(new SqlTable("", "", "DBA_FLASHBACK_ARCHIVE_TABLES"));
				sqlSelectStatement.SetColumns(sqlCollection);
				sqlSelectStatement.AddCondition(conditnode);
				SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
				sqlBuilder.SetStatement(sqlSelectStatement);
				iDataStatement = dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(sqlBuilder.Build()), 1));
				resultSet = dataAccess.ExecuteQuery(iDataStatement, queryParameterCollection, 0);
				if (resultSet.Next()) {
					text = (string) resultSet.GetValue(0, 16);
				}
			} catch (Exception ex) {
				dataAccess.LogQuery(StringUtil2.QA(ex), 2);
			} finally {
				if (resultSet != null) {
					try {
						resultSet.Close();
					} catch (Exception) {
					}
				}
				if (iDataStatement != null) {
					try {
						iDataStatement.Close();
					} catch (Exception) {
					}
				}
			}
			return StringUtil2.ch(text, s);
		}

		/// <summary>
		/// Reads the lowest and highest versions_startscn over the table's full version history. A
		/// null value, a missing column, or an error leaves the existing bounds unchanged, which is
		/// 0 for a new entry. Errors are logged and not rethrown.
		/// </summary>
		private void LoadVersionRange(FlashbackReaderBase.CacheEntry pjVar) {
			IResultSet resultSet = null;
			IDataStatement iDataStatement = null;
			try {
				TextBuilder sb = new TextBuilder();
				sb.oS("SELECT MIN(versions_startscn) AS MINIMUM_VERSION, MAX(versions_startscn) AS CURRENT_VERSION FROM ");
				sb.oS(pjVar.TableName);
				sb.oS(" versions between SCN MINVALUE AND MAXVALUE");
				SqlPassThroughStatement sqlPassThroughStatement = new SqlPassThroughStatement(new SqlTokenizer(sb.ToString()), null);
				SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
				sqlBuilder.SetStatement(sqlPassThroughStatement);
				iDataStatement = dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(sqlBuilder.Build()), 1));
				resultSet = dataAccess.ExecuteQuery(iDataStatement, null, 0);
				ColumnInfoCollection columnInfos = new ColumnInfoCollection(resultSet.GetMetadata());
				int minResultIndex = columnInfos.IndexOfColumn("MINIMUM_VERSION", null);
				int minResultIndex2 = columnInfos.IndexOfColumn("CURRENT_VERSION", null);
				if (resultSet.Next()) {
					if (minResultIndex > -1) {
						object value = resultSet.GetValue(minResultIndex, 12);
						if (value != null) {
							// The unboxing cast requires the value to be a boxed long. Any other
							// type throws here and is caught below.
							pjVar.MinVersion = (long) value;
						}
					}
					if (minResultIndex2 > -1) {
						object value2 = resultSet.GetValue(minResultIndex2, 12);
						if (value2 != null) {
							pjVar.MaxVersion = (long) value2;
						}
					}
				}
			} catch (Exception ex) {
				dataAccess.LogQuery(StringUtil2.QA(ex), 2);
			} finally {
				if (resultSet != null) {
					try {
						resultSet.Close();
					} catch (Exception) {
					}
				}
				if (iDataStatement != null) {
					try {
						iDataStatement.Close();
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Catalog and schema are added only when StringUtil2.ge is false for them. Every part is
		/// wrapped in double quotes with embedded quotes doubled, so CAT, HR and EMP give
		/// "CAT"."HR"."EMP", and a"b becomes "a""b". The key is also used directly as the table
		/// name in the flashback SQL.
		/// </summary>
		private string BuildTableKey(string s, string s2, string s3) {
			TextBuilder sb = new TextBuilder();
			if (!StringUtil2.ge(s)) {
				sb.oS("\"").oS(EscapeQuotes(s)).oS("\".");
			}
			if (!StringUtil2.ge(s2)) {
				sb.oS("\"").oS(EscapeQuotes(s2)).oS("\".");
			}
			sb.oS("\"").oS(EscapeQuotes(s3)).oS("\"");
			return sb.ToString();
		}

		private static string EscapeQuotes(string s) {
			return s == null ? s : s.Replace("\"", "\"\"");
		}

		/// <summary>
		/// Matches entries with the same key and comparison as GetEntry. Each match is passed to
		/// entries.IH while the loop index keeps advancing.
		/// </summary>
		private void RemoveEntry(string s, string s2, string s3) {
			string tableKey = BuildTableKey(s, s2, s3);
			if (entries != null && entries.CM() > 0) {
				for (int i = 0; i < entries.CM(); i++) {
					if (StringUtil2.ch(entries.hx(i).TableName, tableKey)) {
						entries.IH(i);
					}
				}
			}
		}

		/// <summary>
		/// TableName holds the quoted key, not the bare name. MinVersion and MaxVersion are the SCN
		/// bounds used by BuildSelectQuery and CompareVersion.
		/// </summary>
		public sealed class CacheEntry {
			public string TableName;
			public bool IsEnabled;
			public long MinVersion;
			public long MaxVersion;
		}
	}
}

/*
 * Runs flashback version queries by replacing an incoming select with a subclass-built query over
 * an SCN window. For each table it caches a TableVersionInfo on first lookup: the quoted name,
 * whether the archive table lists it as ENABLED, and the lowest and highest start SCN.
 * ExecuteReader may raise the lower bound from a version criterion, runs the query, and then drops
 * the cache entry; ExecuteNonQuery also drops it, so the next lookup reloads fresh SCNs. The
 * command-runner methods return those SCNs as text and classify a version value against the
 * window.
 */
using System;
using EvdeFen.Sql;
using System.Collections.Generic;
using System.Text;

namespace DataAccess {
	using Dialect = EvdeFen.Sql.Dialect;
	using IDataConnection = EvdeFen.Sql.IDataConnection;
	using IDataStatement = EvdeFen.Sql.IDataStatement;
	using IResultSet = EvdeFen.Sql.IResultSet;
	using QueryParameter = EvdeFen.Sql.QueryParameter;
	using QueryParameterCollection = EvdeFen.Sql.QueryParameterCollection;
	using SQLQuery = EvdeFen.Sql.SQLQuery;
	using SqlBuilder = EvdeFen.Sql.SqlBuilder;
	using SqlColumn = EvdeFen.Sql.SqlColumn;
	using SqlCondition = EvdeFen.Sql.SqlCondition;
	using SqlCriteria = EvdeFen.Sql.SqlCriteria;
	using SqlExpression = EvdeFen.Sql.SqlExpression;
	using SqlGeneralColumn = EvdeFen.Sql.SqlGeneralColumn;
	using SqlLogicalOperator = EvdeFen.Sql.SqlLogicalOperator;
	using SqlParser = EvdeFen.Sql.SqlParser;
	using SqlSelectStatement = EvdeFen.Sql.SqlSelectStatement;
	using SqlTable = EvdeFen.Sql.SqlTable;
	using SqlValueExpression = EvdeFen.Sql.SqlValueExpression;
	using SqlWildcardColumn = EvdeFen.Sql.SqlWildcardColumn;
	using SqlPassThroughStatement = EvdeFen.Sql.SqlPassThroughStatement;
	using SqlTokenizer = EvdeFen.Sql.SqlTokenizer;

	/// <summary>
	/// Abstract class for Oracle flashback query strategies
	/// </summary>
	internal abstract class FlashbackProviderBase: IDbCommandRunner {

		/// <summary>
		/// Structure to represent meta information about a table contained in Oracle
		/// </summary>
		public sealed class TableVersionInfo {

			/// <summary>
			/// Double-quoted name, optionally qualified by catalog and schema; it is both the cache
			/// key and the text placed in the FROM clause of generated queries.
			/// </summary>
			public string TableName;
			public bool IsEnabled;
			/// <summary>
			/// Lowest start SCN at load time; ExecuteReader may replace it from a version parameter
			/// before building the query, and generated queries keep only rows strictly above it.
			/// </summary>
			public long MinimumVersion;
			/// <summary>
			/// Highest start SCN at load time, used as the inclusive upper bound of the query
			/// window.
			/// </summary>
			public long CurrentVersion;
		}

		private RealDbDataAccess dataAccess;
		/// <summary>
		/// Searched linearly by case-insensitive qualified name; entries live until RemoveTableInfo
		/// drops them.
		/// </summary>
		private List<TableVersionInfo> tables = new List<TableVersionInfo>();

		public FlashbackProviderBase(RealDbDataAccess dataAccess) {
			this.dataAccess = dataAccess;
		}

		/// <summary>
		/// Generate a query to execute against Oracle to perform the desired flashback query
		/// </summary>
		/// <param name="oldVersion">Table meta information about the last sync time for this table</param>
		/// <param name="infoCols">Columns to replicate</param>
		/// <returns>Query to execute against Oracle returning the flashback version information</returns>
		protected internal abstract string BuildSelectQuery(TableVersionInfo oldVersion, ColumnInfo[] infoCols);

		public void AddParameterValue(ItemList2<object> options, object value) {
		}

		/// <summary>
		/// Returns the lower SCN of the cached or newly loaded entry as text; BuildSelectText does
		/// the same for the upper SCN.
		/// </summary>
		public string BuildCommandText(string catalog, string schema, string table) {
			return StringUtil.LongToString(this.GetTableInfo(catalog, schema, table).MinimumVersion);
		}

		public string BuildSelectText(string catalog, string schema, string table) {
			return StringUtil.LongToString(this.GetTableInfo(catalog, schema, table).CurrentVersion);
		}

		/// <summary>
		/// Matches the alias that the generated queries give versions_startscn.
		/// </summary>
		public string BuildInsertText(string catalog, string schema, string table) {
			return "version";
		}

		/// <summary>
		/// Resolves the select's table, refuses it unless flashback is enabled, maps the selected
		/// columns to table columns, and may raise the lower SCN. It then rewrites the statement,
		/// executes it, and forgets the cached SCNs.
		/// </summary>
		public virtual IResultSet ExecuteReader(IDataStatement updateColumnEntries, QueryParameterCollection parameters) {
			IResultSet versionResults = null;
			ColumnInfo[] infoCols = null;

			if (updateColumnEntries != null && updateColumnEntries.GetQuery() != null && updateColumnEntries.GetQuery().GetQuery() != null && updateColumnEntries.GetQuery().GetQuery().GetSelect() != null) {
				SqlTable table = updateColumnEntries.GetQuery().GetQuery().GetSelect().GetTable();
				TableVersionInfo vsr = this.GetTableInfo(table.GetCatalog(), table.GetSchema(), table.GetName());
				if (vsr != null && vsr.IsEnabled) {
					// The full table column list; it is used for wildcard selects and is passed to
					// ColumnMappedResultSet to retype matching result columns.
					infoCols = this.dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);

					SqlCollection<SqlColumn> sqlCols = updateColumnEntries.GetQuery().GetQuery().GetSelect().GetColumns();
					// One slot per selected column, in select order; a selected name that matches
					// no table column leaves its slot null.
					ColumnInfo[] meta = new ColumnInfo[sqlCols.Size()];

					for (int i = 0; i < sqlCols.Size(); i++) {
						SqlColumn col = sqlCols.Get(i);
						// A wildcard replicates every table column and cannot be combined with
						// named columns.
						if (col is SqlWildcardColumn) {
							if (sqlCols.Size() > 1)
								throw new ProviderException("OracleFlashback", "Cannot support replicating both wildcard column and general columns, table: " + table.GetFullName());

							meta = infoCols;
						} else {
							for (int j = 0; j < infoCols.Length; j++) {
								// There is no break, so if several table columns matched ignoring
								// case, the last one would fill the slot.
								if (StringUtil.EqualsIgnoreCase(infoCols[j].GetColumnName(), col.GetColumnName()))
									meta[i] = infoCols[j];
							}
						}
					}

					//compute minimum
					SqlConditionNode cr = updateColumnEntries.GetQuery().GetQuery().GetSelect().GetCriteria();
					if (cr != null) {
						// Finds a criterion on "version" and the parameter bound to it, then
						// parses that value as a long into MinimumVersion; if it does not parse,
						// the old value stays. Example: a version parameter of "150" with a cached
						// minimum of 100 makes the query start above 150.
						SqlValueExpression versionV = (SqlValueExpression)ProviderHelpers.FindLikeValue(cr, "version", false);
						QueryParameter versionP = versionV == null ? null : ProviderHelpers.FindMatchingParameter(parameters, versionV);
						if (versionP != null)
							vsr.MinimumVersion = StringUtil.ParseLong(versionP.GetValueAsString(), vsr.MinimumVersion);
					}

					string query = this.BuildSelectQuery(vsr, meta);
					// The caller's statement is changed in place and carries the version query
					// after this call.
					updateColumnEntries.SetQuery(new SQLQuery(SqlParser.Parse(query), 1));
				} else {
					throw new ProviderException("OracleFlashBack", "The feature is disabled");
				}
				//Request query
				versionResults = this.dataAccess.ExecuteQuery(updateColumnEntries, null, 0);

				//Remove version from this.tables
				this.RemoveTableInfo(table.GetCatalog(), table.GetSchema(), table.GetName());
			}

			return new ColumnMappedResultSet(versionResults, infoCols);
		}

		/// <summary>
		/// Compares a version string with the cached window. Values in [min, max) give paramInput,
		/// max gives paramInOut, and null or anything else gives paramOutput. An unparsable string
		/// becomes -1 and is compared like any other value. Example: with min 100 and max 200,
		/// "150" gives paramInput, "200" gives paramInOut and "250" gives paramOutput.
		/// </summary>
		public int ExecuteScalar(string catalog, string schema, string table, object value) {
			if (value == null)
				return RealDbDataAccess.paramOutput;

			long min = this.GetTableInfo(catalog, schema, table).MinimumVersion;
			long max = this.GetTableInfo(catalog, schema, table).CurrentVersion;
			long version = StringUtil.ParseLong((string)value, -1);

			if (version >= min && version < max)
				return RealDbDataAccess.paramInput;
			else if (version == max)
				return RealDbDataAccess.paramInOut;
			else
				return RealDbDataAccess.paramOutput;
		}

		/// <summary>
		/// newVersion is not used; this only discards the cached SCNs so the next lookup reloads
		/// them.
		/// </summary>
		public void ExecuteNonQuery(string catalog, string schema, string table, object newVersion) {
			this.RemoveTableInfo(catalog, schema, table);
		}

		public bool IsConnected() {
			return false;
		}

		public bool IsInTransaction() {
			return false;
		}

		public bool CanRetry() {
			return true;
		}

		public void ResetState() {
		}

		/// <summary>
		/// An entry is cached even when flashback is disabled, so the archive check and SCN load
		/// each run once until the entry is removed.
		/// </summary>
		private TableVersionInfo GetTableInfo(string catalog, string schema, string table) {
			string name = this.GetQualifiedName(catalog, schema, table);

			if (this.tables != null && this.tables.Count > 0) {
				for (int i = 0; i < this.tables.Count; i++) {
					if (StringUtil.EqualsIgnoreCase(this.tables[i].TableName, name)) {
						return this.tables[i];
					}
				}
			}

			TableVersionInfo vsr = new TableVersionInfo();
			vsr.TableName = name;
			// The archive check matches on the bare table name, not the quoted, qualified one.
			vsr.IsEnabled = this.IsFlashbackEnabled(table);
			this.LoadVersions(vsr);
			this.tables.Add(vsr);
			return vsr;
		} 

		/// <summary>
		/// Returns true only when the first row found for the table with STATUS 'ENABLED' has the
		/// same name, ignoring case. Query failures are logged at level 2 and, because tbl stays
		/// empty, count as disabled.
		/// </summary>
		private bool IsFlashbackEnabled(string table) {
			IResultSet rs = null;
			IDataStatement stmt = null;
			string tbl = "";

			try {
				QueryParameterCollection qpc = new QueryParameterCollection();
				qpc.Add(new QueryParameter("@p1", 16, table));
				qpc.Add(new QueryParameter("@p2", 16, "ENABLED"));
				SqlExpression v1 = new SqlGeneralColumn("TABLE_NAME");
				SqlExpression val1 = new SqlValueExpression("@p1");
				SqlCriteria tableCrit = new SqlCriteria(v1, ComparisonType.EQUAL, val1);
				SqlExpression v2 = new SqlGeneralColumn("STATUS");
				SqlExpression val2 = new SqlValueExpression("@p2");
				SqlCriteria ondCrit = new SqlCriteria(v2, ComparisonType.EQUAL, val2);
				SqlCondition cond = new SqlCondition(tableCrit, SqlLogicalOperator.And, ondCrit);
				SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
				columns.Add(new SqlGeneralColumn("TABLE_NAME", "TABLE_NAME", null));

				SqlSelectStatement select = new SqlSelectStatement(null);
				select.SetTable(new SqlTable("", "", "DBA_FLASHBACK_ARCHIVE_TABLES"));
				select.SetColumns(columns);
				select.AddCondition(cond);
				SqlBuilder builder = SqlBuilder.CreateBuilder();
				builder.SetStatement(select);
				stmt = this.dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 1));
				rs = this.dataAccess.ExecuteQuery(stmt, qpc, 0);
				// Only the first matching row is read.
				if (rs.Next())
					tbl = (string)rs.GetValue(0, 16);
			} catch (Exception ex) {
				this.dataAccess.Log(StringUtil.GetMessage(ex), 2);
			} finally {
				if (rs != null) {
					try {
						rs.Close();
					} catch (Exception ex) {
					}
				}
				if (stmt != null) {
					try {
						stmt.Close();
					} catch (Exception ex) {
					}
				}
			}
			return StringUtil.EqualsIgnoreCase(tbl, table);
		}

		/// <summary>
		/// Gets the smallest and largest start SCN over the whole version history. A NULL result
		/// leaves the field at 0. Unlike the enabled check, failures are logged and rethrown, so
		/// GetTableInfo fails for a table that cannot be version-queried.
		/// </summary>
		private void LoadVersions(TableVersionInfo vsr) {
			IResultSet rs = null;
			IDataStatement stmt = null;
			try {
				StringBuilder query = new StringBuilder();
				query.Append("SELECT MIN(versions_startscn) AS MINIMUM_VERSION, MAX(versions_startscn) AS CURRENT_VERSION FROM ");
				query.Append(vsr.TableName);
				query.Append(" versions between SCN MINVALUE AND MAXVALUE");
				SqlPassThroughStatement select = new SqlPassThroughStatement(new SqlTokenizer(query.ToString()), null);
				SqlBuilder builder = SqlBuilder.CreateBuilder();
				builder.SetStatement(select);
				stmt = this.dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 1));
				rs = this.dataAccess.ExecuteQuery(stmt, null, 0);
				ColumnInfoCollection messageInfo = new ColumnInfoCollection(rs.GetMetadata());

				int minOrdinal = messageInfo.GetColumnOrdinal("MINIMUM_VERSION", null);
				int maxOrdinal = messageInfo.GetColumnOrdinal("CURRENT_VERSION", null);

				if (rs.Next()) {
					if (minOrdinal > -1) {
						// Read with type code 12 and unboxed straight to long, so the value
						// returned for that code must be a boxed long.
						object o = rs.GetValue(minOrdinal, 12);
						if (o != null) {
							vsr.MinimumVersion = (long)o;

						}
					}

					if (maxOrdinal > -1) {
						object o = rs.GetValue(maxOrdinal, 12);
						if (o != null) {
							vsr.CurrentVersion = (long)o;
						}
					}
				}
			} catch (Exception ex) {
				this.dataAccess.Log(StringUtil.GetMessage(ex), 2);
				throw;
			} finally {
				if (rs != null) {
					try {
						rs.Close();
					} catch (Exception ex) {
					}
				}
				if (stmt != null) {
					try {
						stmt.Close();
					} catch (Exception ex) {
					}
				}
			}
		}

		/// <summary>
		/// Quotes each part, doubles embedded quotes, and skips an empty catalog or schema.
		/// Example: schema HR and table A"B give "HR"."A""B".
		/// </summary>
		private string GetQualifiedName(string catalog, string schema, string table) {
			StringBuilder sb = new StringBuilder();
			if (!StringUtil.IsNullOrEmpty(catalog))
				sb.Append("\"").Append(EscapeIdentifier(catalog)).Append("\".");
			if (!StringUtil.IsNullOrEmpty(schema))
				sb.Append("\"").Append(EscapeIdentifier(schema)).Append("\".");
			sb.Append("\"").Append(EscapeIdentifier(table)).Append("\"");
			return sb.ToString();
		}

		private static string EscapeIdentifier(string name) {
			return name == null ? null : name.Replace("\"", "\"\"");
		}

		/// <summary>
		/// Removes cached entries whose qualified name matches, ignoring case.
		/// </summary>
		private void RemoveTableInfo(string catalog, string schema, string table) {
			string name = this.GetQualifiedName(catalog, schema, table);
			if (this.tables != null && this.tables.Count > 0) {
				for (int i = 0; i < this.tables.Count; i++) {
					if (StringUtil.EqualsIgnoreCase(this.tables[i].TableName, name)) {
						this.tables.RemoveAt(i);
					}
				}
			}
		}
	}
}

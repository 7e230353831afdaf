/*
 * Reads SQL Server change tracking for replication by replacing a select on a tracked table with a
 * CHANGETABLE query. ChangeTrackingBase keeps a list of per-table tracking info (object id,
 * minimum valid version and current version) and fills it from sys.change_tracking_tables on first
 * use. It lets the incoming check-column parameter replace the start version, then asks a
 * subclass's BuildTrackingQuery for the SQL. ChangeTrackingQueryBuilder supplies that SQL, joining
 * the change table back to the source table on its key columns. The cached entry is removed after
 * each executed select, so versions are re-read on every run.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient {
	/**
	 * Change Tracking based Data Retriever implement with cache.
	 */
	internal abstract class ChangeTrackingBase : ChangeTracker {
		/// <summary>
		/// Connection used for catalog lookups, statement execution and debug logging.
		/// </summary>
		private DataAccessBase connection;
		public ChangeTrackingBase(DataAccessBase connection) : base() {
			this.connection = connection;
		}

		/// <summary>
		/// Returns SQL that selects the changes after ctMeta.minValidVersion for the given columns.
		/// The version is written into the text, so the query runs without parameters.
		/// </summary>
		protected internal abstract string BuildTrackingQuery(TrackingTableInfo ctMeta, EvdeFen.Sql.ColumnInfo[] allColumn);

		/// <summary>
		/// Cache searched linearly by bracketed name. getCTMeta adds an entry only after a failed
		/// search, including entries for tables without tracking.
		/// </summary>
		private ItemList<TrackingTableInfo> infoCache = new ItemList<TrackingTableInfo>();

		// Public interfaces
		public void HandleNoOp(ItemList<object> addtionalParameterFactory, object parameterPlaceholder){
		}

		/// <summary>
		/// Both version getters go through getCTMeta, so either may query the server and cache the
		/// result.
		/// </summary>
		public string GetMaxVersion(string catalog, string schemaName, string tableName) {
			return StringUtil2.longToString(getCTMeta(catalog, schemaName, tableName).currentVersion);
		}

		public string GetMinVersion(string catalog, string schemaName, string tableName) {
			return StringUtil2.longToString(getCTMeta(catalog, schemaName, tableName).minValidVersion);
		}

		public string GetCheckColumnName(string catalog, string schemaName, string tableName) {
			return "_cdatasync_checkcolumn";
		}

		public virtual EvdeFen.Sql.IResultSet ExecuteSelect(EvdeFen.Sql.IDataStatement dataStatement, EvdeFen.Sql.QueryParameterCollection parameters) {
			EvdeFen.Sql.IResultSet result = null;


			// Statements without a select return null untouched. A table whose object id is not
			// above zero throws instead of running the original query.
			if(dataStatement != null && dataStatement.GetQuery() != null && dataStatement.GetQuery().GetQuery() != null && dataStatement.GetQuery().GetQuery().GetSelect() != null) {
				EvdeFen.Sql.SqlTable table = dataStatement.GetQuery().GetQuery().GetSelect().GetTable();
				TrackingTableInfo ctMeta = getCTMeta(table.GetCatalog(), table.GetSchema(), table.GetName());

				if (ctMeta != null && ctMeta.objectId > 0) {
					// Rebuild the where clause
					EvdeFen.Sql.SqlConditionNode criteria = dataStatement.GetQuery().GetQuery().GetSelect().GetCriteria();
					if (criteria != null) {
						// Only the parameter compared against the check column is taken from the
						// filter. It replaces the cached minimum version, which is also passed to
						// the parse as its second argument, and the rest of the filter is dropped.
						EvdeFen.Sql.QueryParameter param = ProviderUtilities.FindParameterFor(parameters, (EvdeFen.Sql.SqlValueExpression)ProviderUtilities.FindComparisonValue(criteria, "_cdatasync_checkcolumn", false));
						ctMeta.minValidVersion = StringUtil2.longValueOf(param.GetValueAsString(), ctMeta.minValidVersion);
					}

					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selection = dataStatement.GetQuery().GetQuery().GetSelect().GetColumns();
					// Columns are looked up with the names exactly as written in the statement.
					EvdeFen.Sql.ColumnInfo[] allCols = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
					EvdeFen.Sql.ColumnInfo[] selectedCols = new EvdeFen.Sql.ColumnInfo[selection.Size()];
					for (int i = 0; i < selection.Size(); i++) {
						EvdeFen.Sql.SqlColumn selectCol = selection.Get(i);
						// A * must stand alone and then selects every table column. Named columns
						// are matched to catalog columns by exact name.
						if (selectCol is EvdeFen.Sql.SqlWildcardColumn) {
							if (selection.Size() > 1) {
								throw new MIRORELException("SQLServerChangeTracking", "Cannot support replicating both wildcard column and general columns, table: " + table.GetFullName());
							}
							selectedCols = allCols;
						} else {
							foreach (EvdeFen.Sql.ColumnInfo sysCol in allCols) {
								if (StringUtil2.equals(sysCol.GetColumnName(), selectCol.GetColumnName())) {
									selectedCols[i] = sysCol;
								}
							}
						}
					}

					// Generate new query
					String query = BuildTrackingQuery(ctMeta, selectedCols);
					dataStatement.SetQuery(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(query), EvdeFen.Sql.QueryType.SELECT));
				} else {
					throw new MIRORELException("SQLServerCT", "The feature is disabled");
				}
				// No parameters are passed, since the version is a literal in the built query.
				result = connection.ExecuteQuery(dataStatement, null, 0);

				// Clear cache
				removeCTMetaFromCache(table.GetCatalog(), table.GetSchema(), table.GetName());
			}

			return result;
		}

		// Method for replication manager to confirm checkcolumn moves forward
		public int CompareVersion(string catalog, string schemaName, string tableName, object checkColumnValue) {
			if(checkColumnValue == null) {
				// Hopefully it won't happen... but set it to latest as a backup
				return DataAccessBase.LATEST;
			}
			// Example with minimum 10 and current 20: 15 gives BEFORE_AFTER and 20 gives EQUAL. 5,
			// 25, and text that does not parse (read as -1) all give LATEST.
			TrackingTableInfo ctMeta = getCTMeta(catalog, schemaName, tableName);
			long checkLongVal = StringUtil2.longValueOf((string)checkColumnValue, -1);

			if(checkLongVal >= ctMeta.minValidVersion && checkLongVal < ctMeta.currentVersion) {
				// If the verion number is larger than min and smaller than last, it should be ok to keep working.
				return DataAccessBase.BEFORE_AFTER;
			} else if(checkLongVal == ctMeta.currentVersion) {
				return DataAccessBase.EQUAL;
			} // Others will be LATEST
			return DataAccessBase.LATEST;
		}

		/// <summary>
		/// Only clears the cached entry; the minimum value argument is not used.
		/// </summary>
		public void InvalidateTracking(string catalog, string schema, string table, object minimumCheckValue) {
			removeCTMetaFromCache(catalog, schema, table);
		}

		public bool IsChangeTrackingMode() {
			return false;
		}

		public bool HasTimestampColumn() {
			return false;
		}

		public bool SupportsMerge() {
			return false;
		}

		// Private methods for cache operations
		private TrackingTableInfo getCTMeta(string catalog, string schema, string table) {
			// Returns the cached info for the bracketed key or builds it, fetching the object id
			// first and then the versions. Failed lookups leave -1 or zeros rather than throwing,
			// and the result is cached either way until removed.
			string uniqueKey = generateObjectKey(catalog, schema, table);
			TrackingTableInfo ctMeta;
			if(infoCache != null && infoCache.Size() > 0) {
				for(int i = 0; i < infoCache.Size(); i++) {
                    if (StringUtil2.equals(infoCache.Get(i).qualifiedName, uniqueKey)) {
                        return infoCache.Get(i);
                    }
                }
            }

            // Retrieve from database
            ctMeta = new TrackingTableInfo();
            ctMeta.qualifiedName = uniqueKey;
            // The object id must be set before getCTRelativeInfo runs, because that method filters
            // sys.change_tracking_tables by it.
            ctMeta.objectId = getCTEnabled(EvdeFen.Sql.SqlTable.CreateBuilder(catalog, schema, table).Build());
            getCTRelativeInfo(ctMeta);
			infoCache.Add(ctMeta);
			return ctMeta;
		}

		private void removeCTMetaFromCache(string catalog, string schema, string table) {
			string uniqueKey = generateObjectKey(catalog, schema, table);
			if(infoCache != null && infoCache.Size() > 0) {
				for(int i = 0; i < infoCache.Size(); i++) {
                    if (StringUtil2.equals(infoCache.Get(i).qualifiedName, uniqueKey)) {
                        infoCache.RemoveAt(i);
                    }
				}
			}
		}

		// Return the object_id of the table. -1 shows the CT is disabled.
		private int getCTEnabled(EvdeFen.Sql.SqlTable table) {
			// Returns -1 when the table is not in sys.change_tracking_tables or when any step
			// fails. Failures are only logged at debug level.
			EvdeFen.Sql.IResultSet result = null;
			EvdeFen.Sql.IDataStatement stmt = null;

			int objectId = -1;
			try {
				StringBuilder sb = new StringBuilder("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('");
				string fullName = table.GetFullName();
				// Single quotes in the name are doubled so it stays inside the OBJECT_ID string
				// literal; for example, [dbo].[a'b] becomes [dbo].[a''b].
				sb.Append(fullName == null ? null : fullName.Replace("'", "''")).Append("')");

                EvdeFen.Sql.SqlPassThroughStatement pts = new EvdeFen.Sql.SqlPassThroughStatement(null);
                pts.SetSqlText(sb.ToString());
                EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
                builder.SetStatement(pts);
                stmt = connection.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()), EvdeFen.Sql.QueryType.SELECT));

                result = connection.ExecuteQuery(stmt, new EvdeFen.Sql.QueryParameterCollection(), 0);
				if(result.Next()) {
					// The value is requested as Int32 and unboxed as int.
					objectId = (int)result.GetValue(0, (int)System.Data.DbType.Int32);
				}
			} catch(Exception e) {
				connection.Log(StringUtil2.getStackTrace(e), LogLevel.DEBUG);
			} finally {
				try {
					if(result != null) {
						result.Close();
					}
				} catch(Exception) {
				}
				try {
					if(stmt != null) {
						stmt.Close();
					}
				} catch(Exception) {
				}
			}
			return objectId;
		}

		private void getCTRelativeInfo(TrackingTableInfo ctMeta) {
			// Fills minValidVersion and currentVersion for ctMeta.objectId using a parameterised
			// query. No row, a missing column, a null value or an error leaves a field at its old
			// value, which is zero for a new entry.
			EvdeFen.Sql.IResultSet result = null;
			EvdeFen.Sql.IDataStatement stmt = null;

			try {
                EvdeFen.Sql.QueryParameterCollection prcParams = new EvdeFen.Sql.QueryParameterCollection();
                prcParams.Add(new EvdeFen.Sql.QueryParameter("@p1", (int)System.Data.DbType.Int32, ctMeta.objectId));
                // SELECT min_valid_version, CHANGE_TRACKING_CURRENT_VERSION() FROM sys.change_tracking_tables WHERE object_id = @p1
                EvdeFen.Sql.SqlCriteria criteria = new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn("object_id"),
                                EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@p1"));
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sysColCols = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                sysColCols.Add(new EvdeFen.Sql.SqlGeneralColumn("min_valid_version", "MINIMUM_VERSION", null));
                // CHANGE_TRACKING_CURRENT_VERSION is database-wide, so currentVersion is the
                // latest version of the whole database, not just of this table.
                sysColCols.Add(new EvdeFen.Sql.SqlFormulaColumn("CHANGE_TRACKING_CURRENT_VERSION", "CURRENT_VERSION", new SqlCollection<EvdeFen.Sql.SqlExpression>()));
                EvdeFen.Sql.SqlSelectStatement selectStmt = new EvdeFen.Sql.SqlSelectStatement(null);
                selectStmt.SetTable(EvdeFen.Sql.SqlTable.CreateBuilder("", "sys", "change_tracking_tables").Build());
                selectStmt.SetColumns(sysColCols);
                selectStmt.SetCriteria(criteria);
                EvdeFen.Sql.SqlBuilder mainBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
                mainBuilder.SetStatement(selectStmt);

                stmt = connection.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(mainBuilder.Build()), EvdeFen.Sql.QueryType.SELECT));
                result = connection.ExecuteQuery(stmt, prcParams, 0);
                ColumnInfoCollection mapper = new ColumnInfoCollection(result.GetMetadata());
                int minVersionColumn = mapper.IndexOfColumn("MINIMUM_VERSION", null);
                int currentVersionColumn = mapper.IndexOfColumn("CURRENT_VERSION", null);
                if (result.Next()) {
					if(minVersionColumn > -1) {
						object colValue = result.GetValue(minVersionColumn, (int)System.Data.DbType.Int64);
						if(colValue != null) {
							ctMeta.minValidVersion = (long)colValue;
						}
					}
					if(currentVersionColumn > -1) {
						object colValue = result.GetValue(currentVersionColumn, (int)System.Data.DbType.Int64);
						if(colValue != null) {
							ctMeta.currentVersion = (long)colValue;
						}
					}
				}
			} catch(Exception e) {
				connection.Log(StringUtil2.getStackTrace(e), LogLevel.DEBUG);
			} finally {
				try {
					if(result != null) {
						result.Close();
					}
				} catch(Exception) {
				}
				try {
					if(stmt != null) {
						stmt.Close();
					}
				} catch(Exception) {
				}
			}
		}
		/// <summary>
		/// Closing brackets are doubled; for example, schema dbo and table a]b give [dbo].[a]]b].
		/// The result is both the cache key and the table name written into the tracking query's
		/// SQL.
		/// </summary>
		private string generateObjectKey(string catalog, string schema, string table) {
			StringBuilder sb = new StringBuilder();
			if(!StringUtil2.isNullOrEmpty(catalog)) {
				sb.Append("[").Append(escapeIdentifier(catalog)).Append("].");
			}
			if(!StringUtil2.isNullOrEmpty(schema)) {
				sb.Append("[").Append(escapeIdentifier(schema)).Append("].");
			}
			sb.Append("[").Append(escapeIdentifier(table)).Append("]");
			return sb.ToString();
		}

		private static string escapeIdentifier(string name) {
			return name == null ? null : name.Replace("]", "]]");
		}

        /// <summary>
        /// Per-table tracking state cached by ChangeTrackingBase. ExecuteSelect overwrites
        /// minValidVersion with the caller's version.
        /// </summary>
        public sealed class TrackingTableInfo {
			public string qualifiedName;
			/// <summary>
			/// Object id from sys.change_tracking_tables, or -1 when tracking is off or the lookup
			/// failed.
			/// </summary>
			public int objectId;
			public long minValidVersion; // Minimum available version for this table.
			/// <summary>
			/// Value of CHANGE_TRACKING_CURRENT_VERSION() at lookup time; CompareVersion treats it
			/// as the upper end.
			/// </summary>
			public long currentVersion;
			public TrackingTableInfo() {
			}
		}
	}

	// Provented to Replication manager for CT actions call
	internal sealed class ChangeTrackingQueryBuilder : ChangeTrackingBase {
		public ChangeTrackingQueryBuilder(DataAccessBase connection) : base(connection) {
		}

		// Normal CT based implement method
		protected internal override string BuildTrackingQuery(TrackingTableInfo ctMeta, EvdeFen.Sql.ColumnInfo[] allColumn) {
			// Key columns are read from the change table [B] and the rest from the source table
			// [A] through a left outer join. A deleted row, which has no source row, therefore
			// still yields its key, with nulls elsewhere and a deleted flag of 1. Example: key id
			// and column name on [dbo].[T] from version 10 give SELECT [B].[SYS_CHANGE_VERSION] AS
			// _cdatasync_checkcolumn, the deleted flag, [B].[id], [A].[name] FROM
			// CHANGETABLE(CHANGES [dbo].[T], 10) AS [B] LEFT OUTER JOIN [dbo].[T] AS [A] ON
			// [A].[id] = [B].[id].
			StringBuilder selectSb = new StringBuilder();
			StringBuilder keyJoinSb = new StringBuilder();

			selectSb.Append("SELECT [B].[SYS_CHANGE_VERSION] AS ").Append("_cdatasync_checkcolumn").Append(", ");
			selectSb.Append("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 1 ELSE 0 END) AS BIT) AS ").Append("_cdatasync_deleted").Append(", ");

			for(int i = 0; i < allColumn.Length; i++) {
				if(allColumn[i].GetIsKey()) {
					selectSb.Append("[B].[").Append(allColumn[i].GetColumnName()).Append("], ");
					if(keyJoinSb.Length > 0) {
						keyJoinSb.Append(" AND ");
					}
					keyJoinSb.Append("[A].[").Append(allColumn[i].GetColumnName());
					keyJoinSb.Append("] = [B].[").Append(allColumn[i].GetColumnName()).Append("]");
				} else {
					selectSb.Append("[A].[").Append(allColumn[i].GetColumnName()).Append("], ");
				}
			}

			// Drops the comma and space left by the last column; at least one column is expected.
			selectSb.Length = selectSb.Length - 2; // remove the last comma
			selectSb.Append(" FROM CHANGETABLE(CHANGES ");
			// CHANGETABLE with CHANGES returns changes made after the given version, so the
			// caller's last version is not returned again.
			selectSb.Append(ctMeta.qualifiedName).Append(", ").Append(ctMeta.minValidVersion).Append(") AS [B]");
			selectSb.Append(" LEFT OUTER JOIN ").Append(ctMeta.qualifiedName).Append(" AS [A]");
			// Joins on every key column, combined with AND.
			selectSb.Append(" ON ").Append(keyJoinSb);
			return selectSb.ToString();
		}
	}
}

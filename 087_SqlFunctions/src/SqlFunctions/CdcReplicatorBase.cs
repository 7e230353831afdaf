/*
 * Reads SQL Server Change Data Capture settings for a table, caches them per quoted table key, and
 * rewrites an incoming select into a query against that table's change table. ExecuteCdcQuery
 * calls GetCdcInfo (from the cache, or from sys.sp_cdc_help_change_data_capture), fetches the
 * captured columns, and may replace the start bound with a position taken from the caller's
 * criteria. It then lets a subclass build the change query, runs it, and drops the cache entry so
 * the next call reads fresh bounds. ProviderMetadata is reused to hold CDC data: Alias is the
 * capture instance, Name the start LSN text, Description the end LSN text, and Tags the index
 * column list. The basic subclass returns a deleted flag per row. The timed subclass returns an
 * active flag and a change time, and wraps its result in SentinelResultSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal abstract partial class CdcReplicatorBase : IReplicator {
		/// <summary>
		/// Every statement in this class runs through this data access, and it also quotes the
		/// identifiers used in cache keys, table names and column lists.
		/// </summary>
		protected internal RealDbDataAccessBase provider;

		/// <summary>
		/// Implementations get info whose Name and Description bound the LSN range, the column
		/// names from GetCapturedColumns, and either the index columns rebuilt from Tags or null
		/// when no index column list was reported.
		/// </summary>
		protected internal abstract string BuildChangeQuery(ProviderMetadata cdcInfo, ItemList<string> columns, ItemList<string> indexColumns);

		/// <summary>
		/// Keyed by BuildTableKey output. An entry is added only for a table the help procedure
		/// returned a row for, and it is removed after each ExecuteCdcQuery run and by
		/// InvalidateCdcInfo.
		/// </summary>
		private SynchronizedHashtable cdcInfoCache = new SynchronizedHashtable();

		public CdcReplicatorBase(RealDbDataAccessBase dataAccess) {
			provider = dataAccess;
		}

		/// <summary>
		/// The cache key uses the caller's names, while the procedure is called with the names
		/// GetTables resolved. When the procedure returns no row, the fresh info is returned
		/// without being cached, so the next call queries again. Any failure, including one inside
		/// QueryMaxStartPosition, surfaces as a ProviderException.
		/// </summary>
		public ProviderMetadata GetCdcInfo(string catalog, string schema, string table) {
			IResultSet resultSet = null;
			IDataStatement dataStatement = null;

			ProviderMetadata info = new ProviderMetadata();
			string key = BuildTableKey(catalog, schema, table);
			try {
				if (!cdcInfoCache.ContainsKey(key)) {
					// The resolved schema and table replace the caller's values only when exactly
					// one table matches; no match or several matches keep the names as passed.
					TableInfo[] tables = provider.GetTables(catalog, schema, table, new string[] {"table"});
					if (tables != null && tables.Length == 1) {
						schema = tables[0].GetSchemaName();
 						table = tables[0].GetTableName();
 					}

					SqlPassThroughStatement passThrough = new SqlPassThroughStatement((Dialect)null);
					passThrough.SetSqlText("sys.sp_cdc_help_change_data_capture");					

					QueryParameterCollection parameters = new QueryParameterCollection();
					parameters.Add(new QueryParameter("@source_schema", schema));
					parameters.Add(new QueryParameter("@source_name", table));					

					SqlBuilder builder = SqlBuilder.CreateBuilder();
					builder.SetStatement(passThrough);

					dataStatement = provider.CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 4));

					resultSet = provider.ExecuteQuery(dataStatement, parameters, 0);

					// Columns are found by name, and each index is checked for >= 0 before use, so
					// a column missing from the result simply leaves that field unset.
					ColumnInfoCollection columns = new ColumnInfoCollection(resultSet.GetMetadata());
					int startIndex = columns.IndexOfColumn("start_lsn", null);
					int endIndex = columns.IndexOfColumn("end_lsn", null);
					int captureInstanceIndex = columns.IndexOfColumn("capture_instance", null);
					int indexColumnListIndex = columns.IndexOfColumn("index_column_list", null);

					if(resultSet.Next()) {
						info.SetEnabled(true);
						if (captureInstanceIndex >= 0 && resultSet.GetValue(captureInstanceIndex) != null) {
							info.SetAlias((string)resultSet.GetValue(captureInstanceIndex));
                        }
						if (startIndex >= 0 && resultSet.GetValue(startIndex) != null) {
							// The text from StringUtil2.oU gets a "0x" prefix and is upper-cased,
							// giving positions the same form that CompareStatus compares
							// textually.
							info.SetName("0x" + StringUtil2.oU((byte [])resultSet.GetValue(startIndex)).ToUpper());
						}
						if (endIndex >= 0 && resultSet.GetValue(endIndex) != null) {
							info.SetDescription("0x" + StringUtil2.oU((byte [])resultSet.GetValue(endIndex)).ToUpper());
						} else {
							// When end_lsn is null, the end bound becomes the largest start LSN in
							// the change table. If that is null as well, the start bound is used,
							// so the range is then empty.
							info.SetDescription(QueryMaxStartPosition(info.GetAlias(), info.GetName()));
						}
						if (indexColumnListIndex >= 0 && resultSet.GetValue(indexColumnListIndex) != null) {
							// The list is kept as Tags, and ExecuteCdcQuery converts it back into
							// a list with StringUtil2.oz.
							info.SetTags(StringUtil2.SG((string)resultSet.GetValue(indexColumnListIndex), ","));
						}
						cdcInfoCache.Put(key, info);
					}
				}
			} catch (Exception ex) {
				throw new ProviderException("SQLServerCDC", "Get CDC info failed", ex);
			} finally {
				if (resultSet != null) {
					resultSet.Close();
				}
				if (dataStatement != null) {
					dataStatement.Close();
				}
			}
			// On a cache hit the cached object itself is returned, so ExecuteCdcQuery's SetName
			// changes the cached entry until that entry is removed after the run.
			return (ProviderMetadata)cdcInfoCache.GetValue(key) ?? info;
		}

		/// <summary>
		/// Returns null without querying unless the statement carries a parsed select. A table
		/// without CDC makes this throw. The statement's query is replaced in place with the
		/// generated change query.
		/// </summary>
		public virtual IResultSet ExecuteCdcQuery(IDataStatement dataStatement, QueryParameterCollection parameters) {
			IResultSet resultSet = null;
			if(dataStatement != null && dataStatement.GetQuery() != null && dataStatement.GetQuery().GetQuery() != null && dataStatement.GetQuery().GetQuery().GetSelect() != null) {

				SqlTable table = dataStatement.GetQuery().GetQuery().GetSelect().GetTable();
				ProviderMetadata info = GetCdcInfo(table.GetCatalog(), table.GetSchema(), table.GetName());

				if (info.IsEnabled()) {
					ItemList<string> columns = GetCapturedColumns(info.GetAlias());
					ItemList<string> indexColumns = info.GetTags() == null ? null : StringUtil2.oz(info.GetTags());
					SqlConditionNode criteria = dataStatement.GetQuery().GetQuery().GetSelect().GetCriteria();
					if(criteria != null) {
						// The criteria and the passed parameters go through QueryRewriter.m and
						// QueryRewriter.s with the column name "position", and the resulting value
						// becomes the new start bound.
						QueryParameter position = QueryRewriter.s(parameters, (SqlValueExpression)QueryRewriter.m(criteria, "position", false));
						// BuildChangeQuery pastes the start bound into the SQL text unquoted, so
						// CheckPosition limits it to "0x" followed by hex digits. Because the
						// filter is "> start", resuming from a returned position skips that
						// change.
						info.SetName(CheckPosition(position.GetValueAsString()));
					}
					string query = this.BuildChangeQuery(info, columns, indexColumns);
					// The generated text is round-tripped through NormalizeSql and parsed again
					// before it replaces the statement's query.
					dataStatement.SetQuery(new SQLQuery(SqlParser.Parse(NormalizeSql(query)), 1));
				} else {
					throw new ProviderException("SQLServerCDC", "The CDC feature is disabled");
				}
				// No parameters are passed here because the bounds are already written into the
				// SQL.
				resultSet = provider.ExecuteQuery(dataStatement, null, 0);
				// The entry is removed only after the query has executed; if ExecuteQuery throws,
				// the cached info, including any changed start bound, stays in place.
				RemoveCachedInfo(BuildTableKey(table.GetCatalog(), table.GetSchema(), table.GetName()));
			}
			return resultSet;
		}

		public void OnStatusChanged(object source, object status) {
		}

		public string GetStartPosition(string catalog, string schema, string table) {
			return GetCdcInfo(catalog, schema, table).GetName();
		}

		public string GetEndPosition(string catalog, string schema, string table) {
			return GetCdcInfo(catalog, schema, table).GetDescription();
		}

		/// <summary>
		/// This must match the alias that both BuildChangeQuery overrides give to the converted
		/// start LSN.
		/// </summary>
		public string GetPositionColumnName(string catalog, string schema, string table) {
			return "position";
		}

		public void InvalidateCdcInfo(string catalog, string schema, string table, object status) {
			RemoveCachedInfo(BuildTableKey(catalog, schema, table));
		}

		public bool RequiresPositionFilter() {
			return false;
		}

		public bool SupportsTransactions() {
			return false;
		}
		public bool SupportsStatusCompare(){
			return true;
		}

		/// <summary>
		/// A null status returns akl. Otherwise the three "0x" strings are compared as text. With
		/// start "0x0A", end "0x0F": position "0x05" gives akl, "0x0C" gives akk, and "0x0F" gives
		/// akm. Text order matches numeric order only when the strings have equal length. If any of
		/// the three lacks the "0x" prefix, the method throws.
		/// </summary>
		public int CompareStatus(string catalog, string schema, string table, object status) {
			if (status == null) {
				return RealDbDataAccessBase.akl;
			}
			string start = GetStartPosition(catalog, schema, table);
			string end = GetEndPosition(catalog, schema, table);
			string position = (string)status;
			if (position.StartsWith("0x") && start.StartsWith("0x") && end.StartsWith("0x")) {
				if (start.CompareTo(position) > 0) {
					return RealDbDataAccessBase.akl;
				} else if (position.CompareTo(end) < 0) {
					return RealDbDataAccessBase.akk;	
				} else {
					return RealDbDataAccessBase.akm;
				}
			} else {
				throw new ProviderException("ReplicationCore", "Unsupported status value");
			}
		}

		public void OnReplicationStopped() {
		}

		/// <summary>
		/// Collects column_name values in result order and skips null names. There is no catch
		/// here, so errors reach the caller unwrapped; the result set and statement are still
		/// closed in finally.
		/// </summary>
		public ItemList<string> GetCapturedColumns(string captureInstance) {
			IResultSet resultSet = null;
			IDataStatement dataStatement = null;

			ItemList<string> columnNames = new ItemList<string>();

			try {
				SqlPassThroughStatement passThrough = new SqlPassThroughStatement((Dialect)null);
				passThrough.SetSqlText("sys.sp_cdc_get_captured_columns");

				QueryParameterCollection parameters = new QueryParameterCollection();
				parameters.Add(new QueryParameter("@capture_instance", captureInstance));

				SqlBuilder builder = SqlBuilder.CreateBuilder();
				builder.SetStatement(passThrough);

				dataStatement = provider.CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 4));

				resultSet = provider.ExecuteQuery(dataStatement, parameters, 0);

				ColumnInfoCollection columns = new ColumnInfoCollection(resultSet.GetMetadata());
				int columnNameIndex = columns.IndexOfColumn("column_name", null);

				while(resultSet.Next()) {
					if (columnNameIndex >= 0 && resultSet.GetValue(columnNameIndex) != null) {
						columnNames.Add((string)resultSet.GetValue(columnNameIndex));
					}
				}				

				return columnNames;
			} finally {
				if (resultSet != null) {
					resultSet.Close();
				}
				if (dataStatement != null) {
					dataStatement.Close();
				}
			}
		}

		private void RemoveCachedInfo(string key) {
			if (cdcInfoCache.ContainsKey(key)) {
				cdcInfoCache.Remove(key);
			}
		}

		/// <summary>
		/// Catalog and schema are added only when StringUtil2.ge is false for them. For example,
		/// (null, "cdc", "dbo_T_CT") becomes the quoted "cdc", a dot, then the quoted "dbo_T_CT".
		/// </summary>
		protected internal string BuildTableKey(string catalog, string schema, string table) {
			TextBuilder text = new TextBuilder();
			if (!StringUtil2.ge(catalog)) {
				text.oS(provider.QuoteIdentifier(catalog)).oS(".");
			}
			if (!StringUtil2.ge(schema)) {
				text.oS(provider.QuoteIdentifier(schema)).oS(".");
			}
			text.oS(provider.QuoteIdentifier(table));
			return text.ToString();
		}

		/// <summary>
		/// Returns the largest start LSN in the capture instance's change table in the same "0x"
		/// upper-case form. A null maximum yields defaultPosition, and no row at all yields null.
		/// </summary>
		private string QueryMaxStartPosition(string captureInstance, string defaultPosition) {
			IDataStatement dataStatement = null;
			IResultSet resultSet = null;
			string position = null;

			string changeTable = BuildTableKey(null, "cdc", captureInstance + "_CT");
			try {
				string sql = "SELECT max(__$start_lsn) FROM " + changeTable;

				dataStatement = provider.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));

				resultSet = provider.ExecuteQuery(dataStatement, new QueryParameterCollection(), 0);

				if (resultSet.Next()) {
					if (resultSet.GetValue(0) != null) {
						position = "0x" + StringUtil2.oU((byte[])resultSet.GetValue(0)).ToUpper();
					} else {
						position = defaultPosition;
					}
				}
			} catch(Exception ex) {
				throw new ProviderException("SqlServerCDC", "Failed to get the end position", ex);
			} finally {
				if(resultSet != null) {
					resultSet.Close();
				}
				if(dataStatement != null) {
					dataStatement.Close();
				}
			}
			return position;
		}

		/// <summary>
		/// Parses the text and builds it again through the default SqlBuilder.
		/// </summary>
		private string NormalizeSql(string sql) {
			return SqlBuilder.CreateBuilder().Build(SqlParser.Parse(sql).GetStatement());
		}

		/// <summary>
		/// Values for which StringUtil2.ge is true come back unchanged. Otherwise "0x00af" passes,
		/// since Uri.IsHexDigit accepts either case, while "0x", "00AF" and "0xZZ" each throw a
		/// ProviderException.
		/// </summary>
		private static string CheckPosition(string position) {
			if (StringUtil2.ge(position)) {
				return position;
			}
			if (!position.StartsWith("0x") || position.Length == 2) {
				throw new ProviderException("SQLServerCDC", "Invalid position value");
			}
			for (int i = 2; i < position.Length; i++) {
				if (!Uri.IsHexDigit(position[i])) {
					throw new ProviderException("SQLServerCDC", "Invalid position value");
				}
			}
			return position;
		}
	}

	/// <summary>
	/// Reads changes from the capture instance's change table: the start LSN as "position", a bit
	/// flag set for operation 1 (delete), then the quoted captured columns. Operation 3 (the
	/// before-update image) is excluded, and the LSN range is start exclusive and end inclusive.
	/// When index columns are known, ROW_NUMBER numbers the changes per key, newest first, and only
	/// row 1 is kept, so each key yields its latest change.
	/// </summary>
	internal sealed class CdcBasicQueryBuilder : CdcReplicatorBase {
		public CdcBasicQueryBuilder(RealDbDataAccessBase dataAccess) : base(dataAccess) {}

		protected internal override string BuildChangeQuery(ProviderMetadata info, ItemList<string> columns, ItemList<string> indexColumns) {
			string changeTable = BuildTableKey(null, "cdc", info.GetAlias() + "_CT");
			TextBuilder text = new TextBuilder();

			// Style 1 of CONVERT renders the binary LSN as "0x"-prefixed hex text, the form
			// CheckPosition and CompareStatus expect.
			text.oS("select convert(varchar(32), __$start_lsn, 1) as ").oS("position").oS(", ");
			text.oS("cast ((CASE __$operation WHEN 1 THEN 1 else 0 END) as BIT) as ").oS("_cdatasync_deleted").oS(", ");

			for(int i = 0; i < columns.CM(); i ++) {
				text.oS(provider.QuoteIdentifier(columns.hx(i)));
				if(i != columns.CM() - 1) {
					text.oS(", ");
				}
			}
			text.oS(" from ");

			if(indexColumns != null && indexColumns.CM() > 0) {
				text.oS("(select *, ROW_NUMBER() over(partition by ");
				for(int j = 0; j < indexColumns.CM(); j ++) {
					text.oS(indexColumns.hx(j));
					if(j != indexColumns.CM() - 1) {
						text.oS(", ");
					}
				}
				// __$command_id breaks ties between changes that share a start LSN, so the newest
				// command within a transaction ranks first.
				text.oS(" order by __$start_lsn desc, __$command_id desc) as lastIndex from ").oS(changeTable);
				text.oS(" where __$operation != 3");
				if(!StringUtil2.ge(info.GetName())) {
					text.oS(" and __$start_lsn > ").oS(info.GetName());
				}
				if(!StringUtil2.ge(info.GetDescription())) {
					text.oS(" and __$start_lsn <= ").oS(info.GetDescription());
				}			
				text.oS(") temp where temp.lastIndex = 1");
			} else {
				text.oS(changeTable);
				text.oS(" where __$operation != 3");
				if(!StringUtil2.ge(info.GetName())) {
					text.oS(" and __$start_lsn > ").oS(info.GetName());
				}
				if(!StringUtil2.ge(info.GetDescription())) {
					text.oS(" and __$start_lsn <= ").oS(info.GetDescription());
				}
			}
			return text.ToString();
		}
	}

	/// <summary>
	/// Same change-table query as the basic builder, but the flag is inverted (0 for a delete) and
	/// each row also carries its commit time. The change table is joined to cdc.lsn_time_mapping,
	/// and sys.fn_cdc_map_lsn_to_time is converted to a datetimeoffset using the server's current
	/// offset.
	/// </summary>
	internal sealed class CdcTimedQueryBuilder : CdcReplicatorBase {

		public CdcTimedQueryBuilder(RealDbDataAccessBase dataAccess) : base(dataAccess) {}

		public override IResultSet ExecuteCdcQuery(IDataStatement dataStatement, QueryParameterCollection parameters) {
			// The base result, or null when the statement has no select, is always wrapped in a
			// SentinelResultSet.
			return new SentinelResultSet(base.ExecuteCdcQuery(dataStatement, parameters));
		}

		protected internal override string BuildChangeQuery(ProviderMetadata info, ItemList<string> columns, ItemList<string> indexColumns) {
			string changeTable = BuildTableKey(null, "cdc", info.GetAlias() + "_CT");			
			TextBuilder text = new TextBuilder();

			text.oS("select convert(varchar(32), __$start_lsn, 1) as ").oS("position").oS(", ");

			for(int i = 0; i < columns.CM(); i ++) {
				text.oS(provider.QuoteIdentifier(columns.hx(i)));
				if(i != columns.CM() - 1) {
					text.oS(", ");
				}
			}
			text.oS(", ");
			text.oS("cast ((CASE __$operation WHEN 1 THEN 0 else 1 END) as BIT) as ").oS("_cdatasync_active").oS(", ");
			// DATEPART(TZOFFSET, SYSDATETIMEOFFSET()) takes the offset in effect when the query
			// runs, not the offset at the time of the change.
			text.oS("TODATETIMEOFFSET(sys.fn_cdc_map_lsn_to_time([__$start_lsn]), DATEPART(TZOFFSET, SYSDATETIMEOFFSET())) as ").oS("_cdatasync_start");
			text.oS(" from ");
			if(indexColumns != null && indexColumns.CM() > 0) {
				text.oS("(select *, ROW_NUMBER() over(partition by ");
				for(int j = 0; j < indexColumns.CM(); j ++) {
					text.oS(indexColumns.hx(j));
					if(j != indexColumns.CM() - 1) {
						text.oS(", ");
					}
				}
				text.oS(" order by __$start_lsn desc, __$command_id desc) as lastIndex");
				text.oS(" from ").oS(changeTable);
				// The inner join keeps only changes whose start LSN has a row in
				// cdc.lsn_time_mapping.
				text.oS(" join cdc.lsn_time_mapping on ").oS(changeTable).oS(".[__$start_lsn]").oS(" = ");
				text.oS("cdc.lsn_time_mapping.start_lsn");
				text.oS(" where __$operation != 3");
				if(!StringUtil2.ge(info.GetName())) {
					text.oS(" and __$start_lsn > ").oS(info.GetName());
				}
				if(!StringUtil2.ge(info.GetDescription())) {
					text.oS(" and __$start_lsn <= ").oS(info.GetDescription());
				}			
				text.oS(") temp where temp.lastIndex = 1");
			} else {
				text.oS(changeTable);
				text.oS(" join cdc.lsn_time_mapping on ").oS(changeTable).oS(".[__$start_lsn]").oS(" = ");
				text.oS("cdc.lsn_time_mapping.start_lsn ");
 				text.oS("where __$operation != 3");
				if(!StringUtil2.ge(info.GetName())) {
					text.oS(" and __$start_lsn > ").oS(info.GetName());
				}
				if(!StringUtil2.ge(info.GetDescription())) {
					text.oS(" and __$start_lsn <= ").oS(info.GetDescription());
				}
			}
			return text.ToString();
		}
	}
}

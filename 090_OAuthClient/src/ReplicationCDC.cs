/*
 * Reads SQL Server change data capture for replication by turning a select on a source table into
 * a query over that table's capture table. CdcTableBase looks up capture settings through
 * sys.sp_cdc_help_change_data_capture and caches them per table name. It then rewrites the
 * incoming statement's columns and LSN range and asks a subclass's BuildChangeQuery for the SQL
 * text. CdcQueryBuilder keeps only the newest change per key, with a deleted flag.
 * CdcTimestampedSource keeps every change with its commit time and wraps its rows in CdcResultSet,
 * which adds synthetic trailing columns. Cached capture info is dropped after each executed
 * select, so each select reads the LSN range afresh.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace OAuthClient {
	// Base data retriever with common method
	internal abstract class CdcTableBase : ChangeTracker {
		/// <summary>
		/// Connection used for catalog lookups, statement creation, execution, identifier quoting
		/// and logging. The constructor sets it once, and all methods share it.
		/// </summary>
		protected internal DataAccessBase Context;
		/// <summary>
		/// Returns SQL text over the capture table for the given capture info, the captured columns
		/// to select and the key columns, which are null when the capture has no index columns. LSN
		/// bounds come from cdcInfo and are written into the text as literals, so the query runs
		/// without parameters.
		/// </summary>
		protected internal abstract string BuildChangeQuery(CdcInfo cdcInfo, ItemList<string> allColumn, ItemList<string> keyColumns);
		/// <summary>
		/// Cache of CdcInfo keyed by the quoted name from BuildTableName. An entry lives from the
		/// first GetCdcInfo call that finds a capture row until closeCdcInfo removes it.
		/// ExecuteSelect removes it after every run, and InvalidateCache removes it on request.
		/// </summary>
		private HeaderCollection tableCdcInfoDictionary = new HeaderCollection();

		public CdcTableBase(DataAccessBase mConnection) : base() {
			Context = mConnection;
		}

		/// <summary>
		/// Returns capture settings for a table and queries the server only on a cache miss. The
		/// key is built from the names as passed, before they are resolved against the catalog, so
		/// two spellings of one table get separate entries. A table with no capture row gets a new
		/// disabled CdcInfo that is not cached, so the next call queries again.
		/// </summary>
		public CdcInfo GetCdcInfo(string catalog, string schema, string table) {
            // Declared outside the try so the finally block can close whatever was opened, in the
            // order result first, then statement.
            EvdeFen.Sql.IResultSet result = null;
			EvdeFen.Sql.IDataStatement stmt = null;

			CdcInfo cdcInfo = new CdcInfo();
			String key = BuildTableName(catalog, schema, table);
            try {
                if (!tableCdcInfoDictionary.ContainsKey(key)) {
                    // When the catalog lookup finds exactly one table, its stored schema and table
                    // names replace the caller's for the procedure parameters. Zero or several
                    // matches keep the names as given.
                    EvdeFen.Sql.TableInfo[] sysTables = Context.GetTables(catalog, schema, table, new String[] { "table" });
                    if (sysTables != null && sysTables.Length == 1) {
                        schema = sysTables[0].GetSchemaName();
                        table = sysTables[0].GetTableName();
                    }
                    // The procedure call is built as pass-through text and run as an EXECUTE, with
                    // the schema and table bound as named parameters.
                    EvdeFen.Sql.SqlPassThroughStatement pts = new EvdeFen.Sql.SqlPassThroughStatement(null);
                    pts.SetSqlText("sys.sp_cdc_help_change_data_capture");
                    EvdeFen.Sql.QueryParameterCollection sysPrcParameters = new EvdeFen.Sql.QueryParameterCollection();
                    sysPrcParameters.Add(new EvdeFen.Sql.QueryParameter("@source_schema", schema));
                    sysPrcParameters.Add(new EvdeFen.Sql.QueryParameter("@source_name", table));
                    EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
                    builder.SetStatement(pts);
                    stmt = Context.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()), EvdeFen.Sql.QueryType.EXECUTE));
                    result = Context.ExecuteQuery(stmt, sysPrcParameters, 0);
                    // Columns are found by name. A column that is absent gets an index below zero,
                    // its value is skipped below, and the matching CdcInfo field stays unset.
                    ColumnInfoCollection mapper = new ColumnInfoCollection(result.GetMetadata());
                    int startLockColumn = mapper.IndexOfColumn("start_lsn", null);
                    int endLockColumn = mapper.IndexOfColumn("end_lsn", null);
                    int captureInstanceColumn = mapper.IndexOfColumn("capture_instance", null);
                    int keyColumnList = mapper.IndexOfColumn("index_column_list", null);
                    int columnList = mapper.IndexOfColumn("captured_column_list", null);

                    // Only the first returned row is read, so when the procedure reports several
                    // capture instances for the table, one is used.
                    if (result.Next()) {
                        cdcInfo.setIsEnabled(true);
                        if (captureInstanceColumn >= 0 && result.GetValue(captureInstanceColumn) != null) {
                            cdcInfo.setCaptureInstance((string)result.GetValue(captureInstanceColumn));
                        }
                        if (startLockColumn >= 0 && result.GetValue(startLockColumn) != null) {
                            // LSNs arrive as binary and are stored as uppercase hex text with a 0x
                            // prefix. This is the same shape the change queries produce for the
                            // check column and the shape CompareLsnPosition compares.
                            cdcInfo.setMinLsn("0x" + StringUtil2.byteArrayToHex((byte[])result.GetValue(startLockColumn)).ToUpper());
                        }
                        if (endLockColumn >= 0 && result.GetValue(endLockColumn) != null) {
                            cdcInfo.setMaxLsn("0x" + StringUtil2.byteArrayToHex((byte[])result.GetValue(endLockColumn)).ToUpper());
                        } else {
                            // Without an end_lsn value, the upper bound comes from the capture
                            // table itself. When that table is empty, it falls back to the start
                            // LSN.
                            cdcInfo.setMaxLsn(findEndLockPosition(cdcInfo.getCaptureInstance(), cdcInfo.getMinLsn()));
                        }
                        if (keyColumnList >= 0 && result.GetValue(keyColumnList) != null) {
                            // Both lists are split on commas. ExecuteSelect later searches the
                            // captured list for bracketed names.
                            cdcInfo.setKeyColumnList(StringUtil2.splitStringByDelimiter((string)result.GetValue(keyColumnList), ","));
                        }
                        if (columnList >= 0 && result.GetValue(columnList) != null) {
                            cdcInfo.setOriginalCdcColumnList(StringUtil2.splitStringByDelimiter((string)result.GetValue(columnList), ","));
                        }
                        // Caching here means GetMinLsn, GetMaxLsn and CompareLsnPosition reuse
                        // this one procedure call until the entry is removed.
                        tableCdcInfoDictionary.add(key, cdcInfo);
                    }
                }
            } catch (Exception e) {
                // Any failure, including a cast of an unexpected value type, is rethrown wrapped.
                // The finally block still closes the result before the statement.
                throw new MIRORELException("SQLServerCDC", "Get CDC info failed", e);
            } finally {
                if (result != null) {
                    result.Close();
                }
                if (stmt != null) {
                    stmt.Close();
                }
            }
			// Returns the cached instance when one exists, so later setMinLsn calls change the
			// cached entry. A table without a capture row gets the local, disabled instance.
			return tableCdcInfoDictionary.ContainsKey(key) ? ((CdcInfo)tableCdcInfoDictionary.get(key)) : cdcInfo;
		}

		// Base method of data execution and management of comparison fields.
		public virtual EvdeFen.Sql.IResultSet ExecuteSelect(EvdeFen.Sql.IDataStatement dataStatement, EvdeFen.Sql.QueryParameterCollection parameters)
{
            // Rewrites a select on a captured source table into a change query and runs it.
            // Statements without a select pass through untouched and return null. The order
            // matters: capture info is read first, the check-column parameter then overwrites its
            // min LSN, the subclass builds the text from that, and the cache entry is dropped only
            // after execution.
            EvdeFen.Sql.IResultSet result = null;

            if (dataStatement != null && dataStatement.GetQuery() != null && dataStatement.GetQuery().GetQuery() != null && dataStatement.GetQuery().GetQuery().GetSelect() != null) {
                EvdeFen.Sql.SqlTable table = dataStatement.GetQuery().GetQuery().GetSelect().GetTable();
                CdcInfo cdcInfo = GetCdcInfo(table.GetCatalog(), table.GetSchema(), table.GetName());
                // A table without capture throws below instead of running the original query.
                if (cdcInfo.isEnabled()) {
                    String schemaName = null;
                    String tableName = null;
                    ItemList<String> columns = null;
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selection = dataStatement.GetQuery().GetQuery().GetSelect().GetColumns();

                    // The table is resolved again so the column lookup uses the stored schema and
                    // table names. Anything other than exactly one match is an error.
                    EvdeFen.Sql.TableInfo[] sysTables = Context.GetTables(table.GetCatalog(), table.GetSchema(), table.GetName(), new String[] { "table" });
                    if (sysTables != null && sysTables.Length == 1) {
                        schemaName = sysTables[0].GetSchemaName();
                        tableName = sysTables[0].GetTableName();
                    } else {
                        throw new MIRORELException("[SQLServer CDC]", StringUtil2.format("The table {0} does not exist.", table.GetName()));
                    }
                    EvdeFen.Sql.ColumnInfo[] allCols = Context.GetColumns(null, schemaName, tableName, null);
                    // A lone * is expanded into every current table column so each one can be
                    // checked against the captured list. A * mixed with named columns is not
                    // expanded.
                    bool wildcard = selection.Size() == 1 && selection.Get(0) is EvdeFen.Sql.SqlWildcardColumn;
                    if (wildcard) {
                        selection.Clear();
                        // Create a general select column for all columns exist in the table.
                        foreach (EvdeFen.Sql.ColumnInfo sysColInfo in allCols) {
                            selection.Add(new EvdeFen.Sql.SqlGeneralColumn(sysColInfo.GetColumnName()));
                        }
                    }
                    if (selection.Size() > 0) {
                        // Holds captured column names in selection order. They become the select
                        // list of the change query.
                        columns = new ItemList<string>(selection.Size());
                        foreach (EvdeFen.Sql.SqlColumn selectCol in selection) {
                            // Columns without a name are looked up by their alias.
                            String colName = selectCol.GetColumnName() == null ? selectCol.GetAlias() : selectCol.GetColumnName();
                            int idx = StringUtil2.indexOf(cdcInfo.getOriginalCdcColumnList(), "[" + colName + "]");
                            // A column missing from the capture is dropped with a warning when it
                            // came from * expansion. When the caller named it explicitly, it is an
                            // error, so an explicit selection never silently loses a column.
                            if (idx == -1) {
                                if (wildcard) {
                                    Context.Log("SQLServerCDC WARNING: The `" + colName + "` column is a new column that does not exist in the SQLServer CDC captured columns.", LogLevel.WARN);
                                } else {
                                    throw new MIRORELException("SQLServerCDC", "The `" + colName + "` column is a new column that does not exist in the SQLServer CDC captured columns. Please remove it from the selection statement or add DropExisting option to ReplicateOptions.");
                                }
                            } else {
                                columns.Add(selectCol.GetColumnName());
                            }
                        }
                    }

                    // Get the key columns
                    ItemList<string> keyColumns = cdcInfo.getKeyColumnList() == null ? null : StringUtil2.getStartList(cdcInfo.getKeyColumnList());

                    // Rebuild the where clause
                    EvdeFen.Sql.SqlConditionNode criteria = dataStatement.GetQuery().GetQuery().GetSelect().GetCriteria();
                    // The incoming filter is read only for the value compared against the check
                    // column. That parameter becomes the lower LSN bound, replacing the start LSN
                    // on the cached CdcInfo, and the rest of the filter is not carried into the
                    // new query.
                    if (criteria != null) {
                        EvdeFen.Sql.QueryParameter param = ProviderUtilities.FindParameterFor(parameters, (EvdeFen.Sql.SqlValueExpression)ProviderUtilities.FindComparisonValue(criteria, "_cdatasync_checkcolumn", false));
                        // The value is checked here because BuildChangeQuery appends the min LSN
                        // straight into the SQL text. An empty value passes and removes the lower
                        // bound.
                        cdcInfo.setMinLsn(validateLsn(param.GetValueAsString()));
                    }
                    // The subclass receives the cached CdcInfo, holding the min LSN from the
                    // parameter and the max LSN read at lookup.
                    String query = BuildChangeQuery(cdcInfo, columns, keyColumns);
                    // The built text is parsed, regenerated through rebuildCompatibleQueryString
                    // and parsed again, so the statement carries a query in the parser's own form
                    // before it runs as a SELECT.
                    dataStatement.SetQuery(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(rebuildCompatibleQueryString(query)), EvdeFen.Sql.QueryType.SELECT));
                } else {
                    throw new MIRORELException("SQLServerCDC", "The CDC feature is disabled");
                }

                // Runs with no parameters because the LSN bounds are already literals in the
                // query.
                result = Context.ExecuteQuery(dataStatement, null, 0);

                // Dropping the entry after each run makes the next select or comparison re-read
                // the capture range. The min LSN set from the parameter above therefore does not
                // persist.
                closeCdcInfo(table.GetCatalog(), table.GetSchema(), table.GetName());
            }

			return result;
		}

		/// <summary>
		/// Empty body, so calling it has no effect on this reader.
		/// </summary>
		public void HandleNoOp(ItemList<object> addtionalParameterFactory, object parameterPlaceholder) {
		}

		/// <summary>
		/// Both LSN getters read through GetCdcInfo, so either may trigger the procedure call and
		/// cache its result.
		/// </summary>
		public string GetMinLsn(string catalog, string schemaName, string tableName) {
			return GetCdcInfo(catalog, schemaName, tableName).getMinLsn();
		}

		public string GetMaxLsn(string catalog, string schemaName, string tableName) {
			return GetCdcInfo(catalog, schemaName, tableName).getMaxLsn();
		}

		/// <summary>
		/// Returns the same name for every table. It matches the alias given to the LSN column in
		/// the built queries and the name ExecuteSelect searches for in the incoming filter.
		/// </summary>
		public string GetCheckColumnName(string catalog, string schemaName, string tableName) {
			return "_cdatasync_checkcolumn";
		}

		/// <summary>
		/// Only removes the cached capture info; the minimum value argument is not used.
		/// </summary>
		public void InvalidateCache(string catalog, string schema, string table, object minimumCheckValue) {
			closeCdcInfo(catalog, schema, table);
		}

		public bool IsChangeTrackingMode() {
			return false;
		}

		public virtual bool HasTimestampColumn()
        {
            return false;
        }

        public bool SupportsMerge() {
			return true;
		}

		// Method for replication manager to confirm checkcolumn moves forward
		public int CompareLsnPosition(string catalog, string schemaName, string tableName, object checkColumnValue) {
			if(checkColumnValue == null) {
				// Hopefully it won't happen... but set it to latest as a backup
				return DataAccessBase.LATEST;
			}
			// Both bounds come from the same cached CdcInfo, fetched on first use. The tests
			// compare hex text, so they rely on all three values being uppercase and equally long;
			// the cached ones are uppercased when read. Example with min 0x00A0 and max 0x00F0:
			// 0x0090 gives LATEST, 0x00B0 gives BEFORE_AFTER, and 0x00F0 or anything above it
			// gives EQUAL.
			string minLSN = GetMinLsn(catalog, schemaName, tableName);
			string maxLSN = GetMaxLsn(catalog, schemaName, tableName);
			String checkString = (String)checkColumnValue;

			if(checkString.StartsWith("0x") && minLSN.StartsWith("0x") && maxLSN.StartsWith("0x")) {
				if(minLSN.CompareTo(checkString) > 0) {
					// if it is smaller than the min, the CDC records pointer has been changed so we want them to clean it.
					return DataAccessBase.LATEST;
				} else if(checkString.CompareTo(maxLSN) < 0) {
					return DataAccessBase.BEFORE_AFTER;
				} else {
					return DataAccessBase.EQUAL;
				}
			} else {
				// Any bound or check value without the 0x prefix ends here with an error.
				throw new MIRORELException("ReplicationCore", "Unsupported status value. Position: " + checkColumnValue);
			}
		}

		// Remove the cdcInfo from cache
		private void closeCdcInfo(String catalog, String schema, String table) {
			// The key must be built exactly as in GetCdcInfo, or the entry would not be found.
			String key = BuildTableName(catalog, schema, table);
			if(tableCdcInfoDictionary.ContainsKey(key)) {
				tableCdcInfoDictionary.Remove(key);
			}
		}

		// Method to convert the schema.table or catalog.schema.table
		// to [catalog].[schema].[table]
		protected internal string BuildTableName(string catalog, string schema, string table) {
			// Empty or null catalog and schema parts are left out together with their dot.
			// Example: catalog null, schema cdc and table dbo_T_CT give the quoted schema, a dot
			// and the quoted table.
			StringBuilder sb = new StringBuilder();
			if(!StringUtil2.isNullOrEmpty(catalog)) {
				sb.Append(Context.quoteIdentifier(catalog)).Append(".");
			}
			if(!StringUtil2.isNullOrEmpty(schema)) {
				sb.Append(Context.quoteIdentifier(schema)).Append(".");
			}
			sb.Append(Context.quoteIdentifier(table));
			return sb.ToString();
		}

		/// <summary>
		/// tableName receives the capture instance name, whose changes live in the cdc schema table
		/// with the _CT suffix. Returns one of three things: the highest start LSN there as 0x hex;
		/// the given start LSN when the table has no rows, which makes the later range empty; or
		/// null if the query returns no row.
		/// </summary>
		private string findEndLockPosition(string tableName, string startLock) {
			EvdeFen.Sql.IDataStatement stmt = null;
			EvdeFen.Sql.IResultSet result = null;
			string endLockStr = null;

			string table = BuildTableName(null, "cdc", tableName + "_CT");
			try {

				// Any failure here is rethrown wrapped, and GetCdcInfo wraps it again.
				string sql = "SELECT max(__$start_lsn) FROM " + table;
				stmt = Context.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sql), EvdeFen.Sql.QueryType.SELECT));
				result = Context.ExecuteQuery(stmt, new EvdeFen.Sql.QueryParameterCollection(), 0);
				if(result.Next()) {
					if(result.GetValue(0) != null) {
						endLockStr = "0x" + StringUtil2.byteArrayToHex((byte[])result.GetValue(0)).ToUpper();
					} else {
						endLockStr = startLock;
					}
				}
			} catch(Exception e) {
				throw new MIRORELException("SqlServerCDC", "Failed to get the end position", e);
			} finally {
				if(result != null) {
					result.Close();
				}
				if(stmt != null) {
					stmt.Close();
				}
			}
			return endLockStr;
		}

		/// <summary>
		/// Parses the text and renders the statement back through SqlBuilder, so the SQL handed to
		/// the second parse is in the builder's output form.
		/// </summary>
		private string rebuildCompatibleQueryString(string query) {
			return SqlBuilder.CreateBuilder().Build(SqlParser.Parse(query).GetStatement());
		}

		// Accepts only an empty value or a hexadecimal log sequence number.
		private static string validateLsn(string lsn) {
			// Null and empty pass unchanged. Anything else must be 0x followed by at least one hex
			// digit in either case. For example, 0x00A1 passes, while 00A1 and 0x00G1 throw.
			if(!StringUtil2.isNullOrEmpty(lsn) && !System.Text.RegularExpressions.Regex.IsMatch(lsn, "^0x[0-9A-Fa-f]+$")) {
				throw new MIRORELException("SQLServerCDC", "Unsupported status value. Position: " + lsn);
			}
			return lsn;
		}
	}

	// Returns only the latest captured change of each key, with a deleted flag.
	internal sealed class CdcQueryBuilder : CdcTableBase {
		public CdcQueryBuilder(DataAccessBase mConnection) : base(mConnection) {
		}

		/// <summary>
		/// Builds the text in three parts: the check column and deleted flag, the requested columns
		/// in order, then the source. The check column uses CONVERT style 1, which renders binary
		/// as 0x-prefixed hex, matching what validateLsn accepts on the next run. Operation code 1,
		/// a delete, gives a deleted flag of 1.
		/// </summary>
		protected internal override string BuildChangeQuery(CdcInfo cdcInfo, ItemList<string> allColumn, ItemList<string> keyColumns) {
			String captureTable = BuildTableName(null, "cdc", cdcInfo.getCaptureInstance() + "_CT");

			StringBuilder querySb = new StringBuilder();

			// Get changes info
			querySb.Append("select ");
			querySb.Append("convert(varchar(32), __$start_lsn, 1) as ").Append("_cdatasync_checkcolumn").Append(", ");
			querySb.Append("cast ((CASE __$operation WHEN 1 THEN 1 else 0 END) as BIT) as ").Append("_cdatasync_deleted").Append(", ");

			// Requested columns are quoted through the connection. At least one is expected, since
			// the deleted flag ends with a comma.
			for(int i = 0; i < allColumn.Size(); i++) {
				querySb.Append(Context.quoteIdentifier(allColumn.Get(i)));
				if(i != allColumn.Size() - 1) {
					querySb.Append(", ");
				}
			}

			querySb.Append(" from ");
			// With key columns, ROW_NUMBER numbers each key's changes newest first, by LSN and
			// then by command id, and only row 1 is kept. Key names are written as they came from
			// index_column_list, without further quoting. Example: key id 5, inserted at a lower
			// LSN and updated at a higher one in the range, returns just the update row; if it was
			// deleted last, it returns the delete row with the flag set.
			if(keyColumns != null && keyColumns.Size() > 0) {
				querySb.Append("(select *, ROW_NUMBER() over(partition by ");
				for(int i = 0; i < keyColumns.Size(); i++) {
					querySb.Append(keyColumns.Get(i));
					if(i != keyColumns.Size() - 1) {
						querySb.Append(", ");
					}
				}
				querySb.Append(" order by __$start_lsn desc, __$command_id desc) as lastIndex from ").Append(captureTable);
				// Operation 3, the before image of an update, is excluded, so an update is seen
				// once as its after image.
				querySb.Append(" where __$operation != 3");
				// The lower bound is exclusive so the last processed LSN is not returned again.
				// The upper bound includes the max LSN read at lookup time, and either bound is
				// omitted when empty.
				if(!StringUtil2.isNullOrEmpty(cdcInfo.getMinLsn())) {
					querySb.Append(" and __$start_lsn > ").Append(cdcInfo.getMinLsn());
				}
				if(!StringUtil2.isNullOrEmpty(cdcInfo.getMaxLsn())) {
					querySb.Append(" and __$start_lsn <= ").Append(cdcInfo.getMaxLsn());
				}
				querySb.Append(") temp where temp.lastIndex = 1");
			} else {
				// Without key columns, every change in the range is returned, so one key can
				// appear several times.
				querySb.Append(captureTable);
				querySb.Append(" where __$operation != 3");
				if(!StringUtil2.isNullOrEmpty(cdcInfo.getMinLsn())) {
					querySb.Append(" and __$start_lsn > ").Append(cdcInfo.getMinLsn());
				}
				if(!StringUtil2.isNullOrEmpty(cdcInfo.getMaxLsn())) {
					querySb.Append(" and __$start_lsn <= ").Append(cdcInfo.getMaxLsn());
				}
			}

			return querySb.ToString();
		}
	}

	/// <summary>
	/// Change reader that returns every captured change in the range, not only the newest per key,
	/// together with its operation and commit time, and passes results through CdcResultSet. The
	/// two flags shape both the SQL select list and the wrapper's extra columns.
	/// </summary>
	internal sealed class CdcTimestampedSource : CdcTableBase {
		/// <summary>
		/// Either flag adds the operation-letter column to the query. CdcResultSet uses the same
		/// flags to choose its column layout.
		/// </summary>
		private bool includeDeleted;
		private bool includeReplicationOperation;

		public CdcTimestampedSource(DataAccessBase mConnection, bool qIncludeDeleted, bool qIncludeReplicationOperation) : base(mConnection) {
			includeDeleted = qIncludeDeleted;
			includeReplicationOperation = qIncludeReplicationOperation;
		}

		/// <summary>
		/// The base run is wrapped so readers see the extra columns from CdcResultSet. A statement
		/// without a select hands a null result to the wrapper.
		/// </summary>
		public override EvdeFen.Sql.IResultSet ExecuteSelect(EvdeFen.Sql.IDataStatement dataStatement, EvdeFen.Sql.QueryParameterCollection parameters) {
			return new CdcResultSet(base.ExecuteSelect(dataStatement, parameters), includeDeleted, includeReplicationOperation);
		}

		/// <summary>
		/// Column order is the check column, the requested columns, the optional operation letter,
		/// the active flag and the start time. CdcResultSet finds the check and operation columns
		/// by name. Key columns are ignored by this builder.
		/// </summary>
		protected internal override string BuildChangeQuery(CdcInfo cdcInfo, ItemList<string> allColumn, ItemList<string> keyColumns) {
			String captureTable = BuildTableName(null, "cdc", cdcInfo.getCaptureInstance() + "_CT");
			StringBuilder query = new StringBuilder();

			// Get changes info
			query.Append("select ");
			query.Append("convert(varchar(32), __$start_lsn, 1) as ").Append("_cdatasync_checkcolumn").Append(", ");

			for(int i = 0; i < allColumn.Size(); i++) {
				query.Append(Context.quoteIdentifier(allColumn.Get(i)));
				if(i != allColumn.Size() - 1) {
					query.Append(", ");
				}
			}
			query.Append(", ");

			if(includeDeleted||includeReplicationOperation) {
				// Operation 1 maps to D, 2 to I, and 3 or 4 to U. Because 3 is filtered out below,
				// an update appears once, as U.
				query.Append("cast ((CASE __$operation WHEN 1 THEN 'D' WHEN 2 THEN 'I' WHEN 3 THEN 'U' WHEN 4 THEN 'U' END) as VARCHAR) as ").Append("_cdatasync_operation").Append(", ");
			}

			// _cdatasync_active is 0 for deletes and 1 otherwise. _cdatasync_start is the LSN's
			// commit time from fn_cdc_map_lsn_to_time, tagged with the server's current UTC offset
			// rather than the offset in force when the change was made.
			query.Append("cast ((CASE __$operation WHEN 1 THEN 0 else 1 END) as BIT) as ").Append("_cdatasync_active").Append(", ")
				 .Append("TODATETIMEOFFSET(sys.fn_cdc_map_lsn_to_time([__$start_lsn]), DATEPART(TZOFFSET, SYSDATETIMEOFFSET())) as ").Append("_cdatasync_start");

			query.Append(" from ");
			query.Append(captureTable);
			// The inner join with cdc.lsn_time_mapping keeps only changes whose start LSN has a
			// mapping row.
			query.Append(" join cdc.lsn_time_mapping on ")
				.Append(captureTable).Append(".[__$start_lsn]")
				.Append(" = ")
				.Append("cdc.lsn_time_mapping.start_lsn ");

			// Uses the same bounds as the other builder: exclusive min and inclusive max, each
			// skipped when empty.
			query.Append("where __$operation != 3");
			if(!StringUtil2.isNullOrEmpty(cdcInfo.getMinLsn())) {
				query.Append(" and __$start_lsn > ").Append(cdcInfo.getMinLsn());
			}
			if(!StringUtil2.isNullOrEmpty(cdcInfo.getMaxLsn())) {
				query.Append(" and __$start_lsn <= ").Append(cdcInfo.getMaxLsn());
			}

			return query.ToString();
		}

		/// <summary>
		/// True because this builder always emits the _cdatasync_start column.
		/// </summary>
		public override bool HasTimestampColumn() {
			return true;
		}
	}

    /// <summary>
    /// Wraps a change result and exposes it with extra trailing columns, chosen by its flags:
    /// _cdatasync_end, which always reads as null, and _cdatasync_version, which copies the check
    /// column. Row movement, close and paging go straight to the wrapped set. Only metadata and
    /// value lookup are remapped, through the index table built in GetMetadata.
    /// </summary>
    internal sealed class CdcResultSet : IResultSet {
		/// <summary>
		/// Built on the first GetMetadata call and reused afterwards.
		/// </summary>
		private MetaInfo[] meta = null; 
		private IResultSet original;
		/// <summary>
		/// Position of the synthetic _cdatasync_end column, or -1 when the layout has none.
		/// GetValue answers null for it without touching the wrapped set.
		/// </summary>
		private int columnOfEnd = -1;
		/// <summary>
		/// Position of the operation column in the wrapped set, found by name in GetMetadata.
		/// </summary>
		private int columnOfReplicationOperation = -1;
		/// <summary>
		/// Position of the appended _cdatasync_version column in the exposed layout, or -1 when the
		/// layout has none.
		/// </summary>
		private int columnOfCheckColumn;
		/// <summary>
		/// Maps each exposed column index to the wrapped set's index, with -1 marking the null end
		/// column. It is null until GetMetadata runs, so GetMetadata must be called before
		/// GetValue.
		/// </summary>
		private int[] mapper;

		private bool includeDeleted;
		private bool includeReplicationOperation;

		public CdcResultSet(IResultSet org, bool qIncludeDeleted, bool qIncludeReplicationOperation) : base() {
			original = org;
			columnOfEnd = -1;
			columnOfReplicationOperation = -1;
			columnOfCheckColumn = -1;
			includeDeleted = qIncludeDeleted;
			includeReplicationOperation = qIncludeReplicationOperation;
		}

		/// <summary>
		/// Navigation is forwarded unchanged, so row positions match the wrapped set.
		/// </summary>
		public bool Previous() {
			return original.Previous();
		}

		public bool Next() {
			return original.Next();
		}

		public bool Absolute(int row) {
			return original.Absolute(row);
		}

		public void Close()
        {
            original.Close();
        }

        public ColumnInfo[] GetMetadata()
        {
            if (meta == null)
            {
                // Table naming for the synthetic columns is taken from the first wrapped column,
                // which in the query built here is the check column. Every copied column is marked
                // read-only and non-key, whatever the source reported.
                ColumnInfo[] columnInfos = original.GetMetadata();
                string catalog = columnInfos[0].GetCatalogName();
                string schema = columnInfos[0].GetSchemaName();
                string table = columnInfos[0].GetTableName();
                string alias = columnInfos[0].GetTableAlias();

                int newSize;
                int newMapSize;
                // There are three layouts. With the operation flag, one column is added:
                // _cdatasync_version. With only the deleted flag, two are added: _cdatasync_end,
                // then _cdatasync_version. With neither flag, one is added: _cdatasync_end.
                if (includeReplicationOperation)
                {
                    newSize = columnInfos.Length + 1;
                    newMapSize = columnInfos.Length + 1;
                }
                else if (includeDeleted)
                {
                    newSize = columnInfos.Length + 2;
                    newMapSize = columnInfos.Length + 2;
                }
                else
                {
                    newSize = columnInfos.Length + 1;
                    newMapSize = columnInfos.Length + 1;
                }

                MetaInfo[] newMeta = new MetaInfo[newSize];
                mapper = new int[newMapSize];

                if (includeReplicationOperation)
                {
                    // Example: wrapped columns _cdatasync_checkcolumn, id, name,
                    // _cdatasync_operation, _cdatasync_active and _cdatasync_start give seven
                    // exposed columns. Index 6 is _cdatasync_version, which maps to wrapped index
                    // 0.
                    columnOfCheckColumn = newSize - 1;
                    // Copy existing column metadata
                    for (int i = 0; i < columnInfos.Length; i++)
                    {
                        ColumnInfo colInfo = columnInfos[i];
                        newMeta[i] = new MetaInfo(
                                i,
                                colInfo.GetCatalogName(),
                                colInfo.GetSchemaName(),
                                colInfo.GetTableName(),
                                colInfo.GetTableName(),
                                colInfo.GetColumnName(),
                                colInfo.GetColumnName(),
                                colInfo.GetDataType(),
                                colInfo.GetBinaryDataType(),
                                colInfo.GetColumnSize(),
                                colInfo.GetPrecision(),
                                colInfo.GetScale(),
                                false, // isAutoIncrement
                                false, // isCaseSensitive
                                false, // isNullable
                                true, // isReadOnly
                                false, // isPrimaryKey
                                false, // isKey
                                false, // isSearchable
                                colInfo.GetDescription(),
                                colInfo.GetReference(),
                                InfoUtilities.GetExtraInfo(colInfo)
                        );
                        mapper[i] = i;

                        // Only the operation and check columns are looked up. The operation column
                        // keeps its own position, and the check column's wrapped position is
                        // stored in the version column's slot.
                        if (StringUtil2.equals(newMeta[i].GetColumnName(), "_cdatasync_operation"))
                        {
                            columnOfReplicationOperation = i;
                            mapper[columnOfReplicationOperation] = columnOfReplicationOperation;
                        }else if (StringUtil2.equals(newMeta[i].GetColumnName(), "_cdatasync_checkcolumn") || StringUtil2.equals(newMeta[i].GetColumnName(), "_cdatasync_checkcolumn"))
                        {
                            mapper[columnOfCheckColumn] = i;
                        }
                    }

                    // Append META columns
                    newMeta[columnOfCheckColumn] = new MetaInfo(
                            mapper[columnOfCheckColumn],
                            catalog,
                            schema,
                            table,
                            alias,
                            "_cdatasync_version",
                            "_cdatasync_version",
                            (int)System.Data.DbType.String, 0,
                            100, // columnSize
                            0, // precision
                            0, // scale
                            false, // isAutoIncrement
                            false, // isCaseSensitive
                            false, // isNullable
                            true, // isReadOnly
                            false, // isPrimaryKey
                            false, // isKey
                            false, // isSearchable
                            null, // description
                            null, // reference
                            null  // extraInfo
                    );

                    // The operation column's metadata is replaced so its type and size match the
                    // synthetic columns, while it still reads from its own wrapped index.
                    newMeta[columnOfReplicationOperation] = new MetaInfo(
                            mapper[columnOfReplicationOperation],
                            catalog,
                            schema,
                            table,
                            alias,
                            "_cdatasync_operation",
                            "_cdatasync_operation",
                            (int)System.Data.DbType.String, 0,
                            100, // columnSize
                            0, // precision
                            0, // scale
                            false, // isAutoIncrement
                            false, // isCaseSensitive
                            false, // isNullable
                            true, // isReadOnly
                            false, // isPrimaryKey
                            false, // isKey
                            false, // isSearchable
                            null, // description
                            null, // reference
                            null  // extraInfo
                    );
                    meta = newMeta;
                }else if (includeDeleted)
                {
                    // Example with the same six wrapped columns: index 6 is _cdatasync_end, always
                    // null, and index 7 is _cdatasync_version, which reads wrapped index 0.
                    columnOfEnd = columnInfos.Length;
                    columnOfCheckColumn = columnInfos.Length + 1;
                    // Copy existing column metadata
                    for (int i = 0; i < columnInfos.Length; i++)
                    {
                        ColumnInfo colInfo = columnInfos[i];
                        newMeta[i] = new MetaInfo(
                                i,
                                colInfo.GetCatalogName(),
                                colInfo.GetSchemaName(),
                                colInfo.GetTableName(),
                                colInfo.GetTableName(),
                                colInfo.GetColumnName(),
                                colInfo.GetColumnName(),
                                colInfo.GetDataType(),
                                colInfo.GetBinaryDataType(),
                                colInfo.GetColumnSize(),
                                colInfo.GetPrecision(),
                                colInfo.GetScale(),
                                false, // isAutoIncrement
                                false, // isCaseSensitive
                                false, // isNullable
                                true, // isReadOnly
                                false, // isPrimaryKey
                                false, // isKey
                                false, // isSearchable
                                colInfo.GetDescription(),
                                colInfo.GetReference(),
                                InfoUtilities.GetExtraInfo(colInfo)
                        );

                        mapper[i] = i;

                        if (StringUtil2.equals(newMeta[i].GetColumnName(), "_cdatasync_operation"))
                        {
                            columnOfReplicationOperation = i;
                            mapper[columnOfReplicationOperation] = columnOfReplicationOperation;
                        }else if (StringUtil2.equals(newMeta[i].GetColumnName(), "_cdatasync_checkcolumn") || StringUtil2.equals(newMeta[i].GetColumnName(), "_cdatasync_checkcolumn"))
                        {
                            mapper[columnOfCheckColumn] = i;
                        }
                    }
                    // This -1 is never used to read, because GetValue returns null for this index
                    // before consulting the map.
                    mapper[columnOfEnd] = -1;

                    // Append META columns
                    newMeta[columnOfEnd] = new MetaInfo(
                            columnOfEnd,
                            catalog,
                            schema,
                            table,
                            alias,
                            "_cdatasync_end",
                            "_cdatasync_end",
                            (int)System.Data.DbType.DateTime, 0,
                            2, // columnSize
                            0, // precision
                            0, // scale
                            false, // isAutoIncrement
                            false, // isCaseSensitive
                            false, // isNullable
                            true, // isReadOnly
                            false, // isPrimaryKey
                            false, // isKey
                            false, // isSearchable
                            null, // description
                            null, // reference
                            null  // extraInfo
                    );

                    newMeta[columnOfCheckColumn] = new MetaInfo(
                            mapper[columnOfCheckColumn],
                            catalog,
                            schema,
                            table,
                            alias,
                            "_cdatasync_version",
                            "_cdatasync_version",
                            (int)System.Data.DbType.String, 0,
                            100, // columnSize
                            0, // precision
                            0, // scale
                            false, // isAutoIncrement
                            false, // isCaseSensitive
                            false, // isNullable
                            true, // isReadOnly
                            false, // isPrimaryKey
                            false, // isKey
                            false, // isSearchable
                            null, // description
                            null, // reference
                            null  // extraInfo
                    );

                    newMeta[columnOfReplicationOperation] = new MetaInfo(
                            mapper[columnOfReplicationOperation],
                            catalog,
                            schema,
                            table,
                            alias,
                            "_cdatasync_operation",
                            "_cdatasync_operation",
                            (int)System.Data.DbType.String, 0,
                            100, // columnSize
                            0, // precision
                            0, // scale
                            false, // isAutoIncrement
                            false, // isCaseSensitive
                            false, // isNullable
                            true, // isReadOnly
                            false, // isPrimaryKey
                            false, // isKey
                            false, // isSearchable
                            null, // description
                            null, // reference
                            null  // extraInfo
                    );
                    meta = newMeta;
                }
                else
                {
                    // Copy existing column metadata
                    for (int i = 0; i < columnInfos.Length; i++) {
                        ColumnInfo colInfo = columnInfos[i];
                        newMeta[i] = new MetaInfo(
                                i,
                                colInfo.GetCatalogName(),
                                colInfo.GetSchemaName(),
                                colInfo.GetTableName(),
                                colInfo.GetTableName(),
                                colInfo.GetColumnName(),
                                colInfo.GetColumnName(),
                                colInfo.GetDataType(),
                                colInfo.GetBinaryDataType(),
                                colInfo.GetColumnSize(),
                                colInfo.GetPrecision(),
                                colInfo.GetScale(),
                                false, // isAutoIncrement
                                false, // isCaseSensitive
                                false, // isNullable
                                true, // isReadOnly
                                false, // isPrimaryKey
                                false, // isKey
                                false, // isSearchable
                                colInfo.GetDescription(),
                                colInfo.GetReference(),
                                InfoUtilities.GetExtraInfo(colInfo)
                        );

                        mapper[i] = i;
                    }

                    // With neither flag, the end column sits right after the copied ones, no
                    // version column is added, and columnOfCheckColumn stays -1.
                    columnOfEnd = columnInfos.Length;
                    mapper[columnOfEnd] = -1;
                    // Append META columns
                    newMeta[columnOfEnd] = new MetaInfo(
                            columnOfEnd,
                            catalog,
                            schema,
                            table,
                            alias,
                            "_cdatasync_end",
                            "_cdatasync_end",
                            (int)System.Data.DbType.DateTime, 0,
                            2, // columnSize
                            0, // precision
                            0, // scale
                            false, // isAutoIncrement
                            false, // isCaseSensitive
                            false, // isNullable
                            true, // isReadOnly
                            false, // isPrimaryKey
                            false, // isKey
                            false, // isSearchable
                            null, // description
                            null, // reference
                            null  // extraInfo
                    );
                    meta = newMeta;
                }
            }
            return meta;
        }

        public object GetValue(int idx) {
            // Delegates to the two-argument overload with -99 as the target type.
            return GetValue(idx, -99);
        }

        public object GetValue(int idx, int targetType) {
			if(idx == columnOfEnd) { // Only end will return null since we only discard the except value.
				return null;
			}
			// Every other index is translated through mapper, so the version column returns the
			// wrapped check column's value.
			return original.GetValue(mapper[idx], targetType);
		}

		public int GetColumnCount() {
			// Reports zero until GetMetadata has built the layout.
			return meta != null ? meta.Length : 0;
		}

		public int GetRowsAffected() {
			return original.GetRowsAffected();
		}

		public void AddNextPageWatcher(INextPageWatcher watcher) {
			original.AddNextPageWatcher(watcher);
		}
	}
}

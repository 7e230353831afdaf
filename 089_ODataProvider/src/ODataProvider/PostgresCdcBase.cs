/*
 * Reads one PostgreSQL table's row changes from a logical replication slot through
 * pg_logical_slot_peek_changes and returns them as result sets. PostgresCdcBase first reads the
 * slot's decoding plugin, accepting only test_decoding or wal2json. It then caches, per table key,
 * the first and last xid pending in the slot, finds the LSN of the xid to resume from, and runs a
 * subclass-built change query whose rows go into a ReplicationResultSet with a matching parser.
 * CommitPosition drops the cached range and advances the slot with pg_logical_slot_get_changes
 * past changes older than the retention cut-off. TimestampedPostgresCdc also passes commit lines
 * and timestamps and wraps the rows in CdcResultSet, which adds columns for active, start, end,
 * operation and version. GetPositionInfo has to run first, directly or through CreateResultSet,
 * because it sets DecodingPlugin, which ConsumeExpiredChanges and FindLastExpiredLsn read.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Data;

namespace ODataProvider
{
	internal abstract partial class PostgresCdcBase : CdcProviderBase
	{
		/// <summary>
		/// Every slot query runs on this connection; each method closes its own statements except
		/// the pair handed to ReplicationResultSet.
		/// </summary>
		protected internal CdcConnection Connection;

		/// <summary>
		/// Spliced into every slot query as a SQL literal, always passed through EscapeLiteral
		/// first.
		/// </summary>
		protected internal string LogicalSlotName;

		/// <summary>
		/// Kept as text and spliced into the interval expression in ConsumeExpiredChanges, for
		/// example "3" gives INTERVAL '-3 day '.
		/// </summary>
		protected internal string RetentionDays;

		/// <summary>
		/// Only LogMessage reads this; when it or its logger is null, messages are dropped.
		/// </summary>
		private IDataConnection dataConnection;

		/// <summary>
		/// Null until GetPositionInfo reads it from pg_replication_slots; after that every later
		/// call on this instance reuses it.
		/// </summary>
		protected internal string DecodingPlugin;

		/// <summary>
		/// Returns the SQL that reads this table's changes; lsn is the value CreateResultSet found
		/// for the resume xid, null when no row matched.
		/// </summary>
		protected internal abstract string BuildChangeQuery(string slotName, SqlTable table, string plugin, string lsn);

		/// <summary>
		/// Holds one CdcXidRange per key from GetCacheKey; GetPositionInfo fills it and
		/// CommitPosition removes the entry.
		/// </summary>
		private ArgumentList xidRanges = new ArgumentList();

		/// <summary>
		/// DecodingPlugin is left null here so the first GetPositionInfo call queries it.
		/// </summary>
		public PostgresCdcBase(CdcConnection connection, string slotName, string retentionDays, IDataConnection dataConnection)
		{
			Connection = connection;
			LogicalSlotName = slotName;
			RetentionDays = retentionDays;
			this.dataConnection = dataConnection;
		}

		/// <summary>
		/// The peek calls read the slot without consuming it. The range is computed only once per
		/// key until CommitPosition clears it, so repeated calls return the same xids even if new
		/// changes arrive. BeginXid is the xid of the first row the peek returns, and EndXid is the
		/// xid of the highest-LSN change. When the slot holds nothing, both become "-1".
		/// </summary>
		public CdcXidRange GetPositionInfo(string catalog, string schema, string table)
		{
			IResultSet resultSet = null;
			IDataStatement dataStatement = null;
			if (StringUtil.Nm(LogicalSlotName))
			{
				throw new ConnectorException("[PGSQL CDC]", "The 'LogicalReplicationSlot' property cannot be empty");
			}
			if (DecodingPlugin == null)
			{
				try
				{
					// Reading the plugin runs only on the first call. If no slot has this name, no
					// row comes back, DecodingPlugin stays null, and the check below throws.
					string cmd = "select plugin from pg_replication_slots where slot_name = '" + EscapeLiteral(LogicalSlotName) + "'";
					dataStatement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(cmd), 1));
					resultSet = Connection.ExecuteQuery(dataStatement, null, 8);
					if (resultSet.Next())
					{
						DecodingPlugin = (string)resultSet.GetValue(0);
					}
				}
				catch (Exception ex)
				{
					throw new ConnectorException("[PGSQL CDC]", "Failed to get the plugin, error: " + StringUtil.CJ(ex), ex);
				}
				finally
				{
					// Close errors are swallowed so they cannot replace the result or the
					// exception being thrown.
					if (resultSet != null)
					{
						try
						{
							resultSet.Close();
						}
						catch (Exception)
						{
						}
					}
					if (dataStatement != null)
					{
						try
						{
							dataStatement.Close();
						}
						catch (Exception)
						{
						}
					}
				}
			}
			if (StringUtil.Nm(DecodingPlugin))
			{
				throw new ConnectorException("[PGSQL CDC]", "The decoding plugin of slot cannot be empty");
			}
			// Only these two plugins have a parser and query forms in this code; any other plugin
			// stops here.
			if (!StringUtil.TL(DecodingPlugin, "test_decoding") && !StringUtil.TL(DecodingPlugin, "wal2json"))
			{
				throw new ConnectorException("[PGSQL CDC]", "Unsupported decoding plugin: " + DecodingPlugin);
			}
			string key = GetCacheKey(catalog, schema, table);
			// The peek queries are not filtered by table, so each key gets the slot-wide range as
			// it stood at that key's first call.
			if (!xidRanges.ContainsKey(key))
			{
				CdcXidRange range = new CdcXidRange();
				range.SchemaName = schema;
				range.TableName = table;
				try
				{
					// NULL, NULL means no LSN or change-count limit. Without ORDER BY, "limit 1"
					// takes the first row the function yields.
					string cmd2 = "select xid from pg_logical_slot_peek_changes('" + EscapeLiteral(LogicalSlotName) + "', NULL, NULL) limit 1";
					dataStatement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(cmd2), 1));
					resultSet = Connection.ExecuteQuery(dataStatement, null, 8);
					if (resultSet.Next())
					{
						range.BeginXid = (string)resultSet.GetValue(0);
					}
				}
				catch (Exception ex)
				{
					throw new ConnectorException("[PGSQL CDC]", "Failed to get the CDC info, error: " + StringUtil.CJ(ex), ex);
				}
				finally
				{
					if (resultSet != null)
					{
						try
						{
							resultSet.Close();
						}
						catch (Exception)
						{
						}
					}
					if (dataStatement != null)
					{
						try
						{
							dataStatement.Close();
						}
						catch (Exception)
						{
						}
					}
				}
				try
				{
					// The last xid is looked up only when a begin xid was found; otherwise the
					// slot counts as empty.
					if (!StringUtil.Nm(range.BeginXid))
					{
						string cmd3 = "select xid from pg_logical_slot_peek_changes('" + EscapeLiteral(LogicalSlotName) + "', NULL, NULL) order by lsn desc limit 1";
						dataStatement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(cmd3), 1));
						resultSet = Connection.ExecuteQuery(dataStatement, null, 8);
						if (resultSet.Next())
						{
							range.EndXid = (string)resultSet.GetValue(0);
						}
					}
					else
					{
						// "-1" is the empty-slot marker that CompareChangeVersion and
						// ConsumeExpiredChanges test for.
						range.BeginXid = "-1";
						range.EndXid = range.BeginXid;
					}
				}
				catch (Exception ex)
				{
					throw new ConnectorException("[PGSQL CDC]", "Failed to get the CDC info, error: " + StringUtil.CJ(ex), ex);
				}
				finally
				{
					if (resultSet != null)
					{
						try
						{
							resultSet.Close();
						}
						catch (Exception)
						{
						}
					}
					if (dataStatement != null)
					{
						try
						{
							dataStatement.Close();
						}
						catch (Exception)
						{
						}
					}
				}
				LogMessage("Query CDC information completed. Begin xid: " + range.BeginXid + ", End xid: " + range.EndXid, ChangeCaptureAccess.ano);
				xidRanges.S(key, range);
			}
			return (CdcXidRange)xidRanges.B(key);
		}

		public void RegisterCallback(ItemList2<object> callbacks, object state)
		{
		}

		/// <summary>
		/// Goes through GetPositionInfo, so the first call for a table may run the slot queries.
		/// </summary>
		public string GetBeginXid(string catalog, string schema, string table)
		{
			return GetPositionInfo(catalog, schema, table).BeginXid;
		}

		public string GetEndXid(string catalog, string schema, string table)
		{
			return GetPositionInfo(catalog, schema, table).EndXid;
		}

		/// <summary>
		/// CdcResultSet looks for a column with this name to fill its version column.
		/// </summary>
		public string GetXidColumnName(string catalog, string schema, string table)
		{
			return "xid";
		}

		/// <summary>
		/// Resolves the table named in the select and loads its columns. It then picks the selected
		/// columns, chooses the xid to resume from, looks up that xid's highest LSN, and runs the
		/// plugin-specific change query. The returned ReplicationResultSet receives the open
		/// statement and result set and does not close them here.
		/// </summary>
		public virtual IResultSet CreateResultSet(IDataStatement statement, QueryParameterCollection parameters)
		{
			SqlTable sqlTable = statement.GetQuery().GetQuery().GetSelect()
				.GetTable();
			ColumnInfo[] columns = Connection.GetColumns(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName(), null);
			if (columns == null || columns.Length == 0)
			{
				// The columns can't be found, so no change rows could be mapped; this stops before
				// any slot query runs.
				throw new ConnectorException("[PGSQL CDC]", "All columns can not be found in source." + sqlTable.GetFullName());
			}
			// Names are rebuilt from the source's column info, so the cache key and change query
			// use the names as the server reports them rather than as written in the query.
			string tableName = columns[0].GetTableName();
			sqlTable = SqlTable.CreateBuilder(columns[0].GetCatalogName(), columns[0].GetSchemaName(), tableName).Build();
			CdcXidRange range = GetPositionInfo(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName());
			// Stays null when the select lists no columns.
			ColumnInfo[] selectedColumns = null;
			SqlCollection<SqlColumn> queryColumns = statement.GetQuery().GetQuery().GetSelect()
				.GetColumns();
			if (queryColumns != null && queryColumns.Size() > 0)
			{
				// A lone wildcard selects every column. Any other list is matched by name, and
				// mixing a wildcard with named columns throws.
				if (queryColumns.Size() == 1 && queryColumns.Get(0) is SqlWildcardColumn)
				{
					selectedColumns = columns;
				}
				else
				{
					selectedColumns = new ColumnInfo[queryColumns.Size()];
					for (int i = 0; i < selectedColumns.Length; i++)
					{
						SqlColumn sqlColumn = queryColumns.Get(i);
						if (sqlColumn is SqlWildcardColumn)
						{
							throw new ConnectorException("[PGSQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + sqlTable.GetFullName());
						}
						string columnName = sqlColumn.GetColumnName();
						// A name with no matching column leaves a null entry at that position in
						// selectedColumns.
						foreach (ColumnInfo columnInfo in columns)
						{
							if (StringUtil.TL(columnInfo.GetColumnName(), columnName))
							{
								selectedColumns[i] = columnInfo;
								break;
							}
						}
					}
				}
			}
			string xid = null;
			// Parameter 0 carries the xid to resume from. If it is missing, null, or its value
			// fails the Nm check, the cached BeginXid is used instead.
			xid = ((parameters == null || parameters.Size() == 0 || parameters.Get(0) == null || StringUtil.Nm((string)parameters.Get(0).GetOriginalValue())) ? range.BeginXid : ((string)parameters.Get(0).GetOriginalValue()));
			// With no begin xid, an empty ReplicationResultSet is returned, with no statement,
			// rows or parser.
			if (range.BeginXid == null || statement == null || statement.GetQuery() == null || statement.GetQuery().GetQuery() == null || statement.GetQuery().GetQuery().GetSelect() == null)
			{
				return new ReplicationResultSet(selectedColumns, columns, null, null, null);
			}
			string lsn = null;
			IResultSet resultSet = null;
			IDataStatement dataStatement = null;
			try
			{
				// Finds where the resume xid's last change sits in the slot. If no row matches,
				// lsn stays null and BuildChangeQuery reads from the start of the slot.
				string cmd = "select lsn from pg_logical_slot_peek_changes('" + EscapeLiteral(LogicalSlotName) + "', NULL, NULL) where xid='" + EscapeLiteral(xid) + "' order by lsn desc limit 1";
				dataStatement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(cmd), 1));
				resultSet = Connection.ExecuteQuery(dataStatement, null, 8);
				if (resultSet.Next())
				{
					lsn = (string)resultSet.GetValue(0);
				}
			}
			catch (Exception ex)
			{
				throw new ConnectorException("[PGSQL CDC]", "Failed to get the log lsn, error: " + StringUtil.CJ(ex), ex);
			}
			finally
			{
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (dataStatement != null)
				{
					try
					{
						dataStatement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			string cmd2 = null;
			ChangeLogParser parser = null;
			if (StringUtil.TL(DecodingPlugin, "test_decoding"))
			{
				cmd2 = BuildChangeQuery(LogicalSlotName, sqlTable, DecodingPlugin, lsn);
				// The parser gets the length of the "table <name>: " prefix that the change query
				// matches with LIKE. For a qualified name of 8 characters this is 6 + 8 + 2 = 16.
				parser = new TestDecodingParser(("table " + GetQualifiedTableName(sqlTable) + ": ").Length);
			}
			else if (StringUtil.TL(DecodingPlugin, "wal2json"))
			{
				cmd2 = BuildChangeQuery(LogicalSlotName, sqlTable, DecodingPlugin, lsn);
				parser = new Wal2JsonParser();
			}
			LogMessage("Use plugin: " + DecodingPlugin, ChangeCaptureAccess.ann);
			try
			{
				// dataStatement and resultSet are reassigned here; their earlier values were
				// closed in the finally above.
				dataStatement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(cmd2), 1));
				resultSet = Connection.ExecuteQuery(dataStatement, null, 0);
				return new ReplicationResultSet(selectedColumns, columns, dataStatement, resultSet, parser);
			}
			catch (Exception ex)
			{
				// On failure this method still owns both objects, so it closes them before
				// wrapping the error.
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (dataStatement != null)
				{
					try
					{
						dataStatement.Close();
					}
					catch (Exception)
					{
					}
				}
				throw new ConnectorException("[PGSQL CDC]", "Failed to execute CDC replication, error: " + StringUtil.CJ(ex), ex);
			}
		}

		/// <summary>
		/// Expired changes are consumed first. The cached range is then dropped, so the next
		/// GetPositionInfo re-reads the slot from its new start.
		/// </summary>
		public void CommitPosition(string catalog, string schema, string table, object position)
		{
			ConsumeExpiredChanges(position);
			string key = GetCacheKey(catalog, schema, table);
			if (xidRanges.ContainsKey(key))
			{
				xidRanges.Remove(key);
			}
		}

		public bool SupportsRestart()
		{
			return true;
		}

		public bool SupportsPositionTracking()
		{
			return true;
		}

		public bool RequiresFullRefresh()
		{
			return false;
		}

		/// <summary>
		/// A null version gives anw and an empty slot, with BeginXid "-1", gives anx. Otherwise the
		/// result is anv when the version is "-1" or when Tk(beginXid) minus Tk(version) is at most
		/// 1, and anw when the gap is larger.
		/// </summary>
		public int CompareChangeVersion(string catalog, string schema, string table, object version)
		{
			if (version == null)
			{
				return ChangeCaptureAccess.anw;
			}
			string beginXid = GetBeginXid(catalog, schema, table);
			if (beginXid.Equals("-1"))
			{
				return ChangeCaptureAccess.anx;
			}
			if (version.Equals("-1") || StringUtil.Tk(beginXid, 0) - StringUtil.Tk((string)version, 0) <= 1)
			{
				return ChangeCaptureAccess.anv;
			}
			return ChangeCaptureAccess.anw;
		}

		/// <summary>
		/// Leaves out the catalog and formats schema and name through Connection.bD. The
		/// test_decoding LIKE prefix and the parser's prefix length both come from this, so they
		/// stay in step.
		/// </summary>
		protected internal string GetQualifiedTableName(SqlTable table)
		{
			string name = table.GetName();
			return Connection.bD(SqlTable.CreateBuilder((string)null, table.GetSchema(), name).Build());
		}

		/// <summary>
		/// Doubles single quotes so the value stays inside one SQL string literal, for example it's
		/// becomes it''s. Null stays null.
		/// </summary>
		protected internal static string EscapeLiteral(string value)
		{
			return value?.Replace("'", "''");
		}

		/// <summary>
		/// Builds a lower-cased, dot-joined key, for example ("Db", "Public", "Orders") gives
		/// "db.public.orders". Catalog and schema are left out when Nm holds for them, and a null
		/// table throws from ToLower.
		/// </summary>
		private string GetCacheKey(string catalog, string schema, string table)
		{
			SqlStringBuilder val = new SqlStringBuilder();
			if (!StringUtil.Nm(catalog))
			{
				val.OGI(catalog.ToLower()).OGI(".");
			}
			if (!StringUtil.Nm(schema))
			{
				val.OGI(schema.ToLower()).OGI(".");
			}
			val.OGI(table.ToLower());
			return val.ToString();
		}

		/// <summary>
		/// Only a position that is a non-null string other than "" and "-1" lets this run;
		/// otherwise nothing is done. It gets the cut-off timestamp from the server, peeks
		/// timestamped changes in LSN order, and finds the last LSN not newer than the cut-off. It
		/// then consumes up to that LSN with pg_logical_slot_get_changes. The position's value only
		/// decides whether this runs.
		/// </summary>
		private void ConsumeExpiredChanges(object position)
		{
			if (position == null)
			{
				return;
			}
			// A non-string position throws InvalidCastException here.
			string text = (string)position;
			if (text.Equals("") || text.Equals("-1"))
			{
				return;
			}
			// The server subtracts RetentionDays days from now. The regex substring keeps only the
			// date and time to the second, so the text compares against change timestamps in time
			// order.
			string cmd = "SELECT substring((CURRENT_TIMESTAMP + INTERVAL '-" + EscapeLiteral(RetentionDays) + " day ')::varchar, '\\d{4}-\\d{2}-\\d{2} \\d{2}:\\d{2}:\\d{2}') as RETENTION_TIMESTAMP";
			IDataStatement dataStatement = null;
			IResultSet resultSet = null;
			string retentionTimestamp = null;
			try
			{
				dataStatement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(cmd), 1));
				resultSet = Connection.ExecuteQuery(dataStatement, null, 8);
				resultSet.Next();
				retentionTimestamp = (string)resultSet.GetValue(0);
			}
			catch (Exception ex)
			{
				// The failure is only logged. retentionTimestamp stays null, and
				// FindLastExpiredLsn then stops at its first row, so nothing is consumed.
				LogMessage("Failed to consume slot changes, error: " + StringUtil.CJ(ex), ChangeCaptureAccess.ann);
			}
			finally
			{
				if (resultSet != null)
				{
					resultSet.Close();
				}
				if (dataStatement != null)
				{
					dataStatement.Close();
				}
			}
			string cmd2 = null;
			string lastLsn;
			try
			{
				if (StringUtil.TL(DecodingPlugin, "test_decoding"))
				{
					// For test_decoding only COMMIT lines are read, since with include-timestamp
					// they carry the commit time; wal2json rows carry a timestamp field.
					cmd2 = "SET quote_all_identifiers TO ON; SELECT lsn, data FROM pg_logical_slot_peek_changes ('" + EscapeLiteral(LogicalSlotName) + "', NULL, NULL, 'include-timestamp', 'true') WHERE data Like 'COMMIT%' ORDER BY lsn";
				}
				else if (StringUtil.TL(DecodingPlugin, "wal2json"))
				{
					cmd2 = "SELECT lsn, data FROM pg_logical_slot_peek_changes('" + EscapeLiteral(LogicalSlotName) + "', NULL, NULL, 'include-timestamp', 'true') ORDER BY lsn";
				}
				dataStatement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(cmd2), 1));
				resultSet = Connection.ExecuteQuery(dataStatement, null, 0);
				lastLsn = FindLastExpiredLsn(resultSet, retentionTimestamp);
			}
			catch (Exception ex2)
			{
				throw new ConnectorException("[PGSQL CDC]", "Failed to query changes older than 5 days, error: " + StringUtil.CJ(ex2), ex2);
			}
			finally
			{
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (dataStatement != null)
				{
					try
					{
						dataStatement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			// Null means no commit was old enough, or the peek returned no rows, so the slot is
			// left as it is.
			if (lastLsn == null)
			{
				return;
			}
			try
			{
				// get_changes with upto_lsn set to lastLsn removes every change up to it from the
				// slot for good. The returned LSN is read and discarded.
				string cmd3 = "select lsn from pg_logical_slot_get_changes('" + EscapeLiteral(LogicalSlotName) + "', '" + EscapeLiteral(lastLsn) + "', NULL) order by lsn desc limit 1";
				dataStatement = Connection.CreateStatement(new SQLQuery(SqlParser.Parse(cmd3), 1));
				resultSet = Connection.ExecuteQuery(dataStatement, null, 8);
				if (resultSet.Next())
				{
					_ = (string)resultSet.GetValue(0);
				}
			}
			catch (Exception ex)
			{
				// Only logged: the slot keeps those changes and CommitPosition goes on to drop the
				// cache entry.
				LogMessage("Failed to consume slot changes, error: " + StringUtil.CJ(ex), ChangeCaptureAccess.ann);
			}
			finally
			{
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (dataStatement != null)
				{
					try
					{
						dataStatement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Walks the peeked rows in LSN order and pulls a timestamp from each according to the
		/// plugin. It stops at the first row newer than the cut-off and returns the highest LSN
		/// seen before that, or null if the first row is already too new.
		/// </summary>
		private string FindLastExpiredLsn(IResultSet changes, string retentionTimestamp)
		{
			string result = null;
			string changeTime = "";
			while (changes.Next())
			{
				string lsn = (string)changes.GetValue(0);
				string data = (string)changes.GetValue(1);
				if (StringUtil.TL(DecodingPlugin, "test_decoding"))
				{
					// A test_decoding commit line ends with "(at <time>)". The index just past "at
					// " and the index of the last character, which skips the closing parenthesis,
					// are passed to StringUtil2.d.
					int index = data.IndexOf("at ");
					changeTime = StringUtil2.d(data, index + 3, data.Length - 1);
				}
				else if (StringUtil.TL(DecodingPlugin, "wal2json"))
				{
					// For wal2json the indices of the text between "timestamp":" and the next
					// quote are passed on.
					string marker = "\"timestamp\":\"";
					int start = data.IndexOf(marker);
					start += marker.Length;
					int end = data.IndexOf("\"", start);
					changeTime = StringUtil2.d(data, start, end);
				}
				// This is a plain string comparison. A time equal to the cut-off but with extra
				// characters, such as fractional seconds, sorts after it and stops the scan. A
				// null cut-off makes this positive for any change time.
				if (changeTime.CompareTo(retentionTimestamp) > 0)
				{
					break;
				}
				// Rows arrive in LSN order, so after the first row this normally accepts each
				// later LSN.
				if (IsLaterLsn(result, lsn))
				{
					result = lsn;
				}
			}
			return result;
		}

		/// <summary>
		/// True when current has no value yet, false when candidate has none; otherwise the two
		/// LSNs are compared as numbers.
		/// </summary>
		private bool IsLaterLsn(string current, string candidate)
		{
			if (StringUtil.Nm(current))
			{
				return true;
			}
			if (StringUtil.Nm(candidate))
			{
				return false;
			}
			long currentValue = ParseLsn(current);
			long candidateValue = ParseLsn(candidate);
			return currentValue < candidateValue;
		}

		/// <summary>
		/// Reads a PostgreSQL "X/Y" LSN as two hex halves, with the high half shifted 32 bits. For
		/// example "1/A0" gives 4294967296 + 160 = 4294967456. Text without a slash is read as one
		/// hex number, and malformed text throws FormatException.
		/// </summary>
		private static long ParseLsn(string lsn)
		{
			int slash = lsn.IndexOf('/');
			if (slash < 0)
			{
				return Convert.ToInt64(lsn, 16);
			}
			return (Convert.ToInt64(lsn.Substring(0, slash), 16) << 32) | Convert.ToInt64(lsn.Substring(slash + 1), 16);
		}

		/// <summary>
		/// Logs under the module for "[PGSQL CDC]" at the given level, and does nothing when there
		/// is no data connection or logger.
		/// </summary>
		public void LogMessage(string message, int level)
		{
			if (dataConnection != null && dataConnection.GetLogger() != null)
			{
				dataConnection.GetLogger().Log(level, (ILogModule)LogModules.U.C("[PGSQL CDC]"), message);
			}
		}
	}
	/// <summary>
	/// Change queries without timestamps; results are returned as plain ReplicationResultSet rows.
	/// </summary>
	internal class PlainPostgresCdc : PostgresCdcBase
	{
		public PlainPostgresCdc(CdcConnection connection, string slotName, string retentionDays, IDataConnection dataConnection)
			: base(connection, slotName, retentionDays, dataConnection)
		{
		}

		/// <summary>
		/// quote_all_identifiers makes test_decoding quote every identifier in its output, so the
		/// LIKE prefix built from GetQualifiedTableName has to be in the same form. wal2json is
		/// limited to the table with its add-tables option.
		/// </summary>
		protected internal override string BuildChangeQuery(string slotName, SqlTable table, string plugin, string lsn)
		{
			if (StringUtil.TL(plugin, "test_decoding"))
			{
				string text = "table " + GetQualifiedTableName(table) + ": ";
				if (!StringUtil.Nm(lsn))
				{
					// test_decoding uses ">=", so the change at the resume LSN is returned again.
					// The wal2json form and the timestamped class use ">".
					return StringUtil.rd("SET quote_all_identifiers TO ON; select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where lsn >= '{1}' and data like '{2}%'", EscapeLiteral(slotName), EscapeLiteral(lsn), EscapeLiteral(text));
				}
				return StringUtil.rd("SET quote_all_identifiers TO ON; select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where data like '{1}%'", EscapeLiteral(slotName), EscapeLiteral(text));
			}
			if (StringUtil.TL(plugin, "wal2json"))
			{
				if (!StringUtil.Nm(lsn))
				{
					// The add-tables value is "schema.name", escaped only as a SQL literal.
					return StringUtil.rd("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}') where lsn > '{2}'", EscapeLiteral(slotName), EscapeLiteral(table.GetSchema() + "." + table.GetName()), EscapeLiteral(lsn));
				}
				return StringUtil.rd("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}')", EscapeLiteral(slotName), EscapeLiteral(table.GetSchema() + "." + table.GetName()));
			}
			throw new ConnectorException("[PGSQL CDC]", "Unsupported decoding plugin: " + plugin);
		}
	}
	/// <summary>
	/// Adds include-timestamp to every change query. For test_decoding it also lets COMMIT lines
	/// through, so CdcResultSet can stamp each queued change with its commit time.
	/// </summary>
	internal class TimestampedPostgresCdc : PostgresCdcBase
	{
		/// <summary>
		/// Together with operationLogOnly, decides which extra columns GetMetadata adds.
		/// </summary>
		private bool includeOperationColumns;

		private bool operationLogOnly;

		public TimestampedPostgresCdc(CdcConnection connection, string slotName, string retentionDays, IDataConnection dataConnection, bool includeOperationColumns, bool operationLogOnly)
			: base(connection, slotName, retentionDays, dataConnection)
		{
			this.includeOperationColumns = includeOperationColumns;
			this.operationLogOnly = operationLogOnly;
		}

		public override IResultSet CreateResultSet(IDataStatement statement, QueryParameterCollection parameters)
		{
			// Base CreateResultSet returns a ReplicationResultSet on every path shown, so this
			// cast holds.
			return new CdcResultSet((ReplicationResultSet)base.CreateResultSet(statement, parameters), includeOperationColumns, operationLogOnly);
		}

		protected internal override string BuildChangeQuery(string slotName, SqlTable table, string plugin, string lsn)
		{
			if (StringUtil.TL(plugin, "test_decoding"))
			{
				string text = "table " + GetQualifiedTableName(table) + ": ";
				if (!StringUtil.Nm(lsn))
				{
					// The parentheses keep the LSN filter applied to both the table rows and the
					// COMMIT rows.
					return StringUtil.rd("SET quote_all_identifiers TO ON;select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'include-timestamp', 'on') where lsn > '{1}' and (data like '{2}%' or data like '{3}%')", EscapeLiteral(slotName), EscapeLiteral(lsn), EscapeLiteral(text), "COMMIT ");
				}
				return StringUtil.rd("SET quote_all_identifiers TO ON;select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'include-timestamp', 'on') where data like '{1}%' or data like '{2}%'", EscapeLiteral(slotName), EscapeLiteral(text), "COMMIT ");
			}
			if (StringUtil.TL(plugin, "wal2json"))
			{
				if (!StringUtil.Nm(lsn))
				{
					return StringUtil.rd("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}', 'include-timestamp', 'on') where lsn > '{2}'", EscapeLiteral(slotName), EscapeLiteral(table.GetSchema() + "." + table.GetName()), EscapeLiteral(lsn));
				}
				return StringUtil.rd("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}', 'include-timestamp', 'on')", EscapeLiteral(slotName), EscapeLiteral(table.GetSchema() + "." + table.GetName()));
			}
			throw new ConnectorException("[PGSQL CDC]", "Unsupported decoding plugin: " + plugin);
		}
	}
	/// <summary>
	/// Wraps a ReplicationResultSet. It holds test_decoding changes until their commit line, gives
	/// each row the commit time as its position, and adds synthetic columns after the table's own
	/// columns. GetMetadata must run before the one-argument GetValue, which reads the metadata
	/// array.
	/// </summary>
	internal sealed class CdcResultSet : IResultSet
	{
		private MetaInfo[] metadata;

		private ReplicationResultSet source;

		private bool includeOperationColumns;

		private bool operationLogOnly;

		/// <summary>
		/// The record GetValue reads; null before the first successful Next, and GetValue then
		/// returns null.
		/// </summary>
		private ChangeRecord currentRecord;

		private int[] ordinalMap;

		/// <summary>
		/// The most recent commit time read; it is written into Position of every record handed out
		/// after it.
		/// </summary>
		private string commitTime;

		/// <summary>
		/// test_decoding changes of kinds 0, 1 and 2 waiting for their transaction's commit line.
		/// </summary>
		private Queue<ChangeRecord> pendingRecords = new Queue<ChangeRecord>();

		/// <summary>
		/// This and the ordinals below stay -1 until GetMetadata sets them, and -1 never equals a
		/// requested column index.
		/// </summary>
		internal int ActiveOrdinal;

		internal int StartOrdinal;

		internal int EndOrdinal;

		internal int OperationOrdinal;

		internal int VersionOrdinal;

		public CdcResultSet(ReplicationResultSet source, bool includeOperationColumns, bool operationLogOnly)
		{
			this.source = source;
			ActiveOrdinal = -1;
			StartOrdinal = -1;
			EndOrdinal = -1;
			OperationOrdinal = -1;
			VersionOrdinal = -1;
			commitTime = null;
			this.includeOperationColumns = includeOperationColumns;
			this.operationLogOnly = operationLogOnly;
		}

		public bool Previous()
		{
			return source.Previous();
		}

		/// <summary>
		/// Queued records are drained first. wal2json rows are returned at once with the parser's
		/// timestamp. For test_decoding, rows of kinds 0, 1 and 2 are queued and a kind-4 row reads
		/// the commit time and releases the first queued change. For example, INSERT, UPDATE,
		/// COMMIT gives the insert on this call and the update on the next, both with the same
		/// time. Other rows are skipped.
		/// </summary>
		public bool Next()
		{
			if (pendingRecords != null && pendingRecords.Count > 0)
			{
				currentRecord = pendingRecords.Dequeue();
				// Uses the commit time current when the record is dequeued.
				currentRecord.Position = commitTime;
				return true;
			}
			while (source.Next())
			{
				if (source.logParser is Wal2JsonParser)
				{
					currentRecord = source.currentRecord;
					commitTime = ((Wal2JsonParser)source.logParser).Timestamp;
					currentRecord.Position = commitTime;
					return true;
				}
				if (source.logParser is TestDecodingParser)
				{
					if (source.currentRecord.Kind == 4)
					{
						// commitTime is replaced even when ReadCommitTime returns null.
						commitTime = ReadCommitTime();
						if (pendingRecords != null && pendingRecords.Count > 0)
						{
							currentRecord = pendingRecords.Dequeue();
							currentRecord.Position = commitTime;
							return true;
						}
					}
					else if (source.currentRecord.Kind == 0 || source.currentRecord.Kind == 1 || source.currentRecord.Kind == 2)
					{
						pendingRecords.Enqueue(source.currentRecord);
					}
				}
			}
			// Changes still queued with no commit line after them are never returned.
			return false;
		}

		/// <summary>
		/// Reads the raw xid column of the current source row into source.tag. The data column is
		/// parsed only when TL holds between that tag and the xid in the current record; otherwise
		/// this returns null.
		/// </summary>
		public string ReadCommitTime()
		{
			if (source.logParser is TestDecodingParser)
			{
				source.tag = (string)source.innerResultSet.GetValue(source.xidSourceIndex);
				if (StringUtil.TL(source.tag, (string)source.currentRecord.Values[source.xidIndex]))
				{
					string commitLine = (string)source.innerResultSet.GetValue(source.dataSourceIndex);
					return ParseCommitTime(commitLine);
				}
			}
			return null;
		}

		/// <summary>
		/// Scans from just past "COMMIT ", with a virtual space after the end so a time closed at
		/// the end of the line is still returned. At "(" it enters the parentheses, and the first
		/// space inside starts capturing. Later characters, spaces included, are kept until ")",
		/// and the space after that sets the result. For example "COMMIT 7 (at A B)" gives "A B",
		/// while a line without parentheses gives null.
		/// </summary>
		private string ParseCommitTime(string commitLine)
		{
			string text = "COMMIT ";
			string result = null;
			bool inParentheses = false;
			bool capturing = false;
			bool closed = false;
			SqlStringBuilder val = new SqlStringBuilder();
			try
			{
				int i = text.Length;
				while (i < commitLine.Length + 1)
				{
					char c = ((i < commitLine.Length) ? commitLine[i] : ' ');
					if (c == '(')
					{
						if (!inParentheses && !capturing)
						{
							inParentheses = !inParentheses;
						}
					}
					else if (c == ')')
					{
						capturing = !capturing;
						inParentheses = !inParentheses;
						closed = !closed;
					}
					else if (c == ' ' && closed)
					{
						result = val.ToString();
					}
					else if (inParentheses)
					{
						if (capturing)
						{
							val.OGI(c);
						}
						if (c == ' ' && !capturing)
						{
							capturing = !capturing;
						}
					}
					i++;
				}
				return result;
			}
			catch (Exception ex)
			{
				throw new ConnectorException("[TestDecoding]", "Failed to parse change time, raw value: " + commitLine, ex);
			}
		}

		public bool Absolute(int row)
		{
			return source.Absolute(row);
		}

		public void Close()
		{
			source.Close();
		}

		/// <summary>
		/// Built once and cached. The first n-1 source columns are copied, then synthetic columns
		/// follow. The layout assumes source ordinals run 0, 1, 2 and so on, so maxOrdinal + 1 is
		/// the first free index. For example, with n = 5 and both-operation layout, the copied
		/// columns are 0 to 3, Active is 4, Start 5, End 6, Operation 7 and Version 8.
		/// </summary>
		public ColumnInfo[] GetMetadata()
		{
			if (metadata != null)
			{
				return metadata;
			}
			ColumnInfo[] sourceColumns = source.GetMetadata();
			string catalogName = sourceColumns[0].GetCatalogName();
			string schemaName = sourceColumns[0].GetSchemaName();
			string tableName = sourceColumns[0].GetTableName();
			bool withVersion = operationLogOnly || includeOperationColumns;
			// Four extra slots when the operation column is included without operationLogOnly, two
			// otherwise. The last slot holds the version column whenever either flag is set.
			int size = (!operationLogOnly && includeOperationColumns) ? (sourceColumns.Length + 4) : (sourceColumns.Length + 2);
			MetaInfo[] columns = new MetaInfo[size];
			ordinalMap = new int[size];
			if (withVersion)
			{
				VersionOrdinal = size - 1;
			}
			int maxOrdinal = sourceColumns[0].GetOrdinal();
			for (int i = 0; i < sourceColumns.Length - 1; i++)
			{
				columns[i] = new MetaInfo(sourceColumns[i].GetOrdinal(), sourceColumns[i].GetCatalogName(), sourceColumns[i].GetSchemaName(), sourceColumns[i].GetTableName(), sourceColumns[i].GetTableName(), sourceColumns[i].GetColumnName(), sourceColumns[i].GetColumnName(), sourceColumns[i].GetDataType(), sourceColumns[i].GetBinaryDataType(), sourceColumns[i].GetColumnSize(), sourceColumns[i].GetPrecision(), sourceColumns[i].GetScale(), false, false, false, true, false, false, false, sourceColumns[i].GetDescription(), sourceColumns[i].GetReference(), InfoUtilities.GetExtraInfo(sourceColumns[i]));
				maxOrdinal = ((sourceColumns[i].GetOrdinal() > maxOrdinal) ? sourceColumns[i].GetOrdinal() : maxOrdinal);
				// Holds the running maximum ordinal, which equals i when ordinals are consecutive;
				// GetValue uses it to index record values.
				ordinalMap[i] = maxOrdinal;
				if (withVersion && StringUtil.TL(columns[i].GetColumnName(), "xid"))
				{
					// The version slot in ordinalMap points at the copied xid column.
					ordinalMap[VersionOrdinal] = i;
				}
			}
			if (operationLogOnly)
			{
				StartOrdinal = maxOrdinal + 1;
				ordinalMap[StartOrdinal] = maxOrdinal + 1;
				OperationOrdinal = maxOrdinal + 2;
				ordinalMap[OperationOrdinal] = maxOrdinal + 2;
				columns[StartOrdinal] = new MetaInfo(ordinalMap[StartOrdinal], catalogName, schemaName, tableName, tableName, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				columns[OperationOrdinal] = new MetaInfo(ordinalMap[OperationOrdinal], catalogName, schemaName, tableName, tableName, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
			}
			else
			{
				ActiveOrdinal = maxOrdinal + 1;
				ordinalMap[ActiveOrdinal] = maxOrdinal + 1;
				StartOrdinal = maxOrdinal + 2;
				ordinalMap[StartOrdinal] = maxOrdinal + 2;
				EndOrdinal = maxOrdinal + 3;
				ordinalMap[EndOrdinal] = maxOrdinal + 3;
				columns[ActiveOrdinal] = new MetaInfo(ordinalMap[ActiveOrdinal], catalogName, schemaName, tableName, tableName, "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
				columns[StartOrdinal] = new MetaInfo(ordinalMap[StartOrdinal], catalogName, schemaName, tableName, tableName, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				columns[EndOrdinal] = new MetaInfo(ordinalMap[EndOrdinal], catalogName, schemaName, tableName, tableName, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				if (includeOperationColumns)
				{
					OperationOrdinal = maxOrdinal + 4;
					ordinalMap[OperationOrdinal] = maxOrdinal + 4;
					columns[OperationOrdinal] = new MetaInfo(ordinalMap[OperationOrdinal], catalogName, schemaName, tableName, tableName, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
				}
			}
			if (withVersion)
			{
				columns[VersionOrdinal] = new MetaInfo(ordinalMap[VersionOrdinal], catalogName, schemaName, tableName, tableName, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
			}
			metadata = columns;
			return metadata;
		}

		public object GetValue(int index)
		{
			return GetValue(index, metadata[index].GetDataType());
		}

		/// <summary>
		/// Synthetic columns are answered first. Active is the negated deleted flag, Start is the
		/// commit time converted to a date, and End is always null. Version, like the xid column
		/// itself, returns the record's xid. Operation maps kind 0 to "I", 1 to "U", 2 to "D" and
		/// anything else to null. Other columns are read through ordinalMap and converted according
		/// to dataType.
		/// </summary>
		public object GetValue(int index, int dataType)
		{
			if (currentRecord == null)
			{
				return null;
			}
			if (index == ActiveOrdinal)
			{
				return !(bool)currentRecord.Values[source.deletedFlagIndex];
			}
			if (index == StartOrdinal)
			{
				return source.converter.GetValueAsMIRORELDateTime(currentRecord.Position, null);
			}
			if (index == EndOrdinal)
			{
				return null;
			}
			if (index == VersionOrdinal || index == source.xidIndex)
			{
				return currentRecord.Values[source.xidIndex];
			}
			if (index == OperationOrdinal)
			{
				int kind = currentRecord.Kind;
				if (kind != 0)
				{
					if (kind == 2)
					{
						return "D";
					}
					if (kind == 1)
					{
						return "U";
					}
					return null;
				}
				return "I";
			}
			object obj = currentRecord.Values[ordinalMap[index]];
			if (obj == null)
			{
				return null;
			}
			switch (dataType)
			{
			case 10:
				return (short)source.converter.GetValueAsInt(obj, 0);
			case 11:
				return source.converter.GetValueAsInt(obj, 0);
			case 12:
				return source.converter.GetValueAsLong(obj, 0L);
			case 7:
			case 21:
				// Numeric text is cut down with TrimToNumber before the decimal conversion.
				if (obj is string value)
				{
					obj = ReplicationResultSet.TrimToNumber(value);
				}
				return source.converter.GetValueAsDecimal(obj, decimal.Zero);
			case 15:
				return source.converter.GetValueAsFloat(obj, 0f);
			case 8:
				return source.converter.GetValueAsDouble(obj, 0d);
			case 16:
				return source.converter.GetValueAsString(obj, null);
			case 17:
				return source.converter.K(obj, null);
			case 5:
			case 6:
				return source.converter.GetValueAsMIRORELDateTime(obj, null);
			case 3:
				return source.converter.GetValueAsBoolean(obj, false);
			// Types not listed are returned as stored in the record.
			default:
				return obj;
			}
		}

		/// <summary>
		/// Returns 0 until GetMetadata has built the columns.
		/// </summary>
		public int GetColumnCount()
		{
			if (metadata != null)
			{
				return metadata.Length;
			}
			return 0;
		}

		public int GetRowsAffected()
		{
			return source.GetRowsAffected();
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
			source.AddNextPageWatcher(watcher);
		}
	}

	/// <summary>
	/// The xid span cached per table key. Both xids are "-1" when the slot was empty at lookup.
	/// </summary>
	internal class CdcXidRange
	{
		public string SchemaName;

		public string TableName;

		public string BeginXid;

		public string EndXid;
	}
}

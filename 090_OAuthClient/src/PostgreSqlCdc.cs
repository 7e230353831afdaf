// 087's PostgreSQL change readers (SqlFunctions/CdcReaderBase.cs, CdcReaders.cs and the ChangeResultSet with its decoders of
// OUV.cs), under the names PostgreSqlProvider.GetChangeTracker makes and 090's CdcTableBase (ReplicationCDC.cs) gives 087's
// IReplicator members. The slot is only peeked; InvalidateCache consumes the changes older than the retention period.
using System;
using System.Text;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	using System.Text.Json;
	using JElement = System.Text.Json.JsonElement;

	// 087's CdcReaderBase: the xid range of a logical replication slot per table, and the table's changes from it.
	internal abstract class SlotTrackerBase : ChangeTracker
	{
		protected internal DataAccessBase Source;
		protected internal string SlotName, DecodingPlugin;
		private readonly int retentionDays;
		private readonly IDataConnection connection;
		private readonly VariableDictionary<string, string[]> positions = new VariableDictionary<string, string[]>();

		// 087's CdcReaderBase(source, slotName, dataConnection), with 090's retention period ("postgresqlretentionperioddays",
		// 087's five days when empty or not a number).
		protected SlotTrackerBase(DataAccessBase source, string slotName, string retentionDays, IDataConnection connection)
		{
			Source = source;
			SlotName = slotName;
			this.connection = connection;
			this.retentionDays = int.TryParse(retentionDays, out int days) ? days : 5;
		}

		// 087's pattern of each query: the first column of the first row, a failure reported as the given step.
		protected internal string First(string sql, string step, params object[] values)
		{
			QueryParameterCollection parameters = new QueryParameterCollection();
			for (int n = 0; n < values.Length; n++) parameters.Add(new QueryParameter("p" + n, values[n]));
			try
			{
				Source.Us();
				RecordReader reader = Source.H(sql, parameters);
				return reader.E() ? reader.GetStringAt(1) : null;
			}
			catch (Exception ex)
			{
				throw new MIRORELException("[PGSQL CDC]", step + ", error: " + StringUtil2.wZ(ex), ex);
			}
		}

		// 087's GetCdcPosition: the slot's plugin (read once), then per table the first pending xid, or the last one when none
		// is first, else both "-1" (087's pairing, kept).
		public string[] GetCdcInfo(string catalog, string schema, string table)
		{
			if (StringUtil2.Tk(SlotName)) throw new MIRORELException("[PGSQL CDC]", "The 'LogicalReplicationSlot' property cannot be empty");
			if (DecodingPlugin == null) DecodingPlugin = First("select plugin from pg_replication_slots where slot_name = @p0", "Failed to get the plugin", SlotName);
			if (StringUtil2.Tk(DecodingPlugin)) throw new MIRORELException("[PGSQL CDC]", "The decoding plugin of slot cannot be empty");
			if (!StringUtil2.kC(DecodingPlugin, "test_decoding") && !StringUtil2.kC(DecodingPlugin, "wal2json")) throw new MIRORELException("[PGSQL CDC]", "Unsupported decoding plugin: " + DecodingPlugin);
			string key = DataAccessBase.TableStateKey(catalog, schema, table);
			if (!positions.ContainsKey(key))
			{
				string begin = First("select xid from pg_logical_slot_peek_changes(@p0, NULL, NULL) limit 1", "Failed to get the CDC info", SlotName);
				string end = null;
				if (StringUtil2.Tk(begin)) end = First("select xid from pg_logical_slot_peek_changes(@p0, NULL, NULL) order by lsn desc limit 1", "Failed to get the CDC info", SlotName);
				else begin = end = "-1";
				Log("Query CDC information completed. Begin xid: " + begin + ", End xid: " + end, DataAccessBase.amf);
				positions.Put(key, new[] { begin, end });
			}
			return positions.N(key);
		}

		// 087's DoNothing.
		public void HandleNoOp(ItemList<object> parameters, object placeholder) { }

		// 087's GetStartXid, GetEndXid and GetXidColumn.
		public string GetMinLsn(string catalog, string schema, string table) => GetCdcInfo(catalog, schema, table)[0];
		public string GetMaxLsn(string catalog, string schema, string table) => GetCdcInfo(catalog, schema, table)[1];
		public string GetCheckColumnName(string catalog, string schema, string table) => "xid";

		// 087's ExecuteChanges: the selected columns of the table's changes after the given xid (else the range's first).
		public virtual IResultSet ExecuteSelect(IDataStatement statement, QueryParameterCollection parameters)
		{
			SqlTable table = statement.GetQuery().GetQuery().GetSelect().GetTable();
			ColumnInfo[] allColumns = Source.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
			string[] info = GetCdcInfo(table.GetCatalog(), table.GetSchema(), table.GetName());
			ColumnInfo[] columns = null;
			SqlCollection<SqlColumn> selection = statement.GetQuery().GetQuery().GetSelect().GetColumns();
			if (selection != null && selection.Size() > 0)
			{
				if (selection.Size() == 1 && selection.Get(0) is SqlWildcardColumn) columns = allColumns;
				else
				{
					columns = new ColumnInfo[selection.Size()];
					for (int i = 0; i < columns.Length; i++)
					{
						if (selection.Get(i) is SqlWildcardColumn) throw new MIRORELException("[PGSQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + table.GetFullName());
						columns[i] = Array.Find(allColumns, c => StringUtil2.kC(c.GetColumnName(), selection.Get(i).GetColumnName()));
					}
				}
			}
			string begin = parameters == null || parameters.Size() == 0 || parameters.Get(0) == null || StringUtil2.Tk((string)parameters.Get(0).GetOriginalValue()) ? info[0] : (string)parameters.Get(0).GetOriginalValue();
			if (info[0] == null) return new ChangeResultSet(columns, allColumns, null, null);
			if (!long.TryParse(begin, out long xid)) throw new MIRORELException("[PGSQL CDC]", "Invalid xid: " + begin);
			string lastLsn = First("select lsn from pg_logical_slot_peek_changes(@p0, NULL, NULL) where xid = CAST(@p1 AS xid) order by lsn desc limit 1", "Failed to get the log lsn", SlotName, xid.ToString());
			string prefix = "table " + QuoteIdentifier(table.GetSchema()) + "." + QuoteIdentifier(table.GetName()) + ": ";
			bool testDecoding = StringUtil2.kC(DecodingPlugin, "test_decoding");
			QueryParameterCollection query = new QueryParameterCollection();
			query.Add(new QueryParameter("slot", SlotName));
			query.Add(testDecoding ? new QueryParameter("prefix", prefix + "%") : new QueryParameter("tables", table.GetSchema() + "." + table.GetName()));
			if (!StringUtil2.Tk(lastLsn)) query.Add(new QueryParameter("lsn", lastLsn));
			try
			{
				return new ChangeResultSet(columns, allColumns, Source.H(BuildChangeQuery(testDecoding, !StringUtil2.Tk(lastLsn)), query), testDecoding ? (ChangeDecoder)new TestDecodingDecoder(prefix.Length) : new Wal2JsonDecoder());
			}
			catch (Exception ex)
			{
				throw new MIRORELException("[PGSQL CDC]", "Failed to execute CDC replication, error: " + StringUtil2.wZ(ex), ex);
			}
		}

		// 087's BuildChangeQuery: the slot's rows of the table (@slot, @prefix, @tables), after @lsn when afterLsn is set.
		protected internal abstract string BuildChangeQuery(bool testDecoding, bool afterLsn);

		// 087's ForgetPosition: the changes older than the retention period consumed, the table's range dropped.
		public void InvalidateCache(string catalog, string schema, string table, object position)
		{
			ConsumeOldChanges(position as string);
			positions.r(DataAccessBase.TableStateKey(catalog, schema, table));
		}

		// 087's SupportsResume, SupportsSeek and IsBatched.
		public bool IsChangeTrackingMode() => true;
		public virtual bool HasTimestampColumn() => true;
		public bool SupportsMerge() => false;

		// 087's GetPositionStatus: no position LATEST, a range of "-1" EQUAL, "-1" or at most one behind the start BEFORE_AFTER.
		public int CompareLsnPosition(string catalog, string schema, string table, object position)
		{
			if (position == null) return DataAccessBase.LATEST;
			string start = GetMinLsn(catalog, schema, table);
			if (start.Equals("-1")) return DataAccessBase.EQUAL;
			if (position.Equals("-1") || StringUtil2.kW(start, 0) - StringUtil2.kW((string)position, 0) <= 1) return DataAccessBase.BEFORE_AFTER;
			return DataAccessBase.LATEST;
		}

		// 087's QuoteIdentifier: quoted only with an ASCII capital letter (unquoted names fold to lower case).
		protected internal static string QuoteIdentifier(string name)
		{
			foreach (char c in name) if (c >= 'A' && c <= 'Z') return "\"" + name + "\"";
			return name;
		}

		// 087's ConsumeOldChanges: the slot advanced to the newest commit older than the retention period (a failure logged).
		private void ConsumeOldChanges(string position)
		{
			if (StringUtil2.Tk(position) || position.Equals("-1")) return;
			string timestamp = StringUtil2.kC(DecodingPlugin, "test_decoding")
				? "SUBSTRING(data, 'at (\\d\\d\\d\\d-(0?[1-9]|1[0-2])-(0?[1-9]|[12][0-9]|3[01]) (00|[0-9]|1[0-9]|2[0-3]):([0-9]|[0-5][0-9]):([0-9]|[0-5][0-9]))') AS timestamp FROM pg_logical_slot_peek_changes(@p0, NULL, NULL, 'include-timestamp', 'true') WHERE data LIKE 'COMMIT%'"
				: "SUBSTRING(data, '\"timestamp\":\"(\\d\\d\\d\\d-(0?[1-9]|1[0-2])-(0?[1-9]|[12][0-9]|3[01]) (00|[0-9]|1[0-9]|2[0-3]):([0-9]|[0-5][0-9]):([0-9]|[0-5][0-9]))') AS timestamp FROM pg_logical_slot_peek_changes(@p0, NULL, NULL, 'include-timestamp', 'true')";
			string lsn = First("SELECT lsn, xid, timestamp FROM (SELECT lsn, xid, " + timestamp + ") AS S WHERE timestamp < (CURRENT_TIMESTAMP - @p1 * INTERVAL '1 day')::varchar ORDER BY lsn desc limit 1", "Failed to query changes older than " + retentionDays + " days", SlotName, retentionDays);
			if (lsn == null) return;
			try
			{
				First("select lsn from pg_logical_slot_get_changes(@p0, CAST(@p1 AS pg_lsn), NULL) order by lsn desc limit 1", "Failed to consume slot changes", SlotName, lsn);
			}
			catch (Exception ex)
			{
				Log(StringUtil2.wZ(ex), DataAccessBase.T);
			}
		}

		// 087's Log2: to the connection's log under "[PGSQL CDC]".
		public void Log(string message, int level)
		{
			if (connection != null && connection.GetLogger() != null) connection.GetLogger().Log(level, "[PGSQL CDC]", message);
		}
	}

	// 087's PlainCdcReader: the table's rows without commit times.
	internal class SlotChangeTracker : SlotTrackerBase
	{
		public SlotChangeTracker(DataAccessBase source, string slotName, string retentionDays, IDataConnection connection) : base(source, slotName, retentionDays, connection) { }

		// 087's PlainCdcReader.BuildChangeQuery (test_decoding from @lsn on, as 087's ">=").
		protected internal override string BuildChangeQuery(bool testDecoding, bool afterLsn)
		{
			return testDecoding
				? "select xid, data from pg_logical_slot_peek_changes(@slot, NULL, NULL) where " + (afterLsn ? "lsn >= CAST(@lsn AS pg_lsn) and " : "") + "data like @prefix"
				: "select xid, data from pg_logical_slot_peek_changes(@slot, NULL, NULL, 'add-tables', @tables)" + (afterLsn ? " where lsn > CAST(@lsn AS pg_lsn)" : "");
		}
	}

	// 087's TimestampCdcReader: the rows with their transaction's commit time (CdcResultSet2). The two flags are 090's
	// (CdcTimestampedSource's include-deleted and include-operation); 087's reader has none and nothing here reads them.
	internal class LogicalReplicationTracker : SlotTrackerBase
	{
		private readonly bool includeDeleted, includeOperation;

		public LogicalReplicationTracker(DataAccessBase source, string slotName, string retentionDays, IDataConnection connection, bool includeDeleted, bool includeOperation) : base(source, slotName, retentionDays, connection)
		{
			this.includeDeleted = includeDeleted;
			this.includeOperation = includeOperation;
		}

		public override IResultSet ExecuteSelect(IDataStatement statement, QueryParameterCollection parameters)
		{
			return new CommitTimeResultSet((ChangeResultSet)base.ExecuteSelect(statement, parameters));
		}

		// 087's TimestampCdcReader.BuildChangeQuery: test_decoding's COMMIT lines kept beside the table's rows.
		protected internal override string BuildChangeQuery(bool testDecoding, bool afterLsn)
		{
			return testDecoding
				? "select xid, data from pg_logical_slot_peek_changes(@slot, NULL, NULL, 'include-timestamp', 'on') where " + (afterLsn ? "lsn > CAST(@lsn AS pg_lsn) and " : "") + "(data like @prefix or data like 'COMMIT %')"
				: "select xid, data from pg_logical_slot_peek_changes(@slot, NULL, NULL, 'add-tables', @tables, 'include-timestamp', 'on')" + (afterLsn ? " where lsn > CAST(@lsn AS pg_lsn)" : "");
		}
	}

	// 087's ChangeResultSet: the decoded changes, with xid and (for a table with keys) _cdatasync_deleted at the end.
	internal class ChangeResultSet : IResultSet
	{
		private readonly MetaInfo[] metadata;
		private readonly RecordReader source;
		private readonly ChangeDecoder decoder;
		private readonly bool hasKeys;
		private readonly ValueConverter converter = new ValueConverter();
		private VariableDictionary<string, string> values = new VariableDictionary<string, string>();
		private string xid, date;
		private bool isDeleted, pendingRow;
		private int rowsAffected;

		public ChangeResultSet(ColumnInfo[] columns, ColumnInfo[] tableColumns, RecordReader source, ChangeDecoder decoder)
		{
			hasKeys = Array.Exists(tableColumns, c => c.GetIsKey());
			metadata = new MetaInfo[hasKeys ? columns.Length + 2 : columns.Length + 1];
			int max = columns[0].GetOrdinal();
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnInfo c = columns[i];
				metadata[i] = new MetaInfo(c.GetOrdinal(), c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetTableName(), c.GetColumnName(), c.GetColumnName(), c.GetDataType(), c.GetBinaryDataType(), c.GetColumnSize(), c.GetPrecision(), c.GetScale(), false, false, false, true, false, false, false, c.GetDescription(), c.GetReference(), InfoUtilities.GetExtraInfo(c));
				max = Math.Max(max, c.GetOrdinal());
			}
			ColumnInfo first = columns[0];
			metadata[columns.Length] = new MetaInfo(max + 1, first.GetCatalogName(), first.GetSchemaName(), first.GetTableName(), first.GetTableName(), "xid", "xid", 16, 0, 10, 0, 0, false, false, false, true, false, false, false, "", null, null);
			if (hasKeys) metadata[columns.Length + 1] = new MetaInfo(max + 2, first.GetCatalogName(), first.GetSchemaName(), first.GetTableName(), first.GetTableName(), "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
			this.source = source;
			this.decoder = decoder;
		}

		public bool Previous() => false;

		// 087's Next: a table without keys reports only inserts and updates; other records and rows without columns are skipped.
		public bool Next()
		{
			while (source != null && (pendingRow || source.E()))
			{
				pendingRow = false;
				xid = source.q("xid");
				decoder.SetData(source.q("data"));
				int type = decoder.ReadOperation();
				if (type == 3 || !hasKeys && type != 0 && type != 1) continue;
				isDeleted = type == 2;
				values.Clear();
				decoder.ReadColumns(values);
				if (values.Count == 0) continue;
				rowsAffected++;
				return true;
			}
			return false;
		}

		public bool Absolute(int position) => false;
		public void Close() { }
		public ColumnInfo[] GetMetadata() => metadata;
		public object GetValue(int ordinal) => GetValue(ordinal, metadata[ordinal].GetDataType());

		// 087's GetValue: the added columns from the record, the others converted from their text to the column's type.
		public object GetValue(int ordinal, int type)
		{
			if (hasKeys && ordinal == metadata.Length - 1) return isDeleted;
			if (ordinal == metadata.Length - (hasKeys ? 2 : 1)) return xid;
			string value = values.N(metadata[ordinal].GetColumnName());
			if (value == null) return null;
			switch (type)
			{
				case 10: return (short)converter.GetValueAsInt(value, 0);
				case 11: return converter.GetValueAsInt(value, 0);
				case 12: return converter.GetValueAsLong(value, 0);
				case 7:
				case 21: return converter.GetValueAsDecimal(TrimNumber(value), decimal.Zero);
				case 15: return converter.GetValueAsFloat(value, 0);
				case 8: return converter.GetValueAsDouble(value, 0);
				case 16: return value;
				case 1: return converter.l(value, null);
				case 5:
				case 6: return converter.GetValueAsMIRORELDateTime(value, null);
				case 3: return converter.GetValueAsBoolean(value, false);
				default: return value;
			}
		}

		public int GetColumnCount() => metadata.Length;
		public int GetRowsAffected() => rowsAffected;
		public void AddNextPageWatcher(INextPageWatcher watcher) { }

		// 087's GetCommitTime.
		public object GetCommitTime() => converter.GetValueAsMIRORELDateTime(date, null);

		// 087's LoadCommitTime: wal2json's timestamp, or test_decoding's next row when it is the COMMIT of the same xid (any
		// other row is kept for Next).
		public void LoadCommitTime()
		{
			if (decoder is Wal2JsonDecoder) date = ((Wal2JsonDecoder)decoder).Timestamp;
			else if (!pendingRow && source.E())
			{
				if (StringUtil2.kC(source.q("xid"), xid) && source.q("data").StartsWith("COMMIT ")) date = ReadCommitTime(source.q("data"));
				else pendingRow = true;
			}
		}

		// 087's parseDataLine: the value in the last closed group of "COMMIT xid (at <time>) ...".
		private string ReadCommitTime(string line)
		{
			bool inGroup = false, reading = false, closed = false;
			StringBuilder value = new StringBuilder();
			string found = date;
			for (int i = "COMMIT ".Length; i < line.Length + 1; i++)
			{
				char t = i < line.Length ? line[i] : ' ';
				if (t == '(') { if (!inGroup && !reading) inGroup = true; }
				else if (t == ')') { reading = !reading; inGroup = !inGroup; closed = !closed; }
				else if (t == ' ' && closed) found = value.ToString();
				else if (inGroup)
				{
					if (reading) value.Append(t);
					if (t == ' ' && !reading) reading = true;
				}
			}
			return found;
		}

		// 087's removeTimezoneFromNumeric: the text from its first to its last numeric character.
		private static string TrimNumber(string text)
		{
			const string numeric = "+,-.0123456789";
			int start = 0, end = text.Length - 1;
			while (start < text.Length && numeric.IndexOf(text[start]) < 0) start++;
			while (end > 0 && numeric.IndexOf(text[end]) < 0) end--;
			return start <= end ? text.Substring(start, end + 1 - start) : "";
		}
	}

	// 087's CdcResultSet2: the changes with _cdatasync_active, _cdatasync_start (the commit time) and _cdatasync_end.
	internal sealed class CommitTimeResultSet : IResultSet
	{
		private readonly ChangeResultSet changes;
		private MetaInfo[] metadata;

		public CommitTimeResultSet(ChangeResultSet changes) { this.changes = changes; }

		public bool Previous() => changes.Previous();

		public bool Next()
		{
			if (!changes.Next()) return false;
			changes.LoadCommitTime();
			return true;
		}

		public bool Absolute(int row) => changes.Absolute(row);
		public void Close() => changes.Close();

		// 087's GetMetadata: the columns but the last, then the three columns in the places after them, numbered after the
		// highest ordinal (087 put them in the places of those numbers, which fit only ordinals 0..n-1).
		public ColumnInfo[] GetMetadata()
		{
			if (metadata == null)
			{
				ColumnInfo[] source = changes.GetMetadata();
				MetaInfo[] infos = new MetaInfo[source.Length + 2];
				int head = source[0].GetOrdinal();
				for (int j = 0; j < source.Length - 1; j++)
				{
					ColumnInfo c = source[j];
					infos[j] = new MetaInfo(c.GetOrdinal(), c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetTableName(), c.GetColumnName(), c.GetColumnName(), c.GetDataType(), c.GetBinaryDataType(), c.GetColumnSize(), c.GetPrecision(), c.GetScale(), false, false, false, true, false, false, false, c.GetDescription(), c.GetReference(), InfoUtilities.GetExtraInfo(c));
					head = Math.Max(head, c.GetOrdinal());
				}
				ColumnInfo f = source[0];
				int last = source.Length - 1;
				infos[last] = new MetaInfo(head + 1, f.GetCatalogName(), f.GetSchemaName(), f.GetTableName(), f.GetTableName(), "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
				infos[last + 1] = new MetaInfo(head + 2, f.GetCatalogName(), f.GetSchemaName(), f.GetTableName(), f.GetTableName(), "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				infos[last + 2] = new MetaInfo(head + 3, f.GetCatalogName(), f.GetSchemaName(), f.GetTableName(), f.GetTableName(), "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				metadata = infos;
			}
			return metadata;
		}

		public object GetValue(int index) => GetValue(index, metadata[index].GetDataType());

		// 087's GetValue: _cdatasync_active the negated deleted flag, _cdatasync_start the commit time.
		public object GetValue(int index, int type)
		{
			if (index == metadata.Length - 3) return !(bool)changes.GetValue(index, type);
			if (index == metadata.Length - 2) return changes.GetCommitTime();
			return changes.GetValue(index, type);
		}

		public int GetColumnCount() => metadata == null ? 0 : metadata.Length;
		public int GetRowsAffected() => changes.GetRowsAffected();
		public void AddNextPageWatcher(INextPageWatcher watcher) => changes.AddNextPageWatcher(watcher);
	}

	// 087's ChangeDecoder: a data line's operation (0 insert, 1 update, 2 delete, 3 other) and its column values.
	internal abstract class ChangeDecoder
	{
		protected internal string data;
		public abstract void SetData(string data);
		public abstract int ReadOperation();
		public abstract void ReadColumns(VariableDictionary<string, string> values);
	}

	// 087's TestDecodingDecoder: "INSERT: name[type]:value ..." after the table prefix; an update's old-key part skipped.
	internal class TestDecodingDecoder : ChangeDecoder
	{
		private readonly int prefixLength;
		private int offset;

		public TestDecodingDecoder(int prefixLength) { this.prefixLength = prefixLength; }

		public override void SetData(string data)
		{
			this.data = data.Length > prefixLength ? data.Substring(prefixLength) : "";
			offset = 0;
		}

		public override int ReadOperation()
		{
			string[] kinds = { "INSERT: ", "UPDATE: ", "DELETE: " };
			for (int n = 0; n < kinds.Length; n++)
			{
				if (data.StartsWith(kinds[n])) { offset = kinds[n].Length; return n; }
			}
			throw new Exception("Unknown operation type, data: " + data);
		}

		public override void ReadColumns(VariableDictionary<string, string> values)
		{
			bool single = false, dbl = false, brackets = false, readingKey = true, oldKey = false, hasType = false, quoted = false;
			StringBuilder key = new StringBuilder(), value = new StringBuilder();
			try
			{
				for (int i = offset; i < data.Length + 1; i++)
				{
					char t = i < data.Length ? data[i] : ' ';
					bool plain = !single && !dbl && !brackets;
					if (t == '\'' && !dbl && single && i + 1 < data.Length && data[i + 1] == '\'') { (readingKey ? key : value).Append(t); i++; }
					else if (t == '\'' && !dbl) { single = !single; if (!readingKey && single) quoted = true; }
					else if (t == '"' && !single) dbl = !dbl;
					else if ((t == '[' || t == ']') && !single && !dbl) { brackets = t == '['; if (t == ']' && readingKey) hasType = true; }
					else if (t == ' ' && plain)
					{
						if (!hasType && key.ToString() == "(no-tuple-data)") return;
						string text = !quoted && value.ToString() == "null" ? null : value.ToString();
						if (text != null && !oldKey) values.Put(key.ToString(), text);
						key.Clear(); value.Clear();
						readingKey = true; hasType = false; quoted = false;
					}
					else if (t == ':' && plain)
					{
						if (!hasType && key.ToString() == "old-key") { oldKey = true; key.Clear(); i++; }
						else if (oldKey && !hasType && key.ToString() == "new-tuple") { oldKey = false; key.Clear(); i++; }
						else readingKey = false;
					}
					else if (brackets && (t == '\'' || t == '"' || t == ' ' || t == ':' || readingKey)) { }
					else (readingKey ? key : value).Append(t);
				}
			}
			catch (Exception ex)
			{
				throw new MIRORELException("[TestDecoding]", "Failed to parse log data, raw value: " + data, ex);
			}
		}
	}

	// 087's Wal2JsonDecoder: the "change" entries of a wal2json document (kind, columnnames/columnvalues, a delete's oldkeys).
	internal class Wal2JsonDecoder : ChangeDecoder
	{
		private JElement[] changes = new JElement[0];
		private int type;

		// 087's GetTimestamp: the document's commit time.
		public string Timestamp { get; private set; }

		public override void SetData(string data) { this.data = data; }

		public override int ReadOperation()
		{
			using (JsonDocument document = JsonDocument.Parse(data))
			{
				JElement root = document.RootElement.Clone();
				changes = root.TryGetProperty("change", out JElement list) && list.ValueKind == JsonValueKind.Array ? new JElement[list.GetArrayLength()] : new JElement[0];
				for (int i = 0; i < changes.Length; i++) changes[i] = list[i];
				Timestamp = root.TryGetProperty("timestamp", out JElement time) ? time.ToString() : "";
			}
			foreach (JElement change in changes)
			{
				if (!change.TryGetProperty("kind", out JElement kind) || StringUtil2.Tk(kind.GetString())) continue;
				int index = Array.FindIndex(new[] { "insert", "update", "delete" }, k => StringUtil2.kC(k, kind.GetString()));
				if (index < 0) throw new Exception("Unknown operation type, data: " + data);
				return type = index;
			}
			return 3;
		}

		public override void ReadColumns(VariableDictionary<string, string> values)
		{
			foreach (JElement change in changes)
			{
				JElement holder = change;
				if (type == 2 && !change.TryGetProperty("oldkeys", out holder)) continue;
				string names = type == 2 ? "keynames" : "columnnames", texts = type == 2 ? "keyvalues" : "columnvalues";
				if (!holder.TryGetProperty(names, out JElement keys) || !holder.TryGetProperty(texts, out JElement vals)) continue;
				if (keys.GetArrayLength() != vals.GetArrayLength()) throw new Exception("Failed to parse wal2json result, data" + data);
				for (int x = 0; x < keys.GetArrayLength(); x++)
				{
					string value = vals[x].ValueKind == JsonValueKind.Null ? null : vals[x].ToString();
					if (value != null || type == 2) values.Put(keys[x].GetString(), value);
				}
			}
		}
	}
}

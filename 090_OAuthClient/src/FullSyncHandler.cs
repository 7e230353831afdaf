using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's MySqlCdcSource (SqlFunctions/IP.cs): the MySQL binlog change source of a table. It checks once that the binlog is
	// on in ROW format, keeps per table the binlog files and the master position, compares a saved position with them, and
	// opens a MySqlCdcResultSet (087's BinlogResultSet) from the position given as the query's first parameter.
	internal class FullSyncHandler : ISyncHandler
	{
		protected internal DataAccessBase dataAccess;
		protected internal IDataConnection connection;
		private bool binlogChecked;
		private readonly VariableDictionary<string, BinlogState> states = new VariableDictionary<string, BinlogState>();

		public FullSyncHandler(DataAccessBase access, IDataConnection conn)
		{
			dataAccess = access;
			connection = conn;
		}

		// The rows of a MySQL statement as (column 1, column 2), with a failure reported as the given step.
		private ItemList<string[]> Show(string sql, string step)
		{
			ItemList<string[]> rows = new ItemList<string[]>();
			try
			{
				RecordReader reader = dataAccess.H(sql, null);
				while (reader.E()) rows.Add(new[] { reader.GetStringAt(1), reader.GetStringAt(2) });
			}
			catch (Exception ex)
			{
				throw ErrorFactory.q("[MySQL CDC]", step + ", error: " + StringUtil2.wZ(ex), ex);
			}
			return rows;
		}

		public BinlogState GetBinlogState(string catalog, string schema, string table)
		{
			string key = DataAccessBase.TableStateKey(catalog, schema, table);
			if (!states.ContainsKey(key))
			{
				BinlogState state = new BinlogState { database = schema, table = table };
				if (!binlogChecked)
				{
					foreach (string[] row in Show("show variables like '%log_bin%'", "Binlog variables check failed"))
					{
						if (StringUtil2.kC(row[0], "log_bin") && !StringUtil2.kC(row[1], "ON")) throw ErrorFactory.Y("[MySQL CDC]", "Binlog variables check failed, error: The variable 'log_bin' is not enabled.");
					}
					foreach (string[] row in Show("show variables like '%binlog%'", "Binlog variables check failed"))
					{
						if (StringUtil2.kC(row[0], "binlog_format") && !StringUtil2.kC(row[1], "ROW")) throw ErrorFactory.Y("[MySQL CDC]", "Binlog variables check failed, error: Only support 'binlog_format=ROW', current value is: " + row[1]);
					}
					binlogChecked = true;
				}
				foreach (string[] row in Show("show binary logs", "Failed to get binlog file list"))
				{
					state.fileNames.Add(row[0]);
					state.fileSizes.Add(row[1]);
				}
				if (state.fileNames.Count == 0) throw ErrorFactory.Y("[MySQL CDC]", "Failed to get binlog file list, error: Binlog file list is empty.");
				foreach (string[] row in Show("show master status", "Failed to get Master Status"))
				{
					state.currentFile = row[0];
					state.currentPosition = row[1];
				}
				states.Put(key, state);
			}
			return states.N(key);
		}

		public void OnSettingChanged(object sender, object value) { }

		public string GetBinlogFile(string catalog, string schema, string table) => MySqlCdcResultSet.F(GetBinlogState(catalog, schema, table).fileNames[0], "0");

		public string GetBinlogPosition(string catalog, string schema, string table)
		{
			BinlogState state = GetBinlogState(catalog, schema, table);
			return MySqlCdcResultSet.F(state.currentFile, state.currentPosition);
		}

		public string GetPositionKey(string catalog, string schema, string table) => "log_pos";

		// EQUAL at the master position, BEFORE_AFTER when the position's file is still listed, else LATEST.
		public int CompareBinlogPosition(string catalog, string schema, string table, object position)
		{
			if (position == null) return DataAccessBase.LATEST;
			if (GetBinlogPosition(catalog, schema, table).Equals(position)) return DataAccessBase.EQUAL;
			string fileName = MySqlCdcResultSet.H((string)position)[1];
			return GetBinlogState(catalog, schema, table).fileNames.Contains(fileName) ? DataAccessBase.BEFORE_AFTER : DataAccessBase.LATEST;
		}

		public virtual IResultSet OpenCdcResultSet(IDataStatement statement, QueryParameterCollection parameters)
		{
			SqlTable table = statement.GetQuery().GetQuery().GetSelect().GetTable();
			TableInfo[] tables = dataAccess.GetTables(table.GetCatalog(), table.GetSchema(), table.GetName(), new[] { "TABLE" });
			if (tables == null || tables.Length != 1 || tables[0] == null) throw ErrorFactory.Y("[MySQL CDC]", "Cannot find the target table in CDC Source, table: " + table.GetFullName());
			table = new SqlTable(tables[0].GetCatalogName(), tables[0].GetSchemaName(), tables[0].GetTableName());
			ColumnInfo[] allColumns = dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
			ColumnInfo[] columns = null;
			SqlCollection<SqlColumn> selectColumns = statement.GetQuery().GetQuery().GetSelect().GetColumns();
			if (selectColumns != null && selectColumns.Size() > 0)
			{
				if (selectColumns.Size() == 1 && selectColumns.Get(0) is SqlWildcardColumn)
				{
					columns = allColumns;
				}
				else
				{
					columns = new ColumnInfo[selectColumns.Size()];
					for (int n = 0; n < columns.Length; n++)
					{
						SqlColumn column = selectColumns.Get(n);
						if (column is SqlWildcardColumn) throw ErrorFactory.Y("[MySQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + table.GetFullName());
						columns[n] = Array.Find(allColumns, info => StringUtil2.kC(info.GetColumnName(), column.GetColumnName()));
					}
				}
			}
			if (parameters == null || parameters.Size() == 0 || parameters.Get(0) == null || StringUtil2.Tk((string)parameters.Get(0).GetOriginalValue()))
			{
				throw ErrorFactory.Y("[MySQL CDC]", "The starting binlog name and position cannot be empty.");
			}
			string[] parts = MySqlCdcResultSet.H((string)parameters.Get(0).GetOriginalValue());
			MySqlCdcResultSet result = new MySqlCdcResultSet(dataAccess, table, columns, allColumns);
			result.H(0, parts[1], StringUtil2.kW(parts[2], 4));
			return result;
		}

		public void RemoveBinlogState(string catalog, string schema, string table, object position) => states.r(DataAccessBase.TableStateKey(catalog, schema, table));

		public bool SupportsBinlogRead() => true;
		public bool SupportsRowSnapshot() => true;
		public bool SupportsIncrementalSync() => true;
		public void Reset() { }
	}

	// 087's MetadataCdcSource: the binlog rows with the history columns _cdatasync_active, _cdatasync_start and _cdatasync_end
	// (087's CdcResultSet) in place of the last one. The two flags of MySqlDataAccess's call have no 087 counterpart and are kept.
	internal sealed class DeltaSyncHandler : FullSyncHandler
	{
		protected internal bool AutoGenerateKey, LogLastInsertedRowKey;

		public DeltaSyncHandler(DataAccessBase access, IDataConnection conn, bool autoGenerateKey, bool logLastInsertedRowKey) : base(access, conn)
		{
			AutoGenerateKey = autoGenerateKey;
			LogLastInsertedRowKey = logLastInsertedRowKey;
		}

		public override IResultSet OpenCdcResultSet(IDataStatement statement, QueryParameterCollection parameters) => new HistoryResultSet((MySqlCdcResultSet)base.OpenCdcResultSet(statement, parameters));

		private sealed class HistoryResultSet : IResultSet
		{
			private readonly MySqlCdcResultSet inner;
			private MetaInfo[] metadata;

			public HistoryResultSet(MySqlCdcResultSet source) { inner = source; }
			public bool Previous() => inner.Previous();
			public bool Next() => inner.Next();
			public bool Absolute(int row) => inner.Absolute(row);
			public void Close() => inner.Close();

			public ColumnInfo[] GetMetadata()
			{
				if (metadata == null)
				{
					ColumnInfo[] source = inner.GetMetadata();
					MetaInfo[] result = new MetaInfo[source.Length + 2];
					int n = 0;
					for (; n < source.Length - 1; n++)
					{
						ColumnInfo c = source[n];
						result[n] = new MetaInfo(n, c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetTableName(), c.GetColumnName(), c.GetColumnName(), c.GetDataType(), c.GetBinaryDataType(), c.GetColumnSize(), c.GetPrecision(), c.GetScale(), false, false, false, true, false, false, false, c.GetDescription(), c.GetReference(), InfoUtilities.GetExtraInfo(c));
					}
					result[n] = new MetaInfo(n, "", "", "", "", "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
					result[n + 1] = new MetaInfo(n + 1, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
					result[n + 2] = new MetaInfo(n + 2, "", "", "", "", "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
					metadata = result;
				}
				return metadata;
			}

			public object GetValue(int index) => GetValue(index, metadata[index].GetDataType());

			// _cdatasync_active is the inverse of the deleted flag, _cdatasync_start the event time.
			public object GetValue(int index, int dataType)
			{
				if (index == metadata.Length - 3) return !(bool)inner.GetValue(index, dataType);
				if (index == metadata.Length - 2) return inner.GetEventTime();
				return inner.GetValue(index, dataType);
			}

			public int GetColumnCount() => metadata.Length;
			public int GetRowsAffected() => inner.GetRowsAffected();
			public void AddNextPageWatcher(INextPageWatcher watcher) => inner.AddNextPageWatcher(watcher);
		}
	}

	// 087's BinlogState: a table's binlog files (names and sizes) and the master position.
	internal class BinlogState
	{
		public string database, table, currentFile, currentPosition;
		public ItemList<string> fileNames = new ItemList<string>();
		public ItemList<string> fileSizes = new ItemList<string>();
	}
}

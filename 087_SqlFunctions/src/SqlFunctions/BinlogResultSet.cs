/*
 * Streams the row changes of one table from a MySQL binary log as a forward-only result set. Next
 * is a state machine. The start state has the data access object run SYS_COM_BINLOG_DUMP into a
 * temp folder and opens the downloaded file with a BinlogEventReader. The executing state reads
 * events until a rows event for the target table and schema yields rows. The second executing
 * state steps through those rows, and the end state returns false. A rotate event deletes the
 * local file and restarts at position 4 of the next file. GetValue reads the current row through
 * colIndexMapping and appends a log_pos column and an optional deleted-flag column.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
	class BinlogResultSet : IResultSet
	{
		private const int RESULTSET_START = 1;
		private const int RESULTSET_EXECUTING = 2;
		private const int RESULTSET_EXECUTING_2 = 3;
		private const int RESULTSET_END = 4;
		private const int PRE_GA_WRITE_ROWS_EVENT = 20;
		private const int PRE_GA_UPDATE_ROWS_EVENT = 21;
		private const int PRE_GA_DELETE_ROWS_EVENT = 22;
		private const int WRITE_ROWS_EVENT_V1 = 23;
		private const int UPDATE_ROWS_EVENT_V1 = 24;
		private const int DELETE_ROWS_EVENT_V1 = 25;
		private const int WRITE_ROWS_EVENT = 30;
		private const int UPDATE_ROWS_EVENT = 31;
		private const int DELETE_ROWS_EVENT = 32;
		private const int TYPE_BINARY = 1;
		private const int TYPE_INT8 = 2;
		private const int TYPE_BOOLEAN = 3;
		private const int TYPE_DATE = 5;
		private const int TYPE_DATETIME = 6;
		private const int TYPE_DECIMAL = 7;
		private const int TYPE_DOUBLE = 8;
		private const int TYPE_INT16 = 10;
		private const int TYPE_INT32 = 11;
		private const int TYPE_INT64 = 12;
		private const int TYPE_FLOAT = 15;
		private const int TYPE_STRING = 16;
		private const int TYPE_TIME = 17;
		private const int TYPE_NUMERIC = 21;
		/// <summary>
		/// The deleted-flag column is added when any key column reports GetIsKey. Boolean columns
		/// are exposed as INT64 with their precision as size. columns[0] is read, so columns needs
		/// at least one element.
		/// </summary>
		public BinlogResultSet(MySqlDataAccess stmt, SqlTable info, ColumnInfo[] columns, ColumnInfo[] keyColumns)
		{
			foreach (ColumnInfo kCol in keyColumns)
			{
				if (kCol.GetIsKey())
				{
					includesDeletedFlag = true;
					break;
				}
			}
			MetaInfo[] mtd = new MetaInfo[includesDeletedFlag ? columns.Length + 2 : columns.Length + 1];
			// The extra columns take ordinals after the largest one seen: for ordinals 1 to 5,
			// log_pos gets 6 and the deleted flag gets 7.
			int maxOrdinal = columns[0].GetOrdinal();
			colIndexMapping = new int[columns.Length];
			for (int i = 0; i < columns.Length; i++)
			{
				int colDataType = columns[i].GetDataType();
				int colSize = columns[i].GetColumnSize();
				if (colDataType == TYPE_BOOLEAN)
				{
					colDataType = TYPE_INT64;
					colSize = columns[i].GetPrecision();
				}
				mtd[i] = new MetaInfo(columns[i].GetOrdinal(), columns[i].GetCatalogName(), columns[i].GetSchemaName(), columns[i].GetTableName(), columns[i].GetTableName(), columns[i].GetColumnName(), columns[i].GetColumnName(), colDataType, columns[i].GetBinaryDataType(), colSize, columns[i].GetPrecision(), columns[i].GetScale(), false, false, false, true, false, false, false, columns[i].GetDescription(), columns[i].GetReference(), InfoUtilities.GetExtraInfo(columns[i]));
				maxOrdinal = columns[i].GetOrdinal() > maxOrdinal ? columns[i].GetOrdinal() : maxOrdinal;
				// Maps each output column to the position of the same-named key column, compared
				// case-insensitively. GetValue uses that position to index the row array. With no
				// match, the entry stays 0.
				for (int j = 0; j < keyColumns.Length; j++)
				{
					if (StringUtil2.EqualsIgnoreCase(keyColumns[j].GetColumnName(), columns[i].GetColumnName()))
					{
						colIndexMapping[i] = j;
						break;
					}
				}
			}
			mtd[columns.Length] = new MetaInfo(maxOrdinal + 1, columns[0].GetCatalogName(), columns[0].GetSchemaName(), columns[0].GetTableName(), columns[0].GetTableName(), "log_pos", "log_pos", TYPE_STRING, 0, 10, 0, 0, false, false, false, true, false, false, false, "", null, null);
			if (includesDeletedFlag)
			{
				mtd[columns.Length + 1] = new MetaInfo(maxOrdinal + 2, columns[0].GetCatalogName(), columns[0].GetSchemaName(), columns[0].GetTableName(), columns[0].GetTableName(), "_cdatasync_deleted", "_cdatasync_deleted", TYPE_BOOLEAN, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
			}
			metadata = mtd;
			statement = stmt;
			tableName = info;
		}
		/// <summary>
		/// Next uses these three values as the dump parameters the first time it runs and when it
		/// restarts, so set them before reading.
		/// </summary>
		public void SetBinlogPosition(int serverId, string fileName, int pos)
		{
			serverId_ = serverId;
			binlogFileName = fileName;
			startingPos = pos;
		}
		/// <summary>
		/// Moving backwards is not supported; Absolute below also always returns false.
		/// </summary>
		public bool Previous()
		{
			return false;
		}
		public bool Next()
		{
			if (executeState == RESULTSET_START)
			{
				// A binlog file starts with a 4-byte header, so position 4 is the first event.
				// Only a larger position is passed to the reader's Open; otherwise it gets -1.
				bool needToWaitForBinlogEventBeingGenerated = ((startingPos > 4));
				SQLQuery que = new SQLQuery(SqlParser.Parse("SYS_COM_BINLOG_DUMP"), 4);
				IDataStatement stmt = new CachingStatement(null, que);
				QueryParameterCollection paramCol = new QueryParameterCollection();
				paramCol.Add(new QueryParameter("server_id", 11, (object)serverId_));
				paramCol.Add(new QueryParameter("binlog_filename", TYPE_STRING, (object)binlogFileName));
				paramCol.Add(new QueryParameter("binlog_pos", 11, (object)startingPos));
				paramCol.Add(new QueryParameter("download_folder", TYPE_STRING, (object)downloadFolder));
				IResultSet rs = null;
				// Only the dump's side effect is used here. Its result set is closed at once, and
				// the file is then opened from downloadFolder, which was passed as a parameter.
				try
				{
					rs = statement.ExecuteQuery(stmt, paramCol, 0);
				}
				catch (Exception e)
				{
					throw new ProviderException("[MySQLCDCResultSet]", StringUtil2.Format("Failed to call SYS_COM_BINLOG_DUMP, error: {0}. Parameters: server_id={1}, binlog_filename={2}, binlog_pos={3}, download_folder={4}.", new string[] { StringUtil2.GetMessage(e), string.Concat(serverId_), binlogFileName, string.Concat(startingPos), downloadFolder }), e);
				}
				finally
				{
					if (rs != null)
					{
						rs.Close();
					}
				}
				currentLogReader = new BinlogEventReader();
				currentLogReader.Open(StringUtil2.CombinePath(downloadFolder, binlogFileName), needToWaitForBinlogEventBeingGenerated ? startingPos : -1);
				// Rows bodies are skipped by default so that each event can first be checked
				// against the table map. A matching event reads its body, and any other event has
				// its remaining bytes skipped.
				currentLogReader.SetSkipRowsBody(true);
				executeState = RESULTSET_EXECUTING;
			}
			if (executeState == RESULTSET_EXECUTING)
			{
				BinlogEvent binlogEvent;
				while ((binlogEvent = currentLogReader.ReadEvent()) != null)
				{
					if (binlogEvent is RowsEvent)
					{
						TableMapEvent peManager = currentLogReader.GetLastTableMap();
						// Table and schema names are compared with case-sensitive Equals.
						if (!peManager.TableName.Equals(tableName.GetName()) || !peManager.DatabaseName.Equals(tableName.GetSchema()))
						{
							currentLogReader.SkipRemainingBytes();
							continue;
						}
						currentLogReader.ReadRowsBody();
						RowsEvent rowEvent = (RowsEvent)binlogEvent;
						switch (rowEvent.EventType)
						{
							case PRE_GA_WRITE_ROWS_EVENT:
							case WRITE_ROWS_EVENT_V1:
							case WRITE_ROWS_EVENT:
								isDeleted_ = false;
								rows = rowEvent.Rows;
								// The event timestamp in seconds is scaled to milliseconds and
								// parsed as text: Timestamp 12 becomes "12000".
								logTimestamp = DateValue.ParseFormat(string.Concat(rowEvent.Timestamp * 1000L), "UNIXMILIS");
								break;
							case PRE_GA_UPDATE_ROWS_EVENT:
							case UPDATE_ROWS_EVENT_V1:
							case UPDATE_ROWS_EVENT:
								isDeleted_ = false;
								// Updates report only the after image of each row.
								rows = rowEvent.AfterRows;
								logTimestamp = DateValue.ParseFormat(string.Concat(rowEvent.Timestamp * 1000L), "UNIXMILIS");
								break;
							case PRE_GA_DELETE_ROWS_EVENT:
							case DELETE_ROWS_EVENT_V1:
							case DELETE_ROWS_EVENT:
								// Because the switch sits inside the while loop, this continue
								// moves on to the next event.
								if (!includesDeletedFlag)
								{
									continue;
								}
								isDeleted_ = true;
								rows = rowEvent.Rows;
								logTimestamp = DateValue.ParseFormat(string.Concat(rowEvent.Timestamp * 1000L), "UNIXMILIS");
								break;
							default:
								throw new ProviderException("[MySQLCDCResultSet]", "The type of ROW_EVENT is unknown.");
						}
						// Events with no rows fall through to the next event. logPos records the
						// file and the reader's next position: BuildKey("f.000002", "1234") gives
						// "mysql_cdc,f.000002,1234".
						if (rows != null && rows.Count() != 0)
						{
							logPos = BuildKey(binlogFileName, StringUtil2.ToStringValue(currentLogReader.GetNextPosition()));
							rowIndex = 0;
							rowCount++;
							executeState = RESULTSET_EXECUTING_2;
							return true;
						}
					}
					else if (binlogEvent is RotateEvent)
					{
						// The reader is closed before its file is deleted. The recursive Next then
						// downloads the named file from position 4.
						currentLogReader.Close();
						StringUtil2.DeleteFile(StringUtil2.CombinePath(downloadFolder, binlogFileName));
						RotateEvent rotateEvent = (RotateEvent)binlogEvent;
						binlogFileName = rotateEvent.NextFileName;
						startingPos = 4;
						executeState = RESULTSET_START;
						if (statement != null)
						{
							statement.LogQuery("This is a ROTATE_EVENT, will download the next binlog file: " + rotateEvent.NextFileName, 2);
						}
						return Next();
					}
				}
				// When the reader has no more events, every later call returns false. The reader
				// stays open until Close.
				executeState = RESULTSET_END;
			}
			if (executeState == RESULTSET_EXECUTING_2)
			{
				// For an event with 3 rows, the event read returns row 0. The next two calls
				// return rows 1 and 2, and the fourth call goes back to reading events.
				if (rowIndex == rows.Count() - 1)
				{
					executeState = RESULTSET_EXECUTING;
					return Next();
				}
				rowIndex++;
				rowCount++;
				return true;
			}
			return false;
		}
		public bool Absolute(int pos)
		{
			return false;
		}
		/// <summary>
		/// Also removes the downloaded binlog file that is currently open.
		/// </summary>
		public void Close()
		{
			if (currentLogReader != null)
			{
				currentLogReader.Close();
				StringUtil2.DeleteFile(StringUtil2.CombinePath(downloadFolder, binlogFileName));
			}
		}
		public ColumnInfo[] GetMetadata()
		{
			return metadata;
		}
		public object GetValue(int index)
		{
			return GetValue(index, metadata[index].GetDataType());
		}
		/// <summary>
		/// The synthetic columns sit at the end of metadata. With the flag, the last column is the
		/// deleted flag and the one before it is log_pos. Without it, the last column is log_pos.
		/// </summary>
		public object GetValue(int index, int convertTo)
		{
			if (includesDeletedFlag)
			{
				if (index == metadata.Length - 1)
				{
					return isDeleted_;
				}
				else if (index == metadata.Length - 2)
				{
					return logPos;
				}
			}
			else if (index == metadata.Length - 1)
			{
				return logPos;
			}
			// This bound uses the output index, before it is mapped to the row position.
			if (index >= rows.Get(rowIndex).Length)
			{
				return null;
			}
			index = colIndexMapping[index];
			object valObj = rows.Get(rowIndex)[index];
			if (valObj == null)
			{
				return null;
			}
			switch (convertTo)
			{
				case TYPE_INT8:
					return converter.GetValueAsByte(valObj, 0);
				case TYPE_INT16:
					return (short)converter.GetValueAsInt(valObj, 0);
				case TYPE_INT32:
					return converter.GetValueAsInt(valObj, 0);
				case TYPE_INT64:
					// A byte array is read as an unsigned big-endian number: {0x01, 0x02} gives
					// 258. Boolean columns reach this case, because the constructor exposes them
					// as INT64.
					if (valObj is byte[])
					{
						byte[] bufferInt = (byte[])valObj;
						long intResult = 0, n;
						for (n = bufferInt.Length - 1; n >= 0; n--)
						{
							intResult += ((long)bufferInt[(int)n]) << ((int)((bufferInt.Length - 1 - n) * 8));
						}
						return intResult;
					}
					return converter.GetValueAsLong(valObj, 0L);
				case TYPE_DECIMAL:
				case TYPE_NUMERIC:
					return converter.GetValueAsDecimal(valObj, decimal.Zero);
				case TYPE_FLOAT:
					return converter.GetValueAsFloat(valObj, 0f);
				case TYPE_DOUBLE:
					return converter.GetValueAsDouble(valObj, 0d);
				case TYPE_STRING:
					if (valObj is byte[])
					{
						return StringUtil2.BytesToString((byte[])valObj);
					}
					return converter.GetValueAsString(valObj, null);
				case TYPE_BINARY:
					if (valObj is byte[])
					{
						return valObj;
					}
					else if (valObj is string)
					{
						return StringUtil2.StringToBytes((string)valObj);
					}
					return converter.GetValueAsBinary(valObj, null);
				case TYPE_TIME:
					// The value is cast directly, so it must be a MySqlTime.
					MySqlTime time2 = (MySqlTime)valObj;
					return TimeBase.Create(time2.Hours, time2.Minutes, time2.Seconds, time2.Microseconds);
				case TYPE_DATE:
					if (valObj is MySqlDateTime)
					{
						MySqlDateTime date = (MySqlDateTime)valObj;
						DateValue dateValue = new DateValue(date.Year, date.Month, date.Day);
						dateValue.SetTag(1);
						return dateValue;
					}
					else if (valObj is int)
					{
						// A plain int is taken as a year, giving January 1 of that year.
						DateValue dateValue = new DateValue((int)valObj, 1, 1);
						dateValue.SetTag(1);
						return dateValue;
					}
					return converter.GetValueAsMIRORELDateTime(valObj, null);
				case TYPE_DATETIME:
					if (valObj is MySqlDateTime)
					{
						MySqlDateTime datetime = (MySqlDateTime)valObj;
						// Microseconds are truncated to milliseconds: 123456 becomes 123. The
						// value is then shifted by its own UTC offset in seconds.
						DateValue dateTime = new DateValue(datetime.Year, datetime.Month, datetime.Day, datetime.Hour, datetime.Minute, datetime.Second, datetime.Microsecond / 1000);
						dateTime.AddSeconds(dateTime.GetUtcOffsetSeconds());
						return dateTime;
					}
					else if (valObj is MySqlTimestamp)
					{
						MySqlTimestamp datetime2 = (MySqlTimestamp)valObj;
						// This is the number of .NET ticks from year 1 to the Unix epoch. Fraction
						// is in microseconds and is added as whole milliseconds. For example,
						// Seconds=1 and Fraction=500000 give epoch + 15,000,000 ticks.
						long springDateTicks = 621355968000000000L;
						long ticksPerMilliSec = 10000;
						return new DateValue(springDateTicks + datetime2.Seconds * 1000L * ticksPerMilliSec + datetime2.Fraction / 1000 * ticksPerMilliSec);
					}
					return converter.GetValueAsMIRORELDateTime(valObj, null);
				case TYPE_BOOLEAN:
					return converter.GetValueAsBoolean(valObj, false);
				default:
					return valObj;
			}
		}
		public int GetColumnCount()
		{
			return metadata.Length;
		}
		public int GetRowsAffected()
		{
			return rowCount;
		}
		/// <summary>
		/// Watchers are ignored; there is no paging to report.
		/// </summary>
		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
		}
		public object GetRowTimestamp()
		{
			return logTimestamp;
		}
		/// <summary>
		/// Starts in the start state, so the first Next triggers the download.
		/// </summary>
		private int executeState = RESULTSET_START;
		private int serverId_;
		private string binlogFileName;
		private int startingPos;
		private BinlogEventReader currentLogReader;
		private ItemList<object[]> rows;
		private int rowIndex;
		private MySqlDataAccess statement;
		/// <summary>
		/// Every downloaded binlog file is written to this folder and deleted from it on rotate or
		/// Close.
		/// </summary>
		private string downloadFolder = StringUtil2.GetTempFolder();
		private SqlTable tableName;
		private Dialect dialect = new MySQLDialect();
		private MetaInfo[] metadata;
		private bool includesDeletedFlag;
		private ValueConverter converter = new ValueConverter();
		/// <summary>
		/// Holds the key built for the current event; it is the same for all rows of that event.
		/// </summary>
		private string logPos;
		private bool isDeleted_;
		/// <summary>
		/// Counts every row returned by Next; GetRowsAffected reports it.
		/// </summary>
		private int rowCount;
		private int[] colIndexMapping;
		private object logTimestamp;
		/// <summary>
		/// Builds the position key as three comma-separated parts: a fixed prefix, the file name
		/// and the position.
		/// </summary>
		public static string BuildKey(string arg1, string arg2) {
			return "mysql_cdc," + arg1 + "," + arg2;
		}
		/// <summary>
		/// Splits a key on commas, so a key from BuildKey comes back as its three parts when the
		/// file name has no comma.
		/// </summary>
		public static string[] SplitKey(string arg) {return StringHelper.Split(arg, ",");}
		}
}

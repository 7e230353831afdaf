using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// MySQL CDC result set over the binary log (087's BinlogResultSet, with 090's MySqlCdcResultSet operation type): the
	/// table's columns, then log_pos, then _cdatasync_deleted when a key column exists. BinlogCdcSource opens it at a
	/// file and offset (J); Next downloads the file through SYS_COM_BINLOG_DUMP and reads the table's row events.
	/// </summary>
	internal class CdcNameParser : IResultSet
	{
		private int executeState = 1;
		private int serverId;
		private string binlogFileName;
		private int startingPos;
		private BinlogEventReader reader;
		private List<object[]> rows;
		private int rowIndex;
		private RealDbDataAccess dataAccess;
		private string downloadFolder = System.IO.Path.GetTempPath();
		private SqlTable table;
		private MetaInfo[] metadata;
		private bool includesDeletedFlag;
		private ValueConverterAdapter converter = new ValueConverterAdapter();
		private string logPos;
		private bool isDeleted;
		private int rowCount;
		private int[] colIndexMapping;
		private object logTimestamp;
		private string operationType;

		// 087's BinlogResultSet.BuildKey: the log_pos value "mysql_cdc,file,position".
		public static string Y(string fileName, string position)
		{
			return "mysql_cdc," + fileName + "," + position;
		}

		// 087's BinlogResultSet.SplitKey: a log_pos value split on commas.
		public static string[] V(string key)
		{
			return StringUtil.Split(key, ",");
		}

		// 087's BinlogResultSet constructor.
		public CdcNameParser(RealDbDataAccess a, SqlTable b, ColumnInfo[] columns, ColumnInfo[] keyColumns)
		{
			// Delete events can be marked only when some key column exists.
			foreach (ColumnInfo k in keyColumns)
			{
				if (k.GetIsKey())
				{
					includesDeletedFlag = true;
					break;
				}
			}
			MetaInfo[] mtd = new MetaInfo[includesDeletedFlag ? columns.Length + 2 : columns.Length + 1];
			int maxOrdinal = columns[0].GetOrdinal();
			colIndexMapping = new int[columns.Length];
			for (int i = 0; i < columns.Length; i++)
			{
				int type = columns[i].GetDataType();
				int size = columns[i].GetColumnSize();
				// Boolean columns are exposed as INT64 sized by their precision.
				if (type == 3)
				{
					type = 12;
					size = columns[i].GetPrecision();
				}
				mtd[i] = new MetaInfo(columns[i].GetOrdinal(), columns[i].GetCatalogName(), columns[i].GetSchemaName(), columns[i].GetTableName(), columns[i].GetTableName(), columns[i].GetColumnName(), columns[i].GetColumnName(), type, columns[i].GetBinaryDataType(), size, columns[i].GetPrecision(), columns[i].GetScale(), false, false, false, true, false, false, false, columns[i].GetDescription(), columns[i].GetReference(), InfoUtilities.GetExtraInfo(columns[i]));
				maxOrdinal = Math.Max(maxOrdinal, columns[i].GetOrdinal());
				// Row arrays from the log are in table order (keyColumns holds every table column).
				for (int j = 0; j < keyColumns.Length; j++)
				{
					if (StringUtil.Iq(keyColumns[j].GetColumnName(), columns[i].GetColumnName()))
					{
						colIndexMapping[i] = j;
						break;
					}
				}
			}
			mtd[columns.Length] = new MetaInfo(maxOrdinal + 1, columns[0].GetCatalogName(), columns[0].GetSchemaName(), columns[0].GetTableName(), columns[0].GetTableName(), "log_pos", "log_pos", 16, 0, 10, 0, 0, false, false, false, true, false, false, false, "", null, null);
			if (includesDeletedFlag)
			{
				mtd[columns.Length + 1] = new MetaInfo(maxOrdinal + 2, columns[0].GetCatalogName(), columns[0].GetSchemaName(), columns[0].GetTableName(), columns[0].GetTableName(), "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
			}
			metadata = mtd;
			dataAccess = a;
			table = b;
		}

		// 087's BinlogResultSet.SetBinlogPosition: server id, file and offset to start at.
		public void J(int a, string b, int c)
		{
			serverId = a;
			binlogFileName = b;
			startingPos = c;
		}

		public bool Previous()
		{
			return false;
		}

		// 087's BinlogResultSet.Next: 1 downloads and opens the file, 2 scans events, 3 steps through an event's rows.
		public bool Next()
		{
			if (executeState == 1)
			{
				// Only a start past the 4-byte magic is passed to the reader.
				bool resume = startingPos > 4;
				IDataStatement statement = dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse("SYS_COM_BINLOG_DUMP"), 4));
				QueryParameterCollection parameters = new QueryParameterCollection();
				parameters.Add(new QueryParameter("server_id", 11, (object) serverId));
				parameters.Add(new QueryParameter("binlog_filename", 16, (object) binlogFileName));
				parameters.Add(new QueryParameter("binlog_pos", 11, (object) startingPos));
				parameters.Add(new QueryParameter("download_folder", 16, (object) downloadFolder));
				IResultSet rs = null;
				try
				{
					rs = dataAccess.ExecuteQuery(statement, parameters, 0);
				}
				catch (Exception e)
				{
					throw new ProviderException("[MySQLCDCResultSet]", StringUtil.FormatString("Failed to call SYS_COM_BINLOG_DUMP, error: {0}. Parameters: server_id={1}, binlog_filename={2}, binlog_pos={3}, download_folder={4}.", new string[] { StringUtil.sw(e), "" + serverId, binlogFileName, "" + startingPos, downloadFolder }), e);
				}
				finally
				{
					// The call is made for the download; its result set is closed unread.
					if (rs != null)
					{
						rs.Close();
					}
				}
				reader = new BinlogEventReader();
				reader.Open(StringUtil.CombinePath(downloadFolder, binlogFileName), resume ? startingPos : -1);
				// Row bodies are read only once the table map matches.
				reader.SetSkipRowsBody(true);
				executeState = 2;
			}
			if (executeState == 2)
			{
				BinlogEvent binlogEvent;
				while ((binlogEvent = reader.ReadEvent()) != null)
				{
					if (binlogEvent is RowsEvent)
					{
						TableMapEvent map = reader.GetLastTableMap();
						if (!map.TableName.Equals(table.GetName()) || !map.DatabaseName.Equals(table.GetSchema()))
						{
							reader.SkipRemainingBytes();
							continue;
						}
						reader.ReadRowsBody();
						RowsEvent rowsEvent = (RowsEvent) binlogEvent;
						switch (rowsEvent.EventType)
						{
							case 20:
							case 23:
							case 30:
								isDeleted = false;
								rows = rowsEvent.Rows;
								operationType = "I";
								break;
							case 21:
							case 24:
							case 31:
								isDeleted = false;
								rows = rowsEvent.AfterRows;
								operationType = "U";
								break;
							case 22:
							case 25:
							case 32:
								if (!includesDeletedFlag)
								{
									continue;
								}
								isDeleted = true;
								rows = rowsEvent.Rows;
								operationType = "D";
								break;
							default:
								throw new ProviderException("[MySQLCDCResultSet]", "The type of ROW_EVENT is unknown.");
						}
						// The event time is in seconds.
						logTimestamp = DateTimeValue.x(rowsEvent.Timestamp * 1000L, false);
						if (rows != null && rows.Count != 0)
						{
							// The position after this event, so resuming never serves it again.
							logPos = Y(binlogFileName, "" + reader.GetNextPosition());
							rowIndex = 0;
							rowCount++;
							executeState = 3;
							return true;
						}
					}
					else if (binlogEvent is RotateEvent)
					{
						// The finished file is closed and deleted; the next one is downloaded from offset 4.
						reader.Close();
						System.IO.File.Delete(StringUtil.CombinePath(downloadFolder, binlogFileName));
						binlogFileName = ((RotateEvent) binlogEvent).NextFileName;
						startingPos = 4;
						executeState = 1;
						dataAccess.Log("This is a ROTATE_EVENT, will download the next binlog file: " + binlogFileName, 2);
						return Next();
					}
				}
				executeState = 4;
			}
			if (executeState == 3)
			{
				if (rowIndex == rows.Count - 1)
				{
					executeState = 2;
					return Next();
				}
				rowIndex++;
				rowCount++;
				return true;
			}
			return false;
		}

		public bool Absolute(int a)
		{
			return false;
		}

		// 087's BinlogResultSet.Close: closes the reader and deletes the downloaded file.
		public void Close()
		{
			if (reader != null)
			{
				reader.Close();
				System.IO.File.Delete(StringUtil.CombinePath(downloadFolder, binlogFileName));
			}
		}

		public ColumnInfo[] GetMetadata()
		{
			return metadata;
		}

		public object GetValue(int a)
		{
			return GetValue(a, metadata[a].GetDataType());
		}

		// 087's BinlogResultSet.GetValue: the extra columns from the end, else the row value converted to the type.
		public object GetValue(int index, int convertTo)
		{
			if (includesDeletedFlag && index == metadata.Length - 1)
			{
				return isDeleted;
			}
			if (index == metadata.Length - (includesDeletedFlag ? 2 : 1))
			{
				return logPos;
			}
			if (index >= rows[rowIndex].Length)
			{
				return null;
			}
			object value = rows[rowIndex][colIndexMapping[index]];
			if (value == null)
			{
				return null;
			}
			switch (convertTo)
			{
				case 2:
					return converter.GetValueAsByte(value, 0);
				case 10:
					return (short) converter.GetValueAsInt(value, 0);
				case 11:
					return converter.GetValueAsInt(value, 0);
				case 12:
					if (value is byte[] bits)
					{
						// Bit values are read big-endian: {0x01, 0x02} gives 258.
						long result = 0;
						for (int n = 0; n < bits.Length; n++)
						{
							result = (result << 8) + bits[n];
						}
						return result;
					}
					return converter.GetValueAsLong(value, 0L);
				case 7:
				case 21:
					return converter.GetValueAsDecimal(value, decimal.Zero);
				case 15:
					return converter.GetValueAsFloat(value, 0f);
				case 8:
					return converter.GetValueAsDouble(value, 0d);
				case 16:
					return value is byte[] text ? StringUtil.BytesToString(text) : converter.GetValueAsString(value, null);
				case 1:
					return value is byte[] ? value : value is string s ? StringUtil.sM(s) : converter.GetValueAsBinary(value, null);
				case 17:
					MySqlTime time = (MySqlTime) value;
					// Hours past 24 become whole days; microseconds become milliseconds.
					return CoreTypeConverter.CreateFromDaysAndTime(time.Hours, time.Minutes, time.Seconds, time.Microseconds / 1000);
				case 5:
					if (value is MySqlDateTime date)
					{
						DateTimeValue day = new DateTimeValue(date.Year, date.Month, date.Day);
						day.SetKind(1);
						return day;
					}
					if (value is int year)
					{
						DateTimeValue first = new DateTimeValue(year, 1, 1);
						first.SetKind(1);
						return first;
					}
					return converter.GetValueAsMIRORELDateTime(value, null);
				case 6:
					if (value is MySqlDateTime stamp)
					{
						// The log keeps microseconds; DateTimeValue takes milliseconds.
						DateTimeValue dateTime = new DateTimeValue(stamp.Year, stamp.Month, stamp.Day, stamp.Hour, stamp.Minute, stamp.Second, stamp.Microsecond / 1000);
						// Shifted by the machine's UTC offset at that time.
						dateTime.AddSeconds((int) TimeZoneInfo.Local.GetUtcOffset(dateTime.iN()).TotalSeconds);
						return dateTime;
					}
					if (value is MySqlTimestamp seconds)
					{
						// Ticks of the Unix epoch plus the seconds, with the fraction's microseconds as milliseconds.
						return new DateTimeValue(621355968000000000L + (seconds.Seconds * 1000L + seconds.Fraction / 1000) * 10000L);
					}
					return converter.GetValueAsMIRORELDateTime(value, null);
				case 3:
					return converter.GetValueAsBoolean(value, false);
				default:
					return value;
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

		public void AddNextPageWatcher(INextPageWatcher a)
		{
		}

		// 087's BinlogResultSet.GetRowTimestamp: the time of the current row's event (CdcResultSet2's _cdatasync_start).
		public object C()
		{
			return logTimestamp;
		}

		// 090's MySqlCdcResultSet.GetOperationType: "I", "U" or "D" for the current row (CdcResultSet2's _cdatasync_operation).
		public object i()
		{
			return operationType;
		}
	}
}

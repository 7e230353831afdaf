/*
 * Presents decoded change records as a result set. Each source row carries xid and data columns.
 * Next hands data to the ChangeLogParser, queues the records it returns and serves them one at a
 * time as CurrentRow. After the table columns it adds the row's xid and, when any key column
 * exists, a deleted flag. The constructor builds that extended column list and gives it to the
 * parser, so it must run before any parsing; GetValue then converts CurrentRow slots by type code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	internal class SyncResultSet2 : IResultSet
	{
		/// <summary>
		/// Set by Next; GetValue reads it, so Next must first return true.
		/// </summary>
		public ChangeRecord CurrentRow;

		private int rowsAffected = 0;

		private MetaInfo[] metadata;

		private IDataStatement statement;

		public IResultSet sourceResultSet;

		public ChangeLogParser changeParser;

		public int xidOrdinal = -1;

		public int dataOrdinal = -1;

		public int xidIndex = -1;

		public int deletedFlagIndex = -1;

		private bool hasKeys = false;

		public ValueConverterAdapter converter = new ValueConverterAdapter();

		public string tableName;

		private Queue<ChangeRecord> pending = new Queue<ChangeRecord>();

		public SyncResultSet2(ColumnInfo[] columns, ColumnInfo[] keyColumns, IDataStatement dataStatement, IResultSet resultSet, ChangeLogParser parser)
		{
			foreach (ColumnInfo column in keyColumns)
			{
				if (column.GetIsKey())
				{
					this.hasKeys = true;
					break;
				}
			}
			// Table columns come first, then xid, then the deleted flag when keys exist; for
			// example, 5 columns with keys give 7 entries, with xid at 5 and the flag at 6.
			MetaInfo[] array = new MetaInfo[this.hasKeys ? (columns.Length + 2) : (columns.Length + 1)];
			// columns must not be empty, and the added columns get ordinals above the highest
			// existing one.
			int maxOrdinal = columns[0].GetOrdinal();
			for (int j = 0; j < columns.Length; j++)
			{
                array[j] = new MetaInfo(columns[j].GetOrdinal(), columns[j].GetCatalogName(), columns[j].GetSchemaName(), columns[j].GetTableName(), columns[j].GetTableName(), columns[j].GetColumnName(), columns[j].GetColumnName(), columns[j].GetDataType(), columns[j].GetBinaryDataType(), columns[j].GetColumnSize(), columns[j].GetPrecision(), columns[j].GetScale(), false, false, false, true, false, false, false, columns[j].GetDescription(), columns[j].GetReference(), InfoUtilities.GetExtraInfo(columns[j]));
				maxOrdinal = ((columns[j].GetOrdinal() > maxOrdinal) ? columns[j].GetOrdinal() : maxOrdinal);
			}
			this.xidIndex = columns.Length;
			// Type 16 makes GetValue convert xid with GetValueAsString.
			array[this.xidIndex] = new MetaInfo(maxOrdinal + 1, columns[0].GetCatalogName(), columns[0].GetSchemaName(), columns[0].GetTableName(), columns[0].GetTableName(), "xid", "xid", 16, 0, 10, 0, 0, false, false, false, true, false, false, false, "", null, null);
			if (this.hasKeys)
			{
				this.deletedFlagIndex = columns.Length + 1;
				// Type 3 makes GetValue convert the flag with GetValueAsBoolean.
				array[this.deletedFlagIndex] = new MetaInfo(maxOrdinal + 2, columns[0].GetCatalogName(), columns[0].GetSchemaName(), columns[0].GetTableName(), columns[0].GetTableName(), "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
			}
			this.metadata = array;
			this.statement = dataStatement;
			this.sourceResultSet = resultSet;
			this.changeParser = parser;
			// Parsers size their values arrays from this list, which leaves room for the xid and
			// flag slots.
			this.changeParser.columns = array;
		}

		public bool Previous()
		{
			return false;
		}

		public bool Next()
		{
			if (this.sourceResultSet == null)
			{
				return false;
			}
			ChangeRecord record = new ChangeRecord();
			nextRecord:
			if (this.pending == null || this.pending.Count == 0)
			{
				if (this.sourceResultSet.Next())
				{
					// The ordinals are found once, by the names xid and data, from the first
					// source row's metadata.
					if (this.xidOrdinal < 0 || this.dataOrdinal < 0)
					{
						ColumnInfoCollection columnInfos = new ColumnInfoCollection(this.sourceResultSet.GetMetadata());
						this.xidOrdinal = columnInfos.b("xid", null);
						this.dataOrdinal = columnInfos.b("data", null);
					}
					string data = (string)this.sourceResultSet.GetValue(this.dataOrdinal);
					this.pending = this.changeParser.ParseLog(data);
					// A source row that decodes to nothing is skipped by reading the next one.
					if (this.pending.Count == 0)
					{
						goto nextRecord;
					}
				}
			}
			if (this.pending == null || this.pending.Count == 0)
			{
				return false;
			}
			record = this.pending.Dequeue();
			// The source row advances only when the queue is empty, so every record from one data
			// value gets that row's xid.
			record.values[this.xidIndex] = this.sourceResultSet.GetValue(this.xidOrdinal);
			if (this.hasKeys)
			{
				record.values[this.deletedFlagIndex] = (record.operation == 2);
			}
			// Without key columns, only inserts, updates and commits are served, and deletes are
			// skipped.
			if (!this.hasKeys && record.operation != 0 && record.operation != 1 && record.operation != 4)
			{
				goto nextRecord;
			}
			// Operation 3 is always skipped.
			if (record.operation == 3)
			{
				goto nextRecord;
			}
			// Commit records count toward rowsAffected only when the parser is a Wal2JsonParser.
			if (record.operation != 4 || this.changeParser is Wal2JsonParser)
			{
				this.rowsAffected++;
			}
			this.CurrentRow = record;
			return true;
		}

		public bool Absolute(int row)
		{
			return false;
		}

		/// <summary>
		/// Each close is attempted and its exception ignored, so a failing result set close does
		/// not stop the statement close.
		/// </summary>
		public void Close()
		{
			if (this.sourceResultSet != null)
			{
				try
				{
					this.sourceResultSet.Close();
				}
				catch (Exception)
				{
				}
			}
			if (this.statement != null)
			{
				try
				{
					this.statement.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		public ColumnInfo[] GetMetadata()
		{
			ColumnInfo[] result = this.metadata;
			return result;
		}

		public object GetValue(int index)
		{
			return this.GetValue(index, this.metadata[index].GetDataType());
		}

		/// <summary>
		/// A null slot gives null; otherwise the code picks the converter call, with 16 and 23 as
		/// strings and unmatched codes returning the raw value.
		/// </summary>
		public object GetValue(int index, int dataType)
		{
			object value = this.CurrentRow.values[index];
			if (value == null)
			{
				return null;
			}
			switch (dataType)
			{
			case 3:
				return this.converter.GetValueAsBoolean(value, false);
			case 5:
			case 6:
				return this.converter.GetValueAsMIRORELDateTime(value, null);
			case 7:
			case 21:
				if (value is string)
				{
					value = SyncResultSet2.TrimToNumeric((string)value);
				}
				return this.converter.GetValueAsDecimal(value, decimal.Zero);
			case 8:
				return this.converter.GetValueAsDouble(value, 0.0);
			case 10:
				return (short)this.converter.GetValueAsInt(value, 0);
			case 11:
				return this.converter.GetValueAsInt(value, 0);
			case 12:
				return this.converter.GetValueAsLong(value, 0L);
			case 15:
				return this.converter.GetValueAsFloat(value, 0f);
			case 16:
			case 23:
				return this.converter.GetValueAsString(value, null);
			case 17:
				return this.converter.U(value, null);
			default:
				return value;
			}
		}

		public int GetColumnCount()
		{
			if (this.metadata != null)
			{
				return this.metadata.Length;
			}
			return 0;
		}

		public int GetRowsAffected()
		{
			return this.rowsAffected;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
		}

		/// <summary>
		/// Skips characters from each end until it meets a digit or one of + , - .; for example,
		/// "$1,234.50 " gives start 1 and end 9 for StringSlicer.T. The backward scan stops at
		/// index 0 without testing it.
		/// </summary>
		public static string TrimToNumeric(string text)
		{
			int pos = 0;
			bool searching = true;
			while (searching && pos < text.Length)
			{
				switch (text[pos])
				{
				case '+':
				case ',':
				case '-':
				case '.':
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
					searching = false;
					break;
				default:
					pos++;
					break;
				}
			}
			int start = pos;
			pos = text.Length - 1;
			searching = true;
			while (searching && pos > 0)
			{
				switch (text[pos])
				{
				case '+':
				case ',':
				case '-':
				case '.':
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
					searching = false;
					break;
				default:
					pos--;
					break;
				}
			}
			int end = pos + 1;
			return StringSlicer.T(text, start, end);
		}
	}
}

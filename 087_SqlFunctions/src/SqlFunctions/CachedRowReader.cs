/*
 * Serves rows already held in memory from a ColumnMap2 through the RowReaderBase cursor. The
 * constructor copies the map's name-to-ordinal lookup, row list, row count, table names and column
 * names. MoveNext then walks the list by index and caches the current row, which the value
 * accessors read. A stored NullMarker.Value comes back as null from GetStringValue and as -1 from
 * ReadBytes. CloseReader clears the lookup and row list but not the count, so any call that
 * reaches the rows belongs before it.
 */
using System;
using EvdeFen.Sql;
using EvdeFen.Support;
namespace SqlFunctions
{
	internal sealed class CachedRowReader : RowReaderBase
	{
		/// <summary>
		/// Rows indexed by position. Null when no map was given, and again after CloseReader.
		/// </summary>
		private ItemList<DataRow2> rows;

		/// <summary>
		/// Maps a column name to its boxed ordinal, which is cast to int on read. Whether it is
		/// null also selects the raw-value path in ReadBytes.
		/// </summary>
		private SynchronizedHashtable columnLookup;

		/// <summary>
		/// Starts at -1 so that the first MoveNext lands on row 0.
		/// </summary>
		private int position;

		/// <summary>
		/// Row reached by the last successful MoveNext. Null before the first one; it is not
		/// cleared once iteration runs past the end.
		/// </summary>
		private DataRow2 currentRow;

		/// <summary>
		/// Captured once at construction. Zero without a map, so MoveNext returns false at once.
		/// </summary>
		private int rowCount;

		private string[] columnNames;

		/// <summary>
		/// Filled from the map's table names; left null when there are none, and GetKeyColumns
		/// hands that null on.
		/// </summary>
		private string[] keyColumns;

		public CachedRowReader(ColumnMap2 map)
		{
			this.position = -1;
			this.rowCount = 0;
			// Without a map every field keeps its default, so GetColumnNames returns null and
			// GetOrdinal returns -1.
			bool flag = map != null;
			if (flag)
			{
				this.columnLookup = map.GetLookup();
				this.rows = map.GetSourceTables();
				this.rowCount = this.rows.GetCount();
				ItemList<string> tableNames = map.GetTableNames();
				bool flag2 = tableNames != null && tableNames.GetCount() > 0;
				if (flag2)
				{
					this.keyColumns = tableNames.ToArray();
				}
				// Names are copied in the order ToColumnInfos returns them.
				EvdeFen.Sql.ColumnInfo[] array = map.ToColumnInfos();
				int num = array.Length;
				this.columnNames = new string[num];
				for (int i = 0; i < num; i++)
				{
					this.columnNames[i] = array[i].GetColumnName();
				}
			}
		}

		public override int GetOrdinal(string name)
		{
			bool flag = this.columnLookup == null;
			int result;
			if (flag)
			{
				result = -1;
			}
			else
			{
				// Tries an exact match first and retries lowercased only on a miss. A mixed-case
				// name such as "Id" therefore finds a key only if that key was stored as "id".
				bool flag2 = this.columnLookup.ContainsKey(name);
				if (flag2)
				{
					result = (int)this.columnLookup.GetValue(name);
				}
				else
				{
					name = name.ToLower();
					bool flag3 = this.columnLookup.ContainsKey(name);
					if (flag3)
					{
						result = (int)this.columnLookup.GetValue(name);
					}
					else
					{
						result = -1;
					}
				}
			}
			return result;
		}

		public override bool MoveNext()
		{
			// Position keeps growing on repeated calls past the end. For 2 rows the calls return
			// true, true, false, false.
			this.position++;
			bool flag = this.position < this.rowCount;
			bool result;
			if (flag)
			{
				this.currentRow = this.rows.GetItem(this.position);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public override string[] GetColumnNames()
		{
			return this.columnNames;
		}

		public override string[] GetKeyColumns()
		{
			return this.keyColumns;
		}

		public override int GetRowCount()
		{
			return this.rowCount;
		}

		public override bool IsValueAvailable(int index)
		{
			// Before the first row this reports true. On a row the null marker counts as
			// available, and only a missing (null) string counts as unavailable.
			bool flag = this.currentRow != null;
			bool result;
			if (flag)
			{
				string text = this.currentRow.GetString(index);
				bool flag2 = NullMarker.Value == text;
				if (flag2)
				{
					result = true;
				}
				else
				{
					result = (text != null);
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		public override string GetStringValue(int index)
		{
			bool flag = this.currentRow != null;
			string result;
			if (flag)
			{
				string text = this.currentRow.GetString(index);
				// The marker is turned into a plain null for callers.
				bool flag2 = NullMarker.Value == text;
				if (flag2)
				{
					result = null;
				}
				else
				{
					result = text;
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

		public override int ReadBytes(int index, byte[] buffer, int offset, int count)
		{
			bool flag = this.currentRow != null;
			int result;
			if (flag)
			{
				object obj;
				// With a lookup present, the row is cast to MirorelItemAdapter and its raw stored
				// object is fetched, which may be a DataStream. Without one, the string form is
				// used, so the stream branch is never taken and the result is -1.
				bool flag2 = this.columnLookup != null;
				if (flag2)
				{
					obj = ((MirorelItemAdapter)this.currentRow).GetRecord().GetValues().GetRaw(index);
				}
				else
				{
					obj = this.currentRow.GetString(index);
				}
				bool flag3 = NullMarker.Value == obj;
				if (flag3)
				{
					result = -1;
				}
				else
				{
					// Only stream values can be read. The result is whatever count DataStream.Read
					// returns, and an IOException is rewrapped as ProviderException carrying its
					// message.
					bool flag4 = obj is DataStream;
					if (flag4)
					{
						try
						{
							return ((DataStream)obj).Read(buffer, offset, count);
						}
						catch (System.IO.IOException err)
						{
							throw new ProviderException("", StringUtil2.GetMessage(err), err);
						}
					}
					result = -1;
				}
			}
			else
			{
				result = -1;
			}
			return result;
		}

		public override void CloseReader()
		{
			this.columnLookup = null;
			this.rows = null;
		}
	}
}

/*
 * Holds a fully loaded DataTable and reads it one row at a time through a cursor that starts
 * before the first row. Callers call Advance and read only while it returns true. Getters find a
 * column by name, exact match first and then by StringUtil.IL, or by 1-based position, and return
 * the given default when the column cannot be found or the position is out of range. Converting
 * the cell value is left to RealDbDataAccess helpers.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DataAccess
{
	internal class TableReader {
		private DataTable table;
		private ItemList2<string> columnNames = null;
		private int rowIndex = -1;

		/// <summary>
		/// The DbDataReader is drained into the table, then closed and disposed, so rows stay in
		/// memory and Close on this class has nothing left to release.
		/// </summary>
		public TableReader(DbDataReader reader) 
		{
			table = new DataTable();
			// A ConstraintException from Load does not propagate; reading then goes on with
			// whatever the table holds.
			try
			{
				table.Load(reader);
			}catch(ConstraintException){}
			LoadColumnNames();
			reader.Close();
			reader.Dispose();
		}
		
		/// <summary>
		/// The given table is used directly, not copied, so later changes to it show through this
		/// reader.
		/// </summary>
		public TableReader(DataTable source) 
		{
			this.table = source;
			LoadColumnNames();
		}
		
		private void LoadColumnNames()
		{
			columnNames = new ItemList2<string>();
			foreach(DataColumn column in table.Columns){
				columnNames.Add(column.ColumnName);
			}
		}

		public bool Advance()
		{
			// rowIndex starts at -1, so the first call moves to row 0, and an empty table returns
			// false at once.
			rowIndex++;
			return rowIndex < table.Rows.Count;
		}
		
		public void Close()
		{
		}

		public string GetString(string name){
			return GetString(name, null);
		}

	    public string GetString(string name, string defaultValue){
	   		name = FindColumnName(name);
			if (StringUtil.IsNullOrEmpty(name))
			{
				return defaultValue;
			}
			return RealDbDataAccess.ToStringOrDefault(table.Rows[rowIndex][name], defaultValue);
		}
				
		public bool GetBool(string name)
		{
			return GetBool(name, false);
		}
		
		public bool GetBool(string name, bool defaultValue)
		{
			name = FindColumnName(name);
			if (StringUtil.IsNullOrEmpty(name))
			{
				return defaultValue;
			}
			return RealDbDataAccess.ToBooleanOrDefault(table.Rows[rowIndex][name], defaultValue);
		}

		public int GetInt(string name)
		{
			return GetInt(name, -1);
		}
		
		public int GetInt(string name, int defaultValue)
		{
			name = FindColumnName(name);
			if (StringUtil.IsNullOrEmpty(name))
			{
				return defaultValue;
			}
			return RealDbDataAccess.ToInt32OrDefault(table.Rows[rowIndex][name], defaultValue);
		}
		
		public short GetShort(string name)
		{
			return GetShort(name, (short)-1);
		}

		public short GetShort(string name, short defaultValue)
		{
			name = FindColumnName(name);
			if (StringUtil.IsNullOrEmpty(name))
			{
				return defaultValue;
			}
			return RealDbDataAccess.ToInt16OrDefault(table.Rows[rowIndex][name], defaultValue);
		}

		public string GetStringAt(int index)
		{
			return GetStringAt(index, null);
		}
		
		public string GetStringAt(int index, string defaultValue)
		{
	        if (IsInvalidIndex(index))
	        {
	            return defaultValue;
	        }
			// Positions are 1-based, so index 1 reads column 0. IsInvalidIndex has already turned
			// away index 0, negative values and anything above columnNames.tG().
			index--;
			return RealDbDataAccess.ToStringOrDefault(table.Rows[rowIndex][index], defaultValue);
		}	
					
		public bool GetBoolAt(int index)
		{
			return GetBoolAt(index, false);
		}

		public bool GetBoolAt(int index, bool defaultValue)
		{
	        if (IsInvalidIndex(index))
	        {
	            return defaultValue;
	        }
			index--;
			return RealDbDataAccess.ToBooleanOrDefault(table.Rows[rowIndex][index], defaultValue);
		}

		public int GetIntAt(int index)
		{
			return GetIntAt(index, -1);
		}
		
		public int GetIntAt(int index, int defaultValue)
		{
	        if (IsInvalidIndex(index))
	        {
	            return defaultValue;
	        }
			index--;
			return RealDbDataAccess.ToInt32OrDefault(table.Rows[rowIndex][index], defaultValue);
		}
		
		public ItemList2<string> GetColumnNames()
		{
			return columnNames;
		}

		private string FindColumnName(string name)
		{
			if (columnNames == null || StringUtil.IsNullOrEmpty(name))
			{
				return null;
			}
			// An exact name wins. Otherwise the first column for which StringUtil.IL holds is
			// used, and a null result makes the caller return its default.
			if (columnNames.Contains(name))
			{
				return name;
			}
			for (int i = 0; i < columnNames.tG(); i++)
			{
				if (StringUtil.IL(columnNames.yG(i), name))
				{
					return columnNames.yG(i);
				}
			}
			return null;
		}
		
		private bool IsInvalidIndex(int index)
		{
			return index <= 0 || index > columnNames.tG();
		}
	}
}

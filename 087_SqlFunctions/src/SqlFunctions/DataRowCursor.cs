using System;
using System.Data;
#if !SQLLEGACY
using System.Data.CData.Connect;
#elif COMPACT_FRAMEWORK
using System.Data.CData.Compact;
#elif MONOTOUCH
using System.Data.CData.MonoTouch;
#elif (__ANDROID__ || __IOS__)
using System.Data.CData.Xamarin;
#elif DOTNETSTANDARD
using System.Data.CData.DotNetStandard;
#endif

namespace SqlFunctions {
	internal class DataRowCursor {
		private System.Data.DataTable table;

		private ItemList<string> columnNames;

		private int rowIndex = -1;

		public DataRowCursor(System.Data.Common.DbDataReader reader) {
			table = new System.Data.DataTable();
			try {
				table.Load(reader);
			} catch (ConstraintException) {
			}
			LoadColumnNames();
			reader.Close();
			reader.Dispose();
		}

		public DataRowCursor(System.Data.DataTable dataTable) {
			table = dataTable;
			LoadColumnNames();
		}

		private void LoadColumnNames() {
			columnNames = new ItemList<string>();
			foreach (System.Data.DataColumn column in table.Columns) {
				columnNames.Add(column.ColumnName);
			}
		}

		public bool ReadNext() {
			rowIndex++;
			return rowIndex < table.Rows.Count;
		}

		public void ResetCursor() {
		}

		public string GetString(string name) {
			return GetStringOrDefault(name, null);
		}

		public string GetStringOrDefault(string name, string defaultValue) {
			name = ResolveColumnName(name);
			if (StringUtil2.IsNullOrEmpty(name)) {
				return defaultValue;
			}
			return RealDbDataAccessBase.ToStringOrDefault(table.Rows[rowIndex][name], defaultValue);
		}

		public bool GetBool(string name) {
			return GetBoolOrDefault(name, false);
		}

		public bool GetBoolOrDefault(string name, bool defaultValue) {
			name = ResolveColumnName(name);
			if (StringUtil2.IsNullOrEmpty(name)) {
				return defaultValue;
			}
			return RealDbDataAccessBase.ToBoolOrDefault(table.Rows[rowIndex][name], defaultValue);
		}

		public int GetInt(string name) {
			return GetIntOrDefault(name, -1);
		}

		public int GetIntOrDefault(string name, int defaultValue) {
			name = ResolveColumnName(name);
			if (StringUtil2.IsNullOrEmpty(name)) {
				return defaultValue;
			}
			return RealDbDataAccessBase.ToInt32OrDefault(table.Rows[rowIndex][name], defaultValue);
		}

		public short GetShort(string name) {
			return GetShortOrDefault(name, (short) -1);
		}

		public short GetShortOrDefault(string name, short defaultValue) {
			name = ResolveColumnName(name);
			if (StringUtil2.IsNullOrEmpty(name)) {
				return defaultValue;
			}
			return RealDbDataAccessBase.ToInt16OrDefault(table.Rows[rowIndex][name], defaultValue);
		}

		public string GetStringAt(int position) {
			return GetStringAtOrDefault(position, null);
		}

		public string GetStringAtOrDefault(int position, string defaultValue) {
			if (IsOutOfRange(position)) {
				return defaultValue;
			}
			position--;
			return RealDbDataAccessBase.ToStringOrDefault(table.Rows[rowIndex][position], defaultValue);
		}

		public bool GetBoolAt(int position) {
			return GetBoolAtOrDefault(position, false);
		}

		public bool GetBoolAtOrDefault(int position, bool defaultValue) {
			if (IsOutOfRange(position)) {
				return defaultValue;
			}
			position--;
			return RealDbDataAccessBase.ToBoolOrDefault(table.Rows[rowIndex][position], defaultValue);
		}

		public int GetIntAt(int position) {
			return GetIntAtOrDefault(position, -1);
		}

		public int GetIntAtOrDefault(int position, int defaultValue) {
			if (IsOutOfRange(position)) {
				return defaultValue;
			}
			position--;
			return RealDbDataAccessBase.ToInt32OrDefault(table.Rows[rowIndex][position], defaultValue);
		}

		public ItemList<string> GetColumnNames() {
			return columnNames;
		}

		private string ResolveColumnName(string name) {
			if (columnNames == null || StringUtil2.IsNullOrEmpty(name)) {
				return null;
			}
			if (columnNames.Contains(name)) {
				return name;
			}
			for (int i = 0; i < columnNames.GetCount(); i++) {
				if (StringUtil2.EqualsIgnoreCase(columnNames.GetAt(i), name)) {
					return columnNames.GetAt(i);
				}
			}
			return null;
		}

		private bool IsOutOfRange(int position) {
			return (position <= 0 || position > columnNames.GetCount());
		}
	}
}

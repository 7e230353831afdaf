/*
 * Reads rows held in memory by a ColumnSet. Rows come by position from its item list, ordinals
 * come from its header index, and key column names come from GetNames. The position starts at -1,
 * so the first MoveNext lands on row 0. A null ColumnSet gives a source with no rows, no index and
 * no column names.
 */
using System;
using OAuthClient;
using MelmeTro;

namespace OAuthClient {
	internal sealed class MemoryRowSource : RowSource {
		private ItemList<MIRORELItem> items;
		private HeaderCollection index;
		private int position;
		private MIRORELItem current;
		private int count;
		private string[] columnNames;
		private String[] keyColumnNames;

		public MemoryRowSource(ColumnSet argMMMetaData) {
			position = -1;
			count = 0;
			if (argMMMetaData != null) {
				index = argMMMetaData.GetIndex();
				items = argMMMetaData.GetItems();
				count = items.yC();
				ItemList<String> pk = argMMMetaData.GetNames();
				if (pk != null && pk.yC() > 0)
					keyColumnNames = pk.S();
				EvdeFen.Sql.ColumnInfo[] arCols = argMMMetaData.GetColumns();
				int colLen = arCols.Length;
				columnNames = new string[colLen];
				for (int i = 0; i < colLen; i++) {
					columnNames[i] = arCols[i].GetColumnName();
				}
			}
		}
		/// <summary>
		/// Tries the exact name first, then its lower-case form. Either a missing index or no match
		/// gives -1.
		/// </summary>
		public override int GetOrdinal(String argColName) {
			if (index == null) {
				return -1;
			}
			if (index.ContainsKey(argColName)) {
				return (int)index.k(argColName);
			}
			argColName = argColName.ToLower();
			if (index.ContainsKey(argColName)) {
				return (int)index.k(argColName);
			}
			return -1;
		}

		public override bool MoveNext() {
			position++;
			if (position >= count) {
				return false;
			}
			current = items.bf(position);
			return true;
		}

		public override String[] GetColumnNames() {
			return columnNames;
		}

		public override String[] GetKeyColumnNames() {
			return keyColumnNames;
		}

		/// <summary>
		/// Returns the number of rows, not the number of columns.
		/// </summary>
		public override int GetFieldCount() {
			return count;
		}

		/// <summary>
		/// The BusContextBase.syncRoot value, compared by reference, counts as present, and null
		/// counts as absent. With no current row the result is true.
		/// </summary>
		public override bool HasValue(int argColIndex) {
			if (current != null) {
				String pm = current.GetAttr(argColIndex);
				if (BusContextBase.syncRoot == pm)
					return true;
				if (pm == null)
					return false;
				return true;
			}
			return true;
		}

		/// <summary>
		/// The syncRoot value is read back as null, and so is any value before the first MoveNext.
		/// </summary>
		public override String GetString(int argColIndex) {
			if (current != null) {
				String pm = current.GetAttr(argColIndex);
				if (BusContextBase.syncRoot == pm)
					return null;
				return pm;
			}
			return null;
		}

		/// <summary>
		/// With a header index the raw value is read from the wrapped record, and without one from
		/// the item. Only a BinaryValue is copied. The syncRoot value, any other type, or no
		/// current row gives -1.
		/// </summary>
		public override int ReadBytes(int argColIndex, byte[] argBuffer, int argBufferIndex, int argCount) {
			if (current != null) {
				Object pF;
				if (index != null) {
					pF = ((ItemWrapper)current).GetRecord().P().q(argColIndex);
				}
				else {
					pF = current.GetAttr(argColIndex);
				}
				if (BusContextBase.syncRoot == pF) {
					return -1;
				}
				if (pF is BinaryValue) {
					try {
						return ((BinaryValue)pF).j(argBuffer, argBufferIndex, argCount);
					}
					catch (System.IO.IOException e) {
						throw new MIRORELException("", StringUtil2.wZ(e), e);
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// After this, GetOrdinal returns -1.
		/// </summary>
		public override void Close() {
			index = null;
			items = null;
		}
	}
}

/*
 * Holds the column layout and the rows of one result table. Each added column gets the next
 * ordinal, stored under its exact and lower-cased name in ordinals and under the lower-cased name
 * in the HeaderCollection, while a ColumnInfoCollection keeps the metadata. Rows are MIRORELItem
 * objects appended, removed or cleared apart from the columns. GetOrdinal tries the exact name
 * first, then the lower-cased one.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal class ColumnSet
	{
		public ColumnSet(SqlTable table, ItemList<ColumnInfo> columnInfos)
		{
			this.table = table;
			this.ordinals = new VariableDictionary<string, int>();
			this.items = new ItemList<MIRORELItem>();
			if (columnInfos != null)
			{
				// Columns are added in list order, so ordinals follow that order, and clashing
				// names are dropped without error.
				using (ItemEnumerator<ColumnInfo> enumerator = columnInfos.a())
				{
					while (enumerator.MoveNext())
					{
						ColumnInfo info = enumerator.Current;
						this.AddColumnInfo(info);
					}
				}
			}
		}

		public int GetColumnCount()
		{
			int result;
			if (this.headers != null)
			{
				result = this.headers.c();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public bool AddColumnInfo(ColumnInfo info)
		{
			string columnName = info.GetColumnName();
			bool result;
			// A name that clashes with an existing one exactly or after lower-casing is rejected
			// with false. Example: after "Id", both "Id" and "ID" are refused because "id" is
			// already a key.
			if (this.ordinals.ContainsKey(columnName))
			{
				result = false;
			}
			else
			{
				string text = columnName.ToLower();
				if (this.ordinals.ContainsKey(text))
				{
					result = false;
				}
				else
				{
					// The first column gets 0; later ones get columns.D() read before the new info
					// is added.
					int num = (this.columns == null) ? 0 : this.columns.D();
					this.ordinals.S(columnName, num);
					this.ordinals.S(text, num);
					if (this.headers == null)
					{
						this.headers = new HeaderCollection();
					}
					if (this.columns == null)
					{
						this.columns = new ColumnInfoCollection();
					}
					this.headers.t(text, num);
					this.columns.u(info);
					this.columns.W();
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Same rules as AddColumnInfo, but the metadata is a ColumnInfo built from the column name
		/// alone.
		/// </summary>
		public bool AddSqlColumn(SqlColumn column)
		{
			string columnName = column.GetColumnName();
			bool result;
			if (this.ordinals.ContainsKey(columnName))
			{
				result = false;
			}
			else
			{
				string text = columnName.ToLower();
				if (this.ordinals.ContainsKey(text))
				{
					result = false;
				}
				else
				{
					int num = (this.columns == null) ? 0 : this.columns.D();
					this.ordinals.S(columnName, num);
					this.ordinals.S(text, num);
					if (this.headers == null)
					{
						this.headers = new HeaderCollection();
					}
					if (this.columns == null)
					{
						this.columns = new ColumnInfoCollection();
					}
					this.headers.t(text, num);
					this.columns.u(new ColumnInfo(columnName, columnName));
					this.columns.W();
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Same rules again, for a bare name.
		/// </summary>
		public bool AddName(string name)
		{
			bool result;
			if (this.ordinals.ContainsKey(name))
			{
				result = false;
			}
			else
			{
				string text = name.ToLower();
				if (this.ordinals.ContainsKey(text))
				{
					result = false;
				}
				else
				{
					int num = (this.columns == null) ? 0 : this.columns.D();
					this.ordinals.S(name, num);
					this.ordinals.S(text, num);
					if (this.headers == null)
					{
						this.headers = new HeaderCollection();
					}
					if (this.columns == null)
					{
						this.columns = new ColumnInfoCollection();
					}
					this.headers.t(text, num);
					this.columns.u(new ColumnInfo(name, name));
					this.columns.W();
					result = true;
				}
			}
			return result;
		}

		public int GetOrdinal(string name)
		{
			int result;
			// Example: with "Name" added, GetOrdinal("NAME") misses the exact key, then finds
			// "name"; an unknown name returns -1.
			if (this.ordinals.ContainsKey(name))
			{
				result = this.ordinals.N(name);
			}
			else
			{
				string key = name.ToLower();
				if (this.ordinals.ContainsKey(key))
				{
					result = this.ordinals.N(key);
				}
				else
				{
					result = -1;
				}
			}
			return result;
		}

		public HeaderCollection GetIndex()
		{
			return this.headers;
		}

		public void SetNames(ItemList<string> names)
		{
			this.names = names;
		}

		public ItemList<string> GetNames()
		{
			return this.names;
		}

		public SqlTable GetTable()
		{
			return this.table;
		}

		public ColumnInfo[] GetColumns()
		{
			ItemList<ColumnInfo> list = new ItemList<ColumnInfo>();
			ColumnInfo[] result;
			// With no registered columns, metadata is derived from the attribute names of the
			// first row, and with no rows the result is empty.
			if (this.columns != null)
			{
				result = this.columns.GetColumnArray();
			}
			else
			{
				if (this.items.yC() > 0)
				{
					foreach (string columnName in this.items.bf(0).ListAttrs())
					{
						ColumnInfo columnInfo = new ColumnInfo(columnName, columnName);
						list.Add(columnInfo);
					}
				}
				result = list.l(typeof(ColumnInfo));
			}
			return result;
		}

		public ItemList<MIRORELItem> GetItems()
		{
			// Returns a new list of the same rows, so adding to or removing from it leaves this
			// set unchanged.
			ItemList<MIRORELItem> list = new ItemList<MIRORELItem>();
			using (ItemEnumerator<MIRORELItem> enumerator = this.items.a())
			{
				while (enumerator.MoveNext())
				{
					MIRORELItem value = enumerator.Current;
					list.Add(value);
				}
			}
			return list;
		}

		public int GetItemCount()
		{
			int result;
			if (this.items != null)
			{
				result = this.items.yC();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public void AddItem(MIRORELItem item)
		{
			this.items.Add(item);
		}

		public void RemoveLast()
		{
			// Does nothing when there are no rows.
			if (this.items.yC() > 0)
			{
				this.items.RemoveAt(this.items.yC() - 1);
			}
		}

		public void AddDefaultItem(ItemList2 values)
		{
			// The row's attributes are laid out by the current headers, so columns need to be
			// registered before default rows are added.
			MIRORELItem value = new ItemWrapper(new Item("", new AttributeBag(false, this.headers, values, null)), true);
			this.AddItem(value);
		}

		public void ClearItems()
		{
			this.items.Clear();
		}

		private SqlTable table;

		private ColumnInfoCollection columns;

		private ItemList<string> names;

		private ItemList<MIRORELItem> items;

		private HeaderCollection headers;

		/// <summary>
		/// Maps both exact and lower-cased names to the same ordinal.
		/// </summary>
		private VariableDictionary<string, int> ordinals;
	}
}

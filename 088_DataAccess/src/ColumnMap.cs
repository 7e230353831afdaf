/*
 * Keeps an ordered set of columns for one SQL table together with a list of row objects. Each add
 * method appends a column and records its position under both the name as given and its lower-case
 * form, so IndexOf finds 'Id' by 'Id' or by 'id'. A name already present in either form is
 * rejected with false. The lower-case name and its position also go into nameIndex, which AddView
 * hands to each row view it builds.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal class ColumnMap
	{
		private SqlTable table;

		private ColumnInfoCollection columns;

		private ItemList2<string> aliases;

		private ItemList2<ConnectionProperties2> rows;

		/// <summary>
		/// Created by the first added column and null until then, so GetCount returns 0 for an
		/// empty map.
		/// </summary>
		private ColumnIndex nameIndex;

		/// <summary>
		/// Holds each column twice, under its given name and its lower-case name, and both keys map
		/// to the same zero-based position.
		/// </summary>
		private KeyValueMap<string, int> positions;

		public ColumnMap(SqlTable sqlTable, ItemList2<ColumnInfo> columnInfos)
        {
			table = sqlTable;
			positions = new KeyValueMap<string, int>();
			rows = new ItemList2<ConnectionProperties2>();
		    if (columnInfos != null)
		    {
		        using (ItemEnumerator<ColumnInfo> enumerator = columnInfos.i())
		        {
		            while (enumerator.MoveNext())
		            {
		                ColumnInfo current = enumerator.Current;
		                AddColumn(current);
		            }
		        }
		    }
        }

		public int GetCount()
		{
			if (nameIndex != null)
			{
				return nameIndex.b();
			}
			return 0;
		}

		public bool AddColumn(ColumnInfo column)
		{
			string columnName = column.GetColumnName();
			if (positions.ContainsKey(columnName))
			{
				return false;
			}
			// Checking the lower-case form as well rejects 'ID' after 'id' was added, because 'id'
			// is already a key.
			string lowerName = columnName.ToLower();
			if (positions.ContainsKey(lowerName))
			{
				return false;
			}
			// The new position is the current column count; for example, the third column added
			// gets 2.
			int position = ((columns == null) ? 0 : ((SearchableCollection<ColumnInfo>)columns).GetCount());
			positions.x(columnName, position);
			positions.x(lowerName, position);
			if (nameIndex == null)
			{
				nameIndex = new ColumnIndex();
			}
			if (columns == null)
			{
				columns = new ColumnInfoCollection();
			}
			nameIndex.Y(lowerName, position);
			columns.Append(column);
			columns.ResetIndex();
			return true;
		}

		/// <summary>
		/// Follows AddColumn's rules but stores a new description that uses the column name for
		/// both constructor arguments.
		/// </summary>
		public bool AddSqlColumn(SqlColumn column)
		{
			string columnName = column.GetColumnName();
			if (positions.ContainsKey(columnName))
			{
				return false;
			}
			string lowerName = columnName.ToLower();
			if (positions.ContainsKey(lowerName))
			{
				return false;
			}
			int position = ((columns == null) ? 0 : ((SearchableCollection<ColumnInfo>)columns).GetCount());
			positions.x(columnName, position);
			positions.x(lowerName, position);
			if (nameIndex == null)
			{
				nameIndex = new ColumnIndex();
			}
			if (columns == null)
			{
				columns = new ColumnInfoCollection();
			}
			nameIndex.Y(lowerName, position);
			columns.Append(new ColumnInfo(columnName, columnName));
			columns.ResetIndex();
			return true;
		}

		/// <summary>
		/// Follows AddColumn's rules for a bare name.
		/// </summary>
		public bool AddName(string name)
		{
			if (positions.ContainsKey(name))
			{
				return false;
			}
			string lowerName = name.ToLower();
			if (positions.ContainsKey(lowerName))
			{
				return false;
			}
			int position = ((columns == null) ? 0 : ((SearchableCollection<ColumnInfo>)columns).GetCount());
			positions.x(name, position);
			positions.x(lowerName, position);
			if (nameIndex == null)
			{
				nameIndex = new ColumnIndex();
			}
			if (columns == null)
			{
				columns = new ColumnInfoCollection();
			}
			nameIndex.Y(lowerName, position);
			columns.Append(new ColumnInfo(name, name));
			columns.ResetIndex();
			return true;
		}

		/// <summary>
		/// Tries the exact name first and then its lower-case form, so 'ID' finds a column added as
		/// 'id'. Returns -1 when neither key is known.
		/// </summary>
		public int IndexOf(string name)
		{
			if (positions.ContainsKey(name))
			{
				return positions.J(name);
			}
			string key = name.ToLower();
			if (positions.ContainsKey(key))
			{
				return positions.J(key);
			}
			return -1;
		}

		public ColumnIndex GetNameIndex()
		{
			return nameIndex;
		}

		public void SetAliases(ItemList2<string> aliasList)
		{
			aliases = aliasList;
		}

		public ItemList2<string> GetAliases()
		{
			return aliases;
		}

		public SqlTable GetTable()
		{
			return table;
		}

		public ColumnInfo[] GetColumns()
		{
			ItemList2<ColumnInfo> list = new ItemList2<ColumnInfo>();
			if (columns != null)
			{
				return columns.GetCount();
			}
			if (rows.tG() > 0)
			{
				foreach (string item in rows.yG(0).Ps())
				{
					ColumnInfo value = new ColumnInfo(item, item);
					list.Add(value);
				}
			}
			return (ColumnInfo[])list.T(typeof(ColumnInfo));
		}
		/// <summary>
		/// Returns a new list holding the same row objects, so callers can add or remove entries
		/// without changing this map's list.
		/// </summary>
		public ItemList2<ConnectionProperties2> GetRows()
		{
			ItemList2<ConnectionProperties2> list = new ItemList2<ConnectionProperties2>();
			using (ItemEnumerator<ConnectionProperties2> enumerator = rows.i())
			{
				while (enumerator.MoveNext())
				{
					ConnectionProperties2 current = enumerator.Current;
					list.Add(current);
				}
				return list;
			}
		}

		public void AddRow(ConnectionProperties2 row)
		{
			rows.Add(row);
		}

		/// <summary>
		/// nameIndex is null until the first column is added, and whatever it holds at this moment
		/// is what the view receives.
		/// </summary>
		public void AddView(ObjectList values)
		{
			ConnectionProperties2 row = new MirorelItemView(new DataItem("", new MirorelItem(false, nameIndex, values, null)), true);
			AddRow(row);
		}

		public void ClearRows()
		{
			rows.Clear();
		}
	}
}

/*
 * Registers column names for one table and assigns each a position, rejecting duplicates,
 * including names that differ only in case. It also keeps a list of source rows, which
 * ToColumnInfos falls back on. indexes answers lookups by exact or lowercased name, lookup holds
 * only the lowercased keys and is handed to AddFilter's row adapter, and columns holds the
 * ColumnInfo entries in position order.
 */
using EvdeFen.Sql;

namespace SqlFunctions;

class ColumnMap2
{
	private SqlTable table;

	private ColumnInfoCollection columns;

	private ItemList<string> tableNames;

	private ItemList<DataRow2> sourceTables;

	private SynchronizedHashtable lookup;

	/// <summary>
	/// Holds each name twice, as given and lowercased, with both mapped to the same position.
	/// </summary>
	private TypedHashtable<string, int> indexes;

	public ColumnMap2(SqlTable table, ItemList<ColumnInfo> columnInfos)
	{
		this.table = table;
		indexes = new TypedHashtable<string, int>();
		sourceTables = new ItemList<DataRow2>();
		if (columnInfos == null)
		{
			// A null list leaves the map empty; lookup and columns stay null until the first add.
			return;
		}
		using ItemEnumerator2<ColumnInfo> enumerator = columnInfos.i();
		while (enumerator.MoveNext())
		{
			ColumnInfo columnInfo = enumerator.Current;
			AddColumn(columnInfo);
		}
	}

	public int GetColumnCount()
	{
		if (lookup != null)
		{
			return lookup.GetCount();
		}
		return 0;
	}

	public bool AddColumn(ColumnInfo columnInfo)
	{
		string columnName = columnInfo.GetColumnName();
		// e.g. after "Id" is added, "ID" is refused: the exact key misses but "id" is found.
		if (indexes.ContainsKey(columnName))
		{
			return false;
		}
		string key = columnName.ToLower();
		if (indexes.ContainsKey(key))
		{
			return false;
		}
		// The new position is columns.a() read before adding, or 0 while columns is still null.
		int num = ((columns == null) ? 0 : columns.a());
		indexes.Put(columnName, num);
		indexes.Put(key, num);
		if (lookup == null)
		{
			lookup = new SynchronizedHashtable();
		}
		if (columns == null)
		{
			columns = new ColumnInfoCollection();
		}
		lookup.Put(key, num);
		columns.Q(columnInfo);
		columns.n();
		return true;
	}

	public bool AddSqlColumn(SqlColumn column)
	{
		string columnName = column.GetColumnName();
		if (indexes.ContainsKey(columnName))
		{
			return false;
		}
		string key = columnName.ToLower();
		if (indexes.ContainsKey(key))
		{
			return false;
		}
		int num = ((columns == null) ? 0 : columns.a());
		indexes.Put(columnName, num);
		indexes.Put(key, num);
		if (lookup == null)
		{
			lookup = new SynchronizedHashtable();
		}
		if (columns == null)
		{
			columns = new ColumnInfoCollection();
		}
		lookup.Put(key, num);
		// A column known only by name gets a ColumnInfo that uses the name for both arguments.
		columns.Q(new ColumnInfo(columnName, columnName));
		columns.n();
		return true;
	}

	public bool AddName(string name)
	{
		if (indexes.ContainsKey(name))
		{
			return false;
		}
		string key = name.ToLower();
		if (indexes.ContainsKey(key))
		{
			return false;
		}
		int num = ((columns == null) ? 0 : columns.a());
		indexes.Put(name, num);
		indexes.Put(key, num);
		if (lookup == null)
		{
			lookup = new SynchronizedHashtable();
		}
		if (columns == null)
		{
			columns = new ColumnInfoCollection();
		}
		lookup.Put(key, num);
		columns.Q(new ColumnInfo(name, name));
		columns.n();
		return true;
	}

	public int FindIndex(string name)
	{
		if (indexes.ContainsKey(name))
		{
			return indexes.Get(name);
		}
		// Tries the exact name first, then the lowercase one; -1 when neither is known.
		string key = name.ToLower();
		if (indexes.ContainsKey(key))
		{
			return indexes.Get(key);
		}
		return -1;
	}

	public SynchronizedHashtable GetLookup()
	{
		return lookup;
	}

	public void SetTableNames(ItemList<string> names)
	{
		tableNames = names;
	}

	public ItemList<string> GetTableNames()
	{
		return tableNames;
	}

	public SqlTable GetTable()
	{
		return table;
	}

	public ColumnInfo[] ToColumnInfos()
	{
		ItemList<ColumnInfo> result = new ItemList<ColumnInfo>();
		if (columns != null)
		{
			// Registered columns take precedence; otherwise names come from the first source row's
			// GetNames, and with neither the array is empty.
			return columns.ToArray();
		}
		if (sourceTables.CM() > 0)
		{
			foreach (string name in sourceTables.hx(0).GetNames())
			{
				ColumnInfo value = new ColumnInfo(name, name);
				result.Add(value);
			}
		}
		return result.f(typeof(ColumnInfo));
	}

	public ItemList<DataRow2> GetSourceTables()
	{
		// Returns a new list, so adding to or clearing it does not change this map's source rows.
		ItemList<DataRow2> result = new ItemList<DataRow2>();
		using (ItemEnumerator2<DataRow2> enumerator = sourceTables.i())
		{
			while (enumerator.MoveNext())
			{
				DataRow2 value = enumerator.Current;
				result.Add(value);
			}
		}
		return result;
	}

	public void AddSourceTable(DataRow2 row)
	{
		sourceTables.Add(row);
	}

	public void AddFilter(ObjectList values)
	{
		// lookup is passed as it stands, so a filter added before any column gets null.
		DataRow2 value = new MirorelItemAdapter(new AttributeItem("", new MirorelItem2(false, lookup, values, null)), true);
		AddSourceTable(value);
	}

	public void ClearSourceTables()
	{
		sourceTables.Clear();
	}
}

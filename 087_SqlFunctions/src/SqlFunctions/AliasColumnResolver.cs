/*
 * Maps SQL column references to ColumnInfo entries grouped by table alias, and builds select
 * statements from column metadata. ResolveColumn builds its alias lookup on first use from the
 * array given to the constructor, so later changes to that array do not reach it. LoadColumns
 * turns provider schema rows into ColumnInfo entries. BuildSelect and ParseColumns go the other
 * way: they turn metadata back into a select over one table, optionally with only key columns and
 * optionally with names resolved against an existing statement.
 */
using EvdeFen.Sql;

namespace SqlFunctions;

sealed class AliasColumnResolver : ColumnResolver
{
	/// <summary>
	/// Keyed by lowercased table alias, or by a fixed sentinel for columns with no alias; several
	/// keys may share one collection.
	/// </summary>
	private TypedHashtable<string, ColumnInfoCollection> lookup;

	private ColumnInfo[] columnInfos;

	/// <summary>
	/// When true, SqlGeneralColumn references are also matched by their alias; when false they are
	/// matched by column name.
	/// </summary>
	private bool includeUnmatched;

	public AliasColumnResolver(ColumnInfo[] columnInfos)
	{
		this.columnInfos = columnInfos;
		includeUnmatched = false;
	}

	public void SetIncludeUnmatched(bool value)
	{
		includeUnmatched = value;
	}

	public override ColumnInfo ResolveColumn(SqlTable defaultTable, SqlColumn column)
	{
		if (lookup == null)
		{
			lookup = BuildLookup(columnInfos);
		}
		string text = null;
		SqlTable table = column.GetTable();
		// The column's own table is used only if it exists and StringUtil2.ge does not hold for
		// its alias; otherwise defaultTable is tried.
		if (table == null || StringUtil2.ge(table.GetAlias()))
		{
			table = defaultTable;
		}
		if (table != null)
		{
			text = table.GetAlias();
			if (StringUtil2.ge(text))
			{
				text = table.GetName();
			}
		}
		if (StringUtil2.ge(text))
		{
			// BuildLookup uses the same sentinel for alias-less columns, so unqualified references
			// find them.
			text = "__no_table_ref_#evdefen";
		}
		// BuildLookup lowercases its keys too; e.g. a reference qualified by "O" finds columns
		// whose table alias is "o".
		text = text.ToLower();
		ColumnInfoCollection columns = null;
		if (lookup.ContainsKey(text))
		{
			columns = lookup.Get(text);
		}
		if (columns != null)
		{
			bool flag = includeUnmatched;
			// Columns other than SqlGeneralColumn are matched by alias whatever includeUnmatched
			// says.
			if (!flag && !(column is SqlGeneralColumn))
			{
				flag = true;
			}
			int num;
			string alias = column.GetAlias();
			// Matching falls back to the column name whenever StringUtil2.ge holds for the alias.
			num = ((!flag || StringUtil2.ge(alias)) ? columns.IndexOfColumn(column.GetColumnName(), null) : columns.IndexOfColumn(null, alias));
			if (num > -1)
			{
				return columns.Y(num);
			}
		}
		// Returns null when no collection exists for the table key or no column in it matches.
		return null;
	}

	public static ColumnInfo[] LoadColumns(IDataConnection connection, string tableName, ItemList<DataRow2> rows)
	{
		string text = null;
		// Takes the first non-null "TableName" found in the rows, scanning in order.
		for (int i = 0; i < rows.CM() && text == null; i++)
		{
			text = rows.hx(i).GetString("TableName");
		}
		if (StringUtil2.ge(text))
		{
			text = tableName;
		}
		SchemaConnection schemaConnection = new SchemaConnection(connection, null);
		ColumnInfo[] array = schemaConnection.BuildColumns(text, rows, false);
		ColumnInfo[] array2 = new ColumnInfo[array.Length];
		for (int j = 0; j < array.Length; j++)
		{
			ColumnInfo columnInfo = array[j];
			// Built column j is paired with row j by position; a row without "BaseColumnName"
			// keeps the built column name as the base name.
			string text2 = rows.hx(j).GetString("BaseColumnName");
			if (text2 == null)
			{
				text2 = columnInfo.GetColumnName();
			}
			array2[j] = MetaInfo.CreateFrom(j, columnInfo.GetTableName(), columnInfo.GetTableName(), text2, columnInfo.GetColumnName(), columnInfo);
		}
		return array2;
	}

	/// <summary>
	/// Builds a select over the given columns, or only the key columns, from the table alias, or
	/// its name when it has none; resolved aliases are used when a statement is given. Throws
	/// when infos is null or empty.
	/// </summary>
	public static SqlQueryStatement BuildSelect(ColumnInfo[] infos, SqlTable table, bool keysOnly, SqlStatement statement)
	{
		if (infos != null && infos.Length != 0)
		{
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			for (int i = 0; i < infos.Length; i++)
			{
				ColumnInfo columnInfo = infos[i];
				// With keysOnly, columns whose GetIsKey is false are left out, so the select may
				// be built with no columns at all.
				if (keysOnly && !columnInfo.GetIsKey())
				{
					continue;
				}
				SqlTable sqlTable = null;
				SqlColumn sqlColumn = null;
				string columnAlias = columnInfo.GetColumnAlias();
				// Without a statement, sqlTable stays null and each column is emitted by its own
				// name, unqualified.
				if (statement != null)
				{
					if (!StringUtil2.ge(columnInfo.GetTableName()))
					{
						SqlTable resolvedTable = statement.GetResolvedTable(columnInfo.GetTableName());
						if (resolvedTable != null)
						{
							sqlTable = new SqlTable(resolvedTable.GetAlias());
						}
					}
					if (!StringUtil2.ge(columnAlias))
					{
						sqlColumn = statement.GetResolvedColumn(columnInfo.GetTableName(), columnAlias);
					}
				}
				// A resolved column contributes its underlying name with columnAlias kept as the
				// alias; otherwise the metadata column name is used as is.
				SqlGeneralColumn value = ((sqlColumn != null) ? new SqlGeneralColumn(sqlTable, sqlColumn.GetColumnName(), columnAlias) : new SqlGeneralColumn(sqlTable, columnInfo.GetColumnName()));
				sqlCollection.Add(value);
			}
			string alias = table.GetAlias();
			if (StringUtil2.ge(alias))
			{
				alias = table.GetName();
			}
			return new SqlSelectStatement(sqlCollection, null, null, null, null, false, new SqlTable(alias), null, false, null, null, false, null);
		}
		throw ErrorFactory2.d("MetadataSchemaMgr", "Unable to get schema.");
	}

	public static SqlParser ParseSelect(ColumnInfoCollection columns, string tableName, bool keysOnly)
	{
		// Passing no statement means no table or column names are resolved.
		return ParseColumns(columns, tableName, keysOnly, null);
	}

	public static SqlParser ParseColumns(ColumnInfoCollection columns, string tableName, bool keysOnly, SqlStatement statement)
	{
		// Throws the same schema error as BuildSelect when columns.r() holds.
		if (!columns.r())
		{
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			for (int i = 0; i < columns.a(); i++)
			{
				if (keysOnly && !columns.IsKeyAt(i))
				{
					continue;
				}
				SqlTable sqlTable = null;
				SqlColumn sqlColumn = null;
				string alias = columns.GetColumnAlias2(i);
				if (statement != null)
				{
					if (!StringUtil2.ge(columns.GetTableName2(i)))
					{
						SqlTable resolvedTable = statement.GetResolvedTable(columns.GetTableName2(i));
						if (resolvedTable != null)
						{
							sqlTable = new SqlTable(resolvedTable.GetAlias());
						}
					}
					if (!StringUtil2.ge(alias))
					{
						sqlColumn = statement.GetResolvedColumn(columns.GetTableName2(i), alias);
					}
				}
				// Same choice as in BuildSelect: a resolved column gives its name under the
				// metadata alias.
				SqlGeneralColumn value = ((sqlColumn != null) ? new SqlGeneralColumn(sqlTable, sqlColumn.GetColumnName(), alias) : new SqlGeneralColumn(sqlTable, columns.GetColumnName2(i)));
				sqlCollection.Add(value);
			}
			// Unlike BuildSelect, tableName is used directly, with no alias fallback.
			return new SqlParser(new SqlSelectStatement(sqlCollection, null, null, null, null, false, new SqlTable(tableName), null, false, null, null, false, null));
		}
		throw ErrorFactory2.d("MetadataSchemaMgr", "Unable to get schema.");
	}

	private static TypedHashtable<string, ColumnInfoCollection> BuildLookup(ColumnInfo[] infos)
	{
		TypedHashtable<string, ColumnInfoCollection> result = new TypedHashtable<string, ColumnInfoCollection>();
		if (infos == null)
		{
			// A null array yields an empty lookup, so every ResolveColumn call then returns null.
			return result;
		}
		for (int i = 0; i < infos.Length; i++)
		{
			ColumnInfo columnInfo = infos[i];
			string tableAlias = columnInfo.GetTableAlias();
			string key = (StringUtil2.ge(tableAlias) ? "__no_table_ref_#evdefen" : tableAlias.ToLower());
			ColumnInfoCollection columns;
			if (result.ContainsKey(key))
			{
				columns = result.Get(key);
			}
			else
			{
				columns = new ColumnInfoCollection();
				result.Put(key, columns);
				// Only the first column of each alias group is checked for an "InternalTableName",
				// which becomes a second, lowercased key for the same collection.
				string internalName = columnInfo.GetExtraInfo("InternalTableName");
				if (!StringUtil2.ge(internalName))
				{
					string text = internalName.ToLower();
					result.Put(text, columns);
				}
			}
			columns.Q(columnInfo);
		}
		return result;
	}
}

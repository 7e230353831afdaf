/*
 * Maps a parsed SQL column reference to one entry of a fixed array of column descriptions, and
 * builds SELECT statements or parsers from column descriptions. On its first call, Resolve groups
 * the descriptions by lower-cased table alias. It then turns the column's own table, or the
 * default table, into the same kind of key and searches that group by column alias or by column
 * name. SetUseAliases, called before resolving, decides whether general columns are matched by
 * alias. The static builders share one pattern: each selected description becomes a general
 * column, qualified by the statement's resolved table alias and renamed to the resolved column
 * when a statement is given.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class AliasColumnResolver : ColumnResolver
	{
		/// <summary>
		/// Built on the first Resolve call and kept afterwards. Keys are lower-cased table aliases,
		/// the placeholder key for descriptions without an alias, and lower-cased internal table
		/// names that point at the same collection as their alias.
		/// </summary>
		private KeyValueMap<string, ColumnInfoCollection> tableIndex;

		private ColumnInfo[] columnInfos;

		/// <summary>
		/// False by default. When true, general columns that carry an alias are matched by that
		/// alias instead of by name.
		/// </summary>
		private bool useAliases;

		public AliasColumnResolver(ColumnInfo[] infos)
		{
			columnInfos = infos;
			useAliases = false;
		}

		public void SetUseAliases(bool value)
		{
			useAliases = value;
		}

		public override ColumnInfo Resolve(SqlTable defaultTable, SqlColumn column)
		{
			if (tableIndex == null)
			{
				tableIndex = BuildTableIndex(columnInfos);
			}
			string tableKey = null;
			SqlTable table = column.GetTable();
			// A column without a table alias or name falls back to the default table.
			if (table == null || (StringUtil.IsNullOrEmpty(table.GetAlias()) && StringUtil.IsNullOrEmpty(table.GetName())))
			{
				table = defaultTable;
			}
			if (table != null)
			{
				// The alias wins over the name, matching how BuildTableIndex keys its groups;
				// table 'Orders' aliased 'o' gives key 'o'.
				tableKey = table.GetAlias();
				if (StringUtil.IsNullOrEmpty(tableKey))
				{
					tableKey = table.GetName();
				}
			}
			if (StringUtil.IsNullOrEmpty(tableKey))
			{
				// Uses the same placeholder key that BuildTableIndex gives descriptions without a
				// table alias, so an unqualified column with no default table searches that group.
				tableKey = "__no_table_ref_#evdefen";
			}
			// Index keys are lower-cased, so 'ORDERS' and 'orders' reach the same group.
			tableKey = tableKey.ToLower();
			ColumnInfoCollection tableColumns = null;
			if (tableIndex.ContainsKey(tableKey))
			{
				tableColumns = tableIndex.J(tableKey);
			}
			if (tableColumns != null)
			{
				int index = 0;
				bool byAlias = useAliases;
				// Only general columns follow useAliases when it is off. Any other column type is
				// searched by alias whenever it carries one.
				if (!byAlias && !(column is SqlGeneralColumn))
				{
					byAlias = true;
				}
				if (byAlias && !StringUtil.IsNullOrEmpty(column.GetAlias()))
				{
					index = tableColumns.b(null, column.GetAlias());
				}
				else
				{
					index = tableColumns.b(column.GetColumnName(), null);
				}
				// A negative index means no match, which returns null just as an unknown table
				// does.
				if (index > -1)
				{
					return ((SearchableCollection<ColumnInfo>)tableColumns).GetItem(index);
				}
			}
			return null;
		}

        public static ColumnInfo[] FetchColumns(IDataConnection connection, string defaultTableName, ItemList2<ConnectionProperties2> rows)
		{
			string tableName = null;
			for (int i = 0; i < rows.tG(); i++)
			{
				// The loop stops on the pass after tableName first becomes non-null, so the
				// earliest non-null value is kept. A null or empty result falls back to
				// defaultTableName.
				if (tableName != null)
				{
					break;
				}
				tableName = rows.yG(i).dL("TableName");
			}
			if (StringUtil.IsNullOrEmpty(tableName))
			{
				tableName = defaultTableName;
			}
			SchemaFileConnection schemaConnection = new SchemaFileConnection(connection, null);
			ColumnInfo[] schemaInfo = schemaConnection.BuildColumnInfos(tableName, rows, false);
			ColumnInfo[] array = new ColumnInfo[schemaInfo.Length];
			for (int j = 0; j < schemaInfo.Length; j++)
			{
				ColumnInfo columnInfo = schemaInfo[j];
				string baseColumnName = rows.yG(j).dL("BaseColumnName");
				// When no base column name is available, the schema column name takes its place.
				// Each result keeps its position j as its first argument.
				if (baseColumnName == null)
				{
					baseColumnName = columnInfo.GetColumnName();
				}
				array[j] = MetaInfo.CreateFrom(j, columnInfo.GetTableName(), columnInfo.GetTableName(), baseColumnName, columnInfo.GetColumnName(), columnInfo);
			}
			return array;
		}

		/// <summary>
		/// Builds SELECT of all columns, or only key columns when keysOnly, from the given table's
		/// alias, else its name. Empty or null input throws.
		/// </summary>
		public static SqlQueryStatement BuildSelect(ColumnInfo[] infos, SqlTable table, bool keysOnly, SqlStatement statement)
		{
			if (infos != null && infos.Length != 0)
			{
				SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
				for (int i = 0; i < infos.Length; i++)
				{
					ColumnInfo columnInfo = infos[i];
					if (!keysOnly || (keysOnly && columnInfo.GetIsKey()))
					{
						SqlTable sqlTable = null;
						SqlColumn sqlColumn = null;
						string columnAlias = columnInfo.GetColumnAlias();
						SqlGeneralColumn value;
						if (statement != null)
						{
							if (!StringUtil.IsNullOrEmpty(columnInfo.GetTableName()))
							{
								SqlTable resolvedTable = statement.GetResolvedTable(columnInfo.GetTableName());
								if (resolvedTable != null)
								{
									// Only the resolved table's alias is kept. When the statement
									// has no such table, the column stays unqualified.
									sqlTable = new SqlTable(resolvedTable.GetAlias());
								}
							}
							if (!StringUtil.IsNullOrEmpty(columnAlias))
							{
								sqlColumn = statement.GetResolvedColumn(columnInfo.GetTableName(), columnAlias);
							}
						}
						// A column found in the statement under columnAlias contributes its real
						// name and keeps the alias. Otherwise the description's own column name is
						// used, without an alias.
						if (sqlColumn != null)
						{
							value = new SqlGeneralColumn(sqlTable, sqlColumn.GetColumnName(), columnAlias);
						}
						else
						{
							value = new SqlGeneralColumn(sqlTable, columnInfo.GetColumnName());
						}
						sqlCollection.Add(value);
					}
				}
				// The FROM table is named by the given table's alias, or by its name when the
				// alias is empty.
				string alias = table.GetAlias();
				if (StringUtil.IsNullOrEmpty(alias))
				{
					alias = table.GetName();
				}
				return new SqlSelectStatement(sqlCollection, null, null, null, null, false, new SqlTable(alias), null, false, null, null, false, null);
			}
			throw ErrorFactory.Y("MetadataSchemaMgr", "Unable to get schema.");
		}

		/// <summary>
		/// Same as BuildParser with no statement, so no column is qualified and no alias is
		/// resolved.
		/// </summary>
		public static SqlParser CreateParser(ColumnInfoCollection columns, string tableName, bool keysOnly)
		{
			return BuildParser(columns, tableName, keysOnly, null);
		}

		/// <summary>
		/// Follows BuildSelect's column rules for a ColumnInfoCollection, but uses tableName
		/// unchanged as the FROM table and wraps the SELECT in a parser. An empty collection
		/// throws.
		/// </summary>
		public static SqlParser BuildParser(ColumnInfoCollection columns, string tableName, bool keysOnly, SqlStatement statement)
		{
			if (!columns.IsEmpty())
			{
				SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
				for (int i = 0; i < ((SearchableCollection<ColumnInfo>)columns).GetCount(); i++)
				{
					if (!keysOnly || (keysOnly && columns.z(i)))
					{
						SqlTable sqlTable = null;
						SqlColumn sqlColumn = null;
						string columnAlias = columns.g(i);
						SqlGeneralColumn value;
						if (statement != null)
						{
							if (!StringUtil.IsNullOrEmpty(columns.GetItem(i)))
							{
								SqlTable resolvedTable = statement.GetResolvedTable(columns.GetItem(i));
								if (resolvedTable != null)
								{
									sqlTable = new SqlTable(resolvedTable.GetAlias());
								}
							}
							if (!StringUtil.IsNullOrEmpty(columnAlias))
							{
								sqlColumn = statement.GetResolvedColumn(columns.GetItem(i), columnAlias);
							}
						}
						if (sqlColumn != null)
						{
							value = new SqlGeneralColumn(sqlTable, sqlColumn.GetColumnName(), columnAlias);
						}
						else
						{
							value = new SqlGeneralColumn(sqlTable, columns.E(i));
						}
						sqlCollection.Add(value);
					}
				}
				return new SqlParser(new SqlSelectStatement(sqlCollection, null, null, null, null, false, new SqlTable(tableName), null, false, null, null, false, null));
			}
			throw ErrorFactory.Y("MetadataSchemaMgr", "Unable to get schema.");
		}

		/// <summary>
		/// A null array gives an empty index, and Resolve then returns null for every column.
		/// Descriptions are grouped in array order, so each group keeps their original order.
		/// </summary>
		private static KeyValueMap<string, ColumnInfoCollection> BuildTableIndex(ColumnInfo[] infos)
		{
			KeyValueMap<string, ColumnInfoCollection> index = new KeyValueMap<string, ColumnInfoCollection>();
			if (infos == null)
			{
				return index;
			}
			for (int i = 0; i < infos.Length; i++)
			{
				ColumnInfo columnInfo = infos[i];
				string tableAlias = columnInfo.GetTableAlias();
				string key = (StringUtil.IsNullOrEmpty(tableAlias) ? "__no_table_ref_#evdefen" : tableAlias.ToLower());
				ColumnInfoCollection tableColumns;
				if (index.ContainsKey(key))
				{
					tableColumns = index.J(key);
				}
				else
				{
					tableColumns = new ColumnInfoCollection();
					index.x(key, tableColumns);
					// Only the first description of a new group is checked for an internal table
					// name. For example, alias 'o' with internal name 'ORD_T' makes the group
					// reachable under both 'o' and 'ord_t'.
					string internalTableName = columnInfo.GetExtraInfo("InternalTableName");
					if (!StringUtil.IsNullOrEmpty(internalTableName))
					{
						string internalKey = internalTableName.ToLower();
						index.x(internalKey, tableColumns);
					}
				}
				tableColumns.Append(columnInfo);
			}
			return index;
		}
	}
}

/*
 * Resolves parsed SQL columns to column metadata and builds SELECT statements from that metadata.
 * MapColumn groups the ColumnInfo array by lower-cased table alias, plus any InternalTableName
 * extra info, then works out the column's table key and looks the column up by alias or by name
 * within that group. BuildColumnInfos turns result items into metadata wrapped by
 * MetaInfo.CreateFrom. BuildSelectStatement and BuildParser go the other way, emitting a SELECT
 * over the stored columns, optionally limited to key columns and qualified against a resolved
 * statement.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal sealed class AliasColumnMapper : ColumnMapper2
	{
		public AliasColumnMapper(ColumnInfo[] columnInfos)
		{
			this.columnInfos = columnInfos;
			this.matchByAlias = false;
		}

		public void SetUseBaseNames(bool value)
		{
			this.matchByAlias = value;
		}

		public override ColumnInfo MapColumn(SqlTable table, SqlColumn column)
		{
			// The lookup is built from columnInfos on the first call and kept, so every later call
			// shares that grouping.
			if (this.lookup == null)
			{
				this.lookup = AliasColumnMapper.BuildLookup(this.columnInfos);
			}
			string text = null;
			// The column's own table is used unless it is null or Tk reports its alias, in which
			// case the caller's table stands in; the key is that table's alias, or its name when
			// Tk reports the alias.
			SqlTable sqlTable = column.GetTable();
			if (sqlTable == null || StringUtil2.Tk(sqlTable.GetAlias()))
			{
				sqlTable = table;
			}
			if (sqlTable != null)
			{
				text = sqlTable.GetAlias();
				if (StringUtil2.Tk(text))
				{
					text = sqlTable.GetName();
				}
			}
			if (StringUtil2.Tk(text))
			{
				// Without any table reference this is the same sentinel key BuildLookup gives
				// columns whose table alias Tk reports, so unqualified columns meet in one group.
				// Example: column "o.Id" whose table alias is "O" gives key "o".
				text = "__no_table_ref_#evdefen";
			}
			string key = text.ToLower();
			ColumnInfoCollection collection = null;
			if (this.lookup.ContainsKey(key))
			{
				collection = this.lookup.N(key);
			}
			if (collection != null)
			{
				// General columns are matched by alias only after SetUseBaseNames(true); any other
				// column kind is matched by alias whenever it has one, and otherwise the match
				// falls back to the column name.
				bool flag = this.matchByAlias;
				if (!flag && !(column is SqlGeneralColumn))
				{
					flag = true;
				}
				int num;
				string alias = column.GetAlias();
				if (flag && !StringUtil2.Tk(alias))
				{
					num = collection.IndexOfColumn(null, alias);
				}
				else
				{
					num = collection.IndexOfColumn(column.GetColumnName(), null);
				}
				// A miss inside the group, or no group for the key, returns null.
				if (num > -1)
				{
					return collection.S(num);
				}
			}
			return null;
		}

		public static ColumnInfo[] BuildColumnInfos(IDataConnection connection, string defaultTable, ItemList<MIRORELItem> items)
		{
			string text = null;
			// The loop stops at the first item whose TableName attribute is non-null; Tk on that
			// value decides whether defaultTable is used instead.
			for (int i = 0; i < items.yC(); i++)
			{
				if (text != null)
				{
					break;
				}
				text = items.bf(i).GetAttr("TableName");
			}
			if (StringUtil2.Tk(text))
			{
				text = defaultTable;
			}
			RsdConnection rsdConnection = new RsdConnection(connection, null);
			ColumnInfo[] columnInfo = rsdConnection.BuildColumnInfos(text, items, false);
			ColumnInfo[] array = new ColumnInfo[columnInfo.Length];
			// Item j supplies the BaseColumnName for info j, so items must hold at least as many
			// entries as RsdConnection returned; a missing attribute falls back to the column
			// name, and the table name fills both table arguments of CreateFrom.
			for (int j = 0; j < columnInfo.Length; j++)
			{
				ColumnInfo columnInfo2 = columnInfo[j];
				string text2 = items.bf(j).GetAttr("BaseColumnName");
				if (text2 == null)
				{
					text2 = columnInfo2.GetColumnName();
				}
				array[j] = MetaInfo.CreateFrom(j, columnInfo2.GetTableName(), columnInfo2.GetTableName(), text2, columnInfo2.GetColumnName(), columnInfo2);
			}
			return array;
		}

		public static SqlQueryStatement BuildSelectStatement(ColumnInfo[] columnInfos, SqlTable table, bool keysOnly, SqlStatement statement)
		{
			SqlQueryStatement result;
			if (columnInfos != null && columnInfos.Length != 0)
			{
				SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
				for (int i = 0; i < columnInfos.Length; i++)
				{
					ColumnInfo columnInfo = columnInfos[i];
					// With keysOnly only key columns are emitted; otherwise every column is.
					if (!keysOnly || (keysOnly && columnInfo.GetIsKey()))
					{
						SqlTable sqlTable = null;
						SqlColumn sqlColumn = null;
						string columnAlias = columnInfo.GetColumnAlias();
						// Given a statement, the table qualifier becomes the alias of the table
						// resolved for this column's table name, and a resolvable column alias
						// makes the output column use the resolved column name with that alias;
						// otherwise the plain column name is used.
						if (statement != null)
						{
							if (!StringUtil2.Tk(columnInfo.GetTableName()))
							{
								SqlTable resolvedTable = statement.GetResolvedTable(columnInfo.GetTableName());
								if (resolvedTable != null)
								{
									sqlTable = SqlTable.CreateBuilder(resolvedTable.GetAlias()).Build();
								}
							}
							if (!StringUtil2.Tk(columnAlias))
							{
								sqlColumn = statement.GetResolvedColumn(columnInfo.GetTableName(), columnAlias);
							}
						}
						SqlGeneralColumn sqlGeneralColumn;
						if (sqlColumn != null)
						{
							sqlGeneralColumn = new SqlGeneralColumn(sqlTable, sqlColumn.GetColumnName(), columnAlias);
						}
						else
						{
							sqlGeneralColumn = new SqlGeneralColumn(sqlTable, columnInfo.GetColumnName());
						}
						sqlCollection.Add(sqlGeneralColumn);
					}
				}
				// The FROM table is named by the alias of table, or by its name when Tk reports
				// the alias.
				string alias = table.GetAlias();
				if (StringUtil2.Tk(alias))
				{
					alias = table.GetName();
				}
				result = new SqlSelectStatement(sqlCollection, null, null, null, null, false, SqlTable.CreateBuilder(alias).Build(), null, false, null, null, false, null);
			}
			else
			{
				// Null or empty metadata cannot give a column list, so this throws instead of
				// building an empty SELECT.
				throw ErrorFactory.Y("MetadataSchemaMgr", "Unable to get schema.");
			}
			return result;
		}

		public static SqlParser ParseSelect(ColumnInfoCollection columns, string tableName, bool keysOnly)
		{
			// With no statement, no column is qualified or aliased.
			return AliasColumnMapper.BuildParser(columns, tableName, keysOnly, null);
		}

		public static SqlParser BuildParser(ColumnInfoCollection columns, string tableName, bool keysOnly, SqlStatement statement)
		{
			SqlParser result;
			// j() reporting true leads to the same schema error as in BuildSelectStatement.
			if (!columns.j())
			{
				SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
				for (int i = 0; i < columns.D(); i++)
				{
					if (!keysOnly || (keysOnly && columns.IsKeyAt(i)))
					{
						SqlTable sqlTable = null;
						SqlColumn sqlColumn = null;
						string text = columns.GetColumnAliasAt(i);
						if (statement != null)
						{
							if (!StringUtil2.Tk(columns.GetTableNameAt(i)))
							{
								SqlTable resolvedTable = statement.GetResolvedTable(columns.GetTableNameAt(i));
								if (resolvedTable != null)
								{
									sqlTable = SqlTable.CreateBuilder(resolvedTable.GetAlias()).Build();
								}
							}
							if (!StringUtil2.Tk(text))
							{
								sqlColumn = statement.GetResolvedColumn(columns.GetTableNameAt(i), text);
							}
						}
						SqlGeneralColumn sqlGeneralColumn;
						if (sqlColumn != null)
						{
							sqlGeneralColumn = new SqlGeneralColumn(sqlTable, sqlColumn.GetColumnName(), text);
						}
						else
						{
							sqlGeneralColumn = new SqlGeneralColumn(sqlTable, columns.GetColumnNameAt(i));
						}
						sqlCollection.Add(sqlGeneralColumn);
					}
				}
				// Unlike BuildSelectStatement, the FROM table is tableName exactly as given.
				result = new SqlParser(new SqlSelectStatement(sqlCollection, null, null, null, null, false, SqlTable.CreateBuilder(tableName).Build(), null, false, null, null, false, null));
			}
			else
			{
				throw ErrorFactory.Y("MetadataSchemaMgr", "Unable to get schema.");
			}
			return result;
		}

		private static VariableDictionary<string, ColumnInfoCollection> BuildLookup(ColumnInfo[] columnInfos)
		{
			VariableDictionary<string, ColumnInfoCollection> lookup = new VariableDictionary<string, ColumnInfoCollection>();
			VariableDictionary<string, ColumnInfoCollection> result;
			if (columnInfos == null)
			{
				result = lookup;
			}
			else
			{
				for (int i = 0; i < columnInfos.Length; i++)
				{
					ColumnInfo columnInfo = columnInfos[i];
					string tableAlias = columnInfo.GetTableAlias();
					// Every column whose table alias Tk reports shares the sentinel key; the rest
					// are keyed by lower-cased alias so MapColumn's lower-cased keys match
					// regardless of case.
					string key = StringUtil2.Tk(tableAlias) ? "__no_table_ref_#evdefen" : tableAlias.ToLower();
					ColumnInfoCollection collection;
					if (lookup.ContainsKey(key))
					{
						collection = lookup.N(key);
					}
					else
					{
						collection = new ColumnInfoCollection();
						lookup.S(key, collection);
						// Only the first column seen for a key contributes an InternalTableName,
						// which points at the same collection, so its columns are found under
						// either the alias or the internal table name.
						string extraInfo = columnInfo.GetExtraInfo("InternalTableName");
						if (!StringUtil2.Tk(extraInfo))
						{
							string key2 = extraInfo.ToLower();
							lookup.S(key2, collection);
						}
					}
					collection.u(columnInfo);
				}
				result = lookup;
			}
			return result;
		}

		private ColumnInfo[] columnInfos;

		/// <summary>
		/// Set only by SetUseBaseNames and read by MapColumn for general columns.
		/// </summary>
		private bool matchByAlias;

		private VariableDictionary<string, ColumnInfoCollection> lookup;
	}
}

/*
 * Holds a table's column metadata on top of SearchableCollection, with access by position, by
 * column name (GetKey uses the column name) and by table and column alias. Some base members take
 * other meanings here: GetItem(int) returns the column's table name and GetCount returns the
 * columns as an array. FilterColumns and Matches drop hidden and pseudo columns.
 * ThrowIndexOutOfRange and ThrowKeyNotFound build ProviderException messages that name the table
 * of the first column.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal partial class ColumnInfoCollection : SearchableCollection<ColumnInfo>
	{
		public ColumnInfoCollection(ColumnInfo[] columns)
			: base(columns)
		{
		}

		public ColumnInfoCollection()
			: base(new ColumnInfo[0])
		{
		}

		public ColumnInfo GetColumn(int index)
		{
			return base.GetItem(index);
		}

		public ColumnInfo GetColumnByName(string name)
		{
			return GetByKey(name);
		}

		/// <summary>
		/// Hides the base GetItem, so callers going through this type get the table name instead of
		/// the ColumnInfo.
		/// </summary>
		public new string GetItem(int index)
		{
			return base.GetItem(index).GetTableName();
		}

		public string GetColumnName(int index)
		{
			return base.GetItem(index).GetColumnName();
		}

		public string GetColumnName(string name)
		{
			return GetByKey(name).GetColumnName();
		}

		public string GetColumnAlias(int index)
		{
			return base.GetItem(index).GetColumnAlias();
		}

		public int GetDataType(int index)
		{
			return base.GetItem(index).GetDataType();
		}

		public int GetDataType(string name)
		{
			return GetByKey(name).GetDataType();
		}

		public bool IsNullable(string name)
		{
			return GetByKey(name).GetIsNullable();
		}

		public bool IsReadonly(string name)
		{
			return GetByKey(name).GetIsReadonly();
		}

		public bool IsKey(int index)
		{
			return base.GetItem(index).GetIsKey();
		}

		public bool IsKey(string name)
		{
			return GetByKey(name).GetIsKey();
		}

		public bool ContainsColumn(string tableAlias, string columnAlias)
		{
			return FindColumn(tableAlias, columnAlias) != null;
		}

		/// <summary>
		/// Field names are matched ignoring case; any unknown field falls back to the table name.
		/// </summary>
		protected internal override string GetFieldValue(ColumnInfo column, string field)
		{
			if (StringUtil.EqualsIgnoreCase("CatalogName", field))
			{
				return column.GetCatalogName();
			}
			if (StringUtil.EqualsIgnoreCase("SchemaName", field))
			{
				return column.GetSchemaName();
			}
			if (StringUtil.EqualsIgnoreCase("TableName", field))
			{
				return column.GetTableName();
			}
			if (StringUtil.EqualsIgnoreCase("ColumnName", field))
			{
				return column.GetColumnName();
			}
			return column.GetTableName();
		}

		public ColumnInfo FindColumn(string tableAlias, string columnAlias)
		{
			int index = IndexOfColumn(tableAlias, columnAlias);
			try
			{
				// A ProviderException from the lookup becomes null, the same result as no match.
				if (index > -1)
				{
					return base.GetItem(index);
				}
				return null;
			}
			catch (ProviderException)
			{
				return null;
			}
		}

		public int IndexOfColumn(string tableAlias, string columnAlias)
		{
			// Forwards to the three-argument overload, placing null in front of the given
			// arguments.
			return IndexOfColumn(null, tableAlias, columnAlias);
		}

		public int IndexOfColumn(string tableName, string tableAlias, string columnAlias)
		{
			return IndexOfColumn(null, tableName, tableAlias, columnAlias);
		}

		public int IndexOfColumn(string tableName, string tableAlias, string columnName, string columnAlias)
		{
			try
			{
				// A table alias is used only when it is set and differs from the table name;
				// otherwise a non-null tableName is compared with each column's table name.
				bool flag = !StringUtil.IsNullOrEmpty(tableAlias) && !StringSlicer.EqualsIgnoreCase(tableAlias, tableName);
				// The column alias works the same way: it is used only when set and different from
				// columnName, and otherwise columnName must be non-null and equal the column's
				// name, ignoring case. For example, ("orders", "o", "id", "id") matches on table
				// alias o and column name id.
				bool flag2 = !StringUtil.IsNullOrEmpty(columnAlias) && !StringSlicer.EqualsIgnoreCase(columnAlias, columnName);
				for (int i = 0; i < base.GetCount(); i++)
				{
					ColumnInfo columnInfo = base.GetItem(i);
					if (flag)
					{
						if (!StringSlicer.EqualsIgnoreCase(tableAlias, columnInfo.GetTableAlias()))
						{
							continue;
						}
					}
					else if (tableName != null && !StringSlicer.EqualsIgnoreCase(tableName, columnInfo.GetTableName()))
					{
						continue;
					}
					if (flag2)
					{
						if (!StringSlicer.EqualsIgnoreCase(columnAlias, columnInfo.GetColumnAlias()))
						{
							continue;
						}
					}
					else if (columnName == null || !StringSlicer.EqualsIgnoreCase(columnName, columnInfo.GetColumnName()))
					{
						continue;
					}
					return i;
				}
			}
			catch (Exception)
			{
			}
			// Any exception during the scan ends the search with -1, the same result as no match.
			return -1;
		}

		public new ColumnInfo[] GetCount()
		{
			return items.ToArray();
		}

		internal ColumnInfoCollection FilterColumns(string tableName, bool includeHidden, PseudoColumnFilter filter)
		{
			ColumnInfoCollection result = new ColumnInfoCollection();
			try
			{
				for (int num = 0; num < items.GetSize(); num++)
				{
					ColumnInfo columnInfo = items.GetAt(num);
					if (!includeHidden && columnInfo.GetIsHidden())
					{
						continue;
					}
					// A pseudo column is kept only when the filter accepts it; tableName stands in
					// when the column has no table name of its own.
					if (StringUtil.ToBoolean(columnInfo.GetExtraInfo("IsPseudoColumn"), false))
					{
						string text = columnInfo.GetTableName();
						if (text == null)
						{
							text = tableName;
						}
						if (!filter.IsPseudoColumn(text, columnInfo.GetColumnName()))
						{
							continue;
						}
					}
					result.Append(columnInfo);
				}
			}
			catch (Exception e2)
			{
				// Any failure is rethrown as a ProviderException with the "ConnectionException"
				// code.
				throw new ProviderException("ConnectionException", ExceptionMessages.GetMessage(e2), e2);
			}
			return result;
		}

		public override string GetExtraInfo3(int index, string name)
		{
			return base.GetItem(index).GetExtraInfo(name);
		}

		public override string GetExtraInfo2(string key, string name)
		{
			return GetByKey(key).GetExtraInfo(name);
		}

		public override string[] GetExtraInfoValues(int index, string name)
		{
			return base.GetItem(index).ListExtraInfoNames();
		}

		public override string[] GetExtraInfoValues(string key)
		{
			return GetByKey(key).ListExtraInfoNames();
		}

		public override int Compare(ColumnInfo left, ColumnInfo right)
		{
			// Nulls sort first; otherwise columns are ordered by catalog, schema, table and then
			// column name, each compared with CompareStrings.
			if (left != null)
			{
				if (right != null)
				{
					int num = CompareStrings(left.GetCatalogName(), right.GetCatalogName());
					if (num != 0)
					{
						return num;
					}
					num = CompareStrings(left.GetSchemaName(), right.GetSchemaName());
					if (num != 0)
					{
						return num;
					}
					num = CompareStrings(left.GetTableName(), right.GetTableName());
					if (num != 0)
					{
						return num;
					}
					return CompareStrings(left.GetColumnName(), right.GetColumnName());
				}
				return 1;
			}
			if (right != null)
			{
				return -1;
			}
			return 0;
		}

		protected internal override string GetKey(ColumnInfo column)
		{
			return column.GetColumnName();
		}

		protected internal override void ThrowIndexOutOfRange(int index)
		{
			if (base.GetCount() > 0)
			{
				// GetItem(0) here is this type's GetItem, so the message names the first column's
				// table.
				throw new ProviderException("SqlException", ErrorFactory.FormatMessage("Invalid column index [{0}] for table '{1}'.", new object[2] { index, GetItem(0) }));
			}
			throw new ProviderException("SqlException", ErrorFactory.FormatMessage("Invalid column index [{0}]", new object[1] { index }));
		}

		protected internal override void ThrowKeyNotFound(string key)
		{
			if (base.GetCount() > 0)
			{
				throw new ProviderException("SqlException", ErrorFactory.FormatMessage("Invalid column name '{0}' for table '{1}'.", new object[2] { key, GetItem(0) }));
			}
			throw new ProviderException("SqlException", ErrorFactory.FormatMessage("Invalid column name '{0}'.", new object[1] { key }));
		}

		protected internal override bool Matches(ColumnInfo column, int filterType, string field, string value)
		{
			// Filter 1001 keeps visible columns and 1002 keeps non-pseudo columns, treating an
			// unreadable pseudo flag as a non-match; other filter types go to the base class.
			if (filterType == 1001)
			{
				return !column.GetIsHidden();
			}
			if (filterType == 1002)
			{
				try
				{
					return !StringUtil.ToBoolean(column.GetExtraInfo("IsPseudoColumn"), false);
				}
				catch (Exception)
				{
					return false;
				}
			}
			return base.Matches(column, filterType, field, value);
		}
	}
}

/*
 * Wraps ColumnInfo items in an IndexedList, passing integer lookups to S and name lookups to N. It
 * supplies that base class with its key (the column name), name-part selection, ordering,
 * visibility rules and error messages. FindColumnIndex does the searching, and IndexOfColumn and
 * FindColumn call it with null table filters. FilterColumns builds a new collection from izg,
 * leaving out hidden columns unless they are requested and pseudo-columns that the filter rejects.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// Result-column list reachable by index or name; bad indexes and names throw MIRORELException with
	/// the first column's table name when there is one.
	/// </summary>
	internal class ColumnInfoCollection : IndexedList<ColumnInfo> {
		public ColumnInfoCollection(ColumnInfo[] columns) : base(columns) {
		}

		public ColumnInfoCollection() : base(new ColumnInfo[0]) {
		}

		public ColumnInfo GetColumnAt(Int32 index) {
			return S(index);
		}

		public ColumnInfo GetColumnByName(String name) {
			return N(name);
		}

		public String GetTableNameAt(Int32 index) {
			return S(index).GetTableName();
		}

		public String GetColumnNameAt(Int32 index) {
			return S(index).GetColumnName();
		}

		public String GetColumnNameOf(String name) {
			return N(name).GetColumnName();
		}

		public String GetColumnAliasAt(Int32 index) {
			return S(index).GetColumnAlias();
		}

		public Int32 GetDataTypeAt(Int32 index) {
			return S(index).GetDataType();
		}

		public Int32 GetDataTypeOf(String name) {
			return N(name).GetDataType();
		}

		public Boolean IsNullableColumn(String name) {
			return N(name).GetIsNullable();
		}

		public Boolean IsReadOnlyColumn(String name) {
			return N(name).GetIsReadonly();
		}

		public Boolean IsKeyAt(Int32 index) {
			return S(index).GetIsKey();
		}

		public Boolean IsKeyColumn(String name) {
			return N(name).GetIsKey();
		}

		public Boolean HasColumn(String columnName, String columnAlias) {
			return FindColumn(columnName, columnAlias) != null;
		}

		protected internal override String GetField(ColumnInfo column, String part) { return GetNamePart(column, part); }
		/// <summary>
		/// "CatalogName", "SchemaName", "TableName" and "ColumnName" choose that part. Any other
		/// part name, for example "Foo", returns the table name, as "TableName" does.
		/// </summary>
		protected internal String GetNamePart(ColumnInfo column, String part) {
			if (StringUtil2.kC("CatalogName", part)) {
				return column.GetCatalogName();
			}
			else if (StringUtil2.kC("SchemaName", part)) {
				return column.GetSchemaName();
			}
			else if (StringUtil2.kC("TableName", part)) {
				return column.GetTableName();
			}
			else if (!StringUtil2.kC("ColumnName", part)) {
				return column.GetTableName();
			}
			else {
				return column.GetColumnName();
			}
		}

		/// <summary>
		/// Returns null rather than throwing when the column is missing or the index lookup throws
		/// MIRORELException.
		/// </summary>
		public ColumnInfo FindColumn(String columnName, String columnAlias) {
			Int32 index = IndexOfColumn(columnName, columnAlias);
			ColumnInfo columnInfo;
			try {
				// A negative index gives null without calling S.
				columnInfo = (index <= -1 ? null : S(index));
			}
			catch (MIRORELException) {
				columnInfo = null;
			}
			return columnInfo;
		}

		public Int32 IndexOfColumn(String columnName, String columnAlias) {
			return IndexOfColumnInTable(null, columnName, columnAlias);
		}

		public Int32 IndexOfColumnInTable(String tableAlias, String columnName, String columnAlias) {
			return FindColumnIndex(null, tableAlias, columnName, columnAlias);
		}

		public Int32 FindColumnIndex(String tableName, String tableAlias, String columnName, String columnAlias) {
			try {
				// An alias is used only when it is non-empty and StringHelper.i does not match it
				// to the plain name; otherwise the plain name filters, and a null name does not
				// filter. With both columnName and columnAlias null, no column matches and -1
				// comes back. The first matching position wins, and any exception during the scan
				// also yields -1.
				Boolean byTableAlias = !StringUtil2.Tk(tableAlias) && !StringHelper.i(tableAlias, tableName);
				Boolean byColumnAlias = !StringUtil2.Tk(columnAlias) && !StringHelper.i(columnAlias, columnName);
				for (Int32 index = 0; index < D(); index++) {
					ColumnInfo columnInfo = S(index);
					if (byTableAlias) {
						if (!StringHelper.i(tableAlias, columnInfo.GetTableAlias())) {
							continue;
						}
					}
					else if (tableName != null && !StringHelper.i(tableName, columnInfo.GetTableName())) {
						continue;
					}
					if (byColumnAlias) {
						if (StringHelper.i(columnAlias, columnInfo.GetColumnAlias())) {
							return index;
						}
					}
					else if (columnName != null && StringHelper.i(columnName, columnInfo.GetColumnName())) {
						return index;
					}
				}
			}
			catch (System.Exception) {
			}
			return -1;
		}

		public ColumnInfo[] GetColumnArray() {
			return izg.S();
		}

		internal ColumnInfoCollection FilterColumns(String defaultTable, Boolean includeHidden, ColumnFilter filter) {
			ColumnInfoCollection result = new ColumnInfoCollection();
			try {
				// Reads izg directly, so the scan sees every stored column, including hidden ones
				// that includeHidden then decides on.
				for (Int32 index = 0; index < izg.yC(); index++) {
					ColumnInfo columnInfo = izg.bf(index);
					if (includeHidden || !columnInfo.GetIsHidden()) {
						// Only columns whose "IsPseudoColumn" extra info reads true through
						// StringUtil2.kd (default false) face the filter. A pseudo-column without
						// a table name is checked against defaultTable.
						if (StringUtil2.kd(columnInfo.GetExtraInfo("IsPseudoColumn"), false)) {
							String tableName = columnInfo.GetTableName();
							if (tableName == null) {
								tableName = defaultTable;
							}
							if (!filter.H(tableName, columnInfo.GetColumnName())) {
								continue;
							}
						}
						result.u(columnInfo);
					}
				}
			}
			catch (System.Exception exception) {
				// Any failure during filtering reaches the caller as a MIRORELException of kind
				// "ConnectionException".
				throw new MIRORELException("ConnectionException", ErrorText.H(exception), exception);
			}
			return result;
		}

		public String GetExtraInfoAt(Int32 index, String name) {
			return S(index).GetExtraInfo(name);
		}

		public String GetExtraInfoOf(String column, String name) {
			return N(column).GetExtraInfo(name);
		}

		public String[] ListExtraInfoNamesAt(Int32 index, String name) {
			return S(index).ListExtraInfoNames();
		}

		public String[] ListExtraInfoNamesOf(String column) {
			return N(column).ListExtraInfoNames();
		}

		public override Int32 Compare(ColumnInfo left, ColumnInfo right) { return CompareColumns(left, right); }
		/// <summary>
		/// Compares catalog, schema, table and then column name through r, stopping at the first
		/// non-zero result. A null column sorts before a non-null one, and two nulls are equal.
		/// </summary>
		public Int32 CompareColumns(ColumnInfo left, ColumnInfo right) {
			if (left != null) {
				if (right != null) {
					Int32 num = r(left.GetCatalogName(), right.GetCatalogName());
					if (num != 0) {
						return num;
					}
					num = r(left.GetSchemaName(), right.GetSchemaName());
					if (num != 0) {
						return num;
					}
					num = r(left.GetTableName(), right.GetTableName());
					if (num != 0) {
						return num;
					}
					else {
						return r(left.GetColumnName(), right.GetColumnName());
					}
				}
				else {
					return 1;
				}
			}
			else if (right != null) {
				return -1;
			}
			else {
				return 0;
			}
		}

		protected internal override String GetKey(ColumnInfo column) { return GetColumnNameForError(column); }
		protected internal String GetColumnNameForError(ColumnInfo column) {
			return column.GetColumnName();
		}

		protected internal override void ThrowInvalidIndex(Int32 index) {
			// An empty collection has no first column to name a table from, so it gets the shorter
			// message.
			if (D() <= 0) {
				throw new MIRORELException("SqlException", ErrorFactory.c("Invalid column index [{0}]", new Object[] { index }));
			}
			else {
				throw new MIRORELException("SqlException", ErrorFactory.c("Invalid column index [{0}] for table '{1}'.", new Object[] { index, GetTableNameAt(0) }));
			}
		}

		protected internal override void ThrowInvalidName(String name) {
			if (D() <= 0) {
				throw new MIRORELException("SqlException", ErrorFactory.c("Invalid column name '{0}'.", new Object[] { name }));
			}
			else {
				throw new MIRORELException("SqlException", ErrorFactory.c("Invalid column name '{0}' for table '{1}'.", new Object[] { name, GetTableNameAt(0) }));
			}
		}

		protected internal override Boolean JJ(ColumnInfo column, Int32 kind, String first, String second) { return IsColumnVisible(column, kind, first, second); }
		/// <summary>
		/// Kind 1001 hides columns marked hidden. Kind 1002 hides pseudo-columns and also returns
		/// false when reading their extra info throws. Every other kind defers to the base rule.
		/// </summary>
		protected internal Boolean IsColumnVisible(ColumnInfo column, Int32 kind, String first, String second) {
			if (kind == 1001) {
				return !column.GetIsHidden();
			}
			else if (kind != 1002) {
				return base.JJ(column, kind, first, second);
			}
			else {
				try {
					return !StringUtil2.kd(column.GetExtraInfo("IsPseudoColumn"), false);
				}
				catch (System.Exception) {
					return false;
				}
			}
		}
	}
}

/*
 * Static helpers that work through an IDataAccess: checking whether a table exists, dropping or
 * renaming a table by building SQL text, parsing it and executing it, and turning a ColumnInfo
 * into a SqlColumnDefinition.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess
{
	internal partial class ColumnDefinitionFactory
	{
		/// <summary>
		/// Created on first use by GetBuilder and reused by DropTable; RenameTable creates its own
		/// builder on each call.
		/// </summary>
		public static SqlBuilder cachedBuilder;

		/// <summary>
		/// A table counts as existing only when GetColumns returns at least one column; any
		/// exception from the lookup also yields false.
		/// </summary>
		public static bool TableExists(IDataAccess dataAccess, SqlTable table)
		{
			try
			{
				ColumnInfo[] columns = dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
				return columns != null && columns.Length != 0;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static void DropTable(IDataAccess dataAccess, SqlTable table, bool onlyIfExists)
		{
			// With onlyIfExists set, a missing table makes this a silent no-op; otherwise the DROP
			// runs and any failure propagates to the caller.
			if (onlyIfExists && !ColumnDefinitionFactory.TableExists(dataAccess, table))
			{
				return;
			}
			IDataStatement dataStatement = null;
			IResultSet resultSet = null;
			try
			{
				string text = "DROP TABLE ";
				SqlBuilder sqlBuilder = ColumnDefinitionFactory.GetBuilder();
				text += sqlBuilder.BuildTable(table);
				SQLQuery q = new SQLQuery(SqlParser.Parse(text), 1);
				dataStatement = dataAccess.CreateStatement(q);
				resultSet = dataAccess.ExecuteQuery(dataStatement, null, 2);
			}
			finally
			{
				// The result set is closed before its statement. Close errors are swallowed so
				// they cannot replace an exception thrown by the statement itself.
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (dataStatement != null)
				{
					try
					{
						dataStatement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public static void RenameTable(IDataAccess dataAccess, SqlTable table, SqlTable newTable)
		{
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			SqlAlterTableStatement sqlAlterTableStatement = new SqlAlterTableStatement((Dialect)null);
			sqlAlterTableStatement.SetTable(table);
			// Only the new table's name is used; its catalog and schema are not read.
			sqlAlterTableStatement.SetAlterTableAction(new ReNameTableAction(newTable.GetName()));
			IDataStatement dataStatement = null;
			IResultSet resultSet = null;
			try
			{
				SQLQuery q = new SQLQuery(SqlParser.Parse(sqlBuilder.Build(sqlAlterTableStatement)), 1);
				dataStatement = dataAccess.CreateStatement(q);
				resultSet = dataAccess.ExecuteQuery(dataStatement, null, 0);
			}
			finally
			{
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (dataStatement != null)
				{
					try
					{
						dataStatement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Uses the alias as the column name when one is set. The type code is adjusted using the
		/// IsUnsigned extra info before it is mapped to a type name. ColumnSize is taken from the
		/// precision, the scale or the column size, depending on the adjusted type code. IsUnique
		/// is always false.
		/// </summary>
		public static SqlColumnDefinition CreateColumnDefinition(ColumnInfo column)
		{
			SqlColumnDefinition sqlColumnDefinition = new SqlColumnDefinition();
			int dataType = column.GetDataType();
			dataType = RealDbDataAccess.AdjustUnsignedType(dataType, StringUtil.Id(column.GetExtraInfo("IsUnsigned"), false));
			sqlColumnDefinition.ColumnName = column.GetColumnAlias() == null ? column.GetColumnName() : column.GetColumnAlias();
			sqlColumnDefinition.DataType = RealDbDataAccess.GetDbTypeName(dataType);
			sqlColumnDefinition.IsNullable = column.GetIsNullable();
			sqlColumnDefinition.IsKey = column.GetIsKey();
			sqlColumnDefinition.IsUnique = false;
			switch (dataType)
			{
			case 2:
			case 7:
			case 8:
			case 10:
			case 11:
			case 12:
			case 15:
				sqlColumnDefinition.ColumnSize = string.Concat(column.GetPrecision());
				break;
			case 5:
			case 6:
			case 17:
				sqlColumnDefinition.ColumnSize = string.Concat(column.GetScale());
				break;
			default:
				sqlColumnDefinition.ColumnSize = string.Concat(column.GetColumnSize());
				break;
			}
			int scale = column.GetScale();
			// A scale of 255 is replaced by 4 only when the ProviderType extra info parses as 9 or
			// 17; otherwise the scale is kept as it is.
			if (scale == 255)
			{
				string providerType = column.GetExtraInfo("ProviderType");
				int providerTypeCode;
				if (!StringUtil.IsNullOrEmpty(providerType) && int.TryParse(providerType, out providerTypeCode))
				{
					if (providerTypeCode == 9 || providerTypeCode == 17)
					{
						scale = 4;
					}
				}
			}
			sqlColumnDefinition.Scale = string.Concat(scale);
			return sqlColumnDefinition;
		}

		private static SqlBuilder GetBuilder()
		{
			if (ColumnDefinitionFactory.cachedBuilder == null)
			{
				ColumnDefinitionFactory.cachedBuilder = SqlBuilder.CreateBuilder();
			}
			return ColumnDefinitionFactory.cachedBuilder;
		}
	}
}

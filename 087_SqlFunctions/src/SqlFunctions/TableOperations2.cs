/*
 * Static helpers that run table-level SQL through an IDataAccess. They check whether a table
 * exists by asking for its columns, drop and rename tables, select rows, and turn a ColumnInfo
 * into a SqlColumnDefinition. DROP and SELECT text comes from one shared SqlBuilder created on
 * first use. That text is parsed by SqlParser.Parse and wrapped in a SQLQuery before a statement
 * is created and run, and statements and result sets are closed in finally blocks.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class TableOperations2
	{
		/// <summary>
		/// Any exception from GetColumns is swallowed. A failed lookup and a table with no reported
		/// columns both count as absent.
		/// </summary>
		public static bool TableExists(IDataAccess access, SqlTable table)
		{
			try {
				var columns = access.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				if (columns != null && columns.Length > 0)
				{
					return true;
				}
			} catch (Exception) {
			}
			return false;
		}

		public static void DropTableIfExists(IDataAccess access, SqlTable table)
		{
			DropTable(access, table, true);
		}

		public static void DropTable(IDataAccess access, SqlTable table, bool checkExists)
		{
			// With checkExists set, a table that TableExists reports as absent is left alone and
			// nothing runs.
			if (checkExists && !TableExists(access, table))
			{
				return;
			}
			IDataStatement statement = null;
			IResultSet resultSet = null;
			try {
				string sql = "DROP TABLE " + GetBuilder().BuildTable(table);
				statement = access.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
				resultSet = access.ExecuteQuery(statement, null, 2);
			} finally {
				if (resultSet != null) {
					try {
						resultSet.Close();
					} catch (Exception) {
					}
				}

				if (statement != null)
				{
					try {
						statement.Close();
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Builds the ALTER statement with a new SqlBuilder and a null dialect. Only newTable's
		/// name is used, not its catalog or schema.
		/// </summary>
		public static void RenameTable(IDataAccess access, SqlTable table, SqlTable newTable)
		{
			var builder = SqlBuilder.CreateBuilder();
			var alterStatement = new SqlAlterTableStatement((Dialect)null);
			alterStatement.SetTable(table);
			alterStatement.SetAlterTableAction(new ReNameTableAction(newTable.GetName()));
			IDataStatement statement = null;
			IResultSet resultSet = null;
			try {
				var query = new SQLQuery(SqlParser.Parse(builder.Build(alterStatement)), 1);
				statement = access.CreateStatement(query);
				resultSet = access.ExecuteQuery(statement, null, 0);
			} finally {
				if (resultSet != null) {
					try {
						resultSet.Close();
					} catch (Exception) {
					}
				}

				if (statement != null)
				{
					try {
						statement.Close();
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// A null or empty filter selects every row; otherwise the filter is appended after WHERE
		/// as given, and parameters go to ExecuteQuery. The statement is closed in finally before
		/// the result set is returned, and the caller must close the returned IResultSet.
		/// </summary>
		public static IResultSet SelectRows(IDataConnection connection, IDataAccess access, SqlTable table, string filter, QueryParameterCollection parameters)
		{
			string sql = "SELECT * FROM " + GetBuilder().BuildTable(table);
			if (filter != null && !filter.Equals(""))
			{
				sql = sql + " WHERE " + filter;
			}
			IDataStatement statement = access.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
			IResultSet result;
			try {
				result = access.ExecuteQuery(statement, parameters, 2);
			} finally {
				statement.Close();
			}

			return result;
		}

		public static SqlColumnDefinition ToColumnDefinition(ColumnInfo column)
		{
			SqlColumnDefinition columnDefinition = new SqlColumnDefinition();
			int type = column.GetDataType();
			// The alias, when present, replaces the column name.
			columnDefinition.ColumnName = column.GetColumnAlias() == null ? column.GetColumnName() : column.GetColumnAlias();
			columnDefinition.DataType = SqlUtilities.GetSqlType(type);
			columnDefinition.IsNullable = column.GetIsNullable();
			columnDefinition.IsKey = column.GetIsKey();
			columnDefinition.IsUnique = false;
			// The type code picks which ColumnInfo value becomes ColumnSize: precision for the
			// first group of codes, scale for codes 5 and 6, and the reported column size for all
			// others.
			switch (type)
			{
				case 2:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
					columnDefinition.ColumnSize = column.GetPrecision().ToString();
					break;

				case 5:
				case 6:
					columnDefinition.ColumnSize = column.GetScale().ToString();
					break;

				default:
					columnDefinition.ColumnSize = column.GetColumnSize().ToString();
					break;
			}
			int scale = column.GetScale();
			// A scale of byte.MaxValue (255) becomes 4 only when the ProviderType extra info
			// parses to 9 or 17. So scale 255 with ProviderType "17" gives Scale "4", while an
			// unparsable or different provider type keeps "255".
			if (scale == byte.MaxValue)
			{
				string providerTypeText = column.GetExtraInfo("ProviderType");
				int providerType;

				if (!StringUtil2.ge(providerTypeText) && Int32.TryParse(providerTypeText, out providerType)) {
					if (providerType == 9 || providerType == 17)
					{
						scale = 4;
					}
				}
			}
			columnDefinition.Scale = scale.ToString();
			return columnDefinition;
		}

		/// <summary>
		/// Creates the shared Builder on first use. Because Builder is a public static field, a
		/// value assigned to it beforehand is used instead.
		/// </summary>
		static private SqlBuilder GetBuilder()
		{
			if (Builder == null)
			{
				Builder = SqlBuilder.CreateBuilder();
			}
			return Builder;
		}

		public static SqlBuilder Builder;
	}
}

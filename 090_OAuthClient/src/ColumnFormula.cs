using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's ColumnFormula
	/// <summary>
	/// Reads a column from the current row; the ordinal is found once and cached for every later
	/// row.
	/// </summary>
	internal class ColumnFormula : FormulaBase
	{
		private readonly SqlColumn sqlColumn;

		private int columnIndex = -1;

		private ResultDataType cachedType;

		private string columnNameLower;

		public ColumnFormula(SqlColumn column)
		{
			sqlColumn = column;
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet rs)
		{
			return rs.GetValue(FindColumnIndex(rs.GetMetadata()));
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				ColumnInfo metadata = context.GetMetadata(sqlColumn);
				if (metadata == null)
				{
					// The message names the alias when one exists, else the column name.
					throw ErrorFactory2.a("", "The column '{0}' was not found.", sqlColumn.HasAlias() ? sqlColumn.GetAlias() : sqlColumn.GetColumnName());
				}
				cachedType = new ResultDataType(metadata.GetDataType(), metadata.GetColumnSize(), metadata.GetPrecision(), metadata.GetScale());
			}
			return cachedType;
		}

		public string ColumnNameLower()
		{
			if (columnNameLower == null)
			{
				columnNameLower = sqlColumn.GetColumnName().ToLower();
			}
			return columnNameLower;
		}

		private int FindColumnIndex(ColumnInfo[] columns)
		{
			// After the first successful search the cached index is reused without checking the
			// metadata again.
			if (columnIndex == -1)
			{
				if (columns != null)
				{
					SqlTable table = sqlColumn.GetTable();
					string alias = sqlColumn.GetAlias();
					for (int i = 0; i < columns.Length; i++)
					{
						ColumnInfo columnInfo = columns[i];
						if (table != null)
						{
							string alias2 = table.GetAlias();
							// A row column is skipped only when both table aliases are present and
							// differ; a missing alias on either side does not exclude it.
							if (alias2 != null && columnInfo.GetTableAlias() != null && !SqlFunctions.StringUtil2.ch(alias2, columnInfo.GetTableAlias()))
							{
								continue;
							}
						}
						// Matching is by the column's alias against each result column alias, and
						// the first match wins.
						if (SqlFunctions.StringUtil2.ch(alias, columnInfo.GetColumnAlias()))
						{
							columnIndex = i;
							break;
						}
					}
				}
				if (columnIndex == -1)
				{
					throw ErrorFactory2.a("Formula", "Unable to find the '{0}' column in the ResultSet.", sqlColumn.HasAlias() ? sqlColumn.GetAlias() : sqlColumn.GetColumnName());
				}
			}
			return columnIndex;
		}
	}

}

/*
 * Walks a parsed SQL tree and rewrites parts of it. Tables and table-qualified general columns are
 * moved onto the table that RealDbDataAccess.ShortenTableNameStatic returns for the configured
 * maximum length. Any INDEXOF formula becomes INSTR with the same parameters, alias and over
 * clause, minus 1, whether it is met as a column or as an expression. All other nodes pass
 * unchanged to the NameAndTypeNormalizer base visit.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal class IndexOfRewriter : NameAndTypeNormalizer
	{
		private int maxLength = -1;

		public IndexOfRewriter(RealDbDataAccess dataAccess, int maxLength, bool normalizeNames, bool normalizeTypes) : base(dataAccess, normalizeNames, normalizeTypes)
		{
			this.maxLength = maxLength;
		}

		protected override SqlColumn Visit(SqlColumn sqlColumn)
		{
			if (sqlColumn is SqlGeneralColumn && sqlColumn.GetTable() != null)
			{
				SqlTable sqlTable = RealDbDataAccess.ShortenTableNameStatic(sqlColumn.GetTable(), this.maxLength);
				// A different instance means the table was shortened, and only then is the column
				// rebuilt; a general column keeps its name, alias and value expression, while a
				// wildcard keeps just the table.
				if (sqlTable != sqlColumn.GetTable()) {
					if (sqlColumn is SqlWildcardColumn)
					{
						sqlColumn = new SqlWildcardColumn(sqlTable);
					}
					else if (sqlColumn.HasAlias())
					{
						sqlColumn = new SqlGeneralColumn(sqlTable, sqlColumn.GetColumnName(), sqlColumn.GetAlias(), sqlColumn.GetValueExpr());
					}
					else
					{
						sqlColumn = new SqlGeneralColumn(sqlTable, sqlColumn.GetColumnName(), sqlColumn.GetValueExpr());
					}
				}
			}
			else if (sqlColumn is SqlFormulaColumn)
			{
				SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)sqlColumn;
				if (StringUtil.Iq(sqlFormulaColumn.GetColumnName(), "INDEXOF"))
				{
					SqlFormulaColumn instrColumn = new SqlFormulaColumn("INSTR", sqlFormulaColumn.GetAlias(), sqlFormulaColumn.GetParameters(), sqlFormulaColumn.HasAlias(), sqlFormulaColumn.GetOverClause());
					// Returned without calling base.Visit; for example, an INSTR result of 3
					// yields 2.
					return new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, instrColumn, new SqlValueExpression(SqlValueType.NUMBER, "1")));
				}
			}
			return base.Visit(sqlColumn);
		}

		protected override SqlTable Visit(SqlTable sqlTable)
		{
			SqlTable shortened = RealDbDataAccess.ShortenTableNameStatic(sqlTable, this.maxLength);
			if (shortened != sqlTable)
			{
				return base.Visit(shortened);
			}
			return base.Visit(sqlTable);
		}

		protected override SqlExpression Visit(SqlExpression sqlExpression)
		{
			if (sqlExpression is SqlFormulaColumn)
			{
				SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)sqlExpression;
				if (StringUtil.Iq(sqlFormulaColumn.GetColumnName(), "INDEXOF"))
				{
					SqlFormulaColumn expr = new SqlFormulaColumn("INSTR", sqlFormulaColumn.GetAlias(), sqlFormulaColumn.GetParameters(), sqlFormulaColumn.HasAlias(), sqlFormulaColumn.GetOverClause());
					return new SqlOperationExpression(SqlOperationType.MINUS, expr, new SqlValueExpression(SqlValueType.NUMBER, "1"));
				}
			}
			return base.Visit(sqlExpression);
		}
	}
}

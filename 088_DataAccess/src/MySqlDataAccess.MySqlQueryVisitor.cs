/*
 * Rewrites parsed SQL trees for MySQL before they run. Table references, and the tables behind
 * general columns, are shortened to maxNameLength through RealDbDataAccess.ShortenTableNameStatic.
 * INDEXOF formula calls become INSTR(...) - 1. Each override makes its change and then hands the
 * node to the NameAndTypeNormalizer base visit, which still applies its own normalization. The
 * limit is copied in when the visitor is built, so a later change to the connection's limit does
 * not reach an existing visitor.
 */
using EvdeFen.Sql;
namespace DataAccess
{
	internal partial class MySqlDataAccess
	{
		private sealed class MySqlQueryVisitor :  NameAndTypeNormalizer
		{
			/// <summary>
			/// Limit handed to ShortenTableNameStatic; the constructor always overwrites the -1
			/// initializer.
			/// </summary>
			private int maxNameLength = -1;
			public MySqlQueryVisitor(RealDbDataAccess dataAccess, int maxNameLength, bool lowerCase, bool quoteIdentifiers) : base(dataAccess, lowerCase, quoteIdentifiers)
			{
				this.maxNameLength = maxNameLength;
			}
			
			protected override SqlColumn Visit(SqlColumn column)
			{
				// Only general columns bound to a table can need shortening; formula columns are
				// handled in the branch below.
				if ((object)column is SqlGeneralColumn && column.GetTable() != null)
				{
					SqlTable shortened = RealDbDataAccess.ShortenTableNameStatic(column.GetTable(), this.maxNameLength);
					// Reference comparison: the column is rebuilt only when shortening returned a
					// different table instance, and an unchanged column keeps its identity.
					if ((object)shortened != (object)column.GetTable())
					{
						// Each kind is rebuilt with its own constructor, so a wildcard stays a
						// wildcard and the alias and value expression are carried over.
						if ((object)column is SqlWildcardColumn)
						{
							column = new SqlWildcardColumn(shortened);
						} else if (column.HasAlias()) {
							column = new SqlGeneralColumn(shortened, column.GetColumnName(), column.GetAlias(), column.GetValueExpr());
						} else {
							column = new SqlGeneralColumn(shortened, column.GetColumnName(), column.GetValueExpr());
						}
					}
				} else if ((object)column is SqlFormulaColumn)
				{
					SqlFormulaColumn formula = (SqlFormulaColumn)column;
					if (StringUtil.EqualsIgnoreCase(formula.GetColumnName(), "INDEXOF"))
					{
						// Same parameters in the same order, with the offset shifted to 0-based: a
						// match at 1-based position 3 becomes 2, and INSTR's 0 for no match
						// becomes -1.
						SqlFormulaColumn instr = new SqlFormulaColumn("INSTR", formula.GetAlias(), formula.GetParameters(), formula.HasAlias(), formula.GetOverClause());
						// The rewritten column goes through the base visit, so its
						// arguments are normalized as well.
						SqlColumn rewritten = new SqlOperationColumn(new SqlOperationExpression(SqlOperationType.MINUS, instr, new SqlValueExpression(SqlValueType.NUMBER, "1")));
						return base.Visit(rewritten);
					}
				}
				return base.Visit(column);
			}
			
			protected override SqlTable Visit(SqlTable table)
			{
				// Every table reference is shortened first; both branches end in the base visit
				// and differ only in the argument.
				SqlTable shortened = RealDbDataAccess.ShortenTableNameStatic(table, this.maxNameLength);
				if ((object)shortened != (object)table)
				{
					return base.Visit(shortened);
				} else {
					return base.Visit(table);
				}
			}
			
			protected override SqlExpression Visit(SqlExpression expression)
			{
				if ((object)expression is SqlFormulaColumn)
				{
					SqlFormulaColumn formula = (SqlFormulaColumn)expression;
					if (StringUtil.EqualsIgnoreCase(formula.GetColumnName(), "INDEXOF"))
					{
						SqlFormulaColumn instr = new SqlFormulaColumn("INSTR", formula.GetAlias(), formula.GetParameters(), formula.HasAlias(), formula.GetOverClause());
						// Same INDEXOF rewrite for a formula reached as an expression rather than
						// as a select column.
						return base.Visit(new SqlOperationExpression(SqlOperationType.MINUS, instr, new SqlValueExpression(SqlValueType.NUMBER, "1")));
					}
				}
				return base.Visit(expression);
			}
		}
	}
}

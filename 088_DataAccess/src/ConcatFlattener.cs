using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The stage of ConcatFlattenRule (src/ConcatFlattenRule.cs), which no part of 088 holds: in the select list, a chain
	/// a || b || c becomes CONCAT(a, b, c) (a column keeps its alias; a chain with another operator is left as it is;
	/// chains in the operands are flattened too); the sides of a UNION are treated alone. It follows 087's readable
	/// twins ConcatColumnRewriter and ConcatFormulaMatcher (087_SqlFunctions/src/SqlFunctions/ConcatColumnRewriter.cs)
	/// under 088's names (NormalizationStage; ExpressionVisitorBase with CriteriaChecks.a, 087's RewriteExpression).
	/// </summary>
	internal sealed class ConcatFlattener : NormalizationStage
	{
		private readonly ConcatMatcher matcher = new ConcatMatcher();

		public ConcatFlattener(NormalizationStage nextStage, IList<Exception> errors) : base(nextStage, errors)
		{
		}

		public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
		{
			if (!(statement is SqlQueryStatement))
			{
				return;
			}
			if (statement is SqlSelectUnionStatement)
			{
				this.ExecuteStatement(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
				this.ExecuteStatement(((SqlSelectUnionStatement)statement).GetRight(), metadata);
				return;
			}
			SqlCollection<SqlColumn> columns = statement.GetColumns();
			for (int i = 0; i < columns.Size(); i++)
			{
				SqlColumn column = columns.Get(i);
				SqlColumn rewritten = (SqlColumn)CriteriaChecks.a(column, null, matcher);
				if (rewritten != column)
				{
					columns.Set(i, rewritten);
				}
			}
			statement.SetColumns(columns);
		}

		private sealed class ConcatMatcher : ExpressionVisitorBase
		{
			public override bool Matches(SqlExpression expression, SqlExpression parent) { return CollectOperands(expression, null); }

			/// <summary>The leaf operands of a chain of || only, left to right, into the list when one is given.</summary>
			private bool CollectOperands(SqlExpression expression, SqlCollection<SqlExpression> operands)
			{
				SqlOperationExpression operation;
				if (expression is SqlOperationColumn)
				{
					operation = (SqlOperationExpression)((SqlOperationColumn)expression).GetExpr();
				}
				else if (expression is SqlOperationExpression)
				{
					operation = (SqlOperationExpression)expression;
				}
				else
				{
					return false;
				}
				if (operation.GetOperator() != SqlOperationType.CONCAT)
				{
					return false;
				}
				bool left = true;
				if (operation.GetLeft() is SqlOperationExpression)
				{
					left = CollectOperands(operation.GetLeft(), operands);
				}
				else if (operands != null)
				{
					operands.Add(operation.GetLeft());
				}
				bool right = true;
				if (operation.GetRight() is SqlOperationExpression)
				{
					right = CollectOperands(operation.GetRight(), operands);
				}
				else if (operands != null)
				{
					operands.Add(operation.GetRight());
				}
				return left && right;
			}

			public override SqlExpression Replace(SqlExpression expression, SqlExpression parent)
			{
				if (expression is SqlOperationColumn)
				{
					SqlColumn column = (SqlColumn)expression;
					SqlOperationExpression operation = (SqlOperationExpression)column.GetExpr();
					SqlExpression rewritten = this.Replace(operation, column);
					if (rewritten == operation)
					{
						return column;
					}
					if (column.HasAlias() && rewritten is SqlFormulaColumn)
					{
						return new SqlFormulaColumn(((SqlFormulaColumn)rewritten).GetColumnName(), column.GetAlias(), ((SqlFormulaColumn)rewritten).GetParameters());
					}
					return rewritten;
				}
				SqlCollection<SqlExpression> operands = new SqlCollection<SqlExpression>();
				if (!CollectOperands(expression, operands))
				{
					return expression;
				}
				for (int i = 0; i < operands.Size(); i++)
				{
					SqlExpression operand = operands.Get(i);
					SqlExpression rewritten = CriteriaChecks.a(operand, expression, this);
					if (rewritten != operand)
					{
						operands.Set(i, rewritten);
					}
				}
				return new SqlFormulaColumn("CONCAT", operands);
			}
		}
	}
}

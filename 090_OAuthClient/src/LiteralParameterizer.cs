/*
 * Rewrites a parsed SQL statement so that literal values in the column list and the criteria
 * become numbered parameters named "@n". Each new parameter is added to the statement's parameter
 * list and to the parameter list of every statement held in _statuses. Expression lists are
 * rewritten element by element in place. Conditions using IS or IS NOT are returned unvisited, so
 * their operands stay literal.
 */
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal class LiteralParameterizer : SqlModifier
	{
		/// <summary>
		/// -1 means no parameter has been created yet.
		/// </summary>
		private int parameterIndex           = -1;

		protected override SqlExpression Visit(SqlExpression expression)
		{
			if (_clause == CLAUSE_TYPE.CRITERIA ||
				_clause == CLAUSE_TYPE.COLUMNS)
			{
				if (expression is SqlValueExpression)
				{
					SqlValueExpression value = (SqlValueExpression)expression;
					// Values that are already parameters are left unchanged.
					if (!value.IsParameter())
					{
						// The first literal is numbered one past the existing parameters, and
						// later ones count up from there. With 2 existing parameters the literals
						// become @3, @4 and so on.
						if (parameterIndex != -1)
						{
							parameterIndex++;
						}
						else
							parameterIndex = _statement.GetParameterList().Size() + 1;
						
						SqlValueExpression parameter = new SqlValueExpression($"@{parameterIndex}", value.Evaluate());
						_statement.GetParameterList().Add(parameter);
						// Each status whose statement has a parameter list also gets the new
						// parameter, walked from last to first.
						for (int num = _statuses.P() - 1;
							  num >= 0;
							  num--)
						{
							SqlModifierStatus status = _statuses.u(num);
							if (status.Statement                              != null &&
								status.Statement.GetParameterList()            != null)
								status.Statement.GetParameterList().Add(parameter);
						}
						// Returning the parameter replaces the literal in the tree.
						return parameter;
					}
				}
				else if (expression is SqlExpressionList)
				{
					SqlExpression[] expressions = ((SqlExpressionList)expression).GetExprList();
					for (int index = 0;
						  index < expressions.Length;
						  index++)
					{
						SqlExpression item            = expressions[index];
						expressions[index]            = Visit(item);
					}
					return expression;
				}
			}
			return base.Visit(expression);
		}

		protected override SqlColumn Visit(SqlColumn column)
		{
			if (_clause == CLAUSE_TYPE.COLUMNS &&
				column is SqlGeneralColumn)
			{
				SqlGeneralColumn generalColumn        = (SqlGeneralColumn)column;
				// A new column with the same name is built only when visiting returned a different
				// value expression object.
				if (generalColumn.GetValueExpr() != null)
				{
					SqlExpression valueExpr = Visit(generalColumn.GetValueExpr());
					if (valueExpr != generalColumn.GetValueExpr())
						return new SqlGeneralColumn(generalColumn.GetColumnName(), valueExpr);
				}
			}
			return base.Visit(column);
		}

		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			if (node is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)node;
				// IS and IS NOT conditions are returned as they are, without visiting their
				// operands.
				if (ComparisonType.IS == criteria.GetOperator() ||
					ComparisonType.IS_NOT == criteria.GetOperator())
					return node;
			}
			return base.Visit(node);
		}
	}
}

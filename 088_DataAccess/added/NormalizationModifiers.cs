using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The CriteriaWithNot rewrite (CriteriaNotStage of src/NormalizationPipeline.cs): NOT is pushed down to the comparisons by De Morgan's
	/// laws (NOT (a AND b) is NOT a OR NOT b), a negated comparison takes the inverse operator (= and &lt;&gt;, &lt; and
	/// &gt;=, &gt; and &lt;=, IN and NOT IN, IS and IS NOT), and NOT stays on what has no inverse (LIKE, EXISTS,
	/// IN (SELECT ...)); a double NOT cancels. The engine's Connect twin is 087's NotPusher.
	/// </summary>
	internal sealed class CriteriaNotRewriter : SqlModifier
	{
		protected override SqlConditionNode Visit(SqlConditionNode condition)
		{
			return Push(condition);
		}

		private static SqlConditionNode Push(SqlConditionNode condition)
		{
			if (condition is SqlCondition)
			{
				SqlCondition logical = (SqlCondition)condition;
				SqlExpression left = logical.GetLeft();
				SqlExpression right = logical.GetRight();
				return new SqlCondition(left is SqlConditionNode ? Push((SqlConditionNode)left) : left, logical.GetLogicOp(), right is SqlConditionNode ? Push((SqlConditionNode)right) : right);
			}
			if (condition is SqlConditionNot && ((SqlConditionNot)condition).GetCondition() is SqlConditionNode)
			{
				return Negate((SqlConditionNode)((SqlConditionNot)condition).GetCondition());
			}
			return condition;
		}

		private static SqlConditionNode Negate(SqlConditionNode condition)
		{
			if (condition is SqlConditionInSelect || condition is SqlConditionExists)
			{
				return new SqlConditionNot(condition);
			}
			if (condition is SqlCondition)
			{
				SqlCondition logical = (SqlCondition)condition;
				SqlLogicalOperator inverse = logical.GetLogicOp() == SqlLogicalOperator.And ? SqlLogicalOperator.Or : SqlLogicalOperator.And;
				return Push(new SqlCondition(new SqlConditionNot(logical.GetLeft()), inverse, new SqlConditionNot(logical.GetRight())));
			}
			if (condition is SqlConditionNot)
			{
				return Push((SqlConditionNode)((SqlConditionNot)condition).GetCondition());
			}
			SqlCriteria criteria = condition as SqlCriteria;
			if (criteria == null)
			{
				return condition;
			}
			switch (criteria.GetOperator())
			{
				case ComparisonType.EQUAL: return new SqlCriteria(criteria.GetLeft(), ComparisonType.NOT_EQUAL, criteria.GetRight());
				case ComparisonType.NOT_EQUAL: return new SqlCriteria(criteria.GetLeft(), ComparisonType.EQUAL, criteria.GetRight());
				case ComparisonType.BIGGER_EQUAL: return new SqlCriteria(criteria.GetLeft(), ComparisonType.SMALLER, criteria.GetRight());
				case ComparisonType.SMALLER: return new SqlCriteria(criteria.GetLeft(), ComparisonType.BIGGER_EQUAL, criteria.GetRight());
				case ComparisonType.BIGGER: return new SqlCriteria(criteria.GetLeft(), ComparisonType.SMALLER_EQUAL, criteria.GetRight());
				case ComparisonType.SMALLER_EQUAL: return new SqlCriteria(criteria.GetLeft(), ComparisonType.BIGGER, criteria.GetRight());
				case ComparisonType.IN: return new SqlCriteria(criteria.GetLeft(), ComparisonType.NOT_IN, criteria.GetRight());
				case ComparisonType.NOT_IN: return new SqlCriteria(criteria.GetLeft(), ComparisonType.IN, criteria.GetRight());
				case ComparisonType.IS: return new SqlCriteria(criteria.GetLeft(), ComparisonType.IS_NOT, criteria.GetRight());
				case ComparisonType.IS_NOT: return new SqlCriteria(criteria.GetLeft(), ComparisonType.IS, criteria.GetRight());
				default: return new SqlConditionNot(criteria);
			}
		}
	}

	/// <summary>
	/// The FormulaAlias rewrite (FormulaAliasStage of src/NormalizationPipeline.cs): select columns without an alias that are constants,
	/// operations or sub-queries are named "Column0", "Column1", ... in the order of the list; a system variable
	/// (@@name) is named after itself without the "@@". The engine's Connect twin is 087's UnaliasedColumnNamer.
	/// </summary>
	internal sealed class FormulaAliasRewriter : SqlModifier
	{
		private int counter;

		protected override SqlColumn Visit(SqlColumn column)
		{
			if (_clause != CLAUSE_TYPE.COLUMNS || column.GetAlias() != null)
			{
				return column;
			}
			if (column is SqlConstantColumn)
			{
				SqlValueExpression value = (SqlValueExpression)column.GetExpr();
				string name = new SystemVariableRewriter().CanRewrite(column) ? value.GetParameterName().Substring(2) : "Column" + counter++;
				return new SqlConstantColumn(name, value);
			}
			if (column is SqlOperationColumn)
			{
				return new SqlOperationColumn("Column" + counter++, (SqlOperationExpression)column.GetExpr());
			}
			if (column is SqlSubQueryColumn)
			{
				return new SqlSubQueryColumn("Column" + counter++, (SqlSubQueryExpression)column.GetExpr());
			}
			return column;
		}
	}

	/// <summary>
	/// The MinimizeCriteria rewrite of queries (MinimizeCriteriaStage of src/NormalizationPipeline.cs): the parts of a condition whose value
	/// is known before execution are folded away. Under AND a true constant side leaves the other side and a false one
	/// makes the whole condition false; under OR a true side makes it always true (no condition) and a false one leaves
	/// the other side; NOT of a constant is folded; a comparison of two constants becomes its value. A WHERE or HAVING
	/// that always holds is dropped, one that never holds becomes the FALSE comparison. Formula arguments are folded
	/// too. The Connect twin is 087's ConditionSimplifier.
	/// </summary>
	internal sealed class CriteriaMinimizer : SqlModifier
	{
		private static readonly SqlConditionNode Never = new SqlCriteria((SqlExpression)null, ComparisonType.FALSE, (SqlExpression)null);

		protected override SqlExpression Visit(SqlExpression expression)
		{
			return expression is SqlConditionNode ? Simplify(expression) : base.Visit(expression);
		}

		protected override SqlColumn Visit(SqlColumn column)
		{
			SqlFormulaColumn formula = column as SqlFormulaColumn;
			if (formula == null)
			{
				return base.Visit(column);
			}
			SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
			bool changed = false;
			foreach (SqlExpression parameter in formula.GetParameters())
			{
				SqlExpression visited = Visit(parameter);
				changed |= visited != parameter && visited != null;
				parameters.Add(visited);
			}
			return changed ? new SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), parameters, formula.HasAlias(), formula.GetOverClause()) : column;
		}

		protected override SqlConditionNode Visit(SqlConditionNode condition)
		{
			SqlExpression simplified = Simplify(condition);
			if (simplified is SqlConditionNode)
			{
				return (SqlConditionNode)simplified;
			}
			return simplified != null && !simplified.Evaluate().GetValueAsBool(true) ? Never : null;
		}

		/// <summary>Null when the expression always holds; Never when it never does; else the (possibly new) expression.</summary>
		private SqlExpression Simplify(SqlExpression expression)
		{
			if (expression is SqlCondition)
			{
				SqlCondition logical = (SqlCondition)expression;
				SqlExpression left = logical.GetLeft();
				SqlExpression right = logical.GetRight();
				bool and = logical.GetLogicOp() == SqlLogicalOperator.And;
				if (left.IsEvaluatable() || right.IsEvaluatable())
				{
					SqlExpression constant = left.IsEvaluatable() ? left : right;
					SqlExpression other = left.IsEvaluatable() ? right : left;
					if (and)
					{
						return constant.Evaluate().GetValueAsBool(true) ? Simplify(other) : Never;
					}
					return constant.Evaluate().GetValueAsBool(false) ? null : Simplify(other);
				}
				SqlExpression l = Simplify(left);
				SqlExpression r = Simplify(right);
				if (l != null && r != null)
				{
					return new SqlCondition(l, logical.GetLogicOp(), r);
				}
				return l ?? r;
			}
			if (expression is SqlConditionNot)
			{
				SqlExpression inner = ((SqlConditionNot)expression).GetCondition();
				if (inner.IsEvaluatable())
				{
					return inner.Evaluate().GetValueAsBool(true) ? Never : null;
				}
				SqlExpression simplified = Simplify(inner);
				return simplified != inner && simplified != null ? new SqlConditionNot(simplified) : expression;
			}
			if (expression is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)expression;
				SqlExpression left = Visit(criteria.GetLeft());
				SqlExpression right = Visit(criteria.GetRight());
				if (left != criteria.GetLeft() || right != criteria.GetRight())
				{
					criteria = new SqlCriteria(left, criteria.GetOperator(), right);
				}
				return criteria.IsEvaluatable() ? new SqlValueExpression(criteria.Evaluate()) : criteria;
			}
			return expression;
		}
	}
}

using System.Collections;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// A matcher of expression parts for CriteriaChecks.a: Matches tells a part (with its parent) to replace, Replace gives
	/// what takes its place. The matchers of the rewrite stages name the pair each their own way and map it in one line
	/// each (ResolutionContext, AliasResolver, FormulaMatcher). 087's ExpressionRewriter2 is its twin.
	/// </summary>
	internal abstract class ExpressionVisitorBase
	{
		public abstract bool Matches(SqlExpression expression, SqlExpression parent);

		public abstract SqlExpression Replace(SqlExpression expression, SqlExpression parent);
	}

	internal static partial class CriteriaChecks
	{
		/// <summary>
		/// The expression with the matcher's replacement put for each part it matches, from the top down (a matched part
		/// is not descended into; EXISTS sub-queries neither): the sides of AND/OR, comparisons and NOT, the left side of
		/// IN (SELECT ...), formula arguments and operation operands. A node is rebuilt only when a part of it changed,
		/// so the same instance comes back when nothing matched. 087's SqlRewriteHelpers.RewriteExpression is its twin.
		/// </summary>
		public static SqlExpression a(SqlExpression expression, SqlExpression parent, ExpressionVisitorBase matcher)
		{
			if (matcher.Matches(expression, parent))
			{
				return matcher.Replace(expression, parent);
			}
			if (expression is SqlCondition)
			{
				SqlCondition condition = (SqlCondition)expression;
				SqlExpression left = a(condition.GetLeft(), expression, matcher);
				SqlExpression right = a(condition.GetRight(), expression, matcher);
				return left != condition.GetLeft() || right != condition.GetRight() ? new SqlCondition(left, condition.GetLogicOp(), right) : expression;
			}
			if (expression is SqlConditionInSelect)
			{
				SqlConditionInSelect inSelect = (SqlConditionInSelect)expression;
				SqlExpression left = a(inSelect.GetLeft(), expression, matcher);
				return left != inSelect.GetLeft() ? new SqlConditionInSelect(left, inSelect.GetRightQuery(), inSelect.IsAll(), inSelect.GetOperator()) : expression;
			}
			if (expression is SqlConditionNot)
			{
				SqlExpression inner = ((SqlConditionNot)expression).GetCondition();
				SqlExpression rewritten = a(inner, expression, matcher);
				return rewritten != inner ? new SqlConditionNot(rewritten) : expression;
			}
			if (expression is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)expression;
				SqlExpression left = a(criteria.GetLeft(), expression, matcher);
				SqlExpression right = a(criteria.GetRight(), expression, matcher);
				return left != criteria.GetLeft() || right != criteria.GetRight() ? new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right, criteria.GetEscape()) : expression;
			}
			if (expression is SqlFormulaColumn)
			{
				SqlFormulaColumn formula = (SqlFormulaColumn)expression;
				SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
				bool changed = false;
				foreach (SqlExpression parameter in formula.GetParameters())
				{
					SqlExpression rewritten = a(parameter, expression, matcher);
					changed |= rewritten != parameter;
					parameters.Add(rewritten);
				}
				return changed ? new SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), parameters, formula.GetOverClause()) : expression;
			}
			if (expression is SqlOperationColumn)
			{
				SqlOperationColumn column = (SqlOperationColumn)expression;
				SqlExpression rewritten = Operation((SqlOperationExpression)column.GetExpr(), expression, matcher);
				return rewritten != column.GetExpr() ? new SqlOperationColumn(column.GetAlias(), (SqlOperationExpression)rewritten) : expression;
			}
			if (expression is SqlOperationExpression)
			{
				return Operation((SqlOperationExpression)expression, parent, matcher);
			}
			return expression;
		}

		private static SqlExpression Operation(SqlOperationExpression operation, SqlExpression parent, ExpressionVisitorBase matcher)
		{
			SqlExpression left = a(operation.GetLeft(), operation, matcher);
			SqlExpression right = a(operation.GetRight(), operation, matcher);
			return left != operation.GetLeft() || right != operation.GetRight() ? new SqlOperationExpression(operation.GetOperator(), left, right) : operation;
		}

		/// <summary>
		/// The join chain from table with joinTable joined at its end (type, outer, each, condition); each table on the way
		/// is rebuilt, the given ones are not changed. 087's SqlRewriteHelpers.AddJoin is its twin.
		/// </summary>
		public static SqlTable p(SqlTable table, SqlTable joinTable, JoinType joinType, bool outer, bool each, SqlConditionNode condition)
		{
			SqlJoin join = table.GetJoin();
			SqlJoin newJoin = join != null
				? new SqlJoin(join.GetJoinType(), p(join.GetTable(), joinTable, joinType, outer, each, condition), join.GetCondition(), join.IsEach(), join.HasOuter())
				: new SqlJoin(joinType, joinTable, condition, each, outer);
			return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), newJoin, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
		}
	}

	internal sealed partial class ColumnQualifierRewriter
	{
		internal sealed partial class ResolutionContext
		{
			public override bool Matches(SqlExpression expression, SqlExpression parent) => CanQualify(expression, parent);
			public override SqlExpression Replace(SqlExpression expression, SqlExpression parent) => QualifyColumn(expression, parent);
		}
	}

	internal sealed partial class ClauseAliasResolver
	{
		internal sealed partial class AliasResolver
		{
			public override bool Matches(SqlExpression expression, SqlExpression parent) => IsAliasReference(expression, parent);
			public override SqlExpression Replace(SqlExpression expression, SqlExpression parent) => ReplaceAliasReference(expression, parent);
		}
	}

	internal sealed partial class ClauseFormulaResolver
	{
		internal sealed partial class FormulaMatcher
		{
			public override bool Matches(SqlExpression expression, SqlExpression parent) => MatchesFormula(expression, parent);
			public override SqlExpression Replace(SqlExpression expression, SqlExpression parent) => ReplaceWithColumn(expression, parent);
		}
	}
}

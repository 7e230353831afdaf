// FilterSpec, the driver's formula builder: ProviderConnection.GetFormulaBuilder gives its shared d, SelectBinder
// its Instance, WrapperResultSet, StatementColumnResolver, ResultSetBuilder and AlterColumnDialect.cs build with one, and
// JsonFormulaBuilder and MetadataFormulaFactory override its CreateFormula of a constant and of a function column. It follows
// 087's readable twin FormulaBuilder2: a parsed expression made a formula, each operand built before its parent, the
// first matching kind winning. The functions are those that 088 holds formulas for, as 089's twin FormulaFactory builds the
// same set: CASE as [operand, when1, then1, ..., else?] (CaseFormula with its WhenClauses), MOD, ABS and POWER, any other
// name a formula of the function that the evaluation context resolves (FormulaBase2, 087's FunctionFormula); an interval
// is 088's IntervalFormula.
using EvdeFen.Sql;

namespace DataAccess
{
	internal class FilterSpec : IFormulaBuilder
	{
		public static FilterSpec Instance = new FilterSpec();

		/// <summary>The shared builder under the name ProviderConnection.GetFormulaBuilder reads it by.</summary>
		public static FilterSpec d = Instance;

		public IFormula Build(SqlExpression expr)
		{
			if (expr is SqlValueExpression)
			{
				return new ValueFormula(expr.Evaluate());
			}
			if (expr is SqlOperationExpression)
			{
				SqlOperationExpression operation = (SqlOperationExpression)expr;
				IFormula left = Build(operation.GetLeft());
				SqlOperationType operator_ = operation.GetOperator();
				IFormula right = Build(operation.GetRight());
				return new ArithmeticFormula(left, operator_, right);
			}
			if (expr is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)expr;
				// A FALSE comparison is a constant: its sides are never built.
				if (criteria.GetOperator() == ComparisonType.FALSE)
				{
					return new ValueFormula(new SqlValue(SqlValueType.BOOLEAN, "FALSE"));
				}
				IFormula left = Build(criteria.GetLeft());
				ComparisonType operator_ = criteria.GetOperator();
				// IN (...) keeps one formula per item.
				if (criteria.GetRight() is SqlExpressionList)
				{
					SqlExpression[] items = ((SqlExpressionList)criteria.GetRight()).GetExprList();
					ItemList2<IFormula> rights = new ItemList2<IFormula>(items.Length);
					for (int i = 0; i < items.Length; i++)
					{
						rights.Add(Build(items[i]));
					}
					return new ComparisonFormula(left, operator_, rights);
				}
				return new ComparisonFormula(left, operator_, Build(criteria.GetRight()));
			}
			if (expr is SqlFormulaColumn)
			{
				return CreateFormula((SqlFormulaColumn)expr);
			}
			if (expr is SqlGeneralColumn)
			{
				return new ColumnFormula((SqlGeneralColumn)expr);
			}
			if (expr is SqlConstantColumn)
			{
				return CreateFormula((SqlConstantColumn)expr);
			}
			// An operation column adds no node of its own: its inner expression is built.
			if (expr is SqlOperationColumn)
			{
				return Build(((SqlOperationColumn)expr).GetExpr());
			}
			if (expr is SqlConditionNot)
			{
				return new NotFormula(Build(((SqlConditionNot)expr).GetCondition()));
			}
			if (expr is SqlCondition)
			{
				SqlCondition condition = (SqlCondition)expr;
				IFormula left = Build(condition.GetLeft());
				SqlLogicalOperator operator_ = condition.GetLogicOp();
				IFormula right = Build(condition.GetRight());
				return new LogicalFormula(left, operator_, right);
			}
			if (expr is SqlSubQueryColumn)
			{
				return new SubQueryFormula((SqlSubQueryColumn)expr);
			}
			if (expr is SqlSubQueryExpression)
			{
				return new SubQueryFormula(new SqlSubQueryColumn((SqlSubQueryExpression)expr));
			}
			if (expr is SqlIntervalExpression)
			{
				return new IntervalFormula((SqlIntervalExpression)expr);
			}
			if (expr is SqlLiteralExpression)
			{
				return new StringLiteralFormula(((SqlLiteralExpression)expr).GetLiteralValue());
			}
			if (expr is SqlConditionExists)
			{
				// EXISTS is read as a column that holds the sub-query's result.
				return new ColumnFormula(new SqlSubQueryColumn(new SqlSubQueryExpression(((SqlConditionExists)expr).GetSubQuery())));
			}
			if (expr == null)
			{
				return null;
			}
			throw ErrorFactory.Create("Formula", "Unsupported expression.");
		}

		/// <summary>A constant column's value (087's BuildConstant).</summary>
		protected internal virtual IFormula CreateFormula(SqlConstantColumn column)
		{
			return new ValueFormula(column.Evaluate());
		}

		/// <summary>A function column (087's BuildFormulaColumn).</summary>
		protected internal virtual IFormula CreateFormula(SqlFormulaColumn column)
		{
			string name = column.GetColumnName();
			if (StringUtil.Iq("CASE", name))
			{
				return CreateCase(column);
			}
			SqlCollection<SqlExpression> parameters = column.GetParameters();
			ItemList2<IFormula> formulas = new ItemList2<IFormula>(parameters.Size());
			for (int i = 0; i < parameters.Size(); i++)
			{
				formulas.Add(Build(parameters.Get(i)));
			}
			// 087's BuildFormulaColumn: CAST first (ConstantFormula, 087's CastFormula)
			if (StringUtil.Iq("CAST", name))
			{
				return new ConstantFormula(column, formulas);
			}
			if (StringUtil.Iq("MOD", name))
			{
				return new ModFormula(column, formulas);
			}
			if (StringUtil.Iq("ABS", name))
			{
				return new AbsFormula(column, formulas);
			}
			if (StringUtil.Iq("POWER", name))
			{
				return new PowerFormula(column, formulas);
			}
			return new FormulaBase2(column, name, formulas);
		}

		/// <summary>[initial, when1, then1, when2, then2, ..., else?]: a null first item is a searched CASE (087's BuildCaseFormula).</summary>
		private IFormula CreateCase(SqlFormulaColumn column)
		{
			SqlCollection<SqlExpression> parameters = column.GetParameters();
			if (parameters.Size() == 0)
			{
				throw ErrorFactory.Create("Formula", "Invalid CASE clause.");
			}
			IFormula initial = parameters.Get(0) == null ? null : Build(parameters.Get(0));
			ItemList2<WhenClause> clauses = new ItemList2<WhenClause>((parameters.Size() - 1) / 2);
			int i = 1;
			while (i + 1 < parameters.Size())
			{
				IFormula when = Build(parameters.Get(i++));
				clauses.Add(new WhenClause(when, Build(parameters.Get(i++))));
			}
			// One slot left over is the ELSE, which CaseFormula evaluates when no WHEN matches.
			IFormula otherwise = i < parameters.Size() ? Build(parameters.Get(i)) : null;
			return new CaseFormula(column, initial, clauses, otherwise);
		}
	}
}

using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's CaseFormula
	/// <summary>
	/// Evaluates CASE locally unless the function is server-side, in which case the provider's
	/// column is read.
	/// </summary>
	internal sealed class CaseFormula : FormulaWithFunction
	{
		private readonly IFormula initialExpression;

		private readonly SqlFunctions.ItemList<ConditionalFormula> whenExpressions;

		private readonly IFormula elseExpression;

		private ResultDataType cachedType;

		public CaseFormula(SqlFormulaColumn formatColumn, IFormula initialExpr, SqlFunctions.ItemList<ConditionalFormula> whenExpressions, IFormula elseExpr)
			: base(formatColumn, "CASE", null)
		{
			initialExpression = initialExpr;
			this.whenExpressions = whenExpressions;
			elseExpression = elseExpr;
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet rs)
		{
			if (GetFunction(context).IsServerSideFunction())
			{
				ColumnInfo metadata = context.GetMetadata(column);
				if (metadata == null)
				{
					throw ErrorFactory2.a("Formula", "Unable to find the '{0}' column in the ResultSet.", column.GetAlias());
				}
				return rs.GetValue(metadata.GetOrdinal());
			}
			object obj = EvaluateCase(context, rs);
			if (obj == null)
			{
				return null;
			}
			ResultDataType resultDataType = GetResultDataType(context);
			return context.GetConverter().GetValueAsObject(obj, resultDataType.DataType, resultDataType.Scale, null);
		}

		/// <summary>
		/// The type is promoted across all THEN results and then the ELSE; at least one WHEN is
		/// required.
		/// </summary>
		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				int num = 0;
				while (num < whenExpressions.CM())
				{
					ResultDataType resultDataType = whenExpressions.hx(num).GetResultDataType(context);
					if (cachedType == null || TypePrecedence.IsHigherPrecedence(cachedType.DataType, resultDataType.DataType))
					{
						cachedType = resultDataType;
					}
					num++;
				}
				if (cachedType == null)
				{
					throw ErrorFactory2.a("Formula", "Unable to read the WHEN expression.");
				}
				if (elseExpression != null)
				{
					ResultDataType resultDataType2 = elseExpression.GetResultDataType(context);
					if (TypePrecedence.IsHigherPrecedence(cachedType.DataType, resultDataType2.DataType))
					{
						cachedType = resultDataType2;
					}
				}
			}
			return cachedType;
		}

		public override bool ResultIsConstant()
		{
			// Always reports non-constant, so CASE is never pre-evaluated.
			return false;
		}

		private object EvaluateCase(FormulaEvaluationContext context, IResultSet rs)
		{
			bool setInitial;
			object initial;
			if (initialExpression != null)
			{
				initial = initialExpression.Evaluate(context, rs);
				setInitial = true;
			}
			else
			{
				initial = null;
				setInitial = false;
			}
			if (whenExpressions != null)
			{
				for (int num = 0; num < whenExpressions.CM(); num++)
				{
					ConditionalFormula when = whenExpressions.hx(num);
					// A simple CASE compares the initial value to each WHEN value for equality; a
					// searched CASE tests each WHEN as a condition.
					if (setInitial)
					{
						object obj2 = when.GetCondition().Evaluate(context, rs);
						if (context.GetComparer().Compare(initial, obj2, ComparisonType.EQUAL))
						{
							return when.GetResult().Evaluate(context, rs);
						}
					}
					else
					{
						object obj = when.Evaluate(context, rs);
						// NoMatch marks a WHEN that did not hold, so a real null result still ends
						// the search.
						if (ConditionalFormula.NoMatch != obj)
						{
							return obj;
						}
					}
				}
			}
			if (elseExpression != null)
			{
				return elseExpression.Evaluate(context, rs);
			}
			// No matching branch and no ELSE yields null.
			return null;
		}
	}
}

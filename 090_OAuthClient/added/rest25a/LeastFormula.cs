using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's LeastFormula
	/// <summary>
	/// The result takes the highest-precedence argument type, as in GREATEST, not the type of the
	/// smallest value.
	/// </summary>
	internal sealed class LeastFormula : FormulaWithFunction
	{
		private ResultDataType cachedType;

		public LeastFormula(SqlFormulaColumn functionName, SqlFunctions.ItemList<IFormula> parameters)
			: base(functionName, "LEAST", parameters)
		{
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet rs)
		{
			object obj = base.Evaluate(context, rs);
			if (obj == null)
			{
				return null;
			}
			ResultDataType resultDataType = GetResultDataType(context);
			return context.GetConverter().GetValueAsObject(obj, resultDataType.DataType, resultDataType.Scale, null);
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				int num = ArgumentCount();
				for (int i = 0; i < num; i++)
				{
					ResultDataType resultDataType = GetArgument(i).GetResultDataType(context);
					// The same promotion rule as GREATEST is used, so LEAST and GREATEST over the
					// same arguments share a type.
					if (cachedType == null || TypePrecedence.IsHigherPrecedence(cachedType.DataType, resultDataType.DataType))
					{
						cachedType = resultDataType;
					}
				}
				if (cachedType == null)
				{
					// Reached only with no arguments.
					throw ErrorFactory2.a("Formula", "Invalid LEAST expression.");
				}
			}
			return cachedType;
		}
	}

}

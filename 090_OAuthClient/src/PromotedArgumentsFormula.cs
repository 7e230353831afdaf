using EvdeFen.Sql;

namespace OAuthClient
{
	// What 087's GreatestFormula and LeastFormula have alike, written once for the two.
	/// <summary>
	/// The result takes the highest-precedence argument type, and the value is converted to it.
	/// </summary>
	internal abstract class PromotedArgumentsFormula : FormulaWithFunction
	{
		private readonly string name;

		private ResultDataType cachedType;

		protected PromotedArgumentsFormula(SqlFormulaColumn functionName, string name, SqlFunctions.ItemList<IFormula> parameters)
			: base(functionName, name, parameters)
		{
			this.name = name;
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
					// An argument replaces the current type when it outranks it, e.g. mixing types
					// 11 and 8 yields 8 if 8 has higher precedence.
					if (cachedType == null || TypePrecedence.IsHigherPrecedence(cachedType.DataType, resultDataType.DataType))
					{
						cachedType = resultDataType;
					}
				}
				if (cachedType == null)
				{
					// Reached only with no arguments.
					throw ErrorFactory2.a("Formula", "Invalid " + name + " expression.");
				}
			}
			return cachedType;
		}
	}

}

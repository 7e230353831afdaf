using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's NegateFormula
	/// <summary>
	/// The result type is the first argument's type; at least one argument is required.
	/// </summary>
	internal sealed class NegateFormula : FormulaWithFunction
	{
		private ResultDataType cachedType;

		public NegateFormula(SqlFormulaColumn functionName, SqlFunctions.ItemList<IFormula> parameters)
			: base(functionName, "NEGATE", parameters)
		{
		}

		public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
		{
			if (cachedType == null)
			{
				cachedType = GetArgument(0).GetResultDataType(context);
			}
			return cachedType;
		}
	}

}

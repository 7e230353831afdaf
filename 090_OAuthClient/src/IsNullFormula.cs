using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's IsNullFormula
	internal sealed class IsNullFormula : FormulaWithFunction
	{
		private ResultDataType cachedType;

		public IsNullFormula(SqlFormulaColumn formatColumn, SqlFunctions.ItemList<IFormula> parameters)
			: base(formatColumn, "ISNULL", parameters)
		{
		}

		/// <summary>
		/// A null result stays null and is not converted.
		/// </summary>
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

		/// <summary>
		/// The result type follows the first argument only; later fallback arguments are converted
		/// to it.
		/// </summary>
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

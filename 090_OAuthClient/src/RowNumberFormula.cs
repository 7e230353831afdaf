using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's RowNumberFormula
	/// <summary>
	/// Returns the context's row count as the row number, ignoring any arguments; the context must
	/// be a FormulaContext.
	/// </summary>
	internal sealed class RowNumberFormula : FormulaWithFunction
	{
		public RowNumberFormula(SqlFormulaColumn functionName, SqlFunctions.ItemList<IFormula> parameters)
			: base(functionName, "_ROW_NUMBER_", parameters)
		{
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet rs)
		{
			return ((FormulaContext) context).RowCount();
		}
	}

}

/*
 * Returns the row count kept by the evaluation context as the value of _ROW_NUMBER_, ignoring its
 * arguments. The context must be a ProviderFormulaContext, or the cast throws.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class RowNumberFormula : FunctionFormula
	{
		public RowNumberFormula(SqlFormulaColumn functionName, ItemList<IFormula> parameters)
			: base(functionName, "_ROW_NUMBER_", parameters)
		{
		}

		public override object Evaluate(FormulaEvaluationContext context, IResultSet rs)
		{
			return ((ProviderFormulaContext) context).RowCount();
		}
	}

}

/*
 * Function named _ROW_NUMBER_ whose Evaluate always returns -1 and which reports that it cannot be
 * pre-evaluated.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class RowNumberFunction : SqlFunctionBase
	{
		public RowNumberFunction() : base("_ROW_NUMBER_", 11, 0, 1)
		{
		}
		
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			return -1;
		}
		
		public override bool IsPreEvaluatable()
		{
			return false;
		}
	}
}

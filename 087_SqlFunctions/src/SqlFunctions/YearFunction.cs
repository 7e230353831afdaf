/*
 * Returns the year of its argument after converting it to a DateValue through the shared
 * converter, or null for a null argument.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class YearFunction : SqlFunctionBase
	{
		public YearFunction() : base("YEAR", 11, 1, 1)
		{
		}
		
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			ValidateArgCount(args);
			if (IsNullValue(args[0]))
			{
				return null;
			}
			return SqlFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], new DateValue()).GetYear();
		}
	}
}

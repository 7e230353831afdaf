/*
 * Uppercases its argument's text with ToUpper, which follows the current culture; a null argument
 * yields null rather than an empty string.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class UpperFunction : SqlFunctionBase
	{
		public UpperFunction() : base("UPPER", 16, 1, 1)
		{
		}
		
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			ValidateArgCount(args);
			if (IsNullValue(args[0]))
			{
				return null;
			}
			return SqlFunctionBase.Converter.GetValueAsString(args[0], "").ToUpper();
		}
	}
}

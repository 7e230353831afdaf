/*
 * Returns the UTF-16 code of the first character of its argument's text as an int. A null argument
 * or empty text gives 0.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class UnicodeFunction : SqlFunctionBase
	{
		public UnicodeFunction() : base("UNICODE", 11, 1, 1)
		{
		}
		
		public override object Evaluate(FunctionEvaluationContext context, object[] args)
		{
			ValidateArgCount(args);
			if (IsNullValue(args[0]))
			{
				return 0;
			}
			string text = SqlFunctionBase.Converter.GetValueAsString(args[0], null);
			if (string.IsNullOrEmpty(text))
			{
				return 0;
			}
			return (int)text[0];
		}
	}
}

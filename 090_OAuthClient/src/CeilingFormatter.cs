/*
 * Provides CEILING. Evaluate needs at least one argument, passes the first with a one-slot double
 * array to NumberParser.S, calls B when S returns false, and returns the text of NumberParser.W
 * applied to value[0].
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class CeilingFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		public string Info()
		{
			return "<mirorel:info title='CEILING ( numeric_expression )' desc='Returns the smallest integer greater than or equal to the specified numeric expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			// Only the lower bound on the argument count is checked, so every argument after the
			// first is ignored.
			if (args.Length < 1)
			{
				throw SqlErrors.Y("CEILING", "At least one parameter is required.", System.Array.Empty<object>());
			}
			double[] value = new double[1];
			if (!NumberParser.S(args[0], value))
			{
				NumberParser.B("CEILING", args[0]);
			}
			return string.Concat((object)NumberParser.W(value[0]));
		}
	}
}

/*
 * Gives the ABS function to the MIRORELFormatter interface. Info returns a fixed XML description.
 * Evaluate accepts exactly one argument, passes it with a one-slot double array to NumberParser.S,
 * calls B when S returns false, and returns Math.Abs of value[0] as text.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class AbsFormatter2 : FunctionBase, MelmeTro.MIRORELFormatter
	{
		public string Info()
		{
			return "<mirorel:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw SqlErrors.Y("ABS", "You must set one parameter.", System.Array.Empty<object>());
			}
			double[] value = new double[1];
			if (!NumberParser.S(args[0], value))
			{
				NumberParser.B("ABS", args[0]);
			}
			// string.Concat formats the boxed double with its culture-sensitive ToString, so -2.5
			// gives "2.5" in a culture that uses a period as decimal mark.
			return string.Concat((object)System.Math.Abs(value[0]));
		}
	}
}

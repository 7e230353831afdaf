/*
 * Implements SIN: the single argument is parsed as a double angle in radians, and Math.Sin of it
 * is returned as text.
 */
using System;
namespace SqlFunctions
{
	internal class SinFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' /><output desc='The trigonometric sine.' xs:type='double'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// Exactly one argument is accepted.
			if (a.Length != 1)
			{
				throw LocalizedMessages.CreateException("SIN", "You must set one parameter.");
			}
			var array = new double[1];
			if (!NumericHelper.TryParseDouble(a[0], array))
			{
				NumericHelper.ThrowCastToNumber("SIN", a[0]);
			}
			// Math.Sin returns NaN for infinite input, and that is returned as text rather than as
			// an error.
			return string.Concat(Math.Sin(array[0]));
		}
	}
}

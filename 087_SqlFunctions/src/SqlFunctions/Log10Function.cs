/*
 * Implements LOG10: parses the first argument as a double and returns Math.Log10 of it as text via
 * string.Concat.
 */
using System;
namespace SqlFunctions
{
	internal class Log10Function : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='LOG10 ( float_expression )' desc='Returns the base-10 logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The base 10 logarithm of the specified float expression.' xs:type='double'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// Only a lower bound is checked, so arguments after the first are ignored.
			if (a.Length < 1)
			{
				throw LocalizedMessages.CreateException("LOG10", "You must set one parameter.");
			}
			var array = new double[1];
			if (!NumericHelper.TryParseDouble(a[0], array))
			{
				NumericHelper.ThrowCastToNumber("LOG10", a[0]);
			}
			// Math.Log10 gives NaN for negatives and -Infinity for zero, and these come back as
			// text rather than as errors.
			return string.Concat(Math.Log10(array[0]));
		}
	}
}

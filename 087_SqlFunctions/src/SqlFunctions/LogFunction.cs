/*
 * Implements LOG with an optional base using the change-of-base rule ln(x)/ln(base). The base
 * defaults to e, so a single argument yields the natural logarithm.
 */
using System;
namespace SqlFunctions
{
	internal class LogFunction : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='LOG ( float_expression [, base ] )' desc='Returns the natural logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='base' desc='The optional integer argument that sets the base for the logarithm.'/><output desc='The natural logarithm.' xs:type='double'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			if (a.Length < 1)
			{
				throw LocalizedMessages.CreateException("LOG", "At least one parameter is required.");
			}
			var array = new double[1];
			if (!NumericHelper.TryParseDouble(a[0], array))
			{
				NumericHelper.ThrowCastToNumber("LOG", a[0]);
			}
			double value = array[0];
			// With the default base, Math.Log(logBase) is 1 and the division leaves ln(value)
			// unchanged.
			double logBase = 2.718281828459045;
			if (a.Length > 1)
			{
				// The same array is reused for the base. value was copied out first, so it is not
				// overwritten.
				if (!NumericHelper.TryParseDouble(a[1], array))
				{
					NumericHelper.ThrowCastToNumber("LOG", a[1]);
				}
				logBase = array[0];
			}
			// For example, LOG(8, 2) gives ln 8 / ln 2 = 3, up to rounding. A base of 1 divides by
			// zero and yields infinity or NaN.
			return string.Concat(Math.Log(value) / Math.Log(logBase));
		}
	}
}

/*
 * Implements POWER by parsing both arguments as doubles and returning Math.Pow of them as text.
 */
using System;
namespace SqlFunctions
{
	internal class PowerFunction : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='POWER ( float_expression , y )' desc='Returns the value of the specified expression raised to the specified power.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='y' desc='The power to raise float_expression to.' required='true' /><output desc='The value of the specified expression raised to the specified power.' xs:type='double'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			if (a.Length != 2)
			{
				throw LocalizedMessages.CreateException("POWER", "Two parameters are required.");
			}
			// One array is reused for both parses. The base is copied into baseValue before the
			// second parse overwrites array[0].
			var array = new double[1];
			if (!NumericHelper.TryParseDouble(a[0], array))
			{
				NumericHelper.ThrowCastToNumber("POWER", a[0]);
			}
			double baseValue = array[0];
			if (!NumericHelper.TryParseDouble(a[1], array))
			{
				NumericHelper.ThrowCastToNumber("POWER", a[1]);
			}
			double exponent = array[0];
			// Math.Pow's special cases pass straight through. For example, POWER(-8, 0.333) is NaN
			// and POWER(0, -1) is Infinity, both returned as text.
			return string.Concat(Math.Pow(baseValue, exponent));
		}
	}
}

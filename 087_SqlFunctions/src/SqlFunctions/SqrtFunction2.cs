/*
 * Implements SQRT: the first argument is parsed as a double, and Math.Sqrt of it is returned as
 * text.
 */
using System;
namespace SqlFunctions
{
	internal class SqrtFunction2 : FunctionBase, TableLoader
	{
		internal static byte[] ByteBuffer;

		public string GetInfo()
		{
			return "<mirorel:info title='SQRT ( float_expression )' desc='Returns the square root of the specified float value.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square root of the specified float expression.' xs:type='double'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// Only the lower bound on the argument count is checked; extras are ignored.
			if (a.Length < 1)
			{
				throw LocalizedMessages.CreateException("SQRT", "You must set one parameter.");
			}
			var array = new double[1];
			if (!NumericHelper.TryParseDouble(a[0], array))
			{
				NumericHelper.ThrowCastToNumber("SQRT", a[0]);
			}
			// Math.Sqrt returns NaN for negative input, and that comes back as text instead of an
			// error.
			return string.Concat(Math.Sqrt(array[0]));
		}
	}
}

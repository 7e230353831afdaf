/*
 * Implements SIGN by parsing one double and returning "1", "0" or "-1" as text.
 */
namespace SqlFunctions
{
	internal class SignFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='SIGN ( numeric_expression )' desc='Returns the positive sign (1), 0, or negative sign (-1) of the specified expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate data type except for the bit data type.' required='true' /><output desc='The positive sign (1) , 0, or negative sign (-1).' xs:type='int'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			if (a.Length != 1)
			{
				throw LocalizedMessages.CreateException("SIGN", "You must set one parameter.");
			}
			var array = new double[1];
			if (!NumericHelper.TryParseDouble(a[0], array))
			{
				NumericHelper.ThrowCastToNumber("SIGN", a[0]);
			}
			// A value of -0.0 compares equal to 0.0 and also returns "0".
			if (array[0] == 0.0)
			{
				return "0";
			}
			if (array[0] < 0.0)
			{
				return "-1";
			}
			return "1";
		}
	}
}

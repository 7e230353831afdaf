/*
 * Implements SQUARE by parsing one double and multiplying it by itself.
 */
namespace SqlFunctions
{
	internal class SquareFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='SQUARE ( float_expression )' desc='Returns the square of the specified float value.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square of the specified float value.' xs:type='double'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// Extra arguments are ignored; only a missing first one is an error.
			if (a.Length < 1)
			{
				throw LocalizedMessages.CreateException("SQUARE", "You must set one parameter.");
			}
			var array = new double[1];
			if (!NumericHelper.TryParseDouble(a[0], array))
			{
				NumericHelper.ThrowCastToNumber("SQUARE", a[0]);
			}
			// Large inputs overflow to Infinity (1e200 squared, for example), which is returned as
			// its text.
			return string.Concat(array[0] * array[0]);
		}
	}
}

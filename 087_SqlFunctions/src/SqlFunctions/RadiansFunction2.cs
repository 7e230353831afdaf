/*
 * Implements RADIANS by parsing one double and returning NumericHelper.ToRadians of it as text.
 */
namespace SqlFunctions
{
	internal class RadiansFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='RADIANS ( float_expression )' desc='Returns the angle in radians of the angle in degrees.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The degrees of the angle as a float expression.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			// Only a missing argument is an error; extra arguments are ignored.
			if (a.Length < 1)
			{
				throw LocalizedMessages.CreateException("RADIANS", "You must set one parameter.");
			}
			var array = new double[1];
			// A value that TryParseDouble rejects is reported by ThrowCastToNumber with the
			// original text.
			if (!NumericHelper.TryParseDouble(a[0], array))
			{
				NumericHelper.ThrowCastToNumber("RADIANS", a[0]);
			}
			return string.Concat(NumericHelper.ToRadians(array[0]));
		}
	}
}

/*
 * Implements RAND. With no argument it returns NumericHelper.RandomValue(); otherwise it returns
 * NumericHelper.RandomFromSeed of the given seed, converted to text.
 */
namespace SqlFunctions
{
	internal class RandFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='RAND ( [ integer_seed ] )' desc='Returns a pseudorandom float value from 0 through 1, exclusive.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='seed' desc='The optional integer expression that specifies the seed value. If seed is not specified, a seed value at random will be assigned.' /><output desc='The random number generated.' xs:type='double'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			if (a.Length == 0)
			{
				return string.Concat(NumericHelper.RandomValue());
			}
			// Only the first argument is read. It must parse as an int and is widened to long for
			// the seed call.
			var array = new int[1];
			if (!NumericHelper.TryParseInt(a[0], array))
			{
				NumericHelper.ThrowCastToInteger("RAND", a[0]);
			}
			return string.Concat(NumericHelper.RandomFromSeed((long)array[0]));
		}
	}
}

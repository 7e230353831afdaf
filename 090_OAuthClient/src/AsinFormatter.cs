/*
 * Provides ASIN with the same steps as ACOS, but on a double. Evaluate takes exactly one argument,
 * uses NumberParser.S with B on failure, returns null outside -1 to 1, and otherwise returns the
 * arc sine in radians as text.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class AsinFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		public string Info()
		{
			return "<mirorel:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw SqlErrors.Y("ASIN", "You must set one parameter.", System.Array.Empty<object>());
			}
			double[] value = new double[1];
			if (!NumberParser.S(args[0], value))
			{
				NumberParser.B("ASIN", args[0]);
			}
			// The bounds are inclusive: 1 gives about 1.5708, while 1.0001 returns null rather
			// than the NaN that Math.Asin would produce for it.
			if (-1d > value[0] || value[0] > 1d)
			{
				return null;
			}
			return string.Concat((object)System.Math.Asin(value[0]));
		}
	}
}

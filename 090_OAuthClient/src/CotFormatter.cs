/*
 * Provides COT with the same argument checks as COS, returning the cosine divided by the sine of
 * the angle in radians as text.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class CotFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		public string Info()
		{
			return "<mirorel:info title='COT ( float_expression )' desc='Returns the trigonometric cotangent of the angle in radians specified by float_expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression of the angle in radians.' required='true' /><output desc='Returns the trigonometric cotangent of the angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length < 1)
			{
				throw SqlErrors.Y("COT", "You must set one parameter.", System.Array.Empty<object>());
			}
			double[] value = new double[1];
			if (!NumberParser.S(args[0], value))
			{
				NumberParser.B("COT", args[0]);
			}
			// This is double division, so an angle whose sine is exactly 0, such as 0, yields
			// positive infinity instead of an exception; pi/4 gives about 1.
			return string.Concat((object)(System.Math.Cos(value[0]) / System.Math.Sin(value[0])));
		}
	}
}

/*
 * Provides ATN2. Exactly two arguments are read in turn as y and x through NumberParser.S, and a
 * negative value for either leads to a call to j with the function name and its raw text. The
 * result is Math.Atan2(y, x) as text.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class Atn2Formatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		public string Info()
		{
			return "<mirorel:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw SqlErrors.Y("ATN2", "Two parameters are required.", System.Array.Empty<object>());
			}
			double[] value = new double[1];
			if (!NumberParser.S(args[0], value))
			{
				NumberParser.B("ATN2", args[0]);
			}
			if (value[0] < 0d)
			{
				NumberParser.j("ATN2", args[0]);
			}
			// The one-slot array is reused for the second argument, so y has to be copied out here
			// before S runs again and replaces value[0].
			double y = value[0];
			if (!NumberParser.S(args[1], value))
			{
				NumberParser.B("ATN2", args[1]);
			}
			if (value[0] < 0d)
			{
				NumberParser.j("ATN2", args[1]);
			}
			double x = value[0];
			// Atan2 takes y first, matching the argument order: y = 1 and x = 1 give about 0.7854,
			// and y = 0 with x = 0 gives 0.
			return string.Concat((object)System.Math.Atan2(y, x));
		}
	}
}

/*
 * Provides ATAN. Evaluate requires exactly one argument, passes it with a one-slot double array to
 * NumberParser.S, calls B when S returns false, and returns Math.Atan of value[0] as text.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class AtanFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		public string Info()
		{
			return "<mirorel:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw SqlErrors.Y("ATAN", "You must set one parameter.", System.Array.Empty<object>());
			}
			double[] value = new double[1];
			if (!NumberParser.S(args[0], value))
			{
				NumberParser.B("ATAN", args[0]);
			}
			// No range check is needed because every input has an arc tangent within -pi/2 to
			// pi/2; 1 gives about 0.7854.
			return string.Concat((object)System.Math.Atan(value[0]));
		}
	}
}

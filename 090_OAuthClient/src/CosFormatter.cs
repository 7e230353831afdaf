/*
 * Provides COS. Evaluate needs at least one argument, passes the first with a one-slot double
 * array to NumberParser.S, calls B when S returns false, and returns the cosine of that angle in
 * radians as text.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class CosFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		public string Info()
		{
			return "<mirorel:info title='COS ( float_expression )' desc='Returns the trigonometric cosine of the specified angle in radians in the specified expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression of the specified angle in radians.' required='true' /><output desc='The trigonometric cosine of the angle.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			// Only a missing argument is rejected; any extra arguments are ignored, and 0 yields
			// "1".
			if (args.Length < 1)
			{
				throw SqlErrors.Y("COS", "You must set one parameter.", System.Array.Empty<object>());
			}
			double[] value = new double[1];
			if (!NumberParser.S(args[0], value))
			{
				NumberParser.B("COS", args[0]);
			}
			return string.Concat((object)System.Math.Cos(value[0]));
		}
	}
}

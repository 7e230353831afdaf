/*
 * Provides ACOS. Evaluate accepts exactly one argument and passes it with a one-slot float array
 * to NumberParser.M, calling H when that returns false. It returns the arc cosine in radians as
 * text, or null for values outside -1 to 1.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class AcosFormatter : FunctionBase, MelmeTro.MIRORELFormatter
	{
		public string Info()
		{
			return "<mirorel:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw SqlErrors.Y("ACOS", "You must set one parameter.", System.Array.Empty<object>());
			}
			float[] value = new float[1];
			if (!NumberParser.M(args[0], value))
			{
				NumberParser.H("ACOS", args[0]);
			}
			// The inclusive range test runs on the float value, before any conversion to double:
			// 1.5 returns null, 1 gives "0" and -1 gives pi.
			if (-1f > value[0] || value[0] > 1f)
			{
				return null;
			}
			return string.Concat((object)System.Math.Acos((double)value[0]));
		}
	}
}

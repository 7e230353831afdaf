/*
 * Implements EXP by parsing one argument as a float and raising Euler's number to it with
 * Math.Pow.
 */
using System;
namespace SqlFunctions
{
	internal class ExpFunction : FunctionBase, TableLoader
	{
		public ExpFunction()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='EXP ( float_expression )' desc='Returns the exponential value of the specified float expression. For example, EXP(LOG(20)) is 20.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression.' req=true /><output desc='The exponent of the float expression.' xs:type='float''/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			// Because the argument is parsed into a float, the exponent keeps only single
			// precision before it is widened to double. For example, 0.1 becomes about
			// 0.10000000149.
			float[] value = new float[1];
			if (args.Length != 1)
			{
				throw LocalizedMessages.CreateException("EXP", "You must set one parameter.");
			}
			if (!NumericHelper.TryParseFloat(args[0], value))
			{
				NumericHelper.ThrowCastToFloat("EXP", args[0]);
			}
			return string.Concat(Math.Pow(2.718281828459045, (double)value[0]));
		}
	}
}

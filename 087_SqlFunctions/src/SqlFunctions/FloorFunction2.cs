/*
 * Implements FLOOR by parsing one argument as a double, rounding it down with Math.Floor,
 * converting it with NumericHelper.ToLong and returning the result as text.
 */
using System;
namespace SqlFunctions
{
	internal class FloorFunction2 : FunctionBase, TableLoader
	{
		public FloorFunction2()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='FLOOR ( numeric_expression )' desc='Returns the largest integer less than or equal to the numeric expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The largest integer less than or equal to the specified number.' xs:type='int'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			double[] value = new double[1];
			if (args.Length != 1)
			{
				throw LocalizedMessages.CreateException("FLOOR", "You must set one parameter.");
			}
			if (!NumericHelper.TryParseDouble(args[0], value))
			{
				NumericHelper.ThrowCastToNumber("FLOOR", args[0]);
			}
			// Math.Floor rounds toward negative infinity, so 2.7 gives 2 and -2.5 gives -3. The
			// whole-number double is then handed to NumericHelper.ToLong.
			return string.Concat(NumericHelper.ToLong(Math.Floor(value[0])));
		}
	}
}

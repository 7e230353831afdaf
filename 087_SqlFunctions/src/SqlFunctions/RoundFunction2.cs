/*
 * Implements ROUND with an optional truncate mode. The digits after the '.' in the input text are
 * counted first. The value is rounded to that many digits, then rounded or floored to the
 * requested length. Finally it is printed with a format that keeps the input's count of decimals,
 * and ReplicateFunction2 builds the zeros of that format.
 */
using System;
namespace SqlFunctions
{
	internal class RoundFunction2 : FunctionBase, TableLoader
	{
		public string GetInfo()
		{
			return "<mirorel:info title='ROUND ( numeric_expression , integer_length [ ,function ] )' desc='Returns the numeric value rounded to the specified length or precision.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of a numeric data type.' required='true' /><input name='length' desc='The precision to round the numeric expression to.' required='true' /><input name='function' desc='The optional type of operation to perform. When the function parameter is omitted or has a value of 0 (default), numeric_expression is rounded. When a value other than 0 is specified, numeric_expression is truncated.' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></mirorel:info>";
		}

		public override string Invoke(string[] a)
		{
			if (a.Length < 2)
			{
				throw LocalizedMessages.CreateException("ROUND", "You must set at least two parameters.");
			}
			if (a.Length > 3)
			{
				throw LocalizedMessages.CreateException("ROUND", "You can set at most three parameters.");
			}
			// decimals is taken from the raw text, so "2.50" counts 2 and "2" counts 0, whatever
			// the parsed value is.
			int dot = a[0].IndexOf('.');
			int decimals = 0;
			if (dot > -1)
			{
				decimals = a[0].Substring(dot + 1).Length;
			}
			var values = new double[1];
			if (!NumericHelper.TryParseDouble(a[0], values))
			{
				NumericHelper.ThrowCastToNumber("ROUND", a[0]);
			}
			var lengths = new int[1];
			if (!NumericHelper.TryParseInt(a[1], lengths))
			{
				NumericHelper.ThrowCastToInteger("ROUND", a[1]);
			}
			// Any non-zero third argument switches to truncation; 0 or no third argument keeps
			// rounding.
			bool truncate = false;
			var modes = new int[1];
			if (a.Length > 2)
			{
				if (!NumericHelper.TryParseInt(a[2], modes))
				{
					NumericHelper.ThrowCastToInteger("ROUND", a[2]);
				}
				if (modes[0] != 0)
				{
					truncate = true;
				}
			}
			// The first pass uses the input's own decimal count. The second uses lengths[0], with
			// FloorToDigits for truncation and RoundToDigits otherwise.
			double rounded = NumericHelper.RoundToDigits(decimals, values[0]);
			if (truncate)
			{
				rounded = NumericHelper.FloorToDigits(lengths[0], rounded);
			}
			else
			{
				rounded = NumericHelper.RoundToDigits(lengths[0], rounded);
			}
			// "0" keeps a zero integer part, so 0.12 prints as "0.12" and not ".12".
			string format = "0";
			if (decimals > 0)
			{
				// For example, with 3 decimals the format becomes "0.000", so "2.345" rounded to 2
				// places prints as "2.350".
				format = format + "." + new ReplicateFunction2().Invoke(new string[]
				{
					"0",
					string.Concat(decimals)
				});
			}
			// ToString without a provider uses the current culture, so the decimal separator in
			// the result follows it.
			return rounded.ToString(format);
		}
	}
}

/*
 * Implements DEGREES by parsing one argument as a double, converting it with
 * NumericHelper.ToDegrees and returning the result as text.
 */
namespace SqlFunctions
{
	internal class DegreesFunction : FunctionBase, TableLoader
	{
		public DegreesFunction()
		{
		}

		public string GetInfoXml()
		{
			return "<mirorel:info title='DEGREES ( numeric_expression )' desc='Returns the angle in degrees for the angle specified in radians.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The angle in radians, an expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The angle in degrees for the angle specified in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Invoke(string[] args)
		{
			if (args.Length != 1)
			{
				throw LocalizedMessages.CreateException("DEGREES", "You must set one parameter.");
			}
			// One-element array that NumericHelper.TryParseDouble fills with the parsed number.
			double[] value = new double[1];
			if (!NumericHelper.TryParseDouble(args[0], value))
			{
				NumericHelper.ThrowCastToNumber("DEGREES", args[0]);
			}
			// string.Concat on a single double returns its ToString(), so the output follows the
			// current culture's number format.
			return string.Concat(NumericHelper.ToDegrees(value[0]));
		}
	}
}

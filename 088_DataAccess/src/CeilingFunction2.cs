/*
 * Evaluates a ceiling function. The first argument is parsed as a double by NumericParser.D, with
 * parse failures going to NumericParser.l, and the value is passed to NumericParser.g, whose
 * result is returned as a string.
 */
namespace DataAccess {
	internal class CeilingFunction2 : FunctionBase2, IFormatter {
		public string Describe() {
			return "<mirorel:info title='CEILING ( numeric_expression )' desc='Returns the smallest integer greater than or equal to the specified numeric expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			// Only a missing argument is rejected; any arguments after the first are ignored.
			if (args.Length < 1) {
				throw ErrorFactory.U("CEILING", "At least one parameter is required.");
			}
			var values = new double[1];
			if (!NumericParser.D(args[0], values)) {
				NumericParser.l("CEILING", args[0]);
			}
			return "" + NumericParser.g(values[0]);
		}
	}
}

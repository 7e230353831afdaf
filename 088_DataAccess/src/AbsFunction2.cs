/*
 * Evaluates a one-argument absolute-value function. The argument is parsed into a double by
 * NumericParser.D, and a parse failure is reported through NumericParser.l. Math.Abs of the parsed
 * value is returned as a string.
 */
using System;

namespace DataAccess {
	internal class AbsFunction2 : FunctionBase2, IFormatter {
		public string Describe() {
			return "<mirorel:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length != 1) {
				throw ErrorFactory.U("ABS", "You must set one parameter.");
			}
			var values = new double[1];
			if (!NumericParser.D(args[0], values)) {
				NumericParser.l("ABS", args[0]);
			}
			// For example, "-2.5" gives 2.5, which is then formatted as text.
			return "" + Math.Abs(values[0]);
		}
	}
}

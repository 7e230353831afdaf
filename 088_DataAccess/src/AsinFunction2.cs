/*
 * Computes the arc sine in radians of one argument and returns it as a string. The argument is
 * parsed as a double by NumericParser.D, with parse failures reported through NumericParser.l.
 */
using System;

namespace DataAccess {
	internal class AsinFunction2 : FunctionBase2, IFormatter {
		public string Describe() {
			return "<mirorel:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length != 1) {
				throw ErrorFactory.U("ASIN", "You must set one parameter.");
			}
			var values = new double[1];
			if (!NumericParser.D(args[0], values)) {
				NumericParser.l("ASIN", args[0]);
			}
			// Math.Asin returns NaN for inputs outside -1..1, and that NaN is formatted into the
			// result string.
			return "" + Math.Asin(values[0]);
		}
	}
}

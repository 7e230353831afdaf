/*
 * Computes the arc tangent in radians of one argument and returns it formatted as a string. The
 * argument is parsed as a double by NumericParser.D, and parse failures are reported through
 * NumericParser.l.
 */
using System;

namespace DataAccess {
	internal class AtanFunction2 : FunctionBase2, IFormatter {
		public string Describe() {
			return "<mirorel:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length != 1) {
				throw ErrorFactory.U("ATAN", "You must set one parameter.");
			}
			var values = new double[1];
			if (!NumericParser.D(args[0], values)) {
				NumericParser.l("ATAN", args[0]);
			}
			// Math.Atan accepts any finite input, so 1 gives about 0.785 and large values approach
			// pi/2.
			return "" + Math.Atan(values[0]);
		}
	}
}

/*
 * Computes an angle from two arguments, y first and x second, each parsed as a double into one
 * shared one-slot array. Parse failures go to NumericParser.l and negative values to
 * NumericParser.E before Math.Atan2(Y, X) is returned as a string.
 */
using System;

namespace DataAccess {
	internal class Atan2Function2 : FunctionBase2, IFormatter {
		public string Describe() {
			return "<mirorel:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length != 2) {
				throw ErrorFactory.U("ATN2", "Two parameters are required.");
			}
			var values = new double[1];
			if (!NumericParser.D(args[0], values)) {
				NumericParser.l("ATN2", args[0]);
			}
			if (values[0] < 0)
				NumericParser.E("ATN2", args[0]);
			// Y must be copied out here because the same array slot is overwritten when the second
			// argument is parsed.
			double Y = values[0];
			if (!NumericParser.D(args[1], values)) {
				NumericParser.l("ATN2", args[1]);
			}
			if (values[0] < 0)
				NumericParser.E("ATN2", args[1]);

			double X = values[0];

			// With Y = 1 and X = 1 the result is about 0.785, which is pi/4.
			return "" + Math.Atan2(Y, X);
		}
	}
}

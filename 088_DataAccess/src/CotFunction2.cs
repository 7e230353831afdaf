/*
 * Computes the cotangent of one angle in radians as cosine divided by sine, after parsing the
 * first argument with NumericParser.D; extra arguments are ignored.
 */
using System;

namespace DataAccess {
	internal class CotFunction2 : FunctionBase2, IFormatter {
		public string Describe() {
			return "<mirorel:info title='COT ( float_expression )' desc='Returns the trigonometric cotangent of the angle in radians specified by float_expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression' desc='The float expression of the angle in radians.' required='true' /><output desc='Returns the trigonometric cotangent of the angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length < 1) {
				throw ErrorFactory.U("COT", "You must set one parameter.");
			}
			var values = new double[1];
			if (!NumericParser.D(args[0], values)) {
				NumericParser.l("COT", args[0]);
			}
			// At an angle of 0 this divides 1.0 by 0.0, which double arithmetic turns into
			// positive infinity instead of an exception.
			return "" + Math.Cos(values[0]) / Math.Sin(values[0]);
		}
	}
}

/*
 * Returns the cosine of one angle in radians, formatted as a string. The angle is parsed as a
 * double by NumericParser.D, with parse failures reported through NumericParser.l.
 */
using System;

namespace DataAccess {
	internal class CosFunction2 : FunctionBase2, IFormatter {
		public string Describe() {
			return "<mirorel:info title='COS ( float_expression )' desc='Returns the trigonometric cosine of the specified angle in radians in the specified expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression' desc='The float expression of the specified angle in radians.' required='true' /><output desc='The trigonometric cosine of the angle.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			// Only a missing argument is rejected; extra arguments are ignored.
			if (args.Length < 1) {
				throw ErrorFactory.U("COS", "You must set one parameter.");
			}
			var values = new double[1];
			if (!NumericParser.D(args[0], values)) {
				NumericParser.l("COS", args[0]);
			}
			// For example, an angle of 0 gives 1.
			return "" + Math.Cos(values[0]);
		}
	}
}

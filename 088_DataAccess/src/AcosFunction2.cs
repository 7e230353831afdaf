/*
 * Computes the arc cosine in radians of one argument and returns it as a string. The argument is
 * parsed as a float by NumericParser.b, and NumericParser.T reports a parse failure.
 */
using System;

namespace DataAccess {
	internal class AcosFunction2 : FunctionBase2, IFormatter {
		public string Describe() {
			return "<mirorel:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args) {
			if (args.Length != 1) {
				throw ErrorFactory.U("ACOS", "You must set one parameter.");
			}
			var values = new float[1];
			if (!NumericParser.b(args[0], values)) {
				NumericParser.T("ACOS", args[0]);
			}
			// Inputs outside -1..1 return null instead of the NaN that Math.Acos would give, so
			// 1.5 yields null while 0.5 yields about 1.047.
			if (-1 > values[0] || values[0] > 1)
				return null;
			return "" + Math.Acos(values[0]);
		}
	}
}

/*
 * Implements LOG: the natural logarithm of the first argument, or its logarithm in the base given
 * by the optional second argument.
 */
namespace OAuthClient {
	internal class LogFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='LOG ( float_expression [, base ] )' desc='Returns the natural logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='base' desc='The optional integer argument that sets the base for the logarithm.'/><output desc='The natural logarithm.' xs:type='double'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length < 1)
			{ throw SqlErrors.Y("LOG", "At least one parameter is required."); }
			double[] parsed = new double[1];
			if (NumberParser.S(args[0], parsed) == false)
			{ NumberParser.B("LOG", args[0]); }
			// The value is copied out before the same buffer is reused to parse the base.
			double value = parsed[0];
			// The default base is e, so the ratio below equals the natural logarithm.
			double logBase = 2.718281828459045;
			if (args.Length > 1) {
				if (NumberParser.S(args[1], parsed) == false)
				{ NumberParser.B("LOG", args[1]); }
				logBase = parsed[0];
			}
			// Change of base: LOG(8, 2) gives ln 8 / ln 2 = 3.
			return System.Convert.ToString(System.Math.Log(value) / System.Math.Log(logBase));
		}
	}
}

/*
 * Implements LOG10: it parses the argument into a one-element buffer and returns its base-10
 * logarithm as text.
 */
namespace OAuthClient {
	internal class Log10Formatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='LOG10 ( float_expression )' desc='Returns the base-10 logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The base 10 logarithm of the specified float expression.' xs:type='double'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length < 1)
			{ throw SqlErrors.Y("LOG10", "You must set one parameter."); }
			double[] parsed = new double[1];
			// On failure the argument is passed to NumberParser.B with the function name.
			if (NumberParser.S(args[0], parsed) == false)
			{ NumberParser.B("LOG10", args[0]); }
			// Math.Log10 gives negative infinity for 0 and NaN for negative input.
			// Convert.ToString formats the result with the current culture.
			return System.Convert.ToString(System.Math.Log10(parsed[0]));
		}
	}
}

/*
 * Implements PI: it takes no arguments and returns the constant as text, formatted by
 * Convert.ToString with the current culture.
 */
namespace OAuthClient {
	internal class PiFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='PI ( )' desc='Returns the constant value of pi.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><output desc='The constant value of pi.' xs:type='double'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length != 0)
			{ throw SqlErrors.Y("PI", "No parameters are accepted."); }
			return System.Convert.ToString(3.141592653589793);
		}
	}
}

/*
 * Implements LEN by checking for exactly one argument and handing it to a shared LengthFormatter
 * with an empty parameter array.
 */
using MelmeTro;

namespace OAuthClient {
	internal class LenFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		static LengthFormatter lengthFormatter = new LengthFormatter();
		public string Info()
		{ return "<mirorel:info title='LEN(string_expression)' desc='Returns the number of characters of the specified string expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_expression' desc='The string expression.' req='true'/><output desc='The number of characters of the specified string expression.' xs:type='int'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length != 1) {
				throw SqlErrors.Y(StringUtil2.Iq(this), "You must set one parameter.");
			}
			return lengthFormatter.Format(args[0], new string[0]);
		}
	}
}

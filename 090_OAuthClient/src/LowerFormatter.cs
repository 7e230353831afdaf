/*
 * Implements LOWER: it returns the single argument lowercased, or null when the argument is null.
 */
namespace OAuthClient {
	internal class LowerFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='LOWER ( character_expression )' desc='Returns the character expression with the uppercase character data converted to lowercase.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in lowercase.'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length != 1)
			{ throw SqlErrors.Y("lower", "You must set one parameter."); }
			if (args[0] == null)
			{ return null; }
			// string.ToLower uses the current culture's casing rules.
			return args[0].ToLower();
		}
	}
}

/*
 * Implements LEFT: it returns the leading characters of the first argument, up to the count parsed
 * from the second argument.
 */
namespace OAuthClient {
	internal class LeftFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='LEFT ( character_expression , integer_expression )' desc='Returns the specified number of characters counting from the left of the specified string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><input name='integer_expression' desc='The positive integer that specifies how many characters will be returned counting from the left of character_expression.' required='true' /><output desc='The substring.'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length != 2)
			{ throw SqlErrors.Y("left", "Two parameters are required."); }
			if (args[0] == null)
			{ return null; }
			string text = args[0];
			int count = -1;
			try {
				// If parsing fails, count stays -1, so non-numeric input gets the same
				// positive-number error as a negative count.
				count = System.Int32.Parse(args[1]);
			} catch (System.Exception) {
			}
			if (count < 0)
			{ throw SqlErrors.Y("left", "The count value requires a positive number."); }
			// The count is capped at the text length, so LEFT("abc", 5) gives "abc" and a count of
			// 0 gives "".
			return StringHelper.S(text, 0, System.Math.Min(text.Length, count));
		}
	}
}

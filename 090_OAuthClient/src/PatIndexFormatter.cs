/*
 * Implements PATINDEX by turning a %-delimited pattern into a regular expression. It returns the
 * 1-based position of the first match in the second argument as text, or "0" when there is no
 * match.
 */
namespace OAuthClient {
	internal class PatIndexFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		public string Info()
		{ return "<mirorel:info title='PATINDEX(pattern, expression)' desc='Returns the starting position of the first occurrence of the pattern in the expression. Returns 0 if the pattern is not found.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='pattern' desc='The character expression that contains the sequence to be found. The wild-card character % can be used only at the start or end of the expression.' req='true'/><input name='expression' desc='The expression, typically a column, to search for the pattern.' req='true'/><output desc='The starting position of the first occurrence of the pattern in the expression.' xs:type='int'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args[0] == null || args[0].Length <= 0)
			{ return null; }
			string pattern = args[0];
			bool leading = false;
			bool trailing = false;
			if (pattern.StartsWith("%"))
			{ leading = true; }
			if (pattern.EndsWith("%"))
			{ trailing = true; }
			// "%x%" drops both percent signs and searches anywhere. "%x" becomes "x$", which must
			// match at the end. "x%" becomes "^x", which must match at the start. A pattern with
			// no percent sign returns "0" without searching.
			if (leading & trailing)
			{ pattern = StringHelper.S(pattern, 1, pattern.Length - 1); }
			else if (leading && trailing == false)
			{ pattern = StringHelper.S(pattern, 1) + "$"; }
			else if (leading == false && trailing)
			{ pattern = "^" + StringHelper.S(pattern, 0, pattern.Length - 1); }
			else
			{ return "0"; }
			TextBuilder2 builder = new TextBuilder2();
			for (int i = 0; i < pattern.Length; i++) {
				char ch = pattern[i];
				// Each _ becomes ".", so it matches exactly one character. Other characters are
				// copied as they are, so regex metacharacters in the pattern keep their regex
				// meaning.
				if (ch == '_')
				{ builder.nwd("."); }
				else
				{ builder.nwd(ch); }
			}
			pattern = builder.ToString();
			// Singleline lets "." from an underscore also match a newline.
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.Singleline);
			System.Text.RegularExpressions.Match match = regex.Match(args[1]);
			if (match.Success)
			{ return System.Convert.ToString(match.Index + 1); }
			return "0";
		}
	}
}

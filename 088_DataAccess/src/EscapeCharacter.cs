/*
 * Formatter that puts an escape character in front of each lone occurrence of a chosen character
 * in the attribute value. A doubled occurrence is collapsed to one plain copy. It needs two
 * non-empty parameters; only the first character of each is used.
 */
namespace DataAccess{
	internal class EscapeCharacter:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='toescape' desc='The character to escape.' required='true' /><input name='escapewith' desc='The character to escape the character.' required='true' /><output desc='The escaped string.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			if ( pars.Length < 2) {
				throw new ProviderException(StringUtil.iH(this), "You passed an incorrect number of arguments to " + StringUtil.iH(this));
			}
			else if (pars[0].Length <= 0 || pars[1].Length <= 0) {
				throw new ProviderException(StringUtil.iH(this), "You passed incorrect arguments to " + StringUtil.iH(this));
			}

			var rv = "";
			// Only the first character of each parameter matters: with {"'x", "\\y"}, the code
			// escapes ' using \.
			var escapechar = pars[0][0];
			var escapewith = pars[1][0];

			for ( var i = 0; i < val.Length; i++) {
				if ( val[i]==escapechar ) {
					// Trace with ' escaped by \: "a'b" becomes "a\'b", "a''b" becomes "a'b"
					// because i++ skips the second quote, and a trailing quote in "a'" becomes
					// "a\'".
					if ( i+1 < val.Length ) {
						if ( val[i+1]!=escapechar ) {
							rv += escapewith.ToString();
							rv += val[i].ToString();
						}
						else {
							rv += val[i].ToString();
							i++;
						}
					}
					else {
						rv += escapewith.ToString();
						rv += val[i].ToString();
					}
				}
				else {
					rv += val[i].ToString();
				}
			}

			return rv;
		}
	}
}

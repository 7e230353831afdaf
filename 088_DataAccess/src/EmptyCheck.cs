/*
 * Formatter that substitutes the first parameter when the attribute value is empty. A non-empty
 * value is returned unchanged, or replaced by the second parameter when one is given. At least one
 * parameter is required.
 */
namespace DataAccess{
using System;

	internal class EmptyCheck:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | empty(value)]' desc='Returns the specified value if the attribute value is empty, otherwise the original attribute value.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='value'      desc='The value that will be used if the attribute is empty.' required='true' /><output desc='The result of the empty comparison.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			if ( pars.Length < 1) {
				throw new ProviderException(StringUtil.iH(this), "You must set one parameter.");
			}

			// For val "abc", pars {"x"} gives "abc" and pars {"x","y"} gives "y". For val "",
			// either one gives "x".
			if ( val.Length>0 ) {
				if ( pars.Length < 2 ) {
					return val;
				}

				return pars[1];
			}

			return pars[0];
		}
	}
}

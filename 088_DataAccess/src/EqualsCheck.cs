/*
 * Formatter that compares the attribute value with the first parameter. It returns the second
 * parameter or "true" when they are equal, and the third parameter or "false" when they are not.
 * The first parameter is required; missing later ones keep their literal defaults.
 */
namespace DataAccess{
using System;

	internal class EqualsCheck:FormatterBase, IFormatter {
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | "+StringUtil.iH(this)+"(value[, ifequals][, ifnotequals])]' desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if they are equal and false (or ifnotequals) if they are not.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='ifequals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'true' /><input name='ifnotequals' desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></mirorel:info>";
		}

		public override string Evaluate(string val, string[] pars) {
			string ifeq = "true";
			string ifnoteq = "false";

			// The count is checked before any index is read, so pars[0] below is always present.
			if ( pars.Length < 1 ) {
				throw new ProviderException( StringUtil.iH(this), "You must set at least one parameter.");
			}
			
			if (pars.Length>1) {
				ifeq = pars[1];
			}
			
			if (pars.Length>2) {
				ifnoteq = pars[2];
			}

			// string.Equals compares ordinally and is case-sensitive, so "Abc" against "abc"
			// returns ifnoteq.
			if ( !val.Equals(pars[0])) {
				return ifnoteq; 	
			}

			return ifeq;
		}
	}
}
